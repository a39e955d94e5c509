using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace SeqEdit
{
	/// <summary>
	/// This class provides a data bind specifier for CommonCParameter objects
	/// that uses the CommonCParameter unknown info flags to determine
	/// the value of the specifier.
	/// </summary>
	internal class HasUnknownPointerArrayInfo : NationalInstruments.TestStand.SeqEdit.Support.CommonCParameterUnknownInfoPropertySpecifier
	{
		/// <summary>
		/// Turns the unknown-info flags into a boolean. It is true only when the flags equal
		/// PointerToUnknownSizedArry exactly; when other bits are combined with it, the result is
		/// false.
		/// </summary>
		public override object GetValue(object paramObject)
		{
			CommonCParameterUnknownInfoFlags data =
				(CommonCParameterUnknownInfoFlags) base.GetValue(paramObject);

			return data == CommonCParameterUnknownInfoFlags.PointerToUnknownSizedArry;
		}
	}
}
