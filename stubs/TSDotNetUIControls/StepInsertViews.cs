// Stand-in for the insertion palette's templates view (step, sequence and variable templates) and its I/O configurations view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.IOConfigurationFramework;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    public partial class StepInsertCtrlNet
    {
        // The templates file's Root: its children are folders, their children the templates.
        public class TemplatesViewNet : VariablesViewNet
        {
            public class InsertTemplatePropertyEventArgs : EditEventArgs
            {
                public InsertTemplatePropertyEventArgs(PropertyObject property)
                {
                    Property = property;
                    ParentName = "";
                }

                public PropertyObject Property { get; }
                public string ParentName { get; set; }
                public VariablesViewNet VariablesViewControl { get; set; }
            }

            public class InsertTemplateStepEventArgs : EventArgs
            {
                public InsertTemplateStepEventArgs(Step step)
                {
                    Step = step;
                }

                public Step Step { get; }
            }

            public class InsertTemplateSequenceEventArgs : EventArgs
            {
                public InsertTemplateSequenceEventArgs(Sequence sequence)
                {
                    Sequence = sequence;
                }

                public Sequence Sequence { get; }
            }

            public delegate void InsertTemplatePropertyEventHandler(InsertTemplatePropertyEventArgs e);
            public delegate void InsertTemplateStepEventHandler(InsertTemplateStepEventArgs e);
            public delegate void InsertTemplateSequenceEventHandler(InsertTemplateSequenceEventArgs e);

            public TemplatesViewNet()
            {
                SetColumns(new VariablesViewColumn[]
                {
                    new NameColumn(null, "Name", 180, true, 0),
                    new CommentColumn("Description", 250, true, 1)
                });
            }

            public event InsertTemplatePropertyEventHandler CanInsertProperty;
            public event InsertTemplatePropertyEventHandler InsertTemplateProperty;
            public event InsertTemplateStepEventHandler InsertTemplateStep;
            public event InsertTemplateSequenceEventHandler InsertTemplateSequence;
            public event EditEventHandler CanEditActiveSequence;
            public event EditEventHandler CanEditActiveSequenceFile;
            public event ResolveShortcutEventHandler ResolveShortcut;

            internal StepInsertCtrlNet Palette { get; set; }

            public override VariablesViewData CreateData(VariablesViewData parentData, PropertyObject thisPropertyObject)
            {
                return new TemplatesViewData(parentData, thisPropertyObject, this);
            }

            // The template a row belongs to (the row below its folder), or null for the root and folders.
            VariablesViewData TemplateOf(VariablesViewData data)
            {
                if (data == null || data.PropertyObject == null || data.IsInsertionLine || data.GetParentData() == null || data.IsGroupName)
                    return null;
                return data.GetRootObjectInGroup();
            }

            protected override void OnWndPropertyPanelDoubleClick()
            {
                InsertTemplate(TemplateOf(FocusedData));
            }

            // Hands a copy of the template to the host: a step to the active sequence, a sequence to the active file,
            // anything else to the variables view the host names.
            public bool InsertTemplate(VariablesViewData template)
            {
                PropertyObject original = template?.PropertyObject;
                if (original == null)
                    return false;
                PropertyObject copy = original.Clone("", 0);
                if (copy is Step step)
                {
                    var e = new EditEventArgs();
                    CanEditActiveSequence?.Invoke(e);
                    if (!e.AllowEdit)
                        return false;
                    InsertTemplateStep?.Invoke(new InsertTemplateStepEventArgs(step));
                    return true;
                }
                if (copy is Sequence sequence)
                {
                    var e = new EditEventArgs();
                    CanEditActiveSequenceFile?.Invoke(e);
                    if (!e.AllowEdit || (Palette != null && !Palette.RaiseCanEditActiveSequenceFile()))
                        return false;
                    InsertTemplateSequence?.Invoke(new InsertTemplateSequenceEventArgs(sequence));
                    return true;
                }
                var args = new InsertTemplatePropertyEventArgs(copy);
                CanInsertProperty?.Invoke(args);
                if (!args.AllowEdit)
                    return false;
                InsertTemplateProperty?.Invoke(args);
                if (args.VariablesViewControl == null)
                    return false;
                return args.VariablesViewControl.InsertAtInsertionPoint(new[] { copy });
            }

            public override void BuildContextMenu(ContextMenu contextMenu, bool addRefactoringTools)
            {
                base.BuildContextMenu(contextMenu, addRefactoringTools);
                VariablesViewData template = TemplateOf(FocusedData);
                var insert = new MenuItem("Insert Template", (s, e) => InsertTemplate(template)) { Enabled = template != null };
                var shortcut = new ResolveShortcutArgs("INSERT_TEMPLATE");
                ResolveShortcut?.Invoke(shortcut);
                if (shortcut.ShortCut != Shortcut.None)
                {
                    insert.Shortcut = shortcut.ShortCut;
                    insert.ShowShortcut = true;
                }
                contextMenu.MenuItems.Add(0, insert);
            }

            class TemplatesViewData : VariablesViewData
            {
                public TemplatesViewData(VariablesViewData parentData, PropertyObject thisPropertyObject, VariablesViewNet view)
                    : base(parentData, thisPropertyObject, view)
                {
                }

                // The rows right below the root are the folders.
                public override bool IsGroupName
                {
                    get { return ParentData != null && ParentData.ParentData == null; }
                }
            }
        }

        // The I/O configurations of the station, each insertable as a step that uses it.
        public class IOConfigurationsViewNet : UserControl
        {
            public class InsertCreateSessionStepEventArgs : EventArgs
            {
                public InsertCreateSessionStepEventArgs(Step stepToInsert)
                {
                    StepToInsert = stepToInsert;
                }

                public Step StepToInsert { get; }
            }

            public delegate void InsertCreateSessionStepEventHandler(InsertCreateSessionStepEventArgs e);

            public const string ConfigurationPropertyName = "IOConfiguration";

            readonly ListView mList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };

            public IOConfigurationsViewNet()
            {
                mList.Columns.Add("Configuration", 200);
                mList.Columns.Add("Path", 300);
                mList.DoubleClick += (s, e) => InsertSelectedConfiguration();
                mList.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) InsertSelectedConfiguration(); };
                mList.MouseUp += List_MouseUp;
                Controls.Add(mList);
            }

            public event InsertCreateSessionStepEventHandler InsertCreateSessionStep;
            public event EditEventHandler CanEditActiveSequence;
            public event EditingFileEventHandler EditingFile;
            public event VariablesViewNet.FileEditedEventHandler FileEdited;
            public event ResolveShortcutEventHandler ResolveShortcut;

            public Engine Engine { get; set; }

            // A step named after the configuration that records the configuration's path.
            public static Step AddConfigurationToStep(string configurationPath, Engine engine)
            {
                Step step = engine.NewStep("", "Action");
                step.Name = Path.GetFileNameWithoutExtension(configurationPath);
                step.NewSubProperty(ConfigurationPropertyName, PropertyValueTypes.String, false, "", 0);
                step.SetValString(ConfigurationPropertyName, 0, configurationPath);
                return step;
            }

            public void RefreshViews(bool valueChangeOnly)
            {
                string selected = mList.SelectedItems.Count > 0 ? mList.SelectedItems[0].Text : null;
                mList.BeginUpdate();
                mList.Items.Clear();
                if (Engine != null)
                {
                    foreach (string configuration in IOConfigurationManager.GetInstance(Engine).GetListOfConfiguration())
                    {
                        var item = new ListViewItem(new[] { Path.GetFileNameWithoutExtension(configuration), configuration }) { Tag = configuration };
                        item.Selected = item.Text == selected;
                        mList.Items.Add(item);
                    }
                }
                mList.EndUpdate();
            }

            public void SelectConfiguration(string name)
            {
                foreach (ListViewItem item in mList.Items)
                {
                    bool match = string.Equals(item.Text, name, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals((string)item.Tag, name, StringComparison.OrdinalIgnoreCase);
                    item.Selected = match;
                    if (match)
                    {
                        item.Focused = true;
                        item.EnsureVisible();
                    }
                }
                mList.Focus();
            }

            void List_MouseUp(object sender, MouseEventArgs e)
            {
                if (e.Button != MouseButtons.Right)
                    return;
                var insert = new MenuItem("Insert Step", (s, a) => InsertSelectedConfiguration()) { Enabled = mList.SelectedItems.Count > 0 };
                var shortcut = new ResolveShortcutArgs("INSERT_IO_CONFIGURATION");
                ResolveShortcut?.Invoke(shortcut);
                if (shortcut.ShortCut != Shortcut.None)
                {
                    insert.Shortcut = shortcut.ShortCut;
                    insert.ShowShortcut = true;
                }
                new ContextMenu(new[] { insert }).Show(mList, e.Location);
            }

            public void InsertSelectedConfiguration()
            {
                if (mList.SelectedItems.Count == 0 || Engine == null)
                    return;
                var e = new EditEventArgs();
                CanEditActiveSequence?.Invoke(e);
                if (!e.AllowEdit)
                    return;
                string configuration = (string)mList.SelectedItems[0].Tag;
                string path = Path.Combine(IOConfigsConstants.ImportDepotPath, configuration);
                InsertCreateSessionStep?.Invoke(new InsertCreateSessionStepEventArgs(AddConfigurationToStep(path, Engine)));
            }
        }
    }
}
