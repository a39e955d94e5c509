//---------------------------------------------------------------------
// Contains the definitions for the MainForm class
//---------------------------------------------------------------------

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.Utility;
using Infragistics.Win.UltraWinDock;
using System.Xml.Serialization;
using Infragistics.Win.UltraWinTabbedMdi;
using System.Runtime.InteropServices.ComTypes;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using Northwoods.Go;
using Northwoods.Go.Layout;
using SeqEdit.SequenceCallGraph;


namespace SeqEdit
{
	/// <summary>
	/// Implements the SeqEdit MainForm class.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form, ITSAppWithworkers, ITSApplication
	{
		/// <summary>
		/// Runs a command associated with a tool.
		/// </summary>
		private void toolbarsMgr_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			try
			{
				// While doNotExecute_WorkAround_StateButtonToolBug is true, the click does nothing
				// at all. That includes the step settings commit below.
				if (doNotExecute_WorkAround_StateButtonToolBug)
					return;

				// Pending edits in the step settings pane are committed before any command runs,
				// so commands such as save or diff see the latest values. If the commit reports
				// failure, the click is dropped and no command runs.
				bool				committed = StepSettingsControl.CommitValues();
				if (!committed)
					return;

				// The menu manager gets the first chance at the click. The key switch runs only
				// when the menu manager reports it did not handle the click and
				// NonCommandToolShouldBeEnabled accepts the tool key.
				if (mMenuManager.HandleToolClick(sender, e))
					return;
				else if (NonCommandToolShouldBeEnabled(e.Tool.Key))
				{
					string key = e.Tool.Key;
					// Each case is selected by the tool's string key. A key that matches no case
					// does nothing.
					switch (key)
					{
						case "LAUNCH_QUICKDROP":
							{
								// The active MDI child is cast directly, so this case expects a
								// sequence file document to be active. QuickDrop is launched only
								// if the document's file holder agrees to PrepareToEdit(false).
								SequenceFileDocument activeDocument = (SequenceFileDocument)this.ActiveMdiChild;
								if (!activeDocument.FileHolder.PrepareToEdit(false))
									break;
								var quickDropLauncher = new SeqEditQuickDrop.QuickDrop();
								quickDropLauncher.LaunchQuickDrop();
								break;
							}
						case "CREATE_SEQUENCE_PREVIEW":
							{
								SequenceFileDocument activeDocument = (SequenceFileDocument)this.ActiveMdiChild;
								// Both creation keys call the same routine on the active sequence
								// file document. They differ only in the last argument: true for
								// the preview variant here, false in the next case.
								RefactoringTools.SubsequenceFromStepsCreator.CreateSequenceFromSelectedSteps(activeDocument, GetTSEngine(), GetMainForm().ApplicationManager, true);
								break;
							}
						case "CREATE_SEQUENCE_WITHOUT_PREVIEW":
							{
								SequenceFileDocument activeDocument = (SequenceFileDocument)this.ActiveMdiChild;
								RefactoringTools.SubsequenceFromStepsCreator.CreateSequenceFromSelectedSteps(activeDocument, GetTSEngine(), GetMainForm().ApplicationManager, false);
								break;
							}
						case "FIND_RESULTS_GOTO_LOCATION":
							// Acts only when the focused control of the active form is a find
							// results pane. Otherwise the key is ignored.
							if (Form.ActiveForm != null && Form.ActiveForm.ActiveControl is FindResultsPaneCtrl)
							{
								var findResultsCtrl = Form.ActiveForm.ActiveControl as FindResultsPaneCtrl;
								findResultsCtrl.GotoLocationOfSelectedItem();
							}
							break;
						case "CALL_STACK_GOTO_SEQUENCE_FILE":
							mCallStackCtrl.OpenSequenceFileForSelectedItem();
							break;
						case "FILE_CLOSE":
							if (ActiveMdiChild != null)
								ActiveMdiChild.Close();
							break;
						case "FILE_OPEN":
							DoOpenFileTool();
							break;
						case "RUN_FIRST_EXE_ENTRYPT":
						{
							// Both run-entry-point keys fetch the command list for the execution
							// entry point set and execute one entry by position: index 0 here,
							// index 1 in the next case. A list that is too short runs nothing. For
							// example, with one entry point the second key does nothing.
							NationalInstruments.TestStand.Interop.UI.Commands commands = mMenuManager.GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");
							if (commands.Count > 0)
								commands[0].Execute(true);
							break;
						}
						case "RUN_SECOND_EXE_ENTRYPT":
						{
							NationalInstruments.TestStand.Interop.UI.Commands commands = mMenuManager.GetCommandsFromKey("CommandKind_ExecutionEntryPoints_Set");
							if (commands.Count > 1)
								commands[1].Execute(true);
							break;
						}
						case "VIEW_TYPES":
							// The types palette is moved to the types of the file behind the
							// active window. For a sequence file document that is its own file.
							// For a type palettes document it is the sequence file document its
							// file holder belongs to, if any. Any other active window is ignored.
							if (ActiveMdiChild is SequenceFileDocument)
							{
								var activeSeqFileDoc = ActiveMdiChild as SequenceFileDocument;
								this.mTypePalettes.GotoTypesForFile(activeSeqFileDoc.PropertyObjectFile.Id);
							}
							else if (ActiveMdiChild is TypePalettesDocument)
							{
								var activeTypePalsDoc = ActiveMdiChild as TypePalettesDocument;
								if (activeTypePalsDoc.FileHolder != null && activeTypePalsDoc.FileHolder.Document is SequenceFileDocument)
								{
									SequenceFileDocument seqDoc = (SequenceFileDocument)(activeTypePalsDoc.FileHolder.Document);
									mTypePalettes.GotoTypesForFile(seqDoc.PropertyObjectFile.Id);
								}
							}
							break;
						case "VIEW_STEPS_PANE":
							// Same routing as VIEW_TYPES: a type palettes document forwards to its
							// owning sequence file document. Here execution documents also have a
							// steps pane.
							if (ActiveMdiChild is SequenceFileDocument)
								(ActiveMdiChild as SequenceFileDocument).ShowStepsPane();
							else if (ActiveMdiChild is TypePalettesDocument)
							{
								var activeTypePalsDoc = ActiveMdiChild as TypePalettesDocument;
								if (activeTypePalsDoc.FileHolder != null && activeTypePalsDoc.FileHolder.Document is SequenceFileDocument)
								{
									SequenceFileDocument seqDoc = (SequenceFileDocument)(activeTypePalsDoc.FileHolder.Document);
									seqDoc.ShowStepsPane();
								}
							}
							else if (ActiveMdiChild is ExecutionDocument)
								(ActiveMdiChild as ExecutionDocument).ShowStepsPane();
							break;
						case "VIEW_SEQUENCES_PANE":
							// Unlike the steps and variables keys, this one has no execution
							// document branch.
							if (ActiveMdiChild is SequenceFileDocument)
								(ActiveMdiChild as SequenceFileDocument).ShowSequencesPane();
							else if (ActiveMdiChild is TypePalettesDocument)
							{
								var activeTypePalsDoc = ActiveMdiChild as TypePalettesDocument;
								if (activeTypePalsDoc.FileHolder != null && activeTypePalsDoc.FileHolder.Document is SequenceFileDocument)
								{
									SequenceFileDocument seqDoc = (SequenceFileDocument)(activeTypePalsDoc.FileHolder.Document);
									seqDoc.ShowSequencesPane();
								}
							}
							break;
						case "VIEW_REPORT_PANE":
							// The report pane is shown only for execution documents.
							if (ActiveMdiChild is ExecutionDocument)
								(ActiveMdiChild as ExecutionDocument).ShowReportPane(false, true);
							break;
						case "VIEW_VARIABLES_PANE":
							if (ActiveMdiChild is SequenceFileDocument)
								(ActiveMdiChild as SequenceFileDocument).ShowVariablesPane();
							else if (ActiveMdiChild is TypePalettesDocument)
							{
								var activeTypePalsDoc = ActiveMdiChild as TypePalettesDocument;
								if (activeTypePalsDoc.FileHolder != null && activeTypePalsDoc.FileHolder.Document is SequenceFileDocument)
								{
									SequenceFileDocument seqDoc = (SequenceFileDocument)(activeTypePalsDoc.FileHolder.Document);
									seqDoc.ShowVariablesPane();
								}
							}
							else if (ActiveMdiChild is ExecutionDocument)
								(ActiveMdiChild as ExecutionDocument).ShowVariablesPane();
							break;
						case "VIEW_GRAPH_PANE":
							// The graph, legend and overview pane keys act only when the active
							// child is a sequence call graph document.
							if (ActiveMdiChild is SequenceCallGraphDocument)
							{
								(ActiveMdiChild as SequenceCallGraphDocument).ShowGraphPane();
							}
							break;
						case "VIEW_LEGEND_PANE":
							if (ActiveMdiChild is SequenceCallGraphDocument)
							{
								(ActiveMdiChild as SequenceCallGraphDocument).ShowLegendPane();
							}
							break;
						case "VIEW_OVERVIEW_PANE":
							if (ActiveMdiChild is SequenceCallGraphDocument)
							{
								(ActiveMdiChild as SequenceCallGraphDocument).ShowOverviewPane();
							}
							break;
						case "FIRST_EDIT_PANEL_OR_SUBSTEP":
							// Prefers the first step type edit panel, showing the step settings
							// pane before moving to it. If there are no panels, the first edit
							// substep runs instead. With neither, nothing happens.
							if (StepSettingsControl.GetStepTypeTabs().Count > 0)
							{
								OnViewDockablePane(StepSettingsControl);
								StepSettingsControl.GotoStepTypeTab(0);
							}
							else if (StepSettingsControl.GetEditSubsteps().Count > 0)
							{
								StepSettingsControl.ExecuteEditSubstep(0);
							}
							break;
						case "EDIT_PANELS_AND_SUBSTEPS_LIST":
							{
								Infragistics.Win.UltraWinToolbars.ListTool	tool = e.Tool as Infragistics.Win.UltraWinToolbars.ListTool;
								// The selected list item is shifted by one, and the result indexes
								// panels first, then substeps. Example: 2 panels, 3 substeps, item
								// 2 selected gives index 3. That is not below 2, so
								// ExecuteEditSubstep(3 - 2 = 1) runs. An index past both ranges
								// does nothing.
								int	panelOrSubstepIdx = tool.SelectedItemIndex + 1;
								int	panelCount = StepSettingsControl.GetStepTypeTabs().Count;
								int	substepCount = StepSettingsControl.GetEditSubsteps().Count;
								if (panelOrSubstepIdx < panelCount)
								{
									OnViewDockablePane(StepSettingsControl);
									StepSettingsControl.GotoStepTypeTab(panelOrSubstepIdx);
								}
								else if (panelOrSubstepIdx - panelCount < substepCount)
								{
									StepSettingsControl.ExecuteEditSubstep(panelOrSubstepIdx - panelCount);
								}
								break;
							}
						case "SPECIFY_MODULE":
							// The step settings pane is shown before its module panel is selected.
							OnViewDockablePane(StepSettingsControl);
							StepSettingsControl.GotoModulePanel();
							break;
						case "VIEW_STEP_SETTINGS_PANE":
							// Each VIEW_*_PANE key in this run shows one docked pane through
							// OnViewDockablePane.
							OnViewDockablePane(StepSettingsControl);
							break;
						case "VIEW_CALLSTACK_PANE":
							OnViewDockablePane(mCallStackCtrl);
							break;
						case "VIEW_THREADS_PANE":
							OnViewDockablePane(mThreadListCtrl);
							break;
						case "VIEW_WATCH_PANE":
							OnViewDockablePane(mWatchViewCtrl);
							break;
						case "VIEW_WORKSPACE_PANE":
							OnViewDockablePane(workspacePaneCtrl);
							break;
						case "VIEW_STEP_INSERT_PANE":
							OnViewDockablePane(stepInsertPaneCtrl);
							break;
						case "VIEW_OUTPUT_PANE":
							OnViewDockablePane(outputPaneCtrl);
							break;
						case "VIEW_WINDOWLIST_PANE":
							OnViewDockablePane(windowListPaneCtrl);
							break;
						case "VIEW_FIND_RESULTS_1_PANE":
							OnViewDockablePane(mFindResultsPaneCtrl_1);
							break;
						case "VIEW_FIND_RESULTS_2_PANE":
							OnViewDockablePane(mFindResultsPaneCtrl_2);
							break;
						case "VIEW_ANALYZER_PANE":
							OnViewDockablePane(mAnalyzerPane);
							break;
						case "SEQEDIT_OPTIONS_DLG":
							{
								// The using block disposes the options dialog. Tabbed MDI mode is
								// sampled before the dialog opens so that a change from off to on
								// can be detected after OK.
								using (SeqEditOptionsDlg dlg = new SeqEditOptionsDlg(this.mLayoutManager, this.mConfigFile))
								{
									dlg.Font = this.Font;
									bool wasUseTabbedMdiMode = this.UseTabbedMDIMode;
									if (dlg.ShowDialog(this) == DialogResult.OK)
									{
										// Dock layouts for every document are loaded only when OK
										// turned tabbed MDI mode on. Every view is refreshed on
										// any OK.
										if (this.UseTabbedMDIMode && !wasUseTabbedMdiMode)
											DocumentBase.LoadDockLayoutsForAllDocs();
										this.RefreshAllViews(null, RefreshInfoFlags.All);
									}
								}
								break;
							}
						case "FIND":
							{
								// The search scope is the active document, or null when the active
								// child is not a DocumentBase (the as cast). On OK, the pane
								// chosen by GetFindResultsPaneCtrl is shown and searches, limited
								// to the view index the dialog returns.
								using (FindDlg dlg = new FindDlg(this.ActiveMdiChild as DocumentBase, this.mConfigFile))
								{
									dlg.Font = this.Font;
									if (dlg.ShowDialog(this) == DialogResult.OK)
									{
										FindResultsPaneCtrl findResultsPane = GetFindResultsPaneCtrl();
										OnViewDockablePane(findResultsPane);
										findResultsPane.StartSearchingForFind((DocumentBase)this.ActiveMdiChild, dlg.LimitToSpecificViewIdx);
									}
								}
								break;
							}
						case "FIND_IN_FILES":
							{
								// Same flow as FIND, but the pane searches the set of documents
								// the dialog stores in mSelectedDocToSearch.
								using (FindInFilesDlg dlg = new FindInFilesDlg(this.mConfigFile))
								{
									dlg.Font = this.Font;
									if (dlg.ShowDialog(this) == DialogResult.OK)
									{
										FindResultsPaneCtrl findResultsPane = GetFindResultsPaneCtrl();
										OnViewDockablePane(findResultsPane);
										findResultsPane.StartSearchingForFindInFiles(dlg.mSelectedDocToSearch);
									}
								}
								break;
							}
						case "FIND_NEXT":
						case "FIND_PREVIOUS":
							{
								// Both keys share this body. In-place edits are committed first.
								// The last active find results pane then moves to the next result
								// when the key is FIND_NEXT and to the previous one otherwise.
								// Without such a pane, nothing happens.
								CommitAnyInplaceEditing();
								FindResultsPaneCtrl findResultsPane = GetLastActiveFindResultsPaneCtrl();
								if (findResultsPane != null)
								{
									findResultsPane.GotoNextOrPrevious(e.Tool.Key == "FIND_NEXT", true);
								}
								break;
							}
						case "LOCK_UI_CONFIG":
							{
								// The lock state copies the state button's Checked value as it
								// stands after the click. The cast requires this tool to be a
								// StateButtonTool.
								UIConfigLocked = ((Infragistics.Win.UltraWinToolbars.StateButtonTool)e.Tool).Checked;
								break;
							}
						case "TESTSTAND_HELP":
							{
								// The help file path is built from the TestStand directory plus
								// Doc\Help\TSHelp.chm and shown through the engine.
								string helpPath = GetTSEngine().TestStandDirectory;
								helpPath += @"\Doc\Help";
								helpPath += @"\TSHelp.chm";
								GetTSEngine().DisplayHelpFile("", helpPath, "", "", "", "");
								break;
							}
						case "GUIDE_TO_DOCUMENTATION":
							{
								string helpPath = GetTSEngine().TestStandDirectory;
								helpPath += @"\Doc\Help";
								helpPath += @"\TSHelp.chm";
								// Uses the same help file path, but opens a specific topic through
								// TSHelpManager instead of the file's default page.
								NationalInstruments.TestStand.TSUtils.TSHelpManager.DisplayHelpTopic(Engine, null, helpPath, 9420/*GuideToDocumentation*/);
								break;
							}
						case "TESTSTAND_WEB_RESOURCES":
							// Process.Start with a URL string hands it to the shell, which opens
							// the default handler.
							Process.Start(TESTSTAND_WEB_RESOURCES_URL);
							break;
						case "HELP_TOPIC":
							OnHelpContextMenuItem_HelpTopic(null, null);
							break;
						case "TESTSTAND_DISCUSSION_FORUM":
							Process.Start(TESTSTAND_DISCUSSION_FORUM_URL);
							break;
						case "PATENTS":
							{
								// The text file under the TestStand Doc folder is opened with the
								// engine's external viewer.
								string text = GetTSEngine().TestStandDirectory;
								text += @"\Doc";
								text += @"\patents.txt";
								GetTSEngine().LaunchExternalViewer(text);
								break;
							}
						case "ABOUT_BOX":
							// The splash screen is built with true and shown modally. The using
							// block disposes it afterwards.
							using (SplashScreen dlg = new SplashScreen(true))
								dlg.ShowDialog(this);
							break;
						case "OPEN_WORKSPACE_FILE":
							{
								string	contextErrorMessage;
								// The error message returned by OpenWorkspaceFile is not used
								// here. The workspace pane is shown only when the open succeeds.
								if (workspacePaneCtrl.OpenWorkspaceFile(out contextErrorMessage))
								{
									OnViewDockablePane(workspacePaneCtrl);
								}
								break;
							}
						case "CLOSE_WORKSPACE_FILE":
							// If CloseCurrentWorkspace(false) succeeds, the dock pane that hosts
							// the workspace control is closed too.
							if (workspacePaneCtrl.CloseCurrentWorkspace(false))
							{
								dockManager.PaneFromControl(workspacePaneCtrl).Closed = true;
							}
							break;
						case "EXIT_APP":
							Close();
							break;
						case "SAVE_CURRENT":
							// Saving commits in-place edits and calls DoGCNow(false) first. The
							// workspace file is saved when the workspace pane is the active
							// control; otherwise the active document is saved, if it is a
							// DocumentBase.
							CommitAnyInplaceEditing();
							DoGCNow(false);
							if (ActiveControl == workspacePaneCtrl)
							{
								workspacePaneCtrl.FileHolder.Save();
							}
							else if (ActiveMdiChild is DocumentBase)
							{
								DocumentBase doc = ActiveMdiChild as DocumentBase;
								doc.Save();
							}
							break;
						case "SAVE_AS_CURRENT":
							DoGCNow(false);
							// Same target choice as SAVE_CURRENT: workspace pane first, then the
							// active document.
							if (ActiveControl == workspacePaneCtrl)
							{
								workspacePaneCtrl.FileHolder.SaveAs();
							}
							else if (ActiveMdiChild is DocumentBase)
							{
								DocumentBase doc = ActiveMdiChild as DocumentBase;
								doc.SaveAs();
							}
							break;
						case "WORKSPACE_MRU_LIST":
							{
								Infragistics.Win.UltraWinToolbars.ListTool tool = (Infragistics.Win.UltraWinToolbars.ListTool)e.Tool;
								string[] workspaceFileMRU_List = mConfigFile.GetWorkspaceFileMRUList();
								// The MRU list is read from the config file at click time, and the
								// selected index must fall inside it. An index of -1, meaning no
								// selection, is ignored. The workspace pane is shown only when
								// opening the chosen path succeeds.
								if (tool.SelectedItemIndex >= 0 && workspaceFileMRU_List.Length > tool.SelectedItemIndex)
								{
									string	mruWorkspaceFilePath = workspaceFileMRU_List[tool.SelectedItemIndex];
									if (workspacePaneCtrl.OpenWorkspaceFile(mruWorkspaceFilePath))
									{
										OnViewDockablePane(workspacePaneCtrl);
									}
								}
								break;
							}
						case "SAVE_ALL":
							// In-place edits are committed before every open file is saved.
							CommitAnyInplaceEditing();
							SaveAll();
							break;
						case "CASCADE_WINDOWS":
							// The second argument picks the arrangement: true cascades the MDI
							// windows, false tiles them.
							TileCascadeMDIWindows(null, true);
							break;
						case "TILE_WINDOWS":
							TileCascadeMDIWindows(null, false);
							break;
						case "CLOSE_ALL_WINDOWS":
							CloseAllWindows();
							break;
						case "EDIT_DELETE":
							// The edit keys reuse the standard context menu handlers, passing null
							// sender and arguments.
							OnStandardContextMenuItem_Delete(null, null);
							break;
						case "EDIT_COPY":
							OnStandardContextMenuItem_Copy(null, null);
							break;
						case "EDIT_PASTE":
							OnStandardContextMenuItem_Paste(null, null);
							break;
						case "EDIT_CUT":
							OnStandardContextMenuItem_Cut(null, null);
							break;
						case "EDIT_RENAME":
							{
								// Rename and select all go to the most deeply nested active
								// control that implements IEditSupport. If there is none, nothing
								// happens.
								IEditSupport	editCtrl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
								if (editCtrl != null)
									editCtrl.DoRename();
								break;
							}
						case "EDIT_SMART_RENAME":
							{
								// Smart rename applies only to a sequence file document, and only
								// while its variables view property panel has focus.
								if (this.ActiveMdiChild == null || !(this.ActiveMdiChild is SequenceFileDocument))
									break;
								SequenceFileDocument	activeSeqFileDoc = (SequenceFileDocument)this.ActiveMdiChild;
								SequenceFileDocument.SeqFileVariablesView varsView = activeSeqFileDoc.VariablesViewControl;
								if (varsView.WndPropertyPanel.Focused)
									varsView.DoSmartRename();
								break;
							}
						case "EDIT_SELECT_ALL":
							{
								IEditSupport	editCtrl = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
								if (editCtrl != null)
									editCtrl.DoSelectAll();
								break;
							}
						case "SHOW_GLOBALS":
							// Each of these windows is shown and then activated, which also brings
							// an already visible window to the front.
							mStationGlobals.Show();
							mStationGlobals.Activate();
							break;
						case "SHOW_USERS":
							mUserManager.Show();
							mUserManager.Activate();
							break;
						case "SHOW_PROFILER":
							OpenProfiler();
							break;
						case "SHOW_TYPES":
							mTypePalettes.Show();
							mTypePalettes.Activate();
							break;
						case "SHOW_ANALYZER":
							ShowAnalyzerDocument();
							break;
						case "NEW_WORKSPACE_FILE":
							// The workspace pane is shown only when a new workspace file was
							// created.
							if (workspacePaneCtrl.NewWorkspaceFile())
							{
								OnViewDockablePane(workspacePaneCtrl);
							}
							break;
						case "DIFF_SEQUENCE_FILE_WITH_DISK_VERSION":
							{
								var seqDoc = this.ActiveMdiChild as SequenceFileDocument;
								// FileDiffer.exe from the TestStand application directory gets two
								// quoted paths: the sequence file's saved path first, then the
								// temporary copy. The quotes keep paths with spaces as single
								// arguments.
								string sourceFilePath = seqDoc.CreateTempCopyOfFileForDiffing();
								string args = "\"" + seqDoc.SequenceFile.Path + "\" \"" + sourceFilePath + "\"";
								string diffPgmPath = this.Engine.GetTestStandPath(TestStandPaths.Application) + @"\FileDiffer.exe";
								Process.Start(diffPgmPath, args);
								break;
							}
						case "DIFF_SEQUENCE_FILE_WITH":
							{
								string	sourceFilePath = "";
								string outOpenFilePath = "";
								SequenceFileDocument	outOpenSeqFileDoc = null;
								SequenceFileDocument	seqDoc = this.ActiveMdiChild as SequenceFileDocument;

								// With more than one sequence file open, a dialog lets the user
								// pick an open document or a path. Otherwise only a path is asked
								// for, and outOpenSeqFileDoc stays null. An empty path ends the
								// command.
								if (GetMainForm().GetAllSeqFileDocs().Count > 1)
								{
									using (SelectSeqFileDlg dlg = new SelectSeqFileDlg(seqDoc))
									{
										dlg.Font = this.Font;
										if (dlg.ShowDialog(this) == DialogResult.OK)
										{
											outOpenFilePath = dlg.SelectedPath;
											outOpenSeqFileDoc = dlg.SelectedSeqFileDoc;
										}
									}
								}
								else
								{
									SelectSeqFileDlg.GetSequenceFilePath(out outOpenFilePath);
								}

								if (string.IsNullOrEmpty(outOpenFilePath))
									break;

								// Get the Source sequence file
								sourceFilePath = seqDoc.FileHolder.FileObject.Path;
								// If we have a second sequence file to diff then see if the Source sequence file is the same to create a temporary copy for the Source file
								bool sameFile = TSPath.PathCompare(sourceFilePath, outOpenFilePath) == 0;
								// When the chosen file is the active file itself, the source
								// becomes a temporary copy. The diff then compares the file on
								// disk with that copy.
								if (sameFile)
								{
									sourceFilePath = seqDoc.CreateTempCopyOfFileForDiffing();
								}
								else
								{
									FileHolderBase fileHolder = seqDoc.FileHolder as FileHolderBase;
									// An empty path means the source file has no location on disk,
									// so a temporary copy stands in. If it was modified, the user
									// is asked: Yes saves first, No diffs the disk version, Cancel
									// ends the whole diff.
									if (sourceFilePath.Length == 0)
									{
										sourceFilePath = seqDoc.CreateTempCopyOfFileForDiffing();
									}
									else if (fileHolder.IsModifiedByUser)
									{
										string msg = RString("SEQEDIT_DIALOGS", "PROMPT_TO_SAVE_BEFORE_DIFFING");
										msg = msg.Replace("%1", sourceFilePath);
										DialogResult result = MsgBox(msg, RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
										if (result == DialogResult.Yes)
											fileHolder.Save();
										else if (result == DialogResult.Cancel)
											break;
									}
									// The second document, when picked from the dialog, follows
									// the same empty-path and save-prompt rules as the source.
									if (outOpenSeqFileDoc != null)
									{
										FileHolderBase openFileHolder = outOpenSeqFileDoc.FileHolder as FileHolderBase;
										if (openFileHolder.FilePath.Length == 0)
										{
											outOpenFilePath = outOpenSeqFileDoc.CreateTempCopyOfFileForDiffing();
										}
										else if (openFileHolder.IsModifiedByUser)
										{
											string msg = RString("SEQEDIT_DIALOGS", "PROMPT_TO_SAVE_BEFORE_DIFFING");
											msg = msg.Replace("%1", openFileHolder.FilePath);
											DialogResult result = MsgBox(msg, RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
											if (result == DialogResult.Yes)
												openFileHolder.Save();
											else if (result == DialogResult.Cancel)
												break;
										}
									}
								}
								// The chosen file is passed first and the active document's file
								// second.
								string args = "\"" + outOpenFilePath + "\" \"" + sourceFilePath + "\"";
								string diffPgmPath = this.Engine.GetTestStandPath(TestStandPaths.Application) + @"\FileDiffer.exe";
								Process.Start(diffPgmPath, args);
								break;
							}
						case "SEQFILE_SEQLIST_SHOW_COMMENTS":
							// Flips the persisted sequence list setting. Each open sequence file
							// document is then told to update its sequence list.
							this.mLayoutManager.mPersistedSettings.mSequenceListLayout.mShowSequenceComments = !this.mLayoutManager.mPersistedSettings.mSequenceListLayout.mShowSequenceComments;
							foreach (var doc in MdiChildren)
								if (doc is SequenceFileDocument)
									(doc as SequenceFileDocument).UpdateForSequenceListSettingChange();
							break;
						case "FIND_RESULTS_SHOW_NAMES_FOR_INDICES":
							// Toggles index-name display on the focused find results pane, if one
							// is found.
							FindResultsPaneCtrl	frPaneCtrl = MiscUtil.GetDeepestActiveControlWithType<FindResultsPaneCtrl>();
							if (frPaneCtrl != null)
								frPaneCtrl.ShowNamesForIndices = !frPaneCtrl.ShowNamesForIndices;
							break;
						case "SEQFILE_SEQLIST_SHOW_REQUIREMENTS":
							this.mLayoutManager.mPersistedSettings.mSequenceListLayout.mShowSequenceRequirements = !this.mLayoutManager.mPersistedSettings.mSequenceListLayout.mShowSequenceRequirements;
							foreach (var doc in MdiChildren)
								if (doc is SequenceFileDocument)
									(doc as SequenceFileDocument).UpdateForSequenceListSettingChange();
							break;
						case "ADD_FILE_TO_WORKSPACE":
							{
								DocumentBase	doc = this.ActiveMdiChild as DocumentBase;
								// Adding needs an active document with a file object, an open
								// workspace, a non-empty file path and edit privilege on the
								// workspace file. Otherwise the key is ignored.
								if (doc == null || doc.PropertyObjectFile == null)
									break;
								string	addFilePath = doc.PropertyObjectFile.Path;
								if (workspacePaneCtrl.WorkspaceFile == null || addFilePath.Length == 0 || !workspacePaneCtrl.FileHolder.CurrentUserHasEditPrivilege)
									break;
								try
								{
									// When the dialog reports the file was added, the new
									// workspace object is found by path, its file is marked
									// modified and added to source control, and the views are
									// refreshed. COM errors are shown here without leaving the
									// method.
									if (workspacePaneCtrl.WorkspaceFile.DisplayAddFileToWorkspaceDialog(workspacePaneCtrl.GetActiveContainer(), addFilePath))
									{
										WorkspaceObject	wsObj = workspacePaneCtrl.WorkspaceFile.FindWorkspaceObject(addFilePath);
										workspacePaneCtrl.MarkAssociatedFileForWSObjectAsModified(wsObj);
										workspacePaneCtrl.AddNewFilesToSourceControl(new WorkspaceObject[]{wsObj});
										workspacePaneCtrl.RefreshViews(null, RefreshInfoFlags.All);
									}
								}
								catch (COMException ex)
								{
									DisplayException(ex);
								}
								break;
							}
						case "RESET_UI_CONFIG":
							{
								// The default button is No (Button2). The layout resets only after
								// an explicit Yes.
								DialogResult result = MsgBox(RString("SEQEDIT_DIALOGS", "RESET_UI_CONFIG_PROMPT"), RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
								if (result == DialogResult.Yes)
								{
									this.mLayoutManager.ResetToDefaultLayout();
								}
								break;
							}
						case "CUSTOMIZE_TOOLBAR_AND_MENUS":
							// Opens the toolbar manager's customize dialog.
							this.toolbarsMgr.Customize();
							break;
						case "NAV_BACK":
							{
								// NavigateHistory(true) steps back and NavigateHistory(false)
								// steps forward in the active document's history.
								if (!(this.ActiveMdiChild is DocumentBase))
									break;
								DocumentBase	doc = (DocumentBase)this.ActiveMdiChild;
								doc.NavigateHistory(true);
								break;
							}
						case "NAV_FORWARD":
							{
								if (!(this.ActiveMdiChild is DocumentBase))
									break;
								DocumentBase doc = (DocumentBase)this.ActiveMdiChild;
								doc.NavigateHistory(false);
								break;
							}
						case "NAV_BACK_LIST":
							{
								if (!(this.ActiveMdiChild is DocumentBase))
									break;
								Infragistics.Win.UltraWinToolbars.ListTool wrkSpcCfgListTool = (Infragistics.Win.UltraWinToolbars.ListTool)e.Tool;
								// The selected index is checked against the active document's back
								// list (true) before navigating to that position. Out-of-range or
								// negative indices are ignored.
								if (wrkSpcCfgListTool.SelectedItemIndex < 0 || this.GetCurrentDocNavList(true).Count <= wrkSpcCfgListTool.SelectedItemIndex)
									break;
								DocumentBase	doc = (DocumentBase)this.ActiveMdiChild;
								doc.NavigateHistoryToIndex(wrkSpcCfgListTool.SelectedItemIndex, true);
								break;
							}
						case "NAV_FORWARD_LIST":
							{
								if (!(this.ActiveMdiChild is DocumentBase))
									break;
								Infragistics.Win.UltraWinToolbars.ListTool wrkSpcCfgListTool = (Infragistics.Win.UltraWinToolbars.ListTool)e.Tool;
								// Same check as NAV_BACK_LIST, against the forward list (false).
								if (wrkSpcCfgListTool.SelectedItemIndex < 0 || this.GetCurrentDocNavList(false).Count <= wrkSpcCfgListTool.SelectedItemIndex)
									break;
								DocumentBase	doc = (DocumentBase)this.ActiveMdiChild;
								doc.NavigateHistoryToIndex(wrkSpcCfgListTool.SelectedItemIndex, false);
								break;
							}
						case "GET_LATEST_VERSION":
							// Each source control key passes one command to the workspace pane's
							// DoSCCItem.
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_GET_LATEST_VERSION);
							break;
						case "CHECK_OUT":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_CHECK_OUT);
							break;
						case "CHECK_IN":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_CHECK_IN);
							break;
						case "UNDO_CHECK_OUT":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_UNDO_CHECK_OUT);
							break;
						case "ADD_TO_SOURCE_CONTROL":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_ADD_TO_SOURCE_CONTROL);
							break;
						case "REMOVE_FROM_SOURCE_CONTROL":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_REMOVE_FROM_SOURCE_CONTROL);
							break;
						case "SC_SHOW_HISTORY":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_SHOW_HISTORY);
							break;
						case "SC_SHOW_DIFFERENCES":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_SHOW_DIFFERENCES);
							break;
						case "SCC_PROPERTIES":
							workspacePaneCtrl.DoSCCItem(SourceControlCommands.SC_PROPERTIES);
							break;
						case "SC_REFRESH_ALL":
							workspacePaneCtrl.RefreshAllStatuses();
							break;
						case "SCC_PROVIDER_OPTIONS":
							{
								// Provider options need an open workspace file with a root
								// workspace object. The root object is passed as the operation's
								// target.
								if (this.workspacePaneCtrl.WorkspaceFile == null)
									break;
								WorkspaceObject	wsObj = this.workspacePaneCtrl.WorkspaceFile.RootWorkspaceObject;
								if (wsObj == null)
									break;
								SourceControl.DoSCCOperation(GetMainForm(), SourceControlCommands.SC_PROVIDER_OPTIONS, 0, wsObj);
								break;
							}
						case "RUN_SCC":
							// Calls the workspace file's RunSourceControlProvider; no
							// open-workspace check is made first.
							workspacePaneCtrl.WorkspaceFile.RunSourceControlProvider();
							break;
						case "DISPLAY_HIERARCHY_VIEW":
							{
								if (!(this.ActiveMdiChild is SequenceFileDocument))
									break;
								SequenceFileDocument seqFileDoc = (SequenceFileDocument)this.ActiveMdiChild;
								seqFileDoc.DisplaySeqCallGraphForFile();
								break;
							}
						case "DISPLAY_HIERARCHY_FOR_SEQUENCE":
							{
								if (!(this.ActiveMdiChild is SequenceFileDocument))
									break;
								// isLeftView is true unless the document's focused control is
								// named mSequencesListContainer. The flag is passed to
								// DisplaySeqCallGraphForCurrentSelection.
								bool isLeftView = this.ActiveMdiChild.ActiveControl == null || this.ActiveMdiChild.ActiveControl.Name != "mSequencesListContainer";
								var seqFileDoc = (SequenceFileDocument)this.ActiveMdiChild;
								seqFileDoc.DisplaySeqCallGraphForCurrentSelection(isLeftView);
								break;
							}
						case "NEW_ANALYZER_PROJECT":
							// Every analyzer key delegates to mAnalyzerSupport. The
							// analyze-before-running key also passes its state button so its
							// checked state can be read.
							mAnalyzerSupport.NewProject();
							break;
						case "OPEN_ANALYZER_PROJECT":
							mAnalyzerSupport.OpenProject();
							break;
						case "ANALYZER_START_ANALYSIS":
							mAnalyzerSupport.StartAnalysis();
							break;
						case "ANALYZER_STOP_ANALYSIS":
							mAnalyzerSupport.StopAnalysis();
							break;
						case "ANALYZER_ANALYZE_BEFORE_RUNNING":
							mAnalyzerSupport.SetAnalyzeBeforeRunning((Infragistics.Win.UltraWinToolbars.StateButtonTool)e.Tool);
							break;
						case "ANALYZER_SETTINGS":
							mAnalyzerSupport.DisplayAnalyzeSettingsDialog();
							break;
						case "ANALYZER_RULE_EDITOR":
							mAnalyzerSupport.DisplayRuleEditorDialog();
							break;
						case "VIEW_ANALYZER_DOCUMENT_FILES_PANE":
							mAnalyzerSupport.ViewAnalyzerDocumentFilesPane();
							break;
						case "VIEW_ANALYZER_DOCUMENT_RULES_PANE":
							mAnalyzerSupport.ViewAnalyzerDocumentRulesPane();
							break;
						case "VIEW_ANALYZER_DOCUMENT_OPTIONS_PANE":
							mAnalyzerSupport.ViewAnalyzerDocumentOptionsPane();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from the commit or a command is shown to the user here instead of
				// leaving the toolbar event handler.
				DisplayException(ex);
			}
		}
	}
}
