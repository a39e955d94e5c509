/*
 * Binds the size expression of one array dimension of a C-style parameter to an editor. The
 * dimension index fixed at construction is passed to every get and set, and the base class decides
 * whether the value can be edited. Undo captures the current expression string and puts it back
 * through the same setter.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using IEnumerator = System.Collections.IEnumerator;

namespace SeqEdit
{
	/// <summary>
	/// This class implements a Data Bind specifier for editing the size of one array dimension
	/// (specified in the constructor).
	/// </summary>
	internal class ParameterArrayDimSizePropertySpecifier : CommonCParameterPropertySpecifier, NationalInstruments.TestStand.SeqEdit.Support.IPropertySpecifier
	{
		private int mDimension;
		/// <summary>
		/// The base receives an indexed property name, so dimension 2 gives
		/// "ArrayDimensionsSize[2]".
		/// </summary>
		public ParameterArrayDimSizePropertySpecifier(int dimension)
			: base("ArrayDimensionsSize[" + dimension.ToString() + "]")
		{
			mDimension = dimension;
		}

		public object GetValue(object paramObject)
		{
			return GetCommonCParameter(paramObject).GetArrayDimensionSizeExpr(mDimension);
		}

		public void SetValue(object paramObject, object newValue)
		{
			// The new value must be a string or null, because the cast fails for any other type.
			GetCommonCParameter(paramObject).SetArrayDimensionSizeExpr(mDimension, (string)newValue);
		}

		public bool IsEditable(object paramObject)
		{
			return IsPropertyEditable(paramObject);
		}

		public override bool HasDefaultValue
		{
			get { return false; }
		}

		public object GetDefaultValue(object paramObject)
		{
			return null;
		}

		/// <summary>
		/// The undo state is the size expression itself, which RestoreStateForUndo writes back
		/// through SetValue.
		/// </summary>
		public object GetStateForUndo(object paramObject)
		{
			return GetValue(paramObject);
		}

		public void RestoreStateForUndo(object paramObject, object stateObject)
		{
			SetValue(paramObject, stateObject);
		}
	}
}
