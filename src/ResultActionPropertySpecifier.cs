/*
 * Returns the stored result action only for parameters that ResultActionAndSetErrorCodeUtils says
 * support one. Any other parameter reads as CommonCParameterResultAction_None.
 */
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace SeqEdit
{
	internal class ResultActionPropertySpecifier : NationalInstruments.TestStand.SeqEdit.Support.CommonCParameterResultActionPropertySpecifier
	{
		public override object GetValue(object paramObject)
		{
			if (ResultActionAndSetErrorCodeUtils.ParameterSupportsResultAction(GetCommonCParameter(paramObject)))
			{
				return base.GetValue(paramObject);
			}
			return CommonCParameterResultActions.CommonCParameterResultAction_None;
		}
	}
}
