/*
 * Shows every type name the TestStand engine reports in a two-column list view, with the second
 * column holding the type's category. It preselects the names found in a comma-separated input
 * string and scrolls the first match into view. When OK is clicked, the selected names are joined
 * into mSelectedTypes for the caller to read. Clicking a column header re-sorts the rows through
 * the nested comparer. The constructor must run InitializeComponent first, because every later
 * step works on the controls it creates.
 */
namespace SeqEdit
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices; 
	using NationalInstruments.TestStand.Interop.API;

	public class SelectTypesDlg : System.Windows.Forms.Form
	{
		//*************************
		// Code for dlg initialization and form creation
		//
		private const int WM_VSCROLL = 0x0115;
		private const int SB_BOTTOM = 7;
		private const int TypeSelectionHelpTopic = 2460;

		/// <summary>
		/// The dialog's result: it starts empty and is only filled by mOkBtn_Click, which appends
		/// to whatever it already holds.
		/// </summary>
		public string mSelectedTypes = "";

		private System.Windows.Forms.Button mHelpBtn;
		private System.Windows.Forms.Button mCancelBtn;
		private System.Windows.Forms.Button mOkBtn;
		private System.Windows.Forms.ListView mTypesListView;
		private System.Windows.Forms.SortOrder mLastSortOrder;
		private System.ComponentModel.Container components;
		/// <summary>
		/// A value of -1 means no column has been sorted yet, so the first header click on either
		/// column sorts ascending.
		/// </summary>
		private int mLastSortColumn = -1;

		public SelectTypesDlg(string initiallySelectedTypes)
		{
			InitializeComponent();

			Text = MainForm.RString ("SELECT_TYPES_DLG", "TITLE");

			mOkBtn.Text = MainForm.RString ("COMMON_DLG", "OK_BTN_LABEL");
			mHelpBtn.Text = MainForm.RString ("COMMON_DLG", "HELP_BTN_LABEL");
			mCancelBtn.Text = MainForm.RString ("COMMON_DLG", "CANCEL_BTN_LABEL");

			// Columns
			int nameColumnWidth = Math.Max (mTypesListView.ClientSize.Width / 2, 50);
			// The name column gets half the client width, but at least 50. The category column
			// gets the rest minus a scroll bar, but at least 10. For a 484-pixel client width and
			// a 17-pixel scroll bar, that gives 242 and 225.
			mTypesListView.Columns.Add (MainForm.RString ("SELECT_TYPES_DLG", "TYPE_NAMES_HDR"), nameColumnWidth, HorizontalAlignment.Left);
			mTypesListView.Columns.Add (MainForm.RString ("SELECT_TYPES_DLG", "TYPE_CATEGORY_HDR"), 
				Math.Max (mTypesListView.ClientSize.Width - (nameColumnWidth + SystemInformation.VerticalScrollBarWidth), 10), HorizontalAlignment.Left);

			// Insert the types available, which are obtained from the TestStand engine
			string[] typesAvailable = MainForm.GetTSEngine().GetTypeNames();
		
			// Create list of the currently selected types
			ArrayList initiallySelectedTypesList = new ArrayList();
			// The input is split at "," into a list, and each engine type name is then matched
			// against it without regard to case.
			NationalInstruments.TestStand.TSUtils.MiscUtil.StringToList(initiallySelectedTypesList, initiallySelectedTypes, ",");

			int firstSelectedItemIndex = -1;
			foreach (string type in typesAvailable)
			{
				ListViewItem item = mTypesListView.Items.Add(type);
				PropertyObject typeDefinition = MainForm.GetTSEngine().GetTypeDefinition(type);
				// A null definition, or a category other than the three below, adds no sub-item.
				// Such rows then sort by empty category text.
				if (typeDefinition != null)
				{
					switch (typeDefinition.TypeCategory)
					{
						case NationalInstruments.TestStand.Interop.API.TypeCategories.TypeCategory_StepTypes:
							item.SubItems.Add(MainForm.RString ("SELECT_TYPES_DLG", "STEP_TYPE"));
							break;
						case NationalInstruments.TestStand.Interop.API.TypeCategories.TypeCategory_CustomDataTypes:
							item.SubItems.Add(MainForm.RString ("SELECT_TYPES_DLG", "CUST_TYPE"));
							break;
						case NationalInstruments.TestStand.Interop.API.TypeCategories.TypeCategory_StandardDataTypes:
							item.SubItems.Add(MainForm.RString ("SELECT_TYPES_DLG", "STANDARD_TYPE"));
							break;
					}
				}
				// The currently selected types should be highlighted
				if (StringInArrayCaseInsensitive(type, initiallySelectedTypesList))
				{
					item.Selected = true;
					// HideSelection is false, so these highlights show even before the list has
					// focus. Each match takes the focus, so the last matched item ends up focused.
					item.Focused = true;

					// Remember the first selected item so that the user can
					// at least see one currently selected type.
					if (firstSelectedItemIndex < 0) firstSelectedItemIndex = item.Index;
				}
			}

			if (firstSelectedItemIndex >= 0)
			{
				// Scroll to the bottom first so that the first selected item is brought into view near the top
				Win32Interop.WindowsFunction.SendMessage(new HandleRef(mTypesListView, mTypesListView.Handle), WM_VSCROLL, new IntPtr(SB_BOTTOM), IntPtr.Zero);
				mTypesListView.EnsureVisible(firstSelectedItemIndex);
			}
		} // End SelectTypesDlg() constructor.

		/// <summary>
		/// Linear scan of the list, which returns false when the list is empty.
		/// </summary>
		static private bool StringInArrayCaseInsensitive (string stringToFind, ArrayList array)
		{
			foreach (string curItem in array)
			{
				if (NationalInstruments.TestStand.TSUtils.MiscUtil.StringEqualsIgnoreCase(curItem, stringToFind))
				{
					return true;
				}
			}
			return false;
		}


		//Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// OK and Cancel carry DialogResult values, so either one closes the dialog. OK's Click
		/// handler runs first and fills mSelectedTypes.
		/// </summary>
		private void InitializeComponent()
		{
			this.mHelpBtn = new System.Windows.Forms.Button();
			this.mCancelBtn = new System.Windows.Forms.Button();
			this.mOkBtn = new System.Windows.Forms.Button();
			this.mTypesListView = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// mHelpBtn
			// 
			this.mHelpBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mHelpBtn.Location = new System.Drawing.Point(16, 312);
			this.mHelpBtn.Name = "mHelpBtn";
			this.mHelpBtn.TabIndex = 6;
			this.mHelpBtn.Text = "HELP";
			this.mHelpBtn.Click += new System.EventHandler(this.mHelpBtn_Click);
			// 
			// mCancelBtn
			// 
			this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelBtn.Location = new System.Drawing.Point(432, 312);
			this.mCancelBtn.Name = "mCancelBtn";
			this.mCancelBtn.TabIndex = 5;
			this.mCancelBtn.Text = "CANCEL";
			// 
			// mOkBtn
			// 
			this.mOkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mOkBtn.Location = new System.Drawing.Point(352, 312);
			this.mOkBtn.Name = "mOkBtn";
			this.mOkBtn.TabIndex = 4;
			this.mOkBtn.Text = "OK_BTN";
			this.mOkBtn.Click += new System.EventHandler(this.mOkBtn_Click);
			// 
			// mTypesListView
			// 
			this.mTypesListView.FullRowSelect = true;
			this.mTypesListView.HideSelection = false;
			this.mTypesListView.Location = new System.Drawing.Point(16, 16);
			this.mTypesListView.Name = "mTypesListView";
			this.mTypesListView.Size = new System.Drawing.Size(488, 280);
			this.mTypesListView.TabIndex = 7;
			this.mTypesListView.View = System.Windows.Forms.View.Details;
			this.mTypesListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.mTypesListView_ColumnClick);
			// 
			// SelectTypesDlg
			// 
			this.AcceptButton = this.mOkBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mCancelBtn;
			this.ClientSize = new System.Drawing.Size(522, 352);
			this.Controls.Add(this.mTypesListView);
			this.Controls.Add(this.mHelpBtn);
			this.Controls.Add(this.mCancelBtn);
			this.Controls.Add(this.mOkBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectTypesDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SELECT TYPES:";
			this.ResumeLayout(false);

		} // end InitializeComponent() method.

		//***************
		// Code for message handling
		//

 		private void mHelpBtn_Click(System.Object sender, System.EventArgs e) 
		{
			// Opens the engine's help at this dialog's topic number.
			NationalInstruments.TestStand.TSUtils.TSHelpManager.DisplayHelpTopic( MainForm.GetTSEngine(), TypeSelectionHelpTopic);
		}

		private void mOkBtn_Click(object sender, System.EventArgs e) 
		{
			foreach (ListViewItem item in mTypesListView.SelectedItems)
			{
				// The separator goes before every name but the first, so selecting A then B yields
				// "A, B".
				if (mSelectedTypes != "") mSelectedTypes += "," + " ";
				mSelectedTypes += item.Text;
			}
		}

		// The following class is used in mTypesListView_ColumnClick() ...
		class TypesListViewItemComparer : IComparer 
		{
			//-- Data Members Begin -- 
			private SortOrder _sortOrder;
			private int _column;

			//-- Data Members End -- 

			//-- Function Members Begin -- 
			public TypesListViewItemComparer(SortOrder sortOrder, int column)
			{
				_sortOrder = sortOrder;
				_column = column;
			}

			public int Compare(object x, object y)
			{
				// SubItems[0] is the item's own text. A row lacking the requested column compares
				// as "", which puts it first when ascending and last when descending.
				string xString = _column < ((ListViewItem)x).SubItems.Count ? ((ListViewItem)x).SubItems[_column].Text : "";
				string yString = _column < ((ListViewItem)y).SubItems.Count ? ((ListViewItem)y).SubItems[_column].Text : "";
				if (_sortOrder == SortOrder.Ascending)
				{
					return String.Compare(xString, yString, System.StringComparison.InvariantCulture);
				}
				else if (_sortOrder == SortOrder.Descending)
				{
					return String.Compare(yString, xString, System.StringComparison.InvariantCulture);
				}
				else
				{
					// The click handler never passes None, but if it did, every pair would compare
					// equal.
					return 0;
				}
			}
			//-- Function Members End -- 
		} // End Class TypesListViewItemComparer

		private void mTypesListView_ColumnClick(System.Object sender, System.Windows.Forms.ColumnClickEventArgs e) 
		{
			// A new column always starts ascending, and repeated clicks on the same column
			// alternate the direction.
			if (mLastSortColumn != e.Column) // if clicked on a different column...
			{
				mLastSortColumn = e.Column;
				mLastSortOrder = SortOrder.Ascending;
			}
			else  // if clicked on the same column, toggle between ascending and descending...
			{
				switch (mLastSortOrder)
				{
					case SortOrder.Ascending: mLastSortOrder = SortOrder.Descending; break;
					case SortOrder.Descending: mLastSortOrder = SortOrder.Ascending; break;
					case SortOrder.None: default: mLastSortOrder = SortOrder.Ascending; break;
				}
			}

			// Copying to an ArrayList allows us to sort the items...
			ArrayList itemsArrayList = new ArrayList();
			foreach (ListViewItem item in mTypesListView.Items) itemsArrayList.Add(item);

			//Sort the items in the ArrayList
			itemsArrayList.Sort(new TypesListViewItemComparer(mLastSortOrder, mLastSortColumn));
			
			// Remove all the existing items from the listView.. and place sorted items into listView
			mTypesListView.Items.Clear();
			foreach (ListViewItem item in itemsArrayList) mTypesListView.Items.Add(item);
		} // end mTypesListView_ColumnClick method.
	} // End Class SelectTypesDlg: System.Windows.Forms.Form
}
