using NationalInstruments.TestStand.Interop.API;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinStatusBar;

using NationalInstruments.TestStand.TSUtils;

using NationalInstruments.TestStand.Interop.AdapterAPI;
using System.ComponentModel;


namespace SeqEdit
{
    /// <summary>
    /// Docked pane that shows the watch view for whichever execution document it is associated
    /// with, and switches when a different document is associated.
    /// </summary>
    public class WatchViewCtrl : MainFormDockedCtrlBase, IHelpSupport
    {
        internal WatchView mWatchView;
        private ExecutionDocument mCurrentAssociatedDoc = null;
        private Container components = null;

        public WatchViewCtrl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Created after InitializeComponent so the fill-docked view is added to the control
            // the designer has already set up.
            mWatchView = new WatchView();
            Controls.Add(mWatchView);
            mWatchView.Dock = DockStyle.Fill;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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

        /// <summary>
        /// Drops the connections to the previous document, then connects to the new one;
        /// passing null just clears the old association.
        /// </summary>
        public void AssociateWithDocument(ExecutionDocument exeDoc)
        {
            // Activating the document that is already active (Mono raises MdiChildActivate again for it) keeps the
            // connection, so that the watches keep the values they compare the next ones with.
            if (exeDoc == mCurrentAssociatedDoc)
                return;
            // Connections are cleared even when the document is disposing or already disposed,
            // so the view does not stay attached to its torn-down view manager.
            if (mWatchView.IsConnected)
            {
                mWatchView.ClearConnections();
            }

            mCurrentAssociatedDoc = exeDoc;

            if (mCurrentAssociatedDoc != null && !mCurrentAssociatedDoc.Disposing && !mCurrentAssociatedDoc.IsDisposed)
            {
                mWatchView.ConnectManager(mCurrentAssociatedDoc.mExecutionViewManager);
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // WatchViewCtrl
            // 
            this.Name = "WatchViewCtrl";
            this.Size = new System.Drawing.Size(528, 240);
        }
        #endregion

        #region IHelpSupport Members

        public string HelpFilePath
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Fixed help topic number for this pane; the help file path above is empty.
        /// </summary>
        public int HelpID
        {
            get { return 9404; }
        }

        #endregion

    }
}
