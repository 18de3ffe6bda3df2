/*
 * Manages the local manifest.json and the files it lists, all through the shared static
 * MainPage.FileManifest. Incoming manifest JSON is compared with the manifest on disk to decide
 * whether its launcher_version is newer. Loading the disk manifest also sets the main page's
 * launch and repair buttons from MainPage.UpdateAvailable and AppSettings.ClientDownloaded. HD
 * files listed in the loaded manifest can be deleted from the Data folder, after which the
 * manifest is reloaded to refresh the buttons. File hashes are returned as lowercase hex SHA-256.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using WoWLauncher.Models;

namespace WoWLauncher.Utilities;

public class FileUtility
{
    /// <summary>
    /// Returns true when contentString parses as a manifest and either no local manifest loads or
    /// the new launcher_version is higher. JSON null, an equal or lower version, or any exception
    /// (bad JSON, a missing required property, a non-numeric version part) gives false.
    /// </summary>
    public static async Task<bool> NewManifestVersion(string contentString)
    {
        try
        {
            var newFileManifest = JsonSerializer.Deserialize<FileManifest>(contentString);

            if (newFileManifest == null)
            {
                return false;
            }
            else
            {
                // Reloads the on-disk manifest so the comparison uses the current file, which also
                // refreshes the button state.
                await LoadExistingFileManifest();
                if (MainPage.FileManifest == null)
                {
                    return true;
                }
                else
                {
                    if (MainPage.FileManifest.IsVersionHigher(newFileManifest.launcher_version))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        catch
        {
            Console.WriteLine("New file manifest is not a valid JSON");
            return false;
        }
    }

    /// <summary>
    /// Reads manifest.json under DirectoryUtility.ZensaFenDDirectory() into MainPage.FileManifest
    /// and updates the buttons. It returns true in every case, so callers see the outcome only
    /// through FileManifest and the UI.
    /// </summary>
    public static async Task<bool> LoadExistingFileManifest()
    {
        string filePath = DirectoryUtility.ZensaFenDDirectory() + "\\manifest.json";

        if (File.Exists(filePath))
        {
            // FileShare.ReadWrite lets the read succeed even if another handle has the file open
            // for writing.
            try
            {
                using FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                MainPage.FileManifest = await JsonSerializer.DeserializeAsync<FileManifest>(stream);

                // When an update is pending and the client is downloaded, neither branch runs and
                // the buttons keep their current state.
                if (!MainPage.UpdateAvailable && AppSettings.ClientDownloaded)
                {
                    MainPage.MainPageObject?.UpdateLaunchButtonText("Play");
                    MainPage.MainPageObject?.EnableRepairButton();
                }
                else if (!AppSettings.ClientDownloaded)
                {
                    MainPage.MainPageObject?.UpdateLaunchButtonText("Download");
                    MainPage.MainPageObject?.DisableRepairButton();
                }

            }
            catch
            {
                // A corrupt or unreadable manifest is treated like a missing one: FileManifest is
                // cleared and the page falls back to Download.
                Console.WriteLine("Failed to read manifest file");
                MainPage.FileManifest = null;
                MainPage.MainPageObject?.UpdateLaunchButtonText("Download");
                MainPage.MainPageObject?.DisableRepairButton();
            }
        }
        else
        {
            MainPage.MainPageObject?.UpdateLaunchButtonText("Download");
            MainPage.MainPageObject?.DisableRepairButton();
        }

        return true;
    }

    /// <summary>
    /// Deletes each listed HD file that exists under Data, shows the count in an alert, then
    /// reloads the manifest. It returns at once when no manifest or hd_files list is loaded.
    /// </summary>
    public static async void RemoveHDFiles()
    {
        if (MainPage.FileManifest?.hd_files == null)
        {
            return;
        }

        MainPage.MainPageObject?.UpdateLaunchButtonText("Removing HD Files...");

        int filesRemoved = 0;

        foreach (ApplicationFile hdFile in MainPage.FileManifest.hd_files)
        {
            try
            {
                (string PatchDirectory, string PatchString) = DirectoryUtility.ConvertFilePath(hdFile.path);
                // Both paths are resolved with GetFullPath so the prefix check compares real
                // locations. For example, an entry resolving through "..\\" to a file beside Data
                // fails the check and is skipped.
                string dataDirectory = Path.GetFullPath(DirectoryUtility.ZensaFenDDirectory() + "\\Data\\");
                string path = Path.GetFullPath(dataDirectory + PatchString);

                if (!path.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine($"Skipped HD file outside data folder: {PatchString}");
                    continue;
                }

                // Files that are already absent are not counted, so the alert reports only actual
                // deletions.
                if (File.Exists(path))
                {
                    File.Delete(path);
                    filesRemoved++;
                    Console.WriteLine($"Removed HD file: {PatchString}");
                }
            }
            catch (Exception ex)
            {
                // A failure on one entry is logged, and the loop continues with the remaining
                // files.
                Console.WriteLine($"Failed to remove HD file: {ex.Message}");
            }
        }

        // The alert is marshalled to the main thread so it works whichever thread runs this
        // method.
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Application.Current?.MainPage?.DisplayAlert("HD Files Removed", 
                $"Successfully removed {filesRemoved} HD texture files.", "OK");
        });

        // Reload manifest to update state
        await LoadExistingFileManifest();
    }

    /// <summary>
    /// Hashes the whole file and returns 64 lowercase hex characters, two per byte through the "x2"
    /// format. A missing file makes File.OpenRead throw.
    /// </summary>
    public static async Task<string> ComputeFileHash(string filePath)
    {
        using var sha256 = SHA256.Create();
        using var stream = File.OpenRead(filePath);
        
        var hashBytes = sha256.ComputeHash(stream);
        var hashString = new StringBuilder();
        
        foreach (var b in hashBytes)
        {
            hashString.Append(b.ToString("x2"));
        }
        
        return hashString.ToString();
    }
}
