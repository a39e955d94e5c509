// Stand-in for the test engine's enumerations (property types, options, flags, categories, paths, edit kinds...).
// Execution-side enums (run states, UI message codes, watch/output types) live in stubs/Interop.API.Execution.
using System;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum PropertyValueTypes
    {
        Container = 0, PropValType_Container = 0, PropertyValueType_Container = 0, PropValType_Object = 0,
        Number = 1, Numeric = 1, PropValType_Number = 1, PropertyValueType_Number = 1,
        String = 2, PropValType_String = 2, PropertyValueType_String = 2,
        Boolean = 3, PropValType_Boolean = 3, PropertyValueType_Boolean = 3,
        ObjectReference = 4, PropValType_Reference = 4,
        Enum = 5, PropValType_Enum = 5, PropertyValueType_Enum = 5,
        NamedType = 6, PropValType_NamedType = 6, PropertyValueType_NamedType = 6,
        PropValType_Array = 7
    }

    [Flags]
    public enum PropertyOptions
    {
        PropOption_NoOptions = 0,
        PropOption_InsertIfMissing = 0x1,
        PropOption_EnumAsNumber = 0x8,
        PropOption_EnumByName = 0x10,
        PropOption_CoerceFromNumber = 0x20,
        PropOption_CoerceFromString = 0x40,
        PropOption_CoerceFromBoolean = 0x80,
        PropOption_CoerceToBoolean = 0x100,
        PropOption_CoerceToString = 0x200,
        PropOption_Local = 0x400,
        PropOption_SetOnlyIfDoesNotExist = 0x800,
        PropOption_InsertElement = 0x2000,
        PropOption_CopyAllFlags = 0x8000000,
        PropOption_DoNotShareProperties = 0x20000000
    }

    [Flags]
    public enum PropOption
    {
        PropOption_NoOptions = 0,
        PropOption_InsertIfMissing = 0x1,
        PropOption_SetOnlyIfDoesNotExist = 0x800,
        PropOption_InsertElement = 0x2000
    }

    [Flags]
    public enum PropertyObjectFlags
    {
        PropObjFlag_None = 0,
        PropFlags_ReadOnly = 0x1,
        PropFlags_Hidden = 0x2,
        PropObjFlag_ContainerResult = 0x100,
        PropFlags_TypeDynamic = 0x200,
        PropObjFlag_HideTypeDefRoot = 0x400,
        PropFlags_Synchronized = 0x800,
        PropObjFlag_RootTypeDef = 0x4000
    }

    public static class PropertyFlags
    {
        public const int kPropFlagIsUIMessageUIEntryPoint = 0x10000;
        public const int kPropFlagIsIMAQVisionUIEntryPoint = 0x20000;
    }

    public enum TypeCategories
    {
        TypeCategory_N_A = 0,
        TypeCategory_Standard = 1, StandardType = 1, TypeCategories_Std = 1, TypeCategory_StandardDataTypes = 1,
        TypeCategory_Custom = 2, CustomType = 2, TypeCategories_Custom = 2, TypeCategory_CustomDataTypes = 2,
        TypeCategory_Step = 3, StepType = 3, TypeCategories_StepType = 3, TypeCategory_StepTypes = 3,
        TypeCategory_ADE = 4
    }

    public enum SequenceTypes
    {
        SeqType_Normal = 0,
        SeqType_Callback = 1,
        SeqType_ExeEntryPoint = 2, TS_SequenceType_Entrypoint = 2, SequenceContextEntryPoint = 2,
        SeqType_CfgEntryPoint = 3,
        SeqType_Reserved = 4, TS_SequenceType_Setup_Cleanup = 4
    }

    public enum StepGroups
    {
        StepGroup_Setup = 0,
        StepGroup_Main = 1,
        StepGroup_Cleanup = 2
    }

    [Flags]
    public enum PropertyObjectElements
    {
        PropObjElement_None = 0, POElem_None = 0, PropertyObjectElement_None = 0,
        Name = 0x1, PropObj_Name = 0x1, PropertyObjectElement_Name = 0x1, PropertyObjectElements_Name = 0x1, kPropertyElementName = 0x1,
        Comment = 0x2, PropertyObjectElement_Comment = 0x2,
        Value = 0x4, PropObjElement_Value = 0x4, PropObj_Value = 0x4, PropertyObjectElement_Value = 0x4, PropertyObjectElements_Value = 0x4,
        Attributes = 0x20, PropertyObjectElement_Id = 0x40, SimpleType = 0x80, ArraySecondLevelSubtype = 0x100
    }

    public enum TestStandPaths
    {
        TS_RootDir = 0, TestStandPath_TestStandApp = 0,
        Application = 1,
        TS_TestStandDataDir = 2, TestStandPath_TestStandPublic = 2,
        TS_TestStandWorkDir = 3,
        ComponentSupport = 4,
        TestStandPath_IconsFolder = 5,
        TestStandPath_CustomIconsFolder = 6,
        TS_ConfigDir = 7
    }

    public enum SequenceFileTypes
    {
        SeqFileType_Normal = 0,
        SeqFileType_Model = 1, Model = 1,
        SeqFileType_StationCallbacks = 2,
        SeqFileType_FrontEndCallbacks = 3
    }

    public enum ModelOptions
    {
        ModelOption_UseStationModel = 0,
        ModelOption_NoModel = 1,
        ModelOption_RequireSpecificModel = 2
    }

    public enum WriteFileFormat
    {
        WriteFileFormat_Default = 0,
        WriteFileFormat_Ini = 1,
        DiskOverwriteSilently = 2
    }

    [Flags]
    public enum WorkspaceObjectFlags
    {
        WSFlags_None = 0,
        WSFlags_CheckedIn = 0x1,
        WSFlags_TSObjLabelOnly = 0x2
    }

    public enum WorkspaceObjectTypes
    {
        wsWorkspace = 0, WorkspaceObjectType_Workspace = 0,
        wsProject = 1,
        wsFolder = 2,
        wsSequenceFile = 3, WorkspaceObject_SequenceFile = 3,
        wsCodeModule = 4,
        wsFile = 5
    }

    public enum TypeConflictHandlerTypes
    {
        ConflictHandler_Error = 0,
        ConflictHandler_Prompt = 1, Prompt = 1, tcShowDialog = 1,
        TypeConflictHandler_UseExisting = 2, KeepType = 2,
        TypeConflictHandler_Replace = 3,
        TypeConflictHandlerTypes_Skip = 4, tcCancel = 4
    }

    public enum PropertyRepresentations
    {
        REPRESENTATION_NONE = 0, PropRep_Double = 0, TS_Double = 0,
        REPRESENTATION_SIGNED_INT = 1, TS_I64 = 1,
        REPRESENTATION_UNSIGNED_INT = 2, TS_U64 = 2, PropertyRepresentations_UInt = 2, PropertyRepresentations_ULong = 2
    }

    public enum PropertyObjectProtections
    {
        PropObjectProtection_None = 0,
        PropObjectProtection_Sealed = 1
    }

    public enum PropertyObjectLanguage
    {
        PropertyObjectLanguage_Standard = 0
    }

    public enum PropertyObjectFileTypes
    {
        PropertyObjectFileType_Normal = 0,
        PropertyObjectFileType_Engine = 1,
        FileType_TypePaletteFile = 2,
        OTWorkspaceFile = 3,
        OTProjectFile = 4,
        FileType_SequenceFile = 5,
        FileType_StationGlobals = 6,
        FileType_Users = 7,
        FileType_Templates = 8
    }

    [Flags]
    public enum FindFileSearchListOptions
    {
        FindFileSearchListOption_Default = 0, FindFile_AddDirToSrchList_No = 0,
        FindFile_AddDirToSrchList_Ask = 0x1,
        FindFileSearchListOption_AttemptSearch = 0x2,
        findFileOption_SearchSequenceFileDir = 0x4,
        findFileOption_SearchExtensionDirs = 0x8
    }

    [Flags]
    public enum FindFilePromptOptions
    {
        FindFilePromptOptions_Default = 0, FindFile_PromptDisable = 0,
        FindFile_PromptHonorUserPreference = 0x1,
        FindFilePromptOption_AllowBrowse = 0x2,
        findFileOption_DontPromptUserIfBanned = 0x4,
        findFileOption_DontPromptUserIfFileFound = 0x8
    }

    [Flags]
    public enum EvaluationOptions
    {
        EvalOption_NoOptions = 0,
        EvalOption_AllowEmptyExpression = 0x1,
        EvalOption_RequireExpression = 0x2
    }

    [Flags]
    public enum EvalOptions
    {
        EvalOption_NoOptions = 0,
        EvalOption_AllowEmptyExpression = 0x1,
        EvalOption_RequireExpression = 0x2
    }

    public enum DecimalPointLocalizationOptions
    {
        TS_UseInternational = 0,
        DecPtLocOption_DoNotApplyToIntegers = 1
    }

    [Flags]
    public enum ObjectComparisonFlags
    {
        ObjectComparisonFlags_None = 0,
        ObjectComparisonFlags_SquashCase = 0x1
    }

    [Flags]
    public enum UndoStackFlags
    {
        UndoStackFlags_None = 0,
        UndoStackFlags_ManualCombine = 0x1
    }

    [Flags]
    public enum TypeFlags
    {
        TypeFlags_None = 0,
        TypeFlags_IsUserDefined = 0x1,
        TypeFlags_RTEConstant = 0x2,
        TypeFlags_Modified = 0x4000000
    }

    public enum TypeIndexes
    {
        TypeIndexes_NoType = -1
    }

    public enum TypeDefinitionProtection
    {
        None = 0,
        ReadOnly = 1,
        Hidden = 2
    }

    public enum InternalOptions
    {
        InternalOptions_LicensedForModelDesign = 0,
        kEditNotExplictlyDisallowedKey = 1
    }

    public enum HelpTopic
    {
        HelpTopic_SmartRename = 1
    }

    public enum TSError
    {
        TS_OK = 0, TS_Err_NoError = 0,
        TS_Err_UnknownVariableOrProperty = -17306,
        TS_Err_ExpressionError = -17301,
        TS_Err_InvalidRegularExpression = -17342,
        TS_Err_LicenseRequired = -17500,
        TS_E_ACTIVEX_INVALID_PARAMETER_MAPPING = -18300
    }

    public enum TokenCode
    {
        TokenCode_None = 0,
        TokenCode_Number = 1,
        TokenCode_String = 2,
        TokenCode_Identifier = 3,
        TokenCode_Boolean = 4,
        TokenCode_Plus = 10,
        TokenCode_Minus = 11,
        TokenCode_Multiply = 12,
        TokenDivide = 13,
        TokenCode_Modulo = 14,
        LessThan = 15, TokenLess = 15,
        TokenLessEqual = 16,
        TokenGreater = 17,
        GreaterThanEqual = 18, TokenGreaterEqual = 18,
        TokenCode_Equal = 19,
        TokenCode_NotEqual = 20,
        AndAnd = 21,
        TokenCode_OrOr = 22,
        TokenCode_Not = 23,
        Question = 24, TokenQuestion = 24,
        Colon = 25, TokenColon = 25,
        TokenCode_Comma = 26,
        TokenCode_Assignment = 27,
        TokenCode_PlusAssignment = 28,
        TokenCode_MinusAssignment = 29,
        TokenCode_LeftParen = 30,
        TokenCode_RightParen = 31,
        TokenCode_LeftBracket = 32,
        TokenCode_RightBracket = 33,
        TokenCode_Semicolon = 34,
        Period = 40, TokenDot = 40
    }

    // Edit kinds: flag bits that callers combine, plus distinct (non-flag) kinds for single edits.
    [Flags]
    public enum EditKinds
    {
        EditKind_None = 0,
        Change = 0x1, EditKind_ModifyValue = 0x1, EditKinds_Modify = 0x1, EditKinds_EditPropertyValue = 0x1, editModifyValue = 0x1, typeValue = 0x1,
        Add = 0x2, EditKinds_Insert = 0x2, EDIT_ARRAY_INSERT_ELEMENT = 0x2,
        Delete = 0x4,
        EditKinds_Name = 0x8, EditKinds_Rename = 0x8, editRename = 0x8, typeName = 0x8,
        EditKinds_Descriptions = 0x10, editEditComment = 0x10, typeComment = 0x10,
        EditKind_Structure = 0x20, EditKinds_EditProperties = 0x20,
        typeVersion = 0x40,
        EditKind_Data = 0x80,
        EditKinds_FileGlobals = 0x100,
        EditKinds_Sequence = 0x200,
        EditChildSequenceOrStepList = 0x400,
        EditKinds_SequenceFile = 0x800, EditSequenceFileContents = 0x800,
        EditKind_AddUsedTypes = 0x1000,
        consoleOp = 0x2000,
        kModifyFile_EditsCanBeCombined = 0x4000,
        PasteOver = 0x8000,
        MoveAfter = 0x10000,
        ExpandedEditMask = 0x1FFFF,
        kEditKindAddStep = 0x100000,
        kEditKindDeleteStep = 0x200000,
        kEditKindCreateSequence = 0x300000,
        kEditKindDeleteSequence = 0x400000,
        kEditKindRenameSequence = 0x500000,
        kEditKindFileRename = 0x600000,
        kEditKindSmartRename = 0x700000,
        kEditKind_Reorder = 0x800000
    }

    public enum ApplicationSites
    {
        ApplicationSite_Unknown = 0, Unknown = 0, None = 0,
        ApplicationSite_SeqFile = 1, appSiteSeqEditor = 1, kLocationApplicationSiteSeqFileEditor = 1,
        ApplicationSite_Sequence = 2,
        AppSite_Step = 3, StepSettings = 3, ApplicationSite_StepSettingsPane = 3,
        PropertyBrowser = 4,
        Delegate = 5,
        QueueEventsInRuntimeContext = 6,
        kLocationApplicationSiteDiagram = 7,
        kLocationApplicationSiteTestSocketEditor = 8,
        ApplicationSites_AllSites = 0xFF, kLocationApplicationSiteAllUris = 0xFF
    }

    public enum LocationKinds
    {
        File_Location_Kind = 0, LK_Sequence = 0,
        Property = 1,
        TypeLibrary_Location_Kind = 2,
        ExecutionId_Location_Kind = 3, LK_Main = 3,
        IOConfiguration_Location_Kind = 4
    }

    public enum SwitchExecLifetimes
    {
        SwitchExecLifetime_OwningStep = 0,
        SwitchExecLifetime_Sequence = 1,
        SwitchExecLifetime_Thread = 2,
        SwitchExecLifetime_Execution = 3
    }

    public enum SwitchExecMulticonnectModes
    {
        SwitchExecMulticonnectMode_Search = 0,
        SwitchExecMulticonnectMode_NoMulticonnect = 1
    }

    public enum SwitchExecOperations
    {
        SwitchExecOperation_ConnectThenDisconnect = 0,
        SwitchExecOperation_ConnectOnly = 1,
        SwitchExecOperation_DisconnectOnly = 2
    }

    public enum GetNamesOptions
    {
        GetNamesOption_SwitchNames = 0,
        GetNamesOption_RouteNames = 1,
        GetNamesOption_RouteGroupNames = 2
    }

    public enum LabVIEWVITypes
    {
        kVITypeNone = 0,
        LabVIEWVIType_Container = 1
    }

    [Flags]
    public enum PropertiesDialogResultFlags
    {
        PDRFlag_None = 0,
        PDRFlag_DoOperation = 0x1,
        PDRFlag_NameChanged = 0x8,
        PDRFlag_ValueChanged = 0x10
    }
}

