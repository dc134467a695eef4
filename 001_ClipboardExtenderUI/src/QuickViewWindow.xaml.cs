using ClipboardExtenderUIResource;
using ClipboardManager;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Interaction logic for QuickViewWindow.xaml
    /// </summary>
    public partial class QuickViewWindow : Window
    {
        public QuickViewWindow()
        {
            InitializeComponent();
            // Lets the next quick view request close this window before a new one opens.
            Messenger.Instance.Register(ModelMessages.QuickViewClose, () => Close());

            // Held here: once Clipper exits, ManagerFacade hands out no managers.
            IQueueManager queueManager = ManagerFacade.QueueManager;
            queueManager.QueueUpdated += RefreshQueue;
            Closed += (s, e) => queueManager.QueueUpdated -= RefreshQueue;
            RefreshQueue();
            // The preview starts on the live clipboard.
            Messenger.Instance.SendMessage(ModelMessages.SelectedQueueIndexChanged, -1);
        }

        /// <summary>
        /// Lists the queue, each row its number and its trimmed text, and keeps the chosen row.
        /// </summary>
        private void RefreshQueue()
        {
            object selected = QueueList.SelectedValue;
            QueueList.ItemsSource = ManagerFacade.QueueManager.GetQueueData()
                .Select(q => new { q.Index, Number = q.Index + 1, Text = ManagerFacade.ClipboardManager.TrimContent(q.Content) })
                .ToList();
            QueueList.SelectedValue = selected;
        }

        /// <summary>
        /// The preview shows the chosen queue item, or the live clipboard (-1) when none is chosen.
        /// </summary>
        private void QueueList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = QueueList.SelectedValue is int ? (int)QueueList.SelectedValue : -1;
            Messenger.Instance.SendMessage(ModelMessages.SelectedQueueIndexChanged, index);
        }
    }
}
