using System;

using Microsoft.Office.Interop.Word;

namespace Symenex.Ribbon.Example
{
    /// <summary>
    /// The handlers that Sample.xml names, as a deployment of the add-in supplies them. Each gets
    /// the Word application as its context and the parameters { control id, callback, argument }.
    /// </summary>
    public static class Handlers
    {
        #region Fields

        private static int _selectedDocument;
        private static bool _keepFormatting;
        private static string _author = "Anonymous";

        #endregion

        /// <summary>
        /// The label's text, and the dropdown's item count: the open documents.
        /// </summary>
        public static object CountDocuments(object context, object[] parameters)
        {
            int count = ((Application)context).Documents.Count;
            return parameters[1].Equals("getLabel") ? (object)("Open documents: " + count) : count;
        }

        /// <summary>
        /// Opens a new document.
        /// </summary>
        public static object NewDocument(object context, object[] parameters)
        {
            ((Application)context).Documents.Add();
            return null;
        }

        /// <summary>
        /// The item ID of the document at the index in parameters[2].
        /// </summary>
        public static object DocumentID(object context, object[] parameters)
        {
            return "doc" + parameters[2];
        }

        /// <summary>
        /// The label of the document at the index in parameters[2].
        /// </summary>
        public static object DocumentLabel(object context, object[] parameters)
        {
            return "Document" + (Convert.ToInt32(parameters[2]) + 1);
        }

        /// <summary>
        /// The index of the selected document.
        /// </summary>
        public static object SelectedDocument(object context, object[] parameters)
        {
            return _selectedDocument;
        }

        /// <summary>
        /// Selects the document whose item ID is in parameters[2].
        /// </summary>
        public static object SelectDocument(object context, object[] parameters)
        {
            _selectedDocument = Convert.ToInt32(((string)parameters[2]).Substring("doc".Length));
            return null;
        }

        /// <summary>
        /// Whether formatting is kept.
        /// </summary>
        public static object IsFormattingKept(object context, object[] parameters)
        {
            return _keepFormatting;
        }

        /// <summary>
        /// Sets whether formatting is kept from the checkbox's "True" or "False".
        /// </summary>
        public static object KeepFormatting(object context, object[] parameters)
        {
            _keepFormatting = bool.Parse((string)parameters[2]);
            return null;
        }

        /// <summary>
        /// The author's name.
        /// </summary>
        public static object GetAuthor(object context, object[] parameters)
        {
            return _author;
        }

        /// <summary>
        /// Sets the author's name from the text entered.
        /// </summary>
        public static object SetAuthor(object context, object[] parameters)
        {
            _author = (string)parameters[2];
            return null;
        }
    }
}
