/*
 * Turns a command-line string array into the settings of one run. The constructor wraps the array
 * in Args and reads, in turn, the folder path and masks, the exclusion masks, one time filter, the
 * switches and the positional values of -z. Each problem goes into a local list that is joined
 * into Errors at the end. Fields whose branch does not run keep their initial values.
 */
using RonDel_25.FileOps;

namespace RonDel_25;

/// <summary>
/// Liest die Kommandozeile über Args in die Einstellungen eines Laufs (Bedeutung siehe Help).
/// Werte vor der ersten Option: Ordner-Pfad, danach File-Masken.
/// </summary>
internal class ScanParameters
{
    public bool ShowHelp;
    public string Errors = "";
    public bool HasErrors => Errors.Length > 0;

    public string BaseDir = "";
    /// <summary>
    /// Replaced only when more than one positional value is given.
    /// </summary>
    public List<string> FileMasks = new() { "*.*" };
    public List<string> FileExclusionMasks;
    public List<string> DirectoryExclusionMasks;

    public TimeTypeEnum TimeType = TimeTypeEnum.Write;
    public DateTime MaxTime = DateTime.Now;
    public int LeaveRest;

    public bool WithSubdirectories;
    public bool UseDirectoryTime;
    public bool DeleteEmptyDirectories;
    public bool Verbose;

    public bool ZipEnabled;
    public ZipQueue.ZipTimeSpanEnum ZipTimeSpan = ZipQueue.ZipTimeSpanEnum.Month;
    public int ZipMaxCount = 12;
    public TimeTypeEnum ZipTimeType = TimeTypeEnum.Write;

    static readonly Dictionary<string, ZipQueue.ZipTimeSpanEnum> ZipSpans = new()
    {
        { "t", ZipQueue.ZipTimeSpanEnum.Day }, { "d", ZipQueue.ZipTimeSpanEnum.Day },
        { "m", ZipQueue.ZipTimeSpanEnum.Month },
        { "j", ZipQueue.ZipTimeSpanEnum.Year }, { "y", ZipQueue.ZipTimeSpanEnum.Year }
    };

    /// <summary>
    /// Here "t" means Today, but in ZipSpans it means Day. The span slot is tried first, so "-z t"
    /// sets the span to Day, while "-z m t" sets Today as the time type.
    /// </summary>
    static readonly Dictionary<string, TimeTypeEnum> ZipTimes = new()
    {
        { "create", TimeTypeEnum.Create }, { "c", TimeTypeEnum.Create },
        { "access", TimeTypeEnum.Access }, { "a", TimeTypeEnum.Access },
        { "write", TimeTypeEnum.Write }, { "w", TimeTypeEnum.Write },
        { "today", TimeTypeEnum.Today }, { "t", TimeTypeEnum.Today },
        { "all", TimeTypeEnum.All }
    };

    public ScanParameters(string[] args)
    {
        var a = new Args(args);
        var errors = new List<string>();

        ShowHelp = a.IsSet("?", "h", "help");

        var values = a["0"];
        if (values.Count == 0)
            errors.Add("Kein Ordner-Pfad angegeben");
        else
            BaseDir = values[0];
        if (values.Count > 1)
            FileMasks = values.Skip(1).ToList();

        FileExclusionMasks = a["xf"];
        DirectoryExclusionMasks = a["xd"];

        // Zeitfilter: Mindestalter in Tagen
        foreach (var (option, type) in new[] { ("create", TimeTypeEnum.Create), ("write", TimeTypeEnum.Write),
                     ("access", TimeTypeEnum.Access), ("all", TimeTypeEnum.All), ("a", TimeTypeEnum.All) })
            if (a.IsSet(option))
            {
                TimeType = type;
                // The break keeps only the first set option in array order, so "-write 10 -create
                // 5" uses create. "-write 10" puts the cutoff ten days before now.
                MaxTime = DateTime.Now.AddDays(-a.GetFirstInt(option));
                break;
            }

        LeaveRest = a.GetFirstInt("rest");
        WithSubdirectories = a.IsSet("s");
        UseDirectoryTime = a.IsSet("id");
        DeleteEmptyDirectories = a.IsSet("rd");
        Verbose = a.IsSet("v");

        // -z [t/m/j] [n] [create/access/write/today], jeder Wert kann entfallen
        ZipEnabled = a.IsSet("z");
        var z = a["z"];
        var i = 0;
        // The slots are tried in the fixed order span, count, time type, and a slot is skipped if
        // the value does not fit it: "-z 6 c" keeps Month and sets the count to 6 and the time
        // type to Create.
        if (i < z.Count && ZipSpans.TryGetValue(z[i], out var span)) { ZipTimeSpan = span; i++; }
        if (i < z.Count && int.TryParse(z[i], out var count)) { ZipMaxCount = count; i++; }
        if (i < z.Count && ZipTimes.TryGetValue(z[i], out var zipTime)) { ZipTimeType = zipTime; i++; }
        // Leftovers become errors: "q" fits no slot, and "-z write m" takes write as the time type
        // and reports m.
        for (; i < z.Count; i++)
            errors.Add("-z: unbekannter Wert '" + z[i] + "'");

        // With no messages the join gives "", so HasErrors is false.
        Errors = string.Join("\r\n", errors);
    }
}
