namespace SeqEditQuickDrop
{
	partial class QuickDropUI
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox mSearchBox;
		private System.Windows.Forms.ComboBox mGroupToDrop;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ListView mListView;
		private System.Windows.Forms.ImageList mImageList;
		private System.Windows.Forms.ColumnHeader mColumn;

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickDropUI));
			this.mSearchBox = new System.Windows.Forms.TextBox();
			this.mGroupToDrop = new System.Windows.Forms.ComboBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.mListView = new System.Windows.Forms.ListView();
			this.mColumn = new System.Windows.Forms.ColumnHeader();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mSearchBox
			// 
			resources.ApplyResources(this.mSearchBox, "mSearchBox");
			this.mSearchBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mSearchBox.Name = "mSearchBox";
			this.mSearchBox.TextChanged += new System.EventHandler(this.mSearchBox_TextChanged);
			this.mSearchBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mSearchBox_KeyPress);
			this.mSearchBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.mSearchBox_PreviewKeyDown);
			// 
			// mGroupToDrop
			// 
			resources.ApplyResources(this.mGroupToDrop, "mGroupToDrop");
			this.mGroupToDrop.BackColor = System.Drawing.SystemColors.Window;
			this.mGroupToDrop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mGroupToDrop.ForeColor = System.Drawing.SystemColors.WindowText;
			this.mGroupToDrop.FormattingEnabled = true;
			this.mGroupToDrop.Name = "mGroupToDrop";
			this.mGroupToDrop.SelectedIndexChanged += new System.EventHandler(this.mGroupToDrop_SelectedIndexChanged);
			this.mGroupToDrop.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mSearchBox_KeyPress);
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.mGroupToDrop, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.mListView, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// mListView
			// 
			resources.ApplyResources(this.mListView, "mListView");
			this.mListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.mColumn});
			this.mListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.mListView.MultiSelect = false;
			this.mListView.Name = "mListView";
			this.mListView.UseCompatibleStateImageBehavior = false;
			this.mListView.View = System.Windows.Forms.View.Details;
			this.mListView.VirtualMode = true;
			this.mListView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.mListView_RetrieveVirtualItem);
			this.mListView.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.mListView_SearchForVirtualItem);
			this.mListView.SelectedIndexChanged += new System.EventHandler(this.mListToFilter_SelectedIndexChanged);
			this.mListView.DoubleClick += new System.EventHandler(this.mListToFilter_DoubleClick);
			this.mListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mListToFilter_KeyPress);
			this.mListView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.mListToFilter_PreviewKeyDown);
			this.mListView.Resize += new System.EventHandler(this.mListView_Resize);
			// 
			// mColumn
			// 
			resources.ApplyResources(this.mColumn, "mColumn");
			// 
			// mImageList
			// 
			this.mImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.mImageList, "mImageList");
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// QuickDropUI
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.mSearchBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QuickDropUI";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuickDropUI_FormClosing);
			this.Load += new System.EventHandler(this.QuickDropUI_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
