using ARC.Forms;
using ARC.Forms.Blockly;
using ARC.Forms.RoboScratch;
using System;
using System.Threading;
using Xamarin.Forms;

namespace ARC.Scripting.JavaScript.Helpers
{
    /// <summary>
    /// Kept out of renaming so scripts can call the public members by their declared names.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    class Utility : DynamicCommandTemplate
    {
        public Utility(JavascriptEngine engine) : base(engine, "Utility", "Utility methods")
        {
        }

        protected override void DisposeOverride()
        {
            
        }

        /// <summary>
        /// Gets the value of the specified bit of the provided value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bitPosition"></param>
        /// <returns></returns>
        public bool GetBit(int value, int bitPosition)
        {
            // bitPosition counts from the lowest bit; for example, GetBit(5, 2) checks the 4s bit
            // of binary 101.
            return global::TALBEREL.Functions.IsBitSet(value, bitPosition);
        }

        /// <summary>
        /// Converts bits to byte value.
        /// </summary>
        /// <param name="b7"></param>
        /// <param name="b6"></param>
        /// <param name="b5"></param>
        /// <param name="b4"></param>
        /// <param name="b3"></param>
        /// <param name="b2"></param>
        /// <param name="b1"></param>
        /// <param name="b0"></param>
        /// <returns></returns>
        public byte SetBits(bool b7, bool b6, bool b5, bool b4, bool b3, bool b2, bool b1, bool b0)
        {
            // Arguments run from the highest bit to the lowest, so
            // SetBits(false,false,false,false,false,true,false,true) gives 5.
            return global::TALBEREL.Functions.ToByteFromBinary(b7, b6, b5, b4, b3, b2, b1, b0);
        }

        /// <summary>
        /// Update checks are not performed on this platform.
        /// </summary>
        /// <returns>Always false.</returns>
        public bool CheckForUpdate()
        {
            return false;
        }

        public void CloseControl()
        {
            // Navigation has to run on the UI thread, and scripts call this from their own thread,
            // so the pop is queued and this method returns before it finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ((NavigableElement)FormMainMenu._NavigationPage.CurrentPage).Navigation.PopAsync();
            });
        }

        public void ShowControl(string controlName)
        {
            // RoboScratch and Blockly get a fresh page on every call instead of being looked up by
            // configuration name. A null controlName throws here.
            if (controlName.Equals("roboscratch", StringComparison.OrdinalIgnoreCase))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ((NavigableElement)FormMainMenu._NavigationPage.CurrentPage).Navigation.PushAsync(new FormRoboScratch());
                });
                return;
            }

            if (controlName.Equals("blockly", StringComparison.OrdinalIgnoreCase))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ((NavigableElement)FormMainMenu._NavigationPage.CurrentPage).Navigation.PushAsync(new FormBlockly());
                });
                return;
            }

            // Any other name is looked up among the configured forms, and the page is built on the
            // calling thread before the push is queued.
            var cf = FormMainMenu.GetConfigurationFormByName(controlName);
            var p = FormMainMenu.GetActivityPage(cf);

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ((NavigableElement)FormMainMenu._NavigationPage.CurrentPage).Navigation.PushAsync(p);
            });
        }

        /// <summary>
        /// Gets the size of the specified global variable if it is an array.
        /// </summary>
        /// <param name="globalVariableName">The name of the global variable.</param>
        /// <returns></returns>
        public int GetGlobalArraySize(string globalVariableName)
        {
            return VariableManager.GetArraySize(globalVariableName);
        }

        /// <summary>
        /// Populates the specified global variable if it is an array with the specified default value.
        /// </summary>
        /// <param name="globalVariableName">Ths name of the global variable.</param>
        /// <param name="defaultValue">The default value to populate each element with.</param>
        public void FillGlobalArray(string globalVariableName, object defaultValue)
        {
            VariableManager.FillVariableArray(globalVariableName, defaultValue);
        }

        /// <summary>
        /// Creates an array of the specified size as a global variable.
        /// </summary>
        /// <param name="globalVariableName">Ths name of the global variable.</param>
        /// <param name="size">Ths size of the global variable array.</param>
        public void DefineGlobalVariable(string globalVariableName, int size)
        {
            VariableManager.CreateVariableArray(globalVariableName, size);
        }

        /// <summary>
        /// Creates an array of the specified size as a global variable.
        /// </summary>
        /// <param name="globalVariableName">Ths name of the global variable.</param>
        /// <param name="defaultValue">The default value to populate the array with.</param>
        /// <param name="size">Ths size of the global variable array.</param>
        public void DefineGlobalVariable(string globalVariableName, int size, object defaultValue)
        {
            VariableManager.CreateVariableArray(globalVariableName, defaultValue, size);
        }

        /// <summary>
        /// Empties the specified global variable if it exists.
        /// </summary>
        /// <param name="globalVariableName">The name of the global variable.</param>
        public void ClearGlobalVariable(string globalVariableName)
        {
            VariableManager.ClearVariable(globalVariableName);
        }

        /// <summary>
        /// Executes the specified file as though the user had opened the file explorer and chose to open the passed parameter file
        /// </summary>
        /// <param name="filename"></param>
        public void Exec(string filename)
        {
            Exec(filename, string.Empty);
        }

        /// <summary>
        /// Executes the specified file as though the user had opened the file explorer and chose to open the passed parameter file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="arguments"></param>
        public void Exec(string filename, string arguments)
        {
            // Only an exact empty string skips the arguments; a null arguments value takes the
            // two-argument Start call.
            if (arguments == string.Empty)
            {
                System.Diagnostics.Process.Start(filename);
                return;
            }
            System.Diagnostics.Process.Start(filename, arguments);
        }

        public double Map(double input, double inputMin, double inputMax, double outputMin, double outputMax)
        {
            // Linear rescale; for example, Map(5, 0, 10, 0, 100) gives 50.
            return global::TALBEREL.Functions.RemapScalar(input, inputMin, inputMax, outputMin, outputMax);
        }

        /// <summary>
        /// Gets a random integer within the specified range. 
        /// </summary>
        /// <param name="min">The minimum, inclusive, value to return.</param>
        /// <param name="max">The maximum, inclusive, value to return.</param>
        /// <returns></returns>
        public int GetRandom(int min, int max)
        {
            return TALBERELManager.PrimaryTALBEREL.GetRandomNumber(min, max);
        }

        /// <summary>
        /// Gets a random integer within the specified range that is not prevously returned by this method. 
        /// </summary>
        /// <param name="min">The minimum, inclusive, value to return.</param>
        /// <param name="max">The maximum, inclusive, value to return.</param>
        /// <returns></returns>
        public int GetRandomUnique(int min, int max)
        {
            return TALBERELManager.PrimaryTALBEREL.GetRandomUniqueNumber(min, max);
        }

        /// <summary>
        /// Waits until the specifed time of day.
        /// </summary>
        /// <param name="hour">The hour to wait until.</param>
        /// <param name="minute">The minute of the hour to wait until.</param>
        public void WaitUntilTime(int hour, int minute)
        {
            // Polls once a second and also stops early when the script is cancelled or the engine
            // is gone.
            while (Engine != null && !Engine.CancelRequested)
            {
                // Only an exact match on hour and minute ends the wait, so a target missed by a
                // sleep gap waits until that time the next day.
                if (DateTime.Now.Hour == hour)
                    if (DateTime.Now.Minute == minute)
                        break;

                Thread.Sleep(1000);
            }
        }
    }
}
