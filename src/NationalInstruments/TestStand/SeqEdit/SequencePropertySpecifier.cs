using System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.TestStand.SeqEdit
{
    /// <summary>
    /// This class serves as a base class for sequence properties that will be shown in the GUI of the SequenceEditor control.
    /// </summary>
    public abstract class SequencePropertySpecifier : PropertySpecifierBase, IPropertySpecifier
    {
        /// <summary>
        /// Returns the value of this specific property for a sequence.
        /// </summary>
        public abstract object GetValue( object sequenceObject );

        /// <summary>
        /// Returns the default value for this specific property in the context of a sequence.
        /// </summary>
        public abstract object GetDefaultValue( object sequenceObject );

        /// <summary>
        /// Sets a new value for this specific property in a sequence.
        /// </summary>
        public abstract void SetValue( object sequenceObject, object newValue );

        /// <summary>
        /// Constructs a SequencePropertySpecifier.
        /// </summary>
        /// <param name="primaryLookupString">The string that will be used to look up this property.</param>
        /// <param name="extraPropertyLookupStrings">Additional strings that can be used to look up this property.</param>
        protected SequencePropertySpecifier( string primaryLookupString, params string[] extraPropertyLookupStrings )
            : base( primaryLookupString, extraPropertyLookupStrings )
        {
        }

        /// <summary>
        /// Constructs a SequencePropertySpecifier.
        /// </summary>
        /// <param name="primaryLookupString">The string that will be used to look up this property.</param>
        /// <param name="ignoreCase">Whether the lookup strings are matched without regard to case.</param>
        /// <param name="extraPropertyLookupStrings">Additional strings that can be used to look up this property.</param>
        protected SequencePropertySpecifier( string primaryLookupString, bool ignoreCase, params string[] extraPropertyLookupStrings )
            : base( primaryLookupString, ignoreCase, extraPropertyLookupStrings )
        {
        }

        /// <summary>
        /// Returns the sequence object from the sequence object passed in. Returns null rather than
        /// throwing an exception if the object is not a sequence.
        /// </summary>
        protected static Sequence GetSequence( object sequenceObject )
        {
            // The 'as' cast yields null for null input and for non-sequence objects, so every
            // caller must check the result before use.
            return ( sequenceObject as Sequence );
        }

        /// <summary>
        /// Returns true if this specific property for a sequence is editable.
        /// </summary>
        protected bool IsSequencePropertyEditable( object sequenceObject )
        {
            var sequence = GetSequence( sequenceObject );

            // Anything that is not a Sequence, including null, reports the property as read-only
            // instead of throwing, so callers may pass any selected object.
            if( sequence == null )
                return false;

            // Editability is judged on the sequence's PropertyObject view, so the base class's
            // rules apply to sequences the same way as to other property objects.
            return IsPropertyEditable( sequence.AsPropertyObject() );
        }

        #region IPropertySpecifier override methods

        /// <summary>
        /// Implementation of IPropertySpecifier.IsEditable.  Returns whether this property of the sequence is editable.
        /// </summary>
        virtual public bool IsEditable( object sequenceObject )
        {
            // Virtual so a subclass can add conditions. An override that skips this call loses the
            // non-sequence check.
            return ( IsSequencePropertyEditable( sequenceObject ) );
        }

        /// <summary>
        /// This function is called before a change is made, so as to get the current state of the user data that will be
        /// changed.  This function calls GetValue to get the current user data value.
        /// </summary>
        virtual public object GetStateForUndo( object sequenceObject )
        {
            // The undo state is exactly what GetValue returns. A subclass whose GetValue builds a
            // new object each call, or returns a shared mutable one, decides whether undo sees a
            // snapshot or a live reference.
            return GetValue( sequenceObject );
        }

        /// <summary>
        /// Restores a state previously returned by GetStateForUndo by calling SetValue.
        /// </summary>
        virtual public void RestoreStateForUndo( object sequenceObject, Object stateObject )
        {
            // Passes the captured state straight back to SetValue, so it must be a value SetValue
            // accepts. Usually that is the object GetValue returned for the same sequence.
            SetValue( sequenceObject, stateObject );
        }
        #endregion

    }
}
