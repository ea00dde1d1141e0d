/*
 * Turns EZ-Script source into a flat array of Command objects, and reformats source for display.
 * Compile makes several passes over one CommandManager. It reads each non-blank, non-comment line
 * into a Command with an opcode and parameters, links each Goto to its label, assigns a nesting
 * level to every command and checks that openers and closers balance. It then records jump targets
 * for IF chains and the three loop forms. All jump fields hold positions in the returned array,
 * not source line numbers. GetFormattedScript compiles the same text and uses each command's level
 * and opcode to uppercase block keywords and indent by two spaces per level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ARC.Scripting.EZScript
{
    /// <summary>
    /// A single command or line
    /// </summary>
    public class Command
    {
        //Debug
        public int OriginalLineNumber;
        /// <summary>
        /// Holds the trimmed line with its trailing comment removed, taken before CC aliases are
        /// replaced.
        /// </summary>
        public string OriginalText = string.Empty;

        /// <summary>
        /// Nesting depth assigned by Compile. An opener, its body and its matching closer share one
        /// level, and commands outside any block are at 0.
        /// </summary>
        public int ConditionLevelNest;

        //Cond has been handled?
        public bool ConditionHasBeenHandled;

        //Opcode
        public OpCodeConditions OpCode = OpCodeConditions.Unknown;

        //IF Condition if fails line no
        public int FailedLineNo = -1;

        //If what is the line where the if/repeat starts and ends
        public int ConditionStartLineNo = -1;
        /// <summary>
        /// For an IF and the ELSEIF, ELSE and ENDIF in its chain, these hold the list positions of
        /// the IF and the ENDIF; loops leave them at -1. Like the other jump fields, they index the
        /// compiled array, which has no blank or comment lines.
        /// </summary>
        public int ConditionEndLineNo = -1;

        //If goto where would it go
        public int GotoLineNo = -1;

        //IF has parameter substrings
        public List<string> Params = new List<string>();
        //Original raw param string
        public string ParamRaw = string.Empty;

        //Repeat until has line number to repeat
        public int RepeatLineNo = -1;

        public override string ToString()
        {
            return string.Format("{0} {1}", OriginalLineNumber, OriginalText);
        }
    }
    /// <summary>
    /// One scripting stack
    /// </summary>
    class CommandManager : List<Command>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CommandManager()
        {
        }
        /// <summary>
        /// Create from an array of commands
        /// </summary>
        /// <param name="commands"></param>
        public CommandManager(Command[] commands)
        {
            base.AddRange(commands);
        }
        /// <summary>
        /// Get a command or commands by level
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public Command[] GetByLevel(int level)
        {
            // Matches the level exactly, in list order, so commands inside deeper nested blocks
            // are not returned.
            List<Command> found = new List<Command>();
            foreach (Command c in this)
            {
                if (c.ConditionLevelNest == level)
                {
                    found.Add(c);
                }
            }

            return found.ToArray();
        }
        public Command GetByOriginalLineNumber(int originalLineNumber)
        {
            // GetFormattedScript relies on this throw to recognise source lines that produced no
            // command, such as blank or comment lines.
            var query = this.Where(m => m.OriginalLineNumber == originalLineNumber);

            if (query.Count() == 0)
                throw new Exception($"Original Line {originalLineNumber} not found");

            return query.ToArray()[0];
        }
        /// <summary>
        /// Debug Commands in this manager
        /// </summary>
        /// <returns></returns>
        public string Debug()
        {
            StringBuilderV2 sb = new StringBuilderV2(false);

            //Header
            sb.AppendFormatLine("{0,-6}{1,-7}{2,-13}{3,-6}{4,-8}{5,-8}{6,-10}{7,-11}"
                , "Line", "Level", "OpCode", "Goto", "Failed", "Repeat", "Cond End", "Cond Start");

            //List
            for (int x = 0; x < this.Count; x++)
            {
                var item = this[x];

                // The first column is the list position x, the number that the Goto, Failed and
                // Repeat columns refer to.
                sb.AppendFormatLine("{0,-6}{1,-7}{2,-13}{3,-6}{4,-8}{5,-8}{6,-10}{7,-11} --- {8}"
                    , x, item.ConditionLevelNest, item.OpCode, item.GotoLineNo, item.FailedLineNo
                    , item.RepeatLineNo, item.ConditionEndLineNo, item.ConditionStartLineNo
                    , item.OriginalText);
            }

            return sb.ToString();
        }
    }
    /// <summary>
    /// Main EZScript Compiler.
    /// </summary>
    public class Compiler
    {
        /// <summary>
        /// Takes a raw EZScript (minimal formatting) and formats it nicely
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static string GetFormattedScript(string script)
        {
            //Script as each line
            script = script.Replace("\r", string.Empty);
            // The same text, with \r removed, is split here and compiled below, so x + 1 matches
            // the 1-based OriginalLineNumber that Compile assigns. A syntax error thrown by
            // Compile is not caught here and leaves this method.
            string[] markupScript = script.Split('\n');

            //Compile
            CommandManager compiled = new CommandManager(Compile(script));

            //Index of item in compiled (One Complile can contain multiple lines)
            int levelNest = 0;

            //Markup each line
            for (int x = 0; x < markupScript.Length; x++)
            {
                bool reIndentEnd = false;

                string line = markupScript[x];
                line = line.Trim();

                try
                {
                    //See if line has a command
                    Command c = compiled.GetByOriginalLineNumber(x + 1);
                    // Blank and comment lines skip this assignment and keep the previous command's
                    // level, so a comment indents like the command above it.
                    levelNest = c.ConditionLevelNest;

                    //Should we format the line a certain way
                    switch (c.OpCode)
                    {
                        case OpCodeConditions.If:
                            // Substring drops the keyword as typed and re-appends the rest after
                            // the uppercase form, so if($x=1) becomes IF ($x=1). Each case below
                            // does the same with its own keyword length.
                            line = "IF " + line.Substring(2).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.ElseIf:
                            line = "ELSEIF " + line.Substring(6).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.Else:
                            line = "ELSE " + line.Substring(4).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.EndIf:
                            line = "ENDIF " + line.Substring(5).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.Repeat:
                            line = "REPEAT " + line.Substring(6).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.EndRepeat:
                            line = "ENDREPEAT " + line.Substring(9).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.RepeatUntil:
                            line = "REPEATUNTIL" + line.Substring(11).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.EndRepeatUntil:
                            line = "ENDREPEATUNTIL " + line.Substring(14).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.RepeatWhile:
                            line = "REPEATWHILE" + line.Substring(11).Trim();
                            reIndentEnd = true;
                            break;
                        case OpCodeConditions.EndRepeatWhile:
                            line = "ENDREPEATWHILE " + line.Substring(14).Trim();
                            reIndentEnd = true;
                            break;
                    }
                }
                catch
                {
                    //If comment
                    if (line.StartsWith("#") && line.Length > 2)
                    {
                        line = "# " + line.Substring(1).Trim();
                    }
                }


                //Indent command properly considering if/endif statements
                if (reIndentEnd)
                {
                    // An opener, its closer and its body share one level, so block keywords go one
                    // level left of their body. At level 1 the IF gets no indent and its body gets
                    // two spaces.
                    for (int ind = 0; ind < levelNest - 1; ind++)
                        line = "  " + line;
                }
                else //Indent to the current level
                {
                    for (int ind = 0; ind < levelNest; ind++)
                        line = "  " + line;
                }

                // TrimEnd leaves blank lines empty even after the indent added above.
                markupScript[x] = line.TrimEnd();
            }

            script = string.Empty;
            foreach (string s in markupScript)
            {
                // Lines are rejoined with Environment.NewLine, so the result ends with a line
                // break after the last line.
                script += s + Environment.NewLine;
            }

            return script;
        }
        /// <summary>
        /// COMPILES EZSCRIPT and Handles EZScript syntax errors.
        /// CALL RUNSYNC
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static Command[] Compile(string script)
        {
            // A null or empty script yields an empty array. A script of only blank or comment
            // lines also does, since each such line is skipped below.
            if (script == null)
                return new Command[0];

            //Remove empty scripts.
            if (script == string.Empty)
                return new Command[0];

            //Create command manager
            CommandManager cm = new CommandManager();

            //Remove /r since scripts may use /r/n VS /n.
            script = script.Replace("\r", string.Empty);

            //Parse each line
            int line = 0;
            // The counter advances for every physical line, blank ones included, so
            // OriginalLineNumber is the 1-based line in the text with \r removed.
            foreach (var l in script.Split('\n'))
            {
                line++;

                //Gets line, removing/ignoring anything within quotes
                string lineStr = l;

                //Remove tabs
                lineStr = lineStr.Replace("\t", "");

                //Remove line comments
                Match m = Regex.Match(lineStr, "#(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)"); //ignore # inside "quotes"
                // The lookahead accepts a # only when an even number of double quotes follows it
                // to the end of the line, meaning it lies outside any string. In Print("a#b") #
                // note, only the second # starts the comment.
                if (m.Success)
                    lineStr = lineStr.Remove(m.Index);

                //Trim
                lineStr = lineStr.Trim();

                //Don't process comment or empty lines
                if (lineStr.StartsWith("#"))
                    lineStr = string.Empty;

                //Skip empty lines
                if (lineStr == string.Empty)
                    continue;

                //One Line Code
                Command com = new Command();
                com.OriginalLineNumber = line;
                com.OriginalText = lineStr;

                //Variable has been found
                if (lineStr.StartsWith("$"))
                {
                    // An assignment stores the split text as its parameters and leaves ParamRaw
                    // empty. A line with no = gives one parameter holding the whole line.
                    com.OpCode = OpCodeConditions.AssignVariable;
                    //Split the assignment string
                    if (lineStr.Contains("="))
                        com.Params.AddRange(Common.SplitOnlyOnce(lineStr, '='));
                    else
                        com.Params.Add(lineStr);
                }
                //Label found
                else if (lineStr.StartsWith(":"))
                {
                    // The label name is the text after the colon, trimmed; Goto later matches it
                    // ignoring case.
                    com.OpCode = OpCodeConditions.Label;
                    lineStr = lineStr.Substring(1).Trim();
                    com.Params.Add(lineStr);
                    com.ParamRaw = lineStr;
                }
                else
                {
                    //Replace aliases with their actual commands
                    lineStr = Regex.Replace(lineStr, @"\b(?<alias>CC)\(", 
                        match =>
                        {
                            // The pattern matches CC followed by an opening parenthesis at the
                            // start of a word, in any case. So cc( becomes ControlCommand(, while
                            // ACC( is left untouched.
                            return match.Groups["alias"].Value.Equals("cc", StringComparison.OrdinalIgnoreCase) 
                                ? "ControlCommand(" : TALBERELManager.Log("Compiler Alias Error: {0}", lineStr);
                        }, RegexOptions.IgnoreCase);

                    //Any other statement
                    foreach (OpCodeConditions stmt in Enum.GetValues(typeof(OpCodeConditions)))
                    {
                        // The first OpCodeConditions member, in the order Enum.GetValues returns
                        // them, that Common.StrStartsWithWord accepts wins and ends the search. A
                        // line that matches none stays Unknown but is still added to the list.
                        if (Common.StrStartsWithWord(lineStr, stmt.ToString()))
                        {
                            com.OpCode = stmt;

                            //Handle parameters (command keyword must have () and must have at least one parameter)
                            if (lineStr.Contains("(") && lineStr.Contains(")"))
                            {
                                // Parameters are read only when the line has both parentheses, so
                                // a bare keyword such as ENDIF gets none.
                                lineStr = Common.StrRemoveToStart(lineStr, '(', true);
                                lineStr = Common.StrRemoveToEnd(lineStr, ')', true);

                                // The split uses only commas followed by an even number of quotes,
                                // so commas inside quoted strings are kept: a,"b,c",d gives a,
                                // "b,c" and d. Blank pieces are dropped, so an empty argument list
                                // yields no parameters.
                                foreach (string param in Regex.Split(lineStr, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)"))
                                {
                                    if (param.Trim() != string.Empty)
                                        com.Params.Add(param.Trim());
                                }

                                com.ParamRaw = lineStr;
                            }
                            
                            break;
                        }
                    }
                }

                //add command by default
                cm.Add(com);
            }

            //Link GOTO Labels
            foreach (Command c in cm)
            {
                if (c.OpCode == OpCodeConditions.Goto)
                {
                    // Each Goto takes the list position of the first Label whose name equals its
                    // first parameter, ignoring case. With duplicate labels the earliest wins, and
                    // no match throws with the source line number.
                    for (int x = 0; x < cm.Count; x++)
                    {
                        Command c2 = cm[x];
                        if (c2.OpCode == OpCodeConditions.Label && c2.Params[0].Equals(c.Params[0], StringComparison.OrdinalIgnoreCase))
                        {
                            c.GotoLineNo = x;
                            break;
                        }
                    }

                    if (c.GotoLineNo == -1)
                        throw new Exception(string.Format("Line {0}. Unable to find label for {1}", c.OriginalLineNumber, c.OriginalText));
                }
            }

            //Link conditions start/end/etc
            int condLevel = 0;
            // An opener raises the level before it is stored and a closer lowers it afterwards, so
            // an opener, its body and its closer share one level. For example, IF, Print, ENDIF
            // get levels 1, 1, 1 and the next line gets 0. ELSEIF and ELSE leave the level
            // unchanged.
            foreach (Command c in cm)
            {
                //Starting conditiona
                switch (c.OpCode)
                {
                    case OpCodeConditions.If:
                    case OpCodeConditions.Repeat:
                    case OpCodeConditions.RepeatUntil:
                    case OpCodeConditions.RepeatWhile:
                        condLevel++;
                        break;
                    case OpCodeConditions.EndRepeat:
                    case OpCodeConditions.EndRepeatUntil:
                        break;
                }

                //set level
                c.ConditionLevelNest = condLevel;

                //decrement at end
                switch (c.OpCode)
                {
                    case OpCodeConditions.EndIf:
                    case OpCodeConditions.EndRepeat:
                    case OpCodeConditions.EndRepeatUntil:
                    case OpCodeConditions.EndRepeatWhile:
                        condLevel--;
                        break;
                    case OpCodeConditions.RepeatUntil:
                    case OpCodeConditions.RepeatWhile:
                        break;
                }
            }
            // Only the net count is checked here, so IF, ENDIF, ENDIF ends at -1 and reports one
            // closer too many.
            if (condLevel < 0)
                throw new Exception($"{ Math.Abs(condLevel)} too many closing statements (ENDIF/ENDREPEAT/ENDREPEATUNTIL/ENDREPEATWHILE/etc)");

            if (condLevel > 0)
                throw new Exception($"Missing {condLevel} closing statement (ENDIF/ENDREPEAT/ENDREPEATUNTIL/ENDREPEATWHILE/etc)");


            //Setup Repeat start/end
            for (int startSearch = 0; startSearch < cm.Count; startSearch++)
            {
                Command c = cm[startSearch];

                //If statement - Find endif.  Also find elseif and else statements while we search linear ahead.
                if (c.OpCode == OpCodeConditions.If)
                {
                    //find endif statement
                    int conditionStart = startSearch;
                    // The closer is found by kind and level. So a block whose counts balance but
                    // whose closer is the wrong kind, such as IF closed by ENDREPEAT, throws here.
                    // The number in that message is the list position just after the opener.
                    int conditionStop = getEndOfIfCondition(cm.ToArray(), c.ConditionLevelNest, startSearch + 1);

                    c.ConditionStartLineNo = conditionStart;
                    c.ConditionEndLineNo = conditionStop;
                    // FailedLineNo starts at the ENDIF and is then moved along the chain. Each IF,
                    // ELSEIF or ELSE at this level points to the next one, and the last points to
                    // the ENDIF. With 0 IF, 2 ELSE, 4 ENDIF, the IF fails to 2 and the ELSE to 4,
                    // and both ELSE and ENDIF record start 0 and end 4.
                    c.FailedLineNo = conditionStop;

                    int last = startSearch;
                    for (int setFail = startSearch + 1; setFail <= conditionStop; setFail++)
                    {
                        Command c2 = cm[setFail];
                        // Only same-level commands belong to this chain; IF blocks nested inside
                        // the branches have a higher level and are skipped.
                        if (c2.ConditionLevelNest == c.ConditionLevelNest)
                        {
                            if (c2.OpCode == OpCodeConditions.ElseIf || c2.OpCode == OpCodeConditions.Else || c2.OpCode == OpCodeConditions.EndIf)
                            {
                                cm[last].FailedLineNo = setFail;
                                cm[setFail].ConditionStartLineNo = conditionStart;
                                cm[setFail].ConditionEndLineNo = conditionStop;

                                last = setFail;
                            }
                        }
                    }
                }
                //Repeat Loop - Find ENDREPEAT and let it no where to repeat to
                else if (c.OpCode == OpCodeConditions.Repeat)
                {
                    //repeat for infinity
                    int conditionStop = getEndOfRepeatCondition(cm.ToArray(), c.ConditionLevelNest, startSearch + 1);

                    // FailedLineNo is the matching ENDREPEAT, where the loop is left. The scan
                    // below reaches that same closer, as it is the first ENDREPEAT at this level
                    // after the opener, and stores the REPEAT's position in its RepeatLineNo.
                    c.FailedLineNo = conditionStop;

                    //link the ENDREPEAT back to the start of this loop
                    int last = startSearch;
                    for (int setRepeat = startSearch + 1; setRepeat < cm.Count; setRepeat++)
                    {
                        Command c2 = cm[setRepeat];
                        if (c2.ConditionLevelNest == c.ConditionLevelNest && c2.OpCode == OpCodeConditions.EndRepeat)
                        {
                            // With 0 REPEAT, 1 body, 2 ENDREPEAT, the REPEAT gets FailedLineNo 2
                            // and the ENDREPEAT gets RepeatLineNo 0.
                            c2.RepeatLineNo = startSearch;

                            cm[last].FailedLineNo = setRepeat;

                            break;
                        }
                    }
                }
                //Repeat until Loop - Find ENDREPEATUNTIL and let it no where to repeat to
                else if (c.OpCode == OpCodeConditions.RepeatUntil)
                {
                    int conditionStop = getEndOfRepeatUntilCondition(cm.ToArray(), c.ConditionLevelNest, startSearch + 1);

                    // Same linking as REPEAT: FailedLineNo is the ENDREPEATUNTIL, and that
                    // closer's RepeatLineNo points back to this opener.
                    c.FailedLineNo = conditionStop;

                    //link the ENDREPEATUNTIL back to the start of this loop
                    int last = startSearch;
                    for (int setRepeat = startSearch + 1; setRepeat < cm.Count; setRepeat++)
                    {
                        Command c2 = cm[setRepeat];
                        if (c2.ConditionLevelNest == c.ConditionLevelNest && c2.OpCode == OpCodeConditions.EndRepeatUntil)
                        {
                            c2.RepeatLineNo = startSearch;

                            cm[last].FailedLineNo = setRepeat;

                            break;
                        }
                    }
                }
                //Repeat while Loop - Find ENDREPEATWHILE and let it no where to repeat to
                else if (c.OpCode == OpCodeConditions.RepeatWhile)
                {
                    int conditionStop = getEndOfRepeatWhileCondition(cm.ToArray(), c.ConditionLevelNest, startSearch + 1);

                    // Same linking as REPEAT, using the matching ENDREPEATWHILE.
                    c.FailedLineNo = conditionStop;

                    //link the ENDREPEATWHILE back to the start of this loop
                    int last = startSearch;
                    for (int setRepeat = startSearch + 1; setRepeat < cm.Count; setRepeat++)
                    {
                        Command c2 = cm[setRepeat];
                        if (c2.ConditionLevelNest == c.ConditionLevelNest && c2.OpCode == OpCodeConditions.EndRepeatWhile)
                        {
                            c2.RepeatLineNo = startSearch;

                            cm[last].FailedLineNo = setRepeat;

                            break;
                        }
                    }
                }
            }

            // When the first board has verbose logging on, the linked table from
            // CommandManager.Debug is written to the log.
            if (TALBERELManager.EZBs[0].VerboseLogging == true)
                TALBERELManager.Log(Environment.NewLine + cm.Debug());

            return cm.ToArray();
        }

        /// <summary>
        /// Find the end of an if statement
        /// </summary>
        /// <param name="commands"></param>
        /// <param name="level"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static int getEndOfIfCondition(Command[] commands, int level, int index)
        {
            // Returns the first ENDIF at exactly this level from index onward; ENDIFs of nested
            // blocks have a higher level and are passed over.
            for (int x = index; x < commands.Length; x++)
            {
                Command c = commands[x];

                if (c.ConditionLevelNest == level && c.OpCode == OpCodeConditions.EndIf)
                {
                    //Found the end
                    return x;
                }
            }

            throw new Exception(string.Format("Unable to find ENDIF at level: {0} for line {1}", level, index));
        }
        /// <summary>
        /// Find end of a repeat to infinity statement
        /// </summary>
        /// <param name="commands"></param>
        /// <param name="level"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static int getEndOfRepeatCondition(Command[] commands, int level, int index)
        {
            // Same search as getEndOfIfCondition, for ENDREPEAT.
            for (int x = index; x < commands.Length; x++)
            {
                Command c = commands[x];

                if (c.ConditionLevelNest == level && c.OpCode == OpCodeConditions.EndRepeat)
                {
                    //Found the end
                    return x;
                }
            }

            throw new Exception(string.Format("Unable to find ENDREPEAT at level: {0} for line {1}", level, index));
        }

        private static int getEndOfRepeatUntilCondition(Command[] commands, int level, int index)
        {
            // Same search, for ENDREPEATUNTIL.
            for (int x = index; x < commands.Length; x++)
            {
                Command c = commands[x];

                if (c.ConditionLevelNest == level && c.OpCode == OpCodeConditions.EndRepeatUntil)
                {
                    //Found the end
                    return x;
                }
            }

            throw new Exception(string.Format("Unable to find ENDREPEATUNTIL at level: {0} for line {1}", level, index));
        }

        private static int getEndOfRepeatWhileCondition(Command[] commands, int level, int index)
        {
            // Same search, for ENDREPEATWHILE.
            for (int x = index; x < commands.Length; x++)
            {
                Command c = commands[x];

                if (c.ConditionLevelNest == level && c.OpCode == OpCodeConditions.EndRepeatWhile)
                {
                    //Found the end
                    return x;
                }
            }

            throw new Exception(string.Format("Unable to find ENDREPEATWHILE at level: {0} for line {1}", level, index));
        }
    }
}
