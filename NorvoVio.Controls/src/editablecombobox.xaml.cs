/*
 * Combo box with a text-input handler that blocks any typed text not made entirely of digits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace NorvoVio.Controls
{
    public partial class EditableComboBox : ComboBox
    {
        /// <summary>
        /// Anchored at both ends, so "42" matches but "4a" or empty text does not.
        /// </summary>
        private static readonly Regex DigitsOnlyRegex = new Regex("^\\d+$", RegexOptions.Compiled);
        public EditableComboBox() => InitializeComponent();

        /// <summary>
        /// Marking the event handled stops rejected text from being entered.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) =>
            e.Handled = !DigitsOnlyRegex.IsMatch(e.Text);
    }
}
