namespace ClipboardManager.Data
{
    /// <summary>
    /// Queue data representation
    /// </summary>
    public class QueueData
    {
        /// <summary>
        /// Gets the index of the item
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets the queue data
        /// </summary>
        public string Content { get; set; }
    }
}
