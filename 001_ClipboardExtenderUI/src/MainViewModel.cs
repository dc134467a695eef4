/*
 * The view model for the main window and tray menu. It turns menu commands and messenger messages
 * into settings toggles and window openings, and it keeps the status text and tray icon in step
 * with the settings through ComputeStatus. It also publishes clipboard statistics whenever the
 * clipboard manager reports an update. It places the window in the Win32 clipboard viewer chain:
 * InitInterceptor must run with the window handle before the clipboard message handlers or
 * CloseIfApplicable are called, because both use the interceptor it creates.
 */
using ClipboardExtenderUI.Integration;
using ClipboardExtenderUIResource;
using System;
using System.Windows;
using System.Windows.Input;
using ClipboardManager;
using ModelMessages = ClipboardExtenderUIResource.ModelMessages;

namespace ClipboardExtenderUI
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// This is created in InitInterceptor and is null until then. While its SettingClipboard
        /// flag is set, clipboard updates are passed down the chain without reaching the clipboard
        /// manager.
        /// </summary>
        private KeyboardInterceptor _keyboardInterceptor;
        /// <summary>
        /// This is the window registered as a clipboard viewer. It is needed again at close to take
        /// that window out of the chain.
        /// </summary>
        private IntPtr _windowHandle;
        /// <summary>
        /// The tray icon is created before ComputeStatus runs at the end of the constructor,
        /// because ComputeStatus and HandleSetStatus both write to it.
        /// </summary>
        private ClipboardExtenderUIResource.TrayIcon _trayIcon;

        public MainViewModel()
        {
            _trayIcon = new TrayIcon();
            // Every clipboard update re-raises the four statistics notifications, so their bound
            // text is recomputed.
            ClipboardManager.ClipboardUpdated += (s) => UpdateStatistics();
            // In manual mode this handler only broadcasts ManualModeTriggered and returns true.
            // Whatever happens next is up to the listeners of that message.
            ClipboardManager.ManualModeHandler = () =>
            {
                Messenger.Instance.SendMessage(ModelMessages.ManualModeTriggered);
                return true;
            };

            SettingsManager.SettingsChanged += SettingsManager_SettingsChanged;

            KeySetupCommand = new GenericCommand((o) => true,
                (o) => ModelMessenger.SendMessage(ModelMessages.OpenKeySetup));
            OpenQuickViewCommand = new GenericCommand((o) => true,
                (o) => ModelMessenger.SendMessage(ModelMessages.OpenQuickView));

            ClearClipboardCommand = new GenericCommand((o) => true, (o) => ClipboardManager.ClearClipboard());
            // The parameter's string form selects the case in HandleCheckedMenuItem, so it must be
            // non-null and match one of its labels.
            CheckedMenuItemCommand = new GenericCommand((o) => true, (o) => HandleCheckedMenuItem(o.ToString()));
            ExitMenuItemCommand = new GenericCommand((o) => true, (o) => ModelMessenger.SendMessage(ModelMessages.ExitMainWindow));

            // The statistics are reset first and notified afterwards, so the bound text reads the
            // reset values.
            ResetStatisticsCommand = new GenericCommand((o) => true, (o) =>
            {
                StatisticsManager.Reset();
                UpdateStatistics();
            });

            AboutCommand = new GenericCommand((o) => true, (o) => new AboutWindow().ShowDialog());

            TestCommand = new GenericCommand((o) => true, (o) => TestCommandCallback());

            // These handlers answer the messages sent by the commands above. They also answer the
            // same messages from any other sender.
            Messenger.Instance.Register(ModelMessages.OpenKeySetup, () => KeySetupWindow.ShowWindow());
            Messenger.Instance.Register(ModelMessages.OpenQuickView, () =>
            {
                // QuickViewWindow closes itself on QuickViewClose, so an already open quick view
                // closes before the new one is shown.
                Messenger.Instance.SendMessage(ModelMessages.QuickViewClose);
                QuickViewWindow qvw = new QuickViewWindow();
                qvw.Show();
            });
            // Toggles sent as messages take the same path as the menu, so the status text and tray
            // icon follow them too.
            Messenger.Instance.Register(ModelMessages.ToggleSuspend, () => HandleCheckedMenuItem("Suspended"));
            Messenger.Instance.Register(ModelMessages.ToggleLockHistory, () => HandleCheckedMenuItem("LockQueue"));

            ComputeStatus();
        }

        public bool CloseIfApplicable(bool force)
        {
            // When force is true, the window always closes. Otherwise the prompt appears only if
            // PromptExit is on, and only a No answer stops the exit.
            if (!force && (SettingsManager.PromptExit &&
                           System.Windows.MessageBox.Show("Are you sure you want to exit?", "Clipper - Confirm Exit",
                                                          MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                           MessageBoxResult.No))
                return false;

            _trayIcon.Close();
            // The next viewer's handle is passed along, so the chain is relinked around this
            // window as it leaves.
            KeyboardInterceptor.ChangeClipboardChain(_windowHandle, ClipboardWindowHandle);
            _keyboardInterceptor.Dispose();
            ManagerFacade.CloseAll();
            return true;
        }

        public void InitInterceptor(IntPtr windowHandle)
        {
            _keyboardInterceptor = new KeyboardInterceptor();
            _windowHandle = windowHandle;
            // SetClipboardViewer returns the next window in the chain. That handle is kept so
            // every clipboard message can be forwarded to it.
            ClipboardWindowHandle = KeyboardInterceptor.SetClipboardViewer(_windowHandle);
        }

        public void HandleDrawClipboardEvent(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // When SettingClipboard is true, handled is left as it was.
            if (!_keyboardInterceptor.SettingClipboard)
            {
                handled = ManagerFacade.ClipboardManager.HandleClipboardUpdated();
            }
            // The message is forwarded even when the manager handled it, so later viewers in the
            // chain still see the change.
            KeyboardInterceptor.SendMessage(ClipboardWindowHandle, (uint)msg, wParam, lParam);
        }

        /// <summary>
        /// The handled flag is never changed here.
        /// </summary>
        public void HandleChangeDBChainEvent(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // If the next window is closing, repair the chain. 
            if (wParam == ClipboardWindowHandle)
                ClipboardWindowHandle = lParam; // Otherwise, pass the message to the next link. 
            else
                KeyboardInterceptor.SendMessage(ClipboardWindowHandle, (uint)msg, wParam, lParam);
        }

        #region TrayMenu

        public bool Suspended
        {
            get { return SettingsManager.Suspend; }
        }
        public bool AutoQueue
        {
            get { return SettingsManager.Mode == QueueMode.Auto; }
        }
        public bool ManualQueue
        {
            get { return SettingsManager.Mode == QueueMode.Manual; }
        }
        public bool AllowDuplicates
        {
            get { return SettingsManager.AllowDuplicates; }
        }
        public bool ClearClipboardStartup
        {
            get { return SettingsManager.CleanOnStartup; }
        }
        public bool ClearClipboardExit
        {
            get { return SettingsManager.CleanOnExit; }
        }
        public bool ConfirmExit
        {
            get { return SettingsManager.PromptExit; }
        }
        public bool CloseToTray
        {
            get { return SettingsManager.CloseToTray; }
        }
        public bool MinimizeToTray
        {
            get { return SettingsManager.MinimizeToTray; }
        }
        public bool MinimizeOnStartup
        {
            get { return SettingsManager.MinimizeOnStartup; }
        }
        public ICommand CheckedMenuItemCommand { get; set; }
        public ICommand ExitMenuItemCommand { get; set; }

        /// <summary>
        /// Each toggle flips one boolean setting. AutoQueue and ManualQueue act as a pair: setting
        /// one mode also notifies the other so its check mark updates. An unknown parameter changes
        /// no setting but is still notified and still triggers ComputeStatus.
        /// </summary>
        private void HandleCheckedMenuItem(string parameter)
        {
            switch (parameter)
            {
                case "Suspended":
                    SettingsManager.Suspend = !SettingsManager.Suspend;
                    break;
                case "LockQueue":
                    SettingsManager.LockQueue = !SettingsManager.LockQueue;
                    break;
                case "AutoQueue":
                    SettingsManager.Mode = QueueMode.Auto;
                    NotifyPropertyChanged("ManualQueue");
                    break;
                case "ManualQueue":
                    SettingsManager.Mode = QueueMode.Manual;
                    NotifyPropertyChanged("AutoQueue");
                    break;
                case "AllowDuplicates":
                    SettingsManager.AllowDuplicates = !SettingsManager.AllowDuplicates;
                    break;
                case "ClearClipboardStartup":
                    SettingsManager.CleanOnStartup = !SettingsManager.CleanOnStartup;
                    break;
                case "ClearClipboardExit":
                    SettingsManager.CleanOnExit = !SettingsManager.CleanOnExit;
                    break;
                case "ConfirmExit":
                    SettingsManager.PromptExit = !SettingsManager.PromptExit;
                    break;
                case "CloseToTray":
                    SettingsManager.CloseToTray = !SettingsManager.CloseToTray;
                    break;
                case "MinimizeToTray":
                    SettingsManager.MinimizeToTray = !SettingsManager.MinimizeToTray;
                    break;
                case "MinimizeOnStartup":
                    SettingsManager.MinimizeOnStartup = !SettingsManager.MinimizeOnStartup;
                    break;
            }

            // The parameter doubles as the name of the property being refreshed.
            NotifyPropertyChanged(parameter);
            ComputeStatus();
        }

        private void SettingsManager_SettingsChanged()
        {
            ComputeStatus();
        }

        #endregion

        #region Statistics

        public string StatisticsCnt
        {
            // The n0 format adds group separators and drops decimals; with a comma-grouping
            // culture, 12345 becomes "12,345".
            get { return string.Format("{0:n0}", StatisticsManager.Current.ContentItemCount); }
        }
        public string StatisticsSizeLast
        {
            // Bytes are divided by 1024 and rounded to two places. For example, 1536 bytes gives
            // 1.5 and shows as "1.50 Kb".
            get { return string.Format("{0:n2}", Math.Round(StatisticsManager.Current.LastSizeBytes / 1024.0, 2)) + " Kb"; }
        }
        public string StatisticsSize
        {
            get
            {
                return
                    "(" +
                    string.Format("{0:n2}", Math.Round(StatisticsManager.Current.ContentSizeTotalBytes / 1024.0, 2)) +
                    " Kb)";
            }
        }
        public string StatisticsAvg
        {
            get
            {
                // This check prevents division by zero. With no items the result is "0.0" with no
                // unit. For example, 3072 bytes over 2 items gives 1.5 and shows as "1.50 Kb".
                if (StatisticsManager.Current.ContentItemCount > 0)
                {
                    return string.Format("{0:n2}", Math.Round(StatisticsManager.Current.ContentSizeTotalBytes
                        / 1024.0 / StatisticsManager.Current.ContentItemCount, 2)) + " Kb";
                }
                return "0.0";
            }
        }

        #endregion


        #region Status 

        public string Status { get; set; }
        public Visibility StatusIconVisibility { get; set; }

        /// <summary>
        /// The tray icon flags are updated first, and then the first matching state wins:
        /// Suspended, then LockQueue, then Manual mode, then ready. Only the first three show the
        /// warning icon.
        /// </summary>
        private void ComputeStatus()
        {
            _trayIcon.HandleSettingChange(TraySettingChangeType.Suspended, SettingsManager.Suspend);
            _trayIcon.HandleSettingChange(TraySettingChangeType.LockHistory, SettingsManager.LockQueue);
                
            if (Suspended)
            {
                HandleSetStatus("Clipboard Management is suspended.", true);
            }
            else if (SettingsManager.LockQueue)
            {
                HandleSetStatus("Queue is locked.", true);
            }
            else if (ManualQueue)
            {
                // In manual mode the tray hover text is shorter than the status line.
                HandleSetStatus("Manual Queue Mode is set.  Copying text will automatically open Clipper.", "Manual Queue Mode", true);
            }
            else
            {
                HandleSetStatus("Ready.", "Windows Clipboard Extender", false);
            }
        }
        private void HandleSetStatus(string status, bool isWarning)
        {
            HandleSetStatus(status, status, isWarning);
        }
        /// <summary>
        /// Status and StatusIconVisibility are plain auto-properties, so these explicit
        /// notifications are the only thing that refreshes their bindings.
        /// </summary>
        private void HandleSetStatus(string status, string trayStatus, bool isWarning)
        {
            Status = status;
            StatusIconVisibility = isWarning ? Visibility.Visible : Visibility.Collapsed;
            NotifyPropertyChanged("Status");
            NotifyPropertyChanged("StatusIconVisibility");
            _trayIcon.SetHoverStatus(trayStatus);
        }

        #endregion

        #region General 

        /// <summary>
        /// This holds the next window in the clipboard viewer chain. InitInterceptor sets it, and
        /// HandleChangeDBChainEvent replaces it when that window leaves the chain.
        /// </summary>
        public IntPtr ClipboardWindowHandle { get; set; }

        // Commands
        public ICommand KeySetupCommand { get; set; }
        public ICommand OpenQuickViewCommand { get; set; }
        public ICommand ClearClipboardCommand { get; set; }
        public ICommand ResetStatisticsCommand { get; set; }
        public ICommand AboutCommand { get; set; }
        /// <summary>
        /// TestCommand reads this property each time it executes, not when the command is built, so
        /// assigning it later still takes effect.
        /// </summary>
        public Action TestCommandCallback { get; set; }
        public ICommand TestCommand { get; set; }

        /// <summary>
        /// The statistics properties are computed in their getters, so raising these notifications
        /// is enough to show fresh values.
        /// </summary>
        private void UpdateStatistics()
        {
            NotifyPropertyChanged("StatisticsSizeLast");
            NotifyPropertyChanged("StatisticsCnt");
            NotifyPropertyChanged("StatisticsSize");
            NotifyPropertyChanged("StatisticsAvg");
        }

        #endregion
    }
}
