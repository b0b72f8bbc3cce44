/*
 * Collects files to archive, grouped by target zip path, and writes each group into its archive.
 * Cleaner calls Add for each candidate, then calls ZipAll once. FileEntryZipTarget derives the
 * archive name in the base directory from a configured timestamp and period. Zip works on a
 * temporary copy of the archive, copies it back, and only then deletes the originals that were
 * actually added. Its four-slot result, which ZipAll sums, counts added, locked, failed, and
 * added-but-undeleted files.
 */
using System.IO.Compression;
using RonDel_25.Output;

namespace RonDel_25.FileOps;

internal class ZipQueue
{
    /// <summary>
    /// The period that sets the archive name: one zip per day, month or year.
    /// </summary>
    public enum ZipTimeSpanEnum // How to Sort Archive Files
    {
        Day,
        Month,
        Year
    }

    /// <summary>
    /// Maps each archive path to the file paths queued for it, in insertion order; a file added
    /// twice is listed twice.
    /// </summary>
    private Dictionary<string, List<string>> zipQueueDictionary = new();

    public void Add(FileEntry entry)
    {
        Add(FileEntryZipTarget(entry), entry.FilePath);
    }


    public void Add(string zipFilePath, string filePath)
    {
        if (!zipQueueDictionary.ContainsKey(zipFilePath))
            zipQueueDictionary.Add(zipFilePath, new List<string>());

        zipQueueDictionary[zipFilePath].Add(filePath);
    }

    /// <summary>
    /// Builds BaseDir plus a period stamp and '.old.zip': for example, Month with a March timestamp
    /// gives '&lt;year&gt;-03.old.zip'. Files from subdirectories also go to archives in BaseDir.
    /// </summary>
    private string FileEntryZipTarget(FileEntry entry)
    {
        // Zeitstempel ermitteln: 
        var time = DateTime.Now;
        // Today and any other value use the current time, so the archive is named after the run.
        switch (Program.Settings.ZipTimeType)
        {
            case TimeTypeEnum.All:
                time = entry.AllTime;
                break;
            case TimeTypeEnum.Write:
                time = entry.SourceFile.LastWriteTime;
                break;
            case TimeTypeEnum.Create:
                time = entry.SourceFile.CreationTime;
                break;
            case TimeTypeEnum.Access:
                time = entry.SourceFile.LastAccessTime;
                break;
            default:
                time = DateTime.Now;
                break;
        }

        switch (Program.Settings.ZipTimeSpan) 
        {
            case ZipTimeSpanEnum.Day:
                return Path.Combine(Program.Settings.BaseDir, time.ToString("yyyy-MM-dd") + ".old.zip");
            case ZipTimeSpanEnum.Month:
                return Path.Combine(Program.Settings.BaseDir, time.ToString("yyyy-MM") + ".old.zip");
            case ZipTimeSpanEnum.Year:
                return Path.Combine(Program.Settings.BaseDir, time.ToString("yyyy") + ".old.zip");
            
            default:
                // Unlisted periods behave like Day.
                return Path.Combine(Program.Settings.BaseDir, time.ToString("yyyy-MM-dd") + ".old.zip");
        }

        
    }

