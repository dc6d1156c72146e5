/*
 * Code-behind for InstallationErrorView; the constructor only builds the content declared in its
 * XAML file.
 */
using QuareFen.AppCenter.ViewModels;
using System.Windows.Controls;

namespace QuareFen.AppCenter.Views
{
    /// <summary>
    /// Interaction logic for InstallationErrorView.xaml
    /// </summary>
    public partial class InstallationErrorView : UserControl
    {
        public InstallationErrorView()
        {
            InitializeComponent();
        }
    }
}
