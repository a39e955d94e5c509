/*
 * Wraps the TestStand status bar ActiveX control in a docking user control. The control's size
 * follows the bar's size and its background follows the UI style. Double-clicking the pane named
 * ProcessModel opens the current document's process model file, but only when the user holds the
 * checked privilege and the main form finds a model path.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Infragistics.Win.UltraWinDock;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;

namespace SeqEdit
{
    public class MainFormStatusBarCtrl : System.Windows.Forms.UserControl, IDockingArea
    {
        #region Windows Form Designer generated code

        public MainFormStatusBarCtrl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The size is copied from the status bar before the bar is set to fill, so the control
            // takes the bar's size instead of its own designer size.
            Size = new Size(statusBar.Width, statusBar.Height);
            statusBar.Dock = System.Windows.Forms.DockStyle.Fill;

            UIStyleClass uiStyleClass = new UIStyleClass();
            BackColor = ColorTranslator.FromWin32(uiStyleClass.BackgroundColor);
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

        private System.ComponentModel.Container components;

        #endregion

        public int PriorityLevel
        {
            get { return 10000; }
        }

        public AxStatusBar statusBar;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFormStatusBarCtrl));
            statusBar = new NationalInstruments.TestStand.Interop.UI.Ax.AxStatusBar();
            ((System.ComponentModel.ISupportInitialize)(statusBar)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Enabled = true;
            this.statusBar.Location = new System.Drawing.Point(8, 88);
            this.statusBar.Name = "statusBar";
            this.statusBar.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("statusBar.OcxState")));
            this.statusBar.Size = new System.Drawing.Size(384, 19);
            this.statusBar.TabIndex = 0;
            this.statusBar.TabStop = false;
            this.statusBar.DblClick += new System.EventHandler(this.statusBar_DblClick);
            // 
            // MainFormStatusBarCtrl
            // 
            this.Controls.Add(this.statusBar);
            this.Name = "MainFormStatusBarCtrl";
            this.Size = new System.Drawing.Size(408, 150);
            ((System.ComponentModel.ISupportInitialize)(this.statusBar)).EndInit();
            this.ResumeLayout(false);

        }

        #region Double Click On Status Bar opens ModelFile

        private void statusBar_DblClick(object sender, EventArgs e)
        {
            MainForm theMainForm = MainForm.GetMainForm();

            // Control.MousePosition is in screen coordinates; after conversion to this control's
            // client space it matches the status bar's space, because the bar fills the control.
            Point mousePosition = PointToClient(Control.MousePosition);
            int hitTestIndex = statusBar.HitTest(mousePosition.X, mousePosition.Y);
            // The index check runs first, so Panes is never indexed with a negative value.
            if (hitTestIndex >= 0 && statusBar.Panes[hitTestIndex].Name == "ProcessModel")
            {
                if (MainForm.GetTSEngine().CurrentUserHasPrivilege("*"))
                {
                    string mdlPath;
                    // The file opens only when the main form reports a model path; when it returns
                    // false, the double-click has no effect.
                    if (theMainForm.GetModelAbsolutePathForCurrentDocument(out mdlPath))
                    {
                        theMainForm.mApplicationManager.OpenSequenceFile(mdlPath);
                    }
                }
            }
        }
        #endregion
    }
}
