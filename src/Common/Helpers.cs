using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Core;

namespace Symenex.Ribbon.Common
{
    /// <summary>
    /// Reads the settings file and runs the handlers that it configures for the ribbon's callbacks.
    /// </summary>
    public static class Helpers
    {
        #region Fields

        /// <summary>
        /// How the ribbon is refreshed after an action, read from a settings node's refreshUI.
        /// </summary>
        public enum eRefreshUI
        {
            None,
            All,
            Control,
            PARENT
        }

        /// <summary>
        /// The settings' document element, set by Ribbon.XmlDocumentPanes.
        /// </summary>
        public static XmlNode _xmlDocumentPanesElement = null;

        #endregion

        #region Files

        /// <summary>
        /// The full path of the named file in the folder that the add-in's assembly is installed
        /// in. The folder comes from CodeBase, since Office runs add-ins from a shadow copy.
        /// </summary>
        public static string ResolveFilePath(string fileName)
        {
            string assemblyPath = new Uri(typeof(Helpers).Assembly.CodeBase).LocalPath;
            return Path.Combine(Path.GetDirectoryName(assemblyPath), fileName);
        }

        /// <summary>
        /// The image read from the named file beside the assembly; null for an empty name or a
        /// file that is not there.
        /// </summary>
        public static Image GetImage(Microsoft.Office.Interop.Word.Application application, string imageName, bool flag)
        {
            if (string.IsNullOrEmpty(imageName))
                return null;

            string imagePath = ResolveFilePath(imageName);
            if (!File.Exists(imagePath))
                return null;

            return Image.FromFile(imagePath);
        }

        /// <summary>
        /// The OLE picture of the image, as Office takes it; null for null. Mono has no COM, so
        /// there this throws NotImplementedException.
        /// </summary>
        public static stdole.IPictureDisp getIcon(Image image)
        {
            if (image == null)
                return null;

            return PictureConverter.ImageToPictureDisp(image);
        }

        /// <summary>
        /// Reaches AxHost's protected conversion to an OLE picture.
        /// </summary>
        private class PictureConverter : AxHost
        {
            private PictureConverter() : base(string.Empty)
            {
            }

            public static stdole.IPictureDisp ImageToPictureDisp(Image image)
            {
                return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
            }
        }

        #endregion

        #region XML

        /// <summary>
        /// Adds the node's children of that name, one level down, to the list.
        /// </summary>
        public static void GetNodes(XmlNode node, ArrayList nodes, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == name)
                    nodes.Add(child);
            }
        }

        /// <summary>
        /// The first element, root included, in document order, whose id attribute is id; null
        /// when there is none.
        /// </summary>
        public static XmlNode GetNodeByID(XmlNode root, string id)
        {
            if (root == null)
                return null;

            if (root.NodeType == XmlNodeType.Element && GetAttributeValueByNames(root, "id") == id)
                return root;

            foreach (XmlNode child in root.ChildNodes)
            {
                XmlNode found = GetNodeByID(child, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The value of the first of the comma-separated attribute names that the node has; ""
        /// when it has none of them, or no attributes at all.
        /// </summary>
        public static string GetAttributeValueByNames(XmlNode node, string names)
        {
            if (node.Attributes == null)
                return string.Empty;

            foreach (string name in names.Split(','))
            {
                XmlAttribute attribute = node.Attributes[name.Trim()];
                if (attribute != null)
                    return attribute.Value;
            }
            return string.Empty;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Runs the handler configured for a callback; see the fullest overload.
        /// </summary>
        public static object ExecuteCallback(object[] parameters, object context, ref string errorMessage)
        {
            eRefreshUI refreshUI = eRefreshUI.None;
            return ExecuteCallback(parameters, context, ref errorMessage, null, ref refreshUI, false);
        }

        /// <summary>
        /// Runs the handler configured for a callback; see the fullest overload.
        /// </summary>
        public static object ExecuteCallback(object[] parameters, object context, ref string errorMessage, bool flag)
        {
            eRefreshUI refreshUI = eRefreshUI.None;
            return ExecuteCallback(parameters, context, ref errorMessage, null, ref refreshUI, flag);
        }

        /// <summary>
        /// Runs the handler configured for a callback and reads how to refresh; see the fullest
        /// overload.
        /// </summary>
        public static object ExecuteCallback(object[] parameters, object context, ref string errorMessage, ref eRefreshUI refreshUI, bool flag)
        {
            return ExecuteCallback(parameters, context, ref errorMessage, null, ref refreshUI, flag);
        }

        /// <summary>
        /// Runs the handler configured for a callback and reads how to refresh; see the fullest
        /// overload.
        /// </summary>
        public static object ExecuteCallback(object[] parameters, object context, ref string errorMessage, ref eRefreshUI refreshUI, bool flag, bool secondFlag)
        {
            return ExecuteCallback(parameters, context, ref errorMessage, null, ref refreshUI, flag);
        }

        /// <summary>
        /// Runs the handler that the control's settings node, found by parameters[0], configures
        /// under the callback name(s) in parameters[1]. A handler "Namespace.Type.Method" is a
        /// public static object Method(object context, object[] parameters) of a type in any
        /// assembly loaded in the AppDomain, and gets the context and the parameters as they came.
        /// With no node or no handler, null is returned and errorMessage is left as it is. A
        /// handler that cannot be found or that throws sets errorMessage and gives null. The node's
        /// refreshUI attribute, when it has one, sets refreshUI. The ribbon and the flag are taken
        /// as the callers pass them.
        /// </summary>
        public static object ExecuteCallback(object[] parameters, object context, ref string errorMessage, IRibbonUI ribbonUI, ref eRefreshUI refreshUI, bool flag)
        {
            string controlID = Convert.ToString(parameters[0]);
            string callbackName = Convert.ToString(parameters[1]);

            XmlNode controlNode = GetNodeByID(_xmlDocumentPanesElement, controlID);
            if (controlNode == null)
                return null;

            string handler = GetAttributeValueByNames(controlNode, callbackName);
            if (handler.Length == 0)
                return null;

            object result;
            try
            {
                result = FindHandler(handler).Invoke(null, new object[] { context, parameters });
            }
            catch (Exception ex)
            {
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                errorMessage = string.Format("Control '{0}', callback '{1}': handler '{2}' failed: {3}", controlID, callbackName, handler, cause.Message);
                return null;
            }

            eRefreshUI configuredRefreshUI;
            if (Enum.TryParse(GetAttributeValueByNames(controlNode, "refreshUI"), true, out configuredRefreshUI))
                refreshUI = configuredRefreshUI;

            return result;
        }

        /// <summary>
        /// The public static method that "Namespace.Type.Method" names, searched in every assembly
        /// loaded in the AppDomain.
        /// </summary>
        private static MethodInfo FindHandler(string handler)
        {
            int lastDot = handler.LastIndexOf('.');
            if (lastDot > 0)
            {
                string typeName = handler.Substring(0, lastDot);
                string methodName = handler.Substring(lastDot + 1);
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(typeName);
                    MethodInfo method = type == null ? null : type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(object), typeof(object[]) }, null);
                    if (method != null)
                        return method;
                }
            }
            throw new MissingMethodException("no public static method " + handler + "(object, object[]) is loaded");
        }

        #endregion
    }
}
