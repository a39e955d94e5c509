/*
 * Shows the parameter's display value expression instead of the base class's value when read.
 */
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit
{
	internal class ParameterValuePropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.CommonCParameterValueExprPropertySpecifier
	{
		public override object GetValue(object paramObject)
		{
			return GetCommonCParameter(paramObject).DisplayValueExpr;
		}
	}
}
