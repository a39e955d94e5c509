/*
 * Finds a parameter's position among its module's parameters and uses it to give unnamed
 * parameters a display name. DllParameterUtils walks up three Parent levels from a CVI or DLL
 * parameter to its module, then counts through the module's Parameters until it reaches the same
 * object. ParameterNamePropertySpecifier calls this when the base name reads "_notNamed" and puts
 * the index into a translated template.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using ICollection = System.Collections.ICollection;
using IEnumerator = System.Collections.IEnumerator;

namespace SeqEdit
{
	/// <summary>
	/// This class contains functionality common to finding the index of a CVIParameter
	/// object or a DllParameter object.
	/// </summary>
	internal static class DllParameterUtils
	{
		/// <summary>
		/// Returns -1 for any object that is neither a CVIParameter nor a DllParameter.
		/// </summary>
		public static int GetParameterIndex(PropertyObject paramObject)
		{
			if (paramObject is CVIParameter)
			{
				return GetParameterIndex(paramObject as CVIParameter);
			}
			
			if (paramObject is DllParameter)
			{
				return GetParameterIndex(paramObject as DllParameter);
			}
			return -1;
		}

		public static CVIModule GetParameterModule(CVIParameter parameter)
		{
			CVIModule module = null;
			// The parameter's parent is the function object, whose parent is the modules object,
			// whose parent must be the module. A missing link, or a top parent of another type,
			// yields null.
			PropertyObject functionObject = parameter.AsCommonCParameter().AsPropertyObject().Parent;
			if (functionObject != null)
			{
				PropertyObject modulesObject = functionObject.Parent;
				if (modulesObject != null)
				{
					module = modulesObject.Parent as CVIModule;
				}
			}
			return module;
		}

		public static DllModule GetParameterModule(DllParameter parameter)
		{
			DllModule module = null;
			PropertyObject functionObject = parameter.AsCommonCParameter().AsPropertyObject().Parent;
			if (functionObject != null)
			{
				PropertyObject modulesObject = functionObject.Parent;
				if (modulesObject != null)
				{
					module = modulesObject.Parent as DllModule;
				}
			}
			return module;
		}
		
		public static int GetParameterIndex(CVIParameter parameter)
		{
			int index = -1;
			CVIModule module = GetParameterModule(parameter);
			if (module != null)
			{
				int i = 0;
				// Matches by reference, counting from 0 for the first entry. If the parameter has
				// no module or is not found in it, the index stays -1.
				foreach (CVIParameter p in module.Parameters)
				{
					if (p == parameter) 
					{
						index = i;
						break;
					}
					++i;
				}
			}
			return index;
		}

		public static int GetParameterIndex(DllParameter parameter)
		{
			int index = -1;
			DllModule module = GetParameterModule(parameter);
			if (module != null)
			{
				int i = 0;
				foreach (DllParameter p in module.Parameters)
				{
					if (p == parameter) 
					{
						index = i;
						break;
					}
					++i;
				}
			}
			return index;
		}
	}

	internal class ParameterNamePropertySpecifier : CommonCParameterParameterNamePropertySpecifier
	{
		private ITranslator mTranslator;
		public ParameterNamePropertySpecifier(ITranslator translator)
		{
			mTranslator = translator;
		}

		public override object GetValue(object rootObject)
		{
			PropertyObject parameter = rootObject as PropertyObject;
			string defName = base.GetValue(parameter) as string;
			if (defName == "_notNamed")
			{
				int paramIndex = DllParameterUtils.GetParameterIndex(parameter);
				// The %1 in the translated DEFAULT_ARG_NAME text is replaced with the index as
				// formatted by MiscUtil.IntToString, so the parameter at index 2 gets that
				// template filled with 2.
				defName = mTranslator.Translate("DEFAULT_ARG_NAME").Replace("%1", MiscUtil.IntToString(paramIndex, true));
			}
			return defName;
		}
	}
}
