/*
 * Delegate type for progress callbacks reporting amount done against amount to do.
 */
namespace RalraRia.FileSystem
{
    public delegate void FileProgressEventHandler( long done, long toDo );
}
