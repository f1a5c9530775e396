/*
 * Backs a task edit window: it holds the task being edited and offers every TaskType value as a
 * choice, while its save command only raises OnRequestClose for the view.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IxbeMex.Models;
using IxbeMex.Enums;

namespace IxbeMex.ViewModels;

public partial class EditTaskViewModel : ViewModelBase
{
    [ObservableProperty]
    public Modd_Task task;

    /// <summary>
    /// Built once from Enum.GetValues, so the choices come in order of their underlying numeric
    /// values.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<TaskType> standardCommands = new ObservableCollection<TaskType>(Enum.GetValues(typeof(TaskType)).Cast<TaskType>());

    public event EventHandler OnRequestClose; // Event pro požadavek na zavření okna

    [RelayCommand]
    private void SaveTask()
    {
        OnRequestClose?.Invoke(this, new EventArgs());

    }
}
