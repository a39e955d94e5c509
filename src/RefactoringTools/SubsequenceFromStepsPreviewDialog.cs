/*
 * Runs the preview dialog that turns selected steps into a new sequence. It shows the proposed
 * sequence name and target file, plus a three-level tree: variable rows, reference group rows, and
 * reference rows. Every change goes through the SubsequenceFromStepsPreview passed to the
 * constructor, which holds the new sequence, the variable list, the user edits and the undo
 * states. The dialog mostly copies that state into the tree and the expression control. Changing
 * the target file through the checkbox, the browse button or path validation goes through
 * UpdateOnFileChange, which rebuilds the preview and then adds or removes tree rows. Expression
 * edits mark reference rows with "(*)"; the context menu, Ctrl+R and Ctrl+S revert or restore
 * them. Closing without OK asks the preview to undo its changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments;
using NationalInstruments.TestStand;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.Interop.Controls.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Interop.UI.Ax;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace SeqEdit.RefactoringTools
{
    internal partial class SubsequenceFromStepsPreviewDialog : Form
    {
        #region Private Members

        /// <summary>
        /// Category passed to LocalizeForm. The RString calls below repeat the same category as a
        /// literal, so renaming it here alone would split the lookups.
        /// </summary>
        private const string kLocalizerCategory = "CREATE_SUBSEQUENCE";
        /// <summary>
        /// Passed unchanged to Engine.DisplayHelpTopic by DisplayHelpTopic, which both the Help
        /// button and the form's HelpRequested event use.
        /// </summary>
        private const int kCreateSubsequenceHelpTopicId = 2466;
        /// <summary>
        /// Passed as-is as the options argument of Engine.DisplayFileDialog in
        /// mSequenceFileButton_Click.
        /// </summary>
        private const int kFileDialogOptions = 1155;
        /// <summary>
        /// Passed as-is in the Win32 flags position of the same DisplayFileDialog call.
        /// </summary>
        private const int kHideReadOnlyWin32Flag = 4;

        /// <summary>
        /// The shared preview model. Every handler reads and writes the new sequence, the variable
        /// list and the undo state through it.
        /// </summary>
        private SubsequenceFromStepsPreview mSubsequenceFromStepsPreview = null;
        private Localizer mLocalizer = null;
        private Engine mEngine = null;
       
        /// <summary>
        /// The four strings below are loaded once in InitControls. The first two caption the
        /// reference group rows; the last two are swapped into the expression groupbox caption by
        /// FocusedNodeChanged.
        /// </summary>
        private string mAutoResolvedReferencesString;
        private string mPossibleReferencesString;
        private string mSelectedReferenceString;
        private string mSelectReferenceString;
        /// <summary>
        /// Number of root rows built from the variable list at load, counted before any placeholder
        /// row is added. It is set only in InitTreeNodes. UpdateOnFileChange removes root rows from
        /// this index on, and UpdateTreeView appends from it.
        /// </summary>
        private int mParametersNodeCount = 0;
        /// <summary>
        /// Path shown at construction. The browse handler compares a picked file against it to
        /// switch back to the use-current-file mode.
        /// </summary>
        private string mParentSequenceFilePath = null;
        /// <summary>
        /// True while the single placeholder row sits at root index 0 and the second column is
        /// hidden.
        /// </summary>
        private bool mNoParametersInList = false;
        /// <summary>
        /// Set when path validation fails and all root rows are hidden; UpdateOnFileChange shows
        /// them again and clears it.
        /// </summary>
        private bool mNodesHidden = false;
        /// <summary>
        /// Expression text captured when the expression control gains focus. The Validating handler
        /// compares against it to detect an edit.
        /// </summary>
        private string mExpressionBeforeEdit = null;
        /// <summary>
        /// The Tag on each of these menu items holds the UndoStatus that
        /// mContextMenuStrip_ItemClicked maps to Revert or RedoAll.
        /// </summary>
        private ToolStripMenuItem mRevertAllMenuItem = null;
        private ToolStripMenuItem mRedoAllMenuItem = null;
        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first so the controls exist. The engine is taken from the
        /// preview before InitControls because InitControls and every RString call need it.
        /// </summary>
        internal SubsequenceFromStepsPreviewDialog(SubsequenceFromStepsPreview subsequenceFromStepsPreview)
        {
            InitializeComponent();
            mSubsequenceFromStepsPreview = subsequenceFromStepsPreview;
            mEngine = subsequenceFromStepsPreview.EngineInstance;
            // Replaces the icon loaded from the designer resources with one from the TestStand
            // icon file.
            this.Icon = MiscUtil.GetIconFromTSIconFile(MiscUtil.IconStrings.TestStand, mEngine);
            InitControls();

            // Okay if we fail to localize any controls.
            try
            {
                // Localize.
                mLocalizer = new Localizer(mEngine);
                // Runs after InitControls. Any exception is ignored, so the form then keeps
                // whatever text it already had, such as the designer's upper-case keys.
                mLocalizer.LocalizeForm(this, kLocalizerCategory, true);
            }
            catch (Exception)
            {
                // Error: okay if failed.
            }
        }
        #endregion

        #region Private Methods

        private void InitControls()
        {
            // Both error providers show the same error image, converted to an Icon.
            mErrorProviderForName.Icon = TSImages.ImageToIcon(TSImages.ImageList.Images["Error.ico"]);
            mErrorProviderForPath.Icon = TSImages.ImageToIcon(TSImages.ImageList.Images["Error.ico"]);

            // The name and path start from the preview's current state. The path is also kept in
            // mParentSequenceFilePath for later comparison.
            mSequenceNameTextbox.Text = mSubsequenceFromStepsPreview.NewSequence.Name;
            mSequenceFilePathTextbox.Text = mSubsequenceFromStepsPreview.SequenceFilePath;
            mParentSequenceFilePath = mSequenceFilePathTextbox.Text;
            // Setting Checked fires mDeleteVariablesCheckbox_CheckedChanged when the value
            // changes, which writes the same value back to the preview.
            mDeleteVariablesCheckbox.Checked = mSubsequenceFromStepsPreview.mDeleteLocalsInParentSequence;

            //Browse button tooltip.
            mBrowseToolTip.SetToolTip(mSequenceFileButton, MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "BROWSE"));


            // The displayed shortcut keys match the keys that mTreeList_KeyDown checks. The Tag
            // CanUndo means the item applies to a reference that can currently be undone.
            mRevertAllMenuItem = new ToolStripMenuItem(MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "REVERT"));
            mRevertAllMenuItem.ShortcutKeys = Keys.Control | Keys.R;
            mRevertAllMenuItem.Tag = SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo;
            mContextMenuStrip.Items.Add(mRevertAllMenuItem);

            // The Tag CanRedo means this item applies to a reference that was reverted and can be
            // restored.
            mRedoAllMenuItem = new ToolStripMenuItem(MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "RESTORE"));
            mRedoAllMenuItem.Tag = SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo;
            mRedoAllMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            mContextMenuStrip.Items.Add(mRedoAllMenuItem);

            //Intialize the Expression Edit control
            tsExprTextBox1.Engine = mEngine;
            object pContext;
            // The edit context is built from the new sequence, so the expression control works
            // against that sequence's properties.
            tsExprTextBox1.Context = mEngine.NewEditContext(mSubsequenceFromStepsPreview.NewSequence.AsPropertyObject(), Type.Missing, out pContext).AsPropertyObject();
            // Starts read-only; UpdateExpression makes it editable only while a possible-reference
            // row is selected.
            tsExprTextBox1.ReadOnly = true;

            //Intialize strings
            mAutoResolvedReferencesString = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "AUTO_RESOLVED_REFERENCES");
            mPossibleReferencesString = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "POSSIBLE_REFERENCES");
            mSelectedReferenceString = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "SELECTED_REFERENCE_TEXT");
            mSelectReferenceString = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "SELECT_REFERENCE_TEXT");

            // Initialize tree.
            InitTreeView();

        }

        /// <summary>
        /// Initializes the tree view with the correct number of nodes.
        /// </summary>
        private void InitTreeView()
        {
            // BeginUpdate and EndUpdate wrap column creation, node loading and expansion into a
            // single repaint.
            mTreeList.BeginUpdate();

            // Create the columns and set the headers.
            TreeListColumn potentialVariableNames = mTreeList.Columns.Add();
            // For variable rows, column 0 shows the variable as it will be named in the new
            // sequence. For group and reference rows it shows their caption or location text.
            potentialVariableNames.Caption = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "POTENTIAL_PARAMETERS");
            potentialVariableNames.Visible = true;
            potentialVariableNames.VisibleIndex = 0;

            // Column 1 shows where the variable lives in the parent sequence; only variable rows
            // fill it.
            TreeListColumn originalLocations = mTreeList.Columns.Add();
            originalLocations.Caption = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "ORIGINAL_LOCATION");
            originalLocations.VisibleIndex = 1;
            originalLocations.Visible = true; //Will be hidden in UpdateTreeOnParametersChange if no parameters

            //Set look and feel based on windows.
            mTreeList.LookAndFeel.UseDefaultLookAndFeel = false;
            // The tree's own look-and-feel settings are turned off so the Windows XP theme
            // applies.
            mTreeList.LookAndFeel.UseWindowsXPTheme = true;

            // Initialize all the nodes.
            InitTreeNodes();

            // Sets the starting expansion before EndUpdate, so the first paint already shows it.
            mTreeList.ExpandToLevel(0);
            mTreeList.EndUpdate();
        }

        /// <summary>
        /// Initializes all the nodes in the tree.
        /// </summary>
        private void InitTreeNodes()
        {
            // Unbound load brackets the node appends so the tree processes them as one batch.
            mTreeList.BeginUnboundLoad();

            // Each list entry becomes one root row, in list order. That order lets UpdateTreeView
            // match list index to root index.
            List<SubsequenceFromStepsPreview.VariableReferences> variableReferencesList = mSubsequenceFromStepsPreview.VariableReferencesList;

            foreach (SubsequenceFromStepsPreview.VariableReferences variableReference in variableReferencesList)
            {
                // An enum's ToString gives its name. For example, group Parameters with name Count
                // in the new sequence and group Locals with name Count in the parent give
                // "Parameters.Count" and "Locals.Count".
                string textInVariableNamesColumn = variableReference.mVariableGroup.ToString() + "." + variableReference.mVariableName;
                string textInOriginalLocationColumn = variableReference.mVariableGroupInParent.ToString() + "." + variableReference.mVariableNameInParent;

                // The Tag holds the VariableReferences object. Handlers use a level-0 row with a
                // null Tag to recognise the placeholder row.
                TreeListNode parentNode = mTreeList.AppendNode(new object[] { textInVariableNamesColumn, textInOriginalLocationColumn }, null, variableReference);

                // The auto-resolved group is added before the possible group. Each group is added
                // only when it has references, so a variable row has zero, one or two group rows.
                InitReferencesInTree(variableReference, parentNode, mAutoResolvedReferencesString, SubsequenceFromStepsPreview.ReferenceType.ReferenceType_AutoResovedReferences);
                InitReferencesInTree(variableReference, parentNode, mPossibleReferencesString, SubsequenceFromStepsPreview.ReferenceType.ReferenceType_PossibleReferences);
            }

            // Store number of parameter nodes before adding no parameter message.
            mParametersNodeCount = mTreeList.Nodes.Count;
            mTreeList.EndUnboundLoad();

            //Will be true before new file is selected.
            if (mParametersNodeCount == 0)
            {
                // The placeholder is added after mParametersNodeCount is captured, so that count
                // stays 0.
                UpdateTreeOnParametersChange(true);
            }

            // Every row starts checked. BeforeCheckNode and the custom checkbox drawing control
            // which rows the user can toggle later.
            mTreeList.CheckAll();
        }

        /// <summary>
        /// Updates the tree when there are parameters or no parameters in the file.
        /// </summary>
        /// <param name="noParameter"></param>
        private void UpdateTreeOnParametersChange(bool noParameter)
        {
            // Column 1 is hidden while the placeholder is shown because that row has no original
            // location.
            mNoParametersInList = noParameter;
            mTreeList.Columns[1].Visible = !noParameter;

            if (noParameter)
            {
                //double first column width.
                mTreeList.Columns[0].Width = mTreeList.Columns[0].Width * 2;

                string noParametersString = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "NO_PARAMETERS_MESSAGE");
                // No Tag is passed, so this row's Tag is null, which marks it as the placeholder
                // for the checkbox handlers.
                mTreeList.AppendNode(new object[] { noParametersString, "" }, null);
            }
            else
            {
                //half first column width.
                mTreeList.Columns[0].Width = mTreeList.Columns[0].Width / 2;
                // This is called only while the placeholder row is shown, so index 0 is that
                // row.
                mTreeList.Nodes.RemoveAt(0);
            }
        }

        /// <summary>
        /// Initializes all the reference nodes in the tree.
        /// </summary>
        /// <param name="variableReference"> Variable references.</param>
        /// <param name="node"> Parent variable node.</param>
        /// <param name="parentNodeString">Text to display for parent of references.</param>
        /// <param name="referenceType"> Type of reference</param>
        private void InitReferencesInTree(SubsequenceFromStepsPreview.VariableReferences variableReference, TreeListNode node, string parentNodeString, SubsequenceFromStepsPreview.ReferenceType referenceType)
        {
            List<SubsequenceFromStepsPreview.Reference> referenceList;
            // TryGetValue leaves referenceList null for a missing key. Null and empty lists are
            // both skipped, so no empty group row appears.
            variableReference.mReferences.TryGetValue(referenceType, out referenceList);
            if (referenceList != null && referenceList.Count > 0)
            {
                // A group row's Tag is the ReferenceType value, not a Reference. That is why
                // level-1 rows return null from the "as Reference" casts.
                TreeListNode referencesNode = mTreeList.AppendNode(new object[] { parentNodeString }, node, referenceType);
                foreach (SubsequenceFromStepsPreview.Reference reference in referenceList)
                {
                    string textInOriginalLocationColumn = reference.mDisplayTextOfLocation;
                    // References already holding an undoable edit get the "(*)" dirty prefix when
                    // built, e.g. rows re-added after a file change.
                    if (reference.mUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo)
                    {
                        textInOriginalLocationColumn = "(*)" + textInOriginalLocationColumn;
                    }
                    // The Reference Tag is what UpdateExpression, the expression Validating
                    // handler and RevertOrRedoAll read from level-2 rows.
                    TreeListNode referenceNode = mTreeList.AppendNode(new object[] { textInOriginalLocationColumn }, referencesNode, reference);
                }
            }
        }


        /// <summary>
        /// Displays a tooltip if the text in the control is trimmed.
        /// </summary>
        /// <param name="control">The control that has trimmed text.</param>
        private void ShowTooltip(Control control)
        {
            // The tooltip shows only when the text measures wider than the control, e.g. a path
            // measuring 420 px in the 371 px path textbox.
            if (TextRenderer.MeasureText(control.Text, control.Font).Width > control.Width)
            {
                mTooltip.Show(control.Text, control);
            }
        }

        /// <summary>
        /// To update all controls after a file is changed.
        /// </summary>
        private void UpdateOnFileChange()
        {
            // The wait cursor is set back to Default at the end of this method.
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            // Clears any path error and shows again the rows that a failed validation hid, before
            // deciding whether anything changed.
            mErrorProviderForPath.Clear();
            if (mNodesHidden)
            {
                ChangeVisibleStateOfAllNodes(false);
                mNodesHidden = false;
            }

            // The comparison ignores case. When the path matches the preview's current file,
            // nothing is rebuilt, so re-validating the same path only clears errors.
            if (String.Compare(mSequenceFilePathTextbox.Text, mSubsequenceFromStepsPreview.SequenceFilePath, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // The preview is rebuilt for the new file first. The name textbox is then
                // refreshed from the rebuilt preview's new sequence.
                mSubsequenceFromStepsPreview.CreateNewPreviewOnFileChange(mSequenceFilePathTextbox.Text);
                mSequenceNameTextbox.Text = mSubsequenceFromStepsPreview.NewSequence.Name;

                // Row count taken before removals, used as the loop bound for root rows that
                // earlier file changes appended beyond the original ones.
                int treeNodeCountBeforeFileChange = mTreeList.Nodes.Count;

                // When the placeholder is showing there are no rows past the original ones to
                // process, so the loop is skipped.
                if (!mNoParametersInList)
                {
                    int node = mParametersNodeCount;
                    while (node < treeNodeCountBeforeFileChange)
                    {
                        // Back on the current file, rows added for another file are removed.
                        // RemoveAt shifts the next row into the same index, so the index is not
                        // advanced.
                        if (mUseCurrentFileCheckbox.Checked)
                        {
                            mTreeList.Nodes.RemoveAt(node);
                            // Trace: with 3 original rows and 5 in the tree, removal at 3 leaves 4
                            // rows and continues; the second removal leaves 3 and breaks.
                            if (mParametersNodeCount != mTreeList.Nodes.Count)
                            {
                                continue;
                            }
                            break;
                        }
                        else
                        {
                            // On another file, each appended row whose variable is moved back to
                            // its original location and belongs to FileGlobals is relabelled with
                            // the parent group and its name.
                            SubsequenceFromStepsPreview.VariableReferences varRereferences = mTreeList.Nodes[node].Tag as SubsequenceFromStepsPreview.VariableReferences;
                            if (varRereferences.mMovedToOriginalLocation && varRereferences.mVariableGroupInParent == SubsequenceFromSteps.VariableGroup.FileGlobals)
                            {
                                mTreeList.Nodes[node].SetValue(0, varRereferences.mVariableGroupInParent.ToString() + "." + varRereferences.mVariableName);
                            }
                        }
                        node++;
                    }

                    //So the correct expression is shown when use same file is checked.
                    if (mUseCurrentFileCheckbox.Checked && mParametersNodeCount > 0)
                    {
                        // Focusing an original variable row makes FocusedNodeChanged clear the
                        // expression text, so a removed reference can no longer be shown.
                        mTreeList.FocusedNode = mTreeList.Nodes[mParametersNodeCount - 1];
                    }
                }

                //Update the Expression Edit Control.
                object pContext;
                // Rebuilt after the file change so the expression control uses the preview's
                // current NewSequence.
                tsExprTextBox1.Context = mEngine.NewEditContext(mSubsequenceFromStepsPreview.NewSequence.AsPropertyObject(), Type.Missing, out pContext).AsPropertyObject();

                // Must follow CreateNewPreviewOnFileChange, since it updates references against
                // the rebuilt preview.
                mSubsequenceFromStepsPreview.UpdateAndCreateReferencesOnFileChange();
                // Another file may bring new variables, so rows are appended. On the current file,
                // the placeholder is restored when no original rows exist and it is not already
                // shown.
                if (!mUseCurrentFileCheckbox.Checked)
                {
                    UpdateTreeView();
                }
                else if (mParametersNodeCount == 0 && !mNoParametersInList)
                {
                    UpdateTreeOnParametersChange(true);
                }

                // A selected reference row is re-read because the value at its lookup string may
                // differ after the rebuild.
                if (mTreeList.Selection.Count > 0 && mTreeList.Selection[0].Level == 2)
                {
                    UpdateExpression(mTreeList.Selection[0]);
                }
            }
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Updates the tree view with new information.
        /// </summary>
        private void UpdateTreeView()
        {
            int parametersCount = mSubsequenceFromStepsPreview.VariableReferencesList.Count;
            // The placeholder is removed first so it does not count toward the root rows compared
            // below.
            if (mNoParametersInList && parametersCount > 0)
            {
                UpdateTreeOnParametersChange(false);
            }
            
            int treeNodeCountBeforeFileChange = mTreeList.Nodes.Count;

            // Rows are appended only when the tree has fewer root rows than the list. Trace: 2
            // original rows and a 4-entry list append entries 2 and 3; if an earlier file change
            // already appended them, nothing is added.
            if (treeNodeCountBeforeFileChange < parametersCount)
            {
                for (int variable = mParametersNodeCount; variable < parametersCount; variable++)
                {
                    SubsequenceFromStepsPreview.VariableReferences varRereferences = mSubsequenceFromStepsPreview.VariableReferencesList[variable];

                    string textInVariableNamesColumn = varRereferences.mVariableGroup.ToString() + "." + varRereferences.mVariableName;
                    string textInOriginalLocationColumn = varRereferences.mVariableGroupInParent.ToString() + "." + varRereferences.mVariableNameInParent;

                    TreeListNode parentNode = mTreeList.AppendNode(new object[] { textInVariableNamesColumn, textInOriginalLocationColumn }, null, varRereferences);

                    // Checked explicitly because CheckAll ran only during the first load.
                    parentNode.Checked = true;
                    InitReferencesInTree(varRereferences, parentNode, mAutoResolvedReferencesString, SubsequenceFromStepsPreview.ReferenceType.ReferenceType_AutoResovedReferences);
                    InitReferencesInTree(varRereferences, parentNode, mPossibleReferencesString, SubsequenceFromStepsPreview.ReferenceType.ReferenceType_PossibleReferences);

                    // Focus moves to each new row and ends on the last one, which clears the
                    // expression text through FocusedNodeChanged.
                    mTreeList.FocusedNode = parentNode;
                }
            }

        }

        /// <summary>
        /// Hides or shows the nodes depending on whether the file has been changed.
        /// </summary>
        /// <param name="hide"> Determines if nodes needs to be hidden or displayed.</param>
        private void ChangeVisibleStateOfAllNodes(bool hide = false)
        {
            // Only root rows are toggled; child rows are not touched individually. The default
            // argument false shows the rows.
            int nodeCount = mTreeList.Nodes.Count;
            for (int i = 0; i < nodeCount; i++)
            {
                mTreeList.Nodes[i].Visible = !hide;
            }
        }

        /// <summary>
        /// Updates the expression control when a reference is selected.
        /// </summary>
        /// <param name="node"></param>
        private void UpdateExpression(TreeListNode node)
        {
            // Group and variable rows give null here and are ignored, leaving the expression
            // control unchanged.
            SubsequenceFromStepsPreview.Reference reference = node.Tag as SubsequenceFromStepsPreview.Reference;
            if (reference != null)
            {
                // Only possible references can be edited; auto-resolved references are displayed
                // read-only.
                tsExprTextBox1.ReadOnly = reference.mReferenceType != SubsequenceFromStepsPreview.ReferenceType.ReferenceType_PossibleReferences;
                
                string lookupString = reference.mLookupString;
                // The text is the current value at the reference's lookup string in the file that
                // will receive the new sequence.
                tsExprTextBox1.Text = mSubsequenceFromStepsPreview.SequenceFileToInsertSequence.AsPropertyObject().GetValString(lookupString, (int)PropertyOptions.PropOption_NoOptions);
            }
        }

        /// <summary>
        /// Displays the TestStand help topic.
        /// </summary>
        private void DisplayHelpTopic()
        {
            // All remaining arguments are passed as empty strings.
            mEngine.DisplayHelpTopic(kCreateSubsequenceHelpTopicId, "", "", "", "", "");
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handler checks for valid path when the control is done validating.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceFilePathTextbox_Validating(object sender, CancelEventArgs e)
        {
            // The path is checked only when another file is chosen. When the checkbox is set, the
            // textbox is disabled and the parent file is used. e.Cancel is never set, so focus can
            // always leave; OK reads the error text instead.
            if (!mUseCurrentFileCheckbox.Checked)
            {
                // An empty path sets the error and hides every root row until a later
                // UpdateOnFileChange shows them again.
                if (String.IsNullOrEmpty(mSequenceFilePathTextbox.Text))
                {
                    this.mErrorProviderForPath.SetError(this.mSequenceFilePathTextbox, MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "SEQUENCE_FILE_PATH_EMPTY"));
                    ChangeVisibleStateOfAllNodes(true);
                    mNodesHidden = true;
                }
                else
                {
                    // A valid path clears the error and rebuilds the preview and tree for it.
                    bool isValidPath = SubsequenceFromStepsUtility.IsValidPath(mSequenceFilePathTextbox.Text);
                    if (!isValidPath)
                    {
                        this.mErrorProviderForPath.SetError(this.mSequenceFilePathTextbox, MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "PATH_INVALID"));
                        ChangeVisibleStateOfAllNodes(true);
                        mNodesHidden = true;
                    }
                    else
                    {
                        this.mErrorProviderForPath.Clear();
                        UpdateOnFileChange();
                    }
                }
            }
        }

        /// <summary>
        /// Handler to check for valid name when the control is done validating.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceNameTextbox_Validating(object sender, CancelEventArgs e)
        {
            // e.Cancel is never set here; the error text left on mErrorProviderForName is what
            // mOKButton_Click checks.
            if (String.IsNullOrEmpty(mSequenceNameTextbox.Text))
            {
                string sequenceNameEmptyError = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "SEQUENCE_NAME_EMPTY_ERROR");
                this.mErrorProviderForName.SetError(this.mSequenceNameTextbox, sequenceNameEmptyError);
            }
            else
            {
                bool valid = SubsequenceFromStepsUtility.IsSequenceNameValid(mSubsequenceFromStepsPreview, mSequenceNameTextbox.Text);
                if (!valid)
                {
                    // The message is formatted with the entered name and the display name of the
                    // file that will receive the sequence.
                    string sequenceNameError = MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "SEQUENCE_NAME_ERROR", mSequenceNameTextbox.Text, mSubsequenceFromStepsPreview.SequenceFileToInsertSequence.AsPropertyObjectFile().DisplayName);
                    this.mErrorProviderForName.SetError(this.mSequenceNameTextbox, sequenceNameError);
                }
                else
                {
                    this.mErrorProviderForName.Clear();
                    // Only a name that passes validation is written to the new sequence, so an
                    // invalid entry leaves the previous name in the preview.
                    mSubsequenceFromStepsPreview.NewSequence.Name = mSequenceNameTextbox.Text;
                }
            }
        }

        /// <summary>
        /// Handler to check if there are any changes in the expression control.
        /// Also updates the dirty dot.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsExprTextBox1_Validating(object sender, CancelEventArgs e)
        {
            // The comparison ignores case, so changing only letter case (e.g. "locals.x" to
            // "Locals.X") is not recorded as an edit.
            bool textChanged = String.Compare(mExpressionBeforeEdit, tsExprTextBox1.Text, StringComparison.OrdinalIgnoreCase) != 0;

            if (textChanged)
            {
                // The control becomes editable only through UpdateExpression for a selected
                // possible-reference row, so the first selected row is taken as the edited
                // reference.
                TreeListNode referenceNode = mTreeList.Selection[0];
                SubsequenceFromStepsPreview.Reference reference = referenceNode.Tag as SubsequenceFromStepsPreview.Reference;
                // The status is read before SetUserEditList, which records the edit and returns
                // the edit entry whose status is spread below.
                SubsequenceFromStepsPreview.UndoStatus undoStatus = reference.mUndoStatus;


                SubsequenceFromStepsPreview.UserEditRevertRestore userEdit = mSubsequenceFromStepsPreview.SetUserEditList(reference, tsExprTextBox1.Text);

                // The prefix is added only when the reference was not already undoable, so "(*)"
                // is never doubled on this row.
                if (undoStatus != SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo)
                {
                    var displayText = referenceNode.GetDisplayText(0);
                    referenceNode.SetValue(0, "(*)" + displayText);
                }

                // The same lookup string can appear under several variables, so every expanded row
                // with that location is marked too.
                LoopNodesToSetDirtyDotFromRoot(reference.mLookupString, userEdit.mUndoStatus);
            }
        }

        /// <summary>
        /// Handler to open browse dialog when the browse button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceFileButton_Click(object sender, EventArgs e)
        {
            string dlgTitle = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "OPEN_FILE_DIALOG_TITLE");
            string fileExtStrings = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "FILE_FORMAT");
            string okbtn = MiscUtil.RString(mEngine, "CREATE_SUBSEQUENCE", "OK");

            string[] selectedPaths;
            string[] fileNames;
            object filterIndex = Type.Missing;
            object directoryHistoryList = Type.Missing;
            // The filter is built as "<localized text>|*.seq||". selectedPaths and fileNames are
            // filled as out parameters; only fileNames is read below.
            bool open = mEngine.DisplayFileDialog(dlgTitle, okbtn, "", out selectedPaths, out fileNames, kFileDialogOptions, "seq", kHideReadOnlyWin32Flag, fileExtStrings + "|*.seq||", Type.Missing, ref filterIndex, ref directoryHistoryList);

            // A cancelled dialog or a null name list leaves everything unchanged.
            if (open && fileNames != null)
            {
                // Picking the path already shown does nothing.
                if (String.Compare(mSequenceFilePathTextbox.Text, fileNames[0], StringComparison.OrdinalIgnoreCase) != 0)
                {
                    mSequenceFilePathTextbox.Text = fileNames[0];
                    // The browse button is enabled only while the checkbox is clear, so setting
                    // Checked here fires its handler, which resets the path and runs
                    // UpdateOnFileChange. Any other file is rebuilt directly.
                    if (String.Compare(mParentSequenceFilePath, fileNames[0], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        mUseCurrentFileCheckbox.Checked = true;
                    }
                    else
                    {
                        UpdateOnFileChange();
                    }
                }
            }
        }

        /// <summary>
        /// Handler to display tooltip if path is trimmed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceFilePathTextbox_MouseHover(object sender, EventArgs e)
        {
            ShowTooltip(mSequenceFilePathTextbox);
        }

        /// <summary>
        /// Handler to display tooltip if name is trimmed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceNameTextbox_MouseHover(object sender, EventArgs e)
        {
            ShowTooltip(mSequenceNameTextbox);
        }

        /// <summary>
        /// Handler to enable or disable controls when the use current file is checked or unchecked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mUseCurrentFileCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // The path textbox and browse button are usable only while another file is chosen.
            mSequenceFilePathTextbox.Enabled = !mUseCurrentFileCheckbox.Checked;
            mSequenceFileButton.Enabled = !mUseCurrentFileCheckbox.Checked;
            // Checking restores the parent file's path and rebuilds. Unchecking only enables the
            // controls; the preview keeps its file until a new path is validated or browsed.
            if (mUseCurrentFileCheckbox.Checked)
            {
                mSequenceFilePathTextbox.Text = mSubsequenceFromStepsPreview.ParentSequenceFile.AsPropertyObjectFile().Path;
                UpdateOnFileChange();
            }
        }

        /// <summary>
        /// Handler to create the preview if there are no errors. 
        /// Otherwise shows appropriate error messages.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mOKButton_Click(object sender, EventArgs e)
        {
            // OK relies on the error text already set by the Validating handlers and SaveFileError
            // rather than validating again.
            string filePathError = this.mErrorProviderForPath.GetError(this.mSequenceFilePathTextbox);
            string nameError = mErrorProviderForName.GetError(this.mSequenceNameTextbox);

            if (String.IsNullOrEmpty(filePathError) && String.IsNullOrEmpty(nameError))
            {
                try
                {
                    // DialogResult is set to OK only when CompleteCreateSequence returns false,
                    // which closes the dialog. A true result leaves it open with no message.
                    bool fileNotSaved = mSubsequenceFromStepsPreview.CompleteCreateSequence();
                    if (!fileNotSaved)
                    {
                        DialogResult = DialogResult.OK;
                    }
                }
                catch (System.IO.IOException ex)
                {
                    SaveFileError(ex.Message);
                }
                catch (ArgumentException ex)
                {
                    SaveFileError(ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    SaveFileError(ex.Message);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text);
                }
            }
            else
            {
                // The path error is reported first, but only while another file is chosen;
                // otherwise the name error is shown and the name gets focus.
                if (!mUseCurrentFileCheckbox.Checked && !String.IsNullOrEmpty(filePathError))
                {
                    MessageBox.Show(filePathError, MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    mSequenceFilePathTextbox.Focus();
                }
                else
                {
                    MessageBox.Show(nameError, MiscUtil.RStringFormat(mEngine, "CREATE_SUBSEQUENCE", "CREATE_SUBSEQUENCE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    mSequenceNameTextbox.Focus();
                }
            }
        }

        /// <summary>
        /// Displays error message and sets focus back to path so that the file can be saved to a different path.
        /// </summary>
        /// <param name="errorMessage"> Unhandled exception that is returned from createnewfile().</param>
        private void SaveFileError(string errorMessage)
        {
            MessageBox.Show(errorMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // The error stays on the path until a later validation clears it, which blocks OK
            // through the check above.
            mErrorProviderForPath.SetError(this.mSequenceFilePathTextbox, errorMessage);
            mSequenceFilePathTextbox.Focus();
        }

        /// <summary>
        /// Handler when delete locals is checked or unchecked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mDeleteVariablesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // Written straight to the preview with no further processing.
            mSubsequenceFromStepsPreview.mDeleteLocalsInParentSequence = mDeleteVariablesCheckbox.Checked;
        }

        /// <summary>
        /// Handler for custom drawing checkbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_CustomDrawNodeCheckBox(object sender, CustomDrawNodeCheckBoxEventArgs e)
        {
            SubsequenceFromStepsPreview.VariableReferences varReference = e.Node.Tag as SubsequenceFromStepsPreview.VariableReferences;
            // Child rows and the placeholder root get no checkbox. Their checkbox area is painted
            // with tree connector lines instead, and Handled suppresses the default drawing.
            if (e.Node.Level != 0 || (e.Node.Level == 0 && varReference == null))//Remove checkbox for child nodes and No parameters node.
            {
                // Trace: bounds with top 40 and height 18 give a horizontal line at y 49 and a
                // vertical line from 49 of height 10, one pixel past the row so it meets the row
                // below.
                int left = e.Bounds.Left + mTreeList.ViewInfo.RC.LevelWidth / 2;
                int top = e.Bounds.Top + e.Bounds.Height / 2;
                int lineHeight = e.Bounds.Height / 2 + 1;
                Rectangle v = new Rectangle(e.Bounds.Left, top, e.Bounds.Width, 1);
                Rectangle line2 = new Rectangle(left, top, 1, lineHeight);
                e.Graphics.FillRectangle(mTreeList.ViewInfo.RC.TreeLineBrush, v);
                // The downward line is drawn only for expanded rows, whose children sit below.
                if (e.Node.Expanded)
                    e.Graphics.FillRectangle(mTreeList.ViewInfo.RC.TreeLineBrush, line2);
                e.Handled = true;
            }
            else if(e.Node.Level == 0 && varReference != null)
            {
                // A variable that is a parameter in both the new and the parent sequence is drawn
                // disabled; BeforeCheckNode also refuses to toggle it.
                if (varReference.mVariableGroup == SubsequenceFromSteps.VariableGroup.Parameters &&  varReference.mVariableGroup ==  varReference.mVariableGroupInParent)//Can't untoggle checkbox for parameters
                {
                    e.ObjectArgs.State = DevExpress.Utils.Drawing.ObjectState.Disabled;
                }
            }
        }

        /// <summary>
        /// Handler after a node is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_AfterCheckNode(object sender, NodeEventArgs e)
        {
            // The flag is flipped on every toggle rather than read from Checked, so it stays
            // correct only if each check change passes through here once.
            if (e.Node.Level == 0)
            {
                SubsequenceFromStepsPreview.VariableReferences varReference = e.Node.Tag as SubsequenceFromStepsPreview.VariableReferences;
                varReference.mMovedToOriginalLocation = !varReference.mMovedToOriginalLocation;
                // The preview updates references after the flag flips. The row is then relabelled,
                // e.g. "Parameters.Count" becomes "Locals.Count" when the variable moves back to
                // its parent location.
                mSubsequenceFromStepsPreview.UpdateReferencesOnMove(varReference);
                if (varReference.mMovedToOriginalLocation)
                {
                    e.Node.SetValue(0, varReference.mVariableGroupInParent.ToString() + "." + varReference.mVariableName);
                }
                else
                {
                    e.Node.SetValue(0, varReference.mVariableGroup.ToString() + "." + varReference.mVariableName);
                }

                // A selected reference row is re-read because the move can change the value at its
                // lookup string.
                if (mTreeList.Selection.Count > 0 && mTreeList.Selection[0].Level == 2)
                {
                    UpdateExpression(mTreeList.Selection[0]);
                }
            }
        }

        /// <summary>
        /// Handler when a new node is selected in the tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (e.Node != null)
            {
                // Only reference rows show an expression; any other row, or no row at all, empties
                // the control.
                if (e.Node.Level == 2)
                {
                    mExpressionGroupbox.Text = mSelectedReferenceString;
                    UpdateExpression(e.Node);
                }
                else
                {
                    mExpressionGroupbox.Text = mSelectReferenceString;
                    tsExprTextBox1.Text = "";
                }
            }
            else
            {
                tsExprTextBox1.Text = "";
            }
        }

        /// <summary>
        /// Handler before a node is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_BeforeCheckNode(object sender, CheckNodeEventArgs e)
        {
            // Level-0 rows that cannot be toggled are the placeholder (null Tag) and
            // parameter-to-parameter variables. Deeper rows have no checkbox drawn.
            if (e.Node.Level == 0)
            {
                SubsequenceFromStepsPreview.VariableReferences varReference = e.Node.Tag as SubsequenceFromStepsPreview.VariableReferences;
                if (varReference == null || (varReference.mVariableGroup == SubsequenceFromSteps.VariableGroup.Parameters && varReference.mVariableGroup == varReference.mVariableGroupInParent))
                {
                    e.CanCheck = false;
                }
            }
        }

        /// <summary>
        /// Handler for arrow keys.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_KeyDown(object sender, KeyEventArgs e)
        {
            if (mTreeList.FocusedNode != null)
            {
                // Right expands a collapsed row that has children and otherwise moves to the next
                // visible row; Left collapses an expanded row and otherwise moves to the previous
                // one.
                if (e.KeyCode == Keys.Right)//Right arrow
                {
                    if (!mTreeList.FocusedNode.Expanded && mTreeList.FocusedNode.HasChildren)
                        mTreeList.FocusedNode.Expanded = true;
                    else
                        mTreeList.MoveNextVisible();
                }
                if (e.KeyCode == Keys.Left)//Left arrow
                {
                    if (mTreeList.FocusedNode.Expanded)
                        mTreeList.FocusedNode.Expanded = false;
                    else
                        mTreeList.MovePrevVisible();
                }

                // Shift+F10 or the Apps key opens the same context menu as a right click. It
                // appears at the mouse position, not at the row.
                if ((e.Shift && e.KeyCode == Keys.F10) || e.KeyCode == Keys.Apps)
                {
                    ShowContextMenu(mTreeList.FocusedNode);
                }

                // The shortcuts follow the same rule as the menu items: Ctrl+R only for an
                // undoable reference, Ctrl+S only for a restorable one.
                if(mTreeList.FocusedNode.Level == 2 )
                {
                    SubsequenceFromStepsPreview.Reference refData = mTreeList.FocusedNode.Tag as SubsequenceFromStepsPreview.Reference;
                    if(refData != null)
                    {
                        if(refData.mUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo &&  e.KeyCode == Keys.R && e.Control)
                        {
                            Revert();
                        }
                        else if (refData.mUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo && e.KeyCode == Keys.S && e.Control)
                        {
                            RedoAll();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler when the subsequence form is closing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubsequenceFromStepsPreviewDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close other than OK (Cancel, Escape or the title bar) rolls the preview back: it
            // undoes changes, deletes file globals, then releases the sequence file.
            if (DialogResult != DialogResult.OK)
            {
                mSubsequenceFromStepsPreview.UndoChanges();
                mSubsequenceFromStepsPreview.DeleteFileGlobals();
                mSubsequenceFromStepsPreview.ReleaseSequenceFile();
            }
            //Not needed anymore.
            tsExprTextBox1.Dispose();
        }

        /// <summary>
        /// Handler for drawing all the child references nodes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
        }

        /// <summary>
        /// Handler to store the expression before it is edited.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsExprTextBox1_Enter(object sender, EventArgs e)
        {
            // Snapshot of the text compared in tsExprTextBox1_Validating.
            mExpressionBeforeEdit = tsExprTextBox1.Text;
        }

        /// <summary>
        /// Show Dirty Dot for references already edited.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_AfterExpand(object sender, NodeEventArgs e)
        {
            // Dirty markers are applied only to expanded rows. Each expansion therefore re-applies
            // every recorded edit to the rows it reveals: through expanded group rows for a
            // variable row, or directly for a group row.
            foreach (SubsequenceFromStepsPreview.UserEditRevertRestore userEdit in mSubsequenceFromStepsPreview.mUserEditsLocations)
            {
                if (e.Node.Level == 0)
                {
                    LoopNodesToSetDirtyDotInVariable(e.Node, userEdit.mLookupString, userEdit.mUndoStatus);
                }
                else if (e.Node.Level == 1)
                {
                    LoopNodesToSetDirtyDotInReferenceLevel(e.Node, userEdit.mLookupString, userEdit.mUndoStatus);
                }
            }
        }

        /// <summary>
        /// Open Context Menu on right click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTreeList_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Only right clicks that land on a row do anything.
                TreeListHitInfo hitInfo = mTreeList.CalcHitInfo(e.Location);

                TreeListNode node = hitInfo.Node;
                if (node == null)
                    return;

                // The row is focused first because Revert and RedoAll act on FocusedNode, not on
                // the clicked row.
                mTreeList.FocusedNode = node;
                ShowContextMenu(mTreeList.FocusedNode);
            }
        }

        /// <summary>
        /// MenuStrip to user revert references changes or restore changes.
        /// </summary>
        /// <param name="focusedNode"></param>
        private void ShowContextMenu(TreeListNode focusedNode)
        {
            // Only reference rows get the menu. Both items are disabled, then at most one is
            // enabled by status, so a reference with neither status shows both disabled.
            if (focusedNode.Level == 2)
            {
                SubsequenceFromStepsPreview.Reference refData = focusedNode.Tag as SubsequenceFromStepsPreview.Reference;

                mRevertAllMenuItem.Enabled = false;
                mRedoAllMenuItem.Enabled = false;

                if (refData.mUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo)
                {
                    mRevertAllMenuItem.Enabled = true;
                }
                else if (refData.mUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo)
                {
                    mRedoAllMenuItem.Enabled = true;
                }
                mContextMenuStrip.Show(System.Windows.Forms.Control.MousePosition);
            }
        }

        /// <summary>
        /// Hanlder to revert or restore changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The Tag set in InitControls decides the action: CanUndo reverts, any other value
            // restores.
            if ((SubsequenceFromStepsPreview.UndoStatus)e.ClickedItem.Tag == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo)
            {
                Revert();
            }
            else
            {
                RedoAll();
            }
        }

        /// <summary>
        /// Hanlder to call help topic.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hlpevent"></param>
        private void SubsequenceFromStepsPreviewDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DisplayHelpTopic();
        }

        /// <summary>
        /// Hanlder to call help topic.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mHelpButton_Click(object sender, EventArgs e)
        {
            DisplayHelpTopic();
        }


        private void Revert()
        {
            // Reverting moves the reference into the CanRedo state, so it can be restored
            // afterwards.
            RevertOrRedoAll(SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo);
        }

        /// <summary>
        /// Reverts or restores all user defined references.
        /// </summary>
        private void RevertOrRedoAll(SubsequenceFromStepsPreview.UndoStatus newStatus)
        {
            // Acts on the focused row; group and variable rows are ignored.
            SubsequenceFromStepsPreview.Reference reference = mTreeList.FocusedNode.Tag as SubsequenceFromStepsPreview.Reference;
            if (reference != null)
            {
                SubsequenceFromStepsPreview.UserEditRevertRestore userEdit;
                // The preview returns the text shown in the expression control and the edit entry.
                // A null entry means nothing changed, and the tree is left as it is.
                string theStepName = mSubsequenceFromStepsPreview.RevertOrRedoAll(reference, newStatus, out userEdit);
                if (userEdit != null)
                {
                    tsExprTextBox1.Text = theStepName;
                    // The row label is rebuilt from the plain location text, with "(*)" only when
                    // the new state is CanUndo.
                    string textIfDirty = "";
                    if (newStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo)
                    {
                        textIfDirty = "(*)";
                    }
                    mTreeList.FocusedNode.SetValue(0, textIfDirty + reference.mDisplayTextOfLocation);
                    // Spreads the new status to every expanded row that shares the lookup string.
                    LoopNodesToSetDirtyDotFromRoot(reference.mLookupString, newStatus);
                }
            }
        }

        /// <summary>
        /// Loops through all reference nodes and sets the Dirty Dot for edited or reverted references.
        /// </summary>
        /// <param name="referencesNodes">References node.</param>
        private void LoopNodesToSetDirtyDotInReferenceLevel(TreeListNode referencesNodes, string lookupString, SubsequenceFromStepsPreview.UndoStatus referenceUndoStatus)
        {
            foreach (TreeListNode childnodes in referencesNodes.Nodes)
            {
                // Children of a group row always carry a Reference Tag, as built by
                // InitReferencesInTree.
                SubsequenceFromStepsPreview.Reference reference = childnodes.Tag as SubsequenceFromStepsPreview.Reference;

                // Lookup strings match ignoring case. A row already in the target state is left
                // alone, so "(*)" is added once and removed once.
                if (string.Compare(reference.mLookupString, lookupString, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (reference.mUndoStatus != SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo && referenceUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo)
                    {
                        reference.mUndoStatus = SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo;
                        var displayText = childnodes.GetDisplayText(0);
                        childnodes.SetValue(0, "(*)" + displayText);
                    }
                    else if (reference.mUndoStatus != SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo && referenceUndoStatus == SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo)
                    {
                        // Going to CanRedo resets the label to the bare location text, which drops
                        // any prefix.
                        reference.mUndoStatus = SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanRedo;
                        var displayText = reference.mDisplayTextOfLocation;
                        childnodes.SetValue(0, displayText);
                    }
                }
            }
        }

        /// <summary>
        /// Loops through all variable nodes.
        /// </summary>
        /// <param name="varNode">Variable node.</param>
        private void LoopNodesToSetDirtyDotInVariable(TreeListNode varNode, string lookupString, SubsequenceFromStepsPreview.UndoStatus undoStatus)
        {
            // Only expanded group rows are updated; collapsed ones get the same update from
            // mTreeList_AfterExpand when they open.
            foreach (TreeListNode parent in varNode.Nodes)
            {
                if (parent.Expanded)
                    LoopNodesToSetDirtyDotInReferenceLevel(parent, lookupString, undoStatus);
            }
        }

        /// <summary>
        /// Loops through all parent nodes.
        /// </summary>
        private void LoopNodesToSetDirtyDotFromRoot(string lookupString, SubsequenceFromStepsPreview.UndoStatus undoStatus)
        {
            // Only expanded root rows are walked; the placeholder has no children and adds
            // nothing.
            foreach (TreeListNode nodes in mTreeList.Nodes)
            {
                if (nodes.Expanded)
                    LoopNodesToSetDirtyDotInVariable(nodes, lookupString, undoStatus);
            }
        }

        /// <summary>
        /// Restores all user defined references.
        /// </summary>
        private void RedoAll()
        {
            // Restoring moves the reference back into the CanUndo state and brings the "(*)"
            // prefix back.
            RevertOrRedoAll(SubsequenceFromStepsPreview.UndoStatus.UndoStatus_CanUndo);
        }


        /// <summary>
        /// Removes tooltip on mouse leave from path.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceFilePathTextbox_MouseLeave(object sender, EventArgs e)
        {
            // Removes the tooltip that the hover handlers showed for trimmed text.
            mTooltip.RemoveAll();
        }

        /// <summary>
        /// Removes tooltip on mouse leave from name.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSequenceNameTextbox_MouseLeave(object sender, EventArgs e)
        {
            // Same clearing as the path textbox; both share mTooltip.
            mTooltip.RemoveAll();
        }
        #endregion
    }
}
