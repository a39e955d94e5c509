// Stand-in for the engine's visible UI controls (sequence view, list box, report view, status bar, expression
// edit), built on Windows Forms list views, text boxes and status strips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSDotNetUIControls.Support;

namespace NationalInstruments.TestStand.Interop.UI
{
    // Common ground of the controls: designer initialization, the saved control state and the frame.
    public class UIControlBase : UserControl, ISupportInitialize
    {
        internal static ApplicationMgr sLastAppMgr;

        public UIControlBase()
        {
            Borders = new Borders(this);
            if (this is ApplicationMgr app) sLastAppMgr = app;
        }

        /// <summary>
        /// This stub only stores the designer state and never applies it to the control, while
        /// AxHost uses the OcxState it is given to restore the hosted ActiveX control's persisted
        /// properties.
        /// </summary>
        public AxHost.State OcxState { get; set; }
        public Borders Borders { get; }
        public int hWnd => Handle.ToInt32();

        /// <summary>
        /// In this stub this gives the control itself, while AxHost.GetOcx returns the hosted
        /// ActiveX control object, not the Windows Forms wrapper.
        /// </summary>
        public object GetOcx()
        {
            return this;
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }

        // The application manager on the same form, else the last one made.
        internal static ApplicationMgr FindApplicationMgr(Control control)
        {
            for (Control c = control; c != null; c = c.Parent)
            {
                foreach (Control child in c.Controls)
                {
                    if (child is ApplicationMgr app) return app;
                }
            }
            return sLastAppMgr;
        }

        private Control mInner;

        internal Control Inner
        {
            get => mInner;
            set
            {
                mInner = value;
                if (this is SequenceView || this is ListBox) AcceptFileDrops(value);
            }
        }

        // Files dropped on the control go to the application manager's DropFile event.
        private void AcceptFileDrops(Control control)
        {
            control.AllowDrop = true;
            control.DragEnter += (s, e) => { if (e.Data.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy; };
            control.DragDrop += (s, e) =>
            {
                ApplicationMgr app = FindApplicationMgr(this);
                if (app != null && e.Data.GetData(DataFormats.FileDrop) is string[] paths)
                {
                    foreach (string path in paths) app.OnFileDropped(path);
                }
            };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Borders.FrameEdgeStyle == EdgeStyles.EdgeStyle_UIStyle && Borders.FrameEdgeUIStyleColor != 0)
            {
                using (var pen = new Pen(ColorTranslator.FromWin32((int)Borders.FrameEdgeUIStyleColor)))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
        }
    }

    public class Borders
    {
        private readonly UIControlBase mOwner;
        private EdgeStyles mStyle = EdgeStyles.EdgeStyle_UIStyle;
        private uint mColor;

        internal Borders(UIControlBase owner)
        {
            mOwner = owner;
        }

        public EdgeStyles FrameEdgeStyle
        {
            get => mStyle;
            set
            {
                mStyle = value;
                mOwner.BorderStyle = value == EdgeStyles.EdgeStyle_UIStyle ? BorderStyle.None : BorderStyle.Fixed3D;
                mOwner.Padding = value == EdgeStyles.EdgeStyle_UIStyle ? new Padding(1) : Padding.Empty;
                mOwner.Invalidate();
            }
        }

        public uint FrameEdgeUIStyleColor
        {
            get => mColor;
            set
            {
                mColor = value;
                mOwner.Invalidate();
            }
        }
    }

    // Lists the steps of the connected manager's sequence (file) or current sequence context (execution).
    public class SequenceView : UIControlBase
    {
        private struct Row
        {
            public StepGroups Group;
            public int Index;
            public bool IsStep;
        }

        private readonly ListView mList;
        private readonly List<Row> mRows = new List<Row>();
        private SequenceFileViewMgr mFileMgr;
        private ExecutionViewMgr mExecMgr;
        private bool mSyncing;
        private string mCategory = "";
        private int mCursor = -1;

