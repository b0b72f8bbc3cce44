/*
 * Finds old files under the configured base directory and either deletes them or moves them into
 * zip archives. Process drives everything: ScanDir fills _files with entries that match the file
 * masks, optionally descending into subdirectories. The list is then sorted oldest first. Every
 * entry except the newest LeaveRest whose time passes MaxTime is either queued in a ZipQueue or
 * deleted directly. With zipping enabled, ZipAll writes the archives, and the oldest *.old.zip
 * files in the base directory beyond ZipMaxCount are removed. Empty subdirectories are removed
 * last, so folders emptied in this run are caught too.
 */
using RonDel_25.Output;

namespace RonDel_25.FileOps;

internal class Cleaner
{
    // FilePath, createdAfter, modifiedAfter, accessedAfter, isDirectory
    private List<FileEntry> _files = new();
    /// <summary>
    /// Holds the same entries as _files, ordered by Time ascending, so index 0 is the oldest file
    /// and the last LeaveRest indices are the newest.
    /// </summary>
    private List<FileEntry> SortedList = new();


    /// <summary>
    /// Removes empty subdirectories below path, depth first, and returns how many it removed; path
    /// itself is never deleted. Subdirectories whose name matches an exclusion mask are skipped
    /// along with everything inside them. Any exception stops the rest of this level but keeps the
    /// count gathered so far.
    /// </summary>
    private int CleanEmptyDirectories(string path)
    {
        var CleanedDirectories = 0;
        if (!Program.Settings.DeleteEmptyDirectories)
            return 0;

        try
        {
            foreach (var subDir in Directory.GetDirectories(path))
            {
                if (FileSystemHelper.MatchesAnyWildcard(Path.GetFileName(subDir), Program.Settings.DirectoryExclusionMasks))
                    continue;

                // Zuerst rekursiv leere Unterverzeichnisse prüfen und löschen
                CleanedDirectories += CleanEmptyDirectories(subDir);

                // Prüfen, ob das Verzeichnis nach der Rekursion leer ist
                if (Directory.GetFileSystemEntries(subDir).Length == 0)
                {
                    if (Program.Settings.Verbose)
                        Write.Line("Leeres Verz.: " + subDir, ConsoleColor.Yellow);
                    // This is a non-recursive delete, so if an entry appeared after the emptiness
                    // check it throws and the catch ends this level.
                    Directory.Delete(subDir);
                    CleanedDirectories++;
                }
            }
        }
        catch (Exception)
        {
            // Fehler beim Zugriff oder Löschen ignorieren
        }

        return CleanedDirectories;
    }

    public void Process()
    {
        var zipper = new ZipQueue();
        var verbose = Program.Settings.Verbose;

        // Validierung
        if (string.IsNullOrWhiteSpace(Program.Settings.BaseDir) || !Directory.Exists(Program.Settings.BaseDir))
        {
            Write.Error("Verzeichnis existiert nicht");
            return;
        }

        // Kept for the later *.old.zip cleanup, which looks only at the top level of this
        // directory.
        var di = new DirectoryInfo(Program.Settings.BaseDir);

        // Scan:
        ScanDir(di, true);

        // OrderBy is stable, so files with equal Time keep their scan order.
        SortedList = _files
            .OrderBy(o => o.Time).ToList();

        var deleted = 0;
        var errors = 0;
        var rest = 0;
        var zipped = 0;

        // Process all but the last n files
        for (var c = 0; c < SortedList.Count - Program.Settings.LeaveRest; c++)
        {
            // The loop stops LeaveRest entries short of the end: for example, 10 files with
            // LeaveRest 3 visit indices 0 to 6. If LeaveRest is at least the count, the loop does
            // not run. Entries in this range that are newer than MaxTime are only counted as rest.
            if (SortedList[c].MatchesTimeFilter)
            {
                // ZIP-Handling: Direkt in Batch einfügen
                if (Program.Settings.ZipEnabled)
                {
                    if (verbose)
                        Write.LineLog(SortedList[c].Time + "\t" + (int)(DateTime.Now - SortedList[c].Time).TotalDays + "\t" +
                                      SortedList[c].SourceFile.FullName, ConsoleColor.Yellow);
                    Write.LogInsert("ZIP " + SortedList[c].Time + "\t" + (int)(DateTime.Now - SortedList[c].Time).TotalDays + "\t" + SortedList[c].SourceFile.FullName);
                    // This only queues the file; archiving and deleting the original happen later
                    // in ZipAll, so zipped counts queued files, not archived ones.
                    zipper.Add(SortedList[c]);
                    zipped++;
                }
                else // Direktes Löschen (nur wenn kein ZIP)
                {
                    try
                    {
                        if (verbose)
                            Write.LineLog(SortedList[c].Time + "\t" + (int)(DateTime.Now - SortedList[c].Time).TotalDays + "\t" +
                                          SortedList[c].SourceFile.FullName, ConsoleColor.Yellow);
                        Write.LogInsert("DEL " + SortedList[c].Time + "\t" + (int)(DateTime.Now - SortedList[c].Time).TotalDays + "\t" + SortedList[c].SourceFile.FullName);

                        // A file that has vanished by now is skipped but still counted as deleted.
                        if (SortedList[c].SourceFile.Exists)
                            SortedList[c].SourceFile.Delete();
                        deleted++;
                    }
                    catch (Exception ex)
                    {
                        Write.Error(ex.Message);
                        errors++;
                    }
                }
            }
            else
            {
                if (verbose)
                    Write.Line(SortedList[c].Time + "\t" + (int)(DateTime.Now - SortedList[c].Time).TotalDays + "\t" +
                               SortedList[c].SourceFile.FullName, ConsoleColor.Gray);
                rest++;
            }
        }

        // Counts the newest LeaveRest entries as rest without touching them. Math.Max covers a
        // LeaveRest larger than the list: for example, 2 files with LeaveRest 5 start at 0 and
        // both are kept.
        for (var c = Math.Max(0, SortedList.Count - Program.Settings.LeaveRest); c < SortedList.Count; c++)
        {
            if (verbose)
                Write.Line(SortedList[c].Time + "\t" + (int)(DateTime.Now - SortedList[c].Time).TotalDays + "\t" +
                           SortedList[c].SourceFile.FullName, ConsoleColor.DarkGray);
            rest++;
        }

        if (deleted > 0)
            Write.LineLog($"{deleted} Dateien verarbeitet", ConsoleColor.White);
        if (zipped > 0)
            Write.LineLog($"{zipped} Dateien werden gezippt", ConsoleColor.White);
        if (errors > 0)
            Write.LineLog($"{errors} Dateien konnten nicht gelöscht werden", ConsoleColor.White);
        if (rest > 0)
            Write.LineLog($"{rest} verblebende Dateien übersprungen", ConsoleColor.White);


        if (Program.Settings.ZipEnabled)
        {
            zipper.ZipAll();
            // From here on, zipped counts removed old archives.
            zipped = 0;

            // Alte ZIP-Archive bereinigen
            var zipFiles = di.GetFiles("*.old.zip", SearchOption.TopDirectoryOnly).OrderBy(o => o.LastWriteTime).ToList();
            // Archives are sorted oldest write first, so the loop visits all but the newest
            // ZipMaxCount: for example, 7 archives with ZipMaxCount 5 visit the two oldest. Each
            // visited archive is logged even if the age check keeps it.
            for(var c = 0 ; c < zipFiles.Count - Program.Settings.ZipMaxCount; c++)
            {
                try
                {
                    Write.LineLog(zipFiles[c].LastWriteTime + "\t" + (int)(DateTime.Now - zipFiles[c].LastWriteTime).TotalDays + "\t" +
                                  zipFiles[c].FullName, ConsoleColor.DarkYellow);
                    // Archives written within the last 24 hours survive even when they are over
                    // the limit.
                    if (zipFiles[c].LastWriteTime < DateTime.Now.AddDays(-1))
                    {
                        zipFiles[c].Delete();
                        zipped++;
                    }
                }
                catch (Exception ex)
                {
                    Write.Error(ex.Message);
                }
            }

            if (zipped > 0)
                Write.LineLog($"{zipped} Alte ZIP-Archive bereinigt", ConsoleColor.White);
        }

        Console.ResetColor();

        // Leere Verzeichnisse löschen
        if (Program.Settings.DeleteEmptyDirectories)
        {
            // This runs after direct deletion and ZipAll, so folders they emptied are removed in
            // the same run.
            var deletedEmpty = CleanEmptyDirectories(Program.Settings.BaseDir);
            if (deletedEmpty > 0)
                Write.LineLog($"{deletedEmpty} leere Ordner entspr. Filter gelöscht", ConsoleColor.White);
        }

        // CleanEmptyDirectories never removes the base directory itself; this call returns at once
        // when the directory still exists.
        FileSystemHelper.CreateDirectory(Program.Settings.BaseDir);
    }

