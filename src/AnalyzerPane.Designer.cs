using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.TSUtils;
using ControlsApi = NationalInstruments.TestStand.Interop.Controls;
using DocumentBase = SeqEdit.DocumentBase;
using ITSFileHolder = NationalInstruments.TestStand.SeqEdit.Support.ITSFileHolder;
using MainForm = SeqEdit.MainForm;
using RefreshInfoFlags = NationalInstruments.TestStand.SeqEdit.Support.RefreshInfoFlags;
using SequenceFileDocument = SeqEdit.SequenceFileDocument;

//==============================================================================
//	SeqEdit Analyzer API

namespace SeqEdit
{
	public class AnalyzerPane :
		MainFormDockedCtrlBase,
		AnalyzerUI.IAnalyzerHostApplication,
		IHelpSupport
	{
		//=====================================
		//	Fields

		private AnalyzerDocument mAnalyzerDocument;
		private Dictionary<DocumentBase, TabData> mTabs = new Dictionary<DocumentBase, TabData>();
		private Dictionary<Infragistics.Win.UltraWinTabControl.UltraTabPageControl, DocumentBase> mDocuments = new Dictionary<Infragistics.Win.UltraWinTabControl.UltraTabPageControl, DocumentBase>();
		private const string cResourceStringCategory = "SEQEDIT_ANALYZER_PANE";
		private bool mHidingTabControl;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusStrip mStatusStrip;
		private System.Windows.Forms.ToolStripStatusLabel mStatusLabel;
		private System.Windows.Forms.ToolStripProgressBar mToolStripProgressBar;
		private System.Windows.Forms.ToolStripStatusLabel mNumFilesStatusLabel;
		private System.Windows.Forms.ToolStripStatusLabel mStatusProgressImage;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl mUltraTabControl;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage mSharedPage;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl mAnalyzerDocumentTabPage;
		private AnalyzerUI.ProjectMessagesControl mAnalyzerDocumentMessagesControl;
		private System.Windows.Forms.ToolStripStatusLabel mNumSelectedMessagesStatusLabel;
		private System.Windows.Forms.ToolStripStatusLabel mNumMessagesStatusLabel;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl mWorkspaceTabPage;
		private AnalyzerUI.ProjectMessagesControl mWorkspaceMessagesControl;
		private AnalyzerUI.AnalyzerUIManager mWorkspaceAnalyzerManager;

		//=====================================
		//	Constructors

		public AnalyzerPane()
		{
			this.InitializeComponent();
		}

		//=====================================
		//	Public API data members

		public bool CanEditSequenceFiles => true;

		//=====================================
		//	Public API method with more complex implementation

		public void Initialize()
		{
			if (this.components == null)
				this.components = new System.ComponentModel.Container();

			this.mAnalyzerDocumentMessagesControl.Initialize(this, null);
			this.mWorkspaceMessagesControl.Initialize(this, null);

			this.mStatusProgressImage.Image = AnalyzerUI.Utilities.GetStatusBarProgressAnimation();

			this.HideTabPage(this.mAnalyzerDocumentTabPage);
			this.HideTabPage(this.mWorkspaceTabPage);

			this.UpdateStatusBarForSelectedTab();

			// 192473. remove focus rectangles
			this.mUltraTabControl.DrawFilter = new NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices.RemoveFocusRectangleDrawFilter();
		}

		//=====================================
		//	Internal helper methods

		private static string LocalizeString(string text)
		{
			return AnalyzerUI.Utilities.LocalizeString(text, cResourceStringCategory);
		}

		public void SetAnalyzerDocument(AnalyzerDocument document)
		{
			this.mAnalyzerDocument = document;

			// mAnalyzerDocumentMessagesControl is not added to Control list of an Analyzer page. It's a child of mAnalyzerDocumentTabPage.
			// So it won't receive design time property changes and for that reason we have to assign mAnalyzerDocumentMessagesControl as
			// the MessagesControl for the document manger.
			document.AnalyzerManager.MessagesControl = this.mAnalyzerDocumentMessagesControl;

			this.mAnalyzerDocumentTabPage.Tab.Appearance.Image = AnalyzerUI.Utilities.GetImage("NI_Analyzer\\CurrentPrj.ico");
			this.AddEventHandlers(document.AnalyzerManager);

			this.AddTabData(document, document.AnalyzerManager, this.mAnalyzerDocumentTabPage);

			this.mWorkspaceTabPage.Tab.Appearance.Image = AnalyzerUI.Utilities.GetImage("NI_SequenceEditor\\DockingPanes\\Workspace.ico");
			this.AddEventHandlers(this.mWorkspaceAnalyzerManager);
			var childProject = document.AnalyzerManager.Project.NewChildProject();
			this.mWorkspaceAnalyzerManager.Project = childProject;
		}

		public void RefreshSequenceFileTab(SequenceFileDocument sequenceFileDocument)
		{
			TabData tabData;
			if (this.mTabs.TryGetValue(sequenceFileDocument, out tabData))
				tabData.AnalyzerManager.MessagesControl.UpdateForSequenceFileChange();
		}

		private void AddTabData(DocumentBase document, AnalyzerUI.AnalyzerUIManager analyzerManager, Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage)
		{
			var tabData = new TabData();
			tabData.AnalyzerManager = analyzerManager;
			tabData.TabPage = tabPage;
			this.mTabs.Add(document, tabData);
			this.mDocuments.Add(tabPage, document);
		}

		private void RemoveTabData(DocumentBase document, Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage)
		{
			this.mDocuments.Remove(tabPage);
			this.mTabs.Remove(document);
		}

		private void AddMessagesControlEventHandlers(AnalyzerUI.ProjectMessagesControl messagesControl)
		{
			messagesControl.LayoutChanged += this.messagesControl_LayoutChanged;
			messagesControl.ConfigureRule += this.messagesControl_ConfigureRule;
			messagesControl.Modified += this.messagesControl_Modified;
			messagesControl.StartAnalysisButton.Click += this.StartAnalysisButton_Click;
			messagesControl.StopAnalysisButton.Click += this.StopAnalysisButton_Click;
			messagesControl.SaveReportButton.Click += this.SaveReportButton_Click;
			messagesControl.ShowCurrentProjectButton.Click += this.ShowCurrentProjectButton_Click;
			messagesControl.ShowAnalyzerOptionsButton.Click += this.ShowAnalyzerOptionsButton_Click;
			messagesControl.ModifiedSequenceFiles += this.messagesControl_ModifiedSequenceFiles;
		}

		private void RemoveMessagesControlEventHandlers(AnalyzerUI.ProjectMessagesControl messagesControl)
		{
			messagesControl.LayoutChanged -= this.messagesControl_LayoutChanged;
			messagesControl.ConfigureRule -= this.messagesControl_ConfigureRule;
			messagesControl.Modified -= this.messagesControl_Modified;
			messagesControl.StartAnalysisButton.Click -= this.StartAnalysisButton_Click;
			messagesControl.StopAnalysisButton.Click -= this.StopAnalysisButton_Click;
			messagesControl.SaveReportButton.Click -= this.SaveReportButton_Click;
			messagesControl.ShowCurrentProjectButton.Click -= this.ShowCurrentProjectButton_Click;
			messagesControl.ModifiedSequenceFiles -= this.messagesControl_ModifiedSequenceFiles;
		}

		private AnalyzerUI.ProjectMessagesControl CreateMessagesControlForSequenceFileDocument(SequenceFileDocument sequenceFileDocument)
		{
			this.SuspendLayout();

			var messagesControl = new AnalyzerUI.ProjectMessagesControl();
			messagesControl.BackColor = Color.Transparent;
			messagesControl.Dock = DockStyle.Fill;
			messagesControl.Location = new Point(0, 0);
			messagesControl.Name = "MESSAGES_CONTROL";
			messagesControl.Padding = new Padding(3);
			messagesControl.ReadOnly = false;
			messagesControl.ShowButtons = true;
			messagesControl.ShowAnalyzedFiles = true;
			messagesControl.Visible = true;
			messagesControl.Initialize(this, sequenceFileDocument.FileHolder);

			this.ResumeLayout(false);

			return messagesControl;
		}

		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl CreateTabPageForSequenceFileDocument(SequenceFileDocument sequenceFileDocument, out AnalyzerUI.ProjectMessagesControl projectMessagesControl)
		{
			this.SuspendLayout();

			projectMessagesControl = this.CreateMessagesControlForSequenceFileDocument(sequenceFileDocument);

			var ultraTab = new Infragistics.Win.UltraWinTabControl.UltraTab();
			var ultraTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			ultraTabPage.Controls.Add(projectMessagesControl);
			ultraTabPage.Location = new Point(-10000, -10000);
			ultraTabPage.Name = "TAB " + this.mUltraTabControl.Tabs.Count;
			ultraTabPage.Size = this.mUltraTabControl.TabPageSize;
			ultraTabPage.Enter += this.tabPage_Enter;

			ultraTabPage.SuspendLayout();

			this.mUltraTabControl.SuspendLayout();

			ultraTab.Text = "ANALYZER_TAB";
			ultraTab.TabPage = ultraTabPage;
			ultraTab.Visible = false;

			this.mUltraTabControl.Controls.Add(ultraTabPage);
			this.mUltraTabControl.Tabs.Add(ultraTab);
			ultraTabPage.Visible = false;
			ultraTab.Appearance.Image = AnalyzerUI.Utilities.GetImage("NI_UIControls\\SeqFile.ico");

			ultraTabPage.ResumeLayout(false);

			this.mUltraTabControl.ResumeLayout(false);

			this.ResumeLayout();

			return ultraTabPage;
		}

		private AnalyzerUI.AnalyzerUIManager GetAnalyzerManagerForTab(Infragistics.Win.UltraWinTabControl.UltraTab tab)
		{
			AnalyzerUI.AnalyzerUIManager analyzerManager = null;

			if (tab.TabPage == this.mWorkspaceTabPage)
			{
				analyzerManager = this.mWorkspaceAnalyzerManager;
			}
			else
			{
				var document = this.GetDocumentForTab(tab);
				analyzerManager = this.GetAnalyzerManagerForDocument(document);
			}

			return analyzerManager;
		}

		private DocumentBase GetDocumentForTab(Infragistics.Win.UltraWinTabControl.UltraTab tab)
		{
			DocumentBase document = null;
			var tabPage = tab?.TabPage;
			if (tabPage != null && tabPage != this.mWorkspaceTabPage)
				document = this.mDocuments[tabPage];

			return document;
		}

		private AnalyzerUI.AnalyzerUIManager GetAnalyzerManagerForDocument(DocumentBase document)
		{
			AnalyzerUI.AnalyzerUIManager analyzerManager = null;
			TabData tabData;
			if (document != null && this.mTabs.TryGetValue(document, out tabData))
				analyzerManager = tabData.AnalyzerManager;

			return analyzerManager;
		}

		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl GetTabPageForDocument(DocumentBase document)
		{
			Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage = null;
			TabData tabData;
			if (document != null && this.mTabs.TryGetValue(document, out tabData))
				tabPage = tabData.TabPage;

			return tabPage;
		}

		private void RemoveTabPageForDocument(DocumentBase document)
		{
			var tabPage = this.GetTabPageForDocument(document);
			if (tabPage != null)
			{
				var analyzerManager = this.GetAnalyzerManagerForDocument(document);
				this.RemoveEventHandlers(analyzerManager);

				this.RemoveTabData(document, tabPage);
				this.RemoveTabPage(tabPage);

				this.mAnalyzerDocument.AnalyzerManager.Project.RemoveChildProject(analyzerManager.Project);
			}
		}

		private void RemoveTabPage(Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage)
		{
			this.HideTabPage(tabPage);

			this.mUltraTabControl.Tabs.Remove(tabPage.Tab);
			this.mUltraTabControl.Controls.Remove(tabPage);
		}

		private void ShowTabPage(Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage)
		{
			tabPage.Tab.Visible = true;

			if (this.mHidingTabControl)
			{
				foreach (Infragistics.Win.UltraWinTabControl.UltraTab hiddenTab in this.mUltraTabControl.Tabs)
				{
					if (hiddenTab.Visible && hiddenTab.TabPage != tabPage)
						hiddenTab.Visible = false;
				}
				this.mHidingTabControl = false;
				this.mUltraTabControl.Visible = true;
			}
		}

		private void HideTabPage(Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage)
		{
			bool hasVisibleTab = false;
			foreach (Infragistics.Win.UltraWinTabControl.UltraTab visibleTab in this.mUltraTabControl.Tabs)
			{
				if (visibleTab.Visible && visibleTab.TabPage != tabPage)
				{
					hasVisibleTab = true;
					break;
				}
			}

			if (hasVisibleTab)
			{
				tabPage.Tab.Visible = false;
				return;
			}

			this.mUltraTabControl.Visible = false;
			this.mHidingTabControl = true;
		}

		private void SelectTabPage(Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPage)
		{
			this.mUltraTabControl.SelectedTab = tabPage.Tab;
		}

		private void UpdateTabPageText(DocumentBase document)
		{
			var tabPage = this.GetTabPageForDocument(document);
			if (tabPage != null)
				tabPage.Tab.Text = document.FileHolder.GetCaption(false);
		}

		private void SelectTabPageForDocument(DocumentBase document)
		{
			var tabPage = this.GetTabPageForDocument(document);
			if (tabPage != null)
			{
				this.ShowTabPage(tabPage);
				this.SelectTabPage(tabPage);
			}
		}

		private void messagesControl_Modified(object sender, EventArgs e)
		{
			this.mAnalyzerDocument.UpdateCaption();
		}

		private void messagesControl_ModifiedSequenceFiles(object sender, EventArgs e)
		{
			MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.kRefreshDocumentUI);
		}

