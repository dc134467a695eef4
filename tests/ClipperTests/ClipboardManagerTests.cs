using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClipboardManager;
using ClipboardManager.Data;
using Xunit;

namespace ClipperTests
{
    public class ClipboardManagerTests
    {
        private static IQueueManager Queue { get { return ManagerFacade.QueueManager; } }
        private static ISettingsManager Settings { get { return ManagerFacade.SettingsManager; } }

        public ClipboardManagerTests()
        {
            TestSetup.Init();
        }

        /// <summary>
        /// What the program does on WM_DRAWCLIPBOARD: the text is on the clipboard, then the
        /// manager is told. (Mono's own Clipboard.SetText is not used: once it has stored a
        /// string, Mono no longer reads what other programs put on the X clipboard.)
        /// </summary>
        private static bool Copy(string text)
        {
            ManagerFacade.ClipboardManager.SetClipboardText(text, false);
            return ManagerFacade.ClipboardManager.HandleClipboardUpdated();
        }

        private static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void CopiedTextReachesQueueOneCopyBehindAndIsCounted()
        {
            string first = Unique("first"), second = Unique("second");
            long count = ManagerFacade.StatisticsManager.Current.ContentItemCount;

            Copy(first);
            Assert.NotEqual(first, Queue.GetClipboardTextFromQueue(0));
            Assert.True(Copy(second));

            Assert.Equal(first, Queue.GetClipboardTextFromQueue(0));
            Assert.Equal(count + 2, ManagerFacade.StatisticsManager.Current.ContentItemCount);
            Assert.Equal(second.Length, ManagerFacade.StatisticsManager.Current.LastSizeBytes);
        }

        [Fact]
        public void DuplicateIsDroppedOnlyWhenDuplicatesAreNotAllowed()
        {
            string a = Unique("a"), b = Unique("b");
            Copy(a); Copy(b); Copy(a); Copy(b);
            Assert.Equal(2, Queue.GetQueueData().Count(q => q.Content == a));

            Settings.AllowDuplicates = false;
            try
            {
                Assert.False(Copy(Unique("c")));
                Assert.Equal(a, Queue.GetClipboardTextFromQueue(0));
            }
            finally
            {
                Settings.AllowDuplicates = true;
            }
        }

        [Fact]
        public void SuspendAndLockQueueKeepTheQueueAsItIs()
        {
            Copy(Unique("before"));
            string top = Queue.GetClipboardTextFromQueue(0);

            Settings.Suspend = true;
            try
            {
                Assert.False(Copy(Unique("suspended")));
                Assert.False(Copy(Unique("suspended")));
            }
            finally
            {
                Settings.Suspend = false;
            }

            Settings.LockQueue = true;
            try
            {
                Assert.False(Copy(Unique("locked")));
                Assert.False(Copy(Unique("locked")));
            }
            finally
            {
                Settings.LockQueue = false;
            }

            Assert.Equal(top, Queue.GetClipboardTextFromQueue(0));
        }

        [Fact]
        public void ManualModeHandsTheCopyToTheHandler()
        {
            Copy(Unique("auto"));
            string top = Queue.GetClipboardTextFromQueue(0);
            int calls = 0;
            ManagerFacade.ClipboardManager.ManualModeHandler = () => { calls++; return true; };
            Settings.Mode = QueueMode.Manual;
            try
            {
                Assert.True(Copy(Unique("manual")));
                Copy(Unique("manual"));
            }
            finally
            {
                Settings.Mode = QueueMode.Auto;
                ManagerFacade.ClipboardManager.ManualModeHandler = null;
            }

            Assert.Equal(2, calls);
            Assert.Equal(top, Queue.GetClipboardTextFromQueue(0));
        }

        [Fact]
        public void DeleteMovesTheLaterItemsUp()
        {
            string a = Unique("a"), b = Unique("b");
            Copy(a); Copy(b); Copy(Unique("c"));

            Queue.DeleteQueue(0);

            Assert.Equal(a, Queue.GetClipboardTextFromQueue(0));
            Assert.DoesNotContain(Queue.GetQueueData(), q => q.Content == b);
            Assert.Equal(Enumerable.Range(0, 10), Queue.GetQueueData().Take(10).Select(q => q.Index));
        }

