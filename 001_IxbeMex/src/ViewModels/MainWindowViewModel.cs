/*
 * Main-window view model that keeps the list of localization projects and saves them as indented
 * JSON in projects.json beside the log file. The commands generated from the [RelayCommand]
 * methods act on SelectedProject, and most return early when none is selected. The editor dialogs
 * start from the project's readme or from new collections of its tasks, and their results are
 * written back to the project only after the dialog closes. CreateLocalization runs LocMaker with
 * a progress reporter that drives the bound progress bar, then logs the outcome and shows it in a
 * message box.
 */
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IxbeMex.Enums;
using IxbeMex.Helpers;
using IxbeMex.Models;
using IxbeMex.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace IxbeMex.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Uložené projekty leží v jednom souboru vedle souboru s logy.
        /// </summary>
        public static string ProjectsFile => Path.Combine(Path.GetDirectoryName(Statics.log_file), "projects.json");

        /// <summary>
        /// ToString(3) keeps major.minor.build. If the assembly has no version, the ?. yields null
        /// and the title is just "CZMaker v".
        /// </summary>
        [ObservableProperty]
        private string windowTitle = "CZMaker v" + Assembly.GetExecutingAssembly().GetName().Version?.ToString(3);

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool showLogs;

        [ObservableProperty]
        private ObservableCollection<MakeLokalizationModel> projects = new ObservableCollection<MakeLokalizationModel>();

        [ObservableProperty]
        private MakeLokalizationModel selectedProject;

        [ObservableProperty]
        private double progress;

        /// <summary>
        /// In the progress bar's format, index 1 is the percentage, shown with no decimals.
        /// CreateLocalization puts its stage text in front of it.
        /// </summary>
        [ObservableProperty]
        private string progressTextFormat = "{1:0} %";

        public string BackupSuffixInfo => "Soubor s touto příponou je původní soubor hry. Vedle něj musí ležet upravený soubor bez přípony; z rozdílu vznikne patch, u malých souborů se upravený soubor vloží celý.";

        public string ImportSuffixInfo => "Soubor s touto příponou označuje nový soubor. Vedle něj musí ležet soubor bez přípony, který se do balíčku vloží celý.";

        public MainWindowViewModel()
        {
            LoadProjects();
        }

        private void LoadProjects()
        {
            try
            {
                // A missing file leaves the empty collection in place. A file holding JSON null
                // gives an empty list instead of throwing. Malformed JSON is caught below and only
                // logged.
                if (File.Exists(ProjectsFile))
                {
                    var saved = JsonSerializer.Deserialize<List<MakeLokalizationModel>>(File.ReadAllText(ProjectsFile));
                    Projects = new ObservableCollection<MakeLokalizationModel>(saved ?? new List<MakeLokalizationModel>());
                }
                // This gives null when there are no projects, so commands that need a project do
                // nothing until one is added.
                SelectedProject = Projects.FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(LoadProjects), LogLevel.ERROR, ex.Message.ToString());
            }
        }

        /// <summary>
        /// Přepínač volá příkaz dřív, než vazba zapíše ShowLogs; okno se proto ukáže či skryje až po ní.
        /// </summary>
        [RelayCommand]
        private void ToggleLogs()
        {
            // The try sits inside the posted action because that action runs later on the UI
            // thread, outside this method's call.
            Dispatcher.UIThread.Post(() =>
            {
                try
                {
                    if (ShowLogs)
                    {
                        App.LogsView.Show();
                    }
                    else
                    {
                        App.LogsView.Hide();
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLog(nameof(ToggleLogs), LogLevel.ERROR, ex.Message.ToString());
                }
            });
        }

        [RelayCommand]
        private void NewProject()
        {
            // The number is Count + 1 at that moment, not a running counter. With projects 1 and
            // 2, deleting the first and adding again yields a second "Nový projekt 2".
            var project = new MakeLokalizationModel
            {
                ProjectName = "Nový projekt " + (Projects.Count + 1),
                LocalizationVersion = "1.0.0",
            };
            // A new project lives only in memory until SaveProject runs. DeleteProject, by
            // contrast, saves at once.
            Projects.Add(project);
            SelectedProject = project;
        }

        [RelayCommand]
        private void DeleteProject()
        {
            if (SelectedProject == null) return;

            Projects.Remove(SelectedProject);
            SelectedProject = Projects.FirstOrDefault();
            // The whole list is written, so unsaved edits to other projects are saved along with
            // the deletion.
            SaveProject();
        }

        /// <summary>
        /// SelectedProject is replaced only for a non-null argument, so a cleared selection keeps
        /// the previous project.
        /// </summary>
        [RelayCommand]
        private void ProjectSelectionChanged(MakeLokalizationModel project)
        {
            if (project != null)
            {
                SelectedProject = project;
            }
        }

        [RelayCommand]
        private void SaveProject()
        {
            try
            {
                // Each save overwrites the file with the full collection. A failure, such as a
                // locked or unwritable file, is only logged and leaves the in-memory list
                // unchanged.
                File.WriteAllText(ProjectsFile, JsonSerializer.Serialize(Projects, new JsonSerializerOptions { WriteIndented = true }));
                LogWriter.WriteLog(nameof(SaveProject), LogLevel.INFO, "Projekty byly uloženy.", ModuleType.MainThread, ProjectsFile);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(SaveProject), LogLevel.ERROR, ex.Message.ToString());
            }
        }

        [RelayCommand]
        private void OpenTutorial()
        {
            Statics.OpenUrl(Statics.cz_maker_tutorial);
        }

        [RelayCommand]
        private async Task SelectFolder(string target)
        {
            try
            {
                if (SelectedProject == null) return;

                // Any target other than "game", including null, is treated as the package output
                // folder.
                bool game = target == "game";
                var folders = await App.MainWindow.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
                {
                    Title = game ? "Modifikovaný adresář hry" : "Cílový adresář lokalizačního balíčku",
                });
                // A cancelled picker gives an empty list, and a folder with no local path gives
                // null. Both return without touching the project.
                string path = folders.FirstOrDefault()?.TryGetLocalPath();
                if (string.IsNullOrEmpty(path)) return;

                if (game)
                {
                    SelectedProject.GameFolder = path;
                }
                else
                {
                    SelectedProject.ZipOutput = path;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(SelectFolder), LogLevel.ERROR, ex.Message.ToString());
            }
        }

        [RelayCommand]
        private async Task OpenReadmeEditor()
        {
            try
            {
                if (SelectedProject == null) return;

                // A null readme becomes "" so the editor starts with empty text.
                var mdl = new ReadMeEditorViewModel { ReadMe = SelectedProject.Readme ?? "" };
                var dlg = new ReadMeEditorView { DataContext = mdl };
                await dlg.ShowDialog(App.MainWindow);

                // The editor's text is read after ShowDialog completes, so whatever it holds when
                // closed becomes the project's readme.
                SelectedProject.Readme = mdl.ReadMe;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(OpenReadmeEditor), LogLevel.ERROR, ex.Message.ToString(), ModuleType.HtmlEditor);
            }
        }

        [RelayCommand]
        private async Task OpenTaskEditor()
        {
            try
            {
                if (SelectedProject == null) return;

                // The editor gets new collections, so adding or removing tasks does not change the
                // project's lists until they are assigned back below.
                var mdl = new TaskEditorViewModel
                {
                    PreTasks = new ObservableCollection<Modd_Task>(SelectedProject.PreTasks),
                    PostTasks = new ObservableCollection<Modd_Task>(SelectedProject.PostTasks),
                };
                var dlg = new TaskEditorView { DataContext = mdl };
                // The view model has no reference to the view, so its OnRequestClose event is what
                // closes the dialog.
                mdl.OnRequestClose += (s, e) => dlg.Close();
                await dlg.ShowDialog(App.MainWindow);

                // ToList gives the project new lists, so the editor's collections are not shared
                // with it afterwards.
                SelectedProject.PreTasks = mdl.PreTasks.ToList();
                SelectedProject.PostTasks = mdl.PostTasks.ToList();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(OpenTaskEditor), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
        }

        [RelayCommand]
        private async Task CreateLocalization()
        {
            if (SelectedProject == null) return;

            IsBusy = true;
            // Created on the UI thread, Progress<T> posts each report back there. Item3 is the bar
            // value and Item2 the stage text; Item1 is ignored here.
            var progressReport = new Progress<(bool, string, double)>(report =>
            {
                Progress = report.Item3;
                ProgressTextFormat = report.Item2 + " {1:0} %";
            });

            // The result's Item1 is success and Item2 is the message. Item2 is both logged and
            // shown, with success chosen between INFO and ERROR and between the two icons.
            var result = await new LocMaker().MakeLocalization(SelectedProject, progressReport);
            IsBusy = false;

            LogWriter.WriteLog(nameof(CreateLocalization), result.Item1 ? LogLevel.INFO : LogLevel.ERROR, result.Item2, ModuleType.Patcher);
            try
            {
                // The message box is modal to the main window and centred on it. Failure to show
                // it is only logged.
                await MessageBoxManager
                    .GetMessageBoxStandard("Vytvoření lokalizace", result.Item2,
                        ButtonEnum.Ok, result.Item1 ? Icon.Success : Icon.Error, windowStartupLocation: Avalonia.Controls.WindowStartupLocation.CenterOwner)
                    .ShowWindowDialogAsync(App.MainWindow);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(CreateLocalization), LogLevel.ERROR, ex.Message.ToString());
            }
        }
    }
}