		private void messagesControl_ConfigureRule(object sender, AnalyzerUI.ConfigureRuleEventArgs e)
		{
			this.ShowAnalyzerDocument();
			this.mAnalyzerDocument.ShowRulesPane();
			this.mAnalyzerDocument.AnalyzerManager.RulesControl.GotoRule(e.RuleId);
		}

		private ICollection<AnalyzerUI.AnalyzerUIManager> GetAnalyzerManagers()
		{
			List<AnalyzerUI.AnalyzerUIManager> analyzerManagers = new List<AnalyzerUI.AnalyzerUIManager>();
			foreach (var tabData in this.mTabs.Values)
				analyzerManagers.Add(tabData.AnalyzerManager);

			analyzerManagers.Add(this.mWorkspaceAnalyzerManager);

			return analyzerManagers;
		}

		private void messagesControl_LayoutChanged(object sender, EventArgs e)
		{
			var messagesControl = (AnalyzerUI.ProjectMessagesControl)sender;
			var layoutObject = messagesControl.GetLayout();

			foreach (var analyzerManager in this.GetAnalyzerManagers())
			{
				if (analyzerManager.MessagesControl != messagesControl)
					analyzerManager.MessagesControl.SetLayout(layoutObject, AnalyzerUI.SetLayoutOption.messages);
			}
		}

