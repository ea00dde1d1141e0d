using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ARC.Scripting
{
    /// <summary>
    /// Manages all files currently open for reading.
    /// When a file is open for reading in your script, the file remains open until the script ends.  This helps keep disk access minimal.
    /// </summary>
    internal class FileReadManager
    {
        /// <summary>
        /// The  list of files currently open for reading.
        /// </summary>
        private static List<KeyValuePair<string, FileStream>> _files = new List<KeyValuePair<string, FileStream>>();

        /// <summary>
        /// The list of files currently open for reading.
        /// </summary>
        /// <returns>An array of keyvaluepair filename, filestream objects corresponding to each file open for reading.</returns>
        public static KeyValuePair<string, FileStream>[] GetFiles
        {
            // Returns a copy, so callers can enumerate it while files are opened or closed without
            // the list changing underneath them.
            get { return _files.ToArray(); }
        }

        /// <summary>
        /// Raised when a file is added to the list or closed by name. FileCloseAll clears the list
        /// without raising it.
        /// </summary>
        public delegate void OnCollectionChangedHandler();
        public static event OnCollectionChangedHandler OnCollectionChanged;


        /// <summary>
        /// Return a filestream object representing the file.  If the file is already open, the open file object is returned.  Otherwise the file object
        /// is created.
        /// </summary>
        /// <param name="filename">The filename to open for reading.</param>
        /// <returns>A FileStream object for the file.</returns>
        private static FileStream getFile(string filename)
        {
            // Lookup ignores case, so "A.txt" and "a.txt" share one stream. The first name used is
            // kept as the key.
            foreach (var k in _files)
            {
                if (k.Key.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
                    return k.Value;
            }
            // The file is opened for reading only, and a missing file is not created. ReadWrite
            // sharing lets other code write the same file while it stays open here.
            var f = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _files.Add(new KeyValuePair<string, FileStream>(filename, f));
            OnCollectionChanged?.Invoke();
            return f;
        }

        /// <summary>
        /// Determine if a file is currently open for reading.
        /// </summary>
        /// <param name="filename">The filename to check.</param>
        /// <returns>True only if the file is currently open for reading.</returns>
        public static bool IsFileOpenForReading(string filename)
        {
            foreach (var k in _files)
            {
                if (k.Key.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determine if a file exists.
        /// </summary>
        /// <param name="filename">The file to check.</param>
        /// <returns>True if the file exists, false otherwise.</returns>
        public static bool FileExists(string filename)
        {
            return File.Exists(filename);
        }

        /// <summary>
        /// Close all open filestream objects.
        /// </summary>
        public static void FileCloseAll()
        {
            // Closes every stream and empties the list in one pass. Later reads reopen files from
            // byte 0.
            for (int i = 0; i < _files.Count; i++)
            {
                _files[i].Value.Close();
                _files[i].Value.Dispose();
            }
            _files.Clear();
        }

        /// <summary>
        /// Close the filestream object for a specified file.
        /// </summary>
        /// <param name="filename">The file whose filestream object you want closed.</param>
        public static void FileClose(string filename)
        {
            for (int i = 0; i < _files.Count; i++)
            {
                if (_files[i].Key.Equals(filename, StringComparison.InvariantCultureIgnoreCase))
                {
                    _files[i].Value.Close();
                    _files[i].Value.Dispose();
                    // Only the first match is removed, which is enough because getFile never adds
                    // a second entry for the same name.
                    _files.RemoveAt(i);
                    OnCollectionChanged?.Invoke();
                    return;
                }
            }
        }

        /// <summary>
        /// Reset the file back to the start.
        /// </summary>
        /// <param name="filename">The file to reset.</param>
        public static void FileReset(string filename)
        {
            // Closing is enough to rewind: the next read reopens the file at position 0.
            FileClose(filename);
        }

        /// <summary>
        /// Get the current read position in bytes.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>The read position in bytes.</returns>
        public static long GetFileReadPosition(string filename)
        {
            FileStream fs = getFile(filename);
            return fs.Position;
        }

        /// <summary>
        /// Set the read position in a file.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <param name="position">The byte position where you want to position the file.</param>
        public static void SetFileReadPosition(string filename, long position)
        {
            FileStream fs = getFile(filename);
            // Setting a position past the end is allowed. FileReadEnd then returns false, because
            // Position no longer equals Length.
            fs.Position = position;
        }

        /// <summary>
        /// Get the file length in bytes.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>The length of the file in bytes.</returns>
        public static long GetFileLength(string filename)
        {
            FileStream fs = getFile(filename);
            return fs.Length;
        }

        /// <summary>
        /// Determine if you're at the end of a file.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>True if at the end of the file.</returns>
        public static bool FileReadEnd(string filename)
        {
            FileStream fs = getFile(filename);
            // This is true on an empty file.
            return (fs.Position == fs.Length);
        }

        /// <summary>
        /// Read one byte from the file.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>The byte read from the file.</returns>
        public static byte FileReadByte(string filename)
        {
            FileStream fs = getFile(filename);
            var z = new byte[1];
            // At the end of the file, Read returns 0 and z stays zeroed, so 0 is returned. A real
            // 0 byte cannot be told apart from end of file here.
            var n = fs.Read(z, 0, 1);
            return z[0];
        }

        /// <summary>
        /// Read one byte from a file and return its string equivalent.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>The character read from the file.</returns>
        public static string FileReadChar(string filename)
        {
            FileStream fs = getFile(filename);
            var z = new byte[1];
            var n = fs.Read(z, 0, 1);
            // Each byte is cast straight to a char, so a multi-byte UTF-8 character comes back as
            // several separate characters.
            return ((char)z[0]).ToString();
        }

        /// <summary>
        /// Return the next line of text form a file.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>A string containing the next line read from the file.</returns>
        public static string FileReadLine(string filename)
        {
            FileStream fs = getFile(filename);
            StringBuilder sb = new StringBuilder();
            // Calling this at the end of the file throws, unlike FileReadByte. Scripts should
            // check FileReadEnd first.
            if (fs.Position == fs.Length) throw new Exception("End of file");
            while (fs.Position != fs.Length)
            {
                byte b = (byte)fs.ReadByte();

                switch (b)
                {
                    // Carriage returns are skipped anywhere in the line, so both "\r\n" and "\n"
                    // endings work. A lone "\r" does not end a line.
                    case (byte)'\r': continue;
                    // This break only leaves the switch. The break after the switch then ends the
                    // loop, with the '\n' consumed and left out of the result.
                    case (byte)'\n': break;
                    // Bytes become chars one to one, the same as in FileReadChar, so non-ASCII
                    // text is not decoded as UTF-8.
                    default: sb.Append((char)b); continue;
                }
                break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Read the entire file and return it as a string.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>A string containing the entire file.</returns>
        public static string FileReadAll(string filename)
        {
            // leaveOpen is true, so disposing the reader keeps the shared stream open. Reading
            // starts at the current position and leaves the stream at the end, and the reader's
            // buffering can move it further than the text returned.
            using (var sr = new StreamReader(FileReadManager.getFile(filename), Encoding.UTF8, true, 1024, true))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Read a string consisting of a single random line read from the file.
        /// </summary>
        /// <param name="filename">The file to use.</param>
        /// <returns>A string consisting of a single random line read from the file.</returns>
        public static string FileReadRandomLine(string filename)
        {
            // This reads the file directly and ignores the open stream and its position. An empty
            // file gives Length - 1 = -1 as the upper bound.
            string[] lines = File.ReadAllLines(filename);
            // The bounds 0 and Length - 1 cover every index. For example, 5 lines gives 0..4. This
            // needs at least one entry in TALBERELManager.EZBs.
            return lines[TALBERELManager.EZBs[0].GetRandomUniqueNumber(0, lines.Length - 1)];
        }

    }
}
