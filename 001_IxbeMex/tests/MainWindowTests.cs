using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using IxbeMex.Enums;
using IxbeMex.Helpers;
using IxbeMex.Models;
using IxbeMex.ViewModels;
using IxbeMex.Views;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace IxbeMex.Tests
{
    public class MainWindowTests
    {
        [AvaloniaFact]
        public void Start_opens_the_main_window_with_its_view_model_and_a_hidden_logs_window()
        {
            var vm = Assert.IsType<MainWindowViewModel>(App.MainWindow.DataContext);
            App.MainWindow.Show();

            Assert.StartsWith("CZMaker v", App.MainWindow.Title);
            Assert.Equal(vm.WindowTitle, App.MainWindow.Title);
            Assert.NotNull(App.LogsView);
            Assert.False(App.LogsView.IsVisible);
        }

        [AvaloniaFact]
        public void Saved_projects_come_back_with_their_fields_and_tasks()
        {
            File.Delete(MainWindowViewModel.ProjectsFile);
            var vm = new MainWindowViewModel();
            vm.NewProjectCommand.Execute(null);
            vm.SelectedProject.GameFolder = "/hra";
            vm.SelectedProject.PatchLimit = 3;
            vm.SelectedProject.PreTasks.Add(new Modd_Task { priority = 0, command = TaskType.copy_file, source = "a", comment = "kopie" });
            vm.NewProjectCommand.Execute(null);
            Assert.Same(vm.Projects[1], vm.SelectedProject);
            vm.SaveProjectCommand.Execute(null);

            var again = new MainWindowViewModel();

            Assert.Equal(vm.Projects.Select(p => p.ProjectName), again.Projects.Select(p => p.ProjectName));
            Assert.Same(again.Projects[0], again.SelectedProject);
            Assert.Equal("/hra", again.SelectedProject.GameFolder);
            Assert.Equal(3, again.SelectedProject.PatchLimit);
            var task = Assert.Single(again.SelectedProject.PreTasks);
            Assert.Equal(TaskType.copy_file, task.command);
            Assert.Equal("kopie", task.comment);
        }

        [AvaloniaFact]
        public void Deleting_the_last_project_leaves_none_selected_and_the_file_empty()
        {
            File.Delete(MainWindowViewModel.ProjectsFile);
            var vm = new MainWindowViewModel();
            vm.NewProjectCommand.Execute(null);
            vm.SaveProjectCommand.Execute(null);

            vm.DeleteProjectCommand.Execute(null);

            Assert.Null(vm.SelectedProject);
            Assert.Empty(new MainWindowViewModel().Projects);
        }

        [AvaloniaFact]
        public async Task Cancelled_folder_picker_changes_nothing()
        {
            var vm = new MainWindowViewModel();
            vm.NewProjectCommand.Execute(null);
            vm.SelectedProject.GameFolder = "/hra";

            await vm.SelectFolderCommand.ExecuteAsync("game");

            Assert.Equal("/hra", vm.SelectedProject.GameFolder);
        }

        [AvaloniaFact]
        public void Logs_reach_the_file_and_the_logs_window_which_the_switch_shows_and_the_main_window_closes()
        {
            LogWriter.WriteLog("Test", LogLevel.INFO, "zaznam-123");
            Dispatcher.UIThread.RunJobs();
            Assert.Contains("zaznam-123", File.ReadAllText(Statics.log_file));
            Assert.Contains("zaznam-123", App.LogsView.FindControl<TextBox>("TxtLogs").Text);

            var window = new MainWindow { DataContext = new MainWindowViewModel() };
            window.Show();
            var toggle = window.GetVisualDescendants().OfType<ToggleSwitch>().Single();
            toggle.IsChecked = true;
            Dispatcher.UIThread.RunJobs();
            Assert.True(App.LogsView.IsVisible);
            toggle.IsChecked = false;
            Dispatcher.UIThread.RunJobs();
            Assert.False(App.LogsView.IsVisible);

            toggle.IsChecked = true;
            Dispatcher.UIThread.RunJobs();
            window.Close();
            Assert.False(App.LogsView.IsVisible);
        }

        [AvaloniaFact]
        public async Task Help_buttons_open_their_address_and_a_missing_opener_is_logged()
        {
            File.Delete(TestApp.OpenedFile);
            new MainWindowViewModel().OpenTutorialCommand.Execute(null);
            new TaskEditorViewModel().OpenDocsCommand.Execute(null);
            for (int i = 0; i < 50 && (!File.Exists(TestApp.OpenedFile) || File.ReadAllLines(TestApp.OpenedFile).Length < 2); i++)
            {
                await Task.Delay(100);
            }
            Assert.Equal(new[] { Statics.cz_maker_docs, Statics.cz_maker_tutorial }, File.ReadAllLines(TestApp.OpenedFile).Order());

            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", TestApp.Root);
            try
            {
                Statics.OpenUrl("https://docs.example/chybi");
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            Assert.Contains("https://docs.example/chybi", File.ReadAllText(Statics.log_file));
        }
    }
}
