using System;
using System.IO;

namespace WoWLauncher.Utilities;

public class DirectoryUtility
{
    public static string ZensaFenDDirectory()
    {
        return Path.Combine(AppContext.BaseDirectory, "ZensaFenD");
    }

    /// <summary>
    /// Turns a manifest path such as "enUS/patch-enUS-4.MPQ" into its folder part and the whole
    /// path, both with '\\' separators: ("enUS", "enUS\\patch-enUS-4.MPQ").
    /// </summary>
    public static (string PatchDirectory, string PatchString) ConvertFilePath(string path)
    {
        string patchString = path.Replace('/', '\\');
        int separator = patchString.LastIndexOf('\\');

        return (separator < 0 ? string.Empty : patchString.Substring(0, separator), patchString);
    }
}
