using ClipboardManager.Data;
namespace ClipboardManager
{
    /// <summary>
    /// Manager interface that hands out statistics and handles serialization of them
    /// </summary>
    public interface IStatisticsManager : IManaged, ISerializable
    {
        /// <summary>
        /// The current statistics instance
        /// </summary>
        ClipboardStatistics Current { get; }

        /// <summary>
        /// Resets all values
        /// </summary>
        void Reset();
    }
}
