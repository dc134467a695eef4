using System;
using System.Collections.Generic;
using System.Linq;
using RalraRia.Extension;
using ClipboardManager.Data;
using ClipboardManager.Base;
using System.Xml.Linq;

namespace ClipboardManager.Internal
{
	internal class DefaultQueueManager : BaseSerializable, IQueueManager, IQueueManagerInternal
	{
		public DefaultQueueManager()
		{
		}

		private string _previousContent;
		private List<int> _lockedQueueItems = new List<int>();

		private List<QueueData> _clipboardQueue
		{
			get;
			set;
		}

		public event Action QueueUpdated;

		public void ClearQueue()
		{
			// A null queue lets the next push rebuild it at the configured capacity with no
			// placeholder slots.
			_clipboardQueue = null;

			// no previous content	
			_previousContent = null;

			// clear locked queue items			
			_lockedQueueItems = new List<int>();

			// call event
			CallQueueUpdated();
		}

		/// <summary>
		/// The queue lags one copy behind: the new text is only held in _previousContent, and the
		/// text held from the call before is what gets pushed into slot 0.
		/// </summary>
		public bool PushNewClipboardText(string currentClipboardText)
		{
			var addedToQueue = false;

			// only push into the queue if we are currently running
			if (!ManagerFacade.SettingsManager.Suspend && !ManagerFacade.SettingsManager.LockQueue)
			{
				// make sure the queue is initialized
				if (_clipboardQueue == null)
				{
					_clipboardQueue = new List<QueueData>(ManagerFacade.SettingsManager.QueueSize);
				}

				// make sure not null or empty
				if (!string.IsNullOrEmpty(currentClipboardText))
				{
					addedToQueue = BumpTheQueue();

					_previousContent = currentClipboardText;

					CallQueueUpdated();
				}
			}

			return addedToQueue;
		}		

		/// <summary>
		/// Get filtered queue data
		/// </summary>		
		public IEnumerable<QueueData> GetQueueData()
		{
			if (_queueFilter == null)
			{
				// only return stuff in locked queue or in queue list
				return _clipboardQueue.Where(q => q.Index < 10 || q.Content != null);
			}

			// filter is in place, filter data
			var caseInsensitiveFilter = _queueFilter.ToUpper();

			// The filter is matched case-insensitively by upper-casing both sides; empty slots
			// never match.
			return _clipboardQueue.Where(q => q.Content != null && q.Content.ToUpper().Contains(caseInsensitiveFilter));
		}

		[Obsolete("Dont use anymore")]
		public IEnumerable<string> GetQueueData(int firstCount)
		{
			// only return stuff in locked queue or in queue list
			if (_clipboardQueue != null)
			foreach (var q in _clipboardQueue.Take(firstCount))
			{
				yield return q.Content;
			}
		}

		public string GetClipboardTextFromQueue(int index)
		{
			// get the item from the queue
			var queueItem = GetDataByIndex(index);

			if (queueItem == null)
			{
				return null;
			}

			return queueItem.Content;
		}

		public void SetClipboardTextQueue(int index, string text)
		{
			// make sure the queue is initialized
			if (_clipboardQueue == null)
			{
				// The queue is built with its empty slots, so the lookup below finds the slot.
				InitializeQueue();
			}

			// get the item from the queue
			var queueItem = GetDataByIndex(index);
			
			// modify it
			if (queueItem != null)
			{
				queueItem.Content = text;

				CallQueueUpdated();
			}
		}

		public void DeleteQueue(int index)
		{
			// get the item from the queue
			var queueItem = GetDataByIndex(index);

			if (queueItem != null)
			{
				// remove it
				_clipboardQueue.Remove(queueItem);

				// make sure indecies are correct.
				SyncIndecies();

				CallQueueUpdated();
			}
		}

		// used on a queue operator
		public void SetQueueValue(int index, string value)
		{
			// get the item from the queue
			var queueItem = GetDataByIndex(index);

			if (queueItem != null)
			{
				queueItem.Content = value;

				CallQueueUpdated();
			}			
		}

		public void ToggleLockItem(int index)
		{
			// Locks are tracked by slot index, not by content, so a lock stays with the position.
			if (_lockedQueueItems.Contains(index))
			{
				// remove from locked items
				_lockedQueueItems.Remove(index);
			}
			else
			{
				_lockedQueueItems.Add(index);
			}

			CallQueueUpdated();
		}

