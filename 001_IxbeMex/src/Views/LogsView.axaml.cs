using System;
using Avalonia.Controls;
using Avalonia.Threading;

namespace IxbeMex.Views
{
    public partial class LogsView : Window
    {
        public LogsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Přidá záznam do okna s logy; lze volat z jakéhokoli vlákna.
        /// </summary>
        public void LogEvent(string message)
        {
            Dispatcher.UIThread.Post(() =>
            {
                TxtLogs.Text += message + Environment.NewLine;
                TxtLogs.CaretIndex = TxtLogs.Text.Length;
            });
        }

        /// <summary>
        /// Zavření uživatelem okno jen skryje, aby šlo znovu ukázat; zavírá ho hlavní okno.
        /// </summary>
        protected override void OnClosing(WindowClosingEventArgs e)
        {
            if (!e.IsProgrammatic)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }
    }
}
