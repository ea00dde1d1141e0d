/*
 * Holds settings for one board picked by TALBERELIndex. It starts paused, with UpdateMS 100, the
 * script switch on, a ScriptDefinition, and variable names for pitch, roll, yaw, acceleration,
 * gyro and temperature. HistoryCount is 5.
 */
namespace ARC.Config.Sub
{
    public class ThreeInOne
    {
        public int TALBERELIndex;

        /// <summary>
        /// Starts as true, so a fresh instance begins paused.
        /// </summary>
        public bool Paused = true;
        public int UpdateMS = 100;
        public bool IsScriptEnabled = true;

        /// <summary>
        /// Script_Code and Script_XML always read as empty. Non-empty text goes into
        /// ScriptDefinition as EZScript or BlocklyXML respectively; empty text is ignored.
        /// </summary>
        public string Script_Code
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.EZScript = value; }
        }


        public string Script_XML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.BlocklyXML = value; }
        }
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptDefinition = new ARC.Config.Sub.Reusable.ScriptDefinition();
        /// <summary>
        /// These are variable names with their $ prefix; changing one changes where the value is
        /// stored.
        /// </summary>
        public string VariablePitch = "$Pitch";
        public string VariableRoll = "$Roll";
        public string VariableYaw = "$Yaw";

        public string VariableAccelX = "$AccelX";
        public string VariableAccelY = "$AccelY";
        public string VariableAccelZ = "$AccelZ";

        public string VariableGyroX = "$GyroX";
        public string VariableGyroY = "$GyroY";
        public string VariableGyroZ = "$GyroZ";

        public string VariableTempC = "$TempC";

        public int HistoryCount = 5;
        
    }

}
