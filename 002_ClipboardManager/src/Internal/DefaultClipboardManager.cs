using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ClipboardManager.Internal;

namespace ClipboardManager.Internal
{
    /// <summary>
    /// Manages the clipboard. Replaces Ctrl + V to use an enhanced clipboard queue
    /// </summary>
    internal class DefaultClipboardManager : IClipboardManager
    {
        /// <summary>
        /// Win32 GlobalAlloc flags. Moveable memory is what SetClipboardData expects, and the
        /// handle passes to the clipboard once the call succeeds.
        /// </summary>
        public const uint GMEM_DDESHARE = 0x2000;
        public const uint GMEM_MOVEABLE = 0x0002;

        private Action<string> _clipboardUpdated;

        #region Externals

        [DllImport("user32.dll")]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("user32.dll")]
        public static extern bool EmptyClipboard();
        [DllImport("user32.dll")]
        public static extern IntPtr GetClipboardData(uint uFormat);
        [DllImport("user32.dll")]
        public static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
        [DllImport("user32.dll")]
        public static extern bool CloseClipboard();
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, int size);
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalUnlock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalFree(IntPtr hMem);
        [DllImport("kernel32.dll")]
        public static extern UIntPtr GlobalSize(IntPtr hMem);

        #endregion

        #region Properties

        /// <summary>
        /// The add and remove accessors swap the delegate with a compare-exchange loop, so
        /// concurrent subscribers never lose each other's handlers.
        /// </summary>
        public event Action<string> ClipboardUpdated
        {
            add
            {
                Action<string> current = _clipboardUpdated;
                Action<string> comparand;

                do
                {
                    comparand = current;
                    Action<string> newValue = (Action<string>)Delegate.Combine(comparand, value);
                    // If another thread changed the field between the read and the swap, the
                    // returned value differs from the comparand and the loop retries with the
                    // fresh value.
                    current = System.Threading.Interlocked.CompareExchange(ref _clipboardUpdated, newValue, comparand);
                }
                while (current != comparand);
            }
            remove
            {
                Action<string> current = _clipboardUpdated;
                Action<string> comparand;

                do
                {
                    comparand = current;
                    Action<string> newValue = (Action<string>)Delegate.Remove(comparand, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _clipboardUpdated, newValue, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Getter/Setter handler for when the manager is in Manual mode
        /// </summary>
        public Func<bool> ManualModeHandler { get; set; }

        #endregion

        /// <summary>
        /// Queue push only happens in Auto mode when not suspended, and in Manual mode only with a
        /// handler set. Listeners are notified in every case, even when nothing changed.
        /// </summary>
        public bool HandleClipboardUpdated()
        {
            bool changed = false;

            // automatically handled
            if (ManagerFacade.SettingsManager.Mode == QueueMode.Auto && !ManagerFacade.SettingsManager.Suspend)
            {
                // push the current clipboard item to queue
                changed = ManagerFacade.QueueManagerInternal.PushNewClipboardText(GetClipboardText());
            }
            // manual
            else if (ManagerFacade.SettingsManager.Mode == QueueMode.Manual && ManualModeHandler != null)
            {
                // delegate to ctrl+c handler
                changed = ManualModeHandler();
            }

            CallClipboardUpdated();

            return changed;
        }

        /// <summary>
        /// Gets the current clipboard text
        /// </summary>
        public string GetClipboardText()
        {
            return Clipboard.GetText();
        }

        /// <summary>
        /// Sets the clipboard text and pushes the currnet text to the queue
        /// </summary>
        /// <param name="text">The text to clip</param>
        public bool SetClipboardText(string text)
        {
            return SetClipboardText(text, true);
        }

        /// <summary>
        /// Returns false without touching the clipboard when the text is null or the clipboard
        /// cannot be opened, for example while another window holds it open.
        /// </summary>
        public bool SetClipboardText(string text, bool pushPreviousToQueue)
        {
            if (text == null)
                return false;

            if (!OpenClipboard(IntPtr.Zero))
                return false;

            // The text pushed here is the new text, not the prior clipboard contents.
            if(pushPreviousToQueue)
                ManagerFacade.QueueManagerInternal.PushNewClipboardText(text);

            // The clipboard must be emptied while open, before SetClipboardData, for this process
            // to become the data's owner.
            EmptyClipboard();

            // Two bytes per UTF-16 char plus one extra char for the terminating null; "abc"
            // allocates 2 * (3 + 1) = 8 bytes.
            IntPtr hGlob = GlobalAlloc(GMEM_DDESHARE | GMEM_MOVEABLE, (UIntPtr)(ulong)(2 * (text.Length + 1)));
            IntPtr buffer = GlobalLock(hGlob);

            // The characters are copied, then the terminating null after them; an empty string
            // gets only the null.
            if (text.Length > 0)
                Marshal.Copy(text.ToCharArray(), 0, buffer, text.Length);
            Marshal.WriteInt16(buffer, 2 * text.Length, 0);

            // finish it up, set clipboard data and release it
            GlobalUnlock(hGlob);
            // Format 13 is the standard CF_UNICODETEXT clipboard format.
            SetClipboardData(13, hGlob);
            // The clipboard must be closed so other applications can open it again.
            CloseClipboard();

            return true;
        }

        /// <summary>
        /// Trims a string down
        /// </summary>
        public string TrimContent(string str)
        {
            // Strips surrounding whitespace and all line breaks, then cuts to 100 chars; a
            // 250-char single line becomes its first 100 chars.
            if (str == null)
                return str;

            // trim the current clipboard
            str = str.Trim().Replace("\r", "").Replace("\n", "");

            if (str.Length > 100)
                return str.Substring(0, 100);
            else
                return str;
        }

        /// <summary>
        /// Clears the clipboard contents
        /// </summary>
        public void ClearClipboard()
        {
            Clipboard.Clear();
            // Listeners are notified with the now empty clipboard text.
            CallClipboardUpdated();
        }

        /// <summary>
        /// Clears the clipboard of all contents
        /// </summary>
        [Obsolete("Dont use anymore")]
        public void DeleteCtrlV()
        {
            ClearClipboard();
        }

        /// <summary>
        /// Edits the next clipboard value with the specified I/O
        /// </summary>
        public void EditCtrlV(string content)
        {
            SetClipboardText(content, false);
        }

        public void Initialize()
        {
            if (ManagerFacade.SettingsManager.CleanOnStartup)
                this.ClearClipboard();
        }

        public void Close()
        {
            if (ManagerFacade.SettingsManager.CleanOnExit)
                this.ClearClipboard();
        }

        /// <summary>
        /// Reads the field once per check; listeners receive the current clipboard text, not the
        /// text that triggered the call.
        /// </summary>
        private void CallClipboardUpdated()
        {
            if (_clipboardUpdated != null)
                _clipboardUpdated(GetClipboardText());
        }
    }
}
