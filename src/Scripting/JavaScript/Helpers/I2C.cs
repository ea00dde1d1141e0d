/*
 * Wraps I2C reads and writes on an entry in TALBERELManager.EZBs, using entry 0 when no index is
 * given. Strings are converted with ASCII encoding in both directions, and single bytes are sent
 * as one-element arrays. ReadByte returns the first byte of a one-byte read.
 */
using System.Reflection;
using System.Text;

namespace ARC.Scripting.JavaScript.Helpers
{

    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class I2C : DynamicCommandTemplate
    {
        #region constructor
        public I2C(JavascriptEngine engine) : base(engine, "I2C", "I2C methods") { }

        #endregion

        #region Dispose

        protected override void DisposeOverride() { }

        #endregion

        public string ReadString(byte address, byte bytesToExpect)
        {
            return ReadString(address, bytesToExpect, 0);
        }

        public string ReadString(byte address, byte bytesToExpect, int talberelIndex)
        {
            byte[] _data = TALBERELManager.EZBs[talberelIndex].I2C.Read(address, bytesToExpect);
            // ASCII decoding turns any byte above 127 into '?', so binary replies should be read
            // with Read.
            return Encoding.ASCII.GetString(_data);
        }

        public byte ReadByte(byte address)
        {
            // Routes through the Read overload for entry 0. Indexing [0] needs the read to return
            // at least one byte.
            return Read(address, 1)[0];
        }

        public byte ReadByte(byte address, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].I2C.Read(address, 1)[0];
        }

        public byte[] Read(byte address, byte bytesToExpect)
        {
            return Read(address, bytesToExpect, 0);
        }

        public byte[] Read(byte address, byte bytesToExpect, int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].I2C.Read(address, bytesToExpect);
        }

        public void Write(byte address, byte @byte)
        {
            Write(address, @byte, 0);
        }

        public void Write(byte address, byte @byte, int talberelIndex)
        {
            // A single byte is wrapped in a one-element array because I2C.Write takes an array.
            TALBERELManager.EZBs[talberelIndex].I2C.Write(address, new byte[] { @byte });
        }

        public void Write(byte address, byte[] byteArray)
        {
            Write(address, byteArray, 0);
        }

        public void Write(byte address, byte[] byteArray, int talberelIndex)
        {
            TALBERELManager.EZBs[talberelIndex].I2C.Write(address, byteArray);
        }

        public void WriteString(byte address, string str)
        {
            WriteString(address, str, 0);
        }

        public void WriteString(byte address, string str, int talberelIndex)
        {
            // Characters outside ASCII are encoded as '?' before sending.
            TALBERELManager.EZBs[talberelIndex].I2C.Write(address, Encoding.ASCII.GetBytes(str));

        }

        public void SetClockSpeed(uint speed)
        {
            SetClockSpeed(speed, 0);
        }

        public void SetClockSpeed(uint speed, int talberelIndex)
        {
            // The speed value is passed to the entry unchanged.
            TALBERELManager.EZBs[talberelIndex].I2C.SetClockSpeed(speed);
        }


    }

}
