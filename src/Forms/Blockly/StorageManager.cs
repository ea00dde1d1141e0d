/*
 * Stores workspace XML as text files named after the workspace plus ".blockly", in a folder built
 * from the project folder and FormMainMenu._FileId. Every method recomputes the folder on each
 * call, so each follows whatever _FileId holds at that moment. Save cleans the name before
 * writing, while Load and Delete use the name as given, which matches the bare names that
 * GetAllFilenames returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ARC.Forms.Blockly
{
    //--------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------
    public class StorageManager
    {
        //--------------------------------------------------------------------------------------------------
        private static string getCurrentFolder()
        {
            // The folder is not cached, so a change to FormMainMenu._FileId moves every later
            // operation to a different folder.
            return Common.CombinePath(Constants.DEFAULT_PROJECT_FOLDER, FormMainMenu._FileId);
        }

        //--------------------------------------------------------------------------------------------------
        static string _extension = ".blockly";

        //--------------------------------------------------------------------------------------------------
        public static void Save(string name, string config)
        {
            // For example, "  robot " is trimmed to "robot", sanitized and written to
            // robot.blockly. A name that is empty after this step throws "Enter name".
            name = Common.Sanitize(name.Trim());
            if (name == string.Empty)
                throw new System.Exception("Enter name");

            string folder = getCurrentFolder();
            string filename = System.IO.Path.Combine(folder, name + _extension);
            // WriteAllText replaces an existing file, so the caller must ask before overwriting.
            File.WriteAllText(filename, config);
        }

        //--------------------------------------------------------------------------------------------------
        public static string Load(string name)
        {
            string folder = getCurrentFolder();
            string filename = Common.CombinePath(folder, name + _extension);
            return File.ReadAllText(filename);
        }

        //--------------------------------------------------------------------------------------------------
        public static void Delete(string name)
        {
            string folder = getCurrentFolder();
            string filename = Common.CombinePath(folder, name + _extension);
            File.Delete(filename);
        }

        //--------------------------------------------------------------------------------------------------
        public static int GetCount()
        {
            string folder = getCurrentFolder();
            // Counts only files ending in the extension, the same set GetAllFilenames lists.
            return Directory.GetFiles(folder, "*" + _extension).Length;
        }

        //--------------------------------------------------------------------------------------------------
        public static bool Exists(string name)
        {
            foreach (string fn in GetAllFilenames())
            {
                // The comparison is exact and case-sensitive against names without extension, so
                // callers must pass the name in the cleaned form Save writes.
                if (fn == name)
                    return true;
            }
            return false;
        }

        //--------------------------------------------------------------------------------------------------
        public static string[] GetAllFilenames()
        {
            string folder = getCurrentFolder();
            string[] files = Directory.GetFiles(folder, "*" + _extension);
            List<string> fileNameWithoutExtension = new List<string>();
            // Sorted by full path. All files share one folder, so this orders them by file name;
            // for example, b.blockly and a.blockly give "a", "b".
            foreach (string file in files.OrderBy<string, string>((m) => { return m; }))
            {
                fileNameWithoutExtension.Add(Path.GetFileNameWithoutExtension(file));
            }

            return fileNameWithoutExtension.ToArray();
        }
    }
}
