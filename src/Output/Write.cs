using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace RonDel_25.Output;

internal static class Write
{
    /// <summary>
    /// Anzahl Zeichen, die am Ende des Bildschirms frei bleiben, damit
    /// Eingaben nicht früh stattfinden /.
    /// </summary>
    public static int BufferEnd = 2;

    private static bool log = true;
    /// <summary>
    /// The folder name is fixed here and LogInsert creates it when first needed; a user-writable
    /// temp path is assumed.
    /// </summary>
    public static string LogDir = Path.Combine(Path.GetTempPath(), "RonRel_LOG");
    /// <summary>
    /// The name has second resolution, so two runs started in the same second write to the same
    /// file, and the second one appends.
    /// </summary>
    public static string LogName = DateTime.Now.ToString("yy-MM-dd_HH-mm-ss") + ".log";

    static Write()
    {
        // Old logs are pruned on a pool thread the first time Write is used, so a short run can
        // end before pruning has finished. Line and LogInsert are synchronized, so its error
        // messages do not clash with the main thread's output.
        System.Threading.ThreadPool.QueueUserWorkItem(state => { LogClean(); });
    }

    /// <summary>
    /// Zeigt eine Nachricht in ROT und wenn vorhanden Details
    /// </summary>
    /// <param name="p"></param>
    public static void Error(string p = "")
    {
        if (string.IsNullOrWhiteSpace(p))
            return;
        Line(p, ConsoleColor.Red, null, true, true);
        LogInsert(DateTime.Now.ToShortTimeString() + " " + p);
    }

    /// <summary>
    /// Zeigt einen Text als Kopf an.
    /// Weiße Schrift auf dunkelcyan Hintergrund, über die ganze Zeilenbreite.
    /// </summary>
    /// <param name="p">String der in der Überschrift angezeigt wird</param>
    public static void Title(string p)
    {
        Console.WriteLine();
        Line(p, ConsoleColor.White, ConsoleColor.DarkCyan, true, true, true, true);
    }

    /// <summary>
    /// Zeigt einen Text als Kopf an.
    /// Weißer Hintergrund mit dunkelcyan Schrift, umgekehrt zum Titel.
    /// </summary>
    /// <param name="p">String der in der Überschrift angezeigt wird</param>
    public static void Heading(string p)
    {
        Line(p, ConsoleColor.DarkCyan, ConsoleColor.White, true, true, true, true);
    }

    /// <summary>
    /// Erzeugt eine Line und wiederholt ein Zeichen l
    /// für die gesamte Zeile
    /// </summary>
    /// <param name="l"></param>
    public static void Hr(char l = '-', string n = "")
    {
        if (!String.IsNullOrWhiteSpace(n))
        {
            n = " " + n.Trim() + " ";
        }
        // The line starts with two fill characters, then the label if one is given, and is filled
        // up to BufferEnd short of the width. At 80 columns with "X" this is "-- X " followed by
        // dashes out to column 78.
        Line((String.Empty.PadRight(2, l) + n).PadRight(Console.BufferWidth - BufferEnd, l), true, true, false, false);
    }

    /// <summary>
    /// Schreibt eine Zeile auf die Konsole.
    /// Alle möglichen Farben sind über Parameter einstellbar
    /// Eine Newline am Ende unterdrückbar
    /// Das freibleibende Ende (BufferEnd) wird beim Auffüllen beachtet.
    /// </summary>
    /// <param name="p">String Mehrzeilige oder einzelne Ausgabe</param>
    /// <param name="l">Vordergrundfarbe</param>
    /// <param name="m">optionale Hintergrundfarbe</param>
    /// <param name="n">vorher neue Zeile, wenn der Cursor nicht am Zeilenanfang steht</param>
    /// <param name="o">Newline am Ende</param>
    /// <param name="fromLineStart">Cursor vorher an den Zeilenanfang setzen</param>
    /// <param name="padToLineEnd">Zeilen mit Leerzeichen bis zum Ende des Terminals auffüllen</param>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void Line(string p, ConsoleColor l, ConsoleColor? m = null, bool n = true, bool o = true, bool fromLineStart = false, bool padToLineEnd = false)
    {

        if (m == null)
        {
            Console.ResetColor();
        }
        else
        {
            Console.BackgroundColor = m.Value;
        }
        Console.ForegroundColor = l;

        Line(p, n, o, fromLineStart, padToLineEnd);
        Console.ResetColor();
    }

    /// <summary>
    /// Schreibt eine Zeile auf die Konsole.
    /// Eine Newline am Ende unterdrückbar
    /// Das freibleibende Ende (BufferEnd) wird beim Auffüllen beachtet.
    /// </summary>
    /// <param name="p">String Mehrzeilige oder einzelne Ausgabe</param>
    /// <param name="n">vorher neue Zeile, wenn der Cursor nicht am Zeilenanfang steht</param>
    /// <param name="o">Newline am Ende</param>
    /// <param name="fromLineStart">Cursor vorher an den Zeilenanfang setzen</param>
    /// <param name="padToLineEnd">Zeilen mit Leerzeichen bis zum Ende des Terminals auffüllen</param>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void Line(string p, bool n = true, bool o = true, bool fromLineStart = false, bool padToLineEnd = false)
    {
        // Console.CursorLeft fails when output is redirected, so every Line call assumes a real
        // console.
        if (n && Console.CursorLeft != 0)
        {
            // Neue Zeile
            Console.WriteLine();
        }
        if (fromLineStart)
        {
            Console.CursorLeft = 0;
        }

        // Empty lines are removed from the split, so blank lines inside p are not printed; a text
        // made only of line breaks prints a single empty line.
        string[] l = p.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        if (l.Length == 0)
        {
            l = new string[] { "" };
        }
        for (int x = 0; x < l.Length - 1; x++)
        {
            if (padToLineEnd)
            {
                // The padding is measured from the current cursor column, so text that starts part
                // way along a line is still filled to the same right edge.
                Console.WriteLine(l[x].PadRight(Console.BufferWidth - BufferEnd - Console.CursorLeft));
            }
            else
            {
                Console.WriteLine(l[x]);
            }
        }
        var q = l[l.Length - 1];
        if (padToLineEnd) q = q.PadRight(Console.BufferWidth - BufferEnd - Console.CursorLeft);
        if (o)
        {
            Console.WriteLine(q);
        }
        else
        {
            Console.Write(q);
        }
    }

