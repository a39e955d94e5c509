/*
 * Collects the strings used by the create-subsequence-from-steps tooling. Most entries are
 * resource keys: a section constant names a resource section, and the other constants name entries
 * within it. SubsequenceFromStepsUtility.UniqueSequenceName, for example, passes COMMAND_SECTION
 * with DEFAULT_SEQUENCE_NAME or ITEM_INSERT_NAME_FORMAT to Engine.GetResourceString. A few entries
 * hold literal values instead of keys, such as the step type name and the lookup-string prefixes.
 */
namespace SeqEdit.RefactoringTools
{
	internal static class SubsequenceFromStepsConstants
	{
		//********
		//* Constants
		//********
		#region Constants

		#region Resource File Constants

		#region Commands
		internal const string COMMAND_SECTION = "TSUI_COMMANDS";
		/// <summary>
		/// Looked up under COMMAND_SECTION for the default new sequence name; UniqueSequenceName
		/// returns that name unchanged when the file has no sequence with it.
		/// </summary>
		internal const string DEFAULT_SEQUENCE_NAME = "NEW_SEQUENCE_DEFAULT_NAME";
		/// <summary>
		/// Names a format entry: UniqueSequenceName puts the default name in place of %1, then
		/// replaces everything from %2 onward with a counter. The counter tries 2, 3 and so on
		/// until the file has no sequence of that name.
		/// </summary>
		internal const string ITEM_INSERT_NAME_FORMAT = "ITEM_INSERT_NAME_FORMAT_N";
		internal const string CREATE_SUBSEQUENCE = "CREATE_SUBSEQUENCE";
		#endregion

		#region Menus
		internal const string MENU_SECTION = "SEQEDIT_MENUS";
		#endregion

		#region Sequence
		/// <summary>
		/// Literal step type name, not a resource key.
		/// </summary>
		internal const string SEQUENCE_CALL_STEP_TYPE = "SequenceCall";
		/// <summary>
		/// Literal lookup-string prefix, not a resource key.
		/// </summary>
		internal const string SEQUENCE_LOOKUP_STRING = "Data.Seq[";
		#endregion

		#region FileGlobals
		/// <summary>
		/// Literal lookup string and property name for file globals, not resource keys.
		/// </summary>
		internal const string FILE_GLOBAL_DEFAULTS = "Data.FileGlobalDefaults";
		internal const string FILE_GLOBALS = "FileGlobals";
		#endregion

		#region Property Section
		/// <summary>
		/// Section whose entries are the three property flag keys below.
		/// </summary>
		internal const string PROPERTY_FLAG_SECTION = "PropDescr_PropFlags";
		internal const string NON_DELETABLE_FLAG = "PropFlags_NotDeletable";
		internal const string NON_EDITABLE_FLAG = "PropFlags_NotEditable";
		internal const string SHAREABLE_FLAG = "PropFlags_Shared";
		#endregion

		#endregion

		#region Create Subsequence Resource File
		/// <summary>
		/// Section holding the dialog and output message keys that follow.
		/// </summary>
		internal const string CREATE_SUBSEQUENCE_SECTION = "CREATE_SUBSEQUENCE";
		internal const string SEQUENCE_NAME_ERROR = "SEQUENCE_NAME_ERROR";
		internal const string SEQUENCE_NAME_EMPTY_ERROR = "SEQUENCE_NAME_EMPTY_ERROR";
		internal const string SEQUENCE_FILE_PATH_EMPTY = "SEQUENCE_FILE_PATH_EMPTY";
		internal const string OPEN_FILE_DIALOG_TITLE = "OPEN_FILE_DIALOG_TITLE";
		internal const string FILE_FORMAT = "FILE_FORMAT";
		internal const string OK_BUTTON = "OK";
		internal const string BROWSE = "BROWSE";
		internal const string PATH_INVALID = "PATH_INVALID";
		internal const string REVERT = "REVERT";
		internal const string RESTORE = "RESTORE";
		internal const string POTENTIAL_PARAMETERS = "POTENTIAL_PARAMETERS";
		internal const string ORIGINAL_LOCATION = "ORIGINAL_LOCATION";
		internal const string AUTO_RESOLVED_REFERENCES = "AUTO_RESOLVED_REFERENCES";
		internal const string POSSIBLE_REFERENCES = "POSSIBLE_REFERENCES";
		internal const string NO_PARAMETERS_MESSAGE = "NO_PARAMETERS_MESSAGE";
		internal const string DIRTY_DOT = "(*)";
		internal const string SELECT_REFERENCE_TEXT = "SELECT_REFERENCE_TEXT";
		internal const string SELECTED_REFERENCE_TEXT = "SELECTED_REFERENCE_TEXT";
		internal const string CREATE_SUBSEQUENCE_CATEGORY = "CREATE_SUBSEQUENCE_CATEGORY";
		internal const string OUTPUT_STATUS_MESSAGE = "OUTPUT_STATUS_MESSAGE";
		internal const string OUTPUT_RUNTIME_ERROR_WARNING = "OUTPUT_RUNTIME_ERROR_WARNING";
		internal const string OUTPUT_DELETE_MESSAGE = "OUTPUT_DELETE_MESSAGE";
		internal const string OUTPUT_AMBIGUOUS_MESSAGE = "OUTPUT_AMBIGUOUS_MESSAGE";
		#endregion

		#region Create Steps Resource File
		/// <summary>
		/// Keys for the step-creation, identification and progress text.
		/// </summary>
		internal const string CREATE_SEQUENCE_AND_STEPS = "CREATE_SEQ_AND_STEPS";
		internal const string IDENTIFY_LOCAL = "IDENTIFY_LOCAL";
		internal const string IDENTIFY_PARAMETERS = "IDENTIFY_PARAMETERS";
		internal const string IDENTIFY_LOCALS_PARAMETERS = "IDENTIFY_LOCALS_PARAMETERS";
		internal const string PROGRESS_COMPLETED = "PROGRESS_COMPLETED";
		internal const string STATUS = "STATUS";
		internal const string PROGRESS = "PROGRESS";
		internal const string CREATE_SEQUENCE_PROGRESS = "CREATE_SEQUENCE_PROGRESS";
		/// <summary>
		/// The only integer in this class, so it is not a resource key.
		/// </summary>
		internal const int PROGRESS_COPY_STEPS = 10;
		internal const string CREATING_PREVIEW = "CREATING_PREVIEW_PROGRESS_BAR";

		#endregion

		#endregion
	}
}
