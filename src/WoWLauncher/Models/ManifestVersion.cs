/*
 * Turns a version string that has already been split on dots into numeric Major, Minor and Patch
 * values.
 */
namespace WoWLauncher.Models;

public class ManifestVersion
{
    public ManifestVersion(string[] versionParts)
    {
        // If versionParts is null or has fewer than three parts, all three values stay 0.
        if (versionParts != null && versionParts.Length >= 3)
        {
            Major = int.Parse(versionParts[0]);
            Minor = int.Parse(versionParts[1]);
            Patch = int.Parse(versionParts[2]);
        }
    }

    public int Major { get; set; }
    public int Minor { get; set; }
    public int Patch { get; set; }
}
