/*
 * Evaluate first runs the text through VariableManager.SubsituteWithValues, then a fresh Parser
 * reads it once, left to right, and computes values as it goes, one method per precedence level.
 * Each name followed by brackets goes to call, which looks for a command in _writes first and then
 * for a read function in FunctionEval's Reads table, checks the argument count, runs the entry
 * with the shared ExecutorWriteFunctionsHelper and prefixes format, cast and overflow errors with
 * the function's name. Values travel as object: decimals for numbers and for truth values (1 or
 * 0), strings, and whatever the functions return, converted with FunctionEval's Num, Str, Int,
 * Date and ToBool.
 */
using ARC;
using ARC.Scripting;
using ARC.Scripting.Eval;
using ARC.Scripting.EZScript;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static ExpressionEvaluation.FunctionEval;

namespace ExpressionEvaluation
{
    /// <summary>
    /// Evaluates one EZ-Script expression or command line, after VariableManager has put the
    /// values of its variables in. Precedence from low to high: or, and, comparisons
    /// (= == != &lt;&gt; &lt; &gt; &lt;= &gt;=), + -, * / %, unary minus. A name followed by
    /// brackets calls a read function (OpCodeReadEnum, see FunctionEval) or a command
    /// (OpCodeWriteEnum, run by ExecutorWriteFunctionsHelper); any other bare word, such as a port
    /// "D0" or "1.D0", or "on", is text. Errors throw with a message the engine reports with its
    /// line number.
    /// </summary>
    public class ExpressionEval
    {
        /// <summary>
        /// Within this class it is only tested for null, to refuse commands outside a script.
        /// </summary>
        readonly ScriptEngineEZScript _engine;
        /// <summary>
        /// Every entry of both tables, read functions included, receives this one helper as its
        /// first argument.
        /// </summary>
        readonly ExecutorWriteFunctionsHelper _write;

        /// <summary>
        /// The expression EvaluateString() evaluates.
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// The engine runs the commands; with null only expressions can be evaluated.
        /// </summary>
        public ExpressionEval(ScriptEngineEZScript s)
        {
            _engine = s;
            // Built even when the engine is null, so read functions still get a helper object.
            _write = new ExecutorWriteFunctionsHelper(s);
        }

