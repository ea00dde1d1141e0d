/*
 * Holds the serializable settings for one auto-position setup: the servo descriptors, frames that
 * store one position per servo, actions that list frames by GUID, names for script variables, and
 * start and end scripts. Frames[n].Positions[i] belongs to ServoDescriptors[i], and AddServo,
 * RemoveServoAt and the AddFrame overloads keep that pairing. Every change copies an array into a
 * List, edits it and writes a fresh array back, so anyone holding the old array never sees the
 * edit. Lookups scan linearly. The Get methods throw a plain Exception when nothing matches, while
 * the Does methods return false, so callers test first when a miss is expected.
 * AutoPositionService reads this object while it plays actions.
 */
using System;
using TALBEREL;
using ARC.Config.Sub.Reusable;
using ARC.Config.Sub;
using ServoPortEnum = TALBEREL.Servo.ServoPortEnum;

namespace ARC.Services.AutoPosition
{
    [Serializable]
    public class AutoPositionConfig
    {
        /// <summary>
        /// Port-only view of ServoDescriptors; the getter builds a new array of ports on each call,
        /// so editing the returned array changes nothing here.
        /// </summary>
        public ServoPortEnum[] Servos
        {
            get
            {
                System.Collections.Generic.List<ServoPortEnum> ports = new System.Collections.Generic.List<ServoPortEnum>();
                foreach (ServoDescriptor d in ServoDescriptors)
                {
                    ports.Add(d.Port);
                }
                return ports.ToArray();
            }
            set
            {
                // The setter only fills an empty descriptor list. Once any descriptor exists, an
                // assigned port list is ignored and the existing descriptors stay as they are.
                if (ServoDescriptors.Length > 0) {
                    return;
                }
                System.Collections.Generic.List < ServoDescriptor > sds = new System.Collections.Generic.List<ServoDescriptor>();
                foreach (ServoPortEnum port in value)
                {
                    // Each port becomes a descriptor with 0 as its second constructor argument.
                    sds.Add(new ServoDescriptor(port, 0));
                }
                ServoDescriptors = sds.ToArray();
            }
        }

        /// <summary>
        /// Ordered servo list; index i here is index i into every frame's Positions array.
        /// </summary>
        public ServoDescriptor[] ServoDescriptors = new ServoDescriptor[] { };

        /// <summary>
        /// Actions refer to frames only by GUID, so removing a frame must also strip its GUID from
        /// the actions, as RemoveFrameByGUID does.
        /// </summary>
        public AutoPositionFrame[] Frames = new AutoPositionFrame[] { };
        public AutoPositionAction[] Actions = new AutoPositionAction[] { };

        public string VariableAction = "$AutoPositionAction";
        public string VariableFrame = "$AutoPositionFrame";
        public string VariableIsRunning = "$AutoPositionStatus";

        public ScriptDefinition ScriptStartDef = new ScriptDefinition();
        public ScriptDefinition ScriptEndDef = new ScriptDefinition();

