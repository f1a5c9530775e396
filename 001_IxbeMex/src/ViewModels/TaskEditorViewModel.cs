/*
 * Backs a task editor that holds two observable task lists, pre-tasks and post-tasks, changed
 * through relay commands. The add commands append a task whose priority is the current count. The
 * remove commands ask for confirmation in a modal box, then renumber through the drop commands.
 * The edit commands open an EditTaskView dialog on a new EditTaskViewModel and write its Task back
 * into the same list slot. The drop commands rebuild a collection with each priority set to its
 * index and assign it back. Errors in these commands are logged under ModuleType.TaskEditor rather
 * than rethrown.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IxbeMex.Enums;
using IxbeMex.Helpers;
using IxbeMex.Models;
using IxbeMex.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace IxbeMex.ViewModels
{
    public partial class TaskEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// The generated PreTasks setter notifies bindings when the collection is replaced, which
        /// DropPreTask relies on; item adds and removes notify through ObservableCollection itself.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Modd_Task> preTasks = new ObservableCollection<Modd_Task>();

        [ObservableProperty]
        public ObservableCollection<Modd_Task> postTasks = new ObservableCollection<Modd_Task>();

        /// <summary>
        /// SaveTasks only raises this event, and no saving happens in this class, so any
        /// persistence belongs to the subscriber.
        /// </summary>
        public event EventHandler OnRequestClose;

        [RelayCommand]
        private void SaveTasks()
        {
            OnRequestClose?.Invoke(this, new EventArgs());
        }

        [RelayCommand]
        private void AddNewPostTask()
        {
            // Priority is the count before adding, so with three tasks the new one gets 3, which
            // equals its index; the other fields are fixed literals.
            PostTasks.Add(new Modd_Task 
            {
                priority = PostTasks.Count,
                command = Enums.TaskType.run_file,
                source = "d:/jahoda01",
                target = "./Ahoj",
                comment = "PostTask"
            });
        }

        [RelayCommand]
        private void OpenDocs()
        {
            Statics.OpenUrl(Statics.cz_maker_docs);
        }

        [RelayCommand]
        private void AddNewPreTask()
        {
            PreTasks.Add(new Modd_Task
            {
                priority = PreTasks.Count,
                command = Enums.TaskType.run_file,
                source = "c:/Windows",
                target = "./Ahoj",
                comment = "ReTask"
            });
        }

        [RelayCommand]
        private async Task RemovePreTask(Modd_Task task)
        {

            try
            {
                // The box is modal over App.MainWindow, and any result other than Yes leaves the
                // list unchanged.
                var boxResult = await MessageBoxManager
                .GetMessageBoxStandard("Smazání Tasku?", "Opravdu chceš tento task smazat?",
                    ButtonEnum.YesNo, Icon.Question, windowStartupLocation: WindowStartupLocation.CenterOwner).ShowWindowDialogAsync(App.MainWindow);

                if(boxResult == ButtonResult.Yes)
                {
                    PreTasks.Remove(task);
                    // Renumbering closes the gap left by removal: removing priority 1 from 0,1,2
                    // leaves 0,2, which DropPreTask turns into 0,1.
                    DropPreTask();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog or the removal are logged under the method name
                // instead of propagating.
                LogWriter.WriteLog(nameof(RemovePreTask), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
            
        }

        [RelayCommand]
        private async Task RemovePostTask(Modd_Task task)
        {
            try
            {
                var boxResult = await MessageBoxManager
                            .GetMessageBoxStandard("Smazání Tasku?", "Opravdu chceš tento task smazat?",
                                ButtonEnum.YesNo, Icon.Question, windowStartupLocation: WindowStartupLocation.CenterOwner).ShowWindowDialogAsync(App.MainWindow);

                // Same confirmation flow as RemovePreTask, then PostTasks is renumbered.
                if (boxResult == ButtonResult.Yes)
                {
                    PostTasks.Remove(task);
                    DropPostTask();
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(RemovePostTask), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
        }

        [RelayCommand]
        private async Task EditPostTask(Modd_Task task)
        {
            try
            {
                EditTaskViewModel mdl = new EditTaskViewModel();
                mdl.Task = task;

                EditTaskView dlg = new EditTaskView();

                dlg.DataContext = mdl;
                // The view model's OnRequestClose closes the dialog, and awaiting ShowDialog
                // delays the write-back below until it is closed.
                mdl.OnRequestClose += (s, e) => dlg.Close();
                await dlg.ShowDialog(App.MainWindow);

                // If the task is no longer in the list, IndexOf returns -1 and mdl.Task is not
                // stored.
                int i = PostTasks.IndexOf(task);

                if(i != -1)
                {
                    // Setting by index raises a Replace change, so the bound list redraws that row
                    // even if mdl.Task is a different object.
                    PostTasks[i] = mdl.Task;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(EditPostTask), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
        }

        [RelayCommand]
        private async Task EditPreTask(Modd_Task task)
        {
            try
            {
                // Same flow as EditPostTask, applied to PreTasks.
                EditTaskViewModel mdl = new EditTaskViewModel();
                mdl.Task = task;

                EditTaskView dlg = new EditTaskView();

                dlg.DataContext = mdl;
                mdl.OnRequestClose += (s, e) => dlg.Close();
                await dlg.ShowDialog(App.MainWindow);

                int i = PreTasks.IndexOf(task);

                if (i != -1)
                {
                    PreTasks[i] = mdl.Task;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(EditPreTask), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
        }

        [RelayCommand]
        private void DropPreTask()
        {
            try
            {
                // The copy holds the same task objects, so setting priorities here changes them in
                // place; for example, priorities 4,0,7 become 0,1,2 in the current order.
                var new_ob = new ObservableCollection<Modd_Task>(PreTasks);
                for (int i = 0; i < new_ob.Count; i++)
                {
                    new_ob[i].priority = i;
                }

                // Assigning a new collection through the generated setter makes bindings pick up
                // the renumbered list as a whole.
                PreTasks = new_ob;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(DropPreTask), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
        }

        [RelayCommand]
        private void DropPostTask()
        {
            try
            {
                // Same renumbering as DropPreTask, applied to PostTasks.
                var new_ob = new ObservableCollection<Modd_Task>(PostTasks);
                for (int i = 0; i < new_ob.Count; i++)
                {
                    new_ob[i].priority = i;
                }

                PostTasks = new_ob;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(nameof(DropPostTask), LogLevel.ERROR, ex.Message.ToString(), ModuleType.TaskEditor);
            }
        }

    }
}
