/*
 * Loads the tray icons and menu images once, from resources embedded in this assembly, and exposes
 * them as static properties. The static constructor fills every property before any of them can be
 * read, so each image is decoded only once and shared by every caller. NoIcon is the one
 * exception: it is a blank 16 by 16 bitmap made in memory, not loaded.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace ClipboardExtenderUIResource
{
    class ResourceUtils
    {
        static ResourceUtils()
        {
            NoIcon = new Bitmap(16, 16);

            // The Icon values are for the notification-area icon itself; the Image values below
            // are for menu items.
            TrayDefaultIcon = LoadIconResource("tray_icon.ico");
            TraySuspendedIcon = LoadIconResource("clipboard_suspended.ico");
            TrayManualIcon = LoadIconResource("clipboard_manual.ico");
            TrayLockedIcon = LoadIconResource("locked_icon.ico");

            TrayImageIcon = LoadImageResource("tray_icon.png");
            LockImageIcon = LoadImageResource("locked_icon.png");
            UnlockImageIcon = LoadImageResource("unlock_icon.png");
            OpenQuickViewIcon = LoadImageResource("quick_view_icon.png");
            KeySetupIcon = LoadImageResource("keysetup_icon.png");
        }

        public static Image NoIcon { get; private set; }

        public static Icon TrayDefaultIcon { get; private set; }
        public static Icon TraySuspendedIcon { get; private set; }
        public static Icon TrayManualIcon { get; private set; }
        public static Icon TrayLockedIcon { get; private set; }

        public static Image TrayImageIcon { get; private set; }
        public static Image LockImageIcon { get; private set; }
        public static Image UnlockImageIcon { get; private set; }
        public static Image OpenQuickViewIcon { get; private set; }
        public static Image KeySetupIcon { get; private set; }

        private static Image LoadImageResource(string name)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            var x = myAssembly.GetManifestResourceNames();
            // The resource name is the namespace, then "Icons.", then the file name, e.g.
            // "locked_icon.png" gives "ClipboardExtenderUIResource.Icons.locked_icon.png". A name
            // that is not found gives a null stream, and the failure then surfaces from the static
            // constructor as a TypeInitializationException when the class is first used.
            Stream myStream = myAssembly.GetManifestResourceStream("ClipboardExtenderUIResource.Icons." + name);
            // The stream is left open, since a Bitmap built from a stream needs that stream for
            // the image's lifetime.
            return new Bitmap(myStream);
        }

        private static Icon LoadIconResource(string name)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            var x = myAssembly.GetManifestResourceNames();
            Stream myStream = myAssembly.GetManifestResourceStream("ClipboardExtenderUIResource.Icons." + name);
            return new Icon(myStream);
        }
    }
}
