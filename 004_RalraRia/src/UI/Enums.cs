/*
 * Two UI enums: folder open or closed, and small or large icon size.
 */
using System.Windows.Forms;

namespace RalraRia.UI
{
    public enum FolderType { Open, Closed };
    public enum IconSize { Small, Large };
}
