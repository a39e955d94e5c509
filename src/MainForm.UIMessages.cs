using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinTabControl;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.SequenceAnalyzer.Interop;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSDotNetUIControls;

namespace SeqEdit
{
	public partial class MainForm : System.Windows.Forms.Form, ITSAppWithworkers, ITSApplication
	{
		public static DialogResult MsgBox(IWin32Window owner, String msgText)
		{
			// The caption is localized, so it is empty before the main form exists.
			string caption = MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION");

			return MessageBox.Show(owner, msgText, caption, MessageBoxButtons.OK, MessageBoxIcon.Information,
				MessageBoxDefaultButton.Button1);
		}

		public static DialogResult MsgBox(IWin32Window owner, String msgText, String caption, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, msgText, caption, MessageBoxButtons.OK, icon);
		}

		public static DialogResult MsgBox(IWin32Window owner, String msgText, String caption, MessageBoxButtons buttons,
			MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			return MessageBox.Show(owner, msgText, caption, buttons, icon, defButton);
		}

		public static Engine GetTSEngine()
		{
			Engine retVal = null;
			// This returns null until the main form is set, so the icon helpers then receive a
			// null engine.
			if (sMainForm != null)
			{
				retVal = sMainForm.Engine;
			}
			return retVal;
		}

		public static ConfigFile GetConfigFile()
		{
			ConfigFile retVal = null;
			if (sMainForm != null)
			{
				retVal = sMainForm.mConfigFile;
			}
			return retVal;
		}

		/// <summary>
		/// Gets the icon from the TS Icon file. This method relies on having an initialized Engine object.
		/// </summary>
		/// <param name="fileName">The icon file.</param>
		/// <param name="widthHeight">Requested dimensions of the returned icon.</param>
		/// <returns>The icon read from the file.</returns>
		public static Icon GetIconFromTSIconFile(string fileName, int widthHeight)
		{
			return NationalInstruments.TestStand.TSUtils.MiscUtil.GetIconFromTSIconFile(fileName, widthHeight, GetTSEngine());
		}

		public static Icon GetIconFromTSIconFile(string fileName)
		{
			return NationalInstruments.TestStand.TSUtils.MiscUtil.GetIconFromTSIconFile(fileName, GetTSEngine());
		}

		public static string RString(string category, string symbol, out bool found)
		{
			// This returns an empty string, with found false, when no main form exists yet.
			string retVal = "";
			found = false;
			if (sMainForm != null)
			{
				retVal = NationalInstruments.TestStand.TSUtils.MiscUtil.RString(sMainForm.Engine, category, symbol, out found);
			}
			return retVal;
		}
		public static string RString(string category, string symbol)
		{
			string retVal = "";
			if (sMainForm != null)
			{
				retVal = NationalInstruments.TestStand.TSUtils.MiscUtil.RString(sMainForm.Engine, category, symbol);
			}
			return retVal;
		}

