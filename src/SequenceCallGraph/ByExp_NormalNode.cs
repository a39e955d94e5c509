using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Northwoods.Go;
using System.IO;

namespace SeqEdit.SequenceCallGraph
{
    /// <summary>
    /// ByExp_NormalNode inherits NormalNode and represents called sequences that were selected by expression when the graph was generated. 
    /// (Note: ByExp means by expression)
    /// </summary>
    [System.Serializable]
    public class ByExp_NormalNode : NormalNode
    {
        private bool mUseCurrentFile;
        private string mSequenceFilePathExp;
        private string mSequenceExp;
        private bool mExpressionEvaluated;

        /// <summary>
        /// The file path expression that points to the sequence that was called
        /// </summary>
        public string SequenceFilePathExp
        {
            get
            {
                return mSequenceFilePathExp;
            }

            set
            {
                mSequenceFilePathExp = value;
            }
        }

        /// <summary>
        /// Another name for SequenceNameExpression 
        /// </summary>
        public string SequenceExp
        {
            get
            {
                return mSequenceExp;
            }

            set
            {
                mSequenceExp = value;
            }
        }

        /// <summary>
        /// Constructor to create a new instance of the ByExp_NormalNode
        /// </summary>
        public ByExp_NormalNode()
        {

        }

        /// <summary>
        /// Sets the text of the node and the appropriate icon that represent this node and stores the expression information.
        /// Called when a sequence call by expression is made or when the script is finally evaluated.
        /// </summary>
        /// <param name="sequenceInfo">The called sequence info</param>
        /// <param name="seqCallStepInfo">Stores expression related information</param>
        public void UpdateNode(TSSequenceInfo sequenceInfo, SeqCallStepInfo seqCallStepInfo)
        {
            // The icon, tool tip and stored expressions are set on every call, whether or not the
            // sequence was resolved, so a later call with a resolved sequence replaces all of
            // them.
            string useCurrFileText;
            string seqFilePathText;

            if (sequenceInfo != null)
            {
                // Calling UpdateNode will update the text and icon for the node.
                base.UpdateNode(sequenceInfo);
                // Only a non-null sequence info marks the node as evaluated; with null the flag
                // keeps its old value, so a node once resolved stays resolved even if a later call
                // passes null.
                mExpressionEvaluated = true;
            }
            else
            {
                // With no resolved sequence the node shows a fixed label instead of a sequence
                // name, and the expression details go only into the tool tip.
                Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "BY_EXPRESSION");
            }

            // Update the icon of this node
            int index = TSImages.ImageList.Images.IndexOfKey("statement.ico");
            // IndexOfKey returns -1 when the key is missing from the image list, and indexing with
            // -1 throws, so the key must stay in step with the image list contents.
            this.Image = TSImages.ImageList.Images[index];

            // Store the SequenceExp and SequenceFilePathExp if the user clicks on this node.
            mUseCurrentFile = seqCallStepInfo.UseCurrentFile;

            // Tool tip data. Remember that NormalNode's GenerateToolTipText is invoked when the tool tip is displayed,
            // therefore the more necessary tool tip data needs to be in place in case the updating hasn't occurred yet.
            //
            // !!! If you change the tool tip here, then you mostly (not completely) need to change NormalNode's tool tip !!!

            useCurrFileText = mUseCurrentFile ? MainForm.RString("COMMON_DIALOG", "YES") : MainForm.RString("COMMON_DIALOG", "NO");
            // When the step uses the current file the path expression is ignored for display and a
            // fixed label is shown in its place.
            seqFilePathText = seqCallStepInfo.SeqFilePathExpression;                                  
            if (seqCallStepInfo.UseCurrentFile)
            {
                seqFilePathText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "CURRENT_SEQUENCE_FILE");
            }

            // The list is rebuilt rather than appended to, so repeated updates never stack
            // duplicate tool tip rows.
            mToolTipValues = new List<TSToolTip.LabelValuePair>();
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME_EXPRESSION"), seqCallStepInfo.SequenceNameExpression));
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_EXPRESSION"), seqFilePathText));

