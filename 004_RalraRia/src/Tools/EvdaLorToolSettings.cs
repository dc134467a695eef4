/*
 * Keeps one settings object of type T for a tool, stored as XML in a file named after the tool
 * beside the executable. The constructor loads it at once. A missing or unreadable file leaves a
 * freshly constructed T with its defaults. Save writes the current object back to the same file.
 */
#region Namespace Imports
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace RalraRia.Tools {
    public class EvdaLorToolSettings<T> : IToolSettings where T : DefaultToolSettings {
        #region Private Members

        private T _toolSettings;
        private string _toolName;

        #endregion

        #region Constructors

        public EvdaLorToolSettings(string toolName) {
            _toolName = toolName;
            Load();
        }

        #endregion

        #region Public Methods

        public DefaultToolSettings GetDefaultToolSettings() {
            return _toolSettings;
        }

        public T GetToolSettings() {
            return _toolSettings;
        }

        #endregion

        #region Private Methods

        private void Load() {
            try {
                if (File.Exists(SavePath)) {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    using (FileStream fs = new FileStream(SavePath, FileMode.Open)) {
                        XmlTextReader reader = new XmlTextReader(fs);
                        // DTDs are refused and no resolver is set, so the reader fetches no
                        // external resources while parsing.
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        reader.XmlResolver = null;
                        // The as-cast leaves null when the result is not a T, which the check
                        // after the try block turns into defaults.
                        _toolSettings = ser.Deserialize(reader) as T;
                    }
                }
            } catch (Exception ex) {
                // Any failure, including malformed XML, is reported to the user and loading
                // continues with defaults rather than throwing.
                MessageBox.Show("Could not load Tool Settings: \n\n" + ex.Message + "\n\nDefaults will be used", Application.ProductName + " Error");
            }

            if (_toolSettings == null) {
                // Reflection call to T's public parameterless constructor, which XmlSerializer
                // also requires.
                _toolSettings = (T)typeof(T).GetConstructor (new Type[0] {}).Invoke(new Object[0]);
            }
        }

        public void Save() {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            // XmlWriter.Create overwrites any existing file; unlike Load, failures here are not
            // caught.
            using (XmlWriter xw = XmlWriter.Create(SavePath)) {
                ser.Serialize(xw, _toolSettings);
            }
        }

        private string SavePath {
            get {
                // For tool name "Foo", the file is Foo.settings in the executable's folder.
                return Path.GetDirectoryName(Application.ExecutablePath) + @"\" + _toolName + ".settings";
            }
        } 
        #endregion
    }

    #region Default Tool Settings class

    [XmlRoot("ToolSettings")]
    [XmlInclude(typeof(object))]
    public class DefaultToolSettings {
        #region Constructors
        public DefaultToolSettings() {
            SetDefaults();
        } 
        #endregion

        #region Public Properties

        public bool MinimizeToTray { get; set; }
        public bool CloseToTray { get; set; }
        public bool StartMinimized { get; set; }
        public bool StartWithWindows { get; set; } 
        #endregion

        #region Public Methods

        /// <summary>
        /// The constructor calls this virtual method, so a derived override runs before the derived
        /// constructor body.
        /// </summary>
        public virtual void SetDefaults() {
            MinimizeToTray = true;
            CloseToTray = true;
            StartMinimized = false;
            StartWithWindows = false;
        } 
        #endregion
    } 
    #endregion
}
