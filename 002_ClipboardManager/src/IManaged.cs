namespace ClipboardManager
{
    /// <summary>
    /// Manages clips/queues in the clipboard
    /// </summary>
    public interface IManaged
    {
        /// <summary>
        /// Initialize the manager
        /// </summary>
        void Initialize();

        /// <summary>
        /// Closes the manager
        /// </summary>
        void Close();
    }
}
