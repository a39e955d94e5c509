using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for SequenceView.
	/// </summary>
	public class SequenceView : NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceView, 
        NationalInstruments.TestStand.TSUtils.IEditSupport, 
        NationalInstruments.TestStand.TSUtils.IHelpSupport, 
        NationalInstruments.TestStand.TSUtils.IFocusObjectSupport
	{

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// The constructor only runs designer setup; border styling is applied in OnCreateControl
		/// once the ActiveX control exists.
		/// </summary>
		public SequenceView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on explicit disposal; the finalizer path does not
			// touch managed objects.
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
            // The base call must come first, so the ActiveX Borders object is ready before the
            // frame style is set.
            base.OnCreateControl();
            Borders.FrameEdgeStyle = NationalInstruments.TestStand.Interop.UI.EdgeStyles.edgeUISunken;
            // ToWin32 yields a signed COLORREF, and the border property expects an unsigned value.
            // The theme's grid line color keeps the step view's frame matching the sequence list.
            Borders.FrameEdgeUIStyleColor = (uint)ColorTranslator.ToWin32(NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.UITheme.GridLineColor);
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.Name = "SequenceView";
            this.Size = new System.Drawing.Size(232, 192);
		}
		#endregion

        /// <summary>
        /// Returns the AxSequenceFileViewMgr from the parent MDI Child
        /// (Sequence File Document).
        /// </summary>
        private NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr GetSeqFileViewMgr()
        {
            // Stays null until an enclosing SequenceFileDocument is found among the ancestors.
            SequenceFileDocument item = null;
            
            // Walks up from this control and stops at the first parent that is a
            // SequenceFileDocument, so the nearest document's manager is the one used.
            for (Control parent = this; parent.Parent != null; parent = parent.Parent)
            {
                if (parent.Parent is SequenceFileDocument)
                {
                    item = parent.Parent as SequenceFileDocument;
                    break;
                }
            }

            // All commands and the focus object below depend on this lookup; the view must be
            // hosted in a SequenceFileDocument before they are called.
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
            // Index 0 asks for the first command of this kind. Enabled state is read fresh from
            // the manager, so it reflects the current step selection.
            return GetSeqFileViewMgr().GetCommand(command, 0).Enabled;
        }

        /// <summary>
        /// Execute a certain command.
        /// </summary>
        /// <param name="command">The command in question.  See CommandKinds.</param>
        public void DoCommand(NationalInstruments.TestStand.Interop.UI.Support.CommandKinds command)
        {
            // defaultUI true lets the command show its own prompts, such as delete confirmations
            // or rename input.
            GetSeqFileViewMgr().GetCommand(command, 0).Execute(defaultUI: true);
        }

        /// <summary>
        /// Determines if we can do a copy operation.
        /// </summary>
        /// <returns>true if we can do it, false otherwise.</returns>
        public bool CanCopy()
        {
            // Each Can/Do pair uses the same CommandKinds value, so a menu item is enabled exactly
            // when its command would run. Keep both in step when adding an operation.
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

        public string HelpFilePath
        {
            // An empty path means help is found through HelpID alone.
            get { return String.Empty; }
        }

        public int HelpID
        {
            // This ID is separate from the sequence list's, so the two panes open different help
            // topics.
            get { return 9409; }
        }

        #endregion

        #region IFocusObjectSupport Members
        public object ObjectWithFocus
        {
            get 
            { 
                NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr seqFileMgr = GetSeqFileViewMgr();
                
                if (seqFileMgr != null)
                {
                    // Steps are taken from the manager's selection, not from rows of this control.
                    NationalInstruments.TestStand.Interop.UI.Support.SelectedSteps selSteps = seqFileMgr.SelectedSteps;
                    // A step is reported only when exactly one is selected. Zero or several
                    // selected steps give null, so nothing is picked arbitrarily from a multiple
                    // selection.
                    if (selSteps.Count == 1)
                        return selSteps[0];
                }
                return null;
            }
        }
        #endregion

    }
}
