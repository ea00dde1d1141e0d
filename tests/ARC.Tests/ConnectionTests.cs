/*
 * Opens the sample project in the headless app and connects board 0 to a loopback TestBoard in
 * four ways: the Connection page's address entry, its scan list, a ControlCommand script and the
 * registry address. Each connection test then checks the lines the board server prints. Tests that
 * check connecting create the TestBoard with connect set to false, so that the app, not the
 * helper, makes the connection. The movement tests tap panel buttons, drag the joystick or run
 * movement scripts. They compare the printed port writes with the $Direction, $Moved and $Scripted
 * variables set by the panels and project scripts.
 */
using System;
using System.Threading;
using ARC.Config.Sub.Reusable;
using ARC.Scripting;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// Connecting to the board stand-in from the Connection page, the scan page and scripts, and
    /// driving it with the project's movement panels.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// Each test starts a fresh app with the terms accepted and the sample project installed as
        /// id 101, then opens it to its control list.
        /// </summary>
        static TestApp OpenSample()
        {
            var app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.OpenProject();
            return app;
        }

        [Fact]
        public void TheConnectionPageConnectsSetsUpTheBoardAndDisconnects()
        {
            var app = OpenSample();
            using (var board = new TestBoard(connect: false))
            {
                // The voltage is set before connecting because the connection setup reads it,
                // leaving a last error message that reports 7.4.
                board.Server.SetBatteryVoltage(7.4M);
                app.Tap("Connection");
                app.Type("entry", board.Address);
                app.Tap("Connect");

                Assert.True(TALBERELManager.EZBs[0].IsConnected);
                // These lines are the setup the app sends on connect: battery protection, the
                // serial clock and the I2C clock.
                board.Printed("lipo protection = on at 7.0 V");
                board.Printed("serial clock 9600 = 1925");
                board.Printed("i2c clock = 100000");
                Assert.Contains("EZ-B voltage is 7.4", TALBERELManager.EZBs[0].GetLastErrorMsg);
                // $Connected comes from the project's connection-established script, which runs
                // asynchronously, hence the wait.
                Assert.True(SpinWait.SpinUntil(() => VariableManager.DoesVariableExist("$Connected"), 5000));

                app.Tap("Connection");
                app.Tap("Disconnect");
                Assert.False(TALBERELManager.EZBs[0].IsConnected);
                // After disconnecting, the page offers the Connect button again.
                Assert.Contains("button \"Connect\"", app.Text);
            }
        }

        [Fact]
        public void AWrongAddressEndsInTheConnectionAlert()
        {
            var app = OpenSample();
            app.Tap("Connection");
            // Nothing listens on loopback port 1, so the connection fails and the page shows its
            // alert.
            app.Type("entry", "127.0.0.1:1");
            app.Tap("Connect");

            Assert.Contains("alert \"Connection Error\"", app.Text);
            Assert.False(TALBERELManager.EZBs[0].IsConnected);
        }

        [Fact]
        public void TheScanPageListsTheBoardAndFillsItsAddress()
        {
            var app = OpenSample();
            using (var board = new TestBoard(connect: false))
            {
                app.Tap("Connection");
                app.Tap("Scan");
                // The scan runs in the background, so the screen is polled until the server's
                // address appears in the list.
                app.WaitFor(board.Address);
                app.Tap(board.Address);

                Assert.Contains("entry \"" + board.Address + "\"", app.Text);
            }
        }

        [Fact]
        public void ControlCommandConnectsToTheBoardAddressSetting()
        {
            OpenSample();
            using (var board = new TestBoard(connect: false))
            {
                // The Connect0 command takes its address from this registry setting, not from the
                // page's entry.
                Common.SetRegistryEntry(Constants.RegistryKeys.BoardAddress, board.Address);
                ScriptingTests.EZ("ControlCommand(\"Connection\", Connect0)");

                Assert.True(TALBERELManager.EZBs[0].IsConnected);
                board.Printed("i2c clock = 100000");
            }
        }

        [Fact]
        public void TheMovementPanelsDriveTheBoard()
        {
            var app = OpenSample();
            using (var board = new TestBoard())
            {
                // Speed 255 gives a PWM of 100 on D14 when moving forward, and speed 128 later
                // gives 128 / 255 * 100, about 50.
                ScriptingTests.EZ("SetSpeed(255)");
                app.Tap("HBridge PWM");
                app.Tap("^");

                board.Printed("digital D11 = on");
                board.Printed("digital D12 = on");
                board.Printed("pwm D14 = 100");
                board.Printed("digital D1 = on");
                board.Printed("digital D3 = on");
                board.Printed("servo D16 = 180");
                board.Printed("servo D17 = 1");
                // $Direction is already set when the tap returns, while $Moved and $Scripted come
                // from project scripts and must be polled.
                Assert.Equal("\"Forward\"", VariableManager.GetVariable("$Direction"));
                Assert.True(SpinWait.SpinUntil(() => VariableManager.GetVariable("$Moved") == "\"forward\"", 5000));
                Assert.True(SpinWait.SpinUntil(() => VariableManager.DoesVariableExist("$Scripted"), 5000));

                ScriptingTests.EZ("SetSpeed(128)");
                board.Printed("pwm D14 = 50");

                app.Tap("[]");
                board.Printed("digital D11 = off");
                board.Printed("servo D16 released");
                Assert.Equal("\"Stop\"", VariableManager.GetVariable("$Direction"));
                Assert.True(SpinWait.SpinUntil(() => VariableManager.GetVariable("$Moved") == "\"stop\"", 5000));
            }
        }

        [Fact]
        public void TheInterfaceBuilderJoystickDrivesThroughItsRenderer()
        {
            var app = OpenSample();
            using (var board = new TestBoard())
            {
                app.Tap("Remote");
                // The drag moves the pad 400 to the right and lets go, so the board sees D11
                // switched on and then off, and the direction ends as Stop.
                app.Do("drag " + app.Number("view UCJoystickPad") + " 400 0");

                board.Printed("digital D11 = on");
                board.Printed("digital D11 = off");
                Assert.Equal("\"Stop\"", VariableManager.GetVariable("$Direction"));
            }
        }

        [Fact]
        public void ScriptsMoveTheRobotThroughThePanels()
        {
            OpenSample();
            using (var board = new TestBoard())
            {
                ScriptingTests.EZ("Forward(255)");
                board.Printed("digital D11 = on");
                // Left with a duration of 300 returns after the timed turn, by which point the
                // direction is back to Stop.
                ScriptingTests.EZ("Left(200, 300)");
                board.Printed("digital D10 = on");
                Assert.Equal("\"Stop\"", VariableManager.GetVariable("$Direction"));

                // Movement.reverse() runs through a named executor and blocks until done, so
                // $Direction can be read straight after.
                ScriptManager.GetExecutor("Test").StartScriptBlocking(new ScriptDefinition("", "", "Movement.reverse();"));
                Assert.Equal("\"Reverse\"", VariableManager.GetVariable("$Direction"));
                ScriptingTests.EZ("Stop()");
                Assert.Equal("\"Stop\"", VariableManager.GetVariable("$Direction"));
            }
        }

        [Fact]
        public void MovingWithoutTheBoardIsNoCrash()
        {
            var app = OpenSample();
            app.Tap("HBridge PWM");
            app.Tap("^");
            // With no board connected, moving leaves a not-connected last error instead of
            // throwing.
            Assert.Contains("Not connected", TALBERELManager.EZBs[0].GetLastErrorMsg);

            using (var board = new TestBoard())
            {
                // The server stops while board 0 is still connected, so the next taps hit a
                // dropped link; the test waits for the SDK to notice and checks the app is still
                // on the panel page.
                board.Server.Stop();
                app.Tap("v");
                app.Tap("[]");
                Assert.True(SpinWait.SpinUntil(() => !TALBERELManager.EZBs[0].IsConnected, 5000));
                Assert.Contains("== FormHBridgePWMMovementPanel", app.Text);
            }
        }
    }
}
