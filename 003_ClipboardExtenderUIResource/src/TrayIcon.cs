/*
 * Shows a notification-area icon whose menu items and double-click turn user actions into
 * Messenger messages. The rest of the program can set the icon's tooltip and update the two toggle
 * items. The constructor builds the icon and its menu at once and makes the icon visible.
 * HandleSettingChange later finds menu items by the names set in SetupContextMenu, so those names
 * and the lookups must match. Close only hides the icon.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ClipboardExtenderUIResource
{
    public enum TraySettingChangeType
    {
        Suspended, LockHistory
    }

    public class TrayIcon
    {
        private NotifyIcon _icon;

        /// <summary>
        /// The property is itself named Messenger, so the getter needs the full namespace to reach
        /// the class.
        /// </summary>
        private Messenger Messenger
        {
            get { return ClipboardExtenderUIResource.Messenger.Instance; }
        }

        public Action DoubleClick { get; set; }

        public TrayIcon()
        {
            InitNotifyIcon();
        }

        public void Close()
        {
            _icon.Visible = false;
        }

        private void InitNotifyIcon()
        {
            _icon = new NotifyIcon();
            _icon.Icon = ResourceUtils.TrayDefaultIcon;
            _icon.Visible = true;
            // A double-click sends OpenMainWindow, the same message as the bold Restore item.
            _icon.DoubleClick += (sender, args) =>
                {
                    ClipboardExtenderUIResource.Messenger.Instance.SendMessage(ModelMessages.OpenMainWindow);
                };

            SetupContextMenu();
        }

        public void SetHoverStatus(string status)
        {
            // The status follows a fixed prefix in the tooltip, e.g. "Suspended" is shown as the
            // prefix, a dash, then "Suspended".
            _icon.Text = String.Format("Clipper - {0}", status);
        }

        /// <summary>
        /// The value is the new state of the setting: true means suspended or locked, and the menu
        /// then offers the opposite action. E.g. Suspended with true shows "Resume", and
        /// LockHistory with true shows "Unlock History" with the unlock image.
        /// </summary>
        public void HandleSettingChange(TraySettingChangeType type, bool value)
        {
            switch (type)
            {
                case TraySettingChangeType.Suspended:
                    {
                        // The lookup uses the item's name "Suspend", which stays fixed while the
                        // visible text changes between Suspend and Resume.
                        var item = FindMenuItem("Suspend");
                        if (value)
                        {
                            item.Text = "Resume";
                        }
                        else
                        {
                            item.Text = "Suspend";
                        }
                    }
                    break;
                case TraySettingChangeType.LockHistory:
                    {
                        var item = FindMenuItem("Lock");
                        if (value)
                        {
                            item.Text = "Unlock History";
                            item.Image = ResourceUtils.UnlockImageIcon;
                        }
                        else
                        {
                            item.Text = "Lock History";
                            item.Image = ResourceUtils.LockImageIcon;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the Suspend and Lock History items get names, because HandleSettingChange finds
        /// them by name; the others pass null. Each handler only sends a message, so the work is
        /// done by whoever registered for it.
        /// </summary>
        private void SetupContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(CreateMenuItem("Restore", null, null, isDefault: true, handler: () =>
                {
                    Messenger.SendMessage(ModelMessages.OpenMainWindow);
                }));
            menu.Items.Add(CreateSeparator());
            menu.Items.Add(CreateMenuItem("Open Quick View...", null, ResourceUtils.OpenQuickViewIcon, () =>
                {
                    Messenger.SendMessage(ModelMessages.OpenQuickView);
                }));
            menu.Items.Add(CreateMenuItem("Key Setup...", null, ResourceUtils.KeySetupIcon, () =>
                {
                    Messenger.SendMessage(ModelMessages.OpenKeySetup);
                }));
            menu.Items.Add(CreateSeparator());
            menu.Items.Add(CreateMenuItem("Suspend", "Suspend", () =>
                {
                    Messenger.SendMessage(ModelMessages.ToggleSuspend);
                }));
            // The item starts with the lock image, to match the unlocked state.
            menu.Items.Add(CreateMenuItem("Lock History", "Lock", ResourceUtils.LockImageIcon, () =>
                {
                    Messenger.SendMessage(ModelMessages.ToggleLockHistory);
                }));
            menu.Items.Add(CreateSeparator());
            menu.Items.Add(CreateMenuItem("Exit", null, () =>
                {
                    Messenger.SendMessage(ModelMessages.ExitMainWindow);
                }));

            _icon.ContextMenuStrip = menu;
        }

        private ToolStripMenuItem CreateMenuItem(string text, string name, Action handler)
        {
            return CreateMenuItem(text, name, null, isDefault: false, handler: handler);
        }

        private ToolStripMenuItem CreateMenuItem(string text, string name, Image image, Action handler)
        {
            return CreateMenuItem(text, name, image, isDefault: false, handler: handler);
        }

        /// <summary>
        /// The shorter overloads forward here with isDefault set to false. The click handler is
        /// adapted to an EventHandler by a lambda that drops the sender and the event args.
        /// </summary>
        private ToolStripMenuItem CreateMenuItem(string text, string name, Image image, bool isDefault, Action handler)
        {
            var item = new ToolStripMenuItem(text, image, (o, e) => handler(), name);

            if (isDefault)
            {
                // The bold text marks the default entry; the new Font copies the item's current
                // font and changes only its style.
                item.Font = new Font(item.Font, FontStyle.Bold);
            }

            return item;
        }

        private ToolStripSeparator CreateSeparator()
        {
            return new ToolStripSeparator();
        }

        private ToolStripMenuItem FindMenuItem(string name)
        {
            // Items.Find with true also searches nested dropdowns and returns every match. The
            // first match is cast to a menu item, so the name must exist in the menu and belong to
            // a ToolStripMenuItem, or the indexing or the cast throws.
            return (ToolStripMenuItem)(_icon.ContextMenuStrip.Items.Find(name, true))[0];
        }
    }
}
