/*
 * Headless UI tests that drive the main window's editor commands and check that what is done in a
 * dialog ends up in the selected project. Each command is started without awaiting it, so its
 * modal dialog stays open. The test finds that dialog among the main window's owned windows, edits
 * its controls, closes it, and only then awaits the command.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Headless.XUnit;
using IxbeMex.Enums;
using IxbeMex.Models;
using IxbeMex.ViewModels;
using IxbeMex.Views;
using System.Linq;
using System.Threading.Tasks;
using TheArtOfDev.HtmlRenderer.Avalonia;
using Xunit;

namespace IxbeMex.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// This uses the shared App.MainWindow and its view model. Adding a new project makes it
        /// SelectedProject, so each test works on a fresh project.
        /// </summary>
        private static MainWindowViewModel ShowMainWindowWithProject()
        {
            var vm = (MainWindowViewModel)App.MainWindow.DataContext;
            App.MainWindow.Show();
            vm.NewProjectCommand.Execute(null);
            return vm;
        }

        private static T Dialog<T>() where T : Window
        {
            // RunJobs runs queued UI work so the just-opened dialog is registered. Single fails if
            // none, or more than one, of that type is open.
            Dispatcher.UIThread.RunJobs();
            return App.MainWindow.OwnedWindows.OfType<T>().Single();
        }

        [AvaloniaFact]
        public async Task Readme_typed_in_the_editor_is_previewed_and_becomes_the_projects_readme()
        {
            var vm = ShowMainWindowWithProject();
            var open = vm.OpenReadmeEditorCommand.ExecuteAsync(null);
            var editor = Dialog<ReadMeEditorView>();

            editor.GetVisualDescendants().OfType<TextBox>().Single().Text = "<h1>Čti mě</h1>";
            Assert.Equal("<h1>Čti mě</h1>", editor.FindControl<HtmlPanel>("txtHtmlContent").Text);
            editor.Close();
            await open;

            Assert.Equal("<h1>Čti mě</h1>", vm.SelectedProject.Readme);
            // The main window's own preview must also show the new readme, which requires the
            // binding to see the change.
            Assert.Equal("<h1>Čti mě</h1>", App.MainWindow.FindControl<HtmlPanel>("TxtHtmlContent").Text);
        }

        [AvaloniaFact]
        public async Task Tasks_added_and_edited_in_the_editor_become_the_projects_tasks()
        {
            var vm = ShowMainWindowWithProject();
            var open = vm.OpenTaskEditorCommand.ExecuteAsync(null);
            var editor = Dialog<TaskEditorView>();
            var tasks = (TaskEditorViewModel)editor.DataContext;
            tasks.AddNewPreTaskCommand.Execute(null);
            tasks.AddNewPostTaskCommand.Execute(null);
            tasks.AddNewPostTaskCommand.Execute(null);

            // PostTasks[1] is the second of the two added post tasks. Its edit dialog sets the
            // command to delete_file and the source to "data/stary.txt".
            var edit = tasks.EditPostTaskCommand.ExecuteAsync(tasks.PostTasks[1]);
            var taskView = Dialog<EditTaskView>();
            taskView.GetVisualDescendants().OfType<ComboBox>().Single().SelectedItem = TaskType.delete_file;
            taskView.GetVisualDescendants().OfType<TextBox>().Single(t => t.PlaceholderText == "Source").Text = "data/stary.txt";
            ((EditTaskViewModel)taskView.DataContext).SaveTaskCommand.Execute(null);
            await edit;
            tasks.SaveTasksCommand.Execute(null);
            await open;

            Assert.Single(vm.SelectedProject.PreTasks);
            // Priorities must come out as 0 and 1, in list order.
            Assert.Equal(new[] { 0, 1 }, vm.SelectedProject.PostTasks.Select(t => t.priority));
            Assert.Equal(TaskType.delete_file, vm.SelectedProject.PostTasks[1].command);
            Assert.Equal("data/stary.txt", vm.SelectedProject.PostTasks[1].source);
            var lists = App.MainWindow.GetVisualDescendants().OfType<ListBox>().ToList();
            // The second ListBox in the main window must list the same tasks as the project's new
            // PostTasks.
            Assert.Equal(vm.SelectedProject.PostTasks, lists[1].ItemsSource);
        }

        [AvaloniaFact]
        public void Removing_a_task_renumbers_the_rest()
        {
            var tasks = new TaskEditorViewModel();
            for (int i = 0; i < 3; i++) tasks.AddNewPreTaskCommand.Execute(null);

            // The first of three tasks is removed straight from the collection. DropPreTaskCommand
            // is then expected to renumber the remaining two to 0 and 1.
            tasks.PreTasks.RemoveAt(0);
            tasks.DropPreTaskCommand.Execute(null);

            Assert.Equal(new[] { 0, 1 }, tasks.PreTasks.Select(t => t.priority));
        }
    }
}
