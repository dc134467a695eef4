using System.Windows.Forms;

namespace RalraRia.KeyMapping
{
    /// <summary>
    /// A key combination: the held modifier keys and up to two input keys.
    /// </summary>
    public class KeySequence
    {
        public Keys InputKeysHeld { get; set; }
        public Keys InputKeys1 { get; set; }
        public Keys InputKeys2 { get; set; }
    }
}
