// The editor's saved tree expansion of one call frame (thread or sequence context), so a frame shows again as the user left it.
using NationalInstruments.TestStand.TSDotNetUIControls;
using DragonNetExpandedState = NationalInstruments.TestStand.Shared.TSDotNetLib.DragonNet.ExpandedState;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    /// <summary>
    /// The expansion of a variables view for one frame, keyed by the frame's id.
    /// </summary>
    public class FrameExpandedState
    {
        private readonly int mFrameID;
        private readonly VariablesViewNet.ExpandedState mExpandedState;

        public FrameExpandedState(int frameID, VariablesViewNet.ExpandedState expandedState)
        {
            mFrameID = frameID;
            mExpandedState = expandedState;
        }

        public int FrameID
        {
            get { return mFrameID; }
        }

        public VariablesViewNet.ExpandedState ExpandedState
        {
            get { return mExpandedState; }
        }
    }

    /// <summary>
    /// The expansion of a property panel for one frame, keyed by the frame's id.
    /// </summary>
    public class FrameExpandedStateEx
    {
        private readonly int mFrameID;
        private readonly DragonNetExpandedState mExpandedState;

        public FrameExpandedStateEx(int frameID, DragonNetExpandedState expandedState)
        {
            mFrameID = frameID;
            mExpandedState = expandedState;
        }

        public int FrameID
        {
            get { return mFrameID; }
        }

        public DragonNetExpandedState ExpandedState
        {
            get { return mExpandedState; }
        }
    }
}
