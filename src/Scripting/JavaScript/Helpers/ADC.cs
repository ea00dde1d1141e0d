/*
 * Gives scripts read access to the analog-to-digital ports of the controllers in
 * TALBERELManager.EZBs, either as single reads or as blocking waits on a condition. Each WaitFor
 * method reads the port and returns the reading once it passes its test; otherwise it sleeps for
 * the period and reads again. A wait ends with -1 when the inherited Engine is null or a
 * cancellation is pending. Integer port numbers are cast straight to ADCPortEnum.
 */
using System.Reflection;
using System.Threading;
using static TALBEREL.ADC;

namespace ARC.Scripting.JavaScript.Helpers
{
    /// <summary>
    /// Exposed to scripts as "ADC"; overloads without an TALBEREL index use controller 0 and those
    /// without a period poll every 100 ms.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ADC : DynamicCommandTemplate
    {
        public ADC(JavascriptEngine engine) : base(engine, "ADC", "ADC I/O methods")
        {
        }

        /// <summary>
        /// Nothing to release, as the class holds no fields of its own.
        /// </summary>
        protected override void DisposeOverride()
        {
        }

        public int Get12Bit(int port)
        {
            return Get12Bit(port, 0);
        }

        /// <summary>
        /// Uses GetADCValue12Bit, whereas Get uses GetADCValue.
        /// </summary>
        public int Get12Bit(int port, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].ADC.GetADCValue12Bit((ADCPortEnum)port);
        }

        public int Get(int port)
        {
            return Get(port, 0);
        }

        public int Get(int port, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].ADC.GetADCValue((ADCPortEnum)port);
        }

        public int WaitForBetween(int port, int low, int high)
        {
            return WaitForBetween(port, low, high, 100, 0);
        }

        public int WaitForBetween(int port, int low, int high, int frequencyMs)
        {
            return WaitForBetween(port, low, high, frequencyMs, 0);
        }

        /// <summary>
        /// Both bounds are inclusive: with low 50 and high 100, a reading of 100 returns 100 and
        /// 101 keeps waiting. There is no timeout, and a cancel request is noticed only between
        /// reads, so it can take up to one polling period.
        /// </summary>
        public int WaitForBetween(int port, int low, int high, int frequencyMs, int talberelIndex)
        {
            while (Engine != null && !Engine.CancelRequested)
            {
                int lastReading = TALBERELManager.EZBs[talberelIndex].ADC.GetADCValue((ADCPortEnum)port);
                if (lastReading >= low && lastReading <= high)
                    return lastReading;
                Thread.Sleep(frequencyMs);
            }

            // -1 marks a wait that ended through cancellation or a missing engine rather than a
            // match.
            return -1;
        }

        public int WaitForEquals(int port, int value)
        {
            return WaitForEquals(port, value, 100, 0);
        }

        public int WaitForEquals(int port, int value, int frequencyMs)
        {
            return WaitForEquals(port, value, frequencyMs, 0);
        }

        public int WaitForEquals(int port, int value, int frequencyMs, int talberelIndex)
        {
            while (Engine != null && !Engine.CancelRequested)
            {
                int lastReading = TALBERELManager.EZBs[talberelIndex].ADC.GetADCValue((ADCPortEnum)port);

                // Exact match only. A value reached and then left between two polls is not seen.
                if (lastReading == value)
                    return lastReading;
                Thread.Sleep(frequencyMs);
            }

            return -1;
        }

        public int WaitForLower(int port, int value)
        {
            return WaitForLower(port, value, 100, 0);
        }

        public int WaitForLower(int port, int value, int frequencyMs)
        {
            return WaitForLower(port, value, frequencyMs, 0);
        }

        public int WaitForLower(int port, int value, int frequencyMs, int talberelIndex)
        {
            while (Engine != null && !Engine.CancelRequested)
            {
                int lastReading = TALBERELManager.EZBs[talberelIndex].ADC.GetADCValue((ADCPortEnum)port);
                // Strictly below: a reading equal to value keeps waiting.
                if (lastReading < value)
                    return lastReading;
                Thread.Sleep(frequencyMs);
            }
            return -1;
        }

        public int WaitForHigher(int port, int value)
        {
            return WaitForHigher(port, value, 100, 0);
        }

        public int WaitForHigher(int port, int value, int frequencyMs)
        {
            return WaitForHigher(port, value, frequencyMs, 0);
        }

        public int WaitForHigher(int port, int value, int frequencyMs, int talberelIndex)
        {
            while (Engine != null && !Engine.CancelRequested)
            {
                int lastReading = TALBERELManager.EZBs[talberelIndex].ADC.GetADCValue((ADCPortEnum)port);
                // Strictly above: with value 200, a reading of 200 keeps waiting and 201 returns
                // 201.
                if (lastReading > value)
                    return lastReading;
                Thread.Sleep(frequencyMs);
            }
            return -1;
        }
    }
}
