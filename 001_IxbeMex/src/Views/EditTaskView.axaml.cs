/*
 * Avalonia window whose layout is loaded from its paired XAML markup.
 */
namespace IxbeMex.Views;

public partial class EditTaskView : Avalonia.Controls.Window
{
    public EditTaskView()
    {
        InitializeComponent();
    }
}
