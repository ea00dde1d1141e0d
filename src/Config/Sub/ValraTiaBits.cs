/*
 * Holds serializable project metadata: descriptive fields, images as byte arrays, category ids, a
 * list of ValraTiaBit entries each with its own ValraTiaBitConnection list, and a summary of ports
 * per board. Collections and images start as empty arrays rather than null.
 */
using System;
using TALBEREL;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ValraTia
    {
        public enum TALBERELTypeEnum
        {
            Unknown,
            v3,
            v4
        }

        public bool IsPublic = false;
        public bool PromptServoProfile = false;
        public bool AutoFocusMobileInterface = false;
        public string AppIDOwnerHASH = String.Empty;
        public string DefaultControlMobile = "Desktop";
        public string Description = String.Empty;
        public int[] CategoryIDs = new int[] { };
        public string Filename = String.Empty;
        public string YouTubeURL = String.Empty;
        public ValraTiaBit[] ValraTiaBits = new ValraTiaBit[] { };
        public byte[] Snapshot = new byte[] { };
        public byte[] DesignWallpaper = new byte[] { };
        public byte[] TitleImage = new byte[] { };
        public PortSummaryItem[] PortSummaryList = new PortSummaryItem[] { };
        public int MaxServoPositions = 180;
        public string[] WorkspaceTitles = new string[] { };
    }

    [Serializable]
    public class PortSummaryItem
    {
        public int BoardIndex = 0;
        public string Title = string.Empty;
        /// <summary>
        /// Port defaults to the name text of Servo.ServoPortEnum.NA, stored as a string rather than
        /// as the enum value.
        /// </summary>
        public string Port = Servo.ServoPortEnum.NA.ToString();

        public PortSummaryItem()
        {
            
        }

        public PortSummaryItem(string title, string port, int boardIndex)
        {
            Title = title;
            Port = port;
            BoardIndex = boardIndex;
        }
    }

    [Serializable]
    public class ValraTiaBit
    {
        public string GUID = string.Empty;
        /// <summary>
        /// GUID starts empty, while UniqueGUID gets a fresh value for each constructed instance.
        /// </summary>
        public string UniqueGUID = System.Guid.NewGuid().ToString();
        public ValraTiaBitConnection[] Connections = new ValraTiaBitConnection[] { };
        public string Description = string.Empty;

        /// <summary>
        /// Formats as the description followed by the GUID in parentheses; Description "Arm" with
        /// GUID "x1" gives "Arm (x1)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", Description, GUID);
        }
    }

    [Serializable]
    public class ValraTiaBitConnection
    {
        /// <summary>
        /// Each new connection gets its own GUID string at construction.
        /// </summary>
        public string GUID = System.Guid.NewGuid().ToString();
        public string Description = string.Empty;
        public string BitConnectionType = string.Empty;
        public string Port = string.Empty;
    }
}
