/*
 * Tests the app's cloud pages against a local cloud server that TestCloud starts on a random
 * loopback port and names in the CloudAddress setting. Most tests sign in as the seeded account
 * first; the rest set the email and key directly or sign in themselves. Pages are driven by taps
 * and typing, and results are checked on the screen, in the registry settings, in installed
 * project files and in the servo profile store. TestCloud.Install puts a server project on disk,
 * with the modification time given, without a download, so update checks can compare against it.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Cloud;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// The cloud jobs through the app's pages against the cloud stand-in: signing in, creating an
    /// account, public and own apps, updates, servo profiles, and the pages' error paths.
    /// </summary>
    public class CloudTests
    {
        /// <summary>
        /// The app started afresh and the cloud stand-in on a free loopback port, which the
        /// CloudAddress setting names; signed in as the seeded account when asked.
        /// </summary>
        sealed class TestCloud : IDisposable
        {
            /// <summary>
            /// Each TestCloud starts a fresh app with its own screen text.
            /// </summary>
            public readonly TestApp App = TestApp.Start();
            public readonly CloudServer Server;

            public TestCloud(bool signIn = true)
            {
                // Picks random ports from 30000 to 39999 until a server starts;
                // HttpListenerException from a taken port is ignored and a new port is tried.
                for (int port = Random.Shared.Next(30000, 40000); ; port = Random.Shared.Next(30000, 40000))
                {
                    // Output discards the server's log lines.
                    Server = new CloudServer(port) { Output = _ => { } };
                    try
                    {
                        Server.Start();
                        // The address is saved only after the server has started, so pages reach
                        // this server.
                        Common.SetRegistryEntry(Constants.RegistryKeys.CloudAddress, "http://127.0.0.1:" + port);
                        break;
                    }
                    catch (HttpListenerException)
                    {
                    }
                }

                if (signIn)
                {
                    SignIn(App);
                    // Sign-in ends in a success alert that is waited for and closed before the
                    // test begins.
                    App.WaitFor("verified and saved");
                    App.Do("answer 1");
                }
            }

            /// <summary>
            /// Reads a file from the server's data folder, to compare with what the app downloads
            /// or shows.
            /// </summary>
            public byte[] File(string name) => System.IO.File.ReadAllBytes(Path.Combine(Server.DataFolder, name));

            /// <summary>
            /// Installs a project as the server has it, without downloading it.
            /// </summary>
            public void Install(int id, string title, string file, DateTime modified)
            {
                var bytes = File(file);
                // The stored size and modification time are what the update check later compares
                // with the server's.
                ProjectStorageManager.Save(new ProjectStorageManager.ProjectStorageDetails { Id = id, Filename = title, FileSize = bytes.Length, ModifiedDateTime = modified }, bytes);
            }

            /// <summary>
            /// Only the server is stopped; the app is left as it is.
            /// </summary>
            public void Dispose() => Server.Stop();
        }

        /// <summary>
        /// The server's modification time for the rover project, used for the installed copy and
        /// the details page.
        /// </summary>
        static readonly DateTime ROVER_MODIFIED = new DateTime(2024, 1, 15, 10, 20, 0);

        /// <summary>
        /// Types into the entry at the given index among the screen's entries.
        /// </summary>
        static void TypeInto(TestApp app, int entry, string value) => app.Do("type " + app.Number("entry", entry) + " " + value);

        static void SignIn(TestApp app, string password = "robot123")
        {
            app.Tap("Preferences");
            TypeInto(app, 0, "demo@example.com");
            TypeInto(app, 1, password);
            app.Tap("Save");
        }

        /// <summary>
        /// Each installed project's downloaded bytes are kept as project.dat in a folder named by
        /// its id.
        /// </summary>
        static byte[] Installed(int id) => File.ReadAllBytes(Path.Combine(Constants.DEFAULT_PROJECT_FOLDER, id.ToString(), "project.dat"));

        [Fact]
        public void SigningInStoresTheEmailAndKeyAndAWrongPasswordIsRefused()
        {
            using (var cloud = new TestCloud(signIn: false))
            {
                var app = cloud.App;
                SignIn(app, "wrong");
                app.WaitFor("alert \"Error\"");
                Assert.Contains("Incorrect email/password", app.Text);
                // A refused sign-in must leave the auth key empty.
                Assert.Equal(string.Empty, Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, string.Empty));
                app.Do("answer 1");

                SignIn(app);
                app.WaitFor("Your user credentials have been verified and saved");
                Assert.Equal("demo@example.com", Common.GetRegistryEntry(Constants.RegistryKeys.Email, string.Empty));
                // A successful sign-in saves the email and a key that is not empty.
                Assert.NotEqual(string.Empty, Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, string.Empty));
            }
        }

        [Fact]
        public void ANewAccountCanSignInAndADuplicateShowsTheServersMessage()
        {
            using (var cloud = new TestCloud(signIn: false))
            {
                var app = cloud.App;
                void create()
                {
                    app.Tap("Preferences");
                    app.Tap("Create Account");
                    // Waits until the country list has reached the picker before filling the form.
                    app.WaitFor("1 Germany");
                    TypeInto(app, 0, "Carol Jones");
                    TypeInto(app, 1, "carol@example.com");
                    // Option 1 of the country picker is chosen; entries 3 and 4 take the password
                    // and its confirmation.
                    app.Do("pick " + app.Number("picker") + " 1");
                    TypeInto(app, 3, "secret1");
                    TypeInto(app, 4, "secret1");
                    app.Tap("Create");
                }

                create();
                app.WaitFor("verified and saved");
                app.Do("answer 1");
                create();
                // A second account with the same email shows the server's own message.
                app.WaitFor("An account with the email carol@example.com already exists");
                app.Do("answer 1");

                app.Tap("Preferences");
                // Only the password is typed, since the new account's email is already saved and
                // shown.
                TypeInto(app, 1, "secret1");
                app.Tap("Save");
                app.WaitFor("verified and saved");
                Assert.Equal("carol@example.com", Common.GetRegistryEntry(Constants.RegistryKeys.Email, string.Empty));
            }
        }

        [Fact]
        public void PublicAppsListTheMatchingAppsAndInstallOne()
        {
            using (var cloud = new TestCloud())
            {
                var app = cloud.App;
                app.Tap("Public EZ-Cloud Apps");
                app.WaitFor("2 bob (1)");
                // Category and author pickers come from the server's app list; each author shows
                // their number of public apps.
                Assert.Contains("picker \"All\" [0 All | 1 Wheeled Rover | 2 Humanoid | 3 Robot Arm]", app.Text);
                Assert.Contains("picker \"Anyone\" [0 Anyone | 1 demo (1) | 2 bob (1)]", app.Text);
                // Searching with the defaults finds the walker but not the rover.
                app.Tap("Search");
                app.WaitFor("Two-legged walker");
                Assert.DoesNotContain("Rover", app.Text);

                app.Tap("Public EZ-Cloud Apps");
                app.WaitFor("2 bob (1)");
                TypeInto(app, 0, "rover");
                // Toggles the page's first three switches before the second search.
                for (int i = 0; i < 3; i++)
                    app.Do("toggle " + app.Number("switch", i));
                app.Tap("Search");
                app.WaitFor("Rover with a movement panel");
                Assert.DoesNotContain("Walker", app.Text);

                app.Tap("Details");
                Assert.Contains("label \"bob\"", app.Text);
                // The details show the author, the server's modification time and the size
                // formatted with group separators.
                Assert.Contains("label \"" + ROVER_MODIFIED + "\"", app.Text);
                Assert.Contains("label \"" + cloud.File("rover.xml.gz").Length.ToString("###,###") + " Bytes\"", app.Text);
                app.Tap("Download & Install");
                app.WaitFor("== FormHomeMenu");

                // After install, the home menu shows the title image from project 1003's folder.
                Assert.Contains("Projects/1003/title.img", app.Text);
                // The installed project is the server's compressed file, byte for byte.
                Assert.Equal(cloud.File("rover.xml.gz"), Installed(1003));
                // Installing the rover also stored the servo profiles 501 and 502.
                Assert.Equal(new[] { 501, 502 }, ServoProfileStorageManager.GetAllIDs());
            }
        }

        [Fact]
        public void MyAppsListExactlyTheUsersOwnAppsPrivateOnesIncluded()
        {
            using (var cloud = new TestCloud())
            {
                var app = cloud.App;
                app.Tap("My EZ-Cloud Apps");
                app.WaitFor("Private work in progress");
                app.WaitFor("Two-legged walker");
                Assert.DoesNotContain("Rover", app.Text);
                // The list holds only the signed-in user's apps, so the rover and the other
                // account's private app are absent.
                Assert.DoesNotContain("Bob Secret Arm", app.Text);

                // Taps the element that comes just after "Workbench" on the screen.
                app.Do("tap " + (app.Number("Workbench") + 1));
                Assert.Contains("label \"Private work in progress\"", app.Text);
                Assert.Contains("label \"False\"", app.Text);
                app.Tap("Download & Install");
                app.WaitFor("== FormHomeMenu");

                // The private app installs from its plain XML file.
                Assert.Equal(cloud.File("notes.xml"), Installed(1002));
            }
        }

        [Fact]
        public void UpdateDownloadsAnAppOnlyWhenTheServerCopyIsNewer()
        {
            using (var cloud = new TestCloud())
            {
                var app = cloud.App;
                // Installed with the server's own time, the rover starts up to date.
                cloud.Install(1003, "Rover", "rover.xml.gz", ROVER_MODIFIED);
                string update()
                {
                    app.Tap("Update Installed Apps");
                    return app.WaitFor("All updates have been completed!");
                }

                Assert.Contains("Does not need update", update());

                // Shown again after a page on top of it fails and closes, the page lists the app once.
                var address = Common.GetRegistryEntry(Constants.RegistryKeys.CloudAddress, string.Empty);
                // Port 1 on the loopback is not served by the test, so the My Apps page fails to
                // connect.
                Common.SetRegistryEntry(Constants.RegistryKeys.CloudAddress, "http://127.0.0.1:1");
                app.Tap("My EZ-Cloud Apps");
                app.WaitFor("I am unable to connect to the EZ-Cloud server.");
                // The real address is restored before the alert is closed, since closing it shows
                // the update page again.
                Common.SetRegistryEntry(Constants.RegistryKeys.CloudAddress, address);
                app.Do("answer 1");
                // After the failed page closes, the update page lists the rover exactly once.
                Assert.Single(Regex.Matches(app.WaitFor("All updates have been completed!"), "Rover -"));

                // MakeNewer gives the server's copy a later time, so the next update downloads it.
                cloud.Server.MakeNewer(1003);
                Assert.Contains("Updated!", update());
                // The stored time moves past the original, so a further update finds nothing to
                // do.
                Assert.True(ProjectStorageManager.GetDetails(1003).ModifiedDateTime > ROVER_MODIFIED);
                Assert.Equal(cloud.File("rover.xml.gz"), Installed(1003));

                Assert.Contains("Does not need update", update());

                // A download that ends short of the size the server gave is an error, not an endless read.
                cloud.Server.MakeNewer(1003);
                var whole = cloud.File("rover.xml.gz");
                var path = Path.Combine(cloud.Server.DataFolder, "rover.xml.gz");
                // Cutting the server's file to half its bytes makes the download end before the
                // size the server reports.
                File.WriteAllBytes(path, whole[..(whole.Length / 2)]);
                try
                {
                    Assert.Contains("Download ended before the expected file size was reached.", update());
                }
                finally
                {
                    // The whole file is written back even when the assertion fails.
                    File.WriteAllBytes(path, whole);
                }
            }
        }

        [Fact]
        public void UpdateShowsWhenTheProjectListFailsToLoad()
        {
            using (var cloud = new TestCloud())
            {
                var app = cloud.App;
                Directory.CreateDirectory(Path.Combine(Constants.DEFAULT_PROJECT_FOLDER, "7"));
                // A project folder whose details.xml is not XML makes loading the project list
                // fail.
                File.WriteAllText(Path.Combine(Constants.DEFAULT_PROJECT_FOLDER, "7", "details.xml"), "not xml");

                app.Tap("Update Installed Apps");
                app.WaitFor("Error loading project list.");
            }
        }

        [Fact]
        public void ServoProfilesSyncApplyEditSaveAndDelete()
        {
            using (var cloud = new TestCloud())
            using (var board = new TestBoard(connect: false))
            {
                var app = cloud.App;
                // The walker project is installed with the current time before it is opened.
                cloud.Install(1001, "Walker", "walker.xml", DateTime.Now);
                app.OpenProject();
                app.Tap("Connection");
                // The board was created unconnected, so its address is typed on the connection
                // page.
                app.Type("entry", board.Address);
                app.Tap("Connect");
                // The project asks for a servo profile on connect; the alert is closed before
                // Sync.
                Assert.Contains("This robot may require a servo profile.", app.Text);
                app.Do("answer 1");

                app.Tap("Sync");
                app.WaitFor("Sync Completed");
                Assert.Contains("Wide stance", app.Text);
                // Applying a synced profile returns to the connection page.
                app.Tap("Walker trim");
                Assert.Contains("== FormConnection", app.Text);

                app.Tap("Servo Profile");
                app.Tap("New");
                // A new profile first writes the servos' current positions to the board.
                board.Printed("servo D0 = 87");
                board.Printed("servo D1 = 95");
                // Dragging the first number selector moves D0 and changes its offset in the saved
                // profile.
                app.Do("drag " + app.Number("UCNumberSelector") + " 40 20");
                board.Printed("servo D0 = 92");
                app.Type("entry", "My trim");
                app.Tap("Save");
                // A profile saved here gets an id below zero, apart from the synced ids 501 and
                // 502.
                Assert.True(ServoProfileStorageManager.GetIdByName("My trim") < 0);
                Assert.Contains("D0\" Offset=\"2\"", ServoProfileStorageManager.GetConfigXML(ServoProfileStorageManager.GetIdByName("My trim")));

                // Tap index 1 edits the second profile, the synced Walker trim, which can't be
                // saved over.
                app.Tap("[edit]", 1);
                Assert.Contains("entry \"Walker trim\"", app.Text);
                app.Do("drag " + app.Number("UCNumberSelector") + " 40 20");
                app.Tap("Save");
                Assert.Contains("alert \"Readonly Profile\"", app.Text);
                app.Do("answer 1");
                app.Tap("Cancel");
                // Cancel asks before discarding the changes; the first answer confirms.
                app.Do("answer 1");

                // Tap index 0 deletes the locally saved profile, leaving only the synced ones.
                app.Tap("[delete]", 0);
                app.Do("answer 1");
                Assert.DoesNotContain("My trim", app.Text);
                Assert.Equal(new[] { 501, 502 }, ServoProfileStorageManager.GetAllIDs());

                app.Tap("Set to defaults");
                // Set to defaults brings the D0 fine tune back to zero on the first board.
                Assert.Equal(0, TALBERELManager.EZBs[0].Servo.GetServoFineTune(TALBEREL.Servo.ServoPortEnum.D0));
            }
        }

        [Fact]
        public void AnUnknownKeyIsRefusedOnEachPage()
        {
            using (var cloud = new TestCloud(signIn: false))
            {
                var app = cloud.App;
                Common.SetRegistryEntry(Constants.RegistryKeys.Email, "demo@example.com");
                // Setting the email and an unknown key directly skips sign-in, so each page sends
                // the bad key.
                Common.SetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, "not-a-key");
                foreach (string page in new[] { "Public EZ-Cloud Apps", "My EZ-Cloud Apps", "Update Installed Apps" })
                {
                    app.Tap(page);
                    app.WaitFor("alert \"Incorrect User Credentials\"");
                    app.Do("answer 1");
                }
            }
        }

        [Fact]
        public void WithTheServerAwayEachPageEndsInItsAlert()
        {
            // The server is stopped right away while the CloudAddress setting still names its
            // port, so every request is refused.
            var cloud = new TestCloud(signIn: false);
            cloud.Dispose();
            var app = cloud.App;
            Common.SetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, "any-key");
            Common.SetRegistryEntry(Constants.RegistryKeys.Email, "demo@example.com");

            SignIn(app);
            app.WaitFor("Connection refused");
            app.Do("answer 1");
            // Create Account is tapped on the page still shown after the sign-in alert closes.
            app.Tap("Create Account");
            app.WaitFor("Unable to get list of countries from server.");
            app.Do("answer 1");
            foreach (string page in new[] { "Public EZ-Cloud Apps", "My EZ-Cloud Apps", "Update Installed Apps" })
            {
                app.Tap(page);
                app.WaitFor("I am unable to connect to the EZ-Cloud server.");
                app.Do("answer 1");
            }

            // A project is installed and opened so the servo profile page's Sync can be reached.
            TestApp.Install(101, "Sample Robot", "SampleProject.xml");
            app.OpenProject();
            app.Tap("Connection");
            app.Tap("Servo Profile");
            app.Tap("Sync");
            app.WaitFor("I am unable to connect to the EZ-Cloud server.");
        }
    }
}