		//=====================================
		//	AnalyzerHostApplication implementation

		public void NotifyWorkspaceFileClosed()
		{
			this.HideTabPage(this.mWorkspaceTabPage);
			this.UpdateStatusBarForSelectedTab();
		}

		public void NotifyMDIWindowOpened(DocumentBase document)
		{
			if (document == this.mAnalyzerDocument)
			{
				this.UpdateOnAnalyzerProjectWindowOpened();
				return;
			}

			if (document is SequenceFileDocument)
			{
				var sequenceFileDocument = (SequenceFileDocument)document;
				this.CreateDocumentAnalyzer(sequenceFileDocument);
			}
		}

		public bool NotifySequenceFileDocumentClosing(SequenceFileDocument document)
		{
			bool continueWithTheClose = true;
			var analyzerManager = this.GetAnalyzerManagerForDocument(document);
			if (analyzerManager != null)
				continueWithTheClose = analyzerManager.ConfirmStopAnalysis(LocalizeString("PROMPT_TO_STOP_ON_CLOSE_SEQFILE_MESSAGE"));

			return continueWithTheClose;
		}

		public bool NotifyWorkspaceFileClosing()
		{
			bool continueWithTheClose = true;
			var analyzerManager = this.mWorkspaceAnalyzerManager;
			if (analyzerManager != null)
				continueWithTheClose = analyzerManager.ConfirmStopAnalysis(LocalizeString("PROMPT_TO_STOP_ON_CLOSE_WORKSPACE_MESSAGE"));

			return continueWithTheClose;
		}

		public void NotifyMDIWindowClosed(DocumentBase document)
		{
			if (document == this.mAnalyzerDocument)
			{
				this.UpdateOnAnalyzerProjectWindowClosed();
				return;
			}

			this.RemoveTabPageForDocument(document);
		}

		public void NotifyActiveMDIWindowChanged()
		{
			// noop
		}

		public void NotifyMDIWindowCaptionOrIconChanged(DocumentBase document)
		{
			this.UpdateTabPageText(document);
		}

		public void NotifyWorkspaceCaptionUpdated(ITSFileHolder workspaceFileHolder)
		{
			this.mWorkspaceTabPage.Tab.Text = (workspaceFileHolder == null) ? "" : workspaceFileHolder.GetCaption(false);
		}

		public void TransferChildProjectsToNewProject()
		{
			foreach (var analyzerManager in this.GetAnalyzerManagers())
			{
				if (!IsAnalyzerDocumentManager(analyzerManager))
				{
					var childProject = analyzerManager.Project;
					this.mAnalyzerDocument.AnalyzerManager.Project.AddChildProject(childProject);
				}
			}
		}

		public void NotifyAnalyzerProjectOpened()
		{
			this.ShowTabPage(this.mAnalyzerDocumentTabPage);
			this.SelectTabPage(this.mAnalyzerDocumentTabPage);
			this.ShowPane();
			this.EnableButtonsForSelectedTab();
			this.UpdateStatusBarForSelectedTab();
		}

		private void UpdateOnAnalyzerProjectWindowOpened()
		{
			this.ShowTabPage(this.mAnalyzerDocumentTabPage);
			this.UpdateStatusBarForSelectedTab();
		}

		private void UpdateOnAnalyzerProjectWindowClosed()
		{
			this.HideTabPage(this.mAnalyzerDocumentTabPage);
			this.UpdateStatusBarForSelectedTab();
		}

		public void ShowAnalyzerDocument()
		{
			MainForm.GetMainForm().ShowAnalyzerDocument();
		}

		public bool ConfirmStopAnalysis(string messageResource)
		{
			var analyzersRunning = new List<AnalyzerUI.AnalyzerUIManager>();
			foreach (var analyzerManager in this.GetAnalyzerManagers())
			{
				if (analyzerManager.IsAnalyzing)
					analyzersRunning.Add(analyzerManager);
			}

			return analyzersRunning.Count == 0 ? true : AnalyzerUI.AnalyzerUIManager.ConfirmStopAnalysis(analyzersRunning, LocalizeString(messageResource));
		}

