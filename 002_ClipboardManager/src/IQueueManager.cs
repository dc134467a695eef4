using System;
using System.Collections.Generic;
using ClipboardManager.Data;

namespace ClipboardManager
{
    /// <summary>
    /// Manages integrations between the queue and the clipboard
    /// </summary>
    public interface IQueueManager : ISerializable
    {
        /// <summary>
        /// An event called when any kind of update occurs in the queue
        /// </summary>
        event Action QueueUpdated;

        /// <summary>
        /// Gets the data that is currently in the queue
        /// </summary>
        /// <returns>A readonly list of the queue, which contains an index and the content</returns>
        IEnumerable<QueueData> GetQueueData();

        /// <summary>
        /// Gets the data that is currently in the queue
        /// </summary>
        /// <returns>The queue data</returns>
        [Obsolete("Dont use anymore")]
        IEnumerable<string> GetQueueData(int firstCount);

        /// <summary>
        /// Gets the text from the queue at an index (does not set anything)
        /// </summary>
        /// <param name="index">The index in the queue to retrieve</param>
        string GetClipboardTextFromQueue(int index);

        /// <summary>
        /// Sets the clipboard to a value in the queue
        /// </summary>
        /// <param name="index">The index in the clipboard to retrieve</param>
        void SetClipboardTextQueue(int index, string text);

        /// <summary>
        /// Deletes an item from the queue
        /// </summary>
        /// <param name="index">The index in the queue you want to delete</param>
        void DeleteQueue(int index);

        /// <summary>
        /// Sets an item in queue
        /// </summary>
        void SetQueueValue(int index, string value);

        /// <summary>
        /// Toggles the lock on an item
        /// </summary>
        void ToggleLockItem(int index);

        /// <summary>
        /// Gets whether an item is locked
        /// </summary>
        bool IsItemLocked(int index);

        /// <summary>
        /// Disables any kind of filter
        /// </summary>
        void ClearFilter();

        /// <summary>
        /// Filters the queue values. If filter is null or empty, no filter is performed and everything is shown
        /// </summary>
        void Filter(string filter);

        /// <summary>
        /// Returns true if any kind of filter is currently set
        /// </summary>
        bool IsFiltered { get; }
    }
}
