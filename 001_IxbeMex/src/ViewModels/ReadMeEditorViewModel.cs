/*
 * Exposes observable readme text, starting empty, for a readme editor.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IxbeMex.ViewModels
{
    public partial class ReadMeEditorViewModel : ViewModelBase
    {
        [ObservableProperty]
        public string readMe = "";
    }
}