		private void AddEventHandlers(AnalyzerUI.AnalyzerUIManager analyzerManager)
		{
			analyzerManager.BeginAnalysis += this.mAnalyzerManager_BeginAnalysis;
			analyzerManager.EndAnalysis += this.mAnalyzerManager_EndAnalysis;
			analyzerManager.StatusUpdated += this.mAnalyzerManager_StatusUpdated;
			this.AddMessagesControlEventHandlers(analyzerManager.MessagesControl);
		}

		private void RemoveEventHandlers(AnalyzerUI.AnalyzerUIManager analyzerManager)
		{
			analyzerManager.BeginAnalysis -= this.mAnalyzerManager_BeginAnalysis;
			analyzerManager.EndAnalysis -= this.mAnalyzerManager_EndAnalysis;
			analyzerManager.StatusUpdated -= this.mAnalyzerManager_StatusUpdated;
			this.RemoveMessagesControlEventHandlers(analyzerManager.MessagesControl);
		}

		private static DocumentBase ActiveDocument => MainForm.GetMainForm().ActiveMdiChild as DocumentBase;

		private AnalyzerUI.AnalyzerUIManager SelectedTabAnalyzerManager =>
			this.mHidingTabControl ? null : this.GetAnalyzerManagerForTab(this.mUltraTabControl.SelectedTab);

		private bool IsAnalyzerDocumentManager(AnalyzerUI.AnalyzerUIManager analyzerManager) => this.mAnalyzerDocument != null && this.mAnalyzerDocument.AnalyzerManager == analyzerManager;
		private bool IsWorkspaceManager(AnalyzerUI.AnalyzerUIManager analyzerManager) => this.mWorkspaceAnalyzerManager == analyzerManager;
		
		private bool CanStartAnalysis(AnalyzerUI.AnalyzerUIManager analyzerManager)
		{
			var flag = false;

			if (analyzerManager != null)
			{
				flag = !analyzerManager.IsAnalyzing;
				if (flag && this.IsAnalyzerDocumentManager(analyzerManager))
					flag = mAnalyzerDocument.CanEdit;
			}

			return flag;
		}

		public bool CanStartAnalysisForWorkspace => this.CanStartAnalysis(this.mWorkspaceAnalyzerManager);
		public bool CanStartAnalysisForActiveDocument
		{
			get
			{
				var canStart = false;
				var analyzerManager = this.GetAnalyzerManagerForDocument(ActiveDocument);
				if (analyzerManager == null)
				{
					canStart = (ActiveDocument is SequenceFileDocument);
				}
				else
				{
					canStart = this.CanStartAnalysis(analyzerManager);
				}

				return canStart;
			}
		}

		private bool CanStopAnalysis(AnalyzerUI.AnalyzerUIManager analyzerManager)
		{
			return analyzerManager.IsAnalyzing && !analyzerManager.IsStopPending;
		}

		public bool CanStopAllAnalysis
		{
			get
			{
				bool canStop = false;
				foreach (var analyzerManager in this.GetAnalyzerManagers())
				{
					if (analyzerManager.IsAnalyzing && !analyzerManager.IsStopPending)
					{
						canStop = true;
						break;
					}
				}
				return canStop;
			}
		}

		private bool CanSaveReport(AnalyzerUI.AnalyzerUIManager analyzerManager)
		{
			return !analyzerManager.IsAnalyzing;
		}

		private AnalyzerUI.AnalyzerUIManager CreateDocumentAnalyzer(SequenceFileDocument document)
		{
			var analyzerManager = new AnalyzerUI.AnalyzerUIManager(this.components);
			var childProject = this.mAnalyzerDocument.AnalyzerManager.Project.NewChildProject();

			AnalyzerUI.ProjectMessagesControl messagesControl;
			var tabPage = CreateTabPageForSequenceFileDocument(document, out messagesControl);
			analyzerManager.MessagesControl = messagesControl;
			analyzerManager.Project = childProject;

			// set up the new document messages control
			messagesControl.InitializeMessagesToIgnoreInSequenceFile();
			messagesControl.SetLayout(this.mAnalyzerDocumentMessagesControl.GetLayout(), AnalyzerUI.SetLayoutOption.messages);

			tabPage.Tab.Text = document.FileHolder.GetCaption(false);

			this.AddEventHandlers(analyzerManager);

			AddTabData(document, analyzerManager, tabPage);
			ShowTabPage(tabPage);

			return analyzerManager;
		}

		private AnalyzerUI.AnalyzerUIManager PrepareToAnalyzeDocument(SequenceFileDocument sequenceFileDocument)
		{
			var analyzerManager = this.GetAnalyzerManagerForDocument(sequenceFileDocument);
			if (analyzerManager == null)
			{
				analyzerManager = this.CreateDocumentAnalyzer(sequenceFileDocument);
			}
			this.SelectTabPageForDocument(sequenceFileDocument);

			// Update the file path so messages from a newly opened file 
			// are shown with a path relative to the project.
			// Update the file path here instead of the DocumentOpened notification function
			// because DocumentOpened can get called when the file is still being assembled. As a result, 
			// FileHolder.FilePath could be empty in DocumentOpened.
			analyzerManager.Project.Path = sequenceFileDocument.FileHolder.FilePath;
			if (analyzerManager.Project.Path.Length == 0)
			{
				// file is unsaved.
				analyzerManager.Project.Path = sequenceFileDocument.FileHolder.DisplayName;
			}

			return analyzerManager;
		}

		private AnalyzerUI.AnalyzerUIManager StartProjectAnalysis()
		{
			if (this.mAnalyzerDocument.PrepareToEdit())
			{
				this.SelectTabPageForDocument(this.mAnalyzerDocument);
				this.ShowPane();
				this.mAnalyzerDocument.AnalyzerManager.StartAnalysis();
				return this.mAnalyzerDocument.AnalyzerManager;
			}
			return null;
		}

