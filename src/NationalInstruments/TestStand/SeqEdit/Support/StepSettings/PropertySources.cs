// Property sources over lists of objects other than the selected steps: a property of each step, the elements of an array of each step, the modules or parameters of the steps.
using System;
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    // A fixed-on-read list of objects given as selected objects.
    internal class ObjectListSelection : ArrayList, IIndexedSelectedObjects
    {
        /// <summary>
        /// ArrayList(ICollection) copies the elements, so later changes to the source collection do
        /// not show in this selection.
        /// </summary>
        public ObjectListSelection(ICollection objects)
            : base(objects)
        {
        }

        public ISelectedObjects GetCopy()
        {
            // The copy holds its own list, so it and the original can change independently.
            return new ObjectListSelection(this);
        }
    }

    // The base of the property sources: the selected steps, or one object per selected step.
    public abstract class PropertySource : IPropertySource
    {
        /// <summary>
        /// Kept as a function so the edit manager is looked up each time it is used. Derived
        /// sources pass a delegate that reads the owner's manager.
        /// </summary>
        private readonly Func<IEditManager> mEditManager;

        protected PropertySource(Func<IEditManager> editManager)
        {
            mEditManager = editManager;
        }

        /// <summary>
        /// May return null; Objects turns null into an empty array.
        /// </summary>
        protected abstract IList GetObjects();

        internal IList Objects
        {
            // Builds a new empty array on each null result.
            get { return GetObjects() ?? new object[0]; }
        }

        public IEditManager EditManager
        {
            get { return mEditManager(); }
        }

        public virtual ISelectedObjects SelectedObjects
        {
            get { return new ObjectListSelection(Objects); }
        }

        public IPropertyValueAccessor GetPropertyAccessor(IPropertySpecifier propertySpecifier)
        {
            // Passes the GetObjects method instead of the current list, so the accessor can get
            // the objects at the moment it uses them.
            return new PropertyValueAccessor(propertySpecifier, GetObjects, mEditManager);
        }

        public ModifyingMethodInvoker GetModifyingMethodInvoker(IModifyingMethodSpecifier methodSpecifier)
        {
            return new ModifyingMethodInvoker(methodSpecifier, GetObjects, mEditManager);
        }

        public ModifyingMethodInvoker<TSelectedObject> GetModifyingMethodInvoker<TSelectedObject>(IModifyingMethodSpecifier<TSelectedObject> methodSpecifier)
        {
            return new ModifyingMethodInvoker<TSelectedObject>(methodSpecifier, GetObjects, mEditManager);
        }

        public NonModifyingMethodInvoker GetNonModifyingMethodInvoker(INonModifyingMethodSpecifier methodSpecifier)
        {
            // Non-modifying calls get no edit manager.
            return new NonModifyingMethodInvoker(methodSpecifier, GetObjects);
        }

        public IPropertyObjectAccessor GetPropertyObjectAccessor(string propertyLookupString)
        {
            // Passes this source itself, so the accessor's objects are derived from this source's
            // objects each time they are read.
            return new PropertyObjectAccessor(propertyLookupString, this);
        }

        /// <summary>
        /// Returns null when the owner is not a PropertyObject or the lookup string does not exist
        /// under it. A null or empty lookup string returns the owner itself.
        /// </summary>
        protected static PropertyObject Resolve(object owner, string lookupString)
        {
            PropertyObject propertyObject = owner as PropertyObject;
            if (propertyObject == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(lookupString))
            {
                return propertyObject;
            }
            return propertyObject.Exists(lookupString, 0) ? propertyObject.GetPropertyObject(lookupString, 0) : null;
        }
    }

    // The property at a lookup string of each object of a source.
    public class PropertyObjectAccessor : PropertySource, IPropertyObjectAccessor
    {
        private readonly string mLookupString;
        private readonly PropertySource mOwnerSource;

        public PropertyObjectAccessor(string lookupString, PropertySource owner)
            : base(delegate { return owner.EditManager; })
        {
            mLookupString = lookupString;
            mOwnerSource = owner;
        }

        public string LookupString
        {
            get { return mLookupString; }
        }

        protected override IList GetObjects()
        {
            // Owners that lack the property are dropped and order is kept. For example, three
            // steps where one lacks the property give two objects.
            IList owners = mOwnerSource.Objects;
            List<PropertyObject> objects = new List<PropertyObject>();
            foreach (object owner in owners)
            {
                PropertyObject propertyObject = Resolve(owner, mLookupString);
                if (propertyObject != null)
                {
                    objects.Add(propertyObject);
                }
            }
            return objects;
        }

        // The property of the first object.
        public PropertyObject PropertyObject
        {
            get
            {
                // The list is rebuilt on every read. With no objects the result is null.
                IList objects = Objects;
                return (objects.Count == 0) ? null : (PropertyObject)objects[0];
            }
        }
    }

    // One element of an array, taken at the same offset in the array of each object.
    public class PropertyObjectElementAccessor : PropertySource, IPropertyObjectAccessor
    {
        private readonly PropertyObjectArrayAccessor mArray;
        private readonly int mIndex;

        public PropertyObjectElementAccessor(PropertyObjectArrayAccessor array, int index)
            : base(delegate { return array.EditManager; })
        {
            mArray = array;
            mIndex = index;
        }

        public int Index
        {
            get { return mIndex; }
        }

        public string LookupString
        {
            // For example, a lookup string of "Values" with index 2 gives "Values[2]".
            get { return mArray.LookupString + "[" + mIndex + "]"; }
        }

        protected override IList GetObjects()
        {
            List<PropertyObject> elements = new List<PropertyObject>();
            foreach (PropertyObject array in mArray.Arrays)
            {
                // Each array gives at most one element. For example, with arrays of lengths 3 and
                // 5 and index 4, only the second array contributes.
                if (mIndex < array.GetNumElements())
                {
                    elements.Add(array.GetPropertyObjectByOffset(mIndex, 0));
                }
            }
            return elements;
        }

        public PropertyObject PropertyObject
        {
            get
            {
                IList objects = Objects;
                return (objects.Count == 0) ? null : (PropertyObject)objects[0];
            }
        }

        public override bool Equals(object obj)
        {
            PropertyObjectElementAccessor other = obj as PropertyObjectElementAccessor;
            // Two accessors are equal when they share the same array accessor instance and index,
            // so accessors from separate indexer reads compare equal. GetHashCode uses the same
            // two fields to stay consistent.
            return other != null && other.mArray == mArray && other.mIndex == mIndex;
        }

        public override int GetHashCode()
        {
            return mArray.GetHashCode() ^ mIndex;
        }
    }

    // The base of the collections of property objects; it also makes specifiers for parts of
    // properties found by lookup string.
    public abstract class PropertyObjectCollectionBase : IPropertyCollectionAccessor
    {
        public abstract int Count { get; }

        public abstract int CountMax { get; }

        public abstract IPropertyObjectAccessor this[int index] { get; }

        public static IPropertySpecifier GetPropertySpecifier(string propertyLookupString, PropertyObjectElements element)
        {
            // A null lookup string becomes empty, which names the object handed in itself.
            return new PropertyPartSpecifier(propertyLookupString, element);
        }
    }

    // One part of the property at a lookup string under the object handed in.
    internal class PropertyPartSpecifier : PropertySpecifierBase, IPropertySpecifier
    {
        private readonly string mLookupString;
        private readonly PropertyObjectElements mElement;

        public PropertyPartSpecifier(string lookupString, PropertyObjectElements element)
            : base(lookupString ?? "")
        {
            // Stored never null, so Resolve can test Length without a null check.
            mLookupString = lookupString ?? "";
            mElement = element;
        }

        private PropertyObject Resolve(object selectedObject)
        {
            PropertyObject owner = selectedObject as PropertyObject;
            if (owner == null)
            {
                return null;
            }
            // Does the same as PropertySource.Resolve, but for this specifier's fixed lookup
            // string.
            return (mLookupString.Length == 0) ? owner : (owner.Exists(mLookupString, 0) ? owner.GetPropertyObject(mLookupString, 0) : null);
        }

        public object GetValue(object selectedObject)
        {
            PropertyObject property = Resolve(selectedObject);
            if (property == null)
            {
                return null;
            }
            switch (mElement)
            {
                case PropertyObjectElements.Name:
                    return property.Name;
                case PropertyObjectElements.Comment:
                    return property.Comment;
                case PropertyObjectElements.Attributes:
                    return property.Attributes;
                // Any element other than Name, Comment or Attributes reads the property's own
                // value.
                default:
                    return property.GetValVariant("", 0);
            }
        }

        public object GetDefaultValue(object selectedObject)
        {
            // This specifier never supplies a default, so the result is always null.
            return null;
        }

        public void SetValue(object selectedObject, object newValue)
        {
            PropertyObject property = Resolve(selectedObject);
            if (property == null)
            {
                // When the property is missing, the value is written at the lookup string and
                // InsertIfMissing creates it. The element is then ignored and the change count is
                // not raised. The cast assumes a PropertyObject; anything else throws
                // InvalidCastException.
                PropertyObject owner = (PropertyObject)selectedObject;
                owner.SetValVariant(mLookupString, (int)PropertyOptions.PropOption_InsertIfMissing, newValue);
                return;
            }
            switch (mElement)
            {
                case PropertyObjectElements.Name:
                    // Name and Comment take string values; any other type makes the cast throw.
                    property.Name = (string)newValue;
                    break;
                case PropertyObjectElements.Comment:
                    property.Comment = (string)newValue;
                    break;
                default:
                    property.SetValVariant("", 0, newValue);
                    break;
            }
            // Raises the property's change count after an in-place edit.
            property.IncChangeCount();
        }

        public bool IsEditable(object selectedObject)
        {
            PropertyObject property = Resolve(selectedObject);
            // A missing property is not editable, even though SetValue could insert it.
            return property != null && IsPropertyEditable(property);
        }

        public object GetStateForUndo(object selectedObject)
        {
            // The undo state is only the value GetValue reads, and restoring writes it back
            // through SetValue under the same rules.
            return GetValue(selectedObject);
        }

        public void RestoreStateForUndo(object selectedObject, object stateObject)
        {
            SetValue(selectedObject, stateObject);
        }
    }

    // The array at a lookup string of each selected step: as many rows as the shortest array has.
    public class PropertyObjectArrayAccessor : PropertyObjectCollectionBase
    {
        private readonly string mLookupString;
        private readonly StepCollection mSteps;

        public PropertyObjectArrayAccessor(string lookupString, StepCollection steps)
        {
            mLookupString = lookupString;
            // The steps are read through mSteps on each use, so the rows follow the current
            // selection.
            mSteps = steps;
        }

        public string LookupString
        {
            get { return mLookupString; }
        }

        public IEditManager EditManager
        {
            get { return mSteps.EditManager; }
        }

        internal List<PropertyObject> Arrays
        {
            get
            {
                // Steps without the array are skipped. The list is rebuilt on every read, and
                // Count, CountMax and each element accessor all call this.
                List<PropertyObject> arrays = new List<PropertyObject>();
                foreach (Step step in mSteps.Steps)
                {
                    if (step.Exists(mLookupString, 0))
                    {
                        arrays.Add(step.GetPropertyObject(mLookupString, 0));
                    }
                }
                return arrays;
            }
        }

        public override int Count
        {
            get
            {
                List<PropertyObject> arrays = Arrays;
                if (arrays.Count == 0)
                {
                    // With no arrays, the result is 0 rather than int.MaxValue.
                    return 0;
                }
                int count = int.MaxValue;
                foreach (PropertyObject array in arrays)
                {
                    // Takes the shortest array. For example, lengths 3 and 5 give a Count of 3,
                    // the number of rows every step has.
                    count = Math.Min(count, array.GetNumElements());
                }
                return count;
            }
        }

        public override int CountMax
        {
            get
            {
                int count = 0;
                foreach (PropertyObject array in Arrays)
                {
                    // Takes the longest array. For example, lengths 3 and 5 give 5, and no arrays
                    // give 0.
                    count = Math.Max(count, array.GetNumElements());
                }
                return count;
            }
        }

        public override IPropertyObjectAccessor this[int index]
        {
            // Each read builds a new accessor, and these compare equal by array and index. The
            // index is not checked against Count, so indices up to CountMax - 1 give rows that
            // only some steps have.
            get { return new PropertyObjectElementAccessor(this, index); }
        }
    }
}
