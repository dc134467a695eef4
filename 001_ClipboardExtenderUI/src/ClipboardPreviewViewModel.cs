using ClipboardExtenderUIResource;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ClipboardManager;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Shows either the live clipboard text (when SelectedQueueItem is -1) or the text of one queue
    /// item, and tracks whether the edited text differs from its source.
    /// </summary>
    public class ClipboardPreviewViewModel : BaseViewModel
    {
        private string _selectedOrClipboard;

        /// <summary>
        /// CTOR
        /// </summary>
        public ClipboardPreviewViewModel()
        {
            // -1 means no queue item is selected, so the view starts on the live clipboard.
            this.SelectedQueueItem = -1;

            // Register for clipboard updates
            ClipboardManager.ClipboardUpdated += (s) => { this.UpdatedSelectedOrClipboard(s); };
            // Register for model updates
            ModelMessenger.Register<int>(ModelMessages.SelectedQueueIndexChanged, (i) => { SelectedQueueItem = i; UpdatedSelectedOrClipboard(null); });

            // Init commands
            ShowClipboardCommand = new GenericCommand((o) => { return true; }, (o) => { this.HandleShowClipboardCommand(); });
            UpdateCommand = new GenericCommand((o) => { return true; }, (o) => { this.HandleUpdateCommand(); });
            CancelUpdateCommand = new GenericCommand((o) => { return true; }, (o) => { this.HandleCancelUpdateCommand(); });
        }

        /// <summary>
        /// Gets the selected queue item
        /// </summary>
        public int SelectedQueueItem { get; set; }

        /// <summary>
        /// Gets or sets the selected text or the text in the clipboard
        /// </summary>
        public string SelectedOrClipboard
        {
            get
            {
                return this._selectedOrClipboard;
            }
            set
            {
                this._selectedOrClipboard = value;
                // HasChanges is computed against the source each time it is read, so it is
                // re-raised on every edit instead of being stored.
                this.NotifyPropertyChanged("HasChanges");
                this.NotifyPropertyChanged("IsShowingQueueItem");
            }
        }

        /// <summary>
        /// Gets whether there are changes
        /// </summary>
        public bool HasChanges
        {
            get
            {
                if (SelectedQueueItem == -1)
                {
                    // The clipboard is read again on every call, so an outside clipboard change
                    // also turns this true.
                    return SelectedOrClipboard != ClipboardManager.GetClipboardText();
                }
                else
                {
                    return SelectedOrClipboard != QueueManager.GetClipboardTextFromQueue(SelectedQueueItem);
                }
            }
        }

        /// <summary>
        /// Gets whether the selected is queue of clipboard
        /// </summary>
        public bool IsShowingQueueItem
        {
            get 
            { 
                return SelectedQueueItem != -1; 
            }
        }

        /// <summary>
        /// Gets the label for the text box
        /// </summary>
        public string LabelText
        {
            get
            {
                if (SelectedQueueItem == -1)
                {
                    return "Current Clipboard:";
                }
                else
                {
                    // The index is zero-based, so item 0 is shown as "Queue Item 1".
                    return "Queue Item " + (SelectedQueueItem+1);
                }
            }
        }

        /// <summary>
        /// Command to show the selected or clipboard item
        /// </summary>
        public ICommand ShowClipboardCommand { get; set; }

        /// <summary>
        /// Command to update the selected or clipboard item
        /// </summary>
        public ICommand UpdateCommand { get; set; }

        /// <summary>
        /// Command to undo changes to the selected or clipboard item
        /// </summary>
        public ICommand CancelUpdateCommand { get; set; }

        /// <summary>
        /// Called when the selected or clipboard content is updated
        /// </summary>
        /// <param name="clipboardContent"></param>
        private void UpdatedSelectedOrClipboard(string clipboardContent)
        {
            // A null argument means "reload from the source": the clipboard is read directly, or
            // the selected queue item is fetched.
            if (SelectedQueueItem == -1)
            {
                // Text handed in by the clipboard event is used as is, which skips a second
                // clipboard read.
                SelectedOrClipboard = clipboardContent ?? ClipboardManager.GetClipboardText();
            }
            else
            {
                SelectedOrClipboard = QueueManager.GetClipboardTextFromQueue(SelectedQueueItem);
            }
            // The setter does not raise SelectedOrClipboard or LabelText, so a reload must raise
            // them here or the view keeps old text.
            this.NotifyPropertyChanged("SelectedOrClipboard");
            this.NotifyPropertyChanged("LabelText");
            this.NotifyPropertyChanged("HasChanges");
            this.NotifyPropertyChanged("IsShowingQueueItem");
        }

        /// <summary>
        /// Shows the desired clipboard
        /// </summary>
        private void HandleShowClipboardCommand()
        {
            ModelMessenger.SendMessage(ModelMessages.OpenMainWindow);
        }

        /// <summary>
        /// Updates the desired clipboard
        /// </summary>
        private void HandleUpdateCommand()
        {
            if (SelectedQueueItem == -1)
            {
                // Setting the clipboard raises ClipboardUpdated again; view updates are switched
                // off around the write so the echo does not reload the text box mid-save.
                try
                {
                    // Unregister for updates
                    ModelMessenger.SendMessage(ModelMessages.UpdateSelectedOrClipboardFromViewEnabled, false);
                    // Set the text
                    ClipboardManager.SetClipboardText(SelectedOrClipboard, false);
                }
                finally
                {
                    // Re-register
                    ModelMessenger.SendMessage(ModelMessages.UpdateSelectedOrClipboardFromViewEnabled, true);
                }
            }
            else
            {
                // Set the queue value
                QueueManager.SetQueueValue(SelectedQueueItem, SelectedOrClipboard);
            }
        }

        /// <summary>
        /// Updates the selected item from the clipboard
        /// </summary>
        private void HandleCancelUpdateCommand()
        {
            // Undo discards the edit by reloading the text from its source.
            UpdatedSelectedOrClipboard(null);
        }
    }
}
