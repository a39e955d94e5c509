/*
 * Runs find operations for the sequence editor and shows their matches in a virtual list, together
 * with a warnings box, a highlighted view of the selected match and replace controls.
 * StartSearchingForFind and StartSearchingForFindInFiles both call ReInitForNewSearch, which
 * cancels any running search, resets state and reloads the find settings from the configuration
 * file; they then give the converted option bits to the engine and enable a 500 ms timer. Each
 * timer tick copies newly reported matches into m_sortMap, which maps list rows to match indices
 * and is read by the list callbacks, copying, sorting, goto and replace. Replace edits are grouped
 * into one undo entry per document, and those entries only touch this pane while its ChangeCount
 * still equals the value it had when the replace was made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using Microsoft.Samples.VirtualListView;
using Infragistics.Win.UltraWinStatusBar;
using System.Collections;

namespace SeqEdit
{
	public partial class FindResultsPaneCtrl : MainFormDockedCtrlBase, IEditSupport, IHelpSupport
	{
		#region Locals
		public static FindResultsPaneCtrl LastActiveFindResultsPaneCtrl;

		/// <summary>
		/// Set by the Stop button and cleared by ReInitForNewSearch; when the search completes it
		/// picks the cancelled or completed status image and text, and through UpdateDimming it
		/// keeps Stop disabled.
		/// </summary>
		private bool m_cancelled;
		private bool m_searchStopped = true; // When we are not searching for something, searchStopped is true!
		/// <summary>
		/// Passed to SearchMatch.GetPropertyPath for the location column, tooltips, sort text and
		/// warnings; changing it through ShowNamesForIndices only repaints the list.
		/// </summary>
		private bool m_showNamesForIndicies = true;
		/// <summary>
		/// Start location handed to PropertyObject.Search for view-limited searches, such as
		/// FileGlobalDefaults; it is also shown in the search info text when not empty.
		/// </summary>
		private string m_startingLocForPropObjSearch = "";
		/// <summary>
		/// Number of engine matches already added to m_sortMap and the list; the timer compares it
		/// with SearchResults.NumMatches to find the new ones.
		/// </summary>
		private int m_numMatchesReported;
		/// <summary>
		/// Number of engine warnings already appended to the warnings box, used the same way as the
		/// match count.
		/// </summary>
		private int m_numWarningsReported;
		/// <summary>
		/// Engine results of the current search; null after ReInitForNewSearch until a new search
		/// object is assigned, and UpdateDimming enables the replace controls only while it is set.
		/// </summary>
		private SearchResults m_searchResultsPtr;

		/// <summary>
		/// Width of the matched-text box and of the whole text panel, recorded the last time the
		/// user left the vertical splitter open; -1 until then, and the resize handler only
		/// rescales once both are valid.
		/// </summary>
		private int mOrigLeftSplitViewWidth = -1;
		private int mOrigTotalSplitViewsWidth = -1;
		/// <summary>
		/// False only while MoveSplitterProgrammatically sets a width, so OnUserMovedVertSplitter
		/// ignores that change.
		/// </summary>
		private bool mHandleSplitterMove = true;

		/// <summary>
		/// True while the warnings box is collapsed to the right edge; it starts closed so the
		/// first search info or warning opens it to half width.
		/// </summary>
		private bool mTextBoxSplitterClosed = true;

		// data for keeping track of column sorting
		private int m_lastSortColumn = -1;
		/// <summary>
		/// Together with m_lastSortColumn, where -1 means unsorted, drives the three-click sort
		/// cycle in mResultsListView_ColumnClick.
		/// </summary>
		private bool m_lastSortAscending = false;
		/// <summary>
		/// Row-to-match map: entry i is the SearchResults match index shown in list row i. It is
		/// the identity order while unsorted and is permuted in place by SortLVItems, so row
		/// lookups go through it before calling GetMatch.
		/// </summary>
		private ArrayList m_sortMap = new ArrayList();
		
		// data used for kicking off searches
		private string m_dlgSearchString;
		/// <summary>
		/// Raw find-dialog bits and strings copied from the configuration file by
		/// GetSettingsFromDialog; m_searchOptions, m_filterOptions and m_elementsToSearch below
		/// hold the same choices converted to engine bits.
		/// </summary>
		private uint m_dlgSearchOptions;
		private uint m_dlgFilterOptions;
		private string m_dlgAdapterFilter = "";
		private string m_dlgFindUnderDirectory = "";
		private string[] m_dlgFilesOnDisk;
		private string m_dlgLimitToNamedProps = "";
		private string m_dlgLimitToPropsOfNamedTypes = "";
		/// <summary>
		/// Engine bits derived from the dialog bits; CreateFindInFilesSearch may add the types
		/// filter bit to m_filterOptions before starting its search.
		/// </summary>
		private uint m_searchOptions;
		private uint m_filterOptions;
		private uint m_elementsToSearch;

		// document the current search is associated with
		private int mChangeCount;
		/// <summary>
		/// Document a search is tied to; only execution searches set it, otherwise
		/// GetFileDocForMatch resolves each match's document from its file path or file id.
		/// </summary>
		private DocumentBase mAssociatedDoc;
		/// <summary>
		/// Set for type palette searches made with the all-types file holder selected, so going to
		/// a match reselects that holder.
		/// </summary>
		private bool mIsAllTypesFileHolderSearch;
		/// <summary>
		/// Kind of the current search; it decides whether the file column is shown and filled,
		/// whether engine status messages are shown and how rows are copied.
		/// </summary>
		private FindResultsTypes mFindResultsType = FindResultsTypes.FindResultsType_Undefined;

		// for performance we cache the status images so we don't need to read them from disk every time
		private Dictionary<string, Image> mFindStatusImages = new Dictionary<string, Image>();

		// controls
		private System.Windows.Forms.Timer mGetResultsTimer;
		/// <summary>
		/// Hidden auto-sizing label used only to measure text widths for the element column.
		/// </summary>
		private Label mLabelForTextSize;
		private RichTextBox mMatchedTextCtrl;
		private Button mStopButton;
		/// <summary>
		/// Virtual list: rows are not stored in it; text, color and images are requested per cell
		/// through the Query callbacks.
		/// </summary>
		private VirtualListView mResultsListView;
		private AddCustomBorderContainer mResultsListViewWithCustomBorderContainer;
		private Panel mTextBoxesPanel;
		private Splitter mTextBoxSplitter;
		private RichTextBox mWarningsTextCtrl;
		private Panel mResultsListSplitterPanel;
		private Splitter mResultsListSplitter;
		private TextBox mReplaceTextCtrl;
		private Label mReplaceWithLabel;
		private Button mReplaceTextBtn;
		private Button mReplaceValueBtn;
		private CheckBox mApplyToTypeInstCheckbox;
		private UltraStatusBar mStatusBar;
		private ImageList mHeaderCtrlImageList;
		private TSToolTip mResultsListToolTip;
		private ImageList mResultsViewImageList;
		private Button mSkipToNextBtn;
		private PictureBox mFindStatusPicture;
		private System.ComponentModel.IContainer components;

		// search-for options stored by the find dialog
		// The dialogs and the configuration store match case as 0x1 and whole word as 0x2.
		private const uint mcSearchForOption_MatchCase = 0x1;
		/// <summary>
		/// The dialog bits differ from the engine option bits further down;
		/// ConvertSearchForOptionsToTSSearchOptions translates them, and match case and whole word
		/// swap positions in the process.
		/// </summary>
		private const uint mcSearchForOption_WholeWordsOnly = 0x2;
		private const uint mcSearchForOption_UseRegularExpressions = 0x4;
		private const uint mcSearchForOption_SelectedDocument = 0x8;
		private const uint mcSearchForOption_AllOpenSequences = 0x10;
		private const uint mcSearchForOption_AllSequencesUnderDirectory = 0x20;
		private const uint mcSearchForOption_SpecificSequences = 0x40;
		private const uint mcSearchForOption_AllSequencesInWorkspace = 0x80;
		private const uint mcSearchForOption_LimitToParent = 0x200;

		// filter options stored by the find dialog
		private const uint mcFilterOption_Values = 0x1;
		/// <summary>
		/// Dialog filter bits; the string, number and variant bits take effect only with
		/// LimitToDataTypes, and the stepwise, type and object bits only with CustomData.
		/// </summary>
		private const uint mcFilterOption_StringValues = 0x2;
		private const uint mcFilterOption_NumericValues = 0x4;
		private const uint mcFilterOption_BooleanValues = 0x8;
		private const uint mcFilterOption_Names = 0x10;
		private const uint mcFilterOption_Comments = 0x20;
		private const uint mcFilterOption_LimitToDataTypes = 0x40;
		private const uint mcFilterOption_String = 0x80;
		private const uint mcFilterOption_Number = 0x100;
		private const uint mcFilterOption_Variant = 0x200;
		private const uint mcFilterOption_DisplayDefaultSettings = 0x400;
		private const uint mcFilterOption_MainSequence = 0x800;
		private const uint mcFilterOption_CallerCalleeSettings = 0x1000;
		private const uint mcFilterOption_Variables = 0x2000;
		private const uint mcFilterOption_CustomData = 0x4000;
		private const uint mcFilterOption_Stepwise = 0x8000;
		private const uint mcFilterOption_Type = 0x10000;
		private const uint mcFilterOption_Object = 0x20000;
		private const uint mcFilterOption_LimitToNamedProps = 0x40000;
		private const uint mcFilterOption_LimitToNamedTypes = 0x80000;
		private const uint mcFilterOption_StepSettings = 0x100000;
		private const uint mcFilterOption_SearchInMostSpecificOpenDocument = 0x200000;
		private const uint mcFilterOption_AdditionalElements = 0x400000;
		private const uint mcFilterOption_TypeNames = 0x800000;

		// engine search options
		private const uint mcTSSearchOption_WholeWord = 0x1;
		private const uint mcTSSearchOption_MatchCase = 0x2;
		private const uint mcTSSearchOption_RegularExpression = 0x4;
		private const uint mcTSSearchOption_LimitToParent = 0x8;

		// engine search filter options
		private const uint mcTSSearchFilter_String = 0x1;
		private const uint mcTSSearchFilter_Number = 0x2;
		private const uint mcTSSearchFilter_Variant = 0x4;
		private const uint mcTSSearchFilter_DisplayDefaultSettings = 0x8;
		private const uint mcTSSearchFilter_MainSequence = 0x10;
		private const uint mcTSSearchFilter_CallerCalleeSettings = 0x20;
		private const uint mcTSSearchFilter_Variables = 0x40;
		private const uint mcTSSearchFilter_Stepwise = 0x80;
		private const uint mcTSSearchFilter_Type = 0x100;
		private const uint mcTSSearchFilter_Object = 0x200;
		private const uint mcTSSearchFilter_StepSettings = 0x400;
		/// <summary>
		/// All engine filter bits fit in the low 24 bits; the types bit lies above that mask and is
		/// added separately where type definitions must be searched.
		/// </summary>
		private const uint mcTSSearchFilter_All = 0xFFFFFF;
		private const uint mcTSSearchFilter_Types = 0x1000000;

		// engine search elements
		private const int mcSearchElement_Name = 0x1;
		private const int mcSearchElement_Comment = 0x2;
		private const int mcSearchElement_StringValue = 0x4;
		private const int mcSearchElement_NumericValue = 0x8;
		private const int mcSearchElement_BooleanValue = 0x10;
		private const int mcSearchElement_Additional = 0x20;
		private const int mcSearchElement_TypeName = 0x40;
		private const int mcSearchElement_Enumerators = 0x80;
		/// <summary>
		/// Union of the three value bits, used to tell value matches from name, comment and other
		/// matches.
		/// </summary>
		private const int mcSearchElement_AnyValue = mcSearchElement_StringValue | mcSearchElement_NumericValue | mcSearchElement_BooleanValue;

		// error codes
		private const int mcErr_NotFound = -17201;
		private const int mcErr_InvalidCall = -17309;
		private const int mcErr_InvalidName = -17319;
		private const int mcErr_OperationFailed = -17500;

		/// <summary>
		/// Win32 list view extended style that lets sub-items show images; set in
		/// FindResultsPaneCtrl_Load so column 2 can show type icons.
		/// </summary>
		private const int LVS_EX_SUBITEMIMAGES = 0x00000002;
		#endregion

		#region Constructor/Destructor
		public FindResultsPaneCtrl()
		{
			InitializeComponent();

			// The list raises its own context-menu event with the click position, which is
			// forwarded to the main menu manager.
			mResultsListView.ShowContextMenu += new MouseEventHandler(mResultsListView_ShowContextMenu);

			MiscUtil.MakeRichTextBoxReadOnly(mMatchedTextCtrl, true);
			MiscUtil.MakeRichTextBoxReadOnly(mWarningsTextCtrl, true);

			// Setup up the list view control to show tool tips when we hover over list items
			mResultsListToolTip = new TSToolTip(mResultsListView, this.components, mResultsListToolTip_QueryHasToolTip);
			mResultsListToolTip.HorizTextPadding = mResultsListToolTip.HorizTextPadding + 1;  // +1 to include the listview border width (1 is the border width because listview is SINGLE border)

			// Images are loaded only at run time; the order they are added fixes the indices used
			// later: result images 0 step type, 1 custom type and 2 standard type for
			// mResultsListView_QueryItemImage, header images 0 down arrow and 1 up arrow for the
			// sort indicator.
			if (!DesignMode)
			{
				mResultsViewImageList.Images.Add(TSImages.ImageList.Images["ni_steptype.ico"]);
				mResultsViewImageList.Images.Add(TSImages.ImageList.Images["ni_CustomType.ico"]);
				mResultsViewImageList.Images.Add(TSImages.ImageList.Images["ni_stdtype.ico"]);
				mHeaderCtrlImageList.Images.Add(TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_sort_arrow_down.ico"]);
				mHeaderCtrlImageList.Images.Add(TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_sort_arrow_up.ico"]);

				string tsAppPath = MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.TestStandPath_TestStandApp);

				// Status images are read from disk once and kept for the control's lifetime;
				// Dispose releases them.
				mFindStatusImages.Add("FindCanceled.gif", Image.FromFile(System.IO.Path.Combine(tsAppPath, "Bin", "FindCanceled.gif")));
				mFindStatusImages.Add("FindComplete.gif", Image.FromFile(System.IO.Path.Combine(tsAppPath, "Bin", "FindComplete.gif")));
				mFindStatusImages.Add("FindSearching.gif", Image.FromFile(System.IO.Path.Combine(tsAppPath, "Bin", "FindSearching.gif")));
			}

			// Modify the header control on the list view
			mResultsListView.SetColumnHeaderImageList(mHeaderCtrlImageList.Handle);
			
			// Set UI strings
			mStopButton.Text = MainForm.RString("FIND_DIALOG", "CANCEL_SEARCH_BTN");
			mReplaceWithLabel.Text = MainForm.RString("FIND_DIALOG", "REPLACE_WITH_LBL");
			mReplaceTextBtn.Text = MainForm.RString("FIND_DIALOG", "REPLACE_SELECTED_ITEMS_BTN");
			mSkipToNextBtn.Text = MainForm.RString("FIND_DIALOG", "SKIP_TO_NEXT_BTN");
			mReplaceValueBtn.Text = MainForm.RString("FIND_DIALOG", "REPLACE_VALUES_BTN");
			mApplyToTypeInstCheckbox.Text = MainForm.RString("FIND_DIALOG", "APPLY_REPLACE_IN_TYPE_TO_INSTANCES_LBL");
			
			// No search exists yet, so this disables Stop and every replace control.
			UpdateDimming();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The picture box is detached from its image before the cached images are
				// disposed, so it never holds a disposed image.
				mFindStatusPicture.Image = null;
				foreach (Image statusImage in mFindStatusImages.Values)
					statusImage.Dispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and lays out the child controls and wires their events. The results timer polls
		/// every 500 ms, and the status bar panels get the keys "status", "selection" and "num
		/// matches", which the rest of the class uses to reach them.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			UltraStatusPanel statusPanel = new UltraStatusPanel();
			UltraStatusPanel selectionPanel = new UltraStatusPanel();
			UltraStatusPanel numMatchesPanel = new UltraStatusPanel();
			this.mGetResultsTimer = new System.Windows.Forms.Timer(this.components);
			this.mLabelForTextSize = new Label();
			this.mMatchedTextCtrl = new RichTextBox();
			this.mStopButton = new Button();
			this.mResultsListView = new VirtualListView();
			this.mResultsListViewWithCustomBorderContainer = new AddCustomBorderContainer();
			this.mResultsViewImageList = new ImageList(this.components);
			this.mWarningsTextCtrl = new RichTextBox();
			this.mTextBoxesPanel = new Panel();
			this.mTextBoxSplitter = new Splitter();
			this.mResultsListSplitterPanel = new Panel();
			this.mResultsListSplitter = new Splitter();
			this.mReplaceTextCtrl = new TextBox();
			this.mReplaceWithLabel = new Label();
			this.mReplaceTextBtn = new Button();
			this.mReplaceValueBtn = new Button();
			this.mApplyToTypeInstCheckbox = new CheckBox();
			this.mStatusBar = new UltraStatusBar();
			this.mHeaderCtrlImageList = new ImageList(this.components);
			this.mSkipToNextBtn = new Button();
			this.mFindStatusPicture = new PictureBox();
			this.mTextBoxesPanel.SuspendLayout();
			this.mResultsListSplitterPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mFindStatusPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// mGetResultsTimer
			// 
			this.mGetResultsTimer.Interval = 500;
			this.mGetResultsTimer.Tick += new EventHandler(this.mGetResultsTimer_Tick);
			// 
			// mLabelForTextSize
			// 
			this.mLabelForTextSize.AutoSize = true;
			this.mLabelForTextSize.Location = new Point(48, 200);
			this.mLabelForTextSize.Name = "mLabelForTextSize";
			this.mLabelForTextSize.Size = new Size(89, 13);
			this.mLabelForTextSize.TabIndex = 7;
			this.mLabelForTextSize.Text = "LabelForTextSize";
			this.mLabelForTextSize.Visible = false;
			// 
			// mMatchedTextCtrl
			// 
			this.mMatchedTextCtrl.BackColor = SystemColors.Window;
			this.mMatchedTextCtrl.DetectUrls = false;
			this.mMatchedTextCtrl.Dock = DockStyle.Left;
			this.mMatchedTextCtrl.HideSelection = false;
			this.mMatchedTextCtrl.Location = new Point(0, 0);
			this.mMatchedTextCtrl.Name = "mMatchedTextCtrl";
			this.mMatchedTextCtrl.ScrollBars = RichTextBoxScrollBars.Vertical;
			this.mMatchedTextCtrl.Size = new Size(304, 48);
			this.mMatchedTextCtrl.TabIndex = 0;
			this.mMatchedTextCtrl.Text = "";
			// 
			// mStopButton
			// 
			this.mStopButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.mStopButton.FlatStyle = FlatStyle.System;
			this.mStopButton.Location = new Point(8, 184);
			this.mStopButton.Name = "mStopButton";
			this.mStopButton.Size = new Size(75, 23);
			this.mStopButton.TabIndex = 2;
			this.mStopButton.Text = "STOP";
			this.mStopButton.Click += new EventHandler(this.mStopButton_Click);
			// 
			// mResultsListView
			// 
			this.mResultsListView.FullRowSelect = true;
			this.mResultsListView.HideSelection = false;
			this.mResultsListView.ItemCount = 0;
			this.mResultsListView.Location = new Point(0, 0);
			this.mResultsListView.Name = "mResultsListView";
			this.mResultsListView.SmallImageList = this.mResultsViewImageList;
			this.mResultsListView.TabIndex = 0;
			this.mResultsListView.UseCompatibleStateImageBehavior = false;
			this.mResultsListView.View = View.Details;
			this.mResultsListView.OwnerDataStateChanged += new OwnerDataStateChangedHandler(this.mResultsListView_OwnerDataStateChanged);
			this.mResultsListView.QueryItemText += new QueryItemTextHandler(this.mResultsListView_QueryItemText);
			this.mResultsListView.QueryItemImage += new QueryItemImageHandler(this.mResultsListView_QueryItemImage);
			this.mResultsListView.QueryItemTextColor += new QueryItemTextColorHandler(this.mResultsListView_QueryItemTextColor);
			this.mResultsListView.ColumnClick += new ColumnClickEventHandler(this.mResultsListView_ColumnClick);
			this.mResultsListView.SelectedIndexChanged += new EventHandler(this.mResultsListView_SelectedIndexChanged);
			this.mResultsListView.DoubleClick += new EventHandler(this.mResultsListView_DoubleClick);
			this.mResultsListView.KeyDown += new KeyEventHandler(this.mResultsListView_KeyDown);
			// 
			// mResultsListViewWithCustomBorderContainer
			// 
			this.mResultsListViewWithCustomBorderContainer.Dock = DockStyle.Fill;
			this.mResultsListViewWithCustomBorderContainer.Location = new Point(0, 0);
			this.mResultsListViewWithCustomBorderContainer.Name = "mResultsListViewWithCustomBorderContainer";
			this.mResultsListViewWithCustomBorderContainer.Size = new Size(752, 132);
			this.mResultsListViewWithCustomBorderContainer.TabIndex = 0;
			this.mResultsListViewWithCustomBorderContainer.ChildControl = this.mResultsListView;
			// 
			// mResultsViewImageList
			// 
			this.mResultsViewImageList.ColorDepth = ColorDepth.Depth32Bit;
			this.mResultsViewImageList.ImageSize = new Size(16, 16);
			this.mResultsViewImageList.TransparentColor = Color.Transparent;
			// 
			// mWarningsTextCtrl
			// 
			this.mWarningsTextCtrl.BackColor = SystemColors.Window;
			this.mWarningsTextCtrl.DetectUrls = false;
			this.mWarningsTextCtrl.Dock = DockStyle.Fill;
			this.mWarningsTextCtrl.HideSelection = false;
			this.mWarningsTextCtrl.Location = new Point(304, 0);
			this.mWarningsTextCtrl.Name = "mWarningsTextCtrl";
			this.mWarningsTextCtrl.ScrollBars = RichTextBoxScrollBars.Vertical;
			this.mWarningsTextCtrl.Size = new Size(448, 48);
			this.mWarningsTextCtrl.TabIndex = 2;
			this.mWarningsTextCtrl.Text = "";
			// 
			// mTextBoxesPanel
			// 
			this.mTextBoxesPanel.Controls.Add(this.mTextBoxSplitter);
			this.mTextBoxesPanel.Controls.Add(this.mWarningsTextCtrl);
			this.mTextBoxesPanel.Controls.Add(this.mMatchedTextCtrl);
			this.mTextBoxesPanel.Dock = DockStyle.Bottom;
			this.mTextBoxesPanel.Location = new Point(0, 132);
			this.mTextBoxesPanel.Name = "mTextBoxesPanel";
			this.mTextBoxesPanel.Size = new Size(752, 48);
			this.mTextBoxesPanel.TabIndex = 1;
			this.mTextBoxesPanel.Resize += new EventHandler(this.mTextBoxesPanel_Resize);
			// 
			// mTextBoxSplitter
			// 
			this.mTextBoxSplitter.BorderStyle = BorderStyle.Fixed3D;
			this.mTextBoxSplitter.Location = new Point(304, 0);
			this.mTextBoxSplitter.MinExtra = 0;
			this.mTextBoxSplitter.MinSize = 0;
			this.mTextBoxSplitter.Name = "mTextBoxSplitter";
			this.mTextBoxSplitter.Size = new Size(3, 48);
			this.mTextBoxSplitter.TabIndex = 1;
			this.mTextBoxSplitter.TabStop = false;
			this.mTextBoxSplitter.SplitterMoved += new SplitterEventHandler(this.mTextBoxSplitter_SplitterMoved);
			// 
			// mResultsListSplitterPanel
			// 
			this.mResultsListSplitterPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mResultsListSplitterPanel.Controls.Add(this.mResultsListSplitter);
			this.mResultsListSplitterPanel.Controls.Add(this.mResultsListViewWithCustomBorderContainer);
			this.mResultsListSplitterPanel.Controls.Add(this.mTextBoxesPanel);
			this.mResultsListSplitterPanel.Location = new Point(0, 0);
			this.mResultsListSplitterPanel.Name = "mResultsListSplitterPanel";
			this.mResultsListSplitterPanel.Size = new Size(752, 180);
			this.mResultsListSplitterPanel.TabIndex = 0;
			// 
			// mResultsListSplitter
			// 
			this.mResultsListSplitter.Cursor = Cursors.HSplit;
			this.mResultsListSplitter.Dock = DockStyle.Bottom;
			this.mResultsListSplitter.Location = new Point(0, 129);
			this.mResultsListSplitter.MinExtra = 0;
			this.mResultsListSplitter.MinSize = 0;
			this.mResultsListSplitter.Name = "mResultsListSplitter";
			this.mResultsListSplitter.Size = new Size(752, 3);
			this.mResultsListSplitter.TabIndex = 1;
			this.mResultsListSplitter.TabStop = false;
			// 
			// mReplaceTextCtrl
			// 
			this.mReplaceTextCtrl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mReplaceTextCtrl.Location = new Point(248, 184);
			this.mReplaceTextCtrl.Name = "mReplaceTextCtrl";
			this.mReplaceTextCtrl.Size = new Size(229, 20);
			this.mReplaceTextCtrl.TabIndex = 4;
			// 
			// mReplaceWithLabel
			// 
			this.mReplaceWithLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.mReplaceWithLabel.FlatStyle = FlatStyle.System;
			this.mReplaceWithLabel.Location = new Point(144, 186);
			this.mReplaceWithLabel.Name = "mReplaceWithLabel";
			this.mReplaceWithLabel.Size = new Size(100, 23);
			this.mReplaceWithLabel.TabIndex = 9;
			this.mReplaceWithLabel.Text = "REPLACE:";
			// 
			// mReplaceTextBtn
			// 
			this.mReplaceTextBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.mReplaceTextBtn.FlatStyle = FlatStyle.System;
			this.mReplaceTextBtn.Location = new Point(483, 182);
			this.mReplaceTextBtn.Name = "mReplaceTextBtn";
			this.mReplaceTextBtn.Size = new Size(130, 23);
			this.mReplaceTextBtn.TabIndex = 6;
			this.mReplaceTextBtn.Text = "REPLACE TEXT";
			this.mReplaceTextBtn.Click += new EventHandler(this.mReplaceTextBtn_Click);
			// 
			// mReplaceValueBtn
			// 
			this.mReplaceValueBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.mReplaceValueBtn.FlatStyle = FlatStyle.System;
			this.mReplaceValueBtn.Location = new Point(483, 208);
			this.mReplaceValueBtn.Name = "mReplaceValueBtn";
			this.mReplaceValueBtn.Size = new Size(130, 23);
			this.mReplaceValueBtn.TabIndex = 11;
			this.mReplaceValueBtn.Text = "REPLACE VALUE";
			this.mReplaceValueBtn.Click += new EventHandler(this.mReplaceValueBtn_Click);
			// 
			// mApplyToTypeInstCheckbox
			// 
			this.mApplyToTypeInstCheckbox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mApplyToTypeInstCheckbox.FlatStyle = FlatStyle.System;
			this.mApplyToTypeInstCheckbox.Location = new Point(248, 208);
			this.mApplyToTypeInstCheckbox.Name = "mApplyToTypeInstCheckbox";
			this.mApplyToTypeInstCheckbox.Size = new Size(229, 24);
			this.mApplyToTypeInstCheckbox.TabIndex = 5;
			this.mApplyToTypeInstCheckbox.Text = "APPLY TO TYPE INSTANCES";
			// 
			// mStatusBar
			// 
			this.mStatusBar.Location = new Point(0, 241);
			this.mStatusBar.Name = "mStatusBar";
			statusPanel.Key = "status";
			statusPanel.SizingMode = PanelSizingMode.Spring;
			selectionPanel.Key = "selection";
			selectionPanel.MinWidth = 100;
			selectionPanel.SizingMode = PanelSizingMode.Adjustable;
			numMatchesPanel.Key = "num matches";
			numMatchesPanel.MinWidth = 100;
			numMatchesPanel.SizingMode = PanelSizingMode.Adjustable;
			this.mStatusBar.Panels.AddRange(new UltraStatusPanel[] { statusPanel, selectionPanel, numMatchesPanel });
			this.mStatusBar.Size = new Size(752, 23);
			this.mStatusBar.TabIndex = 12;
			this.mStatusBar.WrapText = false;
			// 
			// mHeaderCtrlImageList
			// 
			this.mHeaderCtrlImageList.ColorDepth = ColorDepth.Depth32Bit;
			this.mHeaderCtrlImageList.ImageSize = new Size(16, 16);
			this.mHeaderCtrlImageList.TransparentColor = Color.Transparent;
			// 
			// mSkipToNextBtn
			// 
			this.mSkipToNextBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.mSkipToNextBtn.FlatStyle = FlatStyle.System;
			this.mSkipToNextBtn.Location = new Point(619, 182);
			this.mSkipToNextBtn.Name = "mSkipToNextBtn";
			this.mSkipToNextBtn.Size = new Size(130, 23);
			this.mSkipToNextBtn.TabIndex = 10;
			this.mSkipToNextBtn.Text = "SKIP TO NEXT";
			this.mSkipToNextBtn.Click += new EventHandler(this.mSkipToNextBtn_Click);
			// 
			// mFindStatusPicture
			// 
			this.mFindStatusPicture.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.mFindStatusPicture.Location = new Point(89, 186);
			this.mFindStatusPicture.Name = "mFindStatusPicture";
			this.mFindStatusPicture.Size = new Size(49, 50);
			this.mFindStatusPicture.TabIndex = 8;
			this.mFindStatusPicture.TabStop = false;
			// 
			// FindResultsPaneCtrl
			// 
			this.Controls.Add(this.mSkipToNextBtn);
			this.Controls.Add(this.mStatusBar);
			this.Controls.Add(this.mApplyToTypeInstCheckbox);
			this.Controls.Add(this.mReplaceValueBtn);
			this.Controls.Add(this.mReplaceTextBtn);
			this.Controls.Add(this.mReplaceWithLabel);
			this.Controls.Add(this.mReplaceTextCtrl);
			this.Controls.Add(this.mResultsListSplitterPanel);
			this.Controls.Add(this.mStopButton);
			this.Controls.Add(this.mLabelForTextSize);
			this.Controls.Add(this.mFindStatusPicture);
			this.Name = "FindResultsPaneCtrl";
			this.Size = new Size(752, 264);
			this.Load += new EventHandler(this.FindResultsPaneCtrl_Load);
			this.mTextBoxesPanel.ResumeLayout(false);
			this.mResultsListSplitterPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mFindStatusPicture)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
        
		#region Public
		//---------------------------------------------------------
		// Methods
		//---------------------------------------------------------
        
		public void StartSearchingForFind(DocumentBase ownerDoc, int limitToSpecificViewIdx)
		{
			// Starts a search limited to the document the user works in. For a sequence file,
			// limitToSpecificViewIdx 0 or more is a sequence index, -1 the whole file, -2 the file
			// globals and -3 the types view; for station globals or users, 0 is the globals view
			// and -3 the types view. With the most-specific-document option off, those documents
			// are searched as whole files instead. Type palettes and executions ignore the index.
			// Any other combination leaves the type undefined and nothing is started.
			FindResultsTypes findResultsType = FindResultsTypes.FindResultsType_Undefined;
			string startLoc = "";
			PropertyObject propObjToSearch = null;
			bool isAllTypesFileHolderSearch = false;
			// A type palette document that belongs to a file holder is replaced by that holder's
			// document before the type checks below.
			if ( (ownerDoc is TypePalettesDocument) && (ownerDoc.FileHolder != null) && ownerDoc.FileHolder.Document is DocumentBase)
				ownerDoc = ownerDoc.FileHolder.Document as DocumentBase;

			if (ownerDoc is SequenceFileDocument)
			{
				if (((uint)MainForm.GetConfigFile().Find_FilterOptions
					& mcFilterOption_SearchInMostSpecificOpenDocument) != 0)
				{
					if (limitToSpecificViewIdx >= 0)
					{ // is a sequence
						// The escaped sequence name is wrapped as Seq["..."], the lookup string
						// the search starts from inside the file's data object.
						string seqName = (ownerDoc as SequenceFileDocument).SequenceFile.GetSequence(limitToSpecificViewIdx).Name;
                        // places [" "] around name if name contains "'s '['s or ']'s
                        seqName = MiscUtil.EscapeSpecialChars(seqName, false);
						startLoc = "Seq[\"";
						startLoc += seqName;
						startLoc += "\"]";
						propObjToSearch = (ownerDoc as SequenceFileDocument).PropertyObjectFile.Data;
						findResultsType = FindResultsTypes.FindResultsType_SequenceView;
					}
					else if (limitToSpecificViewIdx == -1)
					{ // is file
						startLoc = "Seq";
						propObjToSearch = (ownerDoc as SequenceFileDocument).PropertyObjectFile.Data;
						findResultsType = FindResultsTypes.FindResultsType_Other;
					}
					else if (limitToSpecificViewIdx == -2)
					{ // is file globals
						startLoc = "FileGlobalDefaults";
						propObjToSearch = (ownerDoc as SequenceFileDocument).PropertyObjectFile.Data;
						findResultsType = FindResultsTypes.FindResultsType_Other;
					}
					else if (limitToSpecificViewIdx == -3)
					{ // all types
						findResultsType = FindResultsTypes.FindResultsType_TypeView;
					}
				}
				else
				{
					findResultsType = FindResultsTypes.FindResultsType_WholeFile;
				}
			}
			else if (ownerDoc is StationGlobalsDocument || ownerDoc is UserManagerDocument)
			{
				if (((uint)MainForm.GetConfigFile().Find_FilterOptions
					& mcFilterOption_SearchInMostSpecificOpenDocument) != 0)
				{
					if (limitToSpecificViewIdx == 0)
					{ // is globals
						propObjToSearch = ownerDoc.PropertyObjectFile.Data;
						findResultsType = FindResultsTypes.FindResultsType_Other;
					}
					else if (limitToSpecificViewIdx == -3)
					{ // all types
						findResultsType = FindResultsTypes.FindResultsType_TypeView;
					}
				}
				else
				{
					findResultsType = FindResultsTypes.FindResultsType_WholeFile;
				}
			}
			else if (ownerDoc is TypePalettesDocument)
			{
				findResultsType = FindResultsTypes.FindResultsType_TypeView;
				isAllTypesFileHolderSearch = (ownerDoc as TypePalettesDocument).AllTypesFileHolderIsSelected;
			}
			else if (ownerDoc is ExecutionDocument)
			{
				// An execution is searched through its current sequence context instead of a file.
				propObjToSearch = (ownerDoc as ExecutionDocument).mExecutionViewManager.SequenceContext.AsPropertyObject();
				findResultsType = FindResultsTypes.FindResultsType_ExecutionContextView;
			}

			if (findResultsType != FindResultsTypes.FindResultsType_Undefined)
			{
				// Only an execution document is kept as mAssociatedDoc; for other kinds each match
				// finds its document later. ReInitForNewSearch also reloads the find settings, so
				// the search string and option bits used below are current.
				ReInitForNewSearch((ownerDoc is ExecutionDocument) ? ownerDoc : null, findResultsType, startLoc, isAllTypesFileHolderSearch);

				// Type views and whole-file searches go through SearchFiles on the owning file;
				// every other kind searches propObjToSearch directly, starting at
				// m_startingLocForPropObjSearch, with the full converted options and all filter
				// bits.
				if (findResultsType == FindResultsTypes.FindResultsType_TypeView ||
					findResultsType == FindResultsTypes.FindResultsType_WholeFile)
				{
					// many searchoptions are ignored by worker function for these types of search, so turn them
					// all off to be safe
					uint dataTypesFlags = mcTSSearchFilter_All;
					if (mFindResultsType == FindResultsTypes.FindResultsType_TypeView)
						dataTypesFlags |= mcTSSearchFilter_Types;

					// Only the whole-word, match-case and regular-expression bits pass through;
					// limit-to-parent is dropped. Example: options 0xB (whole word, match case,
					// limit to parent) become 0x3.
					uint justUIOptions = m_searchOptions & (mcTSSearchOption_WholeWord |
															mcTSSearchOption_MatchCase | 
															mcTSSearchOption_RegularExpression);
					// The single file of the owning document is searched with every filter bit,
					// plus the types bit for a types view, and with no adapter, property name or
					// type name limits.
					m_searchResultsPtr = MainForm.GetTSEngine().SearchFiles(m_dlgSearchString, (int)justUIOptions, (int)dataTypesFlags,
						(int)m_elementsToSearch, null, null, null, new PropertyObjectFile[]{ ownerDoc.PropertyObjectFile }, null);
				}
				else
					m_searchResultsPtr = propObjToSearch.Search(
						m_startingLocForPropObjSearch, m_dlgSearchString,
						(int)m_searchOptions, (int)mcTSSearchFilter_All, 
						(int)m_elementsToSearch, null, null, null, null);
				
				// From here the timer polls the new results for matches, warnings and completion.
				mGetResultsTimer.Enabled = true;
 
				// Opening the warnings box first makes room for the search summary appended next.
				OpenWarningsViewIfClosedAndEmpty();
				AppendSearchInfoText(ownerDoc, mWarningsTextCtrl, null);

				UpdateDimming();
			}
		}

		/// <summary>
		/// Walks the workspace tree depth first. Each sequence file object adds its absolute path
		/// to absFilePaths, or its stored relative path to relPathsOfFilesNotFound when no absolute
		/// path can be resolved; objects of every type are descended into, so sequence files nested
		/// inside other objects are found too.
		/// </summary>
		private void GetAllSequenceFilePathsInWorkspaceObject(WorkspaceObject currentWSObj, ArrayList absFilePaths, ArrayList relPathsOfFilesNotFound)
		{
			// make sure that only sequence files are looked at
			if (currentWSObj.ObjectType == WorkspaceObjectTypes.WorkspaceObject_SequenceFile)
			{  
				// try to load the given absolute file path
				string absFilePath = currentWSObj.GetAbsolutePath();
				if (absFilePath == "")
				{  
					// if couldn't get an absolute file path, add relative file path to list of files not found
					relPathsOfFilesNotFound.Add(currentWSObj.Path);
				}
				else
				{    // append absolute file path to arraylist
					absFilePaths.Add(absFilePath); 
				}
			}

			// look in all the children as well
			int numChildren = currentWSObj.NumContainedObjects;
			for (int i = 0; i < numChildren; ++i)
			{
				GetAllSequenceFilePathsInWorkspaceObject(currentWSObj.GetContainedObject(i), absFilePaths, relPathsOfFilesNotFound);
			}
		}

		private void GetAllSequenceFilePathsInWorkspace(ArrayList absFilePaths, ArrayList relPathsOfFilesNotFound)
		{
			// With no workspace loaded both lists stay empty.
			if (MainForm.GetMainForm().WorkspaceFileHolder != null && MainForm.GetMainForm().WorkspaceFileHolder.FileObject != null)
			{
				GetAllSequenceFilePathsInWorkspaceObject((MainForm.GetMainForm().WorkspaceFileHolder.FileObject as WorkspaceFile).RootWorkspaceObject,
					absFilePaths, relPathsOfFilesNotFound);
			}
		}       

		/// <summary>
		/// Starts a find-in-files search over the scope chosen in the find dialog;
		/// selectedDocToSearch is used only when the dialog's selected-document option is set.
		/// </summary>
		public void StartSearchingForFindInFiles(DocumentBase selectedDocToSearch)
		{
			ReInitForNewSearch(null, FindResultsTypes.FindResultsType_FindInFiles,
				"", false);

			CreateFindInFilesSearch(selectedDocToSearch);

			mGetResultsTimer.Enabled = true;

			OpenWarningsViewIfClosedAndEmpty();
			AppendSearchInfoText(null, mWarningsTextCtrl, selectedDocToSearch);

			UpdateDimming();
		}

		/// <summary>
		/// Clears the pane only if its results belong to doc, which in the shown code happens only
		/// for execution searches.
		/// </summary>
		public void ClearForDocumentIfNeeded(DocumentBase doc)
		{
			if (mAssociatedDoc == doc)
				Clear();
		}

		/// <summary>
		/// Names that are not in the cache leave the current image in place.
		/// </summary>
		private void UpdateFindStatusPicture(string fileName)
		{
			if (mFindStatusImages.ContainsKey(fileName))
				mFindStatusPicture.Image = mFindStatusImages[fileName];
		}

    #region IEditSupport members
    //---------------------------------------------------------
		// Methods
		//---------------------------------------------------------
		public virtual bool CanCut()
		{
			return false;
		}

		public virtual bool CanCopy()
		{
			// Copy is offered only while the results list has focus and at least one row is
			// selected.
			return ((ActiveControl == mResultsListView) && mResultsListView.SelectedIndices.Count > 0);
		}

		public virtual bool CanPaste()
		{
			return false;
		}

		public virtual bool CanDelete()
		{
			return false;
		}

		public virtual bool CanRename()
		{
			return false;
		}

		public virtual bool CanSelectAll()
		{
			return true;
		}

		public virtual void DoCut()
		{
		}

		public virtual void DoCopy()
		{
            // Copies the selected rows as tab-separated text, one row per line ending in CRLF: the
            // file (find in files only), then the text of columns 2, 3 and 4. The text comes from
            // mResultsListView_QueryItemText, so it follows the sort order and the
            // names-for-indices setting; nothing is placed on the clipboard when no text results.
            string copiedText = string.Empty;
            int selectedCount = mResultsListView.SelectedIndices.Count;
            for (int i = 0; i < selectedCount; i++)
            {
                int selectedIndex = mResultsListView.SelectedIndices[i];
                string curResultText = string.Empty;
                if (mFindResultsType == FindResultsTypes.FindResultsType_FindInFiles)
                {
                    string fileText;
                    mResultsListView_QueryItemText(selectedIndex, 1, out fileText);
                    curResultText += fileText + "\t";
                }
                string locText;
                mResultsListView_QueryItemText(selectedIndex, 2, out locText);
                curResultText += locText + "\t";
                string valueText;
                mResultsListView_QueryItemText(selectedIndex, 3, out valueText);
                curResultText += valueText + "\t";
                string elementText;
                mResultsListView_QueryItemText(selectedIndex, 4, out elementText);
                curResultText += elementText + "\r\n";
                copiedText += curResultText;
            }
            if (!string.IsNullOrEmpty(copiedText))
                System.Windows.Forms.Clipboard.SetText(copiedText);
		}

		public virtual void DoPaste()
		{
		}
		
		public virtual void DoDelete()
		{
		}

		public virtual void DoRename()
		{
		}

		public virtual void DoSelectAll()
		{			
			mResultsListView.SelectItem(-1, true);
		}
    #endregion
        //---------------------------------------------------------
		// Properties
		//---------------------------------------------------------
		public int ChangeCount
		{
			get { return mChangeCount; }
		}

		public bool ShowNamesForIndices
		{
			get { return m_showNamesForIndicies; }
			set
			{
				// Only a changed value repaints the list, because location text is fetched on
				// demand when rows are drawn.
				if (value != m_showNamesForIndicies)
				{
					m_showNamesForIndicies = value;
					mResultsListView.Invalidate();
				}
			}
		}

		public string HelpFilePath
		{
			get 
			{
				return "";
			}
		}

		public int HelpID
		{
			get 
			{
				return 9408;
			}
		}

		#region Context menu code

		private void mResultsListView_ShowContextMenu(object sender, MouseEventArgs e)
		{
			// The menu is shown at the click point converted to screen coordinates.
			MainForm.GetMainForm().mMenuManager.ShowContextMenu(mResultsListView, "FIND_RESULTS_LIST_CONTEXT_MENU",
				mResultsListView.PointToScreen(new Point(e.X, e.Y)));
		}

		public bool CanGotoLocationOfSelectedItem()
		{
			// Going to a location needs exactly one selected row.
			return mResultsListView.SelectedIndices.Count == 1;
		}

		public void GotoLocationOfSelectedItem()
		{
			if (CanGotoLocationOfSelectedItem())
			{
				GotoLocationOfItem(mResultsListView.SelectedIndices[0]);
			}
		}

        public bool CanGotoNextOrPrevious()
        {
            return mResultsListView.ItemCount > 0;
        }

        /// <summary>
        /// Moves the selection one row forward or back with wrap-around and makes that row the only
        /// selection. Forward starts after the last selected row and back before the first. Example
        /// with 5 rows and rows 1 and 3 selected: next gives 4 and previous 0; from row 4, next
        /// wraps to 0. With nothing selected, next picks row 0 and previous the last row. The Skip
        /// button passes doGotoLocation false, so only the selection moves.
        /// </summary>
        public void GotoNextOrPrevious(bool next, bool doGotoLocation = true)
        {
            if (mResultsListView.ItemCount > 0)
            {
                int gotoIndex = -1;
                ListView.SelectedIndexCollection selectedIndicies = mResultsListView.SelectedIndices;
                if (selectedIndicies.Count > 0)
                {
                    if (next)
                    {
                        gotoIndex = selectedIndicies[selectedIndicies.Count - 1];
                        gotoIndex++;
                        if (gotoIndex >= mResultsListView.ItemCount)
                            gotoIndex = 0;
                    }
                    else
                    {
                        gotoIndex = selectedIndicies[0];
                        gotoIndex--;
                        if (gotoIndex < 0)
                            gotoIndex = mResultsListView.ItemCount - 1;
                    }
                }
                else if (next)
                    gotoIndex = 0;
                else
                    gotoIndex = mResultsListView.ItemCount - 1;
                // Clearing first drops any multi-selection before the target row is selected,
                // focused and scrolled into view.
                mResultsListView.SelectedIndices.Clear();
                mResultsListView.SelectItem(gotoIndex, true);
                mResultsListView.FocusItem(gotoIndex, true);
                mResultsListView.SetItemVisible(gotoIndex);
                if (doGotoLocation)
                    GotoLocationOfSelectedItem();
            }
        }

		#endregion

		/// <summary>
		/// Shows a modal wait dialog that finishes once the sequence file stops executing; returns
		/// false if the user cancels. The cursor is restored afterwards whatever the dialog did to
		/// it.
		/// </summary>
		private bool WaitForExecutingSequenceFile(SequenceFile sequenceFile)
		{
			WaitingForSequenceFileNoLongerExecuting wfsfndo = new WaitingForSequenceFileNoLongerExecuting(sequenceFile);
			string waitMsgCaption = MainForm.RString("FIND_DIALOG", "WAITING_FOR_EXECUTION_FOR_REPLACE_CAPTION");
			string waitMsgBody = MiscUtil.RStringFormat(MainForm.GetTSEngine(), "FIND_DIALOG", 
				"WAITING_FOR_EXECUTION_FOR_REPLACE_TEXT", sequenceFile.AsPropertyObjectFile().DisplayName);
			using (CancellableWaitForSomethingDialog dlg
				= new CancellableWaitForSomethingDialog(MainForm.GetTSEngine(), waitMsgCaption, waitMsgBody,
				new CancellableWaitForSomethingDialog.IsDoneDelegate(wfsfndo.IsDone)))
			{
				System.Windows.Forms.Cursor prevCursor = System.Windows.Forms.Cursor.Current;
				try
				{
					return dlg.ShowDialog() != DialogResult.Cancel;
				}
				finally
				{ // always restore cursor
					System.Windows.Forms.Cursor.Current = prevCursor;
				}
			}
		}

		// does the right thing with the array of selected items
		private void DoReplace(bool replaceValue)
		{
			// Replaces in each selected row, in selection order, with the text from the replace
			// box: replaceValue true rewrites the whole property value, false only the matched
			// span. Edits are grouped into one undo entry per run of consecutive rows that share a
			// document. A failure shows a warning, or with several rows asks whether to go on.
			using (new AutoWaitCursor())
			{
				int numSelIndices = mResultsListView.SelectedIndices.Count;
				int selIndex = -1;
				bool quitAsking = false;
				if (numSelIndices > 0)
				{
					// prevValue holds the replacement text; it fills %1 of the undo description
					// and %3 of failure warnings.
					string prevValue = mReplaceTextCtrl.Text;
					bool applyToInstances = mApplyToTypeInstCheckbox.Checked;
					DocumentBase undoDataOwner = null;
					List<ReplaceUndoItemData> undoItemDataList = new List<ReplaceUndoItemData>();
					for (int i = 0; i < numSelIndices; ++i)
					{
						bool currReplaceFailed = false;
						string replaceFailedMessage = "";
						selIndex = mResultsListView.SelectedIndices[i];
						// Rows are translated to engine match indices; undo data stores the match
						// index, not the row.
						int sortedIndex = (int)m_sortMap[selIndex];
						SearchMatch match = m_searchResultsPtr.GetMatch(sortedIndex);
						int matchElement = 0;
						try
						{
							// A text replace needs a match still marked valid; a value replace
							// does not, since it rewrites the whole current value.
							if (!replaceValue && !match.MatchIsValid)
								throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_MATCH_NOT_VALID"), mcErr_InvalidCall);
							int oldEnd, oldLength;
							string strContainingMatch;
							// For a value replace the match element comes from the property's
							// value type, and the span is the whole value string, start 0 and full
							// length.
							if (replaceValue)
							{
								strContainingMatch = match.PropertyValueAsString;
								switch (match.PropertyValueType)
								{
									case PropertyValueTypes.PropertyValueType_String:
										matchElement = mcSearchElement_StringValue;
										break;
									case PropertyValueTypes.PropertyValueType_Number:
										matchElement = mcSearchElement_NumericValue;
										break;
									case PropertyValueTypes.PropertyValueType_Boolean:
										matchElement = mcSearchElement_BooleanValue;
										break;
									case PropertyValueTypes.PropertyValueType_Enum:
										// For enums the stored match element is kept when it is a
										// numeric or string value match; otherwise the text
										// decides: text that parses as a double, I64 or U64 number
										// counts as numeric, anything else as string.
										match.GetLocation(out matchElement, out oldEnd, out oldLength);
										if ((matchElement != mcSearchElement_NumericValue)
											&& (matchElement != mcSearchElement_StringValue))
										{
											if (ParseNumericStringToVariant(strContainingMatch) != null)
												matchElement = mcSearchElement_NumericValue;
											else
												matchElement = mcSearchElement_StringValue;
										}
										break;
									default:
										throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_VALUE_FAILED_NOT_VALID"), mcErr_InvalidCall);
								}
								oldEnd = 0;
								oldLength = strContainingMatch.Length;
							}
							else
							{
								strContainingMatch = match.MatchedText;
								match.GetLocation(out matchElement, out oldEnd, out oldLength);
							}
							// May open the sequence file or reselect the all-types holder, and
							// throws when the document can no longer be found; the throw is caught
							// below and reported as a failed replace.
							DocumentBase fileDoc = GetFileDocForMatch(selIndex);
							// if search document is currently executing (whether or not appending to search), then ask
							// user to wait for execution to end.
							if (fileDoc is SequenceFileDocument)
							{
								SequenceFileDocument seqFileDoc = fileDoc as SequenceFileDocument;
								if (seqFileDoc.SequenceFile != null)
								{
									// Replacing while the file executes waits for the execution to
									// end; cancelling the wait ends the whole loop, and
									// replacements already made still get their undo entry after
									// the loop.
									if (seqFileDoc.SequenceFile.IsExecuting)
									{
										if (!WaitForExecutingSequenceFile(seqFileDoc.SequenceFile))
										{
											break; // for Cancel
										}
									}
								}
							}
							// replacements are grouped into one undo item per document
							if (fileDoc != undoDataOwner)
							{
								// agg current undo data
								if (undoItemDataList.Count > 0)
								{
									// push replacegroup as new item on current undo stack
									IUndoItem replaceUndoItem = new ReplaceUndoItem(this, undoItemDataList, replaceValue);
									// The pane's ReplaceUndoItem is pushed on top of the undo
									// items the engine posted for the collected replacements, and
									// AggregateTopUndoItems merges the top count + 1 items into
									// one entry. Example: three replacements in one file plus this
									// push give four items merged under one description.
									undoDataOwner.UndoStack.Push(replaceUndoItem);
									string comboDescription = replaceValue ? MainForm.RString("FIND_DIALOG", "UNDO_REPLACE_VALUE")
										: MainForm.RString("FIND_DIALOG", "UNDO_REPLACE_TEXT");
									comboDescription = comboDescription.Replace("%1", prevValue);

									undoDataOwner.UndoStack.AggregateTopUndoItems(undoItemDataList.Count + 1, comboDescription, null, null);
								}
								// make new list and set as new document
								undoDataOwner = fileDoc;
								undoItemDataList = new List<ReplaceUndoItemData>();
							}
							ReplaceUndoItemData undoItemData;
							if (fileDoc is ExecutionDocument)
							{
								currReplaceFailed = !DoReplaceAtLocationInExecution(sortedIndex, fileDoc as ExecutionDocument,
									prevValue, match.GetPropertyPath(false), match.GetPropertyPath(true), matchElement, match.TypeCategoryOfMatch,
									strContainingMatch, oldEnd, oldLength, applyToInstances, out undoItemData);
								// Replacements in an execution's context add nothing to the undo
								// list.
								undoItemData = null;
							}
							else
							{
								// For files the replace runs through the document's file holder;
								// it returns false without throwing when the holder has no file
								// object or cannot be prepared for editing.
								currReplaceFailed = !DoReplaceAtLocationInFile(sortedIndex, fileDoc.FileHolder, prevValue, match.GetPropertyPath(false),
									match.GetPropertyPath(true), matchElement, match.TypeCategoryOfMatch, strContainingMatch, oldEnd, oldLength, 
									applyToInstances, out undoItemData);
							}

							if (!currReplaceFailed)
							{
								if (undoItemData != null)
								{
									undoItemDataList.Add(undoItemData);
								}

								// The SearchMatch is updated in place, so the list shows the new
								// text without searching again.
								if (replaceValue)
									match.UpdateForReplaceValue(mReplaceTextCtrl.Text);
								else
									match.UpdateForReplace(mReplaceTextCtrl.Text);

								// With a single row selected, success moves the selection to the
								// next row so repeated clicks walk through the results; on the
								// last row the selection is just cleared.
								if (numSelIndices == 1)
								{
									int prevSelected = mResultsListView.SelectedIndices[0];
									int toSelect = prevSelected + 1;
									mResultsListView.SelectItem(prevSelected, false);
									if (toSelect < mResultsListView.ItemCount)
									{
										mResultsListView.SelectItem(toSelect, true);
										mResultsListView.FocusItem(toSelect, true);
										mResultsListView.SetItemVisible(toSelect);
									}
								}
							}
						}
						catch (Exception e)
						{
							currReplaceFailed = true;
							replaceFailedMessage = e.Message;
						}

						// Warnings are built from localized templates: %1 is the element name
						// (text replace only), %2 the match location, %3 the replacement text and
						// %4 the error message. With several rows a Yes/No/Cancel box appears: Yes
						// suppresses further warnings, No continues and Cancel stops the loop.
						if (!quitAsking && currReplaceFailed)
						{
							String warning;
							if (replaceValue)
							{
								if (numSelIndices > 1)
									warning = MainForm.RString("FIND_DIALOG", "REPLACE_VALUE_FAILED_WARN_WITH_SUPPRESS");
								else
									warning = MainForm.RString("FIND_DIALOG", "REPLACE_VALUE_FAILED_WARN");
							}
							else
							{
								if (numSelIndices > 1)
									warning = MainForm.RString("FIND_DIALOG", "REPLACE_FAILED_WARN_WITH_SUPPRESS");
								else
									warning = MainForm.RString("FIND_DIALOG", "REPLACE_FAILED_WARN");
								warning = warning.Replace("%1", NameOfMatchElement(matchElement));
							}
							warning = warning.Replace("%3", prevValue);
							warning = warning.Replace("%4", replaceFailedMessage);
							warning = warning.Replace("%2", match.GetPropertyPath(m_showNamesForIndicies));
							if (numSelIndices > 1)
							{
								DialogResult result = MainForm.MsgBox(warning, MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"),
									MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

								if (result == DialogResult.Cancel)
								{
									break;
								}
								else if (result == DialogResult.Yes)
									quitAsking = true;
							}
							else
							{
								MainForm.MsgBox(warning, MessageBoxIcon.Exclamation);
							}
						}
					}
					// The group of the last document is pushed here, since inside the loop a group
					// is pushed only when the document changes.
					if (undoItemDataList.Count > 0)
					{
						// push replacegroup as new item on current undo stack
						IUndoItem replaceUndoItem = new ReplaceUndoItem(this, undoItemDataList, replaceValue);
						undoDataOwner.UndoStack.Push(replaceUndoItem);
						String comboDescription;
						if (replaceValue)
						{
							comboDescription = MainForm.RString("FIND_DIALOG", "UNDO_REPLACE_VALUE");
						}
						else
						{
							comboDescription = MainForm.RString("FIND_DIALOG", "UNDO_REPLACE_TEXT");
						}
						comboDescription = comboDescription.Replace("%1", prevValue);
						undoDataOwner.UndoStack.AggregateTopUndoItems(undoItemDataList.Count + 1, comboDescription, null, null);
					}

					// Every view refreshes so the edited documents show the new text.
					MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.kRefreshInfo_All);

					mResultsListView.Invalidate();
					UpdateMatchedText();
					mReplaceTextBtn.Focus();
				}
			}
		}

		// resets data members to default to prepare for a "near" find.  mAssociatedDoc sets the associated document
		// for future near finds
		private void ReInitForNewSearch(DocumentBase ownerDoc, FindResultsTypes findResultsType, string startingLoc, bool isAllTypesFileHolderSearch)
		{
			// Incrementing ChangeCount makes ReplaceUndoItems from earlier searches stop updating
			// this pane. The method then cancels an engine search that is still running and resets
			// counters, list, sort state, text boxes and status bar, and the arguments become the
			// new search's association. GetSettingsFromDialog runs here, so each caller sees the
			// current configuration before building a search.
			++mChangeCount;

			// stop what we're doing first.
			if (m_searchResultsPtr != null)
			{
				if (!m_searchStopped)
				{
					// tell engine to stop searching
					m_searchResultsPtr.Cancel(true, false);
				}
			}

			// The timer is stopped before the results are dropped, so no tick reads results until
			// the caller enables it for the new search.
			mGetResultsTimer.Enabled = false;

			// then reinit things
			m_cancelled = false;
			// From here until the timer sees completion the search counts as running, which blocks
			// sorting and enables Stop.
			m_searchStopped = false;
			m_numMatchesReported = 0;
			m_numWarningsReported = 0;

			mResultsListView.ItemCount = 0;
			mResultsListView.Clear();
			m_searchResultsPtr = null;

			mAssociatedDoc = ownerDoc;
			mIsAllTypesFileHolderSearch = isAllTypesFileHolderSearch;
			mFindResultsType = findResultsType;
			m_startingLocForPropObjSearch = startingLoc;

			CreateColumns();

			GetSettingsFromDialog(); // must get search options out of config file

			// reset all pane ctrls
			mMatchedTextCtrl.Text = "";
			mWarningsTextCtrl.Text = "";

			// reset sorting data structures
			m_sortMap.Clear();
			// Removes the arrow image from the previously sorted header.
			if (m_lastSortColumn >= 0)
			{
				mResultsListView.SetColumnHeaderImage(m_lastSortColumn, -1);
			}
			m_lastSortColumn = -1; //-1 means none sorted
			m_lastSortAscending = false;

			// reset status bar panes
			mStatusBar.Panels["status"].Text = string.Empty;
			UpdateStatusBarNumMatches();
			UpdateStatusBarSelectedMatches();

			// and set the status image
			UpdateFindStatusPicture("FindSearching.gif");
		}
		#endregion

		#region Private
		/// <summary>
		/// Translates the dialog's search-for bits to engine option bits, with match case and whole
		/// word swapping positions. Example: dialog 0x5 (match case and regular expression) becomes
		/// 0x2 | 0x4 = 0x6. The scope bits, such as selected document or open files, are not engine
		/// options and are dropped.
		/// </summary>
		private static uint ConvertSearchForOptionsToTSSearchOptions(uint dlgSearchForOptions)
		{
			uint tsSearchOptions = (uint)0;
			if ((dlgSearchForOptions & mcSearchForOption_WholeWordsOnly) != 0)
				tsSearchOptions |= mcTSSearchOption_WholeWord;
			if ((dlgSearchForOptions & mcSearchForOption_MatchCase) != 0)
				tsSearchOptions |= mcTSSearchOption_MatchCase;
			if ((dlgSearchForOptions & mcSearchForOption_UseRegularExpressions) != 0)
				tsSearchOptions |= mcTSSearchOption_RegularExpression;
			if ((dlgSearchForOptions & mcSearchForOption_LimitToParent) != 0)
				tsSearchOptions |= mcTSSearchOption_LimitToParent;
			return tsSearchOptions;
		}

		/// <summary>
		/// Builds engine filter bits from the dialog filter bits; string, number and variant limits
		/// apply only under LimitToDataTypes, and stepwise, type and object only under CustomData.
		/// Example: dialog 0x40 | 0x80 | 0x2000 gives 0x1 | 0x40 = 0x41, while 0x80 alone gives 0
		/// because the string bit is ignored.
		/// </summary>
		private static uint ConvertFilterOptionsToTSSearchFilterOptions(uint dlgFilterOptions)
		{
			uint tsSearchFilterOptions = (uint)0;
			if ((dlgFilterOptions & mcFilterOption_LimitToDataTypes) != 0)
			{
				if ((dlgFilterOptions & mcFilterOption_String) != 0)
					tsSearchFilterOptions |= mcTSSearchFilter_String;
				if ((dlgFilterOptions & mcFilterOption_Number) != 0)
					tsSearchFilterOptions |= mcTSSearchFilter_Number;
				if ((dlgFilterOptions & mcFilterOption_Variant) != 0)
					tsSearchFilterOptions |= mcTSSearchFilter_Variant;
			}
			if ((dlgFilterOptions & mcFilterOption_StepSettings) != 0)
				tsSearchFilterOptions |= mcTSSearchFilter_StepSettings;
			if ((dlgFilterOptions & mcFilterOption_DisplayDefaultSettings) != 0)
				tsSearchFilterOptions |= mcTSSearchFilter_DisplayDefaultSettings;
			if ((dlgFilterOptions & mcFilterOption_MainSequence) != 0)
				tsSearchFilterOptions |= mcTSSearchFilter_MainSequence;
			if ((dlgFilterOptions & mcFilterOption_CallerCalleeSettings) != 0)
				tsSearchFilterOptions |= mcTSSearchFilter_CallerCalleeSettings;
			if ((dlgFilterOptions & mcFilterOption_Variables) != 0)
				tsSearchFilterOptions |= mcTSSearchFilter_Variables;
			if ((dlgFilterOptions & mcFilterOption_CustomData) != 0)
			{
				if ((dlgFilterOptions & mcFilterOption_Stepwise) != 0)
					tsSearchFilterOptions |= mcTSSearchFilter_Stepwise;
				if ((dlgFilterOptions & mcFilterOption_Type) != 0)
					tsSearchFilterOptions |= mcTSSearchFilter_Type;
				if ((dlgFilterOptions & mcFilterOption_Object) != 0)
					tsSearchFilterOptions |= mcTSSearchFilter_Object;
			}

			return tsSearchFilterOptions;
		}

		/// <summary>
		/// Builds the engine's element bits. Value kinds count only under the Values bit, and
		/// enumerators are searched whenever string values are. Example: Names, Values and
		/// StringValues (0x13) give Name, StringValue and Enumerators, 0x85.
		/// </summary>
		private static uint ConvertFilterOptionsToTSSearchElements(uint dlgFilterOptions)
		{
			uint tsSearchElements = (uint)0;
			if ((dlgFilterOptions & mcFilterOption_Names) != 0)
				tsSearchElements |= (uint)mcSearchElement_Name;
			if ((dlgFilterOptions & mcFilterOption_TypeNames) != 0)
				tsSearchElements |= (uint)mcSearchElement_TypeName;

			if ((dlgFilterOptions & mcFilterOption_Values) != 0)
			{
				if ((dlgFilterOptions & mcFilterOption_StringValues) != 0)
					tsSearchElements |= (uint)mcSearchElement_StringValue;
				if ((dlgFilterOptions & mcFilterOption_NumericValues) != 0)
					tsSearchElements |= (uint)mcSearchElement_NumericValue;
				if ((dlgFilterOptions & mcFilterOption_BooleanValues) != 0)
					tsSearchElements |= (uint)mcSearchElement_BooleanValue;
			}
			if ((dlgFilterOptions & mcFilterOption_Comments) != 0)
				tsSearchElements |= (uint)mcSearchElement_Comment;
			if ((dlgFilterOptions & mcFilterOption_AdditionalElements) != 0)
				tsSearchElements |= (uint)mcSearchElement_Additional;

			// enumerators are searched along with string values
			if ((tsSearchElements & (uint)mcSearchElement_StringValue) != 0)
				tsSearchElements |= (uint)mcSearchElement_Enumerators;

			return tsSearchElements;
		}

		/// <summary>
		/// Reads the find options the dialog saved in the configuration file and converts them; it
		/// must run before any search is built.
		/// </summary>
		private void GetSettingsFromDialog()
		{
			m_dlgSearchString = MainForm.GetConfigFile().Find_SearchString;
			m_dlgSearchOptions = (uint)MainForm.GetConfigFile().Find_SearchForOptions;
			m_dlgFilterOptions = (uint)MainForm.GetConfigFile().Find_FilterOptions;
			m_dlgFindUnderDirectory = MainForm.GetConfigFile().Find_AllSeqFilesUnderDirectory;
			m_dlgFilesOnDisk = MainForm.GetConfigFile().Find_SpecificSeqFilesList;
			m_dlgAdapterFilter = MainForm.GetConfigFile().Find_AdapterFilter;
			m_dlgLimitToNamedProps = MainForm.GetConfigFile().Find_LimitToNamedProps;
			m_dlgLimitToPropsOfNamedTypes = MainForm.GetConfigFile().Find_LimitToNamedTypes;

			m_searchOptions = ConvertSearchForOptionsToTSSearchOptions(m_dlgSearchOptions);
			m_filterOptions = ConvertFilterOptionsToTSSearchFilterOptions(m_dlgFilterOptions);
			m_elementsToSearch = ConvertFilterOptionsToTSSearchElements(m_dlgFilterOptions);
		}

		/// <summary>
		/// Writes a bold Find label with the search string, then a bold Location label with a scope
		/// description, into textCtrl. For find in files each set scope bit adds a comma-separated
		/// entry: the selected document, the directory, the workspace, open files and each specific
		/// file. For other searches the scope is the execution and its variables tab, or the file's
		/// display name followed by the types label or the start location.
		/// </summary>
		private void AppendSearchInfoText(DocumentBase ownerDoc, RichTextBox textCtrl, DocumentBase selectedDocToSearch)
		{
			string searchInfoText = "";
			if (mFindResultsType == FindResultsTypes.FindResultsType_FindInFiles)
			{
				if ((m_dlgSearchOptions & mcSearchForOption_SelectedDocument) != 0)
				{
					if (selectedDocToSearch != null && selectedDocToSearch.PropertyObjectFile != null)
					{
						if (searchInfoText != "")
							searchInfoText += ", ";
						string fileToSearchPath = selectedDocToSearch.PropertyObjectFile.Path;
						// The three shared documents are named by a label; other documents by file
						// name, or by display name when they have no path.
						if (selectedDocToSearch == MainForm.GetMainForm().TypePalettes)
							searchInfoText += MainForm.RString("FIND_DIALOG", "TYPE_PALETTES_LABEL");
						else if (selectedDocToSearch == MainForm.GetMainForm().UserManager)
							searchInfoText += MainForm.RString("FIND_DIALOG", "USERS_LABEL");
						else if (selectedDocToSearch == MainForm.GetMainForm().StationGlobals)
							searchInfoText += MainForm.RString("FIND_DIALOG", "STATION_GLOBALS_LABEL");
						else if (fileToSearchPath == "")
							searchInfoText += selectedDocToSearch.PropertyObjectFile.DisplayName;
						else
							searchInfoText += Path.GetFileName(fileToSearchPath);
					}
				}
				if ((m_dlgSearchOptions & mcSearchForOption_AllSequencesUnderDirectory) != 0)
				{
					if (searchInfoText != "")
						searchInfoText += ", ";
					searchInfoText += MainForm.RString("FIND_DIALOG", "FILES_UNDER_DIRECTORY_LABEL");
					searchInfoText += " ";
					searchInfoText += m_dlgFindUnderDirectory;
				}
				if ((m_dlgSearchOptions & mcSearchForOption_AllSequencesInWorkspace) != 0)
				{
					if (searchInfoText != "")
						searchInfoText += ", ";
					searchInfoText += MainForm.RString("FIND_DIALOG", "ALL_FILES_IN_WORKSPACE_LABEL");
				}
				if ((m_dlgSearchOptions & mcSearchForOption_AllOpenSequences) != 0)
				{
					if (searchInfoText != "")
						searchInfoText += ", ";
					searchInfoText += MainForm.RString("FIND_DIALOG", "ALL_OPEN_FILES_LABEL");
				}
				if ((m_dlgSearchOptions & mcSearchForOption_SpecificSequences) != 0)
				{
					foreach (string fileOnDisk in m_dlgFilesOnDisk)
					{
						if (searchInfoText != "")
							searchInfoText += ", ";
						searchInfoText += Path.GetFileName(fileOnDisk);
					}
				}

				// Each font change applies only to the text appended after it.
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont,FontStyle.Bold);
				textCtrl.AppendText(MainForm.RString("FIND_DIALOG", "FIND_LBL"));
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont, FontStyle.Regular);
				textCtrl.AppendText(m_dlgSearchString);
				textCtrl.AppendText("\n");
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont, FontStyle.Bold);
				textCtrl.AppendText(MainForm.RString("FIND_DIALOG", "LOCATION_LBL"));
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont,FontStyle.Regular);
				textCtrl.AppendText(searchInfoText);
			}
			else
			{
				bool executionDoc = ownerDoc is ExecutionDocument;
				if (executionDoc)
				{
					ExecutionDocument execView = (ExecutionDocument)ownerDoc;
					searchInfoText += execView.mExecutionViewManager.Execution.DisplayName;
					searchInfoText += ", ";
					searchInfoText += MainForm.RString("SEQEDIT_EXEC_DOC", "VARIABLES_TAB");
				}
				else
				{
					if (ownerDoc != null && ownerDoc.PropertyObjectFile != null)
						searchInfoText += ownerDoc.PropertyObjectFile.DisplayName;
					if (mFindResultsType == FindResultsTypes.FindResultsType_TypeView)
					{
						if (searchInfoText != "")
							searchInfoText += ", ";
						searchInfoText += MainForm.RString("FIND_DIALOG", "TYPES_LBL");
					}
					else if (m_startingLocForPropObjSearch != "")
					{
						if (searchInfoText != "")
							searchInfoText += ", ";
						searchInfoText += m_startingLocForPropObjSearch;
					}
				}
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont,FontStyle.Bold);
				textCtrl.AppendText(MainForm.RString("FIND_DIALOG", "FIND_LBL"));
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont,FontStyle.Regular);
				textCtrl.AppendText(m_dlgSearchString);
				textCtrl.AppendText("\n");
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont,FontStyle.Bold);
				textCtrl.AppendText(MainForm.RString("FIND_DIALOG", "LOCATION_LBL"));
				textCtrl.SelectionFont = new Font(textCtrl.SelectionFont,FontStyle.Regular);
				textCtrl.AppendText(searchInfoText);
			}
		}

		/// <summary>
		/// Fills the matched-text box from the selection: one valid match shows its whole text with
		/// the matched span red and underlined; otherwise a message is shown for an invalid match,
		/// several selected rows or none.
		/// </summary>
		private void UpdateMatchedText()
		{
			if (mResultsListView.SelectedIndices.Count == 1)
			{
				SearchMatch match = m_searchResultsPtr.GetMatch((int)m_sortMap[mResultsListView.SelectedIndices[0]]);
				if (match.MatchIsValid)
				{
					match.GetLocation(out int elem, out int start, out int len);
					string matchedText = match.MatchedText;
					mMatchedTextCtrl.Text = "";

					// The text is split at the match location. Example: text "abcdef", start 2 and
					// length 3 give "ab", then "cde" highlighted, then "f".
					mMatchedTextCtrl.AppendText(matchedText.Substring(0, start));
					Color currCol = mMatchedTextCtrl.SelectionColor;
					mMatchedTextCtrl.SelectionColor = Color.Red;
					mMatchedTextCtrl.SelectionFont = new Font(mMatchedTextCtrl.SelectionFont,FontStyle.Underline);
					mMatchedTextCtrl.AppendText(matchedText.Substring(start, len));
					mMatchedTextCtrl.SelectionFont = new Font(mMatchedTextCtrl.SelectionFont,FontStyle.Regular);
					mMatchedTextCtrl.SelectionColor = currCol;
					mMatchedTextCtrl.AppendText(matchedText.Substring(start + len, matchedText.Length - (start + len)));

					// set selection to start and scroll to it
					mMatchedTextCtrl.Select(start, 0);
				}
				else
				{
					mMatchedTextCtrl.Text = "";
					mMatchedTextCtrl.Text = MainForm.RString("FIND_DIALOG", "INVALID_MATCH_SELECTED_TEXT");
				}
			}
			else if (mResultsListView.SelectedIndices.Count > 1)
			{
				mMatchedTextCtrl.Text = "";
				mMatchedTextCtrl.Text = MainForm.RString("FIND_DIALOG", "MULTIPLE_MATCHES_SELECTED_TEXT");
			}
			else if (mResultsListView.SelectedIndices.Count == 0)
			{
				mMatchedTextCtrl.Text = "";
				mMatchedTextCtrl.Text = MainForm.RString("FIND_DIALOG", "NO_MATCHES_SELECTED_TEXT");
			}
		}

		// match list is updated.  numMatchesReported is the number of matches reported by get results
		// when this function is called.  We should update our UI and match data structures for the new
		// matches that have been added since we last called get results..
		private void mGetResultsTimer_Tick(object sender, EventArgs e)
		{
			// things we must do before we check results, otherwise we can mess things up
			bool isComplete = m_searchResultsPtr.IsComplete(false, false);
			// Completion is read before the counts: once completion is seen, the counts read next
			// already include every match, so the final tick misses none, and matches reported
			// after an incomplete read are picked up by a later tick.
			int numMatchesReported = m_searchResultsPtr.NumMatches;
			int numWarningsReported = m_searchResultsPtr.NumWarnings;
			string statusMsg = m_searchResultsPtr.StatusMessage;

			// update match list view for as many new matches as were reported
			if (m_numMatchesReported < numMatchesReported)
			{
				// New matches are appended in engine order; sorting is refused while a search
				// runs, so the map is still in identity order here.
				bool firstUpdate = (m_numMatchesReported == 0);
				while (m_numMatchesReported < numMatchesReported)
				{
					m_sortMap.Add(m_numMatchesReported);

					m_numMatchesReported++;
				}
				// update number of matches displayed on the pane displays
				mResultsListView.SetItemCountWithNoInvalidateAndNoScroll(m_numMatchesReported);

				// the first time around we ALSO want to update selected match text
				if (firstUpdate)
				{
					UpdateMatchedText();
					UpdateStatusBarSelectedMatches();
				}

				UpdateStatusBarNumMatches();
			}

			// update warnings text area for as many new warnings as were reported
			if (m_numWarningsReported < numWarningsReported)
			{
				OpenWarningsViewIfClosedAndEmpty();

				while (m_numWarningsReported < numWarningsReported)
				{
					AppendWarningText(m_searchResultsPtr.GetWarning(m_numWarningsReported));
					m_numWarningsReported++;
				}
			}

			// Engine progress messages are shown only for find in files, and written only when
			// they change.
			if (mFindResultsType == FindResultsTypes.FindResultsType_FindInFiles)
			{
				if (mStatusBar.Panels["status"].Text != statusMsg)
					mStatusBar.Panels["status"].Text = statusMsg;
			}

			// On completion the timer stops, m_searchStopped allows sorting again and
			// UpdateDimming disables Stop.
			if (isComplete)
			{
				// update status pane to indicate whether search was cancelled or completed successfully
				UpdateFindStatusPicture(m_cancelled ? "FindCanceled.gif" : "FindComplete.gif");
				if (m_cancelled)
					mStatusBar.Panels["status"].Text = MainForm.RString("FIND_DIALOG", "SEARCH_CANCELLED_LBL");
				else
					mStatusBar.Panels["status"].Text = MainForm.RString("FIND_DIALOG", "SEARCH_COMPLETE_LBL");

				// stop the results timer
				mGetResultsTimer.Enabled = false;

				// set search characteristics
				m_searchStopped = true;
				UpdateDimming();
			}
		}

		/// <summary>
		/// Splits the list width among the columns: column 1 gets an eighth and column 3 a quarter
		/// of the client width, at least 50 each, column 4 the width of its longest label, and
		/// column 2 the rest minus a scroll bar width, at least 50. Example: width 800, column 4 at
		/// 120, scroll bar 17 gives 100, 363, 200 and 120. Outside find in files column 1 is hidden
		/// and its share goes to column 2; column 0 always stays at width 0.
		/// </summary>
		private void ResizeColumns()
		{
			if (mFindResultsType == FindResultsTypes.FindResultsType_Undefined)
				return;

			// calculate a minimum size for some columns;  we're calculating sizes needed by the first three columns,
			// and then we're giving the rest of the controls over to the property object column

			int minFileColWidth = Math.Max(mResultsListView.ClientRectangle.Width / 8, 50);
			int minLocColWidth = Math.Max(mResultsListView.ClientRectangle.Width / 4, 50);
			/* Set a minumum ELEMENT column width
			col width is the maxWidth of "ELEMENT NAME", "ELEMENT VALUE", AND
			"ELEMENT COMMENT" */
			int minElemColWidth = MinElemColWidthNeeded();
			int minValueColWidth = Math.Max(mResultsListView.ClientRectangle.Width - minFileColWidth -
				minLocColWidth - minElemColWidth - SystemInformation.VerticalScrollBarWidth, 50);

			// hide a dummy ellipsis column
			mResultsListView.Columns[0].Width = 0;

			// show the other columns
			if (mFindResultsType == FindResultsTypes.FindResultsType_FindInFiles)
			{
				mResultsListView.Columns[1].Width = minFileColWidth;
				mResultsListView.Columns[2].Width = minValueColWidth;
			}
			else
			{
				mResultsListView.Columns[1].Width = 0;
				mResultsListView.Columns[2].Width = minValueColWidth + minFileColWidth;
			}
			mResultsListView.Columns[3].Width = minLocColWidth;
			mResultsListView.Columns[4].Width = minElemColWidth;
		}

		/// <summary>
		/// Measures each of the three element labels, padded with four underscores, in the hidden
		/// auto-size label and returns the widest.
		/// </summary>
		int MinElemColWidthNeeded()
		{
			int minWidth = 0;
			mLabelForTextSize.Text = "____"; // our "border" for the column
			mLabelForTextSize.Text += MainForm.RString("FIND_DIALOG", "ELEMENT_NAME");
			minWidth = Math.Max(mLabelForTextSize.Width, minWidth);
			mLabelForTextSize.Text = "____";
			mLabelForTextSize.Text += MainForm.RString("FIND_DIALOG", "ELEMENT_VALUE");
			minWidth = Math.Max(mLabelForTextSize.Width, minWidth);
			mLabelForTextSize.Text = "____";
			mLabelForTextSize.Text += MainForm.RString("FIND_DIALOG", "ELEMENT_COMMENT");
			minWidth = Math.Max(mLabelForTextSize.Width, minWidth);
			return minWidth;
		}

		// creates and sizes columns
		void CreateColumns()
		{
			// Adds the five columns in the order the Query callbacks expect (0 empty, 1 file, 2
			// object, 3 value, 4 element), all at width 0, then sizes them; for an undefined
			// search they stay at width 0.
			mResultsListView.Columns.Add("", 0, HorizontalAlignment.Left);
			mResultsListView.Columns.Add(MainForm.RString("FIND_DIALOG", "FILE_HDR").ToUpper(), 0, HorizontalAlignment.Left);
			mResultsListView.Columns.Add(MainForm.RString("FIND_DIALOG", "OBJECT_HDR").ToUpper(), 0, HorizontalAlignment.Left);
			mResultsListView.Columns.Add(MainForm.RString("FIND_DIALOG", "VALUE_HDR").ToUpper(), 0, HorizontalAlignment.Left);
			mResultsListView.Columns.Add(MainForm.RString("FIND_DIALOG", "ELEMENT_HDR").ToUpper(), 0, HorizontalAlignment.Left);

			ResizeColumns();
		}

		/// <summary>
		/// Chooses what to search from the dialog scope bits and starts the engine search. Only the
		/// first set scope is used, tested in this order: all open sequence files, the selected
		/// document, a directory, specific files, the workspace. Open documents are passed as
		/// loaded file objects, the other scopes as paths.
		/// </summary>
		private void CreateFindInFilesSearch(DocumentBase selectedDocToSearch)
		{
			PropertyObjectFile[] propObjFilesToSearch = null;
			string[] filesToSearch = null;
			string[] limitToNamedTypes = null;
			string[] limitToNamedProps = null;
			string[] adapterFilter = null;

			if ((m_dlgSearchOptions & mcSearchForOption_AllOpenSequences) != 0)
			{
				ArrayList allOpenSeqDocs = MainForm.GetMainForm().GetAllSeqFileDocs();
				if (allOpenSeqDocs.Count > 0)
				{
					// extract the files to search
					propObjFilesToSearch = new PropertyObjectFile[allOpenSeqDocs.Count];
					for (int i = 0; i < allOpenSeqDocs.Count; ++i)
					{
						propObjFilesToSearch[i] = (allOpenSeqDocs[i] as SequenceFileDocument).SequenceFile.AsPropertyObjectFile();
					}
				}
			}
			else if ((m_dlgSearchOptions & mcSearchForOption_SelectedDocument) != 0)
			{
				if (selectedDocToSearch != null && selectedDocToSearch.PropertyObjectFile != null)
				{
					// Searching the type palettes adds the types filter bit so type definitions
					// are searched too.
					if (selectedDocToSearch == MainForm.GetMainForm().TypePalettes)
					{
						m_filterOptions |= mcTSSearchFilter_Types;
					}
					// Every file holder of the selected document is searched.
					List<ITSFileHolder> fileHoldersToSearch = selectedDocToSearch.AllFileHolders;
					propObjFilesToSearch = new PropertyObjectFile[fileHoldersToSearch.Count];
					for (int i = 0; i < fileHoldersToSearch.Count; ++i)
					{
						propObjFilesToSearch[i] = fileHoldersToSearch[i].FileObject;
					}
				}
			}
			else if ((m_dlgSearchOptions & mcSearchForOption_AllSequencesUnderDirectory) != 0)
			{
				// The directory is passed as the single entry of the path list.
				filesToSearch = new string[]{ m_dlgFindUnderDirectory };
			}
			else if ((m_dlgSearchOptions & mcSearchForOption_SpecificSequences) != 0)
			{
				filesToSearch = m_dlgFilesOnDisk;
			}
			else if ((m_dlgSearchOptions & mcSearchForOption_AllSequencesInWorkspace) != 0)
			{
				ArrayList absFilePaths = new ArrayList();
				ArrayList relFilePathsOfFilesNotFound = new ArrayList();
				GetAllSequenceFilePathsInWorkspace(absFilePaths, relFilePathsOfFilesNotFound);
				// Workspace files without a resolvable absolute path are listed in the warnings
				// box and left out of the search.
				if (relFilePathsOfFilesNotFound.Count > 0)
				{
					// display message about additional files not found
					string warning = MainForm.RString("ERR_DESCR", "COULD_NOT_FIND_FILES_IN_WORKSPACE");

					foreach (string relFilePath in relFilePathsOfFilesNotFound)
					{
						warning += ("\n" + relFilePath);
					}

					// update UI with warning that not all seq files were loaded
					OpenWarningsViewIfClosedAndEmpty();
					mWarningsTextCtrl.AppendText(warning + "\n");
				}

				// extract the absolute paths
				filesToSearch = new string[absFilePaths.Count];
				for (int i = 0; i < absFilePaths.Count; ++i)
				{
					filesToSearch[i] = (string)absFilePaths[i];
				}
			}

			// The property name list is split at commas with escaping, the type name list with a
			// plain split; each becomes a string array, or stays null when its option is off.
			if ((m_dlgFilterOptions & mcFilterOption_LimitToNamedProps) != 0)
			{
				ArrayList typeNames = new ArrayList();
				MiscUtil.StringToListWithEscaping(typeNames, m_dlgLimitToNamedProps, ",");
				limitToNamedProps = new string[typeNames.Count];
				for (int i = 0; i < typeNames.Count; ++i)
				{
					limitToNamedProps[i] = (string)typeNames[i];
				}
			}
			if ((m_dlgFilterOptions & mcFilterOption_LimitToNamedTypes) != 0)
			{
				ArrayList typeNames = new ArrayList();
				MiscUtil.StringToList(typeNames, m_dlgLimitToPropsOfNamedTypes, ",");
				limitToNamedTypes = new string[typeNames.Count];
				for (int i = 0; i < typeNames.Count; ++i)
				{
					limitToNamedTypes[i] = (string)typeNames[i];
				}
			}
			// An empty adapter filter is passed as null, meaning no adapter limit.
			if (m_dlgAdapterFilter != "")
			{
				adapterFilter = new string[]{m_dlgAdapterFilter};
			}

			m_searchResultsPtr = MainForm.GetTSEngine().SearchFiles(m_dlgSearchString, (int)m_searchOptions,
				(int)m_filterOptions, (int)m_elementsToSearch, adapterFilter, limitToNamedProps, limitToNamedTypes, propObjFilesToSearch, filesToSearch);
		}
		/// <summary>
		/// Resets the pane to an empty, finished state with no search object, so the replace
		/// controls are disabled and every column stays at width 0.
		/// </summary>
		private void Clear()
		{
			ReInitForNewSearch(null, FindResultsTypes.FindResultsType_Undefined, "", false);
			mWarningsTextCtrl.Text = "";
			UpdateFindStatusPicture("FindComplete.gif");
			mStatusBar.Panels["status"].Text = MainForm.RString("FIND_DIALOG", "SEARCH_COMPLETE_LBL");
			m_searchStopped = true;
			UpdateDimming();
		}

		/// <summary>
		/// Maps a match element to its localized label. Any value bit gives the value label even
		/// when other bits are set; otherwise only an exact single element is named, and anything
		/// else, such as the additional element, gives an empty string.
		/// </summary>
		private static string NameOfMatchElement(int matchElem)
		{
			string retStr = "";
			if ((matchElem & mcSearchElement_AnyValue) != 0)
				retStr = MainForm.RString("FIND_DIALOG", "ELEMENT_VALUE");
			else
				if (matchElem == mcSearchElement_Name)
				retStr = MainForm.RString("FIND_DIALOG", "ELEMENT_NAME");
			else if (matchElem == mcSearchElement_TypeName)
				retStr = MainForm.RString("FIND_DIALOG", "ELEMENT_TYPE_NAME");
			else if (matchElem == mcSearchElement_Comment)
				retStr = MainForm.RString("FIND_DIALOG", "ELEMENT_COMMENT");
			else if (matchElem == mcSearchElement_Enumerators)
				retStr = MainForm.RString("FIND_DIALOG", "ELEMENT_ENUMERATORS");
			return retStr;
		}

		void UpdateStatusBarNumMatches()
		{
			string numMatchesString = MainForm.RString("FIND_DIALOG", "NUM_MATCHES_PANE_TEXT");
			// The count shown is the list's row count, which the timer keeps equal to the number
			// of matches reported so far.
			numMatchesString = numMatchesString.Replace("%1", MiscUtil.IntToString(mResultsListView.ItemCount, true));
			mStatusBar.Panels["num matches"].Text = numMatchesString;
		}

		/// <summary>
		/// Describes the selection as row ranges, using the list's zero-based indices. Consecutive
		/// rows collapse into one range. Example: rows 2, 3, 4 and 7 give "2 - 4, 7". The text goes
		/// into the multi-selection template together with the count, into the single-selection
		/// template for one row, or is replaced by the no-selection text.
		/// </summary>
		void UpdateStatusBarSelectedMatches()
		{
			string indicesString = "";
			string selMatchesString = "";
			int prevIdx = -1;
			int currRangeStart = -1;
			foreach (int selIdx in mResultsListView.SelectedIndices)
			{
				// A gap of more than one ends the current range; its end is written only if the
				// range spans more than one row.
				if (currRangeStart >= 0 && selIdx - prevIdx > 1)
				{ // previous range complete
					if (currRangeStart != prevIdx)
					{ // append previous idx element
						indicesString += " - %1";
						indicesString = indicesString.Replace("%1", MiscUtil.IntToString(prevIdx, true));
					}
					prevIdx = -1;
					currRangeStart = -1;
				}

				if (currRangeStart < 0)
				{ // at start of new range
					if (indicesString != "")
						indicesString += ", %1";
					else
						indicesString += "%1";

					indicesString = indicesString.Replace("%1", MiscUtil.IntToString(selIdx, true));
					currRangeStart = selIdx;
				}

				prevIdx = selIdx;
			}
			// The last range has no following gap, so it is closed after the loop.
			if (currRangeStart >= 0 && currRangeStart != prevIdx)
			{ // close range
				indicesString += " - %1";
				indicesString = indicesString.Replace("%1", MiscUtil.IntToString(prevIdx, true));
			}

			if (mResultsListView.SelectedIndices.Count > 1)
			{
				selMatchesString = MainForm.RString("FIND_DIALOG", "INDICES_OF_SELECTED_MATCHES_PANE_TEXT");
				selMatchesString = selMatchesString.Replace("%1", MiscUtil.IntToString(mResultsListView.SelectedIndices.Count, true));
				selMatchesString = selMatchesString.Replace("%2", indicesString);
			}
			else if (mResultsListView.SelectedIndices.Count == 1)
			{
				selMatchesString = MainForm.RString("FIND_DIALOG", "INDEX_OF_SELECTED_MATCH_PANE_TEXT");
				selMatchesString = selMatchesString.Replace("%1", indicesString);
			}
			else // 0
			{
				selMatchesString = MainForm.RString("FIND_DIALOG", "NO_SELECTED_MATCHES_PANE_TEXT");
			}

			mStatusBar.Panels["selection"].Text = selMatchesString;
		}
		
		/// <summary>
		/// Each warning appears as a bold, error-colored label followed by its text in the previous
		/// color, separated from earlier text by a newline.
		/// </summary>
		private void AppendWarningText(string newWarning)
		{
			// append a blank line if the text box is not empty
			if (mWarningsTextCtrl.TextLength > 0)
				mWarningsTextCtrl.AppendText("\n");

			Color currCol = mWarningsTextCtrl.SelectionColor;
			mWarningsTextCtrl.SelectionColor = UITheme.ErrorTextForegroundColor;
			mWarningsTextCtrl.SelectionFont = new Font(mWarningsTextCtrl.SelectionFont, FontStyle.Bold);
			mWarningsTextCtrl.AppendText(MainForm.RString("FIND_DIALOG", "WARNING_LBL"));
			mWarningsTextCtrl.SelectionFont = new Font(mWarningsTextCtrl.SelectionFont, FontStyle.Regular);
			mWarningsTextCtrl.SelectionColor = currCol;
			mWarningsTextCtrl.AppendText(newWarning + "\n");
		}

		/// <summary>
		/// Opens the warnings box to half the panel width only when it is collapsed and holds no
		/// text, and records that width as if the user had set it.
		/// </summary>
		private void OpenWarningsViewIfClosedAndEmpty()
		{
			if (mTextBoxSplitterClosed && mWarningsTextCtrl.Text == "")
			{
				MoveSplitterProgrammatically(mTextBoxesPanel.Width / 2);
				OnUserMovedVertSplitter();
			}
		}

		/// <summary>
		/// String values are shown in double quotes, other values as the engine formats them.
		/// </summary>
		private static string GetSearchResultPropertyValueDisplayString(SearchMatch matchPtr)
		{
			// Strings get quoted
			if (matchPtr.PropertyValueType == PropertyValueTypes.PropertyValueType_String)
				return $"\"{matchPtr.PropertyValueAsString}\"";
			else
				return matchPtr.PropertyValueAsString;
		}

		private static string GetSearchResultElementTypeDisplayString(SearchMatch matchPtr)
		{
			int matchedElem, start, end;
			matchPtr.GetLocation(out matchedElem, out start, out end);
			return NameOfMatchElement(matchedElem);
		}

		/// <summary>
		/// Saved files show as name followed by the full path in parentheses; unsaved ones by
		/// display name.
		/// </summary>
		private static string GetSearchResultFilePathDisplayString(SearchMatch matchPtr)
		{
			string retStr = "";
			if (matchPtr.FilePath == "")
			{
				retStr = matchPtr.FileDisplayName;
			}
			else
			{
				retStr = Path.GetFileName(matchPtr.FilePath);
				retStr += " (";
				retStr += matchPtr.FilePath;
				retStr += ")";
			}
			return retStr;
		}

		/// <summary>
		/// Matches whose MatchIsValid is false are drawn gray; rows outside the map or the result
		/// set keep the normal color.
		/// </summary>
		private void mResultsListView_QueryItemTextColor(int item, int subItem, out Color textColor)
		{
			textColor = SystemColors.WindowText;
			// The row must exist in m_sortMap and its match index must be non-negative and below
			// NumMatches before GetMatch is called.
			if ((item >= 0) && (m_sortMap.Count > item)
				&& (m_searchResultsPtr != null)
				&& ((int)m_sortMap[item] >= 0) && (m_searchResultsPtr.NumMatches > (int)m_sortMap[item]))
			{
				SearchMatch matchPtr = m_searchResultsPtr.GetMatch((int)m_sortMap[item]);
				if (!matchPtr.MatchIsValid)
				{
					textColor = SystemColors.GrayText;
				}
			}
		}

		/// <summary>
		/// Returns the cell text for a row: empty for rows that fail the bounds check, for column 0
		/// and for column 1 outside find in files. Column 2 shows the location path, or a root
		/// label when that path is empty.
		/// </summary>
		private void mResultsListView_QueryItemText(int item, int subItem, out string text)
		{
			SearchMatch matchPtr = null;
			text = "";
			if ((item >= 0) && (m_sortMap.Count > item)
				&& (m_searchResultsPtr != null)
				&& ((int)m_sortMap[item] >= 0) && (m_searchResultsPtr.NumMatches > (int)m_sortMap[item]))
			{
				matchPtr = m_searchResultsPtr.GetMatch((int)m_sortMap[item]);
			}
			if (matchPtr != null)
			{
				switch (subItem)
				{
					case 1:
						if (mFindResultsType == FindResultsTypes.FindResultsType_FindInFiles)
							text = GetSearchResultFilePathDisplayString(matchPtr);
						break;
					case 2:
						text = matchPtr.GetPropertyPath(m_showNamesForIndicies);
						if (string.IsNullOrEmpty(text))
							text = MainForm.RString("FIND_DIALOG", "ROOT_OBJECT_LOCATION_DISPLAY_STRING");
						break;
					case 3:
						text = GetSearchResultPropertyValueDisplayString(matchPtr);
						break;
					case 4:
						text = GetSearchResultElementTypeDisplayString(matchPtr);
						break;
				}
			}
		}

		/// <summary>
		/// Stop is enabled only while a search runs and has not been cancelled; the replace
		/// controls whenever a search result object exists.
		/// </summary>
		private void UpdateDimming()
		{
			mStopButton.Enabled = ((!m_cancelled) && (!m_searchStopped));
			mReplaceTextCtrl.Enabled = (m_searchResultsPtr != null);
			mReplaceTextBtn.Enabled = (m_searchResultsPtr != null);
			mSkipToNextBtn.Enabled = (m_searchResultsPtr != null);
			mReplaceValueBtn.Enabled = (m_searchResultsPtr != null);
			mReplaceWithLabel.Enabled = (m_searchResultsPtr != null);
			mApplyToTypeInstCheckbox.Enabled = (m_searchResultsPtr != null);
		}

		private void mResultsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateMatchedText();
			UpdateStatusBarSelectedMatches();
		}

		/// <summary>
		/// Asks the engine to cancel; the timer keeps polling until the engine reports completion
		/// and then shows the cancelled status.
		/// </summary>
		private void mStopButton_Click(object sender, EventArgs e)
		{
			m_searchResultsPtr.Cancel(false, false);
			m_cancelled = true;
			
			UpdateDimming();
		}

		/// <summary>
		/// Range state changes in the virtual list arrive here, so the panes refresh just as they
		/// do for SelectedIndexChanged.
		/// </summary>
		private void mResultsListView_OwnerDataStateChanged(int fromIndex, int toIndex, uint newState, uint oldState)
		{
			UpdateMatchedText();
			UpdateStatusBarSelectedMatches();
		}

		/// <summary>
		/// Only column 2 gets an icon, chosen by the match's type category with the indices fixed
		/// in the constructor; every other cell gets -1, no image.
		/// </summary>
		private void mResultsListView_QueryItemImage(int item, int subItem, out int imageIndex)
		{
			imageIndex = -1;
			SearchMatch matchPtr = null;
			if ((item >= 0) && (m_sortMap.Count > item)
				&& (m_searchResultsPtr != null)
				&& ((int)m_sortMap[item] >= 0) && (m_searchResultsPtr.NumMatches > (int)m_sortMap[item]))
			{
				matchPtr = m_searchResultsPtr.GetMatch((int)m_sortMap[item]);
			}
			if (matchPtr != null)
			{
				if (subItem == 2)
				{
					if (matchPtr.TypeCategoryOfMatch == TypeCategories.TypeCategory_Step)
						imageIndex = 0;
					else if (matchPtr.TypeCategoryOfMatch == TypeCategories.TypeCategory_ADE)
						imageIndex = 1;
					else if (matchPtr.TypeCategoryOfMatch == TypeCategories.TypeCategory_Standard)
						imageIndex = 2;
				}
			}
		}

		private void FindResultsPaneCtrl_Load(object sender, System.EventArgs e)
		{
			// Sub-item images are added to the list's existing extended styles.
			int exStyle = mResultsListView.GetExtendedStyle();
			mResultsListView.SetExtendedStyle(exStyle | LVS_EX_SUBITEMIMAGES);

			return;
		}

		private void mTextBoxSplitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			OnUserMovedVertSplitter();
		}

		/// <summary>
		/// Runs after the user moves the splitter: a warnings box narrower than 20 pixels snaps
		/// fully closed; otherwise the current widths are recorded so later panel resizes keep the
		/// same proportion.
		/// </summary>
		void OnUserMovedVertSplitter()
		{
			if (mHandleSplitterMove)
			{
				if (mWarningsTextCtrl.Width < 20) // close the split if there's barely enough space to look at it
				{
					mTextBoxSplitterClosed = true;
					MoveSplitterProgrammatically(mTextBoxesPanel.Width - mTextBoxSplitter.Width);
				}
				else
				{
					mTextBoxSplitterClosed = false;
					mOrigLeftSplitViewWidth = mMatchedTextCtrl.Width;
					mOrigTotalSplitViewsWidth = Math.Max(mTextBoxesPanel.Width, 0);
				}
			}
		}

		/// <summary>
		/// Sets the left box width, never below 0, while the splitter handler is suppressed.
		/// </summary>
		private void MoveSplitterProgrammatically(int leftWidth)
		{
			mHandleSplitterMove = false;
			mMatchedTextCtrl.Width = Math.Max(leftWidth, 0);
			mHandleSplitterMove = true;
		}

		/// <summary>
		/// A closed split stays closed at any size and an open one keeps its proportion. Example:
		/// 300 of 600 recorded and the panel now 800 wide give 300 * 800 / 600 = 400.
		/// </summary>
		private void mTextBoxesPanel_Resize(object sender, System.EventArgs e)
		{
			if (mTextBoxSplitterClosed)
			{
				MoveSplitterProgrammatically(mTextBoxesPanel.Width - mTextBoxSplitter.Width);
			}
			else
			{
				if (mOrigTotalSplitViewsWidth > 0 && mOrigLeftSplitViewWidth >= 0)
				{
					int newSplitWidth = mOrigLeftSplitViewWidth * mTextBoxesPanel.Width / mOrigTotalSplitViewsWidth;
					MoveSplitterProgrammatically(newSplitWidth);
				}
			}
		}

		private void mResultsListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// you can't sort while we're still gettin results, because the idxs in the sort map are going to be invalid
			// if new matches appear and some in the middle are deleted...
			if (!m_searchStopped)
			{
				MainForm.MsgBox(MainForm.GetMainForm(), MainForm.RString("FIND_DIALOG", "NO_SORTING_WHILE_RUNNING_MSG"));
				return;
			}

			// If we had a sort applied, remove the indicator image from the previous sort column
			if (m_lastSortColumn >= 0)
				mResultsListView.SetColumnHeaderImage(m_lastSortColumn, -1);

			// Sorting cycles per column: a new column sorts ascending, a second click descending,
			// a third returns to search order. Header image 1, the up arrow, marks ascending and
			// 0, the down arrow, descending.
			if (e.Column == m_lastSortColumn)
			{
				// third click, so switch back to "no" sorting
				if (m_lastSortAscending == true)
					m_lastSortAscending = false;
				else
					m_lastSortColumn = -1;
			}
			else
			{
				m_lastSortColumn = e.Column;
				m_lastSortAscending = true;
			}

			// If we are sorting, show the new sort indicator image
			if (m_lastSortColumn >= 0)
				mResultsListView.SetColumnHeaderImage(m_lastSortColumn, m_lastSortAscending ? 1 : 0);

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			SortLVItems();
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			mResultsListView.Invalidate();

			// The matched-text box is refilled because the selected row may now show a different
			// match.
			UpdateMatchedText();
		}

		/// <summary>
		/// Passes column -1, which never equals a sort column, so the click handler clears the sort
		/// and restores search order; while a search runs the handler shows its message instead.
		/// </summary>
		private void ResetLVItemsToUnsorted()
		{
			// if the list is sorted, switch back to the search ordering
			if (m_lastSortColumn >= 0)
				mResultsListView_ColumnClick(this, new ColumnClickEventArgs(-1));
		}

		/// <summary>
		/// Sorts the row map with a comparer that reads the display text of each match index; with
		/// no sort column the identity order is restored.
		/// </summary>
		private void SortLVItems()
		{
			if (m_lastSortColumn >= 0)
			{
				// Construct the comparer, then call the builtin sort method.
				LVSortComparer pLVComp = new LVSortComparer(m_sortMap.Count, m_searchResultsPtr, mFindResultsType,
					m_showNamesForIndicies, m_lastSortColumn, m_lastSortAscending);
				m_sortMap.Sort(pLVComp);
			}
			else
			{
				for (int i = 0; i < m_sortMap.Count; i++)
					m_sortMap[i] = i;
			}
		}

		/// <summary>
		/// Bounds of a cell's label: when the cell has an icon, the icon width plus 2 pixels of
		/// spacing is cut from the left.
		/// </summary>
		Rectangle GetSubItemLabelRect(int listindex, int subitem)
		{
			Rectangle itemRect = mResultsListView.SubItemRect(listindex, subitem, SubItemRectArea.LVIR_BOUNDS);
			mResultsListView_QueryItemImage(listindex, subitem, out int imageIndex);
			if (imageIndex >= 0)
			{
				// there is an icon next to label;  exclude icon and spacing between it and label	
				Rectangle imageRect = mResultsListView.SubItemRect(listindex, subitem, SubItemRectArea.LVIR_ICON);
				itemRect.Width -= (imageRect.Width + 2);
				itemRect.X += (imageRect.Width + 2);
			}
			return itemRect;
		}

		/// <summary>
		/// Gives the tooltip the cell under the mouse, with its label rectangle and its full text.
		/// </summary>
		private bool mResultsListToolTip_QueryHasToolTip(Point location, out Rectangle areaToFit, out string tipText, out TSToolTip.TSToolTipFlags toolTipFlags)
		{
			areaToFit = new Rectangle(0, 0, 0, 0);
			tipText = "";
			toolTipFlags = 0;

			if (mResultsListView.ClientRectangle.Contains(location))
			{
				int subitem;
				int listindex = mResultsListView.SubItemHitTest(location.X, location.Y, out subitem);
				if (listindex >= 0)
				{
					areaToFit = GetSubItemLabelRect(listindex, subitem);
					// Need to set vertical padding because this listview control is 1 line high ("Multiline" property is false)
					mResultsListToolTip.SetVerticalPaddingBasedOnOneLineCellHeight(areaToFit.Height, true, false);
					mResultsListView_QueryItemText(listindex, subitem, out tipText);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the editor at a match. The match element is mapped to the property element to
		/// highlight, the location is validated against the current objects, and one location is
		/// built: in the execution context, in the file's data object for non-type matches, or
		/// inside the type definition for type matches. A COMException on the way is shown as a
		/// goto-failed message.
		/// </summary>
		void GotoLocationOfItem(int listViewIndex)
		{
			if (listViewIndex >= 0)
			{
				SearchMatch match = m_searchResultsPtr.GetMatch((int)m_sortMap[listViewIndex]);
				match.GetLocation(out int lookInElem, out int startChar, out int endChar);

				try
				{
					DocumentBase fileDoc = GetFileDocForMatch(listViewIndex);

					Locations locationsColl = MainForm.GetTSEngine().NewLocations();

					PropertyObjectElements element = PropertyObjectElements.PropertyObjectElement_None;
					switch (lookInElem)
					{
						case mcSearchElement_Comment:
							element = PropertyObjectElements.PropertyObjectElement_Comment;
							break;
						case mcSearchElement_Name:
							element = PropertyObjectElements.PropertyObjectElement_Name;
							break;
						case mcSearchElement_StringValue:
						case mcSearchElement_NumericValue:
						case mcSearchElement_BooleanValue:
							element = PropertyObjectElements.PropertyObjectElement_Value;
							break;
						case mcSearchElement_TypeName:
							element = PropertyObjectElements.PropertyObjectElement_None;
							break;
					}

					ExecutionDocument execDoc = fileDoc as ExecutionDocument;
					string locationStr = match.GetPropertyPath(false);
					string locationStrWithNames = match.GetPropertyPath(true);

					if (execDoc != null)
					{
						if (!PropertyObjectUtilities.ValidateLocation(execDoc.SequenceContext.AsPropertyObject(), locationStr, locationStrWithNames, MainForm.GetTSEngine()))
						{
							throw new COMException(MainForm.RString("FIND_DIALOG", "LOC_DOES_NOT_EXIST"), mcErr_OperationFailed);
						}

						locationsColl.AddExecutionLocation(execDoc.SequenceContext, locationStr, element, startChar, endChar);
					}
					else if (fileDoc.PropertyObjectFile != null)
					{
						if (!ValidateLocationInFile(fileDoc.PropertyObjectFile, locationStr, locationStrWithNames, match.TypeCategoryOfMatch))
						{
							throw new COMException(MainForm.RString("FIND_DIALOG", "LOC_DOES_NOT_EXIST"), mcErr_OperationFailed);
						}

						// Non-type locations are relative to the file's data object, so "Data" is
						// prefixed as a lookup string.
						if (match.TypeCategoryOfMatch == TypeCategories.TypeCategory_N_A)
						{
							// this is from the sequence file data prop obj
							string locationInData = MiscUtil.AddLookupStrings("Data", locationStr);
							locationsColl.AddFileLocation(fileDoc.PropertyObjectFile, locationInData, element, startChar, endChar);
						}
						else
						{
							// For type matches the first part of the path names the type
							// definition and the rest is the location inside it. When the rest
							// starts with '[' it is used as given; otherwise the root and the one
							// separator after it are removed from the path, so Root.Sub.X becomes
							// Sub.X when the root part is Root.
							string[] parseResults = MainForm.GetTSEngine().ParseLookupString(locationStr, mcParseLookupOption_SplitRoot);
							// parseResults[0] is the root object for the location
							// parseResults[1] is the rest of the location string
							string locStrInTypeDefinition = "";
							if (parseResults.Length > 1)
							{
								if (parseResults[1][0] == '[')
									locStrInTypeDefinition = parseResults[1];
								else
									locStrInTypeDefinition = locationStr.Remove(0, parseResults[0].Length + 1);
							}

							PropertyObject typeDef = MainForm.GetMainForm().Engine.GetTypeDefinition(parseResults[0]);
							locationsColl.AddTypeLocation(fileDoc.PropertyObjectFile, typeDef, locStrInTypeDefinition, element, startChar, endChar);
						}
					}

					locationsColl.GotoLocation(0);
				}
				catch (COMException e)
				{
					string warning = MainForm.RString("FIND_DIALOG", "GOTO_LOCATION_FAILED");
					warning = warning.Replace("%1", e.Message);
					MainForm.MsgBox(warning, MessageBoxIcon.Exclamation);
				}
			}
		}

		void mResultsListView_DoubleClick(object sender, EventArgs e)
		{
			GotoLocationOfSelectedItem();
		}

		private void mResultsListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				GotoLocationOfSelectedItem();
		}

		private void mReplaceTextBtn_Click(object sender, EventArgs e)
		{
			// do replacement stuff
			DoReplace(false);
		}

		private void mSkipToNextBtn_Click(object sender, EventArgs e)
		{
			GotoNextOrPrevious(true, false);
		}

		private void mReplaceValueBtn_Click(object sender, EventArgs e)
		{
			DoReplace(true);
		}

		/// <summary>
		/// Finds the document that owns a match. An associated document, set for execution
		/// searches, is used directly; an all-types search reselects that holder in the type
		/// palettes; otherwise a saved file is found by path among open documents and opened if
		/// needed, and an unsaved one by file id, with a localized not-found error if it is gone. A
		/// remaining null throws a COMException with an empty message.
		/// </summary>
		private DocumentBase GetFileDocForMatch(int listIdx)
		{
			DocumentBase fileDoc = mAssociatedDoc;

			if (fileDoc == null)
			{
				if (mIsAllTypesFileHolderSearch)
				{
					MainForm.GetMainForm().TypePalettes.SelectAllTypesFileHolder();
					fileDoc = MainForm.GetMainForm().TypePalettes as DocumentBase;
				}
				else
				{
					SearchMatch match = m_searchResultsPtr.GetMatch((int)m_sortMap[listIdx]);

					if (match.FilePath.Length != 0)
					{
						// if path exists and is saved, use this
						fileDoc = MainForm.GetMainForm().GetDocByFilePath(match.FilePath, true);
						if (fileDoc == null)
						{
							// file not opened, open
							fileDoc = MainForm.GetMainForm().OpenSequenceFileDoc(match.FilePath);
						}
					}
					else
					{
						// users, station globals, the workspace, types are located in this bucket
						fileDoc = MainForm.GetMainForm().GetDocByFileId(match.FileId, true);
						if (fileDoc == null)
						{
							string warning = MainForm.RString("FIND_DIALOG", "UNSAVED_FILE_NOLONGER_EXISTS");
							warning = warning.Replace("%1", match.FileDisplayName);
							throw new COMException(warning, mcErr_NotFound);
						}
					}
				}
			}

			if (fileDoc == null)
			{
				throw new COMException("", mcErr_NotFound);
			}

			return fileDoc;
		}

		/// <summary>
		/// Adapter whose IsDone lets CancellableWaitForSomethingDialog finish once the sequence
		/// file has stopped executing.
		/// </summary>
		public class WaitingForSequenceFileNoLongerExecuting
		{
			// this class is used with CancellableWaitForSomethingDialog
			private SequenceFile mSequenceFile;

			public WaitingForSequenceFileNoLongerExecuting(SequenceFile sequenceFile)
			{
				mSequenceFile = sequenceFile;
			}

			public bool IsDone()
			{
				return !mSequenceFile.IsExecuting;
			}
		}

		/// <summary>
		/// One replacement for undo: the engine match index, the matched text before the edit and
		/// the replacement text after it.
		/// </summary>
		public class ReplaceUndoItemData
		{
			public ReplaceUndoItemData(int matchIndex, string previousValue, string newValue)
			{
				mMatchIndex = matchIndex;
				mPreviousValue = previousValue;
				mNewValue = newValue;
			}

			public int mMatchIndex;
			public string mPreviousValue;
			public string mNewValue;
		};

		// this is a list of replacements
		private class ReplaceUndoItem : IUndoItem
		{
			// use this to access the undo stack we're on
			private UndoStack mUndoStack;
			private bool mRefreshEnabled;
			private FindResultsPaneCtrl mFindResultsPane;
			/// <summary>
			/// ChangeCount of the pane when the replace was made; Undo and Redo compare it with the
			/// pane's current count.
			/// </summary>
			private int mFindResultsPaneChangeCount;
			private List<ReplaceUndoItemData> mUndoItemDataList;
			private bool mReplaceValue;

			/// <summary>
			/// Undo entry for one document's group of replacements. It changes nothing in the files
			/// itself, the engine items merged with it in DoReplace do that; it only rewrites the
			/// pane's matches.
			/// </summary>
			public ReplaceUndoItem(FindResultsPaneCtrl findResultsPane, List<ReplaceUndoItemData> undoItemDataList, bool replaceValue)
			{
				mFindResultsPane = findResultsPane;
				mFindResultsPaneChangeCount = findResultsPane.ChangeCount;
				mUndoItemDataList = undoItemDataList;
				mReplaceValue = replaceValue;
			}

			// IUndoItem methods

			public bool CanRedo { get { return true; } }

			public bool CanUndo { get { return true; } }

			/// <summary>
			/// Reports no edited file or objects and zero change counts of its own.
			/// </summary>
			public PropertyObjectFile EditedFile { get { return null; } }

			public PropertyObject[] EditedObjects { get { return new PropertyObject[] {}; } }

			public void Redo()
			{
				// only update the pane if it still shows the same search
				if (mFindResultsPane.ChangeCount == mFindResultsPaneChangeCount)
				{
					mFindResultsPane.SelectAndUpdateItemsForUndoOrRedo(mUndoItemDataList, mReplaceValue, false);
				}
			}

			public string RedoDescription { get { return ""; } }

			public EditKinds RedoEditKind { get { return 0; } }

			public Locations PostEditLocations { get { return MiscUtil.NewUndoRedoLocations(MainForm.GetTSEngine()); } }

			public bool RefreshEnabled { get { return mRefreshEnabled; } set { mRefreshEnabled = value; } }

			public void Undo()
			{
				// only update the pane if it still shows the same search
				if (mFindResultsPane.ChangeCount == mFindResultsPaneChangeCount)
				{
					mFindResultsPane.SelectAndUpdateItemsForUndoOrRedo(mUndoItemDataList, mReplaceValue, true);
				}
			}

			public string UndoDescription { get { return ""; } }

			public EditKinds UndoEditKind { get { return 0; } }

			public Locations PreEditLocations { get { return MiscUtil.NewUndoRedoLocations(MainForm.GetTSEngine()); } }
			
			public UndoStack UndoStack
			{
				get { return mUndoStack; }
				set { mUndoStack = value; }
			}
			public int PreEditChangeCount { get { return 0; } }
			public int PostEditChangeCount { get { return 0; } }
		};

		// each item in undoItemDataList holds the index of the replaced match together with its previous and new value,
		// so the matches don't need to be found again.
		public void SelectAndUpdateItemsForUndoOrRedo(List<ReplaceUndoItemData> undoItemDataList, bool replaceValue, bool undo)
		{
			ResetLVItemsToUnsorted(); // sort stuff is invalid for this undo / redo.  revert list to search ordering.

			// With the list in search order row i shows match i, so each stored match index can be
			// selected directly as a row.
			mResultsListView.SelectedIndices.Clear();
			foreach (ReplaceUndoItemData undoItemData in undoItemDataList)
			{
				// update the UI for replaced items
				mResultsListView.SelectItem(undoItemData.mMatchIndex, true);

				// Undo writes the old text back into the match, redo the replacement text.
				SearchMatch match = m_searchResultsPtr.GetMatch(undoItemData.mMatchIndex);
				if (replaceValue)
					match.UpdateForReplaceValue(undo ? undoItemData.mPreviousValue : undoItemData.mNewValue);
				else
					match.UpdateForReplace(undo ? undoItemData.mPreviousValue : undoItemData.mNewValue);
			}

			mResultsListView.Invalidate();
			UpdateMatchedText();
			mReplaceTextBtn.Focus();
		}

		// compares two match indices by the text shown in the sort column
		private class LVSortComparer : IComparer
		{
			public SearchResults m_searchResultsPtr;
			public FindResultsTypes m_findResultsType;
			public bool m_showNamesForIndicies;
			public int m_sortColumn;
			public bool m_sortAscending;
			public ArrayList m_cachedStrings = new ArrayList();

			/// <summary>
			/// One cache slot per match index, all empty at the start.
			/// </summary>
			public LVSortComparer(int numItems, SearchResults searchResultsPtr, FindResultsTypes findResultsType, bool showNamesForIndices, int sortColumn, bool sortAscending)
			{
				m_searchResultsPtr = searchResultsPtr;
				m_findResultsType = findResultsType;
				m_showNamesForIndicies = showNamesForIndices;
				m_sortColumn = sortColumn;
				m_sortAscending = sortAscending;
				for (int i = 0; i < numItems; i++)
					m_cachedStrings.Add(string.Empty);
			}

			/// <summary>
			/// Compares two match indices by the text their rows show in the sort column. Texts are
			/// cached per index with the empty string meaning not yet read, so most texts are
			/// fetched once per sort, while empty texts are fetched again on each comparison.
			/// Outside find in files column 1 leaves both texts empty, so all rows compare equal.
			/// String.CompareTo is used and negated for descending.
			/// </summary>
			public int Compare(object x, object y)
			{
				int xIndex = (int)x;
				int yIndex = (int)y;
				object xText = m_cachedStrings[xIndex];
				object yText = m_cachedStrings[yIndex];
				SearchMatch xMatch = null;
				SearchMatch yMatch = null;

				// only look up the matches whose text isn't cached yet
				if ((string)xText == string.Empty)
					xMatch = m_searchResultsPtr.GetMatch(xIndex);
				if ((string)yText == string.Empty)
					yMatch = m_searchResultsPtr.GetMatch(yIndex);

				switch (m_sortColumn)
				{
					case 1:
						if (m_findResultsType == FindResultsTypes.FindResultsType_FindInFiles)
						{
							if (xMatch != null)
								xText = GetSearchResultFilePathDisplayString(xMatch);
							if (yMatch != null)
								yText = GetSearchResultFilePathDisplayString(yMatch);
						}
						break;
					case 2:
						if (xMatch != null)
							xText = xMatch.GetPropertyPath(m_showNamesForIndicies);
						if (yMatch != null)
							yText = yMatch.GetPropertyPath(m_showNamesForIndicies);
						break;
					case 3:
						if (xMatch != null)
							xText = GetSearchResultPropertyValueDisplayString(xMatch);
						if (yMatch != null)
							yText = GetSearchResultPropertyValueDisplayString(yMatch);
						break;
					case 4:
						if (xMatch != null)
							xText = GetSearchResultElementTypeDisplayString(xMatch);
						if (yMatch != null)
							yText = GetSearchResultElementTypeDisplayString(yMatch);
						break;
				}

				m_cachedStrings[xIndex] = xText;
				m_cachedStrings[yIndex] = yText;

				if (m_sortAscending)
					return ((string)xText).CompareTo((string)yText);
				return -((string)xText).CompareTo((string)yText);
			}
		}

		/// <summary>
		/// Undefined means no search; it also makes ResizeColumns leave every column at width 0.
		/// </summary>
		public enum FindResultsTypes
		{
			FindResultsType_Undefined = 0,
			FindResultsType_FindInFiles = 1,
			FindResultsType_WholeFile = 2,
			FindResultsType_TypeView = 3,
			FindResultsType_SequenceView = 4,
			FindResultsType_ExecutionContextView = 5,
			FindResultsType_Other = 6,
		}
		#endregion
	}
}
