// Stand-in for Office's side of a run: the ribbon and the controls that Office hands to an add-in's
// callbacks. Office does not run here; these record what the add-in asks of it.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Records the ids it was asked to invalidate, and whether the whole ribbon was.
    /// </summary>
    public class RibbonUI : IRibbonUI
    {
        /// <summary>
        /// The control ids passed to InvalidateControl, in order.
        /// </summary>
        public List<string> InvalidatedIds { get; } = new List<string>();

        /// <summary>
        /// True once Invalidate was called.
        /// </summary>
        public bool InvalidatedAll { get; set; }

        /// <summary>
        /// Marks the whole ribbon as invalidated.
        /// </summary>
        public void Invalidate()
        {
            InvalidatedAll = true;
        }

        /// <summary>
        /// Records the id of the control to invalidate.
        /// </summary>
        public void InvalidateControl(string ControlID)
        {
            InvalidatedIds.Add(ControlID);
        }
    }

    /// <summary>
    /// A control made from an id and a context (the window it sits in, or null).
    /// </summary>
    public class RibbonControl : IRibbonControl
    {
        /// <summary>
        /// Makes a control with that id and context.
        /// </summary>
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        /// <summary>
        /// The control's id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The control's window, or null.
        /// </summary>
        public object Context { get; }
    }
}
