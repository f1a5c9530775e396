/*
 * Starts the Avalonia application by loading its XAML, creating the hidden logs window, and
 * creating the main window with its view model. The main window is then handed to the desktop
 * lifetime. Both windows sit in static properties so view models can reach them, for example as
 * dialog owners.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using IxbeMex.ViewModels;
using IxbeMex.Views;

namespace IxbeMex
{
    public partial class App : Application
    {
        /// <summary>
        /// Hlavní okno, vlastník dialogů.
        /// </summary>
        public static MainWindow MainWindow { get; private set; }

        /// <summary>
        /// Okno s logy, vytvořené skryté.
        /// </summary>
        public static LogsView LogsView { get; private set; }

        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void OnFrameworkInitializationCompleted()
        {
            LogsView = new LogsView();
            MainWindow = new MainWindow
            {
                DataContext = new MainWindowViewModel(),
            };
            // Only the classic desktop lifetime takes a main window. Under another lifetime, both
            // windows are still created but nothing is attached.
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.MainWindow = MainWindow;
            }

            base.OnFrameworkInitializationCompleted();
        }
    }
}
