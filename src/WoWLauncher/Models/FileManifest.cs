/*
 * Holds the deserialized launcher manifest: the launcher version string, the manifest revision,
 * the main file list and an optional HD file list. It also compares another version string against
 * launcher_version.
 */
using System.Collections.Generic;

namespace WoWLauncher.Models;

public class FileManifest
{
    public required string launcher_version { get; set; }
    public int manifest_version { get; set; } = 0;
    public required List<ApplicationFile> files { get; set; }
    public List<ApplicationFile>? hd_files { get; set; } = null;

    /// <summary>
    /// Returns true only when versionToCompare is newer, checking Major, then Minor, then Patch.
    /// For example, launcher 1.2.3 against 1.3.0 is true at Minor, and equal versions give false.
    /// Parts past the third are ignored, a string with fewer than three parts counts as 0.0.0, and
    /// non-numeric parts make int.Parse throw.
    /// </summary>
    public bool IsVersionHigher(string versionToCompare)
    {
        ManifestVersion applicationVersion = new ManifestVersion(launcher_version.Split("."));
        ManifestVersion compareVersion = new ManifestVersion(versionToCompare.Split("."));

        if (compareVersion.Major > applicationVersion.Major)
        {
            return true;
        }
        else if (compareVersion.Major == applicationVersion.Major && compareVersion.Minor > applicationVersion.Minor)
        {
            return true;
        }
        else if (compareVersion.Major == applicationVersion.Major && compareVersion.Minor == applicationVersion.Minor && compareVersion.Patch > applicationVersion.Patch)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
