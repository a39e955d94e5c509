// The parameters of the selected steps' modules: one accessor per parameter position (the parameter at that position in every step), their settings' specifiers and the operations on them.
using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    // Base of the specifiers of parameter settings; they are handed a parameter object.
    public abstract class ParameterPropertySpecifierBase : PropertySpecifierBase
    {
        /// <summary>
        /// Passes the lookup strings through unchanged; each subclass gives the setting's lookup
        /// string under the parameter as the primary one.
        /// </summary>
        protected ParameterPropertySpecifierBase(string primaryLookupString, params string[] extraPropertyLookupStrings)
            : base(primaryLookupString, extraPropertyLookupStrings)
        {
        }

        // The parameter object itself, also when it comes wrapped in a descriptor.
        protected static PropertyObject Unwrap(object paramObject)
        {
            // A SequenceCallParameterDescriptor is unwrapped to its ActualArgObject, which is the
            // call's argument and not the called sequence's parameter. Any other object is cast,
            // so anything that is not a PropertyObject gives null.
            SequenceCallParameterDescriptor descriptor = paramObject as SequenceCallParameterDescriptor;
            return (descriptor != null) ? descriptor.ActualArgObject : paramObject as PropertyObject;
        }

        protected static ModuleParameter GetParameter(object paramObject)
        {
            // Goes through Unwrap, so a sequence call descriptor yields its argument; null when
            // the result is not a ModuleParameter.
            return Unwrap(paramObject) as ModuleParameter;
        }

        protected static CommonCParameter GetCommonCParameter(object paramObject)
        {
            // A plain cast with no Unwrap step: a descriptor or any object that is not a
            // CommonCParameter gives null.
            return paramObject as CommonCParameter;
        }

        protected static SequenceCallParameter GetSequenceCallParameter(object paramObject)
        {
            // Null when paramObject is neither a SequenceCallParameter nor a descriptor wrapping
            // one.
            return Unwrap(paramObject) as SequenceCallParameter;
        }

        protected static ActiveXParameter GetActiveXParameter(object paramObject)
        {
            // A plain cast like GetCommonCParameter; anything else gives null.
            return paramObject as ActiveXParameter;
        }
    }

    // A parameter setting kept at a lookup string under the parameter ("" is its name).
    public class ParameterLookupPropertySpecifier : ParameterPropertySpecifierBase, IPropertySpecifier
    {
        /// <summary>
        /// Relative to the parameter; an empty or null string selects the parameter's Name instead
        /// of a subproperty.
        /// </summary>
        private readonly string mLookupString;
        /// <summary>
        /// The type StepLookupPropertySpecifier.Convert is asked for on both reads and writes.
        /// </summary>
        private readonly Type mValueType;
        /// <summary>
        /// Returned as it is, without conversion, when the property does not exist on the
        /// parameter; GetDefaultValue also reports it.
        /// </summary>
        private readonly object mDefaultValue;

        public ParameterLookupPropertySpecifier(string lookupString, Type valueType, object defaultValue)
            : base(lookupString)
        {
            mLookupString = lookupString;
            mValueType = valueType;
            mDefaultValue = defaultValue;
        }

        /// <summary>
        /// Null for a missing parameter, the Name for an empty lookup string, the converted stored
        /// value when the property exists, and mDefaultValue otherwise. For example, the
        /// ArrayDimensions specifier on a parameter without an ArrayDimensions property returns 1
        /// without touching the parameter.
        /// </summary>
        public virtual object GetValue(object paramObject)
        {
            PropertyObject parameter = Unwrap(paramObject);
            if (parameter == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(mLookupString))
            {
                return parameter.Name;
            }
            return parameter.Exists(mLookupString, 0) ? StepLookupPropertySpecifier.Convert(parameter.GetValVariant(mLookupString, 0), mValueType) : mDefaultValue;
        }

        public virtual object GetDefaultValue(object paramObject)
        {
            // The same default for every parameter; paramObject is not consulted.
            return mDefaultValue;
        }

        /// <summary>
        /// Writes through the unwrapped parameter and bumps its change count in either branch, so
        /// each completed set is counted exactly once.
        /// </summary>
        public virtual void SetValue(object paramObject, object newValue)
        {
            PropertyObject parameter = Unwrap(paramObject);
            if (string.IsNullOrEmpty(mLookupString))
            {
                // The cast requires newValue to be a string; any other type throws
                // InvalidCastException before the name changes.
                parameter.Name = (string)newValue;
                parameter.IncChangeCount();
                return;
            }
            object value = StepLookupPropertySpecifier.Convert(newValue, mValueType);
            // Enum values are stored as numbers. After conversion, an enum such as
            // CommonCParameterPass_Reference is turned into a double using the invariant culture,
            // so the property holds a number and not an enum.
            if (value is Enum)
            {
                value = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            // InsertIfMissing creates the property when it is absent, so setting a value the
            // parameter never had succeeds.
            parameter.SetValVariant(mLookupString, (int)PropertyOptions.PropOption_InsertIfMissing, value);
            parameter.IncChangeCount();
        }

        public virtual bool IsEditable(object paramObject)
        {
            // Editability is decided by the base's IsPropertyEditable, applied to the unwrapped
            // parameter.
            return IsPropertyEditable(Unwrap(paramObject));
        }

        public virtual object GetStateForUndo(object paramObject)
        {
            // The undo state is just the current value as GetValue reports it; for a missing
            // property that is mDefaultValue.
            return GetValue(paramObject);
        }

        public virtual void RestoreStateForUndo(object paramObject, object stateObject)
        {
            // Restores by writing back through SetValue, so a property that was missing when the
            // state was taken is created holding the default value.
            SetValue(paramObject, stateObject);
        }
    }

    /// <summary>
    /// String settings of DLL and CVI parameters that default to the empty string.
    /// </summary>
    public class CommonCParameterPropertySpecifier : ParameterLookupPropertySpecifier
    {
        public CommonCParameterPropertySpecifier(string lookupString)
            : base(lookupString, typeof(string), "")
        {
        }

        /// <summary>
        /// For typed settings: subclasses supply their own value type and default.
        /// </summary>
        protected CommonCParameterPropertySpecifier(string lookupString, Type valueType, object defaultValue)
            : base(lookupString, valueType, defaultValue)
        {
        }
    }

    public class CommonCParameterParameterNamePropertySpecifier : CommonCParameterPropertySpecifier
    {
        /// <summary>
        /// The lookup string "" makes get and set act on the parameter's Name.
        /// </summary>
        public CommonCParameterParameterNamePropertySpecifier() : base("") { }
    }

    public class CommonCParameterValueExprPropertySpecifier : CommonCParameterPropertySpecifier
    {
        public CommonCParameterValueExprPropertySpecifier() : base("ValueExpr") { }
    }

    public class CommonCParameterPassPropertySpecifier : CommonCParameterPropertySpecifier
    {
        /// <summary>
        /// When the parameter has no Pass property, passing by value is reported.
        /// </summary>
        public CommonCParameterPassPropertySpecifier() : base("Pass", typeof(CommonCParameterPassOptions), CommonCParameterPassOptions.CommonCParameterPass_Value) { }
    }

    public class CommonCParameterSetErrorCodePropertySpecifier : CommonCParameterPropertySpecifier
    {
        public CommonCParameterSetErrorCodePropertySpecifier() : base("SetErrorCode", typeof(bool), false) { }
    }

    public class CommonCParameterResultActionPropertySpecifier : CommonCParameterPropertySpecifier
    {
        public CommonCParameterResultActionPropertySpecifier() : base("ResultAction", typeof(CommonCParameterResultActions), CommonCParameterResultActions.CommonCParameterResultAction_None) { }
    }

    public class CommonCParameterUnknownInfoPropertySpecifier : CommonCParameterPropertySpecifier
    {
        public CommonCParameterUnknownInfoPropertySpecifier() : base("UnknownInfo", typeof(CommonCParameterUnknownInfoFlags), default(CommonCParameterUnknownInfoFlags)) { }
    }

    public class CommonCParameterStructTypePropertySpecifier : CommonCParameterPropertySpecifier
    {
        public CommonCParameterStructTypePropertySpecifier() : base("StructType") { }
    }

    public class CommonCParameterStringBufferSizeExprPropertySpecifier : CommonCParameterPropertySpecifier
    {
        public CommonCParameterStringBufferSizeExprPropertySpecifier() : base("StringBufferSizeExpr") { }
    }

    public class CommonCParameterPassArrayElementByPropertySpecifier : CommonCParameterPropertySpecifier
    {
        /// <summary>
        /// Unlike the Pass setting, array elements default to passing by reference.
        /// </summary>
        public CommonCParameterPassArrayElementByPropertySpecifier() : base("ArrayElementPass", typeof(CommonCParameterPassOptions), CommonCParameterPassOptions.CommonCParameterPass_Reference) { }
    }

    public class CommonCParameterArrayDimensionsPropertySpecifier : CommonCParameterPropertySpecifier
    {
        /// <summary>
        /// One dimension is reported when the property is missing.
        /// </summary>
        public CommonCParameterArrayDimensionsPropertySpecifier() : base("ArrayDimensions", typeof(int), 1) { }
    }

    public class DllParameterTSObjectParameterTypePropertySpecifier : CommonCParameterPropertySpecifier
    {
        public DllParameterTSObjectParameterTypePropertySpecifier() : base("TSObjectType") { }
    }

    // The expression of the imaginary part of a complex number parameter.
    public class DllParameterImaginaryPartValueExprPropertySpecifier : CommonCParameterPropertySpecifier
    {
        public DllParameterImaginaryPartValueExprPropertySpecifier() : base("ImaginaryPartValueExpr") { }
    }

    public class CVIParameterTypePropertySpecifier : CommonCParameterPropertySpecifier
    {
        /// <summary>
        /// CVI and DLL types share the lookup string "Type" and the Int default; only the class
        /// differs.
        /// </summary>
        public CVIParameterTypePropertySpecifier() : base("Type", typeof(CommonCParameterTypes), CommonCParameterTypes.kCommonCParameterType_Int) { }
    }

    public class DllParameterTypePropertySpecifier : CommonCParameterPropertySpecifier
    {
        public DllParameterTypePropertySpecifier() : base("Type", typeof(CommonCParameterTypes), CommonCParameterTypes.kCommonCParameterType_Int) { }
    }

    public class CVIParameterCategoryPropertySpecifier : CommonCParameterPropertySpecifier
    {
        /// <summary>
        /// Categories use a CVI-specific enum, defaulting to Number, while the DLL specifier below
        /// uses its own enum.
        /// </summary>
        public CVIParameterCategoryPropertySpecifier() : base("Category", typeof(CVIParameterCategories), CVIParameterCategories.kCVIParameterCategory_Number) { }
    }

    public class DllParameterCategoryPropertySpecifier : CommonCParameterPropertySpecifier
    {
        public DllParameterCategoryPropertySpecifier() : base("Category", typeof(DllParameterCategories), DllParameterCategories.kDllParameterCategory_Number) { }
    }

    public class SequenceCallParameterPropertySpecifier : ParameterLookupPropertySpecifier
    {
        /// <summary>
        /// A string setting of a sequence call argument that reads as "" when the property is
        /// missing.
        /// </summary>
        public SequenceCallParameterPropertySpecifier(string lookupString)
            : base(lookupString, typeof(string), "")
        {
        }

        protected SequenceCallParameterPropertySpecifier(string lookupString, Type valueType, object defaultValue)
            : base(lookupString, valueType, defaultValue)
        {
        }
    }

    public class SequenceCallParameterNamePropertySpecifier : SequenceCallParameterPropertySpecifier
    {
        /// <summary>
        /// Acts on the argument's Name, reached through Unwrap when a descriptor is given.
        /// </summary>
        public SequenceCallParameterNamePropertySpecifier() : base("") { }
    }

    public class SequenceCallParameterPassByReferencePropertySpecifier : SequenceCallParameterPropertySpecifier
    {
        /// <summary>
        /// Passing by reference is reported when PassByRef is missing.
        /// </summary>
        public SequenceCallParameterPassByReferencePropertySpecifier() : base("PassByRef", typeof(bool), true) { }
    }

    public class ActiveXParameterParameterNamePropertySpecifier : ParameterLookupPropertySpecifier
    {
        public ActiveXParameterParameterNamePropertySpecifier() : base("", typeof(string), "") { }
    }

    public class ActiveXParameterValueExprPropertySpecifier : ParameterLookupPropertySpecifier
    {
        public ActiveXParameterValueExprPropertySpecifier() : base("ValueExpr", typeof(string), "") { }
    }

    public class ActiveXParameterUseDefaultPropertySpecifier : ParameterLookupPropertySpecifier
    {
        /// <summary>
        /// Reads false when the parameter has no UseDefault property.
        /// </summary>
        public ActiveXParameterUseDefaultPropertySpecifier() : base("UseDefault", typeof(bool), false) { }
    }

    // The parameter's type as the call shows it.
    public class ActiveXParameterDisplayTypePropertySpecifier : ParameterLookupPropertySpecifier
    {
        public ActiveXParameterDisplayTypePropertySpecifier() : base("Type", typeof(string), "") { }

        /// <summary>
        /// Always read-only, whatever the parameter's own editability.
        /// </summary>
        public override bool IsEditable(object paramObject)
        {
            return false;
        }
    }

    // A sequence call argument together with the parameter of the called sequence it maps to.
    public class SequenceCallParameterDescriptor
    {
        /// <summary>
        /// The argument the parameter specifiers read and write, reached through Unwrap.
        /// </summary>
        private readonly SequenceCallParameter mArgument;
        /// <summary>
        /// Null when the called sequence has no parameter of the argument's name, or when there is
        /// no called sequence.
        /// </summary>
        private readonly PropertyObject mFormalParameter;

        public SequenceCallParameterDescriptor(SequenceCallParameter argument, PropertyObject formalParameter)
        {
            mArgument = argument;
            mFormalParameter = formalParameter;
        }

        public PropertyObject ActualArgObject
        {
            get { return mArgument; }
        }

        public PropertyObject FormalParameterObject
        {
            get { return mFormalParameter; }
        }

        public override bool Equals(object obj)
        {
            // Equality rests only on the identity of the argument; the formal parameter is
            // ignored. SequenceCallParametersCollection.GetParameters builds new descriptors on
            // every call, so descriptors from two calls for the same argument still compare equal.
            SequenceCallParameterDescriptor other = obj as SequenceCallParameterDescriptor;
            return other != null && ReferenceEquals(other.mArgument, mArgument);
        }

        public override int GetHashCode()
        {
            // Hashes the argument alone, in line with Equals; a null argument hashes to 0.
            return (mArgument == null) ? 0 : mArgument.GetHashCode();
        }
    }

    // A value a specifier computes from the parameter; it cannot be set.
    public class ComputedParameterPropertySpecifier<T> : ParameterPropertySpecifierBase, IPropertySpecifier where T : class
    {
        /// <summary>
        /// Computes the value from the typed parameter; it is never called with null, because
        /// GetValue checks first.
        /// </summary>
        private readonly Func<T, object> mGetter;

        /// <summary>
        /// The lookup string only names the value, for example in SetValue's error message; nothing
        /// is read from the parameter by it.
        /// </summary>
        public ComputedParameterPropertySpecifier(string lookupString, Func<T, object> getter)
            : base(lookupString)
        {
            mGetter = getter;
        }

        public object GetValue(object paramObject)
        {
            // Unwraps, then casts to T, so a descriptor gives its argument; a parameter of another
            // kind yields null without calling the getter.
            T parameter = Unwrap(paramObject) as T;
            return (parameter == null) ? null : mGetter(parameter);
        }

        public object GetDefaultValue(object paramObject)
        {
            // A computed value has no separate default, so the current value is returned.
            return GetValue(paramObject);
        }

        public void SetValue(object paramObject, object newValue)
        {
            // Always throws; IsEditable reports false so that callers can tell beforehand.
            throw new InvalidOperationException("The property '" + PrimaryLookupString + "' is computed and cannot be set.");
        }

        public bool IsEditable(object paramObject)
        {
            return false;
        }

        public object GetStateForUndo(object paramObject)
        {
            // Gives the undo machinery a state to hold, although RestoreStateForUndo ignores it.
            return GetValue(paramObject);
        }

        /// <summary>
        /// Nothing to restore: the value follows from the parameter and cannot be written.
        /// </summary>
        public void RestoreStateForUndo(object paramObject, object stateObject)
        {
        }
    }

    public class ActiveXParameterDirectionPropertySpecifier : ParameterLookupPropertySpecifier
    {
        /// <summary>
        /// Reads 1 when the parameter has no Direction property.
        /// </summary>
        public ActiveXParameterDirectionPropertySpecifier() : base("Direction", typeof(int), 1) { }
    }

    // The parameters of the modules of the selected steps, by position: as many as the module
    // with the fewest has.
    public abstract class ParametersCollectionBase : IPropertyCollectionAccessor
    {
        /// <summary>
        /// Shared with every accessor this collection creates; accessors read the module list from
        /// it each time.
        /// </summary>
        private readonly ModuleCollection mModules;

        protected ParametersCollectionBase(ModuleCollection modules)
        {
            mModules = modules;
        }

        public ModuleCollection Modules
        {
            get { return mModules; }
        }

        public IEditManager EditManager
        {
            get { return mModules.EditManager; }
        }

        // The selected steps whose modules hold the parameters.
        public IPropertySource RootCollection
        {
            // The steps of the module collection, to which the parameters belong.
            get { return mModules.Steps; }
        }

        // The parameter list of one module.
        internal abstract IList GetParameters(Module module);

        /// <summary>
        /// Each subclass returns the accessor type matching its parameter kind.
        /// </summary>
        protected abstract ParameterAccessorBase CreateAccessor(int index);

        public int Count
        {
            get
            {
                List<Module> modules = mModules.ModuleObjects;
                if (modules.Count == 0)
                {
                    // An empty selection returns 0 rather than the int.MaxValue seed.
                    return 0;
                }
                // The seed lets the first module's count win. For example, modules with 2, 4 and 3
                // parameters give 2, the number of positions every module has.
                int count = int.MaxValue;
                foreach (Module module in modules)
                {
                    count = Math.Min(count, GetParameters(module).Count);
                }
                return count;
            }
        }

        public int CountMax
        {
            get
            {
                // The largest count; with 2, 4 and 3 parameters it gives 4, and with no modules it
                // gives 0. Positions from Count up to CountMax exist in some modules only.
                int count = 0;
                foreach (Module module in mModules.ModuleObjects)
                {
                    count = Math.Max(count, GetParameters(module).Count);
                }
                return count;
            }
        }

        public ParameterAccessorBase this[int index]
        {
            // Creates a new accessor on each read; two accessors for the same index compare equal
            // through ParameterAccessorBase.Equals.
            get { return CreateAccessor(index); }
        }

        IPropertyObjectAccessor IPropertyCollectionAccessor.this[int index]
        {
            get { return CreateAccessor(index); }
        }

        public void ClearCachedData()
        {
            // Only the module collection's cache is cleared; this class keeps no cached data of
            // its own.
            mModules.ClearCachedData();
        }
    }

    // The parameter at one position of each module.
    public abstract class ParameterAccessorBase : PropertySource, IPropertyObjectAccessor
    {
        private readonly ParametersCollectionBase mCollection;
        private readonly int mIndex;

        protected ParameterAccessorBase(ParametersCollectionBase collection, int index)
            : base(delegate { return collection.EditManager; })
        {
            mCollection = collection;
            mIndex = index;
        }

        public int Index
        {
            get { return mIndex; }
        }

        public string LookupString
        {
            // For example, index 2 gives "Parameters[2]".
            get { return "Parameters[" + mIndex + "]"; }
        }

        protected override IList GetObjects()
        {
            // Collects the parameter at mIndex from every module, in module order. Modules with
            // too few parameters are skipped, so for an index at or above Count the list is
            // shorter than the selection; with 2, 4 and 3 parameters, index 3 yields a single
            // object. For sequence calls the items are descriptors.
            List<object> parameters = new List<object>();
            foreach (Module module in mCollection.Modules.ModuleObjects)
            {
                IList moduleParameters = mCollection.GetParameters(module);
                if (mIndex < moduleParameters.Count)
                {
                    parameters.Add(moduleParameters[mIndex]);
                }
            }
            return parameters;
        }

        public PropertyObject PropertyObject
        {
            get
            {
                IList objects = Objects;
                // The parameter from the first module that has one at this index, or null when
                // none has.
                return (objects.Count == 0) ? null : (PropertyObject)objects[0];
            }
        }

        public override bool Equals(object obj)
        {
            ParameterAccessorBase other = obj as ParameterAccessorBase;
            // Two accessors are equal when they are of the same class, at the same index and over
            // the very same steps object, compared by reference; separate collection instances
            // over those steps therefore count as equal.
            return other != null && other.GetType() == GetType() && other.mIndex == mIndex
                && ReferenceEquals(other.mCollection.Modules.Steps, mCollection.Modules.Steps);
        }

        public override int GetHashCode()
        {
            // Uses the index alone; equal accessors share an index, so the hash agrees with
            // Equals.
            return mIndex;
        }

        protected static IList ToList(IEnumerable items)
        {
            // Copies any enumerable into an ArrayList so that Count and the indexer are available.
            ArrayList list = new ArrayList();
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }
    }

    public class CommonCParametersCollection : ParametersCollectionBase
    {
        public CommonCParametersCollection(ModuleCollection modules) : base(modules) { }

        internal override IList GetParameters(Module module)
        {
            // DLL modules are checked first, then CVI; any other module has no C parameters and
            // gives an empty array.
            DllModule dll = module as DllModule;
            if (dll != null)
            {
                return ToList(dll.Parameters);
            }
            CVIModule cvi = module as CVIModule;
            return (cvi != null) ? ToList(cvi.Parameters) : new object[0];
        }

        protected override ParameterAccessorBase CreateAccessor(int index)
        {
            return new CommonCParameterAccessor(this, index);
        }

        internal static IList ToList(IEnumerable items)
        {
            // The same copy as ParameterAccessorBase.ToList; it is internal so that
            // ActiveXParametersCollection can use it.
            ArrayList list = new ArrayList();
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }
    }

    public class CVIParametersCollection : CommonCParametersCollection
    {
        public CVIParametersCollection(ModuleCollection modules) : base(modules) { }

        protected override ParameterAccessorBase CreateAccessor(int index)
        {
            // Keeps its base's DLL-or-CVI parameter lookup and changes only the accessor type.
            return new CVIParameterAccessor(this, index);
        }
    }

    public class DllParametersCollection : CommonCParametersCollection
    {
        public DllParametersCollection(ModuleCollection modules) : base(modules) { }

        protected override ParameterAccessorBase CreateAccessor(int index)
        {
            return new DllParameterAccessor(this, index);
        }
    }

    public class SequenceCallParametersCollection : ParametersCollectionBase
    {
        public SequenceCallParametersCollection(ModuleCollection modules) : base(modules) { }

        internal override IList GetParameters(Module module)
        {
            SequenceCallModule sequenceCall = module as SequenceCallModule;
            ArrayList descriptors = new ArrayList();
            // A module that is not a sequence call contributes an empty list.
            if (sequenceCall == null)
            {
                return descriptors;
            }
            // When there is no called sequence, formal stays null and every descriptor's formal
            // parameter is null.
            Sequence sequence = SequenceCallModuleCollection.GetCalledSequence(sequenceCall);
            PropertyObject formal = (sequence == null) ? null : sequence.Parameters;
            foreach (SequenceCallParameter argument in sequenceCall.Parameters)
            {
                // Matches by argument name: an argument named "Count" pairs with the called
                // sequence's "Count" parameter when that exists, and with null otherwise. The
                // order follows the arguments, not the formal parameters.
                PropertyObject formalParameter = (formal != null && formal.Exists(argument.Name, 0)) ? formal.GetPropertyObject(argument.Name, 0) : null;
                descriptors.Add(new SequenceCallParameterDescriptor(argument, formalParameter));
            }
            return descriptors;
        }

        protected override ParameterAccessorBase CreateAccessor(int index)
        {
            return new SequenceCallParameterAccessor(this, index);
        }
    }

    public class ActiveXParametersCollection : ParametersCollectionBase
    {
        public ActiveXParametersCollection(ModuleCollection modules) : base(modules) { }

        internal override IList GetParameters(Module module)
        {
            ActiveXModule activeX = module as ActiveXModule;
            // Reuses the common C copy helper; modules that are not ActiveX give an empty array.
            return (activeX != null) ? CommonCParametersCollection.ToList(activeX.Parameters) : new object[0];
        }

        protected override ParameterAccessorBase CreateAccessor(int index)
        {
            return new ActiveXParameterAccessor(this, index);
        }
    }

    public class CommonCParameterAccessor : ParameterAccessorBase
    {
        public CommonCParameterAccessor(ParametersCollectionBase collection, int index) : base(collection, index) { }

        public static readonly IPropertySpecifier NameSpecifier = new CommonCParameterParameterNamePropertySpecifier();
        public static readonly IPropertySpecifier ValueExprSpecifier = new CommonCParameterValueExprPropertySpecifier();
        /// <summary>
        /// Shares the "ValueExpr" lookup string with ValueExprSpecifier but returns
        /// DisplayValueExpr and cannot be set.
        /// </summary>
        public static readonly IPropertySpecifier DisplayValueExprSpecifier = new ComputedParameterPropertySpecifier<ModuleParameter>("ValueExpr",
            delegate(ModuleParameter parameter) { return parameter.DisplayValueExpr; });

        /// <summary>
        /// Derives the allowed evaluation types from the parameter's Type through ForCommonCType;
        /// for example, CString gives String.
        /// </summary>
        public static readonly IPropertySpecifier ValidEvaluationTypesSpecifier = new ComputedParameterPropertySpecifier<CommonCParameter>("",
            delegate(CommonCParameter parameter) { return ParameterEvaluationTypes.ForCommonCType(parameter.Type); });
        public IPropertyValueAccessor ValidEvaluationTypesAccessor { get { return GetPropertyAccessor(ValidEvaluationTypesSpecifier); } }

        // Creates the struct or enumeration type the parameter names, when the engine does not
        // know it yet. arguments[0] is the context the type is made for.
        public ModifyingMethodInvoker CreateTypeInvoker
        {
            get
            {
                // Returns false and changes nothing when index is above 0, there is no engine,
                // StructType is empty, or the engine already knows that type. Otherwise it makes
                // an empty container named after StructType and appends it to the type list of the
                // file holding the context, or failing that the file holding the parameter. It
                // returns true only after inserting.
                return GetModifyingMethodInvoker(new DelegateMethodSpecifier<CommonCParameter>(delegate(int index, CommonCParameter parameter, ref object invokeData, object[] arguments)
                {
                    Engine engine = EnumerationInfoHelper.Engine;
                    string typeName = parameter.StructType;
                    if (index > 0 || engine == null || string.IsNullOrEmpty(typeName) || engine.GetTypeDefinition(typeName) != null)
                    {
                        return false;
                    }
                    // A missing argument, or one that is not a PropertyObject, leaves context
                    // null, so only the parameter's own file is tried.
                    PropertyObject context = (arguments.Length > 0) ? arguments[0] as PropertyObject : null;
                    PropertyObjectFile file = PropertyObjectUtilities.GetParentPropertyObjectFileIfAny(context) ?? PropertyObjectUtilities.GetParentPropertyObjectFileIfAny(parameter);
                    if (file == null)
                    {
                        return false;
                    }
                    PropertyObject type = engine.NewPropertyObject(PropertyValueTypes.Container, false, "", 0);
                    type.Name = typeName;
                    // Inserting at NumTypes places the new custom type after every existing one.
                    file.TypeUsageList.InsertType(type, file.TypeUsageList.NumTypes, TypeCategories.TypeCategory_Custom);
                    return true;
                }));
            }
        }

        // Sets arguments[0] to whether the parameter's type exists (update) or must be made (create).
        public NonModifyingMethodInvoker GetDllInfoTypeInvoker
        {
            get
            {
                return GetNonModifyingMethodInvoker(new DelegateQuerySpecifier<CommonCParameter>(delegate(int index, CommonCParameter parameter, object[] arguments)
                {
                    Engine engine = EnumerationInfoHelper.Engine;
                    // Update when the engine knows StructType; create when there is no engine, the
                    // name is empty or the type is unknown.
                    bool exists = engine != null && !string.IsNullOrEmpty(parameter.StructType) && engine.GetTypeDefinition(parameter.StructType) != null;
                    DllInfoTypes infoType = exists ? DllInfoTypes.kDllInfoType_UpdateType : DllInfoTypes.kDllInfoType_CreateType;
                    // The result is both returned and, when arguments has room, written to
                    // arguments[0].
                    if (arguments.Length > 0)
                    {
                        arguments[0] = infoType;
                    }
                    return infoType;
                }));
            }
        }

        // Settles what the prototype left unknown about a pointer: arguments[0] says whether it
        // is an array. The unknown-information flag is cleared.
        public ModifyingMethodInvoker FixupUnknownInfoInvoker
        {
            get
            {
                return GetModifyingMethodInvoker(new DelegateMethodSpecifier<CommonCParameter>(delegate(int index, CommonCParameter parameter, ref object invokeData, object[] arguments)
                {
                    // arguments[0] goes through Convert.ToBoolean; with no arguments the pointer
                    // is not treated as an array.
                    bool shouldBeArray = arguments.Length > 0 && Convert.ToBoolean(arguments[0]);
                    if (shouldBeArray)
                    {
                        // Only the array case touches ArrayDimensions, setting it to 1 and
                        // inserting it if missing; otherwise the existing value is kept.
                        parameter.SetValNumber("ArrayDimensions", (int)PropertyOptions.PropOption_InsertIfMissing, 1);
                    }
                    // Both cases end passing by reference with the information marked valid, so
                    // they differ only in the dimensions.
                    parameter.Pass = CommonCParameterPassOptions.CommonCParameterPass_Reference;
                    parameter.Flags = CommonCParameterUnknownInfoFlags.kCommonCParameterUnknownInfoFlag_Valid;
                    return true;
                }));
            }
        }
        public static readonly IPropertySpecifier PassSpecifier = new CommonCParameterPassPropertySpecifier();
        /// <summary>
        /// Reads Int when the parameter has no Type property.
        /// </summary>
        public static readonly IPropertySpecifier TypeSpecifier = new ParameterLookupPropertySpecifier("Type", typeof(CommonCParameterTypes), CommonCParameterTypes.kCommonCParameterType_Int);
        public static readonly IPropertySpecifier ResultActionSpecifier = new CommonCParameterResultActionPropertySpecifier();
        public static readonly IPropertySpecifier SetErrorCodeSpecifier = new CommonCParameterSetErrorCodePropertySpecifier();
        public static readonly IPropertySpecifier UnknownInfoSpecifier = new CommonCParameterUnknownInfoPropertySpecifier();
        public static readonly IPropertySpecifier StructTypeSpecifier = new ParameterLookupPropertySpecifier("StructType", typeof(string), "");
        public static readonly IPropertySpecifier EnumTypeNameSpecifier = new ParameterLookupPropertySpecifier("EnumTypeName", typeof(string), "");
        public static readonly IPropertySpecifier StringBufferSizeExprSpecifier = new ParameterLookupPropertySpecifier("StringBufferSizeExpr", typeof(string), "");
        public static readonly IPropertySpecifier ArrayDimensionsSpecifier = new ParameterLookupPropertySpecifier("ArrayDimensions", typeof(int), 1);
        public static readonly IPropertySpecifier DescriptionSpecifier = new ParameterLookupPropertySpecifier("Description", typeof(string), "");

        /// <summary>
        /// Each accessor property calls GetPropertyAccessor with the shared static specifier every
        /// time it is read.
        /// </summary>
        public IPropertyValueAccessor NameAccessor { get { return GetPropertyAccessor(NameSpecifier); } }
        public IPropertyValueAccessor ValueExprAccessor { get { return GetPropertyAccessor(ValueExprSpecifier); } }
        public IPropertyValueAccessor PassAccessor { get { return GetPropertyAccessor(PassSpecifier); } }
        public IPropertyValueAccessor TypeAccessor { get { return GetPropertyAccessor(TypeSpecifier); } }
        public IPropertyValueAccessor ResultActionAccessor { get { return GetPropertyAccessor(ResultActionSpecifier); } }
        public IPropertyValueAccessor SetErrorCodeAccessor { get { return GetPropertyAccessor(SetErrorCodeSpecifier); } }
        public IPropertyValueAccessor UnknownInfoAccessor { get { return GetPropertyAccessor(UnknownInfoSpecifier); } }
        public IPropertyValueAccessor StructTypeAccessor { get { return GetPropertyAccessor(StructTypeSpecifier); } }
        public IPropertyValueAccessor EnumTypeNameAccessor { get { return GetPropertyAccessor(EnumTypeNameSpecifier); } }
        public IPropertyValueAccessor ArrayDimensionsAccessor { get { return GetPropertyAccessor(ArrayDimensionsSpecifier); } }

        // The enumerators of the parameter's enumeration type, as property objects.
        public IPropertyValueAccessor EnumValuesAccessor
        {
            get
            {
                // Builds a new specifier on each read; the enumerator list is empty when the type
                // cannot be found.
                return GetPropertyAccessor(new ComputedParameterPropertySpecifier<CommonCParameter>("EnumTypeName",
                    delegate(CommonCParameter parameter) { return ParameterEvaluationTypes.Enumerators(parameter); }));
            }
        }
    }

    public class CVIParameterAccessor : CommonCParameterAccessor
    {
        public CVIParameterAccessor(ParametersCollectionBase collection, int index) : base(collection, index) { }

        /// <summary>
        /// Reads "Category" with the CVI category enum, defaulting to Number.
        /// </summary>
        public static readonly IPropertySpecifier CategorySpecifier = new CVIParameterCategoryPropertySpecifier();
        public IPropertyValueAccessor CategoryAccessor { get { return GetPropertyAccessor(CategorySpecifier); } }
    }

    public class DllParameterAccessor : CommonCParameterAccessor
    {
        public DllParameterAccessor(ParametersCollectionBase collection, int index) : base(collection, index) { }

        /// <summary>
        /// The DLL counterpart, using its own category enum.
        /// </summary>
        public static readonly IPropertySpecifier CategorySpecifier = new DllParameterCategoryPropertySpecifier();
        public IPropertyValueAccessor CategoryAccessor { get { return GetPropertyAccessor(CategorySpecifier); } }
    }

    public class SequenceCallParameterAccessor : ParameterAccessorBase
    {
        public SequenceCallParameterAccessor(ParametersCollectionBase collection, int index) : base(collection, index) { }

        public static readonly IPropertySpecifier NameSpecifier = new SequenceCallParameterNamePropertySpecifier();
        /// <summary>
        /// A string setting of the argument that reads as "" when missing.
        /// </summary>
        public static readonly IPropertySpecifier ValueExprSpecifier = new SequenceCallParameterPropertySpecifier("ValueExpr");
        /// <summary>
        /// Reads false when the argument has no UseDefault property.
        /// </summary>
        public static readonly IPropertySpecifier UseDefaultValueSpecifier = new ParameterLookupPropertySpecifier("UseDefault", typeof(bool), false);
        public static readonly IPropertySpecifier PassByReferenceSpecifier = new SequenceCallParameterPassByReferencePropertySpecifier();
        /// <summary>
        /// Read from the argument reached through Unwrap, not from the formal parameter the
        /// descriptor also holds.
        /// </summary>
        public static readonly IPropertySpecifier TypeDisplayStringSpecifier = new ComputedParameterPropertySpecifier<SequenceCallParameter>("Type",
            delegate(SequenceCallParameter parameter) { return parameter.Type; });
        public static readonly IPropertySpecifier CommentSpecifier = new ParameterLookupPropertySpecifier("Comment", typeof(string), "");
        /// <summary>
        /// The argument's DefaultValue, computed and therefore read-only.
        /// </summary>
        public static readonly IPropertySpecifier DefaultValueSpecifier = new ComputedParameterPropertySpecifier<SequenceCallParameter>("DefaultValue",
            delegate(SequenceCallParameter parameter) { return parameter.DefaultValue; });

        // What a value expression may evaluate to: the type of the parameter it is passed to.
        public static readonly IPropertySpecifier ValidEvaluationTypesSpecifier = new ComputedParameterPropertySpecifier<SequenceCallParameter>("",
            delegate(SequenceCallParameter parameter) { return ParameterEvaluationTypes.ForTypeName(parameter.Type); });
        public IPropertyValueAccessor ValidEvaluationTypesAccessor { get { return GetPropertyAccessor(ValidEvaluationTypesSpecifier); } }

        public IPropertyValueAccessor ValueExprAccessor { get { return GetPropertyAccessor(ValueExprSpecifier); } }
        public IPropertyValueAccessor UseDefaultValueAccessor { get { return GetPropertyAccessor(UseDefaultValueSpecifier); } }
        public IPropertyValueAccessor DefaultValueAccessor { get { return GetPropertyAccessor(DefaultValueSpecifier); } }
    }

    public class ActiveXParameterAccessor : ParameterAccessorBase
    {
        public ActiveXParameterAccessor(ParametersCollectionBase collection, int index) : base(collection, index) { }

        public static readonly IPropertySpecifier NameSpecifier = new ActiveXParameterParameterNamePropertySpecifier();
        public static readonly IPropertySpecifier ValueExprSpecifier = new ActiveXParameterValueExprPropertySpecifier();
        public static readonly IPropertySpecifier UseDefaultSpecifier = new ActiveXParameterUseDefaultPropertySpecifier();
        public static readonly IPropertySpecifier DirectionSpecifier = new ActiveXParameterDirectionPropertySpecifier();
        public static readonly IPropertySpecifier IsOptionalSpecifier = new ParameterLookupPropertySpecifier("IsOptional", typeof(bool), false);
        /// <summary>
        /// A getter delegate reads the ActiveX parameter's DefaultValue.
        /// </summary>
        public static readonly IPropertySpecifier DefaultValueSpecifier = new DelegatePropertySpecifier<ActiveXParameter>("DefaultValue",
            delegate(ActiveXParameter parameter) { return parameter.DefaultValue; }, null);
        public static readonly IPropertySpecifier TypeSpecifier = new ParameterLookupPropertySpecifier("Type", typeof(string), "");
        public static readonly IPropertySpecifier EnumTypeNameSpecifier = new ParameterLookupPropertySpecifier("EnumTypeName", typeof(string), "");

        public IPropertyValueAccessor DirectionAccessor { get { return GetPropertyAccessor(DirectionSpecifier); } }
        public IPropertyValueAccessor IsOptionalAccessor { get { return GetPropertyAccessor(IsOptionalSpecifier); } }
        public IPropertyValueAccessor DefaultValueAccessor { get { return GetPropertyAccessor(DefaultValueSpecifier); } }
        public IPropertyValueAccessor TypeAccessor { get { return GetPropertyAccessor(TypeSpecifier); } }
        public IPropertyValueAccessor EnumTypeNameAccessor { get { return GetPropertyAccessor(EnumTypeNameSpecifier); } }
        public IPropertyValueAccessor UseDefaultAccessor { get { return GetPropertyAccessor(UseDefaultSpecifier); } }

        /// <summary>
        /// Uses the "Type" string, or "" when it is missing, which ForTypeName maps to kScalar; for
        /// example, "String" gives String.
        /// </summary>
        public static readonly IPropertySpecifier ValidEvaluationTypesSpecifier = new ComputedParameterPropertySpecifier<ActiveXParameter>("",
            delegate(ActiveXParameter parameter) { return ParameterEvaluationTypes.ForTypeName(parameter.Exists("Type", 0) ? parameter.GetValString("Type", 0) : ""); });
        public IPropertyValueAccessor ValidEvaluationTypesAccessor { get { return GetPropertyAccessor(ValidEvaluationTypesSpecifier); } }

        // The enumerators of the parameter's enumeration type, as property objects.
        public IPropertyValueAccessor EnumValuesAccessor
        {
            get
            {
                // Matches the common C version, but only ActiveX parameters produce a value;
                // others give null.
                return GetPropertyAccessor(new ComputedParameterPropertySpecifier<ActiveXParameter>("EnumTypeName",
                    delegate(ActiveXParameter parameter) { return ParameterEvaluationTypes.Enumerators(parameter); }));
            }
        }
    }

    // What the expressions of parameters may evaluate to, and the enumerators of their types.
    internal static class ParameterEvaluationTypes
    {
        public static EvaluationTypes ForCommonCType(CommonCParameterTypes type)
        {
            // The three string kinds give String and Struct gives PropertyObject; every other
            // type, including Int, gives Number.
            switch (type)
            {
                case CommonCParameterTypes.kCommonCParameterType_CString:
                case CommonCParameterTypes.kCommonCParameterType_FixedLengthCString:
                case CommonCParameterTypes.kCommonCParameterType_FixedLengthBString:
                    return New(PropertyValueTypeFlags.String);
                case CommonCParameterTypes.kCommonCParameterType_Struct:
                    return New(PropertyValueTypeFlags.PropertyObject);
                default:
                    return New(PropertyValueTypeFlags.Number);
            }
        }

        // From a type name such as "Number", "String", "Boolean", "Object Reference" or a named type.
        public static EvaluationTypes ForTypeName(string typeName)
        {
            // Null becomes "", and whitespace is trimmed before matching.
            string name = (typeName ?? "").Trim();
            // Array when the name ends with "]" or starts with "Array" in any case; for example,
            // "Number[]" gives Number plus kArray.
            bool isArray = name.EndsWith("]", StringComparison.Ordinal) || name.StartsWith("Array", StringComparison.OrdinalIgnoreCase);
            PropertyValueTypeFlags flags;
            if (name.Length == 0)
            {
                // An empty name gives kScalar.
                flags = PropertyValueTypeFlags.kScalar;
            }
            else if (name.StartsWith("Number", StringComparison.OrdinalIgnoreCase))
            {
                // Prefix tests ignore case and run in this order, so a name starting with "Number"
                // never reaches the "Reference" check.
                flags = PropertyValueTypeFlags.Number;
            }
            else if (name.StartsWith("String", StringComparison.OrdinalIgnoreCase))
            {
                flags = PropertyValueTypeFlags.String;
            }
            else if (name.StartsWith("Boolean", StringComparison.OrdinalIgnoreCase))
            {
                flags = PropertyValueTypeFlags.Boolean;
            }
            else if (name.IndexOf("Reference", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Any remaining name containing "Reference", such as "Object Reference", gives
                // ActiveXReference.
                flags = PropertyValueTypeFlags.ActiveXReference;
            }
            else
            {
                // Any other name, such as a named type, gives PropertyObject.
                flags = PropertyValueTypeFlags.PropertyObject;
            }
            // kArray is OR-ed onto the element flags.
            return New(isArray ? flags | PropertyValueTypeFlags.kArray : flags);
        }

        private static EvaluationTypes New(PropertyValueTypeFlags flags)
        {
            // EvaluationTypes takes the flags as an int.
            return new EvaluationTypes((int)flags);
        }

        public static PropertyObject[] Enumerators(PropertyObject parameter)
        {
            // A missing EnumTypeName reads as "".
            string typeName = parameter.Exists("EnumTypeName", 0) ? parameter.GetValString("EnumTypeName", 0) : "";
            Engine engine = EnumerationInfoHelper.Engine;
            // GetTypeDefinition is called only when there is an engine and a non-empty name.
            PropertyObject definition = (engine == null || typeName.Length == 0) ? null : engine.GetTypeDefinition(typeName);
            // Gives an empty array, never null, when there is no definition or it has no
            // enumerators; otherwise it returns the subproperties of Enumerators.
            return (definition == null || definition.Enumerators == null) ? new PropertyObject[0] : definition.Enumerators.GetSubProperties("", 0);
        }
    }
}
