/*
 * Decides whether a C-style parameter can carry a result action or set the error code. Both
 * require a numeric parameter in the None category that is either the return value at index 0 or
 * not passed by value. Setting the error code also rules out the signed and unsigned 64-bit
 * integer types.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace SeqEdit
{
	internal static class ResultActionAndSetErrorCodeUtils
	{
		private static bool ParameterIsReturnValue(CommonCParameter parameter)
		{
			// Index 0 in the module's parameter list is taken as the return value. The -1 returned
			// for a parameter outside a module never matches.
			return DllParameterUtils.GetParameterIndex(parameter.AsPropertyObject()) == 0;
		}

		private static bool ParameterIsPassByValue(CommonCParameter parameter)
		{
			return parameter.Pass == CommonCParameterPassOptions.CommonCParameterPass_Value;
		}

		private static  bool ParameterIsNumeric(CommonCParameter parameter, out bool is64BitNumber)
		{
			bool isNumeric = false;
			
			// Any parameter that is not a DllParameter is read as a CVIParameter, and both paths
			// set the 64-bit flag.
			DllParameter dllParam = parameter as DllParameter;
			if (dllParam != null)
			{
				isNumeric = (dllParam.Category == DllParameterCategories.CommonParameterCategory_None);
				is64BitNumber = dllParam.Type == CommonCParameterTypes.CommonCParameterType_I64 || 
					dllParam.Type == CommonCParameterTypes.CommonCParameterType_U64;
			}
			else
			{
				CVIParameter cviParam = parameter as CVIParameter;
				isNumeric = (cviParam.Category == CVIParameterCategories.CommonParameterCategory_None);
				is64BitNumber = cviParam.Type == CommonCParameterTypes.CommonCParameterType_I64 || 
					cviParam.Type == CommonCParameterTypes.CommonCParameterType_U64;
			}
			return isNumeric;
		}

		public static bool ParameterSupportsResultAction(CommonCParameter parameter)
		{
			// The 64-bit flag is filled here but has no effect on result-action support.
			bool is64BitNumber = false;
			return ParameterIsNumeric(parameter, out is64BitNumber) && (ParameterIsReturnValue(parameter) || !ParameterIsPassByValue(parameter));
		}

		public static bool ParameterSupportsSetErrorCode(CommonCParameter parameter)
		{
			bool is64BitNumber = false;
			return ParameterIsNumeric(parameter, out is64BitNumber) && !is64BitNumber && (ParameterIsReturnValue(parameter) || !ParameterIsPassByValue(parameter));
		}
	}
}
