// The step settings' property specifiers: how one property of a selected object is read, written, defaulted and restored for undo.
using System;
using System.Collections;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// The enum gives some values two names: None and Ignore are both 2, and ReturnToCaller and
    /// Catch are both 1. Each pair compares equal, and turning such a value back into a name may
    /// give either member of its pair.
    /// </summary>
    public enum COMExceptionHandlingOption
    {
        None = 2,
        Display = 0,
        ReturnToCaller = 1,
        Catch = 1,
        Ignore = 2,
        RollbackMethodOnError = 3
    }

    public interface IPropertySpecifier
    {
        object GetValue(object selectedObject);
        object GetDefaultValue(object selectedObject);
        void SetValue(object selectedObject, object newValue);
        bool IsEditable(object selectedObject);
        /// <summary>
        /// Whatever this returns is later passed unchanged to RestoreStateForUndo on the same
        /// object. The specifiers here return the current value, so restoring is simply setting
        /// that value again.
        /// </summary>
        object GetStateForUndo(object selectedObject);
        void RestoreStateForUndo(object selectedObject, object stateObject);
        IList PropertyObjectPartDescriptors { get; }
    }

    // A part (value, name, comment ...) of the property at a lookup string.
    public class PropertyObjectPartDescriptor
    {
        private readonly string mPropertyLookupString;
        private readonly PropertyObjectElements mElement;

        public PropertyObjectPartDescriptor(string propertyLookupString, PropertyObjectElements element)
        {
            // A null lookup string is stored as empty, so PropertyLookupString never returns null.
            mPropertyLookupString = propertyLookupString ?? "";
            mElement = element;
        }

        public string PropertyLookupString
        {
            get { return mPropertyLookupString; }
        }

        public PropertyObjectElements PropertyObjectPart
        {
            get { return mElement; }
        }
    }

    public abstract class PropertySpecifierBase
    {
        /// <summary>
        /// May be null or empty. A null one is left out of the descriptors, and an empty or null
        /// one never matches a lookup string and is not checked for a read-only flag.
        /// </summary>
        private readonly string mPrimaryLookupString;
        private readonly string[] mExtraLookupStrings;
        /// <summary>
        /// The shorter constructor passes true, so matching ignores case unless the other
        /// constructor is used.
        /// </summary>
        private readonly bool mIgnoreCase;

        protected PropertySpecifierBase(string primaryLookupString, params string[] extraPropertyLookupStrings)
            : this(primaryLookupString, true, extraPropertyLookupStrings)
        {
        }

        protected PropertySpecifierBase(string primaryLookupString, bool ignoreCase, params string[] extraPropertyLookupStrings)
        {
            mPrimaryLookupString = primaryLookupString;
            // A null params array becomes an empty one, so the loops over the extra lookup strings
            // need no null check.
            mExtraLookupStrings = extraPropertyLookupStrings ?? new string[0];
            mIgnoreCase = ignoreCase;
        }

        public string PrimaryLookupString
        {
            get { return mPrimaryLookupString; }
        }

        public string[] ExtraPropertyLookupStrings
        {
            get { return mExtraLookupStrings; }
        }

        // The value parts of the properties this specifier reads and writes.
        public IList PropertyObjectPartDescriptors
        {
            get
            {
                // A new list is built on every read, so callers may change it without affecting
                // the specifier. The primary lookup string comes first, then the extras in the
                // order given, all as Value parts.
                ArrayList descriptors = new ArrayList();
                if (mPrimaryLookupString != null)
                {
                    descriptors.Add(new PropertyObjectPartDescriptor(mPrimaryLookupString, PropertyObjectElements.Value));
                }
                foreach (string extra in mExtraLookupStrings)
                {
                    descriptors.Add(new PropertyObjectPartDescriptor(extra, PropertyObjectElements.Value));
                }
                return descriptors;
            }
        }

        // Whether the property has a default to compare values with.
        public virtual bool HasDefaultValue
        {
            // Virtual, so a derived specifier can answer false; this base always answers true.
            get { return true; }
        }

        // True when the lookup string names this property or one inside it.
        public bool MatchesLookupString(string lookupString)
        {
            // An empty or null lookup string never matches anything, even a specifier whose own
            // lookup string is empty.
            if (string.IsNullOrEmpty(lookupString))
            {
                return false;
            }
            if (Matches(mPrimaryLookupString, lookupString))
            {
                return true;
            }
            foreach (string extra in mExtraLookupStrings)
            {
                if (Matches(extra, lookupString))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A match is the exact name, or the name followed by a child separator. With own
        /// "TS.Module", the lookups "TS.Module", "TS.Module.Path" and "TS.Module[0]" match, but
        /// "TS.ModuleLoadOption" does not, because the character after the prefix must be '.' or
        /// '['.
        /// </summary>
        private bool Matches(string own, string lookupString)
        {
            if (string.IsNullOrEmpty(own))
            {
                return false;
            }
            StringComparison comparison = mIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return string.Equals(own, lookupString, comparison)
                || lookupString.StartsWith(own + ".", comparison)
                || lookupString.StartsWith(own + "[", comparison);
        }

        protected Step GetStep(object stepObject)
        {
            return stepObject as Step;
        }

        protected StepType GetStepType(object stepObject)
        {
            Step step = stepObject as Step;
            return (step == null) ? null : step.StepType;
        }

        protected static PropertyObject AsPropertyObject(object selectedObject)
        {
            return selectedObject as PropertyObject;
        }

        // A property can be edited unless the object or the property is flagged not editable.
        protected bool IsPropertyEditable(object selectedObject)
        {
            // Anything that is not a PropertyObject, including null, is reported as not editable.
            PropertyObject propertyObject = AsPropertyObject(selectedObject);
            if (propertyObject == null)
            {
                return false;
            }
            int notEditable = (int)PropertyObjectFlags.PropFlags_ReadOnly;
            // The object's own flags are checked first, so a read-only object blocks every
            // property in it, whatever the property's own flags say.
            if ((propertyObject.GetFlags("", 0) & notEditable) != 0)
            {
                return false;
            }
            // A property that does not exist yet counts as editable;
            // StepLookupPropertySpecifier.SetValue creates it on write with InsertIfMissing.
            if (!string.IsNullOrEmpty(mPrimaryLookupString) && propertyObject.Exists(mPrimaryLookupString, 0))
            {
                return (propertyObject.GetFlags(mPrimaryLookupString, 0) & notEditable) == 0;
            }
            return true;
        }

        public static PropertyObject ClonePropertyObject(PropertyObject propertyObject)
        {
            // Clones from the root lookup string, so the whole object with its subproperties is
            // cloned. A null input gives null.
            return (propertyObject == null) ? null : propertyObject.Clone("", 0);
        }

        public static void ReplacePropertyObject(PropertyObject target, PropertyObject state)
        {
            if (target != null && state != null)
            {
                // The target gets a clone rather than the saved state object itself, so the same
                // state can be restored again later. Nothing happens when either side is null.
                target.SetPropertyObject("", 0, state.Clone("", 0));
            }
        }
    }

    // Base of the specifiers of step properties: the lookup strings and the step helpers.
    public abstract class StepPropertySpecifier : PropertySpecifierBase
    {
        protected StepPropertySpecifier(string primaryLookupString, params string[] extraPropertyLookupStrings)
            : base(primaryLookupString, extraPropertyLookupStrings)
        {
        }
    }

    // A step property read and written by its lookup string, converted to one value type; its
    // default is the value the step's type gives it, or a fixed one.
    public class StepLookupPropertySpecifier : StepPropertySpecifier, IPropertySpecifier
    {
        private readonly Type mValueType;
        /// <summary>
        /// Used only when neither the step nor its step type has the property. It is returned as
        /// given, without Convert.
        /// </summary>
        private readonly object mDefaultValue;

        public StepLookupPropertySpecifier(string lookupString, Type valueType, object defaultValue)
            : base(lookupString)
        {
            mValueType = valueType;
            mDefaultValue = defaultValue;
        }

        internal static object Convert(object value, Type valueType)
        {
            // The value comes back unchanged when it is null, already of the target type, or no
            // type is given.
            if (value == null || valueType == null || valueType.IsInstanceOfType(value))
            {
                return value;
            }
            if (valueType.IsEnum)
            {
                // Enum targets go through Int32: a stored 1.0 becomes the enum value 1, and 2.5
                // rounds to 2. Other targets use ChangeType with the invariant culture, so 3.0 to
                // int gives 3 and 0.0 to bool gives false. Incompatible values throw from
                // System.Convert.
                return Enum.ToObject(valueType, System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(value, valueType, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static object ToStored(object value)
        {
            // Enum values are written as doubles, and Convert turns the number back into the enum
            // on the next read.
            return (value is Enum) ? (object)System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture) : value;
        }

        public virtual object GetValue(object stepObject)
        {
            PropertyObject step = AsPropertyObject(stepObject);
            // A missing property, or an object that is not a PropertyObject, reads as
            // GetDefaultValue instead of failing.
            if (step != null && step.Exists(PrimaryLookupString, 0))
            {
                return Convert(step.GetValVariant(PrimaryLookupString, 0), mValueType);
            }
            return GetDefaultValue(stepObject);
        }

        public virtual object GetDefaultValue(object stepObject)
        {
            Step step = GetStep(stepObject);
            StepType stepType = (step == null) ? null : step.StepType;
            PropertyObject typeObject = (stepType == null) ? null : stepType.AsPropertyObject();
            // The step type's own copy of the property wins over the fixed default. A non-step, a
            // step without a type, or a type without the property falls through to the fixed
            // default.
            if (typeObject != null && typeObject.Exists(PrimaryLookupString, 0))
            {
                return Convert(typeObject.GetValVariant(PrimaryLookupString, 0), mValueType);
            }
            return mDefaultValue;
        }

        public virtual void SetValue(object stepObject, object newValue)
        {
            // The object must be a PropertyObject. The value is converted to the value type and
            // then to its stored form, and InsertIfMissing creates the property when the step
            // lacks it.
            AsPropertyObject(stepObject).SetValVariant(PrimaryLookupString, (int)PropertyOptions.PropOption_InsertIfMissing, ToStored(Convert(newValue, mValueType)));
        }

        public virtual bool IsEditable(object stepObject)
        {
            return IsPropertyEditable(stepObject);
        }

        public virtual object GetStateForUndo(object stepObject)
        {
            // For a step without the property, the saved state is the default. Restoring it then
            // writes that default into the step as a new property.
            return GetValue(stepObject);
        }

        public virtual void RestoreStateForUndo(object stepObject, object stateObject)
        {
            SetValue(stepObject, stateObject);
        }
    }

    // A specifier built from delegates over objects of one kind (modules, parameters, steps).
    public class DelegatePropertySpecifier<T> : PropertySpecifierBase, IPropertySpecifier where T : class
    {
        private readonly Func<T, object> mGetter;
        /// <summary>
        /// May be null, which makes the specifier read-only: IsEditable answers false and SetValue
        /// throws.
        /// </summary>
        private readonly Action<T, object> mSetter;
        private readonly Func<T, object> mDefaultGetter;
        /// <summary>
        /// Optional extra check. When it is null, only the setter and the read-only flags decide.
        /// </summary>
        private readonly Func<T, bool> mEditable;

        public DelegatePropertySpecifier(string lookupString, Func<T, object> getter, Action<T, object> setter)
            : this(lookupString, getter, setter, null, null)
        {
        }

        public DelegatePropertySpecifier(string lookupString, Func<T, object> getter, Action<T, object> setter, Func<T, object> defaultGetter, Func<T, bool> editable)
            : base(lookupString)
        {
            mGetter = getter;
            mSetter = setter;
            mDefaultGetter = defaultGetter;
            mEditable = editable;
        }

        public virtual object GetValue(object selectedObject)
        {
            T target = selectedObject as T;
            // Objects of another type, and null, read as null without calling the getter.
            return (target == null) ? null : mGetter(target);
        }

        public virtual object GetDefaultValue(object selectedObject)
        {
            T target = selectedObject as T;
            return (target == null || mDefaultGetter == null) ? null : mDefaultGetter(target);
        }

        public virtual void SetValue(object selectedObject, object newValue)
        {
            T target = selectedObject as T;
            if (target == null || mSetter == null)
            {
                // A wrong object type and a missing setter both throw here, and IsEditable answers
                // false in both cases too.
                throw new InvalidOperationException("The property '" + PrimaryLookupString + "' cannot be set on this object.");
            }
            mSetter(target, newValue);
        }

        public virtual bool IsEditable(object selectedObject)
        {
            // There are three gates in order: a setter must exist, the optional predicate must
            // allow the edit, and a target that is also a PropertyObject must pass
            // IsPropertyEditable. A target that is not a PropertyObject skips the flag check.
            T target = selectedObject as T;
            if (target == null || mSetter == null)
            {
                return false;
            }
            if (mEditable != null && !mEditable(target))
            {
                return false;
            }
            PropertyObject propertyObject = target as PropertyObject;
            return propertyObject == null || IsPropertyEditable(propertyObject);
        }

        public virtual object GetStateForUndo(object selectedObject)
        {
            // The state is just the current value, so undo replays it through the setter. A
            // specifier without a setter cannot restore and throws.
            return GetValue(selectedObject);
        }

        public virtual void RestoreStateForUndo(object selectedObject, object stateObject)
        {
            SetValue(selectedObject, stateObject);
        }
    }
}
