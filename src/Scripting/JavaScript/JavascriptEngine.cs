/*
 * Runs JavaScript on a Jint engine, exposes helper objects as script globals and reports through
 * the events of ScriptEngineBase. init builds the engine with CLR access and registers each helper
 * under its JavaScriptObjectName. It also adds global functions backed by BaseCmds and upper- and
 * lower-case constants for servo and ADC ports, then raises the static OnSetValues so other code
 * can add its own globals. Both start methods end in _ts_OnEventToRun, which sets the running
 * flag, raises start, error and done events, and afterwards returns the engine to its global
 * context. StopScript requests cancellation on the Jint engine, and BaseCmds.Sleep polls the same
 * flag.
 */
using System;
using System.Linq;
using ARC.Scripting.JavaScript.Helpers;
using System.Collections.Generic;
using Jint;
using Jint.Native;
using System.Diagnostics;
using Console = ARC.Scripting.JavaScript.Helpers.Console;
using Movement = ARC.Scripting.JavaScript.Helpers.Movement;
using System.Reflection;
using System.Text;
using Jint.Runtime.Descriptors;
using Jint.Native.Object;

namespace ARC.Scripting.JavaScript
{
    public class JavascriptEngine : ScriptEngineBase
    {
        public Engine JintEngine { get; private set; }

        /// <summary>
        /// Queued scripts run in this scheduler's OnEventToRun handler; blocking runs call the same
        /// handler directly.
        /// </summary>
        TALBEREL.EZTaskScheduler _ts;
        /// <summary>
        /// Volatile because it is written on the running thread and read through IsScriptRunning
        /// from other threads. Only full script runs set it; ExecuteScriptSingleLine does not.
        /// </summary>
        volatile bool _isRunning = false;
        BaseCmds _base;
        ADC _adc;
        Audio _audio;
        Digital _digital;
        Helpers.TALBEREL _talberel;
        Console _console;
        I2C _i2c;
        File _file;
        Movement _movement;
        Servo _servo;
        UART _uart;
        Utility _utility;
        PWM _pwm;
        Ping _ping;


        public delegate void OnSetValuesHandler(JavascriptEngine javascriptEngine);
        /// <summary>
        /// Static, so one subscriber sees every engine instance. It is raised at the end of init
        /// and again before each execution, so subscribers apply their values again before every
        /// run.
        /// </summary>
        public static event OnSetValuesHandler OnSetValues;

        public delegate void OnUnsetValuesHandler(JavascriptEngine javascriptEngine);
        /// <summary>
        /// Per instance; raised from DisposeOverride after the scheduler has been disposed.
        /// </summary>
        public event OnUnsetValuesHandler OnUnsetValues;

        /// <summary>
        /// A new GUID serves as the compiler name when none is given.
        /// </summary>
        public JavascriptEngine() : base(Guid.NewGuid().ToString())
        {
            init();
        }

        public JavascriptEngine(string compilerName) : base(compilerName)
        {
            init();
        }