		void TSAppMgr_UIMessageEvent(object sender, _ApplicationMgrEvents_UIMessageEventEvent e)
		{
			try
			{
				switch (e.uiMsg.Event)
				{
					case UIMessageCodes.UIMsg_RefreshWindows:
						// Cancelling the message here and skipping the refresh in the
						// after-message handler keeps refreshes off while the flag is set. Both
						// places test the same flag.
						if (IgnoreUIMsg_RefreshWindows)
						{
							e.cancel = true;
						}
						break;

					case UIMessageCodes.UIMsg_StartExecution:
						// We do this because the execution can generate new undo items that could have invalid locations.
						// We don't invalidate each execution's undo stack, only the application's undostack.  This
						// will cause a user to get the option ignore undoing such a step.
						StationGlobals.UndoStack.Clear();
						SequenceFileDocument sequenceFileDoc = this.ActiveMdiChild as SequenceFileDocument;
						if (sequenceFileDoc != null)
						{
							// Only remove undo items for something other than StationGlobals when
							// the active document is not the station globals file itself
							if (sequenceFileDoc.PropertyObjectFile.Id != GetTSEngine().GlobalsFile.Id)
							{
								sequenceFileDoc.RemoveUndoItemsThatEditStationGlobals();
							}
						}

						SweepTestVectorTableManager.HandleExecutionBreakAndResume(e.uiMsg.Execution);
						break;

					case UIMessageCodes.UIMsg_ResumeFromBreak:
						SweepTestVectorTableManager.HandleExecutionBreakAndResume(e.uiMsg.Execution);
						break;

					case UIMessageCodes.UIMsg_OutputMessages:
						outputPaneCtrl.GetEngineMessages(e);
						break;

					case UIMessageCodes.UIMsg_BreakOnRunTimeError:
						// This suppresses application activation only while this break is being
						// handled. The matching after-message case sets the flag back to true, so
						// the two handlers must stay paired.
						if (string.Equals(e.uiMsg.StringData, "DO_NOT_ACTIVATE"))
							mActivateApplicationEnabled = false;

						SweepTestVectorTableManager.HandleExecutionBreakAndResume(e.uiMsg.Execution);
						break;

					case UIMessageCodes.UIMsg_BreakOnUserRequest:
					case UIMessageCodes.UIMsg_BreakOnBreakpoint:
					case UIMessageCodes.UIMsg_EndExecution:
						SweepTestVectorTableManager.HandleExecutionBreakAndResume(e.uiMsg.Execution);
						break;

					case UIMessageCodes.UIMsg_InvokeUIForSweepExecution:
						SweepTestVectorTableManager.HandleInvokeUIForSweepExecutionMessage(e.uiMsg.StringData, e.uiMsg.NumericData, (SequenceContext)e.uiMsg.ActiveXData);
						break;

					case UIMessageCodes.UIMsg_SweepExecutionIterationStarting:
					case UIMessageCodes.UIMsg_SweepExecutionIterationComplete:
						SweepTestVectorTableManager.HandleSweepIterationMessage(e.uiMsg.StringData);
						break;
				}
			}
			catch (System.Exception exc)
			{
				DisplayException(exc);
			}
		}

		public void DeleteExecutionOutputMessages()
		{
			if (outputPaneCtrl.DeleteOnStartingExecution == true)
			{
				outputPaneCtrl.DeleteExecutionOutputMessages(this.mApplicationManager.Executions);
			}
		}

		/// <summary>
		/// A null reference array makes every form applicable. Otherwise the form's execution or
		/// file must appear in the array, compared by object reference.
		/// </summary>
		static bool IsTileCascadeApplicable(PropertyObject refArrayObj, Form mdiChildForm)
		{
			bool retVal = false;
			if (refArrayObj != null)
			{
				int numElements = refArrayObj.GetNumElements();
				int i;
				object fileOrExec = null;
				if (mdiChildForm is ExecutionDocument)
				{
					fileOrExec = (mdiChildForm as ExecutionDocument).mExecutionViewManager.Execution;
				}
				else if (mdiChildForm is DocumentBase)
				{
					fileOrExec = (mdiChildForm as DocumentBase).PropertyObjectFile;
				}
				if (fileOrExec != null)
				{
					for (i = 0; i < numElements; i++)
					{
						object obj = refArrayObj.GetValInterfaceByOffset(i, 0);
						if (fileOrExec == obj)
						{
							retVal = true;
							break;
						}
					}
				}
			}
			else
				retVal = true;

			return retVal;
		}

		List<Form> GetTileCascadeApplicableForms(PropertyObject refArrayObj)
		{
			List<Form> retVal = new List<Form>();
			foreach (Form childForm in this.MdiChildren)
			{
				if (childForm.Visible && childForm.WindowState == FormWindowState.Normal && MainForm.IsTileCascadeApplicable(refArrayObj, childForm))
					retVal.Add(childForm);
			}
			return retVal;
		}

		void EqualizeTabGroupsSize(MdiTabGroupsCollection groups)
		{
			if (groups.Count > 1)
			{
				int size = 0;	// total size of all
				int eqSize = 0;	// requested size per group
				foreach (MdiTabGroup group in groups)
				{
					size += group.ClientExtent;
				}
				// Integer division drops the remainder, for example an extent of 1000 over 3
				// groups gives 333 each. A zero or negative total sets every group to 0.
				if (size > 0)
					eqSize = size / groups.Count;
				else
					eqSize = 0;
				foreach (MdiTabGroup group in groups)
				{
					group.ClientExtent = eqSize;
				}
				// recursive
				foreach (MdiTabGroup group in groups)
				{
					if (group.HasTabGroups)
						this.EqualizeTabGroupsSize(group.TabGroups);
				}
			}
		}

