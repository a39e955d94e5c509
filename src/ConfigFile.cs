/*
 * Keeps the sequence editor's settings in a TestStand PropertyObjectFile that is passed in at
 * construction. Most public properties read through one of the SafeGet helpers. Those helpers call
 * AddRequiredProperties when a key is missing, so a default exists before the read. Most setters
 * write with no options and then call IncChangeCount to record the edit on the file.
 * Most-recently-used lists are array containers ordered newest first; SetInMRUListPropObj
 * maintains them and callers read them back by offset. Two settings are also mirrored into the
 * application manager, and WriteIfModified saves the file in INI format when it reports changes.
 */
using System;
using System.Runtime.InteropServices;

namespace SeqEdit
{
	/// <summary>
	/// One instance wraps one configuration file. The constructor needs a loaded file and a main
	/// form whose application manager already exists, because it writes two settings there.
	/// </summary>
	public class ConfigFile
	{

		#region Enum Types

		/// <summary>
		/// Stored in the config file as its number, 0 to 2. AddRequiredProperties defaults it to
		/// BACKUP_PROMPT, which is 2.
		/// </summary>
		public enum BackupWhenSavingInNewerVersionOptions : int { BACKUP_YES = 0, BACKUP_NO, BACKUP_PROMPT};
		/// <summary>
		/// Stored as a number. The default written by AddRequiredProperties is OPTION_ASK, which is
		/// 1, and the getter casts the stored double straight back to this enum.
		/// </summary>
		public enum SaveBeforeRunningOptions : int  { OPTION_ALWAYS = 0, OPTION_ASK, OPTION_NEVER }; 

		#endregion

		#region Property String Constants
		// This class communicates with the configuration PropObj handed over
		// by the application manager by getting and setting properties in it.
		// The property string constants below specify the paths to these properties.

		private const string SAVE_BEFORE_RUNNING_OPTION_PROP = "SaveBeforeRunningOption";
		private const string BACKUP_WHEN_REWRITE_NEWVER = "BackupWhenRewriteInNewFormat";
		private const string SHOW_PASTETYPE_WARNING_NEXTTIME = "ShowPasteTypeWarning_NextTime";
		/// <summary>
		/// Boolean, true by default when AddRequiredProperties has to create it.
		/// </summary>
		private const string CLOSE_COMPLETED_EXEDISPLAYS_ON_EXECUTION_START_PROP = "CloseCompletedExeDisplaysOnExecutionStart";	
		/// <summary>
		/// Also pushed to the application manager's EditReadOnlyFiles whenever it is set, and once
		/// at construction.
		/// </summary>
		private const string ALLOW_EDITING_READ_ONLY_FILES_PROP = "AllowEditingReadOnlyFiles";

		/// <summary>
		/// These three break keys get a default of false in AddRequiredProperties.
		/// </summary>
		private const string BREAK_AT_FIRST_STEP_PROP = "BreakAtFirstStep";
		private const string BREAK_ON_STEP_FAILURE = "BreakOnStepFailure";
		private const string BREAK_ON_SEQUENCE_FAILURE = "BreakOnSequenceFailure";

		private const string SHOW_LISTVIEWS_TOOLTIPS_PROP = "ShowListViewsToolTips";
		private const string HIDE_USER_MANAGER_WND_PROP = "HideUserManagerWindow";

		private const string SHOW_HIDDEN_PROPERTIES_TS1X_PROP = "ShowHiddenProperties";

		/// <summary>
		/// Also pushed to the application manager's MakeStepNamesUnique whenever it is set, and
		/// once at construction.
		/// </summary>
		private const string MAKE_STEP_NAMES_UNIQUE_PROP = "MakeStepNamesUnique";

		// Find Dialog Properties
		private const string FIND_DLG_SEARCHFOR_OPTIONS_PROP = "FindDlg_SearchForOptions";
		/// <summary>
		/// Holds a mask of Find_Filter_ bits as a number; the default is the value of
		/// Find_Filter_DefaultSettings.
		/// </summary>
		private const string FIND_DLG_FILTER_OPTIONS_PROP = "FindDlg_FilterOptions"; 
		/// <summary>
		/// Key of an array container of search strings, newest first; the Find_SearchString setter
		/// caps it at 10 entries.
		/// </summary>
		private const string FIND_DLG_SEARCH_STRING_MRU_LIST_PROP = "FindDlg_SearchStringMRUList";
		/// <summary>
		/// Key of an array container of directories, newest first; the
		/// Find_AllSeqFilesUnderDirectory setter also caps it at 10.
		/// </summary>
		private const string FIND_DLG_FIND_UNDER_DIRECTORY_LIST_PROP = "FindDlg_DirectoryList";
		/// <summary>
		/// Key of a string list that Find_SpecificSeqFilesList reads element by element and
		/// replaces as a whole; it has no cap and no MRU ordering.
		/// </summary>
		private const string FIND_DLG_FILES_ON_DISK_LIST_PROP = "FindDlg_FilesOnDiskList";
		private const string FIND_DLG_ADAPTER_FILTER = "FindDlg_AdpFilter";
		private const string FIND_DLG_LIMIT_TO_NAMED_TYPES = "FindDlg_LimitToNamedTypes";
		private const string FIND_DLG_LIMIT_TO_NAMED_PROPS = "FindDlg_LimitToNamedProps";
		/// <summary>
		/// Boolean, false by default.
		/// </summary>
		private const string FIND_DLG_USE_FIND_RESULTS_2_PANE_PROP = "FindDlg_UseFindResults2";

