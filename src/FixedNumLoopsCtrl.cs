/*
 * Edits a step's fixed loop count and required pass percentage by reading and rewriting the step's
 * loop-while and loop-status expressions token by token. Three nested property specifiers link the
 * text boxes and combo box to those expressions. They only read or write when
 * FixedNumLoopExpressionsValidator confirms the expression still has the fixed-loop shape.
 * Initialize must run before RefreshFromSteps or any edit, because it sets the host panel, the
 * combo items and the specifiers. After each committed edit, the host panel is told to refresh its
 * expression fields, and GetExpressions rebuilds both expressions from the current control values.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SeqEdit
{
    /// <summary>
    /// A sub-control of the StepPropLoopSetting panel. The FixedNumLoop control allows you to statically prescribe the
    /// number of iterations of a TestStand Loop and it also allows you to specify the desired percentage of loop
    /// iterations that must pass at the end of the loop for the overall enclosing loop to pass.
    /// </summary>
    internal class FixedNumLoopsCtrl : UserControl
    {
        //	Control members.
        private TSLabel mNumberOfLoopsLabel;
        private TSLabel mLoopResultLabel1;
        private TSComboBox mLoopResultCompareComboBox;
        private TSLabel mLoopResultPercentLabel;
        private TSLabel mLoopResultLabel2;
        /// <summary>
        /// Holds the pass percentage, 0 to 100, which is stored in the status expression as a
        /// fraction (75 becomes 0.75).
        /// </summary>
        private TSTextBox mLoopResultPercentTextBox;
        /// <summary>
        /// Wraps mLoopResultPercentTextBox through ChildControl; the text box, not the container,
        /// is the one bound to a property specifier.
        /// </summary>
        private TSTextBoxContainer mLoopResultPercentTextBoxContainer;
        private TSTextBox mNumLoopsTextBox;
        private TSTextBoxContainer mNumLoopsTextBoxContainer;

        //	Required designer variable.
        private IContainer components;

        //	Class members.
        private IPropertySpecifier mLoopResultComparePropertyAccessor;
        /// <summary>
        /// These three accessors are created in Initialize and assigned to the editing controls;
        /// each one maps one control value to a token of a step expression.
        /// </summary>
        private IPropertySpecifier mLoopNumLoopsPropertyAccessor;
        private IPropertySpecifier mLoopResultPercentPropertyAccessor;

        /// <summary>
        /// A reference to the StepPropLoopSettingsCtrl that hosts this control.
        /// </summary>
        private StepPropLoopSettingsCtrl mLoopSettingsPanel;

        //	Control members.
        private TSFlowLayoutPanel mFlowLayoutPanel;

        //	Control members.
        private TSErrorProvider mErrorProvider;

        /// <summary>
        /// mLoopSettingsPanel stays null until Initialize runs, and every committed-value handler
        /// dereferences it, so Initialize must follow construction.
        /// </summary>
        public FixedNumLoopsCtrl()
        {
            //	Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //	Call base method.
            if (disposing && (components != null))
                components.Dispose();
            // The base dispose runs after the designer container releases the error provider and
            // flow panel it owns.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// This method is required for Designer support-do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FixedNumLoopsCtrl));
            this.mNumberOfLoopsLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopResultLabel1 = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mLoopResultCompareComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mLoopResultPercentLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mNumLoopsTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mNumLoopsTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mLoopResultPercentTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBox();
            this.mLoopResultPercentTextBoxContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSTextBoxContainer();
            this.mLoopResultLabel2 = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mFlowLayoutPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSFlowLayoutPanel(this.components);
            this.mErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mLoopResultCompareComboBox)).BeginInit();
            this.mFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mNumberOfLoopsLabel
            // 
            this.mNumberOfLoopsLabel.Location = new System.Drawing.Point(3, 6);
            this.mNumberOfLoopsLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.mNumberOfLoopsLabel.Name = "mNumberOfLoopsLabel";
            this.mNumberOfLoopsLabel.Size = new System.Drawing.Size(116, 13);
            this.mNumberOfLoopsLabel.TabIndex = 0;
            this.mNumberOfLoopsLabel.Text = "NUMBER_OF_LOOPS";
            // 
            // mLoopResultLabel1
            // 
            this.mLoopResultLabel1.Location = new System.Drawing.Point(3, 32);
            this.mLoopResultLabel1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.mLoopResultLabel1.Name = "mLoopResultLabel1";
            this.mLoopResultLabel1.Size = new System.Drawing.Size(162, 13);
            this.mLoopResultLabel1.TabIndex = 2;
            this.mLoopResultLabel1.Text = "FIXED_LOOP_RESULT_TEXT1";
            // 
            // mLoopResultCompareComboBox
            // 
            this.mLoopResultCompareComboBox.CommandDescription = "CHANGE_COMPARE_TYPE";
            this.mLoopResultCompareComboBox.Location = new System.Drawing.Point(171, 29);
            this.mLoopResultCompareComboBox.Name = "mLoopResultCompareComboBox";
            this.mLoopResultCompareComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mLoopResultCompareComboBox.OcxState")));
            this.mLoopResultCompareComboBox.Size = new System.Drawing.Size(46, 19);
            this.mLoopResultCompareComboBox.TabIndex = 3;
            this.mLoopResultCompareComboBox.CommittedValue += new System.EventHandler(this.mLoopResultCompareComboBox_CommittedValue);
            // 
            // mLoopResultPercentLabel
            // 
            this.mLoopResultPercentLabel.Location = new System.Drawing.Point(3, 83);
            this.mLoopResultPercentLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.mLoopResultPercentLabel.Name = "mLoopResultPercentLabel";
            this.mLoopResultPercentLabel.Size = new System.Drawing.Size(179, 13);
            this.mLoopResultPercentLabel.TabIndex = 5;
            this.mLoopResultPercentLabel.Text = "FIXED_LOOP_RESULT_PERCENT";
            // 
            // mNumLoopsTextBox
            // 
            this.mNumLoopsTextBox.CommandDescription = "CHANGE_NUM_LOOPS";
            this.mNumLoopsTextBox.DisplayString = "";
            this.mFlowLayoutPanel.SetFlowBreak(this.mNumLoopsTextBox, true);
            this.mNumLoopsTextBox.Location = new System.Drawing.Point(125, 3);
            this.mNumLoopsTextBox.MaxLength = 0;
            this.mNumLoopsTextBox.Name = "mNumLoopsTextBox";
            this.mNumLoopsTextBox.Numeric = true;
            this.mNumLoopsTextBox.NumericType = NationalInstruments.TestStand.SeqEdit.Support.NumericType.Int;
            this.mNumLoopsTextBox.Size = new System.Drawing.Size(100, 20);
            this.mNumLoopsTextBox.TabIndex = 1;
            this.mNumLoopsTextBox.CommittedValue += new System.EventHandler(this.mNumLoopsTextBox_CommittedValue);
            // 
            // mNumLoopsTextBoxContainer
            // 
            this.mNumLoopsTextBoxContainer.Location = new System.Drawing.Point(125, 3);
            this.mNumLoopsTextBoxContainer.Name = "mNumLoopsTextBoxContainer";
            this.mNumLoopsTextBoxContainer.Size = new System.Drawing.Size(100, 20);
            this.mNumLoopsTextBoxContainer.TabIndex = 1;
            this.mNumLoopsTextBoxContainer.ChildControl = this.mNumLoopsTextBox;
            // 
            // mLoopResultPercentTextBox
            // 
            this.mLoopResultPercentTextBox.CommandDescription = "CHANGE_LOOP_PERCENT";
            this.mLoopResultPercentTextBox.DisplayString = "";
            this.mLoopResultPercentTextBox.Location = new System.Drawing.Point(3, 54);
            this.mLoopResultPercentTextBox.MaxLength = 0;
            this.mLoopResultPercentTextBox.Name = "mLoopResultPercentTextBox";
            this.mLoopResultPercentTextBox.Numeric = true;
            this.mLoopResultPercentTextBox.NumericFormat = null;
            this.mLoopResultPercentTextBox.NumericType = NationalInstruments.TestStand.SeqEdit.Support.NumericType.Double;
            this.mLoopResultPercentTextBox.Size = new System.Drawing.Size(83, 20);
            this.mLoopResultPercentTextBox.TabIndex = 4;
            this.mLoopResultPercentTextBox.CommittedValue += new System.EventHandler(this.mLoopResultPercentTextBox_CommittedValue);
            // 
            // mLoopResultPercentTextBoxContainer
            // 
            this.mLoopResultPercentTextBoxContainer.Location = new System.Drawing.Point(3, 54);
            this.mLoopResultPercentTextBoxContainer.Name = "mLoopResultPercentTextBoxContainer";
            this.mLoopResultPercentTextBoxContainer.Size = new System.Drawing.Size(83, 20);
            this.mLoopResultPercentTextBoxContainer.TabIndex = 4;
            this.mLoopResultPercentTextBoxContainer.ChildControl = this.mLoopResultPercentTextBox;
            // 
            // mLoopResultLabel2
            // 
            this.mLoopResultLabel2.Location = new System.Drawing.Point(3, 102);
            this.mLoopResultLabel2.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.mLoopResultLabel2.Name = "mLoopResultLabel2";
            this.mLoopResultLabel2.Size = new System.Drawing.Size(162, 13);
            this.mLoopResultLabel2.TabIndex = 6;
            this.mLoopResultLabel2.Text = "FIXED_LOOP_RESULT_TEXT2";
            // 
            // mFlowLayoutPanel
            // 
            this.mFlowLayoutPanel.AutoScroll = true;
            this.mFlowLayoutPanel.AutoScrollMinSize = new System.Drawing.Size(100, 100);
            this.mFlowLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.mFlowLayoutPanel.Controls.Add(this.mNumberOfLoopsLabel);
            this.mFlowLayoutPanel.Controls.Add(this.mNumLoopsTextBoxContainer);
            this.mFlowLayoutPanel.Controls.Add(this.mLoopResultLabel1);
            this.mFlowLayoutPanel.Controls.Add(this.mLoopResultCompareComboBox);
            this.mFlowLayoutPanel.Controls.Add(this.mLoopResultPercentTextBoxContainer);
            this.mFlowLayoutPanel.Controls.Add(this.mLoopResultPercentLabel);
            this.mFlowLayoutPanel.Controls.Add(this.mLoopResultLabel2);
            this.mFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mFlowLayoutPanel.Name = "mFlowLayoutPanel";
            this.mFlowLayoutPanel.Size = new System.Drawing.Size(251, 145);
            this.mFlowLayoutPanel.TabIndex = 2;
            // 
            // mErrorProvider
            // 
            this.mErrorProvider.BlinkingRate = 250;
            this.mErrorProvider.ControlName = null;
            // 
            // FixedNumLoopsCtrl
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(100, 100);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mFlowLayoutPanel);
            this.DoubleBuffered = true;
            this.Name = "FixedNumLoopsCtrl";
            this.Size = new System.Drawing.Size(251, 145);
            ((System.ComponentModel.ISupportInitialize)(this.mLoopResultCompareComboBox)).EndInit();
            this.mFlowLayoutPanel.ResumeLayout(false);
            this.mFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// This method initializes this control. It must be called before the RefreshFromSteps method is called to
        /// refresh the contents of the controls contains in this control.
        /// </summary>
        public void Initialize(StepPropLoopSettingsCtrl loopSettingsPanel)
        {
            //	Initialize local data members.
            mLoopSettingsPanel = loopSettingsPanel;

            //	Initialize the Loop Result comparison combo box.
            mLoopResultCompareComboBox.Items.InsertItem(0, new TSComboBoxItem("<"));
            // The four operators match exactly the comparison tokens IsValidStatusExpr accepts at
            // token 7, so any selection keeps the status expression valid.
            mLoopResultCompareComboBox.Items.InsertItem(1, new TSComboBoxItem("<="));
            mLoopResultCompareComboBox.Items.InsertItem(2, new TSComboBoxItem(">"));
            mLoopResultCompareComboBox.Items.InsertItem(3, new TSComboBoxItem(">="));

            //	Instantiate the property accessors.
            mLoopNumLoopsPropertyAccessor = new LoopNumLoopsPropertySpecifier(mLoopSettingsPanel.Engine);
            // Both loop-status specifiers keep their own ExpressionWrapper on the same engine, so
            // parsing for one never overwrites the other's tokens.
            mLoopResultComparePropertyAccessor = new LoopResultComparePropertySpecifier(mLoopSettingsPanel.Engine);
            mLoopResultPercentPropertyAccessor = new LoopResultPercentPropertySpecifier(mLoopSettingsPanel.Engine);

            //	Configure the controls with the previously-instantiated property accessors.
            mLoopResultCompareComboBox.PropertySpecifier = mLoopResultComparePropertyAccessor;
            // Binding the specifiers lets each control's RefreshControlValue pull its value from
            // the selected steps through GetValue.
            mNumLoopsTextBox.PropertySpecifier = mLoopNumLoopsPropertyAccessor;
            mLoopResultPercentTextBox.PropertySpecifier = mLoopResultPercentPropertyAccessor;

            //	Set default values.
            SetDefaultValues();

            //	Adjust the error provider to be placed at left of the textbox.
            mErrorProvider.SetIconPadding(mLoopResultPercentTextBox, -20);
        }

        /// <summary>
        /// This method sets the FixedNumLoops control to an initial number of loop iterations
        /// </summary>
        public void SetDefaultValues()
        {
            //	Set the fundamental default values with which to populate the controls.
            mNumLoopsTextBox.Text = "10";
            // SetDefaultValues must run after the combo items are inserted, since index 0 selects
            // "<"; these defaults give 10 loops with a 100% requirement.
            mLoopResultPercentTextBox.Text = "100";
            mLoopResultCompareComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// This method refreshes the FixedNumLoops control from one more more selected steps.
        /// </summary>
        public void RefreshFromSteps()
        {
            //	Suspend the layout of the panels.
            mFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();

            //  Refresh the contents of all the controls in order.
            mLoopResultCompareComboBox.RefreshControlValue();
            // The combo box is refreshed first so that UpdateErrorInformation, called below,
            // compares the percent against the refreshed operator text.
            mNumLoopsTextBox.RefreshControlValue();
            mLoopResultPercentTextBox.RefreshControlValue();
            int width = mLoopResultCompareComboBox.GetPreferredWidth();
            // The combo box grows to its preferred width but never shrinks below the 46 pixels set
            // in the designer.
            mLoopResultCompareComboBox.Width = Math.Max(46, width);

            //	Update any error information.
            UpdateErrorInformation();

            //	Resume the layout of the panels, forcing it to layout if if suspendLayout is called
            //	recursively.
            mFlowLayoutPanel.ResumeLayout(false);
            // PerformLayout forces the flow panel to lay out even when an outer SuspendLayout
            // would otherwise keep ResumeLayout(false) from doing it.
            mFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This method updates any error information based on the value in the Percent textbox.
        /// </summary>
        private void UpdateErrorInformation()
        {
            //	Assume no error.
            String errorText = String.Empty;

            //  Error Handling for when a user types text in the percent textbox
            if (mLoopResultPercentTextBox.Value != null)
            {
                // Value is null when the box holds no usable number; the null check skips
                // validation then and clears any shown error.
                double percent = (double)mLoopResultPercentTextBox.Value;

                //	Check for percentage exceeding the valid interval.
                if (percent < 0 || percent > 100 || (percent == 0 && mLoopResultCompareComboBox.Text == "<")
                    || (percent == 100 && mLoopResultCompareComboBox.Text == ">"))
                    errorText = mLoopSettingsPanel.Translator.Translate("PERCENT_VALUE_ERROR");
            }

            //	Set the error condition in the error provider.
            mErrorProvider.SetError(mLoopResultPercentTextBox, errorText, resetOnTextChange: true);
        }

        /// <summary>
        /// Builds fresh expressions in the exact token layout the validator expects, so specifiers
        /// can later find the count at token 4 and the percent at token 8.
        /// </summary>
        private static void ComputeFixedLoopExpressions(int numLoops, double percent, string compareOperator,
            out string loopWhileExpr, out string loopStatusExpr)
        {
            // For example, numLoops 10 gives "RunState.LoopIndex < 10", which has five tokens with
            // the number last.
            loopWhileExpr = "RunState.LoopIndex < "
                + numLoops.ToString(NumberFormatInfo.InvariantInfo);

            // Compute the "LoopStatus" expression.
            double percentAsFraction = percent / 100;
            // Using the invariant culture keeps a period as the decimal mark under any locale. For
            // example, 75 percent with ">=" gives "RunState.LoopNumPassed /
            // RunState.LoopNumIterations >= 0.75 ? "Failed" : "Passed"", so the loop fails when
            // the pass ratio is at least 0.75.
            loopStatusExpr = "RunState.LoopNumPassed / RunState.LoopNumIterations "
                + compareOperator
                + " "
                + percentAsFraction.ToString(NumberFormatInfo.InvariantInfo)
                + " ? \"Failed\" : \"Passed\"";
        }

        public void GetExpressions(out string loopWhileExpr, out string loopStatusExpr)
        {
            // Unboxing requires both text boxes to hold a number; a null Value throws here.
            int numLoops = (int)mNumLoopsTextBox.Value;
            double percent = (double)mLoopResultPercentTextBox.Value;
            string compareOperator = mLoopResultCompareComboBox.Text;
            ComputeFixedLoopExpressions(numLoops, percent, compareOperator, out loopWhileExpr, out loopStatusExpr);
        }

        #region Event Handler Methods

        //	The following event handler methods handle changes to the contents of the controls.
        //	They refresh expression field controlled by the FixedNumLoops control.
        private void mNumLoopsTextBox_CommittedValue(object sender, EventArgs e)
        {
            // Only the expression fields are refreshed here, because the percent error depends on
            // the percent and operator alone, not on the loop count.
            mLoopSettingsPanel.RefreshExpressionControlValues();
        }

        private void mLoopResultCompareComboBox_CommittedValue(object sender, EventArgs e)
        {
            mLoopSettingsPanel.RefreshExpressionControlValues();
            // The error check runs after the operator changes, because 0 with "<" or 100 with ">"
            // becomes an error purely through the operator.
            UpdateErrorInformation();
        }

        private void mLoopResultPercentTextBox_CommittedValue(object sender, EventArgs e)
        {
            mLoopSettingsPanel.RefreshExpressionControlValues();
            UpdateErrorInformation();
        }
        #endregion

        #region Property Specifiers

        /// <summary>
        /// Maps the loop-count text box to the numeric constant at token 4 of the step's loop-while
        /// expression.
        /// </summary>
        private class LoopNumLoopsPropertySpecifier : StepPropertySpecifier, IPropertySpecifier
        {
            //	Class members.
            private ExpressionWrapper mLoopWhileExpr;

            public LoopNumLoopsPropertySpecifier(Engine engine) : base("TS.LoopWhile")
            {
                mLoopWhileExpr = new ExpressionWrapper(engine);
            }

            /// <summary>
            /// Reuses the single wrapper by resetting its Text; it returns null for any expression
            /// that is not "RunState.LoopIndex &lt; N".
            /// </summary>
            private object GetNumLoops(string loopWhileExpression)
            {
                //	Call a function that determines if the loopWhileExpression is one for which
                //	it is valid to return the number of loops.
                mLoopWhileExpr.Text = loopWhileExpression;
                // The token-4 constant is read only after the validator confirms that token 4 is a
                // number, so an unrelated custom expression is never interpreted.
                if (FixedNumLoopExpressionsValidator.IsValidWhileExpr(mLoopWhileExpr))
                {
                    //	It is.  Return the value of the expression's number constant.
                    int numLoops = (int)mLoopWhileExpr.GetNumberConstant(4);
                    return numLoops;
                }
                else
                    return null;
            }

            #region IPropertySpecifier Members

            public object GetValue(object stepObject)
            {
                Step step = GetStep(stepObject);
                return GetNumLoops(step.LoopWhileExpression);
            }

            /// <summary>
            /// A non-matching expression is left untouched, so custom loop expressions cannot be
            /// overwritten by this control.
            /// </summary>
            public void SetValue(object stepObject, object newValue)
            {
                Step step = GetStep(stepObject);
                mLoopWhileExpr.Text = step.LoopWhileExpression;
                if (FixedNumLoopExpressionsValidator.IsValidWhileExpr(mLoopWhileExpr))
                {
                    int numLoops = (int)newValue;
                    // Only the number token changes, so the rest of the expression keeps its
                    // shape; for example, newValue 25 turns "RunState.LoopIndex < 10" into "... <
                    // 25".
                    mLoopWhileExpr.SetNumberConstant(4, numLoops);
                    step.LoopWhileExpression = mLoopWhileExpr.Text;
                }
            }

            /// <summary>
            /// The undo state is the current loop count, or null when the expression does not
            /// match, and RestoreStateForUndo writes it back through SetValue.
            /// </summary>
            public object GetStateForUndo(object stepObject)
            {
                return GetValue(stepObject);
            }

            public bool IsEditable(object stepObject)
            {
                return IsPropertyEditable(stepObject);
            }

            public void RestoreStateForUndo(object stepObject, object stateObject)
            {
                SetValue(stepObject, stateObject);
            }

            public object GetDefaultValue(object stepObject)
            {
                Step step = GetStep(stepObject);
                StepType stepType = step.StepType;
                // The default comes from the step type's expression, so it is null when the step
                // type does not use the fixed-loop pattern.
                return GetNumLoops(stepType.LoopWhileExpression);
            }

            #endregion
        }

        /// <summary>
        /// Maps the comparison combo box to the operator text at token 7 of the step's loop-status
        /// expression.
        /// </summary>
        private class LoopResultComparePropertySpecifier : StepPropertySpecifier, IPropertySpecifier
        {
            //	Class members.
            private ExpressionWrapper mLoopStatusExpr;

            public LoopResultComparePropertySpecifier(Engine engine) : base("TS.LoopStatus")
            {
                mLoopStatusExpr = new ExpressionWrapper(engine);
            }

            private object GetLoopResult(string loopStatusExpression)
            {
                //	Call a function that determines if the loopStatusExpr is one for which it is                    
                //	valid to return the comparison operator.
                mLoopStatusExpr.Text = loopStatusExpression;
                if (FixedNumLoopExpressionsValidator.IsValidStatusExpr(mLoopStatusExpr))
                {
                    //	It is.  Return the text of the expression's comparison operator.
                    string loopResult = mLoopStatusExpr.GetTokenText(7);
                    return loopResult;
                }
                else
                    return null;
            }

            #region IPropertySpecifier Members
            public object GetValue(object stepObject)
            {
                Step step = GetStep(stepObject);
                return GetLoopResult(step.LoopStatusExpression);
            }

            public void SetValue(object stepObject, object newValue)
            {
                Step step = GetStep(stepObject);
                mLoopStatusExpr.Text = step.LoopStatusExpression;

                if (FixedNumLoopExpressionsValidator.IsValidStatusExpr(mLoopStatusExpr))
                {
                    string loopResult = (String)newValue;
                    // Replacing only the operator token keeps the percent constant and the
                    // Failed/Passed strings unchanged.
                    mLoopStatusExpr.SetTokenText(7, loopResult);
                    step.LoopStatusExpression = mLoopStatusExpr.Text;
                }
            }

            public object GetStateForUndo(object stepObject)
            {
                return GetValue(stepObject);
            }

            public bool IsEditable(object stepObject)
            {
                return IsPropertyEditable(stepObject);
            }

            public void RestoreStateForUndo(object stepObject, object stateObject)
            {
                SetValue(stepObject, stateObject);
            }

            public object GetDefaultValue(object stepObject)
            {
                Step step = GetStep(stepObject);
                StepType stepType = step.StepType;
                return GetLoopResult(stepType.LoopStatusExpression);
            }
            #endregion
        }

        /// <summary>
        /// Maps the percent text box to the fraction constant at token 8 of the loop-status
        /// expression, scaling by 100 in each direction.
        /// </summary>
        private class LoopResultPercentPropertySpecifier : StepPropertySpecifier, IPropertySpecifier
        {
            //	Class members.
            private ExpressionWrapper mLoopStatusExpr;

            public LoopResultPercentPropertySpecifier(Engine engine) : base("TS.LoopStatus")
            {
                mLoopStatusExpr = new ExpressionWrapper(engine);
            }
            private object GetLoopResult(string loopStatusExpression)
            {
                //	Call a function that determines if the loopStatusExpr is one for which it is valid to return the
                // pass percentage.
                mLoopStatusExpr.Text = loopStatusExpression;
                if (FixedNumLoopExpressionsValidator.IsValidStatusExpr(mLoopStatusExpr))
                {
                    //	It is.  Return the expression's number constant as a percentage.
                    double loopResult = mLoopStatusExpr.GetNumberConstant(8);
                    // The stored fraction becomes a percentage; for example, 0.75 is returned as
                    // 75.
                    return loopResult * 100;
                }
                else
                    return null;
            }
            #region IPropertySpecifier Members

            public object GetValue(object stepObject)
            {
                Step step = GetStep(stepObject);
                return GetLoopResult(step.LoopStatusExpression);
            }

            public void SetValue(object stepObject, object newValue)
            {
                Step step = GetStep(stepObject);
                mLoopStatusExpr.Text = step.LoopStatusExpression;
                if (FixedNumLoopExpressionsValidator.IsValidStatusExpr(mLoopStatusExpr))
                {
                    double loopResult = (double)newValue;
                    // The reverse scaling: 75 is stored as 0.75, keeping this specifier symmetric
                    // with GetLoopResult.
                    double loopResultValue = loopResult / 100;
                    mLoopStatusExpr.SetNumberConstant(8, loopResultValue);
                    step.LoopStatusExpression = mLoopStatusExpr.Text;
                }
            }

            public object GetStateForUndo(object stepObject)
            {
                return GetValue(stepObject);
            }

            public bool IsEditable(object stepObject)
            {
                return IsPropertyEditable(stepObject);
            }

            public void RestoreStateForUndo(object stepObject, object stateObject)
            {
                SetValue(stepObject, stateObject);
            }

            public object GetDefaultValue(object stepObject)
            {
                Step step = GetStep(stepObject);
                StepType stepType = step.StepType;
                // Like the other specifiers, the default reads the step type's status expression
                // and is null unless it has the 13-token fixed-loop form.
                return GetLoopResult(stepType.LoopStatusExpression);
            }

            #endregion
        }
        #endregion	
    }
}
