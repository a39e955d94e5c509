using

System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.TSUtils;
using System.Windows.Forms;
using Northwoods.Go;

namespace SeqEdit.SequenceCallGraph
{
}
