using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;

using Symenex.Ribbon.Common;

// Ribbon keeps its settings and item lists in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Symenex.Ribbon.Tests
{
    /// <summary>
    /// Handlers that the test settings name.
    /// </summary>
    public static class Handlers
    {
        /// <summary>
        /// The parameters of each call of Record.
        /// </summary>
        public static List<object[]> Calls = new List<object[]>();

        /// <summary>
        /// Stores the parameters array as it came, so tests can read the control id, callback name
        /// and argument at indexes 0, 1 and 2.
        /// </summary>
        public static object Record(object context, object[] parameters)
        {
            Calls.Add(parameters);
            return null;
        }

        /// <summary>
        /// For control "button1" with context "window" this gives "button1 in window", which shows
        /// that the control's context reaches the handler as its context.
        /// </summary>
        public static object Label(object context, object[] parameters)
        {
            return parameters[0] + " in " + context;
        }

        public static object One(object context, object[] parameters)
        {
            return 1;
        }

        /// <summary>
        /// parameters[2] is the item index, so index 1 gives "item1".
        /// </summary>
        public static object ItemID(object context, object[] parameters)
        {
            return "item" + parameters[2];
        }

        /// <summary>
        /// Returns the enum member's name as a string, while the test expects getSize to give
        /// RibbonControlSize.RibbonControlSizeLarge.
        /// </summary>
        public static object Large(object context, object[] parameters)
        {
            return "RibbonControlSizeLarge";
        }

        /// <summary>
        /// Reflection wraps this exception in a TargetInvocationException, and ExecuteCallback
        /// unwraps it, so "broken handler" is what reaches errorMessage.
        /// </summary>
        public static object Throw(object context, object[] parameters)
        {
            throw new InvalidOperationException("broken handler");
        }
    }

    public class RibbonTests
    {
        /// <summary>
        /// The trailing dot makes H + "Record" a full "Namespace.Type.Method", which FindHandler
        /// splits at the last dot.
        /// </summary>
        const string H = "Symenex.Ribbon.Tests.Handlers.";
        /// <summary>
        /// button1's refreshUI "control" and check1's "PARENT" parse case-insensitively to
        /// eRefreshUI values. The button "broken" has one handler that throws and one whose type
        /// No.Such no loaded assembly has.
        /// </summary>
        const string Settings = "<SDS_Default>"
            + "<tab id='tab1' onActivateTab='" + H + "Record' />"
            + "<group id='group1'>"
            + "<button id='button1' getLabel='" + H + "Label' getSize='" + H + "Large' onAction='" + H + "Record' refreshUI='control' />"
            + "<checkbox id='check1' onActionCheckBox='" + H + "Record' refreshUI='PARENT' />"
            + "<dropdown id='drop1' getItemID='" + H + "ItemID' getSelectedItemIndex='" + H + "One' onActionDropDown='" + H + "Record' />"
            + "</group>"
            + "<button id='broken' getLabel='" + H + "Throw' getText='No.Such.Handler' />"
            + "</SDS_Default>";

        readonly Microsoft.Office.Interop.Word.Application _word = new Microsoft.Office.Interop.Word.Application("14.0");
        readonly RibbonUI _ribbonUI = new RibbonUI();
        readonly Ribbon _ribbon;

        /// <summary>
        /// xUnit makes a new instance for each test, so Calls is cleared here before every test.
        /// </summary>
        public RibbonTests()
        {
            Handlers.Calls.Clear();
            _ribbon = (Ribbon)new ThisAddIn { Application = _word }.CreateRibbonExtensibilityObject();
            _ribbon.XmlDocumentPanes = Load(Settings);
            _ribbon.onLoad(_ribbonUI);
        }

        static XmlDocument Load(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        static IRibbonControl Control(string id)
        {
            return new RibbonControl(id, null);
        }

        [Fact]
        public void StartRunsSelectedItemIndexOnlyWithAnOpenDocument()
        {
            // With no document open, 0 is expected. After one document is added, 1 is expected,
            // which is what the handler One returns.
            Assert.Equal(0, _ribbon.getSelectedItemIndex(Control("drop1")));
            _word.Documents.Add();
            Assert.Equal(1, _ribbon.getSelectedItemIndex(Control("drop1")));
        }

        [Fact]
        public void Word2010WritesThePasteOptionOnlyWhenAbsent()
        {
            // Writes to the real current user's registry, deleting the value first so the first
            // Ribbon finds it absent.
            const string keyPath = "Software\\Microsoft\\Office\\14.0\\Word\\Options";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                key.DeleteValue("AlternateStyleCopyPasteNoOverwrite", false);
            new Ribbon(eWordType.Word2010);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
            {
                Assert.Equal(1, key.GetValue("AlternateStyleCopyPasteNoOverwrite"));
                key.SetValue("AlternateStyleCopyPasteNoOverwrite", 0, RegistryValueKind.DWord);
            }
            // The value was set to 0 in between, and after this second Ribbon 0 is expected, so an
            // existing value must not be overwritten.
            new Ribbon(eWordType.Word2010);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                Assert.Equal(0, key.GetValue("AlternateStyleCopyPasteNoOverwrite"));
        }

        [Fact]
        public void GetCustomUIGivesTheShippedMarkupAndNothingWithoutIt()
        {
            // Clears the settings loaded by the constructor, and the markup is then expected to
            // equal the customUI element in the 2009/07 namespace of SymenexEE.xml beside the
            // tests. Settings with no customUI are expected to give "".
            typeof(Ribbon).GetField("_xmlDocumentPanes", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            XmlDocument shipped = new XmlDocument();
            shipped.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SymenexEE.xml"));
            XmlNode customUI = shipped.DocumentElement["customUI", "http://schemas.microsoft.com/office/2009/07/customui"];

            Assert.Equal(customUI.OuterXml, _ribbon.GetCustomUI("Microsoft.Word.Document"));

            _ribbon.XmlDocumentPanes = Load("<SDS_Default><button id='b' /></SDS_Default>");
            Assert.Equal("", _ribbon.GetCustomUI("Microsoft.Word.Document"));
        }

        [Fact]
        public void PropertyCallbacksReturnWhatTheHandlersGive()
        {
            Assert.Equal("button1 in window", _ribbon.getLabel(new RibbonControl("button1", "window")));
            Assert.False(_ribbon.getVisible(Control("button1")));
            Assert.Equal(RibbonControlSize.RibbonControlSizeLarge, _ribbon.getSize(Control("button1")));
        }

        [Fact]
        public void SelectedIndexHandsTheListedItemIDToTheDropDownAction()
        {
            // The document is opened so that getSelectedItemIndex yields 1, as
            // StartRunsSelectedItemIndexOnlyWithAnOpenDocument shows. That index then maps to
            // "item1" from the IDs listed just before, and "item1" is the argument the action is
            // expected to receive.
            _word.Documents.Add();
            for (int index = 0; index < 3; index++)
                Assert.Equal("item" + index, _ribbon.getItemID(Control("drop1"), index));

            Assert.Equal(1, _ribbon.getSelectedItemIndex(Control("drop1")));
            Assert.Equal(new object[] { "drop1", "onActionDropDown", "item1" }, Assert.Single(Handlers.Calls));
        }

        [Fact]
        public void ActionsRefreshTheControlOrItsGroup()
        {
            // button1's "control" refresh is expected to invalidate button1 itself. check1's
            // "PARENT" refresh is expected to invalidate its group, group1. Calls[0] is the
            // button's action, and Calls[1][2] is the checkbox state passed on as the string
            // "True".
            _ribbon.onAction(Control("button1"));
            Assert.Equal(new[] { "button1" }, _ribbonUI.InvalidatedIds);

            _ribbon.onActionCheckBox(Control("check1"), true);
            Assert.Equal(new[] { "button1", "group1" }, _ribbonUI.InvalidatedIds);
            Assert.Equal("True", Handlers.Calls[1][2]);
            Assert.False(_ribbonUI.InvalidatedAll);
        }

        [Fact]
        public void WordActionRequestReturnsTheArgumentItsHandlersAnswered()
        {
            // The handler answers 2, the parameter count, on the same argument instance that
            // WordActionRequest returns.
            _ribbon.RibbonActionRequest += (sender, e) => e.Result = e.Parameters.Length;
            RibbonActionArgument argument = new RibbonActionArgument("a", "b");

            Assert.Same(argument, _ribbon.WordActionRequest(argument));
            Assert.Equal(2, argument.Result);
        }

        [Fact]
        public void ExecuteCallbackReportsBadHandlersAndFindsTheSecondName()
        {
            string errorMessage = string.Empty;
            // errorMessage is reset before each call because ExecuteCallback leaves it unchanged
            // when nothing fails.
            Assert.Null(Helpers.ExecuteCallback(new object[] { "broken", "getText", "broken" }, null, ref errorMessage));
            Assert.Contains("No.Such.Handler", errorMessage);

            errorMessage = string.Empty;
            Assert.Null(Helpers.ExecuteCallback(new object[] { "broken", "getLabel", "broken" }, null, ref errorMessage));
            Assert.Contains("broken handler", errorMessage);

            errorMessage = string.Empty;
            // tab1 has no onAction attribute, so the second name, onActivateTab, is used: Record
            // runs once and no error is set.
            Helpers.ExecuteCallback(new object[] { "tab1", "onAction,onActivateTab" }, null, ref errorMessage);
            Assert.Equal("", errorMessage);
            Assert.Single(Handlers.Calls);
        }
    }
}
