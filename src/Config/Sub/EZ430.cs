/*
 * Settings with a pause flag, a flag for using variables, one default servo in each of the X and Y
 * lists, and three variable names.
 */
namespace ARC.Config.Sub
{
    public class EZ430
    {
        public bool Paused = false;
        public bool UseVariables = false;
        public ServoDescriptor[] ServoX = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] ServoY = new ServoDescriptor[] { new ServoDescriptor() };
        public string VariableX = "$ez430X";
        public string VariableY = "$ez430Y";
        public string VariableZ = "$ez430Z";
    }
}
