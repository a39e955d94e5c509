/*
 * Shows step property settings as a category tree on the left and the matching settings panel on
 * the right of a split container. Each tree node's Tag holds a category, which GetSettingsPanel
 * maps to a panel property. That property creates the panel on first use, adds it to the right
 * pane through AddSettingsPanel, and remembers a failed creation so the panel is not built again.
 * Selecting a node hides every other panel and shows the chosen one. Refresh, help and visibility
 * requests go to the selected panel only, while applicability and selected-step changes go to
 * every panel already added. Splitter and additional-results layout live in a StepPropertyLayout
 * that GetLayout and SetLayout read and write.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeqEdit
{
	/// <summary>
	/// Panels are built lazily, so a category the user never opens and that no search or lookup
	/// touches never has its panel created.
	/// </summary>
	internal class StepPropertiesSettingsCtrl : TabPageContainerCtrlBase, IHelpSupport
	{
		/// <summary>
		/// Kept from Initialize so the public Select methods can jump to these two categories
		/// without searching the tree.
		/// </summary>
		private TreeNode mCustomPropertiesNode;
		private TreeNode mGeneralPropertiesNode;
		/// <summary>
		/// Starts as the default layout and is replaced by SetLayout; its additional-results part
		/// is applied when that panel is first created.
		/// </summary>
		private StepPropertyLayout mPropertyLayout;

		/// <summary>
		/// Each panel field stays null until its property is first read, and stays null if creation
		/// throws.
		/// </summary>
		private StepPropGeneralSettingsCtrl mGeneralSettingsPanel;
		private StepPropRunSettingsCtrl mRunSettingsPanel;
		private StepPropLoopSettingsCtrl mLoopSettingsPanel;
		private StepPropPostActionSettingsCtrl mPostActionSettingsPanel;
		private StepPropSwitchSettingsCtrl mSwitchSettingsPanel;
		private StepPropSyncSettingsCtrl mSyncSettingsPanel;
		private StepPropExprSettingsCtrl mExprSettingsPanel;
		private StepPropPrecondSettingsCtrl mPrecondSettingsPanel;
		private StepPropRequirementsSettingsCtrl mRequirementsSettingsPanel;
		private StepPropAdditionalResultsSettingsCtrl mAdditionalResultsSettingsPanel;
		private StepPropCustomPropCtrl mCustomSettingsPanel;

		/// <summary>
		/// A flag is set when its panel's constructor or initialization throws. Nothing in this
		/// class clears it, so the matching panel property returns null from then on, and the error
		/// is shown only once.
		/// </summary>
		private bool mGeneralSettingsPanelCreationFailed;
		private bool mRunSettingsPanelCreationFailed;
		private bool mLoopSettingsPanelCreationFailed;
		private bool mPostActionSettingsPanelCreationFailed;
		private bool mSwitchSettingsPanelCreationFailed;
		private bool mSyncSettingsPanelCreationFailed;
		private bool mExprSettingsPanelCreationFailed;
		private bool mPrecondSettingsPanelCreationFailed;
		private bool mRequirementsSettingsPanelCreationFailed;
		private bool mAdditionalResultsSettingsPanelCreationFailed;
		private bool mCustomSettingsPanelCreationFailed;

		/// <summary>
		/// Values are stored in TreeNode.Tag by CreateTreeNode and unboxed again in
		/// GetSettingsPanel.
		/// </summary>
		private enum StepPropertiesCategory
		{
			General,
			RunOptions,
			LoopOptions,
			PostActions,
			Switching,
			Synchronization,
			Expressions,
			Preconditions,
			Requirements,
			AdditionalResults,
			Custom
		};

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public StepPropertiesSettingsCtrl()
		{
			InitializeComponent();
			// The image list is replaced only at run time. Index 0, a blank icon, is used for
			// unselected nodes and index 1, an arrow, for the selected node. This overrides the
			// designer's SelectedImageIndex of 0.
			if (!DesignMode)
			{
				mTreeViewImageList.Images.Clear();
				mTreeViewImageList.Images.Add(TSImages.ImageList.Images["ni_blank.ico"]);
				mTreeViewImageList.Images.Add(TSImages.ImageList.Images["ArrowRight.ico"]);
				mTreeView.ImageIndex = 0;
				mTreeView.SelectedImageIndex = 1;
			}
			// Gives a splitter position of 50 until SetLayout supplies a saved layout.
			mPropertyLayout = GetDefaultLayout();
		}

		#endregion

		#region Panel Creation

		/// <summary>
		/// Does nothing if the panel already exists or an earlier attempt failed, so it can be
		/// called on every property read.
		/// </summary>
		private void CreateSettingsPanel<T>(ref T field, ref bool creationFailed)
			where T : StepPropBaseSettingsCtrl, new()
		{
			if (field == null && !creationFailed)
			{
				// A wait cursor is shown while the panel is constructed and added, since that may
				// take noticeable time.
				using (new AutoWaitCursor(Cursors.WaitCursor))
				{
					try
					{
						field = new T();
						InitializePanel(field);
					}
					catch (Exception e)
					{
						// On failure the exception is shown, the field is left null and the flag
						// is set, so the caller gets null and later reads skip creation.
						SeqEdit.MainForm.DisplayException(e);
						field = null;
						creationFailed = true;
					}
				}
			}
		}

		private void CreateGeneralSettingsPanel()
		{
			CreateSettingsPanel(ref mGeneralSettingsPanel, ref mGeneralSettingsPanelCreationFailed);
		}

		private void CreateRunOptionsSettingsPanel()
		{
			CreateSettingsPanel(ref mRunSettingsPanel, ref mRunSettingsPanelCreationFailed);
		}

		private void CreateLoopOptionsSettingsPanel()
		{
			CreateSettingsPanel(ref mLoopSettingsPanel, ref mLoopSettingsPanelCreationFailed);
		}

		private void CreatePostActionsSettingsPanel()
		{
			CreateSettingsPanel(ref mPostActionSettingsPanel, ref mPostActionSettingsPanelCreationFailed);
		}

		private void CreateSwitchingSettingsPanel()
		{
			CreateSettingsPanel(ref mSwitchSettingsPanel, ref mSwitchSettingsPanelCreationFailed);
		}

		private void CreateSynchronizationSettingsPanel()
		{
			CreateSettingsPanel(ref mSyncSettingsPanel, ref mSyncSettingsPanelCreationFailed);
		}

		private void CreateExpressionsSettingsPanel()
		{
			CreateSettingsPanel(ref mExprSettingsPanel, ref mExprSettingsPanelCreationFailed);
		}

		private void CreatePreconditionsSettingsPanel()
		{
			CreateSettingsPanel(ref mPrecondSettingsPanel, ref mPrecondSettingsPanelCreationFailed);
		}

		private void CreateRequirementsSettingsPanel()
		{
			CreateSettingsPanel(ref mRequirementsSettingsPanel, ref mRequirementsSettingsPanelCreationFailed);
		}

		private void CreateAdditionalResultsSettingsPanel()
		{
			// The panel's state is read before creation so the stored layout is applied only by
			// the call that actually creates the panel. An existing panel gets a new layout
			// through SetLayout instead. If creation fails, the panel stays null and nothing is
			// applied.
			bool firstTime = (mAdditionalResultsSettingsPanel == null);
			CreateSettingsPanel(ref mAdditionalResultsSettingsPanel, ref mAdditionalResultsSettingsPanelCreationFailed);
			if (firstTime && mAdditionalResultsSettingsPanel != null)
				mAdditionalResultsSettingsPanel.SetLayout(mPropertyLayout.mAdditionalResultsPanelLayout);
		}

		private void CreateCustomPropertiesSettingsPanel()
		{
			CreateSettingsPanel(ref mCustomSettingsPanel, ref mCustomSettingsPanelCreationFailed);
		}
		#endregion

		#region Panel Properties

		/// <summary>
		/// Each panel property below triggers creation on read and returns null when creation has
		/// failed.
		/// </summary>
		private StepPropGeneralSettingsCtrl GeneralSettingsPanel
		{
			get
			{
				CreateGeneralSettingsPanel();
				return mGeneralSettingsPanel;
			}
		}

		private StepPropRunSettingsCtrl RunOptionsSettingsPanel
		{
			get
			{
				CreateRunOptionsSettingsPanel();
				return mRunSettingsPanel;
			}
		}

		private StepPropLoopSettingsCtrl LoopOptionsSettingsPanel
		{
			get
			{
				CreateLoopOptionsSettingsPanel();
				return mLoopSettingsPanel;
			}
		}

		private StepPropPostActionSettingsCtrl PostActionsSettingsPanel
		{
			get
			{
				CreatePostActionsSettingsPanel();
				return mPostActionSettingsPanel;
			}
		}

		private StepPropSwitchSettingsCtrl SwitchingSettingsPanel
		{
			get
			{
				CreateSwitchingSettingsPanel();
				return mSwitchSettingsPanel;
			}
		}

		private StepPropSyncSettingsCtrl SynchronizationSettingsPanel
		{
			get
			{
				CreateSynchronizationSettingsPanel();
				return mSyncSettingsPanel;
			}
		}

		private StepPropExprSettingsCtrl ExpressionsSettingsPanel
		{
			get
			{
				CreateExpressionsSettingsPanel();
				return mExprSettingsPanel;
			}
		}

		private StepPropPrecondSettingsCtrl PreconditionsSettingsPanel
		{
			get
			{
				CreatePreconditionsSettingsPanel();
				return mPrecondSettingsPanel;
			}
		}

		private StepPropRequirementsSettingsCtrl RequirementsSettingsPanel
		{
			get
			{
				CreateRequirementsSettingsPanel();
				return mRequirementsSettingsPanel;
			}
		}

		private StepPropAdditionalResultsSettingsCtrl AdditionalResultsSettingsPanel
		{
			get
			{
				CreateAdditionalResultsSettingsPanel();
				return mAdditionalResultsSettingsPanel;
			}
		}

		private StepPropCustomPropCtrl CustomPropertiesSettingsPanel
		{
			get
			{
				CreateCustomPropertiesSettingsPanel();
				return mCustomSettingsPanel;
			}
		}
		#endregion

		#region Utility and Helper Methods

		/// <summary>
		/// Adding the panel also initializes it with the translator and TestStand data, which is
		/// done in AddSettingsPanel.
		/// </summary>
		private void InitializePanel(StepPropBaseSettingsCtrl panel)
		{
			AddSettingsPanel(panel);
		}


		/// <summary>
		/// Reading the panel property here creates the panel, so any caller that walks all nodes
		/// creates all panels. A tag outside the enum's cases returns null.
		/// </summary>
		private StepSettingsPanel GetSettingsPanel(TreeNode treeNode)
		{
			StepSettingsPanel settingsPanel = null;
			switch ((StepPropertiesCategory)treeNode.Tag)
			{
				case StepPropertiesCategory.General:
					settingsPanel = GeneralSettingsPanel;
					break;
				case StepPropertiesCategory.RunOptions:
					settingsPanel = RunOptionsSettingsPanel;
					break;
				case StepPropertiesCategory.LoopOptions:
					settingsPanel = LoopOptionsSettingsPanel;
					break;
				case StepPropertiesCategory.PostActions:
					settingsPanel = PostActionsSettingsPanel;
					break;
				case StepPropertiesCategory.Switching:
					settingsPanel = SwitchingSettingsPanel;
					break;
				case StepPropertiesCategory.Synchronization:
					settingsPanel = SynchronizationSettingsPanel;
					break;
				case StepPropertiesCategory.Expressions:
					settingsPanel = ExpressionsSettingsPanel;
					break;
				case StepPropertiesCategory.Preconditions:
					settingsPanel = PreconditionsSettingsPanel;
					break;
				case StepPropertiesCategory.Requirements:
					settingsPanel = RequirementsSettingsPanel;
					break;
				case StepPropertiesCategory.AdditionalResults:
					settingsPanel = AdditionalResultsSettingsPanel;
					break;
				case StepPropertiesCategory.Custom:
					settingsPanel = CustomPropertiesSettingsPanel;
					break;
			}
			return settingsPanel;
		}

		private TreeNode CreateTreeNode(String text, StepPropertiesCategory category)
		{
			// The text is a resource key that is passed through the translator, so the node shows
			// the localized label.
			TreeNode node = new TreeNode(Translator.Translate(text));
			node.Tag = category;
			return node;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Override of initialize that creates the category tree nodes
		/// and selects the general category.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			#region Create category tree nodes.

			TreeNode generalNode = CreateTreeNode("GENERAL_SETTINGS", StepPropertiesCategory.General);
			TreeNode runOptionsNode = CreateTreeNode("RUN_SETTINGS", StepPropertiesCategory.RunOptions);
			TreeNode loopOptionsNode = CreateTreeNode("LOOP_SETTINGS", StepPropertiesCategory.LoopOptions);
			TreeNode postActionsNode = CreateTreeNode("POSTACTION_SETTINGS", StepPropertiesCategory.PostActions);
			TreeNode switchingNode = CreateTreeNode("SWITCH_SETTINGS", StepPropertiesCategory.Switching);
			TreeNode synchronizationNode = CreateTreeNode("SYNC_SETTINGS", StepPropertiesCategory.Synchronization);
			TreeNode expressionsNode = CreateTreeNode("EXPR_SETTINGS", StepPropertiesCategory.Expressions);
			TreeNode preconditionsNode = CreateTreeNode("PRECOND_SETTINGS", StepPropertiesCategory.Preconditions);
			TreeNode requirementsNode = CreateTreeNode("REQUIREMENTS_SETTINGS", StepPropertiesCategory.Requirements);
			TreeNode additionalResultsNode = CreateTreeNode("ADDITIONAL_RESULTS_SETTINGS", StepPropertiesCategory.AdditionalResults);
			TreeNode customPropertiesNode = CreateTreeNode("CUSTOM_PROPERTIES", StepPropertiesCategory.Custom);
			#endregion

			// The array order is the order in which categories appear in the tree.
			mTreeView.Nodes.AddRange(new TreeNode[]
			{
				generalNode,
				runOptionsNode,
				loopOptionsNode,
				postActionsNode,
				switchingNode,
				synchronizationNode,
				expressionsNode,
				preconditionsNode,
				requirementsNode,
				additionalResultsNode,
				customPropertiesNode
			});
			// Makes the general category the starting selection. Its panel is created and shown
			// through mTreeView_AfterSelect.
			mTreeView.SelectedNode = generalNode;

			mCustomPropertiesNode = customPropertiesNode;
			mGeneralPropertiesNode = generalNode;

			// Make sure the handle for this control is created so it qualifies as
			// a possible site for some context menu items. 
			CreateControl();

		} // Initialize()

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private NationalInstruments.TestStand.SeqEdit.Support.TSSplitContainer mSplitContainer;
		private System.Windows.Forms.TreeView mTreeView;
		private NationalInstruments.TestStand.SeqEdit.Support.AddCustomBorderContainer mTreeViewWithCustomBorderContainer;
		private System.Windows.Forms.ImageList mTreeViewImageList;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise false.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the image list created in InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mSplitContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSSplitContainer();
			this.mTreeView = new System.Windows.Forms.TreeView();
			this.mTreeViewWithCustomBorderContainer = new NationalInstruments.TestStand.SeqEdit.Support.AddCustomBorderContainer();
			this.mTreeViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.mSplitContainer.Panel1.SuspendLayout();
			this.mSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// mSplitContainer
			// 
			this.mSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mSplitContainer.Location = new System.Drawing.Point(4, 4);
			this.mSplitContainer.Name = "mSplitContainer";
			// 
			// mSplitContainer.Panel1
			// 
			this.mSplitContainer.Panel1.Controls.Add(this.mTreeViewWithCustomBorderContainer);
			this.mSplitContainer.Panel1MinSize = 50;
			this.mSplitContainer.Panel2MinSize = 50;
			this.mSplitContainer.Size = new System.Drawing.Size(744, 222);
			this.mSplitContainer.SplitterDistance = 166;
			this.mSplitContainer.TabIndex = 0;
			this.mSplitContainer.Layout += new System.Windows.Forms.LayoutEventHandler(this.mSplitContainer_Layout);
			// 
			// mTreeView
			// 
			this.mTreeView.ImageIndex = 0;
			this.mTreeView.ImageList = this.mTreeViewImageList;
			this.mTreeView.Location = new System.Drawing.Point(0, 0);
			this.mTreeView.Name = "mTreeView";
			this.mTreeView.SelectedImageIndex = 0;
			this.mTreeView.ShowLines = false;
			this.mTreeView.ShowPlusMinus = false;
			this.mTreeView.ShowRootLines = false;
			this.mTreeView.Size = new System.Drawing.Size(166, 222);
			this.mTreeView.TabIndex = 0;
			this.mTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mTreeView_AfterSelect);
			this.mTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.mTreeView_BeforeSelect);
			this.mTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mTreeView_MouseDown);
			// 
			// mTreeViewWithCustomBorderContainer
			//
			this.mTreeViewWithCustomBorderContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mTreeViewWithCustomBorderContainer.Location = new System.Drawing.Point(0, 0);
			this.mTreeViewWithCustomBorderContainer.Name = "mTreeViewContainer";
			this.mTreeViewWithCustomBorderContainer.Size = new System.Drawing.Size(166, 222);
			this.mTreeViewWithCustomBorderContainer.TabIndex = 0;
			this.mTreeViewWithCustomBorderContainer.ChildControl = this.mTreeView;
			// 
			// mTreeViewImageList
			// 
			this.mTreeViewImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.mTreeViewImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.mTreeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// StepPropertiesSettingsCtrl
			// 
			this.AutoScrollMinSize = new System.Drawing.Size(120, 0);
			this.Controls.Add(this.mSplitContainer);
			this.Name = "StepPropertiesSettingsCtrl";
			this.Padding = new System.Windows.Forms.Padding(4);
			this.ResourceStringCategory = "PROPERTIES_SETTINGS";
			this.mSplitContainer.Panel1.ResumeLayout(false);
			this.mSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Each read resolves the panel through GetSettingsPanel, which can create it. The result
		/// is null with no selected node or after a failed creation.
		/// </summary>
		protected StepSettingsPanel SelectedPanel
		{
			get
			{
				TreeNode node = mTreeView.SelectedNode;
				return node != null ? GetSettingsPanel(node) : null;
			}
		}

		#region IHelpSupport Members

		/// <summary>
		/// Lets the client open the TestStand help file at the specified page.
		/// </summary>
		/// <value>
		/// String containing the help file path specification.
		/// </value>
		public string HelpFilePath
		{
			get
			{
				// Help comes from the selected panel when it supports help. Otherwise the path is
				// an empty string.
				IHelpSupport helpSupport = SelectedPanel as IHelpSupport;
				if (helpSupport != null)
				{
					return helpSupport.HelpFilePath;
				}

				return String.Empty;
			}
		}

		/// <summary>
		/// Lets the client open the TestStand help file at the specified page.
		/// </summary>
		/// <value>
		/// Integer containing the specified help ID
		/// </value>
		public int HelpID
		{
			get
			{
				// Falls back to 0 when no selected panel supports help.
				IHelpSupport helpSupport = SelectedPanel as IHelpSupport;
				if (helpSupport != null)
				{
					return helpSupport.HelpID;
				}

				return 0;
			}
		}

		#endregion

		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
		}

		public override void RefreshContents()
		{
			// Only the visible panel is refreshed. Hidden panels are not refreshed here.
			StepSettingsPanel settingsPanel = SelectedPanel;
			if (settingsPanel != null)
			{
				settingsPanel.RefreshContents();
			}
		}

		public override void RefreshAppearance()
		{
			StepSettingsPanel settingsPanel = SelectedPanel;
			if (settingsPanel != null)
			{
				settingsPanel.RefreshAppearance();
			}
		}

		/// <summary>
		/// Selects the custom properties panel.
		/// Used by the Edit Properties menu item.
		/// </summary>
		public void SelectCustomPropertiesPanel()
		{
			mTreeView.SelectedNode = mCustomPropertiesNode;
		}

		/// <summary>
		/// Selects the general properties panel.
		/// </summary>
		public void SelectGeneralPropertiesPanel()
		{
			mTreeView.SelectedNode = mGeneralPropertiesNode;
			if (mGeneralSettingsPanel != null)
				mGeneralSettingsPanel.Focus();
		}

		/// <summary>
		/// Returns a reference to the custom properties tab.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StepPropCustomPropCtrl CustomPropertiesPanel
		{
			get
			{
				return CustomPropertiesSettingsPanel;
			}
		}

		protected override void OnIsApplicableToSelectedStepsChanged()
		{
			// Only panels already in the right pane are updated. A panel created later gets the
			// current value in AddSettingsPanel.
			foreach (Control control in PanelContainerControl.Controls)
			{
				StepSettingsPanel settingsPanel = control as StepSettingsPanel;
				if (settingsPanel != null)
				{
					settingsPanel.IsApplicableToSelectedSteps = IsApplicableToSelectedSteps;
				}
			}
		}

		protected override void OnIsVisibleToUserChanged()
		{
			// Only the selected panel follows the control's visibility. The other panels are
			// marked not visible in mTreeView_BeforeSelect.
			StepSettingsPanel settingsPanel = SelectedPanel;
			if (settingsPanel != null)
			{
				settingsPanel.IsVisibleToUser = IsVisibleToUser;
			}
		}

		protected override void OnSelectedStepsChanged()
		{
			// Panels not yet created are not notified. They are initialized with TestStandData
			// when they are added.
			foreach (Control control in PanelContainerControl.Controls)
			{
				StepSettingsPanel settingsPanel = control as StepSettingsPanel;
				if (settingsPanel != null)
				{
					settingsPanel.NotifySelectedStepsChanged();
				}
			}
		}

		/// <summary>
		/// Walks the categories in tree order and returns the first panel's match, or null if none
		/// matches. Because GetSettingsPanel is used, every panel not yet built is created here.
		/// Nodes whose panel failed to create are skipped.
		/// </summary>
		public override LocationSpec FindLocation(string lookupString, PropertyObjectElements element)
		{
			LocationSpec location = null;
			foreach (TreeNode node in mTreeView.Nodes)
			{
				StepSettingsPanel panel = GetSettingsPanel(node);
				if (panel == null)
					continue;
				location = panel.FindLocation(lookupString, element);
				if (location != null)
					break;
			}
			return location;
		}

		public StepPropertyLayout GetDefaultLayout()
		{
			// A splitter position of 50 puts the divider 50 pixels from the left, which equals the
			// split container's Panel1MinSize.
			return new StepPropertyLayout(50);//initialSplitterPosition=50;
		}

		public StepPropertyLayout GetLayout()
		{
			// Records the live splitter distance and, only if the additional-results panel exists,
			// its current layout. The struct is then returned by value.
			mPropertyLayout.mSplitterPosition = mSplitContainer.SplitterDistance;
			if (mAdditionalResultsSettingsPanel != null)
				mPropertyLayout.mAdditionalResultsPanelLayout = mAdditionalResultsSettingsPanel.GetLayout();
			return mPropertyLayout;
		}

		public void SetLayout(StepPropertyLayout layout)
		{
			// Stored so that an additional-results panel created later picks up this layout when
			// it is first created.
			mPropertyLayout = layout;
			mSplitContainer.SplitterDistance = layout.mSplitterPosition;
			if (mAdditionalResultsSettingsPanel != null)
				mAdditionalResultsSettingsPanel.SetLayout(layout.mAdditionalResultsPanelLayout);
		}

		#region Tree View Event Handlers
		private void mTreeView_BeforeSelect(System.Object sender, TreeViewCancelEventArgs e)
		{
			// Runs while the old node is still selected, so SelectedPanel is the outgoing panel
			// and gets marked not visible.
			if (SelectedPanel != null)
			{
				SelectedPanel.IsVisibleToUser = false;
			}
		}

		private void mTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode selectedNode = e.Node;

			// Clears every node's font so that only the newly selected node is bold.
			foreach (TreeNode node in mTreeView.Nodes)
			{
				node.NodeFont = null;
			}

			selectedNode.NodeFont = new Font(Font, FontStyle.Bold);
			selectedNode.Text = selectedNode.Text;

			// The first selection of a category creates its panel here. If creation failed,
			// SelectPanel receives null and hides all panels.
			StepSettingsPanel settingsPanel = GetSettingsPanel(selectedNode);
			SelectPanel(settingsPanel);

			// The selection has already changed, so SelectedPanel is now the incoming panel, which
			// takes the control's own visibility.
			if (SelectedPanel != null)
			{
				SelectedPanel.IsVisibleToUser = IsVisibleToUser;
			}
		}

		private void SelectPanel(StepSettingsPanel stepSettingsPanel)
		{
			// Adding is skipped if the panel is already in the right pane. The panel is shown and
			// brought to the front before the others are hidden.
			if (stepSettingsPanel != null)
			{
				AddSettingsPanel(stepSettingsPanel);
				stepSettingsPanel.Visible = true;
				stepSettingsPanel.BringToFront();
			}
			// Hides every other control in the right pane. When the argument is null, all of them
			// are hidden.
			foreach (Control control in this.PanelContainerControl.Controls)
			{
				if (control != stepSettingsPanel)
				{
					control.Visible = false;
				}
			}
		}

		private Control PanelContainerControl
		{
			get
			{
				// The right half of the split container holds all settings panels, stacked and
				// filled to the pane.
				return mSplitContainer.Panel2;
			}
		}

		public void AddSettingsPanel(StepSettingsPanel stepSettingsPanel)
		{
			// Each panel is set up once. The Contains check keeps a panel from being initialized
			// again on later selections.
			if (stepSettingsPanel != null && !this.PanelContainerControl.Contains(stepSettingsPanel))
			{
				// The panel is kept hidden and sent to the back so that adding it does not cover
				// the panel currently shown.
				stepSettingsPanel.Visible = false;
				this.PanelContainerControl.Controls.Add(stepSettingsPanel);
				stepSettingsPanel.Dock = DockStyle.Fill;
				stepSettingsPanel.SendToBack();
				// It is made visible briefly because CreateControl does not create handles for a
				// control that is not visible. It is hidden again before Initialize runs.
				stepSettingsPanel.Visible = true;
				stepSettingsPanel.CreateControl();
				stepSettingsPanel.Visible = false;
				stepSettingsPanel.Initialize(Translator, TestStandData);
				// New panels start with the current applicability, because
				// OnIsApplicableToSelectedStepsChanged only reaches panels already added.
				stepSettingsPanel.IsApplicableToSelectedSteps = IsApplicableToSelectedSteps;
			}
		}

		/// <summary>
		/// Returns an object that identifies the specified child.  The object is passed
		/// to GotoChildControl when we want to display a specified control.
		/// </summary>
		/// <param name="childControls">
		/// A stack of controls.  The items in the stack can be used to build an id
		/// which indentifies how to find a child from this control.
		/// </param>
		/// <returns>An object supplied to GotoChildControl.</returns>
		public override object GetChildLocation(Stack childControls)
		{
			// The stack top is expected to be the split container, then its panel, then the
			// settings panel. The settings panel is only peeked, so it stays on the stack for
			// further lookups.
			SplitContainer splitter = (childControls.Pop() as SplitContainer);
			SplitterPanel panel = (childControls.Pop() as SplitterPanel);
			StepSettingsPanel settingsPanel = (childControls.Peek() as StepSettingsPanel);

			TreeNode currentNode = mTreeView.SelectedNode;
			// The current node is checked first to avoid a search. The fallback walk goes through
			// GetSettingsPanel and so can create panels. The method returns null when no node maps
			// to the panel.
			if (currentNode != null && GetSettingsPanel(currentNode) == settingsPanel)
				return currentNode;
			else
			{
				foreach (TreeNode treeNode in mTreeView.Nodes)
				{
					StepSettingsPanel treeSettingsPanel = GetSettingsPanel(treeNode);
					if (treeSettingsPanel == settingsPanel)
						return treeNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Activates the specified child control using the specified identification object.
		/// GetChildLocation is used to retrieve the identication object.
		/// </summary>
		/// <param name="childLocation">
		/// Value returned by GetChildLocation that identifies the child.
		/// </param>
		/// <returns>The control that was activated.</returns>
		public override Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
		{
			TreeNode node = childLocation as TreeNode;
			// Selecting the node runs the Before and After select handlers, which switch panels. A
			// null location clears the selection, so null is returned. The selection arguments are
			// not changed here.
			mTreeView.SelectedNode = node;
			return SelectedPanel;
		}
		#endregion

		private void mTreeView_MouseDown(object sender, MouseEventArgs e)
		{
			TreeNode node = mTreeView.GetNodeAt(e.Location);
			if (node != null)
			{
				// A click selects a node only inside the node's label bounds, not anywhere in its
				// row.
				if (node.Bounds.Contains(e.Location))
				{
					mTreeView.SelectedNode = node;
				}
			}
		}

		private void mSplitContainer_Layout(object sender, LayoutEventArgs e)
		{
			// If we don't do this then the splitter will jump when you maximize the window.
			int maxLeftWidth = mSplitContainer.Width - mSplitContainer.Panel2MinSize;
			// Keeps the right pane at least Panel2MinSize wide. For example, with a width of 300
			// and a minimum of 50, the limit is 250, so a splitter distance of 280 is pulled back
			// to 250. Widths at or below the minimum are left alone.
			if (maxLeftWidth > 0 && mSplitContainer.SplitterDistance > maxLeftWidth)
				mSplitContainer.SplitterDistance = maxLeftWidth;
		}

	} // StepPropertiesSettingsCtrl

	/// <summary>
	/// Serializable struct used to store info about the StepPropertiesTabPageCtrl.
	/// </summary>
	[Serializable]
	public struct StepPropertyLayout
	{
		/// <summary>
		/// This is the splitter distance in pixels, applied to the split container by SetLayout.
		/// </summary>
		public int mSplitterPosition;
		public AdditionalResultsUserControl.AdditionalResultsPanelLayout mAdditionalResultsPanelLayout;

		public StepPropertyLayout(int splitterPosition)
		{
			mSplitterPosition = splitterPosition;
			// A layout built with this constructor always carries a freshly created
			// additional-results layout.
			mAdditionalResultsPanelLayout = new AdditionalResultsUserControl.AdditionalResultsPanelLayout();
		}
	}
}
