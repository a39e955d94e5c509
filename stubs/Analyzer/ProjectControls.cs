// Stand-in for the analyzer project panes (files, rules, options): Windows Forms controls that list and edit what the project holds.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Analyzer.UI;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace AnalyzerUI
{
    public class ProjectEditControlBase : UserControl
    {
        bool mReadOnly;

        public event EventHandler Modified;
        public event CancelEventHandler BeginEdit;

        internal AnalyzerUIManager Manager { get; set; }

        protected Project Project
        {
            get { return Manager?.Project; }
        }

        public bool ReadOnly
        {
            get { return mReadOnly; }
            set { mReadOnly = value; UpdateEnabledState(); }
        }

        public void Initialize()
        {
            RefreshViews();
        }

        public virtual void RefreshViews()
        {
        }

        protected virtual void UpdateEnabledState()
        {
        }

        // Asks the host whether the project may be edited now.
        protected bool TryBeginEdit()
        {
            if (mReadOnly || Project == null)
                return false;
            var e = new CancelEventArgs();
            BeginEdit?.Invoke(this, e);
            return !e.Cancel;
        }

        protected void OnModified()
        {
            Project.IsModified = true;
            Modified?.Invoke(this, EventArgs.Empty);
            Manager?.OnProjectEdited();
        }

        protected static void FillColumns(ListView list)
        {
            if (list.Columns.Count == 0)
                return;
            int width = Math.Max(list.ClientSize.Width - SystemInformation.VerticalScrollBarWidth, 60 * list.Columns.Count);
            int each = width / list.Columns.Count;
            foreach (ColumnHeader column in list.Columns)
                column.Width = each;
        }

        protected static ListView NewListView()
        {
            return new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        }
    }

    public class ProjectFilesControl : ProjectEditControlBase
    {
        readonly ListView mList = NewListView();
        readonly Button mAddButton = new Button { Text = "Add Files...", AutoSize = true };
        readonly Button mRemoveButton = new Button { Text = "Remove", AutoSize = true };

        public ProjectFilesControl()
        {
            mList.Columns.Add("File", 300);
            mList.Columns.Add("Location", 300);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(mAddButton);
            buttons.Controls.Add(mRemoveButton);
            Controls.Add(mList);
            Controls.Add(buttons);
            mAddButton.Click += (s, e) => AddFiles();
            mRemoveButton.Click += (s, e) => RemoveSelectedFiles();
        }

        public override void RefreshViews()
        {
            mList.BeginUpdate();
            mList.Items.Clear();
            if (Project != null)
                foreach (string file in Project.Files)
                    mList.Items.Add(new ListViewItem(new[] { System.IO.Path.GetFileName(file), file }) { Tag = file });
            mList.EndUpdate();
            UpdateEnabledState();
        }

        protected override void UpdateEnabledState()
        {
            mAddButton.Enabled = !ReadOnly;
            mRemoveButton.Enabled = !ReadOnly;
        }

        public void ResizeColumnsToFillControl()
        {
            FillColumns(mList);
        }

        void AddFiles()
        {
            using (var dialog = new OpenFileDialog { Multiselect = true, Filter = "Sequence Files (*.seq)|*.seq|All Files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                AddFiles(dialog.FileNames);
            }
        }

        public void AddFiles(string[] paths)
        {
            if (!TryBeginEdit())
                return;
            foreach (string path in paths)
                if (!Project.Files.Contains(path))
                    Project.Files.Add(path);
            RefreshViews();
            OnModified();
        }

        void RemoveSelectedFiles()
        {
            if (mList.SelectedItems.Count == 0 || !TryBeginEdit())
                return;
            foreach (ListViewItem item in mList.SelectedItems)
                Project.Files.Remove((string)item.Tag);
            RefreshViews();
            OnModified();
        }
    }

    public class ProjectRulesControl : ProjectEditControlBase
    {
        readonly ListView mList = NewListView();
        bool mFilling;

        public ProjectRulesControl()
        {
            mList.CheckBoxes = true;
            mList.Columns.Add("Rule", 250);
            mList.Columns.Add("Severity", 80);
            mList.Columns.Add("Description", 400);
            Controls.Add(mList);
            mList.ItemCheck += List_ItemCheck;
        }

        public override void RefreshViews()
        {
            mFilling = true;
            mList.BeginUpdate();
            mList.Items.Clear();
            if (Project != null)
                foreach (Rule rule in Project.RuleSet.Rules)
                    mList.Items.Add(new ListViewItem(new[] { rule.Id, AnalysisReport.SeverityName(rule.Severity), rule.Description })
                    { Tag = rule, Checked = rule.Enabled });
            mList.EndUpdate();
            mFilling = false;
        }

        public void ResizeColumnsToFillControl()
        {
            FillColumns(mList);
        }

        // Selects and shows the rule with the given id.
        public void GotoRule(string ruleId)
        {
            foreach (ListViewItem item in mList.Items)
            {
                bool match = string.Equals(((Rule)item.Tag).Id, ruleId, StringComparison.OrdinalIgnoreCase);
                item.Selected = match;
                if (match)
                {
                    item.Focused = true;
                    item.EnsureVisible();
                }
            }
            mList.Focus();
        }

        void List_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (mFilling)
                return;
            if (!TryBeginEdit())
            {
                e.NewValue = e.CurrentValue;
                return;
            }
            ((Rule)mList.Items[e.Index].Tag).Enabled = e.NewValue == CheckState.Checked;
            OnModified();
        }
    }

    public class ProjectOptionsControl : ProjectEditControlBase
    {
        readonly CheckBox mAutoSave = new CheckBox { Text = "Save the project automatically", AutoSize = true };
        readonly CheckBox mSkippedSteps = new CheckBox { Text = "Analyze skipped steps", AutoSize = true };
        readonly CheckBox mCalledFiles = new CheckBox { Text = "Analyze files called by sequence calls", AutoSize = true };
        readonly CheckBox mModelFiles = new CheckBox { Text = "Analyze process model files", AutoSize = true };
        bool mFilling;

        public ProjectOptionsControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(6) };
            foreach (CheckBox box in new[] { mAutoSave, mSkippedSteps, mCalledFiles, mModelFiles })
            {
                panel.Controls.Add(box);
                box.CheckedChanged += Option_CheckedChanged;
            }
            Controls.Add(panel);
        }

        public override void RefreshViews()
        {
            if (Project == null)
                return;
            mFilling = true;
            mAutoSave.Checked = Project.AutoSave;
            mSkippedSteps.Checked = Project.AnalyzeSkippedSteps;
            mCalledFiles.Checked = Project.AnalyzeFilesCalledBySequenceCalls;
            mModelFiles.Checked = Project.AnalyzeModelFiles;
            mFilling = false;
        }

        protected override void UpdateEnabledState()
        {
            foreach (CheckBox box in new[] { mAutoSave, mSkippedSteps, mCalledFiles, mModelFiles })
                box.Enabled = !ReadOnly;
        }

        void Option_CheckedChanged(object sender, EventArgs e)
        {
            if (mFilling)
                return;
            if (!TryBeginEdit())
            {
                RefreshViews();
                return;
            }
            Project.AutoSave = mAutoSave.Checked;
            Project.AnalyzeSkippedSteps = mSkippedSteps.Checked;
            Project.AnalyzeFilesCalledBySequenceCalls = mCalledFiles.Checked;
            Project.AnalyzeModelFiles = mModelFiles.Checked;
            OnModified();
        }
    }
}
