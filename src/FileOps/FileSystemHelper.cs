/*
 * Creates directory chains and performs case-insensitive, whole-name wildcard matching with '*'
 * and '?'.
 */
using System.Text.RegularExpressions;

namespace RonDel_25.FileOps;

internal class FileSystemHelper
{
    /// <summary>
    /// Creates missing parents first by recursing on the parent path. An empty parent, as for a
    /// single relative name, counts as existing; a null path or any exception yields false.
    /// </summary>
    public static bool CreateDirectory(string path)
    {
        if (path == null) return false;
        if (path == "") return true;
        try
        {
            // Create directory if not exist
            if (Directory.Exists(path)) return true;

            if (CreateDirectory(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(path);
                return Directory.Exists(path);
            }

            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// For example, '*.log' becomes '^.*\.log$', which matches 'A.LOG' but not 'a.log.bak'.
    /// </summary>
    public static bool MatchesWildcard(string input, string pattern)
    {
        // Escape special characters, then replace escaped '*' and '?' with regex equivalents
        var regexPattern =
            "^" + Regex.Escape(pattern)
                .Replace("\\*", ".*")
                .Replace("\\?", ".") + "$";
        return Regex.IsMatch(input, regexPattern, RegexOptions.IgnoreCase);
    }

    // Check if input matches any of the given patterns.
    public static bool MatchesAnyWildcard(string input, IEnumerable<string> patterns)
    {
        // A null list matches nothing, so no exclusion applies.
        if (patterns == null)
            return false;
        foreach (var pattern in patterns)
            if (MatchesWildcard(input, pattern))
                return true;
        return false;
    }
}
