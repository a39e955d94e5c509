/*
 * Represents one sequence as a node in a call-graph diagram, with a text label, a 16x16 type icon
 * and a collapse/expand handle. UpdateNode copies a TSSequenceInfo into the node: its name, file
 * path and ID, background brush, icon and tooltip rows. The double-click and hierarchy commands
 * find the sequence file document by path, or by file ID when the path is empty. They then jump to
 * the sequence, redraw the graph from it, or start a new graph. Collapse, Expand and
 * HideNodeAndLinks show and hide outgoing links and descendants recursively. Port change
 * notifications keep IsExpanded and the handle in step, and DeleteHierarchyIfNodeNotUsed prunes
 * subtrees no other node still reaches.
 */
using Northwoods.Go;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using static NationalInstruments.TestStand.TSUtils.TSToolTip;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;
using static NationalInstruments.TestStand.Interop.API.SequenceTypes;


namespace SeqEdit.SequenceCallGraph
{
    /// <summary>
    /// Node for one sequence in the call graph. Its children in the graph are the nodes reached
    /// through its outgoing (destination) links, and its parents are the nodes at the other end of
    /// its incoming (source) links.
    /// </summary>
    [Serializable]
    public class NormalNode : GoTextNode, IGoCollapsible
    {
        // --- Changed code numbers for overridden events ---
        public const int  ChangedCollapsible = 1235;
        /// <summary>
        /// Hint codes passed as the first argument to Changed by the Collapsible and IsExpanded
        /// setters, along with the old and new bool values, so listeners can tell which property
        /// changed.
        /// </summary>
        public const int  ChangedExpanded = 1236;

        //
        // ==========================================================
        // Private And Protected Member Variables
        // ==========================================================
        //
        private int                  mIndex; // used for list ordering and self identification of node
        /// <summary>
        /// An empty path makes OnDoubleClick and the hierarchy commands fall back to looking up the
        /// open file document by ID.
        /// </summary>
        private string               mSequenceFilePath = "";   // may also be ""
        /// <summary>
        /// Stays -1 until UpdateNode sees file info; it is the lookup key that
        /// DisplayHierarchyFromThisNode and NewHierarchyDocumentFromThisNode use when the path is
        /// empty.
        /// </summary>
        private int                  mSequenceFileID = -1;
        private string               mSequenceName = "";       // may also be ""
        /// <summary>
        /// Not serialized, so a deserialized node has a null SequenceInfo until UpdateNode runs
        /// again; OnDoubleClick and DeleteHierarchyIfNodeNotUsed check for null before using it.
        /// </summary>
        [NonSerialized]
        private TSSequenceInfo       mSequenceInfo;    // out of the document item list vector

        /// <summary>
        /// Fixed icon size; Initialize also widens the left text margin by this width so the label
        /// starts to the right of the icon.
        /// </summary>
        private readonly System.Drawing.SizeF StandardImageSize = new SizeF(16, 16);
        private bool mCollapsible = true; // can this node be hidden or expanded?
        private bool mIsExpanded = false; // should children be visible?
        /// <summary>
        /// Created in Initialize; the Image setter and UpdateNode assign into it, so Initialize
        /// must run first.
        /// </summary>
        private GoImage          mSequenceIcon;
        /// <summary>
        /// Shown only while HasChildren is true; see UpdateCollapsibleHandle.
        /// </summary>
        private GoCollapsibleHandle  mCollapsibleHandle;
        /// <summary>
        /// A distance of 0 marks a root node: HideNodeAndLinks never hides it,
        /// DeleteHierarchyIfNodeNotUsed never deletes it, and CanBeCollapseOneLevel ignores it.
        /// </summary>
        private int                 mBFSNodeDistance;   // used to determine if node should be removed after dragging
        private NormalNode          mBFSParentNode;     // used to determine if node should be removed after dragging

        /// <summary>
        /// Null until UpdateNode first runs; each UpdateNode call replaces it with a new list.
        /// </summary>
        protected List<LabelValuePair> mToolTipValues;

        //
        // ==========================================================
        // Public Member Variable Accessor Methods
        // ==========================================================
        //
        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        public string SequenceFilePath
        {
            get { return mSequenceFilePath; }
            set { mSequenceFilePath = value; }
        }

        public int SequenceFileID
        {
            get { return mSequenceFileID; }
            set { mSequenceFileID = value; }
        }

        public string SequenceName
        {
            get { return mSequenceName; }
            set { mSequenceName = value; }
        }

        public TSSequenceInfo SequenceInfo
        {
            get { return mSequenceInfo; }
        }

