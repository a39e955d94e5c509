// The editor's parametric sweep support: the sweep parameters of a sweep step (each a variable and its list of values),
// the settings panel that edits them, and the test vectors table that lists the value combinations the step runs, at edit
// time and as each execution reports them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    // Records read from an input (a file or a table): field names and one row of values per record.
    public class ParameterizedInputRecordStream
    {
        /// <summary>
        /// Fixed at construction; its count sets the width of every record added later.
        /// </summary>
        private readonly List<string> mFieldNames;
        private readonly List<string[]> mRecords = new List<string[]>();

        /// <summary>
        /// Null field names give a stream with no fields, whose records are then all empty arrays.
        /// </summary>
        public ParameterizedInputRecordStream(IEnumerable<string> fieldNames)
        {
            mFieldNames = new List<string>(fieldNames ?? new string[0]);
        }

        public IList<string> FieldNames
        {
            get { return mFieldNames.AsReadOnly(); }
        }

        public IList<string[]> Records
        {
            get { return mRecords.AsReadOnly(); }
        }

        /// <summary>
        /// Pads or trims the values to the field count: with fields A, B, C, AddRecord("1") stores
        /// {"1", "", ""}, AddRecord("1", "2", "3", "4") drops "4", and a null array stores three
        /// empty strings.
        /// </summary>
        public void AddRecord(params string[] values)
        {
            string[] record = new string[mFieldNames.Count];
            for (int i = 0; i < record.Length; i++)
                record[i] = values != null && i < values.Length ? values[i] : "";
            mRecords.Add(record);
        }
    }

    // Which rows of the test vectors table a location refers to.
    public class TestVectorsTableLocationsDetail
    {
        /// <summary>
        /// Null becomes an empty array, so SelectedItems is never null.
        /// </summary>
        public TestVectorsTableLocationsDetail(int[] selectedItems)
        {
            SelectedItems = selectedItems ?? new int[0];
        }

        public int[] SelectedItems { get; private set; }
    }

    public class SweepLoopTableMouseDownEventArgs : EventArgs
    {
        public SweepLoopTableMouseDownEventArgs(int executionId, bool clickedOnGrid)
        {
            ExecutionId = executionId;
            ClickedOnGrid = clickedOnGrid;
        }

        // -1 for the edit-time table, else the execution whose table was clicked.
        public int ExecutionId { get; private set; }
        public bool ClickedOnGrid { get; private set; }
    }

    // The sweep parameters of the selected sweep steps: the variable each sets and its comma separated values.
    public class ParametricSweepParametersUserControl : StepArrayEditorControl
    {
        /// <summary>
        /// Name of the property under which a step keeps its sweep parameters array; GetParameters
        /// looks it up by this name.
        /// </summary>
        public const string SweepParametersLookupString = "SweepParameters";

        public ParametricSweepParametersUserControl()
            : base(SweepParametersLookupString, "ADD_SWEEP_PARAMETER_COMMAND", "REMOVE_SWEEP_PARAMETER_COMMAND",
                new FieldColumn("Variable", "VARIABLE_COLUMN", 180, "", true),
                new FieldColumn("Values", "VALUES_COLUMN", 240, "", false))
        {
        }

        // The parameters of a sweep step, or of a record laid out the same way: variable names and their value lists.
        public static List<KeyValuePair<string, string[]>> GetParameters(PropertyObject owner)
        {
            // An owner that is itself an array is read directly; any other owner must have a
            // SweepParameters property. A null owner, or one without that property, gives an empty
            // list.
            List<KeyValuePair<string, string[]>> parameters = new List<KeyValuePair<string, string[]>>();
            if (owner == null)
                return parameters;
            PropertyObject array = owner;
            if (!owner.Type.IsArray)
            {
                if (!owner.Exists(SweepParametersLookupString, 0))
                    return parameters;
                array = owner.GetPropertyObject(SweepParametersLookupString, 0);
            }
            // Element order sets the column order of the table and which parameter varies fastest
            // in Combinations: the last one does.
            for (int i = 0; i < array.GetNumElements(); i++)
            {
                PropertyObject element = array.GetPropertyObjectByOffset(i, 0);
                // A missing Variable or Values field reads as an empty string rather than failing.
                string variable = element.Exists("Variable", 0) ? element.GetValString("Variable", 0) : "";
                string values = element.Exists("Values", 0) ? element.GetValString("Values", 0) : "";
                List<string> list = new List<string>();
                // Values are split on commas, trimmed and blanks dropped: " 1, 2,,3 " gives {"1",
                // "2", "3"}. No quoting is honoured, so a value cannot contain a comma, and an
                // empty Values gives no values at all.
                foreach (string value in values.Split(','))
                    if (value.Trim().Length > 0)
                        list.Add(value.Trim());
                parameters.Add(new KeyValuePair<string, string[]>(variable, list.ToArray()));
            }
            return parameters;
        }
    }

    // The settings tab a sweep step type names (NI_Data.EditPanels): its settings panel.
    public class ParametricSweepEditPanelTabInfo : StepTypeEditPanelTabInfo
    {
        /// <summary>
        /// Each call builds a new panel.
        /// </summary>
        public override StepSettingsPanel CreatePanel()
        {
            return new ParametricSweepSettingsPanel();
        }
    }

    // The settings panel of a sweep step type: its sweep parameters, and the command that shows the step's test vectors.
    public class ParametricSweepSettingsPanel : StepTypeSettingsPanel
    {
        /// <summary>
        /// Initialize and RefreshContents of the panel pass straight through to this control.
        /// </summary>
        private readonly ParametricSweepParametersUserControl mParameters = new ParametricSweepParametersUserControl();
        private readonly Button mShowTestVectorsButton = new Button();

        public ParametricSweepSettingsPanel()
        {
            mParameters.Dock = DockStyle.Fill;
            mShowTestVectorsButton.Text = "Show Test Vectors...";
            mShowTestVectorsButton.Dock = DockStyle.Bottom;
            mShowTestVectorsButton.Click += ShowTestVectorsButton_Click;
            Controls.Add(mParameters);
            // Adding the Fill control first leaves the button later in the collection, so WinForms
            // docks the button to the bottom first and the parameters fill what remains.
            Controls.Add(mShowTestVectorsButton);
        }

        /// <summary>
        /// Uses only the first selected step; RefreshContents enables the button only while exactly
        /// one step is selected, so SelectedSteps[0] exists here.
        /// </summary>
        private void ShowTestVectorsButton_Click(object sender, EventArgs e)
        {
            TSApplication.ShowSweepLoopTestVectorsTable(SelectedSteps[0], null, null, mParameters, null);
        }

        public ParametricSweepParametersUserControl SweepParametersUserControl
        {
            get { return mParameters; }
        }

        protected override void Initialize()
        {
            // The base panel is initialized before the parameters control is given this panel.
            base.Initialize();
            mParameters.Initialize(this);
        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            base.RefreshContents(refreshReason);
            mParameters.RefreshContents(refreshReason);
            mShowTestVectorsButton.Enabled = SelectedSteps.Count == 1;
        }
    }

    // The test vectors of a sweep step: at edit time every combination of the parameters' values (or the records of an
    // input), and for each execution the values it reported, one tab per execution.
    public class SweepLoopTableControl : UserControl
    {
        /// <summary>
        /// Marks the edit-time table, the same -1 that SweepLoopTableMouseDownEventArgs reports for
        /// it.
        /// </summary>
        private const int EditTimeExecutionId = -1;

        private readonly TabControl mTabs = new TabControl();
        private readonly TabPage mEditTimePage = new TabPage();
        private readonly ListView mEditTimeList = CreateList();
        private readonly Button mExportButton = new Button();
        /// <summary>
        /// Maps a tab's text to its execution id. Within this class only
        /// RenameExecutionViewDisplayName changes it, moving an entry; entries are added through
        /// DisplayNameToExecutionId.
        /// </summary>
        private readonly Dictionary<string, int> mDisplayNameToExecutionId = new Dictionary<string, int>();
        private IEditManager mEditManager;
        private ParametricSweepParametersUserControl mParametersControl;
        /// <summary>
        /// Export from an execution tab also needs this flag; the edit-time tab ignores it.
        /// </summary>
        private bool mExportEnabledForExecutionView;

        public SweepLoopTableControl()
        {
            mTabs.Dock = DockStyle.Fill;
            mEditTimePage.Text = "Edit Time";
            mEditTimePage.Controls.Add(mEditTimeList);
            // Clicks on the edit-time list always report execution id -1.
            mEditTimeList.MouseDown += (s, e) => OnListMouseDown(mEditTimeList, EditTimeExecutionId, e);
            mTabs.TabPages.Add(mEditTimePage);
            // Switching tabs re-evaluates the export button, since the rule differs between the
            // edit-time and execution tabs.
            mTabs.SelectedIndexChanged += (s, e) => UpdateExportButton();
            mExportButton.Text = "Export to CSV...";
            mExportButton.Dock = DockStyle.Bottom;
            mExportButton.Click += (s, e) => ExportSelectedTableToCsv();
            Controls.Add(mTabs);
            // Same docking order as the settings panel: the tabs fill, the button sits at the
            // bottom.
            Controls.Add(mExportButton);
        }

        private static ListView CreateList()
        {
            return new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, HideSelection = false };
        }

        public event EventHandler<SweepLoopTableMouseDownEventArgs> TableMouseDown;

        public Step SweepLoopStep { get; set; }

        public Dictionary<string, int> DisplayNameToExecutionId
        {
            get { return mDisplayNameToExecutionId; }
        }

        // The display name of the execution whose table is shown, or "" for the edit-time table.
        public string SelectedExecutionDisplayName
        {
            // An execution tab's text is its display name, the same key used in
            // DisplayNameToExecutionId.
            get { return mTabs.SelectedTab != null && mTabs.SelectedTab != mEditTimePage ? mTabs.SelectedTab.Text : ""; }
        }

        public bool StateOfExportToCSVButtonExecutionView
        {
            set
            {
                mExportEnabledForExecutionView = value;
                UpdateExportButton();
            }
        }

        public void Initialize(ITSApplication application, IEditManager editManager, ParametricSweepParametersUserControl parametersControl)
        {
            UpdateEditingInformationIfNeeded(editManager, parametersControl);
        }

        // Follows the document's edit manager and the parameters control of the settings panel shown now.
        public void UpdateEditingInformationIfNeeded(IEditManager editManager, ParametricSweepParametersUserControl parametersControl)
        {
            // A null edit manager keeps the previous one, so it is never cleared; the parameters
            // control, by contrast, is replaced even by null.
            if (editManager != null)
                mEditManager = editManager;
            // The old control is unhooked before the new one is hooked, so the handler is never
            // attached twice and a control no longer shown stops rebuilding this table.
            if (parametersControl != mParametersControl)
            {
                if (mParametersControl != null)
                    mParametersControl.ElementsChanged -= ParametersControl_ElementsChanged;
                mParametersControl = parametersControl;
                if (mParametersControl != null)
                    mParametersControl.ElementsChanged += ParametersControl_ElementsChanged;
            }
        }

        // The parameters control belongs to a settings panel that outlives the table: the table lets go of it.
        protected override void Dispose(bool disposing)
        {
            // Passing nulls unhooks ElementsChanged from the parameters control; the edit manager
            // stays, since null does not clear it.
            if (disposing)
                UpdateEditingInformationIfNeeded(null, null);
            base.Dispose(disposing);
        }

        private void ParametersControl_ElementsChanged(object sender, EventArgs e)
        {
            // Any change to the parameters rebuilds from the step itself, dropping rows from an
            // input stream and any selection.
            StartGeneratingEditTimeData(null, null, null);
        }

        public void OnFinishingAddingDynamicPane()
        {
            mTabs.SelectedTab = mEditTimePage;
            StartGeneratingEditTimeData(null, null, null);
        }

        // The table follows whether the step still exists and may be edited.
        public void UpdateTableState()
        {
            // The edit-time list is enabled only when a step is set and there is either no edit
            // manager or it is not read-only.
            mEditTimeList.Enabled = SweepLoopStep != null && (mEditManager == null || !mEditManager.ReadOnly);
            if (SweepLoopStep == null)
                mEditTimeList.Items.Clear();
            else
                StartGeneratingEditTimeData(null, null, null);
            UpdateExportButton();
        }

        public void RefreshTableForUndoRedo()
        {
            StartGeneratingEditTimeData(null, null, null);
        }

        // Shows an execution's table, or (false) the edit-time table.
        public void DisplayTestVectorTable(bool shouldDisplayExecutionViewTab, string executionName)
        {
            // An unknown execution name leaves the current tab selected.
            if (shouldDisplayExecutionViewTab)
            {
                TabPage page = FindExecutionPage(executionName);
                if (page != null)
                    mTabs.SelectedTab = page;
            }
            else
                mTabs.SelectedTab = mEditTimePage;
            UpdateExportButton();
        }

        // Lists the value combinations: of the input's records when given (only the selected ones when asked), else of the
        // record's or the step's sweep parameters.
        public void StartGeneratingEditTimeData(PropertyObject record, ParameterizedInputRecordStream inputStream, int[] selectItems)
        {
            // BeginUpdate and EndUpdate are paired in try/finally so the list repaints once and is
            // not left frozen if reading the parameters throws.
            mEditTimeList.BeginUpdate();
            try
            {
                mEditTimeList.Items.Clear();
                mEditTimeList.Columns.Clear();
                // Column 0 holds the row number, starting at 1; data columns follow from index 1.
                mEditTimeList.Columns.Add("#", 40);
                if (inputStream != null)
                {
                    foreach (string field in inputStream.FieldNames)
                        mEditTimeList.Columns.Add(field, 100);
                    for (int i = 0; i < inputStream.Records.Count; i++)
                        AddRow(mEditTimeList, i + 1, inputStream.Records[i]);
                }
                else
                {
                    // A given record takes precedence over the step; with neither,
                    // GetParameters(null) gives an empty list and only the "#" column remains.
                    List<KeyValuePair<string, string[]>> parameters = ParametricSweepParametersUserControl.GetParameters(record ?? (SweepLoopStep != null ? SweepLoopStep.AsPropertyObject() : null));
                    foreach (KeyValuePair<string, string[]> parameter in parameters)
                        mEditTimeList.Columns.Add(parameter.Key, 100);
                    int row = 0;
                    foreach (string[] vector in Combinations(parameters))
                        AddRow(mEditTimeList, ++row, vector);
                }
                // Indexes are zero-based rows of whichever source filled the list; out-of-range
                // indexes are skipped.
                if (selectItems != null)
                    foreach (int index in selectItems)
                        if (index >= 0 && index < mEditTimeList.Items.Count)
                            mEditTimeList.Items[index].Selected = true;
            }
            finally
            {
                mEditTimeList.EndUpdate();
            }
            UpdateExportButton();
        }

        /// <summary>
        /// Yields the Cartesian product of the value lists like an odometer, the last parameter
        /// turning fastest: A = {1, 2} and B = {x, y, z} give 1x, 1y, 1z, 2x, 2y, 2z, six rows.
        /// </summary>
        private static IEnumerable<string[]> Combinations(List<KeyValuePair<string, string[]>> parameters)
        {
            // No parameters, or any parameter with no values, gives no vectors, since a product
            // with an empty set is empty.
            if (parameters.Count == 0)
                yield break;
            int[] positions = new int[parameters.Count];
            foreach (KeyValuePair<string, string[]> parameter in parameters)
                if (parameter.Value.Length == 0)
                    yield break;
            while (true)
            {
                // A fresh array per vector, so a caller holding earlier vectors does not see them
                // change.
                string[] vector = new string[parameters.Count];
                for (int i = 0; i < vector.Length; i++)
                    vector[i] = parameters[i].Value[positions[i]];
                yield return vector;
                // Advances from the last position, resetting each that wraps: with B of length 3,
                // positions {0, 2} become {0, 3}, B resets to 0 and A steps to give {1, 0}. When A
                // wraps too, p reaches -1 and the enumeration ends.
                int p = parameters.Count - 1;
                while (p >= 0 && ++positions[p] == parameters[p].Value.Length)
                    positions[p--] = 0;
                if (p < 0)
                    yield break;
            }
        }

        private static void AddRow(ListView list, int number, IList<string> values)
        {
            // The row number is formatted in the current culture, and becomes the item's own text,
            // the first cell.
            ListViewItem item = new ListViewItem(number.ToString(CultureInfo.CurrentCulture));
            foreach (string value in values)
                item.SubItems.Add(value ?? "");
            list.Items.Add(item);
        }

        /// <summary>
        /// A name already shown is ignored, so repeated calls add one tab.
        /// </summary>
        public void AddExecutionView(string executionName, double numberOfIterations)
        {
            if (FindExecutionPage(executionName) != null)
                return;
            TabPage page = new TabPage(executionName);
            ListView list = CreateList();
            list.Columns.Add("#", 40);
            // Copies the edit-time columns except "#" as they are now; later edit-time changes do
            // not reach tabs already added.
            foreach (ColumnHeader header in mEditTimeList.Columns)
                if (header.Index > 0)
                    list.Columns.Add(header.Text, header.Width);
            page.Tag = numberOfIterations;
            page.Controls.Add(list);
            list.MouseDown += (s, e) =>
            {
                int id;
                // The id is looked up at click time by the tab's current text, so a rename is
                // followed; a name with no entry reports -1 like the edit-time table.
                OnListMouseDown(list, mDisplayNameToExecutionId.TryGetValue(page.Text, out id) ? id : EditTimeExecutionId, e);
            };
            mTabs.TabPages.Add(page);
        }

        public void RemoveExecutionView(string executionName)
        {
            TabPage page = FindExecutionPage(executionName);
            if (page != null)
            {
                mTabs.TabPages.Remove(page);
                // Removing a page from TabPages does not dispose it, so it is disposed here
                // together with its list.
                page.Dispose();
            }
            UpdateExportButton();
        }

        public void RenameExecutionViewDisplayName(string oldName, string newName)
        {
            TabPage page = FindExecutionPage(oldName);
            if (page == null)
                return;
            // The tab text and the dictionary key move together, keeping the id; an entry already
            // under newName is overwritten.
            page.Text = newName;
            int id;
            if (mDisplayNameToExecutionId.TryGetValue(oldName, out id))
            {
                mDisplayNameToExecutionId.Remove(oldName);
                mDisplayNameToExecutionId[newName] = id;
            }
        }

        // One iteration of an execution: the values its parameters had.
        public void AddExecutionParameterValuesForSweep(string displayName, List<string> parameterValues)
        {
            TabPage page = FindExecutionPage(displayName);
            // The execution list is the page's first control, as AddExecutionView placed it.
            ListView list = page != null && page.Controls.Count > 0 ? page.Controls[0] as ListView : null;
            if (list == null)
                return;
            // Adds blank-headed columns until there is one per value plus "#": three values on a
            // tab with two parameter columns add one column.
            while (list.Columns.Count < (parameterValues != null ? parameterValues.Count : 0) + 1)
                list.Columns.Add("", 100);
            AddRow(list, list.Items.Count + 1, parameterValues ?? new List<string>());
            // Scrolls so the newest iteration stays in view.
            list.EnsureVisible(list.Items.Count - 1);
        }

        private TabPage FindExecutionPage(string executionName)
        {
            foreach (TabPage page in mTabs.TabPages)
                if (page != mEditTimePage && string.Equals(page.Text, executionName, StringComparison.Ordinal))
                    return page;
            return null;
        }

        private void OnListMouseDown(ListView list, int executionId, MouseEventArgs e)
        {
            // ClickedOnGrid is true only when the click hit a row.
            bool onGrid = list.HitTest(e.Location).Item != null;
            if (TableMouseDown != null)
                TableMouseDown(this, new SweepLoopTableMouseDownEventArgs(executionId, onGrid));
        }

        private void UpdateExportButton()
        {
            bool executionView = mTabs.SelectedTab != null && mTabs.SelectedTab != mEditTimePage;
            ListView list = SelectedList;
            // Enabled only when the shown list has rows; on an execution tab the flag set through
            // StateOfExportToCSVButtonExecutionView must also be true.
            mExportButton.Enabled = list != null && list.Items.Count > 0 && (!executionView || mExportEnabledForExecutionView);
        }

        private ListView SelectedList
        {
            // Relies on each tab's list being its first control.
            get { return mTabs.SelectedTab != null && mTabs.SelectedTab.Controls.Count > 0 ? mTabs.SelectedTab.Controls[0] as ListView : null; }
        }

        // Writes the shown table as comma separated values.
        private void ExportSelectedTableToCsv()
        {
            ListView list = SelectedList;
            if (list == null)
                return;
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*", DefaultExt = "csv" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // Overwrites any existing file; Encoding.UTF8 writes a byte order mark at the
                // start.
                File.WriteAllText(dialog.FileName, ToCsv(list), Encoding.UTF8);
            }
        }

        /// <summary>
        /// A header line from the column texts, then one line per item; SubItems begin with the
        /// item's own text, so the row number is the first cell. Each line ends with
        /// Environment.NewLine.
        /// </summary>
        internal static string ToCsv(ListView list)
        {
            StringBuilder text = new StringBuilder();
            List<string> cells = new List<string>();
            foreach (ColumnHeader header in list.Columns)
                cells.Add(CsvCell(header.Text));
            text.AppendLine(string.Join(",", cells.ToArray()));
            foreach (ListViewItem item in list.Items)
            {
                cells.Clear();
                foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
                    cells.Add(CsvCell(sub.Text));
                text.AppendLine(string.Join(",", cells.ToArray()));
            }
            return text.ToString();
        }

        private static string CsvCell(string value)
        {
            value = value ?? "";
            // A cell with a comma, quote or line break is quoted with inner quotes doubled: a,"b"
            // becomes "a,""b""". Other cells are written unchanged.
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
