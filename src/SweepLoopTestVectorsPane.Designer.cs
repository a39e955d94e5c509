namespace SeqEdit
{
	partial class SweepLoopTestVectorsPane
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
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
			this.mSweepLoopTable = new NationalInstruments.TestStand.SeqEdit.Support.SweepLoopTableControl();
			this.SuspendLayout();
			this.mSweepLoopTable.BackColor = System.Drawing.SystemColors.Window;
			this.mSweepLoopTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mSweepLoopTable.Location = new System.Drawing.Point(0, 0);
			this.mSweepLoopTable.Name = "mTestVectorsTable";
			this.mSweepLoopTable.Size = new System.Drawing.Size(622, 791);
			this.mSweepLoopTable.TabIndex = 1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mSweepLoopTable);
			this.Name = "SweepLoopTestVectorsPane";
			this.Size = new System.Drawing.Size(622, 791);
			this.ResumeLayout(false);

		}
		#endregion

		private NationalInstruments.TestStand.SeqEdit.Support.SweepLoopTableControl mSweepLoopTable;
	}
}