        /// <summary>
        /// The setter raises a Changed notification and refreshes the handle only when the value
        /// actually changes. It does not show or hide any children; Expand and Collapse do that.
        /// </summary>
        public bool IsExpanded
        {
            get { return mIsExpanded; }

            set
            {
                var old = mIsExpanded;

                if (old != value)
                {
                    mIsExpanded = value;
                    Changed(ChangedExpanded, 0, old
                            , NullRect, 0, mIsExpanded
                            , NullRect);
                    UpdateCollapsibleHandle();
                }
            }
        }
        /// <summary>
        /// Expand and Collapse do nothing while this is false.
        /// </summary>
        public bool Collapsible
        {
            get { return mCollapsible; }

            set
            {
                var old = mCollapsible;

                if (old != value)
                {
                    mCollapsible = value;
                    Changed(ChangedCollapsible, 0, old
                            , NullRect, 0, mCollapsible
                            , NullRect);
                    UpdateCollapsibleHandle();
                }
            }
        }

        /// <summary>
        /// Write-only shortcut onto the icon child created in Initialize.
        /// </summary>
        protected Image Image
        {
            set { mSequenceIcon.Image = value; }
        }

        public int BFSNodeDistance
        {
            get { return this.mBFSNodeDistance; }
            set { this.mBFSNodeDistance = value; }
        }

        public NormalNode BFSParentNode
        {
            get { return this.mBFSParentNode; }
            set { this.mBFSParentNode = value; }
        }

        public List<LabelValuePair> ToolTipValues { get { return mToolTipValues; } }

        public NormalNode()
        {
            Initialize();
        }

        //
        // ==========================================================
        // Supporting Function Definitions
        // ==========================================================
        //
        public void Initialize()
        {
            // -1 means the node has no position in the list yet.
            mIndex = -1;

            AutoRescales = false;

            // *** You may need to change these property settings to suit your application needs.
            Movable = SequenceCallGraphDocument.AllowEditing;
            // Users can't delete, edit or resize the node. Moving it follows the document-wide
            // AllowEditing flag set just above.
            Deletable = false;
            Editable = false;
            Resizable = false;

            AutoResizes = false;
            // *** End edit area.

            // Initialize the node's label.
            // *** You may need to change these property settings to suit your application needs.
            Label.Editable = false;
            Label.Multiline = true;
            // The label uses the main form's font, so node text matches the rest of the editor.
            Label.Font = MainForm.GetMainForm().Font;
            // Specify the node's bounds.  It is not resizable.
            Bounds = new RectangleF(Bounds.Location, new SizeF(145, 20));
            // The label is sized to the fixed 145x20 node bounds. With clipping and path ellipsis
            // trimming, long names are cut in the middle instead of widening the node.
            Label.Size = new SizeF(145, 20);
            Label.AutoRescales = false;
            Label.Clipping = true;
            Label.StringTrimming = StringTrimming.EllipsisPath;
            Label.Alignment = GoObject.Middle;

            // Registering as an observer of every port routes link changes on the ports to
            // OnObservedChanged, which repositions the handle and recomputes IsExpanded.
            foreach (GoPort p in Ports)
            {
                p.EndSegmentLength = 20;
                p.AddObserver(this); // so the handle can be adjusted
            }

            // The icon can't be selected or moved on its own, so clicks on it act on the node.
            mSequenceIcon = new GoImage();
            mSequenceIcon.Selectable = false;
            mSequenceIcon.Movable = false;
            mSequenceIcon.Size = StandardImageSize;
            Add(mSequenceIcon);

            // With a 16-wide icon, the left margin grows by 16 and the label text begins after the
            // icon.
            TopLeftMargin = new SizeF(TopLeftMargin.Width + StandardImageSize.Width, TopLeftMargin.Height);

            // The handle is added after the ports exist. UpdateCollapsibleHandle hides it at once,
            // because a new node has no outgoing links.
            mCollapsibleHandle = new GoCollapsibleHandle();
            mCollapsibleHandle.Position = RightPort.Position;
            Add(mCollapsibleHandle);
            UpdateCollapsibleHandle();
        }

        /// <summary>
        /// After the base layout has run, only the icon's vertical position is adjusted: its middle
        /// is moved to the label's middle Y, and its X stays where the base layout put it.
        /// </summary>
        public override void LayoutChildren(GoObject childchanged)
        {
            base.LayoutChildren(childchanged);

            // Position the item image.
            if (mSequenceIcon != null && Label != null)
            {
                PointF labelLoc = Label.GetSpotLocation(GoObject.Middle);
                PointF imageLoc = mSequenceIcon.GetSpotLocation(GoObject.Middle);
                mSequenceIcon.SetSpotLocation(GoObject.Middle, new PointF(imageLoc.X, labelLoc.Y));
            }
        }

