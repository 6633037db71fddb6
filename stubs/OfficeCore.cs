// Stand-in for Office's interop assembly office.dll (namespace Microsoft.Office.Core): only the
// members that the add-in calls. Office itself does not run here.
namespace Microsoft.Office.Core
{
    /// <summary>
    /// What Office asks an add-in's ribbon object for: the markup of a ribbon.
    /// </summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>
    /// Office's ribbon, handed to the customUI's onLoad callback.
    /// </summary>
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>
    /// The control that a callback is called for.
    /// </summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    /// <summary>
    /// The size that getSize returns.
    /// </summary>
    public enum RibbonControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1
    }
}
