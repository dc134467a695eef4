using System.Windows;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Interaction logic for KeySetupWindow.xaml
    /// </summary>
    public partial class KeySetupWindow : Window
    {
        private static KeySetupWindow _window;

        public KeySetupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only one key setup window is open at a time; asking again brings it to the front.
        /// </summary>
        public static void ShowWindow()
        {
            if (_window == null)
            {
                _window = new KeySetupWindow();
                _window.Closed += (s, e) => _window = null;
                _window.Show();
            }
            _window.Activate();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
