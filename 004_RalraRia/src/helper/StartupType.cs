/*
 * Two startup modes: run by the user or run at Windows startup.
 */
namespace RalraRia.helper
{
    public enum StartupType {RunByUser, RunAtWindowsStartup};
}
