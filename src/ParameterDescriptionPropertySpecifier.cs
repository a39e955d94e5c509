/*
 * Exposes a parameter's description as a read-only bound value. Reads come from GetDescription on
 * the common parameter, editing is always reported as not allowed, and setting the value or
 * restoring undo state does nothing.
 */
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit
{
	internal class ParameterDescriptionPropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.CommonCParameterPropertySpecifier, NationalInstruments.TestStand.SeqEdit.Support.IPropertySpecifier
	{
		public ParameterDescriptionPropertySpecifier()
			: base(null)
		{
		}

		#region IPropertySpecifier Members
		public object GetDefaultValue(object paramObject)
		{
			return null;
		}
		public void SetValue(object paramObject, object newValue)
		{
		}
		public bool IsEditable(object paramObject)
		{
			return false;
		}

		/// <summary>
		/// Because the value can't be edited, this returned state is never used;
		/// RestoreStateForUndo ignores it.
		/// </summary>
		public object GetStateForUndo(object paramObject)
		{
			return "";
		}
		public virtual void RestoreStateForUndo(object paramObject, object stateObject)
		{
		}
		#endregion

		#region IPropertySpecifier Members

		public object GetValue(object property)
		{
			return GetCommonCParameter(property).GetDescription();
		}

		public override bool HasDefaultValue
		{
			get { return false; }
		}

		#endregion
	}
}