        /// <summary>
        /// Picks an icon in three stages, each able to override the one before: the normal-sequence
        /// icon, then one of four type-specific icons when the sequence has a name, then the
        /// file-not-found icon when there is no file info. Other sequence types keep the normal
        /// icon. The tooltip rows are always the name and the file, plus a Yes/No
        /// callback-overridden row when ShowOverridenInfo is set.
        /// </summary>
        public virtual void UpdateNode(TSSequenceInfo sequenceInfo)
        {
            int imageIndex = TSImages.ImageList.Images.IndexOfKey(@"NI_UIControls\SeqNorml.ico");
            String displayText = "";

            mSequenceInfo = sequenceInfo;

            if (sequenceInfo.SequenceName != "")
            {
                // The chained assignment sets both the node's SequenceName and its visible label.
                Label.Text = SequenceName = sequenceInfo.SequenceName;
                switch (sequenceInfo.EffectiveType)
                {
                    case SequenceTypes.SeqType_Callback: imageIndex = TSImages.ImageList.Images.IndexOfKey(@"NI_UIControls\SeqCalbk.ico"); break;
                    case SequenceTypes.SeqType_CfgEntryPoint: imageIndex = TSImages.ImageList.Images.IndexOfKey(@"NI_UIControls\SeqCfgPt.ico"); break;
                    case SequenceTypes.SeqType_ExeEntryPoint: imageIndex = TSImages.ImageList.Images.IndexOfKey(@"NI_UIControls\SeqExePt.ico"); break;
                    case SequenceTypes.SeqType_Reserved: imageIndex = TSImages.ImageList.Images.IndexOfKey(@"NI_UIControls\SeqReserved.ico"); break;
                }
            }
            else
            {
                // An unnamed sequence shows a localized placeholder. That placeholder also goes
                // into SequenceName, so the lookups done later by name use the placeholder text.
                Label.Text = SequenceName = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "UNSPECIFIED_SEQUENCE");
            }

            if (sequenceInfo.SequenceFileInfo != null)
            {
                // The path and ID are set only when file info exists; otherwise they keep their
                // earlier values.
                this.SequenceFilePath = sequenceInfo.SequenceFileInfo.SeqFileAbsolutePath;
                this.SequenceFileID = sequenceInfo.SequenceFileInfo.SeqFileId;
                Brush = sequenceInfo.SequenceFileInfo.BackgroundBrush;

                displayText = mSequenceFilePath;
                // A file with an empty absolute path gets its display name shown in the tooltip
                // instead.
                if (displayText == "")
                    displayText = sequenceInfo.SequenceFileInfo.DisplayName;
            }
            else
            {
                displayText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "UNSPECIFIED_SEQ_FILE");
                Brush = Brushes.Coral;
                // This runs after the type switch, so a missing file always shows the not-found
                // icon, whatever the sequence type.
                imageIndex = TSImages.ImageList.Images.IndexOfKey(@"NI_SequenceEditor\Workspace\ni_file_not_found.ico");
            }

