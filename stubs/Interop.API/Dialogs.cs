// Stand-in for the test engine's built-in dialogs (properties, attributes, array bounds, numeric format, help,
// licence and registration information) as small Windows Forms dialogs over the property object model.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum LicenseTypes
    {
        licBaseProduct = 0,
        licDebugDeployment = 1,
        licDevelopment = 2
    }

    internal class FieldsDialog : Form
    {
        readonly List<TextBox> mBoxes = new List<TextBox>();

        public FieldsDialog(string title, IList<(string Label, string Value, bool ReadOnly)> fields)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            int y = 12;
            foreach (var f in fields)
            {
                Controls.Add(new Label { Text = f.Label, Left = 12, Top = y + 3, Width = 110 });
                var box = new TextBox { Text = f.Value ?? "", Left = 128, Top = y, Width = 260, ReadOnly = f.ReadOnly };
                Controls.Add(box);
                mBoxes.Add(box);
                y += 28;
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 232, Top = y + 8, Width = 75 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 313, Top = y + 8, Width = 75 };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(400, y + 44);
        }

        public string this[int index] => mBoxes[index].Text;

        public void FocusField(int index)
        {
            if (index >= 0 && index < mBoxes.Count) ActiveControl = mBoxes[index];
        }
    }

    public partial class PropertyObject
    {
        public TypeCategories TypeCategory
        {
            get
            {
                if (this is StepType) return TypeCategories.TypeCategory_Step;
                var file = FindFile();
                int i = file?.TypeUsageList.Types.IndexOf(this) ?? -1;
                if (i >= 0 && file.TypeUsageList.Categories[i] != TypeCategories.TypeCategory_N_A) return file.TypeUsageList.Categories[i];
                return mIsTypeDefinition ? TypeCategories.TypeCategory_Custom : TypeCategories.TypeCategory_N_A;
            }
        }

        public bool ContainsTypeInstance(string lookupString, int options, string typeName)
        {
            var all = new List<PropertyObject>();
            TypeUsageList.Collect(ResolveOrThrow(lookupString, options), all);
            return all.Any(p => string.Equals(p.mTypeName, typeName, StringComparison.OrdinalIgnoreCase) && !p.mIsTypeDefinition);
        }

        public bool IsAliasObject(string lookupString, int options)
        {
            var p = ResolveOrThrow(lookupString, options);
            return p.mValueType == PropertyValueTypes.ObjectReference && p.mValue is PropertyObject;
        }

        /// <summary>
        /// This stub shows only name, comment and one value box, and reads only the read-only
        /// option bit. TestStand instead opens its full properties dialog for the object.
        /// </summary>
        public int DisplayPropertiesDialog(string dlgTitle, PropertyObjectFile file, int options)
        {
            bool hasValue = !IsObject && !mIsArray && mValueType != PropertyValueTypes.ObjectReference;
            bool readOnly = (options & (int)WorkspaceObjectPropertiesDialogFlags.PropDlgReadOnly) != 0 || (file?.IsReadOnly ?? false);
            var fields = new List<(string, string, bool)> { ("Name:", mName, readOnly), ("Comment:", mComment, readOnly) };
            if (hasValue) fields.Add(("Value:", GetValString("", 0), readOnly));
            using (var dlg = new FieldsDialog(string.IsNullOrEmpty(dlgTitle) ? mName + " Properties" : dlgTitle, fields))
            {
                int element = Engine.Current?.TakeNextDialogElement() ?? 0;
                dlg.FocusField((element & (int)PropertyObjectElements.Comment) != 0 ? 1 : (element & (int)PropertyObjectElements.Value) != 0 && hasValue ? 2 : 0);
                if (dlg.ShowDialog() != DialogResult.OK) return 0;
                if (readOnly) return 0;
                int result = (int)PropertiesDialogResultFlags.PDRFlag_DoOperation;
                if (dlg[0] != mName && IsValidName(dlg[0]))
                {
                    Name = dlg[0];
                    result |= 0x8;
                }
                if (dlg[1] != mComment)
                {
                    mComment = dlg[1];
                    result |= 0x10;
                }
                if (hasValue && dlg[2] != GetValString("", 0))
                {
                    SetValString("", 0, dlg[2]);
                    result |= 0x10;
                }
                if ((result & 0x18) != 0) file?.IncChangeCount();
                return result;
            }
        }

        public bool DisplayAttributesDialog(string dlgTitle, PropertyObjectFile file, int options)
        {
            var attrs = Attributes.mSubs.Where(a => !a.IsObject && !a.mIsArray).ToList();
            bool readOnly = (file?.IsReadOnly ?? false) && (options & (int)ShowAttributesOptions.ForceEditMode) == 0;
            var fields = attrs.Select(a => (a.Name + ":", a.GetValString("", 0), readOnly)).ToList();
            fields.Add(("New attribute:", "", readOnly));
            using (var dlg = new FieldsDialog(string.IsNullOrEmpty(dlgTitle) ? mName + " Attributes" : dlgTitle, fields))
            {
                if (dlg.ShowDialog() != DialogResult.OK || readOnly) return false;
                bool changed = false;
                for (int i = 0; i < attrs.Count; i++)
                {
                    if (dlg[i] != attrs[i].GetValString("", 0))
                    {
                        attrs[i].SetValString("", 0, dlg[i]);
                        changed = true;
                    }
                }
                string added = dlg[attrs.Count].Trim();
                if (IsValidName(added) && Attributes.FindSub(added) == null)
                {
                    Attributes.NewSubProperty(added, PropertyValueTypes.String, false, "", 0);
                    changed = true;
                }
                if (changed) file?.IncChangeCount();
                return changed;
            }
        }

        /// <summary>
        /// The options argument is ignored in this stub.
        /// </summary>
        public bool DisplayArrayBoundsDialog(string lookupString, int options)
        {
            var p = ResolveOrThrow(lookupString, 0);
            p.GetDimensions("", 0, out string lo, out string hi, out int _, out PropertyValueTypes _);
            using (var dlg = new FieldsDialog("Array Bounds", new List<(string, string, bool)> { ("Lower bounds:", lo, false), ("Upper bounds:", hi, false) }))
            {
                if (dlg.ShowDialog() != DialogResult.OK || (dlg[0] == lo && dlg[1] == hi)) return false;
                try
                {
                    p.SetDimensions("", 0, dlg[0], dlg[1]);
                }
                catch (FormatException)
                {
                    throw new COMException("The array bounds '" + dlg[0] + "' .. '" + dlg[1] + "' are not valid.");
                }
                return true;
            }
        }

        /// <summary>
        /// The options argument is ignored, and the format text is stored as typed, with no check
        /// that it is a valid numeric format.
        /// </summary>
        public bool DisplayEditNumericFormatDialog(string dlgTitle, out bool changed, int options)
        {
            changed = false;
            using (var dlg = new FieldsDialog(string.IsNullOrEmpty(dlgTitle) ? "Numeric Format" : dlgTitle, new List<(string, string, bool)> { ("Format:", mNumericFormat, false) }))
            {
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                changed = dlg[0] != mNumericFormat;
                mNumericFormat = dlg[0];
                return true;
            }
        }
    }

    public partial class PropertyObjectFile
    {
        public bool SaveFileIfModified(bool promptFirst)
        {
            if (!IsModified && File.Exists(mPath)) return false;
            if (promptFirst && MessageBox.Show("Save changes to " + DisplayName + "?", "Save", MessageBoxButtons.YesNo) != DialogResult.Yes) return false;
            WriteFile(WriteFileFormat.WriteFileFormat_Default);
            return true;
        }
    }

    public partial class Locations
    {
        public void GotoLocation(int options)
        {
            LocationFound = false;
            Engine.Current?.PostUIMessage(null, null, UIMessageCodes.UIMsg_GotoLocation, options, "", this, true);
        }
    }

    public partial class Location
    {
        public string FileDisplayName => string.IsNullOrEmpty(FilePath) ? "" : Path.GetFileName(FilePath);
        public int ThreadId { get; set; }
        public string ExecutionDisplayName { get; set; } = "";
        public string StepName { get; set; } = "";
    }

    public partial class UndoStack
    {
        public bool InUndo { get; private set; }
        public bool InRedo { get; private set; }
    }

    public partial class WorkspaceObject
    {
        public int SourceControlStatus { get; set; }
        public string[] LastSourceControlMessages { get; private set; } = new string[0];

        public string CodeModuleSeqFilePath
        {
            get => Exists("CodeModuleSeqFilePath") ? GetValString("CodeModuleSeqFilePath", 0) : "";
            set => SetValString("CodeModuleSeqFilePath", OptInsertIfMissing, value);
        }

        public void UpdateStatus(int options)
        {
            var ws = FindFile() as WorkspaceFile;
            // The provider keeps each file's state; without a provider nothing is under source control. What the
            // object holds is updated with it.
            bool connected = ws != null && ws.IsConnectedToSCProvider;
            SourceControlStatus = connected ? SourceControlProvider.GetStatus(GetAbsolutePath()) : 0;
            LastSourceControlMessages = connected ? new string[0] : new[] { "No source control provider is configured." };
            for (int i = 0; i < NumContainedObjects; i++) GetContainedObject(i).UpdateStatus(options);
        }
    }

    public partial class WorkspaceFile
    {
        public string ProviderName { get; set; } = "";

        public void RunSourceControlProvider()
        {
            if (!IsConnectedToSCProvider)
                throw new COMException("No source control provider is configured for this workspace.");
            SourceControlProvider.Run();
        }

        public bool DisplayAddFileToWorkspaceDialog(WorkspaceObject container, string filePath)
        {
            if (container == null || string.IsNullOrEmpty(filePath)) return false;
            if (MessageBox.Show("Add " + filePath + " to the workspace?", "Add File", MessageBoxButtons.OKCancel) != DialogResult.OK) return false;
            container.InsertObject(container.NewFile(filePath), container.NumContainedObjects);
            IncChangeCount();
            return true;
        }
    }

    public partial interface IEngine
    {
        string TestStandDirectory { get; }
        string GetTestStandPath(TestStandPaths which);
        void LaunchExternalViewer(string path);
        void DisplayHelpFile(string a, string helpFile, string b, string c, string d, string e);
        string GetLicenseDescription(LicenseTypes licenseType);
        bool GetProductRegistrationInfo(out string name, out string company, out string serialNumber);
        bool DisplayFileDialog(string dlgTitle, string okBtnText, string initialPath, out string[] selectedPaths, out string[] absolutePaths,
            int options, string defaultExtension, int win32Flags, string fileFilterList, object fileObject, ref object fileFilterIndex, ref object directoryHistoryList);
    }

    public partial class Engine
    {
        public bool Is64Bit => Environment.Is64BitProcess;
        public PropertyObjectFile ConfigFile => GetEngineConfigFile(PropertyObjectFileTypes.PropertyObjectFileType_Engine);
        public string TestStandDirectory => mRoot;
        internal string RegisteredUserName = Environment.UserName;
        internal string RegisteredCompany = "";
        internal string SerialNumber = "";

        // The help file (second argument) is opened by the system's help viewer.
        public void DisplayHelpFile(string a, string helpFile, string b, string c, string d, string e)
        {
            // Only the help file argument is read; the other five are ignored, so no topic or
            // position inside the file is selected.
            if (!File.Exists(helpFile))
            {
                throw new COMException("The help file '" + helpFile + "' was not found.");
            }
            System.Windows.Forms.Help.ShowHelp(null, helpFile);
        }

        /// <summary>
        /// This is always the word "Unlicensed" plus the enum member name. TestStand instead
        /// describes the licence the station actually holds.
        /// </summary>
        public string GetLicenseDescription(LicenseTypes licenseType) => "Unlicensed (" + licenseType + ")";

        /// <summary>
        /// The name comes from the operating system's user name, and company and serial start
        /// empty. So this returns false unless the internal serial field is set, whereas TestStand
        /// reports the product's real registration.
        /// </summary>
        public bool GetProductRegistrationInfo(out string name, out string company, out string serialNumber)
        {
            name = RegisteredUserName;
            company = RegisteredCompany;
            serialNumber = SerialNumber;
            return !string.IsNullOrEmpty(serialNumber);
        }
    }
}
