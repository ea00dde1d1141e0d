namespace TALBEREL.Classes
{
    /// <summary>
    /// One port's duty cycle (0..100) in a PWM.SetPWM call.
    /// </summary>
    public class PWMItem
    {
        public Digital.DigitalPortEnum Port;
        public int DutyCycle;

        public PWMItem(Digital.DigitalPortEnum port, int dutyCycle)
        {
            Port = port;
            DutyCycle = dutyCycle;
        }
    }
}
