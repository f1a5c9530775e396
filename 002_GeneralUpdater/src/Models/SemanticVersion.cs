namespace GeneralUpdater.Models;

/// <summary>
/// Verze aplikace major.minor.patch; v JSON jako {"major":1,"minor":0,"patch":0}.
/// </summary>
public record SemanticVersion(int major, int minor, int patch)
{
    /// <summary>
    /// Čte "1.2.3" i verzi souboru "1.2.3.4" (čtvrtá část se nepoužije).
    /// </summary>
    public static SemanticVersion Parse(string version)
    {
        string[] parts = version.Split('.');
        return new SemanticVersion(int.Parse(parts[0]),
            parts.Length > 1 ? int.Parse(parts[1]) : 0,
            parts.Length > 2 ? int.Parse(parts[2]) : 0);
    }

    public static bool operator >(SemanticVersion left, SemanticVersion right) => Compare(left, right) > 0;

    public static bool operator <(SemanticVersion left, SemanticVersion right) => Compare(left, right) < 0;

    private static int Compare(SemanticVersion left, SemanticVersion right)
        => (left.major, left.minor, left.patch).CompareTo((right.major, right.minor, right.patch));
}
