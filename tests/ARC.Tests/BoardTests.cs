/*
 * Drives the board SDK's static TALBERELManager against a loopback BoardServer held by TestBoard.
 * Each test checks that SDK calls reach the server as printed lines, and that values set on the
 * server read back through the SDK. Each board test opens its own TestBoard in a using block, so
 * board 0 starts connected unless connect is false, and ends disconnected with the server stopped.
 * Printed polls the server's output for up to five seconds because writes arrive asynchronously.
 * The last test only loads a project file and needs no board.
 */
using System;
using System.IO;
using System.Threading;
using ARC.Config;
using TALBEREL;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// The board SDK through TALBERELManager against the board stand-in on loopback.
    /// </summary>
    public class BoardTests
    {
        [Fact]
        public void ServoPositionReachesTheBoardAndReadsBack()
        {
            using (var board = new TestBoard())
            {
                TALBERELManager.SetServoPosition("D0", 90);

                board.Printed("servo D0 = 90");
                Assert.Equal(90, TALBERELManager.GetServoPositionRealtime("D0"));
            }
        }

        [Fact]
        public void DigitalPortsAreSetAndRead()
        {
            using (var board = new TestBoard())
            {
                TALBERELManager.SetDigital("D1", true);
                // The server's digital input 3 is raised, so D3 reads true while D4, never set,
                // reads false.
                board.Server.SetDigitalInput(3, true);

                board.Printed("digital D1 = on");
                Assert.True(TALBERELManager.GetDigital("D3"));
                Assert.False(TALBERELManager.GetDigital("D4"));
            }
        }

        [Fact]
        public void AdcAndPingReadWhatTheBoardIsGiven()
        {
            using (var board = new TestBoard())
            {
                board.Server.SetAdc(2, 2000);
                board.Server.SetPingDistance(35);

                Assert.Equal(2000, TALBERELManager.GetADC12Bit("A2"));
                // GetADC gives the 12-bit reading shifted down 4 bits, so 2000 >> 4 = 125.
                Assert.Equal(2000 >> 4, TALBERELManager.GetADC("A2"));
                Assert.Equal(35, TALBERELManager.GetPing("D5", "D6"));
            }
        }

        [Fact]
        public void I2CAndUartBytesAreWrittenAndRead()
        {
            using (var board = new TestBoard())
            {
                var ezb = TALBERELManager.EZBs[0];
                ezb.I2C.Write(0x20, new byte[] { 1, 2 });
                // Three bytes are queued at I2C address 0x20, but the later read asks for two and
                // gets only 7 and 8.
                board.Server.AddI2CInput(0x20, 7, 8, 9);
                ezb.Uart.UARTExpansionInit(0, 9600);
                ezb.Uart.UARTExpansionWrite(0, new byte[] { 0x41, 0x42 });
                board.Server.AddUartInput(0, 0x43);

                board.Printed("i2c 0x20 <- 01 02");
                board.Printed("uart 0 <- 41 42");
                Assert.Equal(new byte[] { 7, 8 }, ezb.I2C.Read(0x20, 2));
                // UART input arrives asynchronously, so the test waits up to two seconds for the
                // one byte before reading; the read asks for up to 5 bytes and gets just that one.
                Assert.True(SpinWait.SpinUntil(() => ezb.Uart.UARTExpansionAvailableBytes(0) == 1, 2000));
                Assert.Equal(new byte[] { 0x43 }, ezb.Uart.UARTExpansionRead(0, 5));
            }
        }

        [Fact]
        public void AudioIsStreamedToTheBoard()
        {
            using (var board = new TestBoard())
            {
                // 3000 zero bytes are played and waited on, and the server reports the byte count
                // it received.
                TALBERELManager.EZBs[0].SoundV4.PlayDataWait(new MemoryStream(new byte[3000]));

                board.Printed("audio 3000 bytes");
            }
        }

        [Fact]
        public void DisconnectAndADroppedConnectionRaiseTheConnectionEvent()
        {
            // The handler records each connected flag in order: true from TestBoard's connect,
            // false from Disconnect, true from the reconnect, and false when the stopped server
            // drops the link.
            var changes = new System.Collections.Concurrent.ConcurrentQueue<bool>();
            TALBERELManager.OnConnectionChangedHandler handler = (t, connected) => changes.Enqueue(connected);
            TALBERELManager.OnConnectionChange += handler;
            try
            {
                using (var board = new TestBoard())
                {
                    Assert.True(TALBERELManager.EZBs[0].IsConnected);
                    TALBERELManager.EZBs[0].Disconnect();
                    Assert.False(TALBERELManager.EZBs[0].IsConnected);

                    TALBERELManager.EZBs[0].Connect(board.Address);
                    board.Server.Stop();

                    // The event follows the link's drop, after the handlers added before this one.
                    Assert.True(SpinWait.SpinUntil(() => changes.Count == 4, 10000));
                    Assert.False(TALBERELManager.EZBs[0].IsConnected);
                    Assert.Equal(new[] { true, false, true, false }, changes.ToArray());
                }
            }
            finally
            {
                // OnConnectionChange is static, so the handler is removed even when an assertion
                // fails, keeping it from recording events in later tests.
                TALBERELManager.OnConnectionChange -= handler;
            }
        }

        [Fact]
        public void PortErrorsAreReported()
        {
            // The board is left unconnected so the first call fails with the not-connected message
            // for board 0.
            using (var board = new TestBoard(connect: false))
            {
                Assert.Equal("Not connected to TALBEREL 0", Assert.Throws<Exception>(() => TALBERELManager.GetDigital("D1")).Message);

                TALBERELManager.EZBs[0].Connect(board.Address);
                Assert.Equal("Unknown Digital Port: D99", Assert.Throws<Exception>(() => TALBERELManager.SetDigital("D99", true)).Message);
                // A prefix before the dot selects the board index, and index 99 is rejected.
                Assert.Equal("Invalid EZ-B Board Index: 99.D1", Assert.Throws<Exception>(() => TALBERELManager.GetDigital("99.D1")).Message);
            }
        }

        [Fact]
        public void TheSampleProjectLoads()
        {
            // The sample project is read from the Data folder beside the test assembly; the
            // connection tests install and open the same file.
            var cfg = ConfigurationTools.LoadConfiguration(Path.Combine(AppContext.BaseDirectory, "Data", "SampleProject.xml"));

            Assert.Equal(2017, cfg.EZBuilderVersionMajor);
            Assert.Equal(12, cfg.ConfigurationFormList.Length);
            Assert.Equal("$Connected = 1", cfg.ConfigurationFormList[0].Connection.ScriptConnectionEstablished[0].EZScript);
            Assert.Equal(Servo.ServoPortEnum.D16, cfg.ConfigurationFormList[4].ModifiedServoMovementPanel.ModifiedServoLeftPort2.Port);
            Assert.Equal(Digital.DigitalPortEnum.D14, cfg.ConfigurationFormList[3].HBridgePWMMovementPanel.HBridgeLeftPWMv2.DigitalPort);
        }
    }
}
