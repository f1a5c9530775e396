/*
 * Gives view models CommunityToolkit's ObservableObject change notification through one shared
 * base class.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GeneralUpdater.ViewModels;

public class ViewModelBase : ObservableObject
{
}
