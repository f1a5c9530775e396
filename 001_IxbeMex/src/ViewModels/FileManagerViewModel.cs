using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IxbeMex.Models;

namespace IxbeMex.ViewModels;

public partial class FileManagerViewModel : ViewModelBase
{
}
