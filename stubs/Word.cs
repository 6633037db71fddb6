// Stand-in for Word and its interop assembly Microsoft.Office.Interop.Word.dll: only the members
// that the add-in and its handlers call. Word itself does not run here.
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// The running Word application.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// A Word of that version ("12.0", "14.0", ...) with no document open.
        /// </summary>
        public Application(string version)
        {
            Version = version;
            Documents = new Documents();
        }

        /// <summary>
        /// Word's version number.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// The open documents.
        /// </summary>
        public Documents Documents { get; }
    }

    /// <summary>
    /// Word's open documents.
    /// </summary>
    public class Documents
    {
        /// <summary>
        /// How many documents are open.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Opens a new, empty document.
        /// </summary>
        public void Add()
        {
            Count++;
        }
    }
}
