// Stand-in for Android starting the app: creates MainActivity, shows its screen as text and takes the user's commands from standard input.
using System;
using SharedForms.Android;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    /// <summary>
    /// Prints the screen, then reads one command a line (tap N, type N text, pick N i, toggle N,
    /// slide N v, drag N x y, back, answer N, wait ms, show, quit; tilt x y and mic file.wav for
    /// what the phone senses) and prints the screen after
    /// each. Ends on quit, at the end of input, or when the app ends itself; a crash of the app
    /// is printed and ends the program with exit code 1.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            int code = 0;
            try
            {
                var screen = HeadlessScreen.Launch(new MainActivity());
                Console.WriteLine(screen.Show());
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    if (Console.IsInputRedirected)
                        Console.WriteLine("> " + line);
                    string output = screen.Execute(line);
                    if (output == null)
                        break;
                    Console.WriteLine(output);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                code = 1;
            }
            // The app's own threads end with it, as when Android ends the app's process.
            Environment.Exit(code);
            return code;
        }
    }
}
