/*
 * Gathers TestStand data for drawing a sequence call graph. SeqCallStepInfo copies one sequence
 * call step's module settings into plain fields. For new-execution calls from non-model files, it
 * also evaluates the call's "sequence" parameter through an edit context cached on the
 * TSSequenceInfo passed in. TSSequenceFileInfo describes one sequence file and owns a dictionary
 * of TSSequenceInfo entries, and each TSSequenceInfo adds itself to it on construction.
 * SequenceInfoKey and SequenceFileInfoKey act both as dictionary keys and as their own comparers;
 * the remaining classes bundle display options, shorten paths and hold a selection path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections;
using Infragistics.Win;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.TSUtils;
using DevExpress.XtraTreeList.Nodes;

namespace SeqEdit.SequenceCallGraph
{
    // Container for storing necessary info from SequenceCallModule for building SequenceCallGraph.
    public class SeqCallStepInfo
    {
        #region Private members
            /// <summary>
            /// COM error codes that GetClientSequenceParameter tolerates when an expression cannot
            /// be evaluated; any other code asserts and is rethrown.
            /// </summary>
            private const int InvalidTemplateError = -17306;
            private const int BadIndexError = -17347;
            private const int ValueOnRightError = -17322;

            /// <summary>
            /// The expression fields are filled when the call is specified by expression or is a
            /// new-execution call through a model; plain calls leave them empty.
            /// </summary>
            private string mSeqFilePathExpression = "", mSequenceNameExpression = "";
            private string mDisplayFileName = "";
            private string mSeqFilePath = "";
            private string mSeqFileAbsolutePath = "";
            /// <summary>
            /// -1 means no file ID is known; the constructor sets it only for calls that use the
            /// current file.
            /// </summary>
            private int mSeqFileId = -1;
            private string mSequenceName = "";
            private string mExecutionModelPath = "";
            private string mProcessModelPath = "";
            private string mEntryPointName = "";
            private string mStepDescription = "";
            private string mStepName = "";
            private string mUniqueId = "";
            private string mRemoteHost = "";
            private bool mUseCurrentFile = false;
            private SeqCallMultithreadOptions mThreadOption;
            private SeqCallNewExecModelOptions mNewExecModelOption;
            private bool mCallByExpression = false;
        #endregion

        #region Public members
            public bool UseCurrentFile
            {
                get { return mUseCurrentFile; }
            }

            public string SeqFilePathExpression
            {
                get { return mSeqFilePathExpression; }
            }

            public string SequenceNameExpression
            {
                get { return mSequenceNameExpression; }
            }

            public string DisplayFileName
            {
                get { return mDisplayFileName; }
            }

            public string SeqFilePath
            {
                get { return mSeqFilePath; }
                set { mSeqFilePath = value; }
            }

            public string SeqFileAbsolutePath
            {
                get { return mSeqFileAbsolutePath; }
                set { mSeqFileAbsolutePath = value; }
            }

			public int SequenceFileId
			{
				get { return mSeqFileId; }
				set { mSeqFileId = value; }
			}

            public string SequenceName
            {
                get { return mSequenceName; }
                set { mSequenceName = value; }
            }

            public string ExecutionModelPath
            {
                get { return mExecutionModelPath; }
            }

            public SeqCallMultithreadOptions ThreadOption
            {
                get { return mThreadOption; }
            }

            public SeqCallNewExecModelOptions NewExecModelOption
            {
                get { return mNewExecModelOption; }
            }

            public string ProcessModelPath
            {
                get { return mProcessModelPath; }
            }

            public string EntryPointName
            {
                get { return mEntryPointName; }
            }

            public bool CallByExpression
            {
                get { return mCallByExpression; }
            }

            public string StepDescription
            {
                get { return mStepDescription; }
            }

            public string StepName
            {
                get { return mStepName; }
            }

            public string UniqueId
            {
                get { return mUniqueId; }
            }

            public string RemoteHost
            {
                get { return mRemoteHost; }
            }

            /// <summary>
            /// Derives the graph node kind from the threading option. For example, SeqCallNone with
            /// CallByExpression set gives ByExp_Normal, while any option not listed falls back to
            /// Normal.
            /// </summary>
            public NodeTypes NodeType
            {
                get
                {
                    NodeTypes nodeType;
                    switch (ThreadOption)
                    {
                        case SeqCallMultithreadOptions.SeqCallNewExecution:
                            nodeType = NodeTypes.NewExecution;
                            break;

                        case SeqCallMultithreadOptions.SeqCallNewThread:
                            nodeType = NodeTypes.NewThread;
                            break;

                        case SeqCallMultithreadOptions.SeqCallRemote:
                            nodeType = NodeTypes.RemoteExecution;
                            break;

                        case SeqCallMultithreadOptions.SeqCallNone:
                            if (CallByExpression)
                                nodeType = NodeTypes.ByExp_Normal;
                            else
                                nodeType = NodeTypes.Normal;
                            break;

                        default:
                            nodeType = NodeTypes.Normal;
                            break;
                    }
                    return nodeType;
                }
            }
        #endregion

        /// <summary>
        /// Expects step.Module to be a SequenceCallModule, since its settings are read right after
        /// the cast. The fields set here are later rearranged for the current-file and
        /// new-execution cases below.
        /// </summary>
        public SeqCallStepInfo(NationalInstruments.TestStand.Interop.API.SequenceFile sequenceFile,
                                NationalInstruments.TestStand.Interop.API.Step step,
                                TSSequenceInfo sequenceInfo)
        {
            SequenceCallModule seqCallMod = step.Module as SequenceCallModule;
            mCallByExpression = seqCallMod.SpecifyByExpression;
            mThreadOption = seqCallMod.MultithreadingAndRemoteExecOption;            
            mNewExecModelOption = seqCallMod.NewExecutionModelOption;
            mStepDescription = step.GetStepSettingsString(1, null);
            mUseCurrentFile = seqCallMod.UseCurrentFile;
            mStepName = step.Name;
            mUniqueId = step.UniqueStepId;

            // By-expression calls hold unevaluated expressions in the module, so these go to the
            // expression fields and SequenceName and SeqFilePath stay empty.
            if (mCallByExpression == true)
            {
                mSequenceNameExpression = seqCallMod.SequenceName;
                mSeqFilePathExpression = seqCallMod.SequenceFilePath;
            }
            else
            {
                SequenceName = seqCallMod.SequenceName;
                SeqFilePath = seqCallMod.SequenceFilePath;
            }

            if (mThreadOption == SeqCallMultithreadOptions.SeqCallRemote)
                mRemoteHost = seqCallMod.RemoteHost;

            // For current-file calls, the ID, path, absolute path and display name all come from
            // the calling sequenceFile, overriding any path copied above.
            if (mUseCurrentFile == true)
            {
                mSeqFileId = sequenceFile.Id;
                mSeqFilePath = mSeqFileAbsolutePath = sequenceFile.Path;
                mDisplayFileName = sequenceFile.AsPropertyObjectFile().DisplayName;                
            }

            // For a new-execution call from a file that is not a process model, the module's
            // sequence name is kept as EntryPointName. SequenceName is then replaced by the value
            // of the call's "sequence" parameter.
            if (mThreadOption == SeqCallMultithreadOptions.SeqCallNewExecution &&
                sequenceFile.SequenceFileType != NationalInstruments.TestStand.Interop.API.SequenceFileTypes.Model )
            { 
                // Set the Process model and Client sequence strings.                
                if (sequenceInfo.SequenceContext == null)
                {
                    object actualTargetType;
                    NationalInstruments.TestStand.Interop.API.PropertyObject po = step.AsPropertyObject();
                    sequenceInfo.SequenceContext = MainForm.GetTSEngine().NewEditContext(po, null, out actualTargetType);
                    
                    sequenceInfo.SequenceContext.ProcessModelClient = sequenceFile;
                }

                // Only these two options set ProcessModelPath and EntryPointName. Any other option
                // leaves both empty and keeps the names set earlier.
                switch (mNewExecModelOption)
                {
                    case SeqCallNewExecModelOptions.SelectExecToBeExecuted:
                        bool isCurrentFile;
                        // The model path is resolved from the calling file's own model setting,
                        // whereas UseDifferentSeqFile takes it from the module.
                        mProcessModelPath = sequenceFile.GetModelAbsolutePath(out isCurrentFile);

                        SequenceName = GetClientSequenceParameter(seqCallMod, sequenceInfo.SequenceContext);
                        mSequenceNameExpression = SequenceName;
                        mEntryPointName = seqCallMod.SequenceName;
                    break;
                    
                    case SeqCallNewExecModelOptions.UseDifferentSeqFile:
                        mProcessModelPath = seqCallMod.NewExecutionModelPath;
                        SequenceName = GetClientSequenceParameter(seqCallMod, sequenceInfo.SequenceContext);
						mSequenceNameExpression = SequenceName;
                        mEntryPointName = seqCallMod.SequenceName; 
                    break;
                } 
            }
        }

        #region Private methods
            // Get the "sequence" sequence call parameter value.
            private static string GetClientSequenceParameter ( SequenceCallModule seqCallModule,
                                                               NationalInstruments.TestStand.Interop.API.SequenceContext sequenceContext)
            {
                // Returns "" when there is no parameter named "sequence" (case-insensitive) or its
                // expression is empty. A parameter left at its default gives "MainSequence".
                string clientSequenceParameter = "";
                if (seqCallModule.Parameters.Count > 0)
                {
                    foreach (SequenceCallParameter call in seqCallModule.Parameters)
                    {
                        if (call.Name.Equals("sequence", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!call.UseDefaultValue)
                            {
                                string sequenceExpression = call.ValueExpr;
                                if(sequenceExpression == "")
                                {
                                    break;
                                }
                                // Only calls not specified by expression try to evaluate the
                                // value. By-expression calls skip straight to returning the raw
                                // expression text.
                                if (!seqCallModule.SpecifyByExpression)
                                {
                                    clientSequenceParameter = sequenceExpression;
                                    try
                                    {
                                        // If evaluation yields a non-array string, that string
                                        // replaces the raw expression. For example, an expression
                                        // holding "Setup" returns Setup; any other result type
                                        // keeps the expression text.
                                        NationalInstruments.TestStand.Interop.API.PropertyObject propObj = sequenceContext.AsPropertyObject().EvaluateEx(sequenceExpression, 0);
                                        if (propObj != null)
                                        {
                                            bool isArray;
                                            bool isObject;
                                            string overloadedTypeName;
                                            NationalInstruments.TestStand.Interop.API.PropertyValueTypes valueType = propObj.GetType("", 0, out isObject, out isArray, out overloadedTypeName);
                                            if (!isArray && valueType == NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_String)
                                            {
                                                clientSequenceParameter = propObj.GetValString("", 0);
                                            }
                                        }
                                        // Leaves the loop after any successful evaluation, so the
                                        // fallback below is reached only for by-expression calls
                                        // or after a tolerated COM error.
                                        break;
                                    }
                                    catch (System.Runtime.InteropServices.COMException x)
                                    {
                                        // Expected to get invalid template, bad index or value on right errors if can't evaluate.
                                        if (x.ErrorCode != InvalidTemplateError &&
                                            x.ErrorCode != BadIndexError &&
                                            x.ErrorCode != ValueOnRightError)
                                        {
                                            Trace.Assert(false, "Bad data passed into SeqCallGraphSupport.GetClientSequenceParameter", x.Message);
                                            throw;
                                        }
                                        
                                    }
                                }               
                                
                                // Fallback: returns the raw expression text unchanged.
                                if(sequenceExpression != "")
                                {
                                    clientSequenceParameter = sequenceExpression;
                                    break;
                                }
                            }
                            else
                            {
                                clientSequenceParameter = "MainSequence";
                                break;
                            }
                        }
                    }
                }
                return clientSequenceParameter;
            }
        #endregion
    }

    // Container class to store Sequence (MainSequence, Setup, FolderIn, etc.)
    // details info in parent TSSequenceFileInfo class.
    public class TSSequenceInfo
    {
        /// <summary>
        /// Graph node built for this sequence; assigned after construction through the NormalNode
        /// property.
        /// </summary>
        private NormalNode mNode;
        private NodeTypes mNodeType;
        private TSSequenceFileInfo mSequenceFileInfo;
        private string mSequenceName;
        private NationalInstruments.TestStand.Interop.API.SequenceTypes mEffectiveType;
        private bool mShowOverridenInfo = false;
        private bool mOverridenCallback = false;
        /// <summary>
        /// Created lazily by SeqCallStepInfo for evaluating new-execution parameters and shared by
        /// every step processed with this instance.
        /// </summary>
        private NationalInstruments.TestStand.Interop.API.SequenceContext mSequenceContext;

        public NormalNode NormalNode
        {
            get { return mNode; }
            set { mNode = value; }
        }

        public NodeTypes NodeType
        {
            get { return mNodeType; }
            set { mNodeType = value; }
        }

        public TSSequenceFileInfo SequenceFileInfo
        {
            get { return mSequenceFileInfo; }
            set { mSequenceFileInfo = value; }
        }

        public string SequenceName
        {
            get { return mSequenceName; }
            set { mSequenceName = value; }
        }

        public NationalInstruments.TestStand.Interop.API.SequenceTypes EffectiveType
        {
            get { return mEffectiveType; }
        }

        public bool ShowOverridenInfo
        {
            get { return mShowOverridenInfo; }
        }

        public bool OverridenCallback
        {
            get { return mOverridenCallback; }
        }

		public NationalInstruments.TestStand.Interop.API.SequenceContext SequenceContext
		{
			get { return mSequenceContext; }
			set { mSequenceContext = value; }
		}

        /// <summary>
        /// Registers itself in the parent file's SequenceInfoTable under its name and node type,
        /// unless the name is empty or an equal key already exists. The first entry registered
        /// wins. Because of SequenceInfoKey's equality, entries of different node types can still
        /// collide.
        /// </summary>
        public TSSequenceInfo( TSSequenceFileInfo sequenceFileInfo, NationalInstruments.TestStand.Interop.API.Sequence sequence,
                               bool showOverridenInfo, bool overridenCallback, NodeTypes nodeType)
        {
            mSequenceFileInfo = sequenceFileInfo;
            mEffectiveType = sequence.GetEffectiveType();
            mSequenceName = sequence.Name;
            mShowOverridenInfo = showOverridenInfo;
            mOverridenCallback = overridenCallback;
            mNodeType = nodeType;
            if(mSequenceName != "")
            {
                SequenceInfoKey key = new SequenceInfoKey(mSequenceName, mNodeType);
                if (!mSequenceFileInfo.SequenceInfoTable.ContainsKey(key))
                    mSequenceFileInfo.SequenceInfoTable.Add(key, this);
            }
            
        }
    }
    
    /// <summary>
    /// Key for TSSequenceFileInfo.SequenceInfoTable; a parameterless instance is also passed to the
    /// dictionary as its comparer.
    /// </summary>
    public class SequenceInfoKey : IEqualityComparer<SequenceInfoKey>
    {
        private string mSequenceName = "";
        private NodeTypes mNodeType;

        #region Public members
            public string SequenceName
            {
                get { return mSequenceName; }
            }

            public NodeTypes NodeType
            {
                get { return mNodeType; }
            }

        #endregion

        /// <summary>
        /// Used only to create a comparer instance, whose own empty name and default node type are
        /// never consulted by the comparer methods.
        /// </summary>
        public SequenceInfoKey()
        {}

        public SequenceInfoKey(string sequenceName, NodeTypes nodeType)
        {
            mSequenceName = sequenceName;
            mNodeType = nodeType;
        }

        #region Object overloads

            public override bool Equals(Object obj)
            {
                // If parameter is null or cannot be cast to SequenceInfoKey return false.
                SequenceInfoKey key = obj as SequenceInfoKey;
                if ((object)key == null)
                    return false;

                // If NodeType is not a match then seq names are different.                    
                if (mNodeType != key.mNodeType)
                {
                    // Differing node types make keys unequal only when one of them is
                    // NewExecution. For example, ("Main", Normal) equals ("main", NewThread), but
                    // not ("Main", NewExecution).
                    if (this.NodeType == NodeTypes.NewExecution || key.NodeType == NodeTypes.NewExecution)
                    {
                        return false;

                    }
                }
                return (mSequenceName.Equals(key.mSequenceName, StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Depends only on the name length, which keeps equal keys consistent because
            /// case-insensitive ordinal matches have equal lengths. For "Main": 6^2 + 9^5 = 36 +
            /// 59049 = 59085.
            /// </summary>
            public override int GetHashCode()
            {
                int hashcode = (int) (Math.Pow(mSequenceName.Length + 2, 2) + Math.Pow(mSequenceName.Length + 5, 5));
                return hashcode;
            }
        #endregion

        public static bool operator ==( SequenceInfoKey a, SequenceInfoKey b )
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object) a == null) || ((object) b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=( SequenceInfoKey a, SequenceInfoKey b )
        {
            return !(a == b);
        }

        #region IEqualityComparer<SequenceInfoKey> Members

        bool IEqualityComparer<SequenceInfoKey>.Equals(SequenceInfoKey x, SequenceInfoKey y)
        {
            return x.Equals(y);
        }

        int IEqualityComparer<SequenceInfoKey>.GetHashCode(SequenceInfoKey obj)
        {
            return obj.GetHashCode();
        }

        #endregion

    }


    //Container class to store Sequence Files (SequenceFile.seq, ProcessModel.seq etc.) 
    //details info in main SequenceCallGraph hashtable.
    public class TSSequenceFileInfo
    {
        private Brush mBackgroundBrush;
        /// <summary>
        /// Built with a SequenceInfoKey comparer, so lookups follow its case-insensitive,
        /// node-type-aware equality.
        /// </summary>
        private Dictionary<SequenceInfoKey, TSSequenceInfo> mSequenceInfoTable;
        private int mSeqFileId = -1;
        private string mSeqFileAbsolutePath;
        private string mClientSequenceFilePath;
        private int mClientSequenceFileId;
        private string mDisplayName;
        private bool mIsProcessModel;

        #region Public members
            public Brush BackgroundBrush
            {
                get { return mBackgroundBrush; }
            }

            public Dictionary<SequenceInfoKey, TSSequenceInfo> SequenceInfoTable
            {
                get { return mSequenceInfoTable; }
            }

            public int SeqFileId
            {
                get { return mSeqFileId; }
            }

            public string SeqFileAbsolutePath
            {
                get { return mSeqFileAbsolutePath; }
            }

            public string ClientSequenceFilePath
            {
                get { return mClientSequenceFilePath; }
            }

            public int ClientSequenceFileId
            {
                get { return mClientSequenceFileId; }
            }

            public string DisplayName
            {
                get { return mDisplayName; }
            }

            public bool IsProcessModel
            {
                get { return mIsProcessModel; }
            }
        #endregion
        
        /// <summary>
        /// True when every entry is a NewExecution node; an empty table also yields true.
        /// </summary>
        public bool AllSequencesRunInANewExecution
        {
            get
            {
                foreach (TSSequenceInfo info in mSequenceInfoTable.Values)
                {
                    if (info.NodeType != NodeTypes.NewExecution)
                        return false;
                }

                return true;
            }
        }

        public TSSequenceFileInfo(Brush backgroundBrush,
                                    NationalInstruments.TestStand.Interop.API.SequenceFile sequenceFile,  
                                    NationalInstruments.TestStand.Interop.API.SequenceFile clientSequenceFile)
        {
            mSequenceInfoTable = new Dictionary<SequenceInfoKey, TSSequenceInfo>(new SequenceInfoKey());
            mBackgroundBrush = backgroundBrush;
            mSeqFileId = sequenceFile.Id;
            mSeqFileAbsolutePath = sequenceFile.Path;
            mDisplayName = sequenceFile.AsPropertyObjectFile().DisplayName;
            mIsProcessModel = (sequenceFile.SequenceFileType == NationalInstruments.TestStand.Interop.API.SequenceFileTypes.Model);

            // Client file data is read only for process models. Other files leave
            // ClientSequenceFilePath null and ClientSequenceFileId 0, and clientSequenceFile is
            // not used for them.
            if (mIsProcessModel)
            {
                mClientSequenceFilePath = clientSequenceFile.Path;
                mClientSequenceFileId = clientSequenceFile.Id;
            }
        }
    }

	/// <summary>Container class for storing key information needed for display Sequence Call Graph. </summary>
	public class SeqCallGraphDisplayInfo
	{
		private SequenceFileDocument mRootSequenceFileDocument;
		private SequenceFileInfoKey mClientSeqFileInfo;
		private SequenceCallDisplayType mSeqCallDisplayType;
		private SequenceFileInfoKey mProcessModelFile;
		private int mEntryPointSequenceIndex;
		private string mSequenceFilePath;
		private int mSequenceFileId;
		private string mDisplayName;
		private List<string> mSelectedSequenceNames;

		/// <summary>Optional primary sequence file whose sequences will likely be in the graph result of this display. </summary>
		public SequenceFileDocument RootSequenceFileDocument
		{
			get { return mRootSequenceFileDocument; }
			set { mRootSequenceFileDocument = value; }
		}

		/// <summary>Optional client sequence file to process if root sequence file is a process model. </summary>
		public SequenceFileInfoKey ClientSeqFileInfo
		{
			get { return mClientSeqFileInfo; }
		}

		/// <summary>Enum denoting which sequences to show. </summary>
		public SequenceCallDisplayType SeqCallDisplayType
		{
			get { return mSeqCallDisplayType; }
		}

		/// <summary>Process model intended for client sequence file. </summary>
		public SequenceFileInfoKey ProcessModelFile
		{
			get { return mProcessModelFile; }
		}

		/// <summary>Index of the sequence that should act like the entry point. </summary>
		public int EntryPointSequenceIndex
		{
			get { return mEntryPointSequenceIndex; }
		}

		/// <summary>Absolute path of the sequence file referenced by this instance. </summary>
		public string SequenceFilePath
		{
			get { return mSequenceFilePath; }
		}

		/// <summary>Unique ID of the sequence file referenced by this instance.  May be -1 if not available. </summary>
		public int SequenceFileId
		{
			get { return mSequenceFileId; }
		}

		/// <summary>Display name of the sequence file referenced by this instance. </summary>
		public string DisplayName
		{
			get { return mDisplayName; }
		}

		/// <summary>Optional list of only the sequences we should display in graph. </summary>
		public List<string> SelectedSequenceNames
		{
			get { return mSelectedSequenceNames; }
		}

		private bool mIncreaseNodeSpace;
		public bool IncreaseNodeSpace
		{
			get { return mIncreaseNodeSpace; }
			set { mIncreaseNodeSpace = value; }
		}

		/// <summary>
		/// The process model key is set only when a root document is given and its model sequence
		/// file is found; otherwise ProcessModelFile stays null. The file path, ID and display name
		/// are copied from the root document's sequence file.
		/// </summary>
		public SeqCallGraphDisplayInfo( SequenceFileDocument rootSequenceFileDocument,
										SequenceCallDisplayType seqCallDisplayType,
										int entryPointSequenceIndex,
										List<string> selectedSequenceNames,
										SequenceFileInfoKey clientSeqFileInfoKey )
		{
			// Starts false; only the IncreaseNodeSpace setter changes it afterwards.
			mIncreaseNodeSpace = false;
			if ( rootSequenceFileDocument != null )
			{
				mRootSequenceFileDocument = rootSequenceFileDocument;
				string modelAbsolutePath;
				NationalInstruments.TestStand.Interop.API.SequenceFile modelSeqFile = rootSequenceFileDocument.SequenceFile.GetModelSequenceFile( out modelAbsolutePath );
				if ( modelSeqFile != null )
				{
					mProcessModelFile = new SequenceFileInfoKey( modelSeqFile.Id, modelSeqFile.Path );
				}
			}

			mClientSeqFileInfo = clientSeqFileInfoKey;
			mSeqCallDisplayType = seqCallDisplayType;
			mEntryPointSequenceIndex = entryPointSequenceIndex;
			mSequenceFilePath = rootSequenceFileDocument.SequenceFile.Path;
			mSequenceFileId = rootSequenceFileDocument.SequenceFile.Id;
			mDisplayName = rootSequenceFileDocument.SequenceFile.AsPropertyObjectFile().DisplayName;
			mSelectedSequenceNames = selectedSequenceNames;
		}
	}

    public sealed class Utility
    {
        private Utility()
        {
        }

        /// <summary>
        /// Paths already within the limit are returned as-is. Longer ones are passed to the Win32
        /// compaction wrapper with a buffer sized to the original path. For example, a 40-character
        /// path with a limit of 30 is compacted, while the same path with a limit of 50 comes back
        /// unchanged.
        /// </summary>
        public static string CompactPath(string path, int newNumOfCharacters)
        {

            if (newNumOfCharacters < path.Length)
            {
                StringBuilder sb = new StringBuilder(path.Length);
                Win32Interop.WindowsFunction.PathCompactPathEx(sb, path, newNumOfCharacters, 0);
                return sb.ToString();
            }
            return path;
        }
    }

    public class SelectionItem
    {
        private string mItemName;
        private int mIndex;
        private bool mIsLink;

        public string ItemName
        {
             get { return mItemName; }
        }

        public int Index
        {
            get { return mIndex; }
        }

        public bool IsLink
        {
            get { return mIsLink; }
        }

        // <param tag="itemName">Item Name</param>
        public SelectionItem(int index, bool isLink, string itemName)
        {
            mIndex = index;
            mIsLink = isLink;
            mItemName = itemName;
        }
    }

    public class SelectionState 
    {
        /// <summary>
        /// Ordered list of selection steps, created empty by the constructor.
        /// </summary>
        private List<SelectionItem> mPathToSelection;

        public List<SelectionItem> PathToSelection
        {
            get { return mPathToSelection; }
        }

        public SelectionState()
        {
            mPathToSelection = new List<SelectionItem>(); 
        }
    }

    /// <summary>
    /// Identifies a sequence file by ID or path; a parameterless instance can also serve as a
    /// dictionary comparer.
    /// </summary>
    public class SequenceFileInfoKey : IEqualityComparer<SequenceFileInfoKey>
    {
        private int mFileId = -1;
        private string mPath = "";

        public int FileId
        {
            get { return mFileId; }
        }

        public string Path
        {
            get { return mPath; }
        }

        /// <summary>
        /// Default key with ID -1 and an empty path.
        /// </summary>
        public SequenceFileInfoKey() : this(-1, "")
        { }

        public SequenceFileInfoKey(int fileId, string path)
        {
            mFileId = fileId;
            mPath = path;
        }

        /// <summary>
        /// Keys match on ID first, then on path through TSPath.PathEquals. For example, (5, path A)
        /// equals (7, path A), and (5, path A) equals (5, path B).
        /// </summary>
        public override bool Equals(Object obj)
        {
            SequenceFileInfoKey key = obj as SequenceFileInfoKey;
            if ((object)key == null)
                return false;

            if (mFileId == key.mFileId)
                return true;

            bool isPathEqual = NationalInstruments.TestStand.TSUtils.TSPath.PathEquals(mPath, key.mPath);

            // Meant to encompass newly created editors for newly created sequence files (Files > New > In Memory Sequence File).
            if (isPathEqual && mPath == "")
            {
                // Reached only when the IDs differ and both paths are empty. If both IDs belong to
                // open sequence file forms, the keys are treated as two distinct in-memory files.
                MainForm mf = MainForm.GetMainForm();

                if (mf.FindSequenceFileForm(mFileId) != null &&
                    mf.FindSequenceFileForm(key.mFileId) != null)
                {
                    return false;
                }                                    
            }
            
            return isPathEqual;
            
        }

        public override int GetHashCode()
        {
            // The hash must depend on neither the file ID nor the path, since Equals can match on
            // the ID alone or on the path alone, so every key gets the same hash.
            return 0;
        }

        #region Overloaded == operator
            public static bool operator ==(SequenceFileInfoKey a, SequenceFileInfoKey b)
            {
                // If both are null, or both are same instance, return true.
                if ( (object)a == (object)b )
                    return true;

                // If one is null, but not both, return false.
                if ( ((object)a == null) || ((object)b == null) )
                    return false;

                return a.Equals(b);
            }

            public static bool operator !=(SequenceFileInfoKey a, SequenceFileInfoKey b)
            {
                return !(a == b);
            }

            #region IEqualityComparer<SequenceFileInfoKey> Members

            /// <summary>
            /// Comparer entry points forward to the instance Equals and GetHashCode, so
            /// dictionaries built with this comparer follow the same ID-or-path rule.
            /// </summary>
            bool IEqualityComparer<SequenceFileInfoKey>.Equals(SequenceFileInfoKey x, SequenceFileInfoKey y)
            {
                return x.Equals(y);
            }

            int IEqualityComparer<SequenceFileInfoKey>.GetHashCode(SequenceFileInfoKey obj)
            {
                return obj.GetHashCode();
            }

            #endregion
        #endregion
    }
}
