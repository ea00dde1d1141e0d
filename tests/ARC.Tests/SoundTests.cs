/*
 * Opens a sound project in the headless app and checks two outputs: the phone's actions, shown as
 * screen lines starting with "* ", and the audio byte counts the loopback board server prints. Wav
 * writes test clips whose sample counts fix the expected byte counts: n samples reach the board as
 * two thirds of n bytes. The headless screen's mic and tilt commands feed the microphone and
 * accelerometer. WaitForVariable polls the variables that project scripts set asynchronously. The
 * speech test also serves an RSS feed from a local HttpListener for the project to read.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ARC.Scripting;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// The phone's speaker, microphone and accelerometer, speech and the board's speaker, through
    /// the pages of a project that has each: the sound boards, the Mic pages, the Wii pages and a
    /// Script page that speaks.
    /// </summary>
    public class SoundTests
    {
        /// <summary>
        /// Each test starts a fresh app with the sound project installed as id 102, then opens it
        /// to its control list.
        /// </summary>
        static TestApp OpenSoundProject()
        {
            var app = TestApp.Start(true, (102, "Sound Robot", "SoundProject.xml"));
            app.OpenProject();
            return app;
        }

        /// <summary>
        /// A 16-bit mono WAV at 22050 Hz of that many samples, which the board's 14700 Hz makes
        /// two thirds as many.
        /// </summary>
        static string Wav(string name, int samples)
        {
            string path = Path.Combine(TestApp.Home, name);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field: the 36 header bytes that
                // follow plus 2 bytes per sample, so 100 samples give 236 and a 244-byte file.
                w.Write(36 + samples * 2);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(22050);
                // The byte rate is 22050 samples * 2 bytes = 44100 per second, with a block align
                // of 2 bytes per mono 16-bit frame.
                w.Write(22050 * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(samples * 2);
                // Each sample is (i % 30) * 1000, a ramp from 0 to 29000 repeating every 30
                // samples, which stays within a short.
                for (int i = 0; i < samples; i++)
                    w.Write((short)(i % 30 * 1000));
            }
            return path;
        }

        static void WaitForVariable(string name, string value)
        {
            // The failure message shows the variable's current value, or that it is not set.
            Assert.True(SpinWait.SpinUntil(() => VariableManager.DoesVariableExist(name) && VariableManager.GetVariable(name) == value, 5000), name + " is " + (VariableManager.DoesVariableExist(name) ? VariableManager.GetVariable(name) : "not set"));
        }

        [Fact]
        public void ThePhoneSoundBoardPlaysAndStopsClipsFromItsButtonsAndScripts()
        {
            var app = OpenSoundProject();
            app.Tap("Phone Sounds");
            // Tap returns the screen, where the phone speaker's actions appear as lines starting
            // with "* ".
            Assert.Contains("* play 20 bytes", app.Tap("chirp.wav •"));
            Assert.Contains("* stop audio", app.Tap("Stop"));

            // Track_1 and Stop through ControlCommand give no script output and the same play and
            // stop lines; \r is removed so the check works with either line ending.
            Assert.Equal("", ScriptingTests.EZ("ControlCommand(\"Phone Sounds\", Track_1)\nControlCommand(\"Phone Sounds\", Stop)"));
            Assert.Contains("* play 20 bytes\n* stop audio", app.Do("show").Replace("\r", ""));

            // A 100-sample clip makes a 244-byte file, which PlayAudio plays whole on the phone.
            VariableManager.SetVariable("$AudioFile", Wav("clip.wav", 100));
            Assert.Equal("", ScriptingTests.EZ("PlayAudio($AudioFile)\nStopAudio()"));
            Assert.Contains("* play 244 bytes\n* stop audio", app.Do("show").Replace("\r", ""));
        }

        [Fact]
        public void TheBoardSoundBoardPlaysAClipWithItsScriptAndStopCutsItShort()
        {
            var app = OpenSoundProject();
            using (var board = new TestBoard())
            {
                app.Tap("Board Sounds");
                app.Tap("hum •");
                board.Printed("audio 14700 bytes");
                WaitForVariable("$HumScript", "1");

                // The second play is stopped after 300 ms, so a second audio line appears with
                // fewer than 14700 bytes.
                app.Tap("hum •");
                app.Do("wait 300");
                app.Tap("Stop");
                Assert.True(SpinWait.SpinUntil(() => board.Lines.Count(l => l.StartsWith("audio ")) == 2, 5000));
                Assert.True(int.Parse(board.Lines.Last(l => l.StartsWith("audio ")).Split(' ')[1]) < 14700);
            }
        }

        [Fact]
        public void TheMicPageRecordsWhatTheMicrophoneHearsAndPlaysItOnTheBoard()
        {
            var app = OpenSoundProject();
            using (var board = new TestBoard())
            {
                // The mic command makes the microphone hear this file: 4410 samples at 22050 Hz
                // reach the board as 4410 * 2 / 3 = 2940 bytes.
                app.Do("mic " + Wav("hello.wav", 4410));
                app.Tap("Mic");
                app.Tap("Start Recording");
                app.Tap("Stop Recording");
                app.Tap("Play");
                board.Printed("audio 2940 bytes");

                // Slot 0 stretched to twice its length.
                app.Tap("Back");
                // Slot 0's 2940-byte recording played slowed comes out as 5880 bytes.
                app.Tap("Slow Mic");
                app.Tap("0");
                board.Printed("audio 5880 bytes");

                // A shorter recording in slot 2, which MicRepeat replays.
                app.Do("mic " + Wav("hi.wav", 2205));
                // 2205 samples give 2205 * 2 / 3 = 1470 bytes when MicRepeat replays slot 2.
                app.Tap("2");
                app.Tap("Start Recording");
                app.Tap("Stop Recording");
                app.Tap("Back");
                Assert.Equal("", ScriptingTests.EZ("ControlCommand(\"Mic\", MicRepeat)"));
                board.Printed("audio 1470 bytes");
            }
        }

        [Fact]
        public void SpeechIsSpokenOnThePhoneAndOnTheBoardAndStops()
        {
            // The feed listens on a random local port and answers a single request with two RSS
            // items, since BeginGetContext is called once.
            int port = Random.Shared.Next(30000, 32000);
            using (var feed = new HttpListener())
            using (var board = new TestBoard())
            {
                feed.Prefixes.Add("http://127.0.0.1:" + port + "/");
                feed.Start();
                feed.BeginGetContext(r =>
                {
                    var context = feed.EndGetContext(r);
                    var rss = Encoding.UTF8.GetBytes("<rss><channel><item><title>Old</title><description>First story</description><pubDate>Mon, 01 Jan 2024 10:00:00 GMT</pubDate></item><item><title>New</title><description>Second story</description><pubDate>Tue, 02 Jan 2024 10:00:00 GMT</pubDate></item></channel></rss>");
                    context.Response.OutputStream.Write(rss);
                    context.Response.Close();
                }, null);
                var app = OpenSoundProject();
                VariableManager.SetVariable("$Feed", "http://127.0.0.1:" + port + "/feed.xml");
                app.Tap("Speech");
                string screens = app.Tap("Start");
                WaitForVariable("$Spoken", "1");
                screens += "\n" + app.Do("show");
                string said = string.Join("\n", screens.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("* ")));
                // The items are spoken newest first by pubDate, and the board received two audio
                // streams during the run.
                Assert.Equal("* say Hello\n* say I wait\n* say New. Second story\n* say Old. First story\n* say stop", said);
                Assert.Equal(2, board.Lines.Count(l => l.StartsWith("audio ")));
            }
        }

        [Fact]
        public void TheWiiPageMovesItsServosByTiltAndRunsItsScripts()
        {
            var app = OpenSoundProject();
            using (var board = new TestBoard())
            {
                app.Do("tilt 0 0");
                app.Tap("Wii Servos");
                app.Tap("home");
                WaitForVariable("$Tracking", "1");
                board.Printed("servo D0 = 90");

                // From the centre of 90, a tilt of 0.5 on x moves D0 to 130 and -0.5 on y moves D1
                // to 50, 40 degrees each way.
                app.Do("tilt 0.5 -0.5");
                board.Printed("servo D0 = 130");
                board.Printed("servo D1 = 50");
                app.Do("tilt 0 0");
                // Two "servo D1 = 90" lines are expected: one when tracking starts level and one
                // when the tilt returns to 0 0.
                Assert.True(SpinWait.SpinUntil(() => board.Lines.Count(l => l == "servo D1 = 90") == 2, 5000), "D1 not centred again");

                // A second home tap stops tracking, and button A then runs the script that sets
                // $WiiButtonA.
                app.Tap("home");
                WaitForVariable("$Tracking", "0");
                app.Tap("A");
                WaitForVariable("$WiiButtonA", "1");
            }
        }

        [Fact]
        public void TheWiiPageSetsTiltVariablesAndRunsItsTiltScriptOncePerChangeOnEitherSide()
        {
            var app = OpenSoundProject();
            app.Do("tilt 0 0");
            app.Tap("Wii Variables");
            app.Tap("home");
            WaitForVariable("$TiltRuns", "0");

            int runs = 0;
            // X flips sign each pass, so every pass is a change to the other side, and the tilt
            // script must have run exactly once more after each.
            foreach (string x in new[] { "-0.5", "0.5", "-0.5" })
            {
                app.Do("tilt " + x + " 0");
                WaitForVariable("$WiiAccelX", x);
                // The pause lets any extra run finish first, so more than one run per change fails
                // the count check.
                app.Do("wait 500");
                WaitForVariable("$TiltRuns", (++runs).ToString());
            }
            // Y was never tilted, so its variable stays 0.
            Assert.Equal("0", VariableManager.GetVariable("$WiiAccelY"));
        }

        [Fact]
        public void AudioErrorsAreReportedNotCrashes()
        {
            var app = OpenSoundProject();
            // Playing a missing file makes the script report an error on its first line instead of
            // throwing.
            Assert.Contains("Error on line 1", ScriptingTests.EZ("PlayAudio(\"" + Path.Combine(TestApp.Home, "missing.wav") + "\")"));

            // The Mic page's recording played with no board connected.
            app.Do("mic " + Wav("hello.wav", 4410));
            app.Tap("Mic");
            app.Tap("Start Recording");
            app.Tap("Stop Recording");
            app.Tap("Play");
            // With no board connected, Play leaves "Audio not sent" as board 0's last error.
            Assert.Contains("Audio not sent", TALBERELManager.EZBs[0].GetLastErrorMsg);
        }
    }
}
