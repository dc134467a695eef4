namespace ClipboardManager.Data
{
    /// <summary>
    /// Container to hold a key combination as it's simpler to handle
    /// </summary>
    public class KeyCombo
    {
        public int HoldKeys { get; set; }
        public int Key { get; set; }

        public KeyCombo(int holdKeys, int key)
        {
            this.HoldKeys = holdKeys;
            this.Key = key;
        }

        /// <summary>
        /// Creates a key combonation from "ID|ID", where word before | is the hold keys, word after it is the key
        /// </summary>
        public static KeyCombo FromString(string str)
        {
            var spl = str.Split('|');

            var combo = new KeyCombo(int.Parse(spl[0]), int.Parse(spl[1]));
            return combo;
        }

        public override bool Equals(object obj)
        {
            if (obj is KeyCombo)
            {
                KeyCombo comp = (KeyCombo)obj;

                return HoldKeys == comp.HoldKeys && Key == comp.Key;
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Equal combos always give equal sums; different combos may collide, as 1|2 and 2|1
            // both give 3.
            return HoldKeys.GetHashCode() + Key.GetHashCode();
        }

        public override string ToString()
        {
            return HoldKeys.ToString() + "|" + Key.ToString();
        }
    }
}
