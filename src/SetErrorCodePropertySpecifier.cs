/*
 * Reads the set-error-code flag from the base class only for supported parameters. Non-numeric and
 * 64-bit parameters, and by-value parameters that aren't the return value, read false.
 */
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace SeqEdit
{
	internal class SetErrorCodePropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.CommonCParameterSetErrorCodePropertySpecifier
	{
		public override object GetValue(object paramObject)
		{
			if (ResultActionAndSetErrorCodeUtils.ParameterSupportsSetErrorCode(GetCommonCParameter(paramObject)))
			{
				return base.GetValue(paramObject);
			}
			return false;
		}
	}
}