        void init()
        {
            // The handler is attached right after the scheduler is created, before any script can
            // be queued.
            _ts = new TALBEREL.EZTaskScheduler(CompilerName, true);
            _ts.OnEventToRun += _ts_OnEventToRun;
            // AllowClr lets scripts reach .NET namespaces and types directly, besides the objects
            // registered below.
            JintEngine = new Engine(cfg => cfg.AllowClr());
            _adc = new ADC(this);
            _audio = new Audio(this);
            _digital = new Digital(this);
            _console = new Console(this);
            _talberel = new Helpers.TALBEREL(this);
            _i2c = new I2C(this);
            _file = new File(this);
            _movement = new Movement(this);
            _servo = new Servo(this);
            _uart = new UART(this);
            _pwm = new PWM(this);
            _ping = new Ping(this);
            _utility = new Utility(this);

            // Each helper becomes a global under its own JavaScriptObjectName, ADC for the ADC
            // helper. GetMethodsFromReflectionForIntellisense later finds them again by scanning
            // the globals for DynamicCommandTemplate values.
            JintEngine.SetValue(_adc.JavaScriptObjectName, _adc);
            JintEngine.SetValue(_audio.JavaScriptObjectName, _audio);
            JintEngine.SetValue(_digital.JavaScriptObjectName, _digital);
            JintEngine.SetValue(_console.JavaScriptObjectName, _console);
            JintEngine.SetValue(_talberel.JavaScriptObjectName, _talberel);
            JintEngine.SetValue(_i2c.JavaScriptObjectName, _i2c);
            JintEngine.SetValue(_movement.JavaScriptObjectName, _movement);
            JintEngine.SetValue(_servo.JavaScriptObjectName, _servo);
            JintEngine.SetValue(_file.JavaScriptObjectName, _file);
            JintEngine.SetValue(_uart.JavaScriptObjectName, _uart);
            JintEngine.SetValue(_pwm.JavaScriptObjectName, _pwm);
            JintEngine.SetValue(_ping.JavaScriptObjectName, _ping);
            JintEngine.SetValue(_utility.JavaScriptObjectName, _utility);

            // halt lets a script stop itself through the same cancellation request as StopScript.
            JintEngine.SetValue("halt", new Action(StopScript));
            JintEngine.SetValue("print", new Action<object>(print));
            JintEngine.SetValue("printHex", new Action<object>(printHex));
            // BaseCmds gets the Jint engine itself so Sleep can watch its cancellation flag.
            _base = new BaseCmds(JintEngine);

            JintEngine.SetValue("EZBs", TALBERELManager.EZBs);
            JintEngine.SetValue("varExists", new Func<string, bool>(s => _base.VarExists(s)));
            JintEngine.SetValue("getVar", new Func<string, object, object>((s, o) => _base.GetVar(s, o)));
            JintEngine.SetValue("setVar", new Action<string, object>(_base.SetVar));
            JintEngine.SetValue("sleep", new Action<int>(_base.Sleep));
            // controlCommand, showControl and closeControl are each registered under both
            // first-letter cases, so scripts may use either spelling. The showControl lambdas
            // discard the bool result.
            JintEngine.SetValue("controlCommand", new Action<string, object, object, object, object, object, object, object>(_base.ControlCommand));
            JintEngine.SetValue("ControlCommand", new Action<string, object, object, object, object, object, object, object>(_base.ControlCommand));
            JintEngine.SetValue("showControl", new Action<string>((s) => _base.ShowControl(s)));
            JintEngine.SetValue("ShowControl", new Action<string>((s) => _base.ShowControl(s)));
            JintEngine.SetValue("closeControl", new Action(() => _base.doCloseControl()));
            JintEngine.SetValue("CloseControl", new Action(() => _base.doCloseControl()));

            // Each port enum value is added twice, upper- and lower-case, as its integer value. A
            // name present in both enums ends with the value set by the later ADC loop.
            foreach (TALBEREL.Servo.ServoPortEnum s in Enum.GetValues(typeof(TALBEREL.Servo.ServoPortEnum)))
            {
                JintEngine.SetValue(s.ToString().ToUpper(), (int)s);
                JintEngine.SetValue(s.ToString().ToLower(), (int)s);
            }
            foreach (TALBEREL.ADC.ADCPortEnum s in Enum.GetValues(typeof(TALBEREL.ADC.ADCPortEnum)))
            {
                JintEngine.SetValue(s.ToString().ToUpper(), (int)s);
                JintEngine.SetValue(s.ToString().ToLower(), (int)s);
            }

            OnSetValues?.Invoke(this);
        }

