/*
 * Declares the enumerations that classify sequence call graph nodes and links and that choose the
 * graph direction, the layout and which sequences to display. Two node kinds mark a missing
 * sequence file or sequence. Each of the four link call styles has a ByExp_ variant, and one
 * further link kind covers multiple sequence calls.
 */
using Northwoods.Go;

namespace SeqEdit.SequenceCallGraph
{
    #region NodeTypes
    public enum NodeTypes
    {
        Normal,
        NewThread,
        NewExecution,
        RemoteExecution,
        ByExp_Normal,
        InvalidNode_SequenceFileNotFound,
        InvalidNode_SequenceNotFound
    }
    #endregion

    #region LinkTypes
    public enum LinkTypes
    {
        Normal,
        NewThread,
        NewExecution,
        Remote,
        ByExp_Normal,
        ByExp_NewThread,
        ByExp_NewExecution,
        ByExp_Remote,
        MultipleSequenceCalls
    }
    #endregion

    #region GraphDirectionOptions
    public enum GraphDirectionOptions
    {
        Horizontal,
        Vertical
    }
    #endregion

    #region GraphLayoutOptions
    public enum GraphLayoutOptions
    {
        LayeredDigraphLayout,
        TreeLayout
    }
    #endregion

    #region SequenceCallDisplayType
    public enum SequenceCallDisplayType
    {
        SelectedSequences,
        AllSequencesInSequenceFile,
        DisplayUsingProcessModel,
        DontDisplay,
        DisplayUsingSequenceFile
    }
    #endregion    
}
