using System;
using System.Windows.Forms;

namespace RalraRiaExample
{
    /// <summary>
    /// A small tool built on RalraRia: its window, tray icon, settings menu, key sequence choice
    /// and console output.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