		void TileTabbedWindows(List<Form> forms)
		{
			int count = forms.Count;
			// Each row holds ceil(sqrt(count)) tabs, for example 5 forms give 3 per row, so rows
			// of 3 and 2. The row count follows from how many new groups get created.
			double sqrt = System.Math.Sqrt(count);
			int vertCnt = (int)System.Math.Ceiling(sqrt);
			// horizCnt is not needed, because new groups are added dynamicly

			// forms not in this.mdiManager.TileCascadeControl are sent to
			// first group and kept in the Windows ToolStrip
			List<Form> remainingForms = GetTileCascadeApplicableForms(null);
			try
			{
				mTabbedMdiManager.BeginUpdate();
				MdiTab activeTab;
				// try to use the active tab, but if it is not in the selction use the first tab
				if (forms.Contains(mTabbedMdiManager.ActiveTab.Form))
					activeTab = mTabbedMdiManager.ActiveTab;
				else
					activeTab = mTabbedMdiManager.TabFromForm(forms[0]); // should not return null, since this should be a list of forms in this.mdiManager.TileCascadeControl
				MdiTabGroup g1 = activeTab.TabGroup; // this should not change ever, because tabs are moved to new groups
				// 1) move all detaching tabs to the first group, its windowsToolStrip is used
				foreach (Form detachingForm in remainingForms)
				{
					MdiTab t = mTabbedMdiManager.TabFromForm(detachingForm); // should not return null, since this should be a list of forms in this.mdiManager.TileCascadeControl
					t.MoveToGroup(g1);
				}
				// 2) move all applicable tabs to a non existing group two each tab -> each group will be populated with one tab
				// grouping order (as far as possible [because of count] in requested order)
				// 1 2 3
				// 4 5 6
				// 7 8 9
				mTabbedMdiManager.Orientation = Orientation.Horizontal;
				MdiTabGroup gy = g1;
				for (int i = 0; i < count; i++)
				{
					Form f = forms[i];
					MdiTab t = mTabbedMdiManager.TabFromForm(f); // should not return null, since this should be a list of forms in this.mdiManager.TileCascadeControl
					// Removing a form here leaves only the non-tiled forms, which are returned to
					// the active tab's group after tiling.
					if (remainingForms.Contains(f))
						remainingForms.Remove(f); // remember that tab is removed from windows menu so that it can be processed later
					// Every vertCnt-th tab starts a new horizontal row. The others are placed
					// after the previous tab in the same row.
					if ((i % vertCnt) == 0)
						gy = t.MoveToNewGroup();
					else
						gy = t.MoveToNewGroup(gy, RelativePosition.After, Orientation.Vertical);
				}
				// add remaining windows to first visible group
				g1 = activeTab.TabGroup;
				foreach (Form f in remainingForms)
				{
					MdiTab t = mTabbedMdiManager.TabFromForm(f);
					t.MoveToGroup(g1);
				}
				// Activation comes after all moves so that the tab ends up selected with its event
				// raised.
				activeTab.Activate(); // fire event, because MdiTab.Activate does not do that if a new tab is added after activation
				//3) Resize the groups, so that each group occuppies approximatly the same client area
				EqualizeTabGroupsSize(mTabbedMdiManager.TabGroups);
			}
			finally
			{
				mTabbedMdiManager.EndUpdate();
			}
		}

		void CascadeTabbedWindows(List<Form> forms)
		{
			int count = forms.Count;
			// When no new group can be created, cascading does nothing.
			if (this.mTabbedMdiManager.CanCreateNewGroup)
			{
				MdiTab t;
				MdiTabGroup g1 = null;
				this.mTabbedMdiManager.BeginUpdate();
				for (int i = 0; i < count; i++)
				{
					// All the given tabs are gathered into one newly created group.
					t = this.mTabbedMdiManager.TabFromForm((Form)forms[i]);                    
					if (i == 0)
						g1 = t.MoveToNewGroup(); // create a new group
					else
						t.MoveToGroup(g1);       // move all tabs to the same group as the first one
				}
				EqualizeTabGroupsSize(mTabbedMdiManager.TabGroups);
				this.mTabbedMdiManager.EndUpdate();
			}
		}

