/*
 * Stores an index and the four script variable names for the compass X, Y and Z readings and the
 * heading.
 */
namespace ARC.Config.Sub
{
    public class HMC5883
    {
        public int TALBERELIndex;
        public string VariableX = "$CompassX";
        public string VariableY = "$CompassY";
        public string VariableZ = "$CompassZ";
        public string VariableHeading = "$CompassHeading";
    }
}
