/*
 * Stores workspaces as XML files in a folder chosen by FormMainMenu._FileId under the default
 * project folder, one .roboScratchv2 file per name. Names passed in are file names without folder
 * or extension. Save trims and sanitizes them, while Load, Delete and Exists use them as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace ARC.Forms.RoboScratch.Utility
{
    public class StorageManager
    {
        static string _extension = ".roboScratchv2";

        static string getCurrentFolder()
        {
            return Common.CombinePath(Constants.DEFAULT_PROJECT_FOLDER, FormMainMenu._FileId);
        }

        public static void Save(string name, Config config)
        {
            // An all-whitespace name trims to empty and is rejected before any file is touched.
            name = Common.Sanitize(name.Trim());

            if (name == string.Empty)
                throw new Exception("Enter name");

            string folder = getCurrentFolder();
            string fullPath = Path.Combine(folder, name + _extension);

            // FileMode.Create replaces an existing file of the same name, so any overwrite prompt
            // must come before this call.
            using (var stream = new FileStream(fullPath, FileMode.Create, FileAccess.ReadWrite))
            {
                var s = new XmlSerializer(config.GetType());
                s.Serialize(stream, config);
            }
        }

        public static Config Load(string name)
        {
            string folder = getCurrentFolder();
            string fileName = Common.CombinePath(folder, name + _extension);
            // The reader prohibits DTD processing and sets no resolver, so a loaded file cannot
            // pull in external entities.
            using (var sr = new StreamReader(fileName))
            using (var xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer x = new XmlSerializer(typeof(Config));
                return (Config)x.Deserialize(xr);
            }
        }

        public static void Delete(string name)
        {
            string folder = getCurrentFolder();
            string fileName = Common.CombinePath(folder, name + _extension);
            File.Delete(fileName);
        }

        public static int GetCount()
        {
            string folder = getCurrentFolder();
            return Directory.GetFiles(folder, "*" + _extension).Length;
        }

        public static bool Exists(string name)
        {
            // Matches names exactly, case-sensitively, against the listed names.
            foreach (var item in GetAllFilenames())
                if (item == name)
                    return true;

            return false;
        }

        public static string[] GetAllFilenames()
        {
            string folder = getCurrentFolder();
            var files = Directory.GetFiles(folder, "*" + _extension);

            var s = new List<string>();

            // sort files by name
            var sortedFiles = files.Select(n => n).OrderBy(m => m);
            foreach (var fullfile in sortedFiles)
                s.Add(Path.GetFileNameWithoutExtension(fullfile));

            return s.ToArray();
        }
    }
}