        /// <summary>
        /// Commands without a helper method call the board or MovementManager directly. Helpers
        /// that report with a bool give empty text, so a single line answers "OK".
        /// </summary>
        static readonly Dictionary<OpCodeWriteEnum, (int Min, int Max, Function Fn)> _writes = new Dictionary<OpCodeWriteEnum, (int, int, Function)>
        {
            // Min and Max bound the argument count that call checks; int.MaxValue means no upper
            // limit, so SendSerial takes 3 or more. Entries that return true, like Stop, end up as
            // empty text.
            [OpCodeWriteEnum.Sleep] = (1, 1, (h, a) => h.doSleep(a)),
            [OpCodeWriteEnum.SleepRandom] = (2, 2, (h, a) => h.doSleepRandom(a)),
            [OpCodeWriteEnum.Servo] = (2, 2, (h, a) => h.doServo(a)),
            [OpCodeWriteEnum.ServoUp] = (2, 2, (h, a) => h.doServoUp(a)),
            [OpCodeWriteEnum.ServoDown] = (2, 2, (h, a) => h.doServoDown(a)),
            [OpCodeWriteEnum.ServoRandom] = (3, 3, (h, a) => h.doServoRandom(a)),
            [OpCodeWriteEnum.Move] = (2, 2, (h, a) => h.doMove(a)),
            [OpCodeWriteEnum.Set] = (2, 2, (h, a) => h.doSet(a)),
            [OpCodeWriteEnum.SetRandom] = (1, 1, (h, a) => h.doSetRandom(a)),
            [OpCodeWriteEnum.ToggleDigital] = (1, 1, (h, a) => h.doToggleDigital(a)),
            [OpCodeWriteEnum.Digital_Wait] = (2, 3, (h, a) => h.doDigitalWait(a)),
            [OpCodeWriteEnum.ADC_Wait] = (3, 4, (h, a) => h.doADCWait(a)),
            [OpCodeWriteEnum.ADC_Wait_Between] = (3, 4, (h, a) => h.doADCWaitBetween(a)),
            [OpCodeWriteEnum.Movement_Wait] = (1, 1, (h, a) => h.doMovementWait(a)),
            [OpCodeWriteEnum.Servo_Wait] = (3, 3, (h, a) => h.doServoWait(a)),
            [OpCodeWriteEnum.WaitForServoMove] = (1, 2, (h, a) => h.doWaitForServoMove(a)),
            [OpCodeWriteEnum.Ping_Wait] = (4, 4, (h, a) => h.doPingWait(a)),
            [OpCodeWriteEnum.Forward] = (0, 2, (h, a) => h.doForward(a)),
            [OpCodeWriteEnum.Reverse] = (0, 2, (h, a) => h.doReverse(a)),
            [OpCodeWriteEnum.Stop] = (0, 0, (h, a) => { TALBERELManager.MovementManager.GoStop(); return true; }),
            [OpCodeWriteEnum.Left] = (0, 2, (h, a) => h.doLeft(a)),
            [OpCodeWriteEnum.Right] = (0, 2, (h, a) => h.doRight(a)),
            [OpCodeWriteEnum.SoundNote] = (2, 3, (h, a) => h.doSoundNote(a)),
            [OpCodeWriteEnum.Say] = (1, 1, (h, a) => h.doSay(a)),
            [OpCodeWriteEnum.SayTALBEREL] = (1, 2, (h, a) => h.doSayTALBEREL(a)),
            [OpCodeWriteEnum.SayTALBERELWait] = (1, 2, (h, a) => h.doSayTALBERELWait(a)),
            [OpCodeWriteEnum.StopTALBERELAudio] = (0, 0, (h, a) => { foreach (var b in TALBERELManager.EZBs) b.SoundV4.Stop(); return true; }),
            [OpCodeWriteEnum.SetVolume] = (1, 2, (h, a) => h.doSetVolume(a)),
            [OpCodeWriteEnum.SayWait] = (1, 1, (h, a) => h.doSayWait(a)),
            [OpCodeWriteEnum.SendSerial] = (3, int.MaxValue, (h, a) => h.doSendSerial(a)),
            [OpCodeWriteEnum.SendUDP] = (3, int.MaxValue, (h, a) => h.doSendUDP(a)),
            [OpCodeWriteEnum.I2CWrite] = (3, int.MaxValue, (h, a) => h.doWriteI2C(a)),
            [OpCodeWriteEnum.I2CClockSpeed] = (2, 2, (h, a) => h.doSetI2CClockSpeed(a)),
            [OpCodeWriteEnum.WaitUntilTime] = (2, 2, (h, a) => h.doWaitUntilTime(a)),
            [OpCodeWriteEnum.MP3TriggerPlayTrack] = (3, 4, (h, a) => h.doMP3TriggerPlayTrack(a)),
            [OpCodeWriteEnum.MP3TriggerNext] = (2, 2, (h, a) => h.doMP3TriggerNext(a)),
            [OpCodeWriteEnum.MP3TriggerPrev] = (2, 2, (h, a) => h.doMP3TriggerPrev(a)),
            [OpCodeWriteEnum.MP3TriggerStop] = (2, 2, (h, a) => h.doMP3TriggerStop(a)),
            [OpCodeWriteEnum.MP3TriggerVolume] = (3, 3, (h, a) => h.doMP3TriggerVolume(a)),
            [OpCodeWriteEnum.MP3TriggerPlayRandomTrack] = (4, 4, (h, a) => h.doMP3TriggerPlayRandomTrack(a)),
            [OpCodeWriteEnum.Release] = (1, 1, (h, a) => h.doRelease(a)),
            [OpCodeWriteEnum.ReleaseAll] = (0, 1, (h, a) => h.doReleaseAll(a)),
            [OpCodeWriteEnum.ServoSpeed] = (2, 2, (h, a) => h.doServoSpeed(a)),
            [OpCodeWriteEnum.ServoSpeedRandom] = (3, 3, (h, a) => h.doServoSpeedRandom(a)),
            [OpCodeWriteEnum.DebugOn] = (0, 0, (h, a) => h.doDebugOn(a)),
            [OpCodeWriteEnum.DebugOff] = (0, 0, (h, a) => h.doDebugOff(a)),
            [OpCodeWriteEnum.Up] = (0, 1, (h, a) => h.doUp(a)),
            [OpCodeWriteEnum.Down] = (0, 1, (h, a) => h.doDown(a)),
            [OpCodeWriteEnum.RollLeft] = (0, 1, (h, a) => h.doRollLeft(a)),
            [OpCodeWriteEnum.RollRight] = (0, 1, (h, a) => h.doRollRight(a)),
            [OpCodeWriteEnum.Land] = (0, 0, (h, a) => { TALBERELManager.MovementManager.Land(); return true; }),
            [OpCodeWriteEnum.TakeOff] = (0, 0, (h, a) => { TALBERELManager.MovementManager.Takeoff(); return true; }),
            [OpCodeWriteEnum.DroneEmergency] = (0, 0, (h, a) => h.doDroneEmergency(a)),
            [OpCodeWriteEnum.PWM] = (2, 2, (h, a) => h.doPWM(a)),
            [OpCodeWriteEnum.PWMRandom] = (3, 3, (h, a) => h.doPWMRandom(a)),
            [OpCodeWriteEnum.SpeakRSS] = (1, 2, (h, a) => h.doSpeakRSS(a)),
            [OpCodeWriteEnum.SpeakRSSDescription] = (1, 2, (h, a) => h.doSpeakRSSDescription(a)),
            [OpCodeWriteEnum.SpeakTwitter] = (1, 2, (h, a) => h.doSpeakTwitter(a)),
            [OpCodeWriteEnum.SpeakStop] = (0, 0, (h, a) => h.doSpeakStop(a)),
            [OpCodeWriteEnum.SpeakVolume] = (1, 1, (h, a) => h.doSpeakVolume(a)),
            [OpCodeWriteEnum.Tweet] = (1, 1, (h, a) => h.doTweet(a)),
            [OpCodeWriteEnum.ClearVariables] = (0, 0, (h, a) => h.doClearAllVariables(a)),
            [OpCodeWriteEnum.ClearVariable] = (1, 1, (h, a) => h.doClearVariable(a)),
            [OpCodeWriteEnum.Exec] = (1, 2, (h, a) => h.doExec(a)),
            [OpCodeWriteEnum.Browser] = (1, 1, (h, a) => h.doBrowser(a)),
            [OpCodeWriteEnum.SetSpeed] = (1, 2, (h, a) => h.doSetSpeed(a)),
            [OpCodeWriteEnum.SetSpeedLeft] = (1, 1, (h, a) => h.doSetSpeedLeft(a)),
            [OpCodeWriteEnum.SetSpeedRight] = (1, 1, (h, a) => h.doSetSpeedRight(a)),
            [OpCodeWriteEnum.FileDelete] = (1, 1, (h, a) => h.doFileDelete(a)),
            [OpCodeWriteEnum.FileWrite] = (2, 2, (h, a) => h.doFileWrite(a)),
            [OpCodeWriteEnum.FileWriteLine] = (2, 2, (h, a) => h.doFileWriteLine(a)),
            [OpCodeWriteEnum.FileReadReset] = (1, 1, (h, a) => h.doFileReadReset(a)),
            [OpCodeWriteEnum.FileReadClose] = (1, 1, (h, a) => h.doFileReadClose(a)),
            [OpCodeWriteEnum.PlayAudio] = (1, 1, (h, a) => h.doPlayAudio(a)),
            [OpCodeWriteEnum.StopAudio] = (0, 0, (h, a) => { AudioPlayer.Stop(); return true; }),
            [OpCodeWriteEnum.LoadProject] = (1, 1, (h, a) => h.doLoadProject(a)),
            [OpCodeWriteEnum.ShowControl] = (1, 1, (h, a) => h.doShowControl(a)),
            [OpCodeWriteEnum.CloseControl] = (0, 0, (h, a) => h.doCloseControl(a)),
            [OpCodeWriteEnum.ShowDesktop] = (1, 1, (h, a) => h.doShowDesktop(a)),
            [OpCodeWriteEnum.UARTWrite] = (3, int.MaxValue, (h, a) => h.doUARTWrite(a)),
            [OpCodeWriteEnum.UARTInit] = (3, 3, (h, a) => h.doUARTInit(a)),
            [OpCodeWriteEnum.SleepPC] = (0, 3, (h, a) => h.doSleepPC(a)),
            [OpCodeWriteEnum.ComOpen] = (2, 2, (h, a) => h.doComOpen(a)),
            [OpCodeWriteEnum.ComWrite] = (2, 2, (h, a) => h.doComWrite(a)),
            [OpCodeWriteEnum.ComWriteLine] = (2, 2, (h, a) => h.doComWriteLine(a)),
            [OpCodeWriteEnum.ComClose] = (1, 1, (h, a) => h.doComClose(a)),
            [OpCodeWriteEnum.ComClearInput] = (1, 1, (h, a) => h.doComClearInput(a)),
            [OpCodeWriteEnum.SetServoMax] = (2, 2, (h, a) => h.doServoMax(a)),
            [OpCodeWriteEnum.SetServoMin] = (2, 2, (h, a) => h.doServoMin(a)),
            [OpCodeWriteEnum.Print] = (1, 1, (h, a) => h.doPrint(a)),
            [OpCodeWriteEnum.PrintHex] = (1, 1, (h, a) => h.doPrintHex(a)),
            [OpCodeWriteEnum.DumpVariables] = (0, 0, (h, a) => h.doDumpVariables(a)),
        };

