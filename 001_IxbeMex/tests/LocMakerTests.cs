/*
 * Integration tests for building a localization package with LocMaker and for the patch step with
 * FilePatcher. The first test builds a game folder holding a large modified file, a small one and
 * an imported one, then packs and unpacks the zip. It checks the install instructions, the
 * inserted files and the readme, and finally rebuilds the large file from its delta. The others
 * check that a delta applied to a different file fails with the tool's message, and that a missing
 * game folder or a failed patch ends in an error with no zip.
 */
using IxbeMex.Enums;
using IxbeMex.Helpers;
using IxbeMex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace IxbeMex.Tests
{
    public class LocMakerTests
    {
        /// <summary>
        /// Records every report synchronously, unlike Progress&lt;T&gt;, so the last entry can be
        /// checked right after the await.
        /// </summary>
        private sealed class Reports : IProgress<(bool, string, double)>
        {
            public readonly List<(bool, string, double)> All = new();
            public void Report((bool, string, double) value) => All.Add(value);
        }

        /// <summary>
        /// Each call makes a new GUID folder under TestApp.Root, so runs and tests never share
        /// files. The inner name lets the tests use paths with spaces and non-ASCII characters.
        /// </summary>
        private static string NewFolder(string name) => Directory.CreateDirectory(Path.Combine(TestApp.Root, Guid.NewGuid().ToString("N"), name)).FullName;

        [Fact]
        public async Task Package_patches_big_files_inserts_small_and_imported_ones_and_the_patch_rebuilds_the_file()
        {
            string game = NewFolder("Moje Hra");
            string output = NewFolder("Vystup");
            Directory.CreateDirectory(Path.Combine(game, "Data", "Fonts"));
            var random = new Random(7);
            // 1.5 MiB of random bytes are used, with every 4096th byte flipped by XOR 0x5A. That
            // changes 384 bytes, leaving the rest of the file identical to the original.
            byte[] original = new byte[1536 * 1024];
            random.NextBytes(original);
            byte[] modified = (byte[])original.Clone();
            for (int i = 0; i < modified.Length; i += 4096) modified[i] ^= 0x5A;
            // A file ending in .orig is the original, with the modified file beside it without the
            // suffix. A file ending in .import marks a new file whose unsuffixed twin is packed
            // whole.
            File.WriteAllBytes(Path.Combine(game, "Data", "Texty.pak.orig"), original);
            File.WriteAllBytes(Path.Combine(game, "Data", "Texty.pak"), modified);
            File.WriteAllText(Path.Combine(game, "menu.txt.orig"), "Start");
            File.WriteAllText(Path.Combine(game, "menu.txt"), "Začít");
            File.WriteAllText(Path.Combine(game, "Data", "Fonts", "Novy.ttf.import"), "");
            File.WriteAllText(Path.Combine(game, "Data", "Fonts", "Novy.ttf"), "font");
            // With PatchLimit = 1, Texty.pak is expected to be packed as a patch and menu.txt
            // inserted whole, as asserted below.
            var project = new MakeLokalizationModel
            {
                ProjectName = "Cestina",
                LocalizationVersion = "1.2",
                GameFolder = game,
                ZipOutput = output,
                PatchLimit = 1,
                Readme = "<p>Čti mě</p>",
                PreTasks = new List<Modd_Task> { new Modd_Task { priority = 0, command = TaskType.copy_file, source = "a", target = "b" } },
            };
            var reports = new Reports();

            var result = await new LocMaker().MakeLocalization(project, reports);

            Assert.True(result.Item1, result.Item2);
            // The final progress report must reach 100.
            Assert.Equal(100, reports.All.Last().Item3);
            string unzipped = NewFolder("Rozbaleno");
            // The package is named ProjectName_vLocalizationVersion.zip, here Cestina_v1.2.zip.
            ZipFile.ExtractToDirectory(Path.Combine(output, "Cestina_v1.2.zip"), unzipped);
            var json = JsonSerializer.Deserialize<InstallStruct>(File.ReadAllText(Path.Combine(unzipped, "INSTALL_INSTRUCTIONS.json")));
            Assert.True(json.generals.show_readme_after_install);
            Assert.Equal(TaskType.copy_file, Assert.Single(json.pre_tasks).command);
            var files = json.modd_files.ToDictionary(f => f.name);
            // Entry names are relative paths with forward slashes, and neither the .orig nor the
            // .import marker files appear.
            Assert.Equal(new[] { "Data/Fonts/Novy.ttf", "Data/Texty.pak", "menu.txt" }, files.Keys.Order());
            Assert.Equal(InstallType.patch, files["Data/Texty.pak"].installType);
            // originalMD5 is the hash of the .orig file and modedMD5 the hash of the modified
            // file.
            Assert.Equal(Functions.MD5Calculator(Path.Combine(game, "Data", "Texty.pak.orig")), files["Data/Texty.pak"].originalMD5);
            Assert.Equal(Functions.MD5Calculator(Path.Combine(game, "Data", "Texty.pak")), files["Data/Texty.pak"].modedMD5);
            Assert.Equal(InstallType.insert, files["menu.txt"].installType);
            Assert.Equal("Začít", File.ReadAllText(Path.Combine(unzipped, "menu.txt")));
            Assert.Equal(InstallType.insert, files["Data/Fonts/Novy.ttf"].installType);
            Assert.Equal("font", File.ReadAllText(Path.Combine(unzipped, "Data", "Fonts", "Novy.ttf")));
            // The project's readme is stored in the package as ReadME.html.
            Assert.Equal("<p>Čti mě</p>", File.ReadAllText(Path.Combine(unzipped, "ReadME.html")));

            string rebuilt = Path.Combine(unzipped, "Texty.pak.rebuilt");
            // The delta sits at the file's relative path plus ".delta". Applying it to the
            // original must reproduce the modified bytes exactly.
            var applied = await new FilePatcher().ApplyPatchAsync(Path.Combine(game, "Data", "Texty.pak.orig"), Path.Combine(unzipped, "Data", "Texty.pak.delta"), rebuilt);
            Assert.True(applied.success, applied.message);
            Assert.Equal(modified, File.ReadAllBytes(rebuilt));
        }

        [Fact]
        public async Task A_patch_applied_to_the_wrong_original_fails_with_the_tool_message()
        {
            string folder = NewFolder("Patch");
            byte[] original = new byte[300 * 1024];
            new Random(5).NextBytes(original);
            byte[] modified = (byte[])original.Clone();
            modified[1000] ^= 0x5A;
            File.WriteAllBytes(Path.Combine(folder, "orig"), original);
            File.WriteAllBytes(Path.Combine(folder, "mod"), modified);
            // 100 KiB of zeros serves as a different source file, so applying the delta to it must
            // fail.
            File.WriteAllBytes(Path.Combine(folder, "jiny"), new byte[100 * 1024]);
            var patcher = new FilePatcher();
            Assert.True((await patcher.MakePatchAsync(Path.Combine(folder, "orig"), Path.Combine(folder, "mod"), Path.Combine(folder, "delta"))).success);

            var applied = await patcher.ApplyPatchAsync(Path.Combine(folder, "jiny"), Path.Combine(folder, "delta"), Path.Combine(folder, "out"));

            Assert.False(applied.success);
            // The failure message must carry the tool's own "xdelta3:" prefix.
            Assert.StartsWith("xdelta3:", applied.message);
        }

        [Fact]
        public async Task Package_without_a_game_folder_or_with_a_failed_patch_ends_in_an_error_message()
        {
            // No GameFolder is set, so the build cannot start from a game folder.
            var project = new MakeLokalizationModel { ProjectName = "Cestina", LocalizationVersion = "1.0", ZipOutput = NewFolder("Vystup") };

            var result = await new LocMaker().MakeLocalization(project, new Reports());

            Assert.False(result.Item1);
            Assert.False(string.IsNullOrEmpty(result.Item2));

            // A big original whose modified file is missing can't be patched.
            project.GameFolder = NewFolder("Hra");
            // A 2 MiB .orig file has no modified file beside it, so its patch cannot be created.
            File.WriteAllBytes(Path.Combine(project.GameFolder, "Velky.pak.orig"), new byte[2 * 1024 * 1024]);
            project.PatchLimit = 1;

            result = await new LocMaker().MakeLocalization(project, new Reports());

            Assert.False(result.Item1);
            Assert.Contains("nebyl úspěšně vytvořen", result.Item2);
            // A failed build must leave no zip in the output folder.
            Assert.False(File.Exists(Path.Combine(project.ZipOutput, "Cestina_v1.0.zip")));
        }
    }
}
