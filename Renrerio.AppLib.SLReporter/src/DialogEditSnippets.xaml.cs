/*
 * Edits the interpretation text snippets in a grid of wrappers that TextSnippetsWrapper.AddSnippet
 * builds from App.Snippets. Save builds a new TextSnippets from the rows, writes it to
 * Settings.PathInterpretationLib and assigns it to App.Snippets.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Edits a copy of the text snippets (App.Snippets); Save writes them to the notes collection file
    /// (Settings.PathInterpretationLib) and puts them in use.
    /// </summary>
    public partial class DialogEditSnippets : Window
    {
        private readonly ObservableCollection<TextSnippetWrapper> edited = new ObservableCollection<TextSnippetWrapper>();

        public DialogEditSnippets()
        {
            InitializeComponent();
            var copy = new TextSnippetsWrapper();
            // A null App.Snippets opens the grid empty.
            foreach (TextSnippet snippet in ((App)Application.Current).Snippets ?? new TextSnippets())
            {
                edited.Add(copy.AddSnippet(snippet));
            }

            dgSnippets.ItemsSource = edited;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Commits a cell still being edited, so that its value reaches the wrapper before the
            // rows are read.
            dgSnippets.CommitEdit();
            App app = (App)Application.Current;
            var snippets = new TextSnippets();
            // A row is dropped only when both Label and Prose are empty; a row with label "" and
            // prose "x" is kept. Nulls are saved as empty strings.
            snippets.AddRange(edited.Where(s => !string.IsNullOrEmpty(s.Label) || !string.IsNullOrEmpty(s.Prose))
                .Select(s => new TextSnippet { Label = s.Label ?? string.Empty, Prose = s.Prose ?? string.Empty }));

            string path = app.Settings.PathInterpretationLib;
            FileHelper.CreateDirectoryIfNotExists(Path.GetDirectoryName(path));
            snippets.Save(path);
            app.Snippets = snippets;
            DialogResult = true;
        }
    }
}