        public object Evaluate(string expression)
        {
            // Values are substituted into the text before parsing, so they are read as part of the
            // source. Each call builds its own Parser with its own read position, and no parse
            // state stays on this object.
            return new Parser(this, VariableManager.SubsituteWithValues(expression)).Parse();
        }

        public bool EvaluateBool(string expression) => ToBool(Evaluate(expression));

        /// <summary>
        /// Convert.ToByte rounds a fraction to the nearest even number (2.5 gives 2) and throws
        /// OverflowException outside 0 to 255; call does not wrap that error, because it happens
        /// after the parse.
        /// </summary>
        public byte EvaluateByte(string expression) => Convert.ToByte(Num(Evaluate(expression)));

        public decimal EvaluateDecimal(string expression) => Num(Evaluate(expression));

        public int EvaluateInt(string expression) => Int(Evaluate(expression));

        public string EvaluateString() => EvaluateString(Expression);

        public string EvaluateString(string expression) => Str(Evaluate(expression));

        object call(string name, object[] args)
        {
            (int Min, int Max, Function Fn) f = default;
            // The parser only passes non-empty names, so name[0] exists. A name starting with a
            // digit, such as "1.D0", is never looked up and ends in "Unknown function".
            bool named = char.IsLetter(name[0]);
            // Commands are tried first and Enum.TryParse ignores case, so "sleep" finds Sleep, and
            // a name in both enums would run as a command.
            bool isWrite = named && Enum.TryParse(name, true, out OpCodeWriteEnum write) && _writes.TryGetValue(write, out f);
            if (!isWrite && !(named && Enum.TryParse(name, true, out OpCodeReadEnum read) && Reads.TryGetValue(read, out f)))
                throw new Exception($"Unknown function: {name}");
            // This test comes before the argument count, so a command outside a script always gets
            // this message.
            if (isWrite && _engine == null)
                throw new Exception($"{name} can only run in a script");

