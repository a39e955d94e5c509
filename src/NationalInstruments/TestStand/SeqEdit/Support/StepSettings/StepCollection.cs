// The steps selected in a document as the step settings see them: a list of steps, their common adapter, step type and modules, and the accessors and specifiers the panels bind to.
using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// Presents the selected steps to the settings panels. Steps are read from the selection on
    /// each access, and only the modules collection is kept between reads, until it stops reporting
    /// IsCurrent or ClearCachedData drops it.
    /// </summary>
    public class StepCollection : PropertySource, ISelectedObjects
    {
        private readonly IIndexedSelectedObjects mSelectedObjects;
        private ModuleCollection mModules;

        public StepCollection(IIndexedSelectedObjects selectedObjects, IEditManager editManager)
            : base(delegate { return editManager; })
        {
            mSelectedObjects = selectedObjects;
        }

        protected override IList GetObjects()
        {
            // The base reads the objects through this and gets a fresh list of the current steps
            // each time.
            return Steps;
        }

        public override ISelectedObjects SelectedObjects
        {
            get { return mSelectedObjects; }
        }

        public int Count
        {
            // No selection counts as zero steps, so the loops below run zero times and Adapter and
            // StepType return null.
            get { return (mSelectedObjects == null) ? 0 : mSelectedObjects.Count; }
        }

        public Step this[int index]
        {
            // Every selected object must be a Step; anything else makes the cast throw.
            get { return (Step)mSelectedObjects[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a snapshot list, so changes to the selection during the loop do not
            // affect it.
            return Steps.GetEnumerator();
        }

        public ISelectedObjects GetCopy()
        {
            // Without a selection, an empty list selection is returned rather than null.
            return (mSelectedObjects == null) ? new ObjectListSelection(new object[0]) : mSelectedObjects.GetCopy();
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Copies from the snapshot list, so the array receives the steps in selection order.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)Steps).CopyTo(array, index);
        }

        internal List<Step> Steps
        {
            get
            {
                // Built anew on each read, in selection order. Callers may change the list without
                // changing the selection.
                List<Step> steps = new List<Step>(Count);
                for (int i = 0; i < Count; i++)
                {
                    steps.Add(this[i]);
                }
                return steps;
            }
        }

        // Drops what was read from the selection, so the next read sees the current steps.
        public void ClearCachedData()
        {
            // Only a SelectedStepsWrapper is told to clear its cache. Clearing mModules makes the
            // next Modules read build a new collection.
            SelectedStepsWrapper wrapper = mSelectedObjects as SelectedStepsWrapper;
            if (wrapper != null)
            {
                wrapper.ClearCachedData();
            }
            mModules = null;
        }

        // The adapter of the steps when they share one, otherwise null.
        public Adapter Adapter
        {
            get
            {
                Adapter adapter = null;
                for (int i = 0; i < Count; i++)
                {
                    // The first step sets the candidate, and each later step must have an adapter
                    // with the same KeyName, compared case-sensitively. For key names "X", "X",
                    // "Y", the third step makes this return null. A null adapter on the first step
                    // also ends in null as soon as a second step is seen, while a single step
                    // returns its own adapter, even if that is null.
                    Adapter stepAdapter = this[i].Adapter;
                    if (i == 0)
                    {
                        adapter = stepAdapter;
                    }
                    else if (stepAdapter == null || adapter == null || stepAdapter.KeyName != adapter.KeyName)
                    {
                        return null;
                    }
                }
                return adapter;
            }
        }

        // The step type of the steps when they share one, otherwise null.
        public StepType StepType
        {
            get
            {
                StepType stepType = null;
                for (int i = 0; i < Count; i++)
                {
                    // Each step is compared with the first one by StepTypeName, ignoring case, and
                    // the first step's StepType object is returned. The names "A" and "a" keep it;
                    // "A" and "B" give null.
                    Step step = this[i];
                    if (i == 0)
                    {
                        stepType = step.StepType;
                    }
                    else if (!string.Equals(step.StepTypeName, this[0].StepTypeName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
                return stepType;
            }
        }

        // The modules of the steps, as the collection of the kind they all share.
        public ModuleCollection Modules
        {
            get
            {
                // The cached collection is reused while it reports IsCurrent; otherwise it is
                // rebuilt from the current steps.
                if (mModules == null || !mModules.IsCurrent)
                {
                    mModules = ModuleCollection.Create(this);
                }
                return mModules;
            }
        }

        // The value of the property at the lookup string of each step.
        public IPropertyValueAccessor GetPropertyAccessor(string propertyLookupString)
        {
            // Shorthand for the Value part of the property.
            return GetPropertyAccessor(PropertyObjectCollectionBase.GetPropertySpecifier(propertyLookupString, PropertyObjectElements.Value));
        }

        // A part (value, name, comment, simple type ...) of the property at the lookup string.
        public IPropertyValueAccessor GetPropertyAccessor(string propertyLookupString, PropertyObjectElements element)
        {
            // The specifier for the lookup string and part comes from PropertyObjectCollectionBase
            // and is then passed to the specifier overload.
            return GetPropertyAccessor(PropertyObjectCollectionBase.GetPropertySpecifier(propertyLookupString, element));
        }

        // The array at the lookup string of each step, element by element.
        public PropertyObjectArrayAccessor GetPropertyObjectArrayAccessor(string propertyLookupString, IPropertySpecifier elementSpecifier)
        {
            // A new accessor is created on every call, bound to the lookup string and this
            // collection.
            return new PropertyObjectArrayAccessor(propertyLookupString, this);
        }

        /// <summary>
        /// Matches the lookup "Name". The setter casts, so any value other than a string or null
        /// throws InvalidCastException.
        /// </summary>
        public static readonly IPropertySpecifier NameSpecifier = new DelegatePropertySpecifier<Step>("Name",
            delegate(Step step) { return step.Name; },
            delegate(Step step, object value) { step.Name = (string)value; });
        public IPropertyValueAccessor NameAccessor { get { return GetPropertyAccessor(NameSpecifier); } }

        /// <summary>
        /// Unlike NameSpecifier, the setter also calls IncChangeCount on the step after writing the
        /// comment.
        /// </summary>
        public static readonly IPropertySpecifier CommentSpecifier = new DelegatePropertySpecifier<Step>("Comment",
            delegate(Step step) { return step.Comment; },
            delegate(Step step, object value) { step.Comment = (string)value; step.IncChangeCount(); });

        // The adapter of the step; setting it gives the step a module of the new adapter.
        public static readonly IPropertySpecifier AdapterSpecifier = new DelegatePropertySpecifier<Step>("TS.AdapterKeyName",
            delegate(Step step) { return step.Adapter; },
            delegate(Step step, object value)
            {
                // Accepts either an Adapter or a key name. Any other value is turned into text
                // with Convert.ToString and used as the key name. The editable predicate given
                // below always answers true, so only the setter and the read-only flags decide
                // editability.
                Adapter adapter = value as Adapter;
                step.AdapterKeyName = (adapter != null) ? adapter.KeyName : Convert.ToString(value);
            },
            null,
            delegate(Step step) { return true; });

        /// <summary>
        /// It has an empty lookup string and no setter, so it is read-only and MatchesLookupString
        /// never matches it.
        /// </summary>
        public static readonly IPropertySpecifier SequenceSpecifier = new DelegatePropertySpecifier<Step>("",
            delegate(Step step) { return step.Sequence; }, null);
        public IPropertyValueAccessor SequenceAccessor { get { return GetPropertyAccessor(SequenceSpecifier); } }

        /// <summary>
        /// Reads StepTypeName but writes the raw "TS.StepType" property as a string, inserting it
        /// when missing. A non-string value throws at the cast.
        /// </summary>
        public static readonly IPropertySpecifier StepTypeSpecifier = new DelegatePropertySpecifier<Step>("TS.StepType",
            delegate(Step step) { return step.StepTypeName; },
            delegate(Step step, object value) { step.SetValString("TS.StepType", (int)PropertyOptions.PropOption_InsertIfMissing, (string)value); });
        public IPropertyValueAccessor StepTypeAccessor { get { return GetPropertyAccessor(StepTypeSpecifier); } }

        public static readonly IPropertySpecifier NotEditableFlagSpecifier = new DelegatePropertySpecifier<Step>("",
            delegate(Step step) { return step.EditAsReadOnly || (step.GetFlags("", 0) & (int)PropertyObjectFlags.PropFlags_ReadOnly) != 0; }, null);
        public IPropertyValueAccessor NotEditableFlagAccessor { get { return GetPropertyAccessor(NotEditableFlagSpecifier); } }

        // A step can name a code module unless its adapter is the none adapter.
        public static readonly IPropertySpecifier CanSpecifyModuleSpecifier = new DelegatePropertySpecifier<Step>("",
            delegate(Step step) { return step.Adapter != null && step.Module.GetType() != typeof(Module); }, null);
        /// <summary>
        /// The specifier requires an adapter and a module whose runtime type is a subclass of
        /// Module rather than Module itself. A step without an adapter gives false before its
        /// module is read.
        /// </summary>
        public IPropertyValueAccessor CanSpecifyModuleAccessor { get { return GetPropertyAccessor(CanSpecifyModuleSpecifier); } }

        /// <summary>
        /// Passes the step's own CanEditCode through. Without a setter it is read-only.
        /// </summary>
        public static readonly IPropertySpecifier CanEditCodeSpecifier = new DelegatePropertySpecifier<Step>("",
            delegate(Step step) { return step.CanEditCode; }, null);
        public IPropertyValueAccessor CanEditCodeAccessor { get { return GetPropertyAccessor(CanEditCodeSpecifier); } }

        // Code can be created for a C module that names a source file or module path.
        public static readonly IPropertySpecifier CanCreateCodeSpecifier = new DelegatePropertySpecifier<Step>("",
            delegate(Step step)
            {
                // The as-cast gives null for every other module kind, which answers false. For a
                // CommonCModule, a non-empty SourceFilePath or ModulePath alone is enough.
                CommonCModule module = step.Module as CommonCModule;
                return module != null && (module.SourceFilePath.Length > 0 || module.ModulePath.Length > 0);
            }, null);
        public IPropertyValueAccessor CanCreateCodeAccessor { get { return GetPropertyAccessor(CanCreateCodeSpecifier); } }

        // True when every step may change to the step type given as the first argument.
        public NonModifyingMethodInvoker CanChangeStepTypeInvoker
        {
            get
            {
                // Evaluated for each step together with its index.
                return GetNonModifyingMethodInvoker(new DelegateQuerySpecifier<Step>(delegate(int index, Step step, object[] arguments)
                {
                    // With no arguments, or with a first argument that is not a StepType, the
                    // answer is false.
                    StepType newType = (arguments.Length > 0) ? arguments[0] as StepType : null;
                    if (newType == null)
                    {
                        return false;
                    }
                    // A type with no designated adapter suits any step. Otherwise the designated
                    // adapter must equal the step's AdapterKeyName, ignoring case, so "X" allows a
                    // step keyed "x" but not one keyed "Y".
                    string designated = newType.DesignatedAdapter;
                    bool allowed = string.IsNullOrEmpty(designated) || string.Equals(designated, step.AdapterKeyName, StringComparison.OrdinalIgnoreCase);
                    return allowed;
                }));
            }
        }

        /// <summary>
        /// Each specifier from here on reads its TS lookup string on the step, falls back to the
        /// step type's value and then to the fixed default given here, and converts to the type
        /// given. Enum-typed ones are written as doubles and turned back into the enum on reading.
        /// </summary>
        public static readonly IPropertySpecifier IconNamePropSpecifier = new StepLookupPropertySpecifier("TS.IconName", typeof(string), "");
        public IPropertyValueAccessor IconNamePropAccessor { get { return GetPropertyAccessor(IconNamePropSpecifier); } }
        public static readonly IPropertySpecifier PreconditionSpecifier = new StepLookupPropertySpecifier("TS.Precondition", typeof(string), "");
        public IPropertyValueAccessor PreconditionAccessor { get { return GetPropertyAccessor(PreconditionSpecifier); } }
        /// <summary>
        /// A stored 1.0 reads back through Enum.ToObject as the ModuleLoadOptions value 1. The
        /// default applies only when neither the step nor its type has the property.
        /// </summary>
        public static readonly IPropertySpecifier ModuleLoadOptionSpecifier = new StepLookupPropertySpecifier("TS.ModuleLoadOption", typeof(ModuleLoadOptions), ModuleLoadOptions.mlFileLoadOption);
        public IPropertyValueAccessor ModuleLoadOptionAccessor { get { return GetPropertyAccessor(ModuleLoadOptionSpecifier); } }
        public static readonly IPropertySpecifier ModuleUnloadOptionSpecifier = new StepLookupPropertySpecifier("TS.ModuleUnloadOption", typeof(ModuleUnloadOptions), ModuleUnloadOptions.muFileUnloadOption);
        public IPropertyValueAccessor ModuleUnloadOptionAccessor { get { return GetPropertyAccessor(ModuleUnloadOptionSpecifier); } }
        /// <summary>
        /// Typed int, so a stored double goes through ChangeType, which rounds to the nearest
        /// integer: 2.6 gives 3.
        /// </summary>
        public static readonly IPropertySpecifier WindowActivationSpecifier = new StepLookupPropertySpecifier("TS.WindowActivation", typeof(int), 0);
        public IPropertyValueAccessor WindowActivationAccessor { get { return GetPropertyAccessor(WindowActivationSpecifier); } }
        /// <summary>
        /// String-typed, so a non-string stored value is turned into text by ChangeType. "Normal"
        /// is returned only when neither the step nor its type has TS.RunMode.
        /// </summary>
        public static readonly IPropertySpecifier RunModeSpecifier = new StepLookupPropertySpecifier("TS.RunMode", typeof(string), "Normal");
        public IPropertyValueAccessor RunModeAccessor { get { return GetPropertyAccessor(RunModeSpecifier); } }
        public static readonly IPropertySpecifier EvalPrecondForInteractiveExecutionSpecifier = new StepLookupPropertySpecifier("TS.EvalPrecondForInteractiveExecution", typeof(int), 0);
        public IPropertyValueAccessor EvalPrecondForInteractiveExecutionAccessor { get { return GetPropertyAccessor(EvalPrecondForInteractiveExecutionSpecifier); } }
        public static readonly IPropertySpecifier ResultRecordingOptionSpecifier = new StepLookupPropertySpecifier("TS.ResultRecordingOption", typeof(int), 0);
        public IPropertyValueAccessor ResultRecordingOptionAccessor { get { return GetPropertyAccessor(ResultRecordingOptionSpecifier); } }
        /// <summary>
        /// Bool-typed: a stored number converts through ChangeType, nonzero to true and zero to
        /// false. The default true applies only when the property is absent everywhere.
        /// </summary>
        public static readonly IPropertySpecifier StepFailCausesSequenceFailSpecifier = new StepLookupPropertySpecifier("TS.StepFailCausesSequenceFail", typeof(bool), true);
        public IPropertyValueAccessor StepFailCausesSequenceFailAccessor { get { return GetPropertyAccessor(StepFailCausesSequenceFailSpecifier); } }
        public static readonly IPropertySpecifier IgnoreRTESpecifier = new StepLookupPropertySpecifier("TS.IgnoreRTE", typeof(bool), false);
        public IPropertyValueAccessor IgnoreRTEAccessor { get { return GetPropertyAccessor(IgnoreRTESpecifier); } }
        /// <summary>
        /// The loop type and the four loop expressions below all read as text. When neither the
        /// step nor its type has one, the expressions read as empty.
        /// </summary>
        public static readonly IPropertySpecifier LoopTypeSpecifier = new StepLookupPropertySpecifier("TS.LoopType", typeof(string), "NoLooping");
        public IPropertyValueAccessor LoopTypeAccessor { get { return GetPropertyAccessor(LoopTypeSpecifier); } }
        public static readonly IPropertySpecifier RecordLoopIterationResultsSpecifier = new StepLookupPropertySpecifier("TS.RecordLoopIterationResults", typeof(bool), true);
        public IPropertyValueAccessor RecordLoopIterationResultsAccessor { get { return GetPropertyAccessor(RecordLoopIterationResultsSpecifier); } }
        public static readonly IPropertySpecifier LoopInitExpressionSpecifier = new StepLookupPropertySpecifier("TS.LoopInitExpression", typeof(string), "");
        public IPropertyValueAccessor LoopInitExpressionAccessor { get { return GetPropertyAccessor(LoopInitExpressionSpecifier); } }
        public static readonly IPropertySpecifier LoopIncExpressionSpecifier = new StepLookupPropertySpecifier("TS.LoopIncExpression", typeof(string), "");
        public IPropertyValueAccessor LoopIncExpressionAccessor { get { return GetPropertyAccessor(LoopIncExpressionSpecifier); } }
        public static readonly IPropertySpecifier LoopWhileExpressionSpecifier = new StepLookupPropertySpecifier("TS.LoopWhileExpression", typeof(string), "");
        public IPropertyValueAccessor LoopWhileExpressionAccessor { get { return GetPropertyAccessor(LoopWhileExpressionSpecifier); } }
        public static readonly IPropertySpecifier LoopStatusExpressionSpecifier = new StepLookupPropertySpecifier("TS.LoopStatusExpression", typeof(string), "");
        public IPropertyValueAccessor LoopStatusExpressionAccessor { get { return GetPropertyAccessor(LoopStatusExpressionSpecifier); } }
        public static readonly IPropertySpecifier SwitchExecEnabledSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecEnabled", typeof(bool), false);
        public IPropertyValueAccessor SwitchExecEnabledAccessor { get { return GetPropertyAccessor(SwitchExecEnabledSpecifier); } }
        public static readonly IPropertySpecifier SwitchExecVirtualDeviceSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecVirtualDevice", typeof(string), "");
        public IPropertyValueAccessor SwitchExecVirtualDeviceAccessor { get { return GetPropertyAccessor(SwitchExecVirtualDeviceSpecifier); } }
        /// <summary>
        /// Enum-typed, like the load and unload options: written as a double and read back through
        /// Enum.ToObject.
        /// </summary>
        public static readonly IPropertySpecifier SwitchExecOperationSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecOperation", typeof(SwitchExecOperations), SwitchExecOperations.SwitchExecOperation_ConnectThenDisconnect);
        public IPropertyValueAccessor SwitchExecOperationAccessor { get { return GetPropertyAccessor(SwitchExecOperationSpecifier); } }
        public static readonly IPropertySpecifier SwitchExecRoutesToConnectSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecRoutesToConnect", typeof(string), "");
        public IPropertyValueAccessor SwitchExecRoutesToConnectAccessor { get { return GetPropertyAccessor(SwitchExecRoutesToConnectSpecifier); } }
        public static readonly IPropertySpecifier SwitchExecRoutesToDisconnectSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecRoutesToDisconnect", typeof(string), "");
        public IPropertyValueAccessor SwitchExecRoutesToDisconnectAccessor { get { return GetPropertyAccessor(SwitchExecRoutesToDisconnectSpecifier); } }
        /// <summary>
        /// Also enum-typed. Its default is returned as an enum value, while a value read from the
        /// step or its type is converted to one.
        /// </summary>
        public static readonly IPropertySpecifier SwitchExecMulticonnectModeSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecMulticonnectMode", typeof(SwitchExecMulticonnectModes), SwitchExecMulticonnectModes.SwitchExecMulticonnectMode_Search);
        public IPropertyValueAccessor SwitchExecMulticonnectModeAccessor { get { return GetPropertyAccessor(SwitchExecMulticonnectModeSpecifier); } }
        /// <summary>
        /// A lookup of "TS.SwitchExecOperationOrder" does not match SwitchExecOperationSpecifier,
        /// even though it begins with that name, because the next character is neither '.' nor '['.
        /// </summary>
        public static readonly IPropertySpecifier SwitchExecOperationOrderSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecOperationOrder", typeof(int), 0);
        public IPropertyValueAccessor SwitchExecOperationOrderAccessor { get { return GetPropertyAccessor(SwitchExecOperationOrderSpecifier); } }
        /// <summary>
        /// Enum-typed, with the default lifetime used only when neither the step nor its type has
        /// the property.
        /// </summary>
        public static readonly IPropertySpecifier SwitchExecConnectionLifetimeSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecConnectionLifetime", typeof(SwitchExecLifetimes), SwitchExecLifetimes.SwitchExecLifetime_OwningStep);
        public IPropertyValueAccessor SwitchExecConnectionLifetimeAccessor { get { return GetPropertyAccessor(SwitchExecConnectionLifetimeSpecifier); } }
        public static readonly IPropertySpecifier SwitchExecWaitForDebounceSpecifier = new StepLookupPropertySpecifier("TS.SwitchExecWaitForDebounce", typeof(bool), true);
        public IPropertyValueAccessor SwitchExecWaitForDebounceAccessor { get { return GetPropertyAccessor(SwitchExecWaitForDebounceSpecifier); } }
        /// <summary>
        /// The flag and the name expression below are separate specifiers, so setting one never
        /// writes the other.
        /// </summary>
        public static readonly IPropertySpecifier UseMutexSpecifier = new StepLookupPropertySpecifier("TS.UseMutex", typeof(bool), false);
        public IPropertyValueAccessor UseMutexAccessor { get { return GetPropertyAccessor(UseMutexSpecifier); } }
        public static readonly IPropertySpecifier MutexNameOrRefExprSpecifier = new StepLookupPropertySpecifier("TS.MutexNameOrRefExpr", typeof(string), "");
        public IPropertyValueAccessor MutexNameOrRefExprAccessor { get { return GetPropertyAccessor(MutexNameOrRefExprSpecifier); } }
        public static readonly IPropertySpecifier BatchSyncOptionSpecifier = new StepLookupPropertySpecifier("TS.BatchSyncOption", typeof(int), 0);
        public IPropertyValueAccessor BatchSyncOptionAccessor { get { return GetPropertyAccessor(BatchSyncOptionSpecifier); } }
        /// <summary>
        /// The four action specifiers default to "Next", and the four target expressions below
        /// default to empty. Each falls back to the step type's value first.
        /// </summary>
        public static readonly IPropertySpecifier PassActionSpecifier = new StepLookupPropertySpecifier("TS.PassAction", typeof(string), "Next");
        public IPropertyValueAccessor PassActionAccessor { get { return GetPropertyAccessor(PassActionSpecifier); } }
        public static readonly IPropertySpecifier FailActionSpecifier = new StepLookupPropertySpecifier("TS.FailAction", typeof(string), "Next");
        public IPropertyValueAccessor FailActionAccessor { get { return GetPropertyAccessor(FailActionSpecifier); } }
        public static readonly IPropertySpecifier CustomTrueActionSpecifier = new StepLookupPropertySpecifier("TS.CustomTrueAction", typeof(string), "Next");
        public IPropertyValueAccessor CustomTrueActionAccessor { get { return GetPropertyAccessor(CustomTrueActionSpecifier); } }
        public static readonly IPropertySpecifier CustomFalseActionSpecifier = new StepLookupPropertySpecifier("TS.CustomFalseAction", typeof(string), "Next");
        public IPropertyValueAccessor CustomFalseActionAccessor { get { return GetPropertyAccessor(CustomFalseActionSpecifier); } }
        public static readonly IPropertySpecifier PassActionTargetByExprSpecifier = new StepLookupPropertySpecifier("TS.PassActionTargetByExpr", typeof(string), "");
        public IPropertyValueAccessor PassActionTargetByExprAccessor { get { return GetPropertyAccessor(PassActionTargetByExprSpecifier); } }
        public static readonly IPropertySpecifier FailActionTargetByExprSpecifier = new StepLookupPropertySpecifier("TS.FailActionTargetByExpr", typeof(string), "");
        public IPropertyValueAccessor FailActionTargetByExprAccessor { get { return GetPropertyAccessor(FailActionTargetByExprSpecifier); } }
        public static readonly IPropertySpecifier CustomTrueActionTargetByExprSpecifier = new StepLookupPropertySpecifier("TS.CustomTrueActionTargetByExpr", typeof(string), "");
        public IPropertyValueAccessor CustomTrueActionTargetByExprAccessor { get { return GetPropertyAccessor(CustomTrueActionTargetByExprSpecifier); } }
        public static readonly IPropertySpecifier CustomFalseActionTargetByExprSpecifier = new StepLookupPropertySpecifier("TS.CustomFalseActionTargetByExpr", typeof(string), "");
        public IPropertyValueAccessor CustomFalseActionTargetByExprAccessor { get { return GetPropertyAccessor(CustomFalseActionTargetByExprSpecifier); } }
        /// <summary>
        /// Read and written as a single string; the empty default applies when neither the step nor
        /// its type has it.
        /// </summary>
        public static readonly IPropertySpecifier CustomActionExpressionSpecifier = new StepLookupPropertySpecifier("TS.CustomActionExpression", typeof(string), "");
        public IPropertyValueAccessor CustomActionExpressionAccessor { get { return GetPropertyAccessor(CustomActionExpressionSpecifier); } }
        /// <summary>
        /// The pre, post and status expressions are stored as strings. A missing one reads as the
        /// step type's text or as empty.
        /// </summary>
        public static readonly IPropertySpecifier PreExpressionSpecifier = new StepLookupPropertySpecifier("TS.PreExpression", typeof(string), "");
        public IPropertyValueAccessor PreExpressionAccessor { get { return GetPropertyAccessor(PreExpressionSpecifier); } }
        public static readonly IPropertySpecifier PostExpressionSpecifier = new StepLookupPropertySpecifier("TS.PostExpression", typeof(string), "");
        public IPropertyValueAccessor PostExpressionAccessor { get { return GetPropertyAccessor(PostExpressionSpecifier); } }
        public static readonly IPropertySpecifier StatusExpressionSpecifier = new StepLookupPropertySpecifier("TS.StatusExpression", typeof(string), "");
        public IPropertyValueAccessor StatusExpressionAccessor { get { return GetPropertyAccessor(StatusExpressionSpecifier); } }
        /// <summary>
        /// Like every lookup specifier here, it is built through the base constructor that ignores
        /// case, so a lookup of "ts.description" matches it too.
        /// </summary>
        public static readonly IPropertySpecifier DescriptionSpecifier = new StepLookupPropertySpecifier("TS.Description", typeof(string), "");
        public IPropertyValueAccessor DescriptionAccessor { get { return GetPropertyAccessor(DescriptionSpecifier); } }
    }
}