		/// <summary>
		/// String, empty by default.
		/// </summary>
		private const string LAYOUT_CFG_TO_LOAD_AT_STARTUP_PROP = "Layout_ConfigToLoadAtStartup";

		/// <summary>
		/// Array container of workspace file paths, newest first. Its cap is the number stored
		/// under the next key.
		/// </summary>
		private const string WORKSPACE_FILE_MRU_LIST_PROP = "WorkspaceFileMRUList";
		/// <summary>
		/// Stored as a number with a default of 4. The setter clamps negatives to 0 and trims the
		/// list at once.
		/// </summary>
		private const string WORKSPACE_FILE_MRU_LIST_MAX_SIZE_PROP = "WorkspaceFileMRUListMaxSize";

		/// <summary>
		/// Both call graph keys hold the numeric value of a SequenceCallGraph enum; the defaults
		/// are LayeredDigraphLayout and Horizontal.
		/// </summary>
		private const string SEQUENCE_CALL_GRAPH_LAYOUT_PROP = "SeqCallGraphLayout";
		private const string SEQUENCE_CALL_GRAPH_DIRECTION_PROP = "SeqCallGraphDirection";
		private const string SHOW_PASTE_ATTACHES_TYPE_WARNING = "ShowPasteAttachesTypeWarning";

		/// <summary>
		/// Boolean, false by default; the analyzer project key beside it defaults to an empty
		/// string.
		/// </summary>
		private const string ANALYZE_SEQFILE_BEFORE_EXECUTING_PROP = "AnalyzeSeqFileBeforeExecutingOption";
		private const string CURRENT_ANALYZER_PROJECT_PROP = "CurrentAnalyzerProject";

		/// <summary>
		/// String, empty by default.
		/// </summary>
		private const string SEQUENCE_DOC_SELECTED_EXECUTION_ENTRY_POINT_NAME = "SequenceDocumentSelectedExecutionEntryPointName";

		// Sweep loop table view property constants
		private const string SWEEP_LOOP_TABLE_SHOW_TEST_VECTORS = "SweepLoopTableShowTestVectors";
		/// <summary>
		/// AddRequiredProperties creates this key as an empty array container. The other sweep loop
		/// keys get empty strings or false.
		/// </summary>
		private const string SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_DIRECTORY_PATH_MRU_LIST = "SweepLoopTableExportToCSVDialogDirectoryMRUList";
		private const string SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_FILE_NAME = "SweepLoopTableExportToCSVDialogFileName";
		private const string SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_DATA_TAG = "SweepLoopTableExportToCSVDialogDataTag";
		private const string SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_FILE_OPEN_MODE = "SweepLoopTableExportToCSVDialogFileOpenMode";
		private const string SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_DEFAULT_APPLICATION_CHECK = "SweepLoopTableExportToCSVDialogDefaultApplicationCheck";

		#endregion

		#region Find Complete wildcard settings

		// See subseq usage on FIND_DLG_SEARCHFOR_OPTIONS_PROP and FIND_DLG_FILTER_OPTIONS property
		//
		// SearchForOptions options
		public const uint Find_SearchFor_MatchCase = 0x1;		
		/// <summary>
		/// These bits are ORed into the number stored under FIND_DLG_SEARCHFOR_OPTIONS_PROP. The
		/// default below is 0x8, selected file only, with case, whole-word and regular-expression
		/// matching all off.
		/// </summary>
		public const uint Find_SearchFor_WholeWordOnly = 0x2;
		public const uint Find_SearchFor_RegExpression = 0x4;
		public const uint Find_SearchFor_SelectedFile = 0x8;
		public const uint Find_SearchFor_AllOpenFiles = 0x10;
		public const uint Find_SearchFor_AllFilesUnderDirectory = 0x20;
		public const uint Find_SearchFor_FilesOnDisk = 0x40;
		public const uint Find_SearchFor_AllFilesInWorkspace = 0x80;
		/// <summary>
		/// The values go from 0x80 straight to 0x200, so bit 0x100 has no name in this list.
		/// </summary>
		public const uint Find_SearchFor_Subsequences = 0x200;
		// Default search options
		public const uint Find_SearchFor_DefaultSettings = Find_SearchFor_SelectedFile; 

		// Filter Options
		public const uint Find_Filter_Values =			 0x00000001;	
		public const uint Find_Filter_StringVals =		 0x00000002;
		public const uint Find_Filter_NumberVals =		 0x00000004;
		public const uint Find_Filter_BoolVals =		 0x00000008;
		public const uint Find_Filter_Names =		     0x00000010;
		public const uint Find_Filter_Comments =		 0x00000020;		

		public const uint Find_Filter_Variables =		 0x00000040;
		public const uint Find_Filter_Locals =		     0x00000080;
		public const uint Find_Filter_Parameters =		 0x00000100;
		public const uint Find_Filter_SFGlobals =		 0x00000200;
		public const uint Find_Filter_StepsAndStepProps = 0x00000400;
		public const uint Find_Filter_StepCustomProps =  0x00000800;
		public const uint Find_Filter_StepBuiltinProps = 0x00001000;
		public const uint Find_Filter_StepModuleProps =  0x00002000;
		public const uint Find_Filter_TypeDefs =		 0x00004000;
		public const uint Find_Filter_StepTypes =		 0x00008000;
		public const uint Find_Filter_CustomDataTypes =	 0x00010000;
		public const uint Find_Filter_StandardDataTypes = 0x00020000;