		void CascadeMDIWindows(ICollection forms, Rectangle clientRect)
		{
			ArrayList sortedWindows = new ArrayList(forms);

			Point nextLocation = new Point(0, 0);
			// The size caps leave room for seven 33-pixel offsets. For example, a client height of
			// 800 caps a form at 800 - 231 = 569, and never below 200 (300 for width).
			int windowCount = 7;

			// Make sure active form is moved to the bottom of the window list
			// so that it stays the topmost one after TileCascade operation.
			if (ActiveMdiChild != null && sortedWindows.Contains(ActiveMdiChild))
			{
				sortedWindows.RemoveAt(sortedWindows.IndexOf(ActiveMdiChild));
				sortedWindows.Add(ActiveMdiChild);
			}

			IEnumerator formEnumerator = sortedWindows.GetEnumerator();
			while (formEnumerator.MoveNext())
			{
				Form form = (Form)formEnumerator.Current;

				// Size the form.
				form.Height = Math.Min(form.Height, Math.Max(clientRect.Height - (windowCount * CascadingWindowLocationOffsetY), 200));
				form.Width = Math.Min(form.Width, Math.Max(clientRect.Width - (windowCount * CascadingWindowLocationOffsetX), 300));

				// Determine the new location.
				Rectangle formRect = form.Bounds;
				formRect.Location = nextLocation;

				// Cascade the form.
				if (clientRect.Contains(formRect))
				{
					nextLocation.Offset(CascadingWindowLocationOffsetX, CascadingWindowLocationOffsetY);
				}
				else
				{
					// Start from the top.
					nextLocation.Y = 0;
					nextLocation.X = 0;
					formRect.Location = nextLocation;
				}

				form.Location = formRect.Location;
				form.BringToFront();
			} // while (formEnumerator.MoveNext())
		} // CascadeMDIWindows