		public void StartWorkspaceAnalysis()
		{
			var holder = MainForm.GetMainForm().WorkspaceFileHolder;
			if (holder != null && holder.FileObject != null)
			{
				this.ShowTabPage(this.mWorkspaceTabPage);
				this.SelectTabPage(this.mWorkspaceTabPage);
				this.ShowPane();

				this.mWorkspaceAnalyzerManager.Project.Path = holder.FilePath;
				this.mWorkspaceAnalyzerManager.StartAnalysis(holder.FileObject);
			}
		}

		private AnalyzerUI.AnalyzerUIManager StartSequenceFileAnalysis(SequenceFileDocument sequenceFileDocument)
		{
			var analyzerManager = this.PrepareToAnalyzeDocument(sequenceFileDocument);
			this.ShowPane();
			analyzerManager.StartAnalysis(sequenceFileDocument.FileHolder.FileObject);
			return analyzerManager;
		}

		private void StartAnalysisOfSelectedTab()
		{
			var analyzerManager = this.SelectedTabAnalyzerManager;
			if (this.IsAnalyzerDocumentManager(analyzerManager))
			{
				this.StartProjectAnalysis();
				return;
			}

			if (this.IsWorkspaceManager(analyzerManager))
			{
				this.StartWorkspaceAnalysis();
				return;
			}

			// must be a sequence file tab.
			var document = this.GetDocumentForTab(this.mUltraTabControl.SelectedTab);
			this.StartSequenceFileAnalysis(document as SequenceFileDocument);
		}

		public AnalyzerUI.AnalyzerUIManager StartAnalysisOfActiveDocument()
		{
			if (ActiveDocument == this.mAnalyzerDocument)
			{
				return this.StartProjectAnalysis();
			}

			if (ActiveDocument is SequenceFileDocument)
			{
				var sequenceFileDocument = ActiveDocument as SequenceFileDocument;
				return this.StartSequenceFileAnalysis(sequenceFileDocument);
			}
			return null;
		}

		private void StopAnalysisOfSelectedTab()
		{
			var analyzerManager = this.SelectedTabAnalyzerManager;
			analyzerManager.StopAnalysis();
			this.EnableButtonsForSelectedTab();
		}

		public void StopAllAnalysis()
		{
			this.ShowPane();
			foreach (var analyzerManager in this.GetAnalyzerManagers())
				analyzerManager.StopAnalysis();

			this.UpdateAnalyzerToolbar();
		}

		public void SaveReportForSelectedTab()
		{
			var analyzerManager = this.SelectedTabAnalyzerManager;
			analyzerManager.GenerateReport();
		}

		public bool IsAnalyzing
		{
			get
			{
				bool isAnalyzing = false;
				foreach (var analyzerManager in this.GetAnalyzerManagers())
				{
					if (analyzerManager.IsAnalyzing)
					{
						isAnalyzing = true;
						break;
					}
				}
				return isAnalyzing;
			}
		}

		public bool AnalyzeBeforeRunning(SequenceFileDocument sequenceFileDocument)
		{
			bool showAnalysisErrors = true;
			bool skippedAnalysis = false;
			var analyzerManager = this.PrepareToAnalyzeDocument(sequenceFileDocument);
			using (var analyzeBeforeRunningDialog = new AnalyzeBeforeRunningDialog())
			{
				analyzeBeforeRunningDialog.StartAnalysis(sequenceFileDocument, analyzerManager);
				skippedAnalysis = analyzeBeforeRunningDialog.SkippedAnalysis;
				showAnalysisErrors = !analyzeBeforeRunningDialog.CancelledExecution;
			}

			var project = analyzerManager.Project;
			if (showAnalysisErrors && !skippedAnalysis && GetActiveErrorMessagesExist(project))
			{
				using (var analysisErrorsBeforeRunningDialog = new AnalysisErrorsBeforeRunningDialog())
				{
					analysisErrorsBeforeRunningDialog.Initialize();
					analysisErrorsBeforeRunningDialog.ShowDialog();
					showAnalysisErrors = !analysisErrorsBeforeRunningDialog.ViewErrors;
				}

				if (!showAnalysisErrors)
				{
					// show messages control
					this.ShowPane();
					if (this.MessagesControlForSelectedTab != null)
						this.MessagesControlForSelectedTab.ScrollToFirstError();
				}
			}
			return showAnalysisErrors;
		}

		private static bool GetActiveErrorMessagesExist(Project project)
		{
			var hasError = false;
			foreach (AnalysisMessage message in project.Messages)
			{
				if (message.Status == MessageStatus.kActiveMessage && message.Severity == RuleSeverity.kError)
				{
					hasError = true;
					break;
				}
			}
			return hasError;
		}

		private AnalyzerUI.ProjectMessagesControl MessagesControlForSelectedTab => this.SelectedTabAnalyzerManager?.MessagesControl;

		private void EnableButtonsForSelectedTab()
		{
			this.EnableButtons(this.SelectedTabAnalyzerManager);
		}

		private void EnableButtons(AnalyzerUI.AnalyzerUIManager analyzerManager)
		{
			if (analyzerManager != null && analyzerManager.MessagesControl != null)
			{
				analyzerManager.MessagesControl.StartAnalysisButton.Enabled = this.CanStartAnalysis(analyzerManager);
				analyzerManager.MessagesControl.StopAnalysisButton.Enabled = this.CanStopAnalysis(analyzerManager);
				analyzerManager.MessagesControl.SaveReportButton.Enabled = this.CanSaveReport(analyzerManager);
			}
		}

		private void UpdateStatusBarForSelectedTab()
		{
			var analyzerManager = this.SelectedTabAnalyzerManager;
			var visible = (analyzerManager != null);

			this.mStatusLabel.Visible = visible;
			this.mNumSelectedMessagesStatusLabel.Visible = visible;
			this.mNumMessagesStatusLabel.Visible = visible;
			this.mNumFilesStatusLabel.Visible = visible;
			this.mToolStripProgressBar.Visible = visible;

			if (visible)
			{
				this.mStatusProgressImage.Visible = analyzerManager.IsAnalyzing;
				analyzerManager.UpdateStatusBar(this.mStatusLabel, null, this.mNumSelectedMessagesStatusLabel, this.mNumMessagesStatusLabel, this.mNumFilesStatusLabel, this.mToolStripProgressBar);
			}
		}

		//=====================================
		//	Event handlers for the various buttons

		private void SaveReportButton_Click(object sender, EventArgs e)
		{
			this.SaveReportForSelectedTab();
		}

		private void StopAnalysisButton_Click(object sender, EventArgs e)
		{
			this.StopAnalysisOfSelectedTab();
		}

