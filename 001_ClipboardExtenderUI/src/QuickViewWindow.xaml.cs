using ClipboardExtenderUIResource;
using System.Windows;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Interaction logic for QuickViewWindow.xaml
    /// </summary>
    public partial class QuickViewWindow : Window
    {
        public QuickViewWindow()
        {
            InitializeComponent();
            // Lets the next quick view request close this window before a new one opens.
            Messenger.Instance.Register(ModelMessages.QuickViewClose, () => Close());
        }
    }
}
