/*
 * Translates between key names used in key mappings and Windows Forms Keys values. A static
 * constructor fills NON_HELD_KEY_OPTIONS once with letters, digits, punctuation, Insert, Delete
 * and ranges of enum values. GetNonHeldKeys resolves a name through a fixed switch, then that
 * table, then a single-character fallback. NonHeldKeyToString searches the same table in reverse.
 * Modifier names go through GetHeldKeys, which parses them directly.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion

namespace RalraRia.KeyMapping {
    #region Key Converter class
    /// <summary>
    /// 
    /// 
    /// 	KeyConverter Class.	 For converting between NetKeys and .NET Keys
    /// 
    /// 	List of uint keycodes can be found here: http://msdn.microsoft.com/en-us/library/ms802229.aspx
    /// 
    /// </summary>

    public class KeyConverter {
        #region Public Static Memebers

        /// <summary>
        /// Key combinations that can be held (mod keys)
        /// </summary>
        public static Keys[] HELD_KEY_OPTIONS = new Keys[] { Keys.Control,
                                                             Keys.Shift,
                                                             Keys.Alt,
                                                             Keys.Shift | Keys.Control,
                                                             Keys.Control | Keys.Alt,
                                                             Keys.Shift | Keys.Control | Keys.Alt,
                                                             Keys.Shift | Keys.Alt
                                                           };

        /// <summary>
        /// Key combinations that are valid and not held (combinations with mod keys)
        /// </summary>
        public static Dictionary<string, Keys> NON_HELD_KEY_OPTIONS = new Dictionary<string, Keys>();

        /// <summary>
        /// Runs once before the class is first used, after the field initializer has created the
        /// empty table. Each Add throws on a name already present, so a repeated name would fail
        /// the type initializer and make every later use of KeyConverter throw.
        /// </summary>
        static KeyConverter() {
            // Keys values 65 to 90 are Keys.A to Keys.Z, stored under the names "A" to "Z".
            for (int i = 65; i <= 90; i++) {
                AddNonHeldKey(i);
            }

            // Digits are stored under their characters, not the enum names "D1" to "D0", so "5"
            // maps to Keys.D5.
            NON_HELD_KEY_OPTIONS.Add("1", Keys.D1);
            NON_HELD_KEY_OPTIONS.Add("2", Keys.D2);
            NON_HELD_KEY_OPTIONS.Add("3", Keys.D3);
            NON_HELD_KEY_OPTIONS.Add("4", Keys.D4);
            NON_HELD_KEY_OPTIONS.Add("5", Keys.D5);
            NON_HELD_KEY_OPTIONS.Add("6", Keys.D6);
            NON_HELD_KEY_OPTIONS.Add("7", Keys.D7);
            NON_HELD_KEY_OPTIONS.Add("8", Keys.D8);
            NON_HELD_KEY_OPTIONS.Add("9", Keys.D9);
            NON_HELD_KEY_OPTIONS.Add("0", Keys.D0);

            // Punctuation is keyed by the character on the key, for example "+" to Keys.Add.
            NON_HELD_KEY_OPTIONS.Add("~", Keys.Oemtilde);
            NON_HELD_KEY_OPTIONS.Add("-", Keys.OemMinus);
            NON_HELD_KEY_OPTIONS.Add("+", Keys.Add);
            NON_HELD_KEY_OPTIONS.Add("[", Keys.OemOpenBrackets);
            NON_HELD_KEY_OPTIONS.Add("]", Keys.OemCloseBrackets);
            NON_HELD_KEY_OPTIONS.Add("|", Keys.OemPipe);
            NON_HELD_KEY_OPTIONS.Add(";", Keys.OemSemicolon);
            NON_HELD_KEY_OPTIONS.Add(@"""", Keys.OemQuotes);
            NON_HELD_KEY_OPTIONS.Add(",", Keys.Oemcomma);
            NON_HELD_KEY_OPTIONS.Add(".", Keys.OemPeriod);
            NON_HELD_KEY_OPTIONS.Add("?", Keys.OemQuestion);

            NON_HELD_KEY_OPTIONS.Add("Insert", Keys.Insert);
            NON_HELD_KEY_OPTIONS.Add("Delete", Keys.Delete);

            // Values 32 to 40 run from Keys.Space through the navigation keys, each stored under
            // whatever name Keys.ToString gives.
            for (int i = 32; i <= 40; i++) {
                AddNonHeldKey(i);
            }

            // 112 to 123 are Keys.F1 to Keys.F12.
            for (int i = 112; i <= 123; i++) {
                AddNonHeldKey(i);
            }

            // 96 to 111 are the numeric keypad keys, Keys.NumPad0 to Keys.Divide. This range
            // includes Keys.Add, so that value is stored under both "+" and "Add".
            for (int i = 96; i <= 111; i++) {
                AddNonHeldKey(i);
            }
        }
        #endregion


        #region Private Static Methods

        /// <summary>
        /// Casts the int to Keys and uses its enum name as the table key.
        /// </summary>
        private static void AddNonHeldKey(int keysIndex) {
            Keys key = (Keys)Enum.ToObject(typeof(Keys), keysIndex);
            NON_HELD_KEY_OPTIONS.Add(key.ToString(), key);
        }

        #endregion

        #region Public Static Methods


        /// <summary>
        /// Gets the held keys.
        /// </summary>
        /// <param name="keyStr">The key STR.</param>
        /// <returns>The .Net Equivelant Key</returns>
        public static Keys GetHeldKeys(string keyStr) {
            // Enum.Parse here is case-sensitive and accepts comma-separated names, so "Shift,
            // Control" yields Keys.Shift | Keys.Control; an unknown name throws ArgumentException.
            return (Keys)Enum.Parse(typeof(Keys), keyStr);
        }

        /// <summary>
        /// Gets the non held keys.
        /// </summary>
        /// <param name="keyStr">The key STR.</param>
        /// <returns>The .Net Equivelant Key</returns>
        public static Keys GetNonHeldKeys(string keyStr) {
            // Digits and punctuation are answered here without the table; for example "7" becomes
            // "D7" and parses to Keys.D7.
            switch (keyStr) {
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                case "8":
                case "9":
                case "0":
                    return (Keys)Enum.Parse(typeof(Keys), "D" + keyStr);
                case "~":
                    return Keys.Oemtilde;
                case "-":
                    return Keys.OemMinus;
                case "+":
                    return Keys.Add;
                case "[":
                    return Keys.OemOpenBrackets;
                case "]":
                    return Keys.OemCloseBrackets;
                case "|":
                    return Keys.OemPipe;
                case ";":
                    return Keys.OemSemicolon;
                case @"""":
                    return Keys.OemQuotes;
                case ",":
                    return Keys.Oemcomma;
                case ".":
                    return Keys.OemPeriod;
                case "?":
                    return Keys.OemQuestion;
                case "Insert":
                    return Keys.Insert;
                case "Delete":
                    return Keys.Delete;
            }

            // The other names in the table, such as "F1" or "NumPad0", are looked up there.
            Keys key;
            // A null keyStr falls through the switch, and TryGetValue then throws
            // ArgumentNullException.
            if (NON_HELD_KEY_OPTIONS.TryGetValue(keyStr, out key)) {
                return key;
            }

            // Any other single character is taken as its upper-case character code. For example,
            // "a" is 65, which is Keys.A. Longer unknown strings give Keys.None.
            if (keyStr.Length == 1) {
                return (Keys)Enum.ToObject(typeof(Keys), (byte)char.ToUpperInvariant(keyStr[0]));
            }

            return Keys.None;
        }

        /// <summary>
        /// Linear scan over the table, returning the name of the first matching entry the
        /// enumeration reaches; Keys.A gives "A". Keys.Add matches both "+" and "Add", so its
        /// result depends on enumeration order.
        /// </summary>
        public static string NonHeldKeyToString(Keys key) {
            foreach (string str in NON_HELD_KEY_OPTIONS.Keys) {
                if (NON_HELD_KEY_OPTIONS[str] == key) {
                    return str;
                }
            }

            // Values not in the table, such as modifiers or Keys.None, give an empty string.
            return "";
        }

        #endregion
    }
    #endregion
}
