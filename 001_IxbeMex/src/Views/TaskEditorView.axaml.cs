/*
 * Avalonia window code-behind that only loads its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace IxbeMex.Views
{
    public partial class TaskEditorView : Window
    {
        public TaskEditorView()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
