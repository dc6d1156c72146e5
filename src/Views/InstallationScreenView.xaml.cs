/*
 * Code-behind for InstallationScreenView; the constructor only loads its XAML-declared content.
 */
using System.Windows.Controls;

namespace QuareFen.AppCenter.Views
{
    /// <summary>
    /// Interaction logic for InstallationScreenView.xaml
    /// </summary>
    public partial class InstallationScreenView : UserControl
    {
        public InstallationScreenView()
        {
            InitializeComponent();
        }
    }
}
