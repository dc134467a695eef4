using RalraRia.UI;

namespace RalraRiaExample
{
    /// <summary>
    /// The example's embedded icons (blank placeholders).
    /// </summary>
    public class ExampleResources : ResourceLoader
    {
        public const string TRAY_ICON = "tray_icon.ico";

        public ExampleResources() : base("RalraRiaExample.Icons")
        {
            RegisterIcon(TRAY_ICON);
        }
    }
}
