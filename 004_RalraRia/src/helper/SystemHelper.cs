using System.ComponentModel;
using Microsoft.Win32;

namespace RalraRia.helper
{
    /// <summary>
    /// Run-time checks and the current user's start-with-Windows entry.
    /// </summary>
    public static class SystemHelper
    {
        private const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// False only while a form designer hosts the code.
        /// </summary>
        public static bool IsRunTime
        {
            get { return LicenseManager.UsageMode != LicenseUsageMode.Designtime; }
        }

        public static bool IsStartsWithWindows(string appName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RUN_KEY))
            {
                return key != null && key.GetValue(appName) != null;
            }
        }

        public static void StartWithWindows(bool enable, string appName, string exePath, string args)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_KEY))
            {
                if (enable)
                {
                    key.SetValue(appName, ("\"" + exePath + "\" " + args).Trim());
                }
                else
                {
                    key.DeleteValue(appName, false);
                }
            }
        }
    }
}
