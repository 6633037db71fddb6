/*
 * Serves Word's ribbon: it hands Office the customUI markup kept in an XML data file and answers
 * most ribbon callbacks by forwarding them to Helpers.ExecuteCallback. Reading XmlDocumentPanes,
 * which GetCustomUI does at startup, loads and caches that file and fills a static root element
 * that later control lookups by ID depend on. onLoad stores the IRibbonUI that the invalidation
 * methods and the action callbacks' refresh handling use. Each getter sends the control ID, a
 * callback name and an argument, shows any returned error in a message box and converts the result
 * to the type the ribbon expects, falling back to a default. getItemID and getSelectedItemIndex
 * share a static map from item index to item ID, and the constructor may set one Word option in
 * the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;

using Symenex.Ribbon.Common;

namespace Symenex.Ribbon
{
    /// <summary>
    /// ComVisible exposes the class to Office through COM; Office gets the markup through
    /// IRibbonExtensibility.GetCustomUI and then calls the public callback methods by the names
    /// that markup gives.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : IRibbonExtensibility
    {
        #region IRibbonExtensibility Members

        /// <summary>
        /// Raised synchronously by WordActionRequest; the field is null while no handler is
        /// attached.
        /// </summary>
        public event Ribbon_ActionRequest RibbonActionRequest;

        /// <summary>
        /// Write-only. This Word application is the callback context whenever a control reports no
        /// Context of its own, the source for image loading, and the application whose open
        /// documents getSelectedItemIndex counts; until it is set, getSelectedItemIndex returns 0
        /// without calling anything.
        /// </summary>
        public Microsoft.Office.Interop.Word.Application Word
        {
            set { _applicationWord = value; }
        }

        /// <summary>
        /// Static so every instance and Helpers see the same node; getSelectedItemID,
        /// getSelectedItemIndex and onActionCheckBox look controls up in it by ID, so
        /// XmlDocumentPanes must have been read or set before those run.
        /// </summary>
        static System.Xml.XmlNode _xmlDocumentElement = null;
        public static System.Xml.XmlNode XmlDocumentElement { get { return _xmlDocumentElement; } }

        /// <summary>
        /// Raises RibbonActionRequest with this ribbon as sender when at least one handler is
        /// attached, then hands back the argument it was given; with no subscribers the argument
        /// comes back as it went in.
        /// </summary>
        public RibbonActionArgument WordActionRequest(RibbonActionArgument ribbonActionArgument)
        {
            if (RibbonActionRequest != null)
                RibbonActionRequest(this, ribbonActionArgument);
            return ribbonActionArgument;
        }

        #region XML

        /// <summary>
        /// Loaded lazily from SymenexEE.xml on first access and then cached in a static field
        /// shared by all instances.
        /// </summary>
        public XmlDocument XmlDocumentPanes
        {
            get
            {
                if (_xmlDocumentPanes == null)
                {
                    // Helpers turns the bare file name into a path; XmlDocument.Load throws if
                    // that file can't be read or parsed, and the exception reaches the caller.
                    string dataFileLocation = Helpers.ResolveFilePath("SymenexEE.xml");
                    // Cached only once loaded, so a missing or malformed file is read again next time.
                    XmlDocument xmlDocumentPanes = new XmlDocument();
                    xmlDocumentPanes.Load(dataFileLocation);
                    _xmlDocumentPanes = xmlDocumentPanes;

                    // The root is copied only when none is cached yet, so a root installed earlier
                    // through the setter is kept; Helpers gets the same node for its own lookups.
                    if (_xmlDocumentElement == null)
                    {
                        _xmlDocumentElement = _xmlDocumentPanes.DocumentElement;
                        Helpers._xmlDocumentPanesElement = _xmlDocumentElement;
                    }
                }

                return _xmlDocumentPanes;
            }
            set
            {
                // Replaces the cached document for every instance and always refreshes the shared
                // root in both places; value must not be null, since its DocumentElement is read
                // straight away.
                _xmlDocumentPanes = value;
                _xmlDocumentElement = _xmlDocumentPanes.DocumentElement;
                Helpers._xmlDocumentPanesElement = _xmlDocumentElement;
            }
        }
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Starts true and is set to false the first time getVisible runs.
        /// </summary>
        bool _getVisibleFirstRun = true;
        /// <summary>
        /// Only Word2010 and Word2007 touch the registry: the matching Options key under
        /// HKEY_CURRENT_USER is opened, or created when absent, and
        /// AlternateStyleCopyPasteNoOverwrite is written as DWORD 1 only if that value doesn't
        /// exist yet. Any exception from the registry is swallowed, so a denied write doesn't stop
        /// the object from being constructed.
        /// </summary>
        public Ribbon(eWordType wordType)
        {
            this._wordType = wordType;
            if (_wordType == eWordType.Word2010)
            {
                string keyPath = "Software\\Microsoft\\Office\\14.0\\Word\\Options"; // for word 2010

                try
                {
                    // CreateSubKey opens the key if it exists and creates it otherwise; the using
                    // block closes the handle even when a later call throws.
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                    {
                        if (key == null)
                            return;

                        // GetValue returns null only when the value name is missing, so this check
                        // keeps an existing setting: a user value of 0 stays 0, while a profile
                        // without the value gets 1.
                        object val = key.GetValue("AlternateStyleCopyPasteNoOverwrite");
                        if (val == null)
                        {
                            key.SetValue("AlternateStyleCopyPasteNoOverwrite", 1, RegistryValueKind.DWord);
                        }
                        // Flush writes the change to the registry store right away instead of
                        // waiting for the key to close.
                        key.Flush();
                    }
                }
                catch (Exception)
                {
                }

            }
            else if (_wordType == eWordType.Word2007)
            {
                // Same steps as the branch above, under the 12.0 Options key.
                string keyPath = "Software\\Microsoft\\Office\\12.0\\Word\\Options"; // for word 2007 

                try
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                    {
                        if (key == null)
                            return;

                        object val = key.GetValue("AlternateStyleCopyPasteNoOverwrite");
                        if (val == null)
                        {
                            key.SetValue("AlternateStyleCopyPasteNoOverwrite", 1, RegistryValueKind.DWord);
                        }
                        key.Flush();
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Any other Word type leaves the registry alone.
                return;
            }
        }
        #endregion

        #region Ribbon Callback
        //Create callback methods here. For more information about adding callback methods, select the Ribbon XML item in Solution Explorer and then press F1


        public void Invalidate()
        {
            // Before onLoad has stored the ribbon interface this does nothing, so calling it early
            // has no effect.
            if (_ribbonUI != null)
            {
                _ribbonUI.Invalidate();
            }
        }

        public void InvalidateControl(string controlID)
        {
            // Makes Office query the getters again for this one control only; a no-op until onLoad
            // has run.
            if (_ribbonUI != null)
            {
                _ribbonUI.InvalidateControl(controlID);
            }
        }

        /// <summary>
        /// Returns the same markup whatever ribbonID Office passes. The first node gathered for
        /// "SDS_Default" is searched for "customUI", and the outer XML of the first match is
        /// returned; if either search finds nothing the result is an empty string.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            ArrayList arrNodes = new ArrayList();
            ArrayList arrNodes2 = new ArrayList();

            //-- Get all nodes one level down
            Helpers.GetNodes(XmlDocumentPanes, arrNodes2, "SDS_Default");

            // Without an SDS_Default node the second search is skipped and arrNodes stays empty,
            // which leads to the empty result.
            if (arrNodes2.Count > 0)
                Helpers.GetNodes(arrNodes2[0] as XmlNode, arrNodes, "customUI");

            //-- Return first CustomUI node
            string customUI = string.Empty;
            if (arrNodes.Count > 0)
            {
                // OuterXml includes the customUI element itself with its attributes, not only its
                // children.
                customUI = (arrNodes[0] as XmlNode).OuterXml;
            }
            return customUI;
        }

        /// <summary>
        /// Office passes the IRibbonUI here once the markup has loaded; storing it through
        /// Ribbon_Load is what lets Invalidate, InvalidateControl and the refresh switches below do
        /// anything.
        /// </summary>
        public void onLoad(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            Ribbon_Load(ribbonUI);
        }

        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            this._ribbonUI = ribbonUI;
        }

        /// <summary>
        /// The getters share one pattern: pack the control ID, the callback name and an argument
        /// into an object array, pass the control's Context or, when that is null, the Word
        /// application, and read an error message back by reference. A non-empty message is shown
        /// in a message box and the default is returned; otherwise a non-null result is converted.
        /// Here the default is an empty string and the argument is the control ID again.
        /// </summary>
        public string getContent(Microsoft.Office.Core.IRibbonControl control)
        {
            string content = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getContent", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                content = Convert.ToString(result);
            }
            return content;
        }

        /// <summary>
        /// Same pattern as getContent; an error or a null result gives an empty description.
        /// </summary>
        public string getDescription(Microsoft.Office.Core.IRibbonControl control)
        {
            string description = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getDescription", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                description = Convert.ToString(result);
            }
            return description;
        }

        /// <summary>
        /// The getEnabled callback that the markup names.
        /// </summary>
        public bool getEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            return GetEnabledWithCallback(control);
        }

        /// <summary>
        /// Passes control.Id itself rather than its ToString. A control is disabled by default,
        /// since an error or null result leaves false. Convert.ToBoolean accepts a bool or the
        /// strings "True"/"False" in any case; another string such as "yes" throws a
        /// FormatException out of the callback.
        /// </summary>
        private bool GetEnabledWithCallback(IRibbonControl control)
        {
            bool enabled = false;
            object[] parameters = new object[] { control.Id, "getEnabled", control.Id };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                enabled = Convert.ToBoolean(result);
            }
            return enabled;
        }

        /// <summary>
        /// Turns an image name into a picture through Helpers.GetImage against the Word application
        /// and Helpers.getIcon, which yields the IPictureDisp Office draws; no ribbon callback is
        /// consulted.
        /// </summary>
        public stdole.IPictureDisp LoadImage(string imageName)
        {
            return Helpers.getIcon(Helpers.GetImage(_applicationWord, imageName, false));
        }

        /// <summary>
        /// The callback returns an image name, not an image; that name, or an empty string after an
        /// error or null result, is then loaded the same way LoadImage loads one.
        /// </summary>
        public stdole.IPictureDisp getImage(Microsoft.Office.Core.IRibbonControl control)
        {
            object[] parameters = new object[] { control.Id.ToString(), "getImage", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            string strImage = string.Empty;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                strImage = Convert.ToString(result);
            }

            return Helpers.getIcon(Helpers.GetImage(_applicationWord, strImage, false));
        }

        /// <summary>
        /// The returned string names a built-in Office image; an empty string comes back when the
        /// callback fails or yields null.
        /// </summary>
        public string getImageMso(Microsoft.Office.Core.IRibbonControl control)
        {
            string imageMso = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getImageMso", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                imageMso = Convert.ToString(result);
            }
            return imageMso;
        }

        /// <summary>
        /// Office uses this count to ask the per-item getters for indexes 0 up to count minus 1.
        /// Convert.ToInt32 turns "3" into 3 and throws on text that is not a number; an error or
        /// null gives 0 items.
        /// </summary>
        public int getItemCount(Microsoft.Office.Core.IRibbonControl control)
        {
            int itemCount = 0;
            object[] parameters = new object[] { control.Id.ToString(), "getItemCount", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemCount = Convert.ToInt32(result);
            }
            return itemCount;
        }

        /// <summary>
        /// Returns 0 on an error or null result; a numeric result converts as in getItemCount.
        /// </summary>
        public int getItemHeight(Microsoft.Office.Core.IRibbonControl control)
        {
            int itemHeight = 0;
            object[] parameters = new object[] { control.Id.ToString(), "getItemHeight", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemHeight = Convert.ToInt32(result);
            }
            return itemHeight;
        }

        /// <summary>
        /// Besides returning the item ID, records it under the control's ID so getSelectedItemIndex
        /// can later turn an index back into an ID. Index 0 starts that record over, so a rebuilt
        /// list does not keep entries from an earlier build. Example: items 0, 1 and 2 answered
        /// "A", "B" and "C" leave {0:"A", 1:"B", 2:"C"} for that control.
        /// </summary>
        public string getItemID(Microsoft.Office.Core.IRibbonControl control, int index)
        {
            string itemID = string.Empty;
            if (index == 0)
            {
                // Clear the list for the pulldown/galery
                if (sortedListControlIndexesToValues.ContainsKey(control.Id))
                {
                    // Clearing keeps the same inner SortedList instance in the outer map instead
                    // of replacing it.
                    sortedListControlIndexesToValues.Values[sortedListControlIndexesToValues.IndexOfKey(control.Id)].Clear();
                }
                else // New list for the pulldown/galery
                {
                    sortedListControlIndexesToValues.Add(control.Id, new SortedList());
                }
            }

            // Unlike the single-value getters, the third parameter carries the item index as text
            // instead of the control ID.
            object[] parameters = new object[] { control.Id.ToString(), "getItemID", index.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemID = Convert.ToString(result);
            }

            // Map the pulldown/galery ID : index to value
            sortedListControlIndexesToValues.Values[sortedListControlIndexesToValues.IndexOfKey(control.Id)].Add(index, itemID);
            // After an error the empty ID has still been stored, so the index maps to an empty
            // string.
            return itemID;
        }

        /// <summary>
        /// The callback may return either a System.Drawing.Image or a value naming one. The cast is
        /// tried first; if the cast or getIcon throws, the result is turned into a string and
        /// loaded as a named image. An error or a null result returns null.
        /// </summary>
        public stdole.IPictureDisp getItemImage(Microsoft.Office.Core.IRibbonControl control, int index)
        {
            stdole.IPictureDisp pictureDisp = null;
            object[] parameters = new object[] { control.Id.ToString(), "getItemImage", index.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            string strImage = string.Empty;
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                try
                {
                    pictureDisp = Helpers.getIcon((System.Drawing.Image)result);
                }
                catch
                {
                    strImage = Convert.ToString(result);
                    pictureDisp = Helpers.getIcon(Helpers.GetImage(_applicationWord, strImage, false));
                }
            }
            return pictureDisp;
        }

        /// <summary>
        /// Label for one item, asked once per index; empty when the callback fails or returns null.
        /// </summary>
        public string getItemLabel(Microsoft.Office.Core.IRibbonControl control, int index)
        {
            string itemLabel = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getItemLabel", index.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemLabel = Convert.ToString(result);
            }
            return itemLabel;
        }

        /// <summary>
        /// Per-item screentip with the index as argument; empty on an error or null result.
        /// </summary>
        public string getItemScreentip(Microsoft.Office.Core.IRibbonControl control, int index)
        {
            string itemScreentip = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getItemScreentip", index.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemScreentip = Convert.ToString(result);
            }
            return itemScreentip;
        }

        /// <summary>
        /// Per-item supertip, fetched the same way as the item screentip.
        /// </summary>
        public string getItemSupertip(Microsoft.Office.Core.IRibbonControl control, int index)
        {
            string itemSupertip = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getItemSupertip", index.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemSupertip = Convert.ToString(result);
            }
            return itemSupertip;
        }

        /// <summary>
        /// Same conversion as getItemHeight, but asked once per control, so the argument is the
        /// control ID rather than an index.
        /// </summary>
        public int getItemWidth(Microsoft.Office.Core.IRibbonControl control)
        {
            int itemWidth = 0;
            object[] parameters = new object[] { control.Id.ToString(), "getItemWidth", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                itemWidth = Convert.ToInt32(result);
            }
            return itemWidth;
        }

        /// <summary>
        /// Keytip text for the control; empty on failure or a null result.
        /// </summary>
        public string getKeytip(Microsoft.Office.Core.IRibbonControl control)
        {
            string keytip = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getKeytip", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                keytip = Convert.ToString(result);
            }
            return keytip;
        }

        /// <summary>
        /// Label text for the control; empty on failure or a null result.
        /// </summary>
        public string getLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            string label = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getLabel", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                label = Convert.ToString(result);
            }
            return label;
        }

        /// <summary>
        /// Helper text for the control; empty on failure or a null result.
        /// </summary>
        public string getHelperText(Microsoft.Office.Core.IRibbonControl control)
        {
            string helperText = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getHelperText", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                helperText = Convert.ToString(result);
            }
            return helperText;
        }

        /// <summary>
        /// Pressed state for a toggle button or checkbox; unpressed by default, with the same
        /// Convert.ToBoolean rules as GetEnabledWithCallback.
        /// </summary>
        public bool getPressed(Microsoft.Office.Core.IRibbonControl control)
        {
            bool Pressed = false;
            object[] parameters = new object[] { control.Id.ToString(), "getPressed", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                Pressed = Convert.ToBoolean(result);
            }
            return Pressed;
        }

        /// <summary>
        /// After the callback reports the selected item ID, the control's element is found in the
        /// shared markup, and for a "dropdown" or "galery" element, names compared
        /// case-insensitively, the matching action callback runs at once with that ID. Other
        /// element names get no second call. Example: a dropdown answering "B" triggers
        /// onActionDropDown with "B".
        /// </summary>
        public string getSelectedItemID(Microsoft.Office.Core.IRibbonControl control)
        {
            string selectedItemID = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getSelectedItemID", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                // The result is non-null here, so ToString and Convert.ToString give the same
                // text.
                selectedItemID = result.ToString();

                string callBackName = string.Empty;
                XmlNode controlNode = Helpers.GetNodeByID(_xmlDocumentElement, control.Id);
                if (string.Compare(controlNode.Name, "dropdown", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    callBackName = "onActionDropDown";
                }
                else if (string.Compare(controlNode.Name, "galery", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    callBackName = "onAction";
                }

                // The parameters array is reused: slot 0 keeps the control ID, slot 1 becomes the
                // action name and slot 2 the chosen ID. The second call's return value is ignored,
                // and errorMessage, still empty after the first call, collects any new error.
                if (callBackName.Length > 0)
                {
                    // Some callbacks return a galery id with an associated function
                    parameters[1] = callBackName;
                    parameters[2] = selectedItemID;
                    Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, true);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        System.Windows.Forms.MessageBox.Show(errorMessage);
                    }
                }
            }
            return selectedItemID;
        }

        /// <summary>
        /// The callback is asked only when the Word application is set and has at least one open
        /// document; otherwise 0 comes back with no call. A returned index is translated through
        /// the list getItemID built, and the same dropdown or galery action follows as in
        /// getSelectedItemID.
        /// </summary>
        public int getSelectedItemIndex(Microsoft.Office.Core.IRibbonControl control)
        {
            int selectedItemIndex = 0;

            if (_applicationWord != null && _applicationWord.Documents.Count > 0)
            {
                object[] parameters = new object[] { control.Id.ToString(), "getSelectedItemIndex", control.Id.ToString() };
                string errorMessage = string.Empty;
                object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    System.Windows.Forms.MessageBox.Show(errorMessage);
                }
                else
                {
                    if (result != null)
                    {
                        selectedItemIndex = Convert.ToInt32(result);

                    }
                    // Nothing is triggered when getItemID never ran for this control or didn't
                    // record the selected index. Example: with items recorded for 0 to 2, an index
                    // of 5 is returned as 5 with no action call.
                    if (sortedListControlIndexesToValues.ContainsKey(control.Id))
                    {
                        SortedList innerSortedList = sortedListControlIndexesToValues.Values[sortedListControlIndexesToValues.IndexOfKey(control.Id)];

                        // If the pulldown/galery has an index callback
                        if (innerSortedList.ContainsKey(selectedItemIndex))
                        {
                            string callBackName = string.Empty;
                            XmlNode controlNode = Helpers.GetNodeByID(_xmlDocumentElement, control.Id);

                            if (string.Compare(controlNode.Name, "dropdown", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                callBackName = "onActionDropDown";
                            }
                            else if (string.Compare(controlNode.Name, "galery", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                callBackName = "onAction";
                            }

                            if (callBackName.Length > 0)
                            {
                                // IndexOfKey finds the position of the index key and GetByIndex
                                // reads its value; for {0:"A", 1:"B", 2:"C"} and index 1 this
                                // gives "B", which goes out as the selected item ID.
                                string selectedItemID = innerSortedList.GetByIndex(innerSortedList.IndexOfKey(selectedItemIndex)).ToString();

                                // Some callbacks return a galery id with an associated function.
                                parameters[1] = callBackName;
                                parameters[2] = selectedItemID;
                                Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, true);
                                if (!string.IsNullOrEmpty(errorMessage))
                                {
                                    System.Windows.Forms.MessageBox.Show(errorMessage);
                                }
                            }
                        }
                    }
                }
            }
            return selectedItemIndex;
        }

        /// <summary>
        /// Defaults to true, so the image shows unless the callback returns false.
        /// </summary>
        public bool getShowImage(Microsoft.Office.Core.IRibbonControl control)
        {
            bool showImage = true;
            object[] parameters = new object[] { control.Id.ToString(), "getShowImage", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                showImage = Convert.ToBoolean(result);
            }
            return showImage;
        }

        /// <summary>
        /// Defaults to true, so the label shows unless the callback returns false.
        /// </summary>
        public bool getShowLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            bool showLabel = true;
            object[] parameters = new object[] { control.Id.ToString(), "getShowLabel", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                showLabel = Convert.ToBoolean(result);
            }
            return showLabel;
        }

        /// <summary>
        /// Only text equal to "RibbonControlSizeLarge" gives large, which a returned enum value or
        /// its name as a string both produce; "Large", "1" or any other text returns regular.
        /// </summary>
        public RibbonControlSize getSize(Microsoft.Office.Core.IRibbonControl control)
        {
            // Default size is small
            RibbonControlSize size = RibbonControlSize.RibbonControlSizeRegular;

            object[] parameters = new object[] { control.Id.ToString(), "getSize", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null && result.ToString().CompareTo(RibbonControlSize.RibbonControlSizeLarge.ToString()) == 0)
            {
                size = RibbonControlSize.RibbonControlSizeLarge;
            }

            return size;
        }

        /// <summary>
        /// Screentip for the control; empty on failure or a null result.
        /// </summary>
        public string getScreentip(Microsoft.Office.Core.IRibbonControl control)
        {
            string screentip = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getScreentip", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                screentip = Convert.ToString(result);
            }
            return screentip;
        }

        /// <summary>
        /// Supertip for the control; empty on failure or a null result.
        /// </summary>
        public string getSupertip(Microsoft.Office.Core.IRibbonControl control)
        {
            string supertip = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getSupertip", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                supertip = Convert.ToString(result);
            }
            return supertip;
        }

        /// <summary>
        /// Text for an edit box; empty on failure or a null result.
        /// </summary>
        public string getText(Microsoft.Office.Core.IRibbonControl control)
        {
            string text = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getText", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                text = Convert.ToString(result);
            }
            return text;
        }

        /// <summary>
        /// Title, as for a menu separator; empty on failure or a null result.
        /// </summary>
        public string getTitle(Microsoft.Office.Core.IRibbonControl control)
        {
            string title = string.Empty;
            object[] parameters = new object[] { control.Id.ToString(), "getTitle", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                title = Convert.ToString(result);
            }
            return title;
        }

        /// <summary>
        /// Hidden by default: an error or null result gives false, unlike getVisibleTab, which
        /// defaults to true. The first-run flag is cleared on every call, failed ones included.
        /// </summary>
        public bool getVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            bool visible = false;

            object[] parameters = new object[] { control.Id.ToString(), "getVisible", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                visible = Convert.ToBoolean(result);
            }

            _getVisibleFirstRun = false;

            return visible;
        }

        /// <summary>
        /// Tabs default to visible, so a callback that errors or returns nothing still yields true.
        /// </summary>
        public bool getVisibleTab(Microsoft.Office.Core.IRibbonControl control)
        {
            bool visible = true;
            object[] parameters = new object[] { control.Id.ToString(), "getVisibleTab", control.Id.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
            }
            else if (result != null)
            {
                visible = Convert.ToBoolean(result);
            }
            return visible;
        }

        /// <summary>
        /// Same effect as Invalidate: redraws the whole ribbon once onLoad has run, and does
        /// nothing before.
        /// </summary>
        public void InvalidateRibbon()
        {
            if (_ribbonUI != null)
            {
                _ribbonUI.Invalidate();
            }
        }

        /// <summary>
        /// The onAction callback that the markup names, for buttons and galleries.
        /// </summary>
        public void onAction(Microsoft.Office.Core.IRibbonControl control)
        {
            TriggerOnActionMethod(control);
        }

        /// <summary>
        /// Only two parameters go out, the control ID and the comma-joined names
        /// "onAction,onActivateTab", and this overload also receives the IRibbonUI. The refresh
        /// request comes back through refreshUI: All and PARENT redraw the whole ribbon, Control
        /// redraws only this control, None does nothing. An error is shown and returns before any
        /// refresh.
        /// </summary>
        private void TriggerOnActionMethod(Microsoft.Office.Core.IRibbonControl control)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            object[] parameters = new object[] { control.Id, "onAction,onActivateTab" };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, _ribbonUI, ref refreshUI, false);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
                return;
            }

            //-- Refresh UI
            switch (refreshUI)
            {
                case Helpers.eRefreshUI.All:
                    // _ribbonUI is used here without the null check Invalidate makes, so this
                    // relies on onLoad having run before any action arrives.
                    _ribbonUI.Invalidate();
                    break;
                case Helpers.eRefreshUI.Control:
                    _ribbonUI.InvalidateControl(control.Id);
                    break;
                case Helpers.eRefreshUI.PARENT:
                    _ribbonUI.Invalidate();
                    break;
            }
        }

        /// <summary>
        /// The new checkbox state goes out as "True" or "False". Unlike the other actions, a PARENT
        /// request here redraws only the nearest ancestor element that has an id attribute.
        /// </summary>
        public void onActionCheckBox(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            object[] parameters = new object[] { control.Id.ToString(), "onActionCheckBox", pressed.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, ref refreshUI, false);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
                return;
            }

            //-- Refresh UI
            switch (refreshUI)
            {
                case Helpers.eRefreshUI.All:
                    _ribbonUI.Invalidate();
                    break;
                case Helpers.eRefreshUI.Control:
                    _ribbonUI.InvalidateControl(control.Id);
                    break;
                case Helpers.eRefreshUI.PARENT:
                    XmlNode controlNode = Helpers.GetNodeByID(_xmlDocumentElement, control.Id);
                    XmlNode controlNodeParent = controlNode.ParentNode;
                    string controlParentID = string.Empty;

                    // Walks up from the checkbox's parent and stops at the first element whose id
                    // is non-empty. Example: a checkBox inside a group with id "grpView" inside a
                    // tab refreshes only "grpView"; if no ancestor has an id, nothing is redrawn.
                    for (; controlNodeParent != null; controlNodeParent = controlNodeParent.ParentNode)
                    {
                        controlParentID = Helpers.GetAttributeValueByNames(controlNodeParent, "id");

                        // Check for another parent with an ID and exit
                        if (controlParentID.Length > 0)
                            break;
                    }

                    if (controlParentID.Length > 0)
                        _ribbonUI.InvalidateControl(controlParentID);

                    break;
            }
        }

        /// <summary>
        /// Sends the chosen item's ID as the argument, then refreshes as the other actions do, with
        /// PARENT redrawing the whole ribbon.
        /// </summary>
        public void onActionDropDown(Microsoft.Office.Core.IRibbonControl control, string selectedId, int selectedIndex)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            object[] parameters = new object[] { control.Id.ToString(), "onActionDropDown", selectedId };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, ref refreshUI, false);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
                return;
            }

            //-- Refresh UI
            switch (refreshUI)
            {
                case Helpers.eRefreshUI.All:
                    _ribbonUI.Invalidate();
                    break;
                case Helpers.eRefreshUI.Control:
                    _ribbonUI.InvalidateControl(control.Id);
                    break;
                case Helpers.eRefreshUI.PARENT:
                    _ribbonUI.Invalidate();
                    break;
            }
        }

        /// <summary>
        /// The toggle state goes out as "True" or "False"; a PARENT request redraws the whole
        /// ribbon, as All does.
        /// </summary>
        public void onActionToggleButton(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            object[] parameters = new object[] { control.Id.ToString(), "onActionToggleButton", pressed.ToString() };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, ref refreshUI, false);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
                return;
            }

            //-- Refresh UI
            switch (refreshUI)
            {
                case Helpers.eRefreshUI.All:
                    _ribbonUI.Invalidate();
                    break;
                case Helpers.eRefreshUI.Control:
                    _ribbonUI.InvalidateControl(control.Id);
                    break;
                case Helpers.eRefreshUI.PARENT:
                    _ribbonUI.Invalidate();
                    break;
            }
        }

        /// <summary>
        /// Forwards the text typed into the edit box; this overload takes one more boolean than the
        /// other actions, passed as false. The refresh handling matches onActionDropDown.
        /// </summary>
        public void onChange(Microsoft.Office.Core.IRibbonControl control, string text)
        {
            Helpers.eRefreshUI refreshUI = Helpers.eRefreshUI.None;
            object[] parameters = new object[] { control.Id.ToString(), "onChange", text };
            string errorMessage = string.Empty;
            object result = Helpers.ExecuteCallback(parameters, control.Context == null ? _applicationWord : control.Context, ref errorMessage, ref refreshUI, false, false);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                System.Windows.Forms.MessageBox.Show(errorMessage);
                return;
            }

            //-- Refresh UI
            switch (refreshUI)
            {
                case Helpers.eRefreshUI.All:
                    _ribbonUI.Invalidate();
                    break;
                case Helpers.eRefreshUI.Control:
                    _ribbonUI.InvalidateControl(control.Id);
                    break;
                case Helpers.eRefreshUI.PARENT:
                    _ribbonUI.Invalidate();
                    break;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Maps a control ID to a SortedList from item index to item ID, filled by getItemID and
        /// read by getSelectedItemIndex. It is static, so every Ribbon instance reads and writes
        /// the same entries.
        /// </summary>
        private static SortedList<string, SortedList> sortedListControlIndexesToValues = new SortedList<string, SortedList>();
        /// <summary>
        /// Set by onLoad; null before that, which the Invalidate methods check for and the action
        /// callbacks don't.
        /// </summary>
        private IRibbonUI _ribbonUI;
        private Microsoft.Office.Interop.Word.Application _applicationWord;
        /// <summary>
        /// Static cache behind XmlDocumentPanes, loaded once per process and shared by all
        /// instances.
        /// </summary>
        private static XmlDocument _xmlDocumentPanes;
        /// <summary>
        /// Set at construction; the constructor uses it to pick the registry key.
        /// </summary>
        private eWordType _wordType;

        #endregion

    }
}