        /// <summary>
        /// The four script string properties feed the ScriptDefinition objects. Each getter always
        /// returns an empty string, and each setter copies only a non-empty value into EZScript or
        /// BlocklyXML, so assigning an empty string leaves the stored script unchanged.
        /// </summary>
        public string ScriptStart
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                    ScriptStartDef.EZScript = value;
            }
        }

        public string ScriptStartXML
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                    ScriptStartDef.BlocklyXML = value;
            }
        }

        public string ScriptEnd
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                    ScriptEndDef.EZScript = value;
            }
        }

        public string ScriptEndXML
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                    ScriptEndDef.BlocklyXML = value;
            }
        }

        public AutoPositionConfig()
        {
        }

        /// <summary>
        /// Drops every action frame whose FrameGUID matches no frame in Frames and returns one
        /// message per dropped entry; an empty array means nothing was changed. A missing frame is
        /// detected through the exception GetFrameByGUID throws.
        /// </summary>
        public string[] VerifyAndRepair()
        {
            System.Collections.Generic.List<string> output = new System.Collections.Generic.List<string>();
            foreach (AutoPositionAction action in Actions)
            {
                for (int i = 0; i < action.Frames.Length; i++)
                {
                    AutoPositionActionFrame frame = action.Frames[i];
                    try
                    {
                        AutoPositionFrame actualFrame = GetFrameByGUID(frame.FrameGUID);
                    }
                    catch
                    {
                        output.Add(string.Format("Action: {0} ({1}) is missing frame: {2} (Repairing)", action.Title, action.GUID, frame.FrameGUID));
                        action.RemoveFrameAtIndex(i);
                        // Step back so index i is checked again after RemoveFrameAtIndex, rather
                        // than moving past it.
                        i--;
                    }
                }
            }
            return output.ToArray();
        }

        public bool DoesFrameTitleExist(string title, bool ignoreCase)
        {
            // Ordinal compares exact characters; with ignoreCase the invariant culture is used, so
            // the result does not depend on the machine's culture.
            StringComparison sc = StringComparison.Ordinal;
            if (ignoreCase)
                sc = StringComparison.InvariantCultureIgnoreCase;

            foreach (var f in Frames)
            {
                if (f.Title.Equals(title, sc))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// GUID comparisons here and in the other GUID lookups use ==, an exact case-sensitive
        /// match.
        /// </summary>
        public bool DoesFrameExist(string GUID)
        {
            foreach (var f in Frames)
            {
                if (f.GUID == GUID)
                {
                    return true;
                }
            }
            return false;
        }

        public AutoPositionFrame GetFrameByGUID(string GUID)
        {
            foreach (var f in Frames)
            {
                if (f.GUID == GUID)
                {
                    return f;
                }
            }
            throw new Exception("Cannot find Frame with GUID: " + GUID);
        }

        /// <summary>
        /// Unlike DoesFrameTitleExist, this always ignores case, and it returns the first match in
        /// Frames order.
        /// </summary>
        public AutoPositionFrame GetFrameByTitle(string title)
        {
            foreach (var f in Frames)
            {
                if (f.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase))
                {
                    return f;
                }
            }
            throw new Exception("Cannot find Frame with Title: " + title);
        }

        /// <summary>
        /// ExecAction by type calls this first so that a missing type returns quietly instead of
        /// reaching the exception in GetActionByType.
        /// </summary>
        public bool DoesActionExist(AutoPositionAction.ActionTypeEnum type)
        {
            foreach (var a in Actions)
            {
                if (a.ActionType == type)
                {
                    return true;
                }
            }
            return false;
        }

        public bool DoesActionExist(string GUID)
        {
            foreach (var a in Actions)
            {
                if (a.GUID == GUID)
                {
                    return true;
                }
            }
            return false;
        }

        public bool DoesActionTitleExist(string title, bool ignoreCase)
        {
            StringComparison sc = StringComparison.Ordinal;
            if (ignoreCase)
                sc = StringComparison.InvariantCultureIgnoreCase;

            foreach (var a in Actions)
            {
                if (a.Title.Equals(title, sc))
                {
                    return true;
                }
            }
            return false;
        }

        public AutoPositionAction GetActionByGUID(string GUID)
        {
            foreach (var a in Actions)
            {
                if (a.GUID == GUID)
                {
                    return a;
                }
            }
            throw new Exception("Cannot find Action with GUID: " + GUID);
        }

        public AutoPositionAction GetActionByTitle(string title)
        {
            foreach (var a in Actions)
            {
                if (a.Title.Equals(title, StringComparison.InvariantCultureIgnoreCase))
                {
                    return a;
                }
            }
            throw new Exception("Cannot find Action with title: " + title);
        }

        /// <summary>
        /// Returns the first action of the given type, so if several actions share a type, only the
        /// earliest in Actions is ever found.
        /// </summary>
        public AutoPositionAction GetActionByType(AutoPositionAction.ActionTypeEnum actionType)
        {
            foreach (var a in Actions)
            {
                if (a.ActionType == actionType)
                {
                    return a;
                }
            }
            throw new Exception("Cannot find Action with Action Type: " + actionType.ToString());
        }

        /// <summary>
        /// Appends the servo and gives every existing frame SERVO_CENTER for it, so each frame's
        /// Positions stays as long as ServoDescriptors.
        /// </summary>
        public void AddServo(ServoDescriptor servo)
        {
            System.Collections.Generic.List<ServoDescriptor> l = new System.Collections.Generic.List<ServoDescriptor>(ServoDescriptors);
            l.Add(servo);
            ServoDescriptors = l.ToArray();

            foreach (AutoPositionFrame f in Frames)
            {
                f.AddPosition(TALBEREL.Servo.SERVO_CENTER);
            }
        }

        /// <summary>
        /// Each action GUID is listed once, even when the frame occurs several times in that
        /// action.
        /// </summary>
        public string[] GetAllActionGUIDsFrameBelongsTo(string frameGuid)
        {
            System.Collections.Generic.List<string> actionGuids = new System.Collections.Generic.List<string>();
            foreach (AutoPositionAction a in Actions)
            {
                foreach (AutoPositionActionFrame frame in a.Frames)
                {
                    if (frame.FrameGUID.Equals(frameGuid))
                    {
                        if (!actionGuids.Contains(a.GUID))
                        {
                            actionGuids.Add(a.GUID);
                        }
                    }
                }
            }
            return actionGuids.ToArray();
        }

        /// <summary>
        /// A frame is deleted only when this action is its sole user (a count of 1); frames shared
        /// with other actions are kept. Throws before any removal if no action has this title,
        /// matched case-insensitively.
        /// </summary>
        public void RemoveActionAndAssociatedFramesByTitle(string title)
        {
            AutoPositionAction action = GetActionByTitle(title);
            foreach (AutoPositionActionFrame f in action.Frames)
            {
                if (GetAllActionGUIDsFrameBelongsTo(f.FrameGUID).Length == 1)
                {
                    RemoveFrameByGUID(f.FrameGUID);
                }
            }
            RemoveActionByGUID(action.GUID);
        }


        public void RemoveActionByGUID(string guid)
        {
            System.Collections.Generic.List<AutoPositionAction> l = new System.Collections.Generic.List<AutoPositionAction>(Actions);
            // Decrementing i after RemoveAt rechecks the slot the next element shifted into, so
            // consecutive matches are all removed.
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].GUID == guid)
                {
                    l.RemoveAt(i);
                    i--;
                }
            }
            Actions = l.ToArray();
        }


        /// <summary>
        /// Strips the GUID from every action before removing the frame itself, so no action is left
        /// pointing at a frame that GetFrameByGUID can no longer find.
        /// </summary>
        public void RemoveFrameByGUID(string guid)
        {

            foreach (AutoPositionAction a in Actions)
            {
                a.RemoveFrameByGUID(guid);
            }

            System.Collections.Generic.List<AutoPositionFrame> l = new System.Collections.Generic.List<AutoPositionFrame>(Frames);
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].GUID == guid)
                {
                    l.RemoveAt(i);
                    i--;
                }
            }
            Frames = l.ToArray();
        }


        /// <summary>
        /// Same steps as RemoveFrameByGUID after resolving the title case-insensitively; throws
        /// before any change if the title is unknown.
        /// </summary>
        public void RemoveFrameByTitle(string title)
        {
            string guid = GetFrameByTitle(title).GUID;
            foreach (AutoPositionAction a in Actions)
            {
                a.RemoveFrameByGUID(guid);
            }

            System.Collections.Generic.List<AutoPositionFrame> l = new System.Collections.Generic.List<AutoPositionFrame>(Frames);
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].GUID == guid)
                {
                    l.RemoveAt(i);
                    i--;
                }
            }
            Frames = l.ToArray();
        }


        /// <summary>
        /// List.RemoveAt throws ArgumentOutOfRangeException for a bad index before anything
        /// changes. Afterwards each frame drops the same index, so its positions stay aligned with
        /// the servos.
        /// </summary>
        public void RemoveServoAt(int index)
        {
            System.Collections.Generic.List<ServoDescriptor> l = new System.Collections.Generic.List<ServoDescriptor>(ServoDescriptors);

            l.RemoveAt(index);
            ServoDescriptors = l.ToArray();

            foreach (AutoPositionFrame f in Frames)
            {
                f.RemovePositionAt(index);
            }
        }

        /// <summary>
        /// Copies the title, GUID and positions into a new frame, so the object passed in is not
        /// the one stored.
        /// </summary>
        public string AddFrame(AutoPositionFrame frame)
        {
            return AddFrame(frame.Title, frame.GUID, frame.Positions);
        }

        /// <summary>
        /// Builds one SERVO_CENTER entry per servo descriptor; with no descriptors, the frame gets
        /// an empty Positions array.
        /// </summary>
        public string AddFrame(string title)
        {
            System.Collections.Generic.List<int> positions = new System.Collections.Generic.List<int>();
            foreach (ServoDescriptor id in ServoDescriptors)
            {
                positions.Add(TALBEREL.Servo.SERVO_CENTER);
            }
            return AddFrame(title, positions.ToArray());
        }

        public string AddFrame(string title, string guid)
        {
            System.Collections.Generic.List<int> positions = new System.Collections.Generic.List<int>();
            foreach (ServoDescriptor id in ServoDescriptors)
            {
                positions.Add(TALBEREL.Servo.SERVO_CENTER);
            }
            return AddFrame(title, guid, positions.ToArray());
        }

        public string AddFrame(string title, string GUID, int[] positions)
        {
            AutoPositionFrame frame = new AutoPositionFrame();
            frame.Title = title;
            frame.GUID = GUID;
            // Cloning keeps the caller's array from being shared with the stored frame.
            frame.Positions = (int[])positions.Clone();

            System.Collections.Generic.List<AutoPositionFrame> l = new System.Collections.Generic.List<AutoPositionFrame>();
            l.AddRange(Frames);
            l.Add(frame);

            Frames = l.ToArray();

            return frame.GUID;
        }

        /// <summary>
        /// No GUID is assigned here, so the frame keeps the new GUID string generated by its field
        /// initializer, and that value is returned.
        /// </summary>
        public string AddFrame(string title, int[] positions)
        {
            AutoPositionFrame frame = new AutoPositionFrame();
            frame.Title = title;
            frame.Positions = (int[])positions.Clone();

            System.Collections.Generic.List<AutoPositionFrame> l = new System.Collections.Generic.List<AutoPositionFrame>();
            l.AddRange(Frames);
            l.Add(frame);

            Frames = l.ToArray();

            return frame.GUID;
        }

        /// <summary>
        /// Loops until DoesFrameTitleExist, ignoring case, finds no match. A trailing number is
        /// incremented, and a title without one gets " 1" appended. For example, if "Wave" and
        /// "Wave 1" exist, "Wave" becomes "Wave 1" and then "Wave 2".
        /// </summary>
        public string GetUniqueFrameTitle(string title)
        {
            while (true)
            {
                if (!DoesFrameTitleExist(title, true))
                {
                    return title;
                }
                else
                {
                    if (Functions.EndsWithNumber(title))
                    {
                        int n = Functions.GetNumberAtEndOfString(title);
                        int next = n + 1;
                        title = title.Replace(n.ToString(), next.ToString());
                    }
                    else
                    {
                        title = title + " 1";
                    }
                }
            }
        }

        /// <summary>
        /// Stores the instance itself rather than a copy, and returns its GUID.
        /// </summary>
        public string AddAction(AutoPositionAction action)
        {
            System.Collections.Generic.List<AutoPositionAction> l = new System.Collections.Generic.List<AutoPositionAction>(Actions);
            l.Add(action);
            Actions = l.ToArray();
            return action.GUID;
        }

    }
}
