using System;

namespace ClipboardManager.Data
{
    /// <summary>
    /// Key conversion from different types
    /// </summary>
    public static class KeyConversion
    {
        public const string ESC_STR = "Esc";
        public const string DELETE_STR = "Delete";
        public const string CTRL_STR = "Ctrl";
        public const string SHIFT_STR = "Shift";
        public const string ALT_STR = "Alt";
        public const string HOLD_KEYS_SEPARATOR = "-";

        /// <summary>
        /// Converts a key integer to string code
        /// </summary>
        /// <returns>The key code</returns>
        public static string GetKeyString(int key)
        {
            // function keys
            if (key >= 112 && key <= 123)
                return "F" + ((key - 112) + 1);

            switch (key)
            {
                case 192:
                    return "~";

                case 27:
                    return ESC_STR;

                case 46:
                    return DELETE_STR;

                case 191:
                    return "?";

                // Any other code is shown as the character with that value, so letter and digit
                // codes map to themselves, for example 65 gives "A".
                default:
                    return ((char)key).ToString();
            }
        }

        /// <summary>
        /// Gets a key from the key string
        /// </summary>
        public static int GetKeyInt(string key)
        {
            // Must stay the inverse of GetKeyString for every string it can produce.
            switch (key)
            {
                case "F1": return 112;
                case "F2": return 113;
                case "F3": return 114;
                case "F4": return 115;
                case "F5": return 116;
                case "F6": return 117;
                case "F7": return 118;
                case "F8": return 119;
                case "F9": return 120;
                case "F10": return 121;
                case "F11": return 122;
                case "F12": return 123;
                case "~": return 192;
                case ESC_STR: return 27;
                case DELETE_STR: return 46;
                case "?": return 191;

                default:
                    // get the first one and its ascii
                    char[] arr = key.ToCharArray();

                    // Throws for an empty or multi-character string not matched above.
                    if (arr.Length != 1)
                        throw new Exception("Key '" + key + "' not a valid character");

                    return arr[0];
            }
        }

        /// <summary>
        /// Populates two readable strings from a combo name
        /// </summary>
        public static void PopulateReadableKeyCombo(string actionName, ref string holdKeys, ref string keyStr)
        {
            bool ctrl = false, shift = false, alt = false;
            int key = 0;
            ManagerFacade.KeyManager.PopulateHoldKeys(actionName, ref ctrl, ref shift, ref alt, ref key);

            holdKeys = HoldKeysToString(ctrl, shift, alt);
            keyStr = GetKeyString(key);
        }

        /// <summary>
        /// Converts the three input boolean to a readable string
        /// </summary>
        /// <returns>The key combo string</returns>
        public static string HoldKeysToString(bool ctrl, bool shift, bool alt)
        {
            string holdKeys = "";

            // Joins the set keys with "-", so ctrl and alt give "Ctrl-Alt". A leading separator
            // left when ctrl is unset is removed below; none set gives "".
            holdKeys = ctrl ? CTRL_STR : "";
            holdKeys += shift ? "-" + SHIFT_STR : "";
            holdKeys += alt ? "-" + ALT_STR : "";
            if (holdKeys.Length > 0 && holdKeys[0] == '-') holdKeys = holdKeys.Remove(0, 1);

            return holdKeys;
        }
    }
}
