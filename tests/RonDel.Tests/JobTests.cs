/*
 * Runs the built program end to end against files made in a temporary folder per test instance,
 * which Dispose deletes. Run starts a process in that folder with TMPDIR pointed at its tmp
 * subfolder, writes "j" to its input and returns all it printed. RonDel puts the dll path in front
 * of the arguments for dotnet. File creates a file with a given write age, and the tests then
 * check output, remaining paths, log lines and zip contents.
 */
using System.Diagnostics;
using System.IO.Compression;
using Xunit;

namespace RonDel.Tests;

/// <summary>
/// Each test runs the built program in its own process (Args keeps its options static), in a fresh
/// folder, with a relative lower-case folder and TMPDIR pointing at the test's own tmp folder.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder.
    /// </summary>
    readonly string _dir = Directory.CreateTempSubdirectory("rondel").FullName;
    static readonly string Dll = Path.Combine(AppContext.BaseDirectory, "RonDel.dll");

    public void Dispose() => Directory.Delete(_dir, true);

    string Run(string file, params string[] args)
    {
        var psi = new ProcessStartInfo(file) { WorkingDirectory = _dir, RedirectStandardOutput = true, RedirectStandardInput = true };
        foreach (var a in args)
            psi.ArgumentList.Add(a);
        // Redirects the temp folder so that the log folder read by Log lies inside the test
        // folder.
        psi.Environment["TMPDIR"] = Path.Combine(_dir, "tmp");
        Directory.CreateDirectory(Path.Combine(_dir, "tmp"));
        using var p = Process.Start(psi)!;
        // The "j" answers a yes/no prompt. Closing the input makes any later read see end of
        // stream instead of waiting.
        p.StandardInput.Write("j");
        p.StandardInput.Close();
        // Output is read to the end before WaitForExit, so a full pipe cannot stall the child
        // process.
        var output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    string RonDel(params string[] args) => Run("dotnet", new[] { Dll }.Concat(args).ToArray());

    string File(string relative, int ageDays)
    {
        var path = Path.Combine(_dir, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        System.IO.File.WriteAllText(path, relative);
        System.IO.File.SetLastWriteTime(path, DateTime.Now.AddDays(-ageDays));
        return path;
    }

    bool Exists(string relative) => Path.Exists(Path.Combine(_dir, relative));

    /// <summary>
    /// Single fails the test unless exactly one log file exists.
    /// </summary>
    string Log() => System.IO.File.ReadAllText(Directory.GetFiles(Path.Combine(_dir, "tmp", "RonRel_LOG"), "*.log").Single());

    [Fact]
    public void HelpShowsSyntaxAndExamplesAfterYes()
    {
        // script runs the command under a pseudo-terminal that stty sizes to 80 by 40 before the
        // help text is printed.
        var output = Run("script", "-qec", $"stty cols 80 rows 40; dotnet {Dll} -?", "/dev/null");
        Assert.Contains("SYNTAX: Rondel Ordner-Pfad", output);
        Assert.Contains("Beispiele gefällig?", output);
        Assert.Contains("RonDel %TEMP% -a 7 -s -rd -id -z d 30 c", output);
    }

    [Fact]
    public void WrongParametersDeleteNothing()
    {
        File("d/alt.txt", 40);
        // The first call has no folder path. The second has one, but "q" fits no -z slot. After
        // both calls the old file must still be there.
        Assert.Contains("Kein Ordner-Pfad", RonDel("-write", "10"));
        var output = RonDel("d", "-write", "10", "-z", "q");
        Assert.Contains("Falsche Parameter", output);
        Assert.Contains("'q'", output);
        Assert.True(Exists("d/alt.txt"));
    }

    [Fact]
    public void DeletesOldFilesByMaskExclusionAndRest()
    {
        var alt1 = File("d/alt1.txt", 40);
        var alt2 = File("d/alt2.txt", 30);
        File("d/alt3.txt", 20);
        File("d/neu.txt", 0);
        File("d/alt.log", 40);
        File("d/sicher.txt", 40);

        // The .log file fails the masks, sicher.txt is excluded and neu.txt is too young. Of the
        // old files only alt1 and alt2 must go, which matches keeping the two newest matching
        // files, neu and alt3.
        RonDel("d", "*.txt", "alt*.txt", "-write", "10", "-xf", "sicher*", "-rest", "2");

        Assert.False(Exists("d/alt1.txt"));
        Assert.False(Exists("d/alt2.txt"));
        Assert.True(Exists("d/alt3.txt"));
        Assert.True(Exists("d/neu.txt"));
        Assert.True(Exists("d/alt.log"));
        Assert.True(Exists("d/sicher.txt"));
        var del = Log().Split('\n').Where(l => l.StartsWith("DEL ")).ToList();
        Assert.Equal(2, del.Count);
        Assert.Contains(del, l => l.TrimEnd().EndsWith(alt1));
        Assert.Contains(del, l => l.TrimEnd().EndsWith(alt2));
    }

    [Fact]
    public void SubdirectoriesWithExclusionDirectoryTimeAndRemoval()
    {
        File("s/alt/a.txt", 40);
        File("s/neu/b.txt", 40);
        File("s/x_backup/c.txt", 40);
        Directory.CreateDirectory(Path.Combine(_dir, "s/leer_backup"));
        // Only s/alt is backdated. With -id, s/neu counts as new, so its 40-day-old b.txt stays.
        // The backup folders match -xd, so even the empty one survives -rd.
        Directory.SetLastWriteTime(Path.Combine(_dir, "s/alt"), DateTime.Now.AddDays(-40));

        var output = RonDel("s", "-write", "10", "-s", "-id", "-rd", "-xd", "*backup*");

        Assert.Contains("[-id]", output);
        Assert.False(Exists("s/alt"));
        Assert.True(Exists("s/neu/b.txt"));
        Assert.True(Exists("s/x_backup/c.txt"));
        Assert.True(Exists("s/leer_backup"));
    }

    [Fact]
    public void ZipsIntoMonthArchivesAndPrunesOldArchives()
    {
        // Both files are dated March 2025 and must land in 2025-03.old.zip with their relative
        // paths. With "-z m 2" there are four archives and two are kept, so the 2020-01 and
        // 2020-02 archives go and 2020-03 stays.
        var month = new DateTime(2025, 3, 15);
        foreach (var f in new[] { "z/a.txt", "z/sub/b.txt" })
            System.IO.File.SetLastWriteTime(File(f, 0), month);
        for (var m = 1; m <= 3; m++)
            System.IO.File.SetLastWriteTime(File($"z/2020-0{m}.old.zip", 0), new DateTime(2020, m, 1));

        RonDel("z", "-write", "10", "-s", "-z", "m", "2", "write");

        Assert.False(Exists("z/a.txt"));
        Assert.False(Exists("z/sub/b.txt"));
        using (var zip = ZipFile.OpenRead(Path.Combine(_dir, "z/2025-03.old.zip")))
            Assert.Equal(new[] { "a.txt", "sub/b.txt" }, zip.Entries.Select(e => e.FullName).Order());
        Assert.False(Exists("z/2020-01.old.zip"));
        Assert.False(Exists("z/2020-02.old.zip"));
        Assert.True(Exists("z/2020-03.old.zip"));
    }

    [Fact]
    public void VerboseListsEachFileWithItsAge()
    {
        var alt = File("v/alt.txt", 40);
        var neu = File("v/neu.txt", 0);

        var output = RonDel("v", "-write", "10", "-v");

        // With -v each file line holds a tab, the age in days, a tab and the full path.
        Assert.Contains("\t40\t" + alt, output);
        Assert.Contains("\t0\t" + neu, output);
    }

    [Fact]
    public void AccessTimeAloneCountsForAccessButNotForAll()
    {
        // Only the access time is 40 days old, while the write time is now. The expected results
        // are deletion under -access and no deletion under -all.
        foreach (var dir in new[] { "ta", "tb" })
            System.IO.File.SetLastAccessTime(File(dir + "/x.txt", 0), DateTime.Now.AddDays(-40));

        RonDel("ta", "-access", "10");
        RonDel("tb", "-all", "10");

        Assert.False(Exists("ta/x.txt"));
        Assert.True(Exists("tb/x.txt"));
    }
}
