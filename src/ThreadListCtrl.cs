/*
 * Dock control around a TestStand list box that shows the threads of one execution document at a
 * time. AssociateWithDoc clears the previous document's thread-list connection and disables the
 * box before connecting the new document's execution view manager. The box starts disabled, and
 * help is a fixed id with an empty file path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public class ThreadListCtrl : MainFormDockedCtrlBase, IHelpSupport
	{
		private NationalInstruments.TestStand.Interop.UI.Ax.AxListBox mThreadListBox;
		private ExecutionDocument mCurrAssociatedDoc;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ThreadListCtrl()
		{
			InitializeComponent();
			mThreadListBox.Enabled = false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			mThreadListBox.Borders.FrameEdgeStyle = EdgeStyles.EdgeStyle_UIStyle;//The default grid line color for Infragistics was a little off-color for the gray background.
			mThreadListBox.Borders.FrameEdgeUIStyleColor = (uint)ColorTranslator.ToWin32(NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.GridLineColor);
		}

		/// <summary>
		/// Forwards focus to the list box so keyboard input reaches it.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			mThreadListBox.Focus();
			base.OnGotFocus(e);
		}

		
		/// <summary>
		/// Either document may be null. A document that is disposing or already disposed is neither
		/// cleared nor connected.
		/// </summary>
		public void AssociateWithDoc(ExecutionDocument exeDoc)
		{
			if (mCurrAssociatedDoc != null &&!mCurrAssociatedDoc.Disposing && !mCurrAssociatedDoc.IsDisposed)
			{
				mCurrAssociatedDoc.mExecutionViewManager.Connections.ThreadList.Clear();
				mThreadListBox.Enabled = false;
			}
			
			mCurrAssociatedDoc = exeDoc;
			if (mCurrAssociatedDoc != null && !mCurrAssociatedDoc.Disposing && !mCurrAssociatedDoc.IsDisposed)
			{
				mCurrAssociatedDoc.mExecutionViewManager.ConnectThreadList(mThreadListBox);
			}
		}
		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThreadListCtrl));
			this.mThreadListBox = new NationalInstruments.TestStand.Interop.UI.Ax.AxListBox();
			((System.ComponentModel.ISupportInitialize)(this.mThreadListBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mThreadListBox
			// 
			this.mThreadListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mThreadListBox.Location = new System.Drawing.Point(0, 0);
			this.mThreadListBox.Name = "mThreadListBox";
			this.mThreadListBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mThreadListBox.OcxState")));
			this.mThreadListBox.Size = new System.Drawing.Size(544, 224);
			this.mThreadListBox.TabIndex = 7;
			// 
			// ThreadListCtrl
			// 
			this.Controls.Add(this.mThreadListBox);
			this.Name = "ThreadListCtrl";
			this.Size = new System.Drawing.Size(544, 224);
			((System.ComponentModel.ISupportInitialize)(this.mThreadListBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region IHelpSupport Members
		public string HelpFilePath
		{
			get { return string.Empty; }
		}

		public int HelpID
		{
			get { return 9403; }
		}

		#endregion
	}
}
