/*
 * Hosts the parameter editor for C-style (DLL and CVI) code module steps: a grid of parameters,
 * with the return value at index 0, beside a details list for the selected parameter. Initialize
 * must run once before Refresh; it registers cell binders with a panel manager by column id, and
 * nested row-data classes redirect the Value column for void, test-data, test-error and complex
 * parameters. Selection changes rebuild the details rows through GetProperties, and committed
 * edits schedule refreshes and notify the owning module panel. The add, remove and move buttons
 * call module collection invokers and then reselect a row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using DragonNet;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using TSUtils = NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{	
//==========================================================================================================================================
	public class ParameterDoubleDragon : System.Windows.Forms.UserControl, ISupportsFindLocation, ISupportsGotoChild
	{
#region Private Data Members
        /// <summary>
        /// Backing value for ReadOnly; EnableParameterButtons and UpdateControlState read it
        /// through the property, so setting this field directly would skip the grid, button panel
        /// and details updates that the setter performs.
        /// </summary>
        private bool mReadOnly;
        /// <summary>
        /// Details-list cell binders, each built on first use by its matching property getter and
        /// reused for every later selection, so each binder's ControlCreated handler is attached
        /// only once.
        /// </summary>
        private TextBoxPropertyPanelCellBinder mNameCellBinder;
        private ComboBoxPropertyPanelCellBinder mCategoryCellBinder;
        private ComboBoxPropertyPanelCellBinder mTypeCellBinder;
        private ComboBoxPropertyPanelCellBinder mStructTypeCellBinder;
        /// <summary>
        /// Both enumeration binders take the parameters panel manager; the enum-type binder edits
        /// through a struct-type property specifier, the same property ParamHasError reads for the
        /// enumeration type name.
        /// </summary>
        private EnumEnumTypeComboBoxPropertyPanelCellBinder mEnumerationEnumTypeCellBinder;
        private EnumDataTypeComboBoxPropertyPanelCellBinder mEnumerationDataTypeCellBinder;
        private ComboBoxPropertyPanelCellBinder mTSObjectTypeCellBinder;
        private ComboBoxPropertyPanelCellBinder mPassCellBinder;
        private ComboBoxPropertyPanelCellBinder mArrayElemPassCellBinder;
        private ExprTextBoxPropertyPanelCellBinder mStringBufferSizeCellBinder;
        private ComboBoxPropertyPanelCellBinder mArrayDimensionsCellBinder;
        private ComboBoxPropertyPanelCellBinder mResultActionCellBinder;
        /// <summary>
        /// Both check-box binders are built on CommonCParameterSetErrorCodePropertySpecifier, so
        /// the set-error-code row and the pass-sequence-context row edit the same parameter
        /// property under different command texts.
        /// </summary>
        private CheckBoxPropertyPanelCellBinder mSetErrorCodeCellBinder;
        private CheckBoxPropertyPanelCellBinder mPassSeqContextCellBinder;
        
        /// <summary>
        /// The name and description specifiers are built in Initialize and shared by the grid
        /// columns and the details name row; the result-action and set-error-code specifiers are
        /// created lazily for the icon state lookups in ParamSetsErrorOccurred and
        /// ParamSetsErrorCode.
        /// </summary>
        private IPropertySpecifier mParameterNamePropertySpecifier;
        private IPropertySpecifier mParameterDescriptionPropertySpecifier;
        private IPropertySpecifier mParameterResultActionPropertySpecifier;
        private IPropertySpecifier mParameterSetErrorCodePropertySpecifier;
        
        /// <summary>
        /// Translated row label template; GetProperties replaces %1 in it with the one-based
        /// dimension number for each array size row.
        /// </summary>
        private string mArrayDimensionRowLabel;
        /// <summary>
        /// Per-dimension size binders keyed by zero-based dimension index, filled on demand by
        /// GetArrayDimSizeCellBinder and shared by the details rows and the size checks in
        /// ParamHasError.
        /// </summary>
        private Hashtable mArrayDimCellBinderTable;

		/// <summary>
		/// Designer container that owns mParameterImageList; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Owning settings panel, set in Initialize; it supplies the translator, engine, selected
        /// steps and, cast to CommonCModuleSettingsCtrl, the parameter collection and
        /// prototype-change notice. Members that read it throw a null reference if called before
        /// Initialize.
        /// </summary>
        private StepSettingsPanel mStepSettingsPanel;
        private TSSplitContainer mSplitContainer;
        private PropertyPanelControlWithAssociatedDeleteButton mParametersPropertyPanelControl;
        /// <summary>
        /// Drives the left grid: maps column ids to cells, owns the root row data built from the
        /// parameter collection and reports the selected parameter accessor.
        /// </summary>
        private CPropertyPanelManager mParametersPanelManager;
        /// <summary>
        /// Drives the right-hand list; its rows are rebuilt by mDetailsPanelManager_GetProperties
        /// on each refresh and its values come from the grid's first selected row.
        /// </summary>
        private PropertyListPropertyPanelManager mDetailsPanelManager;
        private PropertyPanelControlEditButton mAddParameterButton;
        private PropertyPanelControlEditButton mMoveParameterDownButton;
        private PropertyPanelControlEditButton mMoveParameterUpButton;
        private PropertyPanelControl mDetailsPropertyPanelControl;
        private PropertyPanelControlEditButton mRemoveParameterButton;
        private TSPanel mButtonPanel;
        /// <summary>
        /// Icons for the description column; Initialize fills it in a fixed order that ImageOffsets
        /// and the arithmetic in DescriptionCellBinder.GetImages index into.
        /// </summary>
        private ImageList mParameterImageList;
        private bool mDisplayDebugMessages;
        
        /// <summary>
        /// Combo item lists shared by every instance of this control; each is built on the first
        /// read of its property, from EnumerationInfo with a settings key string, and then kept.
        /// </summary>
        private static IEnumerable sDllReturnValueCategoryItems;
        private static IEnumerable sCVIReturnValueCategoryItems;
        private static IEnumerable sDllParameterCategoryItems;
        private static IEnumerable sCVIParameterCategoryItems;
        private static System.Collections.Generic.List<EnumerationItem> sMStudioTypeItems;
        private static IEnumerable sNumericTypeItems;
        private static IEnumerable sStringTypeItems;
        private static IEnumerable sObjectTypeItems;
        private static IEnumerable sTSObjectTypeItems;
        private static IEnumerable sResultActionItems;
        private static IEnumerable sDllBasicPassItems;
        private static IEnumerable sDllClassPassItems;
        private static IEnumerable sCVIPassItems;
        private static IEnumerable sArrayElemPassItems;

		//CommonCPassPropertySpecifier and it's dependent classes move to the end of this file
		private static CommonCPassPropertySpecifier sCommonCParameterPassPropertySpecifier = new CommonCPassPropertySpecifier();

		/// <summary>
		/// Static category and type specifiers; CategoryPropertySpecifier and TypePropertySpecifier
		/// pick the CVI or DLL one by panel type. Their RestoreStateForUndo overrides write Flags
		/// back after the base restore.
		/// </summary>
		private static IPropertySpecifier sCVIParameterCategorySpecifier = new CVICategorySpecifier();
		private static IPropertySpecifier sCVIParameterTypeSpecifier = new CVITypeSpecifier();
		private static IPropertySpecifier sDllParameterCategorySpecifier = new DllCategorySpecifier();
		private static IPropertySpecifier sDllParameterTypeSpecifier = new DllTypeSpecifier();


#endregion Private Data Members
//--------------------------------------------------------------------------------------------
#region Data Member Classes
//--------------------------------------------------------------------------------------------
        private enum ColumnIds
        {
            /// <summary>
            /// Ids for grid cells. Only name, description, log and value become visible columns;
            /// the rest are registered with the panel manager in Initialize so row-data classes can
            /// redirect a request for the value cell to them.
            /// </summary>
            kName = 0,
            kDescription = 1,
            kValue = 2,
            /// <summary>
            /// Real and imaginary part cells serve the two child rows of a complex parameter, and
            /// kComplexValue serves the complex parent row itself.
            /// </summary>
            kRealPartValue = 3,
            kImagPartValue = 4,
            kComplexValue = 5,
            /// <summary>
            /// Label cells for parameters that have no value expression: void, test data and test
            /// error.
            /// </summary>
            kVoidValue = 6,
            kTestDataValue = 7,
            kTestErrorValue = 8,
            kLog = 9,
        }
//--------------------------------------------------------------------------------------------
        protected enum ImageOffsets
        {
            /// <summary>
            /// Offsets into mParameterImageList. kTypesButton is 12 because typedef.ico is the
            /// thirteenth image Initialize adds, after error, warning and ten numbered parameter
            /// icons.
            /// </summary>
            kErrorButton = 0,
            kWarningButton = 1,
            kTypesButton = 12,
        }
//--------------------------------------------------------------------------------------------
        private enum RowIds
        {
            /// <summary>
            /// Row ids for the details list. Enumeration parameters add two rows that both carry
            /// kType.
            /// </summary>
            kCategory = 0,
            kName = 1,
            kType = 2,
            kPass = 3,
            kArrayElemPass = 4,
            kStringBufferSize = 5,
            kArrayDimensions = 6,
            kResultAction = 7,
            kSetErrorCode = 8,
            kPassSeqContext = 9,
            /// <summary>
            /// Array dimension size rows use kArrayDimSizeBase plus the zero-based dimension, so a
            /// 3-dimensional array gets row ids 10, 11 and 12.
            /// </summary>
            kArrayDimSizeBase = 10,
        }
//--------------------------------------------------------------------------------------------
        public class CPropertyPanelManager : ParameterArrayPropertyPanelManager{

            //------------------------------------------------------------------------
            public CPropertyPanelManager (PropertyPanelControl propertyPanelControl) :
                base(propertyPanelControl,
                ColumnIds.kName,
                ColumnIds.kDescription,
                ColumnIds.kValue) {}
        }
//--------------------------------------------------------------------------------------------
        public class ParameterRootData : ParameterArrayRootData
        {
            //------------------------------------------------------------------------
            public ParameterRootData(CPropertyPanelManager propertyPanelManager)
                : base(propertyPanelManager) { }

            //------------------------------------------------------------------------
            private static bool IsComplexParameter(IPropertyObjectAccessor parameterAccessor)
            {
                // Only DLL parameters can be complex; a CVI accessor fails the cast and the result
                // stays false.
                bool isComplexParameter = false;

                DllParameterAccessor dllParameterAccessor =
                    parameterAccessor as DllParameterAccessor;
                if (dllParameterAccessor != null)
                {
                    DllParameterCategories category =
                        GetCategory(dllParameterAccessor);
                    isComplexParameter =
                        (category == DllParameterCategories.kDllParameterCategory_ComplexNumber) ||
                        (category == DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers);
                }

                return isComplexParameter;
            }

            //------------------------------------------------------------------------
            private static DllParameterCategories GetCategory(
                DllParameterAccessor parameterAccessor)
            {
                // The category accessor yields a boxed enum that is unboxed directly, so the
                // category value must be non-null here.
                object enumValueObj = parameterAccessor.CategoryAccessor.Value;

                DllParameterCategories category = (DllParameterCategories)enumValueObj;

                return category;
            }

            //------------------------------------------------------------------------
            private static CVIParameterCategories GetCategory(
                CVIParameterAccessor parameterAccessor)
            {
                // Same direct unboxing as the DLL overload, for the CVI category enum; the value
                // must be non-null.
                object enumValueObj = parameterAccessor.CategoryAccessor.Value;

                CVIParameterCategories category = (CVIParameterCategories)enumValueObj;

                return category;
            }

            //------------------------------------------------------------------------
            private static bool IsTestDataParameter(
                IPropertyObjectAccessor parameterAccessor)
            {
                // True only for CVI parameters in the TestData category; DLL accessors always give
                // false.
                bool isTestDataParameter = false;

                CVIParameterAccessor cviParameterAccessor =
                    parameterAccessor as CVIParameterAccessor;
                if (cviParameterAccessor != null)
                {
                    CVIParameterCategories category =
                        GetCategory(cviParameterAccessor);
                    isTestDataParameter =
                        (category == CVIParameterCategories.kCVIParameterCategory_TestData);
                }

                return isTestDataParameter;
            }

            //------------------------------------------------------------------------
            private static bool IsTestErrorParameter(
                IPropertyObjectAccessor parameterAccessor)
            {
                // True only for CVI parameters in the TestError category; DLL accessors always
                // give false.
                bool isTestErrorParameter = false;

                CVIParameterAccessor cviParameterAccessor =
                    parameterAccessor as CVIParameterAccessor;
                if (cviParameterAccessor != null)
                {
                    CVIParameterCategories category =
                        GetCategory(cviParameterAccessor);
                    isTestErrorParameter =
                        (category == CVIParameterCategories.kCVIParameterCategory_TestError);
                }

                return isTestErrorParameter;
            }

            //------------------------------------------------------------------------
            private static bool IsVoidParameter(
                IPropertyObjectAccessor parameterAccessor)
            {
                // DLL accessors are tested first; any other accessor is treated as CVI and its
                // category compared with the CVI void category.
                bool isVoidParameter = false;

                DllParameterAccessor dllParameterAccessor =
                    parameterAccessor as DllParameterAccessor;
                if (dllParameterAccessor != null)
                {
                    DllParameterCategories category =
                        GetCategory(dllParameterAccessor);
                    isVoidParameter =
                        (category == DllParameterCategories.kDllParameterCategory_Void);
                }
                else
                {
                    CVIParameterAccessor cviParameterAccessor =
                        parameterAccessor as CVIParameterAccessor;
                    CVIParameterCategories category =
                        GetCategory(cviParameterAccessor);
                    isVoidParameter =
                        (category == CVIParameterCategories.kCVIParameterCategory_Void);
                }

                return isVoidParameter;
            }

            //------------------------------------------------------------------------
            protected override DragonNet.Data CreateRowData(
                IPropertyObjectAccessor parameterAccessor)
            {
                // Tests run in this order and the first match picks the row type: test data, test
                // error and void get a NoValueParameterRowData tied to their label column, DLL
                // complex numbers get a row with real and imaginary children, and all others use
                // the default row. Example: a CVI TestError parameter yields
                // NoValueParameterRowData with kTestErrorValue, so its value cell shows the label
                // TestError.
                if (IsTestDataParameter(parameterAccessor))
                {
                    return new NoValueParameterRowData(
                        ColumnIds.kTestDataValue, parameterAccessor, this);
                }
                else if (IsTestErrorParameter(parameterAccessor))
                {
                    return new NoValueParameterRowData(
                        ColumnIds.kTestErrorValue, parameterAccessor, this);
                }
                else if (IsVoidParameter(parameterAccessor))
                {
                    return new NoValueParameterRowData(
                        ColumnIds.kVoidValue, parameterAccessor, this);
                }
                else if (IsComplexParameter(parameterAccessor))
                {
                    return new ComplexParameterRowData(parameterAccessor, this);
                }
                else
                {
                    return base.CreateRowData(parameterAccessor);
                }
            }
        }
//--------------------------------------------------------------------------------------------
        private class NoValueParameterRowData : ParameterArrayRowData
        {
            /// <summary>
            /// Column whose cell replaces the Value cell for this row; set once in the constructor
            /// to kVoidValue, kTestDataValue or kTestErrorValue.
            /// </summary>
            private ColumnIds mValueColumnId;

            //------------------------------------------------------------------------
            public NoValueParameterRowData(ColumnIds valueColumnId,
                                           IPropertyObjectAccessor parameterAccessor,
                                           DragonNet.Data parentData)
                : base(parameterAccessor, parentData)
            {
                mValueColumnId = valueColumnId;
            }

            //------------------------------------------------------------------------
            protected override PropertyPanelCell GetPropertyCellBinder
                (int columnId)
            {
                // Only the Value column is redirected; name, description and log keep their normal
                // cells.
                if (columnId == (int)ColumnIds.kValue)
                {
                    columnId = (int)mValueColumnId;
                }
                return base.GetPropertyCellBinder(columnId);
            }
        }
//--------------------------------------------------------------------------------------------        
        public class ComplexParameterRowData : ParameterArrayRowData
        {
            //------------------------------------------------------------------------
            public ComplexParameterRowData(IPropertyObjectAccessor parameterAccessor,
                                           DragonNet.Data parentData) :
                base(parameterAccessor, parentData) { }

            //------------------------------------------------------------------------
            private DllParameterAccessor ParameterAccessor
            {
                get
                {
                    // Complex rows are created by ParameterRootData.CreateRowData only for
                    // DllParameterAccessor instances, so this cast is expected to succeed.
                    return PropertyObjectAccessor as DllParameterAccessor;
                }
            }

            //------------------------------------------------------------------------
            private DllParameterCategories DllCategory
            {
                get
                {
                    // Read fresh on each call so a category change shows up in new child rows.
                    object categoryObj = ParameterAccessor.CategoryAccessor.Value;
                    return (DllParameterCategories)categoryObj;
                }
            }

            //------------------------------------------------------------------------
            public override int GetNumChildren()
            {
                // A complex parameter shows exactly two child rows, real part first and imaginary
                // part second.
                return 2;
            }

            //------------------------------------------------------------------------
            public override DragonNet.Data CreateChildData(int num)
            {
                // Child 0 becomes the real part and child 1 the imaginary part; isVector is set
                // for arrays of complex numbers so the child description uses its array text.
                return new ComplexPartRowData(this,
                    (num == 0),
                    DllCategory == DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers);
            }

            //------------------------------------------------------------------------
            protected override int GetRowIndexFromLookupString(
                string lookupString, out string remainingLookupString)
            {
                // Maps lookup strings from find and goto requests to child rows: ArgVal to the
                // real part at 0 and ArgValImag to the imaginary part at 1, ignoring case;
                // anything else returns -1. The remaining lookup string passes through unchanged.
                remainingLookupString = lookupString;
                if (MiscUtil.StringEqualsIgnoreCase(lookupString, "ArgVal"))
                {
                    return 0;
                }
                else if (MiscUtil.StringEqualsIgnoreCase(lookupString, "ArgValImag"))
                {
                    return 1;
                }
                return -1;
            }

            //------------------------------------------------------------------------
            protected override PropertyPanelCell GetPropertyCellBinder
                (int columnId)
            {
                // The parent complex row shows the kComplexValue cell, which Initialize binds to
                // CommonCParameterAccessor.DisplayValueExprSpecifier.
                if (columnId == (int)ColumnIds.kValue)
                {
                    columnId = (int)ColumnIds.kComplexValue;
                }
                return base.GetPropertyCellBinder(columnId);
            }
        }
//--------------------------------------------------------------------------------------------
        private class ComplexPartRowData : PropertyArrayRowData
        {
            /// <summary>
            /// Chooses the real or imaginary name and value cell; set once by the constructor.
            /// </summary>
            private bool mIsRealPart;
            private bool mIsVector;

            //------------------------------------------------------------------------
            public ComplexPartRowData(PropertyArrayRowData parentData, bool isRealPart, bool isVector) : 
                base(parentData.PropertyObjectAccessor, parentData)
            {
                mIsRealPart = isRealPart;
                mIsVector = isVector;
            }

            //------------------------------------------------------------------------
            public override string GetStringValue(DragonNet.TIWValueArgs args)
            {
                // Name and description are produced here for child rows: the name is the fixed
                // text RealPart or ImagPart and the description is translated from a key chosen by
                // mIsVector. Other columns fall back to the base row.
                ColumnIds columnId = (ColumnIds)args.ColumnID;
                switch (columnId)
                {
                    case ColumnIds.kName:
                        return (mIsRealPart) ? "RealPart" : "ImagPart";
                    case ColumnIds.kDescription:
                        string descId = mIsVector ? "COMPLEX_PART_ARRAY_OF_NUMBERS" : "COMPLEX_PART_NUMBER";
                        return PropertyPanelManager.PropertyPanelControl.Translator.Translate(descId);
                    default:
                        return base.GetStringValue(args);
                }
            }

            //------------------------------------------------------------------------
            public override void MessageItem(ref DragonNet.TIWMsg msg)
            {
                // Messages for the name column go straight to the TextInputWindow sink, bypassing
                // the base row's handling of that column; all other columns use the base behavior.
                if (msg.ColumnID == (int)ColumnIds.kName)
                {
                    DragonNet.TextInputWindow.GetSink().Message(ref msg);
                } 
                else
                {
                    base.MessageItem(ref msg);
                }
            }

            //------------------------------------------------------------------------
            protected override PropertyPanelCell GetPropertyCellBinder(int columnId)
            {
                // The Value column maps to kRealPartValue or kImagPartValue, which Initialize
                // binds to the real-part and imaginary-part expression specifiers.
                if (columnId == (int)ColumnIds.kValue)
                {
                    columnId = (mIsRealPart) ? (int)ColumnIds.kRealPartValue :
                                               (int)ColumnIds.kImagPartValue;
                }
                return base.GetPropertyCellBinder(columnId);
            }
        }
//--------------------------------------------------------------------------------------------
        public class ParameterDetailsPropertySource : IPropertySource
        {
            /// <summary>
            /// Grid whose first selected row supplies the property source; this object keeps no
            /// other state and rereads the selection on every call.
            /// </summary>
            private PropertyPanelControl mParameterPanelControl;

            //------------------------------------------------------------------------
            public ParameterDetailsPropertySource(PropertyPanelControl parametersControl)
            {
                mParameterPanelControl = parametersControl;
            }

            //------------------------------------------------------------------------
            private IPropertySource SelectedRowPropertySource
            {
                get
                {
                    // Null when nothing is selected or the first selected item is not a
                    // PropertyArrayRowData; every member below then returns null as well.
                    PropertyArrayRowData rowData = mParameterPanelControl.FirstSelectedItem
                        as PropertyArrayRowData;
                    return (rowData == null) ? null : rowData.PropertySource;
                }
            }

            //------------------------------------------------------------------------
            public IEditManager EditManager
            {
                get
                {
                    IPropertySource propertySource = SelectedRowPropertySource;
                    // Each forwarding member follows the same pattern: look up the current row's
                    // source once, forward the call to it, or return null when there is none.
                    return (propertySource != null) ? propertySource.EditManager : null;
                }
            }

            //------------------------------------------------------------------------
            public ISelectedObjects SelectedObjects
            {
                get
                {
                    IPropertySource propertySource = SelectedRowPropertySource;
                    return (propertySource != null) ? propertySource.SelectedObjects : null;
                }
            }

            //------------------------------------------------------------------------
            public IPropertyValueAccessor GetPropertyAccessor(IPropertySpecifier propertySpecifier)
            {
                IPropertySource propertySource = SelectedRowPropertySource;
                return (propertySource != null) ? propertySource.GetPropertyAccessor(propertySpecifier) : null;
            }

            //------------------------------------------------------------------------
            public ModifyingMethodInvoker GetModifyingMethodInvoker(
                IModifyingMethodSpecifier methodSpecifier)
            {
                IPropertySource propertySource = SelectedRowPropertySource;
                return (propertySource != null) ? propertySource.GetModifyingMethodInvoker(methodSpecifier) : null;
            }

            //------------------------------------------------------------------------
            public ModifyingMethodInvoker<TSelectedObject> GetModifyingMethodInvoker<TSelectedObject>(
                IModifyingMethodSpecifier<TSelectedObject> methodSpecifier)
            {
                IPropertySource propertySource = SelectedRowPropertySource;
                return (propertySource != null) ? propertySource.GetModifyingMethodInvoker(methodSpecifier) : null;
            }

            //------------------------------------------------------------------------
            public NonModifyingMethodInvoker GetNonModifyingMethodInvoker(
                INonModifyingMethodSpecifier methodSpecifier)
            {
                IPropertySource propertySource = SelectedRowPropertySource;
                return (propertySource != null) ? propertySource.GetNonModifyingMethodInvoker(methodSpecifier) : null;
            }

            //------------------------------------------------------------------------
            public IPropertyObjectAccessor GetPropertyObjectAccessor(string propertyLookupString)
            {
                IPropertySource propertySource = SelectedRowPropertySource;
                return (propertySource != null) ? propertySource.GetPropertyObjectAccessor(propertyLookupString) : null;
            }
        }
//--------------------------------------------------------------------------------------------
        public class CommonCPassPropertySpecifier : CommonCParameterPassPropertySpecifier
        {
            //------------------------------------------------------------------------
            public override void RestoreStateForUndo(object paramObject, object stateObject)
            {
                // After the base class restores the saved state, the parameter's Flags are read
                // and written back, so the Flags setter runs once more on the restored object.
                // paramObject must be a CommonCParameter, since the as-cast gives null otherwise.
                base.RestoreStateForUndo(paramObject, stateObject);
                CommonCParameter parameter = paramObject as CommonCParameter;
                parameter.Flags = parameter.Flags;
            }
        }
//--------------------------------------------------------------------------------------------
        public class CVITypeSpecifier : CVIParameterTypePropertySpecifier
        {
            //------------------------------------------------------------------------
            public override void RestoreStateForUndo(object paramObject, object stateObject)
            {
                // Same restore-then-reassign-Flags sequence as CommonCPassPropertySpecifier,
                // applied to the CVI parameter type property.
                base.RestoreStateForUndo(paramObject, stateObject);
                CommonCParameter parameter = paramObject as CommonCParameter;
                parameter.Flags = parameter.Flags;
            }
        }
//--------------------------------------------------------------------------------------------
        public class DllTypeSpecifier : DllParameterTypePropertySpecifier
        {
            //------------------------------------------------------------------------
            public override void RestoreStateForUndo(object paramObject, object stateObject)
            {
                // Same restore-then-reassign-Flags sequence, applied to the DLL parameter type
                // property.
                base.RestoreStateForUndo(paramObject, stateObject);
                CommonCParameter parameter = paramObject as CommonCParameter;
                parameter.Flags = parameter.Flags;
            }
        }
//--------------------------------------------------------------------------------------------
        public class CVICategorySpecifier : CVIParameterCategoryPropertySpecifier
        {
            //------------------------------------------------------------------------
            public override void RestoreStateForUndo(object paramObject, object stateObject)
            {
                // Same restore-then-reassign-Flags sequence, applied to the CVI parameter category
                // property.
                base.RestoreStateForUndo(paramObject, stateObject);
                CommonCParameter parameter = paramObject as CommonCParameter;
                parameter.Flags = parameter.Flags;
            }
        }
//--------------------------------------------------------------------------------------------
        public class DllCategorySpecifier : DllParameterCategoryPropertySpecifier
        {
            //------------------------------------------------------------------------
            public override void RestoreStateForUndo(object paramObject, object stateObject)
            {
                // Same restore-then-reassign-Flags sequence, applied to the DLL parameter category
                // property.
                base.RestoreStateForUndo(paramObject, stateObject);
                CommonCParameter parameter = paramObject as CommonCParameter;
                parameter.Flags = parameter.Flags;
            }
        }
//--------------------------------------------------------------------------------------------
        public class ParamValueCellBinder : ExprTextBoxPropertyPanelCellBinder
        {
            /// <summary>
            /// Used only to reach the parameter collection, so IsReturnValue can compare against
            /// element 0.
            /// </summary>
            private PropertyArrayPropertyPanelManager mParametersPanelManager;

            //------------------------------------------------------------------------
            public ParamValueCellBinder(PropertyArrayPropertyPanelManager parametersPanelManager,
                                        IPropertySpecifier propertySpecifier,
                                        string commandDescription)
                : base(propertySpecifier, commandDescription)
            {
                mParametersPanelManager = parametersPanelManager;
            }

            //------------------------------------------------------------------------
            private bool IsReturnValue(CommonCParameterAccessor parameterAccessor)
            {
                // The return value is the accessor at index 0, compared by reference; an empty
                // collection has no return value.
                IPropertyCollectionAccessor parametersAccessor = mParametersPanelManager.RootData.CollectionAccessor;
                return (parametersAccessor.Count > 0) &&
                       (parametersAccessor[0] == parameterAccessor);
            }

            //------------------------------------------------------------------------
            private static bool IsEnumParam(CommonCParameterAccessor parameterAccessor)
            {
                // A parameter counts as an enumeration when its enum type name is a non-empty
                // string; null and empty both mean no.
                string enumTypeName = parameterAccessor.EnumTypeNameAccessor.Value as string;
                return (enumTypeName != null) && (enumTypeName.Length != 0);
            }

            //------------------------------------------------------------------------
            private static IEnumerable GetEnumItems(CommonCParameterAccessor parameterAccessor, ref int enumItemCount)
            {
                // Builds one combo item per enum value name in stored order and reports the count
                // through enumItemCount; a missing value array yields an empty list and a count of
                // 0.
                ArrayList enumItems = new ArrayList();
                enumItemCount = 0;
                PropertyObject[] enumValues = parameterAccessor.EnumValuesAccessor.Value as PropertyObject[];
                if (enumValues != null)
                {
                    foreach (PropertyObject enumValue in enumValues)
                    {
                        enumItems.Add(new TSComboBoxItem(enumValue.Name));
                        enumItemCount = enumItemCount + 1;
                    }
                }
                return enumItems;
            }

            //------------------------------------------------------------------------
            protected override string GetText(IPropertySource propertySource, bool getDisplayText)
            {
                // For enumeration parameters other than the return value, shows the member name
                // instead of the raw number when the stored text equals a member's value printed
                // in invariant culture, ignoring case. Example: value text 2 with members A=1 and
                // B=2 displays B, while 2.0 matches nothing because the number prints as 2, so the
                // base text shows.
                string enumName = null;
                CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                IPropertyValueAccessor valueAccessor = base.GetPropertyAccessor(propertySource);
                string valueText = valueAccessor.Value as string;
                // A non-string value skips the enum lookup and shows the base text.
                if (valueText != null && IsEnumParam(parameterAccessor) && !IsReturnValue(parameterAccessor))
                {
                    PropertyObject[] enumValues = parameterAccessor.EnumValuesAccessor.Value as PropertyObject[];
                    if (enumValues != null)
                    {
                        foreach (PropertyObject enumValue in enumValues)
                        {
                            bool isObject, isArray;
                            string typeName;
                            // The empty lookup string with option 0 asks for the type of the enum
                            // value object itself; container members are skipped below.
                            PropertyValueTypes valueType = enumValue.GetType("", 0, out isObject, out isArray, out typeName);
                            if (valueType != PropertyValueTypes.PropValType_Container)
                            {
                                double number = enumValue.GetValNumber(string.Empty, 0);
                                string numberText = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                if (numberText.Equals(valueText, StringComparison.OrdinalIgnoreCase))
                                {
                                    enumName = enumValue.Name;
                                    break;
                                }
                            }
                        }
                    }
                }
                return (enumName == null) ? base.GetText(propertySource, getDisplayText) : enumName;
            }

            //------------------------------------------------------------------------
            private static CommonCParameterAccessor GetParameterAccessor(IPropertySource propertySource)
            {
                return propertySource as CommonCParameterAccessor;
            }

            //------------------------------------------------------------------------
            private void UpdateProperties(CommonCParameterAccessor parameterAccessor)
            {
                // Switches the editor between a plain edit box and one with a drop-down: the
                // drop-down appears only for a non-return enumeration parameter with at least one
                // member, and its items are replaced on each call.
                if (IsEnumParam(parameterAccessor) && !IsReturnValue(parameterAccessor))
                {
                    int enumItemCount = 0;
                    ExprTextBoxProperties.ComboBoxItems = GetEnumItems(parameterAccessor, ref enumItemCount);
                    if (enumItemCount == 0)
                    {
                        ExprTextBoxProperties.Style = NationalInstruments.TestStand.Interop.UI.ExpressionEditStyles.ExpressionEditStyle_Edit;
                    }
                    else
                    {
                        ExprTextBoxProperties.Style = NationalInstruments.TestStand.Interop.UI.ExpressionEditStyles.ExpressionEditStyle_EditCombo;
                    }
                }
                else
                {
                    ExprTextBoxProperties.Style = NationalInstruments.TestStand.Interop.UI.ExpressionEditStyles.ExpressionEditStyle_Edit;
                }
            }

            //------------------------------------------------------------------------
            public override DragonNet.InputWindow CreateInputWindow(DragonNet.TIWCreate createStruct, IPropertySource propertySource)
            {
                // The style is recomputed before the editor is created and before each message,
                // because Initialize registers this one binder for the value column of every
                // ordinary row, and the row can differ between calls.
                UpdateProperties(GetParameterAccessor(propertySource));
                return base.CreateInputWindow(createStruct, propertySource);
            }

            //------------------------------------------------------------------------
            public override void MessageItem(ref DragonNet.TIWMsg msg, IPropertySource propertySource)
            {
                UpdateProperties(GetParameterAccessor(propertySource));
                base.MessageItem(ref msg, propertySource);
            }
        }
//--------------------------------------------------------------------------------------------
        public class DescriptionCellBinder : VariableImageTextButtonPropertyPanelCellBinder
        {
            /// <summary>
            /// Tooltip and command texts are translated once in the constructor;
            /// mErrorButtonTooltip contains %1, replaced per call with the current error message.
            /// </summary>
            private ImageList mImageList;
            private ParameterDoubleDragon mDoubleDragonControl;
            private string mFixupParamCommandDescription;
            private string mUnknownInfoButtonTooltip;
            private string mErrorButtonTooltip;
            private string mCreateTypeButtonTooltip;

            //------------------------------------------------------------------------
            public DescriptionCellBinder(ParameterDoubleDragon dragon,
                                         ImageList imageList,
                                         IPropertySpecifier propertySpecifier,
                                         string commandDescription)
                : base(propertySpecifier, commandDescription)
            {
                mImageList = imageList;
                // The owner must be stored before the Translate calls below, because the
                // Translator property reaches the translator through it; the owner must already
                // have had Initialize run.
                mDoubleDragonControl = dragon;
                mFixupParamCommandDescription = Translator.Translate("FIXUP_UNKNOWN_INFO_COMMAND");
                mUnknownInfoButtonTooltip = Translator.Translate("PARAM_UNKNOWN_INFO_BUTTON_TOOLTIP");
                mErrorButtonTooltip = Translator.Translate("PARAM_ERROR_BUTTON_TOOLTIP");
                mCreateTypeButtonTooltip = Translator.Translate("PARAM_CREATE_UPDATE_BUTTON_TOOLTIP");
            }

            //------------------------------------------------------------------------
            private ITranslator Translator
            {
                get
                {
                    return mDoubleDragonControl.mStepSettingsPanel.Translator;
                }
            }

            //------------------------------------------------------------------------
            private static CommonCParameterAccessor GetParameterAccessor(IPropertySource propertySource)
            {
                return propertySource as CommonCParameterAccessor;
            }

            //------------------------------------------------------------------------
            private void GetStatus(IPropertySource propertySource, out bool hasError, out bool hasUnknownInfo, out bool hasTypeData)
            {
                // Collects the three flags that decide which buttons show: a validation error from
                // ParamHasError, unknown pointer or array info, and whether the category carries
                // enum or struct type data.
                CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                hasError = mDoubleDragonControl.ParamHasError(parameterAccessor);
                hasUnknownInfo = ParamHasUnknownInfo(parameterAccessor);
                hasTypeData = mDoubleDragonControl.ParamHasTypeData(parameterAccessor);
            }

            //------------------------------------------------------------------------
            private void UpdateElements(IPropertySource propertySource)
            {
                bool hasError, hasUnknownInfo, hasTypeData;
                GetStatus(propertySource, out hasError, out hasUnknownInfo, out hasTypeData);
                // Counts buttons from the status: one for an error, one for unknown info, and one
                // for the type action when the parameter has type data, no unknown info, and
                // GetDllInfoType reports CreateType or UpdateType. Example: an enum parameter with
                // an error and UpdateType shows two buttons.
                short numButtons = 0;
                if (hasError)
                {
                    numButtons++;
                }
                if (hasUnknownInfo)
                {
                    numButtons++;
                }
                if (hasTypeData && !hasUnknownInfo)
                {
                    CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                    DllInfoTypes infoType = mDoubleDragonControl.GetDllInfoType(parameterAccessor);
                    if (infoType == DllInfoTypes.kDllInfoType_CreateType ||
                        infoType == DllInfoTypes.kDllInfoType_UpdateType)
                    {
                        numButtons++;
                    }
                }
                // The third argument carries the button count worked out above; Initialize starts
                // the cell with 1.
                Elements = new TIWElementArgs(1, 1, numButtons);
            }

            //------------------------------------------------------------------------
            public override DragonNet.InputWindow CreateInputWindow(DragonNet.TIWCreate createStruct, IPropertySource propertySource)
            {
                // The button count is recomputed before creating the input window and before each
                // message, since this one binder serves every row and each parameter's status can
                // differ.
                UpdateElements(propertySource);
                return base.CreateInputWindow(createStruct, propertySource);
            }

            //------------------------------------------------------------------------
            public override void MessageItem(ref DragonNet.TIWMsg msg, IPropertySource propertySource)
            {
                UpdateElements(propertySource);
                base.MessageItem(ref msg, propertySource);
            }

            //------------------------------------------------------------------------
            protected override string GetButtonToolTip(ElementId buttonId, IPropertySource propertySource)
            {
                // Picks the tooltip by slot: the error button gets the translated error text with
                // %1 replaced by the message, the unknown-info button its fixed text, and any
                // other button on a parameter with type data the create or update text; otherwise
                // the base tooltip applies.
                CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                if (IsErrorButton(propertySource, buttonId))
                {
                    string errorMessage;
                    if (mDoubleDragonControl.ParamHasError(parameterAccessor, out errorMessage))
                    {
                        return mErrorButtonTooltip.Replace("%1", errorMessage);
                    }
                }
                else if (IsUnknownInfoButton(propertySource, buttonId))
                {
                    if (ParamHasUnknownInfo(parameterAccessor))
                    {
                        return mUnknownInfoButtonTooltip;
                    }
                }
                else if (mDoubleDragonControl.ParamHasTypeData(parameterAccessor))
                {
                    return mCreateTypeButtonTooltip;
                }
                return base.GetButtonToolTip(buttonId, propertySource);
            }

            //------------------------------------------------------------------------
            private bool IsErrorButton(IPropertySource propertySource, ElementId buttonId)
            {
                // The error button takes the first slot unless unknown info is also present, in
                // which case unknown info holds kButton1 and the error button moves to kButton2.
                bool hasError, hasUnknownInfo, hasTypeData;
                GetStatus(propertySource, out hasError, out hasUnknownInfo, out hasTypeData);
                return hasError &&
                    (buttonId == (hasUnknownInfo ? ElementId.kButton2 : ElementId.kButton1));
            }

            //------------------------------------------------------------------------
            private bool IsUnknownInfoButton(IPropertySource propertySource, ElementId buttonId)
            {
                bool hasError, hasUnknownInfo, hasTypeData;
                GetStatus(propertySource, out hasError, out hasUnknownInfo, out hasTypeData);
                // When present, the unknown-info button always holds the first slot.
                return hasUnknownInfo && (buttonId == ElementId.kButton1);
            }

            //------------------------------------------------------------------------
            private bool IsCreateTypeButton(IPropertySource propertySource, ElementId buttonId)
            {
                bool hasError, hasUnknownInfo, hasTypeData;
                GetStatus(propertySource, out hasError, out hasUnknownInfo, out hasTypeData);
                // The type button follows the error button: kButton2 when there is an error,
                // kButton1 otherwise, and never alongside unknown info. Example: error plus type
                // data gives error at kButton1 and type at kButton2.
                return hasTypeData && !hasUnknownInfo &&
                    (buttonId == (hasError ? ElementId.kButton2 : ElementId.kButton1));
            }

            //------------------------------------------------------------------------
            protected override void OnButtonClick(PropertyPanelCellButton button,
                                                  DragonNet.InputWindow inputWindow,
                                                  IPropertySource propertySource,
                                                  DragonNet.Data rowData,
                                                  Point mousePosition)
            {
                // Dispatch follows the same slot rules as the tooltips; after the type action the
                // module panel is told the prototype changed.
                if (IsErrorButton(propertySource, button.ButtonId))
                {
                    OnErrorButtonClick(propertySource);
                }
                else if (IsUnknownInfoButton(propertySource, button.ButtonId))
                {
                    OnUnknownInfoButtonClick(propertySource, button);
                }
                else if (mDoubleDragonControl.ParamHasTypeData(GetParameterAccessor(propertySource)))
                {
                    OnCreateTypeButtonClick(propertySource, button);
                    mDoubleDragonControl.CommonCModulePanel.NotifyOfPrototypeChange();
                }
            }

            //------------------------------------------------------------------------
            private void OnErrorButtonClick(IPropertySource propertySource)
            {
                CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                // Takes the lookup string of the first failing property found by ParamHasError,
                // turns it into a location through FindLocation and focuses that control.
                string errorLookupString = mDoubleDragonControl.GetParamErrorLookupString(parameterAccessor);
                LocationSpec locationSpec = mDoubleDragonControl.FindLocation(errorLookupString, PropertyObjectElements.PropObjElement_Value);
                ControlLocation controlLocation = new StepSettingsControlLocation(locationSpec);
                controlLocation.FocusControl(0, -1, errorLookupString);
            }

            //------------------------------------------------------------------------
            private void OnCreateTypeButtonClick(IPropertySource propertySource, PropertyPanelCellButton button)
            {
                CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                // Delegates to the owner, which runs the parameter's create type invoker and then
                // refreshes the details list.
                mDoubleDragonControl.CreateType(PropertyPanelControl.Context, parameterAccessor);
            }

            //------------------------------------------------------------------------
            private void OnUnknownInfoButtonClick(IPropertySource propertySource, PropertyPanelCellButton button)
            {
                // Asks the user how to resolve unknown info. Cancel does nothing; Yes fixes the
                // parameter up as an array and any other result as a non-array. The button, which
                // FixUnknownInfo passes to the invoker as its undo control, gets the fixup command
                // description first.
                using (CommonCFixupDlg fixupDlg = new CommonCFixupDlg(mDoubleDragonControl.mStepSettingsPanel.Engine))
                {
                    fixupDlg.Initialize(mDoubleDragonControl.mStepSettingsPanel.Translator);
                    DialogResult result = fixupDlg.ShowDialog(mDoubleDragonControl);
                    if (result != DialogResult.Cancel)
                    {
                        bool shouldBeArray = (result == DialogResult.Yes);
                        CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                        button.CommandDescription = mFixupParamCommandDescription;
                        mDoubleDragonControl.FixUnknownInfo(button, parameterAccessor, shouldBeArray);
                    }
                }
            }

            //------------------------------------------------------------------------
            public override void GetImages(DragonNet.TIWImageArgs args, IPropertySource propertySource)
            {
                // Button cells get the error, warning or typedef icon by slot. Otherwise a CVI
                // test data parameter yields 1 plus its pass-sequence-context state (2 or 3), and
                // otherwise set-error-code and result-action states, each 0, 1 or 2, yield 3 + 3 *
                // code + occurred, so 4 through 11. Example: code 1 and occurred 0 give 6, code 0
                // and occurred 1 give 4; both 0 adds no icon.
                int imageIndex = -1;
                if (IsErrorButton(propertySource, args.ctlId))
                {
                    imageIndex = (int)ImageOffsets.kErrorButton;
                }
                else if (IsUnknownInfoButton(propertySource, args.ctlId))
                {
                    imageIndex = (int)ImageOffsets.kWarningButton;
                }
                else if (IsCreateTypeButton(propertySource, args.ctlId))
                {
                    imageIndex = (int)ImageOffsets.kTypesButton;
                }
                else
                {
                    CommonCParameterAccessor parameterAccessor = GetParameterAccessor(propertySource);
                    int passesSeqContext = ParamPassesSeqContext(parameterAccessor);
                    int setsErrorCode = mDoubleDragonControl.ParamSetsErrorCode(parameterAccessor);
                    int setsErrorOccurred = mDoubleDragonControl.ParamSetsErrorOccurred(parameterAccessor);
                    if (passesSeqContext != 0)
                    {
                        imageIndex = 1 + passesSeqContext;
                    }
                    else if (setsErrorCode != 0 || setsErrorOccurred != 0)
                    {
                        imageIndex = 3 + setsErrorCode * 3 + setsErrorOccurred;
                    }
                }

                // -1 means no icon applies, and the args are left untouched.
                if (imageIndex != -1)
                {
                    args.ImageList = mImageList;
                    args.ImageIndices.Add(imageIndex);
                }
            }
        }
//--------------------------------------------------------------------------------------------
#endregion Data Member Classes
//--------------------------------------------------------------------------------------------
//==========================================================================================================================================
// Methods
//==========================================================================================================================================
#region Constructors / Destructors
//------------------------------------------------------------------------
        public ParameterDoubleDragon()
        {
			// Designer controls are created first, then the per-dimension binder table starts
			// empty; everything that needs the owning settings panel waits for Initialize.
			InitializeComponent();
			mArrayDimCellBinderTable = new Hashtable();
        }
//------------------------------------------------------------------------
        protected override void Dispose (bool disposing)
        {
            // components owns the image list created in InitializeComponent, so disposing it
            // releases that list; child controls are disposed by the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
//------------------------------------------------------------------------
#endregion Constructors / Destructors
//==========================================================================================================================================
#region Private Methods
//------------------------------------------------------------------------
// Used by the Visual Component Designer 
// Do not modify the contents of this method with the code editor.
//------------------------------------------------------------------------
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.mSplitContainer = new NationalInstruments.TestStand.SeqEdit.Support.TSSplitContainer();
            this.mParametersPropertyPanelControl = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControlWithAssociatedDeleteButton();
            this.mButtonPanel = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mMoveParameterDownButton = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControlEditButton();
            this.mAddParameterButton = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControlEditButton();
            this.mRemoveParameterButton = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControlEditButton();
            this.mMoveParameterUpButton = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControlEditButton();
            this.mDetailsPropertyPanelControl = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControl();
            this.mParameterImageList = new System.Windows.Forms.ImageList(this.components);
            this.mSplitContainer.Panel1.SuspendLayout();
            this.mSplitContainer.Panel2.SuspendLayout();
            this.mSplitContainer.SuspendLayout();
            this.mButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mSplitContainer
            // 
            this.mSplitContainer.BackColor = System.Drawing.Color.Transparent;
            this.mSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.mSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.mSplitContainer.Name = "mSplitContainer";
            // 
            // mSplitContainer.Panel1
            // 
            this.mSplitContainer.Panel1.Controls.Add(this.mParametersPropertyPanelControl);
            this.mSplitContainer.Panel1.Controls.Add(this.mButtonPanel);
            this.mSplitContainer.Panel1MinSize = 50;
            // 
            // mSplitContainer.Panel2
            // 
            this.mSplitContainer.Panel2.Controls.Add(this.mDetailsPropertyPanelControl);
            this.mSplitContainer.Size = new System.Drawing.Size(688, 150);
            this.mSplitContainer.SplitterDistance = 423;
            this.mSplitContainer.TabIndex = 4;
            // 
            // mParametersPropertyPanelControl
            // 
            this.mParametersPropertyPanelControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mParametersPropertyPanelControl.BackColor = System.Drawing.SystemColors.Window;
            this.mParametersPropertyPanelControl.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mParametersPropertyPanelControl.Location = new System.Drawing.Point(0, 0);
            this.mParametersPropertyPanelControl.Name = "mParametersPropertyPanelControl";
            this.mParametersPropertyPanelControl.ScrollPosition = new System.Drawing.Point(0, 0);
            this.mParametersPropertyPanelControl.Size = new System.Drawing.Size(394, 150);
            this.mParametersPropertyPanelControl.TabIndex = 1;
            // 
            // mButtonPanel
            // 
            this.mButtonPanel.Controls.Add(this.mMoveParameterDownButton);
            this.mButtonPanel.Controls.Add(this.mAddParameterButton);
            this.mButtonPanel.Controls.Add(this.mRemoveParameterButton);
            this.mButtonPanel.Controls.Add(this.mMoveParameterUpButton);
            this.mButtonPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.mButtonPanel.Location = new System.Drawing.Point(393, 0);
            this.mButtonPanel.Name = "mButtonPanel";
            this.mButtonPanel.Size = new System.Drawing.Size(30, 150);
            this.mButtonPanel.TabIndex = 6;
            // 
            // mMoveParameterDownButton
            // 
            this.mMoveParameterDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mMoveParameterDownButton.CommandDescription = "MOVE_DOWN_COMMAND";
            this.mMoveParameterDownButton.ImageIndex = 3;
            this.mMoveParameterDownButton.Location = new System.Drawing.Point(3, 84);
            this.mMoveParameterDownButton.Name = "mMoveParameterDownButton";
            this.mMoveParameterDownButton.PropertyPanelControl = this.mParametersPropertyPanelControl;
            this.mMoveParameterDownButton.Size = new System.Drawing.Size(24, 24);
            this.mMoveParameterDownButton.TabIndex = 5;
            this.mMoveParameterDownButton.Text = "D";
            this.mMoveParameterDownButton.ToolTipText = "MOVE_DOWN_COMMAND";
            this.mMoveParameterDownButton.UseVisualStyleBackColor = true;
            this.mMoveParameterDownButton.Click += new System.EventHandler(this.mMoveParameterDownButton_Click);
            // 
            // mAddParameterButton
            // 
            this.mAddParameterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mAddParameterButton.CommandDescription = "ADD_PARAM_COMMAND";
            this.mAddParameterButton.ImageIndex = 0;
            this.mAddParameterButton.Location = new System.Drawing.Point(3, 3);
            this.mAddParameterButton.Name = "mAddParameterButton";
            this.mAddParameterButton.PropertyPanelControl = this.mParametersPropertyPanelControl;
            this.mAddParameterButton.Size = new System.Drawing.Size(24, 24);
            this.mAddParameterButton.TabIndex = 2;
            this.mAddParameterButton.Text = "+";
            this.mAddParameterButton.ToolTipText = "ADD_PARAM_COMMAND";
            this.mAddParameterButton.UseVisualStyleBackColor = true;
            this.mAddParameterButton.Click += new System.EventHandler(this.mAddParameterButton_Click);
            // 
            // mRemoveParameterButton
            // 
            this.mRemoveParameterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mRemoveParameterButton.CommandDescription = "REMOVE_PARAM_COMMAND";
            this.mRemoveParameterButton.ImageIndex = 1;
            this.mRemoveParameterButton.Location = new System.Drawing.Point(3, 30);
            this.mRemoveParameterButton.Name = "mRemoveParameterButton";
            this.mRemoveParameterButton.PropertyPanelControl = this.mParametersPropertyPanelControl;
            this.mRemoveParameterButton.Size = new System.Drawing.Size(24, 24);
            this.mRemoveParameterButton.TabIndex = 3;
            this.mRemoveParameterButton.Text = "-";
            this.mRemoveParameterButton.ToolTipText = "REMOVE_PARAM_COMMAND";
            this.mRemoveParameterButton.UseVisualStyleBackColor = true;
            this.mRemoveParameterButton.Click += new System.EventHandler(this.mRemoveParameterButton_Click);
            // 
            // mMoveParameterUpButton
            // 
            this.mMoveParameterUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mMoveParameterUpButton.CommandDescription = "MOVE_UP_COMMAND";
            this.mMoveParameterUpButton.ImageIndex = 2;
            this.mMoveParameterUpButton.Location = new System.Drawing.Point(3, 57);
            this.mMoveParameterUpButton.Name = "mMoveParameterUpButton";
            this.mMoveParameterUpButton.PropertyPanelControl = this.mParametersPropertyPanelControl;
            this.mMoveParameterUpButton.Size = new System.Drawing.Size(24, 24);
            this.mMoveParameterUpButton.TabIndex = 4;
            this.mMoveParameterUpButton.Text = "U";
            this.mMoveParameterUpButton.ToolTipText = "MOVE_UP_COMMAND";
            this.mMoveParameterUpButton.UseVisualStyleBackColor = true;
            this.mMoveParameterUpButton.Click += new System.EventHandler(this.mMoveParameterUpButton_Click);
            // 
            // mDetailsPropertyPanelControl
            // 
            this.mDetailsPropertyPanelControl.BackColor = System.Drawing.SystemColors.Window;
            this.mDetailsPropertyPanelControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mDetailsPropertyPanelControl.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mDetailsPropertyPanelControl.Location = new System.Drawing.Point(0, 0);
            this.mDetailsPropertyPanelControl.Name = "mDetailsPropertyPanelControl";
            this.mDetailsPropertyPanelControl.ScrollPosition = new System.Drawing.Point(0, 0);
            this.mDetailsPropertyPanelControl.Size = new System.Drawing.Size(261, 150);
            this.mDetailsPropertyPanelControl.TabIndex = 3;
            // 
            // mParameterImageList
            // 
            this.mParameterImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.mParameterImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.mParameterImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ParameterDoubleDragon
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mSplitContainer);
            this.DoubleBuffered = true;
            this.Name = "ParameterDoubleDragon";
            this.Size = new System.Drawing.Size(688, 150);
            this.mSplitContainer.Panel1.ResumeLayout(false);
            this.mSplitContainer.Panel2.ResumeLayout(false);
            this.mSplitContainer.ResumeLayout(false);
            this.mButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
//------------------------------------------------------------------------
        #endregion Private Methods
	//==========================================================================================================================================
        #region Public Functions
        public void Initialize(StepSettingsPanel panel)
        {
            // Runs once after construction and before Refresh. The panel manager is created first
            // because ParamValueCellBinder and the enumeration binders take it.
            mStepSettingsPanel = panel;
            mParametersPanelManager = new CPropertyPanelManager(mParametersPropertyPanelControl);
            // Designer placeholder texts are cleared because the buttons show icons from the
            // shared TestStand image list instead.
            mAddParameterButton.Text = "";
            mRemoveParameterButton.Text = "";
            mMoveParameterUpButton.Text = "";
            mMoveParameterDownButton.Text = "";
            mAddParameterButton.Image = TSUtils.TSImages.ImageList.Images["insert.ico"];
            mRemoveParameterButton.Image = TSUtils.TSImages.ImageList.Images["delete.ico"];
            mMoveParameterUpButton.Image = TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_up.ico"];
            mMoveParameterDownButton.Image = TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_sort_arrow_down.ico"];

            // A default layout supplies the initial column widths; SetLayout can overwrite them
            // later.
            CommonCModuleLayout layout = new CommonCModuleLayout();

            // add columns to the property panel control
            mParametersPropertyPanelControl.Columns.Add(mStepSettingsPanel.Translator.Translate("NAME_COLUMN"),
               layout.NameColumnWidth, true, (int)ColumnIds.kName);
                // Only these four columns are visible; their ids tie each header to the cell
                // registered for it below.
                mParametersPropertyPanelControl.Columns.Add(mStepSettingsPanel.Translator.Translate("DESC_COLUMN"),
                layout.DescriptionColumnWidth, true, (int)ColumnIds.kDescription);
            mParametersPropertyPanelControl.Columns.Add(mStepSettingsPanel.Translator.Translate("LOG_COLUMN"),
                layout.LogColumnWidth, true, (int)ColumnIds.kLog);
            mParametersPropertyPanelControl.Columns.Add(mStepSettingsPanel.Translator.Translate("VAL_EXPR_COLUMN"),
                layout.ValueExpressionColumnWidth, true, (int)ColumnIds.kValue);

            // The same name specifier later backs the details NameCellBinder, so the grid and the
            // details list edit one property; in the grid the name is a label without
            // default-value highlighting.
            mParameterNamePropertySpecifier = new ParameterNamePropertySpecifier(mStepSettingsPanel.Translator);
            ParameterNameCellBinder parameterNameCellBinder = new ParameterNameCellBinder(mParametersPropertyPanelControl, mParameterNamePropertySpecifier, null);
            parameterNameCellBinder.TextBoxProperties.IsLabel = true;
            parameterNameCellBinder.HighlightNonDefaultValues = false;

            // load bitmaps for parameter images
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["Error.ico"]); 
            // Order matters: index 0 error, 1 warning, 2 through 11 the numbered parameter icons
            // used by GetImages, 12 the typedef icon named by ImageOffsets.kTypesButton.
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["Warning.ico"]); 
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam02.ico"]); 
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam03.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam04.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam05.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam06.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam07.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam08.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam09.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam10.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_CParam11.ico"]);
            mParameterImageList.Images.Add(TSUtils.TSImages.ImageList.Images["typedef.ico"]);

            mParameterDescriptionPropertySpecifier = new ParameterDescriptionPropertySpecifier();
            // The description cell starts with one button; DescriptionCellBinder.UpdateElements
            // recomputes the count per row.
            DescriptionCellBinder parameterDescriptionCellBinder = new DescriptionCellBinder(this, mParameterImageList, mParameterDescriptionPropertySpecifier, null);
            parameterDescriptionCellBinder.TextBoxProperties.IsLabel = true;
            parameterDescriptionCellBinder.Elements = new TIWElementArgs(1, 1, 1);

            LogCellBinder logCellBinder = new LogCellBinder();

            // Cells that row-data classes redirect the Value column to: the complex parent row,
            // its real and imaginary parts, and labels for void, TestData and TestError
            // parameters. The void label keeps its default text.
            ExprTextBoxPropertyPanelCellBinder initialValueCellBinder =
                new ExprTextBoxPropertyPanelCellBinder(CommonCParameterAccessor.DisplayValueExprSpecifier,
                                                           "CHANGE_EXPR_VAL");

            ExprTextBoxPropertyPanelCellBinder valueCellBinder =
                new ExprTextBoxPropertyPanelCellBinder(new CommonCParameterValueExprPropertySpecifier(),
                                                           "CHANGE_EXPR_VAL");
            ExprTextBoxPropertyPanelCellBinder imagValueCellBinder =
                new ExprTextBoxPropertyPanelCellBinder(new DllParameterImaginaryPartValueExprPropertySpecifier(),
                                                           "CHANGE_EXPR_VAL");

            LabelPropertyPanelCell voidCell = new LabelPropertyPanelCell();
            LabelPropertyPanelCell testDataCell = new LabelPropertyPanelCell();
            testDataCell.Label = "TestData";
            LabelPropertyPanelCell testErrorCell = new LabelPropertyPanelCell();
            testErrorCell.Label = "TestError";

            // Value column cell for ordinary parameters; it shows enum member names and offers a
            // drop-down for enumeration parameters.
            ExprTextBoxPropertyPanelCellBinder parameterValueCellBinder =
                new ParamValueCellBinder(mParametersPanelManager,
                                                new ParameterValuePropertySpecifier(),
                                                "CHANGE_EXPR_VAL");

            // Complex-part editors only repaint the grid after a commit, while the ordinary value
            // editor also clears the cached function call and refreshes the call expression; each
            // kind gets evaluation rules from its own handler.
            imagValueCellBinder.ControlCreated += ComplexPartValueCellBinder_ControlCreated;
            valueCellBinder.ControlCreated += ComplexPartValueCellBinder_ControlCreated;
            valueCellBinder.GetEvaluationArgs += ComplexPartValueExprCellBinder_GetEvaluationArgs;
            imagValueCellBinder.GetEvaluationArgs += ComplexPartValueExprCellBinder_GetEvaluationArgs;
            parameterValueCellBinder.GetEvaluationArgs += ValueExprCellBinder_GetEvaluationArgs;
            parameterValueCellBinder.ControlCreated += ValueExprCellBinder_ControlCreated;
            // Registration links each column id to its cell; the complex-part and no-value ids
            // have no visible column and are reached only through row-data remapping.
            mParametersPanelManager.AddColumn(ColumnIds.kName, parameterNameCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kDescription, parameterDescriptionCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kLog, logCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kValue, parameterValueCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kImagPartValue, imagValueCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kRealPartValue, valueCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kComplexValue, initialValueCellBinder);
            mParametersPanelManager.AddColumn(ColumnIds.kVoidValue, voidCell);
            mParametersPanelManager.AddColumn(ColumnIds.kTestDataValue, testDataCell);
            mParametersPanelManager.AddColumn(ColumnIds.kTestErrorValue, testErrorCell);

            // RootData turns the parameter collection into rows through
            // ParameterRootData.CreateRowData; ArrayLookupString sets the lookup path the manager
            // associates with the parameter array.
            mParametersPanelManager.RootData = new ParameterRootData(mParametersPanelManager);
            mParametersPanelManager.ArrayLookupString = "TS.SData.Call.Parms";
            mParametersPropertyPanelControl.SelectedRowChanged += mParametersPropertyPanelControl_SelectedRowChanged;
            mParametersPropertyPanelControl.PrepareContextMenu += mParametersPropertyPanelControl_PrepareContextMenu;

            // Its rows come from the GetProperties handler and its values from the grid's current
            // selection through ParameterDetailsPropertySource.
            mDetailsPanelManager = new PropertyListPropertyPanelManager(mDetailsPropertyPanelControl);
            mDetailsPanelManager.GetProperties += mDetailsPanelManager_GetProperties;
            mDetailsPanelManager.PropertySource = new ParameterDetailsPropertySource(mParametersPropertyPanelControl);

            mArrayDimensionRowLabel = mStepSettingsPanel.Translator.Translate("ARRAY_DIM_ROW");

            // The grid takes the remove button as its delete button.
            mParametersPropertyPanelControl.DeleteButton = mRemoveParameterButton;
        }
        //------------------------------------------------------------------------
        public void SetLayout(CommonCModuleLayout layout)
        {
            // Grid columns are found by id, so their order in the control does not matter; the
            // details list is addressed by position, name column first.
            mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kName).Width = layout.NameColumnWidth;
            mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kDescription).Width = layout.DescriptionColumnWidth;
            mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kLog).Width = layout.LogColumnWidth;
            mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kValue).Width = layout.ValueExpressionColumnWidth;

            // panel
            mDetailsPropertyPanelControl.Columns[0].Width = layout.PropertyNameColumnWidth;
            mDetailsPropertyPanelControl.Columns[1].Width = layout.PropertyValueColumnWidth;

            // The details width is kept by placing the splitter that far from the right edge.
            // Example: width 688 and details width 261 give 427; a details width larger than the
            // container gives a negative value, so the splitter falls back to Panel1MinSize, which
            // the designer sets to 50.
            int splitterDist = mSplitContainer.Width - layout.DetailsPanelWidth;
            mSplitContainer.SplitterDistance = (splitterDist < 0) ? mSplitContainer.Panel1MinSize : splitterDist;
        }

        //------------------------------------------------------------------------
        public CommonCModuleLayout GetLayout()
        {
            // Inverse of SetLayout: the details width is the space right of the splitter, so a
            // saved layout restores that width even if the container size changes.
            int uipanelWidth = mSplitContainer.Width - mSplitContainer.SplitterDistance;

            CommonCModuleLayout layout = new CommonCModuleLayout(
                mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kName).Width,
                mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kDescription).Width,
                mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kLog).Width,
                mParametersPropertyPanelControl.Columns.GetColumnById(ColumnIds.kValue).Width,
                // panel
                mDetailsPropertyPanelControl.Columns[0].Width,
                mDetailsPropertyPanelControl.Columns[1].Width,
                uipanelWidth);
                return layout;
        }

        //------------------------------------------------------------------------
        private bool IsCVIPanel
        {
            // Every CVI-versus-DLL choice in this class depends on the owning panel's type; any
            // other owner is handled as DLL.
            get { return (mStepSettingsPanel is StepCVIModuleSettingsCtrl); }
        }
        //------------------------------------------------------------------------
        [Category("TestStand")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Determines whether dragon controls are read-only and whether buttons are disabled.")]
        public bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                // Locks the grid and the button panel, then UpdateControlState locks the details
                // list and rechecks each button against the other conditions.
                mReadOnly = value;
                mParametersPropertyPanelControl.ReadOnly = value;
                mButtonPanel.Enabled = !value;
                UpdateControlState();
            }
        }
        //------------------------------------------------------------------------
        public void Refresh(ParametersCollectionBase parameters)
        {
            // Both property panels use the edit context of the selected steps as their context
            // object.
            mParametersPropertyPanelControl.Context = mStepSettingsPanel.SelectedSteps.EditManager.EditContext as PropertyObject;
            mDetailsPropertyPanelControl.Context = mStepSettingsPanel.SelectedSteps.EditManager.EditContext as PropertyObject;

            // Each parameter's log value is cached by its accessor; clearing it makes the log
            // column read fresh data for the new contents.
            PropertyPanelCellBinder logCellBinder =
                (PropertyPanelCellBinder)mParametersPanelManager.GetPropertyPanelCell(ColumnIds.kLog);
            for (int i = 0; i < parameters.Count; i++)
            {
                ((IPropertySource)parameters[i]).GetPropertyAccessor(logCellBinder.PropertySpecifier).ClearCachedData();
            }

            // After rows are rebuilt, selections past the new count are trimmed; if none remain,
            // row 1 is selected when there is more than one parameter, otherwise row 0.
            mParametersPanelManager.RefreshContents(parameters);
            mParametersPropertyPanelControl.SelectedRows.TrimExcessIndices(parameters.Count);
            if (!mParametersPropertyPanelControl.SelectedRows.IsAnyRowSelected)
            {
                int rowToSelect = (parameters.Count > 1) ? 1 : 0;
                mParametersPropertyPanelControl.SelectedRows.Add(rowToSelect);
            }
            // Details refresh after the selection is settled so they reflect the selected
            // parameter.
            mDetailsPanelManager.Refresh();
            UpdateControlState();
        }
        //------------------------------------------------------------------------
        private void mParametersPropertyPanelControl_SelectedRowChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new selection changes which buttons apply and which details rows exist.
            EnableParameterButtons();
            mDetailsPanelManager.Refresh();
        }
        //------------------------------------------------------------------------
        private void mParametersPropertyPanelControl_PrepareContextMenu(object sender, PrepareContextMenuEventArgs e)
        {
            // Clearing ContextMenu suppresses the grid's context menu for value cells only.
            if (e.EventColumnId == (int)ColumnIds.kValue)
            {
                e.ContextMenu = null;
            }
        }
        //------------------------------------------------------------------------
        private void mDetailsPanelManager_GetProperties(object sender, PropertyListPropertyPanelManager.GetPropertiesEventArgs e)
        {
            // Rebuilds the details rows from scratch on each refresh; with no C parameter selected
            // the list stays empty. Rows appear in this order: name, category, one type variant,
            // pass, array element pass, string buffer size, array dimensions and their sizes,
            // result action, set error code and pass sequence context. Prototype rows are enabled
            // only when CanEditPrototype allows.
            e.PropertyList.Clear();
            if (SelectedParameterAccessor != null)
            {
                e.PropertyList.Add(new PropertyListRowInfo("NAME_ROW", NameCellBinder, RowIds.kName));

                // The return value at index 0 offers return value categories instead of parameter
                // categories.
                if (IsReturnValueSelected)
                {
                    CategoryCellBinder.ComboBoxProperties.ComboBoxItems = ReturnValueCategoryComboBoxItems;
                }
                else
                {
                    CategoryCellBinder.ComboBoxProperties.ComboBoxItems = ParameterCategoryComboBoxItems;
                }
                CategoryCellBinder.Enabled = CanEditPrototype;
                e.PropertyList.Add(new PropertyListRowInfo("CATEGORY_ROW", CategoryCellBinder, RowIds.kCategory));

                // At most one type variant is shown, tested in this order; enumerations get both a
                // data type row and an enum type row.
                if (ShouldDisplayTypeRow)
                {
                    // The plain type list depends on the category: string categories get string
                    // types, object categories object types, and DLL MStudio and complex
                    // categories the numeric list without Enumerated and Struct.
                    TypeCellBinder.ComboBoxProperties.ComboBoxItems = GetTypeComboBoxItems(SelectedParameterCategoryAccessor.Value);
                    TypeCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("TYPE_ROW", TypeCellBinder, RowIds.kType));
                }
                else if (ShouldDisplayStructTypeRow)
                {
                    // Struct names are fetched from the adapter on each refresh.
                    StructTypeCellBinder.ComboBoxProperties.ComboBoxItems = GetStructTypeComboBoxItems();
                    StructTypeCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("TYPE_ROW", StructTypeCellBinder, RowIds.kType));
                }
                else if (ShouldDisplayTSObjectTypeRow)
                {
                    // TS object names are rebuilt into a new list on each refresh, replacing the
                    // cached list the binder was created with.
                    TSObjectTypeCellBinder.ComboBoxProperties.ComboBoxItems = GetTSObjectTypeComboBoxItems();
                    TSObjectTypeCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("TYPE_ROW", TSObjectTypeCellBinder, RowIds.kType));
                }
                else if (ShouldDisplayEnumAndDataTypeRow)
                {
                    EnumerationDataTypeCellBinder.ComboBoxProperties.ComboBoxItems = GetTypeComboBoxItems(SelectedParameterCategoryAccessor.Value);
                    EnumerationDataTypeCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("DATA_TYPE_ROW", EnumerationDataTypeCellBinder, RowIds.kType));

                    EnumerationEnumTypeCellBinder.ComboBoxProperties.ComboBoxItems = GetEnumerationTypeComboBoxItems();
                    EnumerationEnumTypeCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("ENUM_TYPE_ROW", EnumerationEnumTypeCellBinder, RowIds.kType));
                }

                // DLL pass options depend on the category, while every CVI category gets the same
                // list.
                if (ShouldDisplayPassRow)
                {
                    PassCellBinder.ComboBoxProperties.ComboBoxItems = GetPassComboBoxItems(SelectedParameterCategoryAccessor.Value);
                    PassCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("PASS_ROW", PassCellBinder, RowIds.kPass));
                }

                if (ShouldDisplayArrayElemPassRow)
                {
                    ArrayElemPassCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("ELEM_PASS_ROW", ArrayElemPassCellBinder, RowIds.kArrayElemPass));
                }

                if (ShouldDisplayStringBufferSizeRow)
                {
                    StringBufferSizeCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("STRING_BUFFER_SIZE_ROW", StringBufferSizeCellBinder, RowIds.kStringBufferSize));
                }

                if (ShouldDisplayArrayDimensionsRow)
                {
                    ArrayDimensionsCellBinder.Enabled = CanEditPrototype;
                    e.PropertyList.Add(new PropertyListRowInfo("ARRAY_DIMENSIONS_ROW", ArrayDimensionsCellBinder, RowIds.kArrayDimensions));

                    // A null dimension count adds no size rows. Example: 2 dimensions add rows
                    // labeled from the template with 1 and 2, ids 10 and 11, each bound to its
                    // cached per-dimension binder.
                    object dimensionsObj = SelectedParameterAccessor.ArrayDimensionsAccessor.Value;
                    if (dimensionsObj != null)
                    {
                        int dimensions = (int)dimensionsObj;
                        int rowIdBase = (int)RowIds.kArrayDimSizeBase;
                        for (int i = 0; i < dimensions; i++)
                        {
                            string rowLabel = mArrayDimensionRowLabel.Replace("%1", MiscUtil.IntToString(i + 1, true));
                            ExprTextBoxPropertyPanelCellBinder dimSizeCellBinder = GetArrayDimSizeCellBinder(i);
                            dimSizeCellBinder.Enabled = CanEditPrototype;
                            e.PropertyList.Add(new PropertyListRowInfo(rowLabel, dimSizeCellBinder, rowIdBase + i));
                        }
                    }
                }

                // The result action, set error code and pass sequence context rows are not gated
                // by CanEditPrototype.
                if (ShouldDisplayResultActionRow)
                {
                    e.PropertyList.Add(new PropertyListRowInfo("RESULT_ACTION_ROW", ResultActionCellBinder, RowIds.kResultAction));
                }

                if (ShouldDisplayErrorCodeRow)
                {
                    e.PropertyList.Add(new PropertyListRowInfo("SET_ERROR_CODE_ROW", SetErrorCodeCellBinder, RowIds.kSetErrorCode));
                }

                if (ShouldDisplayPassSeqContextRow)
                {
                    e.PropertyList.Add(new PropertyListRowInfo("PASS_SEQ_CONTEXT_ROW", PassSeqContextCellBinder, RowIds.kPassSeqContext));
                }
            }
        }
        //------------------------------------------------------------------------
        private ParametersCollectionBase ParametersCollection
        {
            // The owning module panel's parameters; the cast inside CommonCModulePanel must
            // succeed.
            get { return CommonCModulePanel.Parameters; }
        }
        //------------------------------------------------------------------------
        private bool IsReturnValueSelected
        {
            // Index 0 is the return value; a selected complex part row maps to -1 and so never
            // counts as the return value.
            get { return SelectedParameterIndex == 0; }
        }
        //------------------------------------------------------------------------
        // Specifier Methods
        //------------------------------------------------------------------------
        private IPropertySpecifier CategoryPropertySpecifier
        {
            get
            {
                // Read once when CategoryCellBinder is first built, so that binder keeps the
                // specifier for the panel type present at that moment.
                return (IsCVIPanel) ? sCVIParameterCategorySpecifier :
                                      sDllParameterCategorySpecifier;
            }
        }
        //------------------------------------------------------------------------
        private IPropertySpecifier TypePropertySpecifier
        {
            get
            {
                // Read once when TypeCellBinder or EnumerationDataTypeCellBinder is first built,
                // which then keeps that specifier.
                return (IsCVIPanel) ? sCVIParameterTypeSpecifier :
                                      sDllParameterTypeSpecifier;
            }
        }
        //------------------------------------------------------------------------
        // Item Sources
        //------------------------------------------------------------------------
        private IEnumerable ReturnValueCategoryComboBoxItems
        {
            get
            {
                return (IsCVIPanel) ? CVIReturnValueCategoryComboBoxItems :
                                      DllReturnValueCategoryComboBoxItems;
            }
        }
        //------------------------------------------------------------------------
        private IEnumerable ParameterCategoryComboBoxItems
        {
            get
            {
                return (IsCVIPanel) ? CVIParameterCategoryComboBoxItems :
                                      DllParameterCategoryComboBoxItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable CVIReturnValueCategoryComboBoxItems
        {
            get
            {
                // Built on first call with the CVI settings key and reused by every instance
                // afterwards.
                if (sCVIReturnValueCategoryItems == null)
                {
                    sCVIReturnValueCategoryItems =
                        EnumerationInfo.GetCVIReturnValueCategories(
                        "STEP_MODULE_CVI_SETTINGS");
                }

                return sCVIReturnValueCategoryItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable DllReturnValueCategoryComboBoxItems
        {
            get
            {
                // Built on first call with the DLL settings key and reused by every instance
                // afterwards.
                if (sDllReturnValueCategoryItems == null)
                {
                    sDllReturnValueCategoryItems =
                        EnumerationInfo.GetDllReturnValueCategories(
                        "STEP_MODULE_DLL_SETTINGS");
                }

                return sDllReturnValueCategoryItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable CVIParameterCategoryComboBoxItems
        {
            get
            {
                if (sCVIParameterCategoryItems == null)
                {
                    sCVIParameterCategoryItems =
                        EnumerationInfo.GetCVIParameterCategories(
                        "STEP_MODULE_CVI_SETTINGS");
                }

                return sCVIParameterCategoryItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable DllParameterCategoryComboBoxItems
        {
            get
            {
                if (sDllParameterCategoryItems == null)
                {
                    sDllParameterCategoryItems =
                        EnumerationInfo.GetDllParameterCategories(
                        "STEP_MODULE_DLL_SETTINGS");
                }

                return sDllParameterCategoryItems;
            }
        }
        //------------------------------------------------------------------------
        private IEnumerable GetTypeComboBoxItems(object category)
        {
            // The category object is cast to the CVI or DLL enum to match the panel; categories
            // without a type choice return null.
            return (IsCVIPanel) ? GetCVITypeComboBoxItems(category) :
                                  GetDllTypeComboBoxItems(category);
        }
        //------------------------------------------------------------------------
        private static IEnumerable GetCVITypeComboBoxItems(object category)
        {
            // Enum categories share the numeric list, which GetProperties uses for the enumeration
            // data type row.
            switch ((CVIParameterCategories)category)
            {
                case CVIParameterCategories.kCVIParameterCategory_Number:
                case CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers:
                case CVIParameterCategories.kCVIParameterCategory_Enum:
                case CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums:
                    return NumericTypeComboBoxItems;
                case CVIParameterCategories.kCVIParameterCategory_String:
                case CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings:
                    return StringTypeComboBoxItems;
                case CVIParameterCategories.kCVIParameterCategory_Object:
                case CVIParameterCategories.kCVIParameterCategory_ArrayOfObjects:
                    return ObjectTypeComboBoxItems;
                default:
                    return null;
            }
        }
        //------------------------------------------------------------------------
        protected static IEnumerable GetDllTypeComboBoxItems(object category)
        {
            // Adds DLL-only mappings: MStudio objects and complex numbers, with their arrays, use
            // MStudioClassTypeComboBoxItems.
            switch ((DllParameterCategories)category)
            {
                case DllParameterCategories.kDllParameterCategory_Number:
                case DllParameterCategories.kDllParameterCategory_ArrayOfNumbers:
                case DllParameterCategories.kDllParameterCategory_Enum:
                case DllParameterCategories.kDllParameterCategory_ArrayOfEnums:
                    return NumericTypeComboBoxItems;
                case DllParameterCategories.kDllParameterCategory_String:
                case DllParameterCategories.kDllParameterCategory_ArrayOfStrings:
                    return StringTypeComboBoxItems;
                case DllParameterCategories.kDllParameterCategory_Object:
                case DllParameterCategories.kDllParameterCategory_ArrayOfObjects:
                    return ObjectTypeComboBoxItems;
                case DllParameterCategories.kDllParameterCategory_MStudioObject:
                case DllParameterCategories.kDllParameterCategory_ArrayOfMStudioObjects:
                case DllParameterCategories.kDllParameterCategory_ComplexNumber:
                case DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers:
                     return MStudioClassTypeComboBoxItems;

                default:
                    return null;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable MStudioClassTypeComboBoxItems
        {
            get
            {
                // Filtered once from the numeric list, dropping Enumerated and Struct, and cached
                // for all instances; building it also creates the numeric list.
                if (sMStudioTypeItems == null)
                {
                    sMStudioTypeItems = new System.Collections.Generic.List<EnumerationItem>();
                    foreach (EnumerationItem i in NumericTypeComboBoxItems)
                    {
                        if ((CommonCParameterTypes)i.EnumValue != CommonCParameterTypes.kCommonCParameterType_Enumerated &&
                           (CommonCParameterTypes)i.EnumValue != CommonCParameterTypes.kCommonCParameterType_Struct)
                        {
                            sMStudioTypeItems.Add(i);
                        }
                    }
                }

                return sMStudioTypeItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable NumericTypeComboBoxItems
        {
            get
            {
                // Shared by CVI and DLL panels under the common settings key.
                if (sNumericTypeItems == null)
                {
                    sNumericTypeItems =
                        EnumerationInfo.GetCommonCParameterNumericTypes(
                        "STEP_MODULE_COMMONC_SETTINGS");
                }

                return sNumericTypeItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable StringTypeComboBoxItems
        {
            get
            {
                if (sStringTypeItems == null)
                {
                    sStringTypeItems
                        = EnumerationInfo.GetCommonCParameterStringTypes(
                        "STEP_MODULE_COMMONC_SETTINGS");
                }

                return sStringTypeItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable ObjectTypeComboBoxItems
        {
            get
            {
                if (sObjectTypeItems == null)
                {
                    sObjectTypeItems
                        = EnumerationInfo.GetCommonCParameterObjectTypes(
                        "STEP_MODULE_COMMONC_SETTINGS");
                }

                return sObjectTypeItems;
            }
        }
        //------------------------------------------------------------------------
        private IEnumerable GetPassComboBoxItems(object category)
        {
            // The category is ignored for CVI and used only for DLL.
            return (IsCVIPanel) ? GetCVIPassComboBoxItems(category) :
                                  GetDllPassComboBoxItems(category);
        }
        //------------------------------------------------------------------------
        private static IEnumerable GetCVIPassComboBoxItems(object category)
        {
            // not category specific for CVI
            return CVIPassComboBoxItems;
        }
        //------------------------------------------------------------------------
        private static IEnumerable GetDllPassComboBoxItems(object category)
        {
            // Object-like categories (MStudio, complex, .NET and callbacks) get the class pass
            // list; all others, including unlisted values, get the basic list.
            switch ((DllParameterCategories)category)
            {
                case DllParameterCategories.kDllParameterCategory_MStudioObject:
                case DllParameterCategories.kDllParameterCategory_ArrayOfMStudioObjects:
                case DllParameterCategories.kDllParameterCategory_ComplexNumber:
                case DllParameterCategories.kDllParameterCategory_MStudioReference:
                case DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers:
                case DllParameterCategories.kDllParameterCategory_DotNetObject:
                case DllParameterCategories.kDllParameterCategory_ArrayOfDotNetObjects:
                case DllParameterCategories.kDllParameterCategory_DotNetReference:
                case DllParameterCategories.kDllParameterCategory_ArrayOfDotNetReferences:
                case DllParameterCategories.kDllParameterCategory_Callback:
                    return DllClassPassComboBoxItems;

                default:
                    return DllBasicPassComboBoxItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable DllBasicPassComboBoxItems
        {
            get
            {
                // Built once under the common settings key and shared by all instances.
                if (sDllBasicPassItems == null)
                {
                    sDllBasicPassItems =
                        EnumerationInfo.GetDllParameterPassOptions(
                        "STEP_MODULE_COMMONC_SETTINGS");
                }

                return sDllBasicPassItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable DllClassPassComboBoxItems
        {
            get
            {
                if (sDllClassPassItems == null)
                {
                    sDllClassPassItems =
                        EnumerationInfo.GetDllClassParameterPassOptions(
                        "STEP_MODULE_COMMONC_SETTINGS");
                }

                return sDllClassPassItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable CVIPassComboBoxItems
        {
            get
            {
                if (sCVIPassItems == null)
                {
                    sCVIPassItems =
                        EnumerationInfo.GetCVIParameterPassOptions("STEP_MODULE_CVI_SETTINGS");
                }

                return sCVIPassItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable TSObjectTypeComboBoxItems
        {
            get
            {
                // Caches a list from GetTSObjectTypeComboBoxItems; it is used only as the initial
                // item list of TSObjectTypeCellBinder.
                if (sTSObjectTypeItems == null)
                {
                    sTSObjectTypeItems = GetTSObjectTypeComboBoxItems();
                }
                return sTSObjectTypeItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable ArrayElemPassComboBoxItems
        {
            get
            {
                if (sArrayElemPassItems == null)
                {
                    sArrayElemPassItems =
                        EnumerationInfo.GetCommonCParameterArrayElemPassOptions("STEP_MODULE_COMMONC_SETTINGS");
                }

                return sArrayElemPassItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable ResultActionComboBoxItems
        {
            get
            {
                if (sResultActionItems == null)
                {
                    sResultActionItems =
                        EnumerationInfo.GetCommonCParameterResultActions(
                        "STEP_MODULE_COMMONC_SETTINGS");
                }

                return sResultActionItems;
            }
        }
        //------------------------------------------------------------------------
        private static IEnumerable GetArrayDimensionsComboBoxItems()
        {
            // Offers 1 through 16 dimensions, each shown as text and carrying the integer as its
            // value.
            ArrayList comboBoxItems = new ArrayList(16);
            for (int i = 1; i <= 16; ++i)
            {
                comboBoxItems.Add(new EnumerationItem(
                    MiscUtil.IntToString(i, true), i));
            }
            return comboBoxItems;
        }
        //------------------------------------------------------------------------
        private IEnumerable GetStructTypeComboBoxItems() 
        {
            // The adapter of the selected steps must be a CommonCAdapter; the names are read fresh
            // on each call.
            CommonCAdapter adapter = mStepSettingsPanel.SelectedSteps.Adapter as CommonCAdapter;
            return adapter.GetStructNames();
        }
        //------------------------------------------------------------------------
        private IEnumerable GetEnumerationTypeComboBoxItems()
        {
            CommonCAdapter adapter = mStepSettingsPanel.SelectedSteps.Adapter as CommonCAdapter;
            // Enumeration names come from the same adapter as the struct names.
            return adapter.GetEnumerationNames(false);
        }
        //------------------------------------------------------------------------
        private static IEnumerable GetTSObjectTypeComboBoxItems()
        {
            // Each call builds a new list of 74 fixed type names.
            ArrayList tsObjectItems = new ArrayList();
            tsObjectItems.Add(new TSComboBoxItem("TS::Adapter"));
            tsObjectItems.Add(new TSComboBoxItem("TS::AdditionalResult"));
            tsObjectItems.Add(new TSComboBoxItem("TS::AdditionalResults"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ArrayDimensions"));
            tsObjectItems.Add(new TSComboBoxItem("TS::CodeTemplate"));
            tsObjectItems.Add(new TSComboBoxItem("TS::CodeTemplates"));
            tsObjectItems.Add(new TSComboBoxItem("TS::CsvFileInputRecordStream"));
            tsObjectItems.Add(new TSComboBoxItem("TS::CsvFileOutputRecordStream"));
            tsObjectItems.Add(new TSComboBoxItem("TS::EditArgs"));
            tsObjectItems.Add(new TSComboBoxItem("TS::EditTimeMenuItem"));
            tsObjectItems.Add(new TSComboBoxItem("TS::EditTimeMenuItems"));
            tsObjectItems.Add(new TSComboBoxItem("TS::EvaluationTypes"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Execution"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ExecutionOutputRecordStream"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ExecutionOutputRecordStreams"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Expression"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ExternalReportViewer"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ExternalReportViewers"));
            tsObjectItems.Add(new TSComboBoxItem("TS::FileInformation"));
            tsObjectItems.Add(new TSComboBoxItem("TS::IEngine"));
            tsObjectItems.Add(new TSComboBoxItem("TS::IEngineEnvironment"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Images"));
            tsObjectItems.Add(new TSComboBoxItem("TS::InputRecordStream"));
            tsObjectItems.Add(new TSComboBoxItem("TS::InputStream"));
            tsObjectItems.Add(new TSComboBoxItem("TS::InteractiveArgs"));
            tsObjectItems.Add(new TSComboBoxItem("TS::InteractiveContext"));
            tsObjectItems.Add(new TSComboBoxItem("TS::IUIStyle"));
            tsObjectItems.Add(new TSComboBoxItem("TS::IUndoItem"));
            tsObjectItems.Add(new TSComboBoxItem("TS::IUndoItem2"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Location"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Locations"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Module"));
            tsObjectItems.Add(new TSComboBoxItem("TS::OutputMessage"));
            tsObjectItems.Add(new TSComboBoxItem("TS::OutputMessages"));
            tsObjectItems.Add(new TSComboBoxItem("TS::OutputRecordStream"));
            tsObjectItems.Add(new TSComboBoxItem("TS::PropertyObject"));
            tsObjectItems.Add(new TSComboBoxItem("TS::PropertyObjectFile"));
            tsObjectItems.Add(new TSComboBoxItem("TS::PropertyObjectType"));
            tsObjectItems.Add(new TSComboBoxItem("TS::RExecutor"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Report"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Reports"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ReportSection"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ReportSections"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ResultLog"));
            tsObjectItems.Add(new TSComboBoxItem("TS::ResultLogger"));
            tsObjectItems.Add(new TSComboBoxItem("TS::RunTimeMenuItem"));
            tsObjectItems.Add(new TSComboBoxItem("TS::RunTimeMenuItems"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SearchDirectories"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SearchDirectory"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SearchMatch"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SearchResults"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SelectedBreakpointItem"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Sequence"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SequenceContext"));
            tsObjectItems.Add(new TSComboBoxItem("TS::SequenceFile"));
            tsObjectItems.Add(new TSComboBoxItem("TS::StationOptions"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Step"));
            tsObjectItems.Add(new TSComboBoxItem("TS::StepAdditionalResults"));
            tsObjectItems.Add(new TSComboBoxItem("TS::StepType"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Thread"));
            tsObjectItems.Add(new TSComboBoxItem("TS::TypeUsageList"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UIMessage"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UndoItemCreator"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UndoItems"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UndoStack"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UnmappedArgumentValue"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UnmappedArgumentValues"));
            tsObjectItems.Add(new TSComboBoxItem("TS::User"));
            tsObjectItems.Add(new TSComboBoxItem("TS::UsersFile"));
            tsObjectItems.Add(new TSComboBoxItem("TS::Utility"));
            tsObjectItems.Add(new TSComboBoxItem("TS::WatchExpression"));
            tsObjectItems.Add(new TSComboBoxItem("TS::WatchExpressions"));
            tsObjectItems.Add(new TSComboBoxItem("TS::WorkspaceFile"));
            tsObjectItems.Add(new TSComboBoxItem("TS::WorkspaceObject"));

            return tsObjectItems;
        }

        //------------------------------------------------------------------------
        // Parameter Accessors
        //------------------------------------------------------------------------
        private int SelectedParameterIndex
        {
            get
            {
                // First selected row converted to a parameter index; -1 when nothing is selected
                // or the row is a complex part child.
                return mParametersPropertyPanelControl.SelectedRows.IsAnyRowSelected ?
                    RowIndexToParameterIndex(mParametersPropertyPanelControl.SelectedRows.FirstSelectedRow) : -1;
            }
        }

        //------------------------------------------------------------------------
        private CommonCParameterAccessor SelectedParameterAccessor
        {
            get
            {
                // Null when the selected object is not a C parameter accessor, which GetProperties
                // treats as no selection.
                return mParametersPanelManager.SelectedObjectAccessor
                    as CommonCParameterAccessor;
            }
        }

        //------------------------------------------------------------------------
        private DllParameterAccessor DllSelectedParameterAccessor
        {
            get
            {
                return SelectedParameterAccessor 
                    as DllParameterAccessor;
            }
        }
        //------------------------------------------------------------------------
        private CVIParameterAccessor CVISelectedParameterAccessor
        {
            get { return SelectedParameterAccessor as CVIParameterAccessor; }
        }
        //------------------------------------------------------------------------
        private IPropertyValueAccessor SelectedParameterCategoryAccessor
        {
            get 
            {
                // Assumes a parameter is selected and its accessor matches the panel type;
                // GetProperties reaches these only after a null check on
                // SelectedParameterAccessor.
                return (IsCVIPanel) ? CVISelectedParameterAccessor.CategoryAccessor :
                                    DllSelectedParameterAccessor.CategoryAccessor;
            }
        }
        //------------------------------------------------------------------------
        private IPropertyValueAccessor SelectedParameterTypeAccessor
        {
            get 
            {
                return (IsCVIPanel) ? CVISelectedParameterAccessor.TypeAccessor :
                                    DllSelectedParameterAccessor.TypeAccessor;
            }
        }
        //------------------------------------------------------------------------
        bool GetSelectedParameterCategory(out DllParameterCategories category)
        {
            // A null category returns false with Void as a placeholder; every caller here checks
            // the return value before using the category.
            object categoryObj = SelectedParameterCategoryAccessor.Value;
            bool gotCategory = categoryObj != null;
            category = gotCategory ? (DllParameterCategories)categoryObj :
                DllParameterCategories.kDllParameterCategory_Void;
            return gotCategory;
        }
        //------------------------------------------------------------------------
        bool GetSelectedParameterCategory(out CVIParameterCategories category)
        {
            // Same as the DLL overload with the CVI enum: null returns false with a Void
            // placeholder.
            object categoryObj = SelectedParameterCategoryAccessor.Value;
            bool gotCategory = categoryObj != null;
            category = gotCategory ? (CVIParameterCategories)categoryObj :
                CVIParameterCategories.kCVIParameterCategory_Void;
            return gotCategory;
        }
        //------------------------------------------------------------------------
        bool GetSelectedParameterType(out CommonCParameterTypes type)
        {
            // A null type returns false with ParameterTypeMask as a placeholder value.
            object typeObj = SelectedParameterTypeAccessor.Value;
            bool gotType = typeObj != null;
            type = gotType ? (CommonCParameterTypes)typeObj :
                CommonCParameterTypes.kCommonCParameterType_ParameterTypeMask;
            return gotType;
        }
        //------------------------------------------------------------------------
        bool GetSelectedParameterPassOption(out CommonCParameterPassOptions passOption)
        {
            // A null pass option returns false with ByValue as a placeholder value.
            object passOptionObj = SelectedParameterAccessor.PassAccessor.Value;
            bool gotPassOption = passOptionObj != null;
            passOption = gotPassOption ? (CommonCParameterPassOptions)passOptionObj :
                CommonCParameterPassOptions.kCommonCParameterPassOption_ByValue;
            return gotPassOption;
        }

        //------------------------------------------------------------------------
        // Support methods for display/constraints related to specific parameter
        //------------------------------------------------------------------------
        private bool ShouldDisplayTypeRow
        {
            get 
            {
                // Chooses the CVI or DLL rule for the plain type row.
                return (IsCVIPanel) ? CVIShouldDisplayTypeRow :
                                      DllShouldDisplayTypeRow;
            }
        }
        private bool DllShouldDisplayTypeRow
        {
            get
            {
                // Numbers, strings, objects, their arrays, MStudio objects and complex numbers
                // choose a type from a list; struct, enum and TS object categories have their own
                // rows, and void, unknown and handle categories show none.
                DllParameterCategories category;
                bool shouldDisplayTypeRow = false;
                if (GetSelectedParameterCategory(out category))
                {
                    switch (category)
                    {
                        case DllParameterCategories.kDllParameterCategory_Number:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfNumbers:
                        case DllParameterCategories.kDllParameterCategory_String:
                        case DllParameterCategories.kDllParameterCategory_Object:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfStrings:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfObjects:
                        case DllParameterCategories.kDllParameterCategory_MStudioObject:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfMStudioObjects:
                        case DllParameterCategories.kDllParameterCategory_ComplexNumber:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers:
                            shouldDisplayTypeRow = true;
                            break;

                        case DllParameterCategories.kDllParameterCategory_Void:
                        case DllParameterCategories.kDllParameterCategory_Struct:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfStructs:
                        case DllParameterCategories.kDllParameterCategory_Unknown:
                        case DllParameterCategories.kDllParameterCategory_Enum:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfEnums:
                        case DllParameterCategories.kDllParameterCategory_Handle:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfHandles:
                        case DllParameterCategories.kDllParameterCategory_TSObject:
                        default:
                            shouldDisplayTypeRow = false;
                            break;
                    }
                }
                else
                {
                    shouldDisplayTypeRow = false;
                }
                return shouldDisplayTypeRow;
            }
        }
        private bool CVIShouldDisplayTypeRow
        {
            get
            {
                // CVI has no MStudio or complex categories, so only numbers, strings, objects and
                // their arrays get the plain type row.
                CVIParameterCategories category;
                bool shouldDisplayTypeRow = false;
                if (GetSelectedParameterCategory(out category))
                {
                    switch (category)
                    {
                        case CVIParameterCategories.kCVIParameterCategory_Number:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers:
                        case CVIParameterCategories.kCVIParameterCategory_String:
                        case CVIParameterCategories.kCVIParameterCategory_Object:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfObjects:
                            shouldDisplayTypeRow = true;
                            break;

                        case CVIParameterCategories.kCVIParameterCategory_Void:
                        case CVIParameterCategories.kCVIParameterCategory_Struct:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs:
                        case CVIParameterCategories.kCVIParameterCategory_Unknown:
                        case CVIParameterCategories.kCVIParameterCategory_Enum:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums:
                        case CVIParameterCategories.kCVIParameterCategory_TestData:
                        case CVIParameterCategories.kCVIParameterCategory_TestError:
                        default:
                            shouldDisplayTypeRow = false;
                            break;
                    }
                }
                else
                {
                    shouldDisplayTypeRow = false;
                }
                return shouldDisplayTypeRow;
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayStructTypeRow
        {
            get
            {
                // Chooses the CVI or DLL rule for the struct type row.
                return (IsCVIPanel) ? CVIShouldDisplayStructTypeRow :
                                      DllShouldDisplayStructTypeRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayStructTypeRow
        {
            get
            {
                // Structs and arrays of structs pick a struct name instead of a plain type.
                DllParameterCategories category;
                return GetSelectedParameterCategory(out category) &&
                    (category == DllParameterCategories.kDllParameterCategory_Struct ||
                     category == DllParameterCategories.kDllParameterCategory_ArrayOfStructs);
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayStructTypeRow
        {
            get
            {
                CVIParameterCategories category;
                return GetSelectedParameterCategory(out category) &&
                    (category == CVIParameterCategories.kCVIParameterCategory_Struct ||
                     category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs);
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayEnumAndDataTypeRow
        {
            get
            {
                // Chooses the CVI or DLL rule for the enumeration rows.
                return (IsCVIPanel) ? CVIShouldDisplayEnumAndDataTypeRow :
                                      DllShouldDisplayEnumAndDataTypeRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayEnumAndDataTypeRow
        {
            get
            {
                // Enums and arrays of enums get both a data type row and an enum type row.
                DllParameterCategories category;
                return GetSelectedParameterCategory(out category) &&
                    (category == DllParameterCategories.kDllParameterCategory_Enum ||
                     category == DllParameterCategories.kDllParameterCategory_ArrayOfEnums);
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayEnumAndDataTypeRow
        {
            get
            {
                CVIParameterCategories category;
                return GetSelectedParameterCategory(out category) &&
                    (category == CVIParameterCategories.kCVIParameterCategory_Enum ||
                     category == CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums);
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayTSObjectTypeRow
        {
            get
            {
                // TS object parameters exist only on DLL panels, so CVI panels never show this
                // row.
                DllParameterCategories category;
                return (!IsCVIPanel)
                    && GetSelectedParameterCategory(out category) &&
                    (category == DllParameterCategories.kDllParameterCategory_TSObject);
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayPassRow
        {
            get
            {
                // Chooses the CVI or DLL rule for the pass row.
                return (IsCVIPanel) ? CVIShouldDisplayPassRow :
                                      DllShouldDisplayPassRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayPassRow
        {
            get
            {
                // Never shown for the return value. Scalar categories and object-like ones offer a
                // pass option; strings, void and plain arrays other than the MStudio, complex and
                // .NET arrays do not.
                DllParameterCategories category;
                bool shouldDisplayPassRow = false;
                if (!IsReturnValueSelected && GetSelectedParameterCategory(out category))
                {
                    switch (category)
                    {
                        case DllParameterCategories.kDllParameterCategory_Number:
                        case DllParameterCategories.kDllParameterCategory_Object:
                        case DllParameterCategories.kDllParameterCategory_Struct:
                        case DllParameterCategories.kDllParameterCategory_Unknown:
                        case DllParameterCategories.kDllParameterCategory_Enum:
                        case DllParameterCategories.kDllParameterCategory_Handle:
                        case DllParameterCategories.kDllParameterCategory_MStudioObject:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfMStudioObjects:
                        case DllParameterCategories.kDllParameterCategory_ComplexNumber:
                        case DllParameterCategories.kDllParameterCategory_MStudioReference:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfComplexNumbers:
                        case DllParameterCategories.kDllParameterCategory_TSObject:
                        case DllParameterCategories.kDllParameterCategory_DotNetObject:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfDotNetObjects:
                        case DllParameterCategories.kDllParameterCategory_DotNetReference:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfDotNetReferences:
                        case DllParameterCategories.kDllParameterCategory_Callback:
                            shouldDisplayPassRow = true;
                            break;

                        case DllParameterCategories.kDllParameterCategory_ArrayOfNumbers:
                        case DllParameterCategories.kDllParameterCategory_String:
                        case DllParameterCategories.kDllParameterCategory_Void:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfStrings:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfObjects:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfStructs:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfEnums:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfHandles:
                        default:
                            shouldDisplayPassRow = false;
                            break;
                    }
                }
                else
                {
                    shouldDisplayPassRow = false;
                }
                return shouldDisplayPassRow;
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayPassRow
        {
            get
            {
                // Never shown for the return value; only CVI number, object, struct, unknown and
                // enum parameters offer a pass option.
                CVIParameterCategories category;
                bool shouldDisplayPassRow = false;
                if (!IsReturnValueSelected && GetSelectedParameterCategory(out category))
                {
                    switch (category)
                    {
                        case CVIParameterCategories.kCVIParameterCategory_Number:
                        case CVIParameterCategories.kCVIParameterCategory_Object:
                        case CVIParameterCategories.kCVIParameterCategory_Struct:
                        case CVIParameterCategories.kCVIParameterCategory_Unknown:
                        case CVIParameterCategories.kCVIParameterCategory_Enum:
                            shouldDisplayPassRow = true;
                            break;
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers:
                        case CVIParameterCategories.kCVIParameterCategory_String:
                        case CVIParameterCategories.kCVIParameterCategory_Void:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfObjects:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs:
                        case CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums:
                        case CVIParameterCategories.kCVIParameterCategory_TestData:
                        case CVIParameterCategories.kCVIParameterCategory_TestError:
                        default:
                            shouldDisplayPassRow = false;
                            break;
                    }
                }
                else
                {
                    shouldDisplayPassRow = false;
                }
                return shouldDisplayPassRow;
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayStringBufferSizeRow
        {
            get
            {
                return (IsCVIPanel) ? CVIShouldDisplayStringBufferSizeRow :
                                      DllShouldDisplayStringBufferSizeRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayStringBufferSizeRow
        {
            get
            {
                // Only fixed-length C or B strings have a buffer size, and the type is checked
                // only when the category is a string or string array. Example: a DLL String with
                // FixedLengthCString shows the row; the same category with any other string type
                // does not.
                DllParameterCategories category;
                bool shouldDisplayStringBufferSize = false;
                if (GetSelectedParameterCategory(out category))
                {
                    if (
                        (category == DllParameterCategories.kDllParameterCategory_String) ||
                        (category == DllParameterCategories.kDllParameterCategory_ArrayOfStrings)
                        )
                    {
                        CommonCParameterTypes type;
                        shouldDisplayStringBufferSize = GetSelectedParameterType(out type) &&
                            (
                                (type == CommonCParameterTypes.kCommonCParameterType_FixedLengthCString)
                                || (type == CommonCParameterTypes.kCommonCParameterType_FixedLengthBString)
                                );
                    }
                }
                return shouldDisplayStringBufferSize;
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayStringBufferSizeRow
        {
            get
            {
                // Same rule as the DLL case using CVI categories.
                CVIParameterCategories category;
                bool shouldDisplayStringBufferSize = false;
                if (GetSelectedParameterCategory(out category))
                {
                    if (
                        (category == CVIParameterCategories.kCVIParameterCategory_String) ||
                        (category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings)
                        )
                    {
                        CommonCParameterTypes type;
                        shouldDisplayStringBufferSize = GetSelectedParameterType(out type) &&
                            (
                                (type == CommonCParameterTypes.kCommonCParameterType_FixedLengthCString)
                                || (type == CommonCParameterTypes.kCommonCParameterType_FixedLengthBString)
                                );
                    }
                }
                return shouldDisplayStringBufferSize;
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayArrayElemPassRow
        {
            get
            {
                return (IsCVIPanel) ? CVIShouldDisplayArrayElemPassRow :
                                      DllShouldDisplayArrayElemPassRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayArrayElemPassRow
        {
            get
            {
                // Only arrays of structs choose how each element is passed.
                DllParameterCategories category;
                bool shouldDisplayArrayElemPassRow
                    = GetSelectedParameterCategory(out category) &&
                    (category == DllParameterCategories.kDllParameterCategory_ArrayOfStructs);
                return shouldDisplayArrayElemPassRow;
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayArrayElemPassRow
        {
            get
            {
                CVIParameterCategories category;
                bool shouldDisplayArrayElemPassRow
                    = GetSelectedParameterCategory(out category) &&
                    (category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs);
                return shouldDisplayArrayElemPassRow;
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayArrayDimensionsRow
        {
            get
            {
                return (IsCVIPanel) ? CVIShouldDisplayArrayDimensionsRow :
                                      DllShouldDisplayArrayDimensionsRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayArrayDimensionsRow
        {
            get
            {
                // DLL arrays of handles also get the dimensions row, besides numbers, strings,
                // objects, structs and enums.
                DllParameterCategories category;
                bool shouldDisplayArrayDimensionsRow = false;
                if (GetSelectedParameterCategory(out category))
                {
                    switch (category)
                    {
                        case DllParameterCategories.kDllParameterCategory_ArrayOfNumbers:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfStrings:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfObjects:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfStructs:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfEnums:
                        case DllParameterCategories.kDllParameterCategory_ArrayOfHandles:
                            shouldDisplayArrayDimensionsRow = true;
                            break;

                        case DllParameterCategories.kDllParameterCategory_Number:
                        case DllParameterCategories.kDllParameterCategory_String:
                        case DllParameterCategories.kDllParameterCategory_Void:
                        case DllParameterCategories.kDllParameterCategory_Object:
                        case DllParameterCategories.kDllParameterCategory_Struct:
                        case DllParameterCategories.kDllParameterCategory_Unknown:
                        case DllParameterCategories.kDllParameterCategory_Enum:
                        case DllParameterCategories.kDllParameterCategory_Handle:
                        default:
                            shouldDisplayArrayDimensionsRow = false;
                            break;
                    }
                }
                return shouldDisplayArrayDimensionsRow;
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayArrayDimensionsRow
        {
            get
            {
                // CVI has no handle arrays; the other five array categories get the dimensions
                // row.
                bool shouldDisplayArrayDimensionsRow = false;
                CVIParameterCategories category;
                if (GetSelectedParameterCategory(out category))
                {
                    if (category == CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers ||
                        category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings ||
                        category == CVIParameterCategories.kCVIParameterCategory_ArrayOfObjects ||
                        category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs ||
                        category == CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums)
                    {
                        shouldDisplayArrayDimensionsRow = true;
                    }
                }
                return shouldDisplayArrayDimensionsRow;
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayResultActionRow
        {
            get
            {
                return (IsCVIPanel) ? CVIShouldDisplayResultActionRow :
                                      DllShouldDisplayResultActionRow;
            }
        }
        //------------------------------------------------------------------------
        private bool DllShouldDisplayResultActionRow
        {
            get
            {
                // Shown only for the Number category, and then for the return value or for a
                // parameter with a pass option other than ByValue. Example: a number passed by
                // value hides the row; as return value it shows it.
                DllParameterCategories category;
                bool shouldDisplayResultActionRow = false;
                CommonCParameterPassOptions passOption;
                if (GetSelectedParameterCategory(out category) &&
                    (category == DllParameterCategories.kDllParameterCategory_Number))
                {
                    shouldDisplayResultActionRow = IsReturnValueSelected ||
                        (GetSelectedParameterPassOption(out passOption) && passOption != CommonCParameterPassOptions.kCommonCParameterPassOption_ByValue);
                }
                return shouldDisplayResultActionRow;
            }
        }
        //------------------------------------------------------------------------
        private bool CVIShouldDisplayResultActionRow
        {
            get
            {
                // Same rule as the DLL case using the CVI Number category.
                CVIParameterCategories category;
                bool shouldDisplayResultActionRow = false;
                CommonCParameterPassOptions passOption;
                if (GetSelectedParameterCategory(out category) &&
                    (category == CVIParameterCategories.kCVIParameterCategory_Number))
                {
                    shouldDisplayResultActionRow = IsReturnValueSelected ||
                        (GetSelectedParameterPassOption(out passOption) && passOption != CommonCParameterPassOptions.kCommonCParameterPassOption_ByValue);
                }
                return shouldDisplayResultActionRow;
            }

        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayErrorCodeRow
        {
            get
            {
                // Adds to the result action condition that the type is known and is neither
                // Enumerated nor Struct.
                CommonCParameterTypes type;
                return ShouldDisplayResultActionRow && GetSelectedParameterType(out type) &&
                    (type != CommonCParameterTypes.kCommonCParameterType_Enumerated) &&
                    (type != CommonCParameterTypes.kCommonCParameterType_Struct);
            }
        }
        //------------------------------------------------------------------------
        private bool ShouldDisplayPassSeqContextRow
        {
            get
            {
                // Only CVI TestData parameters get this row.
                CVIParameterCategories category;
                bool shouldDisplayPassSeqContextRow = false;
                shouldDisplayPassSeqContextRow = 
                    IsCVIPanel &&
                    GetSelectedParameterCategory(out category) &&
                    (category == CVIParameterCategories.kCVIParameterCategory_TestData);
                return shouldDisplayPassSeqContextRow;
            }
        }
        //------------------------------------------------------------------------
        // Get/Create cell binders
        //------------------------------------------------------------------------
        private TextBoxPropertyPanelCellBinder NameCellBinder
        {
            get
            {
                // Built on first use with the name specifier from Initialize; its commits only
                // tear down grid input windows and repaint, with no prototype-change notice.
                if (mNameCellBinder == null)
                {
                    mNameCellBinder = new TextBoxPropertyPanelCellBinder(mParameterNamePropertySpecifier, "CHANGE_NAME");
                    mNameCellBinder.ControlCreated += DetailsTextBoxCellBinder_ControlCreated;
                }

                return mNameCellBinder;
            }
        }

        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder CategoryCellBinder
        {
            get
            {
                // Commits go through CategoryCellBinder_CommittedValue, which resets dependent
                // settings before the common refresh.
                if (mCategoryCellBinder == null)
                {
                    mCategoryCellBinder = new ComboBoxPropertyPanelCellBinder(CategoryPropertySpecifier, "CHANGE_CATEGORY");
                    mCategoryCellBinder.ControlCreated += CategoryCellBinder_ControlCreated;
                }

                return mCategoryCellBinder;
            }
        }

        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder TypeCellBinder
        {
            get
            {
                if (mTypeCellBinder == null)
                {
                    // Commits repaint the grid, schedule refreshes and notify the prototype
                    // change.
                    mTypeCellBinder = new ComboBoxPropertyPanelCellBinder(TypePropertySpecifier, "CHANGE_TYPE");
                    mTypeCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mTypeCellBinder;
            }
        }

        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder StructTypeCellBinder
        {
            get
            {
                if (mStructTypeCellBinder == null)
                {
                    // Gets its items per refresh from the adapter's struct names.
                    mStructTypeCellBinder = new ComboBoxPropertyPanelCellBinder(
                        new CommonCParameterStructTypePropertySpecifier(), "CHANGE_STRUCT_TYPE");

                    mStructTypeCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mStructTypeCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private EnumEnumTypeComboBoxPropertyPanelCellBinder EnumerationEnumTypeCellBinder
        {
            get
            {
                if (mEnumerationEnumTypeCellBinder == null)
                {
                    // Edits the enumeration type through the struct-type specifier; its items come
                    // from the adapter's enumeration names per refresh.
                    mEnumerationEnumTypeCellBinder = new EnumEnumTypeComboBoxPropertyPanelCellBinder(mParametersPanelManager, new CommonCParameterStructTypePropertySpecifier(), "CHANGE_ENUMERATION_TYPE");
                    mEnumerationEnumTypeCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mEnumerationEnumTypeCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private EnumDataTypeComboBoxPropertyPanelCellBinder EnumerationDataTypeCellBinder
        {
            get
            {
                if (mEnumerationDataTypeCellBinder == null)
                {
                    // Edits the parameter's data type through the panel's type specifier, using
                    // the numeric list as items.
                    mEnumerationDataTypeCellBinder = new EnumDataTypeComboBoxPropertyPanelCellBinder(mParametersPanelManager, TypePropertySpecifier, "CHANGE_TYPE");
                    mEnumerationDataTypeCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mEnumerationDataTypeCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder TSObjectTypeCellBinder
        {
            get
            {
                if (mTSObjectTypeCellBinder == null)
                {
                    // Items are set once here from the cached list; GetProperties replaces them on
                    // every refresh.
                    mTSObjectTypeCellBinder = new ComboBoxPropertyPanelCellBinder(
                        new DllParameterTSObjectParameterTypePropertySpecifier(), "CHANGE_TSOBJECT_TYPE");

                    mTSObjectTypeCellBinder.ComboBoxProperties.ComboBoxItems = TSObjectTypeComboBoxItems;
                    mTSObjectTypeCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mTSObjectTypeCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder PassCellBinder
        {
            get
            {
                // Its item list is swapped on each details refresh by GetPassComboBoxItems.
                if (mPassCellBinder == null)
                {
                    // this is shared between DLL and CVI modules...
                    mPassCellBinder = new ComboBoxPropertyPanelCellBinder(sCommonCParameterPassPropertySpecifier, "CHANGE_PASS");
                    mPassCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mPassCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder ArrayElemPassCellBinder
        {
            get
            {
                if (mArrayElemPassCellBinder == null)
                {
                    // The array element pass list is fixed, so it is set once here.
                    mArrayElemPassCellBinder = new ComboBoxPropertyPanelCellBinder(
                        new CommonCParameterPassArrayElementByPropertySpecifier(), "CHANGE_ARRAY_ELEM_PASS");

                    mArrayElemPassCellBinder.ComboBoxProperties.ComboBoxItems = ArrayElemPassComboBoxItems;
                    mArrayElemPassCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mArrayElemPassCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ExprTextBoxPropertyPanelCellBinder StringBufferSizeCellBinder
        {
            get
            {
                if (mStringBufferSizeCellBinder == null)
                {
                    // The expression must be non-empty and evaluate to a scalar. Like the
                    // per-dimension binders, it is given the details panel control directly, and
                    // ParamHasError calls CheckExpression on it.
                    mStringBufferSizeCellBinder = new ExprTextBoxPropertyPanelCellBinder(
                        new CommonCParameterStringBufferSizeExprPropertySpecifier(), "CHANGE_STRING_BUFFER_SIZE");
                    mStringBufferSizeCellBinder.ExprTextBoxProperties.EvaluationArgs.AllowEmpty = false;

                    EvaluationTypes validEvaluationTypes = mStepSettingsPanel.Engine.NewEvaluationTypes(
                        (int)PropertyValueTypeFlags.kScalar);
                    mStringBufferSizeCellBinder.ExprTextBoxProperties.EvaluationArgs.ValidEvaluationTypes = validEvaluationTypes;

                    mStringBufferSizeCellBinder.PropertyPanelControl = mDetailsPropertyPanelControl;

                    mStringBufferSizeCellBinder.ControlCreated += DetailsTextBoxCellBinder_ControlCreated;
                }

                return mStringBufferSizeCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder ArrayDimensionsCellBinder
        {
            get
            {
                if (mArrayDimensionsCellBinder == null)
                {
                    mArrayDimensionsCellBinder = new ComboBoxPropertyPanelCellBinder(
                        new CommonCParameterArrayDimensionsPropertySpecifier(),
                        "CHANGE_ARRAY_DIMENSIONS");

                    // Dimension choices 1 through 16 are fixed, so they are set once here.
                    mArrayDimensionsCellBinder.ComboBoxProperties.ComboBoxItems = GetArrayDimensionsComboBoxItems();

                    mArrayDimensionsCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mArrayDimensionsCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ComboBoxPropertyPanelCellBinder ResultActionCellBinder
        {
            get
            {
                if (mResultActionCellBinder == null)
                {
                    // The result action list is fixed, so it is set once here.
                    mResultActionCellBinder = new ComboBoxPropertyPanelCellBinder(
                        new CommonCParameterResultActionPropertySpecifier(),
                        "CHANGE_RESULT_ACTION");

                    mResultActionCellBinder.ComboBoxProperties.ComboBoxItems = ResultActionComboBoxItems;

                    mResultActionCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mResultActionCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private CheckBoxPropertyPanelCellBinder SetErrorCodeCellBinder
        {
            get
            {
                if (mSetErrorCodeCellBinder == null)
                {
                    // A plain check box; commits repaint, schedule refreshes and notify the
                    // prototype change.
                    mSetErrorCodeCellBinder = new CheckBoxPropertyPanelCellBinder(
                        new CommonCParameterSetErrorCodePropertySpecifier(),
                        "CHANGE_SET_ERROR_CODE");

                    mSetErrorCodeCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mSetErrorCodeCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private CheckBoxPropertyPanelCellBinder PassSeqContextCellBinder
        {
            get
            {
                if (mPassSeqContextCellBinder == null)
                {
                    // Uses the same set-error-code specifier as SetErrorCodeCellBinder under a
                    // different command text; ParamPassesSeqContext likewise reads the
                    // set-error-code accessor for TestData parameters.
                    mPassSeqContextCellBinder = new CheckBoxPropertyPanelCellBinder(
                        new CommonCParameterSetErrorCodePropertySpecifier(),
                        "CHANGE_PASS_SEQ_CONTEXT");

                    mPassSeqContextCellBinder.ControlCreated += DetailsCellBinder_ControlCreated;
                }

                return mPassSeqContextCellBinder;
            }
        }
        //------------------------------------------------------------------------
        private ExprTextBoxPropertyPanelCellBinder GetArrayDimSizeCellBinder(int dimension)
        {
            // Hashtable returns null for a missing key, so the first request for a dimension
            // builds and caches its binder; later requests, including those from ParamHasError,
            // reuse it. Each size must be a non-empty scalar expression.
            ExprTextBoxPropertyPanelCellBinder result = mArrayDimCellBinderTable[dimension]
                as ExprTextBoxPropertyPanelCellBinder;
            if (result == null)
            {
                IPropertySpecifier propertySpecifier =
                    new ParameterArrayDimSizePropertySpecifier(dimension);

                result = new ExprTextBoxPropertyPanelCellBinder(propertySpecifier,
                    "CHANGE_ARRAY_DIM_SIZE");
                result.ExprTextBoxProperties.EvaluationArgs.AllowEmpty = false;

                EvaluationTypes validEvaluationTypes = mStepSettingsPanel.Engine.NewEvaluationTypes(
                        (int)PropertyValueTypeFlags.kScalar);
                result.ExprTextBoxProperties.EvaluationArgs.ValidEvaluationTypes = validEvaluationTypes;

                result.PropertyPanelControl = mDetailsPropertyPanelControl;

                result.ControlCreated += DetailsTextBoxCellBinder_ControlCreated;

                mArrayDimCellBinderTable[dimension] = result;
            }
            return result;
        }
        //------------------------------------------------------------------------
        // Two-property cell Binder committing event handlers
        //------------------------------------------------------------------------
 
        private void CategoryCellBinder_CommittedValue(object sender, System.EventArgs e)
        {
            // A new category clears settings tied to the old one: unknown info is marked valid,
            // set error code is cleared and, where editable, the result action is reset to
            // DoNotCheckResult. These writes happen before the common refresh, so the scheduled
            // refresh sees the reset values.
            SelectedParameterAccessor.UnknownInfoAccessor.SetValue(CommonCParameterUnknownInfoFlags.kCommonCParameterUnknownInfoFlag_Valid);
            SelectedParameterAccessor.SetErrorCodeAccessor.SetValue(false);
            if (SelectedParameterAccessor.ResultActionAccessor.IsEditable)
                SelectedParameterAccessor.ResultActionAccessor.SetValue(CommonCParameterResultActions.kCommonCParameterResultAction_DoNotCheckResult);
            DetailsCellBinder_CommittedValue(sender, e);
        }
        private void DetailsCellBinder_CommittedValue(object sender, System.EventArgs e)
        {
            // Repaints the grid at once, schedules refreshes of both panels and tells the module
            // panel the prototype changed.
            mParametersPropertyPanelControl.Invalidate();
            mParametersPanelManager.DelayRefresh();
            mDetailsPanelManager.DelayRefresh();
            CommonCModulePanel.NotifyOfPrototypeChange();
        }

        //------------------------------------------------------------------------
        private void DetailsTextBoxCellBinder_CommittedValue(object sender, System.EventArgs e)
        {
            // Text commits close any open grid editors and repaint so the grid shows the new name
            // or size.
            mParametersPropertyPanelControl.DestroyInputWindows();
            mParametersPropertyPanelControl.Invalidate();
        }
        //------------------------------------------------------------------------
        // Details panel cell binders - hook up to committing event handlers
        //------------------------------------------------------------------------
        private void CategoryCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
        {
            // Each created editor is cast to ICommittingControl and its commit event routed to the
            // handler for this binder's kind; every editor these binders create must implement
            // that interface.
            ICommittingControl committingControl = e.Control as ICommittingControl;
            committingControl.CommittedValue
                += CategoryCellBinder_CommittedValue;
        }
        private void DetailsCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
        {
            ICommittingControl committingControl = e.Control as ICommittingControl;
            committingControl.CommittedValue
                += DetailsCellBinder_CommittedValue;
        }
        private void DetailsTextBoxCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
        {
            ICommittingControl committingControl = e.Control as ICommittingControl;
            committingControl.CommittedValue
                += DetailsTextBoxCellBinder_CommittedValue;
        }
        //------------------------------------------------------------------------
		private void ComplexPartValueCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
		{
			// Complex part edits only need the grid repainted.
			ICommittingControl committingControl = e.Control as ICommittingControl;
			committingControl.CommittedValue += ComplexValueControl_CommittedValue;
		}
        //------------------------------------------------------------------------
		private void ComplexValueControl_CommittedValue(object sender, System.EventArgs e)
		{
			mParametersPropertyPanelControl.Invalidate();
		}
        //------------------------------------------------------------------------        
		private void ValueExprCellBinder_ControlCreated(object sender,
		                                                ControlCreatedEventArgs e)
		{
			ICommittingControl committingControl = e.Control as ICommittingControl;
			committingControl.CommittedValue += ValueControl_CommittedValue;
		}
        //------------------------------------------------------------------------
        private void ValueControl_CommittedValue(object sender, System.EventArgs e)
        {
            // The module collection's cached function call is cleared so
            // RefreshFunctionCallExprEdit reads it again with the committed value; the modules
            // must be a CommonCModuleCollection.
            CommonCModuleCollection commonModuleCollection =
                mStepSettingsPanel.SelectedSteps.Modules as CommonCModuleCollection;
            commonModuleCollection.FunctionCallAccessor.ClearCachedData();
            RefreshFunctionCallExprEdit();
        }
		//------------------------------------------------------------------------
		private void ComplexPartValueExprCellBinder_GetEvaluationArgs(
		                                                              object sender,
		                                                              GetEvaluationArgsEventArgs e)
		{
			// Complex parts must evaluate to a scalar for a single complex number and to an array
			// for an array of complex numbers; an empty expression is rejected. The evaluation
			// types start from all flags and are then narrowed.
			DllParameterAccessor parameterAccessor = e.PropertySource as DllParameterAccessor;
			DllParameterCategories category =
				(DllParameterCategories)parameterAccessor.CategoryAccessor.Value;
			int propertyValueTypeFlags = 
				(category == DllParameterCategories.kDllParameterCategory_ComplexNumber) ?
				(int)PropertyValueTypeFlags.kScalar :
				(int)PropertyValueTypeFlags.kArray;

			EvaluationTypes validEvaluationTypes = mStepSettingsPanel.Engine.NewEvaluationTypes(
				(int)PropertyValueTypeFlags.kAll);
			validEvaluationTypes.PropertyValueTypeFlags = propertyValueTypeFlags;
			e.EvaluationArgs.ValidEvaluationTypes = validEvaluationTypes;
			e.EvaluationArgs.AllowEmpty = false;
		}
        //------------------------------------------------------------------------
		private void ValueExprCellBinder_GetEvaluationArgs(
                    object sender, GetEvaluationArgsEventArgs e)
        {	
        	// if Value expression, set valid evaluation types as defined
        	CommonCParameterAccessor parameterAccessor = e.PropertySource as CommonCParameterAccessor;
            // Valid types come from the parameter when it defines them; otherwise the default
            // evaluation args stay.
            object validEvaluationTypesObj = parameterAccessor.ValidEvaluationTypesAccessor.Value;
            if (validEvaluationTypesObj != null)
            {
                e.EvaluationArgs.ValidEvaluationTypes =
                    (EvaluationTypes)validEvaluationTypesObj;
            }
            // if the expression is for the Value of an enumeration parameter,
            // offer the enumeration values as constants in the expression editor
			PropertyObject[] additionalConstants = parameterAccessor.EnumValuesAccessor.Value as PropertyObject[];
            if (additionalConstants != null)
            {
                e.EvaluationArgs.AdditionalConstants = additionalConstants;
            }		
			// An empty value expression is allowed only for the return value.
			e.EvaluationArgs.AllowEmpty = IsReturnValue(parameterAccessor);
		}

        //------------------------------------------------------------------------
        private bool IsReturnValue(CommonCParameterAccessor parameterAccessor)
        {
            // The return value is the accessor at index 0 of the collection, compared by
            // reference; an empty collection has none.
            IPropertyCollectionAccessor parametersAccessor = mParametersPanelManager.RootData.CollectionAccessor;
            return (parametersAccessor.Count > 0) &&
                   (parametersAccessor[0] == parameterAccessor);
        }
        //------------------------------------------------------------------------
        private int ParameterIndexToRowIndex(int parameterIndex)
		{
            // Goes through the root's child data, whose display row can differ from the parameter
            // index once complex parameters add child rows.
            DragonNet.Data rowData = mParametersPropertyPanelControl.RootObject.GetChild(parameterIndex);
			return rowData.GetRow();
		}
        //------------------------------------------------------------------------
        private int RowIndexToParameterIndex(int rowIndex)
		{
			int parameterIndex = -1;
            DragonNet.Data rowData = mParametersPropertyPanelControl.GetRowData(rowIndex);
			// Rows for real or imaginary parts belong to no single parameter index, so they map to
			// -1.
			if (!(rowData is ComplexPartRowData))
			{
				parameterIndex = rowData.GetIndex();
			}
			return parameterIndex;
		}
        //------------------------------------------------------------------------
        private void SelectParameterRow(int parameterIndex)
		{
            // Clamps past-the-end indexes to the last parameter, which RemoveParameter relies on
            // after deleting the last one. Example: count 3 after deletion and index 3 selects
            // parameter 2.
            if (parameterIndex >= ParametersCollection.Count)
        	{
        		parameterIndex = ParametersCollection.Count - 1;
        	}
			int rowIndex = ParameterIndexToRowIndex(parameterIndex);
            mParametersPropertyPanelControl.SelectSingleRow(rowIndex);
		}
        //------------------------------------------------------------------------
        private ITranslator Translator
        {
            get
            {
                return mStepSettingsPanel.Translator;
            }
        }

        //------------------------------------------------------------------------
        // Testing methods
        //------------------------------------------------------------------------
        public static bool ParamHasUnknownInfo(CommonCParameterAccessor parameterAccessor)
        {
            // A null value counts as unknown info, the same as true.
            IPropertySpecifier propertySpecifier = new HasUnknownPointerArrayInfo();
            object value = parameterAccessor.GetPropertyAccessor(propertySpecifier).Value;
            return (value == null) || (bool)value;
        }

        //------------------------------------------------------------------------
        public bool ParamHasError(CommonCParameterAccessor parameterAccessor)
        {
            // Convenience form that drops the lookup string and message.
            string errorLookupString;
            string errorMessage;
            return ParamHasError(parameterAccessor, out errorLookupString, out errorMessage);
        }

        //------------------------------------------------------------------------
        public bool ParamHasTypeData(CommonCParameterAccessor parameterAccessor)
        {
            // Enums, structs and their arrays carry type data, for DLL and CVI alike; accessors
            // that are not DLL are read as CVI.
            DllParameterAccessor dllParameter = parameterAccessor 
                as DllParameterAccessor;
            CVIParameterAccessor cviParameter = parameterAccessor 
                as CVIParameterAccessor;

            bool result = false;
            if (dllParameter != null)
            {
                DllParameterCategories category =
                     (DllParameterCategories)dllParameter.CategoryAccessor.Value;
                result = category == DllParameterCategories.kDllParameterCategory_Enum ||
                         category == DllParameterCategories.kDllParameterCategory_ArrayOfEnums ||
                         category == DllParameterCategories.kDllParameterCategory_Struct ||
                         category == DllParameterCategories.kDllParameterCategory_ArrayOfStructs;
            }
            else
            {
                CVIParameterCategories category =
                     (CVIParameterCategories)cviParameter.CategoryAccessor.Value;
                result = category == CVIParameterCategories.kCVIParameterCategory_Enum ||
                              category == CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums ||
                              category == CVIParameterCategories.kCVIParameterCategory_Struct ||
                              category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs;
            }

            return result;
        }

        //------------------------------------------------------------------------
        public string GetParamErrorLookupString(CommonCParameterAccessor parameterAccessor)
        {
            // Empty when the parameter has no error.
            string errorLookupString;
            string errorMessage;
            ParamHasError(parameterAccessor, out errorLookupString, out errorMessage);
            return errorLookupString;
        }

        //------------------------------------------------------------------------
        public bool ParamHasError(CommonCParameterAccessor parameterAccessor, out string errorMessage)
        {
            // Drops only the lookup string; used for the error tooltip.
            string errorLookupString;
            return ParamHasError(parameterAccessor, out errorLookupString, out errorMessage);
        }

        //------------------------------------------------------------------------
        public bool ParamHasError(CommonCParameterAccessor parameterAccessor,
                                  out string errorLookupString,
                                  out string errorMessage)
        {
            // Checks four things in order and stops at the first failure: the buffer size
            // expression of fixed-length strings, an empty struct type name, an empty enum type
            // name, then each array dimension size expression. On failure errorLookupString is the
            // parameter lookup string, a dot and the failing property's lookup string; with no
            // error both outputs stay empty.
            bool paramHasError = false;
            errorLookupString = string.Empty;
            errorMessage = string.Empty;

            DllParameterAccessor dllParameterAccessor =
                parameterAccessor as DllParameterAccessor;
            CVIParameterAccessor cviParameterAccessor =
                parameterAccessor as CVIParameterAccessor;

            // Category-derived flags; each stays false unless the category below sets it.
            bool paramHasStructType = false;
            bool paramHasEnumType = false;
            bool paramUsesDim = false;
            bool paramHasStringBufferSize = false;
            object typeObj = null;

            if (dllParameterAccessor != null)
            {
                DllParameterCategories category =
                    (DllParameterCategories)(dllParameterAccessor.CategoryAccessor.Value);

                paramHasStructType =
                    (category == DllParameterCategories.kDllParameterCategory_Struct) ||
                    (category == DllParameterCategories.kDllParameterCategory_ArrayOfStructs);

                paramHasStringBufferSize =
                    (category == DllParameterCategories.kDllParameterCategory_ArrayOfStrings) ||
                    (category == DllParameterCategories.kDllParameterCategory_String);

                paramHasEnumType =
                    (category == DllParameterCategories.kDllParameterCategory_Enum) ||
                    (category == DllParameterCategories.kDllParameterCategory_ArrayOfEnums);

                // Type is read unconditionally but used only by the buffer size check.
                typeObj = dllParameterAccessor.TypeAccessor.Value;

                switch (category)
                {
                    // The DLL set includes arrays of handles, matching the dimensions row rule.
                    case DllParameterCategories.kDllParameterCategory_ArrayOfNumbers:
                    case DllParameterCategories.kDllParameterCategory_ArrayOfStrings:
                    case DllParameterCategories.kDllParameterCategory_ArrayOfObjects:
                    case DllParameterCategories.kDllParameterCategory_ArrayOfStructs:
                    case DllParameterCategories.kDllParameterCategory_ArrayOfEnums:
                    case DllParameterCategories.kDllParameterCategory_ArrayOfHandles:
                        paramUsesDim = true;
                        break;
                    default:
                        break; // just initialize false above
                }
            }
            else
            {
                CVIParameterCategories category =
                    (CVIParameterCategories)(cviParameterAccessor.CategoryAccessor.Value);

                paramHasStructType =
                    (category == CVIParameterCategories.kCVIParameterCategory_Struct) ||
                    (category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs);

                paramHasStringBufferSize =
                    (category == CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings) ||
                    (category == CVIParameterCategories.kCVIParameterCategory_String);

                paramHasEnumType =
                    (category == CVIParameterCategories.kCVIParameterCategory_Enum) ||
                    (category == CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums);

                typeObj = cviParameterAccessor.TypeAccessor.Value;

                switch (category)
                {
                    case CVIParameterCategories.kCVIParameterCategory_ArrayOfNumbers:
                    case CVIParameterCategories.kCVIParameterCategory_ArrayOfStrings:
                    case CVIParameterCategories.kCVIParameterCategory_ArrayOfObjects:
                    case CVIParameterCategories.kCVIParameterCategory_ArrayOfStructs:
                    case CVIParameterCategories.kCVIParameterCategory_ArrayOfEnums:
                        paramUsesDim = true;
                        break;
                    default:
                        break; // just initialize false above
                }
            }

            // A null type skips the buffer size check.
            if (paramHasStringBufferSize && (typeObj != null))
            {
                CommonCParameterTypes type = (CommonCParameterTypes)typeObj;

                if (type == CommonCParameterTypes.kCommonCParameterType_FixedLengthCString ||
                    type == CommonCParameterTypes.kCommonCParameterType_FixedLengthBString)
                    {
                    ExprTextBoxPropertyPanelCellBinder stringBufferSizeCellBinder =
                        StringBufferSizeCellBinder;
                    string propStr;
                    // Validation runs through the shared StringBufferSizeCellBinder, which is
                    // created here if the details list has not created it yet.
                    TSError errorCode = stringBufferSizeCellBinder.CheckExpression(
                        parameterAccessor, out propStr);
                    if (errorCode != TSError.TS_Err_NoError)
                    {
                        // The first part descriptor of the binder's specifier gives the property
                        // lookup string used in errorLookupString.
                        PropertyObjectPartDescriptor propObj =
                            stringBufferSizeCellBinder.PropertySpecifier.PropertyObjectPartDescriptors[0]
                            as PropertyObjectPartDescriptor;

                        errorLookupString = parameterAccessor.LookupString + "." +
                            propObj.PropertyLookupString;

                        paramHasError = true;
                        errorMessage = Translator.Translate("ERROR_STRING_BUFFER_SIZE_EXPR");
                        }
                    }
            }

            if (paramHasStructType && !paramHasError)
            {
                string structType = (string)parameterAccessor.StructTypeAccessor.Value;
                // Only an empty, non-null struct name counts as an error; null passes.
                if (structType != null && (structType.Length == 0))
                        {
                    PropertyObjectPartDescriptor propObj =
                        CommonCParameterAccessor.StructTypeSpecifier.PropertyObjectPartDescriptors[0]
                        as PropertyObjectPartDescriptor;

                    errorLookupString = parameterAccessor.LookupString + "." +
                        propObj.PropertyLookupString;

                    paramHasError = true;
                    errorMessage = Translator.Translate("ERROR_STRUCT_TYPE");
                }
            }

			if (paramHasEnumType && !paramHasError)
			{
				// The enumeration type name is read through the struct-type accessor and reported
				// with the struct-type specifier's lookup string.
				string enumType = (string)parameterAccessor.StructTypeAccessor.Value;
				if (enumType != null && (enumType.Length == 0))
				{
					PropertyObjectPartDescriptor propObj =
						CommonCParameterAccessor.StructTypeSpecifier.PropertyObjectPartDescriptors[0]
						as PropertyObjectPartDescriptor;

					errorLookupString = parameterAccessor.LookupString + "." +
						propObj.PropertyLookupString;

					paramHasError = true;
					errorMessage = Translator.Translate("ERROR_ENUMERATION_TYPE");
				}
			}

			if (paramUsesDim && !paramHasError)
			{
				// The dimension count is unboxed directly, so for array categories it must be
				// non-null. Example: 3 dimensions check sizes 0, 1 and 2 and stop at the first
				// invalid one.
				int dims = (int)parameterAccessor.ArrayDimensionsAccessor.Value;
				for (int d = 0; d < dims; ++d)
				{
					ExprTextBoxPropertyPanelCellBinder arrayDimSizeCellBinder =
						GetArrayDimSizeCellBinder(d);
					string propStr;
					TSError errorCode = arrayDimSizeCellBinder.CheckExpression(
						parameterAccessor, out propStr);
					if (errorCode != TSError.TS_Err_NoError)
					{
						PropertyObjectPartDescriptor propObj =
							arrayDimSizeCellBinder.PropertySpecifier.PropertyObjectPartDescriptors[0]
							as PropertyObjectPartDescriptor;

						errorLookupString = parameterAccessor.LookupString + "." +
							propObj.PropertyLookupString;

						paramHasError = true;
						errorMessage = Translator.Translate("ERROR_ARRAY_DIM_SIZE_EXPR");
						break;
					}
				}
			}

            return paramHasError;
        }
        //------------------------------------------------------------------------
        private IPropertySpecifier SetErrorCodePropertySpecifier
        {
            get
            {
                // Created on first use and reused for every later icon lookup.
                if (mParameterSetErrorCodePropertySpecifier == null)
                {
                    mParameterSetErrorCodePropertySpecifier = new SetErrorCodePropertySpecifier();
                }
                return mParameterSetErrorCodePropertySpecifier;
            }
        }
        //------------------------------------------------------------------------
        private IPropertySpecifier ResultActionPropertySpecifier
        {
            get
            {
                // Created on first use and reused for every later icon lookup.
                if (mParameterResultActionPropertySpecifier == null)
                {
                    mParameterResultActionPropertySpecifier = new ResultActionPropertySpecifier();
                }
                return mParameterResultActionPropertySpecifier;
            }
        }
        //------------------------------------------------------------------------
        public static int ParamPassesSeqContext(CommonCParameterAccessor parameterAccessor)
        {
            // Returns 0 for non-CVI or non-TestData parameters and for a false flag, 1 for true
            // and 2 when the value is null; GetImages adds 1 to pick image 2 or 3.
            CVIParameterAccessor cviParameterAccessor =
                parameterAccessor as CVIParameterAccessor;
            if (cviParameterAccessor != null)
            {
                CVIParameterCategories category =(CVIParameterCategories)(cviParameterAccessor.CategoryAccessor.Value);
                if (category == CVIParameterCategories.kCVIParameterCategory_TestData)
                {
                    object passSeqContextObj = parameterAccessor.SetErrorCodeAccessor.Value;
                    if (passSeqContextObj != null)
                    {
                        return ((bool)passSeqContextObj == false) ? 0 : 1;
                    }
                    else
                    {
                        return 2;
                    }
                }
            }
            return 0;
        }
        //------------------------------------------------------------------------
        public int ParamSetsErrorCode(CommonCParameterAccessor parameterAccessor)
        {
            // Returns 0 for false, 1 for true and 2 when the value is null; GetImages multiplies
            // it by 3.
            object setsErrorCodeObj = parameterAccessor.GetPropertyAccessor(SetErrorCodePropertySpecifier).Value;
            if (setsErrorCodeObj != null)
            {
                return ((bool)setsErrorCodeObj == false) ? 0 : 1;
            }
            else
            {
                return 2;
            }
        }
        //------------------------------------------------------------------------
        public int ParamSetsErrorOccurred(CommonCParameterAccessor parameterAccessor)
        {
            // Returns 0 for DoNotCheckResult, 1 for any other action and 2 when the value is null.
            object resultActionObj = parameterAccessor.GetPropertyAccessor(ResultActionPropertySpecifier).Value;
            if (resultActionObj != null)
            {
                return ((CommonCParameterResultActions)resultActionObj ==
                        CommonCParameterResultActions.kCommonCParameterResultAction_DoNotCheckResult) ? 0 : 1;
            }
            else
            {
                return 2;
            }
        }
        //------------------------------------------------------------------------
        public void CreateType(PropertyObject sequenceContext, CommonCParameterAccessor parameterAccessor)
        {
            // Runs the parameter's create type invoker with the grid's Context as its argument,
            // then refreshes the details list.
            parameterAccessor.CreateTypeInvoker.Invoke(new object[] { mParametersPropertyPanelControl.Context });
            mDetailsPanelManager.Refresh();
        }
        //------------------------------------------------------------------------
        public DllInfoTypes GetDllInfoType(CommonCParameterAccessor parameterAccessor)
        {
            // The invoker writes its result into the single-element argument array, which is read
            // back and cast; the 0 only seeds the slot.
            object[] parameters = new object[] { 0 };
            parameterAccessor.GetDllInfoTypeInvoker.Invoke(parameters);
            return (DllInfoTypes)parameters[0];
        }

#endregion Public Functions
//==========================================================================================================================================
#region Control Events
        //------------------------------------------------------------------------
		public void FixUnknownInfo(IUndoControl control, CommonCParameterAccessor parameterAccessor, bool shouldBeArray)
		{
			// The given control serves as the invoker's undo control; the grid is repainted and
			// the details rebuilt afterwards.
			parameterAccessor.FixupUnknownInfoInvoker.Invoke(control,
                                                            new object[] { shouldBeArray });
			mParametersPropertyPanelControl.Invalidate();
            mDetailsPanelManager.Refresh();
		}
        //------------------------------------------------------------------------
        private CommonCModuleSettingsCtrl CommonCModulePanel
        {
            // The owning panel must be a CommonCModuleSettingsCtrl; the cast throws otherwise.
            get { return (CommonCModuleSettingsCtrl)mStepSettingsPanel; }
        }
        //------------------------------------------------------------------------
        private bool CanEditPrototype
        {
            get { return CommonCModulePanel.CanEditPrototype; }
        }
        //------------------------------------------------------------------------
        private bool HasCodeTemplate
        {
            get { return CommonCModulePanel.HasCodeTemplate; }
        }

        private void UpdateControlState()
        {
            // The details list follows ReadOnly, and the buttons are rechecked.
            mDetailsPropertyPanelControl.ReadOnly = ReadOnly;
            EnableParameterButtons();
        }
        //------------------------------------------------------------------------
        private void EnableParameterButtons()
        {
            // Buttons need this control, the prototype and the selected steps' edit manager all
            // editable, and no code template. The return value cannot be moved or removed, index 1
            // cannot move up past it, the last parameter cannot move down, and adding inserts
            // after any selected row, the return value included.
            bool editable = !ReadOnly && CanEditPrototype && !mStepSettingsPanel.SelectedSteps.EditManager.ReadOnly;
            bool hasCodeTemplate = HasCodeTemplate;
            // A null collection accessor means there are no parameters, which disables every
            // button.
            bool hasParameters = mParametersPanelManager.RootData.CollectionAccessor != null;
            bool parameterIsSelected =
				hasParameters &&
				(SelectedParameterIndex >= 0) &&
				(SelectedParameterIndex < ParametersCollection.Count);
            // Index 1 sits right below the return value, so moving it up is blocked.
            bool isThisReturnValueSelected = parameterIsSelected && (SelectedParameterIndex == 1);
            bool isLastParameterSelected =
                hasParameters &&
                (SelectedParameterIndex == (ParametersCollection.Count - 1));
            mMoveParameterUpButton.Enabled = editable && parameterIsSelected &&
                !IsReturnValueSelected && !isThisReturnValueSelected && !hasCodeTemplate;
            mMoveParameterDownButton.Enabled = editable && parameterIsSelected &&
                !IsReturnValueSelected && !isLastParameterSelected && !hasCodeTemplate;
            mRemoveParameterButton.Enabled = editable && parameterIsSelected &&
                !IsReturnValueSelected && !hasCodeTemplate;
            mAddParameterButton.Enabled = editable && parameterIsSelected && !hasCodeTemplate;
        }

        //------------------------------------------------------------------------
        private void RefreshFunctionCallExprEdit()
        {
            CommonCModulePanel.RefreshFunctionCallExprEdit();
        }
        //------------------------------------------------------------------------
        private void MoveParameter(int oldIndex, int newIndex, PropertyPanelControlEditButton button)
        {
			ModifyingMethodInvoker moveParameterInvoker;
			// Picks the CVI or DLL module collection's move invoker from the root step collection.
			// BeforeInvoke receives the target index first; on success the grid refreshes, the
			// moved parameter is reselected at its new index and the prototype change is
			// announced. A failed invoke leaves the view unchanged.
			StepCollection steps = ParametersCollection.RootCollection as StepCollection;

			if (IsCVIPanel)
			{
				CVIModuleCollection modules = steps.Modules as CVIModuleCollection;
				moveParameterInvoker = modules.MoveParameterInvoker;
			}
			else
			{
				DllModuleCollection modules = steps.Modules as DllModuleCollection;
				moveParameterInvoker = modules.MoveParameterInvoker;
			}

			button.BeforeInvoke(newIndex);
			if (moveParameterInvoker.Invoke(button, new object[] { oldIndex, newIndex }))
            {
                mParametersPanelManager.Refresh();
                SelectParameterRow(newIndex);
                CommonCModulePanel.NotifyOfPrototypeChange();
            }
        }
        //------------------------------------------------------------------------
        private void RemoveParameter(int index)
        {
			ModifyingMethodInvoker deleteParameterInvoker;
			StepCollection steps = ParametersCollection.RootCollection as StepCollection;
			if (IsCVIPanel)
			{
				CVIModuleCollection modules = steps.Modules as CVIModuleCollection;
				deleteParameterInvoker = modules.DeleteParameterInvoker;
            }
			else
			{
				DllModuleCollection modules = steps.Modules as DllModuleCollection;
				deleteParameterInvoker = modules.DeleteParameterInvoker;
			}

            // newIndex is the index handed to BeforeInvoke: deleting the last parameter steps back
            // one. Example: count 4 removing index 3 gives 2, while removing index 1 keeps 1.
            // After success SelectParameterRow clamps index to the shorter list.
            int newIndex = index;
            if (newIndex >= ParametersCollection.Count - 1)
            {
                newIndex = ParametersCollection.Count - 2;
            }
            mRemoveParameterButton.BeforeInvoke(newIndex);
            if (deleteParameterInvoker.Invoke(mRemoveParameterButton, new object[] { index }))
            {
                mParametersPanelManager.Refresh();
                SelectParameterRow(index);
                CommonCModulePanel.NotifyOfPrototypeChange();
            }
        }
        //------------------------------------------------------------------------
        private void AddParameter(int index)
        {
			ModifyingMethodInvoker newParameterInvoker;
			StepCollection steps = ParametersCollection.RootCollection as StepCollection;
			if (IsCVIPanel)
			{
				CVIModuleCollection modules = steps.Modules as CVIModuleCollection;
				newParameterInvoker = modules.NewParameterInvoker;
            }
			else
			{
				DllModuleCollection modules = steps.Modules as DllModuleCollection;
				newParameterInvoker = modules.NewParameterInvoker;
			}

            // The new parameter is inserted at index and selected there after a successful invoke.
            mAddParameterButton.BeforeInvoke(index);
            if (newParameterInvoker.Invoke(mAddParameterButton, new object[] { index }))
            {
                mParametersPanelManager.Refresh();
                SelectParameterRow(index);
                CommonCModulePanel.NotifyOfPrototypeChange();
            }
        }

        //------------------------------------------------------------------------
        // Parameters PropertyPanelControl command button events
        //------------------------------------------------------------------------
        private void mAddParameterButton_Click(object sender, System.EventArgs e)
        {
            // Inserts right after the selection; with the return value selected the new parameter
            // lands at index 1.
            AddParameter(SelectedParameterIndex + 1);
        }
        //------------------------------------------------------------------------
        private void mRemoveParameterButton_Click(object sender, System.EventArgs e)
        {
            // The button is disabled for the return value, so index 0 is not removed from here.
            RemoveParameter(SelectedParameterIndex);
        }

        //------------------------------------------------------------------------
        private void mMoveParameterUpButton_Click(object sender, System.EventArgs e)
        {
            // Swaps the selected parameter with the one above it.
            MoveParameter(SelectedParameterIndex, SelectedParameterIndex - 1, mMoveParameterUpButton);
        }

        //------------------------------------------------------------------------
        private void mMoveParameterDownButton_Click(object sender, System.EventArgs e)
        {
            // Swaps the selected parameter with the one below it.
            MoveParameter(SelectedParameterIndex, SelectedParameterIndex + 1, mMoveParameterDownButton);
        }


        //------------------------------------------------------------------------
        public LocationSpec FindLocation(string lookupString, PropertyObjectElements element)
        {
            LocationSpec locationSpec = null;

            // A lookup naming the array value itself locates this control without a sub-location.
            // Otherwise a lookup inside a parameter yields a location with a part descriptor, but
            // only for the value or no element and not when the rest of the path starts with
            // AdditionalResults; every other case returns null.
            if (mParametersPanelManager.LookupStringRefersToArrayValue(lookupString, element))
            {
                locationSpec = new LocationSpec(this);
            }
            else
            {
                string remainingLookupString;
                bool parseLocation = mParametersPanelManager.ParseLocationForFind(lookupString, out remainingLookupString);
                if (parseLocation)
                {
                    if (element == PropertyObjectElements.PropObjElement_Value ||
                        element == PropertyObjectElements.PropObjElement_None)
                    {
                        if (!remainingLookupString.StartsWith(
                            "AdditionalResults", StringComparison.Ordinal))
                        {
                            locationSpec = new LocationSpec(this);
                            locationSpec.AppendLocation(new PropertyObjectPartDescriptor(
                                lookupString, element));
                        }
                    }
                }
            }

            return locationSpec;
        }
        //------------------------------------------------------------------------
        public object GetChildLocation(Stack childControls)
        {
            // Inspects the focus chain: pops the editor and its panel and peeks the next control.
            // If that is the details list, the selected parameter index is returned for
            // GotoChildControl; otherwise both are pushed back in reverse order, leaving the stack
            // as given, and null is returned.
            if (childControls.Count > 1)
            {
                Control childControl = childControls.Pop() as Control;
                Control propPanel = childControls.Pop() as Control;

                PropertyPanelControl propertyPanelControl =
                    childControls.Peek() as PropertyPanelControl;
                if (propertyPanelControl == mDetailsPropertyPanelControl)
                {
                    return SelectedParameterIndex;
                }
                else
                {
                    childControls.Push(propPanel);
                    childControls.Push(childControl);
                }
            }
            return null;
        }

        //------------------------------------------------------------------------
        public Component GotoChildControl(object childLocation, ref int selectionStart, ref int selectionLength)
        {
            Component childControl = null;

            // A part descriptor is tried in the grid first, and a result equal to the grid becomes
            // this control. On a null result the row parsed from the lookup string is selected and
            // the remaining lookup is resolved in the details list. An int is a parameter index
            // from GetChildLocation, selected before returning the details list.
            if (childLocation is PropertyObjectPartDescriptor)
            {
                PropertyObjectPartDescriptor descriptor = childLocation as PropertyObjectPartDescriptor;
                childControl = mParametersPanelManager.GotoProperty(
                    descriptor,
                    ref selectionStart, ref selectionLength);
                if (childControl == mParametersPropertyPanelControl)
                {
                    childControl = this;
                }
                else if (childControl == null)
                {
                    string lookupString;
                    int rowIndex = mParametersPanelManager.ParseLocation(descriptor.PropertyLookupString, out lookupString);
                    mParametersPropertyPanelControl.SelectSingleRow(rowIndex);
                    childControl = mDetailsPanelManager.GotoProperty(new PropertyObjectPartDescriptor(
                        lookupString, descriptor.PropertyObjectPart), ref selectionStart, ref selectionLength);
                }
            }
            else if (childLocation is int)
            {
                int parameterIndex = (int)childLocation;
                SelectParameterRow(parameterIndex);
                childControl = mDetailsPropertyPanelControl;
            }
            else
            {
                childControl = null;
            }
            return childControl;
        }

#endregion Control Events
//==========================================================================================================================================
	}
//==========================================================================================================================================
}
