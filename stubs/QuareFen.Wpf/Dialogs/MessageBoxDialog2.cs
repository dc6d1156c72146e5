// Stand-in for the maker's WPF library QuareFen.Wpf.Dialogs (not available here): a message box dialog,
// shown here through WPF's own MessageBox.
namespace QuareFen.Wpf.Dialogs
{
    /// <summary>The buttons of the dialog (the values of WPF's MessageBoxButton).</summary>
    public enum MessageBoxButton
    {
        OK = 0,
    }

    /// <summary>The icon of the dialog (the values of WPF's MessageBoxImage).</summary>
    public enum MessageBoxImage
    {
        Hand = 16,
    }

    public class MessageBoxDialog2
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public MessageBoxButton MessageBoxButton { get; set; }

        public MessageBoxImage MessageBoxImage { get; set; }

        /// <summary>Shows the dialog modally; true when it was closed with OK or Yes.</summary>
        public bool? ShowDialog()
        {
            var result = System.Windows.MessageBox.Show(
                Text ?? string.Empty,
                Title ?? string.Empty,
                (System.Windows.MessageBoxButton)MessageBoxButton,
                (System.Windows.MessageBoxImage)MessageBoxImage);
            return result == System.Windows.MessageBoxResult.OK || result == System.Windows.MessageBoxResult.Yes;
        }
    }
}
