using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Shared.TSDotNetLib;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Utility;
using static NationalInstruments.TestStand.Shared.TSDotNetLib.SmartRename;

namespace SeqEdit
{
	public partial class SmartRenameDialog : Form
	{
		#region Internal Class
		/// <summary>
		/// One row in the reference tree, grouping every search match of one search type found at
		/// one property location. The tree node's Tag points to this object, so changing its fields
		/// changes what later check, uncheck and edit operations act on. When invalid is true, the
		/// location no longer holds any reference: checking or unchecking it does nothing, and the
		/// status report skips it.
		/// </summary>
		internal class MatchingLocation
		{
			internal string location;
			internal List<SearchMatch> searchMatches;
			internal SearchType type;
			internal bool invalid;
		}
		#endregion
		#region Private Constants
		private const string SMARTRENAMESECTION = "SMART_RENAME_DIALOG";
		private const string FILEGLOBALS_IDENTIFIER = "FileGlobals";
		private const string SEQUENCE_IN_LOCATION_STRING = "Seq[";
		private const int TOOLTIP_DELAY = 5000;
		/// <summary>
		/// Element index that SearchMatch.GetLocation reports for a match found in an object's
		/// Comment rather than in its value. Matches with this index are read and written through
		/// the Comment property.
		/// </summary>
		private const int COMMENT_SEARCH_ELEMENT = 2;
		/// <summary>
		/// Element set passed for all searches that are not comment-only.
		/// </summary>
		private const int NON_COMMENT_SEARCH_ELEMENTS = 6;
		#endregion

		#region Private Fields
		private Engine mEngine;
		private SmartRename mSmartRename;
		private PropertyObject mObjRenamed;
		private SequenceFile mSeqFile;
		private ApplicationMgr mAppMgr;
		private string mQualifiedOldName;
		private int mFormFullHeight;
		private int mPercentageIncreaseForDPI;
		private int mFormWidthDifferenceNameControlsAdjustedForDPI;
		private bool mInPreviewMode;
		private bool mStopProcessingParent;
		private bool mStopProcessingChildren;
		private string mNewNameBeforeEdit;
		private bool mUserEditedNewExpression;
		private string mExpressionBeforeUserEdit;
		private string mCategoryString;
		private string mFirstNewNameApplied;
		private PropertyObject[] mObjectsModified;
		private SmartRenameUndoItemCreator mUndo;
		private SmartRenameUndoItemCreator mUndoForVariableRename;
		private IUndoItem mUndoItemForVariableRename;
		private bool mIsFileGlobal;
		private bool mCreatedPreview;
		// Set once OK or Cancel has settled the edits; mono closes a dialog whose result is set with
		// CloseReason.UserClosing, which must not revert them (again).
		private bool mResultSettled;
		private Dictionary<SearchType, string> mSearchTypeDisplayNames;
		private Dictionary<SearchType, List<MatchingLocation>> mMatchedLocations;
		#endregion
		#region UI Constants
		private const int FORM_MAX_WIDTH = 1200;
		private const int FORM_MAX_HEIGHT = 1025;
		private const int FORM_MIN_WIDTH = 500;
		private const int FORM_MIN_HEIGHT = 650;
		private const int FORM_MIN_HEIGHT_COLLAPSED = 150;
		private const int FORM_SPLITTER_WIDTH = 20;
		private const int FORM_WIDTH_DIFF_FOR_NAMECONTROLS_ON_PREVIEW = 20;
        private const int INFO_TOOLTIP_DURATION = 10000;
		private const int HEIGHT_DIFF_WITH_SCREEN_HEIGHT = 60;
		private const int MINIMUM_HEIGHT_DIFFERENCE_WITH_SCREEN_HEIGHT = 100;
		private const int HEIGHT_OF_EMPTY_SPACES_IN_NORMAL_DPI = 50;
		private const int MINIMUM_SPACE_BETWEEN_CONTROLS = 4;
		private const int DPI_NORMAL = 96;
		private const int DPI_125 = 120;
		private const int DPI_150 = 144;
		private const int PERCENTAGE_NONE = 0;
		private const int PERCENTAGE_50 = 50;
		private const int PERCENTAGE_75 = 75;
		private const int PERCENTAGE_150 = 150;
        /// <summary>
        /// These message codes are compared both as msg.Msg and as the low value of WParam of
        /// WM_PARENTNOTIFY. A click inside a child control reaches the form only as a parent
        /// notification.
        /// </summary>
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_KEYDOWN = 0x0100;
        #endregion

		#region Constructors
		public SmartRenameDialog(PropertyObject objBeingRenamed, Engine engine, SequenceFile seqFile, ApplicationMgr appMgr, SequenceContext seqContext)
		{
			InitializeComponent();

			// Set Images
			mPreviewButton.Image = TSImages.ImageList.Images["NI_UIControls\\Expand.ico"];
			mRefreshPreviewButton.Image = TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_Refresh.ico"];
			mErrorProvider.Icon = TSImages.ImageToIcon(TSImages.ImageList.Images["Error.ico"]);
			mEngine = engine;

			mObjRenamed = objBeingRenamed;
			mSeqFile = seqFile;
			mAppMgr = appMgr;
			// The SmartRename instance is scoped to the sequence that holds the renamed object, so
			// its searches start from that sequence.
			int seqIndex = SmartRenameHelper.GetSequenceIndex(objBeingRenamed.GetLocation(seqFile.AsPropertyObject()));
			mSmartRename = new SmartRename(engine, seqFile, seqIndex);
			mCurrentNameTextBox.Text = objBeingRenamed.Name;
			string varName;
			// The qualified old name is the search key for every find and replace in this dialog.
			// It stays fixed even after the object is renamed, because the references still hold
			// the old text until they are updated.
			mQualifiedOldName = SmartRenameHelper.GetFullNameOfPropertyObject(mObjRenamed, mSeqFile, out varName);
			mVariableRootTextBox.Text = varName;
			mCreatedPreview = false;
			mIsFileGlobal = false;
			
			// Percentage added to design-time spacings at high DPI. For example, 120 DPI gives 50,
			// so 20 becomes 20 + 20*50/100 = 30.
			mPercentageIncreaseForDPI = GetPercentageForCurrentDPI();
			// Remember the height distance between Form controls in Normal DPI (96) should be kept same even in the case of DPI change
			mFormWidthDifferenceNameControlsAdjustedForDPI = FORM_WIDTH_DIFF_FOR_NAMECONTROLS_ON_PREVIEW + (FORM_WIDTH_DIFF_FOR_NAMECONTROLS_ON_PREVIEW * mPercentageIncreaseForDPI)/100;


			// If the designed height does not fit on the current screen, the form and its children
			// are shrunk to fit before they are laid out.
			if (Screen.FromControl(this).Bounds.Height < Height)
			{
				ResizeFormAndChildren();
			}
			DisableContextMenu();
			this.Icon = MiscUtil.GetIconFromTSIconFile(MiscUtil.IconStrings.TestStand, engine);

			InitializeResourceStrings();
			LocalizeForm();

			mNewExpressionTextBox.Engine = engine;
			mNewExpressionTextBox.Context = seqContext.AsPropertyObject();
		}
		#endregion
		#region Overrides
        //To handle the Alt+key shortcuts, while focus is in Text box controls of Smart Rename dialog
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Any key press hides the info balloon shown over the preview button, so it does not
            // linger while the user types.
            if (((msg.Msg == WM_SYSKEYDOWN) || (msg.Msg == WM_KEYDOWN)))
            {
                mInfoTooltip.Hide(mPreviewButton);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            // A mouse press on the form, or on any child (reported through WM_PARENTNOTIFY),
            // dismisses the info balloon.
            if (m.Msg == WM_LBUTTONDOWN || (m.Msg == WM_PARENTNOTIFY && (int)m.WParam == WM_LBUTTONDOWN) || m.Msg == WM_MBUTTONDOWN || (m.Msg == WM_PARENTNOTIFY && (int)m.WParam == WM_MBUTTONDOWN) ||
                m.Msg == WM_RBUTTONDOWN || (m.Msg == WM_PARENTNOTIFY && (int)m.WParam == WM_RBUTTONDOWN))
            {
                mInfoTooltip.Hide(mPreviewButton);
            }
            base.WndProc(ref m);
        }
		#endregion
		#region Private Methods

		private void DisableContextMenu()
		{
			// An empty ContextMenu replaces the default text box menu, so these boxes show no cut,
			// copy or paste menu.
			mVariableRootTextBox.ContextMenu = new ContextMenu();
			mCurrentNameTextBox.ContextMenu = new ContextMenu();
			mNewNameTextBox.ContextMenu = new ContextMenu();
		}

		private int GetPercentageForCurrentDPI()
		{
			int dpiValue = DPI_NORMAL;
			using (Graphics g = CreateGraphics())
			{
				dpiValue = (int)g.DpiX;
			}
			// DPI is mapped onto four fixed spacing increases: up to 96 gives 0, up to 120 gives
			// 50, up to 144 gives 75, and anything higher gives 150.
			if (dpiValue <= DPI_NORMAL)
			{
				return PERCENTAGE_NONE;
			}
			else if (dpiValue <= DPI_125)
			{
				return PERCENTAGE_50;
			}
			else if (dpiValue <= DPI_150)
			{
				return PERCENTAGE_75;
			}
			else 
			{
				return PERCENTAGE_150;
			}
		}

