namespace ClipboardManager
{
    /// <summary>
    /// Values are explicit so they keep their meaning when stored as numbers.
    /// </summary>
    public enum QueueMode
    {
        /// <summary>
        /// Automatic mode is where the clipboard always has the latest clip stored
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Manual mode is where you manually set the clipboard using ctrl+c
        /// </summary>
        Manual = 1
    }
}
