/*
 * Reads distances through the HC_SR04 member, using a trigger port and an echo port on an entry in
 * TALBERELManager.EZBs, entry 0 by default. Each WaitFor method calls Get repeatedly until the
 * reading meets its condition and then returns that reading. It returns -1 when the engine is null
 * or cancellation is requested. There is no sleep between readings, so the pace is set by how long
 * each Get takes.
 */
using TALBEREL;
using System.Reflection;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class Ping : DynamicCommandTemplate
    {
        #region constructor
        public Ping(JavascriptEngine engine) : base(engine, "Ping", "Ping Distance methods") { }

        #endregion
        #region Dispose

        protected override void DisposeOverride() { }

        #endregion

        public int Get(int triggerPort, int echoPort)
        {
            return Get(triggerPort, echoPort, 0);
        }

        public int Get(int triggerPort, int echoPort, int talberelIndex)
        {
            // Both port numbers are cast to DigitalPortEnum, and the int reading is returned
            // unchanged.
            return TALBERELManager.EZBs[talberelIndex].HC_SR04.GetValue((global::TALBEREL.Digital.DigitalPortEnum)triggerPort, (global::TALBEREL.Digital.DigitalPortEnum)echoPort);
        }

        public int WaitForBetween(int triggerPort, int echoPort, int low, int high)
        {
            return WaitForBetween(triggerPort, echoPort, low, high, 0);
        }

        public int WaitForBetween(int triggerPort, int echoPort, int low, int high, int talberelIndex)
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                int distance = Get(triggerPort, echoPort, talberelIndex);

                // The bounds are inclusive: with low 10 and high 20, readings of 10 and of 20 both
                // return. If low is greater than high, no reading can match, and the loop runs
                // until cancelled.
                if (distance >= low && distance <= high)
                {
                    return distance;
                }
            }//while


            // -1 signals cancellation or a missing engine, not a distance.
            return -1;
        }

        public int WaitForEquals(int triggerPort, int echoPort, int distance)
        {
            return WaitForEquals(triggerPort, echoPort, distance, 0);
        }

        public int WaitForEquals(int triggerPort, int echoPort, int distance, int talberelIndex)
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                int _currentDistance = Get(triggerPort, echoPort, talberelIndex);

                // This is an exact match, so a target of 30 is missed if readings jump from 29 to
                // 31.
                if (_currentDistance == distance)
                {
                    return _currentDistance;
                }
            }//while


            return -1;
        }

        public int WaitForLower(int triggerPort, int echoPort, int distance)
        {
            return WaitForLower(triggerPort, echoPort, distance, 0);
        }

        public int WaitForLower(int triggerPort, int echoPort, int distance, int talberelIndex)
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                int _currentDistance = Get(triggerPort, echoPort, talberelIndex);

                // The comparison is strict: with distance 15, a reading of 15 keeps waiting and a
                // reading of 14 returns.
                if (_currentDistance < distance)
                {
                    return _currentDistance;
                }
            }//while


            return -1;
        }

        public int WaitForHigher(int triggerPort, int echoPort, int distance)
        {
            return WaitForHigher(triggerPort, echoPort, distance,  0);
        }

        public int WaitForHigher(int triggerPort, int echoPort, int distance, int talberelIndex)
        {
            while (Engine != null && Engine.CancelRequested == false)
            {
                int _currentDistance = Get(triggerPort, echoPort, talberelIndex);

                // Strict greater-than, mirroring WaitForLower: with distance 15, only a reading of
                // 16 or more returns.
                if (_currentDistance > distance)
                {
                    return _currentDistance;
                }
            }//while


            return -1;
        }

    }

}
