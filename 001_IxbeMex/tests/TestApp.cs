using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: AvaloniaTestApplication(typeof(IxbeMex.Tests.TestApp))]

namespace IxbeMex.Tests
{
    /// <summary>
    /// Starts the program's own App headless, afresh for each test; its files (log, projects) go
    /// to a fresh folder and a recording xdg-open stands first on PATH.
    /// </summary>
    public static class TestApp
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "czmaker-tests-" + Guid.NewGuid().ToString("N"));

        public static string OpenedFile => Path.Combine(Root, "bin", "opened.txt");

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            string opener = Path.Combine(Root, "bin", "xdg-open");
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> \"$(dirname \"$0\")/opened.txt\"\n");
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public static AppBuilder BuildAvaloniaApp()
            => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}
