/*
 * Tests two helpers in-process: whole-name, case-insensitive wildcard matching and the log cleanup
 * in Write, which works on a folder set through Write.LogDir.
 */
using RonDel_25.FileOps;
using RonDel_25.Output;
using Xunit;

namespace RonDel.Tests;

public class RuleTests
{
    [Fact]
    public void WildcardsMatchWholeNamesIgnoringCase()
    {
        // "*.tx" failing on "a.txt" shows the whole name must match. Characters such as + and
        // parentheses are literal.
        Assert.True(FileSystemHelper.MatchesWildcard("Sicher_1.TXT", "*sicher*.txt"));
        Assert.True(FileSystemHelper.MatchesWildcard("a.txt", "?.txt"));
        Assert.False(FileSystemHelper.MatchesWildcard("ab.txt", "?.txt"));
        Assert.False(FileSystemHelper.MatchesWildcard("a.txt", "*.tx"));
        Assert.True(FileSystemHelper.MatchesWildcard("a+(b).log", "a+(b).*"));
        Assert.False(FileSystemHelper.MatchesAnyWildcard("a.txt", new[] { "*.log", "b*" }));
    }

    [Fact]
    public void LogCleanKeepsTheHundredNewestAndRecentOnes()
    {
        var dir = Directory.CreateTempSubdirectory("rondel-log").FullName;
        for (var i = 0; i < 105; i++)
        {
            var log = Path.Combine(dir, $"{i:000}.log");
            File.WriteAllText(log, "");
            // Files 000 to 002 are 10 to 12 days old and the other 102 are half a day old. 102
            // files must remain, and 000 must be gone.
            File.SetLastWriteTime(log, DateTime.Now.AddDays(i < 3 ? -10 - i : -0.5));
        }
        Write.LogDir = dir;

        Write.LogClean();

        var left = Directory.GetFiles(dir).Select(Path.GetFileName).ToList();
        // The folder is deleted before the asserts, so a failed test leaves nothing behind.
        Directory.Delete(dir, true);
        Assert.Equal(102, left.Count);
        Assert.DoesNotContain("000.log", left);
        Assert.Contains("003.log", left);
    }
}
