/*
 * Exercises the tool base forms, their settings files, the tray-icon form, the key mapping helpers
 * and the text and stream helpers against real Windows Forms objects. Settings tests build names
 * that climb from the executable's folder into TestSetup.ConfigHome, so each file lands in the
 * run's temporary folder under a unique name. Form tests show the form, act on its menus or window
 * messages, and exit or dispose it in finally or using blocks. Where loading reports an error
 * through a modal box, a timer closes modal forms so the test keeps running.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RalraRia.BaseForm;
using RalraRia.helper;
using RalraRia.KeyMapping;
using RalraRia.Tools;
using RalraRia.UI;
using Xunit;
using Drawing = System.Drawing;

namespace ClipperTests
{
    public class ToolTests
    {
        /// <summary>
        /// Tool settings are saved beside the executable, here the test host in the SDK's folder;
        /// this name leads from there into the run's temporary folder.
        /// </summary>
        private static string ToolName(string name)
        {
            // Counts the folder's segments, splitting only on '/', and climbs that many levels
            // with "../" to reach the root; for example, a folder of /usr/lib/sdk gives depth 3,
            // so the name starts "../../../" and continues with ConfigHome minus its leading
            // slash.
            string folder = Path.GetDirectoryName(Application.ExecutablePath);
            int depth = folder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Length;
            // The name ends in a fresh GUID, so every call yields its own settings file and tests
            // never read each other's.
            return string.Concat(Enumerable.Repeat("../", depth)) + TestSetup.ConfigHome.TrimStart('/') + "/" + name + Guid.NewGuid().ToString("N");
        }

        private static string SettingsFile(string toolName)
        {
            // GetFullPath folds the "../" segments, giving the absolute path where the tests
            // expect the settings file to appear.
            return Path.GetFullPath(Path.GetDirectoryName(Application.ExecutablePath) + "/" + toolName + ".settings");
        }

        /// <summary>
        /// Runs the action, closing any message box it shows.
        /// </summary>
        private static void DismissingMessageBoxes(Action action)
        {
            // A Windows Forms timer ticks on the UI thread; a modal box runs its own message loop
            // while the action blocks, so the ticks still fire and close it within about 100 ms.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the modal forms first, since closing one changes
                    // Application.OpenForms during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        form.Close();
                    }
                };
                timer.Start();
                // Leaving the using block disposes the timer, which stops further ticks once the
                // action has returned.
                action();
            }
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBack()
        {
            string name = ToolName("saved");
            var settings = new EvdaLorToolSettings<DefaultToolSettings>(name);
            // Constructing the settings alone writes nothing; the file only appears after Save.
            Assert.False(File.Exists(SettingsFile(name)));
            settings.GetToolSettings().CloseToTray = false;
            settings.GetToolSettings().StartMinimized = true;
            settings.Save();

            // A fresh instance with the same name must get its values from the file just saved.
            DefaultToolSettings loaded = new EvdaLorToolSettings<DefaultToolSettings>(name).GetToolSettings();

            Assert.True(File.Exists(SettingsFile(name)));
            Assert.False(loaded.CloseToTray);
            Assert.True(loaded.StartMinimized);
            // MinimizeToTray was never changed, so it keeps its default of true through the save
            // and load.
            Assert.True(loaded.MinimizeToTray);
        }

        [Fact]
        public void MissingOrUnreadableSettingsFallBackToDefaults()
        {
            string name = ToolName("broken");
            // With no file at all, the defaults apply and CloseToTray starts true.
            Assert.True(new EvdaLorToolSettings<DefaultToolSettings>(name).GetToolSettings().CloseToTray);

            // Text that is not XML makes loading fail; the failure is shown in a message box,
            // hence the wrapper, and the defaults are returned.
            File.WriteAllText(SettingsFile(name), "not xml");
            DefaultToolSettings loaded = null;
            DismissingMessageBoxes(() => loaded = new EvdaLorToolSettings<DefaultToolSettings>(name).GetToolSettings());

            Assert.True(loaded.CloseToTray);
            Assert.True(loaded.MinimizeToTray);
            Assert.False(loaded.StartMinimized);
        }

        /// <summary>
        /// A minimal tool whose File menu holds Open, a separator and Exit, handed to the base form
        /// through RegisterMenuStrip.
        /// </summary>
        private class ToolForm : EvdaLorToolBaseForm
        {
            /// <summary>
            /// A GUID in the name keeps each instance's application name distinct from every other
            /// test form's.
            /// </summary>
            private readonly string _name = "RalraRiaTestTool" + Guid.NewGuid().ToString("N");

            public ToolForm(IToolSettings settings) : base(settings)
            {
                var file = new ToolStripMenuItem("File");
                file.DropDownItems.Add("Open");
                file.DropDownItems.Add(new ToolStripSeparator());
                file.DropDownItems.Add("Exit");
                // Menu hides Form.Menu with new, so the test can reach this strip under its own
                // type.
                Menu = new MenuStrip();
                Menu.Items.Add(file);
                Controls.Add(Menu);
                RegisterMenuStrip(Menu);
            }

            public new MenuStrip Menu { get; private set; }

            public override string ApplicationName { get { return _name; } }
        }

        [Fact]
        public void SettingsItemsAreInTheMenuAndAClickFlipsAndSavesThem()
        {
            string name = ToolName("form");
            var form = new ToolForm(new EvdaLorToolSettings<DefaultToolSettings>(name));
            try
            {
                form.Show();
                var file = (ToolStripMenuItem)form.Menu.Items[0];
                // The settings items are expected between Open and Exit, each group set off by a
                // separator, whose Text is empty.
                Assert.Equal(new[] { "Open", "", "Close To Tray", "Minimize To Tray", "Minimize On Startup", "", "Exit" },
                    file.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

                // The item is found by its Name, CloseToTray, not by its caption.
                var closeToTray = (ToolStripMenuItem)file.DropDownItems["CloseToTray"];
                Assert.True(closeToTray.Checked);
                // One click must flip the check, update the form's settings and write them, as the
                // three asserts below check in that order.
                closeToTray.PerformClick();

                Assert.False(closeToTray.Checked);
                Assert.False(form.GetSettings().CloseToTray);
                // A fresh settings instance reads the file, so this proves the click also saved.
                Assert.False(new EvdaLorToolSettings<DefaultToolSettings>(name).GetToolSettings().CloseToTray);
            }
            finally
            {
                // ExitTool and Dispose run even when an assert fails, so the form never outlives
                // the test.
                form.ExitTool();
                form.Dispose();
            }
        }

        private class SingleTool : EvdaLorToolBaseForm
        {
            /// <summary>
            /// Static, so every SingleTool shares one application name and counts as the same tool;
            /// each still gets its own settings file through ToolName.
            /// </summary>
            public static readonly string SharedName = "RalraRiaSingle" + Guid.NewGuid().ToString("N");

            public SingleTool(bool allowMultipleInstances) : base(new EvdaLorToolSettings<DefaultToolSettings>(ToolName("single")))
            {
                AllowMultipleInstances = allowMultipleInstances;
            }

            public override string ApplicationName { get { return SharedName; } }
        }

        [Fact]
        public void ASecondCopyStartsOnlyWhenTheToolAllowsIt()
        {
            var first = new SingleTool(false);
            try
            {
                first.Show();
                // A second copy that forbids multiple instances must throw when shown while the
                // first is open; ThrowsAny accepts any exception type.
                Assert.ThrowsAny<Exception>(() =>
                {
                    using (var second = new SingleTool(false))
                    {
                        second.Show();
                    }
                });
                // A copy that allows multiple instances starts and becomes visible even while the
                // first is open.
                using (var third = new SingleTool(true))
                {
                    third.Show();
                    Assert.True(third.Visible);
                }
            }
            finally
            {
                first.ExitTool();
                first.Dispose();
            }
        }

        /// <summary>
        /// Widens the tray form's protected members with new wrappers so the tests can call and
        /// read them.
        /// </summary>
        private class TrayForm : BaseFormNotifyIcon
        {
            public TrayForm(string appName, Drawing.Icon icon) : base(appName, icon, appName)
            {
            }

            public TrayForm(string appName) : base(appName)
            {
            }

            public new string TrayText { get { return base.TrayText; } set { base.TrayText = value; } }
            public new Drawing.Icon TrayIcon { get { return base.TrayIcon; } }
            public new bool MinimizeOnClose { set { base.MinimizeOnClose = value; } }
            public new bool IsBlinking { get { return base.IsBlinking; } }
            public new bool StartWithWindows { get { return base.StartWithWindows; } set { base.StartWithWindows = value; } }

            public new void StartIconBlinking() { base.StartIconBlinking(); }
            public new void StopIconBlinking() { base.StopIconBlinking(); }
            public new void ShowBallowTip(string title, string message, ToolTipIcon icon) { base.ShowBallowTip(title, message, icon); }

            public void SendCloseCommand()
            {
                // Builds the WM_SYSCOMMAND message with SC_CLOSE, the system close request, and
                // hands it straight to WndProc instead of posting it.
                Message m = Message.Create(Handle, WM_SYSCOMMAND, (IntPtr)SC_CLOSE, IntPtr.Zero);
                WndProc(ref m);
            }
        }

        [Fact]
        public void TrayFormCutsTextHidesOnCloseAndShowsTheTipTitle()
        {
            using (var form = new TrayForm("RalraRiaTray", Drawing.SystemIcons.Application))
            {
                // 70 characters go in and 63 come back, because the setter cuts longer text to 63.
                form.TrayText = new string('t', 70);
                Assert.Equal(new string('t', 63), form.TrayText);

                form.MinimizeOnClose = true;
                form.Show();
                // With MinimizeOnClose set, a close command hides the form but leaves it
                // undisposed.
                form.SendCloseCommand();
                Assert.False(form.Visible);
                Assert.False(form.IsDisposed);

                form.ShowBallowTip("Tip Title", "tip text", ToolTipIcon.Info);
                // Single requires exactly one open form whose type is named BalloonWindow; its
                // Title is then read by reflection.
                Form balloon = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "BalloonWindow");
                Assert.Equal("Tip Title", balloon.GetType().GetProperty("Title").GetValue(balloon));
            }

            // The constructor without an icon still accepts tray text and returns it unchanged.
            using (var form = new TrayForm("RalraRiaTrayName"))
            {
                form.TrayText = "named later";
                Assert.Equal("named later", form.TrayText);
            }
        }

        [Fact]
        public void IconBlinksAndIsPutBackWhenStopped()
        {
            var icon = Drawing.SystemIcons.Application;
            using (var form = new TrayForm("RalraRiaBlink", icon))
            {
                form.StartIconBlinking();
                Assert.True(form.IsBlinking);
                // Each wait polls up to 40 times at 50 ms, about 2 seconds; this first one waits
                // until the blink replaces the original icon.
                for (int i = 0; i < 40 && form.TrayIcon == icon; i++)
                {
                    Thread.Sleep(50);
                }
                Assert.NotSame(icon, form.TrayIcon);
                Drawing.Icon blank = form.TrayIcon;
                // Then waits for the original icon to come back, and next for the blink to replace
                // it again.
                for (int i = 0; i < 40 && form.TrayIcon != icon; i++)
                {
                    Thread.Sleep(50);
                }
                for (int i = 0; i < 40 && form.TrayIcon == icon; i++)
                {
                    Thread.Sleep(50);
                }
                // The next blink shows the same blank icon, not a new one each time.
                Assert.Same(blank, form.TrayIcon);

                form.StopIconBlinking();

                // Stopping must clear IsBlinking and put back the very icon object that was passed
                // in.
                Assert.False(form.IsBlinking);
                Assert.Same(icon, form.TrayIcon);
            }
        }

        [Fact]
        public void StartWithWindowsIsSetReadAndCleared()
        {
            // A fresh name means nothing is set for it yet, so the first read is false.
            using (var form = new TrayForm("RalraRiaStart" + Guid.NewGuid().ToString("N"), Drawing.SystemIcons.Application))
            {
                Assert.False(form.StartWithWindows);
                form.StartWithWindows = true;
                Assert.True(form.StartWithWindows);
                form.StartWithWindows = false;
                Assert.False(form.StartWithWindows);
            }
        }
    }

    public class KeyMappingTests
    {
        [Fact]
        public void KeySequenceControlSelectedKeysGoRound()
        {
            // Setting SelectedKeys and reading it back must keep the held modifiers and both keys;
            // the fields are compared one by one.
            using (var control = new KeySequenceControl())
            {
                var keys = new KeySequence { InputKeysHeld = Keys.Shift | Keys.Control, InputKeys1 = Keys.D5, InputKeys2 = Keys.F1 };
                control.SelectedKeys = keys;
                KeySequence read = control.SelectedKeys;

                Assert.Equal(keys.InputKeysHeld, read.InputKeysHeld);
                Assert.Equal(keys.InputKeys1, read.InputKeys1);
                Assert.Equal(keys.InputKeys2, read.InputKeys2);
            }
        }

        [Fact]
        public void KeyConverterNamesAndKeysGoBothWays()
        {
            // Each name-to-key pair must map both ways: name to key, and key to name and back to
            // the same key.
            foreach (var pair in KeyConverter.NON_HELD_KEY_OPTIONS)
            {
                Assert.Equal(pair.Value, KeyConverter.GetNonHeldKeys(pair.Key));
                Assert.Equal(pair.Value, KeyConverter.GetNonHeldKeys(KeyConverter.NonHeldKeyToString(pair.Value)));
            }
            // D7 shows as the bare digit, Escape gives an empty string, and an unknown name gives
            // Keys.None.
            Assert.Equal("7", KeyConverter.NonHeldKeyToString(Keys.D7));
            Assert.Equal("", KeyConverter.NonHeldKeyToString(Keys.Escape));
            Assert.Equal(Keys.None, KeyConverter.GetNonHeldKeys("NoSuchKey"));

            // Held keys are parsed from their enum names; an unknown name throws ArgumentException
            // instead of returning None.
            foreach (Keys held in KeyConverter.HELD_KEY_OPTIONS)
            {
                Assert.Equal(held, KeyConverter.GetHeldKeys(held.ToString()));
            }
            Assert.Throws<ArgumentException>(() => KeyConverter.GetHeldKeys("NoSuchKey"));
        }
    }

    public class WriterAndStreamTests
    {
        [Fact]
        public void TextBoxStreamWriterAppendsWithoutCarriageReturns()
        {
            using (var form = new Form())
            {
                var box = new RichTextBox();
                form.Controls.Add(box);
                // The box sits on a form before the writer is built; the assert below shows that a
                // box with no parent makes the constructor throw a plain Exception, the exact type
                // Assert.Throws checks.
                var writer = new TextBoxStreamWriter(box);

                // Writes append to the box with carriage returns removed, so "one\r\n" followed by
                // "two" becomes "one\ntwo".
                writer.Write("one\r\n");
                writer.Write("two");

                Assert.Equal("one\ntwo", box.Text);
                Assert.Throws<Exception>(() => new TextBoxStreamWriter(new RichTextBox()));
            }
        }

        [Fact]
        public void StreamHelperReadsLinesAndCopiesStreams()
        {
            using (var reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("a\nb\r\nc"))))
            {
                // Lines are rejoined with "\r\n" after each one, the last included, whatever
                // ending they had: "a\nb\r\nc" becomes "a\r\nb\r\nc\r\n", and an empty stream
                // gives "".
                Assert.Equal("a\r\nb\r\nc\r\n", StreamHelper.SteamToString(reader));
            }
            using (var reader = new StreamReader(new MemoryStream()))
            {
                Assert.Equal("", StreamHelper.SteamToString(reader));
            }

            // The 100000 bytes cycle through 0 to 255 by the byte cast, so any dropped, doubled or
            // shifted chunk shows up as a mismatch.
            byte[] data = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            var output = new MemoryStream();
            StreamHelper.CopyStream(new MemoryStream(data), output);
            Assert.Equal(data, output.ToArray());
        }
    }
}
