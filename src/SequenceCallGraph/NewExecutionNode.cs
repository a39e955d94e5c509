using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using System.Windows.Forms;
using Northwoods.Go;

namespace SeqEdit.SequenceCallGraph
{
}
