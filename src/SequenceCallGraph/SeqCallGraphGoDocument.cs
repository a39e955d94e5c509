/*
 * Diagram document for the call graph: nodes built from sequence information, joined by labeled
 * links that stand for call steps. InsertNewNode creates the node class for a NodeTypes value and
 * adds it; AddLink and AddRecursiveLink attach links to ports chosen by the graph direction, and
 * setting GraphDirection reattaches every existing link by the same rules. SeqCallGraphUpdater
 * must be set before links are added, because a node with many outgoing links flags extra node
 * spacing through it. Page setup is shared with SequenceCallGraphDocument as the default for later
 * documents.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using Northwoods.Go;

namespace SeqEdit.SequenceCallGraph
{
	[Serializable]
	public sealed class SeqCallGraphGoDocument : GoDocument
	{
		/// <summary>
		/// Compared with a node's outgoing link count before a new link is added: 11 existing links
		/// exceed it, so the 12th link from one node is the first to request more space.
		/// </summary>
		private const int cMaximumChildrenBeforeIncreasingNodeSpace = 10;
		/// <summary>
		/// Not serialized, so a deserialized document holds null here until it is set.
		/// </summary>
		[NonSerialized] PageSetupInfo mPageSetupInfo;


		private GraphDirectionOptions mGraphDirection;
		[NonSerialized] private SeqCallGraphUpdater mSeqCallGraphUpdater;

		public PageSetupInfo PageSetupInformation
		{
			get
			{
				return mPageSetupInfo;
			}
			set
			{
				// Also becomes the default that the constructor copies into later documents.
				mPageSetupInfo = value;
				SequenceCallGraphDocument.DefaultPageSetupInfo = value;
			}
		}

		public GraphDirectionOptions GraphDirection
		{
			get
			{
				return mGraphDirection;
			}

			set
			{
				// Links are reattached only when the direction really changes.
				if (value != mGraphDirection)
				{
					mGraphDirection = value;
					RepositionLinks();
				}
			}
		}

		public SeqCallGraphUpdater SeqCallGraphUpdater
		{
			get
			{
				return mSeqCallGraphUpdater;
			}

			set
			{
				mSeqCallGraphUpdater = value;
			}
		}

		public SeqCallGraphGoDocument()
		{
			// we'll usually want to keep parts of the selection after SerializeTo (as well as after clipboard operations)
			base.MaintainsPartID = true;
			LinksLayer = Layers.CreateNewLayerBefore(null as GoLayer);

			base.IsModified = false;
			AllowLink = false;
			AllowEdit = true;
			AllowMove = true;
			AllowReshape = true;
			AllowResize = true;
			AllowSelect = true;

			mPageSetupInfo						= SequenceCallGraphDocument.DefaultPageSetupInfo;
		}

		/// <summary>
		/// Only the by-expression and invalid node types also receive the call-step information;
		/// the rest are built from the sequence information alone.
		/// </summary>
		public NormalNode InsertNewNode(NodeTypes nodeType,TSSequenceInfo sequenceInfo,SeqCallStepInfo seqCallStepInfo)
		{
			NormalNode newNode = null;

			switch (nodeType)
			{
				case NodeTypes.Normal:
					NormalNode normalNode					= new NormalNode();
					normalNode.UpdateNode(sequenceInfo);
					newNode									= normalNode;
					break;
				case NodeTypes.NewThread:
					NewThreadNode newThreadNode				= new NewThreadNode();
					newThreadNode.UpdateNode(sequenceInfo);
					newNode									= newThreadNode;
					break;
				case NodeTypes.NewExecution:
					NewExecutionNode newExecutionNode		= new NewExecutionNode();
					newExecutionNode.UpdateNode(sequenceInfo);
					newNode									= newExecutionNode;
					break;
				case NodeTypes.RemoteExecution:
					RemoteCallNode remoteCallNode			= new RemoteCallNode();
					remoteCallNode.UpdateNode(sequenceInfo);
					newNode									= remoteCallNode;
					break;

                // Variable Reference Nodes
				case NodeTypes.ByExp_Normal:
					ByExp_NormalNode byExpNode					= new ByExp_NormalNode();
					byExpNode.UpdateNode(sequenceInfo, seqCallStepInfo);
					newNode										= byExpNode;
					break;

                // Invalid Nodes
				case NodeTypes.InvalidNode_SequenceFileNotFound:
					FileNotFoundNode	badNode					= new FileNotFoundNode();
					badNode.UpdateNode(sequenceInfo, seqCallStepInfo);
					newNode										= badNode;
                    break;
				case NodeTypes.InvalidNode_SequenceNotFound:
					SequenceNotFoundNode	missingSeqNode		= new SequenceNotFoundNode();
					missingSeqNode.UpdateNode(sequenceInfo, seqCallStepInfo);
					newNode										= missingSeqNode;
					break;
				default:
					Debug.Assert(false);
					break;
			}

			Add(newNode);

			return newNode;
		}

		public void AddLink(NormalNode node1, NormalNode node2, SeqCallStepInfo stepInfo)
		{
			// The link is numbered by the source node's outgoing count before this link, so a
			// node's first link gets 0. A target with a negative index takes the same number,
			// keeping the position of the first link that reached it.
			TSLabeledNormalLink link = new TSLabeledNormalLink(stepInfo, node1.DestinationLinks.Count);
			if (node2.Index < 0)
				node2.Index = node1.DestinationLinks.Count;

			// Vertical graphs run from bottom port to top port and horizontal ones from right port
			// to left port, as RepositionLinks does.
			if (IsVerticalLayout)
			{
				link.FromPort = node1.BottomPort;
				link.ToPort = node2.TopPort;
			}
			else
			{
				link.FromPort = node1.RightPort;
				link.ToPort = node2.LeftPort;
			}

			if (node1.DestinationLinks.Count > cMaximumChildrenBeforeIncreasingNodeSpace)
				SeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo.IncreaseNodeSpace	= true;

			Add(link);
			link.CalculateStroke();
		}

        /// <summary>
        /// Self-calls leave and re-enter the same side port, right in a vertical layout and top in
        /// a horizontal one, away from the ports used by ordinary links.
        /// </summary>
        public void AddRecursiveLink(NormalNode node1, NormalNode node2, SeqCallStepInfo stepInfo)
		{
            TSLabeledNormalLink link = new TSLabeledNormalLink(stepInfo, node1.DestinationLinks.Count);

            if (node2.Index < 0)
				node2.Index = node1.DestinationLinks.Count;

			if (IsVerticalLayout)
			{
                link.FromPort = node1.RightPort;
                link.ToPort = node2.RightPort;
			}
			else
			{
				link.FromPort = node1.TopPort;
				link.ToPort = node2.TopPort;
			}

			if (node1.DestinationLinks.Count > cMaximumChildrenBeforeIncreasingNodeSpace)
				SeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo.IncreaseNodeSpace	= true;

			Add(link);

            // Curve settings are applied before CalculateStroke so the stroke is built with them.
            link.Curviness      = 15.0f;
            link.Orthogonal     = true;

            link.CalculateStroke();
        }

		public bool IsVerticalLayout
		{
			get
			{
				return mGraphDirection == GraphDirectionOptions.Vertical;
			}
		}

		/// <summary>
		/// Treats a link whose ends are the same node as recursive and gives both ends that node's
		/// side port; both ends are cast to GoTextNode to reach their ports.
		/// </summary>
		private void RepositionLinks()
		{
			foreach (GoObject obj in this)
			{	
				TSLabeledNormalLink link							= obj as TSLabeledNormalLink;

				if (link != null)
				{
					bool isRecursiveCall						= link.FromNode.Equals(link.ToNode);

					if (IsVerticalLayout)
					{
						link.FromPort							= isRecursiveCall ? (link.FromNode as GoTextNode).RightPort : (link.FromNode as GoTextNode).BottomPort;
						link.ToPort								= isRecursiveCall ? (link.FromNode as GoTextNode).RightPort : (link.ToNode as GoTextNode).TopPort;
					}
					else
					{
						link.FromPort							= isRecursiveCall ? (link.FromNode as GoTextNode).TopPort : (link.FromNode as GoTextNode).RightPort;
						link.ToPort								= isRecursiveCall ? (link.FromNode as GoTextNode).TopPort : (link.ToNode as GoTextNode).LeftPort;
					}
				}
			}
		}
	}
}
