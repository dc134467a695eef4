using System;
using ClipboardManager.Internal;

namespace ClipboardManager
{
    /// <summary>
    /// Facade for our managers
    /// </summary>
    public static class ManagerFacade
    {
        private static Manager _manager;

        /// <summary>
        /// Built and initialized on first use of a manager, which loads the saved state of every
        /// serializable one. Setting ErrorNotificationHandler does not start it, so the program can
        /// set the handler before a load error is reported.
        /// </summary>
        private static Manager Instance
        {
            get
            {
                if (_manager == null)
                {
                    _manager = new Manager();
                    _manager.Initialize();
                }
                return _manager;
            }
        }

        /// <summary>
        /// Retrieves the clipboard manager
        /// </summary>
        public static IClipboardManager ClipboardManager
        {
            get { return Instance.GetInstance<IClipboardManager>(); }
        }

        /// <summary>
        /// Retrieves the queue manager
        /// </summary>
        public static IQueueManager QueueManager
        {
            get { return Instance.GetInstance<IQueueManager>(); }
        }

        /// <summary>
        /// Retrieves the settings manager
        /// </summary>
        public static ISettingsManager SettingsManager
        {
            get { return Instance.GetInstance<ISettingsManager>(); }
        }

        /// <summary>
        /// Retrieves the key manager
        /// </summary>
        public static IKeyManager KeyManager
        {
            get { return Instance.GetInstance<IKeyManager>(); }
        }

        /// <summary>
        /// Retrieves the statistics manager
        /// </summary>
        public static IStatisticsManager StatisticsManager
        {
            get { return Instance.GetInstance<IStatisticsManager>(); }
        }

        /// <summary>
        /// Queue manager internal
        /// </summary>
        internal static IQueueManagerInternal QueueManagerInternal
        {
            // Cast throws if the registered queue manager does not implement the internal
            // interface.
            get { return (IQueueManagerInternal)ManagerFacade.QueueManager; }
        }

        /// <summary>
        /// Closes all managers
        /// </summary>
        public static void CloseAll()
        {
            // Saves when SaveOnExit is set and closes every manager, after which the manager
            // getters throw.
            Instance.CloseAll();
        }

        /// <summary>
        /// Sets or gets the delegate used for error notifications
        /// </summary>
        public static Action<Exception, string> ErrorNotificationHandler { get; set; }

        /// <summary>
        /// Sends a notification that an error occured
        /// </summary>
        internal static void NotifyError(Exception ex, string message)
        {
            // Throws NullReferenceException if no handler has been assigned.
            ErrorNotificationHandler(ex, message);
        }
    }
}
