#region Namespace Imports

using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RalraRia.helper;

#endregion

namespace RalraRia.Tools {
    /// <summary>
    /// Create a tool from this class.
    /// </summary>
    /// 
    public class EvdaLorToolBaseForm : Form, IEvdaLorTool {
        #region Public Static Members

        /// <summary>
        /// Name of the management assembly that hosts managed tools.
        /// </summary>
        public const string MANAGEMENT_ASSEMBLY_NAME = "EvdaLorTools";

        /// <summary>
        /// Is this tool being managed by the EvdaLorTools Management suite?
        /// </summary>
        public static bool IsManagedTool { get; set; }

        /// <summary>
        /// Runs once per process. A tool counts as managed when the entry assembly's name contains
        /// MANAGEMENT_ASSEMBLY_NAME, and this flag then forces the tray settings in GetSettings.
        /// </summary>
        static EvdaLorToolBaseForm() {
            if (IsRunTime) {
                IsManagedTool = Assembly.GetEntryAssembly().GetName().Name.Contains(MANAGEMENT_ASSEMBLY_NAME);
            }
        }
        #endregion

        #region Private Members

        private IToolSettings _evdaLorToolSettings;
        private MenuStrip _applicationMenu;
        private static Mutex _mutex;
        private bool _starting;
        private bool _running;
        private bool _exiting;
        private bool _instanceChecked;
        private int _appMenuSettingsMenuOverride = -1;
        private int _appMenuSettingsMenuIndexOverride = -1;

        #endregion

        #region Constructors

        public EvdaLorToolBaseForm() {
            if (IsRunTime) {
                throw new Exception("Must call EvdaLorToolBaseForm(IToolSettings) constructor.");
            }
        }

        public EvdaLorToolBaseForm(IToolSettings settingInterface) {
            //Load settings for tool.
            if (IsRunTime) {
                if (settingInterface != null) {
                    _evdaLorToolSettings = settingInterface;
                } else {
                    // With no settings source passed in, the settings are keyed by ToolName, which
                    // is ApplicationName. The file therefore becomes "<ApplicationName>.settings".
                    _evdaLorToolSettings = new EvdaLorToolSettings<DefaultToolSettings>(ToolName);
                }

                DefaultToolSettings settings = GetSettings();
                // The window is minimized and hidden before it is ever shown, so a start-minimized
                // tool comes up with only its tray icon.
                if (settings.StartMinimized) {
                    WindowState = FormWindowState.Minimized;
                    Hide();
                }

                if (settings.MinimizeToTray) {
                    ShowInTaskbar = false;
                } else {
					ShowInTaskbar = true;
				}

                //Add event to detect user ending this session.
                SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            }
        }

        #endregion

        #region Public Static Members

        /// <summary>
        /// Gets a value indicating whether the tool is running.
        /// </summary>
        /// <value><c>true</c> if running; otherwise, <c>false</c>.</value>
        public static bool IsRunTime {
            get { return SystemHelper.IsRunTime; }
        }

        #endregion

        #region Events

        private event EvdaLorToolEventHandler AppOpenedEventHandler;
        /// <summary>
        /// This event is raised when the tool has been shown.
        /// </summary>
        public event EvdaLorToolEventHandler AppOpenedEvent {
            add { AppOpenedEventHandler += value; }
            remove { AppOpenedEventHandler -= value; }
        }

        private event EvdaLorToolEventHandler AppClosedEventHandler;
        public event EvdaLorToolEventHandler AppClosedEvent {
            add { AppClosedEventHandler += value; }
            remove { AppClosedEventHandler -= value; }
        }

