/*
 * Lists the open MDI documents in an explorer bar with three groups, found by the fixed keys
 * "SEQUENCE FILES", "EXECUTIONS" and "OTHER", and each item's Tag holds its document. Open and
 * close calls add or remove an item and then rewrite the group captions with their item counts.
 * Caption or icon changes are collected in a set and applied by a 500 ms timer, and the update
 * runs at once when a batch is older than one second. Clicking an item brings its document
 * forward, while a right-click or the Apps key also opens a context menu chosen by document type.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSUtils;


using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinTabbedMdi;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using System.Collections.Generic;


namespace SeqEdit
{
    ///////////////////////////////////////////////////////////////////////
    // WindowListPaneCtrl class
    ///////////////////////////////////////////////////////////////////////
    public class WindowListPaneCtrl : MainFormDockedCtrlBase, IHelpSupport
    {
        /// <summary>
        /// Built in InitializeComponent with the three groups; every lookup here goes through the
        /// group keys, which never change even when the caption text does.
        /// </summary>
        private UltraExplorerBar mExplorerBar;
        private IContainer components = null;

        // Used to delay / batch the updates of MDI child documents this window pane is tracking
        private readonly Timer mMdiChildUpdateTimer;
        // Used to batch together changes that would trigger an individual update for an MDI child document
        private readonly HashSet<DocumentBase> _pendingMdiChildDocumentsToUpdate = new HashSet<DocumentBase>();
        // Used to track the start time of the batch of updates for MDI child documents
        private DateTime? _pendingMdiChildUpdateStartTime;

        public WindowListPaneCtrl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // InitializeComponent never creates the container, so it is made here so that the
            // timer below is disposed along with this control in Dispose.
            if (components == null)
            {
                components = new Container();
            }

            // A Windows Forms timer raises Tick on the UI thread, so the handler can change
            // explorer bar items directly.
            mMdiChildUpdateTimer = new Timer(components);
            mMdiChildUpdateTimer.Tick += mMdiChildUpdateTimer_Tick;
            mMdiChildUpdateTimer.Interval = 500;

            // Turns the designer captions into captions with counts, such as "(0)" for each empty
            // group.
            UpdateGroupCaptions();
        }

        private void UpdateGroupCaptions()
        {
            // Each caption is the localized group name followed by the item count, so two sequence
            // files give the sequence files name plus " (2)".
            mExplorerBar.Groups["SEQUENCE FILES"].Text = MainForm.RString("WINDOWLIST_PANE", "SEQFILES_GRP") + " (" + MiscUtil.IntToString(mExplorerBar.Groups["SEQUENCE FILES"].Items.Count, true) + ")";
            mExplorerBar.Groups["EXECUTIONS"].Text = MainForm.RString("WINDOWLIST_PANE", "EXECUTIONS_GRP") + " (" + MiscUtil.IntToString(mExplorerBar.Groups["EXECUTIONS"].Items.Count, true) + ")";
            mExplorerBar.Groups["OTHER"].Text = MainForm.RString("WINDOWLIST_PANE", "OTHER_GRP") + " (" + MiscUtil.IntToString(mExplorerBar.Groups["OTHER"].Items.Count, true) + ")";
        }

        /// <summary>
        /// Only the exact document types are checked, and anything else goes to OTHER. Close must
        /// pick the same group as open, or it won't find the item.
        /// </summary>
        private static string GetCorrespondingGroupName(Form mdiWindow)
        {
            string groupName;
            if (mdiWindow is SequenceFileDocument)
            {
                groupName = "SEQUENCE FILES";
            }
            else if (mdiWindow is ExecutionDocument)
            {
                groupName = "EXECUTIONS";
            }
            else
            {
                groupName = "OTHER";
            }
            return groupName;
        }

        public void UpdateOnMDIWindowOpened(DocumentBase mdiWindow)
        {
            // The Tag ties the item to its document; close, the timer update and clicks all rely
            // on it.
            UltraExplorerBarItem newItem = new UltraExplorerBarItem();
            newItem.Text = mdiWindow.Text;
            newItem.ToolTipText = mdiWindow.ToolTipText;
            newItem.Tag = mdiWindow;
            // A document without an icon gets an item with no image.
            if (mdiWindow.Icon != null)
            {
                newItem.Settings.AppearancesSmall.Appearance.Image = mdiWindow.Icon.ToBitmap();
            }
            mExplorerBar.Groups[GetCorrespondingGroupName(mdiWindow)].Items.Add(newItem);

            // Update the captions to show the new number of items.
            UpdateGroupCaptions();
        }

        /// <summary>
        /// Only the group for the document's type is searched. If no item carries this document,
        /// nothing is removed, but the captions are still rewritten.
        /// </summary>
        public void UpdateOnMDIWindowClosed(DocumentBase mdiWindow)
        {
            UltraExplorerBarItemsCollection items = mExplorerBar.Groups[GetCorrespondingGroupName(mdiWindow)].Items;
            foreach (UltraExplorerBarItem item in items)
            {
                // Tags are compared by reference, so only the item made for this exact document
                // matches.
                if (item.Tag == mdiWindow)
                {
                    item.Tag = null; // clean up a little

                    items.Remove(item);

                    // break out because our foreach enumeration is no longer valid.
                    break;
                }
            }

            // Update the captions to show the new number of items.
            UpdateGroupCaptions();
        }

        // This timer is used when an MDI child document is modified, so that we don't need to update the text of entries in the list over and over
        private void mMdiChildUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes one tick handle the whole batch. This method is also called
            // directly when a batch has waited too long.
            mMdiChildUpdateTimer.Stop();

            if (_pendingMdiChildDocumentsToUpdate.Count > 0)
            {
                foreach (var g in mExplorerBar.Groups)
                {
                    // Each group is hidden while its items change, and the finally block restores
                    // its earlier visibility even if an update throws.
                    var visible = g.Visible;
                    g.Visible = false;
                    try
                    {
                        foreach (var item in g.Items)
                        {
                            var itemDoc = item.Tag as DocumentBase;
                            // Items whose document is not pending are left as they are.
                            if (itemDoc != null && _pendingMdiChildDocumentsToUpdate.Contains(itemDoc))
                            {
                                item.Text = itemDoc.Text;
                                item.ToolTipText = itemDoc.ToolTipText;
                                if (itemDoc.Icon != null)
                                {
                                    item.Settings.AppearancesSmall.Appearance.Image = itemDoc.Icon.ToBitmap();
                                }
                            }
                        }
                    }
                    finally
                    {
                        g.Visible = visible;
                    }
                }

                // Clearing the set and the start time ends the batch, so the next change opens a
                // new one-second window.
                _pendingMdiChildDocumentsToUpdate.Clear();
                _pendingMdiChildUpdateStartTime = null;
            }
        }

        // UpdateOnMDIWindowCaptionOrIconChanged starts a delayed update for MDI child documents, to avoid doing potentially expensive operations 
        // (like rapid refreshes of Adobe PDFs that appear inside MDI documents) from continuously updating the list of open windows.
        public void UpdateOnMDIWindowCaptionOrIconChanged(DocumentBase mdiWindow)
        {
            // Stopping here and starting again at the end restarts the 500 ms countdown, so the
            // update waits until changes have paused for that long.
            mMdiChildUpdateTimer.Stop();

            // The HashSet ignores duplicates, so many changes to one document cause one refresh.
            _pendingMdiChildDocumentsToUpdate.Add(mdiWindow);

            if (_pendingMdiChildUpdateStartTime != null)
            {
                // Example: with changes every 200 ms, the call at 0 s sets the start time and the
                // calls up to 1.0 s only restart the timer. The call at 1.2 s is past one second,
                // so it runs the update at once.
                if ((DateTime.UtcNow - _pendingMdiChildUpdateStartTime.Value).TotalSeconds > 1 /* seconds */)
                {
                    // If it has been more than X seconds, update now, so we aren't delayed forever by repeated calls to this method
                    mMdiChildUpdateTimer_Tick(this, new EventArgs());
                    return;
                }
            }

            // The start time is set only by the first change of a batch, so later calls don't move
            // the one-second limit.
            if (_pendingMdiChildUpdateStartTime == null)
            {
                _pendingMdiChildUpdateStartTime = DateTime.UtcNow;
            }

            // Start the timer to reset our delay counter. 
            // If we don't reset the timer, then the delay gets restarted every time the welcome page's web browser updates, 
            // which occurs multiple times a second for even minor events like moving the mouse over the page.
            mMdiChildUpdateTimer.Start();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws a one-pixel border in the theme grid color. The Padding of 1 set in
            // InitializeComponent keeps the docked explorer bar from covering it.
            ControlPaint.DrawBorder(e.Graphics,
                                    ClientRectangle,
                                    UITheme.GridLineColor,
                                    ButtonBorderStyle.Solid);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup seqFilesGroup = new Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup();
            Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup executionsGroup = new Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup();
            Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup otherGroup = new Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup();
            this.mExplorerBar = new Infragistics.Win.UltraWinExplorerBar.UltraExplorerBar();
            ((System.ComponentModel.ISupportInitialize)(this.mExplorerBar)).BeginInit();
            this.SuspendLayout();
            // 
            // mExplorerBar
            // 
            this.mExplorerBar.AcceptsFocus = Infragistics.Win.DefaultableBoolean.True;
            this.mExplorerBar.AnimationSpeed = Infragistics.Win.UltraWinExplorerBar.AnimationSpeed.Medium;
            this.mExplorerBar.Dock = System.Windows.Forms.DockStyle.Fill;
            seqFilesGroup.Key = "SEQUENCE FILES";
            seqFilesGroup.Text = "SEQUENCE FILES";
            executionsGroup.Key = "EXECUTIONS";
            executionsGroup.Text = "EXECUTIONS";
            otherGroup.Key = "OTHER";
            otherGroup.Text = "OTHER";
            this.mExplorerBar.Groups.AddRange(new Infragistics.Win.UltraWinExplorerBar.UltraExplorerBarGroup[] {
            seqFilesGroup,
            executionsGroup,
            otherGroup});
            this.mExplorerBar.GroupSettings.AllowDrag = Infragistics.Win.DefaultableBoolean.False;
            this.mExplorerBar.GroupSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.mExplorerBar.GroupSettings.AllowItemDrop = Infragistics.Win.DefaultableBoolean.False;
            this.mExplorerBar.GroupSettings.AllowItemUncheck = Infragistics.Win.DefaultableBoolean.False;
            this.mExplorerBar.GroupSettings.Style = Infragistics.Win.UltraWinExplorerBar.GroupStyle.ExplorerBarWithPresetGroupContainerAppearance;
            this.mExplorerBar.ItemSettings.AllowDragCopy = Infragistics.Win.UltraWinExplorerBar.ItemDragStyle.Enabled;
            this.mExplorerBar.ItemSettings.AllowDragMove = Infragistics.Win.UltraWinExplorerBar.ItemDragStyle.Enabled;
            this.mExplorerBar.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.mExplorerBar.ItemSettings.HotTrackBorderStyle = Infragistics.Win.UIElementBorderStyle.Rounded4;
            this.mExplorerBar.ItemSettings.HotTracking = Infragistics.Win.DefaultableBoolean.True;
            this.mExplorerBar.ItemSettings.HotTrackStyle = Infragistics.Win.UltraWinExplorerBar.ItemHotTrackStyle.HotTrackingWithTextColorChange;
            this.mExplorerBar.Location = new System.Drawing.Point(0, 0);
            this.mExplorerBar.Name = "mExplorerBar";
            this.mExplorerBar.NavigationAllowGroupReorder = false;
            this.mExplorerBar.ShowDefaultContextMenu = false;
            this.mExplorerBar.Size = new System.Drawing.Size(248, 408);
            this.mExplorerBar.TabIndex = 0;
            this.mExplorerBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mExplorerBar_MouseUp);
            this.mExplorerBar.ItemClick += new Infragistics.Win.UltraWinExplorerBar.ItemClickEventHandler(this.mExplorerBar_ItemClick);
            this.mExplorerBar.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mExplorerBar_KeyUp);
            // 
            // WindowListPaneCtrl
            // 
            this.Controls.Add(this.mExplorerBar);
            this.Name = "WindowListPaneCtrl";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(248, 408);
            ((System.ComponentModel.ISupportInitialize)(this.mExplorerBar)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void mExplorerBar_ItemClick(object sender, ItemEventArgs e)
        {
            // Every item added by UpdateOnMDIWindowOpened holds a DocumentBase, which is passed as
            // a Form. The window is activated, restored if minimized, and then this pane is shown.
            Form myIcon = (Form) e.Item.Tag;
            myIcon.Activate();
            Win32Interop.WindowsFunction.RestoreWindowIfMinimized(myIcon);
            MainForm.GetMainForm().OnViewDockablePane(this);
        }

        private void mExplorerBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A right-click first makes the item under the pointer active. Empty space gives
                // null, and then nothing is activated and no menu opens.
                mExplorerBar.ActiveItem = mExplorerBar.ItemFromPoint(e.Location);
                if (mExplorerBar.ActiveItem != null)
                {
                    // The document is activated before the menu opens, so its commands act on the
                    // clicked window.
                    mExplorerBar_ItemClick(this, new ItemEventArgs(mExplorerBar.ActiveItem));

                    // Items in the OTHER group get no context menu.
                    if (mExplorerBar.ActiveItem.Tag is ExecutionDocument)
                    {
                        MainForm.GetMainForm().mMenuManager.ShowContextMenu(mExplorerBar, "WINDOWS_EXECUTIONS_CONTEXT_MENU", mExplorerBar.PointToScreen(e.Location));
                    }
                    else if (mExplorerBar.ActiveItem.Tag is SequenceFileDocument)
                    {
                        MainForm.GetMainForm().mMenuManager.ShowContextMenu(mExplorerBar, "WINDOWS_FILES_CONTEXT_MENU", mExplorerBar.PointToScreen(e.Location));
                    }
                }
            }
        }

        private void mExplorerBar_KeyUp(object sender, KeyEventArgs e)
        {
            // The Apps key uses the active item and places the menu at the bottom centre of that
            // item. A rect at (10,20) of size 100×18 gives (60,38) in bar coordinates, which is
            // then converted to screen coordinates.
            if (e.KeyCode == Keys.Apps && mExplorerBar.ActiveItem != null)
            {
                Rectangle itemRect = mExplorerBar.ActiveItem.UIElement.Rect;
                Point itemPos = new Point(itemRect.Left + itemRect.Width / 2, itemRect.Bottom);

                mExplorerBar_ItemClick(this, new ItemEventArgs(mExplorerBar.ActiveItem));

                if (mExplorerBar.ActiveItem.Tag is ExecutionDocument)
                {
                    MainForm.GetMainForm().mMenuManager.ShowContextMenu(mExplorerBar, "WINDOWS_EXECUTIONS_CONTEXT_MENU", mExplorerBar.PointToScreen(itemPos));
                }
                else if (mExplorerBar.ActiveItem.Tag is SequenceFileDocument)
                {
                    MainForm.GetMainForm().mMenuManager.ShowContextMenu(mExplorerBar, "WINDOWS_FILES_CONTEXT_MENU", mExplorerBar.PointToScreen(itemPos));
                }
            }
        }

        #region IHelpSupport Members

        public string HelpFilePath
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// A fixed help topic for this pane, while HelpFilePath returns an empty string.
        /// </summary>
        public int HelpID
        {
            get { return 9407; }
        }

        #endregion
    }
}
