/*
 * Lets scripts read and drive digital ports on an entry in TALBERELManager.EZBs, using entry 0
 * when no index is given, with port numbers cast directly to DigitalPortEnum. SetRandom and Toggle
 * are built on Get and Set. Wait polls the port until it matches the wanted value or the engine
 * asks to cancel.
 */
using TALBEREL;
using System.Reflection;
using System.Threading;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class Digital : DynamicCommandTemplate
    {
        #region constructor
        public Digital(JavascriptEngine engine) : base(engine, "Digital", "Digital I/O methods") { }

        #endregion
        #region Dispose

        protected override void DisposeOverride() { }

        #endregion


        public void Set(int port, bool value)
        {
            Set(port, value, 0);
        }

        public void Set(int port, bool value, int talberelIndex)
        {
            TALBERELManager.EZBs[talberelIndex].Digital.SetDigitalPort((global::TALBEREL.Digital.DigitalPortEnum)port, value);
        }

        public bool Get(int port)
        {
            return Get(port, 0);
        }

        public bool Get(int port, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].Digital.GetDigitalPort((global::TALBEREL.Digital.DigitalPortEnum)port);
        }

        public bool SetRandom(int port)
        {
            return SetRandom(port, 0);
        }

        public bool SetRandom(int port, int talberelIndex)
        {
            // GetRandomNumber(0, 2) is compared with 1. The port is set high only on 1 and low on
            // any other result, and the chosen value is returned.
            if (TALBERELManager.EZBs[talberelIndex].GetRandomNumber(0, 2) == 1)
            {
                Set(port, true, talberelIndex);
                return true;
            }
            else
            {
                Set(port, false, talberelIndex);
                return false;
            }
        }

        public bool Toggle(int port)
        {
            return Toggle(port, 0);
        }

        public bool Toggle(int port, int talberelIndex)
        {
            // The read and the write are two separate calls. The return value is the new state,
            // not the old one.
            bool _currentValue = Get(port, talberelIndex);

            if (_currentValue == true)
            {
                Set(port, false, talberelIndex);
                return false;
            }
            else
            {
                Set(port, true, talberelIndex);
                return true;
            }
        }

        public void Wait(int port, bool valueToWaitFor)
        {
            // The default polling interval is 250 ms on entry 0.
            Wait(port, valueToWaitFor, 250, 0);
        }

        public void Wait(int port, bool valueToWaitFor, int frequencyMs)
        {
            Wait(port, valueToWaitFor, frequencyMs, 0);
        }

        public void Wait(int port, bool valueToWaitFor, int frequencyMs, int talberelIndex)
        {

            // Wait returns silently on a match, on cancellation and on a null Engine, so the
            // caller cannot tell these cases apart.
            while (Engine != null && Engine.CancelRequested == false)
            {
                if (TALBERELManager.EZBs[talberelIndex].Digital.GetDigitalPort((global::TALBEREL.Digital.DigitalPortEnum)port) == valueToWaitFor)
                {
                    return;
                }
                // With frequencyMs 250, a change is noticed up to about 250 ms after it happens,
                // plus the time of the read.
                Thread.Sleep(frequencyMs);
            }

        }

    }

}
