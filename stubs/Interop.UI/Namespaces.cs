// Stand-in namespace markers for engine UI assemblies that src/ imports without naming a type from them.
namespace NationalInstruments.TestStand.Interop.UI.AxControls
{
    internal static class NamespaceMarker { }
}

namespace NationalInstruments.TestStand.Interop.TSAxUI
{
    internal static class NamespaceMarker { }
}

namespace NationalInstruments.TestStand.Interop.AxControls.NIStepTypeControls
{
    internal static class NamespaceMarker { }
}