            // Only new-execution calls recolor the node; new-thread and current-thread calls add
            // nothing beyond the common rows, and other options fall through without extra rows.
            switch (seqCallStepInfo.ThreadOption)
            {
                case SeqCallMultithreadOptions.SeqCall_MT_NewExecution:
                    // Add more information to the graph node and tool tip.
                    base.Brush = System.Drawing.Brushes.CornflowerBlue;
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "PROCESS_MODEL_PATH"), seqCallStepInfo.ProcessModelPath));
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "ENTRY_POINT"), seqCallStepInfo.EntryPointName));
                    break;
                case SeqCallMultithreadOptions.SeqCall_RemoteCallByReference:
                    // Add more information to the tool tip.
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "REMOTE_HOST"), seqCallStepInfo.RemoteHost));
                    break;
            }

            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "USE_CURRENT_FILE_TOOLTIP"), useCurrFileText));
            //--------------------------------------------------------------------------------------------------------					  

            // Store this information so that if the user double clicks on this node we know what to populate
            // the SelectSequenceToUse dialog with.
            SequenceFilePathExp = seqCallStepInfo.SeqFilePathExpression;
            SequenceExp = seqCallStepInfo.SequenceNameExpression;
        }

        /// <summary>
        /// The double click event. If the SequenceExp and SequenceFilePathExp haven't been evaluated then the SelectSequenceToUse dialog is invoked,
        /// so that if the user so choose he can manually set a Call By Reference for this expression.
        /// </summary>
        /// <param name="evt">Event args</param>
        /// <param name="view">The view of the Sequence Call Graph containing the node</param>
        /// <returns>true if handled</returns>
        public override bool OnDoubleClick(GoInputEventArgs evt, GoView view)
        {
            // Once evaluated, the node behaves like any other called-sequence node; before that, a
            // double click opens the sequence picker instead.
            if (mExpressionEvaluated)
            {
                return base.OnDoubleClick(evt, view);
            }
            else
            {
                SelectSequenceToUse();
                // The picker is opened in every unevaluated case and the click is reported as
                // handled even if the user cancels.
                return true;
            }
        }

        /// <summary>
        /// Calls the common dialog which allows the user to select a file and a sequence within that file.
        /// This is how a user can change which sequence that represents this node.
        /// </summary>
        internal void SelectSequenceToUse()
        {
            using (SelectSequenceCallDlg dlg = new SelectSequenceCallDlg())
            {
                SequenceFile seqFile = null;
                // Document is cast with as, so a node outside a call graph document makes sDoc
                // null and the next line throws.
                SeqCallGraphGoDocument sDoc = Document as SeqCallGraphGoDocument;
                SeqCallGraphUpdater updater = sDoc.SeqCallGraphUpdater;

                // If the root node is unsaved then take the file ref from its open form
                SequenceFileDocument openFile = null;
                // An empty path marks an unsaved root file, which can only be found by its file id
                // among open forms.
                if (updater.RootNode.SequenceFilePath != "")
                {
                    openFile = MainForm.GetMainForm().FindSequenceFileForm(updater.RootNode.SequenceFilePath);
                }
                else
                {
                    openFile = MainForm.GetMainForm().FindSequenceFileForm(updater.RootNode.SequenceInfo.SequenceFileInfo.SeqFileId);
                }

                // A form that is already open is preferred so the dialog sees that form's
                // in-memory file rather than a fresh reference loaded from disk.
                if (openFile == null)
                {
                    seqFile = SeqCallGraphUpdater.GetSequenceFileRef(updater.RootNode.SequenceFilePath);
                }
                else
                {
                    seqFile = openFile.SequenceFile;
                }

                // Initialize the dialog.
                dlg.UseCurrentFile = mUseCurrentFile;
                // The dialog is primed with the root sequence as context and this node's
                // expressions as the starting selection.
                dlg.Initialize(MainForm.GetTSEngine(), seqFile, updater.RootNode.SequenceName,    // Root Sequence Info
                    mSequenceFilePathExp, mSequenceExp);    // The expression for this step

                // The OK returned from ShowDialog means that we have returned from the included edit window 
                // of the OK'ed sequence call.
                dlg.ShowDialog(updater.CurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument);
                // Nothing in the graph changes unless the user confirmed the dialog.
                if (dlg.OK)
                {
                    Sequence sequence = dlg.GetSequence();
                    SequenceFile sequenceFile = sequence.SequenceFile;

                    // From the ByExp_NormalNode we still need to retrieve the node which called it
                    // On a by expression node, there should only be one source.
                    foreach (IGoNode fromNode in Sources)
                    {
                        NormalNode normalFromNode = (NormalNode)fromNode;
                        updater.ReplaceNode(sequenceFile, sequence, this, normalFromNode);
                    }
                }

                // Released whether or not the user confirmed, after any ReplaceNode calls that
                // used the returned sequence.
                dlg.ReleaseSequenceFile();
            }
        }        
    }

    //------------------------------------------------------------------------------------------------------------
    //
    //  The following nodes are variations on the BaseSequenceCall node. Initialization and brush and icon colors
    //  are selected for each type of node.
    //
    //-------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// NewThreadNode is a type of unexpanded node for which their sequences have been called on a new Thread.
    /// </summary>
    [System.Serializable]
    public class NewThreadNode : NormalNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewThreadNode()
        {

        }
    }

    /// <summary>
    /// NewExecutionNode is a type of unexpaned node for which their sequences have been called on a new Execution.
    /// </summary>
    [System.Serializable]
    public class NewExecutionNode : NormalNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewExecutionNode()
        {

        }

        /// <summary>
        /// Sets new execution specific defaults.
        /// Sets the text of the node and the appropriate icon that represent this node.
        /// </summary>
        /// <param name="sequenceInfo">The called sequence info</param>
        public override void UpdateNode(TSSequenceInfo sequenceInfo)
        {
            // Update the node
            base.UpdateNode(sequenceInfo);

            // New execution get CornflowerBlue to signify they are in a separate execution.
            this.Brush = System.Drawing.Brushes.CornflowerBlue;
        }
    }

    /// <summary>
    /// RemoteCallNode is a type of unexpanded node for which their sequences are called remotely.
    /// </summary>
    [System.Serializable]
    public class RemoteCallNode : NormalNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RemoteCallNode()
        {

        }
    }

    /// <summary>
    /// FileNotFoundNode is a type of "Not Handled" BaseSequenceCall node which represents a step whose file is not found.
    /// </summary>
    [System.Serializable]
    public class FileNotFoundNode : NormalNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileNotFoundNode()
        {

        }

        /// <summary>
        /// UpdateNode tailors the File Not Found Node display based on the options of the Step that uses this node.
        /// </summary>
        /// <param name="sequenceInfo">The called sequence info</param>
        /// <param name="seqCallStepInfo">Contains step info including whether or not the step is by reference,
        /// is remote, etc.</param>
        public void UpdateNode(TSSequenceInfo sequenceInfo, SeqCallStepInfo seqCallStepInfo)
        {
            // Like the by-expression node, the display text comes from the sequence info when one
            // is given, and the color, icon and tool tip are applied either way.
            string text;

            if (sequenceInfo != null)
            {
                // Calling UpdateNode will update the text and icon for the node.
                base.UpdateNode(sequenceInfo);
            }
            else
            {
                Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "FILE_NOT_FOUND");
            }

            // Coral sets file-not-found nodes apart from sequence-not-found nodes, which use
            // Firebrick.
            base.Brush = System.Drawing.Brushes.Coral;

            // Update the icon of this node
            int index = TSImages.ImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_file_not_found.ico");
            this.Image = TSImages.ImageList.Images[index];

            // Tool tip data. Remember that NormalNode's GenerateToolTipText is invoked when the tool tip is displayed,
            // therefore the more necessary tool tip data needs to be in place in case the updating hasn't occurred yet.
            //
            // !!! If you change the tool tip here, then you mostly (not completely) need to change NormalNode's tool tip !!!

            mToolTipValues = new List<TSToolTip.LabelValuePair>();
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "FILE_NOT_FOUND"), ""));
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "FILE_NOT_FOUND_SEPARATOR"), ""));

            // Direct calls list the literal sequence name and path; by-expression calls list the
            // expressions, since no literal value exists for them.
            if (!seqCallStepInfo.CallByExpression)
            {
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME"), seqCallStepInfo.SequenceName));
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE"), seqCallStepInfo.SeqFilePath));
            }
            else
            {
                string seqFilePathText;
                seqFilePathText = seqCallStepInfo.SeqFilePathExpression;
                if (seqCallStepInfo.UseCurrentFile)
                {
                    seqFilePathText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "CURRENT_SEQUENCE_FILE");
                }

                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME_EXPRESSION"), seqCallStepInfo.SequenceNameExpression));
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_EXPRESSION"), seqFilePathText));
            }

            switch (seqCallStepInfo.ThreadOption)
            {
                case SeqCallMultithreadOptions.SeqCall_MT_NewExecution:
                    // Add more information to the graph node and tool tip.
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "PROCESS_MODEL_PATH"), seqCallStepInfo.ProcessModelPath));
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "ENTRY_POINT"), seqCallStepInfo.EntryPointName));
                    break;
                case SeqCallMultithreadOptions.SeqCall_RemoteCallByReference:
                    // Add more information to the tool tip.
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "REMOTE_HOST"), seqCallStepInfo.RemoteHost));
                    break;
            }

            text = seqCallStepInfo.UseCurrentFile ? MainForm.RString("COMMON_DIALOG", "YES") : MainForm.RString("COMMON_DIALOG", "NO");
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "USE_CURRENT_FILE_TOOLTIP"), text));
            //--------------------------------------------------------------------------------------------------------						 
        }
    }

    /// <summary>
    /// SequenceNotFoundNode is a type of "Not Handled" BaseSequenceCall node which represents a step whose sequence is not found.
    /// </summary>
    [System.Serializable]
    public class SequenceNotFoundNode : NormalNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SequenceNotFoundNode()
        {

        }

        /// <summary>
        /// UpdateNode tailors the Sequence Not Found Node display based on the options of the Step that uses this node.
        /// </summary>
        /// <param name="sequenceInfo">The called sequence info</param>
        /// <param name="seqCallStepInfo">Contains step info including whether or not the step is by reference,
        /// is remote, etc.</param>
        public void UpdateNode(TSSequenceInfo sequenceInfo, SeqCallStepInfo seqCallStepInfo)
        {
            // Same layout as the file-not-found node, except that a direct call with an empty path
            // falls back to the display file name.
            string text;

            if (sequenceInfo != null)
            {
                // Calling UpdateNode will update the text and icon for the node.
                base.UpdateNode(sequenceInfo);
            }
            else
            {
                Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NOT_FOUND");
            }

            base.Brush = System.Drawing.Brushes.Firebrick;

            // Update the icon of this node
            int index = TSImages.ImageList.Images.IndexOfKey("NI_SequenceEditor\\Workspace\\ni_file_not_found.ico");
            this.Image = TSImages.ImageList.Images[index];

            // Tool tip data. Remember that NormalNode's GenerateToolTipText is invoked when the tool tip is displayed,
            // therefore the more necessary tool tip data needs to be in place in case the updating hasn't occurred yet.
            //
            // !!! If you change the tool tip here, then you mostly (not completely) need to change NormalNode's tool tip !!!

            mToolTipValues = new List<TSToolTip.LabelValuePair>();
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NOT_FOUND"), ""));
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "FILE_NOT_FOUND_SEPARATOR"), ""));

            if (!seqCallStepInfo.CallByExpression)
            {
                string sequenceFilePath = seqCallStepInfo.SeqFilePath;
                // An empty path, as for a file that was never saved, falls back to the display
                // name so the tool tip row is not blank.
                if (sequenceFilePath == "")
                {
                    sequenceFilePath = seqCallStepInfo.DisplayFileName;
                }

                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME"), seqCallStepInfo.SequenceName));
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE"), sequenceFilePath));
            }
            else
            {
                string seqFilePathText;
                seqFilePathText = seqCallStepInfo.SeqFilePathExpression;
                if (seqCallStepInfo.UseCurrentFile)
                {
                    seqFilePathText = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "CURRENT_SEQUENCE_FILE");
                }

                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_NAME_EXPRESSION"), seqCallStepInfo.SequenceNameExpression));
                mToolTipValues.Add(new TSToolTip.LabelValuePair(
                    MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQUENCE_FILE_EXPRESSION"), seqFilePathText));
            }

            switch (seqCallStepInfo.ThreadOption)
            {
                case SeqCallMultithreadOptions.SeqCall_MT_NewExecution:
                    // Add more information to the graph node and tool tip.
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "PROCESS_MODEL_PATH"), seqCallStepInfo.ProcessModelPath));
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "ENTRY_POINT"), seqCallStepInfo.EntryPointName));
                    break;
                case SeqCallMultithreadOptions.SeqCall_RemoteCallByReference:
                    // Add more information to the tool tip.
                    mToolTipValues.Add(new TSToolTip.LabelValuePair(
                        MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "REMOTE_HOST"), seqCallStepInfo.RemoteHost));
                    break;
            }
            text = seqCallStepInfo.UseCurrentFile ? MainForm.RString("COMMON_DIALOG", "YES") : MainForm.RString("COMMON_DIALOG", "NO");
            mToolTipValues.Add(new TSToolTip.LabelValuePair(
                MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "USE_CURRENT_FILE_TOOLTIP"), text));
            //--------------------------------------------------------------------------------------------------------					    
        }
    }
}
