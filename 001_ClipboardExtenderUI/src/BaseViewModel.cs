using System.ComponentModel;
using ClipboardExtenderUIResource;
using ClipboardManager;

namespace ClipboardExtenderUI
{
    /// <summary>
    /// Base of the view models: raises property changes and hands out the managers and the
    /// process-wide messenger.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        protected IClipboardManager ClipboardManager
        {
            get { return ManagerFacade.ClipboardManager; }
        }

        protected IQueueManager QueueManager
        {
            get { return ManagerFacade.QueueManager; }
        }

        protected ISettingsManager SettingsManager
        {
            get { return ManagerFacade.SettingsManager; }
        }

        protected IKeyManager KeyManager
        {
            get { return ManagerFacade.KeyManager; }
        }

        protected IStatisticsManager StatisticsManager
        {
            get { return ManagerFacade.StatisticsManager; }
        }

        protected Messenger ModelMessenger
        {
            get { return Messenger.Instance; }
        }
    }
}