		/// <summary>
		/// The two limit-search flags and SpecificViewOnly are not part of the default mask below.
		/// </summary>
		public const uint Find_Filter_LimitSearchToProps = 0x00040000;
		public const uint Find_Filter_LimitSearchToTypes = 0x00080000;
		public const uint Find_Filter_BuiltinSeqAndSeqFileProps = 0x00100000;
		public const uint Find_Filter_SpecificViewOnly = 0x00200000;
		public const uint Find_Filter_Attributes = 0x00400000;

		/// <summary>
		/// The default mask works out to 0x53FFDF. It contains every bit from 0x1 through 0x20000
		/// except Comments 0x20, plus 0x100000 and 0x400000; TypeNames 0x800000 is left out.
		/// </summary>
		public const uint Find_Filter_TypeNames =		0x00800000;
		// Default filter options
		public const uint Find_Filter_DefaultSettings =	(Find_Filter_Values |
														Find_Filter_StringVals |
														Find_Filter_NumberVals |
														Find_Filter_BoolVals |
														Find_Filter_Names |
														Find_Filter_StepsAndStepProps | 
														Find_Filter_StepCustomProps |
														Find_Filter_StepBuiltinProps |
														Find_Filter_Variables | 
														Find_Filter_Locals | 
														Find_Filter_Parameters | 
														Find_Filter_SFGlobals |
														Find_Filter_TypeDefs | 
														Find_Filter_StepTypes | 
														Find_Filter_CustomDataTypes | 
														Find_Filter_StandardDataTypes |
														Find_Filter_BuiltinSeqAndSeqFileProps |
														Find_Filter_StepModuleProps |
														Find_Filter_Attributes
														);
		#endregion

		// Reference to the application manager's configuration PropertyObjectFile
		// used to get and set application properties
		private NationalInstruments.TestStand.Interop.API.PropertyObjectFile propObjFilePtr;
		
		// ConfigFile constructor
		// Input:    configFileFromAppMgr -- a PropObjFile which is one of the Application
		//           Manager PropObjs that has been previously loaded from disk
		public ConfigFile(NationalInstruments.TestStand.Interop.API.PropertyObjectFile configFileFromAppMgr)
		{
			// save pointer to config file
			propObjFilePtr   = configFileFromAppMgr;	
			
			// if we're working with a config PropObj that doesn't have
			// all the ConfigFile properties, add them
			AddRequiredProperties();
			
			// initialize SeqEdit equivalents of some TestStand application properties
			MainForm.GetMainForm().mApplicationManager.EditReadOnlyFiles = 
				this.AllowEditingReadOnlyFiles;

			// Copies the stored step-name setting to the application manager, as the line above
			// does for read-only editing. Both reads go through SafeGetBoolean after
			// AddRequiredProperties, so a file lacking these keys yields false for this one and
			// true for read-only editing.
			MainForm.GetMainForm().mApplicationManager.MakeStepNamesUnique = this.MakeStepNamesUnique;
		}

		/// <summary>
		/// Returns false instead of throwing when no file is held.
		/// </summary>
		public bool GetIsModified()
		{
			// make sure we have a file to save
			if (propObjFilePtr == null)  return false;

			// return modification status of file prop obj
			return propObjFilePtr.IsModified;
		}

		/// <summary>
		/// Root property object of the file, or null when no file is held. The Safe getters instead
		/// read propObjFilePtr.Data directly.
		/// </summary>
		public NationalInstruments.TestStand.Interop.API.PropertyObject GetData()
		{
			if (propObjFilePtr != null)
			{
				return propObjFilePtr.Data;
			}

			return null;
		}

