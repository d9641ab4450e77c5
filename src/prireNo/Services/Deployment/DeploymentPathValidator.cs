using System.IO;

namespace prireNo.Services.Deployment;

public static class DeploymentPathValidator
{
    private static readonly string SyntheticBase = Path.GetFullPath(@"C:\__pelvaria_path_validation__\");

    public static bool IsSafeRelativePath(string userPath)
    {
        if (string.IsNullOrWhiteSpace(userPath))
        {
            return false;
        }

        if (Path.IsPathRooted(userPath))
        {
            return false;
        }

        string full;
        try
        {
            full = Path.GetFullPath(Path.Combine(SyntheticBase, userPath));
        }
        catch
        {
            return false;
        }

        return full.StartsWith(SyntheticBase, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the one-based line number of the first non-empty line whose path is missing or
    /// outside the package root, or null when every line is safe (or the string is empty).
    /// </summary>
    public static int? FindUnsafeSubstituteFilesLine(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var lines = value.ReplaceLineEndings().Split(Environment.NewLine);
        for (var i = 0; i < lines.Length; i++)
        {
            var line = lines[i].Trim();
            if (line.Length == 0)
            {
                continue;
            }

            if (!IsSafeRelativePath(line))
            {
                return i + 1;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the one-based line number of the first non-empty line that is not a valid
    /// "source => destination" pair whose both sides are safe relative paths, or null when
    /// every line is safe (or the string is empty).
    /// </summary>
    public static int? FindUnsafeAdditionalTransformLine(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var lines = value.ReplaceLineEndings().Split(Environment.NewLine);
        for (var i = 0; i < lines.Length; i++)
        {
            var line = lines[i].Trim();
            if (line.Length == 0)
            {
                continue;
            }

            var parts = line.Split("=>", 2, StringSplitOptions.TrimEntries);
            if (parts.Length != 2)
            {
                return i + 1;
            }

            if (!IsSafeRelativePath(parts[0]) || !IsSafeRelativePath(parts[1]))
            {
                return i + 1;
            }
        }

        return null;
    }
}
