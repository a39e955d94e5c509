/*
 * Holds the sequence name and an index for one execution entry point; the constructor sets both,
 * but they are public fields that any caller can change later.
 */
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Utility;

namespace SeqEdit
{
    public class ExecutionEntryPointInfo
    {
        public string mSequenceName;        // Sequence name
        public int mIndex;
        // Constructor

        public ExecutionEntryPointInfo(string sequenceName, int index)
        {
            mSequenceName = sequenceName;
            mIndex = index;
        }
    }
}
