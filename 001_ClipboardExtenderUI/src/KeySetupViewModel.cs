/*
 * Lists every action in KeyboardInterceptor.DISPLAY_ORDER together with its readable hold-key and
 * key combination, lets the user pick one, and writes a new combination for it. Picking a row
 * copies that action's current combination into SelectedHoldKey and SelectedKey. SetCommand splits
 * the hold-key text into Ctrl, Shift and Alt flags, converts the key text with
 * KeyConversion.GetKeyInt and passes both to KeyManager.SetKey. It then raises a change for
 * KeyMappingList, so the bound view enumerates the list again; that enumeration clears the
 * selection. DefaultCommand does the same refresh after KeyManager.SetDefaults, but only once the
 * user confirms.
 */
using ClipboardExtenderUI.Integration;
using ClipboardManager.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ClipboardExtenderUI
{
    public class KeySetupViewModel : BaseViewModel
    {
        private KeyMapping _selectedKeyMapping;

        /// <summary>
        /// Gets the possible hold values
        /// </summary>
        public static string[] HoldKeys
        {
            get
            {
                // A new array is built on each read. Each entry joins CTRL, SHIFT and ALT with
                // hyphens, which is the form PopulateHoldKeysFromString reads back by substring.
                return new string[]
                    {
                        "CTRL",
                        "SHIFT",
                        "ALT",
                        "CTRL-SHIFT",
                        "CTRL-ALT",
                        "CTRL-SHIFT-ALT",
                        "SHIFT-ALT"
                    }
;
            }
        }

        /// <summary>
        /// Gets the possible key values
        /// </summary>
        public static string[] Keys
        {
            get
            {
                // Also rebuilt on each read; the selected entry is turned into a key code by
                // KeyConversion.GetKeyInt when a mapping is set.
                return new string[]
                    {
                        "~", 
                        "1",
                        "2",
                        "3",
                        "4",
                        "5",
                        "6",
                        "7",
                        "8",
                        "9",
                        "0",
                        "A",
                        "B",
                        "D",
                        "E",
                        "F",
                        "G",
                        "H",
                        "I",
                        "J",
                        "K",
                        "L",
                        "M",
                        "N",
                        "O",
                        "P",
                        "Q",
                        "R",
                        "S",
                        "T",
                        "U",
                        "W",
                        "X",
                        "Y",
                        "Z"
                    }
;
            }
        }

        /// <summary>
        /// CTOR
        /// </summary>
        public KeySetupViewModel()
        {
            // Init commands
            this.SetCommand = new GenericCommand((o) => { return true; }, (o) => { this.SetKey(); });
            this.DefaultCommand = new GenericCommand((o) => { return true; }, (o) => { this.SetDefaults(); });
        }

        /// <summary>
        /// Gets the key mappings
        /// </summary>
        public IEnumerable<KeyMapping> KeyMappingList
        {
            get
            {
                // Because this is an iterator, the reset runs when enumeration starts, not when
                // the property is read. Each refresh after SetKey or SetDefaults therefore drops
                // the selection and nulls SelectedHoldKey and SelectedKey.
                this.SelectedKeyMapping = null;
                foreach (var actionName in KeyboardInterceptor.DISPLAY_ORDER.Keys)
                {
                    string holdKeys = "";
                    string key = "";
                    // Both strings start empty and are filled from the action's current mapping.
                    KeyConversion.PopulateReadableKeyCombo(actionName, ref holdKeys, ref key);

                    // New KeyMapping objects are made on every enumeration, so rows from an
                    // earlier refresh are never reused.
                    yield return new KeyMapping() { ActionName = actionName, DisplayName = KeyboardInterceptor.DISPLAY_ORDER[actionName], HoldKeys = holdKeys, Key = key };
                }
                yield break;
            }
        }

        /// <summary>
        /// Gets or sets the selected key mapping
        /// </summary>
        public KeyMapping SelectedKeyMapping
        {
            get
            {
                return _selectedKeyMapping;
            }
            set
            {
                _selectedKeyMapping = value;
                if (_selectedKeyMapping != null)
                {
                    string holdKeys = "";
                    string key = "";
                    KeyConversion.PopulateReadableKeyCombo(_selectedKeyMapping.ActionName, ref holdKeys, ref key);
                    // Upper-casing brings the values into the same form as the HoldKeys and Keys
                    // entries.
                    SelectedHoldKey = holdKeys.ToUpper();
                    SelectedKey = key.ToUpper();
                }
                else
                {
                    SelectedHoldKey = null;
                    SelectedKey = null;
                }
                // SelectedHoldKey and SelectedKey are auto-properties that raise no change of
                // their own, so this setter raises theirs after changing them.
                this.NotifyPropertyChanged("HasSelectedKey");
                this.NotifyPropertyChanged("SelectedHoldKey");
                this.NotifyPropertyChanged("SelectedKey");
            }
        }

        /// <summary>
        /// Gets whether there's a selected mapping
        /// </summary>
        public bool HasSelectedKey
        {
            get { return this.SelectedKeyMapping != null; }
        }

        /// <summary>
        /// Gets or sets the selected hold key
        /// </summary>
        public string SelectedHoldKey
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selected key
        /// </summary>
        public string SelectedKey
        {
            get;
            set;
        }

        /// <summary>
        /// Command to set a key
        /// </summary>
        public ICommand SetCommand { get; set; }

        /// <summary>
        /// Command to get the defaults
        /// </summary>
        public ICommand DefaultCommand { get; set; }

        /// <summary>
        /// Sets the displayed key
        /// </summary>
        private void SetKey()
        {
            bool ctrl = false;
            bool shift = false;
            bool alt = false;
            string key = (this.SelectedKeyMapping != null) ? this.SelectedKeyMapping.ActionName : null;
            // Does nothing when no mapping is selected. Otherwise the hold-key text becomes three
            // flags, the key text becomes a code, and the list is refreshed to show the stored
            // result.
            if (key != null)
            {
                // Split hold keys
                this.PopulateHoldKeysFromString(this.SelectedHoldKey, ref ctrl, ref shift, ref alt);
                // Set the key
                KeyManager.SetKey(key, ctrl, shift, alt, KeyConversion.GetKeyInt(this.SelectedKey));
                // Change back to default UI
                this.NotifyPropertyChanged("KeyMappingList");
            }
        }

        /// <summary>
        /// Populates the hold keys from a string
        /// </summary>
        /// <param name="holdKeys"></param>
        /// <param name="ctrl"></param>
        /// <param name="shift"></param>
        /// <param name="alt"></param>
        private void PopulateHoldKeysFromString(string holdKeys, ref bool ctrl, ref bool shift, ref bool alt)
        {
            // holdKeys must not be null, since ToUpper is called on it directly.
            holdKeys = holdKeys.ToUpper();
            // Each flag is a separate substring test, so order does not matter. For example,
            // "CTRL-ALT" sets ctrl and alt but leaves shift false, and "CTRL-SHIFT-ALT" sets all
            // three.
            ctrl = holdKeys.Contains("Ctrl".ToUpper());
            shift = holdKeys.Contains("Shift".ToUpper());
            alt = holdKeys.Contains("Alt".ToUpper());
        }

        /// <summary>
        /// Asks the user if they want to set  it back to defaults
        /// </summary>
        private void SetDefaults()
        {
            // Any answer but Yes leaves the mappings and the list untouched.
            if (MessageBox.Show("Are you sure you want to reset the keys to their default mapping?", "Set Defaults", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                KeyManager.SetDefaults();
                // Change back to default UI
                this.NotifyPropertyChanged("KeyMappingList");
            }
        }
    }

    /// <summary>
    /// Is a key mapping
    /// </summary>
    public class KeyMapping
    {
        /// <summary>
        /// ActionName is the key into DISPLAY_ORDER and the name passed to KeyConversion and
        /// KeyManager. DisplayName is the text shown for it. HoldKeys and Key hold the readable
        /// combination as read when the row was built.
        /// </summary>
        public string ActionName
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public string HoldKeys
        {
            get;
            set;
        }

        public string Key
        {
            get;
            set;
        }
    }
}