        public SequenceView()
        {
            mList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, LabelEdit = false };
            mList.Columns.Add("Step", 200);
            mList.Columns.Add("Description", 200);
            mList.Columns.Add("Comment", 200);
            mList.SelectedIndexChanged += (s, e) => TakeSelection();
            mList.DoubleClick += (s, e) => OnDblClick();
            mList.MouseDown += (s, e) => MouseDownEvent?.Invoke(this, new _SequenceViewEvents_MouseDownEvent(e.Button, e.X, e.Y));
            mList.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) CreateContextMenu?.Invoke(this, new _SequenceViewEvents_CreateContextMenuEvent(e.X, e.Y)); };
            mList.AfterLabelEdit += OnAfterLabelEdit;
            mList.DragEnter += (s, e) => { if (DroppedStep(e.Data) != null) e.Effect = DragDropEffects.Copy; };
            mList.DragDrop += (s, e) => DropStep(e);
            Controls.Add(mList);
            Inner = mList;
        }

        public event EventHandler DblClick;
        public event _SequenceViewEvents_MouseDownEventHandler MouseDownEvent;
        public event _SequenceViewEvents_CreateContextMenuEventHandler CreateContextMenu;

        public bool DoubleClickEditsStepProperties { get; set; } = true;

        // The cursor row; kept across refills (the list's focused item is lost when its rows are rebuilt).
        public int CtlCursor
        {
            get => mCursor;
            set
            {
                if (value < 0 || value >= mList.Items.Count) return;
                mCursor = value;
                mList.FocusedItem = mList.Items[value];
                mList.Items[value].EnsureVisible();
            }
        }

        public int HitTest(int x, int y)
        {
            ListViewItem item = mList.GetItemAt(x, y);
            return item == null ? -1 : item.Index;
        }

        // Maps a row to its step; group header and end rows give false with index -1 or the group's step count.
        public bool ItemIndexToStep(int itemIndex, out StepGroups stepGroup, out int stepIndex)
        {
            if (itemIndex < 0 || itemIndex >= mRows.Count)
            {
                stepGroup = StepGroups.StepGroup_Main;
                stepIndex = -1;
                return false;
            }
            Row row = mRows[itemIndex];
            stepGroup = row.Group;
            stepIndex = row.Index;
            return row.IsStep;
        }

        // The row of a step; index -1 or the group's step count gives the end row of the group.
        public int StepToItemIndex(StepGroups stepGroup, int stepIndex)
        {
            int end = -1;
            for (int i = 0; i < mRows.Count; i++)
            {
                Row row = mRows[i];
                if (row.Group != stepGroup) continue;
                if (row.Index == stepIndex && (row.IsStep || stepIndex >= 0)) return i;
                if (!row.IsStep && row.Index >= 0) end = i;
            }
            return stepIndex < 0 ? (end >= 0 ? end : mRows.Count) : -1;
        }

        public void EditLabel()
        {
            int cursor = CtlCursor;
            StepGroups group;
            int index;
            if (!ItemIndexToStep(cursor, out group, out index) || mFileMgr == null) return;
            mList.LabelEdit = true;
            mList.Items[cursor].BeginEdit();
        }

        public void Localize(string category)
        {
            mCategory = category ?? "";
            Engine engine = (mFileMgr ?? (ViewMgrBase)mExecMgr)?.Engine;
            if (engine == null) return;
            foreach (ColumnHeader column in mList.Columns)
            {
                object found;
                column.Text = engine.GetResourceString(mCategory, column.Text, column.Text, out found);
            }
        }

        internal void ShowFile(SequenceFileViewMgr mgr)
        {
            if (mgr != mFileMgr) mCursor = -1;
            mFileMgr = mgr;
            mExecMgr = null;
            Fill();
        }

        internal void ShowExecution(ExecutionViewMgr mgr)
        {
            mExecMgr = mgr;
            mFileMgr = null;
            mList.Columns[1].Text = "Status";
            Fill();
        }

        private Sequence CurrentSequence => mFileMgr != null ? mFileMgr.Sequence : mExecMgr?.SequenceContext?.Sequence;
        private SelectedSteps Selection => mFileMgr != null ? mFileMgr.SelectedSteps : mExecMgr?.SelectedSteps;

        internal void Fill()
        {
            mSyncing = true;
            mList.BeginUpdate();
            try
            {
                mRows.Clear();
                mList.Items.Clear();
                Sequence seq = CurrentSequence;
                if (seq == null) return;
                SequenceContext ctx = mExecMgr?.SequenceContext;
                bool oneGroup = mFileMgr != null && mFileMgr.StepGroupMode == StepGroupModes.StepGroupMode_OneGroup;
                foreach (StepGroups g in new[] { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup })
                {
                    if (oneGroup && g != mFileMgr.StepGroup) continue;
                    int count = seq.GetNumSteps(g);
                    string groupName = g == StepGroups.StepGroup_Setup ? "Setup" : g == StepGroups.StepGroup_Main ? "Main" : "Cleanup";
                    if (!oneGroup) AddRow(new Row { Group = g, Index = -1 }, groupName + " (" + count + ")", "", "");
                    for (int i = 0; i < count; i++)
                    {
                        Step step = seq.GetStep(i, g);
                        bool current = ctx != null && ctx.StepGroup == g && ctx.StepIndex == i;
                        string status = mExecMgr != null ? (current ? "Executing" : "") : step.StepTypeName;
                        AddRow(new Row { Group = g, Index = i, IsStep = true }, (current ? "> " : "") + step.Name, status, step.Comment);
                    }
                    AddRow(new Row { Group = g, Index = count }, "<End Group>", "", "");
                }
            }
            finally
            {
                mList.EndUpdate();
                mSyncing = false;
            }
            if (mCursor >= mList.Items.Count) mCursor = mList.Items.Count - 1;
            if (mCursor >= 0) mList.FocusedItem = mList.Items[mCursor];
            ShowSelection();
        }

        private void AddRow(Row row, string name, string description, string comment)
        {
            mRows.Add(row);
            mList.Items.Add(new ListViewItem(new[] { name, description, comment }));
        }

        internal void ShowSelection()
        {
            SelectedSteps selection = Selection;
            if (selection == null) return;
            mSyncing = true;
            try
            {
                for (int i = 0; i < mRows.Count; i++)
                {
                    Row row = mRows[i];
                    bool selected = !row.IsStep && row.Index >= 0 && (selection.SelectionFlags & GroupFlag(row.Group)) != 0;
                    if (row.IsStep)
                    {
                        foreach (Step s in selection)
                        {
                            if (s.StepIndex == row.Index && s.StepGroup == row.Group) selected = true;
                        }
                    }
                    if (mList.Items[i].Selected != selected) mList.Items[i].Selected = selected;
                }
            }
            finally
            {
                mSyncing = false;
            }
        }

        private void TakeSelection()
        {
            if (mSyncing) return;
            Sequence seq = CurrentSequence;
            SelectedSteps selection = Selection;
            if (seq == null || selection == null) return;
            if (mList.FocusedItem != null) mCursor = mList.FocusedItem.Index;
            var steps = new List<Step>();
            int flags = selection.SelectionFlags & ~(64 | 128 | 256);
            foreach (int i in mList.SelectedIndices)
            {
                Row row = mRows[i];
                if (row.IsStep) steps.Add(seq.GetStep(row.Index, row.Group));
                else if (row.Index >= 0) flags |= GroupFlag(row.Group);
            }
            selection.SelectionFlags = flags;
            mSyncing = true;
            try
            {
                selection.SetItems(steps);
            }
            finally
            {
                mSyncing = false;
            }
        }

        private static int GroupFlag(StepGroups group)
        {
            return group == StepGroups.StepGroup_Setup ? 64 : group == StepGroups.StepGroup_Main ? 128 : 256;
        }

        private void OnDblClick()
        {
            DblClick?.Invoke(this, EventArgs.Empty);
            if (DoubleClickEditsStepProperties && mFileMgr != null) mFileMgr.GetCommand(CommandKinds.CommandKind_Edit_StepProperties, 0).Execute(true);
        }

        // The step that a drag from the insertion palette carries, when a file's sequence is shown.
        private Step DroppedStep(IDataObject data) => mFileMgr?.Sequence == null ? null : VariablesClipboard.GetObjects(data, mFileMgr.Engine).FirstOrDefault() as Step;

        // Inserts a dropped step at the row under the pointer; below the last row, at the end of the last group.
        private void DropStep(DragEventArgs e)
        {
            Step step = DroppedStep(e.Data);
            if (step == null) return;
            Point point = mList.PointToClient(new Point(e.X, e.Y));
            int row = HitTest(point.X, point.Y);
            StepGroups group;
            int index;
            ItemIndexToStep(row < 0 ? mRows.Count - 1 : row, out group, out index);
            mFileMgr.GetCommand(CommandKinds.InsertStepItem, 0).InsertStep(step, group, Math.Max(index, 0), true);
        }

        private void OnAfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            mList.LabelEdit = false;
            StepGroups group;
            int index;
            if (e.Label == null || mFileMgr == null || !ItemIndexToStep(e.Item, out group, out index))
            {
                e.CancelEdit = true;
                return;
            }
            Step step = mFileMgr.Sequence.GetStep(index, group);
            ApplicationMgr app = mFileMgr.AppMgr;
            if (e.Label == step.Name) return;
            if (app == null || app.BeginEdit(mFileMgr.SequenceFile, EditKinds.kEditKindRenameSequence, step))
            {
                e.CancelEdit = true;
                return;
            }
            UndoItemCreator undo = mFileMgr.Engine.NewUndoItemCreator(EditKinds.kEditKindRenameSequence, mFileMgr.SequenceFile, "");
            undo.BeginEdit(step);
            step.Name = e.Label;
            undo.EndEdit();
            undo.CreateAndPostUndoItem();
            app.EndEdit(mFileMgr.SequenceFile, EditKinds.kEditKindRenameSequence, step, false);
        }
    }

    // A list with columns that shows what a connection puts in it (sequences, call stack frames, threads).
    public class ListBox : UIControlBase
    {
        private readonly ListView mList;
        private bool mSyncing;
        private bool mAutoSize = true;

        public ListBox()
        {
            mList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            mList.SelectedIndexChanged += (s, e) => { if (!mSyncing) ItemIndexChanged?.Invoke(this, EventArgs.Empty); };
            mList.DoubleClick += (s, e) => DblClick?.Invoke(this, EventArgs.Empty);
            mList.ColumnWidthChanged += (s, e) => { if (!mSyncing) ColumnsResized?.Invoke(this, EventArgs.Empty); };
            mList.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) CreateContextMenu?.Invoke(this, new _ListBoxEvents_CreateContextMenuEvent(e.X, e.Y)); };
            mList.AfterLabelEdit += (s, e) => { mList.LabelEdit = false; e.CancelEdit = e.Label == null || LabelEdited == null || !LabelEdited(e.Item, e.Label); };
            Controls.Add(mList);
            Inner = mList;
        }

        // Takes the text typed into a row's edit box (false refuses it).
        internal Func<int, string, bool> LabelEdited;

        // Opens the edit box on the row's first cell.
        internal void EditLabel(int row)
        {
            if (row < 0 || row >= mList.Items.Count) return;
            mList.LabelEdit = true;
            mList.Items[row].BeginEdit();
        }

        public event EventHandler DblClick;
        public event EventHandler ColumnsResized;
        public event _ListBoxEvents_CreateContextMenuEventHandler CreateContextMenu;
        internal event EventHandler ItemIndexChanged;

        public int ItemIndex => mList.SelectedIndices.Count > 0 ? mList.SelectedIndices[0] : -1;

        public bool ShowHeaders
        {
            get => mList.HeaderStyle != ColumnHeaderStyle.None;
            set => mList.HeaderStyle = value ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
        }

        public bool AutoSizeColumns
        {
            get => mAutoSize;
            set
            {
                mAutoSize = value;
                if (value) FitColumns();
            }
        }

        public ListView.ColumnHeaderCollection ColumnSet => mList.Columns;

        internal void SetColumns(string[] names)
        {
            mSyncing = true;
            try
            {
                while (mList.Columns.Count > names.Length) mList.Columns.RemoveAt(mList.Columns.Count - 1);
                for (int i = 0; i < names.Length; i++)
                {
                    if (i < mList.Columns.Count) mList.Columns[i].Text = names[i];
                    else mList.Columns.Add(names[i], 150);
                }
            }
            finally
            {
                mSyncing = false;
            }
        }

        internal void SetRows(IEnumerable rows, int selected)
        {
            mSyncing = true;
            mList.BeginUpdate();
            try
            {
                mList.Items.Clear();
                foreach (object row in rows)
                {
                    mList.Items.Add(row is string[] cells ? new ListViewItem(cells) : new ListViewItem(row.ToString()));
                }
                if (selected >= 0 && selected < mList.Items.Count) mList.Items[selected].Selected = true;
                if (mAutoSize) FitColumns();
            }
            finally
            {
                mList.EndUpdate();
                mSyncing = false;
            }
        }

        internal void SelectRow(int index)
        {
            mSyncing = true;
            try
            {
                for (int i = 0; i < mList.Items.Count; i++) mList.Items[i].Selected = i == index;
            }
            finally
            {
                mSyncing = false;
            }
        }

        private void FitColumns()
        {
            if (mList.Columns.Count > 0) mList.Columns[0].Width = -2;
        }
    }

    // Shows the report text of the connected execution.
    public class ReportView : UIControlBase
    {
        private readonly TextBox mText;
        private Execution mExecution;

        public ReportView()
        {
            mText = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            Controls.Add(mText);
            Inner = mText;
        }

        internal void ShowReport(Execution exec)
        {
            mExecution = exec;
            Refill();
        }

        internal void Refill()
        {
            var mgr = ExecutionViewMgrOf();
            if (mgr != null) mExecution = mgr.Execution;
            mText.Text = mExecution == null ? "" : mExecution.Report.GetText();
        }

        private ExecutionViewMgr ExecutionViewMgrOf()
        {
            ApplicationMgr app = FindApplicationMgr(this);
            if (app == null) return null;
            foreach (ExecutionViewMgr m in app.mExecViewMgrs)
            {
                if (m.Connections.ReportView.Contains(this)) return m;
            }
            return null;
        }
    }

    public class StatusBarPane
    {
        private readonly ToolStripStatusLabel mLabel;
        private int mValue;

        internal StatusBarPane(string name)
        {
            Name = name;
            mLabel = new ToolStripStatusLabel { Name = name, BorderSides = ToolStripStatusLabelBorderSides.Right, AutoSize = true };
        }

        internal ToolStripStatusLabel Label => mLabel;
        public string Name { get; }

        public string Text
        {
            get => mLabel.Text;
            set => mLabel.Text = value;
        }

        public int Value
        {
            get => mValue;
            set
            {
                mValue = Math.Max(0, Math.Min(100, value));
                mLabel.ToolTipText = mValue + "%";
            }
        }

        public bool Visible
        {
            get => mLabel.Visible;
            set => mLabel.Visible = value;
        }
    }

    // The panes of a status bar by name or position; a name not yet known adds a pane.
    public class StatusBarPanes : IEnumerable
    {
        private readonly StatusBar mBar;
        internal readonly List<StatusBarPane> mPanes = new List<StatusBarPane>();

        internal StatusBarPanes(StatusBar bar)
        {
            mBar = bar;
        }

        public int Count => mPanes.Count;
        public StatusBarPane this[int index] => mPanes[index];

        public StatusBarPane this[string name]
        {
            get
            {
                StatusBarPane pane = mPanes.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (pane == null)
                {
                    pane = new StatusBarPane(name);
                    mPanes.Add(pane);
                    mBar.Strip.Items.Add(pane.Label);
                }
                return pane;
            }
        }

        public IEnumerator GetEnumerator() => mPanes.GetEnumerator();
    }

    public class StatusBar : UIControlBase
    {
        public StatusBar()
        {
            Strip = new StatusStrip { Dock = DockStyle.Fill, SizingGrip = false };
            Strip.DoubleClick += (s, e) => DblClick?.Invoke(this, EventArgs.Empty);
            Controls.Add(Strip);
            Inner = Strip;
            Panes = new StatusBarPanes(this);
        }

        internal StatusStrip Strip { get; }
        public StatusBarPanes Panes { get; }
        public event EventHandler DblClick;

        // Shows the named panes, in the order given, and hides the others.
        public void ShowPanes(string names)
        {
            var order = new List<string>();
            foreach (string n in (names ?? "").Split(',')) if (n.Trim().Length > 0) order.Add(n.Trim());
            Strip.SuspendLayout();
            foreach (StatusBarPane pane in Panes.mPanes) pane.Visible = false;
            for (int i = 0; i < order.Count; i++)
            {
                StatusBarPane pane = Panes[order[i]];
                pane.Visible = true;
                Strip.Items.Remove(pane.Label);
                Strip.Items.Insert(i, pane.Label);
            }
            Panes.mPanes.Sort((a, b) => Strip.Items.IndexOf(a.Label).CompareTo(Strip.Items.IndexOf(b.Label)));
            Strip.ResumeLayout();
        }

        public int HitTest(int x, int y)
        {
            Point p = Strip.PointToClient(PointToScreen(new Point(x, y)));
            for (int i = 0; i < Panes.Count; i++)
            {
                StatusBarPane pane = Panes[i];
                if (pane.Visible && pane.Label.Bounds.Contains(p)) return i;
            }
            return -1;
        }
    }

    public class ExpressionEditButton
    {
        private readonly ExpressionEdit mOwner;
        private readonly ToolStripButton mButton;

        internal ExpressionEditButton(ExpressionEdit owner, int kind)
        {
            mOwner = owner;
            Kind = kind;
            mButton = new ToolStripButton("...") { Tag = this };
            mButton.Click += (s, e) => DoClick();
        }

        internal ToolStripButton Button => mButton;
        public int Kind { get; }

        public bool Visible
        {
            get => mButton.Visible;
            set => mButton.Visible = value;
        }

        public void DoClick()
        {
            mOwner.RaiseButtonClick(this);
        }
    }

    public class ExpressionEditButtons : IEnumerable
    {
        private readonly ExpressionEdit mOwner;
        private readonly List<ExpressionEditButton> mButtons = new List<ExpressionEditButton>();

        internal ExpressionEditButtons(ExpressionEdit owner)
        {
            mOwner = owner;
        }

        // Adds a button with the given kind (its id) at an index.
        public ExpressionEditButton Insert(int index, int kind)
        {
            var button = new ExpressionEditButton(mOwner, kind);
            int at = index < 0 || index > mButtons.Count ? mButtons.Count : index;
            mButtons.Insert(at, button);
            mOwner.Strip.Items.Insert(at, button.Button);
            mOwner.Strip.Visible = true;
            return button;
        }

        public ExpressionEditButton GetItem(int indexOrId, SpecifyExpressionEditButton specify)
        {
            if (specify == SpecifyExpressionEditButton.eSE_ButtonByID) return mButtons.Find(b => b.Kind == indexOrId);
            return indexOrId >= 0 && indexOrId < mButtons.Count ? mButtons[indexOrId] : null;
        }

        public IEnumerator GetEnumerator() => mButtons.GetEnumerator();
    }

    // A text box that holds an expression, checks it against its context and carries buttons.
    public class ExpressionEdit : UIControlBase
    {
        private readonly TextBox mBox;
        private string mError = "";

        public ExpressionEdit()
        {
            mBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            mBox.TextChanged += (s, e) => Change?.Invoke(this, EventArgs.Empty);
            mBox.KeyDown += (s, e) => OnKeyDown(e);
            mBox.Leave += (s, e) => { if (ErrorCheck == ErrorCheck.TS_ErrorCheck_OnFocusLost) CheckForErrors(); };
            Strip = new ToolStrip { Dock = DockStyle.Right, GripStyle = ToolStripGripStyle.Hidden, AutoSize = true, Visible = false };
            Controls.Add(mBox);
            Controls.Add(Strip);
            Inner = mBox;
            Buttons = new ExpressionEditButtons(this);
            Height = 20;
        }

        public event EventHandler Change;
        public event _ExpressionEditEvents_ButtonClickEventHandler ButtonClick;

        internal ToolStrip Strip { get; }
        public ExpressionEditButtons Buttons { get; }
        public Engine Engine { get; set; }
        public PropertyObject Context { get; set; }
        public ErrorCheck ErrorCheck { get; set; }
        public TextTypes TextType { get; set; }
        public int RequiredTypes { get; set; }
        public ExpressionEditStyles Style { get; set; }
        internal string ErrorMessage => mError;

        public bool ReadOnly
        {
            get => mBox.ReadOnly;
            set => mBox.ReadOnly = value;
        }

        public override string Text
        {
            get => mBox.Text;
            set => mBox.Text = value ?? "";
        }

        // Checks the text as an expression in the context; the box shows red while it has an error.
        public bool CheckForErrors()
        {
            mError = TextType == TextTypes.expr_general && ErrorCheck != ErrorCheck.NoError ? ExpressionEvaluator.Check(mBox.Text, Context) : "";
            mBox.ForeColor = mError.Length > 0 ? Color.Red : SystemColors.WindowText;
            return mError.Length == 0;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            if (ErrorCheck == ErrorCheck.CheckForErrors || ErrorCheck == ErrorCheck.AsType) CheckForErrors();
            base.OnValidating(e);
        }

        internal void RaiseButtonClick(ExpressionEditButton button)
        {
            ButtonClick?.Invoke(this, new _ExpressionEditEvents_ButtonClickEvent(button));
        }
    }
}
