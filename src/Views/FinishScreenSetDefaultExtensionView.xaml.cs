/*
 * Code-behind for FinishScreenSetDefaultExtensionView; the constructor only builds the content
 * declared in its XAML file.
 */
using System.Windows.Controls;

namespace QuareFen.AppCenter.Views
{
    /// <summary>
    /// Interaction logic for FinishScreenSetDefaultExtensionView.xaml
    /// </summary>
    public partial class FinishScreenSetDefaultExtensionView : UserControl
    {
        public FinishScreenSetDefaultExtensionView()
        {
            InitializeComponent();
        }
    }
}
