// Stand-in for the test engine core API (namespace marker).
namespace NationalInstruments.TestStand.Interop.API
{
}