		/// <summary>
		/// Boolean, false by default. The setter writes with no options and then calls
		/// IncChangeCount, the pattern most setters in this class follow.
		/// </summary>
		public bool Find_UseFindResults2Pane
		{
			get {  return SafeGetBoolean(FIND_DLG_USE_FIND_RESULTS_2_PANE_PROP); }
			set 
			{ 
				propObjFilePtr.Data.SetValBoolean(FIND_DLG_USE_FIND_RESULTS_2_PANE_PROP, 
													(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
													value);
				propObjFilePtr.IncChangeCount();
			}
		}

        /// <summary>
        /// String, empty by default; the setter stores any value as given, with no check.
        /// </summary>
        public string LayoutToLoadAtStartup
		{
			get {  return SafeGetString(LAYOUT_CFG_TO_LOAD_AT_STARTUP_PROP);}

			set	 
			{ 
				propObjFilePtr.Data.SetValString(LAYOUT_CFG_TO_LOAD_AT_STARTUP_PROP, 
												 (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
												 value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// SetValNumber takes a double, so the uint widens on write and the getter casts it back.
		/// Masks here stay far below 2^53, so no bit is lost in the round trip. The default is 0x8.
		/// </summary>
		public uint Find_SearchForOptions 
		{
			get { return (uint)SafeGetNumber(FIND_DLG_SEARCHFOR_OPTIONS_PROP); }
			set 
			{
				propObjFilePtr.Data.SetValNumber(
					FIND_DLG_SEARCHFOR_OPTIONS_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Same double round trip as the search options. The default mask is 0x53FFDF.
		/// </summary>
		public uint Find_FilterOptions
		{
			get { return (uint)SafeGetNumber(FIND_DLG_FILTER_OPTIONS_PROP);}
			set 
			{
				propObjFilePtr.Data.SetValNumber(
					FIND_DLG_FILTER_OPTIONS_PROP,
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Fills the box with directories, newest first, and selects the newest.
		/// </summary>
		public void Find_PopulateComboBoxWithAllSeqFilesUnderDirectoryMRUList(System.Windows.Forms.ComboBox combobox)
		{
			PopulateComboboxWithMRUList(FIND_DLG_FIND_UNDER_DIRECTORY_LIST_PROP, combobox);
		}

		/// <summary>
		/// The getter returns element 0, the newest directory, or an empty string for an empty
		/// list. The setter moves the value to the front and keeps at most 10 entries.
		/// </summary>
		public string Find_AllSeqFilesUnderDirectory
        {
            get
            {
                // SafeGetObject recreates the container if the key was missing, so GetNumElements
                // always has an object to call.
                NationalInstruments.TestStand.Interop.API.PropertyObject directoryListPropObj =
                    SafeGetObject(FIND_DLG_FIND_UNDER_DIRECTORY_LIST_PROP);

                if (directoryListPropObj.GetNumElements() > 0)
                {
                    return directoryListPropObj.GetValStringByOffset(0, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
                }
                else
                {
                    return "";
                }
			}
			set
			{
				// Example: the list [b, a] and value a gives [a, b]. Adding an eleventh distinct
				// directory to a full list of ten drops the oldest one.
				SetInMRUListPropObj(FIND_DLG_FIND_UNDER_DIRECTORY_LIST_PROP, value, 10);
			}
		}

		/// <summary>
		/// Fills the box with search strings, newest first, and selects the newest so the last
		/// search appears first.
		/// </summary>
		public void Find_PopulateComboBoxWithSearchStringMRUList(System.Windows.Forms.ComboBox combobox)
		{
			PopulateComboboxWithMRUList(FIND_DLG_SEARCH_STRING_MRU_LIST_PROP, combobox);
		}

		/// <summary>
		/// The getter returns the newest search string, or an empty string when the list is empty.
		/// The setter moves the value to the front and keeps at most 10 entries.
		/// </summary>
		public string Find_SearchString
		{
			get 
			{
                NationalInstruments.TestStand.Interop.API.PropertyObject searchStringListPropObj =
                    SafeGetObject(FIND_DLG_SEARCH_STRING_MRU_LIST_PROP);

                if (searchStringListPropObj.GetNumElements() > 0)
                {
                    return searchStringListPropObj.GetValStringByOffset(0, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
                }
                else
                {
                    return "";
                }
			}
			set
			{
				SetInMRUListPropObj(FIND_DLG_SEARCH_STRING_MRU_LIST_PROP, value, 10);
			}
		}

		/// <summary>
		/// Copies every entry in stored order into a new array. An empty list gives a zero-length
		/// array, not null.
		/// </summary>
		public string[] Find_SpecificSeqFilesList
        {
            get
            {
                NationalInstruments.TestStand.Interop.API.PropertyObject specificSeqFilesListPropObj =
                    SafeGetObject(FIND_DLG_FILES_ON_DISK_LIST_PROP);

                int i;
                int numElements = specificSeqFilesListPropObj.GetNumElements();
                string[] seqFilePathArray = new string[numElements];

                for (i = 0; i < numElements; i++)
                {
                    seqFilePathArray[i] = specificSeqFilesListPropObj.GetValStringByOffset(i, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
                }
                return seqFilePathArray;
			}
			// Replaces the whole list with the given array in one SetValVariant call, with no
			// de-duplication and no size cap.
			set
			{
				propObjFilePtr.Data.SetValVariant(
					FIND_DLG_FILES_ON_DISK_LIST_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions, 
					value);
			}
		}

		/// <summary>
		/// String, empty by default; the two named-limit strings below work the same way.
		/// </summary>
		public string Find_AdapterFilter
		{
			get { return SafeGetString(FIND_DLG_ADAPTER_FILTER);}
			set 
			{ 
				propObjFilePtr.Data.SetValString(FIND_DLG_ADAPTER_FILTER,
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		public string Find_LimitToNamedTypes
		{
			get { return SafeGetString(FIND_DLG_LIMIT_TO_NAMED_TYPES);}
			set 
			{ 
				propObjFilePtr.Data.SetValString(FIND_DLG_LIMIT_TO_NAMED_TYPES,
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		public string Find_LimitToNamedProps
		{
			get { return SafeGetString(FIND_DLG_LIMIT_TO_NAMED_PROPS);}
			set 
			{ 
				propObjFilePtr.Data.SetValString(FIND_DLG_LIMIT_TO_NAMED_PROPS,
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Deletes entries past maxMRUListSize from the tail, which keeps the newest ones at the
		/// front. Example: 6 entries with a max of 4 deletes 2 entries starting at offset 4.
		/// IncChangeCount is called even when nothing was deleted.
		/// </summary>
		private void TruncateMRUListPropObjToMaxSize(string propObjLookupStr, int maxMRUListSize)
		{
			// get list from Config file
			NationalInstruments.TestStand.Interop.API.PropertyObject mruListPropObj =
					SafeGetObject(propObjLookupStr);

            int numElements = mruListPropObj.GetNumElements();
            if (numElements > maxMRUListSize)
            {
                // delete from end of list
                mruListPropObj.DeleteElements(maxMRUListSize, numElements - maxMRUListSize, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
            }
            propObjFilePtr.IncChangeCount();
        }

        /// <summary>
        /// Moves newVal to the front of an MRU list, removes any other copies of it and trims the
        /// list to maxMRUListSize. Example with a max of 3: [A,B,C] plus B gives [B,A,C], and then
        /// adding D gives [D,B,A,C], which is trimmed to [D,B,A].
        /// </summary>
        private void SetInMRUListPropObj(string propObjLookupStr, string newVal, int maxMRUListSize)
		{
			// get list from Config file
			NationalInstruments.TestStand.Interop.API.PropertyObject mruListPropObj = 
					SafeGetObject(propObjLookupStr);

			int i;
			int numElements = mruListPropObj.GetNumElements();
			// Walks backwards so that deleting element i cannot shift offsets not yet visited.
			// Every copy of newVal is removed, not just the first. The C# string == comparison is
			// ordinal and case-sensitive, so "A" and "a" stay as separate entries.
			for (i = numElements-1; i >= 0; i--)
			{
				if (mruListPropObj.GetValStringByOffset(i, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions) == newVal)
				{
					mruListPropObj.DeleteElements(i, 1, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
				}
			}

			// The InsertElement option adds newVal at offset 0 and shifts the others up, rather
			// than overwriting element 0.
			mruListPropObj.SetValStringByOffset(0, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_InsertElement, newVal);

			numElements = mruListPropObj.GetNumElements();
			// With a maxMRUListSize of 0, the value just inserted is deleted too, which leaves the
			// list empty.
			if (numElements > maxMRUListSize)
			{
				// delete from end of list
				mruListPropObj.DeleteElements(maxMRUListSize, numElements-maxMRUListSize, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
			}

			propObjFilePtr.IncChangeCount();
		}

		/// <summary>
		/// Clears the box first so repeated calls don't duplicate items. SelectedIndex is set only
		/// when at least one entry exists.
		/// </summary>
		private void PopulateComboboxWithMRUList(string propObjLookupStr, System.Windows.Forms.ComboBox combobox)
		{
			// get list from Config file
			NationalInstruments.TestStand.Interop.API.PropertyObject mruListPropObj =
				SafeGetObject(propObjLookupStr);

            int i;
            int numElements = mruListPropObj.GetNumElements();
            combobox.Items.Clear();
            for (i = 0; i < numElements; i++)
            {
                combobox.Items.Add(mruListPropObj.GetValStringByOffset(i, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions));
            }

            if (numElements > 0)
                combobox.SelectedIndex = 0;
        }

        /// <summary>
        /// The stored double is cast to the enum, so a stored number outside 0 to 2 comes back as
        /// an unnamed enum value.
        /// </summary>
        public ConfigFile.SaveBeforeRunningOptions SaveBeforeRunning
		{
			get { return (ConfigFile.SaveBeforeRunningOptions)SafeGetNumber(SAVE_BEFORE_RUNNING_OPTION_PROP); }

			set	 
			{ 
				propObjFilePtr.Data.SetValNumber(SAVE_BEFORE_RUNNING_OPTION_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					(double)value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Same numeric storage and cast as SaveBeforeRunning; the default is BACKUP_PROMPT, 2.
		/// </summary>
		public ConfigFile.BackupWhenSavingInNewerVersionOptions BackupWhenSavingInNewerVersion
		{
			get { return (ConfigFile.BackupWhenSavingInNewerVersionOptions)SafeGetNumber(BACKUP_WHEN_REWRITE_NEWVER); }

			set	 
			{ 
				propObjFilePtr.Data.SetValNumber(BACKUP_WHEN_REWRITE_NEWVER, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					(double)value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// The setter updates the application manager before storing the value, so the editor's
		/// live setting and the config match. The getter reads only the config.
		/// </summary>
		public bool MakeStepNamesUnique
		{
			get { return SafeGetBoolean(MAKE_STEP_NAMES_UNIQUE_PROP); }

			set 
			{
				MainForm.GetMainForm().mApplicationManager.MakeStepNamesUnique = value;

				propObjFilePtr.Data.SetValBoolean(MAKE_STEP_NAMES_UNIQUE_PROP, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
				value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Boolean, true by default.
		/// </summary>
		public bool CloseCompletedExecutionsOnExecutionStart
		{
			get { return SafeGetBoolean(CLOSE_COMPLETED_EXEDISPLAYS_ON_EXECUTION_START_PROP); }

			set 
			{ 
				propObjFilePtr.Data.SetValBoolean(CLOSE_COMPLETED_EXEDISPLAYS_ON_EXECUTION_START_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Not stored in this config file. Both accessors go straight to the application manager's
		/// MRUFiles.Max, so IncChangeCount is not called and WriteIfModified has nothing of this
		/// value to save.
		/// </summary>
		public int SequenceFileMaxMRUListSize
		{
			get 
			{
				// This value we need to read from TestStand's system PropObj, thus it 
				// is accessed from there and not the ConfigFile PropObj
                return MainForm.GetMainForm().mApplicationManager.MRUFiles.Max;
			}

			set	 
			{
				// This value we need to save into TestStand's system PropObj, thus it 
				// is accessed from there and not the ConfigFile PropObj
				MainForm.GetMainForm().mApplicationManager.MRUFiles.Max = value;
			}
		}

		/// <summary>
		/// Works like MakeStepNamesUnique: the setter pushes the value to the application manager's
		/// EditReadOnlyFiles first, then stores it. The default is true.
		/// </summary>
		public bool AllowEditingReadOnlyFiles
		{
			get 
			{
				return SafeGetBoolean(ALLOW_EDITING_READ_ONLY_FILES_PROP); 
			}

			set	 
			{ 
				// update file editing status
				MainForm.GetMainForm().mApplicationManager.EditReadOnlyFiles = value;

				// save file value
				propObjFilePtr.Data.SetValBoolean(ALLOW_EDITING_READ_ONLY_FILES_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Boolean, true by default.
		/// </summary>
		public bool ShowListViewToolTips
		{
			get 
			{
				return SafeGetBoolean(SHOW_LISTVIEWS_TOOLTIPS_PROP); 
			}

			set	 
			{ 
				propObjFilePtr.Data.SetValBoolean(SHOW_LISTVIEWS_TOOLTIPS_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Boolean, false by default.
		/// </summary>
		public bool HideUserManager
		{
			get 
			{
				return SafeGetBoolean(HIDE_USER_MANAGER_WND_PROP); 
			}

			set	 
			{ 
				propObjFilePtr.Data.SetValBoolean(HIDE_USER_MANAGER_WND_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Enum value stored as a number; the default is Horizontal.
		/// </summary>
		public SeqEdit.SequenceCallGraph.GraphDirectionOptions SequenceCallGraphDirection
		{
			get { return (SeqEdit.SequenceCallGraph.GraphDirectionOptions)SafeGetNumber(SEQUENCE_CALL_GRAPH_DIRECTION_PROP); }

			set	 
			{ 
				propObjFilePtr.Data.SetValNumber(SEQUENCE_CALL_GRAPH_DIRECTION_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					(double)value);
				propObjFilePtr.IncChangeCount();
			}
		}
		
		/// <summary>
		/// Enum value stored as a number; the default is LayeredDigraphLayout.
		/// </summary>
		public SeqEdit.SequenceCallGraph.GraphLayoutOptions SequenceCallGraphLayout
		{
			get { return (SeqEdit.SequenceCallGraph.GraphLayoutOptions)SafeGetNumber(SEQUENCE_CALL_GRAPH_LAYOUT_PROP); }

			set	 
			{ 
				propObjFilePtr.Data.SetValNumber(SEQUENCE_CALL_GRAPH_LAYOUT_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					(double)value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// String, empty by default.
		/// </summary>
		public string SequenceDocumentSelectedExecutionEntryPointName
		{
			get 
			{
				return SafeGetString(SEQUENCE_DOC_SELECTED_EXECUTION_ENTRY_POINT_NAME); 
			}
			set 
			{
				propObjFilePtr.Data.SetValString(SEQUENCE_DOC_SELECTED_EXECUTION_ENTRY_POINT_NAME, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions, 
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Boolean, false by default.
		/// </summary>
		public bool AnalyzeSequenceFileBeforeExecuting
		{
			get { return SafeGetBoolean(ANALYZE_SEQFILE_BEFORE_EXECUTING_PROP); }

			set	 
			{ 
				propObjFilePtr.Data.SetValBoolean(ANALYZE_SEQFILE_BEFORE_EXECUTING_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// String, empty by default.
		/// </summary>
		public string CurrentAnalyzerProject
		{
			get {  return SafeGetString(CURRENT_ANALYZER_PROJECT_PROP); }

			set 
			{
				propObjFilePtr.Data.SetValString(CURRENT_ANALYZER_PROJECT_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// The getter truncates the stored double toward zero, so 4.9 reads as 4. The setter clamps
		/// negatives to 0, stores the value, then trims the workspace list at once. Example:
		/// lowering the size to 2 on a 5-entry list deletes the 3 oldest entries.
		/// </summary>
		public int WorkspaceFileMRUListMaxSize
		{
			get 
			{
				return (int)SafeGetNumber(WORKSPACE_FILE_MRU_LIST_MAX_SIZE_PROP);
			}
			set 
			{
				if (value<0)
					value = 0;
				propObjFilePtr.Data.SetValNumber(WORKSPACE_FILE_MRU_LIST_MAX_SIZE_PROP, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);

				TruncateMRUListPropObjToMaxSize(WORKSPACE_FILE_MRU_LIST_PROP, value);

                propObjFilePtr.IncChangeCount();
			}
		}

		/// <summary>
		/// Reads the stored size as the cap on each call. With a size of 0 the path is inserted and
		/// then removed again, so the list stays empty.
		/// </summary>
		public void AddToWorkspaceFileMRUList(string wsFilePath)
        {
            SetInMRUListPropObj(WORKSPACE_FILE_MRU_LIST_PROP, wsFilePath, WorkspaceFileMRUListMaxSize);
        }

        /// <summary>
        /// Returns a new array of the workspace paths, newest first. Later MRU edits do not change
        /// an array already returned.
        /// </summary>
        public string[] GetWorkspaceFileMRUList()
        {
            NationalInstruments.TestStand.Interop.API.PropertyObject wsFileMRUListPropObj =
                SafeGetObject(WORKSPACE_FILE_MRU_LIST_PROP);

            int i;
            int numElements = wsFileMRUListPropObj.GetNumElements();
            string[] result = new string[numElements];
            for (i = 0; i < numElements; i++)
            {
                result[i] = wsFileMRUListPropObj.GetValStringByOffset(i, (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
            }

            return result;
		}

		/// <summary>
		/// Boolean, true by default.
		/// </summary>
		public bool ShowPasteAttachesTypeWarning
		{
			get { return SafeGetBoolean(SHOW_PASTE_ATTACHES_TYPE_WARNING); }

			set	 
			{ 
				propObjFilePtr.Data.SetValBoolean(SHOW_PASTE_ATTACHES_TYPE_WARNING, 
					(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions,
					value);
				propObjFilePtr.IncChangeCount();
			}
		}

		// If any property doesn't exist, a dialog property file is probably being loaded.
		// Add all the properties required for a config file in order to more safely
		// deal with mistakes.
		private void AddRequiredProperties()
		{
			// Runs from the constructor and from each SafeGet helper whenever a key is missing.
			// Each write uses SetOnlyIfDoesNotExist, so repeated calls leave existing values alone
			// and only fill gaps.
			NationalInstruments.TestStand.Interop.API.PropertyObject configFilePropObj;
			NationalInstruments.TestStand.Interop.API.PropertyObject tempPropObj;
			
			// make the PropertyObject automation object from the Prop Obj pointer
			configFilePropObj = propObjFilePtr.Data;
            
			// Add all properties required for a config file in order to more safely
			// deal with mistakes.  We use the PropOption_SetOnlyIfDoesNotExist so that
			// the default only happens if the properties don't already exist in the
			// configuration data.

			configFilePropObj.SetValBoolean(CLOSE_COMPLETED_EXEDISPLAYS_ON_EXECUTION_START_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, true);
	
			configFilePropObj.SetValBoolean(ALLOW_EDITING_READ_ONLY_FILES_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, true);

			configFilePropObj.SetValBoolean(SHOW_LISTVIEWS_TOOLTIPS_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, true);

			configFilePropObj.SetValBoolean(BREAK_AT_FIRST_STEP_PROP, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, false);
	
			configFilePropObj.SetValBoolean(HIDE_USER_MANAGER_WND_PROP, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, false);

			configFilePropObj.SetValBoolean(BREAK_ON_STEP_FAILURE, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, false);
	
			configFilePropObj.SetValBoolean(BREAK_ON_SEQUENCE_FAILURE, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, false);

			// Stores 1, the number for OPTION_ASK.
			configFilePropObj.SetValNumber(SAVE_BEFORE_RUNNING_OPTION_PROP, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				(double)ConfigFile.SaveBeforeRunningOptions.OPTION_ASK);

			// Stores 2, the number for BACKUP_PROMPT.
			configFilePropObj.SetValNumber(BACKUP_WHEN_REWRITE_NEWVER, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				(double)ConfigFile.BackupWhenSavingInNewerVersionOptions.BACKUP_PROMPT);

			configFilePropObj.SetValNumber(SHOW_PASTETYPE_WARNING_NEXTTIME, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				(double)ConfigFile.SaveBeforeRunningOptions.OPTION_ASK);

			// Stores 0x8, selected-file scope only.
			configFilePropObj.SetValNumber(
				FIND_DLG_SEARCHFOR_OPTIONS_PROP,
                (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
                (double)ConfigFile.Find_SearchFor_DefaultSettings);
			
			// Stores the filter mask 0x53FFDF.
			configFilePropObj.SetValNumber(
				FIND_DLG_FILTER_OPTIONS_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				(double)ConfigFile.Find_Filter_DefaultSettings);

			// A new empty container is built on every call, even when the key already exists; in
			// that case SetOnlyIfDoesNotExist leaves it unstored. The true argument makes it an
			// array, which the MRU code needs for its element counts and offset access.
			tempPropObj = MainForm.GetTSEngine().NewPropertyObject(
				NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_Container, 
				true, "", 0);

			configFilePropObj.SetPropertyObject(
				FIND_DLG_SEARCH_STRING_MRU_LIST_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				tempPropObj);
			tempPropObj = null;

			tempPropObj = MainForm.GetTSEngine().NewPropertyObject(
				NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_Container, 
				true, "", 0);
			configFilePropObj.SetPropertyObject(
				FIND_DLG_FIND_UNDER_DIRECTORY_LIST_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				tempPropObj);
			tempPropObj = null;
	
			tempPropObj = MainForm.GetTSEngine().NewPropertyObject(
				NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_Container, 
				true, "", 0);
			configFilePropObj.SetPropertyObject(
				FIND_DLG_FILES_ON_DISK_LIST_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				tempPropObj);
			tempPropObj = null;

			configFilePropObj.SetValString(
				FIND_DLG_ADAPTER_FILTER,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				"");

			configFilePropObj.SetValString(
				FIND_DLG_LIMIT_TO_NAMED_TYPES,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				"");

			configFilePropObj.SetValString(
				FIND_DLG_LIMIT_TO_NAMED_PROPS,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				"");

			configFilePropObj.SetValBoolean(FIND_DLG_USE_FIND_RESULTS_2_PANE_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				false);

            configFilePropObj.SetValBoolean(MAKE_STEP_NAMES_UNIQUE_PROP,
                (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
                false);

            configFilePropObj.SetValString(LAYOUT_CFG_TO_LOAD_AT_STARTUP_PROP,
                (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
                "");

            // Same array container pattern for the workspace file MRU list.
            NationalInstruments.TestStand.Interop.API.PropertyObject wsFileMRUListPropObj =
                MainForm.GetTSEngine().NewPropertyObject(
                NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_Container, true, "", 0);
            configFilePropObj.SetPropertyObject(WORKSPACE_FILE_MRU_LIST_PROP,
                (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
                wsFileMRUListPropObj);

            // The workspace MRU list holds at most 4 files by default.
            configFilePropObj.SetValNumber(
                WORKSPACE_FILE_MRU_LIST_MAX_SIZE_PROP,
                (int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
                4);

            // The enum is cast to int and widened to double by SetValNumber; the call graph
            // getters cast the double back.
            configFilePropObj.SetValNumber(
				SEQUENCE_CALL_GRAPH_LAYOUT_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				(int)SeqEdit.SequenceCallGraph.GraphLayoutOptions.LayeredDigraphLayout);

			configFilePropObj.SetValNumber(
				SEQUENCE_CALL_GRAPH_DIRECTION_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				(int)SeqEdit.SequenceCallGraph.GraphDirectionOptions.Horizontal);

			configFilePropObj.SetValBoolean(SHOW_PASTE_ATTACHES_TYPE_WARNING,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, true);

			configFilePropObj.SetValBoolean(ANALYZE_SEQFILE_BEFORE_EXECUTING_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, false);

			configFilePropObj.SetValString(CURRENT_ANALYZER_PROJECT_PROP,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, "");

			configFilePropObj.SetValString(
				SEQUENCE_DOC_SELECTED_EXECUTION_ENTRY_POINT_NAME, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				string.Empty);

			// The sweep loop keys get defaults here, like the other settings.
			configFilePropObj.SetValBoolean(
				SWEEP_LOOP_TABLE_SHOW_TEST_VECTORS, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				false);

			// Another empty array container, built the same way, for the CSV export directory MRU
			// list.
			tempPropObj = 
				MainForm.GetTSEngine().NewPropertyObject(
					NationalInstruments.TestStand.Interop.API.PropertyValueTypes.PropValType_Container, 
					true, 
					string.Empty, 
					0);

			configFilePropObj.SetPropertyObject(
				SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_DIRECTORY_PATH_MRU_LIST, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				tempPropObj);
			tempPropObj = null;

			configFilePropObj.SetValString(
				SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_FILE_NAME, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				string.Empty);

			configFilePropObj.SetValString(
				SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_DATA_TAG, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist,
				string.Empty);

			configFilePropObj.SetValString(SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_FILE_OPEN_MODE,
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				string.Empty);

			configFilePropObj.SetValBoolean(
				SWEEP_LOOP_TABLE_EXPORT_TO_CSV_DIALOG_DEFAULT_APPLICATION_CHECK, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_SetOnlyIfDoesNotExist, 
				false);
		}

		/// <summary>
		/// Writes only when a file is held and IsModified is true.
		/// </summary>
		public void WriteIfModified()
		{
			// make sure we have a file to save
			if ((propObjFilePtr != null) && (propObjFilePtr.IsModified))
			{
				try
				{
					bool sequenceModelsChanged;
					bool winFormsControlsChanged;
					// The two out flags returned by this call decide whether the method writes,
					// refreshes the views, or returns early.
					propObjFilePtr.CheckForModifiedTypes("", "", 0, default(NationalInstruments.TestStand.Interop.API.TypeVersionAutoIncrement), out sequenceModelsChanged, out winFormsControlsChanged);

					// When sequence models have changed, the method returns without writing the
					// file in this call.
					if (sequenceModelsChanged)
					{
						return; // Prompting the user and invoking dialogs is being handled by CheckForModifiedTypes.
					}

					// The views are refreshed before WriteFile, so the refresh still happens even
					// if the write throws.
					if (winFormsControlsChanged)
					{
						MainForm.GetMainForm().RefreshAllViews(null, 0);
					}

					// Saves the file in INI format.
					propObjFilePtr.WriteFile(NationalInstruments.TestStand.Interop.API.WriteFileFormat.WriteFileFormat_Ini); 
				}
				catch (COMException e)
				{
					// Only COMException is caught. It is shown as a warning: the exception
					// message, a newline, then the localized CANT_WRITE_CONFIG text. The exception
					// does not propagate.
					string errStr = e.Message;

					errStr = errStr + "\n" + MainForm.RString("SEQEDIT_MSGS", "CANT_WRITE_CONFIG");					
					
					MainForm.MsgBox(errStr, System.Windows.Forms.MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// All four Safe getters share this pattern: check Exists with no options, call
		/// AddRequiredProperties if the key is missing, then read. The repair fills every missing
		/// default key, not just the one requested.
		/// </summary>
		private string SafeGetString(string lookupString)
		{
			if (!propObjFilePtr.Data.Exists(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions))
			{
				AddRequiredProperties();
			}

			return propObjFilePtr.Data.GetValString(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
		}


		/// <summary>
		/// Returns the raw double; callers cast it to uint, int or an enum.
		/// </summary>
		private double SafeGetNumber(string lookupString)
		{
			if (!propObjFilePtr.Data.Exists(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions))
			{
				AddRequiredProperties();
			}

			return propObjFilePtr.Data.GetValNumber(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
		}

		/// <summary>
		/// Boolean form of the same check-repair-read pattern.
		/// </summary>
		private bool SafeGetBoolean(string lookupString)
		{
			if (!propObjFilePtr.Data.Exists(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions))
			{
				AddRequiredProperties();
			}

			return propObjFilePtr.Data.GetValBoolean(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
		}

		/// <summary>
		/// The MRU helpers call DeleteElements and SetValStringByOffset on the returned object,
		/// then call IncChangeCount on the file.
		/// </summary>
		private NationalInstruments.TestStand.Interop.API.PropertyObject SafeGetObject(string lookupString)
		{
			if (!propObjFilePtr.Data.Exists(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions))
			{
				AddRequiredProperties();
			}

			return propObjFilePtr.Data.GetPropertyObject(
				lookupString, 
				(int)NationalInstruments.TestStand.Interop.API.PropOption.PropOption_NoOptions);
		}
	}
}
