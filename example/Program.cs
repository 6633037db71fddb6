using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace Symenex.Ribbon.Example
{
    /// <summary>
    /// Does Word's part for the add-in: loads it, shows what its ribbon's callbacks return, and
    /// presses its controls. Arguments: [settings file] [press ...], where a press is `id` for a
    /// button, `id=true|false` for a checkBox or toggleButton, `id=itemId` for a dropDown and
    /// `id=text` for an editBox.
    /// </summary>
    public static class Program
    {
        #region Fields

        private static Ribbon _ribbon;
        private static RibbonUI _ribbonUI = new RibbonUI();
        private static XmlElement _customUI;
        private static Dictionary<string, List<string>> _itemIDsShown = new Dictionary<string, List<string>>();

        #endregion

        /// <summary>
        /// Loads the add-in into a Word 2010 stand-in, shows its ribbon and presses the controls
        /// named in the arguments.
        /// </summary>
        public static void Main(string[] args)
        {
            ThisAddIn addIn = new ThisAddIn { Application = new Application("14.0") };
            _ribbon = (Ribbon)addIn.CreateRibbonExtensibilityObject();
            if (args.Length > 0)
            {
                XmlDocument settings = new XmlDocument();
                settings.Load(args[0]);
                _ribbon.XmlDocumentPanes = settings;
            }

            XmlDocument markup = new XmlDocument();
            markup.LoadXml(_ribbon.GetCustomUI("Microsoft.Word.Document"));
            _customUI = markup.DocumentElement;
            Call(_customUI.GetAttribute("onLoad"), _ribbonUI);

            Show(_customUI);
            for (int i = 1; i < args.Length; i++)
            {
                Press(args[i]);
            }
        }

        #region Show

        /// <summary>
        /// Prints, for the element and each element within it that has an id, what the callbacks
        /// that its attributes name return.
        /// </summary>
        private static void Show(XmlElement element)
        {
            if (element.HasAttribute("id"))
            {
                ShowControl(element);
            }
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                    Show((XmlElement)child);
            }
        }

        private static void ShowControl(XmlElement element)
        {
            string id = element.GetAttribute("id");
            RibbonControl control = new RibbonControl(id, null);
            int count = -1;
            foreach (XmlAttribute attribute in element.Attributes)
            {
                MethodInfo method = attribute.Value.StartsWith("get") ? _ribbon.GetType().GetMethod(attribute.Value) : null;
                if (method == null)
                    continue;

                if (method.GetParameters().Length == 1)
                {
                    Print(id, attribute.Name, () => method.Invoke(_ribbon, new object[] { control }));
                    continue;
                }

                // An item callback, asked for each item below the control's count, counted once.
                if (count < 0)
                    count = element.HasAttribute("getItemCount") ? _ribbon.getItemCount(control) : 0;
                if (attribute.Name == "getItemID")
                    _itemIDsShown[id] = new List<string>();
                for (int index = 0; index < count; index++)
                {
                    object[] arguments = new object[] { control, index };
                    object value = Print(id, attribute.Name + "[" + index + "]", () => method.Invoke(_ribbon, arguments));
                    if (attribute.Name == "getItemID")
                        _itemIDsShown[id].Add(Convert.ToString(value));
                }
            }
        }

        /// <summary>
        /// Prints `id attribute = value`, or `id attribute failed: message` as Office reports an
        /// add-in's errors, and returns the value.
        /// </summary>
        private static object Print(string id, string attribute, Func<object> callback)
        {
            try
            {
                object value = callback();
                Console.WriteLine("{0} {1} = {2}", id, attribute, value);
                return value;
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("{0} {1} failed: {2}", id, attribute, ex.InnerException.Message);
                return null;
            }
        }

        #endregion

        #region Press

        /// <summary>
        /// Presses a control with what Office passes for its kind, then prints and shows again
        /// what the ribbon was asked to invalidate.
        /// </summary>
        private static void Press(string press)
        {
            string[] parts = press.Split(new[] { '=' }, 2);
            string id = parts[0];
            string value = parts.Length > 1 ? parts[1] : string.Empty;
            XmlElement element = FindElement(_customUI, id);
            if (element == null)
            {
                Console.WriteLine("press {0}: no such control", press);
                return;
            }

            RibbonControl control = new RibbonControl(id, null);
            object[] arguments;
            switch (element.LocalName)
            {
                case "checkBox":
                case "toggleButton":
                    arguments = new object[] { control, bool.Parse(value) };
                    break;
                case "dropDown":
                    List<string> itemIDs;
                    int selectedIndex = _itemIDsShown.TryGetValue(id, out itemIDs) ? itemIDs.IndexOf(value) : -1;
                    arguments = new object[] { control, value, selectedIndex };
                    break;
                case "editBox":
                    arguments = new object[] { control, value };
                    break;
                default:
                    arguments = new object[] { control };
                    break;
            }

            string callback = element.HasAttribute("onChange") ? element.GetAttribute("onChange") : element.GetAttribute("onAction");
            Console.WriteLine();
            Console.WriteLine("press {0}", press);
            _ribbonUI.InvalidatedAll = false;
            _ribbonUI.InvalidatedIds.Clear();
            try
            {
                Call(callback, arguments);
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("{0} {1} failed: {2}", id, callback, ex.InnerException.Message);
            }

            if (_ribbonUI.InvalidatedAll)
            {
                Console.WriteLine("invalidated: all");
                Show(_customUI);
                return;
            }
            Console.WriteLine("invalidated: {0}", _ribbonUI.InvalidatedIds.Count == 0 ? "nothing" : string.Join(", ", _ribbonUI.InvalidatedIds));
            foreach (string invalidatedID in _ribbonUI.InvalidatedIds.ToArray())
            {
                Show(FindElement(_customUI, invalidatedID));
            }
        }

        private static XmlElement FindElement(XmlElement root, string id)
        {
            return (XmlElement)root.SelectSingleNode("//*[@id='" + id + "']");
        }

        #endregion

        /// <summary>
        /// Calls the ribbon's public method of that name, as Office calls a callback.
        /// </summary>
        private static object Call(string name, params object[] arguments)
        {
            return _ribbon.GetType().GetMethod(name).Invoke(_ribbon, arguments);
        }
    }
}
