/*
 * Prints the German command-line usage text to the console, with the log folder path taken from
 * Write.LogDir, and then asks whether to show worked examples. The answer is one key read with
 * Console.ReadKey. The examples follow only for y, Y, j or J; any other key prints a short reply
 * and returns. Neither text goes to the log file, since both are written with Console.WriteLine
 * directly.
 */
using System;
using RonDel_25.Output;

namespace RonDel_25
{
    /// <summary>
    /// Hilfe für alle Arten von Verwirrung
    /// </summary>
    internal class Help
    {
        /// <summary>
        /// Show is static and keeps no state. Console.ReadKey waits for a key, so Show does not
        /// return until the user answers the prompt.
        /// </summary>
        public static void Show()
        {
            // The verbatim string keeps its line breaks and indentation exactly as typed, so the
            // screen layout matches the source. Only Write.LogDir is spliced in at run time.
            Console.WriteLine(@"

SYNTAX: Rondel Ordner-Pfad [File-Maske] [Zeitfilter] [Restmenge] ... [Options]
_______________________________________________________________________________
PFADE und Dateien
    Ordner-Pfad  (erste Pflichtangabe)         
        Startverzeichnis der Bereinigung

    File Maske   Default=*.*        
        Auswahl der zu bearbeitenden Dateien (mehrere Angaben nach Pfad)
        Es können Mehrere Masken angegeben werden

    -xf [EXCLUDE FILES]       
        Ausschluss von Dateien durch eine oder mehrere Wildcard Maske 
        (Bsp: *sicher*.txt)
______________________________________________________________________________
DATEI-ZEIT Filter
Das Programm arbeitet immer vom ältestem zum neuesten File.
Man kann ein Mindestalter angeben, oder den Rest der neuesten Dateien

    DATEIDATUM 
    -create [n]  = Erstellungdatum (auf akt. Datenträger *)   
    -write  [n]  = Letzte Änderung           
    -access [n]  = letzter Zugriff
    -all    [n]  = das aktuellste der obigen drei.
        Mindestalter in Tagen, das erfüllt sein muss, damit die Datei 
        vewrarbeitet wird. 
        * Hier kann es sich auch um das Datum handeln, an dem die Datei 
          kopiert wurde.

    -rest [n]  Default=0
        Anzahl der verbleibenden Dateien, die nicht gelöscht/gezippt werden
        und erhalten bleiben. (auch wenn sie alt sind)
______________________________________________________________________________
UNTERVERZEICHNISSE

    -s  [SUBDIRECTORIES]    
        Mit Unterverzeichnissen scannen und verarbeiten

    -xd [EXCLUDE DIRERCTORIES]    
        Ausschluss von Unterverzeichnissen durch eine oder mehrere Wildcard 
        Maske (Bsp: *sicher* *config*)

    -id [INCLUDE DIRERCTORIES]
        Beachte auch die Verzeichnis Zeit
        D.h. Neue Verzeichnisse (nach Time-Filter) werden nicht gescannt 
        oder Verarbeitet.

    -rd [REMOVE DIRERCTORIES]
        Entferne leere Verzeichnisse (entspr Filter)
______________________________________________________________________________
ZIP-Verarbeitung anstelle von Löschen
    -z [t/m/j] [n] [create/access/write/today]
        
        DEFAULT = -z m 12 write
        Zippt Dateien, anstatt sie zu löschen
        und löscht diese, so dass [n] neueste übrig bleiben.
        
        Beispiel: -z m 12 write
        Zippt in Monats-Dateien 
        und löscht nach 12 Monaten die zips
        Jede datei kommt in ein Zip nach ihrem Änderungs-
        Datum => 2024-12.rd.zip
______________________________________________________________________________
SONSTIGES
    -v  
        Verbose: Erweiterte Log-Ausgabe


Protokolle/Logs findet man in '" + Write.LogDir + @"'
");
            // Restores the default colors and ends the current line before the prompt is written.
            Console.ResetColor();
            Console.WriteLine();

            // Write.Line resets the colors, switches to white and starts a new line only if the
            // cursor is not at column 0. The leading \r\n of the text is dropped, because Line
            // splits on line breaks and removes empty entries. The trailing newline makes the
            // echoed key appear on the next line.
            Write.Line("\r\nBeispiele gefällig? (Y/N):", ConsoleColor.White, null, true, true);
            ConsoleKeyInfo keyInfo = Console.ReadKey();
            // Consent is accepted as English y or German j, in either case. Enter, Escape or any
            // other key counts as no.
            if (keyInfo.KeyChar != 'y' && keyInfo.KeyChar != 'Y' && keyInfo.KeyChar != 'j' && keyInfo.KeyChar != 'J')
            {
                Write.Line("... dann eben nicht.");
                return;
            }

            // Printed only after consent. Like the syntax text, it goes straight to the console
            // and is not logged.
            Console.WriteLine(@"
______________________________________________________________________________
Beispiele
______________________________________________________________________________

RonDel %TEMP% -a 7 -s -rd
    Löscht alle Dateien i, User-Temp nach 7 Tagen
    Auch in Unterverzeichnissen (egal wie alt diese sind)
    und entfernt leere Ordner

RonDel %TEMP% -a 7 -s -rd -id
    Wie oben, aber nur in Unterordnern die auch mind. 7 Tage alt sind.

RonDel %TEMP% -a 7 -s -rd -id -z m 12
    Wie oben, aber anstatt zu löschen, werden ZIPs erstellt.
    m  = Monatszips nach Änderungsdatum
    12 = es bleiben nur die letzten 12 aktualisierten. Ältere werden dann
         gelöscht

RonDel %TEMP% -a 7 -s -rd -id -z d 30 c
    Wie oben aber es werden 30 Tages-zips erstellt.
    c  = die Benennugg der Zips ist entsprechend dem Erstellungs-Datum 
         (Erstellung auf dem Datenträger, nicht absolut)

RonDel %TEMP% -a 7 -s -rd -xd *backup* -xf *.mp4 *.zip
    Wie das erste, aber wir schliessen folgendes aus
    -xd = Alle Verzeichnisse die *.backup* heissen und deren Inhalt
    -xf = alle mp4 Dateien UND Alle Zips


");
        }
    }
}
