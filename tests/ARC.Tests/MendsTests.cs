/*
 * Tests a set of separate faults, each through the pages, scripts or classes that lead to it. Most
 * open project 104 from Mends.xml through OpenMends; others start a project of their own, drive
 * the TCP server directly or run EZ-Script through ScriptingTests.EZ. Checks read the host's
 * screen text, the test board's writes, element bounds, files and the main menu's state.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// Faults found by use, each through the pages or the calls that reach it.
    /// </summary>
    public class MendsTests
    {
        static TestApp OpenMends()
        {
            // Starts the app with project 104 built from Mends.xml and opens it.
            var app = TestApp.Start(true, (104, "Mends Robot", "Mends.xml"));
            app.OpenProject();
            return app;
        }

        [Fact]
        public void ARefusedOrUnreadableProjectLeavesTheMainMenuWithNoProject()
        {
            // Each pair is a project file and the title of the alert its load must end in.
            foreach (var (file, alert) in new[] { ("TooOld.xml", "Incompatible Project Version"), ("Unreadable.xml", "Error") })
            {
                var app = TestApp.Start(true, (105, "Bad Robot", file));
                app.Tap("Installed Robot Apps");
                app.Tap("Details");
                app.Tap("Open");
                app.WaitFor("alert \"" + alert + "\"");
                app.Do("answer 1");

                Assert.Contains("== FormMainMenu", app.Text);
                Assert.DoesNotContain("Bad Robot", app.Text);
                // No project configuration may remain after the refused load.
                Assert.Null(ARC.Forms.FormMainMenu._APP_CONFIG);
            }
        }

        [Fact]
        public void OnAFreshStartThePanelsDriveAtFullSpeed()
        {
            // The movement manager as a fresh start makes it.
            TALBERELManager.MovementManager = new MovementManager();
            // The project is opened after the manager is replaced, so its panels use the new
            // manager's settings.
            var app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.OpenProject();
            using (var board = new TestBoard())
            {
                app.Tap("HBridge PWM");
                app.Tap("^");
                // The forward button must drive at full speed: PWM 100 and the servos at their end
                // positions.
                board.Printed("pwm D14 = 100");
                board.Printed("servo D16 = 180");
                board.Printed("servo D17 = 1");
            }
        }

        [Fact]
        public void JavaScriptErrorsOfTheHelpersShowTheirOwnMessages()
        {
            var app = OpenMends();
            // Each pair is a script button and the error message its run must show.
            foreach (var (script, message) in new[] { ("Ghost", "Unknown Control by name: Ghost Control"), ("Read ADC", "Not connected to TALBEREL #0") })
            {
                app.Tap(script);
                app.Tap("Start");
                app.WaitFor(message);
                app.Tap("Back");
            }
        }

        [Fact]
        public void TheTCPServerHandsLinesToItsHandlerAndStartsAgainAfterStop()
        {
            // The TCP server needs the first board object, so the manager is set up when no test
            // has done it yet.
            if (TALBERELManager.EZBs == null)
                TALBERELManager.Initalize();
            var server = new TALBEREL.TCPServer(TALBERELManager.EZBs[0]);
            var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
            server.OnCommandReceived += (command, stream, id) => lines.Enqueue(command);
            // A random port from 30000 to 31999 keeps runs from meeting a port left in use.
            int port = Random.Shared.Next(30000, 32000);

            for (int round = 0; round < 2; round++)
            {
                server.Start(port);
                Assert.True(server.IsRunning);
                using (var client = new TcpClient())
                {
                    // Connecting is retried for up to 5 seconds while the listener comes up.
                    Assert.True(SpinWait.SpinUntil(() => { try { client.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; } }, 5000));
                    // The two lines end in CRLF and in LF, and both must reach the handler without
                    // their line ends.
                    client.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("first\r\nsecond\n"));
                    // The queue is never cleared, so round 0 waits for 2 lines and round 1 for 4.
                    Assert.True(SpinWait.SpinUntil(() => lines.Count == 2 * (round + 1), 5000));
                }
                server.Stop();
                Assert.False(server.IsRunning);
            }
            Assert.Equal(new[] { "first", "second", "first", "second" }, lines.ToArray());
            // Stop leaves its message as the board's last error.
            Assert.Contains("TCP Server stopped", TALBERELManager.EZBs[0].GetLastErrorMsg);
            server.Dispose();
        }

        [Fact]
        public void BrowserOpensThePage()
        {
            var app = OpenMends();
            app.Tap("Help");
            // The host prints the page once, on the screen drawn after the script ran.
            var shown = app.Tap("Start");
            // Tap's screen and every later "show" are added together until the line asking to open
            // the help page appears, or 5 seconds pass.
            Assert.True(SpinWait.SpinUntil(() => (shown += app.Do("show")).Contains("* start activity Intent { act=android.intent.action.VIEW dat=http://127.0.0.1/help }"), 5000), shown);
        }

        [Fact]
        public void TheServoPadKeepsAMultipliedServoWithinItsLimits()
        {
            var app = OpenMends();
            using (var board = new TestBoard())
            {
                app.Tap("Pad");
                // Dragging the pad 400 to the right pushes the multiplied servo past its limit, so
                // it stops at 170.
                app.Do("drag " + app.Number("view UCServoPad") + " 400 0");
                board.Printed("servo D20 = 170");
                Assert.Equal(170, TALBERELManager.EZBs[0].Servo.GetServoPosition(TALBEREL.Servo.ServoPortEnum.D20));
                // A servo saved without limits moves over the whole servo range.
                board.Printed("servo D21 = 1");
            }
        }

        [Fact]
        public void AVerticalServoSliderTurnsInsideItsDesignedBox()
        {
            var app = OpenMends();
            app.Tap("Pad");
            var panel = CameraTests.Shown<AbsoluteLayout>();
            var slider = CameraTests.Shown<ARC.Forms.UC.UCServoSlide>();

            // The designed box is 40 by 200 at 300, 20 in a 480 by 270 design.
            Assert.Equal(-90, slider.Rotation);
            // The box's centre is 300 + 40 / 2 = 320 across and 20 + 200 / 2 = 120 down, scaled by
            // the panel's size over 480 by 270, within one unit.
            Assert.InRange(slider.Bounds.Center.X, 320 * panel.WidthRequest / 480 - 1, 320 * panel.WidthRequest / 480 + 1);
            Assert.InRange(slider.Bounds.Center.Y, 120 * panel.HeightRequest / 270 - 1, 120 * panel.HeightRequest / 270 + 1);
        }

        [Fact]
        public void IndexingAStringCountsItsCharactersNotItsQuotes()
        {
            // Index 0 gives "a", index 2 gives "c", and writing index 1 turns "abc" into "axc".
            Assert.Equal("a\nc\naxc", ScriptingTests.EZ("$s = \"abc\"\nprint($s[0])\nprint($s[2])\n$s[1] = \"x\"\nprint($s)"));
        }

        [Fact]
        public void AnEscapedBackslashStaysABackslash()
        {
            var file = Path.Combine(TestApp.Home, "escapes.txt");
            File.Delete(file);
            // The script's text holds an escaped backslash before n and a \t escape, so the file
            // must get a backslash, n and a tab.
            ScriptingTests.EZ("FileWrite(\"" + file + "\", \"a\\\\nb\\tc\")");
            Assert.Equal("a\\nb\tc", File.ReadAllText(file));
        }

        [Fact]
        public void TheScanGoesOnPastAnUnreadableAnnouncementAndListsAPortAbove32767()
        {
            var app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.OpenProject();
            app.Tap("Connection");
            app.Tap("Scan");
            using (var udp = new UdpClient())
            {
                // An announcement whose last field is not a port number, sent to the scan's UDP
                // port 4242.
                var junk = System.Text.Encoding.ASCII.GetBytes("EZ-B v4||Junk||127.0.0.9||no port");
                udp.Send(junk, junk.Length, "127.0.0.1", 4242);
            }
            // The board announces itself on port 40000, above 32767, after the unreadable one.
            using (var board = new TestBoard(connect: false, firstPort: 40000))
            {
                // The scan must still list the board's address.
                app.WaitFor(board.Address);
                // Leaving the page closes its listener for the next scan.
                app.Tap("Cancel");
            }
        }
    }
}
