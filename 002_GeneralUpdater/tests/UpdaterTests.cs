using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using GeneralUpdater.Models;
using GeneralUpdater.ViewModels;
using GeneralUpdater.Views;
using Xunit;

namespace GeneralUpdater.Tests;

public class UpdaterTests
{
    private static async Task<MainWindowViewModel> Checked()
    {
        var vm = new MainWindowViewModel();
        for (int i = 0; i < 300 && vm.InstallMessage == "Nečinný.."; i++)
        {
            await Task.Delay(100);
        }
        return vm;
    }

    private static string EmptyPackage() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

    [AvaloniaFact]
    public async Task Window_shows_both_versions_and_offers_the_update_only_when_the_server_is_newer()
    {
        TestApp.InstallMaker();
        using (await TestApp.StartServer("1.1.0", EmptyPackage()))
        {
            var vm = await Checked();
            var window = new MainWindow { DataContext = vm };
            window.Show();

            Assert.Equal("Je dostupná nová verze aplikace...", vm.InstallMessage);
            Assert.Equal(new SemanticVersion(1, 0, 0), vm.CurrentVersion);
            Assert.Equal(new SemanticVersion(1, 1, 0), vm.NewVersion);
            var runs = window.GetVisualDescendants().OfType<TextBlock>().SelectMany(t => t.Inlines!.OfType<Run>()).Select(r => r.Text).ToList();
            Assert.Contains("1.0.0", runs);
            Assert.Contains("1.1.0", runs);
            Assert.Contains("CZMaker", runs);
            var buttons = window.GetVisualDescendants().OfType<Button>().ToList();
            Assert.True(buttons.Single(b => (string?)b.Content == "Aktualizovat Aplikaci").IsVisible);
            Assert.Same(vm.ExitApplicationCommand, buttons.Single(b => (string?)b.Content == "Odejít").Command);
        }

        using (await TestApp.StartServer("1.0.0", EmptyPackage()))
        {
            var vm = await Checked();

            Assert.Equal("Žádná nová verze aplikace není k dispozici...", vm.InstallMessage);
            Assert.False(vm.IsInstallButtonVisible);
        }
    }

    [AvaloniaFact]
    public async Task Without_the_maker_the_window_says_so_and_offers_nothing()
    {
        File.Delete(TestApp.Maker);

        var vm = await Checked();

        Assert.Equal("Není možné najít soubor s informacemi o verzi aplikace a proto není aktualizace MOŽNÁ", vm.InstallMessage);
        Assert.False(vm.IsInstallButtonVisible);
    }

    [AvaloniaFact]
    public async Task Without_the_server_the_window_shows_the_error_and_offers_nothing()
    {
        TestApp.InstallMaker();

        var vm = await Checked();

        Assert.Contains($"127.0.0.1:{TestApp.Port}", vm.InstallMessage);
        Assert.False(vm.IsInstallButtonVisible);
    }

    [AvaloniaFact]
    public async Task Update_downloads_and_unpacks_the_package_writes_the_version_and_starts_the_maker()
    {
        TestApp.InstallMaker();
        string package = EmptyPackage();
        File.WriteAllText(Path.Combine(package, "novy.txt"), "1.1.0");
        string script = Path.Combine(package, "CZMaker.exe");
        File.WriteAllText(script, "#!/bin/sh\ntouch \"$(dirname \"$0\")/spusteno.txt\"\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        string started = Path.Combine(TestApp.Folder, "spusteno.txt");
        File.Delete(started);

        using (await TestApp.StartServer("1.1.0", package))
        {
            var vm = await Checked();
            await vm.DoUpdateCommand.ExecuteAsync(null);

            Assert.Equal(100, vm.ProgressPercent);
            Assert.Equal("1.1.0", File.ReadAllText(Path.Combine(TestApp.Folder, "novy.txt")));
            Assert.Equal(File.ReadAllText(script), File.ReadAllText(TestApp.Maker));
            Assert.Equal(new SemanticVersion(1, 1, 0), JsonSerializer.Deserialize<SemanticVersion>(File.ReadAllText(Path.Combine(TestApp.Folder, "version.json"))));
            for (int i = 0; i < 50 && !File.Exists(started); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(File.Exists(started));
        }
    }

    [Fact]
    public void File_versions_parse_and_compare_by_major_minor_and_patch()
    {
        var version = SemanticVersion.Parse("1.10.2.7");

        Assert.Equal(new SemanticVersion(1, 10, 2), version);
        Assert.True(version > new SemanticVersion(1, 9, 30));
        Assert.True(version < new SemanticVersion(2, 0, 0));
        Assert.False(version > new SemanticVersion(1, 10, 2));
        Assert.False(version < new SemanticVersion(1, 10, 2));
    }

    [Fact]
    public void Version_json_round_trips()
    {
        string json = JsonSerializer.Serialize(new SemanticVersion(1, 2, 3));

        Assert.Equal("{\"major\":1,\"minor\":2,\"patch\":3}", json);
        Assert.Equal(new SemanticVersion(1, 2, 3), JsonSerializer.Deserialize<SemanticVersion>(json));
    }
}
