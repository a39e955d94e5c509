/*
 * Builds and keeps up to date a graph of which sequences call which, drawn in a GoView's document.
 * Starting from root sequences (every sequence in a file, a chosen set, or a process model entry
 * point), it walks each sequence's Setup, Main and Cleanup step groups, follows every sequence
 * call step, and adds nodes and links. A two-level table indexes the sequences that already have a
 * node: first by sequence file, then by sequence name and node type. That lets each called
 * sequence be walked once, and a repeated call is added to an existing link. RefreshHierarchy is
 * the central rebuild path: it saves the selection as paths from the roots, clears everything,
 * replays the stored display info, lays the graph out and restores the selection. Calls made
 * through expressions are resolved while building where possible, or from a per-step cache that
 * ReplaceNode fills once a target is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.Shared.TSDotNetLib;
using NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices;
using Northwoods.Go;
using Northwoods.Go.Layout;
using SeqEdit.SequenceCallGraph;

namespace SeqEdit.SequenceCallGraph {
    /// <summary>
    /// Owns the graph view passed to it and disposes that view; the two legend views are only
    /// handed to their legend updaters.
    /// </summary>
    public class SeqCallGraphUpdater : IDisposable {

        // Member Data
        private SeqCallGraphGoView mSeqCallGraphGoView = null;

        /// <summary>
        /// Outer table of the two-level index, one entry per sequence file, matched by file id and
        /// path through the SequenceFileInfoKey comparer. Each entry's inner SequenceInfoTable
        /// holds the sequences of that file that already have a node. ClearHierarchy empties it on
        /// every rebuild.
        /// </summary>
        private Dictionary<SequenceFileInfoKey, TSSequenceFileInfo> mSequenceFileInfoTable = null;
        /// <summary>
        /// Cache of resolved calls by expression, keyed by the call step's unique id. An entry with
        /// a non-empty sequence name fixes the call's target file and sequence; an entry blanked to
        /// empty values marks the call as not resolvable. ClearHierarchy leaves this cache alone,
        /// so resolutions survive a refresh.
        /// </summary>
        private Dictionary<string, SequenceUsedInfo> mExpressionCallsInfo;
        private NodeBGColorBrush mNodeBGColorBrush = null;
        /// <summary>
        /// What the graph currently shows: root file document, display mode, entry point index,
        /// sequence names and optional client file. RefreshHierarchy replays it, so the Display
        /// methods replace it only when they are not called from a refresh.
        /// </summary>
        private SeqCallGraphDisplayInfo mCurrentSeqCallGraphDisplayInfo = null;
        /// <summary>
        /// True only while RefreshHierarchy rebuilds the graph. The Display methods check it to
        /// decide whether to keep the stored display info or replace it.
        /// </summary>
        private bool mDoingRefesh = false;
        private SequenceCallGraphDocument mSequenceCallGraphDocument = null;
        private SeqCallLegendUpdater mSeqCallLegendUpdater = null;
        private SeqCallLegendUpdater mHiddenSeqCallLegendUpdater = null;

        private GraphLayoutOptions mGraphLayoutOptions;
        private GraphDirectionOptions mGraphDirection;

        /// <summary>
        /// The root node given Index 0, which is the first newly inserted root after the names are
        /// sorted; null until a build inserts one.
        /// </summary>
        private NormalNode mRootNode = null;
        /// <summary>
        /// Root nodes of the current build in insertion order. Selection paths start at one of
        /// these, BFS distances are computed from each, and the tree layout uses them as its roots.
        /// </summary>
        private List<NormalNode> mPossibleRootNodes;
        public string SequenceNameToInitiallySelect {
            get { return mSequenceNameToInitiallySelect; }
        }
        /// <summary>
        /// Set only in process model mode when the client file has exactly one selected sequence;
        /// SelectNodeDeferred consumes it and resets it to empty.
        /// </summary>
        private string mSequenceNameToInitiallySelect = "";

        // Constructor
        public SeqCallGraphUpdater(SequenceCallGraphDocument graphDoc, SeqCallGraphGoView seqCallGraphGoView,
            GoView legendGoView, GoView hiddenLegendGoView)
        {
            mSequenceCallGraphDocument = graphDoc;
            mSeqCallGraphGoView = seqCallGraphGoView;
            // Registers this updater with the graph document so the document's side can reach it.
            SeqCallGraphGoDocument.SeqCallGraphUpdater = this;

            // The empty SequenceFileInfoKey instance serves as the equality comparer, so two keys
            // match by their file id and path, not by reference.
            mSequenceFileInfoTable = new Dictionary<SequenceFileInfoKey, TSSequenceFileInfo>(
                new SequenceFileInfoKey());
            mExpressionCallsInfo = new Dictionary<string, SequenceUsedInfo>();
            mPossibleRootNodes = new List<NormalNode>();
            // Layout style and direction start from the saved configuration; the property setters
            // write changes back to it.
            mGraphLayoutOptions = MainForm.GetConfigFile().SequenceCallGraphLayout;
            mGraphDirection = MainForm.GetConfigFile().SequenceCallGraphDirection;
            mNodeBGColorBrush = new NodeBGColorBrush();
            mSeqCallLegendUpdater = new SeqCallLegendUpdater(legendGoView, false);
            mHiddenSeqCallLegendUpdater = new SeqCallLegendUpdater(hiddenLegendGoView, true);
        }

        /// <summary>
        /// Finalizer path: Dispose(false) only drops the reference to the view and does not dispose
        /// it.
        /// </summary>
        ~SeqCallGraphUpdater() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The view is disposed only on an explicit Dispose call; both paths null the reference
        /// afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing && (mSeqCallGraphGoView != null)) {
                mSeqCallGraphGoView.Dispose();
            }
            mSeqCallGraphGoView = null;
        }

        internal NodeBGColorBrush NodeBGColorBrush {
            get { return mNodeBGColorBrush; }
        }

        public NormalNode RootNode {
            get { return mRootNode; }
        }

        public SequenceCallGraphDocument SeqCallGraphDocument {
            get { return mSequenceCallGraphDocument; }
        }

        private SeqCallGraphGoDocument SeqCallGraphGoDocument {
            get { return mSeqCallGraphGoView.Document as SeqCallGraphGoDocument; }
        }

        public SeqCallGraphDisplayInfo CurrentSeqCallGraphDisplayInfo {
            get { return mCurrentSeqCallGraphDisplayInfo; }
        }

        /// <summary>
        /// Changing the layout style saves it to the configuration and rebuilds the graph at once.
        /// RefreshHierarchy reads the current display info, so a display call must have set it
        /// before this setter runs. Assigning the value already held does nothing.
        /// </summary>
        public GraphLayoutOptions GraphLayoutOptions {
            get {
                return mGraphLayoutOptions;
            }
            set {
                if (mGraphLayoutOptions != value) {
                    mGraphLayoutOptions = value;
                    MainForm.GetConfigFile().SequenceCallGraphLayout = value;
                    RefreshHierarchy();
                }
            }
        }

        public GraphDirectionOptions GraphDirection {
            get {
                return mGraphDirection;
            }
            set {
                if (mGraphDirection != value) {
                   // The new direction goes to the graph document and to the configuration, then
                   // the graph is rebuilt; PerformLayout pushes the same direction to the document
                   // again during the rebuild.
                   SeqCallGraphGoDocument.GraphDirection = mGraphDirection = value;
					MainForm.GetConfigFile().SequenceCallGraphDirection = value;
					RefreshHierarchy();
				}
			}
		}

		/// <summary>
		/// Copies the graph's selected sequence names into the selection of the root file's view
		/// manager. Names that no longer exist in the file are skipped without notice. BeginUpdate
		/// and EndUpdate wrap the clear and the adds so they apply as one update. The first
		/// sequence kept becomes the primary one. An empty name list leaves the file's selection
		/// untouched.
		/// </summary>
		static private void UpdateSeqFileViewMgrSelectedSequences(SeqCallGraphDisplayInfo curInfo) {
			if (curInfo.SelectedSequenceNames.Count > 0) {
				// Update Current Seq File Mgr with Selected Sequences
				SequenceFileDocument curDoc = curInfo.RootSequenceFileDocument;
				SelectedSequences selSeqs = curDoc.mSeqFileMgr.SelectedSequences;
				selSeqs.BeginUpdate();
				selSeqs.Clear();
				foreach (string seqName in curInfo.SelectedSequenceNames) {
					if (curDoc.SequenceFile.SequenceNameExists(seqName)) {
						selSeqs.AddSequence(curDoc.SequenceFile.GetSequenceByName(seqName));
					}
				}
				selSeqs.EndUpdate();
				// Set Primary Selected Sequence
				if (selSeqs.Count > 0) {
					curDoc.mSeqFileMgr.Sequence = selSeqs[0];
				}
            }
        }
        
        /// <summary>
        /// Shows a saved display description. If its file document is not open, a non-empty path
        /// reopens it, and the method stops if that fails. An empty path means the file was never
        /// saved and has been closed, so an error listing the sequence names is shown in place of
        /// the graph. Otherwise the file's selection is synced and the graph is rebuilt.
        /// </summary>
        public void DisplaySeqCallGraphInfo(SeqCallGraphDisplayInfo seqCallGraphInfo) {
			mCurrentSeqCallGraphDisplayInfo = seqCallGraphInfo;
			if (seqCallGraphInfo.RootSequenceFileDocument == null) {
				if (seqCallGraphInfo.SequenceFilePath != "") {
					// Try to open sequence file
					seqCallGraphInfo.RootSequenceFileDocument = MainForm.GetMainForm().OpenSequenceFileDoc(seqCallGraphInfo.SequenceFilePath);
					// The open has already reported why a moved or deleted file could not be opened.
					if (seqCallGraphInfo.RootSequenceFileDocument == null)
						return;
					SeqCallGraphDocument.Activate();
				} else {
					// Sequence File is unsaved.  We can no lonager display
					string errMsg = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "UNSAVED_SEQUENCE_FILE_CLOSED");
					string seqFileNames = "";
					// Builds a quoted, comma-separated list for %1; for the names Main and Setup
					// it produces 'Main', 'Setup'.
					for (int i = 0; i < seqCallGraphInfo.SelectedSequenceNames.Count; i++) {
						if (i > 0) {
							seqFileNames += ", ";
						}
						seqFileNames += "'" + seqCallGraphInfo.SelectedSequenceNames[i] + "'";
					}
					errMsg = errMsg.Replace("%1", seqFileNames);
					ShowErrorMessageOnGraph(errMsg);
					return;
				}
			}
			UpdateSeqFileViewMgrSelectedSequences(mCurrentSeqCallGraphDisplayInfo);
			RefreshHierarchy();
		}

        /// <summary>
        /// Switches node dragging on or off. Link highlighting on selection is turned on only when
        /// editing is off. The selection is saved and cleared before the objects change and is then
        /// restored by index, since the graph's structure is not altered.
        /// </summary>
        public void AllowNodeMoving(bool allowEditing) {
            List<SelectionState> selection = GetSelectionState();
            mSeqCallGraphGoView.Selection.Clear();
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null) {
                    node.Movable = allowEditing;
                } else if (go is TSLabeledNormalLink) {
                    TSLabeledNormalLink link = go as TSLabeledNormalLink;
                    link.HighlightWhenSelected = !(allowEditing);
                }
            }
            RestoreSelectionState(selection, false);
        }

		/// <summary>
		/// Forgets the closing document so a later RefreshHierarchy skips the rebuild, and
		/// DisplaySeqCallGraphInfo reopens the file from its stored path.
		/// </summary>
		public void NotifySequenceFileDocClosing(SequenceFileDocument seqFileDoc) {
			if (mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument == seqFileDoc) {
				mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument = null;
			}
		}

		/// <summary>
		/// Rebuilds only if the old name, compared case-insensitively, has a node entry in the
		/// table for the renamed sequence's file; renames in files not shown in the graph cause no
		/// work.
		/// </summary>
		public void UpdateGraphForSequenceRenamed(SequenceFileDocument docInWhichRenamed, string oldSequenceName) {
			bool needRefresh = false;

			SequenceFileInfoKey fileKey = new SequenceFileInfoKey(docInWhichRenamed.SequenceFile.Id,
				docInWhichRenamed.SequenceFile.Path);
			if (mSequenceFileInfoTable.ContainsKey(fileKey)) {
				TSSequenceFileInfo seqFileInfo = mSequenceFileInfoTable[fileKey];
				foreach (TSSequenceInfo seqInfo in seqFileInfo.SequenceInfoTable.Values) {
					if (seqInfo.SequenceName.Equals(oldSequenceName, StringComparison.OrdinalIgnoreCase)) {
						needRefresh = true;
						break;
					}
				}
			}

			if (needRefresh) {
				RefreshHierarchy();
			}
		}
        
        /// <summary>
        /// Replaces the whole graph with one bold, multi-line text in the theme's error color.
        /// ClearHierarchy also empties the file tables and both legends, and the view is reset to
        /// scale 1 around the document center.
        /// </summary>
        public void ShowErrorMessageOnGraph(string message) {
            ClearHierarchy();
            GoText innerErrorText = new GoText();
            innerErrorText.Text = message;
            innerErrorText.TextColor = UITheme.ErrorTextForegroundColor;
            innerErrorText.Bold = true;
            innerErrorText.Multiline = true;
            SeqCallGraphGoDocument.Add(innerErrorText);
            mSeqCallGraphGoView.RescaleWithCenter(1, mSeqCallGraphGoView.DocExtentCenter);
        }

        /// <summary>
        /// Records each selected object as a path from a root, so it can be found again after a
        /// rebuild. A link contributes its index and first step name, then the walk moves to its
        /// FromNode. A node contributes its index and label, then moves to a source node with a
        /// strictly smaller BFS distance; the walk stops at a possible root or when no closer
        /// source exists. Items are inserted at the front, so the path reads root first; selecting
        /// link L from A to B, where A is a child of root R, gives [R, A, L].
        /// </summary>
        public List<SelectionState> GetSelectionState() {
            List<SelectionState> selStateList = new List<SelectionState>(mSeqCallGraphGoView.Selection.Count);
            foreach (GoObject selObj in mSeqCallGraphGoView.Selection) {
                GoObject obj = selObj;
                SelectionState curSelState = new SelectionState();
                while (obj != null) {
                    if (obj is NormalNode) {
                        NormalNode n = obj as NormalNode;
                        curSelState.PathToSelection.Insert(0, new SelectionItem(n.Index, false, n.Label.Text));
                        obj = null;
                        if (n.Sources.Count > 0 && !mPossibleRootNodes.Contains(n)) {
                            foreach (IGoNode sourceNode in n.Sources) {
                                NormalNode cn = (NormalNode) sourceNode;
                                // Requiring a strictly smaller distance means every step moves
                                // closer to a root, so the walk ends even when the graph has
                                // cycles or self-calls.
                                if (cn != n && cn.BFSNodeDistance < n.BFSNodeDistance) {
                                    obj = cn;
                                    break;
                                }
                            }
                        }
                    } else if (obj is TSLabeledNormalLink) {
                        TSLabeledNormalLink link = obj as TSLabeledNormalLink;
                        curSelState.PathToSelection.Insert(0, new SelectionItem(link.Index, true,
                            link.FirstSequenceCallStepName));
                        obj = link.FromNode as GoObject;
                    }
                }
                selStateList.Add(curSelState);
            }
            return selStateList;
        }

        /// <summary>
        /// Follows each saved path down from the roots: the first item is matched against
        /// mPossibleRootNodes, and each later item against the current node's destination nodes or
        /// destination links. Matching is by index or, when useNames is true, by case-insensitive
        /// label or call step name. Any miss drops that whole selection. A link can only be the
        /// last item, because GetSelectionState adds a link only for the selected object itself.
        /// This keeps curParent a node on every pass.
        /// </summary>
        public void RestoreSelectionState(List<SelectionState> selectionList, bool useNames) {
            foreach (SelectionState selState in selectionList) {
                bool bSelectionIsValid = false;
                GoObject goToSelect = null;
                if (selState.PathToSelection.Count > 0) {
                    foreach (NormalNode normalRootNode in mPossibleRootNodes) {
                        if (!useNames) {
                            bSelectionIsValid = (normalRootNode.Index == selState.PathToSelection[0].Index);
                        } else {
                            bSelectionIsValid = normalRootNode.Label.Text.Equals(selState.PathToSelection[0].ItemName,
                                StringComparison.OrdinalIgnoreCase);
                        }
                        if (bSelectionIsValid) {
                            goToSelect = normalRootNode;
                            break;
                        }
                    }
                }
                if (goToSelect != null) {
                    for (int i = 1; i < selState.PathToSelection.Count; i++) {
                        NormalNode curParent = goToSelect as NormalNode;
                        if (!(selState.PathToSelection[i].IsLink)) {
                            goToSelect = null;
                            foreach (IGoNode destNode in curParent.Destinations) {
                                NormalNode destN = (NormalNode) destNode;
                                if (!useNames) {
                                    bSelectionIsValid = (destN.Index == selState.PathToSelection[i].Index);
                                } else {
                                    bSelectionIsValid = destN.Label.Text.Equals(
                                        selState.PathToSelection[i].ItemName, StringComparison.OrdinalIgnoreCase);
                                }
                                if (bSelectionIsValid) {
                                    goToSelect = destN;
                                    break;
                                }
                            }
                        } else {
                            goToSelect = null;
                            foreach (IGoLink destLinkObj in curParent.DestinationLinks) {
                                TSLabeledNormalLink destLink = (TSLabeledNormalLink) destLinkObj;
                                if (!useNames) {
                                    bSelectionIsValid = (destLink.Index == selState.PathToSelection[i].Index);
                                } else {
                                    bSelectionIsValid = destLink.HasSequenceCallStepName(
                                        selState.PathToSelection[i].ItemName);
                                }
                                if (bSelectionIsValid) {
                                    goToSelect = destLink;
                                    break;
                                }
                            }
                        }
                        if (goToSelect == null) {
                            break;
                        }
                    }
                }
                // Objects already selected are not added twice; each restored object is scrolled
                // into view.
                if (goToSelect != null && !(mSeqCallGraphGoView.Selection.Contains(goToSelect))) {
                    mSeqCallGraphGoView.Selection.Add(goToSelect);
                    mSeqCallGraphGoView.ScrollRectangleToVisible(goToSelect.Bounds);
                }
            }
        }

        /// <summary>
        /// Rebuilds the graph from the stored display info; nothing happens when the root document
        /// is gone. The selection must be captured before ClearHierarchy, because clearing destroys
        /// the objects it refers to. Root indexes are assigned in sorted name order, so rebuilding
        /// unchanged data gives the same root indexes for the restore to match. The finally block
        /// resets the flag and ends the view update even if building throws.
        /// </summary>
        public void RefreshHierarchy() {
            if (mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument != null) {
                mSeqCallGraphGoView.BeginUpdate();
                try {
                List<SelectionState> selectionList = GetSelectionState();
                ClearHierarchy();
                mDoingRefesh = true;
                mNodeBGColorBrush.ResetBrushColors();
                switch (mCurrentSeqCallGraphDisplayInfo.SeqCallDisplayType) {
					// Each case calls the matching Display method; because mDoingRefesh is true,
					// those methods reuse the stored display info.
					case SequenceCallDisplayType.AllSequencesInSequenceFile:
						DisplaySeqFileHierarchyforAllSequences(
							mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument);
						break;
					case SequenceCallDisplayType.DisplayUsingProcessModel:
						DisplaySeqFileHierarchyUsingProcessModel(
							mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument,
							mCurrentSeqCallGraphDisplayInfo.EntryPointSequenceIndex);
						break;
					case SequenceCallDisplayType.SelectedSequences:
						DisplaySeqFileHierarchyforSelectedSeqs(
							mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument, null,
							mCurrentSeqCallGraphDisplayInfo.SelectedSequenceNames);
						break;
				}
				mDoingRefesh = false;
				RestoreSelectionState(selectionList, false);
                } finally {
                    mDoingRefesh = false;
                    mSeqCallGraphGoView.EndUpdate();
                }
			}
		}

		/// <summary>
		/// Collects the name of every sequence in the file as the roots and, outside a refresh,
		/// records the display mode as all sequences with no entry point (-1).
		/// </summary>
		public void DisplaySeqFileHierarchyforAllSequences(SequenceFileDocument rootSequenceFileDocument) {
			// get all sequences from the sequence file
			// create an array of all sequences
			int numSeqs = rootSequenceFileDocument.SequenceFile.NumSequences;
			List<string> seqNamesList = new List<string>(numSeqs);
			for (int i = 0; i < numSeqs; i++) {
				seqNamesList.Add(rootSequenceFileDocument.SequenceFile.GetSequence(i).Name);
			}
			if (mDoingRefesh == false) {
				mCurrentSeqCallGraphDisplayInfo = new SeqCallGraphDisplayInfo(
					rootSequenceFileDocument, SequenceCallDisplayType.AllSequencesInSequenceFile, -1, seqNamesList, null);
			}
			DisplaySeqFileHierarcyforSelectedSeqs(rootSequenceFileDocument.SequenceFile, seqNamesList);
		}

		/// <summary>
		/// Outside a refresh the names come from selectedSequences, and the selectedSequenceNames
		/// argument is ignored. During a refresh selectedSequences is null and the stored names are
		/// used.
		/// </summary>
		public void DisplaySeqFileHierarchyforSelectedSeqs(SequenceFileDocument rootSequenceFileDocument,
			SelectedSequences selectedSequences, List<string> selectedSequenceNames) {
			if (mDoingRefesh == false) {
				// Update selected sequence names list
				selectedSequenceNames = new List<string>(selectedSequences.Count);
				foreach (Sequence seq in selectedSequences) {
					selectedSequenceNames.Add(seq.Name);
				}
				mCurrentSeqCallGraphDisplayInfo = new SeqCallGraphDisplayInfo(
					rootSequenceFileDocument, SequenceCallDisplayType.SelectedSequences, -1, selectedSequenceNames, null);
            }
            DisplaySeqFileHierarcyforSelectedSeqs(rootSequenceFileDocument.SequenceFile, selectedSequenceNames);
        }

        /// <summary>
        /// Same as showing selected sequences, but also records a client file key. AddNewNode uses
        /// that key as the target of calls whose file path expression is
        /// RunState.ProcessModelClient. This method always replaces the display info; a later
        /// refresh reaches it through the SelectedSequences case, which keeps the stored client
        /// key.
        /// </summary>
        public void DisplaySeqCallGraphWithClientSequenceFileInfo(SequenceFileDocument rootSequenceFileDocument,
            SelectedSequences selectedSequences, int clientSeqFileID, string clientSeqFilePath) {
            List<string> selectedSequenceNames = new List<string>(selectedSequences.Count);
            foreach (Sequence seq in selectedSequences) {
                selectedSequenceNames.Add(seq.Name);
            }
            mCurrentSeqCallGraphDisplayInfo = new SeqCallGraphDisplayInfo(
                rootSequenceFileDocument, SequenceCallDisplayType.SelectedSequences, -1, selectedSequenceNames,
                new SequenceFileInfoKey(clientSeqFileID, clientSeqFilePath));
            DisplaySeqFileHierarcyforSelectedSeqs(rootSequenceFileDocument.SequenceFile, selectedSequenceNames);
        }

		/// <summary>
		/// Shows the call graph under one process model entry point sequence. The model file is
		/// taken from the client file. When not refreshing, the client's single selected sequence
		/// is remembered for SelectNodeDeferred, and the display info is recorded. During a
		/// refresh, if the client's model file differs from the one stored in the display info, the
		/// stored one is loaded by path. The graph then stays on the model it was first built with.
		/// </summary>
		public void DisplaySeqFileHierarchyUsingProcessModel(SequenceFileDocument clientSequenceFileDocument,
			int entryPointSequenceIndex) {
			string seqModelFilePath;
			SequenceFile seqModelFile = clientSequenceFileDocument.SequenceFile.GetModelSequenceFile(out seqModelFilePath);
			List<string> seqNamesList = new List<string>();
			// If caller requested processModel sequence, store the sequence index in the ProcessModelEntryPointIndex
			if (mDoingRefesh == false) {
				SelectedSequences selSeqs = clientSequenceFileDocument.mSeqFileMgr.SelectedSequences;
                if (selSeqs != null && selSeqs.Count == 1) {
                    mSequenceNameToInitiallySelect = selSeqs[0].Name;
                }
                Sequence seq = seqModelFile.GetSequence(entryPointSequenceIndex);
				seqNamesList.Add(seq.Name);
				mCurrentSeqCallGraphDisplayInfo = new SeqCallGraphDisplayInfo(clientSequenceFileDocument,
					SequenceCallDisplayType.DisplayUsingProcessModel, entryPointSequenceIndex, seqNamesList, null);
			} else {
				SequenceFileInfoKey modelSequenceFileKey = new SequenceFileInfoKey(seqModelFile.Id,
					seqModelFile.Path);
				if (modelSequenceFileKey != mCurrentSeqCallGraphDisplayInfo.ProcessModelFile) {
					seqModelFile = GetSequenceFileRef(mCurrentSeqCallGraphDisplayInfo.ProcessModelFile.Path);
				}
				Sequence seq = seqModelFile.GetSequence(entryPointSequenceIndex);
				seqNamesList.Add(seq.Name);
			}
			SequenceFileInfoKey clientSequenceFileKey = new SequenceFileInfoKey(
				clientSequenceFileDocument.SequenceFile.Id, clientSequenceFileDocument.SequenceFile.Path);
			// The client file's table entry must exist before the walk: InsertNewSequenceInfo
			// indexes it directly when a model callback is overridden by the client, and
			// SelectNodeDeferred looks it up later.
			if (!mSequenceFileInfoTable.ContainsKey(clientSequenceFileKey)) {
				InsertNewSequenceFileInfo(clientSequenceFileDocument.SequenceFile, clientSequenceFileKey);
			}
			DisplaySeqFileHierarcyforSelectedSeqs(seqModelFile, seqNamesList);
        }

        /// <summary>
        /// Selects and scrolls to the node of the remembered client sequence, found
        /// case-insensitively in the root file's table. The name is cleared afterwards, so this
        /// happens once per process model display. If several entries of that file share the name
        /// under different node types, each one replaces the selection and the last wins.
        /// </summary>
        public void SelectNodeDeferred() {
            if (!string.IsNullOrEmpty(mSequenceNameToInitiallySelect)) {
                int fileId = mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Id;
                string path = mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Path;
                SequenceFileInfoKey seqFileInfoKey = new SequenceFileInfoKey(fileId, path);
                TSSequenceFileInfo seqFileInfo = mSequenceFileInfoTable[seqFileInfoKey];
                foreach (TSSequenceInfo seqInfo in seqFileInfo.SequenceInfoTable.Values) {
                    if (seqInfo.SequenceName.Equals(mSequenceNameToInitiallySelect,
                        StringComparison.OrdinalIgnoreCase)) {
                        mSeqCallGraphGoView.Selection.Clear();
                        mSeqCallGraphGoView.Selection.Select(seqInfo.NormalNode);
                        mSeqCallGraphGoView.ScrollRectangleToVisible(seqInfo.NormalNode.Bounds);
                    }
                }
                mSequenceNameToInitiallySelect = "";
            }
        }

        /// <summary>
        /// Empties each file's inner sequence table, then the outer table, the graph document and
        /// both legends. The expression call cache and mPossibleRootNodes are left as they are.
        /// </summary>
        public void ClearHierarchy() {
            foreach (TSSequenceFileInfo seqFileInfo in mSequenceFileInfoTable.Values) {
                seqFileInfo.SequenceInfoTable.Clear();
            }
            mSequenceFileInfoTable.Clear();
            SeqCallGraphGoDocument.Clear();
            mSeqCallLegendUpdater.Clear();
            mHiddenSeqCallLegendUpdater.Clear();
        }

        /// <summary>
        /// The core build. The file-has-no-sequences message is shown only when both the name list
        /// and the file are empty. Names are sorted in place, which also reorders the list stored
        /// in the display info. Each existing name becomes a root unless it already appears in the
        /// graph: for roots A and B where A calls B, walking A adds B, so B is not made a second
        /// root. A name that no longer exists shows an error and stops the loop.
        /// </summary>
        private void DisplaySeqFileHierarcyforSelectedSeqs(SequenceFile sequenceFile,
            List<string> sequenceNames) {
            try {
                if ((sequenceNames.Count == 0) && sequenceFile.NumSequences == 0) {
                    string message = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_HAS_NO_SEQUENCES");
                    ShowErrorMessageOnGraph(message);
                } else {
                    using (new AutoWaitCursor()) {
                        sequenceNames.Sort();  //sort the sequences alphabetically
                        mPossibleRootNodes.Clear();
                        mRootNode = null;
                        int curIndex = 0;
                        for (int i = 0; i < sequenceNames.Count; i++) {
                            if (sequenceFile.SequenceNameExists(sequenceNames[i])) {
                                bool existingNode;
                                Sequence sequence = sequenceFile.GetSequenceByName(sequenceNames[i]);
                                // The callback for a root found in the graph returns that node
                                // with existingNode set; it is then neither indexed nor walked
                                // again.
                                NormalNode rootNode = InsertRootNode(sequenceFile, sequence, out existingNode);
                                if (rootNode != null && !existingNode) {
                                    rootNode.Index = curIndex;
                                    curIndex++;
                                    mPossibleRootNodes.Add(rootNode);
                                    if (rootNode.Index == 0) {
                                        mRootNode = rootNode;
                                    }
                                    IdentifyAllSubSeqCallSteps(sequence, rootNode);
                                }
                            } else {
                                string errorMessage = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC",
                                    "ROOT_SEQUENCE_NOT_VALID");
                                errorMessage = errorMessage.Replace("%1", sequenceNames[i]);
                                errorMessage = errorMessage.Replace("%2",
                                    sequenceFile.AsPropertyObjectFile().DisplayName);
                                ShowErrorMessageOnGraph(errorMessage);
                                break;
                            }
                        }
                        // Legends and layout run after the loop, including the case where the loop
                        // stopped on an error message.
                        UpdateLegend();
                        PerformLayout();
                    }
                }
            } catch (Exception exception) {
                Engine tsEngine = MainForm.GetTSEngine();
                string errorMessage = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "UNEXPECTED_ERROR") + "\n";
                errorMessage += MiscUtil.GetExceptionMessage(tsEngine, exception);
                ShowErrorMessageOnGraph(errorMessage);
                MiscUtil.DisplayErrorMessage(tsEngine, "", errorMessage);
            }
        }

        /// <summary>
        /// Breadth-first search from one root that gives each reached node its hop distance and BFS
        /// parent. Colors stand for visit state: White not yet seen, Gray queued, Black done. Every
        /// destination must be a NormalNode in the document, or the table lookup throws. The root's
        /// own distance is not set here. For R to A to B plus R to B, B is first reached from R, so
        /// it gets distance R+1 and parent R, not A.
        /// </summary>
        private void CalculateBFSDistance(NormalNode rootNode) {
            Queue<NormalNode> bfsQueue = new Queue<NormalNode>();
            Dictionary<NormalNode, Color> bfsColorTable = new Dictionary<NormalNode, Color>();
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null) {
                    bfsColorTable.Add(node, Color.White);
                }
            }

            // Start BFS with the root node
            bfsQueue.Enqueue(rootNode);
            bfsColorTable[rootNode] = Color.Gray;
            while (bfsQueue.Count != 0) {
                NormalNode curNode = bfsQueue.Peek();
                foreach (IGoNode node in curNode.Destinations) {
                    NormalNode destNode = (NormalNode) node;
                    if (bfsColorTable[destNode] == Color.White) {
                        bfsColorTable[destNode] = Color.Gray;
                        // A node keeps the distance from the first time it is reached, which in
                        // breadth-first order is the shortest hop count from this root.
                        destNode.BFSNodeDistance = curNode.BFSNodeDistance + 1;
                        destNode.BFSParentNode = curNode;
                        bfsQueue.Enqueue(destNode);
                    }
                }
                bfsQueue.Dequeue();
                bfsColorTable[curNode] = Color.Black;
            }
        }

        /// <summary>
        /// Looks up or creates the file's table entry, then the sequence's Normal entry. A missing
        /// entry creates a new node, with existingNode false. If the entry exists, the document is
        /// searched for the node tied to it and existingNode is set. If the entry exists but none
        /// of its nodes is in the document, null is returned and the caller skips that root.
        /// </summary>
        private NormalNode InsertRootNode(SequenceFile sequenceFile, Sequence sequence, out bool existingNode) {
            Rectangle viewBounds = mSeqCallGraphGoView.Bounds;
            PointF topLeft = new PointF((viewBounds.Right - viewBounds.Left) / 2, viewBounds.Top + 50);
            SequenceFileInfoKey seqFileInfoKey = new SequenceFileInfoKey(sequenceFile.Id, sequenceFile.Path);
            string sequenceName = sequence.Name;
            existingNode = false;

            TSSequenceFileInfo seqFileInfo;
            if (!mSequenceFileInfoTable.TryGetValue(seqFileInfoKey, out seqFileInfo)) {
                // no info about a sequence of this name exists
                seqFileInfo = InsertNewSequenceFileInfo(sequenceFile, seqFileInfoKey);
            }
            TSSequenceInfo seqInfo;
            SequenceInfoKey seqInfoKey = new SequenceInfoKey(sequenceName, NodeTypes.Normal);
            if (!seqFileInfo.SequenceInfoTable.TryGetValue(seqInfoKey, out seqInfo)) {
                return InsertNewSequenceInfo(seqFileInfo, ref sequence, NodeTypes.Normal, null);
            }
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null && node.SequenceInfo == seqInfo) {
                    existingNode = true;
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Each new file entry gets the next background brush from mNodeBGColorBrush, which
        /// RefreshHierarchy resets, so colors follow the order in which files are found. The key
        /// must not be in the table yet; Dictionary.Add throws on a duplicate, so callers check
        /// first.
        /// </summary>
        private TSSequenceFileInfo InsertNewSequenceFileInfo(SequenceFile sequenceFile,
            SequenceFileInfoKey infoKey) {
            TSSequenceFileInfo seqFileInfo = new TSSequenceFileInfo(mNodeBGColorBrush.NextBrush, sequenceFile,
                mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile);
            mSequenceFileInfoTable.Add(infoKey, seqFileInfo);
            return seqFileInfo;
        }

        /// <summary>
        /// Creates the sequence info and its node. The flag computed below is true only for a
        /// callback sequence of a process model file, in process model mode, when the client is not
        /// itself a model file and is a different file. If the client defines a sequence of the
        /// same name, the model's node is taken out. A node for the client's override is built
        /// under the client's file entry. sequence is passed by ref so the caller then walks the
        /// override's steps.
        /// </summary>
        private NormalNode InsertNewSequenceInfo(TSSequenceFileInfo sequenceFileInfo, ref Sequence sequence,
            NodeTypes nodeType, SeqCallStepInfo seqCallStepInfo) {
            TSSequenceInfo newSeqInfo = null;
            SequenceFile seqCallClientFile = mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile;
            bool assignEntryPointFunctions =
                (mCurrentSeqCallGraphDisplayInfo.SeqCallDisplayType ==
                 SequenceCallDisplayType.DisplayUsingProcessModel &&
                 sequenceFileInfo.IsProcessModel &&
                 sequence.GetEffectiveType() == SequenceTypes.SeqType_Callback &&
                 seqCallClientFile.SequenceFileType != SequenceFileTypes.SeqFileType_Model &&
                 sequenceFileInfo.SeqFileAbsolutePath != seqCallClientFile.Path);
                    

            newSeqInfo = new TSSequenceInfo(sequenceFileInfo, sequence, assignEntryPointFunctions, false,
                nodeType);
            NormalNode node = SeqCallGraphGoDocument.InsertNewNode(nodeType, newSeqInfo, seqCallStepInfo);
            newSeqInfo.NormalNode = node;
            if (assignEntryPointFunctions && seqCallClientFile.SequenceNameExists(sequence.Name)) {
                // add this node to the overall hierarchy as we have found it in the active client seq file
                SeqCallGraphGoDocument.Remove(node);
                SequenceFileInfoKey clientSeqFileInfoKey = new SequenceFileInfoKey(seqCallClientFile.Id,
                    seqCallClientFile.Path);
                TSSequenceFileInfo clientSeqFileInfo = mSequenceFileInfoTable[clientSeqFileInfoKey];
                SequenceInfoKey seqInfoKey = new SequenceInfoKey(sequence.Name, nodeType);
                // When the client already has an entry under this name and type, no override node
                // is made and the model's node is returned.
                if (!clientSeqFileInfo.SequenceInfoTable.ContainsKey(seqInfoKey)) {
                    // use the client sequence defn from the model file
                    sequence = seqCallClientFile.GetSequenceByName(sequence.Name);
                    newSeqInfo = new TSSequenceInfo(clientSeqFileInfo, sequence, 
                        assignEntryPointFunctions, true, nodeType);
                    node = SeqCallGraphGoDocument.InsertNewNode(nodeType, newSeqInfo, seqCallStepInfo);
                    newSeqInfo.NormalNode = node;
                }
            }
            return node;
        }

        /// <summary>
        /// Removes one sequence's entry and drops its file entry once that file has no sequences
        /// left, so the outer table holds only files with entries.
        /// </summary>
        public void RemoveSequenceInfo(TSSequenceInfo sequenceInfo) {
            TSSequenceFileInfo seqFileInfo = sequenceInfo.SequenceFileInfo;
            SequenceInfoKey seqInfoKey = new SequenceInfoKey(sequenceInfo.SequenceName, sequenceInfo.NodeType);
            seqFileInfo.SequenceInfoTable.Remove(seqInfoKey);
            if (seqFileInfo.SequenceInfoTable.Count == 0) {
                mSequenceFileInfoTable.Remove(new SequenceFileInfoKey(seqFileInfo.SeqFileId,
                    seqFileInfo.SeqFileAbsolutePath));
            }
        }

        /// <summary>
        /// Stores or overwrites the resolution for a call step; a later build loads this file and
        /// sequence for that step without evaluating its expressions.
        /// </summary>
        public void AddExpressionCallInfo(string stepId, string sequenceFilePath, int sequenceFileID,
            string sequenceName) {
            SequenceUsedInfo seqUsedInfo = new SequenceUsedInfo(sequenceFilePath, sequenceFileID, sequenceName);
            if (mExpressionCallsInfo.ContainsKey(stepId)) {
                mExpressionCallsInfo[stepId] = seqUsedInfo;
            } else {
                mExpressionCallsInfo.Add(stepId, seqUsedInfo);
            }
        }

        /// <summary>
        /// Blanks an existing resolution in place, or adds a blank one. Either way, AddNewNode then
        /// treats the step as unresolved and skips evaluating its expressions.
        /// </summary>
        public void ClearExpressionCallInfo(string stepId) {
            if (mExpressionCallsInfo.ContainsKey(stepId)) {
                mExpressionCallsInfo[stepId].ClearValues();
            } else {
                mExpressionCallsInfo.Add(stepId, new SequenceUsedInfo("", -1, ""));
            }
        }

        /// <summary>
        /// Visits the Setup, Main and Cleanup groups in that order, and each call step recurses
        /// depth-first, so calls are linked in step order within each group.
        /// </summary>
        public void IdentifyAllSubSeqCallSteps(Sequence curSequence, NormalNode sourceNode) {
            SequenceFile curSeqFile = curSequence.SequenceFile;
            Int32 numSetupSteps = (Int32)curSequence.GetNumSteps(StepGroups.StepGroup_Setup);
            for (Int32 i = 0; i < numSetupSteps; i++) {
                Step setupStep = curSequence.GetStep(i, StepGroups.StepGroup_Setup);
                if (setupStep.IsSequenceCall) {
                    AddSeqCallStepAndChildrenToGraph(curSeqFile, setupStep, sourceNode);
                }
            }
            Int32 numMainSteps = (Int32)curSequence.GetNumSteps(StepGroups.StepGroup_Main);
            for (Int32 i = 0; i < numMainSteps; i++) {
                Step mainStep = curSequence.GetStep(i, StepGroups.StepGroup_Main);
                if (mainStep.IsSequenceCall) {
                    AddSeqCallStepAndChildrenToGraph(curSeqFile, mainStep, sourceNode);
                }
            }
            Int32 numSteps = (Int32)curSequence.GetNumSteps(StepGroups.StepGroup_Cleanup);
            for (Int32 i = 0; i < numSteps; i++) {
                Step cleanupStep = curSequence.GetStep(i, StepGroups.StepGroup_Cleanup);
                if (cleanupStep.IsSequenceCall) {
                    AddSeqCallStepAndChildrenToGraph(curSeqFile, cleanupStep, sourceNode);
                }
            }
        }

        /// <summary>
        /// Adds the node for one call step and links the caller to it. When the target node already
        /// existed, a link from this caller whose target has the same LeftPort is reused and the
        /// step's info is added to it. A second call from Main to Sub therefore adds to the first
        /// link rather than drawing another. A self-call gets a recursive link. Only newly created
        /// nodes with contHierarchy set are walked further, so each sequence is expanded once and
        /// cycles end.
        /// </summary>
        private void AddSeqCallStepAndChildrenToGraph(SequenceFile sequenceFile, Step step, NormalNode sourceNode) {
            bool contHierarchy;
            bool existingNode;
            SeqCallStepInfo seqCallInfo;
            Sequence sequence;
            NormalNode destNode =
                AddNewNode(sequenceFile, step, sourceNode, out contHierarchy, out existingNode, out seqCallInfo,
                    out sequence);
            if (destNode != null) {
                bool exitingLink = false;
                if (existingNode) {
                    foreach (IGoLink link in sourceNode.DestinationLinks) {
                        TSLabeledNormalLink destLink = (TSLabeledNormalLink) link;
                        if ((destLink.ToNode as GoTextNode).LeftPort.Equals(destNode.LeftPort)) {
                            exitingLink = true;
                            destLink.AddToStepInfoLink(seqCallInfo);
                            break;
                        }
                    }
                }
                if (!exitingLink) {
                    if (sourceNode == destNode) {
                        SeqCallGraphGoDocument.AddRecursiveLink(sourceNode, sourceNode, seqCallInfo);
                    } else {
                        SeqCallGraphGoDocument.AddLink(sourceNode, destNode, seqCallInfo);
                    }
                }
                if (contHierarchy && !existingNode && (destNode != null)) {
                    IdentifyAllSubSeqCallSteps(sequence, destNode);
                }
            }
        }

        /// <summary>
        /// Resolves which sequence a call step targets and returns its node, creating it if needed.
        /// existingNode tells the caller whether the node was already there, and contHierarchy
        /// whether its steps should be walked. Static calls go through FindFile. Calls by
        /// expression use the cache first, then evaluate the file and sequence name expressions.
        /// Targets that cannot be resolved become invalid or by-expression nodes.
        /// </summary>
        private NormalNode AddNewNode(SequenceFile sequenceFile, Step step, NormalNode sourceNode,
            out bool contHierarchy, out bool existingNode, out SeqCallStepInfo newSeqCallInfo,
            out Sequence sequence) {
            try
            {
                // The calling sequence's entry must already be in the tables; the indexer below
                // throws otherwise, and the catch at the end resets the outputs and rethrows.
                SequenceFileInfoKey infoKey = new SequenceFileInfoKey(sourceNode.SequenceInfo.SequenceFileInfo.SeqFileId,
                    sourceNode.SequenceFilePath);
                SequenceInfoKey seqInfoKey = new SequenceInfoKey(step.Sequence.Name,
                    NodeTypes.Normal);
                TSSequenceInfo seqInfo = mSequenceFileInfoTable[infoKey].SequenceInfoTable[seqInfoKey];
                // Defaults mean "existing node, do not walk" until a new node is actually created.
                contHierarchy = false;
                existingNode = true;
                sequence = null;
                newSeqCallInfo = new SeqCallStepInfo(sequenceFile, step, seqInfo);
                NodeTypes childNodeType = newSeqCallInfo.NodeType;
                bool resolvedSequenceFound = false;
                bool useCurrFile = newSeqCallInfo.UseCurrentFile;
                bool assumeTargetSeqUnavailableAfterLoad = false;
                if (newSeqCallInfo.CallByExpression == false) {
                    // A static call to the current file whose absolute path is empty is resolved
                    // by finding the open document with the stored file id, not by loading from
                    // disk.
                    if (newSeqCallInfo.UseCurrentFile && newSeqCallInfo.SeqFileAbsolutePath == "") {
                        // currFileAbsPath is Invalid.This happens during Switch Adapter
                        // Set flag to search for sequence in client sequence file in memory
                        assumeTargetSeqUnavailableAfterLoad = true;
                        useCurrFile = true;
                    }
                }
                if (newSeqCallInfo.CallByExpression) {
                    if (mExpressionCallsInfo.ContainsKey(newSeqCallInfo.UniqueId)) {
                        SequenceUsedInfo seqUsedInfo = mExpressionCallsInfo[newSeqCallInfo.UniqueId];
                        // A cached resolution sets the target and marks it found, so the sequence
                        // name expression is not evaluated. An empty cached path means the target
                        // file is looked up among open documents by id.
                        if (seqUsedInfo.mSequenceName != "") {
                            newSeqCallInfo.SeqFileAbsolutePath = seqUsedInfo.mPath;
                            newSeqCallInfo.SequenceName = seqUsedInfo.mSequenceName;
                            newSeqCallInfo.SequenceFileId = seqUsedInfo.mFileId;
                            assumeTargetSeqUnavailableAfterLoad = seqUsedInfo.mPath == "";
                            useCurrFile = true;
                            resolvedSequenceFound = true;
                        } else {
                            assumeTargetSeqUnavailableAfterLoad = true;
                            useCurrFile = false;
                        }
                    } else {
                        // Resolve the filePathExpression
                        if (seqInfo.SequenceContext == null) {
                            object userData;
                            seqInfo.SequenceContext = MainForm.GetTSEngine().NewEditContext(step.AsPropertyObject(),
                                null, out userData);
                            seqInfo.SequenceContext.ProcessModelClient = sequenceFile;
                        }
                        PropertyObject propObj = seqInfo.SequenceContext.AsPropertyObject();
                        if (!useCurrFile) {
							// The literal RunState.ProcessModelClient means the client file. The
							// client key from the display info is used if present, otherwise the
							// root document's file. When the calling file is a different file, a
							// ByExp_Normal type becomes Normal, so the call is shown as an
							// ordinary one. An empty target path means looking up an open document
							// by id.
							if (newSeqCallInfo.SeqFilePathExpression.
								Equals("RunState.ProcessModelClient", StringComparison.OrdinalIgnoreCase)) {
								if (mCurrentSeqCallGraphDisplayInfo.ClientSeqFileInfo != null) {
									if (!TSPath.PathEquals(sequenceFile.Path,
										mCurrentSeqCallGraphDisplayInfo.ClientSeqFileInfo.Path)) {
										if (childNodeType == NodeTypes.ByExp_Normal) {
											childNodeType = NodeTypes.Normal;
										}
									}
									useCurrFile = true;
									newSeqCallInfo.SeqFileAbsolutePath =
										mCurrentSeqCallGraphDisplayInfo.ClientSeqFileInfo.Path;
									newSeqCallInfo.SequenceFileId =
										mCurrentSeqCallGraphDisplayInfo.ClientSeqFileInfo.FileId;
									if (newSeqCallInfo.SeqFileAbsolutePath == "") {
                                        assumeTargetSeqUnavailableAfterLoad = true;
                                    }
                                } else if (mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument != null) {
									if (!TSPath.PathEquals(sequenceFile.Path,
										mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Path)) {
										if (childNodeType == NodeTypes.ByExp_Normal) {
											childNodeType = NodeTypes.Normal;
										}
									}
									useCurrFile = true;
									newSeqCallInfo.SeqFileAbsolutePath =
										mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Path;
									newSeqCallInfo.SequenceFileId =
                                       mCurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Id;
                                    if (newSeqCallInfo.SeqFileAbsolutePath == "") {
                                        assumeTargetSeqUnavailableAfterLoad = true;
                                    }
								}
							} else {
								// Any other file path expression is evaluated; a string result
								// becomes the file path, which FindFile resolves relative to the
								// calling file without prompting. Whether it finds the file
								// decides useCurrFile. Evaluation errors are ignored and leave the
								// call unresolved.
								try {
									PropertyObject seqFilePathPropObj = propObj.EvaluateEx(
										newSeqCallInfo.SeqFilePathExpression, (Int32) EvaluationOptions.EvalOption_AllowEmptyExpression);
									if (MiscUtil.GetPropertyObjectType(seqFilePathPropObj) ==
										PropertyValueTypes.PropValType_String) {
										newSeqCallInfo.SeqFilePath = seqFilePathPropObj.GetValString("",
											(Int32) PropertyOptions.PropOption_NoOptions);
									}
									if (newSeqCallInfo.SeqFilePath != "") {
										bool saveNeeded;
										string absPath;
										useCurrFile = MainForm.GetTSEngine().FindFile(newSeqCallInfo.SeqFilePath, out absPath,
											out saveNeeded, FindFilePromptOptions.FindFile_PromptDisable,
											FindFileSearchListOptions.FindFile_AddDirToSrchList_No, false, sequenceFile);
										newSeqCallInfo.SeqFileAbsolutePath = absPath;
									}
								} catch (Exception) {} // Cannot resolve the SequenceFilePath
							} 
						}
						if (newSeqCallInfo.UseCurrentFile && newSeqCallInfo.SeqFileAbsolutePath == "") {
                            assumeTargetSeqUnavailableAfterLoad = true;
                        }

						// The sequence name expression is evaluated only when a target file is
						// known and no cached resolution applied. If evaluation fails, the name is
						// set to empty so the lookup below cannot match.
						if (useCurrFile && !resolvedSequenceFound) {
							try {
								PropertyObject seqNamePropObj = propObj.EvaluateEx(newSeqCallInfo.SequenceNameExpression,
									(Int32) EvaluationOptions.EvalOption_AllowEmptyExpression);
								newSeqCallInfo.SequenceName = seqNamePropObj.GetValString("",
									(Int32) PropertyOptions.PropOption_NoOptions);
							} catch (Exception) {
								// Could not evaluate the sequence name expression 
								// so note that we could not explicitly resolve the target seq
								resolvedSequenceFound = false;
								newSeqCallInfo.SequenceName = String.Empty;
							}
						}
					}
				} else if (!assumeTargetSeqUnavailableAfterLoad) {
					if (newSeqCallInfo.SeqFileAbsolutePath == "" && newSeqCallInfo.SeqFilePath == "") {
						// SequenceFile not found
						childNodeType = NodeTypes.InvalidNode_SequenceFileNotFound;
					} else {
						try {
							// relative path
							// Try to find the file now
							bool saveNeeded;
							string absPath;
							useCurrFile = MainForm.GetTSEngine().FindFile(newSeqCallInfo.SeqFilePath, out absPath,
								out saveNeeded, FindFilePromptOptions.FindFile_PromptDisable,
								FindFileSearchListOptions.FindFile_AddDirToSrchList_No, false, sequenceFile);
							newSeqCallInfo.SeqFileAbsolutePath = absPath;
							if (useCurrFile == false) {
								childNodeType = NodeTypes.InvalidNode_SequenceFileNotFound;
							}
                        } catch (System.Runtime.InteropServices.COMException e) {
                            if (e.ErrorCode == -17306 ||
							    e.ErrorCode == -17347) {
							    childNodeType = NodeTypes.InvalidNode_SequenceFileNotFound;
                            } else {
                                throw;
                            }
                        }
					}
				}
				// The target file is loaded through the adapter's cache or, when marked
				// unavailable after load, taken from the open document with the matching id.
				if (useCurrFile) {
					SequenceFile seqFileRef = null;
					if (!assumeTargetSeqUnavailableAfterLoad) {
						// load the Sequence File
						seqFileRef = GetSequenceFileRef(newSeqCallInfo.SeqFileAbsolutePath);
					} else {
						// Search currently loaded sequence files for one whose path and id match SeqFileInfo
						SequenceFileDocument curDoc = MainForm.GetMainForm().FindSequenceFileForm(newSeqCallInfo.SequenceFileId);
						if (curDoc != null) {
							seqFileRef = curDoc.SequenceFile;
						}
					}
                    if (seqFileRef != null) {
                        resolvedSequenceFound = seqFileRef.SequenceNameExists(newSeqCallInfo.SequenceName);
                        if (resolvedSequenceFound) {
                            sequence = seqFileRef.GetSequenceByName(newSeqCallInfo.SequenceName);
                        }
                    }
                    if (seqFileRef == null && assumeTargetSeqUnavailableAfterLoad) {
                        resolvedSequenceFound = false;
                    }

                    // The sequence was found. The target file gets a table entry if needed, and
                    // the sequence entry is keyed by name and node type, so the same sequence
                    // reached as different node types gets separate entries. New entries are
                    // walked unless the call starts a new execution.
                    if (resolvedSequenceFound) {
                        NormalNode newNode = null;
                        // Update our info about the sequence file(s)
                        SequenceFileInfoKey newSeqFileInfoKey = new SequenceFileInfoKey(seqFileRef.Id, 
                                seqFileRef.Path);
                        if (!mSequenceFileInfoTable.ContainsKey(newSeqFileInfoKey)) {
                            InsertNewSequenceFileInfo(seqFileRef, newSeqFileInfoKey);
                        }
                        SequenceInfoKey newSeqInfoKey = new SequenceInfoKey(newSeqCallInfo.SequenceName, 
                            childNodeType);
                        if (!mSequenceFileInfoTable[newSeqFileInfoKey].SequenceInfoTable.
                            ContainsKey(newSeqInfoKey)) {
                            /* called sequence from sequence file has not been processed
                             * Therefore create a sequence info, also get the list of sub-sequence calls*/
                            existingNode = false;
                            contHierarchy = childNodeType != NodeTypes.NewExecution;
                            if (childNodeType == NodeTypes.ByExp_Normal) {
                                 childNodeType = NodeTypes.Normal;
                            }
                            newNode = InsertNewSequenceInfo(mSequenceFileInfoTable[newSeqFileInfoKey], 
                                ref sequence, childNodeType, newSeqCallInfo);
                        }
                        // Reuses the stored node and adds it back to the document if it was
                        // removed from it.
                        if (existingNode) {
                            newNode = mSequenceFileInfoTable[newSeqFileInfoKey].SequenceInfoTable[newSeqInfoKey].NormalNode;

                            if (!SeqCallGraphGoDocument.Contains(newNode))
                                SeqCallGraphGoDocument.Add(newNode);
                        }

                        return newNode;
                    } 

                    // The file was found but the sequence was not: the node is marked
                    // sequence-not-found unless it is already a by-expression node.
                    if (childNodeType != NodeTypes.ByExp_Normal) {
                        childNodeType = NodeTypes.InvalidNode_SequenceNotFound;
                    }
                }

                // An expression call left unresolved, other than the ProcessModelClient form,
                // becomes a ByExp_Normal placeholder that ReplaceNode can later swap for a real
                // node.
                if ((newSeqCallInfo.CallByExpression && !resolvedSequenceFound) &&
                    newSeqCallInfo.SeqFilePathExpression != "RunState.ProcessModelClient") {
                    // It is possible for multiple sequences across multiple files to reference the same expression,
                    // thus having 1 node with lots of incoming links
                    childNodeType = NodeTypes.ByExp_Normal;
                }

                // exists in an unknown sequence file or call by expression
                // in both cases the sequence file will either be enumerated during model file walk through or by the
                // previous case
                existingNode = false;
                // Placeholder and invalid nodes get no sequence info, so they are not entered in
                // the file tables and are never walked.
                return SeqCallGraphGoDocument.InsertNewNode(childNodeType, null,
                    newSeqCallInfo);
            } catch (Exception) {
                existingNode = false;
                contHierarchy = false;
                newSeqCallInfo = null;
                sequence = null;
                throw;
            }
        }

        /// <summary>
        /// Like InsertRootNode, but for an existing entry it returns the stored node without
        /// checking whether that node is in the document.
        /// </summary>
        private NormalNode InsertNewNode(SequenceFile sequenceFile, Sequence sequence, out bool existingNode) {
            NormalNode node = null;
            SequenceFileInfoKey seqFileInfoKey = new SequenceFileInfoKey(sequenceFile.Id, sequenceFile.Path);
            string sequenceName = sequence.Name;
            existingNode = false;

            TSSequenceFileInfo seqFileInfo;
            if (!mSequenceFileInfoTable.TryGetValue(seqFileInfoKey, out seqFileInfo)) {
                // no info about a sequence of this name exists
                seqFileInfo = InsertNewSequenceFileInfo(sequenceFile, seqFileInfoKey);
            }
            TSSequenceInfo seqInfo;
            SequenceInfoKey seqInfoKey = new SequenceInfoKey(sequenceName, NodeTypes.Normal);
            if (!seqFileInfo.SequenceInfoTable.TryGetValue(seqInfoKey, out seqInfo)) {
                node = InsertNewSequenceInfo(seqFileInfo, ref sequence, NodeTypes.Normal, null);
            } else {
                node = mSequenceFileInfoTable[seqFileInfoKey].SequenceInfoTable[seqInfoKey].NormalNode;
                existingNode = true;
            }
            return node;
        }

        /// <summary>
        /// Replaces a by-expression placeholder with a node for the sequence the user chose.
        /// parentNode must have a link to exprNode, found by LeftPort or, in vertical layout,
        /// TopPort; only that link's first step info is carried over. A newly created node has its
        /// calls walked. A node that already existed gets the step info added to the parent's
        /// existing link to it. The choice is stored in the expression cache so refreshes keep it.
        /// Afterwards the legend is updated, the graph is laid out again and the new node is
        /// selected.
        /// </summary>
        public void ReplaceNode(SequenceFile sequenceFile, Sequence sequence, 
            ByExp_NormalNode exprNode, NormalNode parentNode) {
            using (new AutoWaitCursor()) {
                SeqCallStepInfo info = null;
                bool existingNode;
                NormalNode newNode = InsertNewNode(sequenceFile, sequence, out existingNode);

                // update the graph
                mSeqCallGraphGoView.BeginUpdate();
                foreach (IGoLink link in parentNode.DestinationLinks) {
                    TSLabeledNormalLink destLink = (TSLabeledNormalLink) link;
                    if (!SeqCallGraphGoDocument.IsVerticalLayout) {
                        if ((destLink.ToNode as GoTextNode).LeftPort.Equals(exprNode.LeftPort)) {
                            info = destLink.SequenceCallStepLinkInfoList[0];
                            SeqCallGraphGoDocument.Remove(destLink);
                            break;
                        }
                    } else {
                        if ((destLink.ToNode as GoTextNode).TopPort.Equals(exprNode.TopPort)) {
                            info = destLink.SequenceCallStepLinkInfoList[0];
                            SeqCallGraphGoDocument.Remove(destLink);
                            break;
                        }                        
                    }
                }
                SeqCallGraphGoDocument.Remove(exprNode);
                bool existinglink = false;
                if (!existingNode) {
                    IdentifyAllSubSeqCallSteps(sequence, newNode);
                } else {
                    foreach (IGoLink link in parentNode.DestinationLinks) {
                        TSLabeledNormalLink destLink = (TSLabeledNormalLink)link;
                        if ((destLink.ToNode as GoTextNode).LeftPort.Equals(newNode.LeftPort)) {
                            existinglink = true;
                            destLink.AddToStepInfoLink(info);
                            break;
                        }
                    }
                }
                // update the expression call info since there is a new resolution for this expression
                AddExpressionCallInfo(info.UniqueId, sequenceFile.Path, sequenceFile.Id, sequence.Name);
                

                // Connect new node 
                if (!existinglink) {
                    if (parentNode == newNode) {
                        SeqCallGraphGoDocument.AddRecursiveLink(parentNode, parentNode, info);
                    } else {
                        SeqCallGraphGoDocument.AddLink(parentNode, newNode, info);
                    }
                }
                UpdateLegend();
                // Reposition the nodes so nothing overlaps, and no cross links
                PerformLayout();
                mSeqCallGraphGoView.EndUpdate();
                mSeqCallGraphGoView.Selection.Clear();
                mSeqCallGraphGoView.Selection.Add(newNode);
            }
        }

        /// <summary>
        /// Static, so callers without an updater instance can load files. The path must be
        /// absolute: callers pass a FindFile result or a path stored earlier.
        /// </summary>
        public static SequenceFile GetSequenceFileRef(string sequenceFilePathAbs) {
            SequenceAdapter seqAdapter =
                MainForm.GetTSEngine().GetAdapterByKeyName("Sequence Adapter") as SequenceAdapter;
            // The seqAdapter maintains a cache of sequence files so we'll be getting a shared instance of the sequence file.
            return seqAdapter.GetSequenceFile(sequenceFilePathAbs);
        }

        /// <summary>
        /// Layered layout flowing right, or down in vertical mode, with more layer spacing when
        /// IncreaseNodeSpace is set (50 against 30). Greedy cycle removal lets recursive and back
        /// calls still be layered. Link strokes are recomputed after the nodes move, then the view
        /// is fitted.
        /// </summary>
        private void AutoLayout() {
            using (GoLayoutLayeredDigraph d = new GoLayoutLayeredDigraph()) {
                GoLayoutDirection direction = GoLayoutDirection.Right;
                if (SeqCallGraphGoDocument.IsVerticalLayout) {
                    direction = GoLayoutDirection.Down;
                }       
                d.Document = this.SeqCallGraphGoDocument;
                d.LayerSpacing = (CurrentSeqCallGraphDisplayInfo.IncreaseNodeSpace) ? 50 : 30;
                d.ColumnSpacing = 15.0F;
                d.DirectionOption = direction;
                d.CycleRemoveOption = GoLayoutLayeredDigraphCycleRemove.Greedy;
                d.LayeringOption = GoLayoutLayeredDigraphLayering.LongestPathSource;
                d.InitializeOption = GoLayoutLayeredDigraphInitIndices.Naive;
                d.AggressiveOption = GoLayoutLayeredDigraphAggressive.More;
                d.Iterations = 8;
                d.PerformLayout();
            }

            foreach (GoObject o in this.SeqCallGraphGoDocument.LinksLayer) {
                (o as GoLabeledLink).CalculateStroke();
            }
            ZoomToFit();
        }

        /// <summary>
        /// Tree layout rooted at mPossibleRootNodes. Vertical mode grows downward (angle 90) with
        /// siblings side by side; otherwise it grows to the right with siblings stacked. Layer
        /// spacing is 80 or 50 depending on IncreaseNodeSpace.
        /// </summary>
        private void TreeLayout() {
            using (TSTreeLayout d = new TSTreeLayout(mPossibleRootNodes)) {
                if (SeqCallGraphGoDocument.IsVerticalLayout) {
                    d.Angle = 90.0F;
                    d.Arrangement = GoLayoutTreeArrangement.Horizontal;
                } else {
                    d.Angle = 0.0F;
                    d.Arrangement = GoLayoutTreeArrangement.Vertical;
                }
                d.LayerSpacing = (CurrentSeqCallGraphDisplayInfo.IncreaseNodeSpace) ? 80 : 50;
                d.Document = this.SeqCallGraphGoDocument;
                d.PerformLayout();
            }

            foreach (GoObject o in this.SeqCallGraphGoDocument.LinksLayer) {
                (o as GoLabeledLink).CalculateStroke();
            }
            ZoomToFit();
        }

        /// <summary>
        /// The direction is set on the document first, since the layouts read IsVerticalLayout. BFS
        /// distances are computed for each root and back links are made orthogonal after each one.
        /// Then the chosen layout runs.
        /// </summary>
        public void PerformLayout() {
            SeqCallGraphGoDocument.GraphDirection = mGraphDirection;
            foreach (NormalNode normalRootNode in mPossibleRootNodes) {
                CalculateBFSDistance(normalRootNode);
                MakeBackLinksOrthogonal();
            }
            if (mGraphLayoutOptions == GraphLayoutOptions.TreeLayout) {
                TreeLayout();
            } else {
                AutoLayout();
            }
        }

        /// <summary>
        /// Both legends are built from the same file table and links; the hidden one backs
        /// GetLegendBitmap.
        /// </summary>
        public void UpdateLegend() {
            mSeqCallLegendUpdater.UpdateLegend(mSequenceFileInfoTable, SeqCallGraphGoDocument.LinksLayer);
            mHiddenSeqCallLegendUpdater.UpdateLegend(mSequenceFileInfoTable, SeqCallGraphGoDocument.LinksLayer);
        }

        public Bitmap GetLegendBitmap() {
            return mHiddenSeqCallLegendUpdater.GetLegendBitmap();
        }

        /// <summary>
        /// Back links are drawn orthogonal and every other link straight; self links keep their own
        /// routing.
        /// </summary>
        private void MakeBackLinksOrthogonal() {
            foreach (GoObject go in this.SeqCallGraphGoDocument.LinksLayer) {
                TSLabeledNormalLink link = go as TSLabeledNormalLink;
                if ((link != null) && (!link.IsSelfLink)) {
                    link.Orthogonal = link.IsBackLink;
                }
            }
        }

        /// <summary>
        /// Shrinks the document to the bounds of its content, then resets the view to scale 1
        /// around the document center.
        /// </summary>
        private void ZoomToFit() {
            RectangleF bounds = this.SeqCallGraphGoDocument.ComputeBounds();
            this.SeqCallGraphGoDocument.TopLeft = bounds.Location;
            this.SeqCallGraphGoDocument.Size = bounds.Size;
            //zoom to fit
            mSeqCallGraphGoView.RescaleWithCenter(1, mSeqCallGraphGoView.DocExtentCenter);
        }

        public void ExpandAll() {
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null) {
                    node.Expand();
                }
            }
        }

        public void CollapseAll() {
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null) {
                    node.Collapse();
                }
            }
        }

        /// <summary>
        /// Nodes to expand are collected before any is expanded, so nodes that become visible
        /// during this call are not expanded too: exactly one more level opens.
        /// </summary>
        internal void ExpandOneLevel() {
            List<NormalNode> todoList = new List<NormalNode>();
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null) {
                    if (node.HasChildren && !node.IsExpanded && node.Visible) {
                        todoList.Add(node);
                    }
                }
            }
            foreach (NormalNode node in todoList) {
                node.Expand();
            }
        }

        /// <summary>
        /// Collects each visible node's parents that allow a one-level collapse, without
        /// duplicates, and then collapses them.
        /// </summary>
        internal void CollapseOneLevel() {
            List<NormalNode> todoList = new List<NormalNode>();
            foreach (GoObject go in this.SeqCallGraphGoDocument) {
                NormalNode node = go as NormalNode;
                if (node != null && node.Visible) {
                    List<NormalNode> list = node.ParentNodes;
                    foreach (NormalNode parent in list) {
                        if (parent.CanBeCollapseOneLevel && !todoList.Contains(parent)) {
                            todoList.Add(parent);
                        }
                    }
                }
            }
            foreach (NormalNode node in todoList) {
                node.Collapse();
            }
        }

        /// <summary>
        /// One cached resolution of a call by expression. A blank state, with an empty name and
        /// path and file id -1, marks a call that must stay unresolved.
        /// </summary>
        private class SequenceUsedInfo {
            public string mPath;
            public int mFileId;
            public string mSequenceName;

            public SequenceUsedInfo(string path, int fileId, string sequenceName)  {
                mPath = path;
                mFileId = fileId;
                mSequenceName = sequenceName;
            }

            public void ClearValues() {
                mSequenceName = "";
                mPath = "";
                mFileId = -1;
            }
        }
    }
}
