/*
 * Hosts two ActiveX-based views for execution windows, each reporting a fixed help ID and an empty
 * help file path. SequenceViewExec also restyles its frame once the control is created. It exposes
 * the focused object by walking up its parent controls to the nearest ExecutionDocument, then
 * reading the selection from that document's execution view manager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;

namespace SeqEdit
{
    public class ReportView : AxReportView, IHelpSupport 
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ReportView()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is released here, and only on an explicit dispose; on a
            // finalizer call the base class handles its own cleanup.
            if( disposing )
            {
                // The designer leaves the container null when no components were added, so the
                // check avoids a null dereference.
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // ReportView
            // 
            Name = "ReportView";
            Size = new System.Drawing.Size(232, 192);

        }

        #endregion
        #region IHelpSupport Members
        public string HelpFilePath
        {
            get
            { 
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9419;
            }
        }
        #endregion
    }

    public class SequenceViewExec : AxSequenceView, IHelpSupport, IFocusObjectSupport
    {
        private System.ComponentModel.Container components = null;

        public SequenceViewExec()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        protected override void OnCreateControl()
        {
            // The base call runs first so the hosted control exists before its border properties
            // are set.
            base.OnCreateControl();
            this.Borders.FrameEdgeStyle = EdgeStyles.LoweredInner;
            // ColorTranslator.ToWin32 gives the theme grid colour as a Win32 COLORREF int, which
            // is cast to uint to fit the frame colour property.
            this.Borders.FrameEdgeUIStyleColor = (uint)System.Drawing.ColorTranslator.ToWin32(UITheme.GridLineColor);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            Name = "SequenceViewExec";
            Size = new System.Drawing.Size(232, 192);
            
        }
        #endregion

        #region IHelpSupport Members
        public string HelpFilePath
        {
            get
            {
                return String.Empty;
            }
        }

        public int HelpID
        {
            get
            {
                return 9418;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Starts at this control and tests each ancestor in turn, returning the manager of the
        /// nearest ExecutionDocument. It returns null when the chain ends without one, for example
        /// before the view is placed in a document.
        /// </summary>
        private AxExecutionViewMgr GetExecViewMgr()
        {
            ExecutionDocument ownerDoc = null;
            // Iterate the parents looking for an ExecutionDocument.
            for (Control testParent = this; testParent.Parent != null; testParent = testParent.Parent)
            {
                // Test to see if we found the document.
                ownerDoc = testParent.Parent as ExecutionDocument;
                if (ownerDoc != null)
                {
                    return ownerDoc.mExecutionViewManager;
                }
            }

            return null;
        }
        #endregion
        #region IFocusObjectSupport Members
        public object ObjectWithFocus
        {
            get
            {
                // Yields the selected step only when exactly one step is selected. Zero or several
                // selected steps, or no owning document, give null.
                AxExecutionViewMgr execMgr = GetExecViewMgr();
                if (execMgr != null)
                {
                    SelectedSteps steps = execMgr.SelectedSteps;
                    if (steps.Count == 1)
                        return steps[0];
                }
                return null;
            }
        }
        #endregion
    }
}
