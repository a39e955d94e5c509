// Stand-in for the analyzer messages pane: lists the messages of an analysis, with its buttons, layout and ignore/configure commands,
// and takes the host to a message's location when it is double-clicked.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Analyzer.UI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace AnalyzerUI
{
    public class ProjectMessagesControl : UserControl
    {
        [Serializable]
        public class ProjectMessagesControlLayout
        {
            public int[] ColumnWidths = { 80, 400, 200, 150, 150, 200 };
            public bool ShowIgnoredMessages;
        }

        readonly ListView mList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        readonly ListBox mFilesList = new ListBox { Dock = DockStyle.Right, Width = 200, IntegralHeight = false };
        readonly FlowLayoutPanel mButtonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
        readonly ContextMenuStrip mContextMenu = new ContextMenuStrip();
        readonly ToolStripMenuItem mIgnoreItem = new ToolStripMenuItem("Ignore Message");
        readonly ToolStripMenuItem mConfigureRuleItem = new ToolStripMenuItem("Configure Rule...");
        readonly ProjectMessagesControlLayout mLayout = new ProjectMessagesControlLayout();
        IAnalyzerHostApplication mHost;
        bool mApplyingLayout;
        bool mShowAnalyzedFiles = true;
        bool mIgnoreInSequenceFile;

        public ProjectMessagesControl()
        {
            StartAnalysisButton = NewButton("Analyze");
            StopAnalysisButton = NewButton("Stop");
            SaveReportButton = NewButton("Save Report...");
            ShowCurrentProjectButton = NewButton("Show Project");
            ShowAnalyzerOptionsButton = NewButton("Settings...");
            foreach (string name in new[] { "Severity", "Message", "File", "Sequence", "Step", "Rule" })
                mList.Columns.Add(name);
            ApplyColumnWidths();
            mContextMenu.Items.Add(mIgnoreItem);
            mContextMenu.Items.Add(mConfigureRuleItem);
            mContextMenu.Opening += ContextMenu_Opening;
            mIgnoreItem.Click += (s, e) => ToggleIgnoreSelected();
            mConfigureRuleItem.Click += (s, e) => ConfigureSelectedRule();
            mList.ContextMenuStrip = mContextMenu;
            mList.ColumnWidthChanged += List_ColumnWidthChanged;
            mList.SelectedIndexChanged += (s, e) => Manager?.OnSelectionChanged();
            mList.DoubleClick += (s, e) => GotoSelectedMessage();
            Controls.Add(mList);
            Controls.Add(mFilesList);
            Controls.Add(mButtonPanel);
        }

        public event EventHandler LayoutChanged;
        public event ConfigureRuleEventHandler ConfigureRule;
        public event EventHandler Modified;
        public event EventHandler ModifiedSequenceFiles;
        public event CancelEventHandler BeginEditProject;

        public Button StartAnalysisButton { get; }
        public Button StopAnalysisButton { get; }
        public Button SaveReportButton { get; }
        public Button ShowCurrentProjectButton { get; }
        public Button ShowAnalyzerOptionsButton { get; }

        internal AnalyzerUIManager Manager { get; set; }

        public DisplayMode DisplayMode { get; set; }
        public bool ReadOnly { get; set; }

        public bool ShowButtons
        {
            get { return mButtonPanel.Visible; }
            set { mButtonPanel.Visible = value; }
        }

        public bool ShowAnalyzedFiles
        {
            get { return mShowAnalyzedFiles; }
            set { mShowAnalyzedFiles = value; mFilesList.Visible = value; }
        }

        public int SelectedMessageCount
        {
            get { return mList.SelectedItems.Count; }
        }

        // The host and, for a sequence file's tab, the file holder whose messages this control shows.
        public void Initialize(IAnalyzerHostApplication host, object fileHolder)
        {
            mHost = host;
            FileHolder = fileHolder;
            ShowCurrentProjectButton.Visible = fileHolder == null;
            RefreshData();
        }

        public object FileHolder { get; private set; }

        // Ignoring a message of this control's file is kept with the file's messages rather than the project file.
        public void InitializeMessagesToIgnoreInSequenceFile()
        {
            mIgnoreInSequenceFile = true;
        }

        public void UpdateForSequenceFileChange()
        {
            RefreshData();
        }

        public void RefreshData()
        {
            Project project = Manager?.Project;
            mList.BeginUpdate();
            mList.Items.Clear();
            mFilesList.Items.Clear();
            if (project != null)
            {
                foreach (AnalysisMessage message in project.Messages)
                {
                    if (message.Status == MessageStatus.kIgnoredMessage && !mLayout.ShowIgnoredMessages)
                        continue;
                    var item = new ListViewItem(new[] { AnalysisReport.SeverityName(message.Severity), message.Text,
                        System.IO.Path.GetFileName(message.FilePath), message.SequenceName, message.StepName, message.RuleId })
                    { Tag = message };
                    if (message.Status == MessageStatus.kIgnoredMessage)
                        item.ForeColor = SystemColors.GrayText;
                    else if (message.Severity == RuleSeverity.kError)
                        item.ForeColor = Color.DarkRed;
                    mList.Items.Add(item);
                }
                foreach (string file in project.AnalyzedFiles)
                    mFilesList.Items.Add(file);
            }
            mList.EndUpdate();
        }

        public AnalysisMessage SelectedMessage
        {
            get { return mList.SelectedItems.Count > 0 ? (AnalysisMessage)mList.SelectedItems[0].Tag : null; }
        }

        // Selects and shows the first active error.
        public void ScrollToFirstError()
        {
            foreach (ListViewItem item in mList.Items)
            {
                var message = (AnalysisMessage)item.Tag;
                if (message.Severity == RuleSeverity.kError && message.Status == MessageStatus.kActiveMessage)
                {
                    mList.SelectedItems.Clear();
                    item.Selected = true;
                    item.Focused = true;
                    item.EnsureVisible();
                    return;
                }
            }
        }

        public object GetLayout()
        {
            var layout = new ProjectMessagesControlLayout { ShowIgnoredMessages = mLayout.ShowIgnoredMessages };
            layout.ColumnWidths = new int[mList.Columns.Count];
            for (int i = 0; i < mList.Columns.Count; i++)
                layout.ColumnWidths[i] = mList.Columns[i].Width;
            return layout;
        }

        // doc applies the whole layout; messages applies what the message list shows (column widths).
        public void SetLayout(object layoutObject, SetLayoutOption option)
        {
            var layout = layoutObject as ProjectMessagesControlLayout;
            if (layout == null)
                return;
            if (layout.ColumnWidths != null)
                Array.Copy(layout.ColumnWidths, mLayout.ColumnWidths, Math.Min(layout.ColumnWidths.Length, mLayout.ColumnWidths.Length));
            if (option == SetLayoutOption.doc && mLayout.ShowIgnoredMessages != layout.ShowIgnoredMessages)
            {
                mLayout.ShowIgnoredMessages = layout.ShowIgnoredMessages;
                RefreshData();
            }
            ApplyColumnWidths();
        }

        void ApplyColumnWidths()
        {
            mApplyingLayout = true;
            for (int i = 0; i < mList.Columns.Count && i < mLayout.ColumnWidths.Length; i++)
                mList.Columns[i].Width = mLayout.ColumnWidths[i];
            mApplyingLayout = false;
        }

        void List_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (mApplyingLayout)
                return;
            mLayout.ColumnWidths[e.ColumnIndex] = mList.Columns[e.ColumnIndex].Width;
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            AnalysisMessage message = SelectedMessage;
            bool canEdit = !ReadOnly && (!mIgnoreInSequenceFile || mHost == null || mHost.CanEditSequenceFiles);
            mIgnoreItem.Enabled = message != null && canEdit;
            mIgnoreItem.Text = message != null && message.Status == MessageStatus.kIgnoredMessage ? "Stop Ignoring Message" : "Ignore Message";
            mConfigureRuleItem.Enabled = message != null;
        }

        // Marks the selected messages ignored (or active again) once the host lets the project be edited.
        public void ToggleIgnoreSelected()
        {
            Project project = Manager?.Project;
            AnalysisMessage first = SelectedMessage;
            if (project == null || first == null)
                return;
            var e = new CancelEventArgs();
            BeginEditProject?.Invoke(this, e);
            if (e.Cancel)
                return;
            MessageStatus status = first.Status == MessageStatus.kIgnoredMessage ? MessageStatus.kActiveMessage : MessageStatus.kIgnoredMessage;
            var selected = new List<AnalysisMessage>();
            foreach (ListViewItem item in mList.SelectedItems)
                selected.Add((AnalysisMessage)item.Tag);
            foreach (AnalysisMessage message in selected)
                project.SetMessageStatus(message, status);
            RefreshData();
            Modified?.Invoke(this, EventArgs.Empty);
        }

        // Hands the host the selected message's location: its file, and its sequence and step where the message names them.
        void GotoSelectedMessage()
        {
            AnalysisMessage message = SelectedMessage;
            Engine engine = Utilities.Engine;
            if (mHost == null || message == null || engine == null || !System.IO.File.Exists(message.FilePath))
                return;
            SequenceFile file = engine.GetSequenceFileEx(message.FilePath, 0, TypeConflictHandlerTypes.ConflictHandler_Error);
            PropertyObject target = file;
            if (file.SequenceNameExists(message.SequenceName))
            {
                Sequence sequence = file.GetSequenceByName(message.SequenceName);
                target = sequence;
                foreach (StepGroups group in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
                    if (message.StepName.Length > 0 && sequence.StepNameExists(message.StepName, group))
                    {
                        target = sequence.GetStepByName(message.StepName, group);
                        break;
                    }
            }
            Locations locations = engine.NewLocations().AddFileLocationByObject(target, PropertyObjectElements.PropertyObjectElement_None, 0, 0);
            engine.ReleaseSequenceFileEx(file, 0);
            mHost.GotoAnalyzerMessageLocations(locations);
        }

        void ConfigureSelectedRule()
        {
            AnalysisMessage message = SelectedMessage;
            if (message != null)
                ConfigureRule?.Invoke(this, new ConfigureRuleEventArgs(message.RuleId));
        }

        Button NewButton(string text)
        {
            var button = new Button { Text = text, AutoSize = true };
            mButtonPanel.Controls.Add(button);
            return button;
        }
    }
}