		private void StartAnalysisButton_Click(object sender, EventArgs e)
		{
			this.StartAnalysisOfSelectedTab();
		}

		private void ShowCurrentProjectButton_Click(object sender, EventArgs e)
		{
			this.ShowAnalyzerDocument();
		}

		private void ShowAnalyzerOptionsButton_Click(object sender, EventArgs e)
		{
			MainForm.GetMainForm().AnalyzerSupport.DisplayAnalyzeSettingsDialog();
		}

		//=====================================
		//	Event handlers to manage button state changes and progress updates

		private void  mAnalyzerManager_BeginAnalysis(object sender, EventArgs e)
		{
			var analyzerManager = sender as AnalyzerUI.AnalyzerUIManager;
			if (this.SelectedTabAnalyzerManager == analyzerManager)
				this.EnableButtonsForSelectedTab();

			this.UpdateAnalyzerToolbar();
		}

		private void  mAnalyzerManager_EndAnalysis(object sender, EventArgs e)
		{
			var analyzerManager = sender as AnalyzerUI.AnalyzerUIManager;
			if (this.SelectedTabAnalyzerManager == analyzerManager)
				this.EnableButtonsForSelectedTab();

			this.UpdateAnalyzerToolbar();
		}

		private void  mAnalyzerManager_StatusUpdated(object sender, EventArgs e)
		{
			var analyzerManager = sender as AnalyzerUI.AnalyzerUIManager;
			if (this.SelectedTabAnalyzerManager == analyzerManager)
				this.UpdateStatusBarForSelectedTab();

			this.EnableButtons(analyzerManager);
		}

		private void UpdateAnalyzerToolbar()
		{
			MainForm.GetMainForm().mMenuManager.UpdateTools_AllVisible();	// refresh the "Stop Analyzing" button
		}

		//=====================================
		//	Internal event handlers

		private void mUltraTabControl_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			this.EnableButtonsForSelectedTab();
			this.UpdateStatusBarForSelectedTab();

