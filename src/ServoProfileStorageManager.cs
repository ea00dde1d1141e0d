using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ARC.valratia_apps;

namespace ARC
{
    /// <summary>
    /// Servo fine-tune profiles, one folder each: Constants.DEFAULT_FOLDER/ServoProfiles/&lt;id&gt;/
    /// holds profile.xml (the serialised profile: id, title...) and config.xml (the fine-tune XML).
    /// Cloud profiles keep their positive id; local ones have negative ids. An unknown id makes
    /// GetTitle, GetConfigXML and DeleteProfile throw.
    /// </summary>
    public static class ServoProfileStorageManager
    {
        const string PROFILE_FILE = "profile.xml";
        const string CONFIG_FILE = "config.xml";

        static readonly string FOLDER = Path.Combine(Constants.DEFAULT_FOLDER, "ServoProfiles");
        static readonly XmlSerializer _profileSerializer = new XmlSerializer(typeof(EZBuilderServoProfile));

        static string getFolder(int id)
        {
            return Common.CombinePath(FOLDER, id);
        }

        /// <summary>
        /// Creates or overwrites the profile with profile.ID.
        /// </summary>
        public static void Save(string xml, EZBuilderServoProfile profile)
        {
            string folder = getFolder(profile.ID);
            Directory.CreateDirectory(folder);

            File.WriteAllText(Path.Combine(folder, CONFIG_FILE), xml);

            using (var stream = new FileStream(Path.Combine(folder, PROFILE_FILE), FileMode.Create))
                _profileSerializer.Serialize(stream, profile);
        }

        /// <summary>
        /// Ids of the stored profiles, in ascending order.
        /// </summary>
        public static int[] GetAllIDs()
        {
            var ids = new List<int>();
            if (!Directory.Exists(FOLDER))
                return ids.ToArray();

            foreach (string folder in Directory.GetDirectories(FOLDER))
            {
                if (int.TryParse(Path.GetFileName(folder), out int id) && File.Exists(Path.Combine(folder, PROFILE_FILE)))
                    ids.Add(id);
            }

            ids.Sort();
            return ids.ToArray();
        }

        public static string GetTitle(int id)
        {
            using (var stream = File.OpenRead(Path.Combine(getFolder(id), PROFILE_FILE)))
                return ((EZBuilderServoProfile)_profileSerializer.Deserialize(stream)).Title;
        }

        public static string GetConfigXML(int id)
        {
            return File.ReadAllText(Path.Combine(getFolder(id), CONFIG_FILE));
        }

        /// <summary>
        /// Id of the first profile whose title matches, ignoring case; -1 when there is none.
        /// </summary>
        public static int GetIdByName(string name)
        {
            foreach (int id in GetAllIDs())
            {
                if (GetTitle(id).Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return id;
            }

            return -1;
        }

        public static void DeleteProfile(int id)
        {
            Directory.Delete(getFolder(id), true);
        }
    }
}
