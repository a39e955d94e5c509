/*
 * Shows a borderless form holding a single combo box from which the user picks one sequence call
 * step. The steps come either from one link's step list or from every link in a node's
 * SourceLinks. Each constructor puts an unselectable prompt at position 0, then adds one entry per
 * step, tagged with its link and its position in that link's step list. Committing an entry copies
 * that link and position into the public properties and closes with OK. Escape closes with Cancel.
 */
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeqEdit.SequenceCallGraph
{
	/// <summary>
	/// Summary description for SelectSequenceCallStepDlg.
	/// </summary>
	public class SelectSequenceCallStepDlg : Form
	{
		/// <summary>
		/// Set only when an entry is committed, so after a cancel the link stays null and the call
		/// index stays 0.
		/// </summary>
		private TSLabeledNormalLink mSelectedLink = null;
		private int mSelectedCallIndex;
		private System.ComponentModel.IContainer components;
		private NationalInstruments.TestStand.SeqEdit.Support.TSComboBox mSequenceCallStepNamesCombo;

        #region Public Properties

		public TSLabeledNormalLink SelectedLink
		{
			get { return mSelectedLink; }
		}

		public int SelectedCallIndex
		{
			get { return mSelectedCallIndex; }
		}

		#endregion

		#region Private Helper Methods

        /// <summary>
        /// Builds the designer controls, then sets the form height to the combo's height plus two
        /// pixels so the borderless form just wraps the combo. The image list is assigned here so
        /// that the icon index looked up in the constructors resolves.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();
            Size = new Size(Size.Width, mSequenceCallStepNamesCombo.Height + 2);
            mSequenceCallStepNamesCombo.ImageList = TSImages.ImageList;
        }

		#endregion

		#region Public Methods

		/// <summary>
		/// Tag stored on each step entry so the commit handler can tell which link, and which call
		/// within that link's step list, was chosen.
		/// </summary>
		private class ComboBoxItemData
		{
			public TSLabeledNormalLink mLink = null;
			public int mSequenceCallIndex = -1;
			public ComboBoxItemData (TSLabeledNormalLink link, int sequenceCallIndex) 
			{
				mLink = link;
				mSequenceCallIndex = sequenceCallIndex;
			}
		}
      
		#endregion

		#region Public Event Handler Methods

        public SelectSequenceCallStepDlg(TSLabeledNormalLink link)
        {
            Initialize();
            // Add Prompt
            int index = 0;
            var tempItem = new TSComboBoxItem (MainForm.RString ("SEQEDIT_CALL_GRAPH_DOC", "SELECT_A_SEQUENCE_CALL"));
            mSequenceCallStepNamesCombo.Items.InsertItem(index++, tempItem);
            mSequenceCallStepNamesCombo.SelectedIndex = 0;
            tempItem.IsSelectable = false;

            // Add sequence Call items.
            foreach (SeqCallStepInfo seqCallStepInfo in link.SequenceCallStepLinkInfoList)
            {
                var item = new TSComboBoxItem(seqCallStepInfo.StepName, TSImages.ImageList.Images.IndexOfKey("SeqAdp.ico"));
                // The prompt already holds position 0, so index - 1 maps combo position 1 to call
                // index 0, position 2 to call index 1, and so on.
                item.ItemData = (object)new ComboBoxItemData(link, index - 1);
                mSequenceCallStepNamesCombo.Items.InsertItem(index, item);
                ++index;
            }
        }

        public SelectSequenceCallStepDlg(NormalNode node)
        {
            Initialize();
            // Add Prompt
            int index = 0;
            var tempItem = new TSComboBoxItem (MainForm.RString ("SEQEDIT_CALL_GRAPH_DOC", "SELECT_A_SEQUENCE_CALL"));
            mSequenceCallStepNamesCombo.Items.InsertItem(index++, tempItem);
            mSequenceCallStepNamesCombo.SelectedIndex = 0;
            tempItem.IsSelectable = false;

            // Add sequence Call items.
            foreach(TSLabeledNormalLink link in node.SourceLinks)
            {
                // The call index restarts for each link while the combo position keeps counting.
                // With two links of two steps and one step, positions 1, 2 and 3 get call indices
                // 0, 1 and 0.
                int sequenceCallIndex = 0;
                foreach (SeqCallStepInfo seqCallStepInfo in link.SequenceCallStepLinkInfoList)
                {
                    NormalNode fromNode = link.FromNode as NormalNode;
                    // Appends the calling node's sequence name, so entries with the same step name
                    // from different links can be told apart.
                    string itemName = seqCallStepInfo.StepName + " (" + fromNode.SequenceName + ")";

                    var item = new TSComboBoxItem(itemName, TSImages.ImageList.Images.IndexOfKey("SeqAdp.ico"));
                    item.ItemData = (object)new ComboBoxItemData(link, sequenceCallIndex);
                    mSequenceCallStepNamesCombo.Items.InsertItem(index++, item);
                    ++sequenceCallIndex;
                }
            }
        }
        
		private void mSequenceCallStepNamesCombo_CommittedValue(object sender, EventArgs e)
		{
			// Looks up the tag of the committed entry by its combo position. Setting DialogResult
			// closes a modally shown form.
			ComboBoxItemData itemData = (ComboBoxItemData)mSequenceCallStepNamesCombo.Items[mSequenceCallStepNamesCombo.SelectedIndex].ItemData;
			mSelectedCallIndex = itemData.mSequenceCallIndex;
			mSelectedLink = itemData.mLink;
			DialogResult = DialogResult.OK;
		}

        private void mSequenceCallStepNamesCombo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Only Escape is handled here, and it closes the form as Cancel without changing
            // either selection property.
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

		#endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            // The container's components are released only on an explicit Dispose call, not from a
            // finalizer.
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSequenceCallStepDlg));
            this.mSequenceCallStepNamesCombo = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.mSequenceCallStepNamesCombo)).BeginInit();
            this.SuspendLayout();
            // 
            // mSequenceCallStepNamesCombo
            // 
            this.mSequenceCallStepNamesCombo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mSequenceCallStepNamesCombo.Location = new System.Drawing.Point(0, 0);
            this.mSequenceCallStepNamesCombo.Name = "mSequenceCallStepNamesCombo";
            this.mSequenceCallStepNamesCombo.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mSequenceCallStepNamesCombo.OcxState")));
            this.mSequenceCallStepNamesCombo.Size = new System.Drawing.Size(175, 19);
            this.mSequenceCallStepNamesCombo.TabIndex = 0;
            this.mSequenceCallStepNamesCombo.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.mSequenceCallStepNamesCombo_PreviewKeyDown);
            this.mSequenceCallStepNamesCombo.CommittedValue += new System.EventHandler(this.mSequenceCallStepNamesCombo_CommittedValue);
            // 
            // SelectSequenceCallStepDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(175, 21);
            this.Controls.Add(this.mSequenceCallStepNamesCombo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectSequenceCallStepDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SELECT_SEQUENCE_CALL_STEP";
            ((System.ComponentModel.ISupportInitialize)(this.mSequenceCallStepNamesCombo)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

    }    
}
