// Stand-in for the WPF Toolkit's Microsoft.Windows.Controls.DataGrid (xmlns http://schemas.microsoft.com/wpf/2008/toolkit):
// the grid that 003's packet viewer fills through ItemsSource; the framework's DataGrid does the work.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
