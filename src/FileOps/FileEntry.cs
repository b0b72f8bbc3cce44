/*
 * Wraps a scanned file with the one timestamp that Cleaner sorts and filters by, chosen at
 * construction from the configured TimeType.
 */
namespace RonDel_25.FileOps;

internal class FileEntry
{
    public readonly FileInfo SourceFile;
    public DateTime Time;

    public FileEntry(FileInfo fi)
    {
        SourceFile = fi;
        // Today and any unlisted value fall through to the last access time.
        switch (Program.Settings.TimeType)
        {
            case TimeTypeEnum.All:
                Time = AllTime;
                break;
            case TimeTypeEnum.Write:
                Time = SourceFile.LastWriteTime;
                break;
            case TimeTypeEnum.Create:
                Time = SourceFile.CreationTime;
                break;
            case TimeTypeEnum.Access:
                Time = SourceFile.LastAccessTime;
                break;
            default:
                Time = SourceFile.LastAccessTime;
                break;
        }
    }

    public string FilePath => SourceFile.FullName;

    /// <summary>
    /// Returns the newest of access, creation and write time, so a recent read alone makes an old
    /// file count as recent.
    /// </summary>
    public DateTime AllTime
    {
        get
        {
            var time = SourceFile.LastAccessTime;
            if (time < SourceFile.CreationTime)
                time = SourceFile.CreationTime;
            if (time < SourceFile.LastWriteTime)
                time = SourceFile.LastWriteTime;

            return time;
        }
    }

    /// <summary>
    /// The comparison is inclusive: a Time exactly equal to MaxTime still qualifies.
    /// </summary>
    public bool MatchesTimeFilter => Time <= Program.Settings.MaxTime; // Deadline when to clean files
}
