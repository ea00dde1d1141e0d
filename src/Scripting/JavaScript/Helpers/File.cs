/*
 * Gives scripts file access in two styles. Reads go through FileReadManager, whose calls are keyed
 * by filename and cover read position, reset, end detection and close. Writes and Exists call
 * System.IO.File directly and open and close the file on every call. Delete first has
 * FileReadManager close that filename before removing the file.
 */
using System;
using System.IO;
using System.Reflection;

namespace ARC.Scripting.JavaScript.Helpers
{

    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class File : DynamicCommandTemplate
    {
        #region constructor
        public File(JavascriptEngine engine) : base(engine, "File", "File Operations") { }
        #endregion
        #region Dispose

        protected override void DisposeOverride()
        {
        }

        #endregion

        public long GetLength(string filename)
        {
            return FileReadManager.GetFileLength(filename);
        }

        public long GetReadPosition(string filename)
        {
            return FileReadManager.GetFileReadPosition(filename);
        }

        public void SetReadPosition(string filename, long position)
        {
            FileReadManager.SetFileReadPosition(filename, position);
        }

        public bool IsFileOpenForReading(string filename)
        {
            return FileReadManager.IsFileOpenForReading(filename);
        }

        public void ReadReset(string filename)
        {
            FileReadManager.FileReset(filename);
        }

        public string ReadRandomLine(string filename)
        {
            return FileReadManager.FileReadRandomLine(filename);
        }

        public string ReadAllText(string filename)
        {
            return FileReadManager.FileReadAll(filename);
        }

        public string ReadLine(string filename)
        {
            return FileReadManager.FileReadLine(filename);
        }

        public byte ReadByte(string filename)
        {
            return FileReadManager.FileReadByte(filename);
        }

        public string ReadChar(string filename)
        {
            return FileReadManager.FileReadChar(filename);
        }


        public bool IsReadEnd(string filename)
        {
            return FileReadManager.FileReadEnd(filename);
        }

        public bool Exists(string filename)
        {
            // Checks only the file system. It does not consult FileReadManager.
            return global::System.IO.File.Exists(filename);
        }

        public void ReadClose(string filename)
        {
            FileReadManager.FileClose(filename);
        }

        public void Append(string filename, byte @byte)
        {
            // FileMode.Append creates a missing file and writes at its end. Each call reopens the
            // file, so appending many single bytes means many open and close cycles.
            using (FileStream fs = global::System.IO.File.Open(filename, FileMode.Append))
            {
                fs.Write(new byte[] { @byte }, 0, 1);
            }
        }

        public void Append(string filename, byte[] byteArray)
        {
            using (FileStream fs = global::System.IO.File.Open(filename, FileMode.Append))
            {
                fs.Write(byteArray, 0, byteArray.Length);
            }
        }

        public void AppendStringLine(string filename, string str)
        {
            global::System.IO.File.AppendAllText(filename, str);
            // The newline is appended by a second call, so the text and Environment.NewLine reach
            // the file in two separate writes.
            global::System.IO.File.AppendAllText(filename, Environment.NewLine);
        }

        public void AppendString(string filename, string str)
        {
            global::System.IO.File.AppendAllText(filename, str);
        }

        public void Delete(string filename)
        {
            // The read state is closed first so that FileReadManager no longer holds the file when
            // System.IO.File.Delete runs.
            FileReadManager.FileClose(filename);
            global::System.IO.File.Delete(filename);
        }

    }
}
