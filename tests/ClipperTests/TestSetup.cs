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

        static TestSetup()
        {
            Directory.CreateDirectory(ConfigHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            ManagerFacade.ErrorNotificationHandler = (ex, message) => LastError = message;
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
