/*
 * One file entry of a manifest: its path, download URL, byte size (default 0) and SHA-256 string.
 */
namespace WoWLauncher.Models;

public class ApplicationFile
{
    public required string path { get; set; }
    public required string url { get; set; }
    public long size { get; set; } = 0;
    public required string sha256 { get; set; }
}
