using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SeqEdit.Tests
{
    public class StartTests
    {
        static string RunTool(string file, string arguments, string[] display)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["DISPLAY"] = display[0];
            info.EnvironmentVariables["XAUTHORITY"] = display[1];
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        // Started as users start it, the editor asks the engine for its licence; the engine refuses, the refusal is
        // shown in a message box and, once that is closed, the program ends with exit code 0.
        [Fact]
        public void StartStopsAtTheLicenceRefusalWithExitCodeZero()
        {
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/bin/Debug/net48/SeqEdit.exe"));
            // The program gets a display of its own, so that no window of the tests running beside it is taken for its box.
            var info = new ProcessStartInfo("xvfb-run", "-a sh -c \"echo $DISPLAY $XAUTHORITY; exec mono '" + exe + "'\"") { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["SEQEDIT_ENGINE_DIR"] = Path.Combine(Path.GetTempPath(), "seqedit-start-" + Guid.NewGuid().ToString("N"));
            using (Process program = Process.Start(info))
            {
                string[] display = program.StandardOutput.ReadLine().Split(' ');
                string window = "";
                for (int i = 0; i < 240 && window.Length == 0 && !program.HasExited; i++)
                {
                    Thread.Sleep(500);
                    window = RunTool("xdotool", "search --onlyvisible --name SEQEDIT_DEF_CAPTION", display);
                }
                Assert.NotEqual("", window);
                Assert.False(program.HasExited);

                // Enter presses the box's OK button; it is pressed again until the box has taken it.
                string id = window.Split('\n')[0];
                for (int i = 0; i < 60 && !program.HasExited; i++)
                {
                    RunTool("xdotool", "windowfocus --sync " + id, display);
                    RunTool("xdotool", "key --window " + id + " Return", display);
                    program.WaitForExit(1000);
                }
                Assert.True(program.HasExited);
                Assert.Equal(0, program.ExitCode);
            }
        }
    }
}