namespace NationalInstruments.TestStand.Interop.API
{
    [Flags]
    public enum PropertyValueTypeFlags
    {
        Number = 0x1,
        String = 0x2,
        Boolean = 0x4,
        PropertyObject = 0x8,
        ActiveXReference = 0x10,
        kScalar = 0x1F,
        kArray = 0x100,
        kAll = 0x11F
    }

    [Flags]
    public enum OpenFileOptions
    {
        eNone = 0,
        eBackupFileIfModeDifferent = 0x1
    }

    // ReleaseSequenceFileEx options: UnloadFile lets the engine drop the file from memory once no one holds it.
    [Flags]
    public enum ReleaseSeqFileOptions
    {
        ReleaseSeqFile_NoOptions = 0,
        ReleaseSeqFile_UnloadFile = 0x4
    }

    [Flags]
    public enum OpenStatusFlags
    {
        openFStatus_None = 0,
        openFStatus_WorkspaceFile = 0x100
    }

    [Flags]
    public enum OpenFileFlags
    {
        kOpenFileNone = 0,
        kOpenFileForEdit = 0x1
    }

    [Flags]
    public enum WorkspaceObjectPropertiesDialogFlags
    {
        PropDlgNone = 0,
        PropDlgReadOnly = 0x1
    }

    [Flags]
    public enum ShowAttributesOptions
    {
        None = 0,
        ForceEditMode = 0x20000
    }

