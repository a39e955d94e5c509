// The step settings' method specifiers and invokers: an operation run on every selected object as one undoable edit (modifying) or as a query (non-modifying).
using System;
using System.Collections;
using System.Runtime.InteropServices;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support.Extensibility;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// For each object in turn, the command calls GetStateForUndo and then Invoke with the same
    /// arguments. The index is the object's position, and invokeData starts as null and carries
    /// from one object to the next. Invoke returns whether that object changed. RestoreStateForUndo
    /// later receives the state saved for that object.
    /// </summary>
    public interface IModifyingMethodSpecifier
    {
        bool Invoke(int index, object selectedObject, ref object invokeData, params object[] arguments);
        object GetStateForUndo(object selectedObject, object[] arguments);
        void RestoreStateForUndo(object selectedObject, object stateObject);
    }

    /// <summary>
    /// The typed form. TypedMethodSpecifierAdapter casts each selected object to TSelectedObject
    /// before calling it.
    /// </summary>
    public interface IModifyingMethodSpecifier<TSelectedObject>
    {
        bool Invoke(int index, TSelectedObject selectedObject, ref object invokeData, params object[] arguments);
        object GetStateForUndo(TSelectedObject selectedObject, object[] arguments);
        void RestoreStateForUndo(TSelectedObject selectedObject, object stateObject);
    }

    /// <summary>
    /// Invoke returns an answer per object. invokeData is shared across the calls of one run so
    /// that answers can be combined.
    /// </summary>
    public interface INonModifyingMethodSpecifier
    {
        object Invoke(int index, object selectedObject, ref object invokeData, params object[] arguments);
    }

    // Base of the methods run on each selected step.
    public abstract class StepMethodSpecifierBase
    {
        /// <summary>
        /// Must return a value that RestoreStateForUndo can take back later for the same step
        /// object.
        /// </summary>
        public abstract object GetStateForUndo(PropertyObject stepObject, object[] arguments);

        public abstract void RestoreStateForUndo(PropertyObject stepObject, object stateObject);
    }

    // Opens the attributes dialog on the first selected object and gives the others the same attributes.
    public class DisplayAttributesDialogMethodSpecifier : IModifyingMethodSpecifier
    {
        private readonly Engine mEngine;

        public DisplayAttributesDialogMethodSpecifier(Engine engine)
        {
            mEngine = engine;
        }

        public Engine Engine
        {
            get { return mEngine; }
        }

        /// <summary>
        /// Index 0 shows the dialog and stores a clone of the new attributes in invokeData. Later
        /// indexes copy that clone, or return false when it is null because nothing changed.
        /// Arguments are optional: title, file and int options, with defaults "", null and 0. For
        /// example, with three objects and a changed dialog, objects 1 and 2 receive copies and the
        /// run reports true.
        /// </summary>
        public bool Invoke(int index, object selectedObject, ref object invokeData, params object[] arguments)
        {
            PropertyObject propertyObject = (PropertyObject)selectedObject;
            if (index == 0)
            {
                // A non-string first argument becomes null through as; the ?? below turns it into
                // an empty title.
                string title = (arguments.Length > 0) ? arguments[0] as string : "";
                PropertyObjectFile file = (arguments.Length > 1) ? arguments[1] as PropertyObjectFile : null;
                int options = (arguments.Length > 2 && arguments[2] is int) ? (int)arguments[2] : 0;
                bool changed = propertyObject.DisplayAttributesDialog(title ?? "", file, options);
                invokeData = changed ? propertyObject.Attributes.Clone("", 0) : null;
                return changed;
            }
            PropertyObject attributes = invokeData as PropertyObject;
            if (attributes == null)
            {
                return false;
            }
            // Cloned again so each object gets its own copy rather than sharing one attributes
            // object.
            propertyObject.Attributes.SetPropertyObject("", 0, attributes.Clone("", 0));
            return true;
        }

        public object GetStateForUndo(object selectedObject, object[] arguments)
        {
            // A clone, so later changes to the object do not alter the saved state.
            return ((PropertyObject)selectedObject).Attributes.Clone("", 0);
        }

        public void RestoreStateForUndo(object selectedObject, object stateObject)
        {
            ((PropertyObject)selectedObject).Attributes.SetPropertyObject("", 0, ((PropertyObject)stateObject).Clone("", 0));
        }
    }

    // Runs a method on each object; undo restores the state saved before the method ran on it.
    internal class InvokeMethodCommand : ICommand
    {
        private readonly IModifyingMethodSpecifier mSpecifier;
        /// <summary>
        /// Copied at construction, so later changes to the caller's list do not change which
        /// objects Do and Undo touch.
        /// </summary>
        private readonly object[] mObjects;
        private readonly object[] mArguments;
        private object[] mStates;
        /// <summary>
        /// Count of objects whose state was saved and whose Invoke was entered. Undo restores only
        /// these.
        /// </summary>
        private int mInvokedCount;

        public InvokeMethodCommand(IModifyingMethodSpecifier specifier, IList objects, object[] arguments)
        {
            mSpecifier = specifier;
            mObjects = new object[objects.Count];
            objects.CopyTo(mObjects, 0);
            // Null arguments become an empty array, so specifiers can read Length without a null
            // check.
            mArguments = arguments ?? new object[0];
        }

        public bool IncrementsChangeCount
        {
            get { return false; }
        }

        public bool ChangesStructure
        {
            get { return true; }
        }

        /// <summary>
        /// For each object, the state is saved first and then the method runs. The count is set
        /// before Invoke, so an object whose Invoke throws partway is restored too. For example,
        /// with three objects and a throw at index 1, the count is 2: Undo restores 1 and then 0,
        /// and the exception is rethrown. The result is true if any Invoke returned true; an empty
        /// list gives false.
        /// </summary>
        public bool Do()
        {
            // A fresh array on every Do, so a repeated Do saves the objects' current states.
            mStates = new object[mObjects.Length];
            object invokeData = null;
            bool modified = false;
            mInvokedCount = 0;
            try
            {
                for (int i = 0; i < mObjects.Length; i++)
                {
                    mStates[i] = mSpecifier.GetStateForUndo(mObjects[i], mArguments);
                    mInvokedCount = i + 1;
                    modified |= mSpecifier.Invoke(i, mObjects[i], ref invokeData, mArguments);
                }
            }
            catch
            {
                Undo();
                throw;
            }
            return modified;
        }

        public void Undo()
        {
            // Restores in reverse order, last object first.
            for (int i = mInvokedCount - 1; i >= 0; i--)
            {
                mSpecifier.RestoreStateForUndo(mObjects[i], mStates[i]);
            }
        }
    }

    public class ModifyingMethodInvoker
    {
        private readonly IModifyingMethodSpecifier mSpecifier;
        /// <summary>
        /// Both delegates are called on each run, so the current selection and edit manager are
        /// used rather than those present at construction.
        /// </summary>
        private readonly Func<IList> mObjects;
        private readonly Func<IEditManager> mEditManager;

        public ModifyingMethodInvoker(IModifyingMethodSpecifier specifier, Func<IList> objects, Func<IEditManager> editManager)
        {
            mSpecifier = specifier;
            mObjects = objects;
            mEditManager = editManager;
        }

        public bool Invoke(params object[] arguments)
        {
            return Invoke(null, arguments);
        }

        public bool Invoke(IUndoControl control, params object[] arguments)
        {
            COMException exception;
            return InvokeEx(control, COMExceptionHandlingOption.Display, out exception, arguments);
        }

        public bool InvokeEx(IUndoControl control, COMExceptionHandlingOption exceptionHandlingOption, params object[] arguments)
        {
            COMException exception;
            return InvokeEx(control, exceptionHandlingOption, out exception, arguments);
        }

        // Runs the method on every object inside one edit. A failure on any object undoes the
        // method on the objects before it.
        public bool InvokeEx(IUndoControl control, COMExceptionHandlingOption exceptionHandlingOption, out COMException exception, params object[] arguments)
        {
            // A null selection is treated as empty, so the command runs over no objects.
            IList objects = mObjects() ?? new object[0];
            // RollbackMethodOnError is passed on as Display, because the command's Do already
            // undoes the earlier objects before rethrowing.
            COMExceptionHandlingOption option = (exceptionHandlingOption == COMExceptionHandlingOption.RollbackMethodOnError) ? COMExceptionHandlingOption.Display : exceptionHandlingOption;
            return EditRunner.Run(mEditManager == null ? null : mEditManager(), control, new InvokeMethodCommand(mSpecifier, objects, arguments), option, out exception);
        }
    }

    public class ModifyingMethodInvoker<TSelectedObject> : ModifyingMethodInvoker
    {
        /// <summary>
        /// Wraps the typed specifier in the adapter, so the base class only ever sees the untyped
        /// interface.
        /// </summary>
        public ModifyingMethodInvoker(IModifyingMethodSpecifier<TSelectedObject> specifier, Func<IList> objects, Func<IEditManager> editManager)
            : base(new TypedMethodSpecifierAdapter<TSelectedObject>(specifier), objects, editManager)
        {
        }
    }

    // Runs a query on each object; the specifier combines the answers through invokeData, and the
    // answer for the last object is the result.
    public class NonModifyingMethodInvoker
    {
        private readonly INonModifyingMethodSpecifier mSpecifier;
        private readonly Func<IList> mObjects;

        public NonModifyingMethodInvoker(INonModifyingMethodSpecifier specifier, Func<IList> objects)
        {
            mSpecifier = specifier;
            mObjects = objects;
        }

        /// <summary>
        /// The result is the answer for the last object, or null when there are no objects. Null
        /// arguments are replaced by a new empty array on each call.
        /// </summary>
        public object Invoke(params object[] arguments)
        {
            IList objects = mObjects() ?? new object[0];
            object invokeData = null;
            object result = null;
            for (int i = 0; i < objects.Count; i++)
            {
                result = mSpecifier.Invoke(i, objects[i], ref invokeData, arguments ?? new object[0]);
            }
            return result;
        }
    }

    // A method specifier built from delegates over objects of one kind.
    internal class DelegateMethodSpecifier<T> : IModifyingMethodSpecifier where T : class
    {
        public delegate bool InvokeHandler(int index, T target, ref object invokeData, object[] arguments);

        private readonly InvokeHandler mInvoke;

        public DelegateMethodSpecifier(InvokeHandler invoke)
        {
            mInvoke = invoke;
        }

        public bool Invoke(int index, object selectedObject, ref object invokeData, params object[] arguments)
        {
            // The cast throws InvalidCastException when an object is not a T.
            return mInvoke(index, (T)selectedObject, ref invokeData, arguments);
        }

        // The whole object is saved, since a method may change any part of it.
        public object GetStateForUndo(object selectedObject, object[] arguments)
        {
            PropertyObject propertyObject = selectedObject as PropertyObject;
            // A non-PropertyObject gives a null state, and RestoreStateForUndo then does nothing
            // for it.
            return (propertyObject == null) ? null : propertyObject.Clone("", 0);
        }

        public void RestoreStateForUndo(object selectedObject, object stateObject)
        {
            PropertyObject propertyObject = selectedObject as PropertyObject;
            PropertyObject state = stateObject as PropertyObject;
            if (propertyObject != null && state != null)
            {
                // The state is cloned, so the saved object can be restored again later.
                propertyObject.SetPropertyObject("", 0, state.Clone("", 0));
            }
        }
    }

    internal class DelegateQuerySpecifier<T> : INonModifyingMethodSpecifier where T : class
    {
        private readonly Func<int, T, object[], object> mQuery;

        public DelegateQuerySpecifier(Func<int, T, object[], object> query)
        {
            mQuery = query;
        }

        public object Invoke(int index, object selectedObject, ref object invokeData, params object[] arguments)
        {
            // Boolean answers are ANDed across objects, while other results pass through
            // unchanged. For example, true, false, true gives: true (invokeData still null), then
            // false, then true AND false = false.
            object result = mQuery(index, (T)selectedObject, arguments);
            if (result is bool && invokeData is bool)
            {
                result = (bool)invokeData && (bool)result;
            }
            invokeData = result;
            return result;
        }
    }
}

namespace NationalInstruments.TestStand.SeqEdit.Support.Extensibility
{
    // Lets the invokers run method specifiers written for one kind of selected object.
    internal class TypedMethodSpecifierAdapter<T> : IModifyingMethodSpecifier
    {
        private readonly IModifyingMethodSpecifier<T> mSpecifier;

        public TypedMethodSpecifierAdapter(IModifyingMethodSpecifier<T> specifier)
        {
            mSpecifier = specifier;
        }

        public bool Invoke(int index, object selectedObject, ref object invokeData, params object[] arguments)
        {
            // Each call casts the object to T, so an object of another type throws before the
            // typed specifier runs.
            return mSpecifier.Invoke(index, (T)selectedObject, ref invokeData, arguments);
        }

        public object GetStateForUndo(object selectedObject, object[] arguments)
        {
            return mSpecifier.GetStateForUndo((T)selectedObject, arguments);
        }

        public void RestoreStateForUndo(object selectedObject, object stateObject)
        {
            mSpecifier.RestoreStateForUndo((T)selectedObject, stateObject);
        }
    }

}
