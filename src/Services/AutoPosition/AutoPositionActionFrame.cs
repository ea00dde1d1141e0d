using System;
using ARC.Config.Sub.Reusable;

namespace ARC.Services.AutoPosition
{
    /// <summary>
    /// One step of an action: the frame to move to, by GUID, and how to get there. Delay is the
    /// pause in ms after each tick, Steps the travel per tick, ServoSpeed the board's servo speed
    /// (-1 leaves it as it is). With UseVariableSpeed the service's speed adds up to FastSteps of
    /// travel and takes up to FastDelay off the delay.
    /// </summary>
    [Serializable]
    public class AutoPositionActionFrame
    {
        public string FrameGUID = string.Empty;
        public int Delay = 25;
        public int Steps = 3;
        public int ServoSpeed = -1;
        public int FastDelay = 0;
        public int FastSteps = 0;
        public bool UseVariableSpeed = false;

        /// <summary>
        /// Reads the code that ScriptDefinition runs (empty when there is none). The setter is the
        /// old field: a non-empty value fills ScriptDefinition.EZScript, unless it is already the
        /// code read here (a round trip through the serializer).
        /// </summary>
        public string Script
        {
            get { return ScriptDefinition.ToString(); }
            set { if (value != string.Empty && value != ScriptDefinition.ToString()) ScriptDefinition.EZScript = value; }
        }

        public ScriptDefinition ScriptDefinition = new ScriptDefinition();

        public AutoPositionActionFrame()
        {

        }

        public AutoPositionActionFrame(string frameGuid, int delay, int steps, int servoSpeed)
        {
            FrameGUID = frameGuid;
            Delay = delay;
            Steps = steps;
            ServoSpeed = servoSpeed;
        }
    }
}