            if (args.Length < f.Min || args.Length > f.Max)
            {
                // Examples: Digital_Wait with one argument says "takes 2 to 3", SendSerial with
                // two says "takes at least 3", Sleep with none says "takes 1". The usage hint is
                // added only when SyntaxCheck returns help for the name as typed.
                string count = f.Min == f.Max ? f.Min.ToString() : f.Max == int.MaxValue ? $"at least {f.Min}" : $"{f.Min} to {f.Max}";
                string[] usage = SyntaxCheck.GetCommandHelp(name + "(");
                throw new Exception($"{name} takes {count} parameter(s), not {args.Length}" + (usage.Length > 0 ? $". Usage: {string.Join(" or ", usage)}" : string.Empty));
            }

            try
            {
                object result = f.Fn(_write, args);
                // A command that reports with a bool gives empty text, whatever the bool is. Read
                // functions, and commands that return anything else, go through Normalize.
                return isWrite && result is bool ? string.Empty : Normalize(result);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                // Only these three exception types get the function name put in front; every other
                // exception passes through unchanged.
                throw new Exception($"{name}: {ex.Message}");
            }
        }

        /// <summary>
        /// Recursive descent over the text, evaluating as it reads.
        /// </summary>
        class Parser
        {
            readonly ExpressionEval _eval;
            readonly string _s;
            /// <summary>
            /// Read position in _s, starting at 0; op and word skip whitespace before they test,
            /// and each method leaves the position just after what it used.
            /// </summary>
            int _p;

