using System.Windows;
using System.Windows.Controls;

namespace ClipboardExtenderUI.Controls
{
    /// <summary>
    /// Interaction logic for ClipboardPreviewControl.xaml
    /// </summary>
    public partial class ClipboardPreviewControl : UserControl
    {
        public ClipboardPreviewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raise by ToolBar.Loaded event.
        /// Set the visibility of Overflow element found in Template to false.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // A template without "OverflowGrid" leaves the overflow area visible, which is why the
            // null check is there.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }
    }
}
