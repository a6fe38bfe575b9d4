/*
 * Code-behind for a diagnostics view whose log text box follows the newest output.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Info.Views
{
    /// <summary>
    /// Interaction logic for DiagnosticsView.xaml
    /// </summary>
    public partial class DiagnosticsView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DiagnosticsView()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Moving the caret to the end and then scrolling keeps the latest log lines visible
            // after every text change.
            Logs.CaretIndex = Logs.Text.Length;
            Logs.ScrollToEnd();
        }
    }
}
