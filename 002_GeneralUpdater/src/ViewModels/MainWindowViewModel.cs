/*
 * Drives the updater window. At construction it fetches the published version JSON, compares it
 * with the target executable's file version and reports the result. The install command then
 * downloads a platform-specific zip with progress, extracts it over the application directory,
 * records the new version, relaunches the target executable and shuts down. The static
 * CURRENT_TYPE selects which product's URLs and executable name the instance fields use. Every
 * status shown to the user goes through InstallMessage, and IsInstallButtonVisible reflects
 * whether installing is offered.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GeneralUpdater.Enums;
using GeneralUpdater.Models;

namespace GeneralUpdater.ViewModels;

public partial class MainWindowViewModel : ViewModelBase
{

    [ObservableProperty]
    private double _ProgressPercent;
    
    /// <summary>
    /// Streams the body to disk in 8 KB chunks instead of buffering it whole, and updates
    /// ProgressPercent after each chunk when Content-Length is known. Any exception, including a
    /// non-success status from EnsureSuccessStatusCode, becomes (false, message) instead of
    /// propagating.
    /// </summary>
    private async Task<(bool success, string message)> DownloadFileWithProgress(string url, string destinationFilePath)
    {
        try
        {
            using var client = new HttpClient();

            // Posíláme GET požadavek a očekáváme ResponseHeadersRead, abychom mohli číst soubor postupně.
            using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode(); // Zajistí, že odpověď je úspěšná.

            // Získáme celkovou velikost souboru.
            long totalBytes       = response.Content.Headers.ContentLength ?? -1;
            long receivedBytes    = 0;


            // Otevření streamu pro postupné načítání souboru.
            await using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // FileMode.Create truncates an existing file, and FileShare.None keeps other
                // processes from opening it during the write.
                await using (var fileStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] buffer = new byte[8192]; // Velikost bufferu pro čtení
                    int    bytesRead;

                    while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, bytesRead);
                        receivedBytes += bytesRead;
                        
                        // Pokud známe celkovou velikost, vypočítáme procentuální postup.
                        if (totalBytes != -1)
                        {
                            
                            // Example: 40960 of 81920 bytes gives 50.0. Without Content-Length
                            // this is skipped and the value stays where it was.
                            double progressPercentage = ((double)receivedBytes / totalBytes) * 100;

                            // Zaokrouhlení na jedno desetinné místo
                            ProgressPercent = Math.Round(progressPercentage, 1);
                        }
                    }
                }
            }

            return (true, "Soubor byl v pořádku stáhnutý.");
        }
        catch (Exception ex)
        {
            return (false, ex.Message);
        }
    }

    [ObservableProperty]
    private SemanticVersion _NewVersion = new SemanticVersion(0, 0, 0);

    [ObservableProperty]
    private SemanticVersion _CurrentVersion = new SemanticVersion(0, 0, 0);

    [ObservableProperty]
    private string _InstallMessage = "Nečinný..";

    [ObservableProperty]
    private bool _IsInstallButtonVisible = true;

    /// <summary>
    /// While this is true, Versions takes the installed version from the executable's file version
    /// metadata rather than from version.json.
    /// </summary>
    private readonly bool ReadVersionFromAssembly       = true;
    private readonly  string versionFile                 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.json");

    [ObservableProperty]private string _ApplicationName = CURRENT_TYPE.ToString();
    
    /// <summary>
    /// Základní adresa aktualizačního serveru; proměnná prostředí GENERALUPDATER_SERVER ji může změnit.
    /// </summary>
    private static readonly string UpdateServer = Environment.GetEnvironmentVariable("GENERALUPDATER_SERVER") ?? "https://updates.example";

    /// <summary>
    /// Both URLs are chosen per product when the instance is built. DoUpdate replaces _updateUrl
    /// with the Linux archive when running on Linux, which is why that field is not readonly.
    /// </summary>
    private readonly string versionInfoUrl    = CURRENT_TYPE == InstallTypeWho.Manager
        ? UpdateServer + "/manager/version.json"
        : UpdateServer + "/czmaker/version.json";

    private string _updateUrl           = CURRENT_TYPE == InstallTypeWho.Manager
        ? UpdateServer + "/manager/ManagerUpdateWindows.zip"
        : UpdateServer + "/czmaker/CzMakerUpdateWindows.zip";

    private readonly string localPathUpdate =  Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.zip"); 
    /// <summary>
    /// This executable supplies the current version and is the program relaunched after updating.
    /// </summary>
    private readonly string managerPath     = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,  CURRENT_TYPE == InstallTypeWho.Manager ? "CZManagerV3.exe" : "CZMaker.exe");


    public MainWindowViewModel()
    {
        // Versions runs on the thread pool so construction does not wait on the network. The
        // continuation fires only when it throws, for example on an HTTP error status. It then
        // shows the first inner exception's message and hides the install button.
        Task.Run(Versions).ContinueWith(t =>
        {
            InstallMessage = t.Exception!.InnerException!.Message;
            IsInstallButtonVisible = false;
        }, TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// Returns null when the file is missing, or when reading or parsing its version throws; in the
    /// second case the exception message is also shown.
    /// </summary>
    private SemanticVersion? GetFileVersionFromExternalAssembly(string assemblyPath)
    {
        try
        {
            if (File.Exists(assemblyPath))
            {
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                return SemanticVersion.Parse(fileVersionInfo.FileVersion?.ToString());
            }
            else
            {
                return null;
            }
        }
        catch (Exception e)
        {
            InstallMessage = e.Message;

            return null;
        }
    }

    /// <summary>
    /// Both NewVersion and CurrentVersion must be set before the final comparison. Any step that
    /// hides the button sends that comparison to the no-update branch, which then replaces the
    /// earlier message.
    /// </summary>
    private async Task Versions()
    {
        // Without the target executable nothing can be versioned or relaunched. The message stays
        // visible for five seconds, and then the application closes.
        if (!File.Exists(managerPath))
        {
            InstallMessage       = "Není možné najít soubor s informacemi o verzi aplikace a proto není aktualizace MOŽNÁ";
            IsInstallButtonVisible = false;
            await Task.Delay(5000);
            ExitApplication();
            return;
        }
        
        using var    client      = new HttpClient();
        
        using HttpResponseMessage response = await client.GetAsync(versionInfoUrl);
        response.EnsureSuccessStatusCode();
        string versionJson = await response.Content.ReadAsStringAsync();

        if (!string.IsNullOrEmpty(versionJson))
        {
            // An empty body, or JSON null, leaves NewVersion at 0.0.0.
            NewVersion = JsonSerializer.Deserialize<SemanticVersion>(versionJson) ?? new SemanticVersion(0, 0, 0);
        }

        if (ReadVersionFromAssembly)
        {
            var ver = GetFileVersionFromExternalAssembly(managerPath);
            if (ver != null)
            {
                CurrentVersion = ver;
            }
            else
            {
                IsInstallButtonVisible = false;
                InstallMessage =
                   "Není možné najít soubor s informacemi o verzi aplikace a proto není aktualizace MOŽNÁ";
            }

        }
        else
        {
            if (File.Exists(versionFile))
            {
                string localVersionData = File.ReadAllText(versionFile);
                CurrentVersion = JsonSerializer.Deserialize<SemanticVersion>(localVersionData);
            }
        }
        
        // Offers installing only when the server version compares greater and no earlier step has
        // hidden the button.
        if (NewVersion > CurrentVersion & IsInstallButtonVisible)
        {
            InstallMessage = "Je dostupná nová verze aplikace...";
        }
        else
        {
            InstallMessage = "Žádná nová verze aplikace není k dispozici...";
            IsInstallButtonVisible = false;
        }
        
    }
    
    [RelayCommand]
    private void ExitApplication()
    {
        // Shutdown happens only under a classic desktop lifetime; in any other case the call does
        // nothing.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
        {
            lifetime.Shutdown();
        }
    }

    /// <summary>
    /// Launches the executable directly without the shell. Disposing the Process object releases
    /// only the handle, and the started program keeps running.
    /// </summary>
    private void StartProcess()
    {
        using (var process = new Process())
        {
            process.StartInfo.FileName = managerPath;
            process.StartInfo.UseShellExecute = false;
            process.Start();
        }
    }
    
    [RelayCommand]
    private async Task DoUpdate()
    {
        // Only Linux switches to the Linux archive; every other platform keeps the Windows URL set
        // at construction.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
           _updateUrl = CURRENT_TYPE == InstallTypeWho.Manager
                ? UpdateServer + "/manager/ManagerUpdateLinux.zip"
                : UpdateServer + "/czmaker/CzMakerUpdateLinux.zip";
        }

        // The comparison is checked again here, so the command only shows a message when there is
        // nothing newer.
        if (NewVersion > CurrentVersion)
        {
            // Removes any update.zip left over from an earlier run before downloading a fresh one.
            if (File.Exists(localPathUpdate))
                File.Delete(localPathUpdate);
            var r =await DownloadFileWithProgress(_updateUrl, localPathUpdate);
     
            InstallMessage = r.message;
            // On failure the error text stays visible, and nothing is extracted or launched.
            if (!r.success)
                return;
            await Task.Delay(1000);
            InstallMessage = "Aktualizace byla úspěšně stažena.";
            if (File.Exists(localPathUpdate))
            {
                // The overwrite flag replaces files already in the application directory with the
                // archive's copies.
                ZipFile.ExtractToDirectory(localPathUpdate,  AppDomain.CurrentDomain.BaseDirectory, true);
            }
            // The new version is written only after extraction. The updated executable is then
            // started before the updater shuts itself down.
            File.WriteAllText(versionFile, JsonSerializer.Serialize(NewVersion));
            StartProcess();
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                lifetime.Shutdown();
            }
        }
        else
        {
            InstallMessage = "Aplikace je aktuální. Žádná aktualizace není potřeba.";
        }
    }

    /// <summary>
    /// Because it is static, it is initialized before any instance field initializer reads it, even
    /// though it is declared last.
    /// </summary>
    private static InstallTypeWho CURRENT_TYPE = InstallTypeWho.CZMaker;
}
