/*
 * Describes a firmware build, the board it runs on and the capabilities it exposes, and answers
 * whether a capability is available by matching GUID strings against the Capabilities array. When
 * Board is null, the support checks report every capability as supported and the requirement
 * checks never throw. GetCapabilityDetails still searches the array in that case and throws when
 * nothing matches. Capability parameters hold untyped values that are converted to the requested
 * struct type when read.
 */
using System;
using System.Linq;

namespace TALBEREL.Firmware
{
    public class FirmwareCls
    {
        public string FirmwareName;
        public BoardCls Board;
        public uint FirmwareId;
        public string Description;

        /// <summary>
        /// Starts empty so the lookups below find no match instead of failing before capabilities
        /// are assigned.
        /// </summary>
        public CapabilityCls[] Capabilities = new CapabilityCls[0];
        public void CapabilityRequired(CapabilityCls cap)
        {
            if (this.Board == null) return;
            if (this.IsCapabilitySupported(cap) == false)
            {
                throw new Exception(string.Format("Capability '{0}' is not supported on this TALBEREL device.", cap.ShortDescription));
            }
        }
        public void CapabilityRequired(string capabilityGUID)
        {
            if (this.Board == null) return;
            if (this.IsCapabilitySupported(capabilityGUID) == false)
            {
                throw new Exception(string.Format("Capability '{0}' is not supported on this TALBEREL device.", capabilityGUID));
            }
        }
        public bool IsCapabilitySupported(CapabilityCls cap)
        {
            if (this.Board == null) return true;
            // GUIDs are compared with ordinal string equality, so a GUID that differs only in case
            // counts as unsupported; with duplicate GUIDs, any one match is enough.
            return this.Capabilities.Where(m => m.GUID == cap.GUID).FirstOrDefault() != null;
        }
        public bool IsCapabilitySupported(string capabilityGUID)
        {
            if (this.Board == null) return true;
            return this.Capabilities.Where(m => m.GUID == capabilityGUID).FirstOrDefault() != null;
        }
        public CapabilityCls GetCapabilityDetails(string capabilityGUID)
        {
            // Unlike the checks above, this ignores Board, so a null Board does not make an
            // unknown GUID succeed.
            CapabilityCls c = this.Capabilities.Where(m => m.GUID == capabilityGUID).FirstOrDefault();
            if (c == null) throw new Exception(string.Format("Capability '{0}' is not supported on this device.", capabilityGUID));
            return c;
        }

        public class CapabilityCls
        {
            public string GUID;
            public string ShortDescription;
            public string LongDescription;
            public ParameterCls[] Parameters;

            public T GetParamValueOrDefault<T>(string guid, object defaultValue) where T : struct
            {
                ParameterCls[] arr = this.Parameters.Where(m => m.GUID == guid).ToArray();
                // The default goes through the same conversion, so a default of 0 read as double
                // yields 0.0; a value that cannot be converted makes Convert.ChangeType throw.
                if (arr.Length == 0) return (T)Convert.ChangeType(defaultValue, typeof(T));
                // Only the first parameter with the GUID is read; a stored string "5" read as int
                // becomes 5.
                return (T)Convert.ChangeType(arr[0].Value, typeof(T));
            }

            public class ParameterCls
            {
                public string GUID;
                public string Name;
                public ParamTypeEnum ParamType;
                /// <summary>
                /// Nothing here checks Value's runtime type against ParamType.
                /// </summary>
                public object Value;

                public enum ParamTypeEnum
                {
                    Bool,
                    Integer,
                    String,
                    Double,
                }
            }
        }

        public class BoardCls
        {
            public string Name;
            public string Description;
            public string GUID;
        }

    }
}
