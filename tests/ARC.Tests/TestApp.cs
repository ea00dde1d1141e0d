using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using ARC;
using SharedForms.Android;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// The app started as Android starts it (MainActivity on the stand-in host), driven through
    /// its screen as a user would.
    /// </summary>
    public sealed class TestApp
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "arc-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The app keeps its data under the home folder: the tests get a fresh one.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTestHome()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        public readonly HeadlessScreen Screen;
        public string Text { get; private set; }

        TestApp()
        {
            Screen = HeadlessScreen.Launch(new MainActivity());
            Text = Screen.Show();
        }

        /// <summary>
        /// Starts the app with no installed projects; agreed says whether the terms were accepted
        /// before.
        /// </summary>
        public static TestApp Start(bool agreed = true, params (int id, string title, string file)[] projects)
        {
            if (Directory.Exists(Constants.DEFAULT_FOLDER))
                Directory.Delete(Constants.DEFAULT_FOLDER, true);
            Constants.InitFolderStructure();
            Common.SetRegistryEntry(Constants.RegistryKeys.AgreeTermsOfUseV4, agreed);
            foreach (var p in projects)
                Install(p.id, p.title, p.file);
            return new TestApp();
        }

        /// <summary>
        /// Installs a project file from the test data as the download does.
        /// </summary>
        public static void Install(int id, string title, string file)
        {
            var bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", file));
            ProjectStorageManager.Save(new ProjectStorageManager.ProjectStorageDetails { Id = id, Filename = title, OwnerUsername = "alice", Description = "A test robot", FileSize = bytes.Length, CreatedDateTime = DateTime.Now, ModifiedDateTime = DateTime.Now }, bytes);
        }

        public string Do(string command)
        {
            Text = Screen.Execute(command);
            return Text;
        }

        /// <summary>
        /// Taps the element shown with that text (the first, or the index-th of them).
        /// </summary>
        public string Tap(string text, int index = 0) => Do("tap " + Number(text, index));

        public string Type(string text, string value) => Do("type " + Number(text) + " " + value);

        /// <summary>
        /// The number of the element whose line shows the text: quoted whole, else anywhere.
        /// </summary>
        public int Number(string text, int index = 0)
        {
            var numbers = Regex.Matches(Text, @"^ *(\d+) .*""" + Regex.Escape(text) + @""".*$", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            if (numbers.Length == 0)
                numbers = Regex.Matches(Text, @"^ *(\d+) .*" + Regex.Escape(text) + ".*$", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.True(numbers.Length > index, "not on the screen: " + text + "\n" + Text);
            return numbers[index];
        }

        /// <summary>
        /// Waits until the screen shows the text.
        /// </summary>
        public string WaitFor(string text, int ms = 10000)
        {
            SpinWait.SpinUntil(() => Do("show").Contains(text), ms);
            Assert.Contains(text, Text);
            return Text;
        }

        /// <summary>
        /// Opens the installed project from its details page and goes to its control list.
        /// </summary>
        public void OpenProject()
        {
            Tap("Installed Robot Apps");
            Tap("Details");
            Tap("Open");
            Assert.Contains("== FormHomeMenu", Text);
            Tap("title.img");
            Assert.Contains("== FormControlList", Text);
        }
    }
}