            mToolTipValues = new List<LabelValuePair>();
            mToolTipValues.Add(new LabelValuePair(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME"), mSequenceName));
            mToolTipValues.Add(new LabelValuePair(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE"), displayText));
            if (sequenceInfo.ShowOverridenInfo)
            {
                string overridenString = sequenceInfo.OverridenCallback ? MainForm.RString("COMMON_DIALOG", "YES") : MainForm.RString("COMMON_DIALOG", "NO");
                mToolTipValues.Add(new LabelValuePair(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "CALLBACK_OVERRIDEN"), overridenString));
            }
            mSequenceIcon.Image = TSImages.ImageList.Images[imageIndex];
        }

        /// <summary>
        /// Looks up the file document by stored path and opens it if it isn't already open; with no
        /// path it looks up an open document by the ID in SequenceInfo. With a document and a name,
        /// it either goes to the sequence or reports that the sequence is gone and refreshes the
        /// graph. It always returns true, so the double-click counts as handled even when an error
        /// was shown.
        /// </summary>
        public override bool OnDoubleClick(GoInputEventArgs evt, GoView view)
        {
            bool openedFile = false;
            SequenceFileDocument fileDoc = null;

            if (mSequenceFilePath != "")
            {
                fileDoc = MainForm.GetMainForm().FindSequenceFileForm(mSequenceFilePath);
                if (fileDoc == null)
                {
                    fileDoc = MainForm.GetMainForm().OpenSequenceFileDoc(mSequenceFilePath);
                    openedFile = true;
                }
            }
            else if (SequenceInfo != null && SequenceInfo.SequenceFileInfo != null)
                fileDoc = MainForm.GetMainForm().FindSequenceFileForm(SequenceInfo.SequenceFileInfo.SeqFileId);
            
            if (fileDoc != null)
            {
                if (mSequenceName != "")
                {
                    SeqCallGraphGoDocument graphDoc = Document as SeqCallGraphGoDocument;
                    SeqCallGraphUpdater updater = graphDoc.SeqCallGraphUpdater;

                    // Only a file that this click opened has its view-history update suppressed.
                    // The call after the if/else adds the graph document to the file's history in
                    // both cases.
                    if (openedFile)
                        fileDoc.mSuppressViewHistoryListUpdate = true;

                    // The name is checked first because the sequence may have been renamed or
                    // deleted since the graph was built. In that case the graph is refreshed
                    // rather than left stale.
                    if (fileDoc.mSeqFileMgr.SequenceFile.SequenceNameExists(mSequenceName))
                    {
                        // A Locations object with a single entry is built, and GotoLocation(0)
                        // navigates to that entry.
                        Locations newLocations = MainForm.GetTSEngine().NewLocations();
                        Sequence sequence = fileDoc.mSeqFileMgr.SequenceFile.GetSequenceByName(mSequenceName);
                        newLocations.AddFileLocationByObject(sequence as PropertyObject, PropertyObjectElements.PropObjElement_None, 0, -1);
                        newLocations.GotoLocation(0);
                    }
                    else
                    {
                        string sErrMsg = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NOT_VALID");
                        // In the localized message, %1 is replaced by the sequence name and %2 by
                        // the file's display name.
                        sErrMsg = sErrMsg.Replace("%1", mSequenceName);
                        sErrMsg = sErrMsg.Replace("%2", fileDoc.SequenceFile.AsPropertyObjectFile().DisplayName);

                        MainForm.MsgBox(sErrMsg);

                        updater.RefreshHierarchy();
                    }
                    updater.SeqCallGraphDocument.AddOurselvesToDocumentHistoryList(fileDoc);
              
                }
            }
            else
            {
                // Reached when there was no path and no file ID to use, or when neither lookup nor
                // opening produced a document.
                string sErrMsg = MainForm.RString("SEQUENCING ADAPTER", "UNABLE_TO_OPEN_SEQUENCE_CALL_MODULE_FILE");
                MainForm.MsgBox(sErrMsg);
            }
           
            return true;
        }

        /// <summary>
        /// Depth-first search along outgoing links that removes each node it meets from
        /// nodesToFind, so the caller's list is changed. nodesVisited stops cycles from recursing
        /// forever. Example: B has parents A and C, and B links to C. The search from B finds C and
        /// leaves [A]. C links only back to B, which is already visited, so the result is false.
        /// </summary>
        private bool AreAllGivenNodesChildrenNodes(List<NormalNode> nodesVisited, List<NormalNode> nodesToFind)
        {
            foreach (NormalNode n in Destinations)
            {
                if (nodesToFind.Contains(n))
                {
                    nodesToFind.Remove(n);
                    // Stops scanning once every target has been found; the final check then
                    // returns true.
                    if (nodesToFind.Count == 0) break;
                }

                if (!nodesVisited.Contains(n))
                {
                    nodesVisited.Add(n);
                    if (n.AreAllGivenNodesChildrenNodes(nodesVisited, nodesToFind))
                        return true;
                }
            }
            // True only when every node passed in was found somewhere below this node.
            return nodesToFind.Count == 0;
        }

        /// <summary>
        /// True when every other parent of this node is also one of its descendants, so all its
        /// incoming links are back links from its own subtree. A node whose only source is itself
        /// also counts as true.
        /// </summary>
        private bool SourceLinksAreBackLinks()
        {
            var parentNodes = new List<NormalNode>();
            foreach (NormalNode n in Sources)
            {
                if (n != this)
                    parentNodes.Add(n);
            }

            if (parentNodes.Count > 0)
            {
                var nodesToFind = new List<NormalNode> { this };
                // The list holding only this node is passed as the visited list, so the search
                // never re-enters this node; parentNodes is the list the search empties.
                return AreAllGivenNodesChildrenNodes(nodesToFind, parentNodes);
            }

            // no parents so must be a root node
            return true;
        }

        // Recursively called
        public void DeleteHierarchyIfNodeNotUsed()
        {
            // only delete the hierarchy if none of this node's parents were 
            // not displayed by the graph
            if (SourceLinksAreBackLinks() && BFSNodeDistance != 0)
            {
                // Children are collected before the links are removed because removing links
                // empties Destinations. Skipping this node keeps a self link from recursing into
                // itself.
                var childNodes = new List<NormalNode>();
                foreach (NormalNode n in Destinations)
                {
                    if (n != this)
                    {
                        childNodes.Add(n);
                    }
                }

                // Outgoing links are removed before recursing, so a child whose only outside
                // parent was this node now passes SourceLinksAreBackLinks and is deleted too. A
                // child that another node still reaches is kept.
                foreach (TSLabeledNormalLink link in DestinationLinks)
                {
                    link.Remove();
                }

                foreach (NormalNode n in childNodes)
                {
                    n.DeleteHierarchyIfNodeNotUsed();
                }

                // The sequence info is also removed from the updater's records, not just from the
                // diagram, when the node sits in a call-graph document.
                var graphDoc = Document as SeqCallGraphGoDocument;
                if (graphDoc != null)
                {
                    var updater = graphDoc.SeqCallGraphUpdater;
                    if (SequenceInfo != null)
                        updater.RemoveSequenceInfo(SequenceInfo);
                }

                // Remove runs last because the lines above still read Document.
                Remove();
            }
        }

        /// <summary>
        /// Finds the incoming link that carries the selected step info and moves that call onto a
        /// new by-expression node linked from the same parent. The old link is removed once it
        /// carries no calls, and this node's subtree is then pruned if unused. The layout is redone
        /// and the new node selected. Only the first match is handled; with no match nothing
        /// changes.
        /// </summary>
        public void RecreateExpressionNode(SeqCallGraphGoView view, SeqCallStepInfo stepInfoSelected)
        {
            foreach (TSLabeledNormalLink link in SourceLinks)
            {
                foreach (SeqCallStepInfo stepInfo in link.SequenceCallStepLinkInfoList)
                {
                    if (stepInfo == stepInfoSelected)
                    {
                        var fromNode = link.FromNode as NormalNode;
                        // graphdoc is read before DeleteHierarchyIfNodeNotUsed may remove this
                        // node, and it stays in use after that call.
                        SeqCallGraphGoDocument graphdoc = (SeqCallGraphGoDocument)Document;

                        var newNode = graphdoc.InsertNewNode(NodeTypes.ByExp_Normal, null, stepInfo);
                        graphdoc.AddLink(fromNode, newNode, stepInfo);

                        link.RemoveStepInfoLink(stepInfo);
                        graphdoc.SeqCallGraphUpdater.ClearExpressionCallInfo(stepInfo.UniqueId);
                        if (link.SequenceCallStepLinkInfoList.Count == 0)
                        {
                            link.Remove();
                            DeleteHierarchyIfNodeNotUsed();
                        }
                        graphdoc.SeqCallGraphUpdater.UpdateLegend();

                        graphdoc.SeqCallGraphUpdater.PerformLayout();

                        view.Selection.Clear();
                        view.Selection.Add(newNode);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the current graph document rooted at this node's sequence. The file is found by
        /// path, opening it if needed, or else by the stored file ID. The sequence then becomes the
        /// file's only selected sequence and current sequence before the graph is rebuilt.
        /// </summary>
        public void DisplayHierarchyFromThisNode()
        {
            bool openedFile = false;
            SequenceFileDocument fileDoc = null;

            if (mSequenceFilePath != "")
            {
                fileDoc = MainForm.GetMainForm().FindSequenceFileForm(mSequenceFilePath);
                if (fileDoc == null)
                {
                    openedFile = true;
                    fileDoc = MainForm.GetMainForm().OpenSequenceFileDoc(mSequenceFilePath);
                }
            }
            else
                fileDoc = MainForm.GetMainForm().FindSequenceFileForm(mSequenceFileID);

            Sequence sequence =null;
            // fileDoc is null when the file could not be opened or found by ID.
            if (fileDoc == null)
            {
                MainForm.MsgBox(MainForm.RString("SEQUENCING ADAPTER", "UNABLE_TO_OPEN_SEQUENCE_CALL_MODULE_FILE"));
                return;
            }
            if (fileDoc.SequenceFile.SequenceNameExists(mSequenceName))
                sequence = (Sequence)fileDoc.SequenceFile.GetSequenceByName(mSequenceName);

            if (sequence != null)
            {
                // BeginUpdate and EndUpdate wrap the replacement, so the selection changes once to
                // exactly this sequence.
                SelectedSequences newSeqEnum = fileDoc.mSeqFileMgr.SelectedSequences;
                newSeqEnum.BeginUpdate();
                newSeqEnum.Clear();
                newSeqEnum.AddSequence(sequence);
                newSeqEnum.EndUpdate();
                fileDoc.mSeqFileMgr.Sequence = sequence;

                SeqCallGraphGoDocument graphDoc = Document as SeqCallGraphGoDocument;
                SeqCallGraphUpdater updater = graphDoc.SeqCallGraphUpdater;
                SeqCallGraphDisplayInfo sDisplayInfo = updater.CurrentSeqCallGraphDisplayInfo;

                // The graph document is activated and its current state is recorded in history
                // before the hierarchy is cleared.
                updater.SeqCallGraphDocument.Activate();
                updater.SeqCallGraphDocument.AddNewHistoryEntryForCurrentState(false);

                //clear out the old hierarchy
                updater.ClearHierarchy();
                // The background brush index is set to this node's brush before the graph is
                // rebuilt.
                updater.NodeBGColorBrush.SetIndexToColor(Brush);

                // The client sequence file info from the current display is used when present;
                // otherwise the root document's file ID and path are used.
                if (sDisplayInfo.ClientSeqFileInfo != null)
                    updater.DisplaySeqCallGraphWithClientSequenceFileInfo(fileDoc, newSeqEnum, sDisplayInfo.ClientSeqFileInfo.FileId,
                                                                          sDisplayInfo.ClientSeqFileInfo.Path);
                else
                    updater.DisplaySeqCallGraphWithClientSequenceFileInfo(fileDoc, newSeqEnum, sDisplayInfo.RootSequenceFileDocument.SequenceFile.Id,
                                                                          sDisplayInfo.RootSequenceFileDocument.SequenceFile.Path);
            }
            else
            {
                string sErrMsg = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NOT_VALID");
                sErrMsg = sErrMsg.Replace("%1", mSequenceName);
                sErrMsg = sErrMsg.Replace("%2", fileDoc.SequenceFile.AsPropertyObjectFile().DisplayName);

                MainForm.MsgBox(sErrMsg);

                SeqCallGraphGoDocument graphDoc = Document as SeqCallGraphGoDocument;
                SeqCallGraphUpdater updater = graphDoc.SeqCallGraphUpdater;
                updater.RefreshHierarchy();

                // Only a file that this method opened is closed again; documents that were already
                // open stay open.
                if (openedFile)
                    fileDoc.Close();
            }
        }
        /// <summary>
        /// Goes straight to the step settings when exactly one incoming link carries exactly one
        /// call. In every other case, including several calls on one link, the user picks a call
        /// from a dialog.
        /// </summary>
        public void GotoSequenceCall(SeqCallGraphGoView view)
        {
            if (SourceLinks.Count == 1)
            {
                foreach(TSLabeledNormalLink link in SourceLinks)
                {
                    if (link.SequenceCallStepLinkInfoList.Count == 1 )
                    {
                        link.OpenStepSettingsPane(0);
                        return;
                    }
                }
            }

            var selectSequenceCallDlg = new SelectSequenceCallStepDlg(this);
            // The node's location is converted from document coordinates to view coordinates and
            // then to screen coordinates, so the dialog opens over the node.
            selectSequenceCallDlg.Location = view.PointToScreen(view.ConvertDocToView(Location));
            if (selectSequenceCallDlg.ShowDialog(MainForm.GetMainForm()) == DialogResult.OK)
            {                
                selectSequenceCallDlg.SelectedLink.OpenStepSettingsPane(selectSequenceCallDlg.SelectedCallIndex);
            }
        }
        
        /// <summary>
        /// Builds a new graph from this node's sequence through the sequence file document, rather
        /// than redrawing this graph. It uses the same file lookup and sequence selection as
        /// DisplayHierarchyFromThisNode. The current display type then decides the call: the
        /// process-model type reuses the root document's file ID and path, and the other listed
        /// types draw from the current selection.
        /// </summary>
        public void NewHierarchyDocumentFromThisNode()
        {
            bool openedFile = false;
            SequenceFileDocument sequenceFileDoc = null;

            if (mSequenceFilePath != "")
            {
                sequenceFileDoc = MainForm.GetMainForm().FindSequenceFileForm(mSequenceFilePath);
                if (sequenceFileDoc == null)
                {
                    openedFile = true;
                    sequenceFileDoc = MainForm.GetMainForm().OpenSequenceFileDoc(mSequenceFilePath);
                }
            }
            else
                sequenceFileDoc = MainForm.GetMainForm().FindSequenceFileForm(mSequenceFileID);

            Sequence sequence = null;
            if (sequenceFileDoc == null)
            {
                MainForm.MsgBox(MainForm.RString("SEQUENCING ADAPTER", "UNABLE_TO_OPEN_SEQUENCE_CALL_MODULE_FILE"));
                return;
            }
            if (sequenceFileDoc.SequenceFile.SequenceNameExists(mSequenceName))
                sequence = (Sequence)sequenceFileDoc.SequenceFile.GetSequenceByName(mSequenceName);

            if (sequence != null)
            {
                SelectedSequences newSeqEnum = sequenceFileDoc.mSeqFileMgr.SelectedSequences;
                newSeqEnum.BeginUpdate();
                newSeqEnum.Clear();
                newSeqEnum.AddSequence(sequence);
                newSeqEnum.EndUpdate();
                sequenceFileDoc.mSeqFileMgr.Sequence = sequence;

                SeqCallGraphGoDocument graphDoc = Document as SeqCallGraphGoDocument;
                SeqCallGraphUpdater updater = graphDoc.SeqCallGraphUpdater;
                SeqCallGraphDisplayInfo sDisplayInfo = updater.CurrentSeqCallGraphDisplayInfo;

                switch (sDisplayInfo.SeqCallDisplayType)
                {
                    case SequenceCallDisplayType.DontDisplay: //keep the graph up to date - mainly for text graph reports
                    case SequenceCallDisplayType.DisplayUsingSequenceFile:
                    case SequenceCallDisplayType.SelectedSequences:
                    case SequenceCallDisplayType.AllSequencesInSequenceFile:
                        sequenceFileDoc.DisplaySeqCallGraphForCurrentSelection(false);
                        break;

                    case SequenceCallDisplayType.DisplayUsingProcessModel:
                        sequenceFileDoc.DisplaySeqCallGraphWithClientSequenceFileInfo(sDisplayInfo.RootSequenceFileDocument.SequenceFile.Id,
                                                                                      sDisplayInfo.RootSequenceFileDocument.SequenceFile.Path);
                        break;
                }
                // Runs for every display type, including any not listed in the switch above, for
                // which nothing is drawn.
                sequenceFileDoc.AddSeqCallGraphDocumentToHistoryListOfLastGraphDocument(updater.SeqCallGraphDocument);
            }
            else
            {
                string sErrMsg = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NOT_VALID");
                sErrMsg = sErrMsg.Replace("%1", mSequenceName);
                sErrMsg = sErrMsg.Replace("%2", sequenceFileDoc.SequenceFile.AsPropertyObjectFile().DisplayName);

                MainForm.MsgBox(sErrMsg);

                SeqCallGraphGoDocument graphDoc = Document as SeqCallGraphGoDocument;
                SeqCallGraphUpdater updater = graphDoc.SeqCallGraphUpdater;
                updater.RefreshHierarchy();

                if (openedFile)
                    sequenceFileDoc.Close();
            }
        }

        /// <summary>
        /// IsExpanded is cleared before hiding, and the handle refreshes through that setter.
        /// </summary>
        public void Collapse( )
        {
            if (Collapsible)
            {
                IsExpanded = false;
                HideNodeAndLinks();
            }
        }
        
        /// <summary>
        /// Outgoing links are hidden first, so a child's HasVisibleIncomingLinks counts only other
        /// parents' visible links. A child is hidden only if it is still visible, not this node,
        /// not a root and has no other visible parent. Because recursion happens only into nodes
        /// that were visible, cycles end.
        /// </summary>
        public void HideNodeAndLinks( ) 
        {
            foreach(TSLabeledNormalLink link in DestinationLinks)
            {
                link.GoObject.Visible = false;
                link.GoObject.Printable = false;
            }

            foreach (NormalNode n in Destinations)
            {
                if (n != this && n.Visible == true && !n.HasVisibleIncomingLinks && n.BFSNodeDistance != 0)
                {
                    n.Visible = false;
                    n.Printable = false;
                    n.HideNodeAndLinks();
                }
            }
        }

        /// <summary>
        /// Self links and back links are ignored, so a node kept visible only by its own
        /// descendants or itself reports false.
        /// </summary>
        public bool HasVisibleIncomingLinks
        {
            get
            {
                foreach (TSLabeledNormalLink link in this.SourceLinks)
                {
                    if (!link.IsSelfLink && !link.IsBackLink && link.Visible)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool HasSelfLink
        {
            get
            {
                foreach (TSLabeledNormalLink link in this.SourceLinks)
                {
                    if (link.IsSelfLink)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The null check covers calls made before Initialize creates the handle. The handle is
        /// shown and printed only while the node has a non-self child link.
        /// </summary>
        protected void UpdateCollapsibleHandle()
        {
            if (mCollapsibleHandle != null)
            {
                mCollapsibleHandle.Visible = HasChildren;
                mCollapsibleHandle.Printable = mCollapsibleHandle.Visible;
            }
        }
        /// <summary>
        /// Every outgoing link is cast to TSLabeledNormalLink; a self link alone does not count as
        /// a child.
        /// </summary>
        public virtual bool HasChildren
        {
            get
            {
                foreach (IGoLink link in DestinationLinks)
                    if (!(link as TSLabeledNormalLink).IsSelfLink)
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Sources in which this node appears are skipped, so a self link never makes the node its
        /// own parent.
        /// </summary>
        public List<NormalNode> ParentNodes
        {
            get
            {
                var parentNodes = new List<NormalNode>(Sources.Count);

                foreach (IGoNode n in Sources)
                {
                    NormalNode nn = (NormalNode)n;

                    if (nn != this)
                        parentNodes.Add(nn);
                }

                return parentNodes;
            }
        }
        /// <summary>
        /// False as soon as some child reached through a non-back link is not this node and not a
        /// root, and still has expanded children of its own. So collapsing one level is offered
        /// only when no such grandchild subtree is open.
        /// </summary>
        public bool CanBeCollapseOneLevel
        {
            get
            {
                foreach (TSLabeledNormalLink link in DestinationLinks)
                {
                    var destNode = link.ToNode as NormalNode;
                    int incomingLinks = DestinationLinks.Count;
                    int outGoingLinks = destNode.SourceLinks.Count;
                    if (destNode.HasSelfLink)
                        outGoingLinks--;
                    if (HasSelfLink)
                        incomingLinks--;

                    if (destNode != this &&
                        destNode.HasChildren && destNode.IsExpanded &&
                        !link.IsBackLink && destNode.BFSNodeDistance != 0)

                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Shows all outgoing links, then each hidden child. It recurses only into children that
        /// were hidden and are still marked expanded, so collapsed subtrees stay collapsed and
        /// visible nodes are not revisited.
        /// </summary>
        public void Expand( )
        {
            if (Collapsible)
            {
                IsExpanded = true;
                foreach (TSLabeledNormalLink link in DestinationLinks)
                {
                    link.GoObject.Visible = true;
                    link.GoObject.Printable = true;
                }

                foreach (NormalNode n in Destinations)
                {
                    if (n != null && !n.Visible)
                    {
                        n.Visible = true;
                        n.Printable = true;

                        if (n != this && n.IsExpanded)
                            n.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to changes on the four ports. For the two hint values checked here it
        /// recomputes IsExpanded and the handle's visibility; for the first of them it also moves
        /// the handle.
        /// </summary>
        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);

            if (observed.Equals(LeftPort) || observed.Equals(RightPort) || observed.Equals(TopPort) || observed.Equals(BottomPort))
            {
                if (subhint == 1709 || subhint == 1710)
                {
                    // HasAnyLinksUnseen returns false for a node that is already expanded, so an
                    // expanded node stays expanded. A collapsed node becomes expanded only when
                    // all its outgoing links can be viewed.
                    IsExpanded = !HasAnyLinksUnseen();
                    UpdateCollapsibleHandle();

                    if (subhint == 1709 && mCollapsibleHandle != null)
                    {
                        // The handle goes just right of the right port by default; in a vertical
                        // layout it is moved below the bottom port instead.
                        mCollapsibleHandle.SetSpotLocation(GoObject.MiddleLeft, RightPort.GetSpotLocation(GoObject.MiddleRight));
                        if (Document != null && (Document as SeqCallGraphGoDocument).IsVerticalLayout)
                        {
                            mCollapsibleHandle.SetSpotLocation(GoObject.MiddleTop, BottomPort.GetSpotLocation(GoObject.BottomCenter));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the node is collapsed and at least one outgoing link can't currently be
        /// viewed.
        /// </summary>
        public virtual bool HasAnyLinksUnseen()
        {
           if (IsExpanded) return false;

           foreach (IGoLink link in DestinationLinks)
           {
              if (!link.GoObject.CanView())
                 return true; //if a link can't be viewed then this node shouldn't be expanded
           }
           return false;
        }
    }
}