    [Flags]
    public enum OutOfSCStatusFlags
    {
        scOutNone = 0,
        scOutUserHasCheckedOutFile = 0x1,
        scOutLocalCopyCheckedOut = 0x2
    }

    public static class TypeConflictStatusCodes
    {
        public const int OpenFileWouldCauseTypeConflictsStatus = -17700;
    }

    public static class StatusCodes
    {
        public const int EnumeratorAccessInterruptedStatus = -17701;
    }
}

namespace NationalInstruments.TestStand.Interop.API
{
    public enum ModuleLoadOptions
    {
        mlPreloadWhenOpened = 0,
        mlPreloadWhenExecuted = 1,
        mlLoadDynamic = 2,
        mlFileLoadOption = 3,
        mlGlobalModuleLoadOption = 4
    }

    public enum ModuleUnloadOptions
    {
        muUnloadAfterStep = 0,
        muUnloadAfterSequence = 1,
        muUnloadWhenClosed = 2,
        muFileUnloadOption = 3,
        muGlobalModuleUnloadOption = 4
    }
}

namespace NationalInstruments.TestStand.Interop.API
{
    // File protection levels as the int values PropertyObjectFile.Protection holds.
    public static class FileProtectionLevels
    {
        public const int fileProtectionNone = 0;
        public const int fileProtectionSealed = 1;
        public const int fileProtectionLocked = 2;
    }
}
