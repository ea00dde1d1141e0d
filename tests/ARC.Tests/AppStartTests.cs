/*
 * Drives the app as a user would: TestApp.Start begins a run, with or without the terms accepted
 * and with given installed projects, then buttons are tapped by their visible text and the
 * screen's text dump is asserted on, where a page shows as a "== FormName" header. Fixture project
 * files are written into the Data folder of the test output before the start that uses them. One
 * test runs the launcher as a child process so that the program's exit and exit code can be
 * observed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ARC;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// The program's start, its main menu and the installed projects, as a user goes through them.
    /// </summary>
    public class AppStartTests
    {
        [Fact]
        public void TheTermsShowOnTheFirstStartAndAgreeingIsRemembered()
        {
            // With agreed: false the first page shown is the terms of use, not the menu.
            var app = TestApp.Start(agreed: false);
            Assert.Contains("== FormTermsOfUse", app.Text);

            app.Tap("I Agree");
            Assert.Contains("== FormMainMenu", app.Text);
            Assert.True(Common.GetRegistryEntry(Constants.RegistryKeys.AgreeTermsOfUseV4, false));

            // A fresh start with the terms already agreed goes straight to the main menu.
            Assert.Contains("== FormMainMenu", TestApp.Start(agreed: true).Text);
        }

        [Fact]
        public void DisagreeingEndsTheProgram()
        {
            TestApp.Start(agreed: false);
            // Climbs five folders up from the test output to the launcher's Debug net10.0 build
            // under stubs/Launcher, which must already be built.
            var launcher = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Launcher/bin/Debug/net10.0/Launcher.dll"));
            var start = new ProcessStartInfo("dotnet", launcher) { RedirectStandardInput = true, RedirectStandardOutput = true };
            // The child uses TestApp.Home as its HOME, the same value this test has, so the flag
            // checked at the end is read from the same place.
            start.Environment["HOME"] = TestApp.Home;

            using (var process = Process.Start(start))
            {
                // The launcher taps elements by number; the assertion on the output below confirms
                // that number 6 is the I Disagree button.
                process.StandardInput.WriteLine("tap 6");
                // ReadToEnd returns only once the child closes its output, so the 20-second wait
                // after it only bounds the exit itself.
                string output = process.StandardOutput.ReadToEnd();

                Assert.True(process.WaitForExit(20000));
                // Exit code 0 and no main menu in the output mean that disagreeing ended the
                // program instead of going on.
                Assert.Equal(0, process.ExitCode);
                Assert.Contains("6 button \"I Disagree\"", output);
                Assert.DoesNotContain("FormMainMenu", output);
            }
            Assert.False(Common.GetRegistryEntry(Constants.RegistryKeys.AgreeTermsOfUseV4, true));
        }

        [Fact]
        public void InstalledAppsAreListedWithTheirDetailsAndUninstalled()
        {
            var app = TestApp.Start();
            app.Tap("Installed Robot Apps");
            Assert.Contains("There are no robot apps installed", app.Text);

            // Restarts with one installed project, given as a number, a name and a data file in
            // Data.
            app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.Tap("Installed Robot Apps");
            Assert.Contains("label \"Sample Robot\"", app.Text);

            app.Tap("Details");
            Assert.Contains("== FormEZCloudFileDetails", app.Text);
            Assert.Contains("label \"alice\"", app.Text);

            app.Tap("Uninstall");
            // Uninstalling first shows a progress text; WaitFor then blocks until the main menu is
            // back, after which storage holds no project IDs.
            Assert.Contains("Uninstalling...", app.Text);
            app.WaitFor("== FormMainMenu");
            Assert.Empty(ProjectStorageManager.GetAllProjectIDs());
        }

        [Fact]
        public void TheSideMenuPagesOpen()
        {
            var app = TestApp.Start();
            // Logged before the log page opens, so the page must list it.
            TALBERELManager.Log("A line for the log");

            app.Tap("Application Log");
            Assert.Contains("A line for the log", app.Text);
            app.Tap("Clear Log");
            Assert.DoesNotContain("A line for the log", app.Text);
            Assert.Contains("Log Cleared", app.Text);

            // Tap returns the screen text after the tap, so it can be asserted on directly.
            Assert.Contains("== FormAbout", app.Tap("About"));
            Assert.Contains("== FormPreferences", app.Tap("Preferences"));
        }

        [Fact]
        public void OpeningAProjectShowsItAndItsControls()
        {
            var app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.OpenProject();
            foreach (var control in new[] { "Connection", "Wave", "Blink", "HBridge PWM", "Modified Servos", "Custom Movement", "Notes", "Variable Watch", "ADC Graph" })
                Assert.Contains("button \"" + control + "\"", app.Text);

            Assert.Contains("This control has not been implemented in mobile", app.Tap("ADC Graph"));
            app.Tap("Back");
            Assert.Contains("Remember to charge the battery.", app.Tap("Notes"));
            app.Tap("Back");
            Assert.Contains("== FormDesktop", app.Tap("Desktop"));
            Assert.Contains("ARC.backIcon.png", app.Text);
            app.Tap("ARC.backIcon.png");
            app.Tap("Back");

            // The home image leads back to the project's title page, showing its name and author.
            app.Tap("ARC.homeBtnBack.jpg");
            Assert.Contains("label \"Sample Robot\"", app.Text);
            Assert.Contains("label \"By alice\"", app.Text);
        }

        [Fact]
        public void AProjectSavedBefore2014_5_7IsRefused()
        {
            // Every element whose whole text is 2017, 3 or 1 becomes 2014, 5 or 6, which per the
            // test's name dates the project before 2014.5.7; any other element holding exactly 3
            // or 1 changes as well.
            var old = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "SampleProject.xml")).Replace(">2017<", ">2014<").Replace(">3<", ">5<").Replace(">1<", ">6<");
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Old.xml"), old);
            var app = TestApp.Start(true, (102, "Old Robot", "Old.xml"));

            app.Tap("Installed Robot Apps");
            app.Tap("Details");
            app.Tap("Open");

            Assert.Contains("alert \"Incompatible Project Version\"", app.Text);
        }

        [Fact]
        public void StorageErrorsAreReported()
        {
            // The Width value is not a number and the root element is never closed.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Corrupt.xml"), "<ConfigurationV2><Width>wide</Width>");
            var app = TestApp.Start(true, (103, "Broken Robot", "Corrupt.xml"));
            // Asking for the details of a number that is not installed must throw, though
            // ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => ProjectStorageManager.GetDetails(999));

            app.Tap("Installed Robot Apps");
            app.Tap("Details");
            app.Tap("Open");

            // The failed load shows as an alert titled Error whose text holds the error message.
            Assert.Contains("Error loading this project", app.WaitFor("alert \"Error\""));
        }
    }
}
