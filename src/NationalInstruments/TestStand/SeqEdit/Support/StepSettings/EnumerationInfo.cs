// The step settings' choice lists: the values a combo box offers for a step, module or parameter setting, each with its display text.
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// The values are pinned at 0 and 1, so a stored or compared integer keeps its meaning even if
    /// the members are reordered.
    /// </summary>
    public enum NumericType
    {
        Int = 0,
        Double = 1
    }

    /// <summary>
    /// One entry of a choice list: the text the user sees and the value the setting takes. Both are
    /// fixed at construction.
    /// </summary>
    public class EnumerationItem
    {
        private readonly string mDisplayName;
        /// <summary>
        /// Typed as object because the lists hold values of several kinds: boxed interop
        /// enumeration members, plain ints, and strings.
        /// </summary>
        private readonly object mEnumValue;

        public EnumerationItem(string displayName, object enumValue)
        {
            mDisplayName = displayName;
            mEnumValue = enumValue;
        }

        /// <summary>
        /// Returns the same field as DisplayName, so a control can bind to either property name and
        /// show the same text.
        /// </summary>
        public string DisplayText
        {
            get { return mDisplayName; }
        }

        public string DisplayName
        {
            get { return mDisplayName; }
        }

        public object EnumValue
        {
            get { return mEnumValue; }
        }

        /// <summary>
        /// A control that shows items through ToString lists the display text, not the underlying
        /// value.
        /// </summary>
        public override string ToString()
        {
            return mDisplayName;
        }
    }

    public static class EnumerationInfo
    {
        /// <summary>
        /// Resource category for the step-level lists. The parameter lists below take their
        /// category from the caller instead.
        /// </summary>
        private const string StepSettingsCategory = "STEP_SETTINGS";

        // The text of a resource symbol of a category; the given text when the engine has none.
        private static string Text(string category, string symbol, string text)
        {
            // With no engine available, the built-in English text is returned, so every list can
            // still be built without resources.
            Engine engine = EnumerationInfoHelper.Engine;
            if (engine == null)
            {
                return text;
            }
            object found;
            // The given text is passed as the lookup default. The found out-value is not used;
            // only the returned string decides.
            string result = engine.GetResourceString(category, symbol, text, out found);
            // Falls back to the given text when the lookup returns null, an empty string or the
            // symbol itself. For example, if "LOAD_DYNAMIC" comes back unchanged, the item shows
            // "Load dynamically".
            return (string.IsNullOrEmpty(result) || result == symbol) ? text : result;
        }

        /// <summary>
        /// Reads the arguments as consecutive triples of resource symbol, default text and value,
        /// and keeps their order. Twelve arguments give items at i = 0, 3, 6 and 9, which is four
        /// items. The loop condition i + 2 &lt; Length drops an incomplete trailing triple: seven
        /// arguments give two items and ignore the seventh. A non-string in a symbol or text slot
        /// throws InvalidCastException at the cast.
        /// </summary>
        private static EnumerationItem[] Items(string category, params object[] symbolTextValue)
        {
            List<EnumerationItem> items = new List<EnumerationItem>();
            for (int i = 0; i + 2 < symbolTextValue.Length; i += 3)
            {
                items.Add(new EnumerationItem(Text(category, (string)symbolTextValue[i], (string)symbolTextValue[i + 1]), symbolTextValue[i + 2]));
            }
            return items.ToArray();
        }

        /// <summary>
        /// Four module load choices whose values are the interop ModuleLoadOptions members, stored
        /// boxed in EnumValue. The resource text is looked up again on every call, so each call
        /// returns a new array.
        /// </summary>
        public static EnumerationItem[] GetStepModuleLoadOptions()
        {
            return Items(StepSettingsCategory,
                "LOAD_PRELOAD_WHEN_OPENED", "Preload when opening sequence file", ModuleLoadOptions.mlPreloadWhenOpened,
                "LOAD_PRELOAD_WHEN_EXECUTED", "Preload when execution begins", ModuleLoadOptions.mlPreloadWhenExecuted,
                "LOAD_DYNAMIC", "Load dynamically", ModuleLoadOptions.mlLoadDynamic,
                "LOAD_FILE_OPTION", "Use file setting", ModuleLoadOptions.mlFileLoadOption);
        }

        /// <summary>
        /// Four unload choices mapped to ModuleUnloadOptions members. The last one defers to the
        /// file's own setting, as the load list does.
        /// </summary>
        public static EnumerationItem[] GetStepModuleUnloadOptions()
        {
            return Items(StepSettingsCategory,
                "UNLOAD_AFTER_STEP", "Unload after step executes", ModuleUnloadOptions.muUnloadAfterStep,
                "UNLOAD_AFTER_SEQUENCE", "Unload after sequence executes", ModuleUnloadOptions.muUnloadAfterSequence,
                "UNLOAD_WHEN_CLOSED", "Unload when sequence file is closed", ModuleUnloadOptions.muUnloadWhenClosed,
                "UNLOAD_FILE_OPTION", "Use file setting", ModuleUnloadOptions.muFileUnloadOption);
        }

        /// <summary>
        /// The values are plain ints 0 to 2, not enumeration members, so a reader of EnumValue gets
        /// a boxed int in display order.
        /// </summary>
        public static EnumerationItem[] GetWindowActivationOptions()
        {
            return Items(StepSettingsCategory,
                "WINDOW_ACTIVATION_NONE", "None", 0,
                "WINDOW_ACTIVATION_ACTIVATE_WHEN_DONE", "Activate when done", 1,
                "WINDOW_ACTIVATION_ACTIVATE_WHEN_STARTED", "Activate when started", 2);
        }

        /// <summary>
        /// Boxed ints where 0 means enabled, 1 disabled and 2 defers to the sequence. The order of
        /// the text does not follow an on/off pattern.
        /// </summary>
        public static EnumerationItem[] GetResultRecordingOptions()
        {
            return Items(StepSettingsCategory,
                "RESULT_RECORDING_ENABLED", "Enabled", 0,
                "RESULT_RECORDING_DISABLED", "Disabled", 1,
                "RESULT_RECORDING_FILE", "Use sequence setting", 2);
        }

        /// <summary>
        /// The values are strings that differ from the display text for the forced modes. For
        /// example, "Force Pass" carries "Pass" and "Force Fail" carries "Fail".
        /// </summary>
        public static EnumerationItem[] GetRunModes()
        {
            return Items(StepSettingsCategory,
                "RUN_MODE_NORMAL", "Normal", "Normal",
                "RUN_MODE_SKIP", "Skip", "Skip",
                "RUN_MODE_FORCE_PASS", "Force Pass", "Pass",
                "RUN_MODE_FORCE_FAIL", "Force Fail", "Fail");
        }

        /// <summary>
        /// Boxed ints 0 to 2. Value 0 defers to the station option instead of choosing a behavior
        /// itself.
        /// </summary>
        public static EnumerationItem[] GetEvalPrecondOptions()
        {
            return Items(StepSettingsCategory,
                "EVAL_PRECOND_USE_STATION", "Use station option", 0,
                "EVAL_PRECOND_ALWAYS", "Evaluate preconditions", 1,
                "EVAL_PRECOND_NEVER", "Do not evaluate preconditions", 2);
        }

        /// <summary>
        /// Boxed ints 0 to 2. Value 0 keeps the current tracing setting; 1 and 2 disable and enable
        /// it.
        /// </summary>
        public static EnumerationItem[] GetSeqCallTraceSettings()
        {
            return Items(StepSettingsCategory,
                "SEQCALL_TRACE_USE_CURRENT", "Use current tracing setting", 0,
                "SEQCALL_TRACE_DISABLE", "Disable tracing in sequence", 1,
                "SEQCALL_TRACE_ENABLE", "Enable tracing in sequence", 2);
        }

        /// <summary>
        /// String values that differ from the text. For example, "Fixed number of loops" carries
        /// "FixedNumLoops" and "Pass/Fail count" carries "PassFailCount".
        /// </summary>
        public static EnumerationItem[] GetStepLoopTypes()
        {
            return Items(StepSettingsCategory,
                "LOOP_TYPE_NONE", "None", "NoLooping",
                "LOOP_TYPE_FIXED", "Fixed number of loops", "FixedNumLoops",
                "LOOP_TYPE_PASS_FAIL", "Pass/Fail count", "PassFailCount",
                "LOOP_TYPE_CUSTOM", "Custom", "Custom");
        }

        /// <summary>
        /// String values. The display text and value differ for most entries; for example, "Call
        /// sequence" carries "Cback" and "Goto next step" carries "Next".
        /// </summary>
        public static EnumerationItem[] GetPostActionValues()
        {
            return Items(StepSettingsCategory,
                "POST_ACTION_NEXT_STEP", "Goto next step", "Next",
                "POST_ACTION_GOTO", "Goto destination", "Goto",
                "POST_ACTION_TERMINATE", "Terminate execution", "Terminate",
                "POST_ACTION_CALL_SEQUENCE", "Call sequence", "Cback",
                "POST_ACTION_BREAK", "Break", "Break");
        }

        /// <summary>
        /// Five boxed ints, 0 to 4. Value 0 defers to the sequence option.
        /// </summary>
        public static EnumerationItem[] GetBatchSynchronizationOptions()
        {
            return Items(StepSettingsCategory,
                "BATCH_SYNC_USE_SEQUENCE", "Use sequence option", 0,
                "BATCH_SYNC_NONE", "None", 1,
                "BATCH_SYNC_SERIAL", "Serial (one thread at a time)", 2,
                "BATCH_SYNC_PARALLEL", "Parallel", 3,
                "BATCH_SYNC_ONE_THREAD_ONLY", "One thread only", 4);
        }

        /// <summary>
        /// Values are SeqCallMultithreadOptions members. The first entry, shown as using the
        /// current thread, carries SeqCallNone.
        /// </summary>
        public static EnumerationItem[] GetSeqCallMultithreadOptions()
        {
            return Items(StepSettingsCategory,
                "SEQCALL_CURRENT_THREAD", "Use current thread", SeqCallMultithreadOptions.SeqCallNone,
                "SEQCALL_NEW_THREAD", "Use new thread", SeqCallMultithreadOptions.SeqCallNewThread,
                "SEQCALL_NEW_EXECUTION", "Use new execution", SeqCallMultithreadOptions.SeqCallNewExecution,
                "SEQCALL_REMOTE", "Run sequence on remote computer", SeqCallMultithreadOptions.SeqCallRemote);
        }

        /// <summary>
        /// Three SeqCallNewExecModelOptions members. The first one carries the member that skips
        /// calling a new entry point.
        /// </summary>
        public static EnumerationItem[] GetSeqCallNewExecModelOptions()
        {
            return Items(StepSettingsCategory,
                "SEQCALL_NEW_EXEC_NO_ENTRY_POINT", "Do not use a process model", SeqCallNewExecModelOptions.SeqCallNewExecModelOption_DoNotCallNewEntryPoint,
                "SEQCALL_NEW_EXEC_CURRENT_FILE", "Use the process model of the current file", SeqCallNewExecModelOptions.seqCallNewExecUseCurrentFile,
                "SEQCALL_NEW_EXEC_SPECIFY_MODEL", "Use a specified process model", SeqCallNewExecModelOptions.seqCallNewExecSpecifyModel);
        }

        /// <summary>
        /// Three SeqCallWaitForExecOptions members, listed in the order: wait at thread end, wait
        /// for completion, do not wait.
        /// </summary>
        public static EnumerationItem[] GetSeqCallWaitForExecOptions()
        {
            return Items(StepSettingsCategory,
                "SEQCALL_WAIT_ASYNC", "Wait at the end of the thread", SeqCallWaitForExecOptions.seqCallNewExecWaitAsyncOnExecutionDone,
                "SEQCALL_WAIT", "Wait for the execution to complete", SeqCallWaitForExecOptions.WaitForNewExecToComplete,
                "SEQCALL_DO_NOT_WAIT", "Do not wait", SeqCallWaitForExecOptions.seqCallNewExecDoNotWait);
        }

        /// <summary>
        /// Three SwitchExecOperations members. The combined connect-then-disconnect operation comes
        /// first.
        /// </summary>
        public static EnumerationItem[] GetSwitchExecOperations()
        {
            return Items(StepSettingsCategory,
                "SWITCH_CONNECT_THEN_DISCONNECT", "Connect and disconnect", SwitchExecOperations.SwitchExecOperation_ConnectThenDisconnect,
                "SWITCH_CONNECT", "Connect", SwitchExecOperations.SwitchExecOperation_ConnectOnly,
                "SWITCH_DISCONNECT", "Disconnect", SwitchExecOperations.SwitchExecOperation_DisconnectOnly);
        }

        /// <summary>
        /// Two SwitchExecMulticonnectModes members: search for existing routes, or no multiconnect.
        /// </summary>
        public static EnumerationItem[] GetSwitchExecMulticonnectModes()
        {
            return Items(StepSettingsCategory,
                "SWITCH_MULTICONNECT_SEARCH", "Search for existing routes", SwitchExecMulticonnectModes.SwitchExecMulticonnectMode_Search,
                "SWITCH_NO_MULTICONNECT", "No multiconnect", SwitchExecMulticonnectModes.SwitchExecMulticonnectMode_NoMulticonnect);
        }

        /// <summary>
        /// Four SwitchExecLifetimes members, listed from the narrowest scope (step) to the widest
        /// (execution).
        /// </summary>
        public static EnumerationItem[] GetSwitchExecLifetimes()
        {
            return Items(StepSettingsCategory,
                "SWITCH_LIFETIME_STEP", "Step", SwitchExecLifetimes.SwitchExecLifetime_OwningStep,
                "SWITCH_LIFETIME_SEQUENCE", "Sequence", SwitchExecLifetimes.SwitchExecLifetime_Sequence,
                "SWITCH_LIFETIME_THREAD", "Thread", SwitchExecLifetimes.SwitchExecLifetime_Thread,
                "SWITCH_LIFETIME_EXECUTION", "Execution", SwitchExecLifetimes.SwitchExecLifetime_Execution);
        }

        /// <summary>
        /// Boxed ints: 0 for before the step, 1 for after it.
        /// </summary>
        public static EnumerationItem[] GetSwitchExecOperationOrders()
        {
            return Items(StepSettingsCategory,
                "SWITCH_ORDER_BEFORE", "Before step", 0,
                "SWITCH_ORDER_AFTER", "After step", 1);
        }

        /// <summary>
        /// Two HTBasicWorkingDirTypes members: the current directory or a specified one.
        /// </summary>
        public static EnumerationItem[] GetHTBasicWorkingDirTypes()
        {
            return Items(StepSettingsCategory,
                "HTBASIC_WORKING_DIR_CURRENT", "Use current directory", HTBasicWorkingDirTypes.WorkingDirCurrent,
                "HTBASIC_WORKING_DIR_SPECIFIED", "Specify directory", HTBasicWorkingDirTypes.WorkingDirSpecified);
        }

        /// <summary>
        /// The caller's category lets the same symbols, such as "CATEGORY_NUMBER", resolve to text
        /// from different resource categories. Only four return categories are offered, including
        /// Void.
        /// </summary>
        public static EnumerationItem[] GetCVIReturnValueCategories(string category)
        {
            return Items(category,
                "CATEGORY_NUMBER", "Numeric", CVIParameterCategories.kCVIParameterCategory_Number,
                "CATEGORY_VOID", "Void", CVIParameterCategories.kCVIParameterCategory_Void,
                "CATEGORY_STRING", "C String", CVIParameterCategories.kCVIParameterCategory_String,
                "CATEGORY_ENUM", "Enum", CVIParameterCategories.kCVIParameterCategory_Enum);
        }

        /// <summary>
        /// The same four return categories as the CVI list, taken from DllParameterCategories, plus
        /// Handle.
        /// </summary>
        public static EnumerationItem[] GetDllReturnValueCategories(string category)
        {
            return Items(category,
                "CATEGORY_NUMBER", "Numeric", DllParameterCategories.kDllParameterCategory_Number,
                "CATEGORY_VOID", "Void", DllParameterCategories.kDllParameterCategory_Void,
                "CATEGORY_STRING", "C String", DllParameterCategories.kDllParameterCategory_String,
                "CATEGORY_ENUM", "Enum", DllParameterCategories.kDllParameterCategory_Enum,
                "CATEGORY_HANDLE", "Handle", DllParameterCategories.kDllParameterCategory_Handle);
        }

        /// <summary>
        /// Twelve parameter categories. Unlike the return-value list, there is no Void, and string
        /// parameters show "String" rather than "C String".
        /// </summary>
        public static EnumerationItem[] GetCVIParameterCategories(string category)
        {
            return Items(category,
                "CATEGORY_NUMBER", "Numeric", CVIParameterCategories.kCVIParameterCategory_Number,
                "CATEGORY_STRING", "String", CVIParameterCategories.kCVIParameterCategory_String,
                "CATEGORY_OBJECT", "Object", CVIParameterCategories.kCVIParameterCategory_Object,
                "CATEGORY_STRUCT", "C Struct", CVIParameterCategories.kCVIParameterCategory_Struct,
                "CATEGORY_ENUM", "Enum", CVIParameterCategories.kCVIParameterCategory_Enum,
                "CATEGORY_ARRAY_OF_NUMBERS", "Array of Numbers", CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers,
                "CATEGORY_ARRAY_OF_STRINGS", "Array of Strings", CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings,
                "CATEGORY_ARRAY_OF_OBJECTS", "Array of Objects", CVIParameterCategories.kCVIParameterCategory_ArrayOfObjects,
                "CATEGORY_ARRAY_OF_STRUCTS", "Array of Structs", CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs,
                "CATEGORY_ARRAY_OF_ENUMS", "Array of Enums", CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums,
                "CATEGORY_TEST_DATA", "tTestData", CVIParameterCategories.kCVIParameterCategory_TestData,
                "CATEGORY_TEST_ERROR", "tTestError", CVIParameterCategories.kCVIParameterCategory_TestError);
        }

        /// <summary>
        /// Fourteen categories. It adds handle and complex-number kinds, and their arrays, to the
        /// set shared with the CVI list.
        /// </summary>
        public static EnumerationItem[] GetDllParameterCategories(string category)
        {
            return Items(category,
                "CATEGORY_NUMBER", "Numeric", DllParameterCategories.kDllParameterCategory_Number,
                "CATEGORY_STRING", "String", DllParameterCategories.kDllParameterCategory_String,
                "CATEGORY_OBJECT", "Object", DllParameterCategories.kDllParameterCategory_Object,
                "CATEGORY_STRUCT", "C Struct", DllParameterCategories.kDllParameterCategory_Struct,
                "CATEGORY_ENUM", "Enum", DllParameterCategories.kDllParameterCategory_Enum,
                "CATEGORY_HANDLE", "Handle", DllParameterCategories.kDllParameterCategory_Handle,
                "CATEGORY_COMPLEX", "Complex Number", DllParameterCategories.kDllParameterCategory_ComplexNumber,
                "CATEGORY_ARRAY_OF_NUMBERS", "Array of Numbers", DllParameterCategories.kDllParameterCategory_ArrayOfNumbers,
                "CATEGORY_ARRAY_OF_STRINGS", "Array of Strings", DllParameterCategories.kDllParameterCategory_ArrayOfStrings,
                "CATEGORY_ARRAY_OF_OBJECTS", "Array of Objects", DllParameterCategories.kDllParameterCategory_ArrayOfObjects,
                "CATEGORY_ARRAY_OF_STRUCTS", "Array of Structs", DllParameterCategories.kDllParameterCategory_ArrayOfStructs,
                "CATEGORY_ARRAY_OF_ENUMS", "Array of Enums", DllParameterCategories.kDllParameterCategory_ArrayOfEnums,
                "CATEGORY_ARRAY_OF_HANDLES", "Array of Handles", DllParameterCategories.kDllParameterCategory_ArrayOfHandles,
                "CATEGORY_ARRAY_OF_COMPLEX", "Array of Complex Numbers", DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers);
        }

        /// <summary>
        /// Six numeric C types. The display text names the width and sign, for example "64-bit
        /// Unsigned Integer" for CommonCParameterType_U64.
        /// </summary>
        public static EnumerationItem[] GetCommonCParameterNumericTypes(string category)
        {
            return Items(category,
                "TYPE_INT", "32-bit Signed Integer", CommonCParameterTypes.kCommonCParameterType_Int,
                "TYPE_DOUBLE", "64-bit Real Number (double)", CommonCParameterTypes.kCommonCParameterType_Double,
                "TYPE_I64", "64-bit Signed Integer", CommonCParameterTypes.CommonCParameterType_I64,
                "TYPE_U64", "64-bit Unsigned Integer", CommonCParameterTypes.CommonCParameterType_U64,
                "TYPE_ENUM", "Enumerated", CommonCParameterTypes.kCommonCParameterType_Enumerated,
                "TYPE_STRUCT", "Struct", CommonCParameterTypes.kCommonCParameterType_Struct);
        }

        /// <summary>
        /// Three string passing types: a plain C string, a fixed-length C string buffer and a
        /// fixed-length BSTRING.
        /// </summary>
        public static EnumerationItem[] GetCommonCParameterStringTypes(string category)
        {
            return Items(category,
                "TYPE_CSTRING", "C String", CommonCParameterTypes.kCommonCParameterType_CString,
                "TYPE_FIXED_CSTRING", "C String Buffer", CommonCParameterTypes.kCommonCParameterType_FixedLengthCString,
                "TYPE_FIXED_BSTRING", "Fixed Length String", CommonCParameterTypes.kCommonCParameterType_FixedLengthBString);
        }

        /// <summary>
        /// The single entry carries the same Int type as "32-bit Signed Integer" in the numeric
        /// list. Only the display text tells the two apart.
        /// </summary>
        public static EnumerationItem[] GetCommonCParameterObjectTypes(string category)
        {
            return Items(category,
                "TYPE_OBJECT_INT", "Object Reference", CommonCParameterTypes.kCommonCParameterType_Int);
        }

        /// <summary>
        /// The reference option is shown as "By Pointer" here, while the class and CVI lists show
        /// the same value as "By Reference".
        /// </summary>
        public static EnumerationItem[] GetDllParameterPassOptions(string category)
        {
            return Items(category,
                "PASS_BY_VALUE", "By Value", CommonCParameterPassOptions.CommonCParameterPass_Value,
                "PASS_BY_REFERENCE", "By Pointer", CommonCParameterPassOptions.CommonCParameterPass_Reference);
        }

        /// <summary>
        /// Same two values as the DLL list; only the text of the reference option differs.
        /// </summary>
        public static EnumerationItem[] GetDllClassParameterPassOptions(string category)
        {
            return Items(category,
                "PASS_BY_VALUE", "By Value", CommonCParameterPassOptions.CommonCParameterPass_Value,
                "PASS_BY_REFERENCE", "By Reference", CommonCParameterPassOptions.CommonCParameterPass_Reference);
        }

        /// <summary>
        /// Same values and text as the DLL class parameter list.
        /// </summary>
        public static EnumerationItem[] GetCVIParameterPassOptions(string category)
        {
            return Items(category,
                "PASS_BY_VALUE", "By Value", CommonCParameterPassOptions.CommonCParameterPass_Value,
                "PASS_BY_REFERENCE", "By Reference", CommonCParameterPassOptions.CommonCParameterPass_Reference);
        }

        /// <summary>
        /// Offers one choice: array elements passed by reference, shown as a data pointer.
        /// </summary>
        public static EnumerationItem[] GetCommonCParameterArrayElemPassOptions(string category)
        {
            return Items(category,
                "PASS_ARRAY_BY_REFERENCE", "Array Data Pointer", CommonCParameterPassOptions.CommonCParameterPass_Reference);
        }

        /// <summary>
        /// Three result actions: no check, error if negative, error if non-zero.
        /// </summary>
        public static EnumerationItem[] GetCommonCParameterResultActions(string category)
        {
            return Items(category,
                "RESULT_ACTION_NO_ACTION", "No Action", CommonCParameterResultActions.kCommonCParameterResultAction_DoNotCheckResult,
                "RESULT_ACTION_ERROR_IF_NEGATIVE", "Error If Negative", CommonCParameterResultActions.kCommonCParameterResultAction_ErrorIfNegative,
                "RESULT_ACTION_ERROR_IF_NONZERO", "Error If Non-Zero", CommonCParameterResultActions.kCommonCParameterResultAction_ErrorIfNonZero);
        }
    }
}
