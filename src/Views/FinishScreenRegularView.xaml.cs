/*
 * Code-behind for FinishScreenRegularView; the constructor only builds the content declared in the
 * matching XAML file.
 */
using QuareFen.AppCenter.Helpers;
using QuareFen.AppCenter.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.AppCenter.Views
{
    /// <summary>
    /// Interaction logic for FinishScreenRegularView.xaml
    /// </summary>
    public partial class FinishScreenRegularView : UserControl
    {
        public FinishScreenRegularView()
        {
            InitializeComponent();
        }
    }
}
