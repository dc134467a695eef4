using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace RalraRia.BaseForm
{
    [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
    public class BaseFormNotifyIcon : Form
    {
        public const int SC_CLOSE = 0xF060;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_QUERYENDSESSION = 0x11;

        private const string CLOSE_PROMPT_MESSAGE = "Are you sure you want to exit {0}?";

        #region -- Members --

        private System.Timers.Timer _blinkTimer;
        private bool _blinkOff = true;
        private Icon _lastIconBlick;
        private Icon _blankIcon;
        private int _blinkSyncObject;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private NotifyIcon _notifyIcon;

        #endregion

        #region -- ctor --

        public BaseFormNotifyIcon()
        {
            // Used by VS Form Designer!
            if (RalraRia.helper.SystemHelper.IsRunTime)
            {
                // This constructor is only for the designer. It fails at run time because it
                // builds no tray icon and sets no name.
                throw new Exception("Empty Constructor for BaseFormNotifyIcon cannot be used at RunTime.");
            }
        }

        public BaseFormNotifyIcon(string appName)
        {
            InitializeComponent();

            ApplicationName = appName;
            CommonInit();
        }

        /// <summary>
        /// The Tray members need _notifyIcon, and only InitializeComponent creates it, so it must
        /// run before they are set.
        /// </summary>
        public BaseFormNotifyIcon(string appName, Icon trayIcon, string trayText)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            ApplicationName = appName;
            TrayIcon = trayIcon;
            TrayText = trayText;

            // With no taskbar button, OnResize hides the form on minimize, and only the tray icon
            // brings it back.
            ShowInTaskbar = false; // Can still bring up using notify tray icon.
            CommonInit();
        }

        private void CommonInit()
        {
            // The default prompt contains {0}, which OnFormClosing fills with ApplicationName.
            PromptCloseMessage = CLOSE_PROMPT_MESSAGE;
            ShowBaloonTips = true;
        }

        #endregion

        #region -- Data Methods --

        protected string ApplicationName
        {
            get;
            set;
        }

        /// <summary>
        /// Hides form/control on close instead of closing. Can be brought back 
        /// from the tray icon.
        /// </summary>
        protected bool MinimizeOnClose { get; set; }

        protected bool ForceShutdown { get; set; }
        protected bool PromptClose { get; set; }

        protected string PromptCloseMessage { get; set; }

        protected bool ShowBaloonTips { get; set; }

        protected Icon TrayIcon
        {
            get { return _notifyIcon.Icon; }
            set { _notifyIcon.Icon = value; }
        }

        protected string TrayText
        {
            get { return _notifyIcon.Text; }
            set
            {
                // NotifyIcon rejects text of 64 characters or more, so it is cut to 63. A 70
                // character name keeps its first 63.
                if (value.Length >= 64)
                {
                    value = value.Substring(0, 63);
                }

                _notifyIcon.Text = value;
            }
        }

        protected ContextMenuStrip TrayMenuStrip
        {
            get { return _notifyIcon.ContextMenuStrip; }
            set { _notifyIcon.ContextMenuStrip = value; }
        }

        protected bool StartWithWindows
        {
            get
            {
                return RalraRia.helper.SystemHelper.IsStartsWithWindows(ApplicationName);
            }
            set
            {
                RalraRia.helper.SystemHelper.StartWithWindows(value,
                                                      ApplicationName,
                                                      Application.ExecutablePath, ""
                                                      );
            }
        }

        #endregion

        #region -- Methods --

        protected void ShowBallowTip(string title, string message, ToolTipIcon icon)
        {
            _notifyIcon.ShowBalloonTip(5000, title, message, icon);
        }

        protected void StartIconBlinking()
        {
            if (_blinkTimer == null)
            {
                // A previous stop leaves this at -1, which would block every tick, so it is reset
                // before the new timer starts.
                _blinkSyncObject = 0;
                _blinkTimer = new System.Timers.Timer();
                _blinkTimer.Interval = 500;
                _blinkTimer.Elapsed += new System.Timers.ElapsedEventHandler(_blinkTimer_Elapsed);
                _blinkTimer.Start();
            }
        }

        protected void StopIconBlinking()
        {
            if (_blinkTimer != null)
            {
                _blinkTimer.Stop();

                // Give a bit time to stop and restore any current icon...
                const int MAX_SLOTS = (1000 / 2); // wait just max of 500ms.
                // Each try swaps 0 for -1 and only succeeds while no tick is running. Once the
                // value is -1, later ticks fail their own swap and do nothing. There are at most
                // 500 tries of about 1 ms each, so this waits about half a second at most.
                for (int i = 0; Interlocked.CompareExchange(ref _blinkSyncObject, -1, 0) != 0 && i < MAX_SLOTS; i++)
                {
                    Thread.Sleep(1);
                }

                // A stop between the two ticks of a blink leaves the blank icon showing, so the
                // saved icon is put back.
                if (!_blinkOff)
                {
                    _notifyIcon.Icon = _lastIconBlick;
                    _blinkOff = true;
                }

                // IsBlinking reports false from here on, and a new start builds a new timer.
                _blinkTimer = null;
            }
        }

        protected bool IsBlinking
        {
            get { return _blinkTimer != null; }
        }

        private void _blinkTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick runs only when the value is 0. System.Timers.Timer raises Elapsed on pool
            // threads, so it skips when another tick is still running or when stop has claimed the
            // value with -1.
            if (Interlocked.CompareExchange(ref _blinkSyncObject, 1, 0) == 0)
            {
                try
                {
                    // Ticks alternate. One saves the current icon and shows a blank 16x16 one, and
                    // the next puts the saved icon back. The blank icon is made once and reused.
                    if (_blinkOff)
                    {
                        _lastIconBlick = _notifyIcon.Icon;
                        if (_blankIcon == null)
                        {
                            using (Bitmap blank = new Bitmap(16, 16))
                            {
                                _blankIcon = Icon.FromHandle(blank.GetHicon());
                            }
                        }
                        _notifyIcon.Icon = _blankIcon;
                    }
                    else
                    {
                        // restore original
                        _notifyIcon.Icon = _lastIconBlick;
                    }

                    _blinkOff = !_blinkOff;
                }
                catch (Exception ex)
                {
                    _blinkSyncObject = 0;
                    Console.Out.WriteLine(ex.Message + "\n\n" + ex.StackTrace);
                    _notifyIcon.Icon = Icon;
                }
                finally
                {
                    _blinkSyncObject = 0;
                }
            }
        }
        #endregion

        #region -- Event Handling --

        /// <summary>
        /// Hides form on close instead of closing. Can be brought back from the
        /// tray icon.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Set when Windows asks to end the session, so the close below is not turned into a
            // hide and the exit prompt is skipped. The message still goes on to the base handler.
            if (m.Msg == WM_QUERYENDSESSION)
            {
                ForceShutdown = true;
            }
            else if (m.Msg == WM_SYSCOMMAND)
            {
                int WParam = m.WParam.ToInt32();
                // Only the system close command is caught here. Closing from code goes straight
                // through OnFormClosing.
                if (WParam == SC_CLOSE && MinimizeOnClose && !ForceShutdown)
                {
                    // Hide form if only need to close the window.
                    this.Hide();
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Sealed for no overridding! OnFormClosing is used! This is added to make 
        /// sure there is a structured pattern used for closing.
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnClosing(CancelEventArgs e)
        {
            // Sealed so that derived forms put their close logic in ApplicationClosing instead.
            base.OnClosing(e);
            // Do not make any changes! OnFormClosing is used! This is added to
            // make sure there is a structured pattern used for closing.
        }

        protected sealed override void OnFormClosing(FormClosingEventArgs e)
        {
            // Check should we be prompting the user?
            if (!ForceShutdown && PromptClose)
            {
                string message = PromptCloseMessage;
                // A message without the placeholder is shown as it stands.
                if (PromptCloseMessage.Contains("{0}"))
                {
                    message = string.Format(message, ApplicationName);
                }

                if (MessageBox.Show(message, ApplicationName + " - Closing",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                {
                    // Cancel this message
                    e.Cancel = true;
                    // Cancelling returns early, so ApplicationClosing and the FormClosing event
                    // are both skipped.
                    return;
                }
            }

            // This runs before base.OnFormClosing raises FormClosing. A handler that cancels there
            // is too late to stop it.
            ApplicationClosing();

            base.OnFormClosing(e);
        }

        protected sealed override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!ShowInTaskbar && FormWindowState.Minimized == WindowState)
            {
                // On ShowInTaskbar=false, we just hide the form to give the 
                // illusion that the application is going to the tray.
                this.Hide();
            }
        }

        protected virtual void ApplicationClosing()
        {
            // Override to control. Or use Delegates to raise an event here.
        }

        protected virtual void OnNotifyIconDoubleClick(object sender, EventArgs e)
        {
        }
        #endregion

        #region -- IDisposable --

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [SuppressMessage("ReSharper", "CSharpWarnings::CS1591")]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region -- Designer generated code --

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("ReSharper", "CSharpWarnings::CS1591")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._notifyIcon = new NotifyIcon(components);

            this.SuspendLayout();
            // 
            // _notifyIcon
            // 
            this._notifyIcon.Text = "**RENAME NOTIFY ICON**";
            this._notifyIcon.Visible = true;
            this._notifyIcon.DoubleClick += new EventHandler(OnNotifyIconDoubleClick);
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Name = "BaseFormNotifyIcon";
            this.Text = "BaseFormNotifyIcon";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
