/*
 * Main window code-behind that loads its markup and, while the window is closing, closes the logs
 * window held on App if that window is initialized.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using IxbeMex.ViewModels;

namespace IxbeMex.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        
        private void Window_OnClosing(object? sender, WindowClosingEventArgs e)
        {
            try
            {
                if (App.LogsView.IsInitialized)
                {
                    App.LogsView.Close();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                // Rethrows with the original stack trace after printing the exception to the
                // console.
                throw;
            }
        }
    }
}
