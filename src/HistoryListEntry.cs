/*
 * Keeps two kinds of navigation history entry, both implementing IHistoryListEntry: one marks a
 * sequence inside a sequence file, the other a sequence call graph view. A sequence file entry
 * names its file by path, or by numeric id when the path is empty, and stores a sequence name and
 * active view. A call graph entry holds a document reference plus shared display info. The history
 * list can ask whether an entry points at another document, resolve that document (possibly
 * opening a file), take a local copy of the entry, and test two entries for equivalence.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
	#region SeqFileHistoryListEntry
	//----------------------------------------------------------------------
	// class SeqFileHistoryListEntry
	//
	// This structure is used to save data associated with a sequence file 
	// that needs to be saved for the purposes of maintaining a history of 
	// places the user has visited
	//----------------------------------------------------------------------
	public class SeqFileHistoryListEntry : IHistoryListEntry
	  {
		public SeqFileHistoryListEntry()
		  {
            // Clear leaves a new entry local: no path, id 0, empty sequence name and view None.
            Clear();
		  }

		public void Clear()
		  {
		    mFileId = 0;
            mFileDisplayName = "";
            mFilePath = "";
            mSequenceName = "";
            mActiveView = ViewType.None;
		  }

		/// <summary>
		/// All five fields are copied, so the clone can have its file info cleared without touching
		/// this entry.
		/// </summary>
		public SeqFileHistoryListEntry Clone()
		  {
		    SeqFileHistoryListEntry lEntry = new SeqFileHistoryListEntry();
		    lEntry.mFileId = mFileId;
            lEntry.mFileDisplayName = mFileDisplayName;
            lEntry.mFilePath = mFilePath;
            lEntry.mSequenceName = mSequenceName;
            lEntry.mActiveView = mActiveView;
            return lEntry;
		  }

		public bool IsSameFileAsEntry(SeqFileHistoryListEntry rh)
		{
            // When both paths match and are empty, the file is told apart only by id. For example,
            // two empty paths with ids 3 and 5 are different files. Non-empty matching paths
            // ignore the id.
            if (!TSPath.PathEquals(mFilePath, rh.mFilePath))
              return false;
            if (mFilePath == "" && mFileId != rh.mFileId)
              return false;
            return true;
		}

		/// <summary>
		/// The sequence name and active view are kept, so the entry still says where in a file the
		/// user was but no longer says which file.
		/// </summary>
		public void ClearFileInfo()
		{
            mFileId = 0;
            mFileDisplayName = "";
            mFilePath = "";		
		}

		public bool IsInterDocumentEntry()
		{
          // A path or any nonzero id makes the entry inter-document. A cleared entry refers to the
          // current document.
          return (mFilePath != "" || mFileId != 0);
		}

		public DocumentBase GetDocumentForInterDocumentEntry(out bool hadToOpenFile)
		{
            hadToOpenFile = false;
            if (!IsInterDocumentEntry())
              return null;
            SequenceFileDocument seqFileDoc = null;
            // Without a path, only an already open window with that id can be found. The file is
            // not opened, so this returns null once that window is gone. The long id is cast to
            // int for the lookup.
            if (mFilePath == "")
              seqFileDoc = MainForm.GetMainForm().FindSequenceFileForm((int)mFileId);
            else
            {
              seqFileDoc = MainForm.GetMainForm().FindSequenceFileForm(mFilePath);
              if (seqFileDoc == null)
              {
                // A saved file with no open window is opened here, and the caller is told through
                // hadToOpenFile.
                seqFileDoc = MainForm.GetMainForm().OpenSequenceFileDoc(mFilePath);
                hadToOpenFile = true;
              }
            }
            return seqFileDoc;
		}

        public IHistoryListEntry GetLocalEntryForInterDocumentEntry()
        {
          // The clone keeps the sequence name and view but drops file identity, making it a local
          // entry.
          SeqFileHistoryListEntry lEntry = Clone();
          lEntry.ClearFileInfo();
          return lEntry;
        }

		public bool IsEquivalentEntry(IHistoryListEntry obj)
		{
          SeqFileHistoryListEntry lEntry = obj as SeqFileHistoryListEntry;
          if (lEntry == null)
            return false;
          // Sequence names are compared as exact strings. The active view is not compared, so
          // entries differing only in view are equivalent.
          if (mSequenceName != lEntry.mSequenceName)
            return false;
          if (!IsSameFileAsEntry(lEntry))
            return false;
          return true;
		}

		public string Name
		  {
			get 
			  {
                // With sequence "Main" in a file displayed as "a.seq", Name is "Main (a.seq)". A
                // local entry shows just "Main".
                string lText = mSequenceName;
				if (IsInterDocumentEntry())
                {
					lText += " ("; 
					lText += mFileDisplayName; 
					lText += ")"; 
                }
                
                return lText;
			  }
		  }

		public string ImageName 
		  {
			get
			  {
				return "ni_seqfile.ico";
			  }
		  }

		/// <summary>
		/// None is what Clear assigns. Steps and Variables take 2 and 3 by implicit numbering.
		/// </summary>
		public enum ViewType
		  {
			None = 0,
			Sequences = 1,
			Steps,
			Variables
		  }

		public long mFileId;
		public string	mFileDisplayName;
		public string	mFilePath;
		public string	mSequenceName;
		public ViewType mActiveView;
	  }
    #endregion

    #region SeqCallGraphHistoryListEntry
	//---------------------------------------------------------------------
	// class SeqCallGraphHistoryListEntry
	//
	// This class is used to keep track of a sequence call graph to which the user has 
    // navigated.
    // (A call graph results from selecting Tools | View Call Graph | For Sequence).
    //---------------------------------------------------------------------
	public class SeqCallGraphHistoryListEntry : IHistoryListEntry
	{	 
		public SeqCallGraphHistoryListEntry()
		{
          // Both fields start null, which makes a new entry count as inter-document.
          Clear();
		}

		public void Clear()
		{
			mSeqCallGraphDisplayInfo = null;
            mDocument = null;	
		}

		public SeqCallGraphHistoryListEntry Clone()
		{			
			// Both fields are references, so the clone shares the same display info.
			// RenameSequence on either entry changes both.
			SeqCallGraphHistoryListEntry lEntry = new SeqCallGraphHistoryListEntry();
            lEntry.mDocument = mDocument;
            lEntry.mSeqCallGraphDisplayInfo = mSeqCallGraphDisplayInfo;
			return lEntry;
		}
	
        //--------------------------
        // IHistoryListEntry Methods
        //--------------------------

		public bool IsInterDocumentEntry()
		{
          // Without display info, only mDocument identifies the target, and Name then shows the
          // document's Text.
          return mSeqCallGraphDisplayInfo == null;
		}

		public DocumentBase GetDocumentForInterDocumentEntry(out bool hadToOpenFile)
		{
            hadToOpenFile = false;
			// No file is ever opened here. The stored document is returned as is, possibly null.
			return mDocument;
		}

		public IHistoryListEntry GetLocalEntryForInterDocumentEntry()
		{
            // Nothing is stripped, unlike the sequence file entry. The local copy is a plain
            // clone.
            SeqCallGraphHistoryListEntry lEntry = Clone();
            return lEntry;
		}

		public bool IsSameFileAsEntry(string sequenceFilePath, int sequenceFileId)
		{
            // Requires non-null display info. It uses the same path-then-id rule as
            // SeqFileHistoryListEntry.IsSameFileAsEntry.
            if (!TSPath.PathEquals(mSeqCallGraphDisplayInfo.SequenceFilePath, sequenceFilePath))
              return false;
            if (mSeqCallGraphDisplayInfo.SequenceFilePath == "" && mSeqCallGraphDisplayInfo.SequenceFileId != sequenceFileId)
              return false;
            return true;
		}

		public bool IsEquivalentEntry(IHistoryListEntry obj)
		{
          SeqCallGraphHistoryListEntry lEntry = obj as SeqCallGraphHistoryListEntry;
          if (lEntry == null)
            return false;
          // Documents must be the same object.
          if (mDocument != lEntry.mDocument)
            return false;

          //both of the display infos either need to be null or non-null
          if (mSeqCallGraphDisplayInfo != null && lEntry.mSeqCallGraphDisplayInfo == null)
            return false;
          if (mSeqCallGraphDisplayInfo == null && lEntry.mSeqCallGraphDisplayInfo != null)
            return false;

          // Paths are compared here as exact strings, not through TSPath.PathEquals. Then the
          // selected sequence counts and first names must match, and later names are ignored. For
          // example, [A,B] and [A,C] are equivalent, while [A] and [A,B] are not.
          if (mSeqCallGraphDisplayInfo != null && lEntry.mSeqCallGraphDisplayInfo != null)
          {
            if (mSeqCallGraphDisplayInfo.SequenceFilePath != lEntry.mSeqCallGraphDisplayInfo.SequenceFilePath)
              return false;
            if (mSeqCallGraphDisplayInfo.SequenceFilePath == "" && 
                mSeqCallGraphDisplayInfo.SequenceFileId != lEntry.mSeqCallGraphDisplayInfo.SequenceFileId )
              return false;

            //Heuristically determine if the user is just see what does a seq call, then what calls the same sequence
            if (mSeqCallGraphDisplayInfo.SelectedSequenceNames.Count != lEntry.mSeqCallGraphDisplayInfo.SelectedSequenceNames.Count || 
                (mSeqCallGraphDisplayInfo.SelectedSequenceNames.Count > 0 && 
                 mSeqCallGraphDisplayInfo.SelectedSequenceNames[0] != lEntry.mSeqCallGraphDisplayInfo.SelectedSequenceNames[0]))
              return false;
          }
          return true;
		}

		public bool UsesSequenceAsRoot(string sequenceName)
		{
			// Requires display info. It is an exact-match linear scan over every selected sequence
			// name.
			for (int i=0; i<mSeqCallGraphDisplayInfo.SelectedSequenceNames.Count; i++)
            {
				if (mSeqCallGraphDisplayInfo.SelectedSequenceNames[i] == sequenceName)
					return true;
            }
			return false;
		}

		public void RenameSequence(string oldSequenceName, string newSequenceName)
		{
			// Only the first matching name is replaced.
			for (int i=0; i<mSeqCallGraphDisplayInfo.SelectedSequenceNames.Count; i++)
			{
				if (mSeqCallGraphDisplayInfo.SelectedSequenceNames[i] == oldSequenceName)
				{
					mSeqCallGraphDisplayInfo.SelectedSequenceNames[i] = newSequenceName;
					return;
				}
			}
		}

        public string Name
        {
            get {
                string lText = "";
                // The inter-document branch needs mDocument to be non-null.
                if (IsInterDocumentEntry())
                    lText = mDocument.Text;
                else
                {
                    // Needs at least one selected name. With names[0] "Main" and DisplayName
                    // "a.seq", the text "Main (a.seq)" replaces %1 in the resource format string.
                    lText = mSeqCallGraphDisplayInfo.SelectedSequenceNames[0] + " (" + mSeqCallGraphDisplayInfo.DisplayName + ")";
                    string lFormat = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "HISTORY_ENTRY_TEXT");
                    lText = lFormat.Replace("%1", lText);
                }
                return lText;
            }
        }

        public string ImageName
        {
            get
            {
                return "ni_Hierarchy_View.ico";
            }
        }


		/// <summary>
		/// Null here marks the entry as inter-document.
		/// </summary>
		public SequenceCallGraph.SeqCallGraphDisplayInfo mSeqCallGraphDisplayInfo;

		public SequenceCallGraph.SequenceCallGraphDocument mDocument;
	}
    #endregion

}