    public void Scan()
    {
        Process();
    }

    /// <summary>
    /// Adds the matching files in dir to _files, then recurses into subdirectories when that is
    /// enabled. onTop is true only for the base directory, so *.old.zip archives there are never
    /// candidates, while such files in subdirectories can be.
    /// </summary>
    private void ScanDir(DirectoryInfo dir, bool onTop = false)
    {
        // Dateien im aktuellen Verzeichnis scannen, jede nur einmal, auch wenn mehrere Masken sie treffen
        var found = new HashSet<string>();
        foreach (var searchMask in Program.Settings.FileMasks)
            foreach (var file in dir.GetFiles(searchMask))
            {
                var matchMasks = new List<string>(Program.Settings.FileExclusionMasks);
                if (onTop)
                    matchMasks.Add("*.old.zip");

                if (!FileSystemHelper.MatchesAnyWildcard(file.Name, matchMasks) && found.Add(file.FullName))
                    _files.Add(new FileEntry(file));
            }

        // Rekursiver Scan in Unterverzeichnissen, falls gewünscht
        if (Program.Settings.WithSubdirectories)
        {
            var subDirectories = dir.GetDirectories();
            foreach (var subDir in subDirectories)
            {
                if (FileSystemHelper.MatchesAnyWildcard(subDir.Name, Program.Settings.DirectoryExclusionMasks))
                    continue;

                // With UseDirectoryTime, a subdirectory is entered only when its own timestamps
                // are strictly before MaxTime (for All, each of the three). For Today or any other
                // value no case matches, so the subdirectory and everything below it are skipped.
                if (Program.Settings.UseDirectoryTime)
                {
                    switch (Program.Settings.TimeType)
                    {
                        case TimeTypeEnum.All:
                            if (subDir.CreationTime < Program.Settings.MaxTime &&
                                subDir.LastAccessTime < Program.Settings.MaxTime &&
                                subDir.LastWriteTime < Program.Settings.MaxTime)
                                ScanDir(subDir);
                            break;

                        case TimeTypeEnum.Write:
                            if (subDir.LastWriteTime < Program.Settings.MaxTime)
                                ScanDir(subDir);
                            break;

                        case TimeTypeEnum.Create:
                            if (subDir.CreationTime < Program.Settings.MaxTime)
                                ScanDir(subDir);
                            break;

                        case TimeTypeEnum.Access:
                            if (subDir.LastAccessTime < Program.Settings.MaxTime)
                                ScanDir(subDir);
                            break;
                    }
                }
                else
                {
                    ScanDir(subDir);
                }
            }
        }
    }
}
