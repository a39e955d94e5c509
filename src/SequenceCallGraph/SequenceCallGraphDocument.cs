/*
 * Shows a sequence call hierarchy as a document window with three dockable panes: a graph view, a
 * legend view and an overview that tracks the graph view, plus a legend view that is never shown
 * and is used only for printing. The graph contents, the layout options and the node operations
 * live in one SeqCallGraphUpdater, and this class passes toolbar clicks, context menus, history
 * navigation and file notifications through to it. Toolbar tools are declared once in
 * InitializeToolbar, and a DocumentToolbarUpdater computes their captions and enabled states
 * through callbacks that read the current selection. The dock layout is copied from a static
 * stream that CreateInitialLayout fills from a throwaway instance. The constructor's order
 * matters: designer components first, then the views, then the updater, then the toolbar, and
 * docking before the saved layout is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.Controls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;

namespace SeqEdit.SequenceCallGraph
{
	/// <summary>
	/// Document form for one call hierarchy, which also answers help queries through IHelpSupport.
	/// Most public commands only check the selection and then delegate to mSeqCallGraphUpdater or
	/// to a selected node.
	/// </summary>
	public class SequenceCallGraphDocument : DocumentBase, IHelpSupport
	{
		/// <summary>
		/// Dock pane content that holds the main graph view and the top toolbar dock area, so the
		/// document's toolbar sits inside the graph pane.
		/// </summary>
		public System.Windows.Forms.UserControl mGraphContainer;
		private SeqCallGraphGoView mGraphGoView;
		public System.Windows.Forms.UserControl mLegendContainer;
		/// <summary>
		/// Read-only legend shown in the legend pane. It is built with true as the second
		/// constructor argument, like mHiddenLegendGoView.
		/// </summary>
		private SeqCallGraphGoView mLegendGoView;
		public System.Windows.Forms.UserControl mGraphOverviewContainer;
		/// <summary>
		/// Overview whose Observed view is set to mGraphGoView in InitializeGoGraphComponents, so
		/// it always reflects the main graph.
		/// </summary>
		private SeqCallGoOverview mGoOverview;
        /// <summary>
        /// Configured like mLegendGoView but never added to any container. PrintGraph prints it
        /// after the main graph, so it is used only for the printed legend.
        /// </summary>
        private SeqCallGraphGoView mHiddenLegendGoView;

		/// <summary>
		/// Hover tooltip over mGraphGoView, whose content comes from
		/// mObjectToolTip_QueryHasToolTip. Deactivate hides it.
		/// </summary>
		private NationalInstruments.TestStand.TSUtils.TSToolTip mObjectToolTip;
		/// <summary>
		/// Bridge between the toolbars manager and this class. It calls GetToolItemInfo,
		/// GetNonCommandListToolItemInfo and OnToolbarItemClick, which InitializeToolbar assigns to
		/// it.
		/// </summary>
		private DocumentToolbarUpdater mToolbarUpdater;

        /// <summary>
        /// Created in InitializeComponent and docked within mGraphContainer by
        /// InitializeDynamicallyCreatedComponents. It holds the SEQCALLGRAPH toolbar and the hidden
        /// CONTEXT_MENUS toolbar.
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager mSequenceCallGraphDocumentToolbarsManager;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea mToolbarDockAreaTop;

        /// <summary>
        /// Owns the graph state. The layout options, node expansion, history display info and node
        /// moving all go through this one instance, which Dispose releases.
        /// </summary>
        [NonSerialized]
		private SeqCallGraphUpdater mSeqCallGraphUpdater;

		private static Icon sSeqFileGraphDocIcon = null;
		/// <summary>
		/// Loads the icon once on first use and shares it across every instance. Layout-only
		/// instances never read it.
		/// </summary>
		private static Icon DocumentIcon	{	get	{	if (sSeqFileGraphDocIcon == null)	{ sSeqFileGraphDocIcon = MainForm.GetIconFromTSIconFile("ni_Hierarchy_View.ico");}	return sSeqFileGraphDocIcon; }	}

        /// <summary>
        /// Page setup shared by every call graph document, because it is backed by the static
        /// mPageSetupInfo.
        /// </summary>
        public static PageSetupInfo DefaultPageSetupInfo { get { return mPageSetupInfo; } set { mPageSetupInfo = value; } }

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Dock manager for the three panes. Its state is saved to and loaded from
		/// CurrentDockLayout.
		/// </summary>
		public Infragistics.Win.UltraWinDock.UltraDockManager mDockManager;
		public Infragistics.Win.UltraWinDock.UnpinnedTabArea _SeqCallGraphDocUnpinnedTabAreaLeft;
		public Infragistics.Win.UltraWinDock.UnpinnedTabArea _SeqCallGraphDocUnpinnedTabAreaRight;
		public Infragistics.Win.UltraWinDock.UnpinnedTabArea _SeqCallGraphDocUnpinnedTabAreaTop;
		public Infragistics.Win.UltraWinDock.UnpinnedTabArea _SeqCallGraphDocUnpinnedTabAreaBottom;
		public Infragistics.Win.UltraWinDock.AutoHideControl _SeqCallGraphDocAutoHideControl;

		public override Infragistics.Win.UltraWinDock.UltraDockManager DockManager
		{
			get
			{
				return mDockManager;
			}
		}

        internal Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ToolbarManager
		{
			get
			{
                return mSequenceCallGraphDocumentToolbarsManager;
			}
		}

		/// <summary>
		/// Dock layout that new documents copy. It stays null until SaveDockLayoutAsCurrent runs,
		/// and each save replaces it with a new stream, so only documents created afterwards see
		/// the change.
		/// </summary>
		public static MemoryStream CurrentDockLayout = null;
		/// <summary>
		/// Editing flag shared by all call graph documents. It starts true and is changed through
		/// the AllowEditing property, which also pushes the new value to every open graph.
		/// </summary>
		private static bool sAllowEditing = true;
		[NonSerialized]
		private static PageSetupInfo mPageSetupInfo = new PageSetupInfo(new System.Drawing.Printing.PrintDocument());

        /// <summary>
        /// Pass true only to build a layout template, as CreateInitialLayout does. Such an instance
        /// skips the icon, the off-screen container placement and the loading of the saved layout.
        /// </summary>
        public SequenceCallGraphDocument(bool creatingForInitialLayout)
		{
			// Must come first, because it creates the components container, the dock manager, the
			// toolbars manager and the top dock area that every later step uses.
			InitializeComponent();

			// Creates the views and containers and moves the toolbar dock area into the graph
			// container. It needs the toolbars manager from InitializeComponent.
			InitializeDynamicallyCreatedComponents();

			// The updater is built from the three views, so the views must exist first.
			InitializeGoGraphComponents();

			// Registers all tools and reads the static AllowEditing value for the state button.
			InitializeToolbar();

			SetSizeToDefault();

			if (!creatingForInitialLayout)
			{
				this.Icon = DocumentIcon;

				// Each container is put at (-10000, -10000) with a size of 1000 by 1000 before
				// docking and before the saved layout is applied.
				mGraphContainer.Location = new Point(-10000, -10000);
				mGraphContainer.Size = new Size(1000, 1000);

				mLegendContainer.Location = new Point(-10000, -10000);
				mLegendContainer.Size = new Size(1000, 1000);

				mGraphOverviewContainer.Location = new Point(-10000, -10000);
				mGraphOverviewContainer.Size = new Size(1000, 1000);
			}

			// Shared settings are applied first, and the lines after them override floating,
			// double-click and close-button behavior for this document.
			MainForm.SetStandardDockManagerSettings(mDockManager);
			AddStandardDocumentBaseDockManagerEventHandlers();
			mDockManager.DefaultPaneSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
			mDockManager.DefaultPaneSettings.DoubleClickAction = Infragistics.Win.UltraWinDock.PaneDoubleClickAction.TogglePinned;
			mDockManager.ShowCloseButton = false;

			// Docks the containers and gives each pane a key equal to its container's Name. The
			// panes must exist before LoadDockLayoutFromCurrent applies the saved layout to them.
			AddControlsToDockManager();

			if (!creatingForInitialLayout)
			{
				// Does nothing if CurrentDockLayout is still null, as happens when no initial
				// layout has been created.
				LoadDockLayoutFromCurrent();			
				// The graph pane is treated as the last active pane of a new document.
				mLastActivePaneControl = mGraphContainer;
			}

            mGraphGoView.MouseUp += this.mGraphGoView_MouseUp;
            mGoOverview.MouseUp += this.mGoOverview_MouseUp;

			// The tooltip is given the components container, so Dispose releases it with the other
			// designer components.
			mObjectToolTip = new NationalInstruments.TestStand.TSUtils.TSToolTip(mGraphGoView, components, new NationalInstruments.TestStand.TSUtils.TSToolTip.QueryHasToolTipDelegate2(mObjectToolTip_QueryHasToolTip));
		}

		/// <summary>
		/// Passes the graph container to MainForm.ShowDockablePane with true as the last argument.
		/// The legend and overview versions below differ only in the container they pass.
		/// </summary>
		public void ShowGraphPane()
		{
			MainForm.ShowDockablePane(this, mDockManager, mGraphContainer, true);
		}

		public void ShowLegendPane()
		{
			MainForm.ShowDockablePane(this, mDockManager, mLegendContainer, true);
		}

		public void ShowOverviewPane()
		{
			MainForm.ShowDockablePane(this, mDockManager, mGraphOverviewContainer, true);
		}

		#region Toolbar Related Code
		/// <summary>
		/// Declares the tool definitions, the popup menu contents and the toolbars as three lists,
		/// then hands them to the updater. Every key used in a popup menu or toolbar must be
		/// defined in the category lists with the tool type that the casts below expect.
		/// </summary>
		private void InitializeToolbar()
		{
			// The updater calls back into this class for captions, list contents and clicks, so
			// these three delegates must be set before any toolbar update.
			mToolbarUpdater = new DocumentToolbarUpdater(mSequenceCallGraphDocumentToolbarsManager);
			mToolbarUpdater.GetToolItemInfo = new DocumentToolbarUpdater.GetToolItemInfoCallback(GetToolItemInfo);
			mToolbarUpdater.GetNonCommandListToolItemInfo = new DocumentToolbarUpdater.GetNonCommandListToolItemInfoCallback(GetNonCommandListToolItemInfo);
			mToolbarUpdater.ToolClick = new DocumentToolbarUpdater.ToolClickCallback(OnToolbarItemClick);

			// Tool definitions grouped by category, each giving a key, a tool type, a shortcut and
			// an optional icon. Print is the only tool here with a shortcut (Ctrl+P).
			List<MenuManager.TSMenuCategoryInfo> menus = new List<MenuManager.TSMenuCategoryInfo>()
			{
				new MenuManager.TSMenuCategoryInfo
				(
					"View",
					new List<MenuManager.TSMenuItemInfo>()
					{
						new MenuManager.TSMenuItemInfo("VIEW_GRAPH_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("VIEW_LEGEND_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("VIEW_OVERVIEW_PANE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("HIERARCHY_VIEW_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("NAV_BACK", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\nav_back.ico"),
						new MenuManager.TSMenuItemInfo("NAV_FORWARD", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\nav_forward.ico"),
						new MenuManager.TSMenuItemInfo("NAV_BACK_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("NAV_FORWARD_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null)
					}
				),
                new MenuManager.TSMenuCategoryInfo
                (
                    "Top Level",
                    new List<MenuManager.TSMenuItemInfo>()
                    {
                        new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_GRAPH_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null),
                        new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_GRAPH_NODE_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null),
                        new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_GRAPH_EXPRESSION_NODE_CONTEXT_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null)
                    }
                ),
				new MenuManager.TSMenuCategoryInfo
				(
					"Sequence Hierarchy",
					new List<MenuManager.TSMenuItemInfo>()
					{
						new MenuManager.TSMenuItemInfo("PAGE_SETUP", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("PRINT_PREVIEW", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\ni_Print Preview.ico"),
						new MenuManager.TSMenuItemInfo("PRINT", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.CtrlP, null, "NI_SequenceEditor\\Toolbars\\ni_Print.ico"),
						new MenuManager.TSMenuItemInfo("GRAPH_LAYOUT_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("GRAPH_DIRECTION_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_GRAPH_LAYOUT", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_GRAPH_DIRECTION", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, null),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_EXPAND_ALL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\ni_Expand All.ico"),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_COLLAPSE_ALL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\ni_Collapse All.ico"),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_EXPAND_ONE_LEVEL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\ni_Expand One.ico"),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_COLLAPSE_ONE_LEVEL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\ni_Collapse One.ico"),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_ALLOW_EDITING", typeof(Infragistics.Win.UltraWinToolbars.StateButtonTool), Shortcut.None, null, "NI_SequenceEditor\\Toolbars\\EditMode-R.ico", "NI_SequenceEditor\\Toolbars\\EditMode-W.ico"),
						new MenuManager.TSMenuItemInfo("SEQCALLGRAPH_REFRESH", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "NI_SequenceEditor\\StepSettings\\ni_Refresh.ico"),
                        new MenuManager.TSMenuItemInfo("DISPLAY_HIERARCHY_FROM_NODE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, null),
                        new MenuManager.TSMenuItemInfo("NEW_HIERARCHY_FROM_NODE", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "ni_Hierarchy_View.ico"),
                        new MenuManager.TSMenuItemInfo("GOTO_SEQUENCE_CALL", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "SeqAdp.ico"),
                        new MenuManager.TSMenuItemInfo("RECREATE_EXPRESSION_NODE_MENU", typeof(Infragistics.Win.UltraWinToolbars.PopupMenuTool), Shortcut.None, null, "statement.ico"),
                        new MenuManager.TSMenuItemInfo("SPECIFY_SEQUENCE_CALL_EXPRESSIONS", typeof(Infragistics.Win.UltraWinToolbars.ButtonTool), Shortcut.None, null, "statement.ico"),
                        new MenuManager.TSMenuItemInfo("EXPRESSION_NODE_LIST", typeof(Infragistics.Win.UltraWinToolbars.ListTool), Shortcut.None, null, null)
					}
				)
			};

			// Contents of each popup by tool key. Popups nest: NAV_BACK holds NAV_BACK_LIST and
			// SEQCALLGRAPH_GRAPH_LAYOUT holds GRAPH_LAYOUT_LIST, so the popup and its list are
			// defined as separate tools.
			List<MenuManager.TSPopupMenuInfo> popupMenus = new List<MenuManager.TSPopupMenuInfo>()
			{
                new MenuManager.TSPopupMenuInfo("SEQCALLGRAPH_GRAPH_CONTEXT_MENU", new List<MenuManager.TSPopupMenuItemInstanceInfo>()
                    {
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_GRAPH_LAYOUT", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_GRAPH_DIRECTION", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_EXPAND_ALL", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_COLLAPSE_ALL", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_EXPAND_ONE_LEVEL", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_COLLAPSE_ONE_LEVEL", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_ALLOW_EDITING", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("NAV_BACK", true),
                        new MenuManager.TSPopupMenuItemInstanceInfo("NAV_FORWARD", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("PAGE_SETUP", true),
                        new MenuManager.TSPopupMenuItemInstanceInfo("PRINT_PREVIEW", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("PRINT", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("HIERARCHY_VIEW_MENU", true),
                        new MenuManager.TSPopupMenuItemInstanceInfo("SEQCALLGRAPH_REFRESH", true)
				    }                
                ),
               new MenuManager.TSPopupMenuInfo("SEQCALLGRAPH_GRAPH_NODE_CONTEXT_MENU", new List<MenuManager.TSPopupMenuItemInstanceInfo>()
                    {
                        new MenuManager.TSPopupMenuItemInstanceInfo("DISPLAY_HIERARCHY_FROM_NODE", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("NEW_HIERARCHY_FROM_NODE", false),
                        new MenuManager.TSPopupMenuItemInstanceInfo("GOTO_SEQUENCE_CALL", true),
                        new MenuManager.TSPopupMenuItemInstanceInfo("RECREATE_EXPRESSION_NODE_MENU", true)
				    }
                ),
                new MenuManager.TSPopupMenuInfo("SEQCALLGRAPH_GRAPH_EXPRESSION_NODE_CONTEXT_MENU", new List<MenuManager.TSPopupMenuItemInstanceInfo>()
                    {
                        new MenuManager.TSPopupMenuItemInstanceInfo("SPECIFY_SEQUENCE_CALL_EXPRESSIONS", false),
				    }
                ),

				new MenuManager.TSPopupMenuInfo("SEQCALLGRAPH_GRAPH_LAYOUT", new List<MenuManager.TSPopupMenuItemInstanceInfo>() 
				    { 
                        new MenuManager.TSPopupMenuItemInstanceInfo("GRAPH_LAYOUT_LIST", false) 
				    }
                ),
				new MenuManager.TSPopupMenuInfo("SEQCALLGRAPH_GRAPH_DIRECTION", new List<MenuManager.TSPopupMenuItemInstanceInfo>() 
				    { 
                        new MenuManager.TSPopupMenuItemInstanceInfo("GRAPH_DIRECTION_LIST", false) 
				    }
                ),
                new MenuManager.TSPopupMenuInfo("RECREATE_EXPRESSION_NODE_MENU", new List<MenuManager.TSPopupMenuItemInstanceInfo>() 
				    { 
                        new MenuManager.TSPopupMenuItemInstanceInfo("EXPRESSION_NODE_LIST", false) 
				    }
                ),
				new MenuManager.TSPopupMenuInfo("NAV_BACK", new List<MenuManager.TSPopupMenuItemInstanceInfo>() 
				    { 
                        new MenuManager.TSPopupMenuItemInstanceInfo("NAV_BACK_LIST", false) 
				    }
                ),
				new MenuManager.TSPopupMenuInfo("NAV_FORWARD", new List<MenuManager.TSPopupMenuItemInstanceInfo>() 
					{ 
                        new MenuManager.TSPopupMenuItemInstanceInfo("NAV_FORWARD_LIST", false) 
                    }
                ),
				new MenuManager.TSPopupMenuInfo("HIERARCHY_VIEW_MENU", new List<MenuManager.TSPopupMenuItemInstanceInfo>() 
					{ 
                        new MenuManager.TSPopupMenuItemInstanceInfo("VIEW_GRAPH_PANE", false), 
						new MenuManager.TSPopupMenuItemInstanceInfo("VIEW_LEGEND_PANE", false), 
						new MenuManager.TSPopupMenuItemInstanceInfo("VIEW_OVERVIEW_PANE", false) 
                    }
                )
			};

			// The visible SEQCALLGRAPH toolbar, plus CONTEXT_MENUS, which carries the graph and
			// node context menus and is hidden below.
			List<MenuManager.TSToolbarInfo> toolbars = new List<MenuManager.TSToolbarInfo>()
			{
				new MenuManager.TSToolbarInfo
				(
					"SEQCALLGRAPH",
					new List<MenuManager.TSToolbarItemInstanceInfo>()
					{
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_GRAPH_LAYOUT", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_GRAPH_DIRECTION", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_EXPAND_ALL", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_COLLAPSE_ALL", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_EXPAND_ONE_LEVEL", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_COLLAPSE_ONE_LEVEL", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_ALLOW_EDITING", false),
						new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_REFRESH", false)
					},
					null
				),
                new MenuManager.TSToolbarInfo
                (
                    "CONTEXT_MENUS",
                    new List<MenuManager.TSToolbarItemInstanceInfo>()
                    {
                        new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_GRAPH_CONTEXT_MENU", false),
                        new MenuManager.TSToolbarItemInstanceInfo("SEQCALLGRAPH_GRAPH_NODE_CONTEXT_MENU", false)
                    },
                    null
                )
			};

			// Batches every tool change up to EndUpdate into one update.
			mSequenceCallGraphDocumentToolbarsManager.BeginUpdate();

			// The tools exist only after this call, so the key lookups and casts below must follow
			// it. A key registered with a different tool type would make its cast throw
			// InvalidCastException.
			mToolbarUpdater.AddToolbarItems(menus, popupMenus, toolbars);

			((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["SEQCALLGRAPH_ALLOW_EDITING"]).Checked = AllowEditing;
			((Infragistics.Win.UltraWinToolbars.StateButtonTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["SEQCALLGRAPH_ALLOW_EDITING"]).MenuDisplayStyle = Infragistics.Win.UltraWinToolbars.StateButtonMenuDisplayStyle.DisplayCheckmark;
			((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["SEQCALLGRAPH_GRAPH_LAYOUT"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
			((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["SEQCALLGRAPH_GRAPH_DIRECTION"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            ((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["RECREATE_EXPRESSION_NODE_MENU"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            
			((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["NAV_BACK"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
			((Infragistics.Win.UltraWinToolbars.PopupMenuTool)this.mSequenceCallGraphDocumentToolbarsManager.Tools["NAV_FORWARD"]).DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;

			// Gives the hierarchy view menu a caption from the SEQEDIT_MENUS resources for use in
			// customization.
			this.mSequenceCallGraphDocumentToolbarsManager.Tools["HIERARCHY_VIEW_MENU"].SharedProps.CustomizerCaption = MainForm.RString("SEQEDIT_MENUS", "HIERARCHY_VIEW_MENU_CUSTOMIZER");

			// This toolbar only provides the context menu tools and is never shown.
			this.mSequenceCallGraphDocumentToolbarsManager.Toolbars["CONTEXT_MENUS"].Visible = false;

			mSequenceCallGraphDocumentToolbarsManager.EndUpdate();
		}

		/// <summary>
		/// Re-evaluates captions, icons and enabled states through mToolbarUpdater. Callers run it
		/// after changing a layout option, the editing flag or the selection, and before showing a
		/// context menu.
		/// </summary>
		internal void UpdateToolbarItemsState()
		{
			mToolbarUpdater.UpdateToolbarItemsState();
		}

		/// <summary>
		/// Fills info for one tool based on its key. Layout and direction tools get an icon and a
		/// caption made of the tool label, ": " and the current option. For example, with
		/// TreeLayout selected the layout caption ends in the TREE_GRAPH string. Node commands are
		/// enabled from the current selection, and any other key is left to the main form.
		/// </summary>
		private void GetToolItemInfo(Infragistics.Win.UltraWinToolbars.ToolBase currTool, MainForm.NonCommandToolItemInfo info)
		{
			switch (currTool.Key)
			{
				case "SEQCALLGRAPH_GRAPH_LAYOUT":
					// A value that matches neither case leaves info unchanged.
					switch (GraphLayoutOptions)
					{
						case GraphLayoutOptions.LayeredDigraphLayout:
							info.ImageName = "NI_SequenceEditor\\Toolbars\\ni_Layered Layout.ico";
							info.Caption = MainForm.RString("SEQEDIT_MENUS", currTool.Key) + ": " + MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LAYERED_DIGRAPH");
							break;

						case GraphLayoutOptions.TreeLayout:
							info.ImageName = "NI_SequenceEditor\\Toolbars\\ni_Tree Layout.ico";
							info.Caption = MainForm.RString("SEQEDIT_MENUS", currTool.Key) + ": " + MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "TREE_GRAPH");
							break;
					}
					break;
				case "SEQCALLGRAPH_GRAPH_DIRECTION":
					switch (GraphDirection)
					{
						case GraphDirectionOptions.Horizontal:
							info.ImageName = "NI_SequenceEditor\\Toolbars\\ni_Horizontal Layout.ico";
							info.Caption = MainForm.RString("SEQEDIT_MENUS", currTool.Key) + ": " + MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DIRECTION_HORIZONTAL");
							break;

						case GraphDirectionOptions.Vertical:
							info.ImageName = "NI_SequenceEditor\\Toolbars\\ni_Vertical Layout.ico";
							info.Caption = MainForm.RString("SEQEDIT_MENUS", currTool.Key) + ": " + MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DIRECTION_VERTICAL");
							break;
					}
					break;
				case "SEQCALLGRAPH_ALLOW_EDITING":
                    // Enabled only when the engine's CurrentUserHasPrivilege returns true for the
                    // given string. The caption shows the opposite of the current state: when
                    // editing is allowed it reads as the don't-allow command.
                    info.Enabled = MainForm.GetTSEngine().CurrentUserHasPrivilege("*");
					if (AllowEditing)
					{
						info.Caption = MainForm.RString("SEQEDIT_MENUS", "SEQCALLGRAPH_DONT_ALLOW_EDITING");
					}
					else
					{
						info.Caption = MainForm.RString("SEQEDIT_MENUS", "SEQCALLGRAPH_ALLOW_EDITING");
					}
					break;
                case "DISPLAY_HIERARCHY_FROM_NODE":
                    info.Enabled = CanDisplayHierarchyFromNode();
                    break;
                case "NEW_HIERARCHY_FROM_NODE":
                    info.Enabled = IsNormalNodeSelected();
                    break;
                case "GOTO_SEQUENCE_CALL":
                    info.Enabled = CanGotoSequenceCallFromNode();
                    break;
                case "RECREATE_EXPRESSION_NODE_MENU":
                    info.Enabled = SequenceIsCalledByExpression();
                    break;
				default:
					info.Enabled = MainForm.GetMainForm().NonCommandToolShouldBeEnabled(currTool.Key);
					break;
			}
		}

		/// <summary>
		/// Supplies the items for list tools. The layout and direction lists are fixed, the
		/// expression list is built from the current selection, and any other list is filled by the
		/// main form.
		/// </summary>
		private void GetNonCommandListToolItemInfo(Infragistics.Win.UltraWinToolbars.ListTool listTool, List<MainForm.NonCommandToolItemInfo> listItems)
		{
			switch (listTool.Key)
			{
				case "GRAPH_LAYOUT_LIST":
					// OnToolbarItemClick casts the selected index straight to GraphLayoutOptions,
					// so this order must match the enum's numeric values. The same holds for the
					// direction list and GraphDirectionOptions.
					listItems.Add(new MainForm.NonCommandToolItemInfo(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LAYERED_DIGRAPH"), "NI_SequenceEditor\\Toolbars\\ni_Layered Layout.ico", false, true));
					listItems.Add(new MainForm.NonCommandToolItemInfo(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "TREE_GRAPH"), "NI_SequenceEditor\\Toolbars\\ni_Tree Layout.ico", false, true));
					break;
				case "GRAPH_DIRECTION_LIST":
					listItems.Add(new MainForm.NonCommandToolItemInfo(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DIRECTION_HORIZONTAL"), "NI_SequenceEditor\\Toolbars\\ni_Horizontal Layout.ico", false, true));
					listItems.Add(new MainForm.NonCommandToolItemInfo(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "DIRECTION_VERTICAL"), "NI_SequenceEditor\\Toolbars\\ni_Vertical Layout.ico", false, true));
					break;
                case "EXPRESSION_NODE_LIST":
                    // The list is built from the first selected node's incoming links and is empty
                    // when nothing qualifies.
                    GetListOfSequenceCallsByExpression(out List<SeqCallStepInfo> callStepList);
                    if (callStepList != null && callStepList.Count > 0)
                    {
                        foreach (var callStepInfo in callStepList)
                        {
                            var listItem = new MainForm.NonCommandToolItemInfo(callStepInfo.StepName, "SeqAdp.ico", false, true);
                            // Stores the step info on the item so that a click on the
                            // EXPRESSION_NODE_LIST can read it back by SelectedItemIndex.
                            listItem.Value = callStepInfo;
                            listItems.Add(listItem);
                        }
                    }
                    break;
				default:
					List<MainForm.NonCommandToolItemInfo> items = MainForm.GetMainForm().GetNonCommandListToolItemInfo(listTool);
					listItems.AddRange(items);
					break;
			}
		}

		/// <summary>
		/// Dispatches a click by tool key. Keys with no case are ignored here.
		/// </summary>
		private void OnToolbarItemClick(Infragistics.Win.UltraWinToolbars.ToolBase tool)
		{
			switch (tool.Key)
			{
				case "VIEW_GRAPH_PANE":
					ShowGraphPane();
					break;
				case "VIEW_LEGEND_PANE":
					ShowLegendPane();
					break;
				case "VIEW_OVERVIEW_PANE":
					ShowOverviewPane();
					break;
				case "NAV_BACK":
					NavigateHistory(true);
					break;
				case "NAV_FORWARD":
					NavigateHistory(false);
					break;
				case "NAV_BACK_LIST":
					Infragistics.Win.UltraWinToolbars.ListTool navBackList = (Infragistics.Win.UltraWinToolbars.ListTool)tool;
					// Navigates only if the selected index is non-negative and within the current
					// back list. For example, index 2 needs a list of at least 3 entries.
					if (navBackList.SelectedItemIndex >= 0 && MainForm.GetMainForm().GetCurrentDocNavList(true).Count > navBackList.SelectedItemIndex)
						NavigateHistoryToIndex(navBackList.SelectedItemIndex, true);
					break;
				case "NAV_FORWARD_LIST":
					Infragistics.Win.UltraWinToolbars.ListTool navForwardList = (Infragistics.Win.UltraWinToolbars.ListTool)tool;
					if (navForwardList.SelectedItemIndex >= 0 && MainForm.GetMainForm().GetCurrentDocNavList(false).Count > navForwardList.SelectedItemIndex)
						NavigateHistoryToIndex(navForwardList.SelectedItemIndex, false);
					break;
				case "PAGE_SETUP":
					PageSetup();
					break;
				case "PRINT_PREVIEW":
					PrintPreview();
					break;
				case "PRINT":
					PrintGraph();
					break;
				// Clicking the popup tool itself, rather than choosing a list item, re-runs the
				// layout with the current options.
				case "SEQCALLGRAPH_GRAPH_LAYOUT":
				case "SEQCALLGRAPH_GRAPH_DIRECTION":
					ReapplyLayout();
					break;
				case "GRAPH_LAYOUT_LIST":
					Infragistics.Win.UltraWinToolbars.ListTool layoutList = (Infragistics.Win.UltraWinToolbars.ListTool)tool;
					if (layoutList.SelectedItemIndex >= 0)
					{
						// The list index becomes the enum value, and the setter stores it in the
						// updater. Toolbar state is then refreshed so the popup's caption and icon
						// show the new choice.
						GraphLayoutOptions = (GraphLayoutOptions)layoutList.SelectedItemIndex;
						UpdateToolbarItemsState();
					}
					break;
				case "GRAPH_DIRECTION_LIST":
					Infragistics.Win.UltraWinToolbars.ListTool directionList = (Infragistics.Win.UltraWinToolbars.ListTool)tool;
					if (directionList.SelectedItemIndex >= 0)
					{
						GraphDirection = (GraphDirectionOptions)directionList.SelectedItemIndex;
						UpdateToolbarItemsState();
					}
					break;
				case "SEQCALLGRAPH_EXPAND_ALL":
					ExpandAllNodes();
					break;
				case "SEQCALLGRAPH_COLLAPSE_ALL":
					CollapseAllNodes();
					break;
				case "SEQCALLGRAPH_EXPAND_ONE_LEVEL":
					ExpandOneLevel();
					break;
				case "SEQCALLGRAPH_COLLAPSE_ONE_LEVEL":
					CollapseOneLevel();
					break;
				case "DISPLAY_HIERARCHY_FROM_NODE":
					DisplayHierarchyFromSelectedNode();
					break;
                case "NEW_HIERARCHY_FROM_NODE":
                    DisplayNewHierarchyFromSelectedNode();
                    break;
                case "GOTO_SEQUENCE_CALL":
                    GotoToSequenceCallOfSelectedNode();
                    break;
                case "SPECIFY_SEQUENCE_CALL_EXPRESSIONS":
                    SpecifySequenceCallExpressionsOfSelectedNode();
                    break;
                case "EXPRESSION_NODE_LIST":
                    var expressionNodeList = (Infragistics.Win.UltraWinToolbars.ListTool)tool;
                    if (expressionNodeList.SelectedItemIndex >= 0)
                    {
                        // Reads back the SeqCallStepInfo that GetNonCommandListToolItemInfo stored
                        // on the chosen item.
                        RecreateExpressionNode((SeqCallStepInfo)expressionNodeList.ListToolItems[expressionNodeList.SelectedItemIndex].Value);
                    }
                    break;

                case "SEQCALLGRAPH_REFRESH":
					RefreshHierarchy();
					break;
				case "SEQCALLGRAPH_ALLOW_EDITING":
					Infragistics.Win.UltraWinToolbars.StateButtonTool allowEditingTool = (Infragistics.Win.UltraWinToolbars.StateButtonTool)tool;
					// Setting the static flag updates every open call graph document, not just
					// this one.
					AllowEditing = allowEditingTool.Checked;
					UpdateToolbarItemsState();
					break;
			}
		}
		#endregion

		/// <summary>
		/// Tooltip callback for a hover point in view coordinates. It returns true only when the
		/// object under the point is a labeled link or a normal node with tooltip values. For any
		/// other object the area and flags are still set, but the empty list makes the result
		/// false.
		/// </summary>
		bool mObjectToolTip_QueryHasToolTip(Point location, out Rectangle areaToFit, out List<NationalInstruments.TestStand.TSUtils.TSToolTip.LabelValuePair> tipTextValues, out NationalInstruments.TestStand.TSUtils.TSToolTip.TSToolTipFlags toolTipFlags)
		{
			areaToFit = new Rectangle(0, 0, 0, 0);
			tipTextValues = new List<NationalInstruments.TestStand.TSUtils.TSToolTip.LabelValuePair>();
			toolTipFlags = NationalInstruments.TestStand.TSUtils.TSToolTip.TSToolTipFlags.None;

			PointF docPoint = mGraphGoView.ConvertViewToDoc(location);
			// The point is converted to document coordinates first, because picking works in
			// document space while the hover location is in view space.
			Northwoods.Go.GoObject pickedItem = mGraphGoView.Document.PickObject(docPoint, true);
			if (pickedItem != null)
			{
				RectangleF bounds = pickedItem.Bounds;
				if (pickedItem is TSLabeledNormalLink)
				{
					var link = pickedItem as TSLabeledNormalLink;
					tipTextValues = link.ToolTipValues;

					//include the margin for the pick area in the area to fit since that is what we hit when we mouse over the link
					bounds.X -= link.RealLink.PickMargin;
					// The link's bounds are widened by PickMargin on every side. For example, with
					// a margin of 3, bounds at (10,20) sized 100x2 become (7,17) sized 106x8.
					bounds.Y -= link.RealLink.PickMargin;
					bounds.Width += link.RealLink.PickMargin * 2;
					bounds.Height += link.RealLink.PickMargin * 2;
				}
				else if (pickedItem is NormalNode)
				{
					var node = pickedItem as NormalNode;
					tipTextValues = node.ToolTipValues;
				}

				// Converts back to view coordinates and then adds one pixel of width and height. A
				// 106x8 area becomes 107x9.
				areaToFit = mGraphGoView.ConvertDocToView(bounds);
				// Prevent stutter at edge of node/link if they end at edge of window.
				areaToFit.Height += 1;
				areaToFit.Width += 1;
				toolTipFlags = NationalInstruments.TestStand.TSUtils.TSToolTip.TSToolTipFlags.Allow_Tooltip
								| NationalInstruments.TestStand.TSUtils.TSToolTip.TSToolTipFlags.Allow_Tooltip_To_Become_New_Tip;
			}

			return tipTextValues.Count > 0;
		}

		/// <summary>
		/// Builds the views and their containers in code and sets their properties. The graph view
		/// stays editable, while both legend views and the overview turn off drop, drag-out, edit,
		/// delete and copy.
		/// </summary>
		private void InitializeDynamicallyCreatedComponents()
		{
			mGraphGoView = new SeqCallGraphGoView(this, false);
            mGraphContainer = new DocumentBase.DockingPaneUserControlParent();

			mLegendGoView = new SeqCallGraphGoView(this, true);
			mLegendContainer = new DocumentBase.DockingPaneUserControlParent();

			mGoOverview = new SeqCallGoOverview();
			mGraphOverviewContainer = new DocumentBase.DockingPaneUserControlParent();

			mHiddenLegendGoView = new SeqCallGraphGoView(this, true);

			// 
			// mGraphGoView
			// 
			this.mGraphGoView.ArrowMoveLarge = 10;
			this.mGraphGoView.ArrowMoveSmall = 1;
			this.mGraphGoView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mGraphGoView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mGraphGoView.Name = "mGraphGoView";
			this.mGraphGoView.Text = "goGraphView";

			this.mGraphContainer.Name = "mGraphContainer";
			this.mGraphContainer.Controls.Add(mGraphGoView);			
			this.mGraphContainer.Controls.Add(this.mToolbarDockAreaTop);
            // Toolbars dock inside the graph pane rather than the form, so they move and hide
            // together with that pane.
            mSequenceCallGraphDocumentToolbarsManager.DockWithinContainer = this.mGraphContainer;

			// 
			// mHiddenLegendGoView
			// 
			this.mHiddenLegendGoView.ArrowMoveLarge = 10;
			this.mHiddenLegendGoView.ArrowMoveSmall = 1;
			this.mHiddenLegendGoView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mHiddenLegendGoView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mHiddenLegendGoView.AllowDrop = false;
			this.mHiddenLegendGoView.AllowDragOut = false;
			this.mHiddenLegendGoView.AllowEdit = false;
			this.mHiddenLegendGoView.AllowSelect = false;
			this.mHiddenLegendGoView.AllowDelete = false;
			this.mHiddenLegendGoView.AllowCopy = false;
			this.mHiddenLegendGoView.Name = "mHiddenLegendGoView";
			this.mHiddenLegendGoView.Text = "goHiddenLengendView";

			// 
			// mLegendGoView
			// 
			this.mLegendGoView.ArrowMoveLarge = 10;
			this.mLegendGoView.ArrowMoveSmall = 1;
			this.mLegendGoView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mLegendGoView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mLegendGoView.AllowDrop = false;
			this.mLegendGoView.AllowDragOut = false;
			this.mLegendGoView.AllowEdit = false;
			this.mLegendGoView.AllowSelect = false;
			this.mLegendGoView.AllowDelete = false;
			this.mLegendGoView.AllowCopy = false;
			this.mLegendGoView.Name = "mLegendGoView";
			this.mLegendGoView.Text = "goLengendView";

			this.mLegendContainer.Name = "mLegendContainer";
			this.mLegendContainer.Controls.Add(mLegendGoView);

			// 
			// mGoOverview
			// 
			this.mGoOverview.AllowCopy = false;
			this.mGoOverview.AllowDelete = false;
			this.mGoOverview.AllowDragOut = false;
			this.mGoOverview.AllowDrop = false;
			this.mGoOverview.AllowEdit = false;
			this.mGoOverview.AllowInsert = false;
			this.mGoOverview.AllowLink = false;
			this.mGoOverview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mGoOverview.ArrowMoveLarge = 10;
			this.mGoOverview.ArrowMoveSmall = 1;
			this.mGoOverview.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mGoOverview.Name = "mGoOverview";
			this.mGoOverview.ShowsNegativeCoordinates = false;
			this.mGoOverview.Text = "goOverview";

			this.mGraphOverviewContainer.Name = "mGraphOverviewContainer";
			this.mGraphOverviewContainer.Controls.Add(mGoOverview);

			// The containers are added to the form here and docked later in
			// AddControlsToDockManager. The hidden legend view is not added.
			this.Controls.Add(this.mGraphContainer);
			this.Controls.Add(this.mLegendContainer);
			this.Controls.Add(this.mGraphOverviewContainer);
		}

		/// <summary>
		/// Runs after InitializeDynamicallyCreatedComponents, because the updater and the overview
		/// both need the views to exist.
		/// </summary>
		private void InitializeGoGraphComponents()
		{
            mSeqCallGraphUpdater = new SeqCallGraphUpdater(this, mGraphGoView, mLegendGoView, mHiddenLegendGoView);
			mGoOverview.Observed = mGraphGoView;
		}

		/// <summary>
		/// Docks the graph container alone on the left and the legend and overview containers as a
		/// tab group on the right. Each pane's key is its container's Name ("mGraphContainer",
		/// "mLegendContainer", "mGraphOverviewContainer").
		/// </summary>
		private void AddControlsToDockManager()
		{
			Infragistics.Win.UltraWinDock.DockAreaPane dockAreaPaneWrapper = mDockManager.DockControls(new System.Windows.Forms.Control[] { mGraphContainer }, Infragistics.Win.UltraWinDock.DockedLocation.DockedLeft);
			dockAreaPaneWrapper.Panes[0].Key = mGraphContainer.Name;
			Infragistics.Win.UltraWinDock.DockAreaPane dockAreaPaneWrapper2 = mDockManager.DockControls(new System.Windows.Forms.Control[] { mLegendContainer, mGraphOverviewContainer }, Infragistics.Win.UltraWinDock.DockedLocation.DockedRight, Infragistics.Win.UltraWinDock.ChildPaneStyle.TabGroup);
			dockAreaPaneWrapper2.Panes[0].Key = mLegendContainer.Name;
			dockAreaPaneWrapper2.Panes[1].Key = mGraphOverviewContainer.Name;

			// The graph dock area is given a width of 800, and the FlyoutSize values set the size
			// of each pane when it flies out while unpinned.
			dockAreaPaneWrapper.Size = new Size(800, 1);

            mDockManager.PaneFromControl(mGraphContainer).FlyoutSize = new Size(800, 400);
            mDockManager.PaneFromControl(mLegendContainer).FlyoutSize = new Size(250, 400);
            mDockManager.PaneFromControl(mGraphOverviewContainer).FlyoutSize = new Size(250, 400);
		}

		/// <summary>
		/// Builds a layout-only document, stores its dock layout in CurrentDockLayout, then closes
		/// and disposes it. Until this runs, new documents keep the layout from
		/// AddControlsToDockManager.
		/// </summary>
		public static void CreateInitialLayout()
		{
			SequenceCallGraphDocument layoutDoc = new SequenceCallGraphDocument(true);

			layoutDoc.SaveDockLayoutAsCurrent();

			layoutDoc.Close();
			layoutDoc.Dispose();
		}

		public override void SaveDockLayoutAsCurrent()
		{
			// A new stream replaces the previous one. Its position is left at the end, which is
			// why LoadDockLayoutFromCurrent rewinds it.
			CurrentDockLayout = new MemoryStream();
			mDockManager.SaveAsBinary(CurrentDockLayout);
		}

		/// <summary>
		/// Copies the shared layout into this document's dock manager.
		/// </summary>
		public override void LoadDockLayoutFromCurrent()
		{
			if (CurrentDockLayout != null)
			{
				// Seeking to the start lets the same stream be read by every document.
				CurrentDockLayout.Seek(0, System.IO.SeekOrigin.Begin);

				LayoutManager.LoadFromBinaryFixed(mDockManager, CurrentDockLayout);
				// Applies the main form's UI lock configuration to the newly loaded layout.
				MainForm.GetMainForm().mLayoutManager.ApplyLockUIConfigToDockManager(mDockManager, false);

				// Pane titles are set after loading, so they always come from the
				// SEQEDIT_CALL_GRAPH_DOC strings and not from the stored layout.
				mDockManager.PaneFromControl(mGraphContainer).Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "GRAPH_TAB");
				mDockManager.PaneFromControl(mLegendContainer).Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LEGEND_TAB");
				mDockManager.PaneFromControl(mGraphOverviewContainer).Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "OVERVIEW_TAB");
			}
		}

        #region mouse handlers

        /// <summary>
        /// A right-click on the overview shows the general graph context menu at the cursor, after
        /// refreshing tool states.
        /// </summary>
        private void mGoOverview_MouseUp(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				UpdateToolbarItemsState();
				MainForm.GetMainForm().mMenuManager.ShowContextMenu(mSequenceCallGraphDocumentToolbarsManager, mGoOverview, "SEQCALLGRAPH_GRAPH_CONTEXT_MENU", mGoOverview.PointToScreen(new Point(e.X, e.Y)));
			}
		}

		/// <summary>
		/// Picks the object under the cursor, but only right-clicks act on it. Empty space shows
		/// the graph menu. A normal node shows the expression node menu when it is a
		/// ByExp_NormalNode and the node menu otherwise. Links and not-found nodes show no menu.
		/// </summary>
		private void mGraphGoView_MouseUp(Object sender, MouseEventArgs e)
		{
			PointF loc = mGraphGoView.ConvertViewToDoc(e.Location);
			Northwoods.Go.GoObject obj = mGraphGoView.Document.PickObject(loc, true);

			if (e.Button == MouseButtons.Right)
			{
				if (obj == null)
				{
					UpdateToolbarItemsState();
					MainForm.GetMainForm().mMenuManager.ShowContextMenu(mSequenceCallGraphDocumentToolbarsManager, mGraphGoView, "SEQCALLGRAPH_GRAPH_CONTEXT_MENU", mGraphGoView.PointToScreen(new Point(e.X, e.Y)));
				}
				else if (obj is NormalNode && !(obj is FileNotFoundNode || obj is SequenceNotFoundNode))
				{
					UpdateToolbarItemsState();
                    var menu = (obj is ByExp_NormalNode)
                        ? "SEQCALLGRAPH_GRAPH_EXPRESSION_NODE_CONTEXT_MENU"
                        : "SEQCALLGRAPH_GRAPH_NODE_CONTEXT_MENU";
					MainForm.GetMainForm().mMenuManager.ShowContextMenu(mSequenceCallGraphDocumentToolbarsManager, mGraphGoView, menu, mGraphGoView.PointToScreen(new Point(e.X, e.Y)));
				}
			}
		}
        #endregion

        /// <summary>
        /// Always savable. Save writes the graph through SaveGraph.
        /// </summary>
        public override bool CanSave
		{
			get
			{
				return true;
			}
		}

		public override void Save()
		{
			SaveGraph();
		}

		/// <summary>
		/// Clears the hierarchy after the base closing logic runs.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Free up bits of the graph involved in cross-component references to allow clean garbage collection.
			ClearHierarchy();
		}

		/// <summary>
		/// Once the form is visible, any node selection requested by the updater is queued on the
		/// main form with BeginInvoke, so it runs after the current message finishes instead of
		/// inside OnShown.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

            // Initiating a selection of a node via graph updater!
			if (!string.IsNullOrEmpty(mSeqCallGraphUpdater.SequenceNameToInitiallySelect))
			{
				MainForm.GetMainForm().BeginInvoke(new MethodInvoker(mSeqCallGraphUpdater.SelectNodeDeferred));
			}

			// Refreshes tool states so the first toolbar shown matches the loaded graph.
			UpdateToolbarItemsState();
		}

		/// <summary>
		/// Each Display method below clears the current hierarchy before the updater builds a new
		/// one. This variant passes null for the updater's third argument.
		/// </summary>
		internal void DisplaySeqFileHierarchyforSelectedSeqs(SequenceFileDocument sequenceFileDocument, SelectedSequences selectedSequences)
		{
			ClearHierarchy();
			mSeqCallGraphUpdater.DisplaySeqFileHierarchyforSelectedSeqs(sequenceFileDocument, selectedSequences, null);
		}

		internal void DisplaySeqCallGraphWithClientSequenceFileInfo(SequenceFileDocument sequenceFileDocument, SelectedSequences selectedSequences, int clientSequenceFileId, string clientSequenceFilePath)
		{
			ClearHierarchy();
			mSeqCallGraphUpdater.DisplaySeqCallGraphWithClientSequenceFileInfo(sequenceFileDocument, selectedSequences, clientSequenceFileId, clientSequenceFilePath);
		}

		internal void DisplaySeqFileHierarchyforSequenceFile(SequenceFileDocument sequenceFileDocument)
		{
			ClearHierarchy();
			mSeqCallGraphUpdater.DisplaySeqFileHierarchyforAllSequences(sequenceFileDocument);
		}

        internal void DisplaySeqFileHierarchyProcessModel(SequenceFileDocument sequenceFileDocument, int entryPointSequenceIndex)
		{
			ClearHierarchy();
			mSeqCallGraphUpdater.DisplaySeqFileHierarchyUsingProcessModel(sequenceFileDocument, entryPointSequenceIndex);
		}

		internal void ClearHierarchy()
		{
			mSeqCallGraphUpdater.ClearHierarchy();
		}

		public void RefreshHierarchy()
		{
			mSeqCallGraphUpdater.RefreshHierarchy();
		}

		/// <summary>
		/// The value is stored in the updater. The setter does not refresh the toolbar, so callers
		/// run UpdateToolbarItemsState afterwards.
		/// </summary>
		public GraphLayoutOptions GraphLayoutOptions
		{
			get
			{
				return mSeqCallGraphUpdater.GraphLayoutOptions;
			}
			set
			{
				mSeqCallGraphUpdater.GraphLayoutOptions = value;
			}
		}

		public GraphDirectionOptions GraphDirection
		{
			get
			{
				return mSeqCallGraphUpdater.GraphDirection;
			}
			set
			{
				mSeqCallGraphUpdater.GraphDirection = value;
			}
		}

		/// <summary>
		/// Static switch shared by all documents. Setting it walks the main form's MDI children and
		/// calls AllowNodeMoving on the updater of each call graph document, so it needs the main
		/// form to exist.
		/// </summary>
		public static bool AllowEditing
		{
			get
			{
				return sAllowEditing;
			}
			set
			{
				sAllowEditing = value;

				//Apply move editing changes to all current graphs
				foreach (Form f in MainForm.GetMainForm().MdiChildren)
				{
					SequenceCallGraphDocument callGraphDoc = f as SequenceCallGraphDocument;
					if (callGraphDoc != null)
					{
                        callGraphDoc.mSeqCallGraphUpdater.AllowNodeMoving(sAllowEditing);
					}
				}
			}
		}

        /// <summary>
        /// True only when the first selected object is a normal node that is not a by-expression or
        /// not-found node and is not the updater's RootNode. Only Selection.First is checked, even
        /// if more objects are selected.
        /// </summary>
        public bool CanDisplayHierarchyFromNode()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null && selection.First is NormalNode)
            {
                NormalNode node = selection.First as NormalNode;
                if (!(node is ByExp_NormalNode || node is FileNotFoundNode || node is SequenceNotFoundNode))
                {
                    return (selection.First != mSeqCallGraphUpdater.RootNode);
                }
            }
            return false;
        }

        /// <summary>
        /// Same node-type test as CanDisplayHierarchyFromNode but without the root check, so the
        /// root can open a new hierarchy document.
        /// </summary>
        public bool IsNormalNodeSelected()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null && selection.First is NormalNode)
            {
                NormalNode node = selection.First as NormalNode;
                return !(node is ByExp_NormalNode || node is FileNotFoundNode || node is SequenceNotFoundNode);
            }
            return false;
        }

        /// <summary>
        /// Also requires at least one entry in the node's SourceLinks. A qualifying node with none
        /// leaves GOTO_SEQUENCE_CALL disabled.
        /// </summary>
        public bool CanGotoSequenceCallFromNode()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null && selection.First is NormalNode)
            {
                NormalNode node = selection.First as NormalNode;
                if (!(node is ByExp_NormalNode || node is FileNotFoundNode || node is SequenceNotFoundNode))
                {
                    return (node.SourceLinks.Count > 0);
                }
            }
            return false;
        }

        /// <summary>
        /// True if any call info on any of the first selected node's source links is marked
        /// CallByExpression. The foreach casts each source link to TSLabeledNormalLink, so a link
        /// of another type would throw InvalidCastException.
        /// </summary>
        public bool SequenceIsCalledByExpression()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null && selection.First is NormalNode)
            {
                NormalNode node = selection.First as NormalNode;
                foreach (TSLabeledNormalLink link in node.SourceLinks)
                {
                    foreach (var callInfo in link.SequenceCallStepLinkInfoList)
                    {
                        if (callInfo.CallByExpression)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every by-expression call info from the same links that
        /// SequenceIsCalledByExpression scans. The out list is always a new list and never null,
        /// and it is empty when nothing is selected or nothing matches.
        /// </summary>
        public void GetListOfSequenceCallsByExpression(out List<SeqCallStepInfo> callStepInfoList)
        {
            callStepInfoList = new List<SeqCallStepInfo>();
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null && selection.First is NormalNode)
            {
                NormalNode node = selection.First as NormalNode;
                foreach (TSLabeledNormalLink link in node.SourceLinks)
                {
                    foreach (var callInfo in link.SequenceCallStepLinkInfoList)
                    {
                        if (callInfo.CallByExpression)
                        {
                            callStepInfoList.Add(callInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each of the node commands below acts only on the first selected object, and only if it
        /// is a NormalNode. Otherwise the command does nothing.
        /// </summary>
        public void DisplayHierarchyFromSelectedNode()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null)
            {
                NormalNode node = selection.First as NormalNode;
                if (node != null)
                {
                    node.DisplayHierarchyFromThisNode();
                }
            }
        }

        public void DisplayNewHierarchyFromSelectedNode()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null)
            {
                NormalNode node = selection.First as NormalNode;
                if (node != null)
                {
                    node.NewHierarchyDocumentFromThisNode();
                }
            }
        }

        public void GotoToSequenceCallOfSelectedNode()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null)
            {
                NormalNode node = selection.First as NormalNode;
                if (node != null)
                {
                    node.GotoSequenceCall(mGraphGoView);
                }
            }
        }

        public void RecreateExpressionNode(SeqCallStepInfo stepInfo)
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null)
            {
                NormalNode node = selection.First as NormalNode;
                if (node != null)
                {
                    node.RecreateExpressionNode(mGraphGoView, stepInfo);
                }
            }
        }

        /// <summary>
        /// Acts only when the first selected object is a ByExp_NormalNode. Other node types are
        /// skipped by the null-conditional call.
        /// </summary>
        private void SpecifySequenceCallExpressionsOfSelectedNode()
        {
            Northwoods.Go.GoSelection selection = mGraphGoView.Selection;
            if (selection.First != null)
            {
                var node = selection.First as ByExp_NormalNode;
                node?.SelectSequenceToUse();
            }
        }

		/// <summary>
		/// Re-runs the updater's layout with the current layout and direction options.
		/// </summary>
		public void ReapplyLayout()
		{
			mSeqCallGraphUpdater.PerformLayout();
		}

		public void CollapseAllNodes()
		{
			mSeqCallGraphUpdater.CollapseAll();
		}

		public void ExpandAllNodes()
		{
			mSeqCallGraphUpdater.ExpandAll();
		}

		public void ExpandOneLevel()
		{
			mSeqCallGraphUpdater.ExpandOneLevel();
		}

		public void CollapseOneLevel()
		{
			mSeqCallGraphUpdater.CollapseOneLevel();
		}

		/// <summary>
		/// Passes an empty filename to the graph view's Save.
		/// </summary>
		public void SaveGraph()
		{
			mGraphGoView.Save("");
		}

		public void PageSetup()
		{
			mGraphGoView.PageSetup();
		}

		public void PrintPreview()
		{
			mGraphGoView.PrintPreview();
		}

		/// <summary>
		/// Prints the main graph, then prints the hidden legend under the same filename, but only
		/// if the graph's print dialog returned OK. Cancelling the first dialog skips the legend.
		/// </summary>
		public void PrintGraph()
		{
			mGraphGoView.Print();

			// Use the same filename for the hidden view as the base
			mHiddenLegendGoView.Filename = mGraphGoView.Filename;

			if (mGraphGoView.GraphPrintDialogResult.Equals(DialogResult.OK))
			{
				mHiddenLegendGoView.Print();
			}
		}

		/// <summary>
		/// Hides any open tooltip when the document loses activation.
		/// </summary>
		private void SequenceCallGraphDocument_Deactivate(object sender, EventArgs e)
		{
			mObjectToolTip.Hide();
		}

		/// <summary>
		/// Records the current graph state in this document's own history. Whether the forward list
		/// is cleared depends on the base class flag mSuppressViewHistoryForwardListClear.
		/// </summary>
		public void AddNewHistoryEntryForCurrentState(bool addToForwardList)
		{
			IHistoryListEntry newEntry = GetNewHistoryEntryForCurrentState(false);
			if (newEntry != null)
				AddEntryToViewHistoryList(newEntry, addToForwardList, !mSuppressViewHistoryForwardListClear);
		}

		/// <summary>
		/// Adds an entry that points back to this document to another document's history, without
		/// display info and without clearing its forward list.
		/// </summary>
		public void AddOurselvesToDocumentHistoryList(DocumentBase doc)
		{
			IHistoryListEntry newEntry = GetNewHistoryEntryForCurrentState(true);
			if (newEntry != null)
				doc.AddEntryToViewHistoryList(newEntry, false, false);
		}

		/// <summary>
		/// Inter-document entries carry only the document reference.
		/// GotoLocationForLocalHistoryListEntry ignores entries without display info, so they
		/// change nothing inside this graph.
		/// </summary>
		protected override IHistoryListEntry GetNewHistoryEntryForCurrentState(bool interDocumentEntry)
		{
			SeqCallGraphHistoryListEntry newEntry = new SeqCallGraphHistoryListEntry();
			newEntry.mDocument = this;
			if (!interDocumentEntry)
			{
				newEntry.mSeqCallGraphDisplayInfo = mSeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo;
			}
			return newEntry;
		}

		protected override void GotoLocationForLocalHistoryListEntry(IHistoryListEntry entry, bool forGoForward)
		{
			SeqCallGraphHistoryListEntry callGraphEntry = entry as SeqCallGraphHistoryListEntry;
			if (callGraphEntry != null && callGraphEntry.mSeqCallGraphDisplayInfo != null)
			{
				mSeqCallGraphUpdater.DisplaySeqCallGraphInfo(callGraphEntry.mSeqCallGraphDisplayInfo);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Removes this document from every other document's navigation history before the base
			// close handling runs.
			RemoveClosedDocumentFromHistoryLists();
			base.OnFormClosed(e);
		}

		private void RemoveClosedDocumentFromHistoryLists()
		{
			foreach (Form f in MainForm.GetMainForm().MdiChildren)
			{
				DocumentBase docBase = f as DocumentBase;
				if (docBase != null)
				{
					docBase.UpdateNavHistoryForSequenceCallGraphDocumentClosed(this);
				}
			}
		}

		/// <summary>
		/// For a closing sequence file, every history entry in both lists whose root document is
		/// that file keeps its place but loses the reference. The updater is then told about the
		/// closing file as well.
		/// </summary>
		public void NotifySequenceFileDocClosing(SequenceFileDocument seqFileDoc)
		{
            var historyLists = new List<List<IHistoryListEntry>> 
            {
                GetHistoryList(false), 
                GetHistoryList(true)
            };

		    foreach (var list in historyLists)
		    {
		        for (var i = list.Count-1; i >= 0; i--)
		        {
		            SeqCallGraphHistoryListEntry graphEntry = list[i] as SeqCallGraphHistoryListEntry;
		            if (graphEntry != null && graphEntry.mSeqCallGraphDisplayInfo != null && graphEntry.mSeqCallGraphDisplayInfo.RootSequenceFileDocument == seqFileDoc)
		            {
		                graphEntry.mSeqCallGraphDisplayInfo.RootSequenceFileDocument = null;
		            }
		        }
		    }

		    mSeqCallGraphUpdater.NotifySequenceFileDocClosing(seqFileDoc);
		}

		public void UpdateGraphForSequenceRenamed(SequenceFileDocument docInWhichRenamed, string oldSequenceName)
		{
			mSeqCallGraphUpdater.UpdateGraphForSequenceRenamed(docInWhichRenamed, oldSequenceName);
		}

		#region IHelpSupport Members

		/// <summary>
		/// A right-click on the form surface outside the panes shows the hierarchy view menu with
		/// no owning control.
		/// </summary>
		private void SequenceCallGraphDocument_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
                MainForm.GetMainForm().mMenuManager.ShowContextMenu(mSequenceCallGraphDocumentToolbarsManager, null, "HIERARCHY_VIEW_MENU", this.PointToScreen(new Point(e.X, e.Y)));
			}
		}

		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		public int HelpID
		{
			get
			{
				return 9910;
			}
		}



		#endregion

		#region Windows Forms Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container releases the designer-created managers and the tooltip. The
			// updater is disposed separately, and only when disposing is true.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				mSeqCallGraphUpdater.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the dock manager and toolbars manager inside the components container, sets
		/// their properties between BeginInit/EndInit and SuspendLayout/ResumeLayout, and hooks the
		/// Deactivate and MouseDown handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mDockManager = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
			this._SeqCallGraphDocUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqCallGraphDocUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqCallGraphDocUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqCallGraphDocUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
			this._SeqCallGraphDocAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
            this.mSequenceCallGraphDocumentToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this.mToolbarDockAreaTop = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			((System.ComponentModel.ISupportInitialize)(this.mDockManager)).BeginInit();
            this.SuspendLayout();
			// 
			// mDockManager
			// 
			this.mDockManager.HostControl = this;
			this.mDockManager.LayoutStyle = Infragistics.Win.UltraWinDock.DockAreaLayoutStyle.FillContainer;
			this.mDockManager.SplitterBarWidth = 25;
			this.mDockManager.DragWindowColor = UITheme.DragWindowColor;
			// 
			// _SeqCallGraphDocUnpinnedTabAreaLeft
			// 
			this._SeqCallGraphDocUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this._SeqCallGraphDocUnpinnedTabAreaLeft.Location = new System.Drawing.Point(5, 5);
			this._SeqCallGraphDocUnpinnedTabAreaLeft.Name = "_SeqCallGraphDocUnpinnedTabAreaLeft";
			this._SeqCallGraphDocUnpinnedTabAreaLeft.Owner = this.mDockManager;
			this._SeqCallGraphDocUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 348);
			this._SeqCallGraphDocUnpinnedTabAreaLeft.TabIndex = 5;
			// 
			// _SeqCallGraphDocUnpinnedTabAreaRight
			// 
			this._SeqCallGraphDocUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
			this._SeqCallGraphDocUnpinnedTabAreaRight.Location = new System.Drawing.Point(505, 5);
			this._SeqCallGraphDocUnpinnedTabAreaRight.Name = "_SeqCallGraphDocUnpinnedTabAreaRight";
			this._SeqCallGraphDocUnpinnedTabAreaRight.Owner = this.mDockManager;
			this._SeqCallGraphDocUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 348);
			this._SeqCallGraphDocUnpinnedTabAreaRight.TabIndex = 6;
			// 
			// _SeqCallGraphDocUnpinnedTabAreaTop
			// 
			this._SeqCallGraphDocUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
			this._SeqCallGraphDocUnpinnedTabAreaTop.Location = new System.Drawing.Point(5, 5);
			this._SeqCallGraphDocUnpinnedTabAreaTop.Name = "_SeqCallGraphDocUnpinnedTabAreaTop";
			this._SeqCallGraphDocUnpinnedTabAreaTop.Owner = this.mDockManager;
			this._SeqCallGraphDocUnpinnedTabAreaTop.Size = new System.Drawing.Size(500, 0);
			this._SeqCallGraphDocUnpinnedTabAreaTop.TabIndex = 7;
			// 
			// _SeqCallGraphDocUnpinnedTabAreaBottom
			// 
			this._SeqCallGraphDocUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._SeqCallGraphDocUnpinnedTabAreaBottom.Location = new System.Drawing.Point(5, 353);
			this._SeqCallGraphDocUnpinnedTabAreaBottom.Name = "_SeqCallGraphDocUnpinnedTabAreaBottom";
			this._SeqCallGraphDocUnpinnedTabAreaBottom.Owner = this.mDockManager;
			this._SeqCallGraphDocUnpinnedTabAreaBottom.Size = new System.Drawing.Size(500, 0);
			this._SeqCallGraphDocUnpinnedTabAreaBottom.TabIndex = 8;
			// 
			// _SeqCallGraphDocAutoHideControl
			// 
			this._SeqCallGraphDocAutoHideControl.Location = new System.Drawing.Point(0, 0);
			this._SeqCallGraphDocAutoHideControl.Name = "_SeqCallGraphDocAutoHideControl";
			this._SeqCallGraphDocAutoHideControl.Owner = this.mDockManager;
			this._SeqCallGraphDocAutoHideControl.Size = new System.Drawing.Size(0, 0);
			this._SeqCallGraphDocAutoHideControl.TabIndex = 9;
			// 
			// mSequenceCallGraphDocumentToolbarsManager
			// 
			this.mSequenceCallGraphDocumentToolbarsManager.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.True;
			this.mSequenceCallGraphDocumentToolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
			this.mSequenceCallGraphDocumentToolbarsManager.ShowQuickCustomizeButton = false;
            this.mSequenceCallGraphDocumentToolbarsManager.ToolbarSettings.ToolSpacing = 5;
            this.mSequenceCallGraphDocumentToolbarsManager.LockToolbars = true;
			this.mSequenceCallGraphDocumentToolbarsManager.DesignerFlags = 1;
			this.mSequenceCallGraphDocumentToolbarsManager.DockAreaAppearance.ImageBackground = new System.Drawing.Bitmap(1, 1);
			this.mSequenceCallGraphDocumentToolbarsManager.MdiMergeable = false;
			this.mSequenceCallGraphDocumentToolbarsManager.ShowFullMenusDelay = 500;
			this.mSequenceCallGraphDocumentToolbarsManager.ShowShortcutsInToolTips = true;
			// 
			// mToolbarDockAreaTop
			// 
			this.mToolbarDockAreaTop.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this.mToolbarDockAreaTop.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this.mToolbarDockAreaTop.Name = "mToolbarDockAreaTop";
			this.mToolbarDockAreaTop.ToolbarsManager = this.mSequenceCallGraphDocumentToolbarsManager;
			// 
			// SequenceCallGraphDocument
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(510, 358);
			this.Controls.Add(this._SeqCallGraphDocAutoHideControl);
			this.Controls.Add(this._SeqCallGraphDocUnpinnedTabAreaTop);
			this.Controls.Add(this._SeqCallGraphDocUnpinnedTabAreaBottom);
			this.Controls.Add(this._SeqCallGraphDocUnpinnedTabAreaLeft);
			this.Controls.Add(this._SeqCallGraphDocUnpinnedTabAreaRight);
			this.Name = "SequenceCallGraphDocument";
			this.Text = "SeqCallGraphDoc";
			this.Deactivate += new System.EventHandler(this.SequenceCallGraphDocument_Deactivate);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SequenceCallGraphDocument_MouseDown);
			((System.ComponentModel.ISupportInitialize)(this.mDockManager)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion
	}
}
