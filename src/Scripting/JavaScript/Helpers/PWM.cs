/*
 * Lets scripts set and read PWM duty cycles on digital ports of an entry in TALBERELManager.EZBs,
 * using entry 0 when no index is given. SetRandom takes a value from the primary entry's random
 * source and applies it to the chosen entry.
 */
using TALBEREL;
using System.Reflection;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class PWM : DynamicCommandTemplate
    {
        #region constructor
        public PWM(JavascriptEngine engine) : base(engine, "PWM", "Pulse Width Modulation") { }
        #endregion
        #region Dispose

        protected override void DisposeOverride()
        {
        }

        #endregion

        public void Set(int port, byte dutyCycle)
        {
            // The byte dutyCycle widens to int and selects the three-argument Set, so values
            // through this overload are limited to 0–255.
            Set(port, dutyCycle, 0);
        }

        public void Set(int port, int dutyCycle, int talberelIndex)
        {
            // The port number is cast to DigitalPortEnum, the same enum the Digital helper uses.
            TALBERELManager.EZBs[talberelIndex].PWM.SetPWM((global::TALBEREL.Digital.DigitalPortEnum)port, (int)dutyCycle);
        }

        public int Get(int port)
        {
            return Get(port, 0);
        }

        public int Get(int port, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].PWM.GetPWM((global::TALBEREL.Digital.DigitalPortEnum)port);
        }

        public int SetRandom(int port, int lowCycle, int highCycle)
        {
            return SetRandom(port, lowCycle, highCycle, 0);
        }

        public int SetRandom(int port, int lowCycle, int highCycle, int talberelIndex)
        {
            // The random value always comes from PrimaryTALBEREL, whatever talberelIndex is. It is
            // both set and returned to the script.
            int _position = TALBERELManager.PrimaryTALBEREL.GetRandomUniqueNumber(lowCycle, highCycle);
            Set(port, _position, talberelIndex);
            return _position;
        }

    }
}
