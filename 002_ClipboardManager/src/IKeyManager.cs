using System.Windows.Forms;

namespace ClipboardManager
{
    /// <summary>
    /// Key manager is used for getting and setting key combinations in the clip manager
    /// </summary>
    public interface IKeyManager : ISerializable
    {
        /// <summary>
        /// Sets the defaults
        /// </summary>
        void SetDefaults();

        /// <summary>
        /// Gets the name of the key mapping for the queue navigation
        /// E.g. when you do ctrl+v, it will get the clip mapping for the '1'
        /// </summary>
        /// <returns>The name of the key mapping for the specified queue index</returns>
        string GetQueueKeyName(int index);

        /// <summary>
        /// Gets the key string for an action (key combination of control, shift, alt and 0)
        /// </summary>
        /// <param name="action">The action string</param>
        /// <returns>The hardcoded key code for the action</returns>
        string GetKeyString(string action);

        /// <summary>
        /// Returns the Keys for the current action, without any combINATION (form keys)
        /// </summary>
        /// <param name="action">The action</param>
        System.Windows.Forms.Keys GetFormKey(string action);

        /// <summary>
        /// Gets the set keys required for the key to be executed
        /// </summary>
        /// <param name="name">The name of the key combo</param>
        void PopulateHoldKeys(string name, ref bool ctrl, ref bool shift, ref bool alt, ref int key);

        /// <summary>
        /// Gets the name of the key combo
        /// </summary>
        string GetKeyComboName(bool ctrlHeld, bool shiftHeld, bool altHeld, int key);

        /// <summary>
        /// Returns true if a key combination is mapped to a name
        /// E.g. IsKeyCombo('editing', true, true, true, 20) will return true if ctrl+shift+alt+t are all held down and combined to the name 'editing'
        /// </summary>
        /// <returns>True if the name and hold keys specified are correct</returns>
        bool IsKeyCombo(string name, bool ctrlHeld, bool shiftHeld, bool altHeld, int key);

        /// <summary>
        /// Sets a combo key
        /// </summary>
        /// <param name="name">The name of the key combo</param>
        /// <param name="ctrl">If control is held down</param>
        /// <param name="shift">If shift is held down</param>
        /// <param name="alt">If alt is held down</param>
        /// <param name="key">The key (usually numbers only)</param>
        void SetKey(string name, bool ctrl, bool shift, bool alt, int key);
    }
}