		void TileCascadeMDIWindows(PropertyObject uiMsgData, bool cascade)
		{
			PropertyObject refArrayObj = null;
			bool isObject;
			bool isArray;
			string typeString;
			if (uiMsgData != null)
			{
				uiMsgData.GetType("", 0, out isObject, out isArray, out typeString);
				if (isArray)
				{
					int numDim;
					string lowerBounds, upperBounds;
					PropertyValueTypes valType;
					uiMsgData.GetDimensions("", 0, out lowerBounds, out upperBounds, out numDim, out valType);
					// Only an array of references restricts the forms. Any other data leaves
					// refArrayObj null, so all eligible forms are arranged.
					if (valType == PropertyValueTypes.PropValType_Reference)
						refArrayObj = uiMsgData;
				}
			}
			List<Form> forms = GetTileCascadeApplicableForms(refArrayObj);
			try
			{
				// The wait cursor is restored in finally even if arranging throws.
				this.Cursor = Cursors.WaitCursor;
				if (forms.Count > 0)
				{
					if (cascade)
					{
						if (this.mTabbedMdiManager.Enabled)
							CascadeTabbedWindows(forms);
						else
							CascadeMDIWindows(forms, this.mMdiClient.ClientRectangle);
					}
					else
					{
						if (this.mTabbedMdiManager.Enabled)
							TileTabbedWindows(forms);
						else
						{
							NationalInstruments.TestStand.Utility.Tiler tiler = new NationalInstruments.TestStand.Utility.Tiler();
							tiler.TileWindows(forms, this.mMdiClient.ClientRectangle);
						}
					}
				}
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		void TSAppMgr_AfterUIMessageEvent(object sender, _ApplicationMgrEvents_AfterUIMessageEventEvent e)
		{
			try
			{
				switch (e.uiMsg.Event)
				{
					case UIMessageCodes.UIMsg_DisplayReport:
						ExecutionDocument reportExecDoc = FindExecutionForm(e.uiMsg.Execution);
						if (reportExecDoc != null)
							reportExecDoc.ShowReportPane(true, false);
						break;

					case UIMessageCodes.UIMsg_CascadeWindows:
						this.TileCascadeMDIWindows((e.uiMsg.ActiveXData as PropertyObject), true);
						break;

					case UIMessageCodes.UIMsg_TileWindows:
						this.TileCascadeMDIWindows((e.uiMsg.ActiveXData as PropertyObject), false);
						break;

					case UIMessageCodes.UIMsg_StartFileExecution:
					case UIMessageCodes.UIMsg_EndFileExecution:
						RefreshViewsWithThisFile(e.uiMsg.ActiveXData as PropertyObjectFile, null, RefreshInfoFlags.UpdateFileText);
						break;

					case UIMessageCodes.UIMsg_ModelState_Initializing:
					case UIMessageCodes.UIMsg_ModelState_Waiting:
					case UIMessageCodes.UIMsg_ModelState_Identified:
					case UIMessageCodes.UIMsg_ModelState_BeginTesting:
					case UIMessageCodes.UIMsg_ModelState_TestingComplete:
					case UIMessageCodes.UIMsg_ModelState_PostProcessingComplete:
					case UIMessageCodes.UIMsg_ModelState_EnteringCleanup:
					case UIMessageCodes.UIMsg_ModelState_BatchIdentified:
						ExecutionDocument execDoc = FindExecutionForm(e.uiMsg.Execution);
						if (execDoc != null)
							execDoc.UpdateCaption();
						break;

					case UIMessageCodes.UIMsg_StartExecution:
						CheckForAppModeChange();
						ExecutionDocument execFileEditWnd1 = FindExecutionForm(e.uiMsg.Execution);
						if (execFileEditWnd1 != null)
							execFileEditWnd1.OnStartExecution();
						break;

					case UIMessageCodes.UIMsg_BreakOnUserRequest:
					case UIMessageCodes.UIMsg_BreakOnRunTimeError:
					case UIMessageCodes.UIMsg_BreakOnBreakpoint:
						CheckForAppModeChange();
						e.uiMsg.Execution.GetStates(out ExecutionRunStates runState, out _);
						// The execution document only gets its break handling when the execution
						// is actually paused.
						if (runState == ExecutionRunStates.ExecRunState_Paused)
						{
							ExecutionDocument execFileEditWnd = FindExecutionForm(e.uiMsg.Execution);
							if (execFileEditWnd != null)
								execFileEditWnd.OnBreakExecution(e.uiMsg.StringData);
						}

						// This restores the activation suppressed in the pre-message handler for
						// the same "DO_NOT_ACTIVATE" break.
						if (string.Equals(e.uiMsg.StringData, "DO_NOT_ACTIVATE"))
							mActivateApplicationEnabled = true;
						break;

					case UIMessageCodes.UIMsg_ResumeFromBreak:
						CheckForAppModeChange();
						break;

					case UIMessageCodes.UIMsg_TerminatingExecution:
						CheckForAppModeChange();
						break;

					case UIMessageCodes.UIMsg_TerminationCancelled:
						CheckForAppModeChange();
						break;
					case UIMessageCodes.UIMsg_StartInteractiveExecution:
						CheckForAppModeChange();
						break;

					case UIMessageCodes.UIMsg_AbortingExecution:
						CheckForAppModeChange();
						break;

					case UIMessageCodes.UIMsg_KillingExecutionThreads:
						CheckForAppModeChange();
						break;

					case UIMessageCodes.UIMsg_EndExecution:
						{
							CheckForAppModeChange();
							ExecutionDocument execFileEditWnd = FindExecutionForm(e.uiMsg.Execution);
							if (execFileEditWnd != null)
								execFileEditWnd.OnEndExecution();

						    // All views are refreshed only in these modes, which
						    // CheckForAppModeChange has just updated.
						    if (ApplicationMode == AppModes.Edit || ApplicationMode == AppModes.Break)
						        RefreshAllViews(null, 0);
							break;
						}

					case UIMessageCodes.UIMsg_RefreshWindows:
						if (!IgnoreUIMsg_RefreshWindows)
							RefreshWindowForTSObject((object)e.uiMsg.ActiveXData, RefreshInfoFlags.SelectInTypesPalette | RefreshInfoFlags.UpdateFileText);
						break;

					case UIMessageCodes.UIMsg_ChildUpdated:
						if (mAppState == AppState.Normal)
						{
							mTypePalettes.UpdateForTypePaletteFilesChanged();
						}
						break;

					case UIMessageCodes.UIMsg_UndoItemEnqueued:
						IUndoItem undoObj = (IUndoItem)e.uiMsg.ActiveXData;
						// Only edits to non-sequence files are pushed here. Sequence file
						// documents are not looked up.
						UndoStack undoStack = GetUndoStackForNonSeqFile(undoObj.EditedFile);
						if (undoStack != null)
						{
							undoStack.Push(undoObj);
						}

						SequenceFileDocument sequenceFileDoc = this.ActiveMdiChild as SequenceFileDocument;
						// StationGlobals edits made from the variables view are also mirrored onto
						// the active sequence file's undo stack, which creates a proxy item where
						// needed.
						if (sequenceFileDoc != null && undoObj.EditedFile == GetTSEngine().GlobalsFile)
						{
							// Check whether any part of the post-edit locations is for the variables view UI
							// to determine whether this undo item came from StationGlobals. This is because we
							// don't want to change the selection in the sequence editor when we edit other parts
							// of station globals (e.g. the UI host panes), such as we are editing from within SeqEdit.
							object userData = undoObj.PostEditLocations.UserData;
							bool userDataIsFromVariablesViewCtrl = userData is VariablesViewLocationDetails || userData is VariablesViewLocationsDetails;
							if (userDataIsFromVariablesViewCtrl)
								ProxyUndoItem.AddToStackCreatingProxyIfNecessary(sequenceFileDoc.UndoStack, undoObj);
						}

						break;

					case (UIMessageCodes)UIMessageCodesEx.kMessageUpdateOpenSequenceFilesWithoutChangingUndoRedoItem:
						{
							// The analyzer pane's edit: its undo item takes the place of the plain one on the file's
							// undo stack, so that undoing it refreshes the views, and the open files are refreshed.
							IUndoItem wrappingUndoItem = (IUndoItem)e.uiMsg.ActiveXData;
							SequenceFileDocument editedFileDoc = FindSequenceFileForm(wrappingUndoItem.EditedFile as SequenceFile);
							UndoStack editedFileUndoStack = (editedFileDoc != null) ? editedFileDoc.UndoStack : null;
							if (editedFileUndoStack != null && editedFileUndoStack.UndoItems.TopItem != null && editedFileUndoStack.UndoItems.TopItem.EditedFile == wrappingUndoItem.EditedFile)
							{
								editedFileUndoStack.UndoItems.Remove(editedFileUndoStack.UndoItems.Count - 1);
								editedFileUndoStack.Push(wrappingUndoItem);
							}
							RefreshAllViews(null, RefreshInfoFlags.kRefreshDocumentUI);
							break;
						}

					case UIMessageCodes.UIMsg_GotoLocation:
						this.DoGotoLocation((Locations)e.uiMsg.ActiveXData);
						break;

					case UIMessageCodes.UIMsg_OpenWindows:
						string filePath = e.uiMsg.StringData;
						// The checks run in order: users file, station globals, analyzer project,
						// types file. Only when none matches are windows opened from the ActiveX
						// data.
						if (TSPath.PathCompare(filePath, UserManager.UsersFile.AsPropertyObjectFile().Path) == 0)
							UserManager.Show();
						else if (TSPath.PathCompare(filePath, StationGlobals.StationGlobalsFile.Path) == 0)
							StationGlobals.Show();
						else if (TSPath.HasExtension(filePath, "tsaproj"))
							mAnalyzerSupport.OpenProject(filePath);
						else if (!TypePalettes.GotoTypesFile(filePath))
							OpenNonSeqFileWindowsForTSObject((object)e.uiMsg.ActiveXData);
						break;
				} // switch (e.uiMsg.Event)
			}
			catch (System.Exception exc)
			{
				DisplayException(exc);
			} // try-catch
		}

		public void DoGotoLocation(Locations locations)
		{
			if (locations.Count > 0)
			{
				// Only the first location decides which document or pane handles the whole set.
				NationalInstruments.TestStand.Interop.API.Location l = locations[0];
				if (l.Kind == LocationKinds.File_Location_Kind)
				{
					DocumentBase subDoc;
					// Always select in the Sequence Editor if it exists.
					if (ActiveMdiChild is SequenceFileDocument && l.FileId == GetTSEngine().GlobalsFile.Id)
					{
						subDoc = ActiveMdiChild as DocumentBase;
					}
					else
					{
						// Then select through the usual way of looking for ID or path
						subDoc = GetDocByFileId(l.FileId, false);
						if (subDoc == null)
							subDoc = GetDocByFilePath(l.FilePath, false);
					}

					if (subDoc != null)
					{
						subDoc.GotoLocation(locations);
						return;
					}
					else if (TSPath.HasExtension(l.FilePath, "tsw"))
					{
						if (workspacePaneCtrl.GotoLocation(locations))
						{
							OnViewDockablePane(workspacePaneCtrl);
						}
					}
					else
					{
						stepInsertPaneCtrl.GotoLocation(locations);
						return;
					}
				}
				else if (l.Kind == LocationKinds.ExecutionId_Location_Kind)
				{
					ExecutionDocument execDoc = FindExecutionForm(l.ExecutionId);
					if (execDoc != null)
					{
						execDoc.GotoLocation(locations);
						return;
					}
				}
				else if (l.Kind == LocationKinds.TypeLibrary_Location_Kind)
				{
					mTypePalettes.GotoLocation(locations);
				    return;
				}
				else if (l.Kind == LocationKinds.IOConfiguration_Location_Kind)
				{
					stepInsertPaneCtrl.mStepInsertCtrl.SetFocusOnIOConfiguration(l.IOConfigurationName);
					// This is marked found directly because setting focus returns no result.
					locations.LocationFound = true;
				}
			}
		}

		void RefreshWindowForTSObject(Object tsObject, RefreshInfoFlags flags)
		{
			// A null object refreshes every view.
			if (tsObject == null)
			{
				RefreshAllViews(null, flags);
				return;
			}

			SequenceContext sequenceContext = tsObject as SequenceContext;
			Execution execution = tsObject as Execution;
			// A sequence context is refreshed through the document of its execution.
			if (execution == null && sequenceContext != null)
				execution = sequenceContext.Execution;

			PropertyObjectFile pof = tsObject as PropertyObjectFile;
			if (pof != null)
			{
				RefreshViewsWithThisFile(pof, null, flags);
				// Changes to the globals file also refresh sequence file and execution documents,
				// since they display station globals.
				if (pof.Id == Engine.GlobalsFile.Id)
				{
					RefreshViews(DocTypes.SeqFileDoc | DocTypes.ExecutionDoc, null, RefreshInfoFlags.UpdateExecutionStop | RefreshInfoFlags.UpdateFileText);
				}
				return;
			}

			if (execution != null)
			{
				ExecutionDocument execFileEditWnd = FindExecutionForm(execution);
				if (execFileEditWnd != null)
					execFileEditWnd.RefreshViews(null, flags);
				return;
			}

			PropertyObject refArray = tsObject as PropertyObject;
			if (refArray != null)
			{
				bool isObject = false;
				bool isArray = false;
				String typeString;
				PropertyValueTypes valType = refArray.GetType("", 0, out isObject, out isArray, out typeString);
				if (isArray)
				{
					int numDim;
					String lowerBounds, upperBounds;
					refArray.GetDimensions("", 0, out lowerBounds, out upperBounds, out numDim, out valType);
					if (valType == PropertyValueTypes.PropValType_Reference)
					{
						for (int i = 0; i < numDim; i++)
						{
							RefreshWindowForTSObject(refArray.GetValInterfaceByOffset(i, 0), flags);
						}
						return;
					}
				}
				else if (valType == PropertyValueTypes.PropValType_Reference)
				{
					RefreshWindowForTSObject(refArray.GetValInterface("", 0), flags);
				}
			}
		}

		void OpenNonSeqFileWindowsForTSObject(Object tsObject)
		{
			PropertyObjectFile pof = tsObject as PropertyObjectFile;
			if (pof != null)
			{
				// Users and station globals files open their own windows. Any other file is looked
				// for in the types palette.
				if (pof.Id == UserManager.UsersFile.AsPropertyObjectFile().Id)
					UserManager.Show();
				else if (pof.Id == StationGlobals.StationGlobalsFile.Id)
					StationGlobals.Show();
				else
					TypePalettes.GotoTypesFile(pof.Id);
				return;
			}

			PropertyObject refArray = tsObject as PropertyObject;
			if (refArray != null)
			{
				bool isObject = false;
				bool isArray = false;
				String typeString;
				PropertyValueTypes valType = refArray.GetType("", 0, out isObject, out isArray, out typeString);
				if (isArray)
				{
					int numDim;
					String lowerBounds, upperBounds;
					refArray.GetDimensions("", 0, out lowerBounds, out upperBounds, out numDim, out valType);
					if (valType == PropertyValueTypes.PropValType_Reference)
					{
						for (int i = 0; i < numDim; i++)
						{
							OpenNonSeqFileWindowsForTSObject(refArray.GetValInterfaceByOffset(i, 0));
						}
						return;
					}
				}
				else if (valType == PropertyValueTypes.PropValType_Reference)
				{
					OpenNonSeqFileWindowsForTSObject(refArray.GetValInterface("", 0));
				}
			}
		}

		UndoStack GetUndoStackForFile(PropertyObjectFile file)
		{
			// This searches sequence file documents first, then non-sequence file documents, and
			// returns null when neither is found.
			DocumentBase doc = GetDocByFileId(file.Id, false);
			if (doc != null) return doc.UndoStack;

			return null;
		}

		UndoStack GetUndoStackForNonSeqFile(PropertyObjectFile file)
		{
			DocumentBase doc = GetNonSeqFileDocByFileId(file.Id, false);
			if (doc != null) return doc.UndoStack;

			return null;
		}

		/// <summary>Locates the document corresponding to a TestStand file. The file can be a SeqFile, Workspace,
		/// SteTypes, or SteUsers file. Only SeqFiles are guaranteed to be in the MDI child form's short list.</summary>
		/// <param name="fileId">The ID of the file to find.</param>
		/// <param name="selectFileInTypesPalette">Whether to also select the file in the palette if it's a SteTypes file.</param>
		/// <returns>The document of the correct type, or NULL if not found.</returns>
		public DocumentBase GetDocByFileId(int fileId, bool selectFileInTypesPalette)
		{
			// SeqFiles are usually opened, so look for SeqFiles first.
			SequenceFileDocument retVal;
			retVal = FindSequenceFileForm(fileId);
			if (retVal != null) return retVal;

			// Can't find in the MDI children. Look for non-sequence files.
			return GetNonSeqFileDocByFileId(fileId, selectFileInTypesPalette);
		}

		/// <summary>Locates the document corresponding to a TestStand file. The file can be a SeqFile, Workspace,
		/// SteTypes, or SteUsers file. Only SeqFiles are guaranteed to be in the MDI child form's short list.</summary>
		/// <param name="path">The path of the file to find.</param>
		/// <param name="selectFileInTypesPalette">Whether to also select the file in the palette if it's a SteTypes file.</param>
		/// <returns>The document of the correct type, or NULL if not found.</returns>
		public DocumentBase GetDocByFilePath(string path, bool selectFileInTypesPalette)
		{
			// SeqFiles are usually opened, so look for SeqFiles first.
			SequenceFileDocument retVal;
			retVal = FindSequenceFileForm(path);
			if (retVal != null) return retVal;

			// Can't find in the MDI children. Look for non-sequence files.
			return GetNonSeqFileDocByFilePath(path, selectFileInTypesPalette);
		}

		DocumentBase GetNonSeqFileDocByFileId(int fileId, bool selectFileInTypesPalette)
		{
			// The user file is always available.
			if (fileId == UserManager.UsersFile.AsPropertyObjectFile().Id)
				return UserManager;

			// The StationGlobals file is always available.
			if (fileId == StationGlobals.StationGlobalsFile.Id)
				return StationGlobals;

			// Not the UserManager or StationGlobals file. Might be any file, so search in the types palette.
			ITSFileHolder fileHolder = TypePalettes.FindFileHolder(fileId);
			// Only a file holder owned by the types palette document counts. Any other holder
			// returns null.
			if (fileHolder != null && fileHolder.Document is TypePalettesDocument)
			{
				// The file is selected in the palette only when the caller asks for it.
				if (selectFileInTypesPalette)
					TypePalettes.SelectFile(fileHolder);
				return TypePalettes;
			}

			return null;
		}

		DocumentBase GetNonSeqFileDocByFilePath(string path, bool selectFileInTypesPalette)
		{
			// The user file is always available.
			if (TSPath.PathCompare(UserManager.PropertyObjectFile.Path, path) == 0)
				return UserManager;

			// The StationGlobals file is always available.
			if (TSPath.PathCompare(StationGlobals.PropertyObjectFile.Path, path) == 0)
				return StationGlobals;

			// Not the UserManager or StationGlobals file. Might be any file, so search in the types palette.
			ITSFileHolder fileHolder = TypePalettes.FindFileHolder(path);
			if (fileHolder != null && fileHolder.Document is TypePalettesDocument)
			{
				if (selectFileInTypesPalette)
					TypePalettes.SelectFile(fileHolder);
				return TypePalettes;
			}

			return null;
		}
	}
}
