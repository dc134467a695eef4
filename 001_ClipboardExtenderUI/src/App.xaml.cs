using System.Windows;
using System.Windows.Interop;
using ClipboardManager;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Interaction logic for App.xaml. The program only ends on an explicit exit, since the main
    /// window may hide to the tray.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Set before the managers load, so a load error reaches the user.
            ManagerFacade.ErrorNotificationHandler = (ex, message) =>
                MessageBox.Show(message + "\n\n" + ex.Message, "Clipper - Error", MessageBoxButton.OK, MessageBoxImage.Error);

            MainWindow window = new MainWindow();
            MainWindow = window;
            if (ManagerFacade.SettingsManager.MinimizeOnStartup)
            {
                // Starts in the tray: the window gets its handle, and so joins the clipboard
                // viewer chain, without being shown.
                new WindowInteropHelper(window).EnsureHandle();
            }
            else
            {
                window.Show();
            }
        }
    }
}
