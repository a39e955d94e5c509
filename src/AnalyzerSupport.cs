/*
 * Connects the sequence editor's main form to the analyzer UI library. It keeps one lazily created
 * AnalyzerDocument as an MDI child of the main form, creates and opens projects in it, and starts
 * or stops analysis through the main form's AnalyzerPane. Its enabled properties combine engine
 * user privileges with whether the pane is analyzing. The analyze-before-running setting lives in
 * the configuration file and is mirrored to a toolbar state button. Static Initialize and
 * Uninitialize wrap the library's own setup and teardown.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.SeqEdit.Support;
using AnalyzerUI;

namespace SeqEdit
{
	class AnalyzerSupport
	{
		public AnalyzerSupport(MainForm mainForm)
		{
			mMainForm = mainForm;
			// Sets library-wide values so that analyzer message boxes use the editor's caption and
			// the library is marked as not running standalone.
			Utilities.MessageBoxCaption = MainForm.RString("SEQEDIT_DIALOGS", "SEQEDIT_DEF_CAPTION");
			Utilities.IsStandaloneApp = false;
		}
		
		// Loads the last opened analyzer project.
		//
		public void LoadInitialAnalyzerProject()
		{
			// Does nothing if the document already exists, because creation is skipped then.
			CreateAnalyzerDocument(true);
		}

		/// <summary>
		/// Null until first created. Only CreateAnalyzerDocument assigns it, and only when it is
		/// null, so later loadCurrentProject arguments have no effect.
		/// </summary>
		public AnalyzerDocument AnalyzerDocument {
			get;
			private set;
		}

		public bool NewProjectEnabled
		{
			get { return mMainForm.Engine.CurrentUserHasPrivilege("*"); }
		}

		public bool OpenProjectEnabled
		{
			get { return mMainForm.Engine.CurrentUserHasPrivilege("*"); }
		}

		// Creates the analyzer document if it does not exist yet.
		//
		private void CreateAnalyzerDocument(bool loadCurrentProject)
		{
			if (AnalyzerDocument == null)
			{
				// The flag comes from the caller: true from the initial load and show, and false
				// from new and open, which load a different project next.
				AnalyzerDocument = new AnalyzerDocument(false, loadCurrentProject);
				// Parenting to the main form makes the document an MDI child window.
				AnalyzerDocument.MdiParent = mMainForm;
			}
		}

		// Displays the analysis document by giving it the focus.
		//
		public void ShowAnalyzerDocument()
		{
			CreateAnalyzerDocument(true);
			// Shows the document, activates it to bring it forward with focus, then refreshes its
			// caption.
			AnalyzerDocument.Show();
			AnalyzerDocument.Activate();
			AnalyzerDocument.UpdateCaption();
		}

		// Saves the analyzer project if auto save is enabled and the project has been modified.
		//
		public void AutoSaveAnalyzerProject()
		{
			if (AnalyzerDocument != null)
			{
				// Saves only when the project's AutoSave is on and the holder reports changes.
				if ((AnalyzerDocument.AnalyzerManager.Project.AutoSave) && 
					AnalyzerDocument.FileHolder.IsModified)
				{
					AnalyzerDocument.FileHolder.Save();
				}
			}
		}

		public void NewProject()
		{
			CreateAnalyzerDocument(false);
			// Created without loading the current project, because a new project replaces it, and
			// then shown.
			AnalyzerDocument.NewProject();
			ShowAnalyzerDocument();
		}

		public void OpenProject()
		{
			// Passes a null path to the string overload.
			OpenProject((string)null);
		}

		public void OpenProject(string projectPath)
		{
			CreateAnalyzerDocument(false);
			// The document is shown only when OpenProject returns true; otherwise it stays created
			// but hidden.
			if (AnalyzerDocument.OpenProject(projectPath))
				ShowAnalyzerDocument();
		}

		public bool StartAnalysisEnabled
		{
			get { return AnalyzerPane.CanStartAnalysisForActiveDocument; }
		}

		public bool StopAnalysisEnabled
		{
			get { return AnalyzerPane.CanStopAllAnalysis; }
		}

		public bool AnalysisSettingsDialogEnabled
		{
			// Settings can be edited only while the pane is not analyzing.
			get	{ return !AnalyzerPane.IsAnalyzing;	}
		}

		public bool AnalyzeBeforeRunningEnabled
		{
			get { return mMainForm.Engine.CurrentUserHasPrivilege("ConfigApp"); }
		}

		public bool RuleEditorDialogEnabled
		{
			get
			{
				// Requires the ConfigApp privilege and no running analysis.
				bool enabled = mMainForm.Engine.CurrentUserHasPrivilege("ConfigApp");
				return enabled && !AnalyzerPane.IsAnalyzing;
			}
		}

		// Unloads all modules loaded by the analyzer.
		//
		public void UnloadAllAnalyzerModules()
		{
			Utilities.Analyzer.UnloadAllModules();
		}

		// Starts analysis using the active document and returns the analyzer UI manager.
		//
		public AnalyzerUIManager StartAnalysis()
		{
			return AnalyzerPane.StartAnalysisOfActiveDocument();
		}

		public void StopAnalysis()
		{
			AnalyzerPane.StopAllAnalysis();
		}

		public void DisplayAnalyzeSettingsDialog()
		{
			using (AnalyzerPaneSettingsDialog dialog = new AnalyzerPaneSettingsDialog())
			{
				dialog.Font = mMainForm.Font;
				dialog.Initialize();
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					// Synchronize the checked state of the Analyze Before Running tool
					// with the stored setting.
					mMainForm.RefreshAnalyzeBeforeRunningToolButton();
				}
			}
		}

		public bool DisplayRuleEditorDialog()
		{
			bool ok = false;
			using (AnalyzerUI.RuleEditor.EditSystemRulesDialog dialog =
					   new AnalyzerUI.RuleEditor.EditSystemRulesDialog())
			{
				dialog.Font = mMainForm.Font;
				dialog.Initialize();
				// Renamed rule ids are applied to the document only when the dialog returns OK.
				ok = (dialog.ShowDialog() == DialogResult.OK);
				if (ok)
				{
					// Handle renamed rule ids in AnalyzerDocument's SelectedProject rule nodes.
					AnalyzerDocument.UpdateProjectRules(dialog.RenamedRuleIds);
				}
			}
			return ok;
		}

		public string CaptionForStartAnalysisTool
		{
			get
			{
				// Falls back to the generic caption unless the active document is a sequence file
				// or analyzer document with a file holder. For example, a display name of Test.seq
				// replaces %1 in the file-specific string.
				DocumentBase activeDocument = ActiveDocument;
				string caption = MainForm.RString("SEQEDIT_MENUS", "ANALYZER_START_ANALYSIS");
				if (activeDocument is SequenceFileDocument ||
					activeDocument is AnalyzerDocument)
				{
					if (activeDocument.FileHolder != null)
					{
						caption = MainForm.RString("SEQEDIT_MENUS", "ANALYZER_START_FILE_ANALYSIS")
							.Replace("%1", activeDocument.FileHolder.DisplayName);
					}
				}
				return caption;
			}
		}

		public string CaptionForAnalyzeBeforeRunningTool
		{
			get
			{
				// Returns the string for the opposite of the current setting, so when the setting
				// is on, the caption comes from the do-not-analyze string.
				if (!AnalyzeSequenceFileBeforeExecuting)
				{
					return MainForm.RString("SEQEDIT_MENUS", "ANALYZER_ANALYZE_BEFORE_RUNNING");
				}
				else
				{
					return MainForm.RString("SEQEDIT_MENUS", "ANALYZER_DO_NOT_ANALYZE_BEFORE_RUNNING");
				}
			}
		}

		public bool AnalyzeSequenceFileBeforeExecuting
		{
			get
			{
				// Reads and writes go straight to the configuration file, with no value cached
				// here.
				return MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting;
			}
			set
			{
				MainForm.GetConfigFile().AnalyzeSequenceFileBeforeExecuting = value;
			}
		}

		private AnalyzerPane AnalyzerPane
		{
			get { return mMainForm.AnalyzerPane; }
		}

		private DocumentBase ActiveDocument
		{
			get { return mMainForm.ActiveDocument; }
		}

		public static void Initialize()
		{
			AnalyzerUI.Utilities.Initialize();
		}

		public static void Uninitialize()
		{
			AnalyzerUI.Utilities.Uninitialize();
		}

		public void RefreshAnalyzeBeforeRunningToolButton()
		{
			// Looks up the tool by key, and the as cast yields null if the tool is not a
			// StateButtonTool.
			Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool =
				mMainForm.toolbarsMgr.Tools["ANALYZER_ANALYZE_BEFORE_RUNNING"] as Infragistics.Win.UltraWinToolbars.StateButtonTool;
			stateButtonTool.Checked = AnalyzeSequenceFileBeforeExecuting;
		}

		public void SetAnalyzeBeforeRunning(Infragistics.Win.UltraWinToolbars.StateButtonTool analyzeBeforeRunningTool)
		{
			// Copies the button's checked state into the stored setting, the reverse of the
			// refresh above.
			AnalyzeSequenceFileBeforeExecuting = analyzeBeforeRunningTool.Checked;
		}

		public ITSFileHolder GetFileHolder(string filePath)
		{
			ITSFileHolder fileHolder = null;

			// Returns the analyzer document's holder only when its path is set and PathCompare
			// reports the paths equal. Otherwise it returns null, including when no document
			// exists.
			if (AnalyzerDocument != null &&
				AnalyzerDocument.FileHolder.FilePath != null &&
				NationalInstruments.TestStand.TSUtils.TSPath.PathCompare(filePath, AnalyzerDocument.FileHolder.FilePath) == 0)
			{
				fileHolder = AnalyzerDocument.FileHolder;
			}

			return fileHolder;
		}

		public bool CanViewAnalyzerDocumentFilesPane
		{
			get
			{
				// Both pane checks require the analyzer document to be the active document.
				return (ActiveDocument != null && ActiveDocument == AnalyzerDocument && AnalyzerDocument.CanViewFilesPane);
			}
		}

		public bool CanViewAnalyzerDocumentRulesPane
		{
			get
			{
				return (ActiveDocument != null && ActiveDocument == AnalyzerDocument && AnalyzerDocument.CanViewRulesPane);
			}
		}

		public void ViewAnalyzerDocumentFilesPane()
		{
			AnalyzerDocument.ShowFilesPane();
		}

		public void ViewAnalyzerDocumentRulesPane()
		{
			AnalyzerDocument.ShowRulesPane();
		}

		public void ViewAnalyzerDocumentOptionsPane()
		{
			AnalyzerDocument.ShowOptionsPane();
		}

        /// <summary>
        /// The main form passed to the constructor, through which every instance member reaches the
        /// engine, panes and toolbars.
        /// </summary>
        MainForm mMainForm;
	}
}