		private void ResizeFormAndChildren()
		{
			// Resize form to fit screen
			MinimumSize = new Size(MinimumSize.Width, Screen.FromControl(this).Bounds.Height - MINIMUM_HEIGHT_DIFFERENCE_WITH_SCREEN_HEIGHT);
			// The form height is kept 60 px below the screen height, and its minimum height 100 px
			// below it, so the minimum is never larger than the form.
			Height = Screen.FromControl(this).Bounds.Height - HEIGHT_DIFF_WITH_SCREEN_HEIGHT;

			// resize form children
			mSplitContainer.Height = ClientSize.Height - (mVariableRootLabel.Height + mVariableRootTextBox.Height +
															mCurrentNameLabel.Height + mCurrentNameTextBox.Height +
															mNewNameLabel.Height + mNewNameTextBox.Height +
															mOptionsGroupBox.Height + mOKButton.Height + 
															(HEIGHT_OF_EMPTY_SPACES_IN_NORMAL_DPI + (HEIGHT_OF_EMPTY_SPACES_IN_NORMAL_DPI * mPercentageIncreaseForDPI) / 100)); // Height of other controls + empty space between them
			// Gap between the split container and the bottom buttons, scaled for DPI. For example,
			// at 75% it is 4 + 4*75/100 = 7.
			int spaceAdjustedForDPI = MINIMUM_SPACE_BETWEEN_CONTROLS + (MINIMUM_SPACE_BETWEEN_CONTROLS * mPercentageIncreaseForDPI) / 100;
			mHelpButton.Location = new Point(mHelpButton.Location.X, mSplitContainer.Location.Y + mSplitContainer.Height + spaceAdjustedForDPI);
			mOKButton.Location = new Point(mOKButton.Location.X, mSplitContainer.Location.Y + mSplitContainer.Height + spaceAdjustedForDPI);
			mCancelButton.Location = new Point(mCancelButton.Location.X, mSplitContainer.Location.Y + mSplitContainer.Height + spaceAdjustedForDPI);
		}

		#region Localization
		private void LocalizeForm()
		{
			// Localization failure is ignored; the form then keeps the resource keys as its text.
			try
			{
				Localizer localizer = new Localizer(mEngine);
				localizer.LocalizeForm(this, SMARTRENAMESECTION, false);
			}
			catch (Exception)
			{
			}
		}

		private void InitializeResourceStrings()
		{
			object format;
			mCategoryString = mEngine.GetResourceString(SMARTRENAMESECTION, "SMART_RENAME_TITLE", System.Type.Missing, out format);
			mSearchTypeDisplayNames = new Dictionary<SearchType, string>();
			mSearchTypeDisplayNames.Add(SearchType.ResolvedEmbeddedReferences, mEngine.GetResourceString(SMARTRENAMESECTION, "RESOLVED_REFERENCES", Type.Missing, out format));
			mSearchTypeDisplayNames.Add(SearchType.UnresolvedReferences, mEngine.GetResourceString(SMARTRENAMESECTION, "AMBIGUOUS_REFERENCES", Type.Missing, out format));
			mSearchTypeDisplayNames.Add(SearchType.Comments, mEngine.GetResourceString(SMARTRENAMESECTION, "COMMENTS", Type.Missing, out format));
			mSearchTypeDisplayNames.Add(SearchType.StringLiterals, mEngine.GetResourceString(SMARTRENAMESECTION, "STRING_LITERALS", Type.Missing, out format));
		}
		#endregion
		#region Display result methods

		private bool IsFileGlobal()
		{
			// The part of the qualified name before the first '.' decides whether the variable is
			// a FileGlobal, compared case-insensitively. The name must contain a '.', or Substring
			// throws.
			return mQualifiedOldName.Substring(0, mQualifiedOldName.IndexOf('.')).Equals(FILEGLOBALS_IDENTIFIER, StringComparison.OrdinalIgnoreCase);
		}

