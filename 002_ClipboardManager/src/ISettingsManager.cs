using System;
using ClipboardManager.Data;
using ClipboardManager.Internal;

namespace ClipboardManager
{
    /// <summary>
    /// The settings manager is responsible for maintaining user settings
    /// </summary>
    public interface ISettingsManager : ISerializable
    {
        /// <summary>
        /// Occurs when the settings change
        /// </summary>
        event Action SettingsChanged;

        /// <summary>
        /// Gets or sets the clipboard queue mode
        /// </summary>
        QueueMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the maximum queue size
        /// </summary>
        int QueueSize { get; set; }

        /// <summary>
        /// Gets or sets whether the program should suspend being active
        /// </summary>
        bool Suspend { get; set; }

        /// <summary>
        /// Gets or sets whether the queue can be modified (false = can)
        /// </summary>
        bool LockQueue { get; set; }

        /// <summary>
        /// Gets or sets whether duplicates are allowed in the queue
        /// </summary>
        bool AllowDuplicates { get; set; }

        /// <summary>
        /// Gets or sets whether we want to show balloons
        /// </summary>
        bool ShowBalloons { get; set; }

        /// <summary>
        /// Gets or sets whether the user wants to keep the last queue between sessions
        /// </summary>
        bool SaveOnExit { get; set; }

        /// <summary>
        /// Gets or sets if the user should be prompted on exit (close it to tray doesnt prompt)
        /// </summary>
        bool PromptExit { get; set; }

        /// <summary>
        /// Gets or sets if the clipboard should be cleared on startup
        /// </summary>
        bool CleanOnStartup { get; set; }

        /// <summary>
        /// Gets or sets if the clipboard should be cleared on exit
        /// </summary>
        bool CleanOnExit { get; set; }

        /// <summary>
        /// Gets or sets if the program should minimize to the tray
        /// </summary>
        bool CloseToTray { get; set; }

        /// <summary>
        /// Gets or sets whether the application should minimize to its tray
        /// </summary>
        bool MinimizeToTray { get; set; }

        /// <summary>
        /// Gets or sets if the program should be minimized on startup
        /// </summary>
        bool MinimizeOnStartup { get; set; }
    }
}
