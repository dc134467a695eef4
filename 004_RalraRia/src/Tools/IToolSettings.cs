/*
 * Settings contract with Save, plus GetDefaultToolSettings returning a DefaultToolSettings.
 */
namespace RalraRia.Tools
{
    public interface IToolSettings
    {
        void Save();
        DefaultToolSettings GetDefaultToolSettings();
    }
}
