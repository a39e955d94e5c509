using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using Northwoods.Go;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit.SequenceCallGraph
{
    /// <summary>
    /// Serializable Labeled Normal Link used for the Sequence Call Graph. The class uses IDisposable because it
    /// contains two pens.
    /// </summary>
    [Serializable]
    public sealed class TSLabeledNormalLink : GoLabeledLink, IDisposable
    {
        #region Serialized Data Members
        /// <summary>
        /// Stays -1 only when no constructor has set it; the public constructor always replaces it
        /// with the given index.
        /// </summary>
        private int mIndex = -1;
        private LinkTypes mLinkType;
        private List<SeqCallStepInfo> mSeqCallStepLinkInfoList;
        private List<TSToolTip.LabelValuePair> mToolTipValues;
        #endregion

        #region Properties
        /// <summary>
        /// The link index.
        /// </summary>
        public int Index
        {
            get
            {
                return mIndex;
            }
        }

        /// <summary>
        /// The type of the link.
        /// </summary>
        public LinkTypes LinkType
        {
            get
            {
                return mLinkType;
            }
            set
            {
                mLinkType = value;
            }
        }

        /// <summary>
        /// The step infos of the calls this link represents.
        /// </summary>
        public List<SeqCallStepInfo> SequenceCallStepLinkInfoList
        {
            get
            {
                return mSeqCallStepLinkInfoList;
            }
        }

        /// <summary>
        /// The tool tip data of this link.
        /// </summary>
        public List<TSToolTip.LabelValuePair> ToolTipValues
        {
            get
            {
                return mToolTipValues;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor that takes the step info and the link index
        /// </summary>
        /// <param name="stepInfo">StepInfo of the call which is from the TS sequence structure</param>
        /// <param name="linkIndex">The link Index</param>
        public TSLabeledNormalLink(SeqCallStepInfo stepInfo, int linkIndex)
            : base()
        {
            mIndex = linkIndex;

            Orthogonal = false;
            Style = GoStrokeStyle.Bezier;
            Resizable = true;
            ToArrow = true;
            Editable = true;
            AvoidsNodes = true;
            Movable = false;
            Reshapable = true;
            Deletable = false;
            DragsNode = true;
            Relinkable = false;				// Future: Not currently supported
            AdjustingStyle = GoLinkAdjustingStyle.Scale;
            // -1 marks the part id as not assigned; it is not used as a unique key here.
            PartID = -1;					// Does most likely NOT have to be unique

            mToolTipValues = new List<TSToolTip.LabelValuePair>();
            mSeqCallStepLinkInfoList = new List<SeqCallStepInfo>();

            // The link type must be set before AddToStepInfoLink, which compares each new step's
            // type against it; otherwise the first step could switch the link to
            // MultipleSequenceCalls.
            LinkType = DetermineLinkType(stepInfo);
            Pen = AssignPen(LinkType);

            AddToStepInfoLink(stepInfo);

            // Create the highlighting pen.
            HighlightPen = new System.Drawing.Pen(System.Drawing.Color.Lime, Pen.Width + 2);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TSLabeledNormalLink() 
        {
            // From the finalizer only the references are cleared; the pens may already have been
            // finalized, so they are not disposed here.
            Dispose( false );
        }
        #endregion

        #region Special Functions

        /// <summary>
        /// Create a real link, relating it to its peer node.  Override in a derived class in order to create a different kind of link.
        /// </summary>
        /// <returns>A graphical link.</returns>
        public override GoLink CreateRealLink()
        {
            return new TSLink();
        }
        #endregion

        #region Grafting Functions
        /// <summary>
        /// IDisposable requirement function
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
            // Everything the finalizer would do has just been done, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// IDisposable requirement function
        /// </summary>
        /// <param name="disposing">If Dispose of is true.</param>
        private void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Get rid of the pens
                Pen.Dispose();
                HighlightPen.Dispose();
            }

            // Cleared in both paths so later drawing code never uses a disposed pen.
            Pen = null;
            HighlightPen = null;
        }

        #endregion

        #region TSLabeledNormalLink Class Helper Functions and Properties

        public static Pen AssignPen(LinkTypes linkType)
        {
            Pen newPen = null;
            switch (linkType)
            {
                case LinkTypes.Normal:
                    newPen = new Pen(Color.Black);
                    break;
                case LinkTypes.NewThread:
                    // The compound array draws two bands at 0-20% and 80-100% of the 3-wide
                    // stroke, so a new-thread link shows as a double line.
                    newPen = new Pen(Color.Black, 3);
                    float[] compoundArray = new float[4];
                    compoundArray[0] = 0f;
                    compoundArray[1] = .2f;
                    compoundArray[2] = .8f;
                    compoundArray[3] = 1f;
                    newPen.CompoundArray = compoundArray;
                    break;
                case LinkTypes.NewExecution:
                    newPen = new Pen(Color.DarkOrange);
                    break;
                case LinkTypes.Remote:
                    newPen = new Pen(Color.DarkMagenta);
                    break;
                // By-expression links reuse the colors and widths of their direct counterparts and
                // add a dash pattern, so the two kinds differ only by dashing.
                case LinkTypes.ByExp_Normal:
                    newPen = new Pen(Color.Black);
                    newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case LinkTypes.ByExp_NewThread:
                    newPen = new Pen(Color.Black, 3);
                    compoundArray = new float[4];
                    compoundArray[0] = 0f;
                    compoundArray[1] = .2f;
                    compoundArray[2] = .8f;
                    compoundArray[3] = 1f;
                    newPen.CompoundArray = compoundArray;
                    newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case LinkTypes.ByExp_NewExecution:
                    newPen = new Pen(Color.DarkOrange);
                    newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case LinkTypes.ByExp_Remote:
                    newPen = new Pen(Color.DarkMagenta);
                    newPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case LinkTypes.MultipleSequenceCalls:
                    // Mixed or unknown call kinds on one link get a plain, slightly thicker black
                    // line.
                    newPen = new Pen(Color.Black, 2);
                    break;
                default:
                    newPen = new Pen(Color.Black);
                    break;
            }
            return newPen;
        }

        /// <summary>
        /// Determines the type of link based on the given step info.
        /// </summary>
        /// <param name="stepInfo">Current step info.</param>
        /// <returns>LinkTypes</returns>
        private static LinkTypes DetermineLinkType(SeqCallStepInfo stepInfo)
        {
            LinkTypes result = LinkTypes.Normal; // = 0

            // The direct and by-expression branches map the same thread options; any option
            // outside the four known ones becomes MultipleSequenceCalls in both.
            if (!stepInfo.CallByExpression)
            {
                switch (stepInfo.ThreadOption)
                {
                    case SeqCallMultithreadOptions.SeqCall_MT_CurrentThread:
                        result = LinkTypes.Normal;
                        break;
                    case SeqCallMultithreadOptions.SeqCall_MT_NewThread:
                        result = LinkTypes.NewThread;
                        break;
                    case SeqCallMultithreadOptions.SeqCall_MT_NewExecution:
                        result = LinkTypes.NewExecution;
                        break;
                    case SeqCallMultithreadOptions.SeqCall_RemoteCallByReference:
                        result = LinkTypes.Remote;
                        break;
                    default:
                        result = LinkTypes.MultipleSequenceCalls;
                        break;
                }
            }
            else
            {
                switch (stepInfo.ThreadOption)
                {
                    case SeqCallMultithreadOptions.SeqCall_MT_CurrentThread:
                        result = LinkTypes.ByExp_Normal;
                        break;
                    case SeqCallMultithreadOptions.SeqCall_MT_NewThread:
                        result = LinkTypes.ByExp_NewThread;
                        break;
                    case SeqCallMultithreadOptions.SeqCall_MT_NewExecution:
                        result = LinkTypes.ByExp_NewExecution;
                        break;
                    case SeqCallMultithreadOptions.SeqCall_RemoteCallByReference:
                        result = LinkTypes.ByExp_Remote;
                        break;
                    default:
                        result = LinkTypes.MultipleSequenceCalls;
                        break;
                }
            }                     
            return result;
        }

        /// <summary>
        /// Checks to see if this TS link is a "self link" i.e. the from and to nodes are the same.
        /// </summary>
        public bool IsSelfLink
        {
            get
            {
                // FromNode is dereferenced directly, so this throws on a link that is not
                // connected at both ends.
                return FromNode.Equals(ToNode);
            }
        }

        /// <summary>
        /// Checks to see if the ToNode is a higher level than the FromNode (it is a backlink).
        /// Calculates using BFS Node distance; the distance from the root node.
        /// </summary>
        public bool IsBackLink
        {
            get
            {
                // Get the bfs distances from the root
                int fromDist = (FromNode as NormalNode).BFSNodeDistance;
                int toDist = (ToNode as NormalNode).BFSNodeDistance;
                // A link counts as a back link only when it points to a node strictly nearer the
                // root; equal distances, as for self links, return false.
                if (fromDist > toDist)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the step name of the first call in the link list.
        /// </summary>
        public string FirstSequenceCallStepName
        {
            get
            {
                // Throws when the list is empty; the constructor always adds one step, but
                // RemoveStepInfoLink can empty it.
                return mSeqCallStepLinkInfoList[0].StepName;
            }
        }

        public bool HasSequenceCallStepName(string sequenceCallStepName)
        {
            foreach (SeqCallStepInfo seqCallStepInfo in mSeqCallStepLinkInfoList)
            {
                // Step names are compared without regard to case.
                if (seqCallStepInfo.StepName.Equals(sequenceCallStepName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region TS Labeled Normal Link: Manipulates data and method that is stored within those manipulations.
        /// <summary>
        /// Adds the step info to the link and changes the links name and tool tip text to reflect that information.
        /// </summary>
        /// <param name="stepInfo">The step info which corresponds to a call represented by this link.</param>
        public void AddToStepInfoLink(SeqCallStepInfo stepInfo)
        {
            LinkTypes linkType = DetermineLinkType(stepInfo);
            // Once a link holds calls of different kinds it becomes MultipleSequenceCalls, and
            // adding more steps never changes it back.
            if (linkType != LinkType)
            {
                LinkType = LinkTypes.MultipleSequenceCalls;
                // The replaced pen is not disposed here, and the highlight pen keeps the width it
                // was given in the constructor.
                Pen = AssignPen(LinkType);
            }

            mSeqCallStepLinkInfoList.Add(stepInfo);

            UpdateText();
            // Only the rows for the new last entry are appended, which keeps the tool tip rows in
            // the same order as the list.
            UpdateToolTipText(mSeqCallStepLinkInfoList.Count - 1);
        }

        /// <summary>
        /// Removes the step info from the link and changes the links name and tool tip text to reflect that information.
        /// </summary>
        /// <param name="stepInfo">The step info which corresponds to a call to be removed from the links display.</param>
        public void RemoveStepInfoLink(SeqCallStepInfo stepInfo)
        {
            // Removal matches by reference, so only the same SeqCallStepInfo instance that was
            // added is removed.
            mSeqCallStepLinkInfoList.Remove(stepInfo);

            UpdateText();
            // All tool tip rows are rebuilt from scratch because separators sit between entries
            // and would be misplaced if one entry's rows were cut out.
            mToolTipValues.Clear();
            for (int i = 0; i < mSeqCallStepLinkInfoList.Count; i++)
            {
                UpdateToolTipText(i);
            }
        }
        #endregion

        #region Methods which change the label of the paths
        /// <summary>
        /// Calculate the label that represents all the instances of calls that this link represents.
        /// </summary>
        private void UpdateText()
        {
            // If there is only one call or no calls (should never hit the no calls scenario) then clear the label.
            if (mSeqCallStepLinkInfoList.Count < 2)
            {
                // One call needs no count label; the label appears only when two or more calls
                // share a link.
                MidLabel = null;
                return;
            }

            // If the label is NULL, create a new one
            if (MidLabel == null)
            {
                GoText text = new GoText();
                text.Selectable = false;
                text.Editable = false;
                text.Clipping = true;
                text.StringTrimming = StringTrimming.EllipsisPath;
                text.TransparentBackground = true;
                MidLabel = text;
                MidLabelCentered = true;
            }

            // Always update it's text since list changed
            GoText text2 = MidLabel as GoText;
            // The label shows the number of calls on the link, for example 3 for three steps
            // calling the same sequence.
            text2.Text = MiscUtil.IntToString(mSeqCallStepLinkInfoList.Count, true);
        }

        private void UpdateToolTipText(int index)
        {
            SeqCallStepInfo stepInfo = mSeqCallStepLinkInfoList[index];

            // The separator goes before every entry but the first, so rows for N calls contain N -
            // 1 separators.
            if (index > 0)
            {
                mToolTipValues.Add(new TSToolTip.LabelValuePair("",
                 MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_CALL_SEPARATOR")));
            }

            // Name label
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "STEP_NAME"), stepInfo.StepName));

            if (stepInfo.CallByExpression)
            {
                string seqFilePathText;
                seqFilePathText = stepInfo.SeqFilePathExpression;
                if (stepInfo.UseCurrentFile)
                {
                    seqFilePathText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "CURRENT_SEQUENCE_FILE");
                }

                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                       MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME_EXPRESSION"), stepInfo.SequenceNameExpression));
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_EXPRESSION"), seqFilePathText));
            }
            else
            {
                // Sequence label
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME"), stepInfo.SequenceName));

                // SequenceFile label
                string sequenceFilePath = stepInfo.SeqFileAbsolutePath;
                // An empty absolute path falls back to the display name for an unsaved in-memory
                // file (a non-negative id), then to the stored relative path, and finally to a
                // not-found label.
                if (sequenceFilePath == "")
                {
                    if (stepInfo.SequenceFileId > -1)
                    {
                        if (stepInfo.DisplayFileName != "")
                        {
                            sequenceFilePath = stepInfo.DisplayFileName;
                        }
                        else
                        {
                            sequenceFilePath = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "UNSAVED_SEQ_FILE");
                        }
                    }
                    else if (stepInfo.SeqFilePath != "")
                    {
                        sequenceFilePath = stepInfo.SeqFilePath;
                    }
                    else
                    {
                        sequenceFilePath = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "FILE_NOT_FOUND_TOOLTIP");
                    }
                }
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE"), sequenceFilePath));
            }

            switch (stepInfo.ThreadOption)
            {
                case SeqCallMultithreadOptions.SeqCall_MT_NewExecution:
                    // Model path and entry point are listed only when the new execution does not
                    // reuse the same process model.
                    if (stepInfo.NewExecModelOption != SeqCallNewExecModelOptions.UseSameModel)
                    {
                        // Add more information to the graph and tool tip.
                        mToolTipValues.Add(new TSToolTip.LabelValuePair(
                            MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "PROCESS_MODEL_PATH"), stepInfo.ProcessModelPath));
                        mToolTipValues.Add(new TSToolTip.LabelValuePair(
                            MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "ENTRY_POINT"), stepInfo.EntryPointName));
                    }
                    break;
                case SeqCallMultithreadOptions.SeqCall_RemoteCallByReference:
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "REMOTE_HOST"), stepInfo.RemoteHost));
                    break;
            }

            // Description label
            if (stepInfo.StepDescription != "")
            {
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "STEP_DESCRIPTION"), ""));
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    "", stepInfo.StepDescription));
            }
        }
        #endregion

        #region Double Click and Navigation
        // Methods relating to double clicking on the link.
        /// <summary>
        /// What happens when a link is double clicked.
        /// </summary>
        /// <param name="evt">Event arguments</param>
        /// <param name="view">The view of the Sequence Call Graph containing the link.</param>
        /// <returns>true if handled</returns>
        public override bool OnDoubleClick(GoInputEventArgs evt, GoView view)
        {
            int sequenceCallIndex = 0;

            // Determines if the link call more than one call, if so it opens a window to allow the user to select
            // which call in the list the user wants to edit.
            if (mSeqCallStepLinkInfoList.Count > 1)
            {
                SelectSequenceCallStepDlg selectSeqCallDlg = new SelectSequenceCallStepDlg(this);

                // MidLabel always exists here because UpdateText creates it whenever the list
                // holds two or more calls.
                RectangleF r = (RectangleF)view.ConvertDocToView(MidLabel.Bounds);
                // The dialog is placed just above and left of the count label on screen, so it
                // opens over the clicked link.
                Point pt = view.PointToScreen(new Point((int)r.Location.X - 5, (int)r.Location.Y - 1));

                // Set the location of the dialog and show it.
                selectSeqCallDlg.Location = pt;
                if (selectSeqCallDlg.ShowDialog(MainForm.GetMainForm()) != DialogResult.OK)
                {
                    // The user clicked cancel so we exit without opening the step setting pane.
                    return true;
                }
                else
                {
                    // Set the sequenceCallIndex to the selected index.
                    sequenceCallIndex = selectSeqCallDlg.SelectedCallIndex;
                }
            }

            // Open the step settings pane to the selected (or only) call
            OpenStepSettingsPane(mSeqCallStepLinkInfoList[sequenceCallIndex]);

            return true;
        }

        /// <summary>
        /// Opens up the settings pane of the sequence call the link is pointing to.
        /// </summary>
        /// <param name="sequenceCallIndex">The sequence call step index.</param>
        public void OpenStepSettingsPane(int sequenceCallIndex)
        {
            OpenStepSettingsPane(mSeqCallStepLinkInfoList[sequenceCallIndex]);
        }

        /// <summary>
        /// Opens up the settings pane of the given sequence call step.
        /// </summary>
        /// <param name="stepInfo">The step info which represents the step whose settings panel should be opened up.</param>
        private void OpenStepSettingsPane(SeqCallStepInfo stepInfo)
        {
            bool resetSuppressFlag = false;

            // Get the calling node to see which step we are wanting to view.
            TSSequenceInfo sequenceInfo = (FromNode as NormalNode).SequenceInfo;

            // Determines if the file being opened is a tab within the sequence editor, if not we open it up.
            SequenceFileDocument seqFileDoc = MainForm.GetMainForm().FindSequenceFileForm(sequenceInfo.SequenceFileInfo.SeqFileId);
            if (seqFileDoc == null)
            {
                seqFileDoc = MainForm.GetMainForm().OpenSequenceFileDoc(sequenceInfo.SequenceFileInfo.SeqFileAbsolutePath);
                // Only a file opened here gets its history update suppressed; a file that was
                // already open keeps its normal history behavior.
                resetSuppressFlag = true;
            }

            // If successful in opening the file, proceed.
            if (seqFileDoc != null)
            {
                // We want to preserve the history list in this case. The user may double click a link but then
                // cancel out of the Edit Step Dialog. So here, we suppress the addition of the sequence call graph
                // view to the history list until the user actually commits (OK) to edit the settings.
                // When the user presses OK seqFileDoc calls UpdateHistoryMenu which resumes updating the history list.
                if (resetSuppressFlag)
                {
                    seqFileDoc.mSuppressViewHistoryListUpdate = true;
                }

                // Add the sequence call graph to the document history list
                SeqCallGraphGoDocument sDoc = Document as SeqCallGraphGoDocument;
                sDoc.SeqCallGraphUpdater.SeqCallGraphDocument.AddOurselvesToDocumentHistoryList(seqFileDoc);

                // Select this step in the Sequence editor

                // Locations is used for misc navigation - not tied to the file and line count.
                Locations tsLocations = MainForm.GetTSEngine().NewLocations();

                // Find the step by unqiue id, might have moved but not changed.  In that case the sequence call graph will be out of sync. The user should manually run update the
                // graph by using the find invalid calls option after saving changes.
                Sequence seq = seqFileDoc.mSeqFileMgr.SequenceFile.GetSequenceByName(sequenceInfo.SequenceName);
                // The step is found by unique id, so renaming or moving it within the sequence
                // still finds it; a deleted step returns null and nothing is selected.
                // GetSequenceByName returning null would throw here.
                Step selectedStep = seq.GetStepByUniqueId(stepInfo.UniqueId);

                // Select the entire step in the sequence.
                if (selectedStep != null)
                {
                    // Element None with offset 0 and length -1 selects the whole step, not a
                    // sub-element.
                    tsLocations.AddFileLocationByObject(selectedStep as PropertyObject, PropertyObjectElements.PropertyObjectElement_None, 0, -1);
                    tsLocations.GotoLocation(1);
                }
            }
            else
            {
                // Inform the user that the TestStand Sequence Call module cannot be opened.
                string msg = MainForm.RString("SEQUENCING ADAPTER", "UNABLE_TO_OPEN_SEQUENCE_CALL_MODULE_FILE");
                MainForm.MsgBox(msg);
            }
        }
        #endregion

        #region OnObservedChanged Function
        // Overridden to prevent the user from editing the link, since it will break the call graph.
        /// <summary>
        /// Overridden to prevent editing of the label because it would cause the call graph to loose its structure
        /// in relation to the TestStand Sequence values.
        /// </summary>
        /// <param name="observed">The observed Graph node?</param>
        /// <param name="subhint">Modification type hint</param>
        /// <param name="oldI">Used for modification hints</param>
        /// <param name="oldVal">The old value for tracking changes</param>
        /// <param name="oldRect">The old rectangle for tracking changes</param>
        /// <param name="newI">Used for a new modification hints</param>
        /// <param name="newVal">The new value for tracking changes</param>
        /// <param name="newRect">The new value for tracking changes.</param>
        protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, 
            RectangleF oldRect, int newI, object newVal, RectangleF newRect)
        {
            // call base method to get default behavior
            base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);

            // Notify NormalLink when link text finally changed, but don't propogate event, we've ended the editing
            // on the GoText in the link
            if (observed == MidLabel && subhint == GoText.ChangedText)
            {
                // Any text change on the count label turns editing off again, so the label cannot
                // be edited to differ from the real call count.
                GoText dummy = MidLabel as GoText;
                dummy.Editable = false;
            }
        }
        #endregion
    }
}
