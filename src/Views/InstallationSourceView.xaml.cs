/*
 * Code-behind for InstallationSourceView; the constructor only builds the content declared in the
 * matching XAML file.
 */
using QuareFen.AppCenter.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.AppCenter.Views
{
    /// <summary>
    /// Interaction logic for InstallationSourceView.xaml
    /// </summary>
    public partial class InstallationSourceView : UserControl
    {
        public InstallationSourceView()
        {
            InitializeComponent();
        }
    }
}
