/*
 * Three log levels declared as Debug, Info, Warning, with underlying values 0, 1 and 2.
 */
namespace RalraRia.Logger
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning

    }
}
