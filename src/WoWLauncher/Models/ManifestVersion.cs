namespace WoWLauncher.Models;

public class ManifestVersion
{
    /// <summary>
    /// With fewer than three parts, every field stays 0. Parts beyond the third are ignored, and
    /// non-numeric parts throw FormatException.
    /// </summary>
    public ManifestVersion(string[] versionString)
    {
        if (versionString != null && versionString.Length >= 3)
        {
            Major = int.Parse(versionString[0]);
            Minor = int.Parse(versionString[1]);
            Patch = int.Parse(versionString[2]);
        }
    }

    public int Major { get; set; }
    public int Minor { get; set; }
    public int Patch { get; set; }
}
