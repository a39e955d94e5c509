using System;
using System.Collections.Generic;
using System.Linq;
using Northwoods.Go;
using Northwoods.Go.Layout;

namespace SeqEdit.SequenceCallGraph
{
  [Serializable]
  public class TSTreeLayout : GoLayoutTree
  {
    /// <summary>
    /// Nodes forced into Roots even when the base search would not treat them as roots.
    /// </summary>
    List<NormalNode> mPossibleRootNodes;

    public TSTreeLayout(List<NormalNode> possibleRootNodes)
    {
      mPossibleRootNodes = possibleRootNodes;
    }

    /// <summary>
    /// Make sure that all the possible root nodes are added to the roots list we are using
    /// </summary>
    protected override void FindRoots()
    {
      // Extra roots are appended after the base search, and duplicates are skipped so no tree is
      // laid out twice.
      base.FindRoots();
      foreach(NormalNode node in mPossibleRootNodes)
      {
        if (!Roots.Contains(node))
        {
          Roots.Add(node);
        }
      }
    }

    protected override void AssignTreeNodeValues(GoLayoutTreeNode treeNode)
    {
      base.AssignTreeNodeValues(treeNode);
    }
  }
}
