namespace ClipboardManager
{
    /// <summary>
    /// Queue operations hidden from public callers, reached through the facade by casting the queue
    /// manager.
    /// </summary>
    internal interface IQueueManagerInternal
    {
        /// <summary>
        /// Clears the queue
        /// </summary>
        void ClearQueue();

        /// <summary>
        /// Pushes new clipboard text to the queue
        /// </summary>
        /// <param name="currentClipboardText">The clipboard text to add to the queue</param>
        /// <returns>True if success</returns>
        bool PushNewClipboardText(string currentClipboardText);
    }
}
