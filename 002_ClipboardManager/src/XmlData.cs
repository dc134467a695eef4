using System;
using System.IO;

namespace ClipboardManager
{
    /// <summary>
    /// Used for passing XML data around, used internally
    /// </summary>
    internal class XmlData
    {
        public const string QueueManagerXmlFileName = "qm.sav";
        public const string KeyManagerXmlFileName = "km.sav";
        public const string SettingsManagerXmlFileName = "sm.sav";
        public const string StatisticsManagerFileName = "stm.sav";

        public const string QueueManagerTag = "Queue";
        public const string KeyManagerTag = "KeyMapping";
        public const string SettingsManagerTag = "Settings";
        public const string StatisticsManagerTag = "Statistics";

        /// <summary>
        /// Gets the main application path, excluding the last path seperator
        /// </summary>
        public static string ApplicationPath
        {
            // Creates the folder on first access, so callers can write files into it directly.
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\EvdaLorSoftware\Clipper";
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }
    }
}
