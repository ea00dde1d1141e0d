/*
 * Tests the camera pages, camera tracking, the Interface Builder page and the Auto Position page
 * on project 102 built from CameraProject.xml. Camera tests run inside WithVideo, which serves
 * video on port 24 and gives them a connected test board. The rest create their own board or need
 * none. Results are read from the board's printed writes, from scripting variables, from the
 * movement manager's last direction, and from the elements on the navigation page shown at the
 * time.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ARC.Forms;
using ARC.Forms.UC;
using ARC.Scripting;
using Board;
using TALBEREL;
using Xamarin.Forms;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// The camera pages against the board stand-in and its video, and the Auto Position page, on
    /// a project with two cameras, an Auto Position (Stop and Forward, no Left) and an Interface
    /// Builder page showing the second camera.
    /// </summary>
    public class CameraTests
    {
        static TestApp Open(string control)
        {
            var app = TestApp.Start(true, (102, "Camera Robot", "CameraProject.xml"));
            app.OpenProject();
            app.Tap(control);
            return app;
        }

        /// <summary>
        /// Runs the test with the board stand-in and its video on port 24, the port the camera
        /// code uses; another run may hold that port for a moment.
        /// </summary>
        static void WithVideo(Action<TestBoard> test, bool connect = true)
        {
            // Start is retried every 500 ms; after the 120th failed attempt, about a minute, the
            // filter no longer matches and the SocketException ends the test.
            var video = new VideoServer(24);
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    video.Start();
                    break;
                }
                catch (SocketException) when (attempt < 120)
                {
                    Thread.Sleep(500);
                }
            }
            try
            {
                // connect decides whether the board starts connected; the board is disposed before
                // the video stops.
                using (var board = new TestBoard(connect))
                    test(board);
            }
            finally
            {
                // The video server is stopped even when the test fails, so the port is free for
                // the next run.
                video.Stop();
            }
        }

        /// <summary>
        /// Polls the condition for up to 10 seconds and fails with the given text if it never
        /// holds.
        /// </summary>
        static void Until(Func<bool> condition, string what) => Assert.True(SpinWait.SpinUntil(condition, 10000), what);

        /// <summary>
        /// Searches every descendant of the navigation page's current page; Single makes the test
        /// fail when there is no element of the type or more than one.
        /// </summary>
        internal static T Shown<T>() where T : Element => ((IElementController)FormMainMenu._NavigationPage.CurrentPage).Descendants().OfType<T>().Single();

        [Fact]
        public void TheCameraPageShowsTheVideo() => WithVideo(board =>
        {
            var app = Open("Camera");
            app.WaitFor("picture 320x240");
            Assert.Contains("view UCCameraViewPort", app.Text);
        });

        [Fact]
        public void TrackingRunsTheFoundScriptAndLosingTheColourTheLostScript() => WithVideo(board =>
        {
            var app = Open("Camera");
            // The first write is the script run while the video's colour is being tracked.
            board.Printed("servo D10 = 20");

            // Picking option 2 of the Red picker changes the tracked colour, and the lost script's
            // write must follow.
            app.Do("pick " + app.Number("Red") + " 2");
            board.Printed("servo D10 = 160");
        });

        [Fact]
        public void RelativeServoTrackingStepsTheServosTowardTheTarget() => WithVideo(board =>
        {
            Open("Camera");
            // Runs an EZ-Script that turns on servo tracking and then switches it to relative
            // mode.
            ScriptingTests.EZ("ControlCommand(\"Camera\", CameraServoTrackEnable)\nControlCommand(\"Camera\", CameraServoTrackRelativeEnable)");
            // The square stays in the middle row of the grid, so relative tracking steps only the
            // horizontal servo; position tracking would set the vertical one too.
            Until(() => board.Lines.Any(l => l.StartsWith("servo D15")), "no horizontal step");
            // Half a second gives any vertical step time to arrive before its absence is checked.
            Thread.Sleep(500);
            Assert.DoesNotContain(board.Lines, l => l.StartsWith("servo D16"));
        });

        [Fact]
        public void YCbCrTrackingAloneTracks() => WithVideo(board =>
        {
            Open("Remote Camera");
            // The Remote Camera page's camera, tracking only by YCbCr, must set $CameraIsTracking
            // to "1".
            Until(() => VariableManager.GetVariable("$CameraIsTracking") == "1", "not tracking");
        });

        [Fact]
        public void TheInterfaceBuilderShowsTheCameraItNames() => WithVideo(board =>
        {
            var app = Open("Remote Camera");
            app.WaitFor("picture 320x240");
            Assert.Equal("Front Camera", Shown<UCCameraViewPort>()._cf.Title);
        });

        [Fact]
        public void TheInterfaceBuilderCameraOpensTheSettingsOfTheCameraItShows() => WithVideo(board =>
        {
            var app = Open("Remote Camera");
            app.WaitFor("picture 320x240");
            app.Tap("UCCameraViewPort");
            Assert.Contains("== FormCameraSettings", app.Text);
            Assert.Equal("Front Camera", Shown<UCCameraViewPort>()._cf.Title);
        });

        [Fact]
        public void TheTargetLeavingTheViewDuringATurnStopsTheRobot() => WithVideo(board =>
        {
            var app = Open("Camera");
            // Toggling the switch starts a left turn, recorded as the movement manager's last
            // direction.
            app.Do("toggle " + app.Number("switch off"));
            Until(() => TALBERELManager.MovementManager.GetLastDirection == MovementManager.MovementDirectionEnum.Left, "no turn");

            // Picking Red makes the target leave the view during the turn.
            app.Do("pick " + app.Number("Red") + " 2");
            Until(() => TALBERELManager.MovementManager.GetLastDirection == MovementManager.MovementDirectionEnum.Stop, "no stop");
            // This is the same write the Stop action gives in the Walker tests below.
            board.Printed("servo D6 = 170");
        });

        [Fact]
        public void TheInterfaceBuilderBackgroundFillsThePanelItsObjectsAreScaledTo()
        {
            Open("Remote Camera");
            var panel = Shown<AbsoluteLayout>();
            var background = panel.Children.OfType<Image>().First();

            // The first image of the panel must sit at its origin and span the size the panel
            // requests.
            Assert.Equal(new Rectangle(0, 0, panel.WidthRequest, panel.HeightRequest), background.Bounds);
        }

        [Fact]
        public void TheConnectionScriptStartsTheCameraOfTheInterfaceBuilderOpenBeforeConnecting() => WithVideo(board =>
        {
            var app = Open("Remote Camera");
            // Before any board is connected, the page shows only an 8x8 picture.
            Assert.Contains("picture 8x8", app.Text);

            // The board was created unconnected, so Connect uses the address saved here.
            Common.SetRegistryEntry(Constants.RegistryKeys.BoardAddress, board.Address);
            app.Tap("Connect");
            app.WaitFor("picture 320x240");
        }, connect: false);

        [Fact]
        public void AutoPositionRunsItsStartAndEndScripts()
        {
            using (var board = new TestBoard())
            {
                var app = Open("Walker");
                // Tapping the Stop action runs its start script, the action itself and its end
                // script, giving these three writes.
                app.Tap("Stop •");

                board.Printed("servo D6 = 170");
                board.Printed("servo D12 = 30");
                board.Printed("servo D12 = 150");
            }
        }

        [Fact]
        public void ThePoseViewPlacesEachServoAtItsControlPointScaledToTheScreen()
        {
            var app = Open("Walker");
            app.Tap("Pose View");
            // Last takes the final servo selector on the page when there are several.
            var selector = ((IElementController)FormMainMenu._NavigationPage.CurrentPage).Descendants().OfType<UCServoPositionSelector>().Last();

            // The control point 540, 250 in an 841 by 511 design is scaled to the screen; on a
            // screen 841 wide X would be 540, checked to three decimals.
            Assert.Equal(540 * FormMainMenu._SCREEN_SIZE.Width / 841, selector.Bounds.X, 3);
            Assert.Equal(250 * FormMainMenu._SCREEN_SIZE.Height / 511, selector.Bounds.Y, 3);
        }

        [Fact]
        public void StopTakesOverFromTheWalk()
        {
            using (var board = new TestBoard())
            {
                var app = Open("Walker");
                app.Tap("^");
                board.Printed("servo D5 = 120");

                app.Tap("[]");
                board.Printed("servo D6 = 170");
                // Once $AutoPositionStatus is "0", the count of walk writes must stay the same for
                // half a second.
                Until(() => VariableManager.GetVariable("$AutoPositionStatus") == "0", "still running");
                int walkWrites = board.Lines.Count(l => l.StartsWith("servo D5"));
                Thread.Sleep(500);
                Assert.Equal(walkWrites, board.Lines.Count(l => l.StartsWith("servo D5")));
            }
        }

        [Fact]
        public void ADirectionWithoutAnActionDoesNothing()
        {
            using (var board = new TestBoard())
            {
                var app = Open("Walker");
                app.Tap("<");

                // Left has no action in this project, so the direction is recorded but no servo
                // moves.
                Assert.Equal(MovementManager.MovementDirectionEnum.Left, TALBERELManager.MovementManager.GetLastDirection);
                Assert.DoesNotContain(board.Lines, l => l.StartsWith("servo"));
            }
        }
    }
}
