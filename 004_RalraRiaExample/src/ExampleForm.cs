using System;
using System.Drawing;
using System.Windows.Forms;
using RalraRia.KeyMapping;
using RalraRia.Tools;
using RalraRia.UI;

namespace RalraRiaExample
{
    /// <summary>
    /// A tool form: the base form puts the tray settings into the File menu and handles
    /// minimizing and closing to the tray, a single instance and exit.
    /// </summary>
    public class ExampleForm : EvdaLorToolBaseForm
    {
        private readonly NotifyIcon _notifyIcon;
        private readonly KeySequenceControl _keySequence;

        public ExampleForm() : base(null)
        {
            Text = ApplicationName;
            ClientSize = new Size(420, 260);

            var fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&Show Key Sequence", null, (s, e) => ShowKeySequence());
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("E&xit", null, (s, e) => ExitTool());
            var menu = new MenuStrip();
            menu.Items.Add(fileMenu);

            _keySequence = new KeySequenceControl { Dock = DockStyle.Top };
            var output = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
            Controls.Add(output);
            Controls.Add(_keySequence);
            Controls.Add(menu);
            MainMenuStrip = menu;
            RegisterMenuStrip(menu);

            var trayMenu = new ContextMenuStrip();
            trayMenu.Items.Add("&Restore", null, (s, e) => RestoreTool());
            trayMenu.Items.Add("E&xit", null, (s, e) => ExitTool());
            _notifyIcon = new NotifyIcon
            {
                Icon = new ExampleResources().GetIcon(ExampleResources.TRAY_ICON),
                Text = ApplicationName,
                ContextMenuStrip = trayMenu,
                Visible = true
            };
            _notifyIcon.DoubleClick += (s, e) => RestoreTool();

            Console.SetOut(new TextBoxStreamWriter(output));
        }

        public override string ApplicationName { get { return "RalraRia Example"; } }

        public override NotifyIcon ApplicationNotifyIcon { get { return _notifyIcon; } }

        public override void ApplicationOpening()
        {
            Console.WriteLine(ApplicationName + " " + ApplicationVersion + " started.");
        }

        public override void ApplicationClosed()
        {
            _notifyIcon.Dispose();
        }

        private void ShowKeySequence()
        {
            KeySequence keys = _keySequence.SelectedKeys;
            Console.WriteLine("Keys: " + keys.InputKeysHeld + " + " + keys.InputKeys1 + " + " + keys.InputKeys2);
        }
    }
}
