/*
 * Edits a step's pass/fail count loop by reading and rewriting the numbers and identifiers inside
 * its loop-while and loop-status expression strings. Initialize must run before anything else: it
 * loads the translated result format, fills the Pass/Fail list, binds each input to one of three
 * nested property specifiers and then sets defaults. Each specifier parses the step's expressions
 * with ExpressionWrapper, checks their shape with PassFailLoopExpressionsValidator, and reads or
 * replaces the token at a fixed index. Expressions not in this shape read as null and are left
 * untouched on write. After each committed edit the owning panel is notified and the summary label
 * and count check are recomputed, while GetExpressions builds fresh expression text from the
 * current inputs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
	/// <summary>
	/// Panel of three inputs (pass/fail count, limit type, maximum iterations) plus a summary label
	/// that together describe one pass/fail count loop.
	/// </summary>
	public class PassFailCountLoopCtrl : System.Windows.Forms.UserControl
	{
		private TSLabel mLoopResultLabel1;
		private TSLabel mStopAfterLabel;
		private TSLabel mIterationsLabel1;
		private TSComboBox mPassFailComboBox;
		private TSLabel mMaximumCountLabel;
		private TSLabel mIterationsLabel2;
		private TSTextBox mMaxNumLoopsTextBox;
		private TSTextBoxContainer mMaxNumLoopsTextBoxContainer;
		private TSTextBox mNumberOfLoopsTextBox;
		private TSTextBoxContainer mNumberOfLoopsTextBoxContainer;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Each of these three specifiers ties one input to the step, so the input reads and writes
		/// its value through the step's loop expressions rather than through a plain property.
		/// </summary>
		private IPropertySpecifier mLoopNumLoopsPropertyAccessor = null;
		private IPropertySpecifier mLoopMaxNumLoopsPropertyAccessor = null;
		private IPropertySpecifier mLoopLimitTypePropertyAccessor = null;
		/// <summary>
		/// Owning loop-settings panel; it stays null until Initialize, and the commit handlers and
		/// error check depend on it.
		/// </summary>
		private StepPropLoopSettingsCtrl mLoopSettingsPanel = null;
		private System.Windows.Forms.ErrorProvider mOldErrorProvider;
		private TSFlowLayoutPanel mFlowLayoutPanel;
		private TSErrorProvider mErrorProvider;

		/// <summary>
		/// Translated summary template whose %1, %2 and %3 receive the limit type, the count and
		/// the maximum; UpdatePassFailResultText fails on a null template, so it is only usable
		/// after Initialize.
		/// </summary>
		private string mResultTextFormatString = null;

		// Token positions in "RunState.LoopIndex < max && RunState.LoopNumPassed < num"
		private const int WhileMaxNumLoopsTokenIndex = 4;
		/// <summary>
		/// Counting the while expression's tokens from zero gives RunState(0) .(1) LoopIndex(2)
		/// &lt;(3) max(4) &amp;&amp;(5) RunState(6) .(7) LoopNumPassed(8) &lt;(9) num(10), which is
		/// where these indices point.
		/// </summary>
		private const int WhileLimitIdentifierTokenIndex = 8;
		private const int WhileNumLoopsTokenIndex = 10;

		// Token positions in "RunState.LoopNumPassed >= num ? \"Passed\" : \"Failed\""
		private const int StatusLimitIdentifierTokenIndex = 2;
		/// <summary>
		/// In the status expression the count is token 4, and the result strings are tokens 6 and 8
		/// on either side of the colon.
		/// </summary>
		private const int StatusNumLoopsTokenIndex = 4;
		private const int StatusTrueResultTokenIndex = 6;
		private const int StatusFalseResultTokenIndex = 8;

		public PassFailCountLoopCtrl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Each numeric text box sits inside a TSTextBoxContainer, and the flow panel holds the
		/// containers, not the boxes; the flow break after mIterationsLabel2 places the summary
		/// label on its own line.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PassFailCountLoopCtrl));
			this.mStopAfterLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mLoopResultLabel1 = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mNumberOfLoopsTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
			this.mNumberOfLoopsTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
			this.mIterationsLabel1 = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mPassFailComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mMaximumCountLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mMaxNumLoopsTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
			this.mMaxNumLoopsTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
			this.mIterationsLabel2 = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mOldErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.mFlowLayoutPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSFlowLayoutPanel();
			this.mErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
			this.mPassFailComboBox.BeginInit();
			((System.ComponentModel.ISupportInitialize)this.mOldErrorProvider).BeginInit();
			this.mFlowLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mStopAfterLabel
			// 
			this.mStopAfterLabel.Location = new System.Drawing.Point(3, 6);
			this.mStopAfterLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
			this.mStopAfterLabel.Name = "mStopAfterLabel";
			this.mStopAfterLabel.Size = new System.Drawing.Size(132, 13);
			this.mStopAfterLabel.TabIndex = 0;
			this.mStopAfterLabel.Text = "PASSFAIL_LOOP_TEXT1";
			// 
			// mLoopResultLabel1
			// 
			this.mLoopResultLabel1.Location = new System.Drawing.Point(3, 108);
			this.mLoopResultLabel1.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
			this.mLoopResultLabel1.Name = "mLoopResultLabel1";
			this.mLoopResultLabel1.Size = new System.Drawing.Size(94, 13);
			this.mLoopResultLabel1.TabIndex = 2;
			this.mLoopResultLabel1.Text = "<Set Dynamically>";
			// 
			// mNumberOfLoopsTextBox
			// 
			this.mNumberOfLoopsTextBox.CommandDescription = "CHANGE_PASSFAIL_NUM_LOOPS";
			this.mNumberOfLoopsTextBox.DisplayString = "";
			this.mNumberOfLoopsTextBox.Location = new System.Drawing.Point(141, 3);
			this.mNumberOfLoopsTextBox.MaxLength = 0;
			this.mNumberOfLoopsTextBox.Name = "mNumberOfLoopsTextBox";
			this.mNumberOfLoopsTextBox.Numeric = true;
			this.mNumberOfLoopsTextBox.NumericFormat = null;
			this.mNumberOfLoopsTextBox.NumericType = NationalInstruments.TestStand.SeqEdit.Support.NumericType.Int;
			this.mNumberOfLoopsTextBox.Size = new System.Drawing.Size(100, 20);
			this.mNumberOfLoopsTextBox.TabIndex = 0;
			this.mNumberOfLoopsTextBox.CommittedValue += new System.EventHandler(this.mNumberOfLoopsTextBox_CommittedValue);
			// 
			// mNumberOfLoopsTextBoxContainer
			// 
			this.mNumberOfLoopsTextBoxContainer.Location = new System.Drawing.Point(141, 3);
			this.mNumberOfLoopsTextBoxContainer.Name = "mNumberOfLoopsTextBoxContainer";
			this.mNumberOfLoopsTextBoxContainer.Size = new System.Drawing.Size(100, 20);
			this.mNumberOfLoopsTextBoxContainer.TabIndex = 0;
			this.mNumberOfLoopsTextBoxContainer.ChildControl = this.mNumberOfLoopsTextBox;
			// 
			// mIterationsLabel1
			// 
			this.mIterationsLabel1.Location = new System.Drawing.Point(3, 32);
			this.mIterationsLabel1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
			this.mIterationsLabel1.Name = "mIterationsLabel1";
			this.mIterationsLabel1.Size = new System.Drawing.Size(132, 13);
			this.mIterationsLabel1.TabIndex = 8;
			this.mIterationsLabel1.Text = "PASSFAIL_LOOP_TEXT2";
			// 
			// mPassFailComboBox
			// 
			this.mPassFailComboBox.CommandDescription = "CHANGE_PASSFAIL_COMPARE_TYPE";
			this.mPassFailComboBox.Location = new System.Drawing.Point(141, 29);
			this.mPassFailComboBox.Name = "mPassFailComboBox";
			this.mPassFailComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mPassFailComboBox.OcxState")));
			this.mPassFailComboBox.Size = new System.Drawing.Size(92, 19);
			this.mPassFailComboBox.TabIndex = 1;
			this.mPassFailComboBox.CommittedValue += new System.EventHandler(this.mPassFailComboBox_CommittedValue);
			// 
			// mMaximumCountLabel
			// 
			this.mMaximumCountLabel.Location = new System.Drawing.Point(3, 57);
			this.mMaximumCountLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
			this.mMaximumCountLabel.Name = "mMaximumCountLabel";
			this.mMaximumCountLabel.Size = new System.Drawing.Size(132, 13);
			this.mMaximumCountLabel.TabIndex = 9;
			this.mMaximumCountLabel.Text = "PASSFAIL_LOOP_TEXT3";
			// 
			// mMaxNumLoopsTextBox
			// 
			this.mMaxNumLoopsTextBox.CommandDescription = "CHANGE_PASSFAIL_MAX_NUM_LOOPS";
			this.mMaxNumLoopsTextBox.DisplayString = "";
			this.mMaxNumLoopsTextBox.Location = new System.Drawing.Point(141, 54);
			this.mMaxNumLoopsTextBox.MaxLength = 0;
			this.mMaxNumLoopsTextBox.Name = "mMaxNumLoopsTextBox";
			this.mMaxNumLoopsTextBox.Numeric = true;
			this.mMaxNumLoopsTextBox.NumericFormat = null;
			this.mMaxNumLoopsTextBox.NumericType = NationalInstruments.TestStand.SeqEdit.Support.NumericType.Int;
			this.mMaxNumLoopsTextBox.Size = new System.Drawing.Size(100, 20);
			this.mMaxNumLoopsTextBox.TabIndex = 2;
			this.mMaxNumLoopsTextBox.CommittedValue += new System.EventHandler(this.mMaxNumLoopsTextBox_CommittedValue);
			// 
			// mMaxNumLoopsTextBoxContainer
			// 
			this.mMaxNumLoopsTextBoxContainer.Location = new System.Drawing.Point(141, 54);
			this.mMaxNumLoopsTextBoxContainer.Name = "mMaxNumLoopsTextBoxContainer";
			this.mMaxNumLoopsTextBoxContainer.Size = new System.Drawing.Size(100, 20);
			this.mMaxNumLoopsTextBoxContainer.TabIndex = 2;
			this.mMaxNumLoopsTextBoxContainer.ChildControl = this.mMaxNumLoopsTextBox;
			// 
			// mIterationsLabel2
			// 
			this.mFlowLayoutPanel.SetFlowBreak(this.mIterationsLabel2, true);
			this.mIterationsLabel2.Location = new System.Drawing.Point(3, 83);
			this.mIterationsLabel2.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
			this.mIterationsLabel2.Name = "mIterationsLabel2";
			this.mIterationsLabel2.Size = new System.Drawing.Size(132, 13);
			this.mIterationsLabel2.TabIndex = 11;
			this.mIterationsLabel2.Text = "PASSFAIL_LOOP_TEXT4";
			// 
			// mOldErrorProvider
			// 
			this.mOldErrorProvider.ContainerControl = this;
			// 
			// mFlowLayoutPanel
			// 
			this.mFlowLayoutPanel.AutoScroll = true;
			this.mFlowLayoutPanel.AutoScrollMinSize = new System.Drawing.Size(100, 100);
			this.mFlowLayoutPanel.Controls.Add(this.mStopAfterLabel);
			this.mFlowLayoutPanel.Controls.Add(this.mNumberOfLoopsTextBoxContainer);
			this.mFlowLayoutPanel.Controls.Add(this.mIterationsLabel1);
			this.mFlowLayoutPanel.Controls.Add(this.mPassFailComboBox);
			this.mFlowLayoutPanel.Controls.Add(this.mMaximumCountLabel);
			this.mFlowLayoutPanel.Controls.Add(this.mMaxNumLoopsTextBoxContainer);
			this.mFlowLayoutPanel.Controls.Add(this.mIterationsLabel2);
			this.mFlowLayoutPanel.Controls.Add(this.mLoopResultLabel1);
			this.mFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.mFlowLayoutPanel.Name = "mFlowLayoutPanel";
			this.mFlowLayoutPanel.Size = new System.Drawing.Size(265, 145);
			this.mFlowLayoutPanel.TabIndex = 2;
			// 
			// mErrorProvider
			// 
			this.mErrorProvider.BlinkingRate = 250;
			this.mErrorProvider.ControlName = null;
			// 
			// PassFailCountLoopCtrl
			// 
			this.AutoScroll = true;
			this.AutoScrollMinSize = new System.Drawing.Size(136, 100);
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.mFlowLayoutPanel);
			this.DoubleBuffered = true;
			this.Name = "PassFailCountLoopCtrl";
			this.Size = new System.Drawing.Size(265, 145);
			this.mPassFailComboBox.EndInit();
			((System.ComponentModel.ISupportInitialize)this.mOldErrorProvider).EndInit();
			this.mFlowLayoutPanel.ResumeLayout(false);
			this.mFlowLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		public void Initialize(StepPropLoopSettingsCtrl loopSettingsPanel)
		{
			this.mLoopSettingsPanel = loopSettingsPanel;

			// The format string must be loaded before SetDefaultValues, which runs below, because
			// that call builds the summary text from it.
			this.mResultTextFormatString = loopSettingsPanel.Translator.Translate("PASS_FAIL_RESULT");

			string passedText = loopSettingsPanel.Translator.Translate("PASS");
			string failedText = loopSettingsPanel.Translator.Translate("FAIL");
			// Pass goes in at index 0, the entry SetDefaultValues selects, and each item carries
			// the bool that GetExpressions later reads back from SelectedValue.
			mPassFailComboBox.Items.Insert(0, passedText, -1, true);
			mPassFailComboBox.Items.Insert(1, failedText, -1, false);

			mLoopNumLoopsPropertyAccessor = new LoopNumLoopsPropertySpecifier(mLoopSettingsPanel.Engine);
			mLoopMaxNumLoopsPropertyAccessor = new LoopMaxNumLoopsPropertySpecifier(mLoopSettingsPanel.Engine);
			mLoopLimitTypePropertyAccessor = new LoopLimitTypePropertySpecifier(mLoopSettingsPanel.Engine);

			mNumberOfLoopsTextBox.PropertySpecifier = mLoopNumLoopsPropertyAccessor;
			mMaxNumLoopsTextBox.PropertySpecifier = mLoopMaxNumLoopsPropertyAccessor;
			mPassFailComboBox.PropertySpecifier = mLoopLimitTypePropertyAccessor;
			
			SetDefaultValues();

			mOldErrorProvider.Icon = TSImages.ImageToIcon(TSImages.ImageList.Images["Error.ico"]);
			// A negative padding of 20 draws the error icon back over the right end of the count
			// box rather than beside it.
			mOldErrorProvider.SetIconPadding(mNumberOfLoopsTextBox, -20);
			mErrorProvider.SetIconPadding(mNumberOfLoopsTextBox, -20);
		}

		/// <summary>
		/// Defaults of 10 and 100 with Pass produce "RunState.LoopIndex &lt; 100 &amp;&amp;
		/// RunState.LoopNumPassed &lt; 10" once GetExpressions runs.
		/// </summary>
		public void SetDefaultValues()
		{
			mPassFailComboBox.SelectedIndex = 0;
			mNumberOfLoopsTextBox.Text = "10";
			mMaxNumLoopsTextBox.Text = "100";

			UpdatePassFailResultText();
		}

		/// <summary>
		/// Controls reload from their specifiers first, because the label and the count check both
		/// read the controls' refreshed values.
		/// </summary>
		public void RefreshFromSteps()
		{
			mNumberOfLoopsTextBox.RefreshControlValue();
			mMaxNumLoopsTextBox.RefreshControlValue();
			mPassFailComboBox.RefreshControlValue();
			UpdatePassFailResultText();
			UpdateErrorInformation();
		}

		/// <summary>
		/// Example: count 10 with maximum 5 shows the translated error, while 10 with 10 clears it;
		/// when either box has no value the empty message also clears any earlier error.
		/// </summary>
		private void UpdateErrorInformation()
		{
			string errorMsg = string.Empty;
			if (this.mNumberOfLoopsTextBox.Value != null && this.mMaxNumLoopsTextBox.Value != null)
			{
				int numLoops = (int) this.mNumberOfLoopsTextBox.Value;
				int maxLoops = (int) this.mMaxNumLoopsTextBox.Value;
				if (numLoops > maxLoops)
				{
					errorMsg = mLoopSettingsPanel.Translator.Translate("MAX_LOOP_VALUE_ERROR");
				}
			}
			mOldErrorProvider.SetError(this.mNumberOfLoopsTextBox, errorMsg);
		}

		/// <summary>
		/// A null Value, for instance from a step whose expressions do not match the pattern, shows
		/// as "---"; otherwise the box text is shown as typed.
		/// </summary>
		private void UpdatePassFailResultText()
		{
			string passed = (mPassFailComboBox.SelectedValue == null) ? "---" : this.mPassFailComboBox.Text;
			string numLoops = (mNumberOfLoopsTextBox.Value == null) ? "---" : this.mNumberOfLoopsTextBox.Text;
			string maxLoops = (mMaxNumLoopsTextBox.Value == null) ? "---" : this.mMaxNumLoopsTextBox.Text;

			string formattedText = mResultTextFormatString;
			formattedText = formattedText.Replace("%1", passed);
			formattedText = formattedText.Replace("%2", numLoops);
			formattedText = formattedText.Replace("%3", maxLoops);

			this.mLoopResultLabel1.Text = formattedText;
		}

		/// <summary>
		/// Numbers are written with the invariant culture so the expression text is independent of
		/// the user's regional settings.
		/// </summary>
		static private void ComputePassFailLoopExpressions(int numLoops, int maxNumLoops, bool limitTypeIsPassed,
									out string loopWhileExpr, out string loopStatusExpr)
		{
			// While RunState.LoopIndex < maxNumLoops && (Not Set: RunState.LoopNumPassed < numLoops) Set: (RunState.LoopNumFailed < numLoops)
			loopWhileExpr = "RunState.LoopIndex < " + maxNumLoops.ToString(NumberFormatInfo.InvariantInfo) + " && " +
				(limitTypeIsPassed ? "RunState.LoopNumPassed" : "RunState.LoopNumFailed") +
				" < " + numLoops.ToString(NumberFormatInfo.InvariantInfo);

			// Pass: RunState.LoopNumPassed >= numLoops ? "Passed" : "Failed"
			if (limitTypeIsPassed)
				loopStatusExpr = "RunState.LoopNumPassed >= " + numLoops.ToString(NumberFormatInfo.InvariantInfo) + " ? \"Passed\" : \"Failed\"";
			// Fail: RunState.LoopNumFailed >= numLoops ? "Failed" : "Passed"
			else
				loopStatusExpr = "RunState.LoopNumFailed >= " + numLoops.ToString(NumberFormatInfo.InvariantInfo) + " ? \"Failed\" : \"Passed\"";
		}

		/// <summary>
		/// Precondition: all three inputs hold values, since unboxing a null Value to int or bool
		/// throws.
		/// </summary>
		public void GetExpressions(out string loopWhileExpr, out string loopStatusExpr)
		{
			int numLoops = (int) this.mNumberOfLoopsTextBox.Value;
			int maxNumLoops = (int) this.mMaxNumLoopsTextBox.Value;
			bool passIsLimitType = (bool) this.mPassFailComboBox.SelectedValue;

			ComputePassFailLoopExpressions(numLoops, maxNumLoops, passIsLimitType, out loopWhileExpr, out loopStatusExpr);
		}

		private void mNumberOfLoopsTextBox_CommittedValue(object sender, System.EventArgs e)
		{
			mLoopSettingsPanel.RefreshExpressionControlValues();
			UpdatePassFailResultText();
			UpdateErrorInformation();
		}

		/// <summary>
		/// The limit type does not enter the count-versus-maximum comparison, so this handler
		/// leaves the error state as it is.
		/// </summary>
		private void mPassFailComboBox_CommittedValue(object sender, System.EventArgs e)
		{
			mLoopSettingsPanel.RefreshExpressionControlValues();
			UpdatePassFailResultText();
		}
		
		private void mMaxNumLoopsTextBox_CommittedValue(object sender, System.EventArgs e)
		{
			mLoopSettingsPanel.RefreshExpressionControlValues();
			UpdatePassFailResultText();
			UpdateErrorInformation();
		}
		#region Supporting Class: PassFailLoopExpressionAccessor
		/// <summary>
		/// Count specifier; the count appears in both expressions, so it names the loop-status
		/// property alongside loop-while and always rewrites both together.
		/// </summary>
		private class LoopNumLoopsPropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.StepPropertySpecifier, IPropertySpecifier
		{
			private ExpressionWrapper mLoopStatusExpr;
			private ExpressionWrapper mLoopWhileExpr;

			public LoopNumLoopsPropertySpecifier(Engine engine) : base("TS.LoopWhile", new string[] { "TS.LoopStatus" })
			{
				mLoopStatusExpr = new ExpressionWrapper(engine);
				mLoopWhileExpr = new ExpressionWrapper(engine);
			}

			/// <summary>
			/// The wrappers are reloaded from the given text on every call, so they carry no state
			/// between calls; the validator returns the count as a double, which is truncated to
			/// int.
			/// </summary>
			private object GetNumLoops(string loopStatusExpression, string loopWhileExpression)
			{
				mLoopStatusExpr.Text = loopStatusExpression;
				mLoopWhileExpr.Text = loopWhileExpression;
				bool limitTypeIsPass;
				double numLoops;
				bool validExprs =
					PassFailLoopExpressionsValidator.AreValidLoopExpressions(mLoopWhileExpr, mLoopStatusExpr, out limitTypeIsPass, out numLoops);

				return (validExprs) ? (object) (int) numLoops : null;
			}

			#region IPropertySpecifier Members

			public object GetValue(object stepObject)
			{
				NationalInstruments.TestStand.Interop.API.Step step = this.GetStep(stepObject);
				return this.GetNumLoops(step.LoopStatusExpression, step.LoopWhileExpression);
			}

			public void SetValue(object stepObject, object newValue)
			{
				NationalInstruments.TestStand.Interop.API.Step step = this.GetStep(stepObject);
				mLoopStatusExpr.Text = step.LoopStatusExpression;
				mLoopWhileExpr.Text = step.LoopWhileExpression;

				// Example: a new value of 5 turns "LoopNumPassed < 10" into "< 5" and ">= 10" into
				// ">= 5"; if the step's expressions are not valid it is left unchanged.
				if (PassFailLoopExpressionsValidator.AreValidLoopExpressions(mLoopWhileExpr, mLoopStatusExpr))
				{
					int numLoops = (int) newValue;
					mLoopStatusExpr.SetNumberConstant(StatusNumLoopsTokenIndex, numLoops);
					mLoopWhileExpr.SetNumberConstant(WhileNumLoopsTokenIndex, numLoops);
					step.LoopStatusExpression = mLoopStatusExpr.Text;
					step.LoopWhileExpression = mLoopWhileExpr.Text;
				}
			}

			public object GetStateForUndo(object stepObject)
			{
				return this.GetValue(stepObject);
			}

			public bool IsEditable(object stepObject)
			{
				return this.IsPropertyEditable(stepObject);
			}

			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				// Undo restores by writing the saved value through SetValue. A null state, saved
				// from a step whose expressions were not valid, leaves that step unchanged there.
				this.SetValue(stepObject, stateObject);
			}

			#endregion

			#region ITSPropertyExtraInfo Members

			/// <summary>
			/// The default comes from the step type's expressions, so it is null when the type
			/// itself does not define a pass/fail count loop.
			/// </summary>
			public object GetDefaultValue(object stepObject)
			{
				NationalInstruments.TestStand.Interop.API.StepType stepType = this.GetStep(stepObject).StepType;
				return this.GetNumLoops(stepType.LoopStatusExpression, stepType.LoopWhileExpression);
			}

			#endregion
		}

		/// <summary>
		/// Maximum-iterations specifier; only the while expression holds this number, so no other
		/// property is listed.
		/// </summary>
		private class LoopMaxNumLoopsPropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.StepPropertySpecifier, IPropertySpecifier
		{
			private ExpressionWrapper mLoopWhileExpr;

			public LoopMaxNumLoopsPropertySpecifier(Engine engine) : base("TS.LoopWhile", new string[] {  })
			{
				mLoopWhileExpr = new ExpressionWrapper(engine);
			}

			private object GetMaxNumLoops(string loopWhileExpression)
			{
				mLoopWhileExpr.Text = loopWhileExpression;
				bool validExpr = PassFailLoopExpressionsValidator.IsValidWhileExpr(mLoopWhileExpr);

				// Example: for "RunState.LoopIndex < 100 && ..." token 4 gives 100.
				return (validExpr) ? (object) (int) mLoopWhileExpr.GetNumberConstant(WhileMaxNumLoopsTokenIndex) : null;
			}

			#region IPropertySpecifier Members

			public object GetValue(object stepObject)
			{
				NationalInstruments.TestStand.Interop.API.Step step = this.GetStep(stepObject);
				return this.GetMaxNumLoops(step.LoopWhileExpression);
			}

			public void SetValue(object stepObject, object newValue)
			{
				NationalInstruments.TestStand.Interop.API.Step step = this.GetStep(stepObject);

				mLoopWhileExpr.Text = step.LoopWhileExpression;
				if (PassFailLoopExpressionsValidator.IsValidWhileExpr(mLoopWhileExpr))
				{
					int maxNumLoops = (int) newValue;
					// Only token 4 changes, so the count and the limit identifier in the same
					// expression stay as they were.
					mLoopWhileExpr.SetNumberConstant(WhileMaxNumLoopsTokenIndex, maxNumLoops);
					step.LoopWhileExpression = mLoopWhileExpr.Text;
				}
			}

			public object GetStateForUndo(object stepObject)
			{
				return this.GetValue(stepObject);
			}

			public bool IsEditable(object stepObject)
			{
				return this.IsPropertyEditable(stepObject);
			}

			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				this.SetValue(stepObject, stateObject);
			}

			#endregion

			#region ITSPropertyExtraInfo Members

			public object GetDefaultValue(object stepObject)
			{
				NationalInstruments.TestStand.Interop.API.StepType stepType = this.GetStep(stepObject).StepType;
				return this.GetMaxNumLoops(stepType.LoopWhileExpression);
			}

			#endregion
		}

		/// <summary>
		/// Limit-type specifier, with true meaning the loop counts passed iterations and false
		/// meaning it counts failed ones.
		/// </summary>
		private class LoopLimitTypePropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.StepPropertySpecifier, IPropertySpecifier
		{
			private ExpressionWrapper mLoopStatusExpr;
			private ExpressionWrapper mLoopWhileExpr;

			public LoopLimitTypePropertySpecifier(Engine engine) : base("TS.LoopStatus", new string[] { "TS.LoopWhile" })
			{
				mLoopStatusExpr = new ExpressionWrapper(engine);
				mLoopWhileExpr = new ExpressionWrapper(engine);
			}

			private object GetLimitType(string loopStatusExpression, string loopWhileExpression)
			{
				mLoopStatusExpr.Text = loopStatusExpression;
				mLoopWhileExpr.Text = loopWhileExpression;
				bool limitTypeIsPass;
				double numLoops;
				bool validExprs = 
					PassFailLoopExpressionsValidator.AreValidLoopExpressions(mLoopWhileExpr, mLoopStatusExpr, out limitTypeIsPass, out numLoops);

				// The limit type comes from the validator's output, which reads it from the step's
				// expressions.
				return (validExprs) ? (object) limitTypeIsPass : null;
			}

			#region IPropertySpecifier Members

			public object GetValue(object stepObject)
			{
				NationalInstruments.TestStand.Interop.API.Step step = this.GetStep(stepObject);
				return this.GetLimitType(step.LoopStatusExpression, step.LoopWhileExpression);
			}

			public void SetValue(object stepObject, object newValue)
			{
				NationalInstruments.TestStand.Interop.API.Step step = this.GetStep(stepObject);
				mLoopStatusExpr.Text = step.LoopStatusExpression;
				mLoopWhileExpr.Text = step.LoopWhileExpression;

				if (PassFailLoopExpressionsValidator.AreValidLoopExpressions(mLoopWhileExpr, mLoopStatusExpr))
				{
					bool limitTypeIsPass = (bool) newValue;
					// Choosing Fail swaps the result strings: token 6 becomes "Failed" and token 8
					// "Passed", matching the fail form built by ComputePassFailLoopExpressions.
					int passedTokenIndex = limitTypeIsPass ?
						StatusTrueResultTokenIndex : StatusFalseResultTokenIndex;
					int failedTokenIndex = limitTypeIsPass ?
						StatusFalseResultTokenIndex : StatusTrueResultTokenIndex;
					string passIdentifier = (limitTypeIsPass) ? "LoopNumPassed" : "LoopNumFailed";

					mLoopStatusExpr.SetIdentifier(StatusLimitIdentifierTokenIndex, passIdentifier);
					mLoopStatusExpr.SetStringConstant(passedTokenIndex, "Passed");
					mLoopStatusExpr.SetStringConstant(failedTokenIndex, "Failed");

					// The while expression must switch its counter identifier too, or it would
					// stop on one count while the status tested the other.
					mLoopWhileExpr.SetIdentifier(WhileLimitIdentifierTokenIndex, passIdentifier);
					step.LoopStatusExpression = mLoopStatusExpr.Text;
					step.LoopWhileExpression = mLoopWhileExpr.Text;
				}
			}

			public object GetStateForUndo(object stepObject)
			{
				return this.GetValue(stepObject);
			}

			public bool IsEditable(object stepObject)
			{
				return this.IsPropertyEditable(stepObject);
			}

			/// <summary>
			/// Writes the saved bool back through the same token rewrite used for a normal edit.
			/// </summary>
			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				this.SetValue(stepObject, stateObject);
			}

			#endregion

			#region ITSPropertyExtraInfo Members

			public object GetDefaultValue(object stepObject)
			{
				NationalInstruments.TestStand.Interop.API.StepType stepType = this.GetStep(stepObject).StepType;
				return this.GetLimitType(stepType.LoopStatusExpression, stepType.LoopWhileExpression);
			}

			#endregion
		}
		#endregion
	}
}
