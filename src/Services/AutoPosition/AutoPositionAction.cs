using System;
using ARC.Config.Sub.Reusable;

namespace ARC.Services.AutoPosition
{
    /// <summary>
    /// A named sequence of frames. ActionType ties it to a movement direction (NA for none);
    /// Repeats plays the frames in a loop until stopped; Deletable is false for the built-in
    /// movement actions.
    /// </summary>
    [Serializable]
    public class AutoPositionAction
    {
        public enum ActionTypeEnum
        {
            NA,
            Stop,
            Forward,
            Reverse,
            Left,
            Right
        }

        public string Title = string.Empty;
        /// <summary>
        /// A new GUID is generated for every instance, including one created during deserialization
        /// before stored values are applied.
        /// </summary>
        public string GUID = System.Guid.NewGuid().ToString();
        public bool Deletable = true;
        public bool Repeats = false;
        public ActionTypeEnum ActionType = ActionTypeEnum.NA;
        public AutoPositionActionFrame[] Frames = new AutoPositionActionFrame[] { };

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

        public AutoPositionAction()
        {

        }

        public AutoPositionAction(string title, bool deletable, bool repeats, AutoPositionActionFrame[] frames, ActionTypeEnum actionType)
        {
            Title = title;
            Deletable = deletable;
            Repeats = repeats;
            Frames = (AutoPositionActionFrame[])frames.Clone();
            ActionType = actionType;
        }

        public void AddFrame(string frameGuid, int delay, int steps, int servoSpeed)
        {
            System.Collections.Generic.List<AutoPositionActionFrame> l = new System.Collections.Generic.List<AutoPositionActionFrame>(Frames);
            l.Add(new AutoPositionActionFrame(frameGuid, delay, steps, servoSpeed));
            Frames = l.ToArray();
        }

        public void RemoveFrameAtIndex(int index)
        {
            System.Collections.Generic.List<AutoPositionActionFrame> l = new System.Collections.Generic.List<AutoPositionActionFrame>(Frames);
            l.RemoveAt(index);
            Frames = l.ToArray();
        }

        /// <summary>
        /// Removes every step that points at the frame.
        /// </summary>
        public void RemoveFrameByGUID(string guid)
        {
            System.Collections.Generic.List<AutoPositionActionFrame> l = new System.Collections.Generic.List<AutoPositionActionFrame>(Frames);
            l.RemoveAll(m => m.FrameGUID == guid);
            Frames = l.ToArray();
        }
    }
}