        [Fact]
        public void SetQueueValueReplacesTheItem()
        {
            Copy(Unique("a")); Copy(Unique("b"));
            string value = Unique("edited");

            Queue.SetQueueValue(0, value);

            Assert.Equal(value, Queue.GetClipboardTextFromQueue(0));
        }

        [Fact]
        public void LockedItemKeepsItsSlotWhenNewClipsArrive()
        {
            string a = Unique("a"), b = Unique("b"), c = Unique("c");
            Copy(a); Copy(b); Copy(c);
            Queue.ToggleLockItem(1);
            try
            {
                Assert.True(Queue.IsItemLocked(1));
                Copy(Unique("d"));

                Assert.Equal(c, Queue.GetClipboardTextFromQueue(0));
                Assert.Equal(a, Queue.GetClipboardTextFromQueue(1));
                Assert.Equal(b, Queue.GetClipboardTextFromQueue(2));
            }
            finally
            {
                Queue.ToggleLockItem(1);
            }
            Assert.False(Queue.IsItemLocked(1));
        }

        [Fact]
        public void FilterShowsMatchingItemsIgnoringCase()
        {
            string needle = Unique("Needle");
            Copy("hay " + needle + " hay"); Copy(Unique("other"));

            Queue.Filter(needle.ToLower());
            try
            {
                Assert.True(Queue.IsFiltered);
                Assert.Equal(new[] { "hay " + needle + " hay" }, Queue.GetQueueData().Select(q => q.Content));
            }
            finally
            {
                Queue.ClearFilter();
            }
            Assert.False(Queue.IsFiltered);
            Assert.True(Queue.GetQueueData().Count() >= 10);
        }

        [Fact]
        public void KeyMapSetLookUpAndDefaults()
        {
            IKeyManager keys = ManagerFacade.KeyManager;
            keys.SetKey("KeyQuickView", true, false, true, (int)Keys.Z);
            try
            {
                Assert.Equal("KeyQuickView", keys.GetKeyComboName(true, false, true, (int)Keys.Z));
                Assert.Null(keys.GetKeyComboName(true, true, false, (int)Keys.A));
                Assert.Equal(Keys.Control | Keys.Alt | Keys.Z, keys.GetFormKey("KeyQuickView"));
                Assert.Equal("Ctrl-Alt-Z", keys.GetKeyString("KeyQuickView"));

                Assert.Throws<Exception>(() => keys.SetKey("KeyQuickView", false, false, false, (int)Keys.Y));
                Assert.Throws<Exception>(() => keys.SetKey("NoSuchAction", true, false, false, (int)Keys.Y));
                Assert.Equal("KeyQuickView", keys.GetKeyComboName(true, false, true, (int)Keys.Z));
            }
            finally
            {
                keys.SetDefaults();
            }

            Assert.Equal("KeyQuickView", keys.GetKeyComboName(true, true, false, (int)Keys.A));
            Assert.Equal("KeyQueue0", keys.GetKeyComboName(true, false, false, (int)Keys.D0));
            Assert.Equal("Ctrl-0", keys.GetQueueKeyName(9));
            Assert.Equal("", keys.GetQueueKeyName(10));
        }

        [Fact]
        public void KeyConversionGoesBothWays()
        {
            var codes = Enumerable.Range(112, 12).Concat(Enumerable.Range(48, 10)).Concat(Enumerable.Range(65, 26))
                .Concat(new[] { 192, 27, 46, 191 });
            foreach (int code in codes)
            {
                Assert.Equal(code, KeyConversion.GetKeyInt(KeyConversion.GetKeyString(code)));
            }
            Assert.Equal("F12", KeyConversion.GetKeyString(123));
            Assert.Equal("Esc", KeyConversion.GetKeyString(27));
            Assert.Throws<Exception>(() => KeyConversion.GetKeyInt("AB"));

            Assert.Equal("Ctrl-Shift-Alt", KeyConversion.HoldKeysToString(true, true, true));
            Assert.Equal("Shift-Alt", KeyConversion.HoldKeysToString(false, true, true));
            Assert.Equal("", KeyConversion.HoldKeysToString(false, false, false));
        }

