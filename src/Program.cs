/*
 * Entry point. It prints the title, turns the command line into a ScanParameters object held in
 * the static Settings field, and stops early either to show help or to report parameter errors.
 * Otherwise it echoes the effective settings to the console and, through LineLog, to the run's log
 * file. It then creates a Cleaner, calls Scan and closes with a separator line.
 */
using RonDel_25.FileOps;
using RonDel_25.Output;
using System;
using System.Linq;

namespace RonDel_25
{
    internal class Program
    {
        /// <summary>
        /// Null until Main assigns it. It is public and static, so it stays reachable for the whole
        /// run.
        /// </summary>
        public static ScanParameters? Settings;

        static void Main(string[] args)
        {
            Write.Title(" Rondel 25.1 \r\n Ein Programm zum Bereinigen von Ordnern.");

            Settings = new ScanParameters(args);
            // Help is checked before errors, so a help request wins even when other arguments are
            // invalid. Neither early exit writes the run header to the log.
            if (Settings.ShowHelp)
            {
                Help.Show();
                return;
            }

            if (Settings.HasErrors)
            {
                Write.Error("Falsche Parameter:\r\n" + Settings.Errors);
                return;
            }
            // Writes the start marker only to the log file; the console already shows the title.
            Write.LogInsert("Rondel Ausführung " + System.DateTime.Now.ToString(), true, null);
            Write.LineLog($"Datei-Zeit Typ    : {Settings.TimeType}");
            Write.LineLog($"Mindest-Alter vor : {Settings.MaxTime}");
            Write.LineLog($"Anzahl zu behalten: {Settings.LeaveRest}");
            Write.Hr('-');
            Write.LineLog("Start-Verzeichnis : " + Settings.BaseDir);
            Write.LineLog("Datei-Maske       : " + String.Join(", ", Settings.FileMasks));
            if (Settings.FileExclusionMasks.Any())
            {
                Write.LineLog("Datei-Ausschluss  : " + String.Join(", ", Settings.FileExclusionMasks));
            }
            Write.Hr('-');
            if (Settings.WithSubdirectories)
            {
                Write.LineLog("Mit Unterverzeichnissen");
                if (Settings.UseDirectoryTime)
                {
                    Write.LineLog("- benutze Verzeichnis Zeit [-id]");
                }
                else
                {
                    Write.LineLog("- ignoriere Verzeichnis Zeit [!-id]");
                }
                if (Settings.DeleteEmptyDirectories)
                {
                    Write.LineLog("- leere Unterverzeichnisse löschen [-rd]");
                }
                if (Settings.DirectoryExclusionMasks.Any())
                {
                    Write.LineLog("Verz.-Ausschluss  : " + String.Join(", ", Settings.DirectoryExclusionMasks));
                }
            }
            else
            {
                // This line goes only to the console, unlike the other settings, so the log
                // records nothing about subdirectories for such a run.
                Write.Line("Ohne Unterverzeichnisse");
            }

            if (Settings.ZipEnabled)
            {
                Write.Hr('-');
                Write.LineLog("ZIP Settings");
                Write.LineLog("ZIP Staffelung    : " + Settings.ZipTimeSpan.ToString());
                Write.LineLog($"ZIP-Ziel File-Zeit: {Settings.ZipTimeType}");
                Write.LineLog("Maximale Zip Anz. : " + Settings.ZipMaxCount);
            }
            Write.Line("");

            Write.Heading("Ausführung");
            Cleaner cleaner = new Cleaner();

            // Scan starts only after every setting has been printed, so the header always comes
            // before any output from the scan.
            cleaner.Scan();

            Write.Hr('-');
        }
    }
}
