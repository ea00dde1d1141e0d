/*
 * Runs EZScript text by compiling it into an array of Command objects, keeping the result cached
 * by the script's exact text, and then walking that array. The walk happens on the
 * EZTaskScheduler's worker thread through StartScriptASync, or on the caller's thread through
 * StartScriptBlocking. ExecuteScriptSingleLine runs only the first compiled command and returns
 * its text. threadWorker steps through the commands with _commandIndex and passes each one to
 * doCommand, which dispatches on OpCode to a handler or falls back to the expression evaluator.
 * Flow-control handlers jump by setting _commandIndex to one before their target, because
 * threadWorker adds one after each command that has no GotoLineNo. Run state lives in instance
 * fields, so an instance runs one script at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using TALBEREL;
using System.Linq;
using ExpressionEvaluation;
using ARC.Forms;

namespace ARC.Scripting.EZScript
{
    /// <summary>
    /// Starting a script asynchronously first stops one that is running. A blocking start refuses
    /// while a script runs, and so does a single-line call.
    /// </summary>
    public class ScriptEngineEZScript : ScriptEngineBase
    {
        /// <summary>
        /// The command now executing. The catch blocks also read it to put its OriginalLineNumber
        /// into error text, so it must be set before its handler runs.
        /// </summary>
        private Command _command = null;
        /// <summary>
        /// Commands of the current run or single line. Handlers index into it with the line numbers
        /// stored on each Command, such as ConditionStartLineNo, RepeatLineNo and FailedLineNo.
        /// </summary>
        private Command[] _commands = null;
        /// <summary>
        /// Index of the command being run. A handler that jumps sets it to one before the target,
        /// because threadWorker increments it afterwards.
        /// </summary>
        private int _commandIndex = 0;
        private ExpressionEval _eval;
        /// <summary>
        /// Set to true only by ExecuteScriptSingleLine, and reset to false at the start of each
        /// threadWorker run.
        /// </summary>
        public bool _singleLine = false;

        /// <summary>
        /// Owns the worker and the cancellation flags. Its OnEventToRun is wired to threadWorker in
        /// init.
        /// </summary>
        EZTaskScheduler _ts;
        public override bool IsScriptRunning { get { return  _ts.IsRunning; } }
        /// <summary>
        /// Last compiled commands and the exact text they came from. Starting the same text again
        /// skips compilation, and any change to the text recompiles it.
        /// </summary>
        Command[] _cachedCommands = new Command[] {};
        string _cachedScript = String.Empty;

        /// <summary>
        /// Indexes of Goto commands still waiting for a Return, newest last. doGoto caps it at
        /// 10000 entries.
        /// </summary>
        List<int> _returnStack = new List<int>();
        /// <summary>
        /// Task id of the run threadWorker last started. IsCancelRequested and the wait loops check
        /// cancellation against it, and it is 1 until the first run.
        /// </summary>
        int _taskId = 1;

        /// <summary>
        /// An engine built without a name gets a fresh GUID string as its compiler name.
        /// </summary>
        public ScriptEngineEZScript()
            : base(Guid.NewGuid().ToString())
        {
            init();
        }

        public ScriptEngineEZScript(String compilerName)
            : base(compilerName)
        {
            init();
        }

        /// <summary>
        /// Both constructors call this after the base constructor has set CompilerName, which names
        /// the scheduler. The evaluator is given this engine.
        /// </summary>
        private void init()
        {
            _eval = new ExpressionEval(this);
            _ts = new EZTaskScheduler(CompilerName, true);
            _ts.OnEventToRun += threadWorker;
        }

        /// <summary>
        /// Disposing the engine disposes the scheduler with it.
        /// </summary>
        protected override void DisposeOverride()
        {
            _ts.Dispose();
        }

        /// <summary>
        /// Only requests cancellation. threadWorker stops after the current command finishes, and
        /// WaitFor or WaitForChange return on their next 10 ms poll.
        /// </summary>
        public override void StopScript()
        {
            _ts.CancelCurrentTask();
        }


        public override void StartScriptASync(string script)
        {
            try
            {
                // Null or empty input is ignored without raising any event.
                if (script == String.Empty || script == null)
                {
                    return;
                }
                else
                {
                    if (IsScriptRunning) // stop any script that might be running
                    {
                        StopScript();
                    }
                }

                // A compile error thrown here is handled by the catch below, so no run is queued.
                if (!_cachedScript.Equals(script))
                {
                    _cachedScript = script;
                    _cachedCommands = Compiler.Compile(script);
                }

                // Queues the commands, and the scheduler later hands them to threadWorker through
                // OnEventToRun.
                _ts.StartNew(_cachedCommands);
            }
            catch (Exception ex)
            {
                // A failure to start is reported as a result followed by a zero-length done event,
                // so listeners still see a done event after an error.
                try
                {
                    string result;
                    if (_command != null)
                    {
                        result = String.Format("Error on line {0}: {1}", _command.OriginalLineNumber, ex.Message);
                    }
                    else
                    {
                        result = String.Format("Error: {0}", ex.Message);
                    }
                    RaiseOnResult(result);

                    RaiseOnDone(TimeSpan.FromSeconds(0));
                }
                catch (Exception ex1) { RaiseOnError(String.Format("{0} - Error starting script blocking in catch of script executor. {1}", CompilerName, ex1)); }
            }
        }

        /// <summary>
        /// Runs the script on the calling thread and returns when it ends, is cancelled or fails.
        /// </summary>
        public override void StartScriptBlocking(string script)
        {
            try
            {
                // Unlike the async start, a running script is left alone and this call just
                // returns.
                if (IsScriptRunning)
                {
                    return;
                }
                if (script == String.Empty || script == null )
                {
                    return;
                }


                if (!_cachedScript.Equals(script))
                {
                    _cachedScript = script;
                    _cachedCommands = Compiler.Compile(script);
                }

                // Clears any earlier cancel request, because otherwise the check at the top of
                // threadWorker would end this run at once.
                _ts.ResetCancellation();
                // Passes the scheduler's current task id so that StopScript, which cancels the
                // current task, can still stop this run.
                threadWorker(_ts, _ts.CurrentTaskId, _cachedCommands);
            }
            catch (Exception ex)
            {
                try
                {
                    string result;
                    if (_command != null)
                    {
                        result = String.Format("Error on line {0}: {1}", _command.OriginalLineNumber, ex.Message);
                    }
                    else
                    {
                        result = String.Format("Error: {0}", ex.Message);
                    }
                    RaiseOnResult(result);

                    RaiseOnDone(TimeSpan.FromSeconds(0));
                }
                catch (Exception ex1) { RaiseOnError(String.Format("{0} - Error starting script blocking in catch of script executor. {1}", CompilerName, ex1)); }
            }
        }

        /// <summary>
        /// Returns the handler's or evaluator's text for the first command of the line. It returns
        /// "OK" when that text is empty and "Error: message" when the command throws. Extra
        /// commands on the line are ignored, and jumps are not followed.
        /// </summary>
        public override string ExecuteScriptSingleLine(string line)
        {
            string output = String.Empty;
            try
            {
                if (line == null)
                {
                    return String.Empty;
                }

                if (IsScriptRunning)
                {
                    return "Already Running";
                }

                // The flag is set after the running check, so a running script keeps its waits.
                // With it set, WaitFor and WaitForChange return at once instead of blocking the
                // caller.
                _singleLine = true;

                line = line.Trim();
                if (line == String.Empty)
                {
                    return String.Empty;
                }

                // Compiles into _commands without touching the script cache, so a later
                // StartScript call with the cached text still skips compilation.
                _commands = Compiler.Compile(line);


                if (_commands.Length > 0)
                {
                    _command = _commands[0];
                    output = doCommand();
                    if (output == String.Empty)
                    {
                        output = "OK";
                    }
                }
            }
            catch (Exception ex)
            {
                output = String.Format("Error: {0}", ex.Message);
            }

            return output;
        }

        /// <summary>
        /// Refers to the task recorded in _taskId, which is the one threadWorker last started.
        /// </summary>
        public bool IsCancelRequested
        {
            get
            {
                return _ts.IsCancelRequested(_taskId);
            }
        }

        /// <summary>
        /// Used both as the scheduler callback and as the body of the blocking start, and o must be
        /// a Command[]. A run that gets past the first cancel check always raises done from the
        /// finally block.
        /// </summary>
        private void threadWorker(EZTaskScheduler sender, int taskId, object o)
        {
            _taskId = taskId;
            // A task cancelled before it begins returns without raising start or done events.
            if (sender.IsCancelRequested(taskId))
            {
                return;
            }

            DateTime start = DateTime.Now;

            try
            {
                RaiseOnStart();

                _commands = (Command[])o;
                // Clears the single-line flag so that WaitFor and WaitForChange block again inside
                // scripts.
                _singleLine = false;

                // Each run starts at the first command with an empty Goto return stack.
                _returnStack.Clear();
                _commandIndex = 0;
                // An empty script returns here, but the finally block still raises done.
                if (_commands.Length == 0)
                {
                    return;
                }

                do
                {
                    _command = _commands[_commandIndex];

                    doCommand();


                    // A GotoLineNo on the command wins. Otherwise the index, possibly moved by the
                    // handler, advances by one. For example, an If whose FailedLineNo is 7 sets
                    // the index to 6, and the increment here runs command 7.
                    if (_command.GotoLineNo != -1)
                    {
                        _commandIndex = _command.GotoLineNo;
                    }
                    else
                    {
                        _commandIndex++;
                    }

                    // Running past the last command is the normal end of a run, and a jump beyond
                    // the array also ends it.
                    if (_commandIndex >= _commands.Length)
                    {
                        // We Are Done
                        return;
                    }
                } while (!sender.IsCancelRequested(taskId));
                return;
            }
            catch (Exception ex)
            {
                // Any exception ends the run and is reported as "Error on line N: message". It is
                // reported as an empty result if no command was set.
                try
                {
                    string result = String.Empty;
                    if (_command != null)
                    {
                        result = String.Format("Error on line {0}: {1}", _command.OriginalLineNumber, ex.Message);
                    }
                    RaiseOnResult(result);
                }
                catch (Exception ex2) { RaiseOnError(String.Format("{0} - Error in catch of script executor. {1}", CompilerName, ex2)); }
            }
            finally
            {
                try
                {
                    // Done reports wall-clock time since threadWorker began, including time spent
                    // waiting.
                    TimeSpan done = DateTime.Now.Subtract(start);
                    RaiseOnDone(done);
                }
                catch (Exception ex) { RaiseOnError(String.Format("{0} - Error in finalizer of script executor. {1}", CompilerName, ex)); }
            }
        }

        /// <summary>
        /// The returned string matters only to ExecuteScriptSingleLine, because threadWorker
        /// discards it.
        /// </summary>
        private string doCommand()
        {    
            switch (_command.OpCode)
            {
                case OpCodeConditions.If:
                    return doIf();

                case OpCodeConditions.ElseIf:
                    return doElseIf();

                case OpCodeConditions.Else:
                    return doElse();

                case OpCodeConditions.EndIf:
                    return doEndIf();

                case OpCodeConditions.Goto:
                    return doGoto();

                case OpCodeConditions.Return:
                    return doReturn();

                case OpCodeConditions.Halt:
                    // Halt only requests cancellation, and the loop check after this command ends
                    // the run.
                    StopScript();
                    return String.Empty;

                case OpCodeConditions.AssignVariable:
                    return doAssignVariable();

                case OpCodeConditions.Repeat:
                    return doRepeat();

                case OpCodeConditions.EndRepeat:
                    return doEndRepeat();

                case OpCodeConditions.RepeatUntil:
                    return doRepeatUntil();

                case OpCodeConditions.EndRepeatUntil:
                    return doEndRepeatUntil();

                case OpCodeConditions.RepeatWhile:
                    return doRepeatWhile();

                case OpCodeConditions.EndRepeatWhile:
                    return doEndRepeatWhile();

                case OpCodeConditions.AppendArray:
                    return doAppendArray();

                case OpCodeConditions.ComReadBinary:
                    return doComReadBinary();

                case OpCodeConditions.ComWriteBinary:
                    return doComWriteBinary();

                case OpCodeConditions.DefineArray:
                    return doDefineArray();

                case OpCodeConditions.FillArray:
                    return doFillArray();

                case OpCodeConditions.I2CReadBinary:
                    return doI2CReadBinary();

                case OpCodeConditions.I2CWriteBinary:
                    return doI2CWriteBinary();

                // Labels are just jump targets and do nothing when reached.
                case OpCodeConditions.Label:
                    return String.Empty;

                case OpCodeConditions.Sort:
                    return doSort();

                case OpCodeConditions.UARTReadBinary:
                    return doUARTReadBinary();

                case OpCodeConditions.UARTWriteBinary:
                    return doUARTWriteBinary();

                case OpCodeConditions.WaitFor:
                    return doWaitFor();

                case OpCodeConditions.WaitForChange:
                    return doWaitForChange();

                case OpCodeConditions.ControlCommand:
                    return doControlCommand();

                default:
                    // Any opcode without its own case is evaluated as an expression from its
                    // original text, and the result's text is returned.
                    return _eval.Evaluate(_command.OriginalText).ToString();
            }
        }

        /// <summary>
        /// Sends every element of an array variable, in order, as one byte each to the I2C device
        /// on the chosen board.
        /// </summary>
        private string doI2CWriteBinary()
        {
            int boardIndex = _eval.EvaluateInt(_command.Params[0]);
            Byte i2cAddress = _eval.EvaluateByte(_command.Params[1]);
            string variableName = _command.Params[2];
            List<byte> out1 = new List<byte>();
            if (VariableManager.IsVariableArray(variableName) == false)
            {
                throw new Exception(String.Format("Variable {0} is not an array", variableName));
            }

            foreach (VariableManager.VariableTypeCls cell in VariableManager.VariablesArray[variableName])
            {
                // Convert.ToByte throws for values outside 0-255 or for non-numeric text, which
                // ends the run through threadWorker's catch.
                out1.Add(Convert.ToByte(cell.Value));
            }
            TALBERELManager.EZBs[boardIndex].I2C.Write(i2cAddress, out1.ToArray());
            return String.Empty;
        }
        /// <summary>
        /// Replaces the named variable with an array holding the decimal text of each byte read.
        /// For example, a byte 0x0A becomes "10".
        /// </summary>
        private string doI2CReadBinary()
        {
            int boardIndex = _eval.EvaluateInt(_command.Params[0]);
            Byte deviceAddress = _eval.EvaluateByte(_command.Params[1]);
            // The count is evaluated as a byte, so it must fit in 0-255.
            Byte bytesToRead = _eval.EvaluateByte(_command.Params[2]);
            string variableName = _command.Params[3];

            // delete old variable
            VariableManager.ClearVariable(variableName);

            byte[] results1 = TALBERELManager.EZBs[boardIndex].I2C.Read(deviceAddress, bytesToRead);
            List<string> results = new List<string>();
            foreach (byte b in results1)
            {
                results.Add(b.ToString());
            }

            VariableManager.CreateVariableArray(variableName, results.ToArray());
            return String.Empty;
        }

        /// <summary>
        /// Same as doI2CReadBinary, but reads from a UART expansion port with an int byte count.
        /// </summary>
        private string doUARTReadBinary()
        {
            int boardIndex = _eval.EvaluateInt(_command.Params[0]);
            int port = _eval.EvaluateInt(_command.Params[1]);
            int bytesToRead = _eval.EvaluateInt(_command.Params[2]);
            string variableName = _command.Params[3];

            // delete old variable
            VariableManager.ClearVariable(variableName);

            byte[] results1 = TALBERELManager.EZBs[boardIndex].Uart.UARTExpansionRead(port, bytesToRead);
            List<string> results = new List<string>();
            foreach (byte b in results1)
            {
                results.Add(b.ToString());
            }

            VariableManager.CreateVariableArray(variableName, results.ToArray());
            return String.Empty;
        }

        /// <summary>
        /// Same as doI2CWriteBinary, but writes the array's bytes to a UART expansion port.
        /// </summary>
        private string doUARTWriteBinary()
        {
            int boardIndex = _eval.EvaluateInt(_command.Params[0]);
            int port = _eval.EvaluateInt(_command.Params[1]);
            string variableName = _command.Params[2];
            List<byte> out1 = new List<byte>();
            if (VariableManager.IsVariableArray(variableName) == false)
            {
                throw new Exception(String.Format("Variable {0} is not an array", variableName));
            }

            foreach (VariableManager.VariableTypeCls cell in VariableManager.VariablesArray[variableName])
            {
                out1.Add(Convert.ToByte(cell.Value));
            }
            TALBERELManager.EZBs[boardIndex].Uart.UARTExpansionWrite(port, out1.ToArray());
            return String.Empty;
        }

        /// <summary>
        /// Evaluates the text inside the If's parentheses without substituting variables first. On
        /// false it jumps so that FailedLineNo runs next, and on true it falls into the body. The
        /// outcome is stored on the command at ConditionStartLineNo, where the chain's ElseIf and
        /// Else commands read it.
        /// </summary>
        private string doIf()
        {
            String condition = _command.OriginalText;

            // strip off if stuff
            condition = Common.StrRemoveToStart(condition, '(');
            condition = Common.StrRemoveToEnd(condition, ')');

            // Evaluate the condition
            if (!_eval.EvaluateBool(condition))
            {
                _commandIndex = (_command.FailedLineNo - 1);
                _commands[_command.ConditionStartLineNo].ConditionHasBeenHandled = false;
            }
            else
            {
                _commands[_command.ConditionStartLineNo].ConditionHasBeenHandled = true;
            }

            // A FailedLineNo of 0 would give -1. It is clamped to 0, and after the increment
            // command 1 runs next.
            if (_commandIndex < 0)
            {
                _commandIndex = 0;
            }

            return String.Empty;
        }

        private string doElseIf()
        {
            if (_commands[_command.ConditionStartLineNo].ConditionHasBeenHandled)
            {
                // Any other conditions will have already been tested
                // So we can just jump to the end
                _commandIndex = _command.ConditionEndLineNo;
                return String.Empty;
            }

            // The condition is cut out as in doIf, but variable values are substituted into the
            // text before it is evaluated.
            String condition = _command.OriginalText;

            // strip off if stuff
            condition = Common.StrRemoveToStart(condition, '(');
            condition = Common.StrRemoveToEnd(condition, ')');

            // check for variable substitution
            condition = VariableManager.SubsituteWithValues(condition);

            // Evaluate the condition
            if (!_eval.EvaluateBool(condition))
            {
                _commandIndex = (_command.FailedLineNo - 1);
                _commands[_command.ConditionStartLineNo].ConditionHasBeenHandled = false;
            }
            else
            {
                _commands[_command.ConditionStartLineNo].ConditionHasBeenHandled = true;
            }

            if (_commandIndex < 0)
            {
                _commandIndex = 0;
            }

            return String.Empty;
        }

        /// <summary>
        /// If an earlier branch of the chain ran, Else jumps to ConditionEndLineNo and the loop
        /// moves one past it. Otherwise execution continues into the Else body.
        /// </summary>
        private string doElse()
        {
            if (_commands[_command.ConditionStartLineNo].ConditionHasBeenHandled)
            {
                _commandIndex = _command.ConditionEndLineNo;
            }
            return String.Empty;
        }

        private string doEndIf()
        {
            return String.Empty;
        }

        /// <summary>
        /// Only records where the call came from, because the jump itself comes from the command's
        /// GotoLineNo in threadWorker. Past 10000 entries the oldest is dropped, so Goto chains
        /// that never return lose their earliest return points instead of growing without limit.
        /// </summary>
        private string doGoto()
        {
            _returnStack.Add(_commandIndex);
            if (_returnStack.Count > 10000)
            {
                _returnStack.RemoveAt(0);
            }
            return String.Empty;
        }

        /// <summary>
        /// Pops the last Goto index and clears this command's GotoLineNo so that threadWorker
        /// increments from that index. A Goto at index 4 therefore resumes at 5. With an empty
        /// stack nothing changes.
        /// </summary>
        private string doReturn()
        {
            if (_returnStack.Count == 0)
            {
                return String.Empty;
            }

            _command.GotoLineNo = -1;
            _commandIndex = _returnStack[_returnStack.Count - 1];
            _returnStack.RemoveAt(_returnStack.Count - 1);
            return String.Empty;
        }

        /// <summary>
        /// With two params the second is evaluated and stored under the name in the first. With one
        /// param, variable substitution is run on it and the result is discarded. Any other count
        /// throws.
        /// </summary>
        private string doAssignVariable()
        {
            if (_command.Params.Count == 1)
            {
                VariableManager.SubsituteWithValues(_command.Params[0].Trim());
                return  String.Empty;
            }
            if (_command.Params.Count == 2)
            {
                var name = _command.Params[0].Trim();
                var value = _eval.Evaluate(_command.Params[1]).ToString();
                // Element assignment: "$a[2+1]" splits into "$a" and "2+1", the index evaluates to
                // 3, the name is cut to "$a", and element 3 is set.
                if (name.Contains("[") && name.EndsWith("]"))
                {
                    string [] parts = name.Replace("]", "").Split('[');
                    string arrayName = parts[0].Trim();
                    int pos = _eval.EvaluateInt(parts[1].Trim());
                    name = name.Remove(name.IndexOf('['));

                    // Numeric results are stored as decimal. Other text is stored with each double
                    // quote escaped, so a"b becomes a\"b.
                    if (Common.IsNumeric(value))
                    {
                        VariableManager.SetVariable(name, Convert.ToDecimal(value), pos);
                    }
                    else
                    {
                        VariableManager.SetVariable(name, value.Replace("\"", "\\\""), pos);
                    }
                }
                else
                {
                    if (Common.IsNumeric(value))
                    {
                        VariableManager.SetVariable(name, Convert.ToDecimal(value));
                    }
                    else
                    {
                        VariableManager.SetVariable(name, value.Replace("\"", "\\\""));
                    }
                }

                return String.Empty;
            }
            throw new Exception(String.Format("Unable to parse '{0}', paramCnt: {1}", _command.OriginalText, _command.Params.Count));
        }
        private string doComWriteBinary()
        {
            return String.Empty;
        }

        private string doComReadBinary()
        {
            return String.Empty;
        }

        /// <summary>
        /// Polls every 10 ms and returns when the first parameter's evaluated text differs from its
        /// value when the command started, when the run is cancelled, or when the timeout passes.
        /// </summary>
        private string doWaitForChange()
        {
            if (_singleLine)
            {
                return String.Empty;
            }

            // -1 means no timeout, which is also what an explicit -1 argument gives.
            int timeout = -1;
            if (_command.Params.Count == 2)
            {
                timeout = _eval.EvaluateInt(_command.Params[1]);
            }

            // Only sleep time is counted, in 10 ms steps after each poll. A timeout of 25 ends
            // after the third poll (tick 30), and a timeout of 0 ends after the first.
            int tick = 0;
            var origVal = _eval.EvaluateString(_command.Params[0]);
            while (true)
            {
                Thread.Sleep(10);
                var newVal = _eval.EvaluateString(_command.Params[0]);
                if (origVal != newVal)
                {
                    // THey are no longer equal
                    return String.Empty;
                }

                if (_ts.IsCancelRequested(_taskId))
                {
                    return String.Empty;
                }
                if (timeout != -1)
                {
                    tick += 10;
                    if (tick >= timeout)
                    {
                        break;
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Same loop as doWaitForChange, but returns once the expression is true. The first check
        /// follows a 10 ms sleep, so even an already-true condition costs one poll.
        /// </summary>
        private string doWaitFor()
        {
            if (_singleLine)
            {
                return String.Empty;
            }

            int timeout = -1;
            if (_command.Params.Count == 2)
            {
                timeout = _eval.EvaluateInt(_command.Params[1]);
            }

            int tick = 0;
            while (true)
            {
                Thread.Sleep(10);
                if (_eval.EvaluateBool(_command.Params[0]) == true )
                {                 
                    // condition is now true
                    return String.Empty;
                }

                if (_ts.IsCancelRequested(_taskId))
                {
                    return String.Empty;
                }
                if (timeout != -1)
                {
                    tick += 10;
                    if (tick >= timeout)
                    {
                        break;
                    }
                }
            }
            return String.Empty;
        }

        private string doAppendArray()
        {
            string arrayName = _command.Params[0];
            string value = _eval.EvaluateString(_command.Params[1]);
            VariableManager.AppendToVariableArray(arrayName, value);

            return String.Empty;
        }

        /// <summary>
        /// The size must be at least 1. The optional third param gives the value for every element,
        /// and an empty string is used otherwise.
        /// </summary>
        private string doDefineArray()
        {
            string arrayName = _command.Params[0];
            int size = _eval.EvaluateInt(_command.Params[1]);
            string value = String.Empty;

            if (size <= 0)
            {
                throw new Exception("Size must be 1 or greater");
            }
            if (_command.Params.Count > 2)
            {
                value = _eval.EvaluateString(_command.Params[2]);
            }

            VariableManager.CreateVariableArray(arrayName, value, size);

            return String.Empty;
        }

        private string doFillArray()
        {
            string arrayName = _command.Params[0];
            string value = _eval.EvaluateString(_command.Params[1]);

            VariableManager.FillVariableArray(arrayName, value);

            return String.Empty;
        }

        /// <summary>
        /// Only sets the loop variable to its start value. Stop and increment are evaluated too, so
        /// a bad expression fails on entry, while stepping and the end test happen in doEndRepeat.
        /// </summary>
        private string doRepeat()
        {
            string varName = _command.Params[0];
            decimal start = _eval.EvaluateDecimal(_command.Params[1]);
            decimal stop = _eval.EvaluateDecimal(_command.Params[2]);
            decimal increment = _eval.EvaluateDecimal(_command.Params[3]);

            VariableManager.SetVariable(varName, start);

            return String.Empty;
        }

        /// <summary>
        /// Re-evaluates the Repeat's parameters on every pass and steps the variable's current
        /// value toward stop, which counts up when start &lt; stop and down otherwise.
        /// </summary>
        private string doEndRepeat()
        {
            Command repeat = _commands[_command.RepeatLineNo];
            string varName = repeat.Params[0];
            decimal start = _eval.EvaluateDecimal(repeat.Params[1]);
            decimal stop = _eval.EvaluateDecimal(repeat.Params[2]);
            decimal increment = _eval.EvaluateDecimal(repeat.Params[3]);

            // The value is read back from the variable, so changes made in the body affect the
            // count.
            decimal val = Convert.ToDecimal(VariableManager.SubsituteWithValues(varName));

            // For example, with Repeat($i,1,3,1), after the pass with $i = 3 the value 4 exceeds
            // 3. The index then goes to FailedLineNo, execution continues after it, and $i stays
            // 3.
            if (start < stop)
            {
                val += increment;
                if (val > stop)
                {
                    _commandIndex = repeat.FailedLineNo;
                    return String.Empty;
                }
            }
            else
            {
                // Equal start and stop also count down. Repeat($i,5,5,1) gives 4 < 5 after the
                // first pass, so the body runs once.
                val -= increment;
                if (val < stop)
                {
                    _commandIndex = repeat.FailedLineNo;
                    return String.Empty;
                }
            }

            VariableManager.SetVariable(varName, val);
            // Going back to the Repeat index makes the body's first command run next, so Repeat
            // never resets the variable mid-loop.
            _commandIndex = _command.RepeatLineNo;

            return String.Empty;
        }

        /// <summary>
        /// Tested on entry: a condition already true skips the body, resuming after FailedLineNo.
        /// </summary>
        private string doRepeatUntil()
        {
            bool value = _eval.EvaluateBool(_command.Params[0]);
            if (value)
            {
                _commandIndex = _command.FailedLineNo;
            }

            return String.Empty;
        }

        private string doEndRepeatUntil()
        {
            Command repeat = _commands[_command.RepeatLineNo];

            // Re-tests the Repeat's ParamRaw. Returning to RepeatLineNo resumes at the body's
            // first command, so RepeatUntil itself is not run again.
            bool value = _eval.EvaluateBool(repeat.ParamRaw);
            if (value)
            {
                _commandIndex = repeat.FailedLineNo;
            }
            else
            {
                _commandIndex = _command.RepeatLineNo;
            }


            return String.Empty;
        }

        /// <summary>
        /// Tested on entry: a false condition skips the body, resuming after FailedLineNo.
        /// </summary>
        private string doRepeatWhile()
        {
            bool value = _eval.EvaluateBool(_command.Params[0]);
            if (!value)
            {
                _commandIndex = _command.FailedLineNo;
            }

            return String.Empty;
        }

        private string doEndRepeatWhile()
        {
            Command repeat = _commands[_command.RepeatLineNo];
            // Loops back to the body while the Repeat's ParamRaw stays true, and leaves through
            // FailedLineNo once it is false.
            bool value = _eval.EvaluateBool(repeat.ParamRaw);

            if (!value)
            {
                _commandIndex = repeat.FailedLineNo;
            }
            else
            {
                _commandIndex = _command.RepeatLineNo;
            }


            return String.Empty;
        }

        private string doSort()
        {
            string variableName = _command.Params[0];
            // Asc and Ascending sort by element Value ascending, and any other direction sorts
            // descending. The array variable is replaced with a new sorted array.
            Helper.AscendDescendEnum direction = Helper.GetAscendingDescending(_command.Params[1]);

            if (VariableManager.IsVariableArray(variableName) == false)
            {
                throw new Exception(String.Format("Variable {0} is not an array", variableName));
            }

            // toArray fixes a bug that cause doing a sort inside of the sort to fail
            if (direction == Helper.AscendDescendEnum.Asc || direction == Helper.AscendDescendEnum.Ascending)
            {
                VariableManager.VariablesArray[variableName] = VariableManager.VariablesArray[variableName].OrderBy(m => m.Value).ToArray();
            }
            else
            {
                VariableManager.VariablesArray[variableName] = VariableManager.VariablesArray[variableName].OrderByDescending(m => m.Value).ToArray();
            }

            return String.Empty;
        }

        private string doControlCommand()
        {
            // A bare second argument is wrapped in quotes so the evaluator reads it as literal
            // text. The change is written back to the command, so later passes see it already
            // quoted and leave it alone.
            if (!_command.Params[1].StartsWith("$") && !_command.Params[1].StartsWith("\""))
            {
                _command.Params[1] = "\"" + _command.Params[1] + "\"";
            }
            string windowName = _eval.EvaluateString(_command.Params[0]);
            string cmd = _eval.EvaluateString(_command.Params[1]);

            List<string> cmdParams = new List<string>();
            // Arguments from index 2 on are evaluated to strings and passed in their original
            // order.
            for (int i = 2; i < _command.Params.Count; i++)
            {
                cmdParams.Add(_eval.EvaluateString(_command.Params[i]));
            }
            FormMainMenu.SendFormCommand(windowName, cmd, cmdParams.ToArray());

            return String.Empty;
        }

    }
}
