/*
 * Holds the app's shared colours, its storage folders under the user's home folder, the default
 * low-battery voltage and the setting names Common reads and writes, and InitFolderStructure
 * creates the top folder and the projects folder.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace ARC
{
    public static class Constants
    {
        public static readonly Color COLOR_BLUE = Color.FromRgb(0, 122, 204);
        public static readonly Color COLOR_GREEN_LIGHT = Color.FromRgb(144, 238, 144);
        public static readonly Color COLOR_MENU_BG_SELECTED = Color.FromRgb(0, 122, 204);
        public static readonly Color COLOR_MENU_FG_SELECTED = Color.White;
        public static readonly Color COLOR_SEPERATOR = Color.FromRgb(64, 64, 64);
        public static readonly Color COLOR_SEPERATOR2 = Color.FromRgb(128, 128, 128);

        /// <summary>
        /// Everything the app stores lives under the user's home folder, so a run with another HOME
        /// starts clean.
        /// </summary>
        public static readonly string DEFAULT_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "ARC");
        /// <summary>
        /// Static field initializers run in textual order, so DEFAULT_FOLDER must stay declared
        /// above the paths built from it, or they would combine with null.
        /// </summary>
        public static readonly string DEFAULT_PROJECT_FOLDER = Path.Combine(DEFAULT_FOLDER, "Projects");
        public static readonly string MY_PICTURES_FOLDER = Path.Combine(DEFAULT_FOLDER, "Pictures");

        public const decimal TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE = 7.0M;

        /// <summary>
        /// Settings kept by Common.GetRegistryEntry and SetRegistryEntry.
        /// </summary>
        public enum RegistryKeys
        {
            /// <summary>
            /// Common stores each setting under the member's ToString text, so renaming a member
            /// loses any value saved under the old name.
            /// </summary>
            AgreeTermsOfUseV4,
            Email,
            WebserviceAuthGuid,
            BoardAddress,
            CloudAddress,
        }

        public static void InitFolderStructure()
        {
            // CreateDirectory does nothing for a folder that already exists, so calling this on
            // every start is harmless.
            Directory.CreateDirectory(DEFAULT_FOLDER);
            Directory.CreateDirectory(DEFAULT_PROJECT_FOLDER);
        }
    }
}