		public bool IsItemLocked(int index)
		{
			return _lockedQueueItems.Contains(index);
		}

		public void ClearFilter()
		{
			_queueFilter = null;
		}

		public void Filter(string filter)
		{
			_queueFilter = filter;
		}

		public bool IsFiltered
		{
			get { return (_queueFilter != null); }
		}

		private string _queueFilter;

		public override string XmlTagName
		{
			get { return "Queue"; }
		}

		public override string XmlFileName
		{
			get { return "qm.sav"; }
		}

		public override void InitializeBeforeDeSerialize()
		{
			InitializeQueue();
		}

		public override void BaseSerialize(XElement rootEl)
		{			
			rootEl.Add(
					new XElement("QueueData",
						from q in _clipboardQueue
						where q.Content != null
						select new XElement("Item",
							new XAttribute("Index", q.Index),
							new XElement("Content", q.Content))
						),

					new XElement("LockedItems",
						from i in _lockedQueueItems
						select new XElement("Item", i.ToString())
						)
				);
		}

		public override void BaseDeSerialize(XElement rootEl)
		{
			try
			{
				// queue content
				var queueData = rootEl.Element("QueueData");
				if (queueData != null)
				{
					foreach (XElement item in queueData.Elements("Item"))
					{
						// set queue manually without triggering save
						SetQueueValue(
							int.Parse(item.Attribute("Index").Value),
							item.Element("Content").Value
							);
					}
				}

				// locked items
				var lockedItems = rootEl.Element("LockedItems");
				if (lockedItems != null)
				{
					foreach (XElement item in lockedItems.Elements("Item"))
					{						
						var index = -1;
						if (int.TryParse(item.Value, out index))
						{
							_lockedQueueItems.Add(index);
						}						
					}
				}
			}
			catch (Exception err)
			{
				// Tell the facade to notify the user of the error / alert
				ManagerFacade.NotifyError(err, "An error occurred loading the queue content.  The queue will be reset.");
				InitializeQueue();
				_lockedQueueItems = new List<int>();
			}
		}

		private void InitializeQueue()
		{
			_clipboardQueue = new List<QueueData>();

			for (int i = 0; i < ManagerFacade.SettingsManager.QueueSize; ++i)
			{
				_clipboardQueue.Add(new QueueData() { Index = i, Content = null });
			}
		}

		private void CallQueueUpdated()
		{
			if (QueueUpdated != null)
			{
				QueueUpdated();
			}
		}

		// returns true if this entry was added to the queue, false otherwise
		private bool BumpTheQueue()
		{
			// Nothing is pushed on the first call after a clear or start-up, because there is no
			// held text yet.
			if (string.IsNullOrEmpty(_previousContent))
			{
				return false;
			}

			// ensure that we are allowing duplicate items into the queue
			if (!ManagerFacade.SettingsManager.AllowDuplicates)
			{
				// settings want only unique content, check
				foreach (var item in _clipboardQueue)
				{
					// With duplicates disallowed, held text equal to any queued item is dropped,
					// though it still replaces _previousContent.
					if (item.Content == _previousContent)
					{
						// Lets not push this in
						return false;
					}
				}
			}

			// This data is new push the queue and add the data in.			
			_clipboardQueue.Insert(0, new QueueData() { Index = 0, Content = _previousContent },
				_lockedQueueItems.ToArray());
		
			// trim queue
			if (_clipboardQueue.Count > ManagerFacade.SettingsManager.QueueSize)
			{
				_clipboardQueue.RemoveRange(ManagerFacade.SettingsManager.QueueSize,
					_clipboardQueue.Count - ManagerFacade.SettingsManager.QueueSize);
			}

			// Make sure indecies are all correct.
			SyncIndecies();

			// this was added to the queue
			return true;
		}

		// make sure the indecies are synced with the queue.
		private void SyncIndecies()
		{
			int iIndex = 0;
			foreach (var item in _clipboardQueue)
			{
				item.Index = iIndex++;
			}
		}

		// Get data from queue by index
		private QueueData GetDataByIndex(int index)
		{
			// if no items
			if (_clipboardQueue == null)
			{
				return null;
			}

			// get the item from the queue
			return _clipboardQueue.SingleOrDefault(q => q.Index == index);			
		}
	}
}
