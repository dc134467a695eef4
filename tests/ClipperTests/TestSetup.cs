using System;
using System.IO;
using ClipboardManager;

namespace ClipperTests
{
    /// <summary>
    /// Points ApplicationData at a fresh temporary folder before ManagerFacade loads its files.
    /// </summary>
    public static class TestSetup
    {
        public static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "clipper-tests-" + Guid.NewGuid().ToString("N"));

        public static string LastError;

        /// <summary>
        /// The error reported while the managers loaded: the run starts with an unreadable queue
        /// file, as the program may, with its handler set before anything loads.
        /// </summary>
        public static readonly string StartError;

        static TestSetup()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "qm.sav"), "<Queue><QueueData><Item /></QueueData></Queue>");

            ManagerFacade.ErrorNotificationHandler = (ex, message) => LastError = message;
            ManagerFacade.QueueManager.GetQueueData();
            StartError = LastError;
        }

        public static string SaveFolder
        {
            get { return Path.Combine(ConfigHome, "EvdaLorSoftware", "Clipper"); }
        }

        public static void Init()
        {
        }
    }
}
