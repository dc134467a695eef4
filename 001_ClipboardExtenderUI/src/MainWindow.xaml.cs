using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using ClipboardExtenderUIResource;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml. The window sits in the clipboard viewer chain and
    /// hands its clipboard messages to the MainViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const int WM_DRAWCLIPBOARD = 0x0308;
        private const int WM_CHANGECBCHAIN = 0x030D;

        private bool _exiting;

        public MainWindow()
        {
            InitializeComponent();

            Messenger.Instance.Register(ModelMessages.OpenMainWindow, ShowClipper);
            Messenger.Instance.Register(ModelMessages.ManualModeTriggered, ShowClipper);
            Messenger.Instance.Register(ModelMessages.MinimizeWindows, () => WindowState = WindowState.Minimized);
            Messenger.Instance.Register(ModelMessages.ExitMainWindow, () =>
            {
                if (ViewModel.CloseIfApplicable(false))
                {
                    _exiting = true;
                    Close();
                }
            });
        }

        private MainViewModel ViewModel
        {
            get { return (MainViewModel)DataContext; }
        }

        private void ShowClipper()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
            ViewModel.InitInterceptor(handle);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_DRAWCLIPBOARD:
                    ViewModel.HandleDrawClipboardEvent(msg, wParam, lParam, ref handled);
                    break;
                case WM_CHANGECBCHAIN:
                    ViewModel.HandleChangeDBChainEvent(msg, wParam, lParam, ref handled);
                    break;
            }
            return IntPtr.Zero;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (WindowState == WindowState.Minimized && ViewModel.MinimizeToTray)
            {
                Hide();
            }
        }

        /// <summary>
        /// The window's X hides it to the tray when CloseToTray is set; otherwise it exits Clipper,
        /// unless the user answers No.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_exiting)
            {
                return;
            }

            if (ViewModel.CloseToTray)
            {
                e.Cancel = true;
                Hide();
                return;
            }

            _exiting = ViewModel.CloseIfApplicable(false);
            e.Cancel = !_exiting;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.Current.Shutdown();
        }
    }
}
