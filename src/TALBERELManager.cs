/*
 * Keeps the program-wide array of controller boards and routes servo, digital, PWM, ADC, ping and
 * serial requests to the right board. AddTALBERELToList rebuilds the EZBs array and hooks each
 * board's connection event into the static OnConnectionChange; the removal methods unhook,
 * disconnect and dispose boards but keep the first five. The port helpers turn any object into
 * text and let HelperPortParser resolve a board index and a typed port. Most then check the
 * connection and call the board, turning any failure of that call into a generic port error. The
 * descriptor-based servo methods apply inversion, Multiplier and limits, and send positions to
 * each board as one batch.
 */
using System;
using System.Collections.Generic;
using ARC.Config.Sub;
using ARC.Scripting.EZScript;

namespace ARC
{
    public class TALBERELManager
    {
        /// <summary>
        /// Set from DateTime.Now during static initialisation of this class and never changed
        /// afterwards.
        /// </summary>
        public static readonly DateTime EZBuilderLoadedDateTime = DateTime.Now;

        /// <summary>
        /// One MovementManager shared through this class; the field is public and writable, so
        /// assigning it replaces the instance for every user.
        /// </summary>
        public static MovementManager MovementManager = new MovementManager();

        public delegate void OnConnectionChangedHandler(TALBEREL.TALBEREL talberel, bool isConnected);

        /// <summary>
        /// Raised for each connection change of any board hooked by AddTALBERELToList, with that
        /// board as the first argument.
        /// </summary>
        public static event OnConnectionChangedHandler OnConnectionChange;

        /// <summary>
        /// Writes through the first board only, whatever board the message concerns, and returns
        /// string.Empty on every path that does not throw. Text that converts to an empty string is
        /// dropped before the board list is checked.
        /// </summary>
        public static string Log(object txt, params object[] parameters)
        {
            if (txt.ToString() == string.Empty)
                return string.Empty;

            // Log is the only member that checks for an empty board list; PrimaryTALBEREL and the port
            // helpers index EZBs directly and fail if Initalize has not run.
            if (EZBs.Length == 0)
                throw new Exception("There are no TALBEREL connection instances added to the TALBERELManager. Report this error and how to reproduce it.");

            PrimaryTALBEREL.Log(false, txt.ToString(), parameters);
            return string.Empty;
        }

        /// <summary>
        /// Index 0 is always the board created by Initalize. ClearEZBs and RemoveLastTALBERELInList
        /// never drop below five entries, so this entry is never removed.
        /// </summary>
        public static TALBEREL.TALBEREL PrimaryTALBEREL
        {
            get { return EZBs[0]; }
        }

        /// <summary>
        /// Replaced by a new array on every add or remove rather than edited in place, so a
        /// reference taken earlier keeps the old set of boards.
        /// </summary>
        public static TALBEREL.TALBEREL[] EZBs { get; private set; }

        /// <summary>
        /// This creates only the first board. The remove methods refuse to touch indexes 0 to 4, so
        /// they do nothing until AddTALBERELToList has been called at least five times in total.
        /// </summary>
        internal static void Initalize()
        {
            AddTALBERELToList("TALBEREL #0");
        }

        /// <summary>
        /// With five or fewer boards nothing happens and no error is raised, unlike
        /// RemoveLastTALBERELInList. Example: with 7 boards, indexes 5 and 6 are torn down and
        /// RemoveRange(5, 2) leaves 5.
        /// </summary>
        public static void ClearEZBs()
        {
            for(int i = 5; i < EZBs.Length; i++)
            {
                var talberel = EZBs[i];
                // Unhooking before Disconnect means any connection event raised while the board is
                // torn down no longer reaches OnConnectionChange.
                talberel.OnConnectionChange2 -= Talberel_OnConnectionChange2;
                talberel.Disconnect();
                talberel.Dispose();
            }

            if(EZBs.Length > 5)
            {
                // A list copy is used because arrays cannot shrink; RemoveRange(5, Count - 5)
                // keeps indexes 0 to 4.
                var list = new List<TALBEREL.TALBEREL>(EZBs);
                list.RemoveRange(5, list.Count - 5);
                EZBs = list.ToArray();                
            }
        }

        /// <summary>
        /// The new board gets the current count as its index, so its index and its position in EZBs
        /// match as long as only the tail is removed, which both remove methods do. The return
        /// value is the new count, one more than that index. The first call, with EZBs still null,
        /// creates index 0 and returns 1.
        /// </summary>
        public static int AddTALBERELToList(string name)
        {
            var list = EZBs == null ? new List<TALBEREL.TALBEREL>() : new List<TALBEREL.TALBEREL>(EZBs);

            var newTALBEREL = new TALBEREL.TALBEREL(name, list.Count);
            newTALBEREL.OnConnectionChange2 += Talberel_OnConnectionChange2;
            
            list.Add(newTALBEREL);

            EZBs = list.ToArray();

            return list.Count;
        }

