using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace RalraRia.UI
{
    /// <summary>
    /// Abstract base that caches images and icons loaded from resources embedded in the entry
    /// assembly, keyed by file name.
    /// </summary>
    public abstract class ResourceLoader
    {
        private Dictionary<string, Image> _images = new Dictionary<string, Image>();
        private Dictionary<string, Icon> _icons = new Dictionary<string, Icon>();

        /// <summary>
        /// The properties path is the namespace-plus-folder prefix joined to each file name with a
        /// dot.
        /// </summary>
        public ResourceLoader(string propertiesPath)
        {
            PropertiesPath = propertiesPath;
        }

        public string PropertiesPath { get; set; }

        // Load a resource file
        public void RegisterImage(string fileName)
        {
            // The Bitmap class can be used to access bmp, gif, jpg, and png.
            Image i = LoadImageResource(fileName);
            // Registering a name twice replaces the cached entry instead of throwing.
            if (!_images.ContainsKey(fileName))
            {
                _images.Add(fileName, i);
            }
            else
            {
                _images[fileName] = i;
            }
        }

        public void RegisterIcon(string fileName)
        {
            Icon i = LoadIconResource(fileName);
            if (!_icons.ContainsKey(fileName))
            {
                _icons.Add(fileName, i);
            }
            else
            {
                _icons[fileName] = i;
            }
        }

        public Image GetImage(string fileName)
        {
            // Throws KeyNotFoundException if the name was never registered.
            return _images[fileName];
        }

        public Icon GetIcon(string fileName)
        {
            return _icons[fileName];
        }

        public static Image NoIcon
        {
            get
            {
                // Each access returns a fresh, blank 16x16 bitmap that the caller owns.
                return new Bitmap(16, 16);
            }
        }

        /// <summary>
        /// Returns null when no resource matches the built name; the caller owns and must close the
        /// stream.
        /// </summary>
        public Stream GetIconStream(String name)
        {
            // Retrieve the assembly where the resources are stored
            Assembly assy = Assembly.GetEntryAssembly();

            string[] resourceNames = assy.GetManifestResourceNames();

            // The resource name is the properties path (namespace plus folder)
            // followed by the resource file name.
            Stream s = assy.GetManifestResourceStream(PropertiesPath + "." + name);
            return s;
        }

        // Calls our utility function and returns an Image or Bitmap
        private Image LoadImageResource(string name)
        {
            // Retrieve the assembly where the resources are stored
            Assembly assy = Assembly.GetEntryAssembly();

            string[] resourceNames = assy.GetManifestResourceNames();

            // The resource name is the properties path (namespace plus folder)
            // followed by the resource file name.
            Stream s = assy.GetManifestResourceStream(PropertiesPath + "." + name);
            // A missing resource yields a null stream, so the Bitmap constructor throws here.
            return new Bitmap(s);
        }

        /// <summary>
        /// The icon is built from the stream, so the name must point to an embedded .ico resource.
        /// </summary>
        private Icon LoadIconResource(string name)
        {
            // Retrieve the assembly where the resources are stored
            Assembly assy = Assembly.GetEntryAssembly();

            string[] resourceNames = assy.GetManifestResourceNames();

            // The resource name is the properties path (namespace plus folder)
            // followed by the resource file name.
            // The icon copies the data, so the stream is closed once it is built.
            using (Stream s = assy.GetManifestResourceStream(PropertiesPath + "." + name))
            {
                return new Icon(s);
            }
        }
    }
}
