// Stand-in for the type controls library: how a property object's type and value are shown.
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetTypeControls
{
    public static class TypeDisplay
    {
        public static string GetTypeDisplayString(PropertyObject po)
        {
            if (po == null)
                return "";
            string displayType, displayValue;
            po.GetDisplayNames("", 0, out displayType, out displayValue);
            return displayType ?? "";
        }

        public static string GetValueDisplayString(PropertyObject po)
        {
            if (po == null)
                return "";
            string displayType, displayValue;
            po.GetDisplayNames("", 0, out displayType, out displayValue);
            return displayValue ?? "";
        }
    }
}