        private event EvdaLorToolIconEventHandler TrayIconChangeEventHandler;
        public event EvdaLorToolIconEventHandler TrayIconChangeEvent {
            add { TrayIconChangeEventHandler += value; }
            remove { TrayIconChangeEventHandler -= value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether multiple instances of the application can run simultaneously.
        /// </summary>
        /// <value><c>true</c> based on if multiple instances are allowed; otherwise, <c>false</c>.</value>
        public bool AllowMultipleInstances { get; set; }  

        #endregion

        #region Public Methods
        /// <summary>
        /// Raises the tool icon changed event to indicate that the tool icon has been updated.
        /// </summary>
        public void NotifyTrayIconChanged() {
            if (TrayIconChangeEventHandler != null) {
                TrayIconChangeEventHandler(this, ApplicationNotifyIcon.Icon);
            }
        }

        /// <summary>
        /// Registers the menu strip for applying integrating settings.
        /// </summary>
        /// <param name="menuStrip">The menu strip.</param>
        public void RegisterMenuStrip(MenuStrip menuStrip) {
            if (IsRunTime) {
                _applicationMenu = menuStrip;               
            }
        }

        /// <summary>
        /// Gets or sets the index of the settings menu override to specify settings in a non-default (first) menu item.
        /// </summary>
        /// <value>The index of the settings menu override.</value>
        public int SettingMenuOverride {
            get { return _appMenuSettingsMenuOverride; }
            set {
                _appMenuSettingsMenuOverride = value;
            }
        }

        /// <summary>
        /// Gets or sets the settings menu index override to specify setting placement with a non-default (last) position in the specified menu.
        /// </summary>
        /// <value>The settings menu index override.</value>
        public int SettingsMenuIndexOverride {
            get { return _appMenuSettingsMenuIndexOverride; }
            set {
                _appMenuSettingsMenuIndexOverride = value;
            }
        }

        /// <summary>
        /// Gets the settings for the tool.
        /// </summary>
        /// <returns></returns>
        public DefaultToolSettings GetSettings() {
            // For managed tools this changes the stored settings object itself, so a later Save
            // writes these forced true values to the file.
            DefaultToolSettings settings = _evdaLorToolSettings.GetDefaultToolSettings();
            if (IsManagedTool) {
                //These are all handled via the EvdaLorTools interface for managed tools.
                settings.MinimizeToTray = true;
                settings.CloseToTray = true;
                settings.StartMinimized = true;
            }
            return settings;
        }

        #endregion

        #region Other Protected Methods

        protected virtual ToolStripMenuItem[] AdditionalSettingsMenuItems() {
            return null;
        }

        /// <summary>
        /// Inserts the tray option items into one drop-down of the registered menu. Menu index 0
        /// and a position near the end are the defaults when no override is set.
        /// </summary>
        private void IntegrateSettingsIntoMenu() {
            if (_applicationMenu != null) {
                int menuIndex = (_appMenuSettingsMenuOverride == -1) ? 0 : _appMenuSettingsMenuOverride;

                if (menuIndex >= _applicationMenu.Items.Count) {
                    throw new Exception("There are less then " + menuIndex + " menus in " + _applicationMenu.Name);
                }

                //Find the Index to add this.
                int insertIndex = -1;

                if (_appMenuSettingsMenuIndexOverride == -1) {
                    // The default position is two before the end. For example, 5 items give index
                    // 3, and a separator at 3 moves it to 4, so the new items go just before the
                    // last item. With fewer than two items the new items go first.
                    insertIndex = Math.Max(0, (_applicationMenu.Items[menuIndex] as ToolStripMenuItem).DropDownItems.Count - 2);
                    if (insertIndex < (_applicationMenu.Items[menuIndex] as ToolStripMenuItem).DropDownItems.Count && (_applicationMenu.Items[menuIndex] as ToolStripMenuItem).DropDownItems[insertIndex] is ToolStripSeparator) {
                        insertIndex++;
                    }
                } else {
                    if (_appMenuSettingsMenuIndexOverride >= (_applicationMenu.Items[menuIndex] as ToolStripMenuItem).DropDownItems.Count) {
                        throw new Exception("There are less then " + _appMenuSettingsMenuIndexOverride + " items in " + _applicationMenu.Items[menuIndex].Name);
                    }
                    insertIndex = _appMenuSettingsMenuIndexOverride;
                }

                ToolStripMenuItem settingsMenuItem = (ToolStripMenuItem)_applicationMenu.Items[menuIndex];

				//Only allow these to be adjusted if the tool is not managed.
				if (!IsManagedTool) {
					DefaultToolSettings evdaLorSettings = GetSettings();

					// Each Insert at the same index pushes earlier items down. The final order is
					// Close To Tray, Minimize To Tray, Minimize On Startup, then the separator.
					settingsMenuItem.DropDownItems.Insert(insertIndex, new ToolStripSeparator());
					settingsMenuItem.DropDownItems.Insert(insertIndex, CreateSettingMenuItem(("Minimize On Startup"), "StartMinimized", evdaLorSettings.StartMinimized, true));
					settingsMenuItem.DropDownItems.Insert(insertIndex, CreateSettingMenuItem(("Minimize To Tray"), "MinimizeToTray", evdaLorSettings.MinimizeToTray, true));
					settingsMenuItem.DropDownItems.Insert(insertIndex, CreateSettingMenuItem(("Close To Tray"), "CloseToTray", evdaLorSettings.CloseToTray, true));
				}
                ToolStripMenuItem[] additionalSettingsItems = AdditionalSettingsMenuItems();

                if ((additionalSettingsItems != null) && (additionalSettingsItems.Length > 0)) {
                    // The extra items go in at the same index, above the tray items. Because of
                    // the repeated Insert, they appear in reverse array order.
                    settingsMenuItem.DropDownItems.Insert(insertIndex, new ToolStripSeparator());
                    foreach (ToolStripMenuItem item in additionalSettingsItems) {
                        settingsMenuItem.DropDownItems.Insert(insertIndex, item);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the user changes an item in the menu strip from the settings perspective and allows the ability to cancel the settings, by setting e.Cancel = true.
        /// </summary>
        /// <param name="item">The ToolStripMenuItem item.</param>
        /// <param name="e">The setting's e.</param>
        public virtual void OnSettingsMenuItemClick(ToolStripMenuItem item, CancelEventArgs e) {
            //Stub
        }

        private void settingsMenuItem_Click(object sender, EventArgs e) {
            if (sender is ToolStripMenuItem) {
                ToolStripMenuItem clickedItem = (ToolStripMenuItem)sender;
                CancelEventArgs ce = new CancelEventArgs();
                OnSettingsMenuItemClick(clickedItem, ce);

                // A cancelled click leaves the setting as it is, but the settings are still saved,
                // so changes made in OnSettingsMenuItemClick are kept.
                if (ce.Cancel) {
                    _evdaLorToolSettings.Save();
                    return;
                }

                DefaultToolSettings evdaLorSettings = GetSettings();

                // The menu item's Name, set by CreateSettingMenuItem, selects which setting to
                // flip. The check mark then mirrors the new value.
                switch (clickedItem.Name) {
                    case "MinimizeToTray":
                        evdaLorSettings.MinimizeToTray = !evdaLorSettings.MinimizeToTray;
                        clickedItem.Checked = evdaLorSettings.MinimizeToTray;
                        break;
                    case "CloseToTray":
                        evdaLorSettings.CloseToTray = !evdaLorSettings.CloseToTray;
                        clickedItem.Checked = evdaLorSettings.CloseToTray;
                        break;
                    case "StartMinimized":
                        evdaLorSettings.StartMinimized = !evdaLorSettings.StartMinimized;
                        clickedItem.Checked = evdaLorSettings.StartMinimized; ;
                        break;
                    default:
                        MessageBox.Show("'" + clickedItem.Text + "' is not implemented.  Clicking has no affect", "Oops!");
                        return;
                }

                _evdaLorToolSettings.Save();
            }
        }

        protected void SaveSettings() {
            _evdaLorToolSettings.Save();
        }

        protected ToolStripMenuItem CreateSettingMenuItem(string text, string name, bool check, bool enabled) {
            ToolStripMenuItem item = new ToolStripMenuItem();

            item.Text = text;
            item.Name = name;
            item.Checked = check;
            item.Enabled = enabled;
            item.Click += settingsMenuItem_Click;

            return item;
        }

        #endregion

        #region IEvdaLorTools Interface Implementation

        #region Properties

        public string ToolName { get { return ApplicationName; } }
        public string ToolDescription { get { return ApplicationDescription; } }
        public string ToolVersion { get { return ApplicationVersion; } }
        public Image ToolTrayIcon { get { return ApplicationImageIcon; } }
        public ContextMenuStrip ToolTrayMenu { get { return ApplicationTrayMenu; } }
        public Type FormType { get { return GetType(); } }

        /// <summary>
        /// Gets a value indicating whether the tool is running.
        /// </summary>
        /// <value><c>true</c> if running; otherwise, <c>false</c>.</value>
        public bool Running { get { return _running; } }

        /// <summary>
        /// Gets a value indicating whether the tool is starting.
        /// </summary>
        /// <value><c>true</c> if starting; otherwise, <c>false</c>.</value>
        public bool Starting { get { return _starting; } }

        /// <summary>
        /// Gets a value indicating whether this tool is exiting.
        /// </summary>
        /// <value><c>true</c> if exiting; otherwise, <c>false</c>.</value>
        public bool Exiting { get { return _exiting; } }

        public bool Disposed { get { return base.IsDisposed; } }

        #endregion

        #region Public Methods

        public virtual void StartTool() {
            _starting = true;
            base.Show();
        }

        public void ShowTrayIcon(bool show) {
            NotifyIcon notifyIcon = ApplicationNotifyIcon;

            //Its ok if non-existent.  It'll just not show anyway.
            if (notifyIcon != null) {
                notifyIcon.Visible = show;
            }
        }

        bool IEvdaLorTool.TrayIconVisible {
            get {
                //If it wasn't there then its ok because its obvisouly not visible
                NotifyIcon notifyIcon = ApplicationNotifyIcon;

                return (notifyIcon != null) && notifyIcon.Visible;
            }
        }

        public virtual void RestoreTool() {
            Show();
            Activate();
            if (WindowState == FormWindowState.Minimized) {
                WindowState = FormWindowState.Normal;
            }
        }

        public virtual void ExitTool() {
            // Setting this first makes OnFormClosing skip the close-to-tray redirect, so Close
            // really closes the window.
            UserInitiatedExit = true;
            Close();
        }

        public void RefreshToolTrayMenu() {
            OnTrayMenuRefresh();
        }

        #endregion

        #endregion

        #region Properties

        public virtual bool UserInitiatedExit { get; set; }

        #endregion

        #region Virtual Methods and members

        #region Virtual Meta Data

        /// <summary>
        /// Besides being the displayed name, this value is part of the instance mutex name and,
        /// through ToolName, the default settings file name.
        /// </summary>
        public virtual string ApplicationName { get { return Application.ProductName; } }

        public virtual string ApplicationDescription { get { return "A EvdaLorTool"; } }

        /// <summary>
        /// This reports the version of the assembly that contains this base class, not the assembly
        /// of the derived tool.
        /// </summary>
        public virtual string ApplicationVersion { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }

        public virtual Image ApplicationImageIcon { get { return new Bitmap(16, 16); } }

        public virtual ContextMenuStrip ApplicationTrayMenu {
            get {
                // Tools without a NotifyIcon have no tray menu, so null here is normal.
                if (ApplicationNotifyIcon == null) {
                    return null;
                }

                return ApplicationNotifyIcon.ContextMenuStrip;
            }
        }

        public virtual NotifyIcon ApplicationNotifyIcon { get { return null; } }

        #endregion

        #region Virtual Callbacks

        public virtual void ApplicationLoading() { }

        public virtual void ApplicationOpening() { }

        public virtual void ApplicationClosing(FormClosingEventArgs e) { }

        public virtual void ApplicationClosed() { }

        public virtual void OnTrayMenuRefresh() { }

        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Sealed so the settings menu is always added. It runs after ApplicationLoading, so menus
        /// the subclass builds there are already present.
        /// </summary>
        protected sealed override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            ApplicationLoading();
            IntegrateSettingsIntoMenu();
        }

        /// <summary>
        /// Clears Starting and sets Running before subscribers and ApplicationOpening run, so they
        /// see the tool as running.
        /// </summary>
        protected sealed override void OnShown(EventArgs e) {
            _starting = false;
            _running = true;
            //Trigger the event
            if (AppOpenedEventHandler != null) {
                AppOpenedEventHandler(this);
            }
            ApplicationOpening();
            base.OnShown(e);
        }

        /// <summary>
        /// Unless the close came through ExitTool, Close To Tray turns the close into a minimize.
        /// OnResize can then hide the window to the tray.
        /// </summary>
        protected sealed override void OnFormClosing(FormClosingEventArgs e) {
            if (!UserInitiatedExit) {
                if (GetSettings().CloseToTray) {
                    e.Cancel = true;
                    WindowState = FormWindowState.Minimized;
                    return;
                }
            }

            // Exiting stays true only between here and OnFormClosed. If ApplicationClosing cancels
            // the close, the flag is left set.
            _exiting = true;
            ApplicationClosing(e);

            if (!e.Cancel) {
                base.OnFormClosing(e);
            }
        }

        protected sealed override void OnFormClosed(FormClosedEventArgs e) {
            _exiting = false;
            _running = false;
            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;

            // Releases the single-instance mutex, so a new copy can start once this window has
            // closed.
            if (_mutex != null) {
                _mutex.Close();
                _mutex = null;
            }
			//Trigger the event
            if (AppClosedEventHandler != null) {
                AppClosedEventHandler(this);
            }
            ApplicationClosed();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The instance check runs when the window is first shown, once the derived tool's
        /// constructor has set AllowMultipleInstances. A second copy throws here instead of
        /// opening a window.
        /// </summary>
        protected override void SetVisibleCore(bool value) {
            if (value && IsRunTime && !_instanceChecked) {
                if (!AllowMultipleInstances) {
                    if (!IsOnlyInstanceRunning(ApplicationName)) {
                        throw new Exception(ApplicationName + " is already running.");
                    }
                }
                _instanceChecked = true;
            }
            base.SetVisibleCore(value);
        }

        protected virtual void OnBeforeResize(CancelEventArgs ce) { }

        /// <summary>
        /// Sealed so minimize-to-tray always applies. OnBeforeResize can cancel it, and cancelling
        /// also skips base.OnResize.
        /// </summary>
        protected sealed override void OnResize(EventArgs e) {
            CancelEventArgs ce = new CancelEventArgs();
            OnBeforeResize(ce);

            if (ce.Cancel) {
                return;
            }

            if (IsRunTime) {
                if (GetSettings().MinimizeToTray) {
                    if (WindowState == FormWindowState.Minimized) {
                        // Hiding on minimize is what moves the window to the tray. RestoreTool
                        // shows it again.
                        Hide();
                    }
                }
            }
            base.OnResize(e);
        }

        #endregion

        #region Private Methods

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e) {
            ExitTool();
        }

        /// <summary>
        /// The mutex name includes the user name, so the single-instance check is per user. The
        /// "Global\" prefix makes it span sessions. The mutex is kept in a static field so it stays
        /// owned until OnFormClosed releases it.
        /// </summary>
        private static bool IsOnlyInstanceRunning(string applicationName) {
            bool createdNew;
            string mutexName = @"Global\" + "EvdaLor" + applicationName + "_MUTEX_" + SystemInformation.UserName;
            _mutex = new Mutex(true, mutexName, out createdNew);

            // If another process already created the mutex, the field is cleared. OnFormClosed
            // then has nothing of its own to release.
            if (!createdNew) {
                //App is already running...
                _mutex = null;
                return false;
            }

            if (!_mutex.WaitOne(0, false)) {
                _mutex = null;
                return false;
            }

            return true;
        }

        #endregion
    }
}
