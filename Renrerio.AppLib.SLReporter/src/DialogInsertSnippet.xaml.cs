using System.Windows;
using System.Windows.Input;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Lists the text snippets (App.Snippets); a double click or Return picks one for the note.
    /// </summary>
    public partial class DialogInsertSnippet : Window
    {
        public DialogInsertSnippet()
        {
            InitializeComponent();
            lstSnippets.ItemsSource = ((App)Application.Current).Snippets;
        }

        /// <summary>
        /// The snippet chosen, or null when the dialog was closed without a choice.
        /// </summary>
        public TextSnippet SelectedSnippet { get; private set; }

        private void Pick()
        {
            SelectedSnippet = lstSnippets.SelectedItem as TextSnippet;
            if (SelectedSnippet != null)
            {
                Close();
            }
        }

        private void LstSnippets_MouseDoubleClick(object sender, MouseButtonEventArgs e) => Pick();

        private void LstSnippets_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Pick();
            }
            else if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
