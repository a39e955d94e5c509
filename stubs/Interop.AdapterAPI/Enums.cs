// Stand-in for the test engine adapters' enumerations (parameter categories and types, call options, code templates).
using System;

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    public enum SeqCallMultithreadOptions
    {
        SeqCallNone = 0, SeqCall_MT_CurrentThread = 0, seqCallMultithreadNone = 0,
        SeqCallNewThread = 1, SeqCall_MT_NewThread = 1, SeqCallMultithread_NewThread = 1, seqCallMultithreadNewThread = 1,
        SeqCallNewExecution = 2, SeqCall_MT_NewExecution = 2, SeqCallMultithread_NewExecution = 2, seqCallMultithreadNewExecution = 2,
        SeqCallMultithreadOption_UseNewExecution = 2,
        SeqCallRemote = 3, seqCallRemoteExecution = 3, SeqCallMultithreadOption_RunSequenceRemotely = 3,
        SeqCall_RemoteCallByReference = 4
    }

    public enum SeqCallNewExecModelOptions
    {
        SeqCallNewExecModelOption_DoNotCallNewEntryPoint = 0, UseSameModel = 0,
        seqCallNewExecUseCurrentFile = 1, SelectExecToBeExecuted = 1,
        seqCallNewExecSpecifyModel = 2, UseDifferentSeqFile = 2
    }

    public enum SeqCallWaitForExecOptions
    {
        seqCallNewExecWaitAsyncOnExecutionDone = 0,
        WaitForNewExecToComplete = 1,
        seqCallNewExecDoNotWait = 2
    }

    public enum ActiveXModuleCreateOptions
    {
        UseExisting = 0, ACTIVEXMODULECREATEOPTIONS_ACTIVE = 0,
        AlwaysCreateLocal = 1, ACTIVEXMODULECREATEOPTIONS_NEW = 1,
        ACTIVEXMODULECREATEOPTIONS_FROMFILE = 2
    }

    public enum ActiveXModuleMemberTypes
    {
        ActiveXMemberNotCalled = 0,
        ActiveXMemberMethod = 1,
        ActiveXMemberPropGet = 2,
        ActiveXMemberPropSet = 3,
        ActiveXMemberPropPutRef = 4
    }

    public enum CodeTemplateTypes
    {
        codeTemplateType_StepModuleCommonC = 0,
        codeTemplateType_StepModuleFlexibleC = 1,
        codeTemplateType_StepFileC = 2,
        codeTemplateType_StepFileCWithCSRL = 3
    }

    public enum AdapterCodeTemplatePolicies
    {
        adapterCodeTemplatePolicy_PreferInterfaceSpecific = 0,
        adapterCodeTemplatePolicy_AlwaysAdapterSpecific = 1,
        adapterCodeTemplatePolicy_AlwaysUseStepInterfaceBased = 2
    }

    public enum CommonCParameterPassOptions
    {
        CommonCParameterPass_Value = 0, kCommonCParameterPassOption_ByValue = 0,
        CommonCParameterPass_Reference = 1, kCommonCParameterPassOption_ByReference = 1
    }

    public enum CommonCParameterTypes
    {
        kCommonCParameterType_Int = 0,
        kCommonCParameterType_Double = 1,
        CommonCParameterType_I64 = 2,
        CommonCParameterType_U64 = 3,
        kCommonCParameterType_CString = 4,
        kCommonCParameterType_FixedLengthCString = 5,
        kCommonCParameterType_FixedLengthBString = 6,
        kCommonCParameterType_Enumerated = 7,
        kCommonCParameterType_Struct = 8,
        kCommonCParameterType_ParameterTypeMask = 0xFF
    }

    public enum DllParameterCategories
    {
        CommonParameterCategory_None = 0, kDllParameterCategory_Number = 0,
        kDllParameterCategory_Void = 1,
        kDllParameterCategory_String = 2,
        kDllParameterCategory_Object = 3,
        kDllParameterCategory_Struct = 4,
        kDllParameterCategory_Enum = 5,
        kDllParameterCategory_ArrayOfNumbers = 6,
        kDllParameterCategory_ArrayOfStrings = 7,
        kDllParameterCategory_ArrayOfObjects = 8,
        kDllParameterCategory_ArrayOfStructs = 9,
        kDllParameterCategory_ArrayOfEnums = 10,
        kDllParameterCategory_Handle = 11,
        kDllParameterCategory_ArrayOfHandles = 12,
        kDllParameterCategory_ComplexNumber = 13,
        kDllParameterCategory_ArrayOfComplexNumbers = 14,
        kDllParameterCategory_DotNetObject = 15,
        kDllParameterCategory_ArrayOfDotNetObjects = 16,
        kDllParameterCategory_DotNetReference = 17,
        kDllParameterCategory_ArrayOfDotNetReferences = 18,
        kDllParameterCategory_MStudioObject = 19,
        kDllParameterCategory_ArrayOfMStudioObjects = 20,
        kDllParameterCategory_MStudioReference = 21,
        kDllParameterCategory_Callback = 22,
        kDllParameterCategory_TSObject = 23,
        kDllParameterCategory_Unknown = 24
    }

    public enum CVIParameterCategories
    {
        CommonParameterCategory_None = 0, kCVIParameterCategory_Number = 0,
        kCVIParameterCategory_Void = 1,
        kCVIParameterCategory_String = 2,
        kCVIParameterCategory_Object = 3,
        kCVIParameterCategory_Struct = 4,
        kCVIParameterCategory_Enum = 5,
        kCVIParameterCategory_ArrayOfNumbers = 6,
        kCVIParameterCategory_ArrayOfStrings = 7,
        kCVIParameterCategory_ArrayOfObjects = 8,
        kCVIParameterCategory_ArrayOfStructs = 9,
        kCVIParameterCategory_ArrayOfEnums = 10,
        kCVIParameterCategory_TestData = 11,
        kCVIParameterCategory_TestError = 12,
        kCVIParameterCategory_Unknown = 13
    }

    public enum CommonCParameterResultActions
    {
        CommonCParameterResultAction_None = 0, kCommonCParameterResultAction_DoNotCheckResult = 0,
        kCommonCParameterResultAction_ErrorIfNegative = 1,
        kCommonCParameterResultAction_ErrorIfNonZero = 2
    }

    [Flags]
    public enum CommonCParameterUnknownInfoFlags
    {
        kCommonCParameterUnknownInfoFlag_Valid = 0,
        PointerToUnknownSizedArry = 0x1,
        kCommonCParameterUnknownInfoFlag_UnknownType = 0x2
    }

    public enum CommonCVerifyPrototypeResults
    {
        commonCVerifyPrototypeResults_NoChange = 0,
        commonCVerifyPrototypeResults_UpdatedCode = 1
    }

    public enum CVIModuleTypes
    {
        CVIModuleTypes_DynamicLinkLibrary = 0, CVI_DLL = 0,
        CVIModuleTypes_ObjectFile = 1,
        CVIModuleTypes_StaticLibrary = 2,
        CVIModuleTypes_CSourceFile = 3, SCRIPT = 3
    }

    public enum DllCodeCreationTargets
    {
        dllCodeCreationTarget_InMemoryModule = 0, kCCTFunctionLocator = 0,
        dllCodeCreationTarget_StepFileWithCSRL = 1,
        DLL_CODE_CREATION_TARGET_TXT_FILE = 2,
        DLL_CODE_CREATION_TARGET_DEVENV_FILE = 3
    }

    public enum DllInfoTypes
    {
        kDllInfoType_CreateType = 0,
        kDllInfoType_UpdateType = 1
    }

    public enum HTBasicWorkingDirTypes
    {
        WorkingDirCurrent = 0,
        WorkingDirSpecified = 1
    }
}