            public Parser(ExpressionEval eval, string s)
            {
                _eval = eval;
                _s = s;
            }

            public object Parse()
            {
                object v = or();
                skip();
                // Text left over after a complete expression is an error: "1 2" reads 1 and then
                // fails on "2".
                if (_p < _s.Length)
                    throw new Exception($"Unexpected '{_s.Substring(_p)}' in: {_s}");
                return v;
            }

            object or()
            {
                object v = and();
                // Both sides are always evaluated (| instead of ||), so functions on the right run
                // even when the left is already true.
                while (word("or") || op("||"))
                {
                    object r = and();
                    v = ToBool(v) | ToBool(r) ? 1M : 0M;
                }
                return v;
            }

            object and()
            {
                object v = compare();
                // Like or, both sides are evaluated; the result is the decimal 1 or 0, not a bool.
                while (word("and") || op("&&"))
                {
                    object r = compare();
                    v = ToBool(v) & ToBool(r) ? 1M : 0M;
                }
                return v;
            }

            object compare()
            {
                object v = add();
                while (true)
                {
                    // The two-character operators are tried first, so "<=" and "<>" are not read
                    // as "<" followed by "=" or ">".
                    string o = new[] { "==", "!=", "<>", "<=", ">=", "=", "<", ">" }.FirstOrDefault(op);
                    if (o == null)
                        return v;
                    // Comparisons chain from the left on the 1 or 0 of the previous step: "3 > 2 >
                    // 1" becomes "1 > 1", which is 0.
                    int c = FunctionEval.Compare(v, add());
                    // "=" and "==" both fall through to c == 0.
                    bool b = o == "<" ? c < 0 : o == ">" ? c > 0 : o == "<=" ? c <= 0 : o == ">=" ? c >= 0 : o == "!=" || o == "<>" ? c != 0 : c == 0;
                    v = b ? 1M : 0M;
                }
            }

            object add()
            {
                object v = multiply();
                while (true)
                {
                    if (op("+"))
                    {
                        object r = multiply();
                        // Adds when IsNum accepts both operands, otherwise joins their texts: 1 +
                        // 2 gives 3, "a" + 1 gives "a1".
                        v = IsNum(v) && IsNum(r) ? Num(v) + Num(r) : (object)(Str(v) + Str(r));
                    }
                    else if (op("-"))
                    {
                        object r = multiply();
                        // The loop folds left, so "10 - 2 - 3" is 5; with a DateTime on either
                        // side both operands go through Date.
                        v = v is DateTime || r is DateTime ? Date(v) - Date(r) : (object)(Num(v) - Num(r));
                    }
                    else
                        return v;
                }
            }

