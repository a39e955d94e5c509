/*
 * Keeps the editor's MDI tab bar, window list pane and analyzer pane in step with document
 * windows, and decides when and how dockable panes may be shown. Both document notifications
 * refresh the tab first, then the window list, then the analyzer pane. Queries about the active
 * window branch on the active child's type: sequence file document, execution document, or
 * neither. ShowDockablePane first checks the persisted UI-lock flags, then shows the pane, briefly
 * pinning its group when needed, and then flies it out, activates it or selects its tab. The
 * tabbed-MDI and UI-lock properties also write their values into the layout manager's persisted
 * settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;
using Font = System.Drawing.Font;
using Infragistics.Win.UltraWinDock;
using ListView = System.Windows.Forms.ListView;
using ListViewItem = System.Windows.Forms.ListViewItem;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

using NationalInstruments.TestStand.SeqEdit;
using Microsoft.Win32;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace SeqEdit
{
    public partial class MainForm : System.Windows.Forms.Form, ITSAppWithworkers, ITSApplication
    {
        #region MDI Tabs

        /// <summary>
        /// Copies the document's caption and tooltip onto its MDI tab and swaps in a shorter
        /// caption when the document supplies one.
        /// </summary>
        private void UpdateMdiTabInfoForDocument(DocumentBase mdiChild)
        {
            // Update the tab in the tab bar
            MdiTab childTab = mTabbedMdiManager.TabFromForm(mdiChild);
            // A form with no tab gets no update at all.
            if (childTab != null)
            {
                string prevTabCaption = childTab.Text;
                childTab.ToolTip = mdiChild.ToolTipText;
                childTab.Text = mdiChild.Text;
                string truncatedCaption;
                if (mdiChild.GetTruncatedCaption(out truncatedCaption))
                {
                    if (string.IsNullOrEmpty(childTab.ToolTip))
                    {
                        childTab.ToolTip = childTab.Text;
                    }

                    childTab.Text = truncatedCaption;
                }

                // The tab is only scrolled into view when its caption really changed and it is the
                // selected tab, because a new caption can change the tab's width.
                if (prevTabCaption != childTab.Text && childTab.IsSelected)
                {
                    childTab.EnsureTabInView();
                }
            }
        }

        public void MdiChildWindowOpened(DocumentBase mdiChild)
        {
            UpdateMdiTabInfoForDocument(mdiChild);
            windowListPaneCtrl.UpdateOnMDIWindowOpened(mdiChild);
            mAnalyzerPane.NotifyMDIWindowOpened(mdiChild);
        }

        public void MdiChildWindowIconOrCaptionUpdated(DocumentBase mdiChild)
        {
            UpdateMdiTabInfoForDocument(mdiChild);
            windowListPaneCtrl.UpdateOnMDIWindowCaptionOrIconChanged(mdiChild);
            mAnalyzerPane.NotifyMDIWindowCaptionOrIconChanged(mdiChild);
        }

        /// <summary>
        /// Returns the manager for the active window as a plain object, so callers must test or
        /// cast its type. With no active child, or any other kind of child, it returns the
        /// application manager.
        /// </summary>
        public object GetActiveManager()
        {
            object manager = null;
            if (ActiveMdiChild is SequenceFileDocument)
            {
                manager = ((SequenceFileDocument)ActiveMdiChild).mSeqFileMgr;
            }
            else if (ActiveMdiChild is ExecutionDocument)
            {
                manager = ((ExecutionDocument)ActiveMdiChild).mExecutionViewManager;
            }
            else
            {
                manager = mApplicationManager;
            }

            return manager;
        }

        /// <summary>
        /// For a sequence file with no loaded file, the path is empty and success is false. For an
        /// execution, success means the execution reports a non-empty model path.
        /// </summary>
        public bool GetModelAbsolutePathForCurrentDocument(out string modelAbsPath)
        {
            bool success = false;
            if (ActiveMdiChild is SequenceFileDocument)
            {
                var sequenceFileDocument = (SequenceFileDocument)ActiveMdiChild;
                modelAbsPath = (sequenceFileDocument.SequenceFile == null ? String.Empty : sequenceFileDocument.SequenceFile.GetModelAbsolutePath(out success));
            }
            else if (ActiveMdiChild is ExecutionDocument)
            {
                modelAbsPath = ((ExecutionDocument)ActiveMdiChild).mExecutionViewManager.Execution.ModelSequenceFilePath;
                success = modelAbsPath != "";
            }
            else
            {
                // With no sequence or execution window active, the station model path is resolved
                // through the engine's file search. Depending on user preferences this can prompt
                // the user and ask whether to add a directory to the search list.
                string modelRelPath = GetTSEngine().StationModelSequenceFilePath;
                bool fileIsReadOnly;
                success = GetTSEngine().FindFile(modelRelPath, out modelAbsPath, out fileIsReadOnly, FindFilePromptOptions.FindFile_PromptHonorUserPreference, FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask, false, null);
            }
            return success;
        }

        #endregion

        #region Show Dockable Pane

        /// <summary>
        /// A pane is refused only when both lock settings are on and the pane is closed, so panes
        /// that are already open can always be shown.
        /// </summary>
        public bool ShouldAllowViewDockablePane(UltraDockManager dockMgr, Control ctrlInPane)
        {
            bool is_allowed = true;
            if (mLayoutManager.mPersistedSettings.mLockUIConfig && mLayoutManager.mPersistedSettings.mLockUIConfig_Pane_Closing)
            {
                is_allowed = !dockMgr.PaneFromControl(ctrlInPane).Closed;
            }

            return is_allowed;
        }

        /// <summary>
        /// Closed panes are never visible. A pinned pane that is not flown out counts only if it is
        /// visible and, inside a tab group, is the selected tab. Otherwise visibility is simply
        /// whether its flyout is displayed.
        /// </summary>
        public static bool DockableControlPaneVisibleToUser(DockableControlPane pane)
        {
            bool visible = false;
            if (!pane.Closed)
            {
                if (pane.Pinned && !pane.IsFlyoutPaneDisplayed)
                {
                    if (pane.IsVisible)
                    {
                        if (pane.Parent.ChildPaneStyle == ChildPaneStyle.TabGroup)
                        {
                            visible = pane.IsSelectedTab;
                        }
                        else
                        {
                            visible = true;
                        }
                    }
                }
                else
                {
                    visible = pane.IsFlyoutPaneDisplayed;
                }
            }

            return visible;
        }

        public static void ShowDockablePane(Control mainCtrl, UltraDockManager dockMgr, Control ctrlInPane, bool activatePane)
        {
            DockableControlPane pane = dockMgr.PaneFromControl(ctrlInPane);

            if (GetMainForm().ShouldAllowViewDockablePane(dockMgr, ctrlInPane))
            {
                // Nothing happens when the pane is already visible and either activation was not
                // requested or the pane is already active.
                if (!DockableControlPaneVisibleToUser(pane) || (activatePane && !pane.IsActive))
                {
                    bool needToRepin = false;
                    // When a closed pane's group has unpinned members, the group is pinned around
                    // Show and unpinned again afterwards, so the pane is shown and then returned
                    // to the unpinned state.
                    if (pane.Parent != null && pane.Closed && pane.Parent.Panes.GetUnpinnedCount() > 0)
                    {
                        pane.Parent.Pin();
                        needToRepin = true;
                    }

                    pane.Show();

                    if (needToRepin)
                    {
                        pane.Parent.Unpin();
                    }

                    // An unpinned pane is shown as a flyout, and activatePane decides whether the
                    // flyout takes focus. A pinned pane is either activated or only has its tab
                    // selected.
                    if (!pane.Pinned)
                    {
                        pane.Flyout(true, activatePane);
                    }
                    else if (activatePane)
                    {
                        pane.Activate();
                    }
                    else
                    {
                        LayoutManager.SelectTabFixed(pane);
                    }

                    mainCtrl.Refresh();

                    // Records the pane on the owning document as its most recently used pane.
                    if (mainCtrl is DocumentBase)
                    {
                        (mainCtrl as DocumentBase).mLastActivePaneControl = ctrlInPane;
                    }
                }
            }
            else
            {
                // %1 in the localized message becomes the pane's caption, and the pane stays
                // closed.
                string txt = RString("SEQEDIT_DIALOGS", "CANT_SHOW_CLOSED_PANE_BECAUSE_OF_UI_LOCK");
                txt = txt.Replace("%1", pane.Text);
                MsgBox(txt);
                return;
            }
        }

        public void OnViewDockablePane(Control ctrlInPane)
        {
            ShowDockablePane(this, dockManager, ctrlInPane, true);
            // Runs after the pane is shown and activated, because showing a pane can change which
            // pane is active.
            NotifyStepSettingsPaneOfPossibleActivationChange();
        }

        #endregion

        #region MDI METHODS
        public bool UseTabbedMDIMode
        {
            get
            {
                return mTabbedMdiManager.Enabled;
            }
            // Besides switching the tab manager, the value is stored in persisted settings.
            set
            {
                mTabbedMdiManager.Enabled = value;
                mLayoutManager.mPersistedSettings.mUseTabbedMDIMode = value;
            }
        }

        #endregion

        #region UI Configuration

        public bool UIConfigLocked
        {
            get
            {
                return ((StateButtonTool)toolbarsMgr.Tools["LOCK_UI_CONFIG"]).Checked;
            }
            // The toolbar button is updated only if the tool exists. The persisted flag and the
            // layout manager's lock update are applied in every case.
            set
            {
                if (toolbarsMgr.Tools.Exists("LOCK_UI_CONFIG"))
                {
                    ((StateButtonTool)toolbarsMgr.Tools["LOCK_UI_CONFIG"]).Checked = value;
                }
                mLayoutManager.mPersistedSettings.mLockUIConfig = value;
                mLayoutManager.UpdateForLockUIConfigChange();
            }
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Passes user edits in custom combo box tools to their handler object, which is stored in
        /// the tool's Tag. Changes to other tools are ignored.
        /// </summary>
        private void toolbarsMgr_ToolValueChanged(object sender, ToolEventArgs e)
        {
            if (IsCustomComboBoxTool(e.Tool))
            {
                ICustomComboBoxTool customCombo = e.Tool.SharedProps.Tag as ICustomComboBoxTool;
                // When the combo is the one currently being refreshed by code, the change is not
                // passed on, so a programmatic refresh does not come back as a user edit.
                if (mRefreshingCustomComboBoxTool != customCombo)
                {
                    ComboBoxTool combo = e.Tool as ComboBoxTool;
                    try
                    {
                        customCombo.OnValueChanged(ActiveDocument, combo.Value);
                    }
                    catch (Exception ex)
                    {
                        // %1 becomes the handler method's name and %2 the exception message. The
                        // error is shown, not rethrown.
                        string msg = RString("SEQEDIT_DIALOGS", "ERROR_CALLING_CUSTOM_TOOL_METHOD")
                            .Replace("%1", "OnValueChanged")
                            .Replace("%2", ex.Message);
                        MiscUtil.DisplayErrorMessage(GetTSEngine(), "", msg);
                    }
                }
                return;
            }
        }
        #endregion

        #region Shortcut
        /// <summary>
        /// Any failure looking up or resolving the tool, such as an unknown command name, yields
        /// Shortcut.None and no exception.
        /// </summary>
        public Shortcut ResolveShortcut(string commandName)
        {
            try
            {
                return toolbarsMgr.Tools[commandName].ShortcutResolved;
            }
            catch (Exception)
            {
                return Shortcut.None;
            }
        }
        #endregion
    }
}