			var messagesControl = this.MessagesControlForSelectedTab;
			if (messagesControl != null)
				messagesControl.RefreshData();
		}

		private void tabPage_Enter(object sender, EventArgs e)
		{
			// noop
		}

		private void mUltraTabControl_Click(object sender, EventArgs e)
		{
			// noop
		}


		//=====================================
		//	Support methods for editing sequence files

		// Returns null if the sequence file could not be opened or prepared for editing; the user has then
		// already been notified of the problem, and the caller must not notify the user about the failure.
		public ITSFileHolder OpenAndPrepareToEditSequenceFile(string sequenceFilePath, string undoItemDescription, out UndoItemCreator undoItemCreator)
		{
			undoItemCreator = null;
			var sequenceFileDocument = MainForm.GetMainForm().OpenSequenceFileDoc(sequenceFilePath);

			var sequenceFileHolder = sequenceFileDocument?.FileHolder;
			if (sequenceFileHolder != null && PrepareToEditSequenceFile(sequenceFileHolder, undoItemDescription, out undoItemCreator))
			{
				return sequenceFileHolder;
			}

			var msg = LocalizeString("UNABLE_TO_EDIT_SEQUENCE_FILE_MESSAGE").Replace("%1", sequenceFilePath);
			MessageBox.Show(msg, AnalyzerUI.Utilities.MessageBoxCaption);
			return null;
		}

		// If the return value is true, the caller must pass the undo item creator to EndEditToSequenceFile.
		public bool PrepareToEditSequenceFile(ITSFileHolder sequenceFileHolder, string undoItemDescription, out UndoItemCreator undoItemCreator)
		{
			if (sequenceFileHolder.PrepareToEdit(false))
			{
				var sequenceFileDocument = MainForm.GetMainForm().FindSequenceFileForm(sequenceFileHolder.FileObject.Id);
				sequenceFileDocument?.Activate();
				var sequenceFileObject = sequenceFileHolder.FileObject;
				undoItemCreator = AnalyzerUI.Utilities.Engine.NewUndoItemCreator(EditKinds.kModifyFile_EditsCanBeCombined, sequenceFileObject, undoItemDescription);
				undoItemCreator.BeginEditEx(sequenceFileObject.Data.Attributes, "");
				return true;
			}

			undoItemCreator = null;
			return false;
		}

		public void EndEditToSequenceFile(ITSFileHolder sequenceFileHolder, UndoItemCreator undoItemCreator)
		{
			undoItemCreator.EndEdit();

			if (undoItemCreator.HaveEditsBeenMade)
			{
				sequenceFileHolder.MarkAsModified();

				var undoItem = undoItemCreator.CreateAndPostUndoItem(1,
					default(NationalInstruments.TestStand.Interop.API.ApplicationSites),
					System.Type.Missing);

				// Refreshing the Main SeqEdit Window will cause the currently edited UI to close.
				// Here we avoid refreshing the main window's DocumentUI when undoing or redoing actions from this pane.
				var modifyIgnoredMessagesUndoItem = new ModifyIgnoredMessagesInSequenceFileUndoItem(undoItem);

				// RefreshAfterUndoOrRedo needs to be done on the main thread since it refreshes the main window.
				// The mLatestCreatedUndoItem can already be the redo item when RefreshAfterUndoOrRedo is called. To prevent this
				// we delay the operation using PostUIMessage.
				MainForm.GetMainForm().Engine.PostUIMessage(null, null, (UIMessageCodes)UIMessageCodesEx.kMessageUpdateOpenSequenceFilesWithoutChangingUndoRedoItem, 0, null, modifyIgnoredMessagesUndoItem, true);
			}
		}

		public static object GetDefaultLayout()
		{
			return new AnalyzerUI.ProjectMessagesControl.ProjectMessagesControlLayout();
		}

		public object GetLayout()
		{
			return this.mAnalyzerDocumentMessagesControl.GetLayout();
		}

		public void SetLayout(object layoutObject)
		{
			var layout = (layoutObject as AnalyzerUI.ProjectMessagesControl.ProjectMessagesControlLayout);
			if (layout != null)
			{
				this.mAnalyzerDocumentMessagesControl.SetLayout(layout, AnalyzerUI.SetLayoutOption.doc);
				foreach(var analyzerManager in this.GetAnalyzerManagers())
				{
					analyzerManager.MessagesControl.SetLayout(layout, AnalyzerUI.SetLayoutOption.doc);
				}
			}
		}

		public void GotoAnalyzerMessageLocations(Locations locations)
		{
			// Until SeqEdit supports the GotoAnalyzerMessageLocations method properly, we'll just use the default goto so that the end users
			// will see the messages in the status bar.
			locations.GotoLocation(default);
		}

		//=====================================
		//	IHelpSupport

		public string HelpFilePath => string.Empty;

		public int HelpID => 9514;

		//=====================================
		//	Disposing

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		//=====================================
		//	Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			this.mAnalyzerDocumentTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.mAnalyzerDocumentMessagesControl = new AnalyzerUI.ProjectMessagesControl();
			this.mStatusStrip = new System.Windows.Forms.StatusStrip();
			this.mStatusProgressImage = new System.Windows.Forms.ToolStripStatusLabel();
			this.mStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mNumSelectedMessagesStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mNumMessagesStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mNumFilesStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mToolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.mUltraTabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.mSharedPage = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.mWorkspaceTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.mWorkspaceMessagesControl = new AnalyzerUI.ProjectMessagesControl();
			this.mWorkspaceAnalyzerManager = new AnalyzerUI.AnalyzerUIManager(this.components);
			this.mAnalyzerDocumentTabPage.SuspendLayout();
			this.mStatusStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mUltraTabControl)).BeginInit();
			this.mUltraTabControl.SuspendLayout();
			this.mWorkspaceTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// mAnalyzerDocumentTabPage
			// 
			this.mAnalyzerDocumentTabPage.Controls.Add(this.mAnalyzerDocumentMessagesControl);
			this.mAnalyzerDocumentTabPage.Location = new System.Drawing.Point(-10000, -10000);
			this.mAnalyzerDocumentTabPage.Name = "mAnalyzerDocumentTabPage";
			this.mAnalyzerDocumentTabPage.Size = new System.Drawing.Size(843, 263);
			this.mAnalyzerDocumentTabPage.Enter += new System.EventHandler(this.tabPage_Enter);
			// 
			// mAnalyzerDocumentMessagesControl
			// 
			this.mAnalyzerDocumentMessagesControl.BackColor = System.Drawing.Color.Transparent;
			this.mAnalyzerDocumentMessagesControl.DisplayMode = default(AnalyzerUI.DisplayMode);
			this.mAnalyzerDocumentMessagesControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mAnalyzerDocumentMessagesControl.Location = new System.Drawing.Point(0, 0);
			this.mAnalyzerDocumentMessagesControl.Name = "mAnalyzerDocumentMessagesControl";
			this.mAnalyzerDocumentMessagesControl.Padding = new System.Windows.Forms.Padding(3);
			this.mAnalyzerDocumentMessagesControl.ShowAnalyzedFiles = true;
			this.mAnalyzerDocumentMessagesControl.ShowButtons = true;
			this.mAnalyzerDocumentMessagesControl.Size = new System.Drawing.Size(843, 263);
			this.mAnalyzerDocumentMessagesControl.TabIndex = 0;
			// 
			// mStatusStrip
			// 
			this.mStatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mStatusProgressImage,
				this.mStatusLabel,
				this.mNumSelectedMessagesStatusLabel,
				this.mNumMessagesStatusLabel,
				this.mNumFilesStatusLabel,
				this.mToolStripProgressBar});
			this.mStatusStrip.Location = new System.Drawing.Point(0, 289);
			this.mStatusStrip.Name = "mStatusStrip";
			this.mStatusStrip.ShowItemToolTips = true;
			this.mStatusStrip.Size = new System.Drawing.Size(847, 22);
			this.mStatusStrip.TabIndex = 5;
			// 
			// mStatusProgressImage
			// 
			this.mStatusProgressImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.mStatusProgressImage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mStatusProgressImage.Name = "mStatusProgressImage";
			this.mStatusProgressImage.Size = new System.Drawing.Size(0, 17);
			this.mStatusProgressImage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mStatusProgressImage.Visible = false;
			// 
			// mStatusLabel
			// 
			this.mStatusLabel.AutoToolTip = true;
			this.mStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.mStatusLabel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mStatusLabel.Name = "mStatusLabel";
			this.mStatusLabel.Size = new System.Drawing.Size(529, 17);
			this.mStatusLabel.Spring = true;
			this.mStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mNumSelectedMessagesStatusLabel
			// 
			this.mNumSelectedMessagesStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.mNumSelectedMessagesStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.mNumSelectedMessagesStatusLabel.Name = "mNumSelectedMessagesStatusLabel";
			this.mNumSelectedMessagesStatusLabel.Size = new System.Drawing.Size(146, 17);
			this.mNumSelectedMessagesStatusLabel.Text = "NUM_SELECTED_MESSAGES";
			// 
			// mNumMessagesStatusLabel
			// 
			this.mNumMessagesStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.mNumMessagesStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.mNumMessagesStatusLabel.Name = "mNumMessagesStatusLabel";
			this.mNumMessagesStatusLabel.Size = new System.Drawing.Size(91, 17);
			this.mNumMessagesStatusLabel.Text = "NUM_MESSAGES";
			// 
			// mNumFilesStatusLabel
			// 
			this.mNumFilesStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
			this.mNumFilesStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.mNumFilesStatusLabel.Name = "mNumFilesStatusLabel";
			this.mNumFilesStatusLabel.Size = new System.Drawing.Size(66, 17);
			this.mNumFilesStatusLabel.Text = "NUM_FILES";
			// 
			// mToolStripProgressBar
			// 
			this.mToolStripProgressBar.Name = "mToolStripProgressBar";
			this.mToolStripProgressBar.Size = new System.Drawing.Size(100, 16);
			this.mToolStripProgressBar.Visible = false;
			// 
			// mUltraTabControl
			// 
			this.mUltraTabControl.Controls.Add(this.mSharedPage);
			this.mUltraTabControl.Controls.Add(this.mAnalyzerDocumentTabPage);
			this.mUltraTabControl.Controls.Add(this.mWorkspaceTabPage);
			this.mUltraTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mUltraTabControl.Appearance.FontData.Name = this.Font.Name;
			this.mUltraTabControl.Appearance.FontData.SizeInPoints = this.Font.SizeInPoints;
			this.mUltraTabControl.TabPadding = new System.Drawing.Size(5, 3);
			this.mUltraTabControl.Location = new System.Drawing.Point(0, 0);
			this.mUltraTabControl.Name = "mUltraTabControl";
			this.mUltraTabControl.SharedControlsPage = this.mSharedPage;
			this.mUltraTabControl.Size = new System.Drawing.Size(847, 289);
			this.mUltraTabControl.TabIndex = 1;
			ultraTab1.TabPage = this.mAnalyzerDocumentTabPage;
			ultraTab1.Text = "ANALYZER_DOCUMENT";
			ultraTab1.Visible = false;
			ultraTab2.TabPage = this.mWorkspaceTabPage;
			ultraTab2.Text = "tab1";
			this.mUltraTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
				ultraTab1,
				ultraTab2});
			this.mUltraTabControl.Visible = false;
			this.mUltraTabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.mUltraTabControl_SelectedTabChanged);
			this.mUltraTabControl.Click += new System.EventHandler(this.mUltraTabControl_Click);
			// 
			// mSharedPage
			// 
			this.mSharedPage.Location = new System.Drawing.Point(-10000, -10000);
			this.mSharedPage.Name = "mSharedPage";
			this.mSharedPage.Size = new System.Drawing.Size(843, 263);
			// 
			// mWorkspaceTabPage
			// 
			this.mWorkspaceTabPage.Controls.Add(this.mWorkspaceMessagesControl);
			this.mWorkspaceTabPage.Location = new System.Drawing.Point(1, 23);
			this.mWorkspaceTabPage.Name = "mWorkspaceTabPage";
			this.mWorkspaceTabPage.Size = new System.Drawing.Size(843, 263);
			// 
			// mWorkspaceMessagesControl
			// 
			this.mWorkspaceMessagesControl.BackColor = System.Drawing.Color.Transparent;
			this.mWorkspaceMessagesControl.DisplayMode = default(AnalyzerUI.DisplayMode);
			this.mWorkspaceMessagesControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mWorkspaceMessagesControl.Location = new System.Drawing.Point(0, 0);
			this.mWorkspaceMessagesControl.Name = "mWorkspaceMessagesControl";
			this.mWorkspaceMessagesControl.Padding = new System.Windows.Forms.Padding(3);
			this.mWorkspaceMessagesControl.ShowAnalyzedFiles = true;
			this.mWorkspaceMessagesControl.ShowButtons = true;
			this.mWorkspaceMessagesControl.Size = new System.Drawing.Size(843, 263);
			this.mWorkspaceMessagesControl.TabIndex = 1;
			// 
			// mWorkspaceAnalyzerManager
			// 
			this.mWorkspaceAnalyzerManager.MessagesControl = this.mWorkspaceMessagesControl;
			// 
			// AnalyzerPane
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mUltraTabControl);
			this.Controls.Add(this.mStatusStrip);
			this.Name = "AnalyzerPane";
			this.Size = new System.Drawing.Size(847, 311);
			this.mAnalyzerDocumentTabPage.ResumeLayout(false);
			this.mStatusStrip.ResumeLayout(false);
			this.mStatusStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mUltraTabControl)).EndInit();
			this.mUltraTabControl.ResumeLayout(false);
			this.mWorkspaceTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		//=====================================
		//	TabData. This object stores the AnalyzerManager and TabPage

		class TabData
		{
			private Infragistics.Win.UltraWinTabControl.UltraTabPageControl mTabPage;
			private AnalyzerUI.AnalyzerUIManager mAnalyzerManager;

			public Infragistics.Win.UltraWinTabControl.UltraTabPageControl TabPage
			{
				get { return this.mTabPage; }
				set { this.mTabPage = value; }
			}

			public AnalyzerUI.AnalyzerUIManager AnalyzerManager
			{
				get { return this.mAnalyzerManager; }
				set { this.mAnalyzerManager = value; }
			}
		}

		//=====================================
		//	ModifyIgnoredMessagesUndoItem. This object stops the UI from being refreshed when undoing or redoing edits.

		class ModifyIgnoredMessagesInSequenceFileUndoItem : IUndoItem
		{
			private readonly IUndoItem mUndoItem;

			public ModifyIgnoredMessagesInSequenceFileUndoItem(IUndoItem undoItem)
			{
				// Disable automatic refreshing of the sequence editor's main window when undo or redoing an edit performed within this Analyzer pane.
				// Instead, explicitly refresh the main window after the undo or redo. Here we avoid refreshing the main window's DocumentUI when 
				// undoing or redoing actions from this pane because it will cause the currently edited UI to close.
				undoItem.RefreshEnabled = false;
				mUndoItem = undoItem;
			}

			public bool CanRedo => mUndoItem.CanRedo;
			public bool CanUndo => mUndoItem.CanUndo;
			public PropertyObjectFile EditedFile => mUndoItem.EditedFile;
			public PropertyObject[] EditedObjects => mUndoItem.EditedObjects;
			public int PostEditChangeCount => mUndoItem.PostEditChangeCount;
			public Locations PostEditLocations => mUndoItem.PostEditLocations;
			public int PreEditChangeCount => mUndoItem.PreEditChangeCount;
			public Locations PreEditLocations => mUndoItem.PreEditLocations;

			public void Redo()
			{
				mUndoItem.Redo();
				this.RefreshAfterUndoOrRedo();
			}

			private void RefreshAfterUndoOrRedo()
			{
				// Refreshing the Main SeqEdit Window will cause the currently edited UI to close.
				// Here we avoid refreshing the main window's DocumentUI when undoing or redoing actions from this pane.
				// Since all edits performed within this pane are to sequence files we need to Update the Open Sequence Files.
				MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.kRefreshDocumentUI);
			}

			public string RedoDescription => mUndoItem.RedoDescription;
			public EditKinds RedoEditKind => mUndoItem.RedoEditKind;

			public bool RefreshEnabled
			{
				get => true;
				set => throw new NotSupportedException();
			}

			public void Undo()
			{
				mUndoItem.Undo();
				this.RefreshAfterUndoOrRedo();
			}

			public string UndoDescription => mUndoItem.UndoDescription;
			public EditKinds UndoEditKind => mUndoItem.UndoEditKind;

			public UndoStack UndoStack
			{
				get => mUndoItem.UndoStack;
				set => mUndoItem.UndoStack = value;
			}
		}
	}
}
