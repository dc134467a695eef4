/*
 * Two tool event delegate types, the second also passing an Icon.
 */
namespace RalraRia.Tools
{
    public delegate void EvdaLorToolEventHandler(IEvdaLorTool tool);
    public delegate void EvdaLorToolIconEventHandler(IEvdaLorTool tool, System.Drawing.Icon icon);
}
