using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.SeqEdit.Support;


namespace SeqEdit
{
	/// <summary>
	/// Summary description for SequenceList.
	/// </summary>
	public class SequenceList : NationalInstruments.TestStand.Interop.UI.Ax.AxListBox, 
        NationalInstruments.TestStand.TSUtils.IEditSupport, 
        NationalInstruments.TestStand.TSUtils.IHelpSupport, 
        NationalInstruments.TestStand.TSUtils.IFocusObjectSupport
	{

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// The constructor only runs designer setup; border styling waits for OnCreateControl,
        /// because the ActiveX Borders object is not available before then.
        /// </summary>
        public SequenceList()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on explicit disposal; the finalizer path leaves
			// managed objects to the garbage collector.
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        protected override void OnCreateControl()
        {
            // The base creates the ActiveX control first, so the Borders object exists before its
            // style is set.
            base.OnCreateControl();
            Borders.FrameEdgeStyle = NationalInstruments.TestStand.Interop.UI.EdgeStyles.edgeUISunken;
            // ToWin32 returns a signed COLORREF int, and the border property takes an unsigned
            // value, hence the cast. Using the theme's grid line color keeps this frame matching
            // the grid lines drawn elsewhere.
            Borders.FrameEdgeUIStyleColor = (uint)ColorTranslator.ToWin32(NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.GridLineColor); 
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.Name = "SequenceList";
            this.Size = new System.Drawing.Size(232, 192);
		}
		#endregion

        /// <summary>
        /// Returns the AxSequenceFileViewMgr from the parent MDI Child
        /// (Sequence File Document).
        /// </summary>
        private NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr GetSeqFileViewMgr()
        {
            // Stays null until an enclosing SequenceFileDocument is found.
            SequenceFileDocument item = null;
            
            // The walk tests each control's parent, starting from this one, so the nearest
            // enclosing SequenceFileDocument is used however deeply this list is nested inside it.
            for (Control parent = this; parent.Parent != null; parent = parent.Parent)
            {
                if (parent.Parent is SequenceFileDocument)
                {
                    item = parent.Parent as SequenceFileDocument;
                    break;
                }
            }

            // Every edit, command and focus member below reaches the manager through here, so this
            // list must be hosted inside a SequenceFileDocument when they are called.
            return item.mSeqFileMgr;
        }

        #region IEditSupport Methods

        /// <summary>
        /// Determines if we can do a certain command.
        /// </summary>
        /// <param name="command">The command in question.  See CommandKinds.</param>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds command)
        {
            // Index 0 asks for the first command of this kind. Enabled state comes from the
            // manager each time, so the list keeps no command state of its own.
            return GetSeqFileViewMgr().GetCommand(command, 0).Enabled;
        }

        /// <summary>
        /// Execute a certain command.
        /// </summary>
        /// <param name="command">The command in question.  See CommandKinds.</param>
        public void DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds command)
        {
            // defaultUI true lets the command show its own dialogs, such as a rename prompt or a
            // delete confirmation, rather than acting silently.
            GetSeqFileViewMgr().GetCommand(command, 0).Execute(defaultUI: true);
        }

        /// <summary>
        /// Determines if we can do a copy operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanCopy()
        {
            // Each Can/Do pair passes the same CommandKinds value, so menu enabling and execution
            // stay consistent. A new edit operation needs one matching kind in both of its
            // methods.
            return CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eCopyCmd);
        }

        /// <summary>
        /// Execute a Copy operation.
        /// </summary>
        public void DoCopy()
        {
            DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eCopyCmd);
        }

        /// <summary>
        /// Determines if we can do a delete operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanDelete()
        {
            return CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eDeleteCmd);
        }

        /// <summary>
        /// Execute a delete operation.
        /// </summary>
        public void DoDelete()
        {
            DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eDeleteCmd);
        }

        /// <summary>
        /// Determines if we can do a rename operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanRename()
        {
            return CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eRenameCmd);
        }

        /// <summary>
        /// Execute a rename operation.
        /// </summary>
        public void DoRename()
        {
            DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eRenameCmd);
        }

        /// <summary>
        /// Determines if we can do a Paste operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanPaste()
        {
            return CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.ePasteCmd);
        }

        /// <summary>
        /// Execute a Paste operation.
        /// </summary>
        public void DoPaste()
        {
            DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.ePasteCmd);
        }

        /// <summary>
        /// Determines if we can do a Cut operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanCut()
        {
            return CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eCutCmd);
        }

        /// <summary>
        /// Execute a Cut operation.
        /// </summary>
        public void DoCut()
        {
            DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eCutCmd);
        }

        /// <summary>
        /// Determines if we can do a select all operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanSelectAll()
        {
            return CanDoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eSelectAllCmd);
        }

        /// <summary>
        /// Execute a select-all operation.
        /// </summary>
        public void DoSelectAll()
        {
            DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds.eSelectAllCmd);
        }
        #endregion

        #region IHelpSupport Members

        /// <summary>
        /// An empty path means the help topic is identified by HelpID alone.
        /// </summary>
        public string HelpFilePath
        {
            get { return String.Empty; }
        }

        public int HelpID
        {
            // This ID is separate from the sequence step view's, so the two panes open different
            // help topics.
            get { return 9410; }
        }

        #endregion

        #region IFocusObjectSupport Members
        public object ObjectWithFocus
        {
            get 
            {
                // For the list, the focus object is the manager's current sequence rather than a
                // list item.
                NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr seqFileViewMgr = GetSeqFileViewMgr();
                if (seqFileViewMgr != null)
                    return seqFileViewMgr.Sequence;
                else
                    return null;
            }
        }
        #endregion
    }
}
