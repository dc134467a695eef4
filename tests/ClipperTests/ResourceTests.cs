/*
 * Drives the clipboard manager, the tray icon's menu and the messenger through the shared
 * ManagerFacade and Messenger.Instance singletons. Clipboard tests set text and check both the
 * clipboard and the queue that pushed texts go into. Tray tests reach the private notify icon by
 * reflection, click its menu items and check which messages reach handlers registered on the
 * messenger. Because the singletons are shared, values carry GUIDs and queue checks look at
 * positions relative to what each test just wrote.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ClipboardExtenderUIResource;
using ClipboardManager;
using Xunit;

namespace ClipperTests
{
    public class ClipboardWriteTests
    {
        /// <summary>
        /// Calling the empty Init runs TestSetup's static constructor first, so the config folder
        /// and error handler are in place before ManagerFacade loads its files.
        /// </summary>
        public ClipboardWriteTests()
        {
            TestSetup.Init();
        }

        [Fact]
        public void SetClipboardTextPutsTextOnTheClipboardAndPushesIt()
        {
            IClipboardManager clipboard = ManagerFacade.ClipboardManager;
            // GUIDs keep the texts distinct from anything earlier tests left; the second also
            // holds non-ASCII characters to check they survive the round trip.
            string first = "first " + Guid.NewGuid(), second = "zweite \u00fc\u20ac " + Guid.NewGuid();

            Assert.True(clipboard.SetClipboardText(first));
            Assert.True(clipboard.SetClipboardText(second));

            // The latest text stays on the clipboard while the one set before it is pushed to
            // queue position 0.
            Assert.Equal(second, clipboard.GetClipboardText());
            Assert.Equal(first, ManagerFacade.QueueManager.GetClipboardTextFromQueue(0));
        }

        [Fact]
        public void EditAndUnpushedSetLeaveTheQueueAlone()
        {
            IClipboardManager clipboard = ManagerFacade.ClipboardManager;
            clipboard.SetClipboardText("a " + Guid.NewGuid());
            clipboard.SetClipboardText("b " + Guid.NewGuid());
            // Records the queue's head before the steps that must not change it.
            string top = ManagerFacade.QueueManager.GetClipboardTextFromQueue(0);

            // Passing false sets the clipboard without pushing; EditCtrlV also only replaces the
            // clipboard text, and null is refused with false.
            Assert.True(clipboard.SetClipboardText("not pushed", false));
            Assert.Equal("not pushed", clipboard.GetClipboardText());
            clipboard.EditCtrlV("edited");
            Assert.Equal("edited", clipboard.GetClipboardText());
            Assert.False(clipboard.SetClipboardText(null));

            clipboard.SetClipboardText("c " + Guid.NewGuid());
            // After one more pushed set, the recorded head has moved down exactly one place, so
            // none of the steps above added an entry.
            Assert.Equal(top, ManagerFacade.QueueManager.GetClipboardTextFromQueue(1));
        }

        [Fact]
        public void ClearClipboardEmptiesIt()
        {
            ManagerFacade.ClipboardManager.SetClipboardText("to clear", false);

            ManagerFacade.ClipboardManager.ClearClipboard();

            // A cleared clipboard reads back as an empty string, not null.
            Assert.Equal("", ManagerFacade.ClipboardManager.GetClipboardText());
        }
    }

    public class TrayIconTests
    {
        private static ContextMenuStrip Menu(TrayIcon tray)
        {
            // Reads TrayIcon's private _icon field to reach the NotifyIcon and its context menu;
            // renaming that field breaks these tests.
            var icon = (NotifyIcon)typeof(TrayIcon).GetField("_icon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray);
            return icon.ContextMenuStrip;
        }

        [Fact]
        public void EachMenuItemSendsItsMessage()
        {
            var sent = new List<ModelMessages>();
            var expected = new Dictionary<string, ModelMessages>
            {
                { "Restore", ModelMessages.OpenMainWindow },
                { "Open Quick View...", ModelMessages.OpenQuickView },
                { "Key Setup...", ModelMessages.OpenKeySetup },
                { "Suspend", ModelMessages.ToggleSuspend },
                { "Lock History", ModelMessages.ToggleLockHistory },
                { "Exit", ModelMessages.ExitMainWindow },
            };
            foreach (var message in expected.Values)
            {
                // Each message gets a handler on the shared messenger that records it, so the
                // clicks below can be matched to what they sent.
                Messenger.Instance.Register(message, () => sent.Add(message));
            }

            var tray = new TrayIcon();
            try
            {
                foreach (var pair in expected)
                {
                    sent.Clear();
                    // Items are matched by caption; Assert.Single then requires that the click
                    // sent exactly one message, the expected one.
                    foreach (ToolStripItem item in Menu(tray).Items)
                    {
                        if (item.Text == pair.Key)
                        {
                            item.PerformClick();
                        }
                    }
                    Assert.Equal(pair.Value, Assert.Single(sent));
                }
            }
            finally
            {
                // Close runs in finally so the tray icon goes away even when an assert fails.
                tray.Close();
            }
        }

        [Fact]
        public void SettingChangesSwitchTheCaptions()
        {
            var tray = new TrayIcon();
            try
            {
                ToolStripItemCollection items = Menu(tray).Items;

                tray.HandleSettingChange(TraySettingChangeType.Suspended, true);
                tray.HandleSettingChange(TraySettingChangeType.LockHistory, true);
                // Captions switch with the state while the item Names, Suspend and Lock, stay
                // fixed, so lookups by name keep working.
                Assert.Equal("Resume", items["Suspend"].Text);
                Assert.Equal("Unlock History", items["Lock"].Text);

                tray.HandleSettingChange(TraySettingChangeType.Suspended, false);
                tray.HandleSettingChange(TraySettingChangeType.LockHistory, false);
                Assert.Equal("Suspend", items["Suspend"].Text);
                Assert.Equal("Lock History", items["Lock"].Text);
            }
            finally
            {
                tray.Close();
            }
        }
    }

    public class MessengerTests
    {
        [Fact]
        public void TypedPayloadReachesItsHandlerAndAnotherTypeThrows()
        {
            int received = -1;
            // The handler takes an int payload and is registered for PasteContent.
            Messenger.Instance.Register<int>(ModelMessages.PasteContent, i => received = i);

            Messenger.Instance.SendMessage(ModelMessages.PasteContent, 7);
            Assert.Equal(7, received);

            // Sending a string for a message registered with an int payload throws; Assert.Throws
            // demands exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => Messenger.Instance.SendMessage(ModelMessages.PasteContent, "seven"));
        }
    }
}