        /// <summary>
        /// Builds editor completion suggestions from the typed text. Built-in functions are matched
        /// by prefix, ignoring case. For a helper, text without a dot offers the global name
        /// followed by a dot. Text with a dot lists that helper's public non-virtual methods whose
        /// names start with the part after the dot. For example, ADC.get yields entries such as
        /// .get12Bit(port) and .get(port, talberelIndex).
        /// </summary>
        public string[] GetMethodsFromReflectionForIntellisense(string matchStr)
        {
            List<string> itemsToReturn = new List<string>();
            if ("halt".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("halt();");
            if ("print".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("print( txt );");
            if ("printHex".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("printHex( txt );");
            if ("EZBs".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("EZBs[]");
            if ("TALBEREL".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("TALBEREL");
            if ("FormMain".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("FormMain");
            if ("varExists".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("varExists( variableName )");
            if ("getVar".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
            {
                itemsToReturn.Add("getVar( variableName )");
                itemsToReturn.Add("getVar( variableName, defaultValue )");
            }
            if ("setVar".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("setVar( variableName, value );");
            if ("sleep".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("sleep( ms );");
            if ("controlCommand".StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                itemsToReturn.Add("controlCommand( windowName, command, [optional parameters] );");

            foreach (var kv in JintEngine.Global.GetOwnProperties())
            {
                // Each global is converted to its CLR object so helpers can be recognised by their
                // type.
                var val = kv.Value.Value.ToObject();
                if (val is DynamicCommandTemplate)
                {
                    string keyV = kv.Key.ToString();
                    if (matchStr.Contains("."))
                    {
                        // Only the first two dot-separated parts are used, and the key must equal
                        // the first part, ignoring case.
                        var matchParts = matchStr.Split('.');
                        if (keyV.Equals(matchParts[0], StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var m in val.GetType().GetMethods())
                            {
                                // Template property getters and GetType are excluded by name;
                                // ToString, GetHashCode and other virtual methods drop out through
                                // IsVirtual.
                                if (m.IsVirtual == false &&
                                    m.Name != "get_Engine" &&
                                    m.Name != "get_FriendlyDescription" &&
                                    m.Name != "get_JavaScriptObjectName" &&
                                    m.Name != "get_IsDisposing" &&
                                    m.Name != "get_JavascriptEngine" &&
                                    m.Name != "GetType")
                                {
                                    var mName = m.Name;
                                    if (mName.StartsWith(matchParts[1], StringComparison.OrdinalIgnoreCase))
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        foreach (var p in m.GetParameters())
                                        {
                                            if (sb.Length > 0)
                                                sb.Append(", ");
                                            sb.AppendFormat("{0}", p.Name);
                                        }
                                        // The first letter is lower-cased, so Get12Bit is offered
                                        // as get12Bit.
                                        mName = Common.LowerCaseFirstLetter(mName);
                                        sb.Insert(0, "." + mName + "(");
                                        sb.Append(")");
                                        // Only void methods get a trailing semicolon; ADC's
                                        // methods all return int and get none.
                                        if (m.ReturnType.ToString() == "System.Void")
                                            sb.Append(";");
                                        itemsToReturn.Add(sb.ToString());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (keyV.StartsWith(matchStr, StringComparison.OrdinalIgnoreCase))
                            itemsToReturn.Add(keyV + ".");
                    }
                }
            }
            return itemsToReturn.ToArray();
        }

        protected override void DisposeOverride()
        {
            // Order: the scheduler is disposed, subscribers are notified, then JintEngine is set
            // to null.
            _ts.Dispose();
            OnUnsetValues?.Invoke(this);
            JintEngine = null;
        }

        public override bool IsScriptRunning { get { return _isRunning; } }

        /// <summary>
        /// Lists script globals with their string values, sorted by name. An entry is skipped when
        /// its value's text starts with a marker such as function(), [object, NaN or undefined.
        /// Names that parse, ignoring case, as servo, digital or ADC port enum values are also
        /// skipped, which removes the port constants added in init.
        /// </summary>
        public System.Collections.Generic.KeyValuePair<string, string>[] GetVariables()
        {
            List<System.Collections.Generic.KeyValuePair<string,string>> vars = new List<System.Collections.Generic.KeyValuePair<string, string>>();
            foreach (var kv in JintEngine.Global.GetOwnProperties())
            {
                string val = kv.Value.Value.ToString();
                if (val.StartsWith("function()"))
                    continue;
                if (val == "Infinity")
                    continue;
                if (val.StartsWith("[object"))
                    continue;
                if (val.StartsWith("NaN"))
                    continue;
                if (val.StartsWith("∞"))
                    continue;
                if (val.StartsWith("undefined"))
                    continue;
                if (val.StartsWith("[Namespace:"))
                    continue;
                if (val.StartsWith("Javascript.JavascriptEngine"))
                    continue;
                if (Enum.TryParse(kv.Key, true, out TALBEREL.Servo.ServoPortEnum _))
                    continue;
                if (Enum.TryParse(kv.Key, true, out TALBEREL.Digital.DigitalPortEnum _))
                    continue;
                if (Enum.TryParse(kv.Key, true, out TALBEREL.ADC.ADCPortEnum _))
                    continue;
                vars.Add(new System.Collections.Generic.KeyValuePair<string, string>(kv.Key, kv.Value.Value.ToString()));
            }

            return vars.OrderBy(m => m.Key).ToArray();
        }

        public override void StartScriptBlocking(string script)
        {
            // Runs on the calling thread. It first clears any earlier cancellation on the
            // scheduler, then calls the same handler that queued runs use, passing the scheduler's
            // current task id.
            _ts.ResetCancellation();
            _ts_OnEventToRun(_ts, _ts.CurrentTaskId, script);
        }

        /// <summary>
        /// Evaluates one line and returns its completion value as text. Blank input returns empty
        /// without touching the engine. A JavaScript error is raised through OnError and gives an
        /// empty string, and cancellation also gives an empty string. Other errors are returned as
        /// their message text instead of being raised.
        /// </summary>
        public override string ExecuteScriptSingleLine(string line)
        {
            if (line.Trim() == string.Empty)
                return string.Empty;
            try
            {
                // Subscribers set their globals before the line runs, as they do for full scripts.
                OnSetValues?.Invoke(this);
                Engine res = JintEngine.Execute(line, false);
                return res.GetCompletionValue().ToString();
            }
            catch(Jint.Runtime.JavaScriptException jex)
            {
                RaiseOnError($"Execution Error Line {jex.LineNumber} Col {jex.Column} - {jex.Message}");
                return string.Empty;
            }
            catch(Jint.Runtime.CancelledException)
            {
                return string.Empty;
            }
            catch(AggregateException ae)
            {
                // Collects each inner exception's message, plus one level of its own inner
                // message, separated by spaces.
                StringBuilder sb = new StringBuilder();
                foreach (Exception ex in ae.InnerExceptions)
                {
                    sb.Append(ex.Message + " ");
                    if (ex.InnerException != null)
                        sb.Append(ex.InnerException.Message + " ");
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // A helper object's error comes wrapped by the reflection call that reached it.
                if (ex is TargetInvocationException)
                    ex = ex.InnerException;
                return ex.Message;
            }
            finally
            {
                // Runs whether or not the line threw. It re-enters the global environment with the
                // global object as this, so the next execution starts from global scope.
                JintEngine.EnterExecutionContext(JintEngine.GlobalEnvironment, JintEngine.GlobalEnvironment, JintEngine.Global);
            }
        }

        public override void StartScriptASync(string script)
        {
            // Queues the script and returns; the scheduler later raises OnEventToRun with the
            // script as its object.
            _ts.StartNew(script);
        }

        /// <summary>
        /// Shared run path for both start methods; o is the script text, taken with ToString.
        /// JavaScript errors are reported with line and column, and aggregate errors with their
        /// inner messages. Other errors are reported by message unless it is Stack empty.
        /// </summary>
        void _ts_OnEventToRun(TALBEREL.EZTaskScheduler sender, int taskId, object o)
        {
            Stopwatch sw = new Stopwatch();
            _isRunning = true;
            try
            {
                sw.Start();
                string code = o.ToString();

                RaiseOnStart();
                OnSetValues?.Invoke(this);
                // The script runs here, on whichever thread called the handler.
                Engine result = JintEngine.Execute(code, true);
            }
            catch (Jint.Runtime.JavaScriptException jex)
            {
                RaiseOnError($"Execution Error Line {jex.LineNumber} Col {jex.Column} - {jex.Message}");
            }
            catch (Jint.Runtime.CancelledException)
            {
                // Cancellation is not reported as an error. The return still passes through
                // finally, so OnDone is raised and the running flag is cleared.
                return;
            }
            catch (AggregateException ae)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception ex in ae.InnerExceptions)
                {
                    sb.Append(ex.Message + " ");
                    if (ex.InnerException != null)
                        sb.Append(ex.InnerException.Message + " ");
                }
                RaiseOnError(sb.ToString());
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException)
                    ex = ex.InnerException;
                if (ex.Message != "Stack empty.")
                    RaiseOnError(ex.Message);
            }
            finally
            {
                // The global context is restored before OnDone, and _isRunning is cleared last, so
                // OnDone handlers still see the script as running.
                JintEngine.EnterExecutionContext(JintEngine.GlobalEnvironment, JintEngine.GlobalEnvironment, JintEngine.Global);
                sw.Stop();
                RaiseOnDone(sw.Elapsed);
                _isRunning = false;
            }
        }

        public override void StopScript()
        {
            // Only a request: the script stops when Jint next checks the flag, or when Sleep or a
            // helper wait notices it.
            JintEngine.RequestCancellation();
        }

        void print(object o)
        {
            // null is reported as (NULL); anything else is reported through OnResult using
            // ToString.
            if (o == null)
                o = "(NULL)";
            RaiseOnResult(o.ToString());
        }

        void printHex(object o)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in o.ToString().ToCharArray())
                sb.AppendFormat("0x{0:X} ", (int)(byte)c);
            RaiseOnResult(sb.ToString());
        }
    }
}
