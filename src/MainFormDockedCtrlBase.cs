/*
 * A base user control for panes docked in the main form. It takes its background color from the UI
 * style, records whether the pane is flown out, finds its own dock pane through the main form's
 * dock manager on each read, and keeps Tab cycling inside itself.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit
{
    public class MainFormDockedCtrlBase : UserControl
    {
        private bool mIsFlownOut;

        #region Windows Form Designer generated code

        public MainFormDockedCtrlBase() 
		{
            var uiStyleClass = new UIStyleClass();
            BackColor= ColorTranslator.FromWin32(uiStyleClass.BackgroundColor);
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private System.ComponentModel.Container components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        protected bool IsFlownOut
        {
            get { return mIsFlownOut; }
        }

        /// <summary>
        /// A derived override that does not call this base method leaves IsFlownOut unchanged.
        /// </summary>
        public virtual void NotifyFlyoutChanging(bool flyingOut)
        {
            mIsFlownOut = flyingOut;
        }

        protected Infragistics.Win.UltraWinDock.DockableControlPane DockableControlPane
        {
            get
            {
                return MainForm.GetMainForm().dockManager.PaneFromControl(this);
            }
        }

        public void ShowPane()
        {
            MainForm.GetMainForm().OnViewDockablePane(this);
        }

        /// <summary>
        /// Moves focus to the next or previous tab stop among nested child controls, wrapping at
        /// the ends, and returns true so the Tab key never moves focus out of the pane.
        /// </summary>
        protected override bool ProcessTabKey(bool forward)
        {
            SelectNextControl(ActiveControl, forward, true, true, true);
            return true;
        }
	}
}
