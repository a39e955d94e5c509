/*
 * Step settings panel that hosts a single AdditionalResultsUserControl filling its whole area. It
 * forwards initialization, content and appearance refreshes, and layout get/set to that control,
 * and reports a fixed help ID with an empty help path. The constructor suspends layout around
 * InitializeComponent and the font-based scaling so both apply in one pass. Disposal releases the
 * designer container before the base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	public class StepPropAdditionalResultsSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
	{
		private System.ComponentModel.IContainer components;
		private NationalInstruments.TestStand.SeqEdit.Support.AdditionalResultsUserControl mAdditionalResultsUserControl;

		public StepPropAdditionalResultsSettingsCtrl()
		{
			SuspendLayout();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			UpdateAutoScaleMode(new SizeF(6, 13), AutoScaleMode.Font);

			ResumeLayout(false);
		}

		#region Overrides of StepSettingsPanel

		protected override void Initialize()
		{
			base.Initialize();
			// Runs after base initialization and hands this panel to the hosted control.
			this.mAdditionalResultsUserControl.Initialize( this );
		}

		/// <summary>
		/// Registers nothing for go-to-location.
		/// </summary>
		protected override void RegisterForGotoLocation()
		{
		}

		/// <summary>
		/// Forwards the refresh reason straight to the hosted control without calling the base
		/// implementation.
		/// </summary>
		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			this.mAdditionalResultsUserControl.RefreshContents( refreshReason );
		}

		public override void RefreshAppearance()
		{
			base.RefreshAppearance();
			this.mAdditionalResultsUserControl.RefreshAppearance();

		}
		#endregion
		#region IHelpSupport Members

		public string HelpFilePath
		{
			get { return String.Empty; }
		}

		public int HelpID
		{
			get { return 9180; }
		}

		#endregion

		/// <summary>
		/// Exposes the hosted control's layout so callers can save it and later restore it through
		/// SetLayout.
		/// </summary>
		public AdditionalResultsUserControl.AdditionalResultsPanelLayout GetLayout()
		{
			return this.mAdditionalResultsUserControl.GetLayout();
		}
		public void  SetLayout( AdditionalResultsUserControl.AdditionalResultsPanelLayout layout)
		{
			this.mAdditionalResultsUserControl.SetLayout( layout );
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		this.mAdditionalResultsUserControl = new NationalInstruments.TestStand.SeqEdit.Support.AdditionalResultsUserControl();
		this.SuspendLayout();
		// 
		// mAdditionalResultsUserControl
		// 
		this.mAdditionalResultsUserControl.AutoScroll = true;
		this.mAdditionalResultsUserControl.AutoScrollMinSize = new System.Drawing.Size(0, 155);
		this.mAdditionalResultsUserControl.BackColor = System.Drawing.Color.Transparent;
		this.mAdditionalResultsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
		this.mAdditionalResultsUserControl.Location = new System.Drawing.Point(0, 0);
		this.mAdditionalResultsUserControl.Name = "mAdditionalResultsUserControl";
		this.mAdditionalResultsUserControl.Size = new System.Drawing.Size(600, 230);
		this.mAdditionalResultsUserControl.TabIndex = 0;
		// 
		// StepPropAdditionalResultsSettingsCtrl
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		this.AutoScrollMinSize = new System.Drawing.Size(300, 200);
		this.Controls.Add(this.mAdditionalResultsUserControl);
		this.Name = "StepPropAdditionalResultsSettingsCtrl";
		this.ResourceStringCategory = "STEP_ADDITIONALRESULTS_SETTINGS";
		this.ResumeLayout(false);

		}
		#endregion
	}
}