    /// <summary>
    /// Schreibt eine Zeile auf die Konsole und ins Log.
    /// Alle möglichen Farben sind über Parameter einstellbar
    /// Eine Newline am Ende unterdrückbar
    /// Das freibleibende Ende (BufferEnd) wird beim Auffüllen beachtet.
    /// </summary>
    /// <param name="p">String Mehrzeilige oder einzelne Ausgabe</param>
    /// <param name="l">Vordergrundfarbe</param>
    /// <param name="m">optionale Hintergrundfarbe</param>
    /// <param name="n">vorher neue Zeile, wenn der Cursor nicht am Zeilenanfang steht</param>
    /// <param name="o">Newline am Ende</param>
    /// <param name="fromLineStart">Cursor vorher an den Zeilenanfang setzen</param>
    /// <param name="padToLineEnd">Zeilen mit Leerzeichen bis zum Ende des Terminals auffüllen</param>
    public static void LineLog(string p, ConsoleColor l, ConsoleColor? m = null, bool n = true, bool o = true, bool fromLineStart = false, bool padToLineEnd = false)
    {
        Line(p, l, m, n, o, fromLineStart, padToLineEnd);
        LogInsert(p);
    }

    /// <summary>
    /// Schreibt eine Zeile auf die Konsole und ins Log.
    /// Eine Newline am Ende unterdrückbar
    /// Das freibleibende Ende (BufferEnd) wird beim Auffüllen beachtet.
    /// </summary>
    /// <param name="p">String Mehrzeilige oder einzelne Ausgabe</param>
    /// <param name="n">vorher neue Zeile, wenn der Cursor nicht am Zeilenanfang steht</param>
    /// <param name="o">Newline am Ende</param>
    /// <param name="fromLineStart">Cursor vorher an den Zeilenanfang setzen</param>
    /// <param name="padToLineEnd">Zeilen mit Leerzeichen bis zum Ende des Terminals auffüllen</param>
    public static void LineLog(string p, bool n = true, bool o = true, bool fromLineStart = false, bool padToLineEnd = false)
    {
        Line(p, n, o, fromLineStart, padToLineEnd);
        LogInsert(p);
    }

    public static void LogClean()
    {
        try
        {
            if (!log) return;
            if (String.IsNullOrWhiteSpace(LogDir)) return;
            if (!Directory.Exists(LogDir)) return;

            List<FileInfo> logFiles =
                new DirectoryInfo(LogDir)
                .GetFiles("*.log")
                .OrderBy(o => o.LastWriteTime)
                .ToList();


            // The 100 newest logs are never touched; of the older ones, only files more than a day
            // old are deleted. With 130 logs, the 30 oldest are candidates.
            for (int x = 0; x < logFiles.Count - 100; x++)
            {
                try
                {
                    if (logFiles[x].LastWriteTime < DateTime.Now.AddDays(-1))
                    {
                        logFiles[x].Delete();
                    }
                }
                catch (Exception ex)
                {
                    // Error calls LogInsert, so a failed delete is logged as well as shown on the
                    // console.
                    Error(ex.Message);
                }

            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// LogConsole and consoleColor are never used; this method writes only to the log file.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void LogInsert(string l, bool LogConsole = true, System.ConsoleColor? consoleColor = null)
    {
        try
        {
            if (!log) return;
            if (String.IsNullOrWhiteSpace(LogDir)) return;
            if (!Directory.Exists(LogDir))
            {
                Directory.CreateDirectory(LogDir);
                if (!Directory.Exists(LogDir))
                {
                    // If the folder still cannot be created, logging is switched off for the rest
                    // of the process instead of failing on every line.
                    log = false;
                    return;
                }
            }
        }
        catch (Exception)
        {
            log = false;
            return;
        }

        try
        {
            string logf = Path.Combine(LogDir, LogName);

            // Without the Exists check, the first write would create the file and every later
            // write would append to it.
            FileMode filemode = FileMode.Create;
            if (File.Exists(logf))
            {
                filemode = FileMode.Append;
            }

            using (FileStream logfileStream = new FileStream(logf, filemode, FileAccess.Write))
            {
                using (StreamWriter logfileWriter = new StreamWriter(logfileStream, Encoding.UTF8))
                {
                    logfileWriter.WriteLine(l);
                    logfileWriter.Close();
                }
            }
        }
        catch (Exception ex)
        {
            Line("StreamWriter Fehler", ConsoleColor.White, ConsoleColor.Red);
            Line(ex.Message);
            // After a single write failure, logging stays off for the rest of the run, so later
            // lines are shown on the console only.
            log = false;
        }
    }
}
