/*
 * Drives the Blockly editor and the RoboScratch page through the test host, against project 102
 * and a test board that reports its pin, servo and audio writes. Open installs the project, writes
 * any given workspaces into its folder as .blockly files and opens the home menu. Each test then
 * goes through the pages with taps and checks the host's screen text, the files on disk or the
 * board's printed lines. Load and the save helper expect the Blockly editor to be the current
 * page.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// Blockly (the editor page on the host's web view: lists, Load, Code, Start, Save, Clear,
    /// Delete) and RoboScratch (the trash, Sound (Wait)), with the Blockly test project.
    /// </summary>
    public class BlocklyTests
    {
        /// <summary>Forward, 300 ms, stop, then the Lights script through ControlCommand.</summary>
        const string Robot = "<xml><block type=\"arc_move\" x=\"10\" y=\"10\"><field name=\"DIRECTION\">forward</field><next>" +
            "<block type=\"arc_sleep\"><value name=\"MS\"><block type=\"math_number\"><field name=\"NUM\">300</field></block></value><next>" +
            "<block type=\"arc_move\"><field name=\"DIRECTION\">stop</field><next>" +
            "<block type=\"arc_control_command\"><field name=\"ITEM\">0-|-Lights-|-ScriptStart</field></block></next></block></next></block></next></block></xml>";

        /// <summary>
        /// Maps a workspace name to its file in project 102's folder; "robot" gives
        /// DEFAULT_PROJECT_FOLDER/102/robot.blockly.
        /// </summary>
        static string Workspace(string name) => Path.Combine(Constants.DEFAULT_PROJECT_FOLDER, "102", name + ".blockly");

        /// <summary>Opens the project's home menu, with the workspaces given saved in its folder.</summary>
        static TestApp Open(params (string name, string xml)[] workspaces)
        {
            // The tuple is the project's id, title and source file; 102 has to match the folder
            // Workspace writes into.
            var app = TestApp.Start(true, (102, "Blockly Robot", "BlocklyProject.xml"));
            // The files are on disk before the project opens, so the editor's Load list can offer
            // them.
            foreach (var w in workspaces)
                File.WriteAllText(Workspace(w.name), w.xml);
            app.Tap("Installed Robot Apps");
            app.Tap("Details");
            app.Tap("Open");
            Assert.Contains("== FormHomeMenu", app.Text);
            return app;
        }

        static void Load(TestApp app, string name)
        {
            app.Tap("Load");
            // The Load list shows each workspace as its name followed by " •".
            app.Tap(name + " •");
            Assert.Contains("== FormBlockly", app.Text);
        }

        /// <summary>
        /// Save sanitizes the name, so "name?" is saved as "name": it asks first, and No keeps
        /// the file.
        /// </summary>
        static void SavingUnderANameSanitizedIntoItAsksFirst(TestApp app, string name)
        {
            app.Tap("Save");
            app.Type("entry", name + "?");
            app.Tap("Save");
            Assert.Contains("alert \"Overwrite?\"", app.Text);
            // The second answer of the overwrite alert is taken.
            app.Do("answer 2");
            app.Tap("Back");
        }

        [Fact]
        public void TheEditorGetsTheProjectsListsAndShowsTheCodeOfALoadedWorkspace()
        {
            // List blocks saved without a choice take the first item of the lists the page got.
            var app = Open(("lists", "<xml><block type=\"arc_auto_position\"><next><block type=\"arc_sound\"><next>" +
                "<block type=\"arc_control_command\"></block></next></block></next></block></xml>"));
            // Each test enters the editor through the home menu's Blockly image.
            app.Tap("homeBtnBlockly.jpg");
            Load(app, "lists");

            app.Tap("Code");

            Assert.Contains("== FormViewCode", app.Text);
            // The expected names and values are the first items of the project's lists, which the
            // blocks saved without a choice fall back to.
            Assert.Contains("controlCommand('Arm', \"AutoPositionAction\", 'Wave');", app.Text);
            Assert.Contains("controlCommand('Sounds', \"Track_0\");", app.Text);
            Assert.Contains("controlCommand('Lights', ", app.Text);
            // The auto position block's generated code also names the AutoPositionStatus variable.
            Assert.Contains("AutoPositionStatus", app.Text);

            // A workspace written by hand, with line breaks and a quote in a text, loads as it is.
            File.WriteAllText(Workspace("quote"), "<xml>\n<block type=\"text_print\"><value name=\"TEXT\"><block type=\"text\"><field name=\"TEXT\">it's</field></block></value></block>\n</xml>");
            app.Tap("Back");
            Load(app, "quote");
            app.Tap("Code");
            // The C# literal holds two backslashes, so the code view must show the apostrophe's
            // escaping backslash escaped again.
            Assert.Contains("print('it\\\\'s');", app.Text);
        }

        [Fact]
        public void StartRunsTheCodeOnTheBoardAndEachRunTakesItsOwnTime()
        {
            var app = Open(("robot", Robot));
            using (var board = new TestBoard())
            {
                app.Tap("homeBtnBlockly.jpg");
                Load(app, "robot");

                // Start opens the run page and runs the generated code on the connected board.
                app.Tap("Start");

                Assert.Contains("== FormRunCode", app.Text);
                // Forward, stop and the Lights script must reach the board as these writes, in the
                // workspace's order.
                board.Printed("digital D1 = on");
                board.Printed("digital D1 = off");
                board.Printed("digital D6 = on");
                // The second run starts only after the first has printed its time.
                app.WaitFor("Took");
                app.Tap("Start");
                app.WaitFor("Took");
                // Parses the first "Took" time on the screen; "Took 00:00:00.3120000" gives 312
                // ms.
                var took = TimeSpan.Parse(Regex.Match(app.Text, @"Took ([0-9:.]+)").Groups[1].Value);
                // The workspace sleeps 300 ms, so a run can't be shorter; the upper bound keeps a
                // run from carrying the time of the run before it.
                Assert.InRange(took.TotalMilliseconds, 300, 590);
            }
        }

        [Fact]
        public void SaveWritesXmlThatLoadsAgainAndClearAndDeleteEmptyIt()
        {
            var app = Open(("robot", Robot));
            app.Tap("homeBtnBlockly.jpg");
            Load(app, "robot");

            app.Tap("Save");
            app.Type("entry", "copy");
            app.Tap("Save");
            // The saved XML begins with the same move block the loaded workspace began with.
            Assert.StartsWith("<xml><block type=\"arc_move\"", File.ReadAllText(Workspace("copy")));

            // "copy?" is saved as "copy", so this name reaches the overwrite alert.
            SavingUnderANameSanitizedIntoItAsksFirst(app, "copy");

            app.Tap("Clear");
            // The first answer confirms the clear, and the code view then has no Movement call
            // left.
            app.Do("answer 1");
            app.Tap("Code");
            Assert.DoesNotContain("Movement", app.Text);
            app.Tap("Back");

            Load(app, "copy");
            app.Tap("Code");
            // The code view shows line breaks as a backslash and n, which the C# "\\n" matches.
            Assert.Contains("Movement.forward();\\nsleep(300);\\nMovement.stop();", app.Text);
            app.Tap("Back");

            app.Tap("Load");
            // Delete turns the Load list into a delete picker; the tapped name is removed after
            // the confirmation.
            app.Tap("Delete");
            app.Tap("copy");
            app.Do("answer 1");
            Assert.False(File.Exists(Workspace("copy")));
            Assert.DoesNotContain("\"copy\"", app.Text);
        }

        [Fact]
        public void ASavedSketchLoadsAgainAndANameSaveSanitizesIntoItAsksFirst()
        {
            var app = Open();
            app.Tap("homeBtnRoboScratch.jpg");
            app.Tap("Forward");
            app.Tap("Save");
            app.Type("entry", "walk");
            app.Tap("Save");
            // RoboScratch sketches are saved as .roboScratchv2 files in the same project folder,
            // with each block's type as XML.
            Assert.Contains("<type>Forward</type>", File.ReadAllText(Path.Combine(Constants.DEFAULT_PROJECT_FOLDER, "102", "walk.roboScratchv2")));

            SavingUnderANameSanitizedIntoItAsksFirst(app, "walk");

            app.Tap("Clear");
            app.Do("answer 1");
            // Only the text from the drawable canvas on is searched, since the palette's Forward
            // button comes earlier on the screen.
            Assert.DoesNotContain("\"Forward\"", app.Text.Substring(app.Text.IndexOf("UCDrawable")));
            app.Tap("Load");
            app.Tap("walk");
            Assert.Contains("\"Forward\"", app.Text.Substring(app.Text.IndexOf("UCDrawable")));
        }

        [Fact]
        public void ABlockDraggedOntoTheTrashLeavesTheSketchAndItsRun()
        {
            var app = Open();
            using (var board = new TestBoard())
            {
                app.Tap("homeBtnRoboScratch.jpg");
                app.Tap("Forward");
                app.Tap("Reverse");

                // The trash is in the canvas's bottom right corner, where the block stops.
                app.Do("drag " + app.Number("Forward", 1) + " 3000 3000");

                // After the drop only the palette's Forward remains.
                Assert.Single(Regex.Matches(app.Text, "\"Forward\""));
                app.Tap("Start");
                board.Printed("digital D2 = on");
                // The run must be over before the absence of the forward write is checked.
                app.WaitFor("button \"Start\"");
                Assert.DoesNotContain("digital D1 = on", board.Lines);
            }
        }

        [Fact]
        public void SoundWaitPlaysTheClipOfItsOwnSoundBoardAndWaitsForIt()
        {
            var app = Open();
            using (var board = new TestBoard())
            {
                app.Tap("homeBtnRoboScratch.jpg");
                app.Tap("Sound (Wait)");
                // Chooses option 2 in the Sound (Wait) block's clip picker.
                app.Do("pick " + app.Number("beep") + " 2");
                app.Tap("Reverse");

                app.Tap("Start");

                board.Printed("audio 14700 bytes");
                board.Printed("digital D2 = on");
                var lines = board.Lines.ToList();
                // The clip's audio must reach the board before the next block's write; the message
                // lists every board line when it doesn't.
                Assert.True(lines.IndexOf("audio 14700 bytes") < lines.IndexOf("digital D2 = on"), string.Join(" | ", lines));
            }
        }
    }
}
