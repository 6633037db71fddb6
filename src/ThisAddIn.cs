using Microsoft.Office.Core;

using Symenex.Ribbon.Common;

namespace Symenex.Ribbon
{
    /// <summary>
    /// The class that Word's loader creates to start the add-in.
    /// </summary>
    public class ThisAddIn
    {
        /// <summary>
        /// The Word application that loaded the add-in, set by the host.
        /// </summary>
        public Microsoft.Office.Interop.Word.Application Application { get; set; }

        /// <summary>
        /// A new Ribbon for the Word version that runs the add-in, with Word set to it.
        /// </summary>
        public IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            eWordType wordType;
            switch (Application.Version)
            {
                case "12.0":
                    wordType = eWordType.Word2007;
                    break;
                case "14.0":
                    wordType = eWordType.Word2010;
                    break;
                default:
                    wordType = eWordType.Other;
                    break;
            }

            Ribbon ribbon = new Ribbon(wordType);
            ribbon.Word = Application;
            return ribbon;
        }
    }
}
