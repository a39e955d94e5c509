// Stand-in for the vendor's utility class MiscUtil: resource strings through the engine, string, list and path helpers, error display.
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    public static class MiscUtil
    {
        public static class IconStrings
        {
            public const string TestStand = "TestStand.ico";
        }

        public static bool IsPerformingUndoOrRedo { get; set; }

        public static string RString(Engine engine, string category, string symbol)
        {
            bool found;
            return RString(engine, category, symbol, out found);
        }

        public static string RString(Engine engine, string category, string symbol, out bool found)
        {
            object foundValue;
            string text = engine.GetResourceString(category, symbol, symbol, out foundValue);
            found = foundValue is bool && (bool)foundValue;
            return text;
        }

        public static string RStringFormat(Engine engine, string category, string symbol, params object[] args)
        {
            string format = RString(engine, category, symbol);
            return (args == null || args.Length == 0) ? format : string.Format(format, args);
        }

        // Captions are translated; the text of an edit box is the user's data and stays as it is.
        public static void Translate(Engine engine, string category, Control control)
        {
            string text = control.Text;
            if (!string.IsNullOrEmpty(text) && !(control is TextBoxBase))
            {
                string symbol = RemoveMnemonics(text).Trim().ToUpperInvariant().Replace(' ', '_');
                object found;
                control.Text = engine.GetResourceString(category, symbol, text, out found);
            }
            foreach (Control child in control.Controls)
                Translate(engine, category, child);
        }

        public static string IntToString(int value, bool localized)
        {
            return value.ToString(localized ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string UIntToString(uint value, bool localized)
        {
            return value.ToString(localized ? System.Globalization.CultureInfo.CurrentCulture : System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool StringEqualsIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public static int StringCompareIgnoreCase(string a, string b)
        {
            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsEmpty(string s)
        {
            return s == null || s.Trim().Length == 0;
        }

        public static string RemoveMnemonics(string text)
        {
            if (text == null)
                return null;
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '&')
                {
                    if (i + 1 < text.Length && text[i + 1] == '&')
                    {
                        sb.Append('&');
                        i++;
                    }
                    continue;
                }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }

        public static void StringToList(IList list, string text, string separator)
        {
            if (string.IsNullOrEmpty(text))
                return;
            foreach (string part in text.Split(new[] { separator }, StringSplitOptions.None))
            {
                string item = part.Trim();
                if (item.Length > 0)
                    list.Add(item);
            }
        }

        // A backslash escapes the next character, so "a\,b,c" gives "a,b" and "c".
        public static void StringToListWithEscaping(IList list, string text, string separator)
        {
            if (string.IsNullOrEmpty(text))
                return;
            StringBuilder current = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    current.Append(text[++i]);
                }
                else if (string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    AddTrimmed(list, current);
                    i += separator.Length - 1;
                }
                else
                {
                    current.Append(text[i]);
                }
            }
            AddTrimmed(list, current);
        }

        private static void AddTrimmed(IList list, StringBuilder sb)
        {
            string item = sb.ToString().Trim();
            if (item.Length > 0)
                list.Add(item);
            sb.Length = 0;
        }

        // Escapes backslashes and quotes so the name can stand inside ["..."] in a lookup string.
        public static string EscapeSpecialChars(string name, bool escapeDots)
        {
            if (name == null)
                return null;
            name = name.Replace("\\", "\\\\").Replace("\"", "\\\"");
            return escapeDots ? name.Replace(".", "\\.") : name;
        }

        public static string ConvertStringToExpression(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public static string AddLookupStrings(string first, string second)
        {
            if (string.IsNullOrEmpty(first))
                return second ?? string.Empty;
            if (string.IsNullOrEmpty(second))
                return first;
            return second.StartsWith("[") ? first + second : first + "." + second;
        }

        public static bool LookupStringStartsWith(string lookupString, string prefix)
        {
            if (lookupString == null || prefix == null || !lookupString.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return false;
            if (lookupString.Length == prefix.Length || prefix.Length == 0)
                return true;
            char next = lookupString[prefix.Length];
            return next == '.' || next == '[';
        }

        public static int Find(IList list, object value, IComparer comparer)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (comparer.Compare(list[i], value) == 0)
                    return i;
            }
            return -1;
        }

        public static bool ByteArraysAreEqual(byte[] a, byte[] b)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        // Scales a pane size by the ratio of the new host size to the old host size.
        public static bool GetProportionalSize(Size oldHostSize, Size oldSize, Size newHostSize, out Size newSize)
        {
            newSize = oldSize;
            if (oldHostSize.Width <= 0 || oldHostSize.Height <= 0)
                return false;
            newSize = new Size(
                (int)((long)oldSize.Width * newHostSize.Width / oldHostSize.Width),
                (int)((long)oldSize.Height * newHostSize.Height / oldHostSize.Height));
            return true;
        }

        // Finds the innermost active control (through active MDI children when the MDI area has the focus) and returns the
        // first control of type T from it up through its parents.
        public static T GetDeepestActiveControlWithType<T>() where T : class
        {
            Control leaf = Form.ActiveForm ?? FormWithFocus();
            while (leaf != null)
            {
                ContainerControl container = leaf as ContainerControl;
                Control next = container != null ? container.ActiveControl : null;
                Form form = leaf as Form;
                if (form != null && form.IsMdiContainer && (next == null || next is MdiClient))
                    next = form.ActiveMdiChild;
                if (next == null || next == leaf)
                    break;
                leaf = next;
            }
            for (Control c = leaf; c != null; c = c.Parent)
            {
                if (c is T)
                    return c as T;
            }
            return null;
        }

        // Without a window manager no form is reported active; then the form that holds the keyboard focus counts.
        private static Form FormWithFocus()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.TopLevel && form.ContainsFocus)
                    return form;
            }
            return null;
        }

        public static void ShowTemporaryContextMenu(ContextMenu menu, Control control, Point location)
        {
            menu.Show(control, location);
        }

        public static void MakeRichTextBoxReadOnly(RichTextBox richTextBox, bool readOnly)
        {
            richTextBox.ReadOnly = readOnly;
            if (readOnly)
                richTextBox.BackColor = SystemColors.Window;
        }

        // Asks for a computer name in a small dialog; true when the user confirms a non-empty name.
        public static bool DisplayBrowserForComputerDialog(IWin32Window owner, ref string computerName)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = "Computer";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(300, 80);
                dialog.MinimizeBox = dialog.MaximizeBox = false;
                TextBox box = new TextBox { Text = computerName ?? string.Empty, Bounds = new Rectangle(10, 10, 280, 20) };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 45, 75, 25) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 45, 75, 25) };
                dialog.Controls.AddRange(new Control[] { box, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(owner) != DialogResult.OK || box.Text.Trim().Length == 0)
                    return false;
                computerName = box.Text.Trim();
                return true;
            }
        }

        public static string GetExceptionMessage(Engine engine, Exception exception)
        {
            COMException com = exception as COMException;
            if (com != null && string.IsNullOrEmpty(com.Message) && engine != null)
            {
                string description;
                return engine.GetErrorString((TSError)com.ErrorCode, out description);
            }
            return exception.Message;
        }

        public static void DisplayErrorMessage(string caption, string message)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void DisplayErrorMessage(Engine engine, string caption, string message)
        {
            if (string.IsNullOrEmpty(caption) && engine != null)
                caption = RString(engine, "COMMON", "ERROR");
            DisplayErrorMessage(caption, message);
        }

        public static void DisplayException(Engine engine, Exception exception)
        {
            DisplayException(null, engine, exception);
        }

        public static void DisplayException(IWin32Window owner, Engine engine, Exception exception)
        {
            COMException com = exception as COMException;
            int code = com != null ? com.ErrorCode : Marshal.GetHRForException(exception);
            DisplayException(owner, engine, code, GetExceptionMessage(engine, exception), exception.Source);
        }

        public static void DisplayException(IWin32Window owner, Engine engine, int errorCode, string message, string source)
        {
            string caption = engine != null ? RString(engine, "COMMON", "ERROR") : "Error";
            string text = message;
            if (!string.IsNullOrEmpty(source))
                text += Environment.NewLine + Environment.NewLine + source;
            text += Environment.NewLine + "(" + errorCode + ")";
            MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void DoSynchronousGCForCOMObjectDestruction()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        // The .NET support types live in this stand-in assembly.
        public static Assembly GetTSDotNetSupportAssembly()
        {
            return typeof(MiscUtil).Assembly;
        }

        public static PropertyValueTypes GetPropertyObjectType(PropertyObject propertyObject)
        {
            bool isObject, isArray;
            return GetPropertyObjectType(propertyObject, out isArray, out isObject);
        }

        public static PropertyValueTypes GetPropertyObjectType(PropertyObject propertyObject, out bool isArray)
        {
            bool isObject;
            return GetPropertyObjectType(propertyObject, out isArray, out isObject);
        }

        public static PropertyValueTypes GetPropertyObjectType(PropertyObject propertyObject, out bool isArray, out bool isObject)
        {
            string typeName;
            return propertyObject.GetType("", 0, out isObject, out isArray, out typeName);
        }

        public static bool PropertyObjectIsArray(PropertyObject propertyObject)
        {
            bool isArray;
            GetPropertyObjectType(propertyObject, out isArray);
            return isArray;
        }

        public static bool IsArrayElement(PropertyObject propertyObject)
        {
            PropertyObject parent = propertyObject == null ? null : propertyObject.Parent;
            return parent != null && PropertyObjectIsArray(parent);
        }

        public static bool ContainsArrayElementName(PropertyObject array, string name)
        {
            int count = array.GetNumElements();
            for (int i = 0; i < count; i++)
            {
                if (StringEqualsIgnoreCase(array.GetPropertyObjectByOffset(i, 0).Name, name))
                    return true;
            }
            return false;
        }

        public static Locations NewUndoRedoLocations(Engine engine)
        {
            return engine.NewLocations();
        }

        public static void VerifyChangeCountForUndo(Engine engine, PropertyObjectFile file, int expectedChangeCount)
        {
            if (file.ChangeCount != expectedChangeCount)
                throw new COMException(RString(engine, "UNDO", "FILE_CHANGED_SINCE_EDIT"));
        }

        public static Step GetStepFromLocation(Sequence sequence, Location location)
        {
            if (sequence == null)
                return null;
            if (location.StepIndex < 0 || location.StepIndex >= sequence.GetNumSteps(location.StepGroup))
                return null;
            return sequence.GetStep(location.StepIndex, location.StepGroup);
        }

        // The search's element flags: name 0x1, comment 0x2, and for a value the string, number and boolean values 0x4|0x8|0x10.
        public static int PropertyObjectElementToSearchElement(PropertyObjectElements element)
        {
            switch (element)
            {
                case PropertyObjectElements.Name:
                    return 0x1;
                case PropertyObjectElements.Comment:
                    return 0x2;
                case PropertyObjectElements.Value:
                    return 0x4 | 0x8 | 0x10;
                default:
                    return 0;
            }
        }

        public static Icon GetIconFromTSIconFile(string fileName, Engine engine)
        {
            return GetIconFromTSIconFile(fileName, 32, engine);
        }

        // The icon file of the engine's icon folders at the given size; a blank icon when there is none.
        public static Icon GetIconFromTSIconFile(string fileName, int widthHeight, Engine engine)
        {
            using (Image image = TSImages.LoadImage(fileName, new Size(widthHeight, widthHeight), TSImages.IconFolders(engine)))
                return TSImages.ImageToIcon(image);
        }

        public static int GetAdapterIconIndex(StepType stepType, Adapter adapter)
        {
            if (stepType != null && !string.IsNullOrEmpty(stepType.IconName))
                return TSImages.ImageList.Images.IndexOfKey(stepType.IconName);
            return adapter == null ? -1 : adapter.SmallIconIndex;
        }

        // The small icon of the adapter the selected steps share; -1 when there are none or their adapters differ.
        public static int GetAdapterSmallIconIndexWithStepTypeSuffix(ISelectedObjects selectedSteps)
        {
            int index = -1;
            foreach (object item in selectedSteps)
            {
                Step step = item as Step;
                Adapter adapter = step == null ? null : step.Adapter;
                if (adapter == null || (index != -1 && adapter.SmallIconIndex != index))
                    return -1;
                index = adapter.SmallIconIndex;
            }
            return index;
        }
    }
}
