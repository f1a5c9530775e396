/*
 * Empty base deriving ObservableObject, giving derived view models change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IxbeMex.ViewModels
{
    public class ViewModelBase : ObservableObject
    {
    }
}