    /// <summary>
    /// Returns counters: [0] added, [1] locked by another process, [2] failed otherwise, [3] added
    /// but not deleted.
    /// </summary>
    static int[] Zip(string zipFilePath, IEnumerable<string> filesToZip, bool deleteAfterSuccess = true)
    {
        if (filesToZip == null)
            return [0, 0, 0, 0];

        // The archive's directory; entry names are file paths with this prefix removed, so
        // '<baseDir>\sub\a.log' is stored as 'sub\a.log'.
        var baseDir = Path.GetFullPath(Path.GetDirectoryName(zipFilePath)); // Verzeichnis des Zieldateinamens
        // A failure here is only reported, and processing continues.
        if (!FileSystemHelper.CreateDirectory(baseDir))
            Console.WriteLine("Das Verzeichnis " + baseDir + " konnte nicht erstellt werden.");

        // Kopie der zip-Datei erstellen
        var zipFilePathTemp = Path.GetTempFileName();

        try
        {
            // Prüfen, ob die Zieldatei bereits existiert

            ZipArchiveMode zipMode;
            if (File.Exists(zipFilePath))
            {
                zipMode = ZipArchiveMode.Update; // Erweitern
                Write.LineLog($"Erweitere {zipFilePath} für {filesToZip.Count()} Dateien.");
                // All work happens on the temp copy, so the real archive stays unchanged until the
                // copy back succeeds.
                File.Copy(zipFilePath, zipFilePathTemp, true);
            }
            else
            {
                zipMode = ZipArchiveMode.Create; // Neu erstellen
                Write.LineLog($"Erstelle  {zipFilePath} für {filesToZip.Count()} Dateien.");
                try
                {
                    // GetTempFileName has already created an empty file, which Create mode would
                    // refuse to open.
                    File.Delete(zipFilePathTemp);
                }
                catch (Exception)
                {
                }
            }

            var status = new[] { 0, 0, 0, 0 };

            // Only files actually added are recorded here, so only those are deleted afterwards.
            var fileSet = new List<string>();

            // ZIP-Datei öffnen (Update, falls existent, sonst Erstellung)
            using (var archive = System.IO.Compression.ZipFile.Open(zipFilePathTemp, zipMode))
            {
                foreach (var fileToZip in filesToZip)
                    try
                    {
                        // Relative paths resolve against the current directory.
                        var fullFilePath = Path.GetFullPath(fileToZip);

                        // Prüfen ob File noch vorhanden ist... wenn nicht continue...
                        if (!File.Exists(fullFilePath))
                        {
                            // A vanished file is skipped without changing any counter.
                            Console.WriteLine("  " + fullFilePath + " nicht gefunden.");
                            continue;
                        }

                        // Datei zur ZIP hinzufügen

                        archive.CreateEntryFromFile(fullFilePath, fullFilePath.Replace(baseDir + Path.DirectorySeparatorChar, ""));
                        fileSet.Add(fullFilePath);
                        status[0]++;
                    }
                    catch (Exception e)
                    {
                        // A locked file is recognised only by this message text; every other
                        // failure counts in [2].
                        if (e.Message.Contains("used by another process"))
                        {
                            Write.LogInsert("IN BENUTZUNG: " + fileToZip);
                            status[1]++;
                        }
                        else
                        {
                            Write.Error(e.Message);
                            status[2]++;
                        }
                    }
            }

            // Kopiere temporäre Datei an die endgültige Position
            File.Copy(zipFilePathTemp, zipFilePath, true);


            // Lösche Originaldateien, falls gewünscht
            if (deleteAfterSuccess)
                foreach (var file in fileSet)
                    try
                    {
                        // This runs only after the updated archive has been copied back, so a
                        // failed copy leaves all the originals in place.
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        if (Program.Settings.Verbose)
                            Write.Error(file + " archiviert, kann nicht löschen.");
                        else
                            Write.LogInsert("ZIP-No-Delete: " + file);

                        status[3]++;
                    }


            // Erfolg oder Fehler zählen
            return status;
        }
        finally
        {
            // Lösche temporäre zip-Datei, auch wenn das Archiv nicht gelesen oder zurückkopiert werden konnte
            File.Delete(zipFilePathTemp);
        }
    }

    public void ZipAll()
    {
        var summary = new[] { 0, 0, 0, 0 };
        foreach (var item in zipQueueDictionary)
        {
            int[] status;
            try
            {
                status = Zip(item.Key, item.Value);
            }
            catch (Exception ex)
            {
                // Archiv gesperrt oder nicht beschreibbar: seine Dateien bleiben, die übrigen Archive werden verarbeitet
                Write.Error(ex.Message);
                // All queued files of the group are counted as failed, whatever part of Zip had
                // already completed.
                status = [0, 0, item.Value.Count, 0];
            }

            for (var c = 0; c < summary.Length; c++)
                summary[c] += status[c];
        }

        if (summary[0] > 0)
            Write.LineLog($"{summary[0]} Files in {zipQueueDictionary.Count} ZipFiles verarbeitet.", ConsoleColor.White);
        if (summary[1] > 0)
            Write.LineLog($"{summary[1]} Files waren von Prozessen gesperrt.", ConsoleColor.White);
        if (summary[3] > 0)
            Write.LineLog($"{summary[3]} Files wurden gezippt, konnten aber nicht gelöscht werden werden.", ConsoleColor.White);
        if (summary[2] > 0)
            Write.LineLog($"{summary[2]} Files konnten nicht Gezippt werden.", ConsoleColor.White);
    }
}
