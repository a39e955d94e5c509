// The step settings' accessors: one property (or method) seen across all selected objects, read as one value and written to each of them as one undoable edit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// Reads and writes one property across a set of objects, where Value and HasCommonValue
    /// describe what those objects share. PropertyValueAccessor keeps the shared value cached until
    /// SetValue or ClearCachedData runs.
    /// </summary>
    public interface IPropertyValueAccessor
    {
        string LookupString { get; }
        object Value { get; }
        object DefaultValue { get; }
        bool HasCommonValue { get; }
        bool IsEditable { get; }
        bool TryGetValue<T>(out T value);
        bool SetValue(object newValue);
        bool SetValue(object newValue, IUndoControl control);
        void ClearCachedData();
    }

    /// <summary>
    /// Because it extends IPropertySource, the property object it wraps also hands out accessors
    /// and method invokers, just like the selection does.
    /// </summary>
    public interface IPropertyObjectAccessor : IPropertySource
    {
        string LookupString { get; }
        PropertyObject PropertyObject { get; }
    }

    public interface IPropertyCollectionAccessor
    {
        int Count { get; }
        int CountMax { get; }
        IPropertyObjectAccessor this[int index] { get; }
    }

    /// <summary>
    /// Gives access to the selected objects' properties and methods, and to the edit manager that
    /// turns changes into undo items.
    /// </summary>
    public interface IPropertySource
    {
        IEditManager EditManager { get; }
        ISelectedObjects SelectedObjects { get; }
        IPropertyValueAccessor GetPropertyAccessor(IPropertySpecifier propertySpecifier);
        ModifyingMethodInvoker GetModifyingMethodInvoker(IModifyingMethodSpecifier methodSpecifier);
        ModifyingMethodInvoker<TSelectedObject> GetModifyingMethodInvoker<TSelectedObject>(IModifyingMethodSpecifier<TSelectedObject> methodSpecifier);
        NonModifyingMethodInvoker GetNonModifyingMethodInvoker(INonModifyingMethodSpecifier methodSpecifier);
        IPropertyObjectAccessor GetPropertyObjectAccessor(string propertyLookupString);
    }

    // An undo control for edits that no control started.
    internal class NamedUndoControl : IUndoControl
    {
        /// <summary>
        /// Returned as the command description of the undo item that EditRunner opens when the
        /// caller passes no control.
        /// </summary>
        private readonly string mDescription;

        public NamedUndoControl(string description)
        {
            mDescription = description;
        }

        public string CommandDescription
        {
            get { return mDescription; }
        }

        public bool HasDistinctRedoLocation
        {
            // Undo and redo share one location, and both getters below return null, so the undo
            // item names no control to go back to.
            get { return false; }
        }

        public LocationSpec GetUndoLocation()
        {
            return null;
        }

        public LocationSpec GetRedoLocation()
        {
            return null;
        }
    }

    internal static class EditRunner
    {
        // Runs one command inside an edit of the edit manager, so it lands in one undo item.
        public static bool Run(IEditManager editManager, IUndoControl control, ICommand command, COMExceptionHandlingOption option, out COMException exception)
        {
            // Set first, so a caller of the path that has no edit manager still receives a null
            // exception.
            exception = null;
            // With no edit manager the command runs directly: no undo item is made, and any
            // exception from Do reaches the caller instead of being handled according to option.
            if (editManager == null)
            {
                return command.Do();
            }
            // A null control is replaced by a NamedUndoControl described as "Edit". If BeginEdit
            // refuses, the command never runs and Run reports false.
            if (!editManager.BeginEdit(control ?? new NamedUndoControl("Edit")))
            {
                return false;
            }
            try
            {
                return editManager.ExecuteCommand(command, option, out exception);
            }
            finally
            {
                // Runs in finally, so an exception thrown by ExecuteCommand cannot leave the edit
                // open.
                editManager.EndEdit();
            }
        }
    }

    // Sets one property on each of the objects; undo puts back what each held before.
    internal class SetPropertyCommand : ICommand
    {
        private readonly IPropertySpecifier mSpecifier;
        /// <summary>
        /// A copy of the list as it was at construction, so undo and redo act on the same objects
        /// even if the caller's list changes later.
        /// </summary>
        private readonly object[] mObjects;
        private readonly object mNewValue;
        /// <summary>
        /// Each object's state before the first Do. It stays null until Do runs and is reset to
        /// null when a Do fails.
        /// </summary>
        private object[] mBeforeStates;
        /// <summary>
        /// Filled only when the specifier asks for state-based redo. Redo then restores these
        /// states instead of calling SetValue again.
        /// </summary>
        private object[] mAfterStates;

        public SetPropertyCommand(IPropertySpecifier specifier, IList objects, object newValue)
        {
            mSpecifier = specifier;
            mObjects = new object[objects.Count];
            objects.CopyTo(mObjects, 0);
            mNewValue = newValue;
        }

        public bool IncrementsChangeCount
        {
            get { return false; }
        }

        public bool ChangesStructure
        {
            get { return false; }
        }

        /// <summary>
        /// True only when the specifier implements ICustomizedRedo and sets UseUndoStateForRedo.
        /// </summary>
        private bool RedoFromState
        {
            get
            {
                ICustomizedRedo customized = mSpecifier as ICustomizedRedo;
                return customized != null && customized.UseUndoStateForRedo;
            }
        }

        public bool Do()
        {
            // A redo of a state-based command: the after states are restored in place of a second
            // SetValue.
            if (mBeforeStates != null && mAfterStates != null)
            {
                for (int i = 0; i < mObjects.Length; i++)
                {
                    mSpecifier.RestoreStateForUndo(mObjects[i], mAfterStates[i]);
                }
                return true;
            }
            // Before states are read only on the first Do. A later plain redo sets the value again
            // but keeps the original before states for Undo.
            bool firstTime = mBeforeStates == null;
            if (firstTime)
            {
                mBeforeStates = new object[mObjects.Length];
            }
            // Counts the objects already changed, so the catch rolls back only those. Example:
            // with 3 objects, if SetValue throws on index 2, then done is 2 and objects 1 and 0
            // are restored in that order.
            int done = 0;
            try
            {
                for (; done < mObjects.Length; done++)
                {
                    if (firstTime)
                    {
                        mBeforeStates[done] = mSpecifier.GetStateForUndo(mObjects[done]);
                    }
                    mSpecifier.SetValue(mObjects[done], mNewValue);
                }
            }
            catch
            {
                for (int i = done - 1; i >= 0; i--)
                {
                    mSpecifier.RestoreStateForUndo(mObjects[i], mBeforeStates[i]);
                }
                // Cleared so that Undo does nothing and the next Do runs as a first Do again. The
                // exception is then rethrown.
                mBeforeStates = null;
                throw;
            }
            // After states are taken right after the first successful pass, while the new values
            // are in place.
            if (firstTime && RedoFromState)
            {
                mAfterStates = new object[mObjects.Length];
                for (int i = 0; i < mObjects.Length; i++)
                {
                    mAfterStates[i] = mSpecifier.GetStateForUndo(mObjects[i]);
                }
            }
            // An empty object list reports that nothing was done.
            return mObjects.Length > 0;
        }

        public void Undo()
        {
            // Nothing to undo if Do never finished.
            if (mBeforeStates == null)
            {
                return;
            }
            // Restores in reverse order, the mirror of the order in which Do set the values.
            for (int i = mObjects.Length - 1; i >= 0; i--)
            {
                mSpecifier.RestoreStateForUndo(mObjects[i], mBeforeStates[i]);
            }
        }
    }

    // One property of the objects a source hands out (the selected steps, their modules, a parameter
    // of each module ...).
    public class PropertyValueAccessor : IPropertyValueAccessor
    {
        private readonly IPropertySpecifier mSpecifier;
        /// <summary>
        /// A function rather than a list, so every read follows the current objects. A null result
        /// is treated as an empty list (see Objects).
        /// </summary>
        private readonly Func<IList> mObjects;
        /// <summary>
        /// May be null itself or may return null. Edits then run without an edit manager and make
        /// no undo item.
        /// </summary>
        private readonly Func<IEditManager> mEditManager;
        /// <summary>
        /// Marks mCachedHasCommonValue and mCachedValue as current. SetValue and ClearCachedData
        /// clear it.
        /// </summary>
        private bool mCached;
        private bool mCachedHasCommonValue;
        private object mCachedValue;

        public PropertyValueAccessor(IPropertySpecifier specifier, Func<IList> objects, Func<IEditManager> editManager)
        {
            mSpecifier = specifier;
            mObjects = objects;
            mEditManager = editManager;
        }

        public IPropertySpecifier PropertySpecifier
        {
            get { return mSpecifier; }
        }

        public string LookupString
        {
            get
            {
                PropertySpecifierBase specifierBase = mSpecifier as PropertySpecifierBase;
                // Null unless the specifier derives from PropertySpecifierBase.
                return (specifierBase == null) ? null : specifierBase.PrimaryLookupString;
            }
        }

        private IList Objects
        {
            get { return mObjects() ?? new object[0]; }
        }

        private static object ReadValue(IPropertySpecifier specifier, object selectedObject)
        {
            try
            {
                return specifier.GetValue(selectedObject);
            }
            catch (COMException)
            {
                // An object whose read fails counts as holding null. If every read fails, the
                // common value is null and HasCommonValue is true.
                return null;
            }
        }

        // The value when every object holds the same one; null when they differ or there are none.
        public object Value
        {
            get
            {
                object value;
                // Null both when the values differ and when all objects share null. Use
                // HasCommonValue to tell these apart.
                return GetCommonValue(out value) ? value : null;
            }
        }

        public bool HasCommonValue
        {
            get
            {
                object value;
                return GetCommonValue(out value);
            }
        }

        // The common value is read once and kept until an edit or ClearCachedData.
        private bool GetCommonValue(out object value)
        {
            if (!mCached)
            {
                mCachedHasCommonValue = ReadCommonValue(out mCachedValue);
                mCached = true;
            }
            value = mCachedValue;
            return mCachedHasCommonValue;
        }

        private bool ReadCommonValue(out object value)
        {
            value = null;
            IList objects = Objects;
            if (objects.Count == 0)
            {
                return false;
            }
            // Each later value is compared with the first one using object.Equals. Example: for
            // values 5, 5, 7 the loop stops at the third and returns false with value null. A
            // boxed int 5 and a double 5.0 also count as different.
            value = ReadValue(mSpecifier, objects[0]);
            for (int i = 1; i < objects.Count; i++)
            {
                if (!Equals(value, ReadValue(mSpecifier, objects[i])))
                {
                    value = null;
                    return false;
                }
            }
            return true;
        }

        public object DefaultValue
        {
            get
            {
                IList objects = Objects;
                // Taken from the first object only.
                return (objects.Count == 0) ? null : mSpecifier.GetDefaultValue(objects[0]);
            }
        }

        public bool IsEditable
        {
            get
            {
                IList objects = Objects;
                IEditManager editManager = mEditManager == null ? null : mEditManager();
                // No objects, or an edit manager that is read-only, makes the property not
                // editable. Otherwise every object must be editable.
                if (objects.Count == 0 || (editManager != null && editManager.ReadOnly))
                {
                    return false;
                }
                foreach (object selectedObject in objects)
                {
                    if (!mSpecifier.IsEditable(selectedObject))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool TryGetValue<T>(out T value)
        {
            object common;
            if (GetCommonValue(out common) && common is T)
            {
                value = (T)common;
                return true;
            }
            // A common value of another type is converted. A value is only available when the
            // objects share one, because a failed read leaves common null. Example: a double 2.0
            // read as int gives 2, and an int 1 read as an enum type gives the enum member with
            // value 1. Nullable targets use their underlying type.
            if (common != null && !(common is T) && typeof(T) != typeof(object))
            {
                try
                {
                    Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    value = target.IsEnum ? (T)Enum.ToObject(target, common) : (T)Convert.ChangeType(common, target, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                catch (InvalidCastException)
                {
                }
                catch (FormatException)
                {
                }
                catch (ArgumentException)
                {
                }
            }
            // Reached when the values differ, the value is null, or conversion fails with one of
            // the three caught exceptions. Any other exception, such as an OverflowException from
            // ChangeType, reaches the caller.
            value = default(T);
            return false;
        }

        public bool SetValue(object newValue)
        {
            return SetValue(newValue, null);
        }

        public bool SetValue(object newValue, IUndoControl control)
        {
            COMException exception;
            IList objects = Objects;
            // With no objects, no edit is started and false is returned.
            if (objects.Count == 0)
            {
                return false;
            }
            // Cleared before the edit, so the next read fetches fresh values even when the edit is
            // refused or fails.
            ClearCachedData();
            // The edit manager displays COM errors, so the exception output is not used here.
            return EditRunner.Run(mEditManager == null ? null : mEditManager(), control, new SetPropertyCommand(mSpecifier, objects, newValue), COMExceptionHandlingOption.Display, out exception);
        }

        public void ClearCachedData()
        {
            mCached = false;
            mCachedValue = null;
        }
    }
}