        public static void RemoveLastTALBERELInList()
        {
            if(EZBs.Length <= 5)
                throw new Exception("Unable to remove any of the first 5 EZ-Bs (index 0-4)");

            var list = new List<TALBEREL.TALBEREL>(EZBs);
            var index = list.Count - 1;

            // Same unhook, disconnect and dispose order as ClearEZBs, applied to the last board
            // only.
            list[index].OnConnectionChange2 -= Talberel_OnConnectionChange2;
            list[index].Disconnect();
            list[index].Dispose();
            list.RemoveAt(index);

            EZBs = list.ToArray();
        }

        private static void Talberel_OnConnectionChange2(TALBEREL.TALBEREL sender, bool isConnected)
        {
            if (OnConnectionChange != null)
                OnConnectionChange(sender, isConnected);
        }

        /// <summary>
        /// Both port texts must resolve to the same board, because one sensor call takes the
        /// trigger and echo pins together. The parser runs outside the try, so its own exceptions
        /// pass through unchanged. Any exception from the sensor call, whatever its cause, is
        /// replaced by a message naming both ports.
        /// </summary>
        public static int GetPing(object triggerPortObj, object echoPortObj)
        {
            var triggerPortValue = triggerPortObj.ToString();
            var echoPortValue = echoPortObj.ToString();

            var triggerPortHelper = new HelperPortParser(triggerPortValue);
            var echoPortHelper = new HelperPortParser(echoPortValue);

            if (triggerPortHelper.BoardIndex != echoPortHelper.BoardIndex)
                throw new Exception("Trigger and Echo ports must be on the same EZ-B");

            if (!EZBs[triggerPortHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", triggerPortHelper.BoardIndex));

            try
            {
                return EZBs[triggerPortHelper.BoardIndex].HC_SR04.GetValue(triggerPortHelper.DigitalPort, echoPortHelper.DigitalPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Digital Port: {0}/{1}", triggerPortValue, echoPortValue));
            }
        }

        /// <summary>
        /// The connection is checked before the try, so a disconnected board produces the
        /// not-connected message rather than a port error.
        /// </summary>
        public static void SetPWM(object portObj, int speed)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if (!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                if (EZBs[portHelper.BoardIndex].IsConnected)
                    EZBs[portHelper.BoardIndex].PWM.SetPWM(portHelper.DigitalPort, speed);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Digital Port: {0}", portValue));
            }
        }

        /// <summary>
        /// Unlike the digital, PWM, ADC and serial helpers, the servo helpers do not check
        /// IsConnected. They also index EZBs inside the try, so a board index beyond the list is
        /// reported as an unknown servo port as well.
        /// </summary>
        public static int GetServoSpeed(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                return EZBs[portHelper.BoardIndex].Servo.GetServoSpeed(portHelper.ServoPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        public static int GetPWM(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if (!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                return EZBs[portHelper.BoardIndex].PWM.GetPWM(portHelper.DigitalPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        public static void SetServoSpeed(object portObj, int speed)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                EZBs[portHelper.BoardIndex].Servo.SetServoSpeed(portHelper.ServoPort, speed);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        public static void SetServoPosition(object portObj, int position)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                EZBs[portHelper.BoardIndex].Servo.SetServoPosition(portHelper.ServoPort, position);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        public static void SetServoMaxLimit(object portObj, int position)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                EZBs[portHelper.BoardIndex].Servo.SetServoMax(portHelper.ServoPort, position);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        public static void SetServoMinLimit(object portObj, int position)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                EZBs[portHelper.BoardIndex].Servo.SetServoMin(portHelper.ServoPort, position);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        /// <summary>
        /// Converts the integer range to float so both overloads share one mapping.
        /// </summary>
        public static void SetServoPositionScalar(ServoDescriptor[] servos, int inputMin, int inputMax, int input)
        {
            SetServoPositionScalar(servos, (float)inputMin, (float)inputMax, (float)input);
        }

        /// <summary>
        /// Maps input linearly from inputMin..inputMax onto each servo's Minimum..Maximum, or onto
        /// Maximum..Minimum for inverted servos, then applies Multiplier and the limits. Example:
        /// with limits 10 to 170, range 0 to 200 and input 50, the ratio is 160 / 200 = 0.8 and 0.8
        /// * 50 = 40. That gives 50 normally or 130 inverted, and with Multiplier 1 both are sent
        /// as they are.
        /// </summary>
        public static void SetServoPositionScalar(ServoDescriptor[] servos, float inputMin, float inputMax, float input)
        {
            // This does not currently support negative values, so if needed, add them to make all values positive
            if (inputMin < 0)
            {
                // Shifting all three values by the same amount keeps the input's place in the
                // range. Example: -100 to 100 with input 0 becomes 0 to 200 with input 100, still
                // the midpoint.
                inputMax += Math.Abs(inputMin);
                input += Math.Abs(inputMin);
                inputMin = 0;
            }

            // create positionItems to send to each talberel board
            var perBoardServos = new List<TALBEREL.Classes.ServoPositionItem>[EZBs.Length];
            // One list per entry in EZBs, so every servo.BoardIndex must be below EZBs.Length, or
            // the Add below throws IndexOutOfRangeException.
            for (int i = 0; i < perBoardServos.Length; i++)
                perBoardServos[i] = new List<TALBEREL.Classes.ServoPositionItem>();

            // Loop each servo in the config
            foreach (ServoDescriptor servo in servos)
            {
                float ratio = (servo.Maximum - servo.Minimum) / (inputMax - inputMin);
                // The cast truncates toward zero, so any fraction is dropped before Minimum is
                // added or the value is subtracted from Maximum.
                int input2 = (int)(ratio * (input - inputMin));

                if (servo.Invert)
                    input2 = servo.Maximum - input2;
                else
                    input2 = input2 + servo.Minimum;

                var multiplier = servo.Multiplier;

                // Math.Abs makes a negative product positive before clamping, so a negative
                // Multiplier never yields a negative position.
                decimal output = Math.Abs(input2 * multiplier);

                if (output > servo.Maximum)
                    output = servo.Maximum;
                else if (output < servo.Minimum)
                    output = servo.Minimum;

                // Items are only collected here; each board receives its set in one call below.
                perBoardServos[servo.BoardIndex].Add(new TALBEREL.Classes.ServoPositionItem(servo.Port, (int)output));
            }

            // Boards with no servo in this set receive no call at all.
            for (int i = 0; i < perBoardServos.Length; i++)
                if (perBoardServos[i].Count > 0)
                    EZBs[i].Servo.SetServoPosition(perBoardServos[i].ToArray());
        }

        public static void SetServoIncrement(ServoDescriptor[] servos, int steps)
        {
            foreach (var servo in servos)
                SetServoIncrement(servo, steps);
        }

        /// <summary>
        /// Starts from the value the board reports for the port, which is not mirrored, and moves
        /// it by steps, downward for inverted servos. Example: at 90 with steps 5, a normal servo
        /// goes to 95 and an inverted one to 85, and then Multiplier and the limits are applied.
        /// </summary>
        public static void SetServoIncrement(ServoDescriptor servo, int steps)
        {
            var currentPosition = EZBs[servo.BoardIndex].Servo.GetServoPosition(servo.Port);

            if (servo.Invert)
                currentPosition -= steps;
            else
                currentPosition += steps;

            // As in SetServoPositionScalar, the clamp here is applied after Multiplier.
            decimal output = Math.Abs(currentPosition * servo.Multiplier);

            if (output > servo.Maximum)
                output = servo.Maximum;
            else if (output < servo.Minimum)
                output = servo.Minimum;

            EZBs[servo.BoardIndex].Servo.SetServoPosition(servo.Port, (int)output);
        }

        /// <summary>
        /// Here Multiplier is applied before mirroring, whereas SetServoPositionScalar inverts
        /// before Multiplier. The mirror maps SERVO_MIN to SERVO_MAX and back, and the servo's own
        /// limits are applied last.
        /// </summary>
        public static void SetServoPosition(ServoDescriptor[] servos, int position)
        {
            // create positionItems to send to each talberel board
            var perBoardServos = new List<TALBEREL.Classes.ServoPositionItem>[EZBs.Length];
            for (int i = 0; i < perBoardServos.Length; i++)
                perBoardServos[i] = new List<TALBEREL.Classes.ServoPositionItem>();

            // Loop each servo in the config
            foreach (ServoDescriptor servo in servos)
            {
                decimal output = Math.Abs(position * servo.Multiplier);

                if (servo.Invert)
                    output = (TALBEREL.Servo.SERVO_MAX + (decimal)TALBEREL.Servo.SERVO_MIN) - output;

                if (output > servo.Maximum)
                    output = servo.Maximum;
                else if (output < servo.Minimum)
                    output = servo.Minimum;

                perBoardServos[servo.BoardIndex].Add(new TALBEREL.Classes.ServoPositionItem(servo.Port, (int)output));
            }

            for (int i = 0; i < perBoardServos.Length; i++)
                if (perBoardServos[i].Count > 0)
                    EZBs[i].Servo.SetServoPosition(perBoardServos[i].ToArray());
        }

        /// <summary>
        /// Wraps the single servo in an array so it takes the same multiply, mirror, clamp and
        /// batch path.
        /// </summary>
        public static void SetServoPosition(ServoDescriptor servo, int position)
        {
            SetServoPosition(new ServoDescriptor[] { servo }, position);
        }

        /// <summary>
        /// No try/catch here: exceptions from the board, and an IndexOutOfRangeException for a
        /// board index beyond EZBs, reach the caller unchanged.
        /// </summary>
        public static void SetReleaseServo(ServoDescriptor servo)
        {
            EZBs[servo.BoardIndex].Servo.ReleaseServo(servo.Port);
        }

        public static void SetReleaseServo(ServoDescriptor[] servos)
        {
            foreach (var servo in servos)
                EZBs[servo.BoardIndex].Servo.ReleaseServo(servo.Port);
        }

        public static void SetReleaseServo(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                EZBs[portHelper.BoardIndex].Servo.ReleaseServo(portHelper.ServoPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        /// <summary>
        /// Only servos[0] is queried, so the result reflects the first servo of the set, and an
        /// empty array throws IndexOutOfRangeException.
        /// </summary>
        public static bool GetReleaseServo(ServoDescriptor[] servos)
        {
            var servo = servos[0];
            return EZBs[servo.BoardIndex].Servo.IsServoReleased(servo.Port);
        }

        /// <summary>
        /// For inverted servos, the mirror undoes the one in SetServoPosition(ServoDescriptor[],
        /// int). Multiplier is not reversed, so the result stays in the multiplied scale.
        /// </summary>
        public static int GetServoPosition(ServoDescriptor servo)
        {
            var pos = EZBs[servo.BoardIndex].Servo.GetServoPosition(servo.Port);
            if (servo.Invert)
                pos = TALBEREL.Servo.SERVO_MAX + TALBEREL.Servo.SERVO_MIN - pos;

            return pos;
        }

        /// <summary>
        /// Like GetReleaseServo, this reads only the first descriptor.
        /// </summary>
        public static int GetServoPosition(ServoDescriptor[] servos)
        {
            var servo = servos[0];
            return GetServoPosition(servo);
        }

        /// <summary>
        /// Port text carries no Invert flag, so the board's value comes back without mirroring,
        /// unlike the ServoDescriptor overload.
        /// </summary>
        public static int GetServoPosition(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                return EZBs[portHelper.BoardIndex].Servo.GetServoPosition(portHelper.ServoPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        public static int GetServoPositionRealtime(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            try
            {
                return EZBs[portHelper.BoardIndex].Servo.GetServoPositionRealtime(portHelper.ServoPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Servo Port: {0}", portValue));
            }
        }

        /// <summary>
        /// The connection check sits here because the (int, port, bool) overload does no checks.
        /// Any exception from that overload is reported as an unknown digital port.
        /// </summary>
        public static void SetDigital(object portObj, bool value)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if(!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                SetDigital(portHelper.BoardIndex, portHelper.DigitalPort, value);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Digital Port: {0}", portValue));
            }
        }

        /// <summary>
        /// No connection check and no error wrapping; exceptions pass through exactly as the board
        /// throws them.
        /// </summary>
        public static void SetDigital(int board, TALBEREL.Digital.DigitalPortEnum port, bool value)
        {
            EZBs[board].Digital.SetDigitalPort(port, value);
        }

        public static bool GetDigital(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if (!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                return EZBs[portHelper.BoardIndex].Digital.GetDigitalPort(portHelper.DigitalPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Digital Port: {0}", portValue));
            }
        }

        /// <summary>
        /// Differs from GetADC only in which board method is called; both check the connection
        /// first and report a failed read as an unknown ADC port.
        /// </summary>
        public static int GetADC12Bit(object portObj)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if (!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                return EZBs[portHelper.BoardIndex].ADC.GetADCValue12Bit(portHelper.ADCPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown ADC Port: {0}", portValue));
            }
        }

        public static int GetADC(object portObj) // I know this should have been GetADC10Bit, but I need to keep backwards compatible.
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if (!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                return EZBs[portHelper.BoardIndex].ADC.GetADCValue(portHelper.ADCPort);
            }
            catch
            {
                throw new Exception(string.Format("Unknown ADC Port: {0}", portValue));
            }
        }

        /// <summary>
        /// Sends on the parsed digital port at the given baud, and data is handed to the board as
        /// given.
        /// </summary>
        public static void SendSerial(object portObj, TALBEREL.Uart.BAUD_RATE_ENUM baud, byte[] data)
        {
            var portValue = portObj.ToString();
            var portHelper = new HelperPortParser(portValue);

            if (!EZBs[portHelper.BoardIndex].IsConnected)
                throw new Exception(string.Format("Not connected to TALBEREL {0}", portHelper.BoardIndex));

            try
            {
                EZBs[portHelper.BoardIndex].Uart.SendSerial(portHelper.DigitalPort, baud, data);
            }
            catch
            {
                throw new Exception(string.Format("Unknown Digital Port: {0}", portValue));
            }
        }
    }
}
