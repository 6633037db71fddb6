using System;

namespace Symenex.Ribbon.Common
{
    /// <summary>
    /// The handler of Ribbon.RibbonActionRequest.
    /// </summary>
    public delegate void Ribbon_ActionRequest(object sender, RibbonActionArgument e);

    /// <summary>
    /// What Ribbon.WordActionRequest hands to the event's handlers and returns: what is asked, and
    /// the handlers' answer.
    /// </summary>
    public class RibbonActionArgument : EventArgs
    {
        /// <summary>
        /// An argument asking with these parameters.
        /// </summary>
        public RibbonActionArgument(params object[] parameters)
        {
            Parameters = parameters;
        }

        /// <summary>
        /// What is asked.
        /// </summary>
        public object[] Parameters { get; }

        /// <summary>
        /// The handlers' answer, which they set.
        /// </summary>
        public object Result { get; set; }
    }
}
