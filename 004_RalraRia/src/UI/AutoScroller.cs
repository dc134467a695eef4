using System.Windows.Forms;

namespace RalraRia.UI
{
    /// <summary>
    /// Keeps a text box scrolled to its newest text.
    /// </summary>
    public static class AutoScroller
    {
        public static void ScrollBottom(RichTextBox textBox)
        {
            textBox.SelectionStart = textBox.TextLength;
            textBox.ScrollToCaret();
        }
    }
}
