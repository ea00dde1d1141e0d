/*
 * Implements script commands: each public method takes the already-evaluated argument array and
 * acts on robot hardware through TALBERELManager, on script variables through VariableManager, or
 * on files, UDP, serial devices and Xamarin navigation. The only shared state is the executor
 * reference given to the constructor. The polling waits read three things from it. If
 * _executor._singleLine is set they return false at once. Each pass they check
 * _executor.IsCancelRequested to stop early. The print-style commands send their text out through
 * _executor.RaiseOnResult. Most action commands return true once the hardware or UI call has been
 * issued, and the waits return true only when their condition was seen. Commands that name no
 * controller index use the first entry of TALBERELManager.EZBs.
 */
using ARC.Forms;
using ARC.Scripting.EZScript;
using TALBEREL;
using ExpressionEvaluation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace ARC.Scripting.Eval
{
    class ExecutorWriteFunctionsHelper
    {
        /// <summary>
        /// Set only by the constructor. Methods read its _singleLine flag and IsCancelRequested
        /// property, and call its RaiseOnResult method, so this must be non-null before any command
        /// runs.
        /// </summary>
        public ARC.Scripting.EZScript.ScriptEngineEZScript _executor;

        public ExecutorWriteFunctionsHelper(ARC.Scripting.EZScript.ScriptEngineEZScript executor)
        {
            _executor = executor;
        }

        #region Private Functions
        /// <summary>
        /// Waits by polling every millisecond against the elapsed wall-clock time, so a cancel
        /// request ends the wait within about a millisecond instead of after the full delay.
        /// Example: sleep(500) keeps looping until 500 ms have passed or cancellation is seen.
        /// </summary>
        private void sleep(int milliseconds)
        {
            // In single-line mode there is no delay at all. Timed moves that call this therefore
            // stop right after starting.
            if (_executor._singleLine)
                return;

            DateTime startTime = DateTime.Now;
            do
            {
                TimeSpan time = DateTime.Now.Subtract(startTime);
                // A zero or negative duration satisfies this on the first pass, so the method
                // returns almost immediately.
                if (time.TotalMilliseconds >= milliseconds ||
                    _executor.IsCancelRequested)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1);
            } while (true);
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Arguments: port, comparison word, threshold and an optional poll interval in ms. Returns
        /// true as soon as a reading meets the strict comparison, and false on cancellation or in
        /// single-line mode. Example: Higher with threshold 100 keeps waiting on a reading of 100
        /// and returns on 101.
        /// </summary>
        public bool doADCWait(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            string port = parameters[0].ToString();
            Helper.HigherLowerEqualsEnum dir = Helper.GetHigherLowerEquals(parameters[1]);
            int value = Convert.ToInt32(parameters[2]);
            // Default gap between ADC reads when only three arguments are passed.
            int msec = 100;
            // Only an argument count of exactly four changes the interval. Any other count keeps
            // the 100 ms default.
            if (parameters.Length == 4)
            {
                HelperPortParser pp = new HelperPortParser(port);
                msec = Convert.ToInt32(parameters[3]);
            }

            do
            {
                // The sleep comes before the read, so even a condition that already holds is
                // reported only after one interval.
                System.Threading.Thread.Sleep(msec);
                int adc = TALBERELManager.GetADC(port);

                if (dir == Helper.HigherLowerEqualsEnum.Higher &&
                    adc > value)
                {
                    return true;
                }
                else if (dir == Helper.HigherLowerEqualsEnum.Lower &&
                    adc < value)
                {
                    return true;
                }
                else if (dir == Helper.HigherLowerEqualsEnum.Equals &&
                    adc == value)
                {
                    return true;
                }
                // Cancellation is checked after the comparison, so a matching sample in the same
                // pass still returns true.
                if (_executor.IsCancelRequested)
                    return false;
            } while (true);
        }

        /// <summary>
        /// Waits until an ADC reading lies strictly between low and high, polling every 10 ms
        /// unless a fourth argument gives another interval. Example: low 10 and high 20 accept 11
        /// through 19 but not 10 or 20. If high - low is 1 or less, no reading fits and only
        /// cancellation ends the loop.
        /// </summary>
        public bool doADCWaitBetween(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            string port = parameters[0].ToString();
            int low = Convert.ToInt32(parameters[1]);
            int high = Convert.ToInt32(parameters[2]);
            int msec = 10;
            if (parameters.Length == 4)
            {
                HelperPortParser pp = new HelperPortParser(port);
                msec = Convert.ToInt32(parameters[3]);
            }

            do
            {
                System.Threading.Thread.Sleep(msec);
                int adc = TALBERELManager.GetADC(port);
                if (adc > low && adc < high)
                    return true;
                if (_executor.IsCancelRequested)
                    return false;
            } while (true);
        }

        /// <summary>
        /// Hands the text to Android as a view intent started from the main activity instance. The
        /// call returns true without waiting for anything to open.
        /// </summary>
        public bool doBrowser(object[] parameters)
        {
            string url = parameters[0].ToString();

            var uri = Android.Net.Uri.Parse(url);
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
            SharedForms.Android.MainActivity.Instance.StartActivity(intent);
            return true;
        }
        
        public bool doClearVariable(object[] parameters)
        {
            VariableManager.ClearVariable(parameters[0].ToString());
            return true;
        }

        public bool doClearAllVariables(object[] parameters)
        {
            VariableManager.ClearVariables();
            return true;
        }

        /// <summary>
        /// The pop is queued onto the UI thread. True is returned before the page has actually
        /// closed.
        /// </summary>
        public bool doCloseControl(object[] parameters)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await FormMainMenu._NavigationPage.CurrentPage.Navigation.PopAsync();
            });
            return true;
        }

        public bool doComClearInput(object[] parameters)
        {
            string comport = parameters[0].ToString();

            return true;
        }

        public bool doComClose(object[] parameters)
        {
            string comport = parameters[0].ToString();
            
            return true;
        }

        public bool doComOpen(object[] parameters)
        {
            string comport = parameters[0].ToString();
            int baud = Convert.ToInt32(parameters[1]);

            return true;
        }

        public bool doComWrite(object[] parameters)
        {
            string comport = parameters[0].ToString();
            string data = FunctionEval.UnescapeToString(parameters[1].ToString());
            
            return true;
        }

        public bool doComWriteLine(object[] parameters)
        {
            string comport = parameters[0].ToString();
            string data = FunctionEval.UnescapeToString(parameters[1]);
                       
            return true;
        }
        
        /// <summary>
        /// Clears verbose logging on every controller currently in TALBERELManager.EZBs.
        /// </summary>
        public bool doDebugOff(object[] parameters)
        {
            foreach (TALBEREL.TALBEREL talberel in TALBERELManager.EZBs)
            {
                talberel.VerboseLogging = false;
            }
            return true;
        }

        /// <summary>
        /// Turns on verbose logging for every controller in TALBERELManager.EZBs.
        /// </summary>
        public bool doDebugOn(object[] parameters)
        {
            foreach (TALBEREL.TALBEREL talberel in TALBERELManager.EZBs)
            {
                talberel.VerboseLogging = true;
            }
            return true;
        }

        /// <summary>
        /// Arguments: port, On/Off word and an optional poll interval as the third argument, with a
        /// default of 10 ms. Returns true when the digital input reads the requested state. Returns
        /// false on cancellation or in single-line mode.
        /// </summary>
        public bool doDigitalWait(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            string port = parameters[0].ToString();
            Helper.OnOffEnum dir = Helper.GetOnOff(parameters[1]);
            int msec = 10;
            if (parameters.Length == 3)
            {
                HelperPortParser pp = new HelperPortParser(port);
                msec = Convert.ToInt32(parameters[2]);
            }

            do
            {
                System.Threading.Thread.Sleep(msec);
                bool val = TALBERELManager.GetDigital(port);

                // Any value GetOnOff yields other than On or Off matches neither branch, so only
                // cancellation ends the loop.
                if (val &&
                    dir == Helper.OnOffEnum.On)
                {
                    return true;
                }
                else if (val == false &&
                    dir == Helper.OnOffEnum.Off)
                {
                    return true;
                }
                if (_executor.IsCancelRequested)
                    return false;
            } while (true);
        }

        public bool doDown(object[] parameters)
        {
            return true;
        }

        public bool doDroneEmergency(object[] parameters)
        {
            return true;
        }

        public bool doExec(object[] parameters)
        {

            return true;
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so deleting a nonexistent path still
        /// returns true. Any failure is rethrown with the path added. Only the original message is
        /// carried over.
        /// </summary>
        public bool doFileDelete(object[] parameters)
        {
            // FileDelete "file path"
            string filePath = parameters[0].ToString();
            try
            {
                System.IO.File.Delete(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Cannot delete file: {0}, {1}", filePath, ex.Message));
            }
            return true;
        }

        /// <summary>
        /// The boolean result becomes the command's value. File.Exists gives false for unusable
        /// paths rather than throwing.
        /// </summary>
        public bool doFileExists(object[] parameters)
        {
            // FileExists "file path"
            string filePath = parameters[0].ToString();
            return System.IO.File.Exists(filePath);
        }

        /// <summary>
        /// Closing and resetting are keyed by the same path string that FileReadManager was given,
        /// so the path must match exactly.
        /// </summary>
        public bool doFileReadClose(object[] parameters)
        {
            // FileReadClose "file path"
            string filePath = parameters[0].ToString();
            try
            {
                FileReadManager.FileClose(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Cannot close file: {0}, {1}", filePath, ex.Message));
            }
            return true;
        }

        public bool doFileReadReset(object[] parameters)
        {
            // FileReadReset "file path"
            string filePath = parameters[0].ToString();
            try
            {
                FileReadManager.FileReset(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Cannot reset file: {0}, {1}", filePath, ex.Message));
            }
            return true;
        }

        /// <summary>
        /// AppendAllText creates the file if it is missing and adds the unescaped text with no line
        /// ending.
        /// </summary>
        public bool doFileWrite(object[] parameters)
        {
            // FileWrite "file path", "data"
            string filePath = parameters[0].ToString();
            string data = FunctionEval.UnescapeToString(parameters[1]);
            try
            {
                System.IO.File.AppendAllText(filePath, data);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Cannot write to file: {0}, {1}", filePath, ex.Message));
            }
            return true;
        }

        /// <summary>
        /// Writes the data and the newline as two separate appends. If the second one fails, the
        /// data remains without a line ending and the error is still wrapped and rethrown.
        /// </summary>
        public bool doFileWriteLine(object[] parameters)
        {
            // FileWriteLine "file path", "data"
            string filePath = parameters[0].ToString();
            string data = FunctionEval.UnescapeToString(parameters[1]);
            try
            {
                System.IO.File.AppendAllText(filePath, data);
                System.IO.File.AppendAllText(filePath, Environment.NewLine);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Cannot write to file: {0}, {1}", filePath, ex.Message));
            }
            return true;
        }

        /// <summary>
        /// Zero arguments drive at the manager's default speed. One argument sets the speed, which
        /// must be 0 to 255 or Convert.ToByte throws. Two arguments also run for that many ms and
        /// then stop. Example: 200 and 1000 start at speed 200, wait 1000 ms and call GoStop.
        /// </summary>
        public bool doForward(object[] parameters)
        {
            // no speed or time - full speed
            if (parameters == null || parameters.Length == 0)
            {
                TALBERELManager.MovementManager.GoForward();
                return true;
            }

            // for speed
            byte speed = Convert.ToByte(parameters[0]);
            TALBERELManager.MovementManager.GoForward(speed);

            // for speed and time
            if (parameters.Length == 2)
            {
                int msec = Convert.ToInt32(parameters[1]);
                // If cancellation cuts the sleep short, GoStop still runs, so an interrupted timed
                // move does not keep driving.
                sleep(msec);
                TALBERELManager.MovementManager.GoStop();
            }

            return true;
        }

        /// <summary>
        /// Speech goes through the first controller's synthesizer and does not wait for it to
        /// finish. doSayWait is the blocking variant.
        /// </summary>
        public bool doSay(object[] parameters)
        {
            string sayText = FunctionEval.UnescapeToString(parameters[0]);
            TALBERELManager.EZBs[0].SpeechSynth.Say(sayText);
            return true;
        }

        /// <summary>
        /// Synthesizes with the first controller's speech engine but plays the audio on the
        /// controller chosen by the optional second argument, which defaults to 0. The index is
        /// converted as a 16-bit value and then used to index EZBs.
        /// </summary>
        public bool doSayTALBEREL(object[] parameters)
        {
            string sayText = FunctionEval.UnescapeToString(parameters[0]);
            int val = 0;
            if (parameters.Length == 2)
            {
                val = Convert.ToInt16(parameters[1]);
            }
            int talberel = val;

            // The stream is disposed as soon as PlayData returns.
            using (MemoryStream byteData = TALBERELManager.EZBs[0].SpeechSynth.SayToStream(sayText))
            {
                TALBERELManager.EZBs[talberel].SoundV4.PlayData(byteData);
            }
            return true;
        }

        /// <summary>
        /// Same as doSayTALBEREL, except that PlayDataWait is used so the command returns only
        /// after playback.
        /// </summary>
        public bool doSayTALBERELWait(object[] parameters)
        {
            string sayText = FunctionEval.UnescapeToString(parameters[0]);
            int val = 0;
            if (parameters.Length == 2)
            {
                val = Convert.ToInt16(parameters[1]);
            }
            int talberel = val;

            using (MemoryStream byteData = TALBERELManager.EZBs[0].SpeechSynth.SayToStream(sayText))
            {
                TALBERELManager.EZBs[talberel].SoundV4.PlayDataWait(byteData);
            }
            return true;
        }


        public bool doSayWait(object[] parameters)
        {
            string sayText = FunctionEval.UnescapeToString(parameters[0]);

            TALBERELManager.EZBs[0].SpeechSynth.SayWait(sayText);
            return true;
        }

        /// <summary>
        /// Builds the payload from every argument after port and baud. A numeric string becomes one
        /// byte and any other text is expanded with Common.GetBytes. Example: "Hi", 13 sends the
        /// bytes of "Hi" followed by 13. A number above 255 makes Convert.ToByte throw
        /// OverflowException.
        /// </summary>
        public bool doSendSerial(object[] parameters)
        {
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baud = Helper.GetBaudRate(parameters[1]);
            List<byte> vals = new List<byte>();
            for (int i = 2; i < parameters.Length; i++)
            {
                string val = FunctionEval.UnescapeToString(parameters[i]);
                if (Common.IsNumeric(val))
                    vals.Add(Convert.ToByte(val));
                else
                {
                    vals.AddRange(Common.GetBytes(val));
                }
            }

            TALBERELManager.SendSerial(port, baud, vals.ToArray());
            return true;
        }

        /// <summary>
        /// Builds its payload from the third argument onward, the same way doSendSerial does. The
        /// UdpClient host-and-port constructor fixes the default remote endpoint, which lets Send
        /// go without an address. The client is disposed after the single datagram.
        /// </summary>
        public bool doSendUDP(object[] parameters)
        {
            string sendServer = parameters[0].ToString();
            int port = Convert.ToInt32(parameters[1]);

            List<byte> data = new List<byte>();
            for (int i = 2; i < parameters.Length; i++)
            {
                string val = FunctionEval.UnescapeToString(parameters[i]);
                if (Common.IsNumeric(val))
                    data.Add(Convert.ToByte(val));
                else
                {
                    data.AddRange(Common.GetBytes(val));
                }
            }

            using (UdpClient client = new UdpClient(sendServer, port))
            {
                client.Send(data.ToArray(), data.Count);
                return true;
            }
        }

        public bool doServo(object[] parameters)
        {
            string port = parameters[0].ToString();
            int val = Convert.ToInt32(parameters[1]);
            TALBERELManager.SetServoPosition(port, val);
            return true;
        }

        /// <summary>
        /// Waits until the position reported for the port strictly meets the comparison, checking
        /// every 10 ms. Returns false on cancellation or in single-line mode.
        /// </summary>
        public bool doServoWait(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            string port = parameters[0].ToString();
            Helper.HigherLowerEqualsEnum dir = Helper.GetHigherLowerEquals(parameters[1]);
            int value = Convert.ToInt32(parameters[2]);
            do
            {
                System.Threading.Thread.Sleep(10);
                int current = TALBERELManager.GetServoPosition(port);

                if (dir == Helper.HigherLowerEqualsEnum.Higher &&
                    current > value)
                {
                    return true;
                }
                else if (dir == Helper.HigherLowerEqualsEnum.Lower &&
                    current < value)
                {
                    return true;
                }
                else if (dir == Helper.HigherLowerEqualsEnum.Equals &&
                    current == value)
                {
                    return true;
                }
                if (_executor.IsCancelRequested)
                    return false;
            } while (true);
        }

        /// <summary>
        /// Reads the current position and subtracts the step. Example: 90 with a step of 10 sets
        /// 80. Nothing here clamps the result, so any range handling is left to SetServoPosition.
        /// </summary>
        public bool doServoDown(object[] parameters)
        {
            string port = parameters[0].ToString();
            int current = TALBERELManager.GetServoPosition(port);
            current -= Convert.ToInt32(parameters[1]);
            TALBERELManager.SetServoPosition(port, current);
            return true;
        }

        /// <summary>
        /// The random value comes from the first controller's generator whatever the port. Whether
        /// high itself can be drawn depends on GetRandomNumber.
        /// </summary>
        public bool doServoRandom(object[] parameters)
        {
            string port = parameters[0].ToString();
            int low = Convert.ToInt32(parameters[1]);
            int high = Convert.ToInt32(parameters[2]);
            int randomValue = TALBERELManager.EZBs[0].GetRandomNumber(low, high);
            TALBERELManager.SetServoPosition(port, randomValue);
            return true;
        }

        public bool doServoSpeed(object[] parameters)
        {
            string port = parameters[0].ToString();
            int value = Convert.ToInt32(parameters[1]);
            TALBERELManager.SetServoSpeed(port, value);
            return true;
        }

        public bool doServoSpeedRandom(object[] parameters)
        {
            string port = parameters[0].ToString();
            int low = Convert.ToInt32(parameters[1]);
            int high = Convert.ToInt32(parameters[2]);
            int randomValue = TALBERELManager.EZBs[0].GetRandomNumber(low, high);
            TALBERELManager.SetServoSpeed(port, randomValue);
            return true;
        }

        /// <summary>
        /// The mirror of doServoDown: the current position plus the step. Example: 90 with a step
        /// of 10 sets 100.
        /// </summary>
        public bool doServoUp(object[] parameters)
        {
            string port = parameters[0].ToString();
            int current = TALBERELManager.GetServoPosition(port);
            current += Convert.ToInt32(parameters[1]);
            TALBERELManager.SetServoPosition(port, current);
            return true;
        }

        /// <summary>
        /// Any word that GetOnOff does not map to On turns the port off.
        /// </summary>
        public bool doSet(object[] parameters)
        {
            string port = parameters[0].ToString();
            Helper.OnOffEnum val = Helper.GetOnOff(parameters[1]);
            if (val == Helper.OnOffEnum.On)
                TALBERELManager.SetDigital(port, true);
            else
                TALBERELManager.SetDigital(port, false);
            return true;
        }

        /// <summary>
        /// Only a result of exactly 1 sets the port on. Every other value from GetRandomNumber
        /// turns it off.
        /// </summary>
        public bool doSetRandom(object[] parameters)
        {
            string port = parameters[0].ToString();
            if (TALBERELManager.EZBs[0].GetRandomNumber(0, 2) == 1)
                TALBERELManager.SetDigital(port, true);
            else
                TALBERELManager.SetDigital(port, false);
            return true;
        }

        public bool doServoMax(object[] parameters)
        {
            string port = parameters[0].ToString();
            int val = Convert.ToInt32(parameters[1]);
            TALBERELManager.SetServoMaxLimit(port, val);
            return true;
        }

        public bool doServoMin(object[] parameters)
        {
            string port = parameters[0].ToString();
            int val = Convert.ToInt32(parameters[1]);
            TALBERELManager.SetServoMinLimit(port, val);
            return true;
        }

        /// <summary>
        /// One argument calls the single-value SetSpeed overload and two arguments call the
        /// two-value overload. Any other count changes nothing but still returns true. Each value
        /// must fit in a byte.
        /// </summary>
        public bool doSetSpeed(object[] parameters)
        {
            if (parameters.Length == 1)
            {
                TALBERELManager.MovementManager.SetSpeed(Convert.ToByte(parameters[0]));
            }
            else if (parameters.Length == 2)
            {
                TALBERELManager.MovementManager.SetSpeed(Convert.ToByte(parameters[0]), Convert.ToByte(parameters[1]));
            }
            return true;
        }

        public bool doSetSpeedLeft(object[] parameters)
        {
            TALBERELManager.MovementManager.SetSpeedLeft(Convert.ToByte(parameters[0]));
            return true;
        }

        public bool doSetSpeedRight(object[] parameters)
        {
            TALBERELManager.MovementManager.SetSpeedRight(Convert.ToByte(parameters[0]));
            return true;
        }

        /// <summary>
        /// The volume comes first and the optional controller index second, defaulting to
        /// controller 0. The volume must fit in a byte.
        /// </summary>
        public bool doSetVolume(object[] parameters)
        {
            int talberel = 0;
            if (parameters.Length == 2)
            {
                talberel = Convert.ToInt32(parameters[1]);
            }
            TALBERELManager.EZBs[talberel].SoundV4.Volume = Convert.ToByte(parameters[0]);
            return true;
        }

        /// <summary>
        /// The two names checked case-insensitively open their dedicated forms. Any other name is
        /// looked up as a configuration form and its activity page is pushed.
        /// </summary>
        public bool doShowControl(object[] parameters)
        {
            string ctrlName = parameters[0].ToString();

            if (ctrlName.Equals("roboscratch", StringComparison.OrdinalIgnoreCase))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new ARC.Forms.RoboScratch.FormRoboScratch());
                });
            }
            else if (ctrlName.Equals("blockly", StringComparison.OrdinalIgnoreCase))
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new ARC.Forms.Blockly.FormBlockly());
                });
            }
            else
            {
                // The lookup and page creation run on the calling thread. Only the push itself is
                // marshalled to the UI thread.
                Config.ConfigurationFormV2 comp = FormMainMenu.GetConfigurationFormByName(ctrlName);
                Xamarin.Forms.ContentPage activityForm = FormMainMenu.GetActivityPage(comp);
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(activityForm);
                    });
            }
                   
            return true;
        }

        public bool doShowDesktop(object[] parameters)
        {
            return false;
        }

        /// <summary>
        /// Delegates to sleep, so the delay can be cancelled and is skipped entirely in single-line
        /// mode.
        /// </summary>
        public bool doSleep(object[] parameters)
        {
            int msec = Convert.ToInt32(parameters[0]);
            sleep(msec);
            return true;
        }

        public bool doSleepPC(object[] parameters)
        {
            return true;
        }

        /// <summary>
        /// Equal bounds are allowed. Only low greater than high throws, before any random number is
        /// drawn.
        /// </summary>
        public bool doSleepRandom(object[] parameters)
        {
            int low = Convert.ToInt32(parameters[0]);
            int high = Convert.ToInt32(parameters[1]);
            if (low > high)
                throw new Exception("Lowest must be less than highest");
            int msec;
            msec = TALBERELManager.EZBs[0].GetRandomNumber(low, high);
            sleep(msec);
            return true;
        }

        /// <summary>
        /// Blocks until the note has played on the first controller's music synthesizer. The
        /// duration is passed through unchanged.
        /// </summary>
        public bool doSoundNote(object[] parameters)
        {
            TALBEREL.MusicSynth.NotesEnum note = Helper.GetMusicNote(parameters[0]);

            int duration = Convert.ToInt32(parameters[1]);

            if (parameters.Length == 3)
            {
                // The signal type is set on the shared synthesizer. Later notes played without a
                // third argument keep using it.
                TALBERELManager.EZBs[0].MusicSynth.SignalType = Helper.GetMusicSignalType(parameters[2]);
            }

            TALBERELManager.EZBs[0].MusicSynth.PlayNoteWait(note, duration);
            return true;
        }

        /// <summary>
        /// With one argument, every message from the feed is spoken as "Title. Description", newest
        /// first. With a second argument, only the item at that index in the same ordering is
        /// spoken.
        /// </summary>
        public bool doSpeakRSS(object[] parameters)
        {
            string rss = FunctionEval.UnescapeToString(parameters[0]);
            if (parameters.Length == 1)
            {
                TALBEREL.Classes.RSSMessage[] messages = TALBEREL.RSS.GetRSSMessages(rss, TALBEREL.RSS.SortDirectionEnum.DescendingDateTime);
                foreach (TALBEREL.Classes.RSSMessage msg in messages)
                {
                    string text = string.Format("{0}. {1}", msg.Title, msg.Description);
                    TALBERELManager.EZBs[0].SpeechSynth.Say(text);
                }
            }
            else
            {
                int item = Convert.ToInt32(parameters[1]);
                TALBEREL.Classes.RSSMessage msg = TALBEREL.RSS.GetRSSMessage(rss, TALBEREL.RSS.SortDirectionEnum.DescendingDateTime, item);
                string text = string.Format("{0}. {1}", msg.Title, msg.Description);
                TALBERELManager.EZBs[0].SpeechSynth.Say(text);
            }
            return true;
        }

        /// <summary>
        /// Same selection as doSpeakRSS but speaks only each message's description.
        /// </summary>
        public bool doSpeakRSSDescription(object[] parameters)
        {
            string rss = FunctionEval.UnescapeToString(parameters[0]);
            if (parameters.Length == 1)
            {
                TALBEREL.Classes.RSSMessage[] messages = TALBEREL.RSS.GetRSSMessages(rss, TALBEREL.RSS.SortDirectionEnum.DescendingDateTime);
                foreach (TALBEREL.Classes.RSSMessage msg in messages)
                {
                    string text = msg.Description;
                    TALBERELManager.EZBs[0].SpeechSynth.Say(text);
                }
            }
            else
            {
                int item = Convert.ToInt32(parameters[1]);
                TALBEREL.Classes.RSSMessage msg = TALBEREL.RSS.GetRSSMessage(rss, TALBEREL.RSS.SortDirectionEnum.DescendingDateTime, item);
                string text = msg.Description;
                TALBERELManager.EZBs[0].SpeechSynth.Say(text);
            }
            return true;
        }

        public bool doSpeakStop(object[] parameters)
        {
            TALBERELManager.EZBs[0].SpeechSynth.SayStop();
            return true;
        }

        public bool doSpeakTwitter(object[] parameters)
        {
            return true;
        }

        public bool doSpeakVolume(object[] parameters)
        {
            return true;
        }

        /// <summary>
        /// Reads the port and writes the opposite value, so two toggles in a row restore the
        /// original state.
        /// </summary>
        public bool doToggleDigital(object[] parameters)
        {
            string port = parameters[0].ToString();
            bool val = TALBERELManager.GetDigital(port);
            if (val)
                TALBERELManager.SetDigital(port, false);
            else
                TALBERELManager.SetDigital(port, true);
            return true;
        }

        public bool doTweet(object[] parameters)
        {
            return false;
        }

        /// <summary>
        /// Arguments: controller index, UART expansion id and baud rate. The baud rate is converted
        /// as unsigned, so a negative value throws.
        /// </summary>
        public bool doUARTInit(object[] parameters)
        {
            int talberel = Convert.ToInt32(parameters[0]);
            int id = Convert.ToInt32(parameters[1]);
            UInt32 baud = Convert.ToUInt32(parameters[2]);
            TALBERELManager.EZBs[talberel].Uart.UARTExpansionInit(id, baud);
            return true;
        }

        /// <summary>
        /// Writes to the given controller's UART expansion port. The payload is built from the
        /// third argument onward like doSendSerial: numeric strings become single bytes and other
        /// text is expanded.
        /// </summary>
        public bool doUARTWrite(object[] parameters)
        {
            int talberel = Convert.ToInt32(parameters[0]);
            int id = Convert.ToInt32(parameters[1]);
            List<byte> data = new List<byte>();
            for (int i = 2; i < parameters.Length; i++)
            {
                string val = FunctionEval.UnescapeToString(parameters[i]);
                if (Common.IsNumeric(val))
                    data.Add(Convert.ToByte(val));
                else
                {
                    data.AddRange(Common.GetBytes(val));
                }
            }

            TALBERELManager.EZBs[talberel].Uart.UARTExpansionWrite(id, data.ToArray());
            return true;
        }

        public bool doUp(object[] parameters)
        {
            return true;
        }

        /// <summary>
        /// Records the servo position at call time and returns true once the reported position
        /// differs. An optional second argument caps the wait in ms, and -1 means no cap. The cap
        /// counts 10 ms per poll, not measured time. Example: 25 gives up after the third poll, at
        /// 30, and returns false.
        /// </summary>
        public bool doWaitForServoMove(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            string port = parameters[0].ToString();
            int Position = TALBERELManager.GetServoPosition(port);
            int MaxMSToWait = -1;
            int currentMSWaited = 0;
            if (parameters.Length == 2)
            {
                MaxMSToWait = Convert.ToInt32(parameters[1]);
            }

            do
            {
                System.Threading.Thread.Sleep(10);
                int current = TALBERELManager.GetServoPosition(port);
                if (Position != current)
                {
                    return true;
                }
                else if (_executor.IsCancelRequested)
                {
                    return false;
                }

                // A cap of 0 still allows one poll, because the counter reaches 10 before the
                // check.
                if (MaxMSToWait != -1)
                {
                    currentMSWaited += 10;
                    if (currentMSWaited >= MaxMSToWait)
                        break;
                }
            } while (true);
            return false;
        }

        /// <summary>
        /// Arguments are a local hour (0 to 23) and a minute. The clock is checked once per second,
        /// so the command returns at the first check inside that minute. If the call starts within
        /// that minute, it returns immediately.
        /// </summary>
        public bool doWaitUntilTime(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            int hour = Convert.ToInt32(parameters[0]);
            int minute = Convert.ToInt32(parameters[1]);
            do
            {
                // Cancellation is tested before the time check, so a cancel during the matching
                // minute returns false.
                if (_executor.IsCancelRequested)
                    return false;

                if (DateTime.Now.Hour == hour)
                {
                    if (DateTime.Now.Minute == minute)
                    {
                        return true;
                    }
                }
                System.Threading.Thread.Sleep(1000);
            } while (true);
        }

        /// <summary>
        /// Same argument handling as doForward: no arguments uses default speed, one sets speed,
        /// two runs for a duration and then stops.
        /// </summary>
        public bool doReverse(object[] parameters)
        {
            // no speed or time - full speed
            if (parameters == null || parameters.Length == 0)
            {
                TALBERELManager.MovementManager.GoReverse();
                return true;
            }

            // for speed
            byte speed = Convert.ToByte(parameters[0]);
            TALBERELManager.MovementManager.GoReverse(speed);
            
            // for speed and time
            if (parameters.Length == 2)
            {
                int msec = Convert.ToInt32(parameters[1]);
                sleep(msec);
                TALBERELManager.MovementManager.GoStop();
            }
            
            return true;
        }

        /// <summary>
        /// Same pattern as doForward for turning left. A two-argument call stops after the delay
        /// even if the delay was cancelled.
        /// </summary>
        public bool doLeft(object[] parameters)
        {
            // no speed or time - full speed
            if (parameters == null || parameters.Length == 0)
            {
                TALBERELManager.MovementManager.GoLeft();
                return true;
            }

            // for speed
            byte speed = Convert.ToByte(parameters[0]);
            TALBERELManager.MovementManager.GoLeft(speed);

            // for speed and time
            if (parameters.Length == 2)
            {
                int msec = Convert.ToInt32(parameters[1]);
                sleep(msec);
                TALBERELManager.MovementManager.GoStop();
            }
            return true;
        }

        /// <summary>
        /// Same pattern as doForward for turning right, including the stop after a timed run.
        /// </summary>
        public bool doRight(object[] parameters)
        {
            // no speed or time - full speed
            if (parameters == null || parameters.Length == 0)
            {
                TALBERELManager.MovementManager.GoRight();
                return true;
            }

            // for speed
            byte speed = Convert.ToByte(parameters[0]);
            TALBERELManager.MovementManager.GoRight(speed);

            // for speed and time
            if (parameters.Length == 2)
            {
                int msec = Convert.ToInt32(parameters[1]);
                sleep(msec);
                TALBERELManager.MovementManager.GoStop();
            }

            return true;
        }

        public bool doPWM(object[] parameters)
        {
            string pwmPort = parameters[0].ToString();
            int val = Convert.ToInt32(parameters[1]);
            TALBERELManager.SetPWM(pwmPort, val);
            return true;
        }

        /// <summary>
        /// The duty value is drawn from the first controller's random generator between the given
        /// bounds.
        /// </summary>
        public bool doPWMRandom(object[] parameters)
        {
            string port = parameters[0].ToString();
            int low = Convert.ToInt32(parameters[1]);
            int high = Convert.ToInt32(parameters[2]);
            int randomValue = TALBERELManager.EZBs[0].GetRandomNumber(low, high);
            TALBERELManager.SetPWM(port, randomValue);
            return true;
        }

        /// <summary>
        /// Forward drives the servo to SERVO_MAX and Reverse drives it to SERVO_MIN. Any other
        /// direction word releases the servo.
        /// </summary>
        public bool doMove(object[] parameters)
        {
            string port = parameters[0].ToString();
            MovementManager.MovementDirectionEnum val = Helper.GetMovementDirection(parameters[1]);
            if (val == MovementManager.MovementDirectionEnum.Forward)
                TALBERELManager.SetServoPosition(port, TALBEREL.Servo.SERVO_MAX);
            else if (val == MovementManager.MovementDirectionEnum.Reverse)
                TALBERELManager.SetServoPosition(port, TALBEREL.Servo.SERVO_MIN);
            else
                TALBERELManager.SetReleaseServo(port);
            return true;
        }


        public bool doPushVar(object[] parameters)
        {
            return true;
        }

        public bool doLoadProject(object[] parameters)
        {
            return false;
        }

        private void openProject(object filename)
        {
        }

        public bool doPlayAudio(object[] parameters)
        {
            AudioPlayer.Play(FunctionEval.UnescapeToString(parameters[0]));
            return true;
        }

        /// <summary>
        /// The raw argument object is passed on without converting it to a string.
        /// </summary>
        public bool doRelease(object[] parameters)
        {
            TALBERELManager.SetReleaseServo(parameters[0]);
            return true;
        }

        /// <summary>
        /// With no argument, or a null array, servos are released on controller 0. Exactly one
        /// argument selects the controller index.
        /// </summary>
        public bool doReleaseAll(object[] parameters)
        {
            int talberel = 0;
            if (parameters != null && parameters.Length == 1)
            {
                talberel = Convert.ToInt32(parameters[0]);
            }
            TALBERELManager.EZBs[talberel].Servo.ReleaseAllServos();
            return true;
        }

        public bool doRollLeft(object[] parameters)
        {
            return true;
        }

        public bool doRollRight(object[] parameters)
        {
            return true;
        }

        /// <summary>
        /// Picks a track between min and max from the first controller's generator. It sends the
        /// fixed command byte followed by the track number, which is cast to a byte.
        /// </summary>
        public bool doMP3TriggerPlayRandomTrack(object[] parameters)
        {
            //MP3Trigger comport 9600 min max.
            //MP3TriggerPlayRandomTrack com3 9600 1 8
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baudRate = Helper.GetBaudRate(parameters[1]);
            int min = Convert.ToInt32(parameters[2]);
            int max = Convert.ToInt32(parameters[3]);
            int track = TALBERELManager.EZBs[0].GetRandomNumber(min, max);
            TALBERELManager.SendSerial(port, baudRate, new byte[] { 0x70, (byte)track });
            return true;
        }

        /// <summary>
        /// Sends the same two-byte frame as the random variant, with the track parsed by
        /// Helper.GetByte.
        /// </summary>
        public bool doMP3TriggerPlayTrack(object[] parameters)
        {
            //MP3TriggerPlayTrack com3 9600 1
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baudRate = Helper.GetBaudRate(parameters[1]);
            byte track = Helper.GetByte(parameters[2]);
            TALBERELManager.SendSerial(port, baudRate, new byte[] { 0x70, track });
            return true;
        }

        /// <summary>
        /// Sends a different fixed command byte followed by the volume byte from Helper.GetByte.
        /// </summary>
        public bool doMP3TriggerVolume(object[] parameters)
        {
            //MP3TriggerVolume com3 9600 0 255
            //MP3TriggerVolume comport 9600 vol
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baudRate = Helper.GetBaudRate(parameters[1]);
            byte vol = Helper.GetByte(parameters[2]);
            TALBERELManager.SendSerial(port, baudRate, new byte[] { 0x76, vol });
            return true;
        }

        /// <summary>
        /// These single-byte commands send one character code to the serial port at the given baud
        /// rate.
        /// </summary>
        public bool doMP3TriggerNext(object[] parameters)
        {
            // MP3TriggerNext com3 9600
            // Serial.write('F');
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baudRate = Helper.GetBaudRate(parameters[1]);
            TALBERELManager.SendSerial(port, baudRate, new byte[] { (byte)'F' });
            return true;
        }

        public bool doMP3TriggerPrev(object[] parameters)
        {
            // MP3TriggerPrev com3 9600
            // Serial.write('R');
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baudRate = Helper.GetBaudRate(parameters[1]);
            TALBERELManager.SendSerial(port, baudRate, new byte[] { (byte)'R' });
            return true;
        }

        public bool doMP3TriggerStop(object[] parameters)
        {
            //MP3TriggerStop com3 9600
            // Serial.write('O'); 
            string port = parameters[0].ToString();
            TALBEREL.Uart.BAUD_RATE_ENUM baudRate = Helper.GetBaudRate(parameters[1]);
            TALBERELManager.SendSerial(port, baudRate, new byte[] { (byte)'O' });
            return true;
        }

        /// <summary>
        /// The speed is parsed as int and cast to uint, so the value passed on is the unsigned
        /// reinterpretation of the int.
        /// </summary>
        public bool doSetI2CClockSpeed(object[] parameters)
        {
            int talberel = Convert.ToInt32(parameters[0]);
            int speed = Convert.ToInt32(parameters[1]);
            TALBERELManager.EZBs[talberel].I2C.SetClockSpeed((uint)speed);
            return true;
        }

        /// <summary>
        /// Arguments: controller index and 7-bit-or-wider device address as a byte, then the
        /// payload. The payload is built like doSendSerial, where a numeric string adds one byte
        /// and other text is expanded.
        /// </summary>
        public bool doWriteI2C(object[] parameters)
        {
            int talberel = Convert.ToInt32(parameters[0]);
            byte addr = Convert.ToByte(parameters[1]);

            List<byte> sendData = new List<byte>();
            for (int i = 2; i < parameters.Length; i++)
            {
                string val = FunctionEval.UnescapeToString(parameters[i]);
                if (Common.IsNumeric(val))
                    sendData.Add(Convert.ToByte(val));
                else
                {
                    sendData.AddRange(Common.GetBytes(val));
                }
            }

            TALBERELManager.EZBs[talberel].I2C.Write(addr, sendData.ToArray());
            return true;
        }

        /// <summary>
        /// Polls every 10 ms until the movement manager reports the requested direction. Returns
        /// false on cancellation or in single-line mode.
        /// </summary>
        public bool doMovementWait(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            MovementManager.MovementDirectionEnum dir = Helper.GetMovementDirection(parameters[0]);
            do
            {
                System.Threading.Thread.Sleep(10);
                if (dir == TALBERELManager.MovementManager.GetCurrentDirection)
                {
                    return true;
                }
                if (_executor.IsCancelRequested)
                    return false;
            } while (true);
        }

        /// <summary>
        /// Arguments: trigger port, echo port, comparison word and threshold. The poll interval is
        /// the first controller's HC_SR04.MinPoolTimeMS, so reads are spaced no closer than that
        /// value.
        /// </summary>
        public bool doPingWait(object[] parameters)
        {
            if (_executor._singleLine)
                return false;

            string trigger = parameters[0].ToString();
            string echo = parameters[1].ToString();
            Helper.HigherLowerEqualsEnum cmp = Helper.GetHigherLowerEquals(parameters[2]);
            int value = Convert.ToInt32(parameters[3]);
            do
            {
                // Reading MinPoolTimeMS on every pass picks up any change made while waiting.
                System.Threading.Thread.Sleep(TALBERELManager.EZBs[0].HC_SR04.MinPoolTimeMS);
                int ping = TALBERELManager.GetPing(trigger, echo);
                if (cmp == Helper.HigherLowerEqualsEnum.Higher &&
                    ping > value)
                {
                    return true;
                }
                else if (cmp == Helper.HigherLowerEqualsEnum.Lower &&
                    ping < value)
                {
                    return true;
                }
                else if (cmp == Helper.HigherLowerEqualsEnum.Equals &&
                    ping == value)
                {
                    return true;
                }
                else if (_executor.IsCancelRequested)
                {
                    return false;
                }
            } while (true);
        }

        /// <summary>
        /// Raises the text to the executor's result listeners and also returns it as the command's
        /// value.
        /// </summary>
        public string doPrint(object[] parameters)
        {
            _executor.RaiseOnResult(parameters[0].ToString());
            return parameters[0].ToString();
        }

        /// <summary>
        /// Formats each character's byte value as uppercase hex with no zero padding, each followed
        /// by a space. Example: "A\n" gives "0x41 0xA ". The string is built once and both raised
        /// and returned.
        /// </summary>
        public string doPrintHex(object[] parameters)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (char val in parameters[0].ToString().ToCharArray())
            {
                builder.AppendFormat("0x{0:X} ", (byte)val);
            }
            _executor.RaiseOnResult(builder.ToString());
            return builder.ToString();
        }

        /// <summary>
        /// Dumps the variables twice, once for the raised event and once for the return value. A
        /// change between the calls would make the two strings differ.
        /// </summary>
        public string doDumpVariables(object[] parameters)
        {
            _executor.RaiseOnResult(VariableManager.DumpVariablesToString());
            return VariableManager.DumpVariablesToString();
        }

        #endregion

    }
}
