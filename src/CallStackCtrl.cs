/*
 * A docked panel that shows the call stack of one ExecutionDocument at a time in a TestStand list
 * box and lets the user open the sequence file of a selected frame. AssociateWithDoc clears the
 * previous document's call-stack connection before connecting the new one. Opening a file, or
 * building the menu caption for it, is allowed only when the execution is paused and an item is
 * selected. The selected index is passed as the frame index to the foreground thread's
 * GetSequenceContext.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class CallStackCtrl : MainFormDockedCtrlBase, IHelpSupport
    {
        public CallStackCtrl()
        {
            InitializeComponent();
            // The list box starts disabled until an execution is associated with it.
            mCallStackListBox.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            mCallStackListBox.Borders.FrameEdgeStyle = (EdgeStyles)6;
            // The frame colour follows the theme's grid line colour, converted to a Win32 colour
            // value for the ActiveX control.
            mCallStackListBox.Borders.FrameEdgeUIStyleColor = (uint)ColorTranslator.ToWin32(UITheme.GridLineColor);
        }
        
        protected override void OnGotFocus(EventArgs e)
        {
            // Passes focus on to the list box so that keyboard input reaches the call stack.
            mCallStackListBox.Focus();
            base.OnGotFocus(e);
        }
        
        public void AssociateWithDoc(ExecutionDocument exeDoc)
        {
            // Dissolve previous association
            if (mCurrAssociatedDoc != null && !mCurrAssociatedDoc.Disposing && !mCurrAssociatedDoc.IsDisposed)
            {
                // Disposed or disposing documents are skipped. Otherwise the old connection is
                // cleared so it stops driving this list box.
                mCurrAssociatedDoc.mExecutionViewManager.Connections.CallStack.Clear();
                mCallStackListBox.Enabled = false;
            }

            // Set new association.
            mCurrAssociatedDoc = exeDoc;
            // Passing null only detaches: the old connection is cleared and nothing new is
            // connected.
            if (mCurrAssociatedDoc != null && !mCurrAssociatedDoc.Disposing && !mCurrAssociatedDoc.IsDisposed)
            {
                mCurrAssociatedDoc.mExecutionViewManager.ConnectCallStack(mCallStackListBox);
            }
        }
        
        private NationalInstruments.TestStand.Interop.UI.Ax.AxListBox mCallStackListBox;
        private ExecutionDocument mCurrAssociatedDoc;
        private System.ComponentModel.Container components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallStackCtrl));
            this.mCallStackListBox = new NationalInstruments.TestStand.Interop.UI.Ax.AxListBox();
            ((System.ComponentModel.ISupportInitialize)(this.mCallStackListBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mCallStackListBox
            // 
            this.mCallStackListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mCallStackListBox.Location = new System.Drawing.Point(0, 0);
            this.mCallStackListBox.Name = "mCallStackListBox";
            this.mCallStackListBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mCallStackListBox.OcxState")));
            this.mCallStackListBox.Size = new System.Drawing.Size(568, 256);
            this.mCallStackListBox.TabIndex = 6;
            this.mCallStackListBox.CreateContextMenu += new NationalInstruments.TestStand.Interop.UI.Ax._ListBoxEvents_CreateContextMenuEventHandler(this.mCallStackListBox_CreateContextMenu);
            // 
            // CallStackCtrl
            // 
            this.Controls.Add(this.mCallStackListBox);
            this.Name = "CallStackCtrl";
            this.Size = new System.Drawing.Size(568, 256);
            ((System.ComponentModel.ISupportInitialize)(this.mCallStackListBox)).EndInit();
            this.ResumeLayout(false);
        }

        public string HelpFilePath
        {
            get { return string.Empty; }
        }

        public int HelpID
        {
            get { return 9402; }
        }

        private void mCallStackListBox_CreateContextMenu(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ListBoxEvents_CreateContextMenuEvent e)
        {
            // The event's x and y are relative to the list box, so they are converted to screen
            // coordinates for the menu position.
            MainForm.GetMainForm().mMenuManager.ShowContextMenu(mCallStackListBox, "CALL_STACK_CONTEXT_MENU", mCallStackListBox.PointToScreen(new Point(e.x, e.y)));
        }

        /// <summary>
        /// Needs an associated document, a paused execution and a non-negative selection index;
        /// otherwise the stack frames cannot be used.
        /// </summary>
        public bool CanOpenSequenceFileForSelectedItem()
        {
            // Ensure that the ListBox has a selected item.
            return (mCurrAssociatedDoc != null &&
                    mCurrAssociatedDoc.mExecutionViewManager.RunState == ExecutionRunStates.ExecRunState_Paused &&
                    mCallStackListBox.ItemIndex >= 0);            
        }
        
        public void OpenSequenceFileForSelectedItem()
        {
            if (CanOpenSequenceFileForSelectedItem())
            {
                int frameDepth;
                int itemIndex = mCallStackListBox.ItemIndex;
                // The list box row index is used directly as the call-stack frame index;
                // frameDepth is not used.
                SequenceContext seqContext = mCurrAssociatedDoc.mExecutionViewManager.Execution.ForegroundThread.GetSequenceContext(itemIndex, out frameDepth);

                //Open the associated sequence file.
                MainForm.GetMainForm().OpenSequenceFileDoc(seqContext.SequenceFile);
            }
        }
        
        public string GetOpenSequenceFileCaptionForItem()
        {
            // This disabled caption is returned unchanged whenever the selected item cannot be
            // opened.
            string result = MainForm.RString("SEQEDIT_MENUS", "STACK_OPEN_FILE_DISABLED");

            if (CanOpenSequenceFileForSelectedItem())
            {
                int frameDepth;
                int itemIndex = mCallStackListBox.ItemIndex;
                SequenceContext seqContext = mCurrAssociatedDoc.mExecutionViewManager.Execution.ForegroundThread.GetSequenceContext(itemIndex, out frameDepth);

                string filepath = seqContext.SequenceFile.AsPropertyObjectFile().DisplayName;
                result = MainForm.RString("SEQEDIT_MENUS", "STACK_OPEN_FILE");
                // The "%1" placeholder is replaced with the file's display name, not its full
                // path.
                result = result.Replace("%1", filepath);
            }

            return result;
        }
   }
}