        [Fact]
        public void TrimContentCutsBreaksSpacesAndLength()
        {
            IClipboardManager clipboard = ManagerFacade.ClipboardManager;
            Assert.Equal("ab", clipboard.TrimContent("  a\r\nb \n"));
            Assert.Equal(new string('x', 100), clipboard.TrimContent(new string('x', 250)));
            Assert.Null(clipboard.TrimContent(null));
        }

        /// <summary>
        /// Keeps a saved file, lets the change overwrite it, puts the kept file back and loads it.
        /// </summary>
        private static void RestoreAndLoad(string fileName, Action change, ISerializable manager)
        {
            string path = Path.Combine(TestSetup.SaveFolder, fileName);
            string saved = File.ReadAllText(path);
            change();
            File.WriteAllText(path, saved);
            manager.DeSerialize();
        }

        [Fact]
        public void SettingsAndKeyMapAreReadBackFromTheirFiles()
        {
            Settings.QueueSize = 42;
            Settings.Mode = QueueMode.Manual;
            Settings.PromptExit = false;
            RestoreAndLoad("sm.sav", () => { Settings.QueueSize = 250; Settings.Mode = QueueMode.Auto; Settings.PromptExit = true; }, Settings);
            try
            {
                Assert.Equal(42, Settings.QueueSize);
                Assert.Equal(QueueMode.Manual, Settings.Mode);
                Assert.False(Settings.PromptExit);
            }
            finally
            {
                Settings.QueueSize = 250;
                Settings.Mode = QueueMode.Auto;
                Settings.PromptExit = true;
            }

            IKeyManager keys = ManagerFacade.KeyManager;
            keys.SetKey("KeySetup", false, true, false, (int)Keys.F2);
            RestoreAndLoad("km.sav", keys.SetDefaults, keys);
            try
            {
                Assert.Equal("KeySetup", keys.GetKeyComboName(false, true, false, (int)Keys.F2));
            }
            finally
            {
                keys.SetDefaults();
            }
        }

        [Fact]
        public void QueueWithLockedItemsAndStatisticsAreReadBack()
        {
            string a = Unique("a"), b = Unique("b");
            Copy(a); Copy(b); Copy(Unique("c"));
            Queue.ToggleLockItem(1);
            Queue.Serialize();
            Queue.ToggleLockItem(1);
            Queue.SetQueueValue(0, "changed");

            Queue.DeSerialize();
            try
            {
                Assert.Equal(b, Queue.GetClipboardTextFromQueue(0));
                Assert.Equal(a, Queue.GetClipboardTextFromQueue(1));
                Assert.True(Queue.IsItemLocked(1));
            }
            finally
            {
                Queue.ToggleLockItem(1);
            }

            IStatisticsManager statistics = ManagerFacade.StatisticsManager;
            long count = statistics.Current.ContentItemCount;
            statistics.Serialize();
            statistics.Reset();
            Assert.Equal(0, statistics.Current.ContentItemCount);
            statistics.DeSerialize();
            Assert.Equal(count, statistics.Current.ContentItemCount);
        }

        [Fact]
        public void UnreadableQueueFileIsReportedAndLeavesAnEmptyQueue()
        {
            Assert.Contains("queue will be reset", TestSetup.StartError);

            Copy(Unique("a")); Copy(Unique("b"));
            string path = Path.Combine(TestSetup.SaveFolder, "qm.sav");
            TestSetup.LastError = null;
            File.WriteAllText(path, "<Queue><QueueData><Item Index=\"0\"><Content>good</Content></Item>"
                + "<Item Index=\"x\"><Content>bad</Content></Item></QueueData><LockedItems><Item>2</Item></LockedItems></Queue>");

            Queue.DeSerialize();

            Assert.Contains("queue will be reset", TestSetup.LastError);
            Assert.All(Queue.GetQueueData(), q => Assert.Null(q.Content));
            Assert.DoesNotContain(Enumerable.Range(0, Settings.QueueSize), Queue.IsItemLocked);
        }
    }
}
