/*
 * Backs the global functions that the JavaScript engine gives scripts for navigation, control
 * commands, sleeping and global variables. Methods run on the script's thread. Page pushes and
 * pops are queued to the UI thread with Device.BeginInvokeOnMainThread and are not awaited, so
 * each call returns before the page changes. The Jint engine passed to the constructor is used
 * only by Sleep, which checks its cancellation and loop flags. Variables go through
 * VariableManager: on reads, numeric strings become doubles and surrounding quotes are stripped;
 * on writes, arrays and booleans are mapped first.
 */
using ARC.Config;
using ARC.Forms;
using ARC.Forms.Blockly;
using ARC.Forms.RoboScratch;
using TALBEREL;
using Jint;
using System;
using System.Threading;
using Xamarin.Forms;

namespace ARC.Scripting.JavaScript
{
    class BaseCmds
    {
        /// <summary>
        /// Read only by Sleep; when it is null, a long sleep ends after its first 100 ms slice.
        /// </summary>
        Engine _engine;
        public BaseCmds(Engine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// Pops the top page of the main navigation stack; the pop is queued on the UI thread, so
        /// this returns at once.
        /// </summary>
        public void doCloseControl()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await FormMainMenu._NavigationPage.CurrentPage.Navigation.PopAsync();
            });
        }

        /// <summary>
        /// roboscratch and blockly are matched ignoring case and open their own pages. Any other
        /// name is looked up as a configuration form, and its activity page is pushed. The lookup
        /// runs on the calling thread and only the push is queued, so true is returned in every
        /// branch even though no page has changed yet.
        /// </summary>
        public bool ShowControl(string controlName)
        {
            if (controlName.Equals("roboscratch", StringComparison.OrdinalIgnoreCase))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new FormRoboScratch());
                });
            }
            else if (controlName.Equals("blockly", StringComparison.OrdinalIgnoreCase))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new FormBlockly());
                });
            }
            else
            {
                ConfigurationFormV2 form = FormMainMenu.GetConfigurationFormByName(controlName);
                var activityPage = FormMainMenu.GetActivityPage(form);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(activityPage);
                });
            }
            return true;
        }

        /// <summary>
        /// Converts the command and parameters with ToString and forwards them to
        /// FormMainMenu.SendFormCommand. The first null parameter ends the list: with p1 "a", p2
        /// null and p3 "b", only "a" is sent and "b" is dropped.
        /// </summary>
        public void ControlCommand(string controlName, object command, object p1, object p2, object p3, object p4, object p5, object p6)
        {
            if (p1 == null)
                FormMainMenu.SendFormCommand(controlName, command.ToString());
            else if (p2 == null)
                FormMainMenu.SendFormCommand(controlName, command.ToString(), p1.ToString());
            else if (p3 == null)
                FormMainMenu.SendFormCommand(controlName, command.ToString(), p1.ToString(), p2.ToString());
            else if (p4 == null)
                FormMainMenu.SendFormCommand(controlName, command.ToString(), p1.ToString(), p2.ToString(), p3.ToString());
            else if (p5 == null)
                FormMainMenu.SendFormCommand(controlName, command.ToString(), p1.ToString(), p2.ToString(), p3.ToString(), p4.ToString());
            else if (p6 == null)
                FormMainMenu.SendFormCommand(controlName, command.ToString(), p1.ToString(), p2.ToString(), p3.ToString(), p4.ToString(), p5.ToString());
            else
                FormMainMenu.SendFormCommand(controlName, command.ToString(), p1.ToString(), p2.ToString(), p3.ToString(), p4.ToString(), p5.ToString(), p6.ToString());
        }

        /// <summary>
        /// Sleeps in 100 ms slices, so a cancelled or loop-disabled script wakes within about 100
        /// ms instead of after the whole delay. Values of 100 or less sleep once and cannot be cut
        /// short.
        /// </summary>
        public void Sleep(int x)
        {
            if (x <= 100)
            {
                Thread.Sleep(x);
                return;
            }

            // Integer division: x = 250 runs two slices, 200 ms in all, and x = 199 runs one.
            for (int i = 0; i < (x / 100); i++)
            {
                Thread.Sleep(100);
                // Checked after each slice. A null engine, a cancellation request or AllowLoops
                // being false ends the wait early.
                if (_engine == null || _engine.CancelRequested || !_engine.AllowLoops)
                    return;
            }
        }

        public void SleepRandom(int low, int high)
        {
            // The random value comes from the primary controller and then goes through Sleep, so a
            // long random wait can still be cut short.
            int sleepAmount = TALBERELManager.PrimaryTALBEREL.GetRandomNumber(low, high);
            Sleep(sleepAmount);
        }

        public bool VarExists(string globalVariableName)
        {
            return VariableManager.DoesVariableExist(globalVariableName);
        }
        public object GetVar(string globalVariableName, object defaultValue)
        {
            // A non-null default is returned only when the variable does not exist. With a null
            // default, a missing name goes straight to VariableManager.
            if (defaultValue != null)
            {
                if (VarExists(globalVariableName) == false)
                    return defaultValue;
            }

            // A name such as list[2] reads one element: the closing bracket is trimmed and the
            // rest is split on '[', giving the name list and index 2.
            if (globalVariableName.Contains("[") && globalVariableName.EndsWith("]"))
            {
                globalVariableName = globalVariableName.TrimEnd(']');
                string[] variableWithIndex = globalVariableName.Split('[');
                globalVariableName = variableWithIndex[0];
                int variableIndex = Convert.ToInt32(variableWithIndex[1]);
                var varToReturn = VariableManager.GetVariable(globalVariableName, variableIndex);
                // Numeric values are returned as doubles, so scripts get numbers rather than
                // strings.
                if (Common.IsNumeric(varToReturn))
                {
                    return Convert.ToDouble(varToReturn);
                }
                // A value stored with surrounding quotes, such as "hi", loses its first and last
                // characters and is returned as hi.
                if (varToReturn.StartsWith("\""))
                {
                    varToReturn = varToReturn.Substring(1, varToReturn.Length - 2);
                }
                return varToReturn;
            }

            if (VariableManager.IsVariableArray(globalVariableName))
            {
                // The array is copied into a new object array of the size VariableManager reports,
                // and each element is converted the same way as a single value.
                object[] arrayToReturn = new object[VariableManager.GetArraySize(globalVariableName)];
                var varArray = VariableManager.VariablesArray[globalVariableName];
                for (int i = 0; i < arrayToReturn.Length; i++)
                {
                    if (Common.IsNumeric(varArray[i]))
                    {
                        arrayToReturn[i] = Convert.ToDouble(varArray[i].Value);
                    }
                    else if (varArray[i].Value.StartsWith("\""))
                    {
                        arrayToReturn[i] = varArray[i].Value.Substring(1, varArray[i].Value.Length - 2);
                    }
                }
                return arrayToReturn;
            }
            else
            {
                string varToReturn = VariableManager.GetVariable(globalVariableName);
                if (Common.IsNumeric(varToReturn))
                {
                    return Convert.ToDouble(varToReturn);
                }
                if (varToReturn.StartsWith("\""))
                {
                    varToReturn = varToReturn.Substring(1, varToReturn.Length - 2);
                }
                return varToReturn;
            }
        }
        public void SetVar(string globalVariableName, object value)
        {
            // A .NET array recreates the variable as an array of the same length and sets each
            // element by index.
            if (value is Array)
            {
                Array arrayToSet = (Array)value;
                VariableManager.CreateVariableArray(globalVariableName, arrayToSet.Length);
                for (int i = 0; i < arrayToSet.Length; i++)
                {
                    VariableManager.SetVariable(globalVariableName, arrayToSet.GetValue(i), i);
                }
            }
            else if (value is Boolean)
            {
                // true is stored as 1 and false as 0; any other value is passed on unchanged.
                VariableManager.SetVariable(globalVariableName, Convert.ToBoolean(value) ? 1 : 0);
            }
            else
            {
                VariableManager.SetVariable(globalVariableName, value);
            }
        }
    }
}
