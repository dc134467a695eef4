/*
 * Enumerates three copy conditions: both differ, dates differ, sizes differ.
 */
namespace RalraRia.FileSystem
{
    public enum CopyConditional
    {
        BothDiffer,
        DatesDiffer,
        SizesDiffer
    };
}
