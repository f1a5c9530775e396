/*
 * Avalonia window code-behind whose constructor only loads its XAML layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace IxbeMex.Views;

public partial class ReadMeEditorView : Window
{
    public ReadMeEditorView()
    {
        // Without this call the window shows none of its markup.
        InitializeComponent();
    }
}
