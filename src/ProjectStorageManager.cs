using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ARC.Config;
using ARC.valratia_apps;

namespace ARC
{
    /// <summary>
    /// Installed projects, one folder each: Constants.DEFAULT_PROJECT_FOLDER/&lt;id&gt;/ holds
    /// details.xml (the serialised details, thumbnail included), project.dat (the downloaded file:
    /// plain or gzip-compressed ConfigurationV2 XML) and title.img (the thumbnail as a file). The
    /// user's own files in that folder (Blockly, RoboScratch) are left alone until the project is
    /// deleted. An id that is not installed makes every call but GetTitleAsFilePath throw.
    /// </summary>
    public static class ProjectStorageManager
    {
        const string DETAILS_FILE = "details.xml";
        const string PROJECT_FILE = "project.dat";
        const string TITLE_FILE = "title.img";

        static readonly XmlSerializer _detailsSerializer = new XmlSerializer(typeof(ProjectStorageDetails));

        /// <summary>
        /// What the cloud says about a project. IsRemote is true for details built from the web
        /// service and false for those read back from the device.
        /// </summary>
        [Serializable]
        public class ProjectStorageDetails
        {
            public int Id;
            public string Filename = string.Empty;
            public string Description = string.Empty;
            public string OwnerUsername = string.Empty;
            public DateTime CreatedDateTime;
            public DateTime ModifiedDateTime;
            public int DownloadCnt;
            public long FileSize;
            public bool IsCertified;
            public bool IsMobileOptimized;
            public bool IsPublic;
            public bool IsRemote;
            public bool IsRevolution;
            public byte[] ThumbImage = new byte[0];

            public ProjectStorageDetails()
            {
            }

            public ProjectStorageDetails(EZBuilderFileInfoV4 info)
            {
                Id = info.Id;
                Filename = info.Filename;
                Description = info.Description;
                OwnerUsername = info.OwnerUsername;
                CreatedDateTime = info.CreatedDateTime;
                ModifiedDateTime = info.ModifiedDateTime;
                DownloadCnt = info.DownloadCnt;
                FileSize = info.FileSize;
                IsCertified = info.IsCertified;
                IsMobileOptimized = info.IsMobileOptimized;
                IsPublic = info.IsPublic;
                IsRevolution = info.IsRevolution;
                ThumbImage = info.ThumbImage;
                IsRemote = true;
            }
        }

        static string getFolder(int id)
        {
            return Common.CombinePath(Constants.DEFAULT_PROJECT_FOLDER, id);
        }

        /// <summary>
        /// Creates or overwrites the project. The details are stored as given, so ModifiedDateTime
        /// stays the server's date that the update check compares with.
        /// </summary>
        public static void Save(ProjectStorageDetails pd, byte[] buffer)
        {
            string folder = getFolder(pd.Id);
            Directory.CreateDirectory(folder);

            File.WriteAllBytes(Path.Combine(folder, PROJECT_FILE), buffer);
            File.WriteAllBytes(Path.Combine(folder, TITLE_FILE), pd.ThumbImage);

            // Written last: a folder counts as an installed project once its details exist.
            using (var stream = new FileStream(Path.Combine(folder, DETAILS_FILE), FileMode.Create))
                _detailsSerializer.Serialize(stream, pd);
        }

        /// <summary>
        /// Ids of the folders that hold a project, in ascending order.
        /// </summary>
        public static int[] GetAllProjectIDs()
        {
            var ids = new List<int>();
            if (!Directory.Exists(Constants.DEFAULT_PROJECT_FOLDER))
                return ids.ToArray();

            foreach (string folder in Directory.GetDirectories(Constants.DEFAULT_PROJECT_FOLDER))
            {
                if (int.TryParse(Path.GetFileName(folder), out int id) && File.Exists(Path.Combine(folder, DETAILS_FILE)))
                    ids.Add(id);
            }

            ids.Sort();
            return ids.ToArray();
        }

        public static ProjectStorageDetails GetDetails(int id)
        {
            using (var stream = File.OpenRead(Path.Combine(getFolder(id), DETAILS_FILE)))
            {
                var pd = (ProjectStorageDetails)_detailsSerializer.Deserialize(stream);
                pd.IsRemote = false;
                return pd;
            }
        }

        /// <summary>
        /// Loads the project file, gzip-compressed or not. A corrupt file throws.
        /// </summary>
        public static ConfigurationV2 GetConfiguration(int id)
        {
            byte[] contents = File.ReadAllBytes(Path.Combine(getFolder(id), PROJECT_FILE));

            if (contents.Length > 1 && contents[0] == 0x1f && contents[1] == 0x8b)
                return ConfigurationTools.LoadConfigurationFromCompressedByteArray(contents);

            return ConfigurationTools.LoadConfiguration(contents);
        }

        /// <summary>
        /// Path of the project's thumbnail file; for an id that is not installed the file does not
        /// exist and an image shows nothing.
        /// </summary>
        public static string GetTitleAsFilePath(int id)
        {
            return Path.Combine(getFolder(id), TITLE_FILE);
        }

        /// <summary>
        /// Removes the project's folder with everything in it.
        /// </summary>
        public static void DeleteProject(int id)
        {
            Directory.Delete(getFolder(id), true);
        }
    }
}
