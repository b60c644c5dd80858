using System;
using System.IO;

namespace Start
{
    /// <summary>
    /// The engine's part: `dotnet run --project start [data folder]` boots the game and then runs one
    /// command a line from standard input until the input ends (or a line says quit),
    /// then leaves the app as a player would (it loses focus and pauses, which saves the game).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // PlayerPrefs and the saved game live here, so a second start resumes.
            string folder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
            Runner runner = new Runner(folder, Console.Out);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                runner.Execute(line);
            }
            // Leaving saves the game, so a second start resumes.
            runner.Quit();
        }
    }
}
