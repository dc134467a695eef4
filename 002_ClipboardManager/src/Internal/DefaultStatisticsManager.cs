/*
 * Counts clipboard updates and their sizes in a ClipboardStatistics object that is saved to
 * stm.sav and loaded from it. Initialize subscribes to the clipboard manager's ClipboardUpdated
 * event and Close unsubscribes, so counting happens only between the two calls. Reset swaps in a
 * fresh object, so a reference taken earlier from Current keeps the old numbers.
 */
using System;
using System.Xml.Linq;
using ClipboardManager.Data;
using ClipboardManager.Base;

namespace ClipboardManager.Internal
{
	internal class DefaultStatisticsManager : BaseSerializable,IStatisticsManager, IManaged
	{
		public ClipboardStatistics Current
		{
			get { return _statistics; }			
		}

		public void Reset()
		{
			_statistics = new ClipboardStatistics();
		}

		#region IManaged Members

		public void Initialize()
		{
			ManagerFacade.ClipboardManager.ClipboardUpdated += ClipboardManager_ClipboardUpdated;			
		}

		public void Close()
		{
			ManagerFacade.ClipboardManager.ClipboardUpdated -= ClipboardManager_ClipboardUpdated;
		}

		#endregion

		public override string XmlTagName
		{
			get { return "Statistics"; }
		}

		public override string XmlFileName
		{
			get { return "stm.sav"; }
		}

		public override void BaseSerialize(XElement rootEl)
		{
			rootEl.Add(
					new XElement("Statistics",
					new XAttribute("ContentItemCount", _statistics.ContentItemCount),
					new XAttribute("ContentSizeTotalBytes", _statistics.ContentSizeTotalBytes),
					new XAttribute("LastSizeBytes", _statistics.LastSizeBytes))
				);
		}

		public override void BaseDeSerialize(XElement rootEl)
		{
			var statistics = rootEl.Element("Statistics");

			if (statistics != null)
			{
				// A missing or non-numeric attribute throws, and any counts already assigned keep
				// their loaded values.
				_statistics.ContentItemCount = long.Parse(statistics.Attribute("ContentItemCount").Value);
				_statistics.ContentSizeTotalBytes = long.Parse(statistics.Attribute("ContentSizeTotalBytes").Value);
				_statistics.LastSizeBytes = long.Parse(statistics.Attribute("LastSizeBytes").Value);
			}
		}

		private void ClipboardManager_ClipboardUpdated(string content)
		{
			if (!string.IsNullOrEmpty(content))
			{
				_statistics.ContentItemCount++;
				// Sizes come from string Length, which counts UTF-16 characters: "héllo" adds 5.
				// Empty or null content is not counted at all.
				_statistics.LastSizeBytes = content.Length;
				_statistics.ContentSizeTotalBytes += content.Length;
			}
		}

		private ClipboardStatistics _statistics = new ClipboardStatistics();
	}
}
