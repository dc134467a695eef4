/*
 * Contract for a tool that lives in the system tray. It exposes name, description, version, tray
 * image, tray menu and form type, and lifecycle flags for starting, running, exiting and disposed.
 * It offers start, restore and exit operations and tray icon control, and raises events on open,
 * close and icon change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalraRia.Tools
{
    public interface IEvdaLorTool
    {
        event EvdaLorToolEventHandler AppOpenedEvent;
        event EvdaLorToolEventHandler AppClosedEvent;
        event EvdaLorToolIconEventHandler TrayIconChangeEvent;

        string ToolName { get; }
        string ToolDescription { get; }
        string ToolVersion { get; }
        Image ToolTrayIcon { get; }
        ContextMenuStrip ToolTrayMenu { get; }
        Type FormType { get; } 

        void StartTool();
        bool Starting { get; }
        bool Running { get; }
        bool Exiting { get; }
        bool Disposed { get; }

        void ShowTrayIcon(Boolean show);
        Boolean TrayIconVisible { get; }
        void RestoreTool();
        void ExitTool();
        void RefreshToolTrayMenu();
        
    }
}
