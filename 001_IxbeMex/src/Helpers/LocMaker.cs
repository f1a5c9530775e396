/*
 * Builds a localization package from a game folder, where files ending in ExtOriginal mark game
 * files to replace and files ending in ExtImport mark new ones to add. Each one is staged under
 * ZipOutput/ProjectName either as a binary patch or as a full copy, and a Modd_Files entry records
 * its MD5 sums and a running priority. The entries and the caller's pre and post tasks are written
 * to INSTALL_INSTRUCTIONS.json, an optional ReadME.html is added, and the staging folder is
 * zipped. Progress goes out through IProgress as (ok, text, percent), and the method returns
 * (success, message).
 */
using IxbeMex.Enums;
using IxbeMex.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace IxbeMex.Helpers
{
    public class LocMaker
    {
        /// <summary>
        /// Progress percentages are fixed per stage and do not scale with the number of files.
        /// </summary>
        public async Task<(bool, string)> MakeLocalization(MakeLokalizationModel localization, IProgress<(bool, string, double)> progress)
        {
            try
            {
                progress.Report((true, "První kroky k lokalizačnímu balíčku.", 10));

                // Each Task.Delay adds a one-second pause; the one in the first loop's insert
                // branch adds a second for every inserted file.
                await Task.Delay(1000);

                // The empty task and file lists are placeholders, and all three are replaced just
                // before serialization.
                InstallStruct jsonAll = new InstallStruct()
                {
                    generals = new Generals()
                    {
                        show_readme_after_install = localization.ShowReadMe
                    },
                    post_tasks = new List<Modd_Task>(),
                    pre_tasks = new List<Modd_Task>(),
                    modd_files = new List<Modd_Files>()
                };

                List<Modd_Files> all_mod_files = new List<Modd_Files>();
                // This is the staging folder; the finished zip is saved next to it in ZipOutput,
                // not inside it.
                string real_output = Path.Combine(localization.ZipOutput, localization.ProjectName);

                if (!Directory.Exists(real_output))
                {
                    Directory.CreateDirectory(real_output);
                }
                string install_instructions = Path.Combine(real_output, "INSTALL_INSTRUCTIONS.json");

                progress.Report((true, "Hledám soubory pro lokalizaci.", 20));
                await Task.Delay(1000);

                string[] files_game_patch = Directory.GetFiles(localization.GameFolder, "*" + localization.ExtOriginal, SearchOption.AllDirectories);
                string[] files_game_new = Directory.GetFiles(localization.GameFolder, "*" + localization.ExtImport, SearchOption.AllDirectories);

                // One counter serves both loops, so new files always rank after every file from
                // the first loop; skipped files don't use up a number.
                int priority = 0;
                progress.Report((true, "Začínám si připravovat soubory.", 30));
                await Task.Delay(1000);

                // With ExtOriginal ".orig", a marked file data.pak.orig gives file_name_noext
                // data.pak, so the modified file read below is data.pak in the same folder, and
                // the entry name ends in data.pak.
                foreach (var file in files_game_patch)
                {
                    if (!File.Exists(file))
                    {
                        progress.Report((false, $"Soubor {Path.GetFileName(file)} neexistuje.", 48));
                        continue;
                    }

                    string relative_to_game = Functions.PathRemoveDirectory(file, localization.GameFolder);
                    string relative_dirs_to_game = Statics.GetRelativeDir(relative_to_game);
                    string full_target_path = Path.Combine(real_output, relative_to_game);
                    string target_directory = Path.GetDirectoryName(full_target_path);

                    string file_name_noext = Path.GetFileNameWithoutExtension(file);
                    string file_path_source = Path.GetDirectoryName(file);

                    string file_path_source_noext = Path.Combine(file_path_source, file_name_noext);
                    string file_path_source_patch = file_path_source_noext + localization.ExPatch;

                    string file_path_dest_noext = Path.Combine(target_directory, file_name_noext);
                    string file_path_dest = file_path_dest_noext + localization.ExPatch;

                    if (!Directory.Exists(target_directory))
                    {
                        Directory.CreateDirectory(target_directory);
                    }

                    FileInfo file_info = new FileInfo(file);

                    // The size tested is that of the marked original, not the modified file. With
                    // PatchLimit 50 the threshold is 52,428,800 bytes: larger files get a patch,
                    // smaller ones are copied whole.
                    if (file_info.Length > localization.PatchLimit * 1024 * 1024)
                    {
                        FilePatcher make_patch = new FilePatcher();
                        var result = await make_patch.MakePatchAsync(file, file_path_source_noext, file_path_source_patch);

                        progress.Report((true, $"Připravuji soubor pro patching: {relative_dirs_to_game}{file_name_noext}", 55));

                        // If the patcher fails, or reports success but leaves no patch file, the
                        // whole package is aborted with the patcher's message, and files already
                        // staged stay where they are.
                        if (result.success && File.Exists(file_path_source_patch))
                        {
                            File.Move(file_path_source_patch, file_path_dest, true);
                            // Both hashes are taken in the game folder, originalMD5 from the
                            // marked file and modedMD5 from the modified one, and both are
                            // upper-cased.
                            string md5Orig = Functions.MD5Calculator(file);
                            string md5Mod = Functions.MD5Calculator(file_path_source_noext);

                            Modd_Files file_for_json = new Modd_Files()
                            {
                                installType = InstallType.patch,
                                modedMD5 = md5Mod.ToUpper(),
                                name = Functions.PathNormalize(relative_dirs_to_game + file_name_noext),
                                originalMD5 = md5Orig.ToUpper(),
                                optional = false,
                                priority = priority
                            };
                            all_mod_files.Add(file_for_json);
                        }
                        else
                        {
                            return (false, result.message);
                        }
                    }
                    else
                    {
                        progress.Report((true, $"Připravuji soubor pro insert: {relative_dirs_to_game}{file_name_noext}", 55));
                        await Task.Delay(1000);
                        // Inserts record an empty originalMD5, and their hash is taken from the
                        // staged copy, not the source.
                        File.Copy(file_path_source_noext, file_path_dest_noext, true);
                        string md5Mod = Functions.MD5Calculator(file_path_dest_noext);

                        Modd_Files file_for_json = new Modd_Files()
                        {
                            installType = InstallType.insert,
                            modedMD5 = md5Mod.ToUpper(),
                            name = Functions.PathNormalize(relative_dirs_to_game + file_name_noext),
                            originalMD5 = "",
                            optional = false,
                            priority = priority
                        };
                        all_mod_files.Add(file_for_json);
                    }

                    priority += 1;
                }

                // Files marked with ExtImport are always inserted, with no size test and no
                // existence check.
                foreach (var file in files_game_new)
                {
                    string relative_to_game = Functions.PathRemoveDirectory(file, localization.GameFolder);
                    string relative_dirs_to_game = Statics.GetRelativeDir(relative_to_game);
                    string full_target_path = Path.Combine(real_output, relative_to_game);
                    string target_directory = Path.GetDirectoryName(full_target_path);
                    string file_name_noext = Path.GetFileNameWithoutExtension(file);

                    progress.Report((true, $"Připravuji soubor pro insert: {relative_dirs_to_game}{file_name_noext}", 65));

                    if (!Directory.Exists(target_directory))
                    {
                        Directory.CreateDirectory(target_directory);
                    }

                    // The source and destination paths both go through
                    // Functions.PathRemoveExtension with ExtImport, so the copy and its hash use
                    // the same transformed name on each side.
                    string fileCopy = Functions.PathRemoveExtension(full_target_path, localization.ExtImport);
                    File.Copy(Functions.PathRemoveExtension(file, localization.ExtImport), fileCopy, true);
                    string md5Mod = Functions.MD5Calculator(fileCopy);

                    Modd_Files file_for_json = new Modd_Files()
                    {
                        installType = InstallType.insert,
                        modedMD5 = md5Mod.ToUpper(),
                        name = Functions.PathNormalize(relative_dirs_to_game + file_name_noext),
                        originalMD5 = "",
                        optional = false,
                        priority = priority
                    };
                    all_mod_files.Add(file_for_json);

                    priority += 1;
                }

                progress.Report((true, "Tvořím instalační instrukce..", 70));

                // The caller's task lists are assigned as they are, so a null list is serialized
                // as null, not as an empty array.
                jsonAll.pre_tasks = localization.PreTasks;
                jsonAll.post_tasks = localization.PostTasks;
                jsonAll.modd_files = all_mod_files;
                string jsonString = JsonSerializer.Serialize(jsonAll, new JsonSerializerOptions { WriteIndented = true });

                File.WriteAllText(install_instructions, jsonString, Encoding.UTF8);

                progress.Report((true, "Začínám zipovat balíček..", 80));

                // With ProjectName Demo and LocalizationVersion 1.2 this gives Demo_v1.2.zip in
                // ZipOutput.
                string projectPackage = localization.ProjectName + "_v" + localization.LocalizationVersion + ".zip";
                string zipFile = Path.Combine(localization.ZipOutput, projectPackage);

                if (!string.IsNullOrEmpty(localization.Readme))
                {
                    await File.WriteAllTextAsync(Path.Combine(real_output, "ReadME.html"), localization.Readme, Encoding.UTF8);
                }

                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    // Everything in the staging folder is added, including files from earlier runs
                    // that this run did not overwrite.
                    zip.AddDirectory(real_output);
                    zip.Save(zipFile);
                }

                progress.Report((true, "Localizační balíček byl vytvořen", 100));
                return (true, "Localizační balíček " + projectPackage + " byl vytvořen.");
            }
            catch (Exception e)
            {
                // Any exception, including IO errors from the search or the copies, is logged
                // under the Patcher module and returned as (false, message).
                LogWriter.WriteLog(nameof(MakeLocalization), LogLevel.ERROR, e.Message.ToString(), ModuleType.Patcher);
                return (false, e.Message);
            }
        }
    }
}
