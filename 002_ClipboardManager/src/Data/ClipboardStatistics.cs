/*
 * Running clipboard counts and sizes; the setters are internal to the assembly.
 */
namespace ClipboardManager.Data
{
	public class ClipboardStatistics
	{
		public ClipboardStatistics() { }

		public long LastSizeBytes { get; internal set; }

		public long ContentSizeTotalBytes { get; internal set; }

		public long ContentItemCount { get; internal set; }
	}
}
