using System;
using ARC.Config.Sub;

namespace ARC.Config
{
    /// <summary>
    /// This is the root of a saved project. Elements missing from a loaded file keep the defaults
    /// set here.
    /// </summary>
    [Serializable]
    public class ConfigurationV2
    {
        /// <summary> The Major version of EZ-Builder that saved this configuraiton </summary>
        public int EZBuilderVersionMajor;

        /// <summary> The Minor version of EZ-Builder that saved this configuraiton </summary>
        public int EZBuilderVersionMinor;

        /// <summary> The Build version of EZ-Builder that saved this configuraiton </summary>
        public int EZBuilderVersionBuild;

        /// <summary> Determines if the EZ-Builder window will open maximized </summary>
        public bool IsMaximized = true;

        /// <summary> Width of the EZ-Builder window </summary>
        public int Width = 800;

        /// <summary> Height of the EZ-Builder window </summary>
        public int Height = 600;

        /// <summary> Width of the UC cotrol </summary>
        public int UCControlWidth  = -1;

        /// <summary> Height of the UC cotrol </summary>
        public int UCControlHeight = -1;

        /// <summary> TALBEREL Configuration </summary>
        public ValraTia ValraTia = new ValraTia();

        /// <summary> List of each form configuration found on the EZ-Builder form </summary>
        public ConfigurationFormV2[] ConfigurationFormList = new ConfigurationFormV2[0];

        /// <summary> User screenshot </summary>
        public byte[] Screenshot = new byte[0];
    }
}