            object multiply()
            {
                object v = unary();
                while (true)
                {
                    if (op("*"))
                        v = Num(v) * Num(unary());
                    else if (op("/"))
                        v = Num(v) / Num(unary());
                    else if (op("%"))
                        v = Num(v) % Num(unary());
                    else
                        return v;
                }
            }

            object unary()
            {
                // Calls itself, so "--2" is 2, and it binds tighter than *, so "-2 * 3" is (-2) *
                // 3; "2 - -3" gives 5.
                return op("-") ? -Num(unary()) : primary();
            }

            object primary()
            {
                skip();
                if (_p >= _s.Length)
                    throw new Exception($"Missing a value at the end of: {_s}");

                char c = _s[_p];
                // The character is kept before op moves past it, for the error message further
                // down.
                if (op("("))
                {
                    object v = or();
                    expect(')');
                    return v;
                }
                if (c == '"')
                    return text();

                int start = _p;
                // Dots belong to the word, so "1.D0" and "2.5" are each one token.
                while (_p < _s.Length && (char.IsLetterOrDigit(_s[_p]) || _s[_p] == '_' || _s[_p] == '.'))
                    _p++;
                if (_p == start)
                    throw new Exception($"Unexpected '{c}' in: {_s}");
                string name = _s.Substring(start, _p - start);

                // op skips whitespace, so "Sleep (100)" is a call as well.
                if (op("("))
                {
                    List<object> args = new List<object>();
                    if (!op(")"))
                    {
                        do
                            args.Add(or());
                        while (op(","));
                        expect(')');
                    }
                    return _eval.call(name, args.ToArray());
                }

                // The invariant culture makes the dot the decimal point; "1.D0" does not parse as
                // a number and stays text.
                if (decimal.TryParse(name, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d))
                    return d;
                // Any other word, such as "on" or "D0", comes back as its text.
                return name;
            }

            /// <summary>
            /// A quoted string; \" stands for a quote, as VariableManager stores one.
            /// </summary>
            string text()
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Starting at _p + 1 steps over the opening quote.
                for (_p++; _p < _s.Length; _p++)
                {
                    if (_s[_p] == '"')
                    {
                        _p++;
                        return sb.ToString();
                    }
                    // Only \" is an escape: the backslash is dropped and the quote kept, so "say
                    // \"hi\"" gives say "hi". Any other backslash stays in the text.
                    if (_s[_p] == '\\' && _p + 1 < _s.Length && _s[_p + 1] == '"')
                        _p++;
                    sb.Append(_s[_p]);
                }
                throw new Exception($"Missing closing quote in: {_s}");
            }

            void skip()
            {
                while (_p < _s.Length && char.IsWhiteSpace(_s[_p]))
                    _p++;
            }

            bool op(string o)
            {
                skip();
                // Ordinal and case-sensitive, with no check of what follows the operator.
                if (!_s.AsSpan(_p).StartsWith(o.AsSpan()))
                    return false;
                _p += o.Length;
                return true;
            }

            bool word(string w)
            {
                skip();
                int end = _p + w.Length;
                // Matches in any case, but only as a whole word: "OR" matches, the "or" of
                // "orange" does not.
                if (!_s.AsSpan(_p).StartsWith(w, StringComparison.OrdinalIgnoreCase) || (end < _s.Length && (char.IsLetterOrDigit(_s[end]) || _s[end] == '_')))
                    return false;
                _p = end;
                return true;
            }

            void expect(char c)
            {
                if (!op(c.ToString()))
                    throw new Exception($"Missing '{c}' in: {_s}");
            }
        }
    }
}
