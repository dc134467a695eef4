using System;

namespace ClipboardManager
{
    /// <summary>
    /// Manages the clipboard and uses the enhanced queue when Ctrl+V is pressed
    /// </summary>
    public interface IClipboardManager : IManaged
    {
        /// <summary>
        /// Event that notifies the client when the clipboard has been updated
        /// </summary>
        event Action<string> ClipboardUpdated;

        /// <summary>
        /// Getter/Setter handler for when the manager is in Manual mode
        /// </summary>
        Func<bool> ManualModeHandler { get; set; }

        /// <summary>
        /// When called will handle a clipboard update
        /// Usually called by the windows message pump, we're just giving access to the method
        /// </summary>
        /// <returns>True if the queue changed</returns>
        bool HandleClipboardUpdated();

        /// <summary>
        /// Gets the current clipboard text
        /// </summary>
        /// <returns>Current clipboard text</returns>
        string GetClipboardText();

        /// <summary>
        /// Sets the text of the clipboard, pushes the current contents to stack in the meantime
        /// </summary>
        /// <param name="text">The text to clip to</param>
        bool SetClipboardText(string text);

        /// <summary>
        /// Sets the text of the clipboard
        /// </summary>
        /// <param name="text">The text to clip to</param>
        /// <param name="pushPreviousToQueue">True if you want the previously copied text to be pushed to the queue</param>
        bool SetClipboardText(string text, bool pushPreviousToQueue);

        /// <summary>
        /// Trims a string down to 100 characters with no spaces before or after
        /// </summary>
        /// <param name="str">The text to trim</param>
        /// <returns>The trimmed text</returns>
        string TrimContent(string str);

        /// <summary>
        /// Clears the contents of the clipboard
        /// </summary>
        void ClearClipboard();

        /// <summary>
        /// Clears the clipboard of all contents
        /// </summary>
        void DeleteCtrlV();

        /// <summary>
        /// Edits the next clipboard value with the specified IO
        /// </summary>
        /// <param name="content">The text to clip</param>
        void EditCtrlV(string content);
    }
}