		private void DetermineUnresolvedReferencesFromPreview(ref int referencesUpdated, ref int referencesNotUpdatedCount, ref List<SearchMatch> referencesNotUpdated)
		{
			foreach (TreeNode node in mReferenceTreeView.Nodes)
			{
				foreach (TreeNode child in node.Nodes)
				{
					// Only second-level nodes carry a MatchingLocation. Top-level nodes carry a
					// SearchType.
					if ((child.Tag != null) && (child.Tag is MatchingLocation))
					{
						MatchingLocation location = child.Tag as MatchingLocation;
						if (location.searchMatches != null)
						{
							// Checked locations count every match they hold as updated.
							if (child.Checked)
							{
								referencesUpdated += location.searchMatches.Count;
							}
							else if (((location.type == SearchType.Comments) && mProcessCommentsCheckBox.Checked) || ((location.type == SearchType.StringLiterals) && mProcessStringsCheckBox.Checked) ||
									 (location.type == SearchType.ResolvedEmbeddedReferences) || (location.type == SearchType.UnresolvedReferences))
							{
								// Invalid locations no longer contain the name and are not
								// reported.
								if (!location.invalid)
								{
									referencesNotUpdated.AddRange(location.searchMatches);
									referencesNotUpdatedCount += location.searchMatches.Count;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes three kinds of output messages: the rename itself, the number of references
		/// updated, and, when some were skipped, a list that can be navigated. "%1" and "%2" in the
		/// resource strings are placeholders for the count and the qualified new name.
		/// </summary>
		private void AddOutputMessages(bool inPreview, int referencesUpdated, int referencesNotUpdatedCount, List<SearchMatch> referencesNotUpdated)
		{
			object format;
			List<OutputMessage> outputMessages = new List<OutputMessage>();
			string qualifiedNewName = SmartRenameHelper.QualifiedName(mNewNameTextBox.Text, mQualifiedOldName);
			string status = mEngine.GetResourceString(SMARTRENAMESECTION, "STATUS_MESSAGE", Type.Missing, out format);
			status = status.Replace("%1", qualifiedNewName);
			SmartRenameHelper.AddOutputMessages(mEngine, status, outputMessages, mCategoryString, OutputMessageSeverityTypes.OutputMessageSeverityTypes_Message,
																		null, null, 0, -1, (int)OutputMessagesFlags.OutputMessagesFlags_DoNotDisplay);

			status = mEngine.GetResourceString(SMARTRENAMESECTION, "NUMBER_UPDATED_SUCCESSFULLY", Type.Missing, out format);
			status = status.Replace("%1", referencesUpdated.ToString());
			status = status.Replace("%2", qualifiedNewName);
			SmartRenameHelper.AddOutputMessages(mEngine, status, outputMessages, mCategoryString, OutputMessageSeverityTypes.OutputMessageSeverityTypes_Message,
																		null, null, 0, -1, (int)OutputMessagesFlags.OutputMessagesFlags_DoNotDisplay);

			if ((referencesNotUpdated != null) && (referencesNotUpdatedCount != 0))
			{
				// In preview, skipped references were unticked by the user; after OK they are
				// references that could not be updated. Each case uses a different message.
				string stringIndex = inPreview ? "REFERENCE_NOT_UPDATED" : "REFERENCES_COULD_NOT_BE_UPDATED";
				status = mEngine.GetResourceString(SMARTRENAMESECTION, stringIndex, Type.Missing, out format);
				status = status.Replace("%1", referencesNotUpdatedCount.ToString());
				status = status.Replace("%2", qualifiedNewName);
				status += mEngine.GetResourceString(SMARTRENAMESECTION, "REFERENCES_NOT_UPDATED_MORE_INFO", Type.Missing, out format);
				SmartRenameHelper.AddOutputMessages(mEngine, status, outputMessages, mCategoryString, OutputMessageSeverityTypes.OutputMessageSeverityTypes_Message,
																			null, null, 0, -1, (int)OutputMessagesFlags.OutputMessagesFlags_DoNotDisplay);

				// Unresolved references
				// Need to update the line2Entry, to be used when Locations.Navigate() method is called
				SmartRenameHelper.CreateOutputMessagesForAmbiguousReferences(mEngine, outputMessages, mObjRenamed, referencesNotUpdated, mSeqFile, mCategoryString, true);
			}
			SmartRenameHelper.DisplayOutputMessages(outputMessages);
		}

		/// <summary>
		/// With no status, the counts come from the check state of the preview tree; otherwise they
		/// come from the rename status that was returned.
		/// </summary>
		private void DisplayStatus(SmartRenameStatus renameStatus = null)
		{
			// This gets invoked only if expand is clicked or OK is clicked
			int referencesUpdated = 0;
			int referencesNotUpdatedCount = 0;
			List<SearchMatch> referencesNotUpdated = new List<SearchMatch>();
			if (renameStatus == null)
			{
				DetermineUnresolvedReferencesFromPreview(ref referencesUpdated, ref referencesNotUpdatedCount, ref referencesNotUpdated);
			}
			else
			{
				referencesUpdated = renameStatus.numReferencesUpdated;
				referencesNotUpdated = renameStatus.referencesNotUpdated;
				if (renameStatus.referencesNotUpdated != null)
				{
					referencesNotUpdatedCount = renameStatus.referencesNotUpdated.Count;
				}

			}
			AddOutputMessages(renameStatus == null, referencesUpdated, referencesNotUpdatedCount, referencesNotUpdated);
			// if dialog is in preview, only the first expand will be called, after that since we do not call DisplayStatus(),
			// output dockable pane will not come up again, so checking mCreatedPreview
			// if referencesNotUpdatedCount > 0, bring up Output Dockable Pane to display the messages always, 
			// since some references could not be updated in OK, and the user must be notified even though they have preview on.
			// preview mode
			if ((mCreatedPreview == false) || (referencesNotUpdatedCount > 0))
			{
				MainForm.GetMainForm().OnViewDockablePane(MainForm.GetMainForm().OutputPanelControl);
			}
		}
		#endregion

		private void DisplaySmartRenameHelp()
		{
			mEngine.DisplayHelpTopic((int)HelpTopic.HelpTopic_SmartRename, "", "", "", "", "");
		}
		/// <summary>
		/// Validation errors are attached to the refresh button while the preview is expanded, and
		/// to the name box otherwise. This matches which control is visible next to the name. The
		/// OK handler checks both controls for an error.
		/// </summary>
		private bool ValidateNewName()
		{
			bool isNameValid = false;
			string message = string.Empty;
			if (mNewNameTextBox.Text != null)
			{
				bool isStepObj = false;
				bool isLockObj = false;
				MiscUtil.GetPropertyObjectType(mObjRenamed, out isStepObj, out isLockObj);
				message = mObjRenamed.ValidateNewName(mNewNameTextBox.Text, isStepObj, out isNameValid);
			}

			if (!isNameValid)
			{
				object format;
				// The engine's own validation message is appended below the localized "invalid
				// name" text.
				string err = mEngine.GetResourceString(SMARTRENAMESECTION, "INVALID_NAME", Type.Missing, out format) + Environment.NewLine + message;
				if (mInPreviewMode)
				{
					mErrorProvider.SetError(mRefreshPreviewButton, err);
				}
				else
				{
					mErrorProvider.SetError(mNewNameTextBox, err);
				}
			}
			else
			{
				// Clear error providers
				mErrorProvider.SetError(mNewNameTextBox, "");
				mErrorProvider.SetError(mRefreshPreviewButton, "");
			}
			return isNameValid;
		}

		private bool DefaultSmartRename()
		{
			if (!ValidateNewName())
			{
				return false;
			}
			try
			{
				Cursor = Cursors.WaitCursor;
				SmartRenameStatus status = new SmartRenameStatus();
				string qualifiedNewName = SmartRenameHelper.QualifiedName(mNewNameTextBox.Text, mQualifiedOldName);
				// Resolved references are always replaced. Comments and strings are added only if
				// their option boxes are ticked.
				SearchType searchFlags = SearchType.ResolvedEmbeddedReferences;
				if(mProcessCommentsCheckBox.Checked)
				{
					searchFlags = searchFlags | SearchType.Comments;
				}
				if(mProcessStringsCheckBox.Checked)
				{
					searchFlags = searchFlags | SearchType.StringLiterals;
				}
				IUndoItem undoItem;
				mSmartRename.FindAndUpdateAllReferences(mQualifiedOldName, qualifiedNewName, out status, out undoItem, null, false, false, searchFlags);
				DisplayStatus(status);
				Cursor = Cursors.Default;
				return true;
			}
			catch (Exception ex)
			{
				object format;
				string error = mEngine.GetResourceString(SMARTRENAMESECTION, "ERRORONOK", Type.Missing, out format);
				string errcaption = mEngine.GetResourceString(SMARTRENAMESECTION, "ERRORCAPTION", Type.Missing, out format);
				MessageBox.Show(error + ex.Message, errcaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return true;
			}
		}

		/// <summary>
		/// Starts an undo edit around everything the update will touch, then applies the update.
		/// The matching EndBatchEdit or EndEdit happens later, on OK or on Cancel, so the undo edit
		/// stays open while the dialog is open.
		/// </summary>
		private void BackupObjectsAndUpdateReferences(SearchResults results, Dictionary<SearchType, List<SearchMatch>> filteredResults, List<SearchMatch> resultsToUpdate, out SmartRenameStatus status)
		{
			string qualifiedNewName = SmartRenameHelper.QualifiedName(mNewNameTextBox.Text, mQualifiedOldName);
			status = new SmartRenameStatus();
			// With no matches, only the object's name changes. A single-object Modify edit is used
			// instead of a batch Rename edit, and mObjectsModified stays null; OK and Cancel use
			// that null to choose EndEdit.
			if (results.NumMatches > 0)
			{
				mIsFileGlobal = IsFileGlobal();
				List<PropertyObject> objectsToSave = SmartRenameHelper.FindObjectsForUndo(results, mSeqFile.AsPropertyObject());
				if (objectsToSave.Count > 0)
				{
					// mObjectsModified is set only when objects were found. Its null state later
					// selects EndEdit over EndBatchEdit.
					mObjectsModified = objectsToSave.ToArray();
				}
				if(mObjectsModified != null)
				{
					mUndo = new SmartRenameUndoItemCreator(EditKinds.EditKinds_Rename, mSeqFile.AsPropertyObjectFile(), mCategoryString, mEngine, true);
					mUndo.BeginBatchEdit(mObjectsModified);
				}

				mSmartRename.UpdateAllReferences(resultsToUpdate, qualifiedNewName, out status, false, false);
				// Unresolved references are never replaced automatically. They are handed back as
				// "not updated" so the user is told about them.
				filteredResults.TryGetValue(SearchType.UnresolvedReferences, out status.referencesNotUpdated);
			}
			else
			{
				// No matches
				mUndo = new SmartRenameUndoItemCreator(EditKinds.EditKinds_Modify, mSeqFile.AsPropertyObjectFile(), mCategoryString, mEngine, true);
				mUndo.BeginEdit(mObjRenamed);
				mObjRenamed.Name = mNewNameTextBox.Text;
			}
		}

		/// <summary>
		/// Builds the first preview. The variable is renamed before references are searched,
		/// because the search reads property locations that must already carry the new name. That
		/// rename gets its own undo item, posted with manual combine so it can be merged with the
		/// reference edits on OK or undone on Cancel.
		/// </summary>
		private SmartRenameStatus CreatePreview(bool onOKDialog)
		{
			// whenver there are unresolved references, we need to expland preview to show Ambiguous references
			bool expandNeeded = false;
			// Do the variable edit first. SmartRenameHelper.FindAndUpdateAllPropertyObjects explicitly updates the property location strings for this
			// property, which we will be rebuilding with the new name of the variable; so do var rename here itself and then find references

			// Set up Undo for var rename edit because FindAllReferences might assume there are edits to undo #63958
			mUndoForVariableRename = new SmartRenameUndoItemCreator(EditKinds.EditKinds_Modify, mSeqFile.AsPropertyObjectFile(), mCategoryString, mEngine, true);
			mUndoForVariableRename.BeginEdit(mObjRenamed);
			mObjRenamed.Name = mNewNameTextBox.Text;
			mUndoForVariableRename.EndEdit();
			// An undo item is created only if the rename actually changed something. Otherwise
			// mUndoItemForVariableRename stays null and OK and Cancel skip it.
			if (mUndoForVariableRename.HaveEditsBeenMade)
			{
				mSeqFile.IncChangeCount();
				mUndoItemForVariableRename = mUndoForVariableRename.CreateAndPostUndoItem((int)UndoStackFlags.UndoStackFlags_ManualCombine, ApplicationSites.ApplicationSites_AllSites, Type.Missing);
			}
			mFirstNewNameApplied = mObjRenamed.Name;
			SmartRenameStatus status;
			// The search still uses the qualified old name, because references have not been
			// rewritten yet.
			SearchResults allReferences = mSmartRename.FindAllReferences(mQualifiedOldName, null, true);
			Dictionary<SearchType, List<SearchMatch>> filteredresults = SmartRenameHelper.FilterSearchResults(allReferences, SearchType.Comments | SearchType.StringLiterals | SearchType.ResolvedEmbeddedReferences | SearchType.UnresolvedReferences);
			List<SearchMatch> resultsToReplace;
			List<SearchMatch> referencesToModify = new List<SearchMatch>();
			// Only the categories that are ticked are replaced now. All four categories are still
			// kept in filteredresults so the tree can list them unticked.
			if(filteredresults.TryGetValue(SearchType.ResolvedEmbeddedReferences, out resultsToReplace))
			{
				referencesToModify.AddRange(resultsToReplace);
			}
			if(mProcessCommentsCheckBox.Checked && filteredresults.TryGetValue(SearchType.Comments,out resultsToReplace))
			{
				referencesToModify.AddRange(resultsToReplace);
			}
			if(mProcessStringsCheckBox.Checked && filteredresults.TryGetValue(SearchType.StringLiterals, out resultsToReplace))
			{
				referencesToModify.AddRange(resultsToReplace);
			}

			BackupObjectsAndUpdateReferences(allReferences, filteredresults, referencesToModify, out status);
			// Unresolved references force the preview open even on OK, because they need a user
			// decision.
			expandNeeded = filteredresults.ContainsKey(SearchType.UnresolvedReferences);
			// No tree is built for an OK click without unresolved references, so mCreatedPreview
			// stays false.
			if (!onOKDialog || expandNeeded)
			{
				CreateTreeView(filteredresults, allReferences.NumMatches > 0);
				mCreatedPreview = true;
				if (onOKDialog && expandNeeded)
				{
					ExpandOrCollapsePreview();
					DisplayInfoBalloon();
				}
			}
			return status;
		}
		#endregion

		#region TreeView Methods
		/// <summary>
		/// Fills the tree with one top-level node per search type, in enum order, and one child per
		/// property location. A child starts ticked exactly when its type was actually replaced, so
		/// the check state mirrors what has been written.
		/// </summary>
		private void CreateTreeView(Dictionary<SearchType, List<SearchMatch>> filteredResults, bool resultsExist)
		{
			mReferenceTreeView.BeginUpdate();
			mReferenceTreeView.CheckBoxes = true;
			if (resultsExist)
			{
				Dictionary<SearchType, Dictionary<string, List<SearchMatch>>> collatedResults = SmartRenameHelper.CollateFilteredResultsAndRetainAll(filteredResults);
				mMatchedLocations = new Dictionary<SearchType, List<MatchingLocation>>();
				foreach (SearchType type in Enum.GetValues(typeof(SearchType)))
				{
					if (collatedResults.ContainsKey(type))
					{
						TreeNode topNode = mReferenceTreeView.Nodes.Add(mSearchTypeDisplayNames[type]);
						topNode.Checked = (type == SearchType.ResolvedEmbeddedReferences || ((type == SearchType.Comments) && mProcessCommentsCheckBox.Checked) || ((type == SearchType.StringLiterals) && mProcessStringsCheckBox.Checked));
						topNode.Tag = type;
						List<MatchingLocation> matchedLocationsForType = new List<MatchingLocation>();
						foreach (string location in collatedResults[type].Keys)
						{
							MatchingLocation match = new MatchingLocation();
							match.location = location;
							match.searchMatches = collatedResults[type][location];
							match.type = type;
							matchedLocationsForType.Add(match);
							// The display text comes from the first match of the location. Every
							// location built here has at least one match.
							TreeNode childNode = new TreeNode(SmartRenameHelper.GetDisplayLocationOfMatch(collatedResults[type][location][0], mEngine, mSeqFile, true));
							childNode.Tag = match;
							childNode.Checked = topNode.Checked;
							topNode.Nodes.Add(childNode);
						}
						mMatchedLocations.Add(type, matchedLocationsForType);
					}
				}
				mReferenceTreeView.ExpandAll();
			}
			else
			{
				object format;
				string noReferences = mEngine.GetResourceString(SMARTRENAMESECTION, "NO_REFERENCES_FOUND", Type.Missing, out format);
				mReferenceTreeView.Nodes.Add(noReferences);
				mReferenceTreeView.CheckBoxes = false;
			}

			// Scrolls the view back to the top after it is rebuilt.
			if (mReferenceTreeView.Nodes != null && mReferenceTreeView.Nodes.Count > 0)
			{
				mReferenceTreeView.Nodes[0].EnsureVisible();
			}
			mReferenceTreeView.Refresh();
			mReferenceTreeView.EndUpdate();
		}

		private void DisplayInfoBalloon()
		{
			object format;
			string infoBalloonText = mEngine.GetResourceString(SMARTRENAMESECTION, "INFO_TOOLTIP_TEXT", Type.Missing, out format);
			TreeNode unresolvedRefsNode = GetNodeForType(SearchType.UnresolvedReferences);
			unresolvedRefsNode.EnsureVisible();
			mReferenceTreeView.SelectedNode = unresolvedRefsNode;
			Point displayLocation = new Point(mReferenceTreeView.SelectedNode.Bounds.X, mReferenceTreeView.SelectedNode.Bounds.Y);
			// The balloon is anchored to the preview button rather than to the selected node.
			mInfoTooltip.Show(infoBalloonText, mPreviewButton, INFO_TOOLTIP_DURATION);
		}

		/// <summary>
		/// Shows the current text of the selected location in the expression box. The text is
		/// editable only when the node is ticked, because an unticked location holds the old name.
		/// Comments and string literals are not checked as expressions.
		/// </summary>
		private void DisplayExpression(TreeNode nodeClicked)
		{
			mNewExpressionTextBox.ReadOnly = true;
			mNewExpressionTextBox.ErrorCheck = ErrorCheck.CheckForErrors;
			if ((nodeClicked.Tag != null) && (nodeClicked.Tag is MatchingLocation))
			{
				int index, offset, length;
				MatchingLocation location = nodeClicked.Tag as MatchingLocation;
				location.searchMatches[0].GetLocation(out index, out offset, out length);
				// Comment matches are read from the Comment property; all others are read as the
				// property's string value.
				if (index == COMMENT_SEARCH_ELEMENT)
				{
					mNewExpressionTextBox.Text = mSeqFile.AsPropertyObject().GetPropertyObject(location.searchMatches[0].GetPropertyPath(false), 0).Comment;
					mNewExpressionTextBox.ErrorCheck = ErrorCheck.NoError;
				}
				else
				{
					mNewExpressionTextBox.Text = mSeqFile.AsPropertyObject().GetPropertyObject(location.searchMatches[0].GetPropertyPath(false), 0).GetValString("", 0);
					if (location.type == SearchType.StringLiterals)
					{
						mNewExpressionTextBox.ErrorCheck = ErrorCheck.NoError;
					}
				}
				mNewExpressionTextBox.Tag = nodeClicked.Tag;
				if (nodeClicked.Checked)
				{
					mNewExpressionTextBox.ReadOnly = false;
				}
			}
			else
			{
				mNewExpressionTextBox.Text = null;
			}
			mUserEditedNewExpression = false;
		}

		/// <summary>
		/// Applies the replacement to every match stored under the node.
		/// </summary>
		private void UpdateNodeWithValue(TreeNode node, string newValue, string oldName)
		{
			if((node.Tag != null) && (node.Tag is MatchingLocation))
			{
				MatchingLocation matchingLocation = node.Tag as MatchingLocation;
				foreach(SearchMatch match in matchingLocation.searchMatches)
				{
					UpdateMatch(match, newValue, oldName);
				}
			}
		}

		private void UpdateMatch(SearchMatch match, string newValue, string oldName)
		{
			string newLocation;
			// An unresolved reference that sits directly after a double quote is a bare quoted
			// name. For those, only the last segment is written: "Locals.Foo" becomes "Foo".
			if (match.UserData == (int)SearchType.UnresolvedReferences)
			{
				int foundIndex, start, length;
				match.GetLocation(out foundIndex, out start, out length);
				if ((start > 0) && match.PropertyValueAsString.Substring(start - 1, 1).Equals("\"", StringComparison.OrdinalIgnoreCase))
				{
					newValue = newValue.Substring(newValue.LastIndexOf('.') + 1);
				}
			}
			SmartRenameHelper.DoReplaceOnObject(match, newValue, mSeqFile.AsPropertyObjectFile(), mEngine, out newLocation, false);
		}

		/// <summary>
		/// Ticking writes the qualified new name over the original name. Unticking writes the
		/// qualified old name back over the new name. Each toggle edits the sequence file at once.
		/// </summary>
		private void HandleNodeCheckUncheck(TreeNode node, bool nodeChecked)
		{
			if (nodeChecked)
			{
				UpdateNodeWithValue(node, SmartRenameHelper.QualifiedName(mNewNameTextBox.Text, mQualifiedOldName), mCurrentNameTextBox.Text);
			}
			else
			{
				UpdateNodeWithValue(node, mQualifiedOldName, mNewNameTextBox.Text);
			}
		}

		/// <summary>
		/// Called when the renamed object's own location string changes. Nodes found under the old
		/// path are moved to the new path, and the references inside it are rewritten.
		/// </summary>
		private void UpdateSearchMatches(string oldPropertyLocation, string newPropertyLocation, string currentName)
		{
			Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>> matchingLocationsForPropPath = CreateExprLocationBasedDictionary(0, oldPropertyLocation, false);
			Dictionary<SearchType, List<SearchMatch>> oldNameMatches = UpdateAllReferencesInLocationToNewName(0, newPropertyLocation, currentName);

			mReferenceTreeView.BeginUpdate();
			UpdateMatchesAndTree(matchingLocationsForPropPath, oldNameMatches, newPropertyLocation, 0, currentName, true);
			mReferenceTreeView.EndUpdate();
			mReferenceTreeView.Refresh();
		}

		private SmartRenameStatus ValidateNewNameAndUpdateReferences(bool onOKDialog = false)
		{
			SmartRenameStatus status = null;
			// No need to rename if the new name is same as the name before editing
			if (mNewNameBeforeEdit.Equals(mNewNameTextBox.Text, StringComparison.OrdinalIgnoreCase) || !ValidateNewName())
			{
				return status;
			}

			Cursor = Cursors.WaitCursor;
			/* ***************************************************************************************************************************************
			 * First invocation of this method comes after change in variable name, the method then calls FindAllReferences and shows the tree.
			 * This might also get invoked if user chooses to expand the preview pane, in which case we don't do anything because we would have
			 * shown this data in the OK invocation.
			 *****************************************************************************************************************************************/
			if (!mCreatedPreview)
			{
				status = CreatePreview(onOKDialog);
			}
			/* ***************************************************************************************************************************************
			 * This gets invoked as a result of user editing the variable name -> Expression gets changed -> Expression gets validated -> Tree view gets
			 * updated with the new expanded node information.
			 *****************************************************************************************************************************************/
			else
			{
				string currentPropertyPath = mObjRenamed.GetLocation(mSeqFile.AsPropertyObject());
				string currentName = mObjRenamed.Name;
				// The object is renamed here so that newPropertyPath reflects the new name. The
				// path can change when the renamed object is part of the location.
				mObjRenamed.Name = mNewNameTextBox.Text;
				string newPropertyPath = mObjRenamed.GetLocation(mSeqFile.AsPropertyObject());

				MatchingLocation location;
				bool updatedLocations = false;
				foreach (TreeNode node in mReferenceTreeView.Nodes)
				{
					foreach (TreeNode child in node.Nodes)
					{
						if (child.Tag is MatchingLocation)
						{
							location = child.Tag as MatchingLocation;
							// update tree only if we have user chanegs in the parent node of variable rename (which effectively mean we have "," in between the locations)
							if (location.location.Equals(currentPropertyPath, StringComparison.OrdinalIgnoreCase) && (updatedLocations == false))
							{
								UpdateSearchMatches(currentPropertyPath, newPropertyPath, currentName);
								updatedLocations = true;
							}
							// Each ticked, valid location gets the latest name, replacing the name
							// written on the previous edit (mNewNameBeforeEdit).
							if (child.Checked && (location.invalid == false))
							{
								UpdateNodeWithValue(child, SmartRenameHelper.QualifiedName(mNewNameTextBox.Text, mQualifiedOldName), mNewNameBeforeEdit);
							}
						}
					}
				}

				if (mReferenceTreeView.SelectedNode != null)
				{
					DisplayExpression(mReferenceTreeView.SelectedNode);
				}
			}

			// This becomes the baseline for the next incremental edit.
			mNewNameBeforeEdit = mNewNameTextBox.Text;
			Cursor = Cursors.Default;
			return status;
		}

		/// <summary>
		/// Closes any open undo edit, posts it and immediately undoes it, then undoes the variable
		/// rename. The reference edits are reverted before the rename that preceded them. Errors
		/// are shown, but the dialog still closes as Cancel.
		/// </summary>
		private void CancelChanges()
		{
			try
			{
				if (mUndo != null)
				{
					if (mObjectsModified != null)
					{
						// Mirrors how the edit was begun: a batch when objects were collected, a
						// single object otherwise.
						mUndo.EndBatchEdit();
					}
					else
					{
						mUndo.EndEdit();
					}
					IUndoItem undoItemForNameChange = null;
					if (mUndo.HaveEditsBeenMade)
					{
						mSeqFile.IncChangeCount();
						undoItemForNameChange = mUndo.CreateAndPostUndoItem((int)UndoStackFlags.UndoStackFlags_ManualCombine, ApplicationSites.ApplicationSites_AllSites, Type.Missing);
					}
					if (undoItemForNameChange != null)
					{
						undoItemForNameChange.Undo();
					}
				}

				if (mUndoItemForVariableRename != null)
				{
					mUndoItemForVariableRename.Undo();
				}
			}
			catch (Exception ex)
			{
				object format;
				string error = mEngine.GetResourceString(SMARTRENAMESECTION, "ERRORONCANCEL", Type.Missing, out format);
				string errcaption = mEngine.GetResourceString(SMARTRENAMESECTION, "ERRORCAPTION", Type.Missing, out format);
				MessageBox.Show(error + ex.Message, errcaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
			mResultSettled = true;
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Keeps the parent's tick consistent with its children. If all children agree, the parent
		/// takes their state. If they differ, the parent is unticked. While the parent is unticked,
		/// mStopProcessingParent is set so the parent's AfterCheck does not push the untick down to
		/// all children.
		/// </summary>
		private void SetParentNodeCheckedStatus(TreeNode parentNode, TreeNode childNode)
		{
			bool allChildrenSame = true;
			foreach (TreeNode child in parentNode.Nodes)
			{
				if (child.Checked != childNode.Checked)
				{
					allChildrenSame = false;
					break;
				}
			}

			// While the parent itself is pushing state to its children, the children must not flip
			// the parent back.
			if (mStopProcessingChildren == false)
			{
				// uncheck an unchecked parent
				if (allChildrenSame && parentNode.Checked != childNode.Checked)
				{
					parentNode.Checked = childNode.Checked;
				}
				// stop propagating changes to parent's siblings
				else if (allChildrenSame == false && parentNode.Checked)
				{
					mStopProcessingParent = true;
					parentNode.Checked = false;
					mStopProcessingParent = false;
				}
			}
		}

		/// <summary>
		/// Searches a single property for searchString. For comments, the search must start from
		/// the sequence root (Seq[n]), so the results are filtered back down to the exact property.
		/// Other types are searched at the location itself. resultsToUpdate gets resolved, string
		/// and comment matches, but never unresolved ones.
		/// </summary>
		private Dictionary<SearchType, List<SearchMatch>> FindInCurrentProperty(string expressionPropertyLocation, string searchString, int currentSearchElement, out List<SearchMatch> resultsToUpdate)
		{
			resultsToUpdate = new List<SearchMatch>();
			SearchResults searchResults;
			Dictionary<SearchType, List<SearchMatch>> filteredResults = null;
			List<SearchMatch> filteredMatchesForType;

			// FindAllReferencesInPropertyObject will not accept property path with intrinsic file name for StringLiterals search, so splitting the information to get the location
			// and comment which are in the form Seq[X].xyz
			// CommentPath is required, since FindAllReferencesInPropObject will start from the Sequence and go to the Sequence Comment property if we pass seqXyz
			if (currentSearchElement == COMMENT_SEARCH_ELEMENT)
			{
				string seqCommentPath = "";
				int indexLocOfSeqComment = expressionPropertyLocation.IndexOf(SEQUENCE_IN_LOCATION_STRING, 0, StringComparison.OrdinalIgnoreCase);
				if (indexLocOfSeqComment > -1)
				{
					// Length of the string is index of first occurrence + new index of ']' (seq[0] ---> index of ']' = 5) + 1 (For ']'), length = 0 + 5 + 1 = 6
					int indexOfClosingTag = expressionPropertyLocation.IndexOf(@"]", indexLocOfSeqComment, StringComparison.OrdinalIgnoreCase);
					seqCommentPath = expressionPropertyLocation.Substring(0, indexOfClosingTag + 1);
				}
				searchResults = mSmartRename.FindAllReferencesInPropertyObject(searchString, seqCommentPath, true, COMMENT_SEARCH_ELEMENT);
				filteredResults = SmartRenameHelper.FilterSearchResults(searchResults, SearchType.Comments);
				// since FindAllRefInPropertyObject will get all the references in the sequence commens, filtering those that match the current property
				if (filteredResults.TryGetValue(SearchType.Comments, out filteredMatchesForType))
				{
					foreach (SearchMatch match in filteredMatchesForType)
					{
						if (match.GetPropertyPath(false).Equals(expressionPropertyLocation, StringComparison.OrdinalIgnoreCase))
						{
							resultsToUpdate.Add(match);
						}
					}
					// The comment entry is replaced with only the matches in this property, or
					// removed when this property has none.
					if (resultsToUpdate.Count > 0)
					{
						filteredResults[SearchType.Comments] = resultsToUpdate;
					}
					else
					{
						filteredResults.Remove(SearchType.Comments);
					}
				}
			}
			else
			{
				// For all other types we don't limit the search to the location, the results are filtered if need be
				searchResults = mSmartRename.FindAllReferencesInPropertyObject(searchString, expressionPropertyLocation, false, NON_COMMENT_SEARCH_ELEMENTS);
				SearchType searchTypeFlags = SearchType.StringLiterals | SearchType.ResolvedEmbeddedReferences | SearchType.Comments | SearchType.UnresolvedReferences;
				filteredResults = SmartRenameHelper.FilterSearchResults(searchResults, searchTypeFlags);
				if (filteredResults.TryGetValue(SearchType.ResolvedEmbeddedReferences, out filteredMatchesForType))
				{
					resultsToUpdate.AddRange(filteredMatchesForType);
				}

				if (filteredResults.TryGetValue(SearchType.StringLiterals, out filteredMatchesForType))
				{
					resultsToUpdate.AddRange(filteredMatchesForType);
				}

				if(filteredResults.TryGetValue(SearchType.Comments, out filteredMatchesForType))
				{
					resultsToUpdate.AddRange(filteredMatchesForType);
				}
			}
			return filteredResults;
		}

		/// <summary>
		/// Writes the user's edited text back to the property: to the Comment for comment matches,
		/// otherwise to the value string.
		/// </summary>
		private void UpdateExpressionToNewValue(string expressionPropertyLocation, int currentElement)
		{
			if (currentElement == COMMENT_SEARCH_ELEMENT)
			{
				mSeqFile.AsPropertyObject().GetPropertyObject(expressionPropertyLocation, 0).Comment = mNewExpressionTextBox.Text;
			}
			else
			{
				mSeqFile.AsPropertyObject().GetPropertyObject(expressionPropertyLocation, 0).SetValString("", 0, mNewExpressionTextBox.Text);
			}
		}

		/// <summary>
		/// Maps each search type to the tree node at the given location. With matchType false, the
		/// element index is ignored. Each type can appear only once per location, otherwise Add
		/// throws.
		/// </summary>
		private Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>> CreateExprLocationBasedDictionary(int currentElement, string expressionPropertyLocation, bool matchType = true)
		{
			Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>> matchingLocationsForPropPath = new Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>>();
			Tuple<MatchingLocation, TreeNode> data;
			int index, offset, length;
			foreach (TreeNode typeNode in mReferenceTreeView.Nodes)
			{
				foreach (TreeNode node in typeNode.Nodes)
				{
					if ((node.Tag != null) && (node.Tag is MatchingLocation))
					{
						MatchingLocation matchedLocation = node.Tag as MatchingLocation;
						matchedLocation.searchMatches[0].GetLocation(out index, out offset, out length);
						if (matchedLocation.location.Equals(expressionPropertyLocation, StringComparison.OrdinalIgnoreCase))
						{
							// if type should not be matched, then create entries for all nodes in the paths as UnresolvedRefs can have different 
							// Type on all the nodes wit the same search matches
							if ((currentElement == index) || (matchType == false)) 
							{
								data = new Tuple<MatchingLocation, TreeNode>(node.Tag as MatchingLocation, node);
								matchingLocationsForPropPath.Add((SearchType)typeNode.Tag, data);
							}
						}
					}
				}
			}
			return matchingLocationsForPropPath;
		}

		/// <summary>
		/// Replaces the qualified old name with the new one inside a single property. Resolved,
		/// string and comment matches go through UpdateAllReferences. Unresolved ones are replaced
		/// one by one so the quoted-name rule in UpdateMatch applies. The filtered old-name results
		/// are returned so the caller can compare them with the new-name search.
		/// </summary>
		private Dictionary<SearchType, List<SearchMatch>> UpdateAllReferencesInLocationToNewName(int currentElement, string expressionPropertyLocation, string newName)
		{
			List<SearchMatch> resultsToUpdate;
			List<SearchMatch> ambiguousMatches;
			Dictionary<SearchType, List<SearchMatch>> filteredResults = FindInCurrentProperty(expressionPropertyLocation, mQualifiedOldName, currentElement, out resultsToUpdate);
			string qualifiedname = SmartRenameHelper.QualifiedName(newName, mQualifiedOldName);
			if (resultsToUpdate.Count > 0)
			{
				SmartRenameStatus status = new SmartRenameStatus();
				// Second param expectRefTypeQualifier passed false because these locations could have returned Unresolved references in the first invocation 
				// (when the variable name was old name) so expecting the ref type qualifier (Run, Locals etc) will cause failure in replacing names for Unresolved references
				mSmartRename.UpdateAllReferences(resultsToUpdate, qualifiedname, out status, false, false);
			}
			// Update unresolved references to new name
			if (filteredResults.TryGetValue(SearchType.UnresolvedReferences, out ambiguousMatches))
			{
				foreach (SearchMatch match in ambiguousMatches)
				{
					UpdateMatch(match, qualifiedname, mCurrentNameTextBox.Text);
				}
			}
			return filteredResults;
		}

		/// <summary>
		/// Resyncs the tree after a user edit of an expression. The edited node is reselected and
		/// redisplayed, because its MatchingLocation may have been replaced.
		/// </summary>
		private void UpdateTreeAfterExpressionEdit(int currentElement, MatchingLocation matchingLocationForExprEdit, Dictionary<SearchType, List<SearchMatch>> oldNameMatches, Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>> matchingLocationsForPropPath)
		{
			mReferenceTreeView.BeginUpdate();
			// Even if the expression is edited to have errors, we still do a find for the old name and replace with new name.
			// This is just to keep the dialog consistent with the tree and values
			UpdateMatchesAndTree(matchingLocationsForPropPath, oldNameMatches, matchingLocationForExprEdit.location, currentElement, mNewNameTextBox.Text);
			// Update the tree with the new node and expression after the end user edits
			TreeNode selectedNode = GetNodeForMatch(matchingLocationForExprEdit.type, matchingLocationForExprEdit, currentElement);
			if (selectedNode != null)
			{
				mReferenceTreeView.SelectedNode = selectedNode;
			}
			if (mReferenceTreeView.SelectedNode != null)
			{
				DisplayExpression(mReferenceTreeView.SelectedNode);
			}
			mReferenceTreeView.EndUpdate();
			mReferenceTreeView.Refresh();
		}

		private void HandleUserEditOnDisplayedExpression()
		{
			if (mUserEditedNewExpression == false)
			{
				return;
			}

			// Intrinsic Files(startup,setup and cleanup) and Step objects are returned as run-time read-only - so property value can change due to user operating on Model.
			// Hence saving the Expression before editing so that we can validate if the expression did not change through user interface but is just a prop chang on model
			if (mExpressionBeforeUserEdit.Equals(mNewExpressionTextBox.Text, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			if ((mNewExpressionTextBox.Tag == null) || !(mNewExpressionTextBox.Tag is MatchingLocation))
			{
				return;
			}

			MatchingLocation matchingLocationForExprEdit = mNewExpressionTextBox.Tag as MatchingLocation;
			string expressionPropertyLocation = matchingLocationForExprEdit.location;
			int index, offset, length;
			matchingLocationForExprEdit.searchMatches[0].GetLocation(out index, out offset, out length);

			// Update the expression with the user edit
			// Get the expression object for property location
			UpdateExpressionToNewValue(expressionPropertyLocation, index);

			// Replace all references in the edited location that match the old name
			Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>> matchingLocationsForPropPath = CreateExprLocationBasedDictionary(index, expressionPropertyLocation);
			Dictionary<SearchType, List<SearchMatch>> oldNameMatches = UpdateAllReferencesInLocationToNewName(index, expressionPropertyLocation, mNewNameTextBox.Text);
			UpdateTreeAfterExpressionEdit(index, matchingLocationForExprEdit, oldNameMatches, matchingLocationsForPropPath);
			mUserEditedNewExpression = false;
		}

		/// <summary>
		/// Sets a node's tick so that AfterCheck fires only when a replace is wanted. Ticking is
		/// done silently, because the text already holds the new name. For unticking, the node is
		/// first ticked silently if needed. The later untick then always changes state, which
		/// raises AfterCheck, and that writes the old name back.
		/// </summary>
		private void UpdateTreeNodeCheckStatus(TreeNode node, bool nodeShouldBeChecked)
		{
			if (nodeShouldBeChecked && (node.Checked == false))
			{
				mReferenceTreeView.AfterCheck -= mReferenceTreeView_AfterCheck;
				node.Checked = true;
				mReferenceTreeView.AfterCheck += mReferenceTreeView_AfterCheck;
			}
			if (nodeShouldBeChecked == false)
			{
				if (node.Checked == false)
				{
					mReferenceTreeView.AfterCheck -= mReferenceTreeView_AfterCheck;
					node.Checked = true;
					mReferenceTreeView.AfterCheck += mReferenceTreeView_AfterCheck;
				}
				// Updates the changed references as part of the inside method
				node.Checked = false;
			}
		}

		/// <summary>
		/// Records a location that appeared only after an edit. parent is returned null when no
		/// top-level node exists yet for the type, and the caller then creates one.
		/// </summary>
		private MatchingLocation CreateNewMatchLocationForReferencesAddedOnEdit(List<SearchMatch> newMatches, SearchType type, string exprPropertyLocation, out TreeNode parent)
		{
			List<MatchingLocation> matchedLocationsForType;
			MatchingLocation match = new MatchingLocation();
			match.location = exprPropertyLocation;
			match.type = type;
			match.searchMatches = newMatches;
			parent = null;

			if (mMatchedLocations.TryGetValue(type, out matchedLocationsForType))
			{
				matchedLocationsForType.Add(match);
				parent = GetNodeForType(type);
			}
			else
			{
				matchedLocationsForType = new List<MatchingLocation>();
				matchedLocationsForType.Add(match);
				mMatchedLocations.Add(type, matchedLocationsForType);
			}
			return match;
		}

		/// <summary>
		/// A new top-level node is created when needed. Its tick is set after it is added to the
		/// tree, so that AfterCheck runs within the tree.
		/// </summary>
		private void CreateTreeNodeForNewLocationAddedOnEdit(TreeNode parent, MatchingLocation newLocation, SearchType type, bool nodeShouldBeChecked)
		{
			if (parent == null)
			{
				parent = new TreeNode();
				parent.Tag = type;
				parent.Text = mSearchTypeDisplayNames[type];
				mReferenceTreeView.Nodes.Add(parent);
				parent.Checked = nodeShouldBeChecked;
			}
			TreeNode childNode = new TreeNode(SmartRenameHelper.GetDisplayLocationOfMatch(newLocation.searchMatches[0], mEngine, mSeqFile, true));
			childNode.Tag = newLocation;
			parent.Nodes.Add(childNode);
			childNode.Checked = nodeShouldBeChecked;
		}

		/// <summary>
		/// Re-searches one property for the new name and reconciles it with the existing nodes.
		/// Existing nodes get the new matches. New types get new nodes. Types that no longer match
		/// are marked invalid and unticked.
		/// </summary>
		private void UpdateMatchesAndTree(Dictionary<SearchType, Tuple<MatchingLocation, TreeNode>> matchingLocationsForPropPath, Dictionary<SearchType, List<SearchMatch>> oldNameMatches, string exprPropertyLocation, int currentElement, string newName, bool updateTreeNodeNames = false)
		{
			string qualifiedName = SmartRenameHelper.QualifiedName(newName, mQualifiedOldName);
			List<SearchMatch> resultsToUpdate;
			// The search is for the qualified new name, because at this point the property text
			// has already been rewritten.
			Dictionary<SearchType, List<SearchMatch>> filteredResults = FindInCurrentProperty(exprPropertyLocation, qualifiedName, currentElement, out resultsToUpdate);
			Tuple<MatchingLocation, TreeNode> data;
			bool nodeShouldBeChecked;
			List<SearchMatch> matchesForTypeInOldName;

			// for each type found on the current edit, update the match with with new name, update node and node check status
			foreach (SearchType type in filteredResults.Keys)
			{
				List<SearchMatch> newMatchesForType = filteredResults[type];
				nodeShouldBeChecked = true;
				if (oldNameMatches.TryGetValue(type, out matchesForTypeInOldName))
				{
					// A condition for unresolved references when replace after editing the variable name was not completed or name is wrong
					if (matchesForTypeInOldName.Count == newMatchesForType.Count)
					{
						nodeShouldBeChecked = false;
					}
				}

				// this type already exists -- update this
				if (matchingLocationsForPropPath.TryGetValue(type, out data))
				{
					data.Item1.searchMatches = null;
					data.Item1.searchMatches = filteredResults[type];
					data.Item1.invalid = false;
					data.Item1.location = exprPropertyLocation;
					UpdateTreeNodeCheckStatus(data.Item2, nodeShouldBeChecked);
					if ((updateTreeNodeNames == true) && (data.Item1.searchMatches.Count > 0))
					{
						// For removing intrinsic names - this only truncates the intrinsic name, the location still has the fully qualified name
						data.Item2.Text = SmartRenameHelper.GetDisplayLocationOfMatch(data.Item1.searchMatches[0], mEngine, mSeqFile, true);
					}
					// Node that had value for expression before getting updated - should be removed
					// will be updated with all expressions that are missing after this loop
					matchingLocationsForPropPath.Remove(type);
				}
				// this is a new type -- create a node and add this
				else
				{
					TreeNode parent = null;
					MatchingLocation newLocation = CreateNewMatchLocationForReferencesAddedOnEdit(newMatchesForType, type, exprPropertyLocation, out parent);
					CreateTreeNodeForNewLocationAddedOnEdit(parent, newLocation, type, nodeShouldBeChecked);
				}
			}

			// invalidate any locations that do now not have further references after the user edit and remove checkbox
			if (matchingLocationsForPropPath.Count > 0)
			{
				foreach (SearchType type in matchingLocationsForPropPath.Keys)
				{
					// Invalid locations are skipped by AfterCheck, so unticking here does not
					// write the old name back.
					matchingLocationsForPropPath[type].Item1.invalid = true;
					TreeNode node = matchingLocationsForPropPath[type].Item2;
					if (node != null)
					{
						node.Checked = false;
					}
				}
			}
		}

		/// <summary>
		/// Finds the child under the type node that has the same location, compared
		/// case-insensitively, and the same element index. Returns null if there is none.
		/// </summary>
		private TreeNode GetNodeForMatch(SearchType type, MatchingLocation match, int currentSearchElement)
		{
			TreeNode typeNode = GetNodeForType(type);
			TreeNode returnNode = null;
			if (typeNode != null)
			{
				int index, offset, length;
				foreach (TreeNode childNode in typeNode.Nodes)
				{
					if ((childNode.Tag != null) && (childNode.Tag is MatchingLocation))
					{
						MatchingLocation matchedLocation = childNode.Tag as MatchingLocation;
						matchedLocation.searchMatches[0].GetLocation(out index, out offset, out length);
						if (matchedLocation.location.Equals(match.location, StringComparison.OrdinalIgnoreCase) &&
							(currentSearchElement == index))
						{
							returnNode = childNode;
							break;
						}
					}
				}
			}
			return returnNode;
		}

		/// <summary>
		/// Returns the top-level node whose Tag equals the type, or null.
		/// </summary>
		private TreeNode GetNodeForType(SearchType type)
		{
			TreeNode typeNode = null;
			foreach (TreeNode topLevelNode in mReferenceTreeView.Nodes)
			{
				if ((topLevelNode.Tag != null) && ((SearchType)topLevelNode.Tag == type))
				{
					typeNode = topLevelNode;
					break;
				}
			}
			return typeNode;
		}

		private void UIChangesForExpandPreview()
		{
			MaximumSize = new Size(FORM_MAX_WIDTH, FORM_MAX_HEIGHT);
			MinimumSize = new Size(FORM_MIN_WIDTH, FORM_MIN_HEIGHT);
			mSplitContainer.Panel2Collapsed = false;
			Height = mFormFullHeight;
			mPreviewButton.Image = TSImages.ImageList.Images["NI_UIControls\\Contract.ico"];
			mRefreshPreviewButton.Enabled = true;
			mRefreshPreviewButton.Visible = true;
			// The name boxes shrink while the refresh button is visible, and widen again on
			// collapse. The two changes must stay paired.
			mNewNameTextBox.Width -= mFormWidthDifferenceNameControlsAdjustedForDPI;
			mCurrentNameTextBox.Width -= mFormWidthDifferenceNameControlsAdjustedForDPI;
			mVariableRootTextBox.Width -= mFormWidthDifferenceNameControlsAdjustedForDPI;
			// Any pending name error moves to the control that is now visible.
			string err = mErrorProvider.GetError(mNewNameTextBox);
			if (!string.IsNullOrEmpty(err))
			{
				mErrorProvider.SetError(mNewNameTextBox, "");
				mErrorProvider.SetError(mRefreshPreviewButton, err);
			}
		}

		/// <summary>
		/// The expanded height is saved so that expanding restores it. Minimum and maximum height
		/// are then both pinned to the collapsed height, so the collapsed form cannot be resized
		/// vertically.
		/// </summary>
		private void UIChangesForCollapsePreview()
		{
			WindowState = FormWindowState.Normal;
			int expandedHeight = mSplitContainer.Height;
			mFormFullHeight = Height;
			// Splitter distance scaled for DPI. For example, at 50% it is 20 + 20*50/100 = 30.
			mSplitContainer.SplitterDistance = FORM_SPLITTER_WIDTH + ((FORM_SPLITTER_WIDTH * mPercentageIncreaseForDPI) / MINIMUM_HEIGHT_DIFFERENCE_WITH_SCREEN_HEIGHT);
			int splitterHeight = mSplitContainer.SplitterDistance - FORM_SPLITTER_WIDTH;
			MinimumSize = new Size(FORM_MIN_WIDTH, FORM_MIN_HEIGHT_COLLAPSED + splitterHeight);
			mSplitContainer.Panel2Collapsed = true;
			Height -= (expandedHeight - mSplitContainer.SplitterDistance);
			MaximumSize = new Size(FORM_MAX_WIDTH, Height);
			MinimumSize = new Size(FORM_MIN_WIDTH, Height);
			mPreviewButton.Image = TSImages.ImageList.Images["NI_UIControls\\Expand.ico"];
			mRefreshPreviewButton.Enabled = false;
			mRefreshPreviewButton.Visible = false;
			mNewNameTextBox.Width += mFormWidthDifferenceNameControlsAdjustedForDPI;
			mCurrentNameTextBox.Width += mFormWidthDifferenceNameControlsAdjustedForDPI;
			mVariableRootTextBox.Width += mFormWidthDifferenceNameControlsAdjustedForDPI;
			string err = mErrorProvider.GetError(mRefreshPreviewButton);
			if (!string.IsNullOrEmpty(err))
			{
				mErrorProvider.SetError(mRefreshPreviewButton, "");
				mErrorProvider.SetError(mNewNameTextBox, err);
			}
		}

		private void ExpandOrCollapsePreview()
		{
			if (mSplitContainer.Panel2Collapsed)
			{
				UIChangesForExpandPreview();
				mInPreviewMode = true;
				// Expanding also validates and builds or updates the preview. On the first expand
				// after a name was typed, this performs the rename.
				ValidateNewNameAndUpdateReferences(false);
			}
			else
			{
				UIChangesForCollapsePreview();
				mInPreviewMode = false;
			}
		}
		#endregion
		#region Event Handlers

		private void mPreviewButton_Click(object sender, EventArgs e)
		{
			ExpandOrCollapsePreview();
		}

		/// <summary>
		/// The dialog opens collapsed. This uses the same height arithmetic as
		/// UIChangesForCollapsePreview.
		/// </summary>
		private void SmartRenameDialog_Load(object sender, EventArgs e)
		{
			//Window automatically opens in preview mode
			int expandedHeight = mSplitContainer.Height;
			mFormFullHeight = Height;
			mSplitContainer.SplitterDistance = FORM_SPLITTER_WIDTH + ((FORM_SPLITTER_WIDTH * mPercentageIncreaseForDPI)/MINIMUM_HEIGHT_DIFFERENCE_WITH_SCREEN_HEIGHT);
			int splitterHeight = mSplitContainer.SplitterDistance - FORM_SPLITTER_WIDTH;
			MinimumSize = new Size(FORM_MIN_WIDTH, FORM_MIN_HEIGHT_COLLAPSED);
			mSplitContainer.Panel2Collapsed = true;
			Height -= (expandedHeight - mSplitContainer.SplitterDistance);
			MaximumSize = new Size(FORM_MAX_WIDTH, Height);
			MinimumSize = new Size(FORM_MIN_WIDTH, Height);
			mRefreshPreviewButton.Enabled = false;
			mRefreshPreviewButton.Visible = false;
			mNewNameTextBox.Select();
			mInPreviewMode = false;
		}

		private void mOKButton_Click(object sender, EventArgs e)
		{
			try
			{
				// VariableRename is done explicitly inside this method for first invocation; This is done to:
				// (1) Fix the undo for the FindAll - FindAll gets affected if it is done before applying the changes for the Variablerename
				// (2) FindAll needs to read the property location to ensure all objects with the property locations are found based on the new names		
				SmartRenameStatus status = ValidateNewNameAndUpdateReferences(true);
				//Even if there are errors in the expression or name - should not close the form.
				bool variableRenameSucceeded = string.IsNullOrEmpty(mErrorProvider.GetError(mNewNameTextBox)) &&
											   string.IsNullOrEmpty(mErrorProvider.GetError(mRefreshPreviewButton));

				// With unresolved references, the dialog stays open, showing the expanded preview
				// and the balloon, so the user can decide.
				bool referencesNotUpdated = (status != null) && (status.referencesNotUpdated != null) && (status.referencesNotUpdated.Count > 0);

				if (variableRenameSucceeded && !referencesNotUpdated)
				{
					/* ***************************************************************************************************************
					 * Two cases here:
					 * a. User did atleast change the variable name once; it could be to a invalid name but we will apply this rename.
					 * So undo item needs to be aggregated, plus changes need to be cleaned
					 * b. User never invoked expand/ OK after typing a new name - valid or invalid. In this case, but we still may have
					 * changes (User could have unchecked a reference node and clicked OK). Make a Find for references and update.
					 * ******************************************************************************************************************/
					UndoStack undoStack = null;
					IUndoItem undoItemForNameChange = null;
					// Closes and posts the reference undo item, ending it the same way it was
					// begun.
					if (mUndo != null)
					{
						if (mObjectsModified != null)
						{
							mUndo.EndBatchEdit();
						}
						else
						{
							mUndo.EndEdit();
						}
						if (mUndo.HaveEditsBeenMade)
						{
							mSeqFile.IncChangeCount();
							undoItemForNameChange = mUndo.CreateAndPostUndoItem((int)UndoStackFlags.UndoStackFlags_ManualCombine, ApplicationSites.ApplicationSites_AllSites, Type.Missing);
						}
					}

					if (mUndoItemForVariableRename != null)
					{
						mEngine.PostUIMessage(null, null, UIMessageCodes.UIMsg_PostUndoItem, 0, "", mUndoItemForVariableRename, true);
					}
					if (undoItemForNameChange != null)
					{
						mEngine.PostUIMessage(null, null, UIMessageCodes.UIMsg_PostUndoItem, 0, "", undoItemForNameChange, true);
					}
					// When both the rename and the reference edits exist, the top undo items on
					// the stack are merged into one, so that a single Undo reverts the whole smart
					// rename.
					if ((mUndo != null) && mUndo.HaveEditsBeenMade && (mUndoForVariableRename != null) && mUndoForVariableRename.HaveEditsBeenMade)
					{
						undoStack = mUndoItemForVariableRename.UndoStack;
						Locations undoLocations = mEngine.NewLocations();
						Sequence seq = (mAppMgr.GetSequenceFileViewMgr(mSeqFile) as SequenceFileViewMgr).Sequence;
						// The first modified object is the fallback location when no sequence view
						// is active. When mUndo ended a single-object edit, the renamed object is
						// used instead.
						PropertyObject sequenceContext = (mObjectsModified != null) ? mObjectsModified[0] : mObjRenamed;
						if (seq != null)
						{
							sequenceContext = seq.AsPropertyObject();
						}
						undoLocations.AddFileLocationByObject(sequenceContext, PropertyObjectElements.PropertyObjectElements_Value, 0, -1);
						undoLocations.AddFileLocationByObject(mObjRenamed, PropertyObjectElements.PropertyObjectElements_Value, 0, -1);
						// The two items: the variable rename and the reference edits.
						undoStack.AggregateTopUndoItems(2, mCategoryString, undoLocations, undoLocations);
					}
					// Cleared so that later cleanup does not treat the dialog as having an open
					// batch edit.
					mObjectsModified = null;
					DisplayStatus(status);
					mResultSettled = true;
					DialogResult = DialogResult.OK;
				}
			}
			catch (Exception ex)
			{
				object format;
				string error = mEngine.GetResourceString(SMARTRENAMESECTION, "ERRORONOK", Type.Missing, out format);
				string errcaption = mEngine.GetResourceString(SMARTRENAMESECTION, "ERRORCAPTION", Type.Missing, out format);
				MessageBox.Show(error + ex.Message, errcaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				// After an exception, the dialog still closes as OK, leaving the applied edits in
				// place.
				mResultSettled = true;
				DialogResult = DialogResult.OK;
			}
		}

		private void mCancelButton_Click(object sender, EventArgs e)
		{
			CancelChanges();
		}

		private void mHelpButton_Click(object sender, EventArgs e)
		{
			DisplaySmartRenameHelp();
		}

		private void SmartRenameDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			DisplaySmartRenameHelp();
		}

		private void SmartRenameDialog_KeyDown(object sender, KeyEventArgs e)
		{
			// F5 commits any pending expression edit before re-applying the name. That order keeps
			// the edited text from being overwritten.
			if (e.KeyCode == Keys.F5)
			{
				Cursor = Cursors.WaitCursor;
				HandleUserEditOnDisplayedExpression();
				ValidateNewNameAndUpdateReferences();
				Cursor = Cursors.Default;
				e.Handled = true;
			}
			if (e.KeyCode == Keys.P)
			{
				if (e.Control || e.Alt)
				{
					ExpandOrCollapsePreview();
					e.Handled = true;
				}
			}
		}

		private void SmartRenameDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing with the window's close box reverts everything, just like Cancel.
			if (e.CloseReason == CloseReason.UserClosing && !mResultSettled)
			{
				CancelChanges();
			}
			// The expression control is detached from the engine and the context before disposal.
			mNewExpressionTextBox.Engine = null;
			mNewExpressionTextBox.Context = null;
			mNewExpressionTextBox.Dispose();
		}

		private void mRefreshPreviewButton_MouseHover(object sender, EventArgs e)
		{
			object format;
			string refreshTooltip = mEngine.GetResourceString(SMARTRENAMESECTION, "REFRESH", Type.Missing, out format);
			mTooltip.Show(refreshTooltip, mRefreshPreviewButton, TOOLTIP_DELAY);
		}

		private void mPreviewButton_MouseHover(object sender, EventArgs e)
		{
			object format;
			string expandTooltip = mEngine.GetResourceString(SMARTRENAMESECTION, "PREVIEW_TOOLTIP", Type.Missing, out format);
			mTooltip.Show(expandTooltip, mPreviewButton, TOOLTIP_DELAY);
		}

		private void mReferenceTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			mReferenceTreeView.BeginUpdate();
			// Location nodes apply or revert their replacement, then update the parent's tick.
			// Type nodes push their state to every child unless a child is unticking the parent.
			if ((e.Node.Tag != null) && (e.Node.Tag is MatchingLocation))
			{
				if ((e.Node.Tag as MatchingLocation).invalid == false)
				{
					HandleNodeCheckUncheck(e.Node, e.Node.Checked);
				}
				SetParentNodeCheckedStatus(e.Node.Parent, e.Node);
			}
			else if (e.Node.Tag is SearchType)
			{
				if (mStopProcessingParent == false)
				{
					mStopProcessingChildren = true;
					foreach (TreeNode child in e.Node.Nodes)
					{
						// Only children whose state differs are set, so each child raises
						// AfterCheck, and writes the file, at most once.
						if (child.Checked != e.Node.Checked)
						{
							child.Checked = e.Node.Checked;
						}
					}
					mStopProcessingChildren = false;
				}
			}
			if (mReferenceTreeView.SelectedNode == e.Node)
			{
				DisplayExpression(e.Node);
			}
			if ((e.Action == TreeViewAction.ByKeyboard) || (e.Action == TreeViewAction.ByMouse))
			{
				mReferenceTreeView.SelectedNode = e.Node;
			}

			mReferenceTreeView.EndUpdate();
			mReferenceTreeView.Refresh();
		}

		private void mReferenceTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Filter comments or strings in the Expression Edit pane
			DisplayExpression(e.Node);
		}

		private void mProcessCommentsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Before a preview exists, the option boxes only affect the first search. Afterwards
			// they tick or untick the matching type node, which applies or reverts those
			// replacements.
			if (mCreatedPreview)
			{
				foreach (TreeNode node in mReferenceTreeView.Nodes)
				{
					if ((node.Tag != null) && (node.Tag is SearchType) && ((SearchType)node.Tag == SearchType.Comments))
					{
						node.Checked = mProcessCommentsCheckBox.Checked;
						break;
					}
				}
			}
		}

		private void mProcessStringsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (mCreatedPreview)
			{
				foreach (TreeNode node in mReferenceTreeView.Nodes)
				{
					if ((node.Tag != null) && (node.Tag is SearchType) && ((SearchType)node.Tag == SearchType.StringLiterals))
					{
						node.Checked = mProcessStringsCheckBox.Checked;
						break;
					}
				}
			}
		}

		private void mNewNameTextBox_Enter(object sender, EventArgs e)
		{
			// Baseline for deciding whether the name changed, and which text the next incremental
			// update replaces.
			mNewNameBeforeEdit = mNewNameTextBox.Text;
		}

		private void mNewExpressionTextBox_UserChange(object sender, EventArgs e)
		{
			// Can read only control update property when read only is true - thus no error will be generated since we dont do anything on change of any value
			mUserEditedNewExpression = true;
		}

		private void mNewExpressionTextBox_Enter(object sender, EventArgs e)
		{
			// Maintaining this since the check and get is called multiple times after expression edit; keeping a copy to do the below operation only once
			mExpressionBeforeUserEdit = mNewExpressionTextBox.Text;
		}

		private void mNewExpressionTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			HandleUserEditOnDisplayedExpression();
			Cursor = Cursors.Default;
		}

		private void mNewNameTextBox_Validating(object sender, CancelEventArgs e)
		{
			// Once a preview exists, leaving the name box applies the new name at once. Before
			// that, the name is only validated.
			if (mCreatedPreview)
			{
				ValidateNewNameAndUpdateReferences();
			}
			else
			{
				// Validate only the new name - expression hasn't been touched yet
				ValidateNewName();
			}
		}

		private void mVariableRootTextBox_MouseHover(object sender, EventArgs e)
		{
			// If text is being truncated - show tooltip
			if (TextRenderer.MeasureText(mVariableRootTextBox.Text, mVariableRootTextBox.Font).Width > mVariableRootTextBox.Width)
			{
				mTooltip.Show(mVariableRootTextBox.Text, mVariableRootTextBox, TOOLTIP_DELAY);
			}
		}

		private void mCurrentNameTextBox_MouseHover(object sender, EventArgs e)
		{
			// If text is being truncated - show tooltip
			if (TextRenderer.MeasureText(mCurrentNameTextBox.Text, mCurrentNameTextBox.Font).Width > mCurrentNameTextBox.Width)
			{
				mTooltip.Show(mCurrentNameTextBox.Text, mCurrentNameTextBox, TOOLTIP_DELAY);
			}
		}

		private void mNewNameTextBox_MouseHover(object sender, EventArgs e)
		{
			// If text is being truncated - show tooltip
			if (TextRenderer.MeasureText(mNewNameTextBox.Text, mNewNameTextBox.Font).Width > mNewNameTextBox.Width)
			{
				mTooltip.Show(mNewNameTextBox.Text, mNewNameTextBox, TOOLTIP_DELAY);
			}
		}

		private void mRefreshPreviewButton_Click(object sender, EventArgs e)
		{
			ValidateNewNameAndUpdateReferences();
		}
		#endregion
	}
}
