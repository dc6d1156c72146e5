/*
 * Code-behind for InstallationProgressView; the constructor only loads its XAML-declared content.
 */
using System.Windows.Controls;

namespace QuareFen.AppCenter.Views
{
    /// <summary>
    /// Interaction logic for InstallationProgressView.xaml
    /// </summary>
    public partial class InstallationProgressView : UserControl
    {
        public InstallationProgressView()
        {
            InitializeComponent();
        }
    }
}
