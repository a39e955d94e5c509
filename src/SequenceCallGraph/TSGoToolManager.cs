using System;
using System.Windows.Forms;
using Northwoods.Go;
using NationalInstruments.TestStand.Interop.API;

namespace SeqEdit.SequenceCallGraph
{
	[Serializable]
	public class TSGoToolManager : GoToolManager
	{
		private System.Windows.Forms.Cursor mCurrentCursor;
		private System.Drawing.PointF mOrigin = new System.Drawing.PointF(0, 0);
		public TSGoToolManager(SeqCallGraphGoView view)
			: base(view)
		{
		}
		/// <summary>
		/// Left-button presses with Shift held, or any left press while editing is off, start a
		/// pan: remember the press point and the cursor so mouse-up can put the cursor back.
		/// </summary>
		public override void DoMouseDown()
		{
			if (this.LastInput.MouseEventArgs.Button == System.Windows.Forms.MouseButtons.Left)
			{
				if (this.LastInput.Shift || !SequenceCallGraphDocument.AllowEditing)
                {
					this.mOrigin = new System.Drawing.PointF(this.LastInput.MouseEventArgs.X, this.LastInput.MouseEventArgs.Y);
					this.mCurrentCursor = this.View.Cursor;
					this.View.Cursor = Cursors.Hand;
				}
			}
			// The base tool still gets the press after a pan starts, so selection by click keeps
			// working.
			base.DoMouseDown();
		}
		/// <summary>
		/// While panning, each move shifts DocPosition by the opposite of the mouse delta, so the
		/// content follows the pointer. Example: origin (100,50), mouse at (110,45) gives diff
		/// (10,-5), so DocPosition moves by (-10,+5).
		/// </summary>
		public override void DoMouseMove()
		{
			if (this.LastInput.MouseEventArgs.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// This test must match the one in DoMouseDown, or mOrigin may be stale from an
				// earlier drag and the first move jumps.
				if (this.LastInput.Shift || !SequenceCallGraphDocument.AllowEditing)
				{
					// compare the mouse position to the last mouse position
					System.Drawing.PointF diff = new System.Drawing.PointF(this.LastInput.MouseEventArgs.X - this.mOrigin.X, this.LastInput.MouseEventArgs.Y - this.mOrigin.Y);
					// scroll the document location the same amount
					this.View.DocPosition = new System.Drawing.PointF(this.View.DocPosition.X - diff.X, this.View.DocPosition.Y - diff.Y);
					// update the origin point to the current position
					this.mOrigin = new System.Drawing.PointF(this.LastInput.MouseEventArgs.X, this.LastInput.MouseEventArgs.Y);
				}
				else
				{
					base.DoMouseMove();
				}
			}
			else
			{
				base.DoMouseMove();
			}
		}
		/// <summary>
		/// Restores the cursor saved on mouse-down. If Shift is pressed or released mid-drag, the
		/// down and up tests disagree and the cursor is either never restored or set from an old
		/// saved value.
		/// </summary>
		public override void DoMouseUp()
		{
			if (this.LastInput.MouseEventArgs.Button == System.Windows.Forms.MouseButtons.Left)
			{
				if (this.LastInput.Shift || !SequenceCallGraphDocument.AllowEditing)
				{
					this.View.Cursor = this.mCurrentCursor;
				}
			}
			base.DoMouseUp();
		}
		/// <summary>
		/// Handled keys return without calling the base. Keys that fall through with break reach
		/// base.DoKeyDown, as do unhandled keys.
		/// </summary>
		public override void DoKeyDown()
		{
			GoInputEventArgs lastInput = this.LastInput;
			Keys key = lastInput.Key;
			switch (key)
			{
				case Keys.F10:
				case Keys.Apps:
					{
						if (this.View.Selection.First != null && (this.View.Selection.First is NormalNode))
						{
							// Apps always opens the menu. F10 opens it only with Shift
							// (Shift+F10). Plain F10 falls through to the base.
							if (lastInput.Key != Keys.F10 || lastInput.Shift)
							{
								NormalNode normalNode = this.View.Selection.First as NormalNode;
								// Nodes for missing files or sequences get no context menu, but
								// the key is still consumed.
								if (!(normalNode is FileNotFoundNode) && !(normalNode is SequenceNotFoundNode))
								{
									System.Drawing.Point location = this.View.ConvertDocToView(normalNode.Location);
									SequenceCallGraphDocument documentOwner = ((SeqCallGraphGoView)this.View).DocumentOwner;
									// Toolbar item states are refreshed first so the menu shows
									// enabled items that match the current selection.
									documentOwner.UpdateToolbarItemsState();
									string menu = (normalNode is ByExp_NormalNode) ? "SEQCALLGRAPH_GRAPH_EXPRESSION_NODE_CONTEXT_MENU" : "SEQCALLGRAPH_GRAPH_NODE_CONTEXT_MENU";
									MainForm.GetMainForm().mMenuManager.ShowContextMenu(documentOwner.ToolbarManager, this.View, menu, this.View.PointToScreen(location));
								}
								return;
							}
						}
						break;
					}
				// Enter acts like a double-click on the first selected node, or on a link if no
				// node is selected.
				case Keys.Return:
					{
						if (this.View.Selection.First != null)
						{
							NormalNode normalNode2 = this.View.Selection.First as NormalNode;
							if (normalNode2 != null)
							{
								normalNode2.OnDoubleClick(lastInput, this.View);
								return;
							}
							else
							{
								TSLabeledNormalLink tsLabeledNormalLink = this.View.Selection.First as TSLabeledNormalLink;
								if (tsLabeledNormalLink != null)
								{
									tsLabeledNormalLink.OnDoubleClick(lastInput, this.View);
									return;
								}
							}
						}
						break;
					}
				case Keys.End:
					{
						this.SelectLastNode();
						return;
					}
				// Home selects the updater's root node and scrolls to it; RootNode is assumed
				// non-null.
				case Keys.Home:
					{
						SeqCallGraphUpdater seqCallGraphUpdater = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
						this.View.Selection.Clear();
						this.View.Selection.Add(seqCallGraphUpdater.RootNode);
						this.View.ScrollRectangleToVisible(seqCallGraphUpdater.RootNode.Bounds);
						return;
					}
				// Expand and Collapse apply to every selected NormalNode, not only the first.
				case Keys.Add:
					if (this.View.Selection.First != null)
					{
						foreach (GoObject goObject in this.View.Selection)
						{
							NormalNode normalNode3 = goObject as NormalNode;
							if (normalNode3 != null)
							{
								normalNode3.Expand();
							}
						}
						return;
					}
					break;
				case Keys.Subtract:
					if (this.View.Selection.First != null)
					{
						foreach (GoObject goObject2 in this.View.Selection)
						{
							NormalNode normalNode4 = goObject2 as NormalNode;
							if (normalNode4 != null)
							{
								normalNode4.Collapse();
							}
						}
						return;
					}
					break;
				case Keys.Multiply:
					{
						SeqCallGraphUpdater seqCallGraphUpdater2 = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
						seqCallGraphUpdater2.ExpandAll();
						return;
					}
				case Keys.Divide:
					{
						SeqCallGraphUpdater seqCallGraphUpdater3 = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
						seqCallGraphUpdater3.CollapseAll();
						return;
					}
				// Arrow keys navigate only when the first selected object is a NormalNode;
				// otherwise the base handles them.
				case Keys.Down:
					if (this.View.Selection.First != null && (this.View.Selection.First is NormalNode))
					{
						this.MoveDown(this.View.Selection.First as NormalNode);
						return;
					}
					break;
				case Keys.Left:
					if (this.View.Selection.First != null && (this.View.Selection.First is NormalNode))
					{
						this.MoveLeft(this.View.Selection.First as NormalNode);
						return;
					}
					break;
				case Keys.Right:
					if (this.View.Selection.First != null && (this.View.Selection.First is NormalNode))
					{
						this.MoveRight(this.View.Selection.First as NormalNode);
						return;
					}
					break;
				case Keys.Up:
					if (this.View.Selection.First != null && (this.View.Selection.First is NormalNode))
					{
						this.MoveUp(this.View.Selection.First as NormalNode);
						return;
					}
					break;
			}
			base.DoKeyDown();
		}
		/// <summary>
		/// Among visible siblings under parentNode at the same BFS depth, returns the nearest one
		/// below startingNode. Ties in Y go to the leftmost. A node on the same row qualifies only
		/// if it is to the right, and then it wins over the rest. Returns null if none qualifies.
		/// </summary>
		private static NormalNode SelectSiblingBelow(NormalNode parentNode, NormalNode startingNode)
		{
			NormalNode result = null;
			foreach (NormalNode normalNode in parentNode.Destinations)
			{
				if (normalNode.Visible && normalNode != startingNode && normalNode.BFSNodeDistance == startingNode.BFSNodeDistance)
				{
					if (normalNode.Bounds.Y >= startingNode.Bounds.Y)
					{
						if (normalNode.Bounds.Y == startingNode.Bounds.Y)
						{
							if (normalNode.Bounds.X > startingNode.Bounds.X)
							{
								result = normalNode;
							}
						}
						else if (result == null)
						{
							result = normalNode;
						}
						else if (normalNode.Bounds.Y == result.Bounds.Y)
						{
							if (normalNode.Bounds.X < result.Bounds.X)
							{
								result = normalNode;
							}
						}
						else if (normalNode.Bounds.Y < result.Bounds.Y)
						{
							result = normalNode;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// In the vertical layout Down moves to a child. In the horizontal layout it moves to a
		/// sibling below, then to a sibling under another source.
		/// </summary>
		private void MoveDown(NormalNode startingNode)
		{
			// get the seqcallgraph updater
			SeqCallGraphUpdater seqCallGraphUpdater = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
			if (seqCallGraphUpdater.GraphDirection == GraphDirectionOptions.Vertical)
			{
				// if the current node is the parent
				if (startingNode != null)
				{
					// if it has destinations
					if (startingNode.Destinations.Count > 0)
					{
						// search for the node that is farthest to the left on the level below it
						NormalNode nextNodeBelow = null;
						foreach (NormalNode node in startingNode.Destinations)
						{
							if (node.Visible && node != startingNode)
							{
								// The first visible child is taken as is. Later ones replace it
								// only at the same depth and further left, or at a smaller depth
								// and lower on screen.
								if (nextNodeBelow is null)
								{
									nextNodeBelow = node;
								}
								else if (node.BFSNodeDistance == nextNodeBelow.BFSNodeDistance)
								{
									if (node.Bounds.X < nextNodeBelow.Bounds.X)
									{
										nextNodeBelow = node;
									}
								}
								else if (node.BFSNodeDistance < nextNodeBelow.BFSNodeDistance)
								{
									if (node.Bounds.Y > startingNode.Bounds.Y)
									{
										nextNodeBelow = node;
									}
								}
							}
						}
						// if we found a node below this one
						if (nextNodeBelow != null)
						{
							// clear the current selection
							View.Selection.Clear();
							// select the node
							View.Selection.Add(nextNodeBelow);
							// scroll so that the selected node is in view
							View.ScrollRectangleToVisible(nextNodeBelow.Bounds);
							return;
						}
					}
				}
			}
			else
			{
				// get the parent of the current node
				NormalNode parentNode = startingNode.BFSParentNode;
                // if the current node has a parent
				if (parentNode != null)
				{
					// try and find a sibling on the same level below it
					NormalNode sibling = TSGoToolManager.SelectSiblingBelow(parentNode, startingNode);
					// if no sibling was found look under another source of this node
					if (sibling is null)
					{
						// find a source of this node that is not its parent
						if (startingNode.Sources.Count > 0)
						{
							// Only the first source that differs from the BFS parent is tried as a
							// second parent.
							NormalNode cousinParent = null;
							foreach (NormalNode node in startingNode.Sources)
							{
								if (node != parentNode)
								{
									cousinParent = node;
									break;
								}
							}
							// if we found a node that is not the parent then search for its sibling below
							if (cousinParent != null)
							{
								sibling = TSGoToolManager.SelectSiblingBelow(cousinParent, startingNode);
							}
						}
					}
					// if we found a node below this one
					if (sibling != null)
					{
						// clear the current selection
						View.Selection.Clear();
						// select the node
						View.Selection.Add(sibling);
						// scroll so that the selected node is in view
						View.ScrollRectangleToVisible(sibling.Bounds);
					}
				}
			}
		}
		/// <summary>
		/// In the vertical layout Left moves to a parent. In the horizontal layout it moves to the
		/// nearest same-depth sibling to the left.
		/// </summary>
		private void MoveLeft(NormalNode startingNode)
		{
			// get the seqcallgraph updater
			SeqCallGraphUpdater seqCallGraphUpdater = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
			if (seqCallGraphUpdater.GraphDirection == GraphDirectionOptions.Vertical)
			{
				// if the current node is the parent
				if (startingNode != null)
				{
					// if it has sources
					if (startingNode.Sources.Count > 0)
					{
						// search the sources for the deepest node to the left of this one
						NormalNode nextNodeLeft = null;
						foreach (NormalNode node in startingNode.Sources)
						{
							if (node.Visible && node != startingNode)
							{
								// Once a candidate exists, a source replaces it only if it is
								// deeper and also left of startingNode. The first visible source
								// is accepted without the position check.
								if (nextNodeLeft != null)
								{
									if (node.BFSNodeDistance <= nextNodeLeft.BFSNodeDistance)
									{
										continue;
									}
									if (!(node.Bounds.X < startingNode.Bounds.X))
									{
										continue;
									}
								}
								nextNodeLeft = node;
							}
						}
						// if we found a node to the left of this one
						if (nextNodeLeft != null)
						{
							// clear the current selection
							View.Selection.Clear();
							// select the node
							View.Selection.Add(nextNodeLeft);
							// scroll so that the selected node is in view
							View.ScrollRectangleToVisible(nextNodeLeft.Bounds);
							return;
						}
					}
				}
			}
			else
			{
				// get the parent of the current node
				NormalNode parentNode = startingNode.BFSParentNode;
				// if the current node has a parent
				if (parentNode != null)
				{
					// search for the nearest sibling to the left of this node
					NormalNode lastLeftSibling = null;
					// check the destination list of the parent
					foreach (NormalNode node in parentNode.Destinations)
					{
						if (node.Visible && node != startingNode && (node.BFSNodeDistance == startingNode.BFSNodeDistance))
						{
							// if the node is displayed at or to the left of the current node
							if (node.Bounds.X <= startingNode.Bounds.X)
							{
								// and if the node is at the same x value
								if (node.Bounds.X == startingNode.Bounds.X)
								{
									// set the last item to the node if the node is below the item we are moving from
									if (node.Bounds.Y > startingNode.Bounds.Y)
									{
										lastLeftSibling = node;
									}
								} else if (lastLeftSibling is null)
								// and the last left node is null
								{
									// set the last left node
									lastLeftSibling = node;
								}
								// else if the node is at the same x value as the last left node then check the y values
								else if (node.Bounds.X == lastLeftSibling.Bounds.X)
								{
									// set the last left node to be the node above it
									if (node.Bounds.Y < lastLeftSibling.Bounds.Y)
									{
										lastLeftSibling = node;
									}
								}
								// if the node is to the right of the last
								else if (node.Bounds.X > lastLeftSibling.Bounds.X)
								{
									// save this node
									lastLeftSibling = node;
								}
							}
						}
					}
					// if we found a node to the left of this one
					if (lastLeftSibling != null)
					{
						// clear the current selection
						View.Selection.Clear();
						// select the node
						View.Selection.Add(lastLeftSibling);
						// scroll so that the selected node is in view
						View.ScrollRectangleToVisible(lastLeftSibling.Bounds);
					}
				}
			}
		}
		/// <summary>
		/// This is the horizontal counterpart of SelectSiblingBelow with X and Y swapped. It picks
		/// the nearest sibling to the right, with ties in X going to the lower node. A sibling in
		/// the same column qualifies only if it lies above.
		/// </summary>
		private static NormalNode SelectRightSibling(NormalNode parentNode, NormalNode startingNode)
		{
			NormalNode result = null;
			foreach (NormalNode normalNode in parentNode.Destinations)
			{
				if (normalNode.Visible && normalNode != startingNode && normalNode.BFSNodeDistance == startingNode.BFSNodeDistance)
				{
					if (normalNode.Bounds.X >= startingNode.Bounds.X)
					{
						if (normalNode.Bounds.X == startingNode.Bounds.X)
						{
							if (normalNode.Bounds.Y < startingNode.Bounds.Y)
							{
								result = normalNode;
							}
						}
						else if (result == null)
						{
							result = normalNode;
						}
						else if (normalNode.Bounds.X == result.Bounds.X)
						{
							if (normalNode.Bounds.Y > result.Bounds.Y)
							{
								result = normalNode;
							}
						}
						else if (normalNode.Bounds.X < result.Bounds.X)
						{
							result = normalNode;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// In the vertical layout Right moves to the topmost child at the first visible depth
		/// found. Children shallower than startingNode are skipped.
		/// </summary>
		private void MoveRight(NormalNode startingNode)
		{
			// get the seqcallgraph updater
			SeqCallGraphUpdater seqCallGraphUpdater = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
			if (seqCallGraphUpdater.GraphDirection == GraphDirectionOptions.Vertical)
			{
				// if the current node is the parent
				if (startingNode != null)
				{
					// if it has destinations
					if (startingNode.Destinations.Count > 0)
					{
						// search for the topmost node on the nearest level below it
						NormalNode nextNodeRight = null;
						foreach (NormalNode node in startingNode.Destinations)
						{
							if (node.Visible && node != startingNode && node.BFSNodeDistance >= startingNode.BFSNodeDistance)
							{
								if (nextNodeRight is null)
								{
									nextNodeRight = node;
								}
								else if (node.BFSNodeDistance == nextNodeRight.BFSNodeDistance)
								{
									if (node.Bounds.Y < nextNodeRight.Bounds.Y)
									{
										nextNodeRight = node;
									}
								}
							}
						}
						// if we found a node to the right of this one
						if (nextNodeRight != null)
						{
							// clear the current selection
							View.Selection.Clear();
							// select the node
							View.Selection.Add(nextNodeRight);
							// scroll so that the selected node is in view
							View.ScrollRectangleToVisible(nextNodeRight.Bounds);
							return;
						}
					}
				}
			}
			else
			{
				// get the parent of the current node
				NormalNode parentNode = startingNode.BFSParentNode;
				// if the current node has a parent
				if (parentNode != null)
				{
					// try and find a sibling at same depth to the right of this one
					NormalNode lastRightSibling = TSGoToolManager.SelectRightSibling(parentNode, startingNode);
					// if we could not find a sibling to the right then look under another source of this node
					if (lastRightSibling is null)
					{
						// find a source of this node that is not its parent
						if (startingNode.Sources.Count > 0)
						{
							NormalNode cousinParent = null;
							foreach (NormalNode node in startingNode.Sources)
							{
								if (node != parentNode)
								{
									cousinParent = node;
									break;
								}
							}
							// if we found a node that is not the parent then search for its sibling to the right
							if (cousinParent != null)
							{
								lastRightSibling = TSGoToolManager.SelectRightSibling(cousinParent, startingNode);
							}
						}
					}
					// if we found a node to the right of this one
					if (lastRightSibling != null)
					{
						// clear the current selection
						View.Selection.Clear();
						// select the node
						View.Selection.Add(lastRightSibling);
						// scroll so that the selected node is in view
						View.ScrollRectangleToVisible(lastRightSibling.Bounds);
					}
				}
			}
		}
		/// <summary>
		/// This mirrors MoveLeft with the Y axis: in the vertical layout it goes to a parent,
		/// otherwise to the nearest same-depth sibling above.
		/// </summary>
		private void MoveUp(NormalNode startingNode)
		{
			// get the seqcallgraph updater
			SeqCallGraphUpdater seqCallGraphUpdater = ((SeqCallGraphGoDocument)this.View.Document).SeqCallGraphUpdater;
			if (seqCallGraphUpdater.GraphDirection == GraphDirectionOptions.Vertical)
			{
				// if the current node is the parent
				if (startingNode != null)
				{
					// if it has sources
					if (startingNode.Sources.Count > 0)
					{
						// search the sources for the deepest node above this one
						NormalNode lastNodeAbove = null;
						foreach (NormalNode node in startingNode.Sources)
						{
							if (node.Visible && node != startingNode)
							{
								if (lastNodeAbove != null)
								{
									if (node.BFSNodeDistance <= lastNodeAbove.BFSNodeDistance)
									{
										continue; ;
									}
									if (!(node.Bounds.Y < startingNode.Bounds.Y))
									{
										continue; ;
									}
								}
								lastNodeAbove = node;
							}
						}
						// if we found a node above this one
						if (lastNodeAbove != null)
						{
							// clear the current selection
							View.Selection.Clear();
							// select the node
							View.Selection.Add(lastNodeAbove);
							// scroll so that the selected node is in view
							View.ScrollRectangleToVisible(lastNodeAbove.Bounds);
							return;
						}
					}
				}
			}
			else
			{
				// get the parent of the current node
				NormalNode parentNode = startingNode.BFSParentNode;
				// if the current node has a parent
				if (parentNode != null)
				{
					// search for the nearest sibling above this node
					NormalNode siblingAbove = null;
					// check the destination list of the parent
					foreach (NormalNode node in parentNode.Destinations)
					{
						if (node.Visible && node != startingNode && (node.BFSNodeDistance == startingNode.BFSNodeDistance))
						{
							// if the node is displayed at or above the current node
							if (node.Bounds.Y <= startingNode.Bounds.Y)
							{
								// and if the node is at the same y value
								if (node.Bounds.Y == startingNode.Bounds.Y)
								{
									// set the node if the node is left of the item we are moving from
									if (node.Bounds.X < startingNode.Bounds.X)
									{
										siblingAbove = node;
									}
								}
								else if (siblingAbove == null)
								// and the siblingAbove is null
								{
									// set the siblingAbove
									siblingAbove = node;
								}
								// else if the node is at the same y value as the siblingAbove then check the x values
								else if (node.Bounds.Y == siblingAbove.Bounds.Y)
								{
									// set the siblingAbove to be the node to the right of it
									if (node.Bounds.X > siblingAbove.Bounds.X)
									{
										siblingAbove = node;
									}
								}
								// if the node is closer than the siblingAbove replace it
								else if (node.Bounds.Y > siblingAbove.Bounds.Y)
								{
									// save this node
									siblingAbove = node;
								}
							}
						}
					}
					// if we found a node above this one
					if (siblingAbove != null)
					{
						// clear the current selection
						View.Selection.Clear();
						// select the node
						View.Selection.Add(siblingAbove);
						// scroll so that the selected node is in view
						View.ScrollRectangleToVisible(siblingAbove.Bounds);
					}
				}
			}
		}
		/// <summary>
		/// Picks the deepest visible node. Among nodes at equal or lower depth it prefers the one
		/// furthest right (vertical) or lowest (horizontal), so the result can depend on iteration
		/// order.
		/// </summary>
		private void SelectLastNode()
		{
			SeqCallGraphUpdater seqCallGraphUpdater = ((SeqCallGraphGoDocument)View.Document).SeqCallGraphUpdater;
			// find the lowest node on the graph that is farthest to the right
			NormalNode lastNode = null;
			foreach (GoObject goObject in View.Document)
			{
				NormalNode node = goObject as NormalNode;
				if (node != null && node.Visible)
				{
					if (lastNode is null)
					{
						lastNode = node;
					}
					else if (node.BFSNodeDistance > lastNode.BFSNodeDistance)
					{
						lastNode = node;
					}
					else if (seqCallGraphUpdater.GraphDirection == GraphDirectionOptions.Vertical)
					{
						if (node.Bounds.X > lastNode.Bounds.X)
						{
							lastNode = node;
						}
					}
					else
					{
						if (node.Bounds.Y > lastNode.Bounds.Y)
						{
							lastNode = node;
						}
					}
				}
			}
			// if we found a last node
			if (lastNode != null)
			{
				// clear the current selection
				View.Selection.Clear();
				// select the node
				View.Selection.Add(lastNode);
				// scroll so that the selected node is in view
				View.ScrollRectangleToVisible(lastNode.Bounds);
			}
		}
	}
}
