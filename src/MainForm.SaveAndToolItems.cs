/*
 * Keeps the editor's save commands and its non-command toolbar tools in step with application
 * state. SaveAll writes engine configuration files and application settings when the user holds
 * the matching privilege, saves station globals, the step insertion pane file and the analyzer
 * project, then loops over modified documents, prompting through PromptToSaveModifiedFilesDlg when
 * any of them cannot be saved directly. For toolbar tools, GetNonCommandToolItemInfo and
 * GetNonCommandListToolItemInfo compute the wanted caption, image, enabled and toggle state;
 * NonCommandToolItemNeedsUpdating compares that with the tool, and UpdateNonCommandToolItem
 * applies it. Tools whose Tag holds a custom tool interface get their items from that object
 * instead, and errors from its GetItems are shown and replaced by an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;


using NationalInstruments.TestStand;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.IOConfigurationFramework;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Utility;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;

using SeqEdit.SequenceCallGraph;

namespace SeqEdit
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form, ITSAppWithworkers, ITSApplication
	{
		/// <summary>
		/// Moves focus to the deepest active control of the first matching kind, probed in a fixed
		/// order: variables view, a text box hosted in an UltraTree (the tree gets focus), sequence
		/// view, ActiveX list box, list view, tree view, then Windows Forms list box. Focusing the
		/// hosting control takes focus away from any in-place editor inside it. If nothing matches,
		/// focus is left unchanged.
		/// </summary>
		private static void CommitAnyInplaceEditing()
		{
			Control control = null;
			// The variables view takes priority; each later probe runs only while no control has
			// been found yet.
			control = MiscUtil.GetDeepestActiveControlWithType<VariablesViewNet>();
			if (control == null)
			{
				control = MiscUtil.GetDeepestActiveControlWithType<TextBox>();
				// A text box counts only when its direct parent is an UltraTree, and then the tree
				// is focused instead of the box; any other text box is discarded so the remaining
				// probes still run.
				if (control != null && control.Parent is UltraTree)
				{
					control = control.Parent;
				}
				else
				{
					control = null;
				}
			}
			if (control == null)
			{
				control = MiscUtil.GetDeepestActiveControlWithType<AxSequenceView>();
			}
			if (control == null)
			{
				control = MiscUtil.GetDeepestActiveControlWithType<AxListBox>();
			}
			if (control == null)
			{
				control = MiscUtil.GetDeepestActiveControlWithType<ListView>();
			}
			if (control == null)
			{
				control = MiscUtil.GetDeepestActiveControlWithType<TreeView>();
			}
			if (control == null)
			{
				control = MiscUtil.GetDeepestActiveControlWithType<System.Windows.Forms.ListBox>();
			}
			if (control != null)
			{
				control.Focus();
			}
		}

		/// <summary>
		/// Checks each of five engine configuration files for modified types and writes it in INI
		/// format. Returns true if at least one file was written. Returns false at once, leaving
		/// the remaining files unwritten, when a type check reports errors. A COMException for one
		/// file is shown to the user and the loop goes on with the next file, so a later success
		/// can still make the result true.
		/// </summary>
		private bool WriteEngineConfigFiles()
		{
			bool anythingWritten = false;
			// The five file kinds are fixed enum values, handled in this order.
			PropertyObjectFileTypes[] propertyObjectFileTypes = new PropertyObjectFileTypes[5]
			{
				(PropertyObjectFileTypes)9,
				(PropertyObjectFileTypes)10,
				(PropertyObjectFileTypes)11,
				(PropertyObjectFileTypes)12,
				(PropertyObjectFileTypes)13
			};
			for (int i = 0; i < propertyObjectFileTypes.Length; i++)
			{
				PropertyObjectFileTypes fileType = propertyObjectFileTypes[i];
				try
				{
					PropertyObjectFile cfg = GetTSEngine().GetEngineConfigFile(fileType);
					// hasErrors from this check aborts the whole method; shouldRefreshViews makes
					// every view refresh before the file is written.
					cfg.CheckForModifiedTypes("", "", 0, (TypeVersionAutoIncrement)0, out var hasErrors, out var shouldRefreshViews);
					if (hasErrors)
					{
						return false;
					}
					if (shouldRefreshViews)
					{
						RefreshAllViews(null, RefreshInfoFlags.None);
					}
					cfg.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
					anythingWritten = true;
				}
				catch (COMException ex)
				{
					// The engine's own message is shown first, followed by a localized line saying
					// the configuration could not be written.
					string messageText = ex.Message;
					messageText += "\n" + RString("ENGINE", "COULD_NOT_WRITE_CONFIG");
					MsgBox(messageText, MessageBoxIcon.Exclamation);
				}
			}
			return anythingWritten;
		}

		/// <summary>
		/// Saves everything the current user may save, in a fixed order: engine configuration files
		/// (ConfigEngine privilege), application configuration only if modified (ConfigApp
		/// privilege), station globals, the step insertion pane file, the analyzer project, and
		/// finally all modified documents except globals and templates. The result of
		/// WriteEngineConfigFiles is not used here.
		/// </summary>
		private void SaveAll()
		{
			DoGCNow(false);
			if (GetTSEngine().CurrentUserHasPrivilege("ConfigEngine"))
			{
				WriteEngineConfigFiles();
			}
			if (GetTSEngine().CurrentUserHasPrivilege("ConfigApp"))
			{
				mConfigFile.WriteIfModified();
			}
			if (mStationGlobals.FileHolder != null)
			{
				mStationGlobals.FileHolder.Save();
			}
			// The step insertion pane is saved only when its holder exists and also has a loaded
			// file object.
			if (stepInsertPaneCtrl.FileHolder != null && stepInsertPaneCtrl.FileHolder.FileObject != null)
			{
				stepInsertPaneCtrl.FileHolder.Save();
			}
			mAnalyzerSupport.AutoSaveAnalyzerProject();
			bool saveDone = false;
			ArrayList modifiedFiles = new ArrayList();
			// Each pass re-collects the modified documents. When every one can be saved directly,
			// they are saved in turn and the loop ends after that pass. When some cannot, the
			// prompt dialog decides which are saved and whether another pass runs.
			while (!saveDone)
			{
				// Cleared first so entries from the previous pass do not remain when the list is
				// rebuilt.
				modifiedFiles.Clear();
				GetMainForm().GetModifiedFileHolders(DocTypes.AllDocsExceptGlobalsAndTemplates, modifiedFiles, true);
				if (modifiedFiles.Count == 0)
				{
					saveDone = true;
				}
				else if (CanNotSaveAllFiles(modifiedFiles))
				{
					// Reached when at least one file lacks save privilege or is read-only without
					// user edits; the dialog lets the user pick which files to save.
					using (PromptToSaveModifiedFilesDlg promptToSaveModifiedFilesDlg = new PromptToSaveModifiedFilesDlg(modifiedFiles, PromptToSaveModifiedFilesDlg.Reason.ForSaveAll))
					{
						promptToSaveModifiedFilesDlg.Font = this.Font;
						DialogResult dialogResult = promptToSaveModifiedFilesDlg.ShowDialog(this);
						// Any answer other than Yes ends the loop. After Yes the chosen files are
						// saved in order. The first failed save stops the rest and sets saveDone
						// back to false, so the next pass re-collects modified files and prompts
						// again. If all succeed, saveDone stays true and the loop ends.
						saveDone = true;
						if (dialogResult == DialogResult.Yes)
						{
							foreach (ITSFileHolder fileObject in promptToSaveModifiedFilesDlg.mFilesToSave)
							{
								if (!fileObject.Save())
								{
									saveDone = false;
									break;
								}
							}
							continue;
						}
					}
				}
				else
				{
					// saveDone is set before saving, so a failed Save stops the remaining saves
					// and the loop still ends without prompting.
					saveDone = true;
					foreach (ITSFileHolder modifiedFile in modifiedFiles)
					{
						if (!modifiedFile.Save())
						{
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when any file cannot be saved as it is: the user lacks save privilege, or
		/// the file is read-only and was not modified by the user. A read-only file that the user
		/// has modified does not trigger the prompt. An empty list returns false.
		/// </summary>
		private static bool CanNotSaveAllFiles(ArrayList modifiedFiles)
		{
			foreach (ITSFileHolder modifiedFile in modifiedFiles)
			{
				bool noSavePrivilege = !modifiedFile.CurrentUserHasSavePrivilege;
				bool isReadOnly = modifiedFile.IsReadOnly;
				if (noSavePrivilege || (!modifiedFile.IsModifiedByUser & isReadOnly))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Delegates to the shared prompt-and-close routine with the close-all-windows reason.
		/// </summary>
		private void CloseAllWindows()
		{
			PromptToSaveModifiedFilesAndCloseAll(PromptToSaveModifiedFilesDlg.Reason.ForCloseAllWindows);
		}

		/// <summary>
		/// Picks between the two Find Results panes by the configuration setting: the second pane
		/// when Find_UseFindResults2Pane is true, otherwise the first. Whether the chosen pane is
		/// open is not checked.
		/// </summary>
		public FindResultsPaneCtrl GetFindResultsPaneCtrl()
		{
			if (mConfigFile.Find_UseFindResults2Pane)
			{
				return mFindResultsPaneCtrl_2;
			}
			else
			{
				return mFindResultsPaneCtrl_1;
			}
		}

		// Returns the Find Results pane that was last active if it is still open, otherwise the first open
		// Find Results pane.
		public FindResultsPaneCtrl GetLastActiveFindResultsPaneCtrl()
		{
			FindResultsPaneCtrl result = null;

			if (FindResultsPaneCtrl.LastActiveFindResultsPaneCtrl != null)
			{
				// Check to see if the last active Find Results pane is still open
				DockableControlPane paneCtrl1 = dockManager.PaneFromControl(FindResultsPaneCtrl.LastActiveFindResultsPaneCtrl);
				if (!paneCtrl1.Closed)
				{
					result = FindResultsPaneCtrl.LastActiveFindResultsPaneCtrl;
				}
			}
			
			// Fallback order is the first pane, then the second; if both are closed, null is
			// returned.
			if (result == null)
			{
				DockableControlPane paneCtrl1 = dockManager.PaneFromControl(mFindResultsPaneCtrl_1);
				if (!paneCtrl1.Closed)
				{
					result = mFindResultsPaneCtrl_1;
				}
				else
				{
					DockableControlPane paneCtrl2 = dockManager.PaneFromControl(mFindResultsPaneCtrl_2);
					if (!paneCtrl2.Closed)
					{
						result = mFindResultsPaneCtrl_2;
					}
				}				
			}
			return result;
		}

		/// <summary>
		/// Builds an MRU menu caption from a zero-based index and a file path. The index is made
		/// one-based, and only positions 1 through 9 get an ampersand mnemonic prefix. For example,
		/// index 0 becomes position 1 and gets the prefix, while index 9 becomes position 10 and
		/// shows only the path, abbreviated to fit a width of 200.
		/// </summary>
		private string CreateMRUListDisplayNameForFile(int index, string filePath)
		{
			string text = "";
			index++;
			if (index <= 9)
			{
				text = text + "&" + MiscUtil.IntToString(index, true) + " ";
			}
			text += TSPath.GetAbbreviatedNameToFit(this, filePath, 200);
			return text;
		}

        /// <summary>
        /// Used to get the current settings for each of the items in the combobox child tools of a toolbar. NOTE: a single combobox child tool can be in multiple toolbars. And, a single toolbar can
        /// have multiple combobox child tools.
        /// </summary>
        public List<NonCommandToolItemInfo> GetNonCommandListToolItemInfo(ListTool listTool)
		{
			List<NonCommandToolItemInfo> result = new List<NonCommandToolItemInfo>();
			string key = listTool.Key;
			switch (key)
			{
			// Edit panels, each with a localized prefix, come first, then substeps with their own
			// enabled state. The first entry is then dropped. The FIRST_EDIT_PANEL_OR_SUBSTEP tool
			// in GetNonCommandToolItemInfo shows that same entry, so the list holds the rest. With
			// no panels, the dropped entry is the first substep.
			case "EDIT_PANELS_AND_SUBSTEPS_LIST":
			{
				List<StepTypeTabInformation> stepTypeTabs = StepSettingsControl.GetStepTypeTabs();
				List<EditSubstepInformation> editSubsteps = StepSettingsControl.GetEditSubsteps();
				foreach (StepTypeTabInformation item in stepTypeTabs)
				{
					result.Add(new NonCommandToolItemInfo(RString("SEQEDIT_MENUS", "EDIT_PANEL_PREFIX") + item.Text, item.IconName, false, true));
				}
				foreach (EditSubstepInformation item2 in editSubsteps)
				{
					result.Add(new NonCommandToolItemInfo(item2.Text, item2.IconName, false, item2.Enabled));
				}
				if (result.Count > 0)
				{
					result.RemoveAt(0);
				}
				break;
			}
			case "WORKSPACE_MRU_LIST":
			{
				// Workspace MRU entries are numbered after the file MRU slots. With MRUFiles.Max
				// of 4, workspace entry 0 is passed index 4 and shown as position 5. Once the
				// combined position passes 9, no mnemonic is added.
				string[] workspaceFileMRUList = mConfigFile.GetWorkspaceFileMRUList();
				for (int i = 0; i < workspaceFileMRUList.Length; i++)
				{
					result.Add(new NonCommandToolItemInfo(CreateMRUListDisplayNameForFile(i + mApplicationManager.MRUFiles.Max, workspaceFileMRUList[i]), null, false, true));
				}
				break;
			}
			case "NAV_BACK_LIST":
			case "NAV_FORWARD_LIST":
			{
				// Both navigation lists share this branch; the key picks the back or forward
				// history of the active document, listed in the order the document returns it.
				List<IHistoryListEntry> currentDocNavList = GetCurrentDocNavList(listTool.Key == "NAV_BACK_LIST");
				for (int j = 0; j < currentDocNavList.Count; j++)
				{
                    result.Add(new NonCommandToolItemInfo(currentDocNavList[j].Name, currentDocNavList[j].ImageName, false, true));
				}
				break;
			}
			}
			return result;
		}

        /// <summary>
        /// Used to get the current settings for an individual tool. NOTE: a single tool can be in multiple toolbars.
        /// </summary>
        public NonCommandToolItemInfo GetNonCommandToolItemInfo(ToolBase currTool)
		{
			// Custom tools, whose Tag implements ICustomToolBase, get caption and enabled state
			// from the custom object for the active document. If such a tool is a state button
			// implementing ICustomButtonTool, its toggle state also comes from the custom object.
			// These tools keep their current image and skip all the key-specific handling below.
			if (currTool.SharedProps.Tag is ICustomToolBase)
			{
				ICustomToolBase customTool = currTool.SharedProps.Tag as ICustomToolBase;
				string customCaption = customTool.GetCaption(ActiveDocument);
				bool customEnabled = customTool.GetIsEnabled(ActiveDocument);
				bool customToggleState = false;
				if (currTool is StateButtonTool)
				{
					ICustomButtonTool customButtonTool = customTool as ICustomButtonTool;
					if (customButtonTool != null)
					{
						customToggleState = customButtonTool.GetToggleState(ActiveDocument);
					}
				}
				return new NonCommandToolItemInfo(customCaption, currTool.SharedProps.AppearancesSmall.Appearance.Image as string, customToggleState, customEnabled);
			}
			// Built-in tools start from the tool's current values. The caption is replaced by a
			// SEQEDIT_MENUS string when one exists for the tool key, and the enabled state always
			// comes from NonCommandToolShouldBeEnabled, overriding the current value.
			NonCommandToolItemInfo nonCommandToolItemInfo = new NonCommandToolItemInfo(currTool.SharedProps.Caption, currTool.SharedProps.AppearancesSmall.Appearance.Image as string, currTool is StateButtonTool ? ((StateButtonTool)currTool).Checked : false, currTool.SharedProps.Enabled);
			bool found;
			string text = RString("SEQEDIT_MENUS", currTool.Key, out found);
			if (found)
			{
				nonCommandToolItemInfo.Caption = text;
			}
			nonCommandToolItemInfo.Enabled = NonCommandToolShouldBeEnabled(currTool.Key);
			// Key-specific cases then override caption, image or toggle state; keys not listed
			// keep the values computed above.
			switch (currTool.Key)
			{
			case "SEQFILE_SEQLIST_SHOW_COMMENTS":
				nonCommandToolItemInfo.ToggleState = mLayoutManager.mPersistedSettings.mSequenceListLayout.mShowSequenceComments;
				return nonCommandToolItemInfo;
			case "SEQFILE_SEQLIST_SHOW_REQUIREMENTS":
				nonCommandToolItemInfo.ToggleState = mLayoutManager.mPersistedSettings.mSequenceListLayout.mShowSequenceRequirements;
				return nonCommandToolItemInfo;
			case "CALL_STACK_GOTO_SEQUENCE_FILE":
				nonCommandToolItemInfo.Caption = mCallStackCtrl.GetOpenSequenceFileCaptionForItem();
				return nonCommandToolItemInfo;
			case "FIND_RESULTS_SHOW_NAMES_FOR_INDICES":
			{
				// The toggle follows the Find Results pane that currently holds focus; when none
				// does, it reads unchecked.
				FindResultsPaneCtrl findResultsPaneCtrl = MiscUtil.GetDeepestActiveControlWithType<FindResultsPaneCtrl>();
				if (findResultsPaneCtrl != null)
				{
					nonCommandToolItemInfo.ToggleState = findResultsPaneCtrl.ShowNamesForIndices;
				}
				else
				{
					nonCommandToolItemInfo.ToggleState = false;
				}
				return nonCommandToolItemInfo;
			}
			case "SPECIFY_MODULE":
			{
				// The image is cleared first and set only when the selected module icon index lies
				// within the shared image list. A negative or too-large index leaves no image, and
				// UpdateNonCommandToolItem then shows the tool as text only.
				nonCommandToolItemInfo.ImageName = null;
				int selectedStepsModulePanelIcon = StepSettingsControl.SelectedStepsModulePanelIcon;
				if (selectedStepsModulePanelIcon >= 0 && selectedStepsModulePanelIcon < NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.Keys.Count)
				{
					nonCommandToolItemInfo.ImageName = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.Keys[selectedStepsModulePanelIcon];
				}
				return nonCommandToolItemInfo;
			}
			case "FIRST_EDIT_PANEL_OR_SUBSTEP":
			{
				// Shows the first edit panel if any, otherwise the first substep. With neither,
				// the caption keeps its earlier value and the image is null.
				List<StepTypeTabInformation> stepTypeTabs = StepSettingsControl.GetStepTypeTabs();
				List<EditSubstepInformation> editSubsteps = StepSettingsControl.GetEditSubsteps();
				nonCommandToolItemInfo.ImageName = null;
				if (stepTypeTabs.Count > 0)
				{
					nonCommandToolItemInfo.Caption = RString("SEQEDIT_MENUS", "EDIT_PANEL_PREFIX") + stepTypeTabs[0].Text;
					nonCommandToolItemInfo.ImageName = stepTypeTabs[0].IconName;
				}
				else if (editSubsteps.Count > 0)
				{
					nonCommandToolItemInfo.Caption = editSubsteps[0].Text;
					nonCommandToolItemInfo.ImageName = editSubsteps[0].IconName;
				}
				return nonCommandToolItemInfo;
			}
			case "RUN_FIRST_EXE_ENTRYPT":
			{
				// Shows the first execution entry point command's display name and icon; with no
				// commands, the caption computed above stays.
				NationalInstruments.TestStand.Interop.UI.Commands commandsFromKey2 = mMenuManager.GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");
				if (commandsFromKey2.Count > 0)
				{
					nonCommandToolItemInfo.Caption = commandsFromKey2[0].GetDisplayName("&", false);
					nonCommandToolItemInfo.ImageName = MenuManager.GetExecutionEntryPointIconName(commandsFromKey2[0]);
				}
				return nonCommandToolItemInfo;
			}
			case "RUN_SECOND_EXE_ENTRYPT":
			{
				// Same as the first entry point case but uses the second command, so at least two
				// must exist.
				NationalInstruments.TestStand.Interop.UI.Commands commandsFromKey = mMenuManager.GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");
				if (commandsFromKey.Count > 1)
				{
					nonCommandToolItemInfo.Caption = commandsFromKey[1].GetDisplayName("&", false);
					nonCommandToolItemInfo.ImageName = MenuManager.GetExecutionEntryPointIconName(commandsFromKey[1]);
				}
				return nonCommandToolItemInfo;
			}
			case "NAV_FORWARD":
			case "NAV_BACK":
			{
				// The caption names the nearest history entry by replacing %1 in the key's _FMT
				// string, for example NAV_BACK_FMT; an empty history keeps the default caption.
				List<IHistoryListEntry> currentDocNavList = GetCurrentDocNavList(currTool.Key == "NAV_BACK");
				if (currentDocNavList.Count > 0)
				{
					string name = currentDocNavList[0].Name;
					nonCommandToolItemInfo.Caption = RString("SEQEDIT_MENUS", currTool.Key + "_FMT").Replace("%1", name);
				}
				return nonCommandToolItemInfo;
			}
			case "CHECK_OUT":
                // Source-control captions come from the workspace pane, looked up by the tool key.
                nonCommandToolItemInfo.Caption = workspacePaneCtrl.GetCheckItemCaption(currTool.Key);
				return nonCommandToolItemInfo;
			case "CHECK_IN":
                nonCommandToolItemInfo.Caption = workspacePaneCtrl.GetCheckItemCaption(currTool.Key);
				return nonCommandToolItemInfo;
			case "SCC_PROPERTIES":
                nonCommandToolItemInfo.Caption = workspacePaneCtrl.GetSCCItemCaption(currTool.Key);
				return nonCommandToolItemInfo;
			case "SCC_PROVIDER_OPTIONS":
                nonCommandToolItemInfo.Caption = workspacePaneCtrl.GetSCCItemCaption(currTool.Key);
				return nonCommandToolItemInfo;
			case "RUN_SCC":
                nonCommandToolItemInfo.Caption = workspacePaneCtrl.GetSCCItemCaption(currTool.Key);
				return nonCommandToolItemInfo;
			case "ANALYZER_START_ANALYSIS":
				nonCommandToolItemInfo.Caption = mAnalyzerSupport.CaptionForStartAnalysisTool;
				return nonCommandToolItemInfo;
			case "ANALYZER_ANALYZE_BEFORE_RUNNING":
				// Both the caption and the toggle state come from the analyzer support object.
				nonCommandToolItemInfo.Caption = mAnalyzerSupport.CaptionForAnalyzeBeforeRunningTool;
				nonCommandToolItemInfo.ToggleState = mAnalyzerSupport.AnalyzeSequenceFileBeforeExecuting;
				return nonCommandToolItemInfo;
			case "FILE_CLOSE":
			{
				// When there is a document name, the _WITH_FILE string is used with %1 replaced by
				// that name; a null name selects the plain caption. Add-to-workspace, save and
				// save-as follow the same pattern.
				string activeDocumentNameForCloseMenuItem = GetActiveDocumentNameForCloseMenuItem();
				nonCommandToolItemInfo.Caption = ((activeDocumentNameForCloseMenuItem != null) ? RString("SEQEDIT_MENUS", "FILE_CLOSE_WITH_FILE").Replace("%1", activeDocumentNameForCloseMenuItem) : RString("SEQEDIT_MENUS", "FILE_CLOSE"));
				return nonCommandToolItemInfo;
			}
			case "ADD_FILE_TO_WORKSPACE":
			{
				// Uses the active document's file display name; a document without a file holder
				// gets the plain caption.
				ITSFileHolder iTSFileHolder4 = (ActiveDocument != null) ? ActiveDocument.FileHolder : null;
				nonCommandToolItemInfo.Caption = ((iTSFileHolder4 != null) ? RString("SEQEDIT_MENUS", "ADD_FILE_TO_WORKSPACE_WITH_FILE").Replace("%1", iTSFileHolder4.DisplayName) : RString("SEQEDIT_MENUS", "ADD_FILE_TO_WORKSPACE"));
				return nonCommandToolItemInfo;
			}
			case "SAVE_CURRENT":
			{
				string activeDocumentNameForSaveMenuItem2 = GetActiveDocumentNameForSaveMenuItem();
				nonCommandToolItemInfo.Caption = ((activeDocumentNameForSaveMenuItem2 != null) ? RString("SEQEDIT_MENUS", "SAVE_CURRENT_WITH_FILE").Replace("%1", activeDocumentNameForSaveMenuItem2) : RString("SEQEDIT_MENUS", "SAVE_CURRENT"));
				return nonCommandToolItemInfo;
			}
			case "SAVE_AS_CURRENT":
			{
				string activeDocumentNameForSaveMenuItem = GetActiveDocumentNameForSaveMenuItem();
				nonCommandToolItemInfo.Caption = ((activeDocumentNameForSaveMenuItem != null) ? RString("SEQEDIT_MENUS", "SAVE_AS_CURRENT_WITH_FILE").Replace("%1", activeDocumentNameForSaveMenuItem) : RString("SEQEDIT_MENUS", "SAVE_AS_CURRENT"));
				return nonCommandToolItemInfo;
			}
			default:
				return nonCommandToolItemInfo;
			}
		}

		/// <summary>
		/// Names the active document for the Close caption. The type palettes document gets a fixed
		/// localized name, a call graph document its window text, and any other document its file's
		/// display name. Returns null when there is no document or it has no file holder.
		/// </summary>
		private string GetActiveDocumentNameForCloseMenuItem()
		{
			string text = null;
			if (ActiveDocument == TypePalettes)
			{
				text = RString("SEQEDIT_MENUS", "TYPES_DOCUMENT");
			}
			else if (ActiveDocument is SequenceCallGraphDocument)
			{
				text = ActiveDocument.Text;
			}
			else if(ActiveDocument != null && ActiveDocument.FileHolder != null)
			{
				text = ActiveDocument.FileHolder.DisplayName;
			}
			return text;
		}

		/// <summary>
		/// Works like the Close variant, except that the workspace pane wins when it is the form's
		/// active control; a workspace without a file then yields null. The type palettes document
		/// gets no special name here.
		/// </summary>
		private string GetActiveDocumentNameForSaveMenuItem()
		{
			string text = null;
			if (base.ActiveControl == workspacePaneCtrl)
			{
				text = ((workspacePaneCtrl.FileHolder == null) ? null : workspacePaneCtrl.FileHolder.DisplayName);
			}
			else if (ActiveDocument is SequenceCallGraphDocument)
			{
				text = ActiveDocument.Text;
			}
			else if (ActiveDocument != null && ActiveDocument.FileHolder != null)
			{
				text = ActiveDocument.FileHolder.DisplayName;
			}
			return text;
		}

		/// <summary>
		/// Returns true when UpdateNonCommandToolItem would change anything. Caption, image name
		/// and enabled state are compared first, then list items, the state button's check, or
		/// custom combo box items. It computes the same info as UpdateNonCommandToolItem, so the
		/// two should keep comparing the same properties.
		/// </summary>
		public bool NonCommandToolItemNeedsUpdating(ToolBase currTool)
		{
			NonCommandToolItemInfo nonCommandToolItemInfo = GetNonCommandToolItemInfo(currTool);
			if (currTool.SharedProps.Caption != nonCommandToolItemInfo.Caption)
			{
				return true;
			}
			if (currTool.SharedProps.AppearancesSmall.Appearance.Image as string != nonCommandToolItemInfo.ImageName)
			{
				return true;
			}
			if (currTool.SharedProps.Enabled != nonCommandToolItemInfo.Enabled)
			{
				return true;
			}
			if (currTool is ListTool)
			{
				ListTool listTool = currTool as ListTool;
				// Custom list tools are judged only by their own item comparison.
				if (IsCustomListTool(listTool))
					return CustomListToolNeedsUpdating(listTool);
				List<NonCommandToolItemInfo> nonCommandListToolItemInfo = GetNonCommandListToolItemInfo(listTool);
				// Items are compared position by position, so a reorder counts as a change.
				if (nonCommandListToolItemInfo.Count != listTool.ListToolItems.Count)
				{
					return true;
				}
				for (int i = 0; i < nonCommandListToolItemInfo.Count; i++)
				{
					if (listTool.ListToolItems[i].Text != nonCommandListToolItemInfo[i].Caption)
					{
						return true;
					}
					if (listTool.ListToolItems[i].Appearance.Image as string != nonCommandListToolItemInfo[i].ImageName)
					{
						return true;
					}
					if (listTool.ListToolItems[i].Enabled != nonCommandListToolItemInfo[i].Enabled)
					{
						return true;
					}
				}
			}
			else if (currTool is StateButtonTool)
			{
				if (((currTool as StateButtonTool).Checked != nonCommandToolItemInfo.ToggleState))
				{
					return true;
				}
			}
			else if (IsCustomComboBoxTool(currTool))
			{
				// A custom combo box returns its own item comparison result.
				return CustomComboBoxToolNeedsUpdating(currTool as ComboBoxTool);
			}
			return false;
		}

		/// <summary>
		/// Takes a bool backList (if true: value is True gets the list of Back locations, if False gets Forward locations) 
		/// and pulls all the locations into a list, which then gets returned.
		/// </summary>
		/// <param name="backList">Back list?</param>
		/// <returns>A list of locations for the current doc window.</returns>
		internal List<IHistoryListEntry> GetCurrentDocNavList(bool backList)
		{
			// Returns an empty list when there is no active MDI child or it is not a DocumentBase;
			// otherwise the document's history list for the chosen direction.
			List<IHistoryListEntry> list = new List<IHistoryListEntry>();
			if (ActiveMdiChild is DocumentBase)
			{
				DocumentBase documentBase = (DocumentBase)(object)ActiveMdiChild;
				list = documentBase.GetHistoryList(backList);
			}
			return list;
		}

		/// <summary>
		/// forward / back
		/// </summary>
		public void UpdateDimmingForNavList()
		{
			// Each direction's button and its drop-down list are enabled together, only when that
			// direction's history is non-empty.
			bool canGoBack = GetCurrentDocNavList(backList: true).Count > 0;
			bool canGoForward = GetCurrentDocNavList(backList: false).Count > 0;
			toolbarsMgr.Tools["NAV_BACK"].SharedProps.Enabled = canGoBack;
			toolbarsMgr.Tools["NAV_BACK_LIST"].SharedProps.Enabled = canGoBack;
			toolbarsMgr.Tools["NAV_FORWARD"].SharedProps.Enabled = canGoForward;
			toolbarsMgr.Tools["NAV_FORWARD_LIST"].SharedProps.Enabled = canGoForward;
		}

		/// <summary>
		/// Applies the computed info to the tool, assigning only the properties that differ. A
		/// changed image also switches the display style: the default style when there is an image,
		/// text only when the image name is null.
		/// </summary>
		public void UpdateNonCommandToolItem(ToolBase currTool)
		{
			NonCommandToolItemInfo nonCommandToolItemInfo = GetNonCommandToolItemInfo(currTool);
			if (currTool.SharedProps.Caption != nonCommandToolItemInfo.Caption)
			{
				currTool.SharedProps.Caption = nonCommandToolItemInfo.Caption;
			}
			if (currTool.SharedProps.AppearancesSmall.Appearance.Image as string != nonCommandToolItemInfo.ImageName)
			{
				currTool.SharedProps.AppearancesSmall.Appearance.Image = nonCommandToolItemInfo.ImageName;
				if (nonCommandToolItemInfo.ImageName != null)
				{
					currTool.SharedProps.DisplayStyle = ToolDisplayStyle.DefaultForToolType;
				}
				else
				{
					currTool.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
				}
			}
			if (currTool.SharedProps.Enabled != nonCommandToolItemInfo.Enabled)
			{
				currTool.SharedProps.Enabled = nonCommandToolItemInfo.Enabled;
			}
			if (currTool is ListTool)
			{
				ListTool listTool = currTool as ListTool;
                if (IsCustomListTool(listTool))
				{
					RefreshCustomListTool(listTool);
					return;
				}
				List<NonCommandToolItemInfo> nonCommandListToolItemInfo = GetNonCommandListToolItemInfo(listTool);
				// Built-in list items are rebuilt from scratch, not patched. Each new item gets an
				// empty key, and Value is assigned only when the info carries one.
				listTool.ListToolItems.Clear();
				for (int i = 0; i < nonCommandListToolItemInfo.Count; i++)
				{
					ListToolItem listToolItem = listTool.ListToolItems.Add("", nonCommandListToolItemInfo[i].Caption, false);
					listToolItem.Appearance.Image = nonCommandListToolItemInfo[i].ImageName;
					listToolItem.Enabled = nonCommandListToolItemInfo[i].Enabled;
					if (nonCommandListToolItemInfo[i].Value != null)
					{
						listToolItem.Value = nonCommandListToolItemInfo[i].Value;
					}
				}
			}
			else if (currTool is StateButtonTool)
			{
				// The flag is raised only while Checked is assigned and cleared right after.
				doNotExecute_WorkAround_StateButtonToolBug = true;
				(currTool as StateButtonTool).Checked = nonCommandToolItemInfo.ToggleState;
				doNotExecute_WorkAround_StateButtonToolBug = false;
			}
			else if (IsCustomComboBoxTool(currTool))
			{
				RefreshCustomComboBoxTool(currTool as ComboBoxTool);
			}
		}

		/// <summary>
		/// A combo box counts as custom only when its Tag implements ICustomComboBoxTool.
		/// </summary>
		private bool IsCustomComboBoxTool(ToolBase tool)
		{
			return tool is ComboBoxTool && tool.SharedProps.Tag is ICustomComboBoxTool;
		}

		/// <summary>
		/// Asks the custom tool for its items and selected index for the active document. An
		/// exception is reported through a localized string with GetItems and the exception message
		/// filled in, and an empty list is returned. selectedIndex is preset to -1 so the out value
		/// is defined on that error path.
		/// </summary>
		private List<CustomComboBoxToolItem> GetCustomComboBoxToolItems(ICustomComboBoxTool customComboBoxTool, out int selectedIndex)
		{
			selectedIndex = -1;
			try
			{
				return customComboBoxTool.GetItems(ActiveDocument, out selectedIndex).ToList();
			}
			catch (Exception e)
			{
				string msg = RString("SEQEDIT_DIALOGS", "ERROR_CALLING_CUSTOM_TOOL_METHOD").Replace("%1", "GetItems").Replace("%2", e.Message);
				MiscUtil.DisplayErrorMessage(GetTSEngine(), "", msg);
				return new List<CustomComboBoxToolItem>();
			}
		}

		private bool CustomComboBoxToolNeedsUpdating(ComboBoxTool comboBoxTool)
		{
			var tool = comboBoxTool.SharedProps.Tag as ICustomComboBoxTool;
			List<CustomComboBoxToolItem> items = GetCustomComboBoxToolItems(tool, out int newSelectedIndex);
			// A different selected index or item count means an update is needed. Otherwise items
			// are compared pairwise by display text, data value (object.Equals, so two nulls
			// match) and icon name.
			if (comboBoxTool.SelectedIndex != newSelectedIndex || items.Count != comboBoxTool.ValueList.ValueListItems.Count)
			{
				return true;
			}
			for (int i = 0; i < items.Count; ++i)
			{
				CustomComboBoxToolItem toolItem = items[i];
				ValueListItem listToolItem = comboBoxTool.ValueList.ValueListItems[i];
				if (toolItem.DisplayText != listToolItem.DisplayText)
				{
					return true;
				}
				if(!object.Equals(toolItem.DataValue, listToolItem.DataValue))
				{
					return true;
				}
				if (toolItem.IconName != listToolItem.Appearance.Image as string)
				{
					return true;
				}
			}
			return false;
		}

		private void RefreshCustomComboBoxTool(ComboBoxTool comboBoxTool)
		{
			var tool = comboBoxTool.SharedProps.Tag as ICustomComboBoxTool;
			List<CustomComboBoxToolItem> items = GetCustomComboBoxToolItems(tool, out int newSelectedIndex);
			// mRefreshingCustomComboBoxTool marks the tool being repopulated while its items and
			// selection change; the finally block clears it even if filling throws.
			mRefreshingCustomComboBoxTool = tool;
			try
			{
				comboBoxTool.ValueList.ValueListItems.Clear();
				// Item images are always scaled, and the drop-down shows up to 20 items at once.
				comboBoxTool.ValueList.ScaleItemImage = Infragistics.Win.ScaleImage.Always;
				comboBoxTool.ValueList.MaxDropDownItems = 20;
				foreach (CustomComboBoxToolItem item in items)
				{
					ValueListItem listToolItem = new ValueListItem();
					listToolItem.DisplayText = item.DisplayText;
					listToolItem.DataValue = item.DataValue;
					// Items with a null or empty icon name get no image.
					if (!string.IsNullOrEmpty(item.IconName))
					{
						listToolItem.Appearance.Image = item.IconName;
					}
					comboBoxTool.ValueList.ValueListItems.Add(listToolItem);
				}
				// The selection is set only after all items are added, so the index from GetItems
				// points into the new list.
				comboBoxTool.SelectedIndex = newSelectedIndex;
			}
			finally
			{
				mRefreshingCustomComboBoxTool = null;
			}
		}

		private bool IsCustomListTool(ListTool tool)
		{
			return tool.SharedProps.Tag is ICustomListTool;
		}

		/// <summary>
		/// Same error handling as the combo box variant: the exception is shown and an empty list
		/// is returned.
		/// </summary>
		private List<CustomListToolItem> GetCustomListToolItems(ICustomListTool customListTool)
		{
			try
			{
				return customListTool.GetItems(ActiveDocument).ToList();
			}
			catch (Exception e)
			{
				string msg = RString("SEQEDIT_DIALOGS", "ERROR_CALLING_CUSTOM_TOOL_METHOD").Replace("%1", "GetItems").Replace("%2", e.Message);
				MiscUtil.DisplayErrorMessage(GetTSEngine(), "", msg);
				return new List<CustomListToolItem>();
			}
		}

		/// <summary>
		/// Compares the item count first, then at each position the enabled state, caption, value
		/// (object.Equals) and icon name. RefreshCustomListTool, called from
		/// UpdateNonCommandToolItem, is the matching step that applies the items.
		/// </summary>
		private bool CustomListToolNeedsUpdating(ListTool listTool)
		{
			var tool = listTool.SharedProps.Tag as ICustomListTool;
			List<CustomListToolItem> items = GetCustomListToolItems(tool);
			if(items.Count != listTool.ListToolItems.Count)
			{
				return true;
			}
			for(int i = 0; i < items.Count; ++i)
			{
				CustomListToolItem toolItem = items[i];
				ListToolItem listToolItem = listTool.ListToolItems[i];
				if(toolItem.Enabled != listToolItem.Enabled)
				{
					return true;
				}
				if (toolItem.Caption != listToolItem.Text)
				{
					return true;
				}
				if(!object.Equals(toolItem.Value, listToolItem.Value))
				{
					return true;
				}
				if (toolItem.IconName != listToolItem.Appearance.Image as string)
				{
					return true;
				}
			}
			return false;
		}
	}
}
