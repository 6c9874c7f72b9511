/*
 * Runs the command-line program twice in a fresh working folder, a knights level and then an orcs
 * sandbox, and checks the printed army lists, the outcome lines and that the second run opens with
 * the progress the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class ExampleTests
{
    /// <summary>
    /// Captures what Main prints while asserting it returns 0; the finally restores the console
    /// writer even when the assertion fails.
    /// </summary>
    static string Run(params string[] args)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { Assert.Equal(0, Program.Main(args)); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void TheExamplePlaysBothModesAndTheNextRunShowsTheSavedProgress()
    {
        string home = Environment.CurrentDirectory;
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "kvo-tests", Guid.NewGuid().ToString("N"))).FullName;
        try
        {
            string level = Run("level", "1", "knights");
            string sandbox = Run("sandbox", "orcs");

            Assert.Contains("Team A: Squire (60), Knight (150)", level);
            Assert.Matches("(Warlord VICTORY|DEFEATED)", level);
            // Substring(7) drops the "Saved: " prefix; the text before " (" must open the second
            // run's output.
            string saved = level.Split('\n').First(l => l.StartsWith("Saved: ")).Substring(7);
            Assert.StartsWith("Player Warlord: " + saved.Substring(0, saved.IndexOf(" (")), sandbox);
            Assert.Contains("Team B: Grunt (50), Brute (120), Spear Thrower (90), Warchief (300)", sandbox);
            Assert.Matches("(Warlord VICTORY|CPU WINS)", sandbox);
            Assert.Contains("Back in: Placement", sandbox);
        }
        finally { Environment.CurrentDirectory = home; }
    }
}
