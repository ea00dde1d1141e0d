/*
 * xUnit tests that run scripts through named executors from ScriptManager. Some tests open the
 * sample project in a TestApp and watch its screens, and some use a TestBoard whose printed lines
 * and simulated inputs stand in for hardware. Run subscribes to an executor's result and error
 * events, runs a script to completion, unsubscribes, and joins what was reported. EZ wraps a text
 * as EZ-Script for Run. The tests share global variables and executors, so each test uses its own
 * variable and executor names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ARC.Config.Sub.Reusable;
using ARC.Scripting;
using Xunit;

namespace ARC.Tests
{
    /// <summary>
    /// Scripts: the Script page, ControlCommand, the EZ-Script evaluator's rules and stopping a
    /// script, through the executors the pages use.
    /// </summary>
    public class ScriptingTests
    {
        public ScriptingTests()
        {
            // xUnit builds a new instance for every test, so the shared manager is initialised
            // only while its board list is still null.
            if (TALBERELManager.EZBs == null)
                TALBERELManager.Initalize();
        }

        /// <summary>
        /// Runs a script to its end on an executor and answers what it reported, one line each
        /// (EZ-Script reports its errors as results).
        /// </summary>
        static string Run(ScriptDefinition script)
        {
            var output = new List<string>();
            // The same "Test" executor is reused on every call, so the handlers are removed in the
            // finally block; otherwise a later run would also collect lines into earlier lists.
            var executor = ScriptManager.GetExecutor("Test");
            Executor.OnResultHandler onResult = (n, r) => output.Add(r);
            Executor.OnErrorHandler onError = (n, e) => output.Add(e);
            executor.OnResult += onResult;
            executor.OnError += onError;
            try
            {
                // The blocking start means every result and error has arrived before joining, in
                // the order they were raised.
                executor.StartScriptBlocking(script);
            }
            finally
            {
                executor.OnResult -= onResult;
                executor.OnError -= onError;
            }
            return string.Join("\n", output);
        }

        /// <summary>
        /// The two-argument definition carries EZ-Script. Tests below pass the three-argument form,
        /// with an empty second argument, for code written as setVar, sleep and while calls.
        /// </summary>
        internal static string EZ(string script) => Run(new ScriptDefinition("", script));

        [Fact]
        public void TheScriptPageRunsItsScriptAndControlCommandRunsAnother()
        {
            var app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.OpenProject();
            using (var board = new TestBoard())
            {
                app.Tap("Wave");
                app.Tap("Start");

                app.WaitFor("label \"14\"");
                board.Printed("servo D0 = 90");
                board.Printed("digital D1 = on");

                app.Tap("Back");
                app.Tap("Variable Watch");
                app.WaitFor("$Blinked: 1");
                Assert.Contains("$x: 14", app.Text);
            }
        }

        [Fact]
        public void StopEndsALongScriptAndErrorsNameTheirLine()
        {
            var executor = ScriptManager.GetExecutor("Looping");
            // The three scripts cover an EZ-Script Goto loop with waits, a busy loop with no
            // waits, and one long sleep. Each must stop within one second.
            foreach (var script in new[] { new ScriptDefinition("", ":top\nSleep(50)\nGoto(top)"), new ScriptDefinition("", "", "while (true) { }"), new ScriptDefinition("", "", "sleep(100000);") })
            {
                executor.StartScriptASync(script);
                Assert.True(SpinWait.SpinUntil(() => executor.IsScriptRunning, 2000));
                // The pause lets the script get into its loop or sleep before the stop is sent.
                Thread.Sleep(200);

                var clock = Stopwatch.StartNew();
                executor.StopScript();
                Assert.True(SpinWait.SpinUntil(() => !executor.IsScriptRunning, 2000), "still running: " + script);
                Assert.True(clock.ElapsedMilliseconds < 1000);
            }

            // Starting a script stops the one running: it ends before the new one runs.
            // A stop is awaited until the script runs in the engine: one sent as it starts is lost.
            executor.StartScriptASync(new ScriptDefinition("", "", "setVar('$EarlierRuns', 1); sleep(300); setVar('$Earlier', 1);"));
            Assert.True(SpinWait.SpinUntil(() => VariableManager.DoesVariableExist("$EarlierRuns"), 3000));
            executor.StartScriptASync(new ScriptDefinition("", "", "sleep(300); setVar('$Later', 1);"));
            Assert.True(SpinWait.SpinUntil(() => VariableManager.DoesVariableExist("$Later"), 3000));
            // $Earlier stays unset because starting the second script cut off the first during its
            // sleep(300).
            Assert.False(VariableManager.DoesVariableExist("$Earlier"));

            // The error carries the 1-based number of the script line that failed, here the
            // second.
            Assert.Equal("Error on line 2: Attempted to divide by zero.", EZ("$a = 1\n$b = $a / 0"));
        }

        [Fact]
        public void ALineRunWhileAScriptRunsIsRefusedAndTheScriptKeepsItsWaits()
        {
            var executor = ScriptManager.GetExecutor("Waiting");
            VariableManager.SetVariable("$Go", 0);
            VariableManager.SetVariable("$Waited", 0);
            // Two waits on $Go mean the first change, to 1, releases only the first wait. The
            // second change, to 2, reaches the assignment.
            executor.StartScriptASync(new ScriptDefinition("", "WaitForChange($Go)\nWaitForChange($Go)\n$Waited = 1"));
            Assert.True(SpinWait.SpinUntil(() => executor.IsScriptRunning, 2000));
            Thread.Sleep(100);

            // The single line is refused while the script runs, so $Waited is never set to 2.
            Assert.Equal("Already Running", executor.ExecuteScriptSingleLine(new ScriptDefinition("", "$Waited = 2")));
            VariableManager.SetVariable("$Go", 1);
            Thread.Sleep(300);
            Assert.Equal("0", VariableManager.GetVariable("$Waited"));

            VariableManager.SetVariable("$Go", 2);
            Assert.True(SpinWait.SpinUntil(() => VariableManager.GetVariable("$Waited") == "1", 2000));
        }

        [Fact]
        public void ControlCommandStartsAndStopsOtherScriptsAndReportsUnknownControls()
        {
            var app = TestApp.Start(true, (101, "Sample Robot", "SampleProject.xml"));
            app.OpenProject();

            EZ("ControlCommand(\"Blink\", ScriptStart)");
            // ScriptStart returns before the script is loaded, so the test polls until the Blink
            // executor holds a script mentioning $Blinked.
            Assert.True(SpinWait.SpinUntil(() => ScriptManager.GetExecutor("Blink").Script.Contains("$Blinked"), 5000));

            var loop = ScriptManager.GetExecutor("Blink");
            // The started Blink run must end first, so that the stop below is tested on the
            // endless loop loaded next.
            Assert.True(SpinWait.SpinUntil(() => !loop.IsScriptRunning, 5000));
            loop.StartScriptASync(new ScriptDefinition("", "", "setVar('$LoopRuns', 1); while (true) { sleep(10); }"));
            Assert.True(SpinWait.SpinUntil(() => VariableManager.DoesVariableExist("$LoopRuns"), 2000));
            EZ("ControlCommand(\"Blink\", ScriptStop)");
            Assert.True(SpinWait.SpinUntil(() => !loop.IsScriptRunning, 2000));

            Assert.Contains("Unknown Control by name: Nobody", EZ("ControlCommand(\"Nobody\", ScriptStart)"));
        }

        [Fact]
        public void ExpressionsFollowPrecedenceAndCompareTextWithNumbers()
        {
            // Worked values: 2+3*4=14, (2+3)*4=20, "10">9 is 1 (text compared as a number), 1=2 or
            // 2>3 is 0, "abc"="abc" and 10%3=1 is 1, and 7-2*2=3. A lone = compares, and truths
            // print as 1 or 0.
            Assert.Equal("14\n20\n1\n0\n1\n3", EZ("print(2 + 3 * 4)\nprint((2 + 3) * 4)\nprint(\"10\" > 9)\nprint(1 = 2 or 2 > 3)\nprint(\"abc\" = \"abc\" and 10 % 3 = 1)\nprint(7 - 2 * 2)"));
        }

        [Fact]
        public void ReadFunctionsOfEachFamilyAnswer()
        {
            using (var board = new TestBoard())
            {
                board.Server.SetAdc(1, 1600);
                board.Server.SetDigitalInput(4, true);
                board.Server.SetPingDistance(42);

                // The read functions return what the simulated board was given: 1600, 1 and 42.
                // Sqrt(16)+Max(2,7)=4+7=11, and SubString("robot",1,3) gives "obo", a zero-based
                // start and a length of 3.
                var run = EZ("Servo(D2, 45)\nprint(GetServo(D2))\nprint(GetDigital(D4))\nprint(GetADC12(ADC1))\nprint(GetPing(D5, D6))\nprint(Sqrt(16) + Max(2, 7))\nprint(Length(\"robot\"))\nprint(SubString(\"robot\", 1, 3))\nprint(FmtDate(CDateTime(\"2020-01-31\"), \"yyyy-MM-dd\"))\nprint(IsConnected(0))");

                Assert.Equal("45\n1\n1600\n42\n11\n5\nobo\n2020-01-31\n1", run);
                board.Printed("servo D2 = 45");
            }
        }

        [Fact]
        public void BadCallsAreErrorsNotCrashes()
        {
            // Only the start of the message is fixed, because more text may follow it.
            Assert.StartsWith("Error on line 1: Servo takes 2 parameter(s), not 1.", EZ("Servo(D0)"));
            Assert.Equal("Error on line 1: Unknown function: Foo", EZ("$a = Foo(1)"));
            // A text where a number is needed must be reported as a line error. Its exact wording
            // isn't asserted.
            Assert.Contains("Error on line 1", EZ("Servo(D0, \"abc\")"));

            // Reading a file that isn't there is an error and leaves no empty file behind.
            string missing = System.IO.Path.Combine(TestApp.Home, "missing.txt");
            Assert.Contains("Error on line 1", EZ("print(FileReadLine(\"" + missing + "\"))"));
            // FileExists answering 0 after the failed read shows the read created no file.
            Assert.Equal("0", EZ("print(FileExists(\"" + missing + "\"))"));
        }
    }
}
