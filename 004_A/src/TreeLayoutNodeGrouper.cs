/*
 * Lets a tree layout handle nodes that have several parents. Before layout, GroupMultiParentNodes
 * takes the first parent of each such node as the group's representative. It hides the other
 * parents and records the whole parent group; if the representative has no in-edge, a dummy root
 * is added above the group. During layout, the placer built by WrapNodePlacer has its processor
 * lay each group out side by side in PreProcess and store the merged shape and a center offset.
 * The wrapped placer then positions the group as one node. PostProcess unfolds the group, returns
 * members to absolute positions and routes edges through bus points, and RestoreGraph unhides
 * everything and removes the dummy roots.
 */
using MultiParentEdgeStyle = zaldaNia.Layout.Tree.MultiParentRoutingStyle;
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Tree;
using zaldaNia.Algorithms.Util;

/// <summary>
/// The grouper and its nested placer, processor and port assignments all work on the fields below.
/// Methods that unhide a group for a calculation hide its non-representative members again before
/// returning, so between calls only representatives are visible.
/// </summary>
internal class TreeLayoutNodeGrouper
{

	/// <summary>
	/// Maps a representative, the first parent of a multi-parent node, to a NodeList of all that
	/// node's parents in in-edge order, the representative included. These keys are the nodes that
	/// PreProcess and PostProcess treat as groups.
	/// </summary>
	private readonly IDictionary<object, object> groupedParents;

	/// <summary>
	/// Every parent of a multi-parent node, representatives included; IsCollapsed tests membership
	/// here.
	/// </summary>
	private readonly IObjectSet collapsedNodes;

	/// <summary>
	/// Merged group shape per representative, written in PreProcess and returned by
	/// NodeShapeDataProvider in place of the node's own shape.
	/// </summary>
	private readonly HashMap nodeShapes;

	/// <summary>
	/// Holds the non-representative parents hidden; many methods below change its state for a
	/// moment and put it back.
	/// </summary>
	private readonly LayoutGraphHider hider;

	/// <summary>
	/// Every node visited by the grouping pass maps to true; GetRepresentative sends nodes without
	/// that mark to a neighbour.
	/// </summary>
	private readonly IDictionary<object, object> originalNodes;

	/// <summary>
	/// Shift of a representative inside its merged shape, set in PreProcess; GetNodeOffset answers
	/// the origin for nodes without an entry.
	/// </summary>
	private readonly IDictionary<object, object> nodeOffsets;

	/// <summary>
	/// Created only when a group's representative has no in-edge, one for each such group.
	/// </summary>
	private readonly NodeList dummyRoots = new NodeList();

	/// <summary>
	/// The node ID provider found on the graph when the wrapper was installed; it stays null if
	/// there was none or no dummy root was needed.
	/// </summary>
	private IDataProvider originalNodeIdProvider;

	/// <summary>
	/// Grouping runs during construction, so the graph is changed as soon as the object exists;
	/// RestoreGraph undoes it.
	/// </summary>
	public TreeLayoutNodeGrouper(LayoutGraph graph)
	{
		groupedParents = new HashMap();
		collapsedNodes = new HashSet();
		nodeShapes = new HashMap();
		originalNodes = new HashMap();
		hider = new LayoutGraphHider(graph);
		nodeOffsets = new HashMap();
		GroupMultiParentNodes(graph);
	}

	internal virtual INodeCursor CreateHiddenNodeCursor()
	{
		return hider.GetHiddenNodeCursor();
	}

	internal virtual IEdgeCursor CreateHiddenEdgeCursor()
	{
		return hider.GetHiddenEdgeCursor();
	}

	/// <summary>
	/// Falls back to a new default descriptor when the node has no graph, the graph has no
	/// descriptor provider, or the provider holds nothing for the node.
	/// </summary>
	internal static MultiParentDescriptor GetMultiParentDescriptor(Node node)
	{
		IDataProvider descriptorProvider = node.Graph == null ? null : node.Graph.GetDataProvider(TreeLayout.MultiParentDescriptorDpKey);
		if (descriptorProvider != null && descriptorProvider.Get(node) != null)
		{
			return (MultiParentDescriptor)descriptorProvider.Get(node);
		}
		return new MultiParentDescriptor();
	}

	/// <summary>
	/// Makes one pass over all nodes. For a node with more than one in-edge, the source of its
	/// first in-edge becomes the representative and every predecessor is marked collapsed. The
	/// other predecessors are queued for hiding and marked visited, so they never start a group
	/// themselves. Example: C with parents A, B, D and first in-edge from A gives the key A with
	/// list [A, B, D]; B and D are hidden after the loop.
	/// </summary>
	public virtual void GroupMultiParentNodes(LayoutGraph graph)
	{
		IObjectSet visited = new HashSet();
		NodeList hiddenParents = new NodeList();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			// The TryAdd runs first, so every node is marked visited, even one with a single
			// parent; a node already marked by an earlier group is skipped.
			if (CollectionExtensions.TryAdd<object>(visited, node) && node.InDegree > 1)
			{
				Node source = node.FirstInEdge.Source;
				INodeCursor predecessorCursor = node.GetPredecessorCursor();
				while (predecessorCursor.Ok)
				{
					Node predecessor = predecessorCursor.Node;
					if (predecessor != source)
					{
						visited.TryAdd(predecessor);
						hiddenParents.Add(predecessor);
					}
					// The representative is collapsed too but stays visible, so the layout sees a
					// single edge from it to the node.
					collapsedNodes.TryAdd(predecessor);
					predecessorCursor.Next();
				}
				// Every child of the representative is marked visited, so none of them can start a
				// group later in this pass.
				INodeCursor successorCursor = source.GetSuccessorCursor();
				while (successorCursor.Ok)
				{
					Node successor = successorCursor.Node;
					visited.TryAdd(successor);
					successorCursor.Next();
				}
				// A representative without an in-edge gets a new dummy root linked to every parent
				// of the group. After this pass every representative therefore has an in-edge,
				// which PreProcess relies on when it takes the representative's first in-edge
				// source as the tree parent.
				if (source.InDegree == 0)
				{
					Node dummyRoot = graph.CreateNode();
					dummyRoots.Add(dummyRoot);
					INodeCursor rootCursor = node.GetPredecessorCursor();
					while (rootCursor.Ok)
					{
						Node target = rootCursor.Node;
						graph.CreateEdge(dummyRoot, target);
						rootCursor.Next();
					}
					visited.TryAdd(dummyRoot);
					if (originalNodeIdProvider == null && graph.GetDataProvider(GroupingKeys.NodeIdDpKey) != null)
					{
						originalNodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
						// Node IDs are looked up through a wrapper, installed once, so each dummy
						// root, which has no original ID, answers with itself. The previous provider
						// is put back in RestoreGraph.
						graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new RootIdDataProvider(this));
					}
				}
				// The children of source were all marked visited above, so no later node in this
				// pass writes this key again.
				groupedParents[source] = new NodeList(node.GetPredecessorCursor());
			}
			// Marks the node as original for GetRepresentative.
			originalNodes[node] = true;
			nodeCursor.Next();
		}
		// Hiding happens once after the loop, so the cursors inside the loop still see every
		// parent.
		hider.Hide(hiddenParents);
	}

	/// <summary>
	/// Siblings with identical neighbourhoods are hidden first, so parallel copies such as A→B→E
	/// and A→C→E count as one path and the graph can pass as a tree. Everything hidden here is
	/// shown again before returning.
	/// </summary>
	public static bool CheckIsTree(LayoutGraph graph)
	{
		LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
		HideDuplicateSiblings(graph, layoutGraphHider);
		bool result = Trees.IsTree(graph);
		layoutGraphHider.UnhideAll();
		return result;
	}

	/// <summary>
	/// Buckets the nodes that have at least one edge by a key of sorted predecessors, sorted
	/// successors and the parent ID from ParentNodeIdDpKey. In each bucket with two or more nodes,
	/// the first node met by the node cursor stays visible as representative and the rest are
	/// hidden. When representativeMap is given, it maps every member of such a bucket, the
	/// representative included, to the representative. Single-node buckets leave the map untouched.
	/// </summary>
	internal static void HideDuplicateSiblings(LayoutGraph graph, LayoutGraphHider siblingHider, INodeMap representativeMap = null)
	{
		HashMap siblingGroups = new HashMap();
		// groupKeys keeps first-seen order, so the second loop handles the buckets in a fixed
		// order.
		ObjectArrayList groupKeys = new ObjectArrayList();
		IDataProvider dataProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node current = nodeCursor.Node;
			if (current.Degree > 0)
			{
				// Without a ParentNodeIdDpKey provider the ID is null for every node, and only the
				// neighbours decide the bucket.
				object parentNodeId = dataProvider?.Get(current);
				SiblingGroupKey key = new SiblingGroupKey(current.GetPredecessorCursor(), current.GetSuccessorCursor(), parentNodeId);
				NodeList nodeList = (NodeList)siblingGroups[key];
				if (nodeList == null)
				{
					nodeList = new NodeList();
					groupKeys.Add(key);
					siblingGroups[key] = nodeList;
				}
				nodeList.Add(current);
			}
			nodeCursor.Next();
		}
		for (int i = 0; i < groupKeys.Count; i++)
		{
			SiblingGroupKey groupKey = (SiblingGroupKey)groupKeys[i];
			NodeList siblings = (NodeList)siblingGroups[groupKey];
			if (siblings.Count <= 1)
			{
				continue;
			}
			INodeCursor siblingCursor = siblings.Nodes();
			Node representative = siblingCursor.Node;
			if (representativeMap != null)
			{
				representativeMap.Set(representative, representative);
			}
			siblingCursor.Next();
			while (siblingCursor.Ok)
			{
				Node sibling = siblingCursor.Node;
				if (representativeMap != null)
				{
					representativeMap.Set(sibling, representative);
				}
				siblingHider.Hide(sibling);
				siblingCursor.Next();
			}
		}
	}

	internal virtual YPoint GetNodeOffset(Node node)
	{
		if (!nodeOffsets.ContainsKey(node))
		{
			return YPoint.Origin;
		}
		return (YPoint)nodeOffsets[node];
	}

	/// <summary>
	/// Returns the box around the group whose representative is node, so node must be a key of
	/// groupedParents. After PreProcess the other members hold positions relative to the
	/// representative, so their absolute position is their stored X/Y plus the representative's
	/// absolute location and group offset. Each box grows by the node halo and, if asked, by node
	/// labels, whose boxes are relative to the node center. Example: the representative at (100,
	/// 50) with offset (5, 0) and a member stored at x 30 give the member x = 135.
	/// </summary>
	public virtual YRectangle ComputeSubtreeBounds(LayoutGraph graph, Node node, Node localRoot, TreeLayout.SubtreeShape subtreeShape, bool considerNodeLabels, bool considerEdgeLabels, IObjectSet subtreeNodes, IDataProvider shapeProvider)
	{
		IDataProvider nodeLabelLayoutDP = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
		IDataProvider edgeLabelLayoutDP = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		NodeList group = (NodeList)groupedParents[node];
		// The start values are reversed extremes, so the first member sets all four bounds; the
		// group always contains at least the representative.
		double minX = double.MaxValue;
		double maxX = double.MinValue;
		double minY = double.MaxValue;
		double maxY = double.MinValue;
		INodeCursor nodeCursor = group.Nodes();
		while (nodeCursor.Ok)
		{
			Node member = nodeCursor.Node;
			double x;
			double y;
			if (member == node)
			{
				YPoint absoluteLocation = GetAbsoluteLocation(graph, localRoot, subtreeShape, shapeProvider, member);
				YPoint offset = GetNodeOffset(member);
				x = absoluteLocation.X + offset.X;
				y = absoluteLocation.Y + offset.Y;
			}
			else
			{
				YPoint groupLocation = GetAbsoluteLocation(graph, localRoot, subtreeShape, shapeProvider, node);
				YPoint groupOffset = GetNodeOffset(node);
				x = graph.GetX(member) + groupLocation.X + groupOffset.X;
				y = graph.GetY(member) + groupLocation.Y + groupOffset.Y;
			}
			double width = graph.GetWidth(member);
			double height = graph.GetHeight(member);
			NodeHalo halo = NodeHalo.GetHalo(graph, member);
			minX = Math.Min(minX, x - halo.left);
			maxX = Math.Max(maxX, x + width + halo.right);
			minY = Math.Min(minY, y - halo.Top);
			maxY = Math.Max(maxY, y + height + halo.bottom);
			if (considerNodeLabels && nodeLabelLayoutDP != null)
			{
				LabelLayoutData[] labels = (LabelLayoutData[])nodeLabelLayoutDP.Get(member);
				if (labels != null)
				{
					for (int i = 0; i < labels.Length; i++)
					{
						YRectangle boundingBox = labels[i].Bounds.BoundingBox;
						double centerX = x + width * 0.5;
						double centerY = y + height * 0.5;
						minX = Math.Min(minX, boundingBox.X + centerX);
						maxX = Math.Max(maxX, boundingBox.X + centerX + boundingBox.Width);
						minY = Math.Min(minY, boundingBox.Y + centerY);
						maxY = Math.Max(maxY, boundingBox.Y + centerY + boundingBox.Height);
					}
				}
			}
			nodeCursor.Next();
		}
		// Edge labels sit on edges that are hidden with the group, so the group is unhidden first.
		// For each child inside subtreeNodes, the child's in-edges are collected. If the child is
		// collapsed, its whole group is unhidden first, so the in-edges of every member are
		// collected as well.
		if (considerEdgeLabels && edgeLabelLayoutDP != null)
		{
			hider.UnhideNodes(group, true);
			NodeList unhiddenNodes = new NodeList();
			IObjectSet collapsedChildren = new HashSet();
			EdgeList edgeList = new EdgeList();
			IDictionary<object, object> childRepresentatives = new HashMap();
			IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
			while (outEdgeCursor.Ok)
			{
				Edge current = outEdgeCursor.Edge;
				if (subtreeNodes.Contains(current.Target))
				{
					if (IsCollapsed(current.Target))
					{
						// childRepresentatives records the child each unhidden member belongs to;
						// the label loop below uses it to add that child's location and offset.
						Node child = current.Target;
						collapsedChildren.TryAdd(child);
						INodeCursor childGroupCursor = ((NodeList)groupedParents[child]).Nodes();
						while (childGroupCursor.Ok)
						{
							Node groupMember = childGroupCursor.Node;
							unhiddenNodes.Add(groupMember);
							if (groupMember != child)
							{
								hider.UnhideNode(groupMember, true);
								childRepresentatives[groupMember] = child;
							}
							childGroupCursor.Next();
						}
						INodeCursor unhiddenCursor = unhiddenNodes.Nodes();
						while (unhiddenCursor.Ok)
						{
							IEdgeCursor inEdgeCursor = unhiddenCursor.Node.GetInEdgeCursor();
							while (inEdgeCursor.Ok)
							{
								Edge value = inEdgeCursor.Edge;
								edgeList.Add(value);
								inEdgeCursor.Next();
							}
							unhiddenCursor.Next();
						}
					}
					else
					{
						IEdgeCursor targetInEdgeCursor = current.Target.GetInEdgeCursor();
						while (targetInEdgeCursor.Ok)
						{
							Edge targetInEdge = targetInEdgeCursor.Edge;
							edgeList.Add(targetInEdge);
							targetInEdgeCursor.Next();
						}
					}
				}
				outEdgeCursor.Next();
			}
			IEdgeCursor edgeCursor = edgeList.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				LabelLayoutData[] edgeLabels = (LabelLayoutData[])edgeLabelLayoutDP.Get(edge);
				if (edgeLabels != null)
				{
					for (int i = 0; i < edgeLabels.Length; i++)
					{
						YRectangle labelBox = edgeLabels[i].Bounds.BoundingBox;
						Node labelTarget = edge.Target;
						YPoint targetLocation = GetAbsoluteLocation(graph, localRoot, subtreeShape, shapeProvider, labelTarget);
						double offsetX;
						double offsetY;
						// Label boxes are relative to their target node. A collapsed child found
						// in the subtree adds its group offset to its own location. A member of
						// such a child's group adds its representative's location and offset. Any
						// other target uses its location as is.
						if (collapsedChildren.Contains(labelTarget))
						{
							YPoint targetOffset = GetNodeOffset(labelTarget);
							offsetX = targetLocation.X + targetOffset.X;
							offsetY = targetLocation.Y + targetOffset.Y;
						}
						else if (IsCollapsed(labelTarget))
						{
							Node representative = (Node)childRepresentatives[labelTarget];
							YPoint representativeLocation = GetAbsoluteLocation(graph, localRoot, subtreeShape, shapeProvider, representative);
							YPoint representativeOffset = GetNodeOffset(representative);
							offsetX = targetLocation.X + representativeLocation.X + representativeOffset.X;
							offsetY = targetLocation.Y + representativeLocation.Y + representativeOffset.Y;
						}
						else
						{
							offsetX = targetLocation.X;
							offsetY = targetLocation.Y;
						}
						minX = Math.Min(minX, labelBox.X + offsetX);
						maxX = Math.Max(maxX, labelBox.X + offsetX + labelBox.Width);
						minY = Math.Min(minY, labelBox.Y + offsetY);
						maxY = Math.Max(maxY, labelBox.Y + offsetY + labelBox.Height);
					}
				}
				edgeCursor.Next();
			}
			// Everything unhidden for the children is hidden again except the collapsed children,
			// which were visible before. Then the node's own group goes back to only the
			// representative.
			if (!unhiddenNodes.IsEmpty())
			{
				INodeCursor rehideCursor = unhiddenNodes.Nodes();
				while (rehideCursor.Ok)
				{
					Node unhidden = rehideCursor.Node;
					if (!collapsedChildren.Contains(unhidden))
					{
						hider.Hide(unhidden);
					}
					rehideCursor.Next();
				}
			}
			INodeCursor groupCursor = group.Nodes();
			while (groupCursor.Ok)
			{
				Node member = groupCursor.Node;
				if (member != node)
				{
					hider.Hide(member);
				}
				groupCursor.Next();
			}
		}
		return new YRectangle(minX, minY, maxX - minX, maxY - minY);
	}

	private YPoint GetAbsoluteLocation(LayoutGraph graph, Node localRoot, TreeLayout.SubtreeShape subtreeShape, IDataProvider shapeProvider, Node node)
	{
		return LabelAwareNodePlacer.ComputeAbsolutePoint(node, localRoot, graph, subtreeShape, shapeProvider, this);
	}

	/// <summary>
	/// Picks the modification matrix that matches the placer's orientation, so the wrapper and its
	/// processor share one rotated frame. A rotatable placer gives its own matrix. A
	/// DefaultNodePlacer maps its child placement, for example VerticalToRight to Rot90. An
	/// AspectRatioNodePlacer that is not horizontal gives Rot90, and anything else gets Default.
	/// </summary>
	public virtual INodePlacer WrapNodePlacer(INodePlacer nodePlacer)
	{
		RotatableNodePlacerBase.Matrix matrix;
		if (nodePlacer is RotatableNodePlacerBase)
		{
			matrix = ((RotatableNodePlacerBase)nodePlacer).ModificationMatrix;
		}
		else if (nodePlacer is DefaultNodePlacer)
		{
			matrix = (((DefaultNodePlacer)nodePlacer).ChildPlacement switch
			{
				ChildPlacement.VerticalToLeft => RotatableNodePlacerBase.Matrix.MirHorRot90, 
				ChildPlacement.HorizontalUpward => RotatableNodePlacerBase.Matrix.MirHor, 
				ChildPlacement.VerticalToRight => RotatableNodePlacerBase.Matrix.Rot90, 
				_ => RotatableNodePlacerBase.Matrix.Default, 
			});
		}
		else if (nodePlacer is AspectRatioNodePlacer)
		{
			if (!((AspectRatioNodePlacer)nodePlacer).Horizontal)
			{
				matrix = RotatableNodePlacerBase.Matrix.Rot90;
			}
			else
			{
				matrix = RotatableNodePlacerBase.Matrix.Default;
			}
		}
		else
		{
			matrix = RotatableNodePlacerBase.Matrix.Default;
		}
		return new WrappedNodePlacer(this, nodePlacer, matrix);
	}

	/// <summary>
	/// Undoes the grouping. Everything is unhidden first, so the dummy roots can be removed together
	/// with their edges. The node ID provider is put back if it was replaced.
	/// </summary>
	public virtual void RestoreGraph(LayoutGraph graph)
	{
		hider.UnhideAll();
		INodeCursor dummyCursor = dummyRoots.Nodes();
		while (dummyCursor.Ok)
		{
			graph.RemoveNode(dummyCursor.Node);
			dummyCursor.Next();
		}
		dummyRoots.Clear();
		groupedParents.Clear();
		collapsedNodes.Clear();
		nodeShapes.Clear();
		originalNodes.Clear();
		if (originalNodeIdProvider != null)
		{
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalNodeIdProvider);
		}
	}

	/// <summary>
	/// Acts only when root hangs below a collapsed parent and is not collapsed itself. The parent's
	/// group is unhidden while ParentEdgeLabelPlacer runs, so the in-edges from every group member
	/// and their labels are seen. Afterwards only the parent representative stays visible.
	/// </summary>
	internal virtual void PlaceSubtreeLabels(TreeLayout.SubtreeShape subtreeShape, sbyte direction, double spacing, EdgeLabelOrientationSupport orientationSupport, IDataProvider edgeLabelProvider, IEdgeMap reversedEdges)
	{
		Node root = subtreeShape.GetShapeNode();
		// A parent missing from originalNodes is replaced by its own first parent, if it has one.
		Node parent = root.InDegree > 0 ? GetRepresentative(root.FirstInEdge.Source, false) : null;
		if (root.InDegree > 0 && IsCollapsed(parent) && !IsCollapsed(root))
		{
			NodeList group = (NodeList)groupedParents[parent];
			hider.UnhideNodes(group, true);
			new ParentEdgeLabelPlacer(root, (LayoutGraph)root.Graph).PlaceIncomingLabels(subtreeShape, direction, spacing, orientationSupport, true, edgeLabelProvider, reversedEdges);
			INodeCursor nodeCursor = group.Nodes();
			while (nodeCursor.Ok)
			{
				Node member = nodeCursor.Node;
				if (member != parent)
				{
					hider.Hide(member);
				}
				nodeCursor.Next();
			}
		}
	}

	public virtual bool IsCollapsed(Node node)
	{
		return collapsedNodes.Contains(node);
	}

	/// <summary>
	/// Zero in-edges give null and one in-edge gives that edge. With several, the first in-edge
	/// coming from a group representative is preferred, and the first in-edge is the fallback.
	/// </summary>
	internal virtual Edge GetRepresentativeInEdge(Node parent)
	{
		if (parent.InDegree < 1)
		{
			return null;
		}
		if (parent.InDegree < 2)
		{
			return parent.FirstInEdge;
		}
		IEdgeCursor inEdgeCursor = parent.GetInEdgeCursor();
		while (inEdgeCursor.Ok)
		{
			Edge current = inEdgeCursor.Edge;
			if (groupedParents.ContainsKey(current.Source))
			{
				return current;
			}
			inEdgeCursor.Next();
		}
		return parent.FirstInEdge;
	}

	/// <summary>
	/// Only the first in-edge is examined, with its source mapped upward by GetRepresentative.
	/// </summary>
	public virtual bool HasCollapsedParent(Node node)
	{
		return node.InDegree > 0 && collapsedNodes.Contains(GetRepresentative(node.FirstInEdge.Source, false));
	}

	/// <summary>
	/// Nodes marked true in originalNodes map to themselves. Any other node maps to its first
	/// parent, or to its first child when downward is set. It maps to itself when it has no such
	/// neighbour.
	/// </summary>
	internal Node GetRepresentative(Node node, bool downward = false)
	{
		Node result = node;
		if (!true.Equals(originalNodes[node]))
		{
			if (downward)
			{
				result = ((node.OutDegree <= 0) ? node : node.FirstOutEdge.Target);
			}
			else
			{
				result = ((node.InDegree <= 0) ? node : node.FirstInEdge.Source);
			}
		}
		return result;
	}

	/// <summary>
	/// True when the source of the first in-edge or any child is collapsed; a second parent is not
	/// examined.
	/// </summary>
	public virtual bool IsAdjacentToCollapsed(Node node)
	{
		if (node.InDegree > 0)
		{
			Node source = node.FirstInEdge.Source;
			if (IsCollapsed(source))
			{
				return true;
			}
		}
		INodeCursor successorCursor = node.GetSuccessorCursor();
		while (successorCursor.Ok)
		{
			Node successor = successorCursor.Node;
			if (IsCollapsed(successor))
			{
				return true;
			}
			successorCursor.Next();
		}
		return false;
	}

	/// <summary>
	/// Installed by GroupMultiParentNodes under NodeIdDpKey. It reads the grouper's dummyRoots and
	/// saved provider on each call, so dummy roots added after installation are answered as well.
	/// </summary>
	private sealed class RootIdDataProvider : DataProviderAdapter
	{

		private readonly TreeLayoutNodeGrouper grouper;

		public RootIdDataProvider(TreeLayoutNodeGrouper grouper)
		{
			this.grouper = grouper;
		}

		/// <summary>
		/// Only the dummy roots bypass the saved provider. Each uses itself as ID, which keeps IDs
		/// unique within the graph.
		/// </summary>
		public override object Get(object dataHolder)
		{
			if (!grouper.dummyRoots.Contains(dataHolder))
			{
				return grouper.originalNodeIdProvider.Get(dataHolder);
			}
			return dataHolder;
		}
	}

	/// <summary>
	/// Hash key for HideDuplicateSiblings. Both neighbour lists are sorted by node index, so the
	/// key does not depend on edge order. Two keys match when their parent IDs are both null or
	/// equal and both neighbour lists are equal.
	/// </summary>
	internal class SiblingGroupKey
	{

		private NodeList predecessors;

		private NodeList successors;

		private object parentId;

		internal SiblingGroupKey(INodeCursor predecessorCursor, INodeCursor successorCursor, object parentId)
		{
			this.parentId = parentId;
			predecessors = new NodeList(predecessorCursor);
			predecessors.Sort(new PredecessorIndexComparer());
			successors = new NodeList(successorCursor);
			successors.Sort(new SuccessorIndexComparer());
		}

		public override bool Equals(object other)
		{
			if (this == other)
			{
				return true;
			}
			if (other != null && !(GetType() != other.GetType()))
			{
				SiblingGroupKey otherKey = (SiblingGroupKey)other;
				if (parentId != null ? !parentId.Equals(otherKey.parentId) : otherKey.parentId != null)
				{
					return false;
				}
				if (!predecessors.Equals(otherKey.predecessors))
				{
					return false;
				}
				if (!successors.Equals(otherKey.successors))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Combines both lists and the parent ID with multiplier 31. A null ID adds 0, in line with
		/// Equals, which treats two null IDs as equal.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = predecessors.GetHashCode();
			hash = 31 * hash + successors.GetHashCode();
			return 31 * hash + ((parentId != null) ? parentId.GetHashCode() : 0);
		}

		/// <summary>
		/// Both comparers order by ascending node index.
		/// </summary>
		private sealed class PredecessorIndexComparer : IComparer<object>
		{

			public int Compare(object edge1, object edge2)
			{
				return Comparers.CompareInts(((Node)edge1).Index, ((Node)edge2).Index);
			}
		}

		private sealed class SuccessorIndexComparer : IComparer<object>
		{

			public int Compare(object edge1, object edge2)
			{
				return Comparers.CompareInts(((Node)edge1).Index, ((Node)edge2).Index);
			}
		}
	}

	/// <summary>
	/// Presents a whole parent group to the inner placer as one node. Child connectors and subtree
	/// placement go to the inner placer, but placement gets a node shape provider that substitutes
	/// the merged group shapes. The matrix passed to the base class is read back by
	/// SubtreeProcessor to convert points into and out of the rotated frame.
	/// </summary>
	internal class WrappedNodePlacer : RotatableNodePlacerBase
	{

		private readonly INodePlacer innerPlacer;

		private readonly TreeLayoutNodeGrouper grouper;

		public WrappedNodePlacer(TreeLayoutNodeGrouper grouper, INodePlacer innerPlacer, Matrix modificationMatrix)
			: base(modificationMatrix)
		{
			this.grouper = grouper;
			this.innerPlacer = innerPlacer;
		}

		public override void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			innerPlacer.DetermineChildConnectors(localRoot, connectorMap);
		}

		protected override ParentConnectorDirection DetermineChildConnector(Node child)
		{
			throw new NotSupportedException("This method should not be reached since the wrapped NodePlacer determines the child connector.");
		}

		public override TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			IDataProvider nodeShapeProvider2 = new NodeShapeDataProvider(this, nodeShapeProvider);
			return innerPlacer.PlaceSubtree(nodeShapeProvider2, subtreeShapeProvider, graph, localRoot, parentConnectorDirection);
		}

		protected override RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			throw new NotSupportedException("This method should not be reached since the wrapped NodePlacer places the subtree.");
		}

		public override IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			// The inner placer's processor is wrapped so group preparation and finishing run
			// around it; SubtreeProcessor accepts null here.
			return new SubtreeProcessor(this, innerPlacer.CreateProcessor(layouter, graph, currentRoot), layouter, graph, currentRoot, ModificationMatrix);
		}

		private sealed class NodeShapeDataProvider : DataProviderAdapter
		{

			private readonly IDataProvider innerProvider;

			private readonly WrappedNodePlacer placer;

			public NodeShapeDataProvider(WrappedNodePlacer placer, IDataProvider innerProvider)
			{
				this.placer = placer;
				this.innerProvider = innerProvider;
			}

			/// <summary>
			/// Keys are representatives whose merged shape PreProcess stored; every other node
			/// falls through to the inner provider.
			/// </summary>
			public override object Get(object dataHolder)
			{
				if (!placer.grouper.nodeShapes.ContainsKey(dataHolder))
				{
					return innerProvider.Get((Node)dataHolder);
				}
				return placer.grouper.nodeShapes[dataHolder];
			}
		}

		/// <summary>
		/// Prepares and finishes one local root. If the root is not a group representative, it only
		/// assigns ports around the root and calls the inner processor. For a representative,
		/// PreProcess lays the group out, stores the merged shape and center offset, and saves its
		/// ports. PostProcess, after the inner processor, moves the group into place, routes its
		/// edges and reinstates the hidden nodes and providers it changed.
		/// </summary>
		private class SubtreeProcessor : IProcessor
		{

			private readonly LayoutGraph graph;

			private readonly Node localRoot;

			private readonly IProcessor innerProcessor;

			private readonly TreeLayout layout;

			private readonly RotatableNodePlacerBase.Matrix matrix;

			/// <summary>
			/// Read from the local root when the processor is built; supplies bus distance and edge
			/// style for this group.
			/// </summary>
			private readonly MultiParentDescriptor descriptor;

			/// <summary>
			/// The port constraint providers found in PreProcess; wrappers may be installed over
			/// them, and PostProcess puts these back.
			/// </summary>
			private IDataProvider sourcePortConstraints;

			private IDataProvider targetPortConstraints;

			/// <summary>
			/// Shift of the representative inside the merged shape, in unrotated coordinates.
			/// PostProcess applies it to the root, the root's node labels and the labels of its
			/// first in-edge.
			/// </summary>
			private YPoint groupOffset;

			/// <summary>
			/// Half the merged shape's height in the rotated frame; PostProcess places the in and
			/// out bus points that far from the root center.
			/// </summary>
			private double halfHeight;

			/// <summary>
			/// Rotated relative ports of the root's first in-edge and first out-edge, taken after
			/// port assignment when the root is collapsed and set back in RouteGroupEdges.
			/// </summary>
			private YPoint targetPort;

			private YPoint sourcePort;

			private IDataMap portAssignmentMap;

			/// <summary>
			/// Assignments replaced by MultiParentPortAssignment, kept for PostProcess.
			/// </summary>
			private IEdgeMap replacedAssignments;

			/// <summary>
			/// Relative source point of the edge entering a non-original parent. CreateBendMap
			/// records it, and RouteGroupEdges then gives it to every in-edge of the group.
			/// </summary>
			private YPoint groupSourcePoint;

			private readonly WrappedNodePlacer placer;

			public SubtreeProcessor(WrappedNodePlacer placer, IProcessor innerProcessor, TreeLayout layout, LayoutGraph graph, Node localRoot, RotatableNodePlacerBase.Matrix matrix)
			{
				this.placer = placer;
				this.graph = graph;
				this.localRoot = localRoot;
				this.innerProcessor = innerProcessor;
				this.layout = layout;
				this.matrix = matrix;
				descriptor = GetMultiParentDescriptor(localRoot);
			}

			public virtual void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider)
			{
				targetPortConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
				sourcePortConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
				portAssignmentMap = portAssignmentDataProvider;
				replacedAssignments = Maps.CreateHashedEdgeMap();
				// Port constraints on edges at group members are loosened to PortSide.Any with the
				// same strength, so the group layout may use any side. The wrappers answer from
				// these maps first and fall back to the saved providers.
				if (placer.grouper.groupedParents.ContainsKey(localRoot) && (sourcePortConstraints != null || targetPortConstraints != null))
				{
					HashMap sourceConstraints = new HashMap();
					HashMap targetConstraints = new HashMap();
					NodeList constraintGroup = (NodeList)placer.grouper.groupedParents[localRoot];
					placer.grouper.hider.UnhideNodes(constraintGroup, true);
					if (sourcePortConstraints != null)
					{
						INodeCursor nodeCursor = constraintGroup.Nodes();
						while (nodeCursor.Ok)
						{
							IEdgeCursor outEdgeCursor = nodeCursor.Node.GetOutEdgeCursor();
							while (outEdgeCursor.Ok)
							{
								Edge edge = outEdgeCursor.Edge;
								PortConstraint portConstraint = (PortConstraint)sourcePortConstraints.Get(edge);
								if (portConstraint != null)
								{
									sourceConstraints[edge] = PortConstraint.Create(PortSide.Any, portConstraint.Strong);
								}
								outEdgeCursor.Next();
							}
							nodeCursor.Next();
						}
						graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, new SourcePortConstraintProvider(this, sourceConstraints));
					}
					if (targetPortConstraints != null)
					{
						INodeCursor targetNodeCursor = constraintGroup.Nodes();
						while (targetNodeCursor.Ok)
						{
							IEdgeCursor inEdgeCursor = targetNodeCursor.Node.GetInEdgeCursor();
							while (inEdgeCursor.Ok)
							{
								Edge inEdge = inEdgeCursor.Edge;
								PortConstraint targetConstraint = (PortConstraint)targetPortConstraints.Get(inEdge);
								if (targetConstraint != null)
								{
									targetConstraints[inEdge] = PortConstraint.Create(PortSide.Any, targetConstraint.Strong);
								}
								inEdgeCursor.Next();
							}
							targetNodeCursor.Next();
						}
						graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, new TargetPortConstraintProvider(this, targetConstraints));
					}
					// Hiding the whole group also hides the representative, so it is shown again
					// right after.
					placer.grouper.hider.Hide(constraintGroup);
					placer.grouper.hider.UnhideNode(localRoot, true);
				}
				// Ports are assigned before the group layout below, which reads the resulting
				// source and target points.
				AssignLocalPorts(portAssignmentDataProvider, localRoot);
				if (placer.grouper.groupedParents.ContainsKey(localRoot))
				{
					// Every representative has an in-edge here, either from before grouping or
					// from a dummy root.
					Node source = localRoot.FirstInEdge.Source;
					IDataProvider busShapeProvider = CreateShapeProvider(source, true);
					NodeList otherChildren = new NodeList();
					INodeCursor successorCursor = source.GetSuccessorCursor();
					while (successorCursor.Ok)
					{
						Node child = successorCursor.Node;
						if (child != localRoot)
						{
							otherChildren.Add(child);
						}
						successorCursor.Next();
					}
					// The parent's other children are hidden, so the placer below arranges just
					// this group; they are shown again at the end.
					placer.grouper.hider.Hide(otherChildren);
					NodeList group = (NodeList)placer.grouper.groupedParents[localRoot];
					placer.grouper.hider.UnhideNodes(group, true);
					Node parentRepresentative = placer.grouper.GetRepresentative(source, false);
					NodeList parentGroup = (NodeList)placer.grouper.groupedParents[parentRepresentative];
					// With integrated edge labeling, a collapsed parent's group is shown too, so
					// the incoming edges from that group and their labels are visible while member
					// shapes are built.
					bool unhideParentGroup = parentGroup != null && !parentGroup.IsEmpty() && layout.IntegratedEdgeLabeling && placer.grouper.IsCollapsed(parentRepresentative);
					if (unhideParentGroup)
					{
						placer.grouper.hider.UnhideNodes(parentGroup, true);
					}
					IEdgeCursor rootOutEdgeCursor = localRoot.GetOutEdgeCursor(null);
					while (rootOutEdgeCursor.Ok)
					{
						Edge rootOutEdge = rootOutEdgeCursor.Edge;
						// During the group layout the root's out-edges start at its center in the
						// rotated frame; RouteGroupEdges later puts the saved source port back.
						SetRotatedRelativeSourcePoint(rootOutEdge, YPoint.Origin);
						rootOutEdgeCursor.Next();
					}
					IComparer<object> outEdgeComparer = layout.GetOutEdgeComparer(source);
					if (outEdgeComparer != null)
					{
						source.SortOutEdges(outEdgeComparer);
					}
					// The parent's location is saved and set back after placement, so laying out
					// its subtree here leaves the parent where it was.
					INodePlacer nodePlacer = CreateNodePlacer(matrix, source);
					YPoint sourceLocation = graph.GetLocation(source);
					EdgeList temporaryEdges = new EdgeList();
					// If the parent is not an original node, temporary edges from it to the other
					// members make them its children for the placer, and they are removed right
					// after placement.
					if (!true.Equals(placer.grouper.originalNodes[source]))
					{
						INodeCursor groupCursor = group.Nodes();
						while (groupCursor.Ok)
						{
							Node groupMember = groupCursor.Node;
							if (groupMember != localRoot)
							{
								temporaryEdges.Add(graph.CreateEdge(source, groupMember));
							}
							groupCursor.Next();
						}
					}
					nodePlacer.PlaceSubtree(busShapeProvider, busShapeProvider, graph, source, ParentConnectorDirection.North);
					if (!temporaryEdges.IsEmpty())
					{
						IEdgeCursor edgeCursor = temporaryEdges.Edges();
						while (edgeCursor.Ok)
						{
							Edge temporaryEdge = edgeCursor.Edge;
							graph.RemoveEdge(temporaryEdge);
							edgeCursor.Next();
						}
					}
					graph.SetLocation(source, sourceLocation);
					IDataProvider shapeProvider = CreateShapeProvider(source, false);
					// Shapes are rebuilt without the downward extension and merged in the rotated
					// frame. The bus spans run from the smallest to the largest member in-edge
					// target x and out-edge source x.
					RotatedSubtreeShape rotatedShape = new RotatedSubtreeShape(matrix, (TreeLayout.SubtreeShape)shapeProvider.Get(localRoot));
					double minTargetX = double.MaxValue;
					double maxTargetX = double.MinValue;
					double minSourceX = double.MaxValue;
					double maxSourceX = double.MinValue;
					INodeCursor memberCursor = group.Nodes();
					while (memberCursor.Ok)
					{
						Node member = memberCursor.Node;
						RotatedSubtreeShape memberShape = new RotatedSubtreeShape(matrix, (TreeLayout.SubtreeShape)shapeProvider.Get(member));
						rotatedShape.MergeWith(memberShape);
						Rectangle2D memberCoreBounds = memberShape.GetCoreBounds();
						rotatedShape.GetNodeAlignmentBounds().SetBounds(memberCoreBounds.MinX, memberCoreBounds.MaxX, memberCoreBounds.MinY, memberCoreBounds.MaxY);
						double targetX = GetRotatedTargetPoint(member.FirstInEdge).X;
						minTargetX = Math.Min(minTargetX, targetX);
						maxTargetX = Math.Max(maxTargetX, targetX);
						IEdgeCursor outEdgeCursor = member.GetOutEdgeCursor();
						while (outEdgeCursor.Ok)
						{
							Edge outEdge = outEdgeCursor.Edge;
							double sourceX = GetRotatedSourcePoint(outEdge).X;
							minSourceX = Math.Min(minSourceX, sourceX);
							maxSourceX = Math.Max(maxSourceX, sourceX);
							outEdgeCursor.Next();
						}
						// Members other than the root are stored relative to the root, for example
						// root at (200, 80) and member at (260, 80) give (60, 0).
						// ComputeSubtreeBounds reads these values, and PostProcess adds the root's
						// final position back.
						if (member != localRoot)
						{
							graph.SetLocation(member, graph.GetX(member) - graph.GetX(localRoot), graph.GetY(member) - graph.GetY(localRoot));
						}
						memberCursor.Next();
					}
					AddBusShape(rotatedShape, minTargetX, maxTargetX, minSourceX, maxSourceX);
					Rectangle2D coreBounds = rotatedShape.GetCoreBounds();
					double dx = coreBounds.CenterX - rotatedShape.GetPlainSubTreeBounds().GetCenterX();
					double dy = coreBounds.CenterY - rotatedShape.GetCenterY();
					rotatedShape.GetBorderLine(0).AddOffset(dx);
					rotatedShape.GetBorderLine(2).AddOffset(dx);
					rotatedShape.GetBorderLine(1).AddValueOffset(dx);
					rotatedShape.GetBorderLine(3).AddValueOffset(dx);
					rotatedShape.GetBorderLine(0).AddValueOffset(dy);
					rotatedShape.GetBorderLine(2).AddValueOffset(dy);
					rotatedShape.GetBorderLine(1).AddOffset(dy);
					rotatedShape.GetBorderLine(3).AddOffset(dy);
					rotatedShape.GetPlainSubTreeBounds().Translate(dx, dy);
					rotatedShape.GetNodeAlignmentBounds().SetToCenter(dx, dy);
					rotatedShape.AddTargetPoint(rotatedShape.GetPlainSubTreeBounds().GetCenterX(), rotatedShape.GetMinY());
					rotatedShape.UpdateConnectorShape();
					rotatedShape.UpdateOriginalShape();
					// This original shape is what NodeShapeDataProvider hands to the inner placer
					// for the root.
					placer.grouper.nodeShapes[localRoot] = rotatedShape.GetOriginalShape();
					TreeLayout.SubtreeShape.ShapeBounds plainBounds = rotatedShape.GetPlainSubTreeBounds();
					rotatedShape.GetNodeAlignmentBounds().ResetBounds(plainBounds.GetMinX(), plainBounds.GetMaxX(), plainBounds.GetMinY(), plainBounds.GetMaxY());
					RotatableNodePlacerBase.Matrix inverse = matrix.Inverse();
					// The shift is turned back into unrotated coordinates with the inverse matrix,
					// because PostProcess and ComputeSubtreeBounds apply it to plain graph
					// positions.
					groupOffset = RotatableNodePlacerBase.TranslatePoint(inverse, new YPoint(dx, dy));
					placer.grouper.nodeOffsets[localRoot] = groupOffset;
					halfHeight = rotatedShape.GetHeight() * 0.5;
					// Visibility is restored: only the root of its group, only the representative
					// of the parent group, and the parent's other children again.
					placer.grouper.hider.Hide(group);
					placer.grouper.hider.UnhideNode(localRoot, true);
					if (unhideParentGroup)
					{
						placer.grouper.hider.Hide(parentGroup);
						placer.grouper.hider.UnhideNode(parentRepresentative, true);
					}
					placer.grouper.hider.UnhideNodes(otherChildren, true);
				}
				innerProcessor?.PreProcess(nodePlacerDataProvider, portAssignmentDataProvider, childComparatorProvider);
			}

			private DataProviderAdapter CreateShapeProvider(Node parentNode, bool extendBelow)
			{
				return new SubtreeShapeProvider(this, parentNode, extendBelow);
			}

			/// <summary>
			/// Sorts out-edges and assigns ports at the node and at each neighbour. For a collapsed
			/// node, the rotated ports of its first in-edge and first out-edge are kept for
			/// PostProcess.
			/// </summary>
			private void AssignLocalPorts(IDataMap assignmentMap, Node node)
			{
				SortChildEdges(node);
				GetPortAssignment(assignmentMap, node).AssignPorts(graph, node);
				INodeCursor neighborCursor = node.GetNeighborCursor();
				while (neighborCursor.Ok)
				{
					Node neighbor = neighborCursor.Node;
					SortChildEdges(neighbor);
					GetPortAssignment(assignmentMap, neighbor).AssignPorts(graph, neighbor);
					neighborCursor.Next();
				}
				if (placer.grouper.IsCollapsed(node))
				{
					targetPort = GetRotatedRelativeTargetPoint(node.FirstInEdge);
					sourcePort = GetRotatedRelativeSourcePoint(node.FirstOutEdge);
				}
			}

			private void SortChildEdges(Node node)
			{
				if (node.OutDegree > 0)
				{
					IComparer<object> outEdgeComparer = layout.GetOutEdgeComparer(node);
					if (outEdgeComparer != null)
					{
						node.SortOutEdges(outEdgeComparer);
					}
				}
			}

			/// <summary>
			/// A map entry for the node wins over the layout default. Collapsed nodes get
			/// MultiParentPortAssignment and all others SingleParentPortAssignment, both wrapping
			/// the chosen assignment.
			/// </summary>
			private IPortAssignment GetPortAssignment(IDataMap assignmentMap, Node node)
			{
				IPortAssignment portAssignment = ((assignmentMap == null || assignmentMap.Get(node) == null) ? layout.DefaultPortAssignment : ((IPortAssignment)assignmentMap.Get(node)));
				if (placer.grouper.IsCollapsed(node))
				{
					return new MultiParentPortAssignment(this, portAssignment, assignmentMap);
				}
				return new SingleParentPortAssignment(this, portAssignment);
			}

			/// <summary>
			/// Reserves room for the buses, each MinimumBusDistance beyond the shape. Above the
			/// group the bus spans the in-edge target x extremes, and below it the out-edge source
			/// x extremes. With Polyline the bus rises or falls one more bus distance at the
			/// center. Example: MinY 0, MaxY 40, distance 10 gives a top bus at -10 peaking at -20
			/// and a bottom bus at 50 dipping to 60.
			/// </summary>
			private void AddBusShape(RotatedSubtreeShape shape, double minTargetX, double maxTargetX, double minSourceX, double maxSourceX)
			{
				double busDistance = descriptor.MinimumBusDistance;
				double topBusY = shape.GetMinY() - busDistance;
				double bottomBusY = shape.GetMaxY() + busDistance;
				double centerX = shape.GetCenterX();
				double centerY = shape.GetCenterY();
				shape.AddLineSegment(minTargetX, centerY, minTargetX, topBusY);
				if (descriptor.EdgeStyle == MultiParentEdgeStyle.Polyline)
				{
					shape.AddLineSegment(minTargetX, topBusY, centerX, topBusY - busDistance);
					shape.AddLineSegment(centerX, topBusY - busDistance, maxTargetX, topBusY);
				}
				else
				{
					shape.AddLineSegment(minTargetX, topBusY, maxTargetX, topBusY);
				}
				shape.AddLineSegment(maxTargetX, topBusY, maxTargetX, centerY);
				shape.AddLineSegment(minSourceX, centerY, minSourceX, bottomBusY);
				if (descriptor.EdgeStyle == MultiParentEdgeStyle.Polyline)
				{
					shape.AddLineSegment(minSourceX, bottomBusY, centerX, bottomBusY + busDistance);
					shape.AddLineSegment(centerX, bottomBusY + busDistance, maxSourceX, bottomBusY);
				}
				else
				{
					shape.AddLineSegment(minSourceX, bottomBusY, maxSourceX, bottomBusY);
				}
				shape.AddLineSegment(maxSourceX, bottomBusY, maxSourceX, centerY);
				shape.UpdateOriginalShape();
			}

			/// <summary>
			/// These helpers convert edge end points between graph coordinates and the placer
			/// matrix's rotated frame; the setters apply the inverse matrix.
			/// </summary>
			private YPoint GetRotatedSourcePoint(Edge edge)
			{
				return RotatableNodePlacerBase.TranslatePoint(placer.ModificationMatrix, graph.GetSourcePointAbs(edge));
			}

			private YPoint GetRotatedTargetPoint(Edge edge)
			{
				return RotatableNodePlacerBase.TranslatePoint(placer.ModificationMatrix, graph.GetTargetPointAbs(edge));
			}

			private YPoint GetRotatedRelativeSourcePoint(Edge edge)
			{
				return RotatableNodePlacerBase.TranslatePoint(placer.ModificationMatrix, graph.GetSourcePointRel(edge));
			}

			private YPoint GetRotatedRelativeTargetPoint(Edge edge)
			{
				return RotatableNodePlacerBase.TranslatePoint(placer.ModificationMatrix, graph.GetTargetPointRel(edge));
			}

			private void SetRotatedRelativeSourcePoint(Edge edge, YPoint point)
			{
				graph.SetSourcePointRel(edge, RotatableNodePlacerBase.TranslatePoint(placer.ModificationMatrix.Inverse(), point));
			}

			private void SetRotatedRelativeTargetPoint(Edge edge, YPoint point)
			{
				graph.SetTargetPointRel(edge, RotatableNodePlacerBase.TranslatePoint(placer.ModificationMatrix.Inverse(), point));
			}

			/// <summary>
			/// Group members are placed side by side by a center-aligned SimpleNodePlacer, using
			/// the given node's descriptor for vertical alignment and spacing.
			/// </summary>
			public virtual INodePlacer CreateNodePlacer(RotatableNodePlacerBase.Matrix modificationMatrix, Node node)
			{
				SimpleNodePlacer simpleNodePlacer = new SimpleNodePlacer(modificationMatrix, RotatableNodePlacerBase.RootAlignment.Center);
				MultiParentDescriptor nodeDescriptor = GetMultiParentDescriptor(node);
				simpleNodePlacer.VerticalAlignment = nodeDescriptor.VerticalAlignment;
				simpleNodePlacer.Spacing = nodeDescriptor.MinimumNodeDistance;
				return simpleNodePlacer;
			}

			/// <summary>
			/// The inner processor finishes first. For a representative, everything is then
			/// unhidden and the root is shifted by groupOffset. Members return to absolute
			/// positions, edges are routed through bus points, and the nodes hidden before are
			/// hidden again. Finally the saved port constraint providers are reinstalled.
			/// </summary>
			public virtual void PostProcess()
			{
				innerProcessor?.PostProcess();
				if (placer.grouper.groupedParents.ContainsKey(localRoot))
				{
					// The hidden set is copied before UnhideAll, so exactly those nodes can be
					// hidden again at the end.
					NodeList hiddenNodes = new NodeList(placer.grouper.hider.GetHiddenNodeCursor());
					placer.grouper.hider.UnhideAll();
					double centerX = graph.GetCenterX(localRoot);
					double centerY = graph.GetCenterY(localRoot);
					YPoint inPoint;
					YPoint outPoint;
					// The bus points lie halfHeight from the root center, which is read before the
					// shift by groupOffset. Example for direction 0: center (100, 50) and
					// halfHeight 30 give in (100, 20) and out (100, 80). Direction 1 puts the
					// incoming point to the right.
					switch (GetDirection(matrix))
					{
					default:
						inPoint = new YPoint(centerX, centerY - halfHeight);
						outPoint = new YPoint(centerX, centerY + halfHeight);
						break;
					case 1:
						inPoint = new YPoint(centerX + halfHeight, centerY);
						outPoint = new YPoint(centerX - halfHeight, centerY);
						break;
					case 2:
						inPoint = new YPoint(centerX, centerY + halfHeight);
						outPoint = new YPoint(centerX, centerY - halfHeight);
						break;
					case 3:
						inPoint = new YPoint(centerX - halfHeight, centerY);
						outPoint = new YPoint(centerX + halfHeight, centerY);
						break;
					}
					// The root's node labels move by the same offset as the root, so they stay
					// attached.
					graph.SetLocation(localRoot, graph.GetX(localRoot) + groupOffset.X, graph.GetY(localRoot) + groupOffset.Y);
					IDataProvider dataProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
					if (dataProvider != null && dataProvider.Get(localRoot) != null)
					{
						foreach (LabelLayoutData labelLayoutData in (LabelLayoutData[])dataProvider.Get(localRoot))
						{
							labelLayoutData.SetLocation(labelLayoutData.X + groupOffset.X, labelLayoutData.Y + groupOffset.Y);
						}
					}
					INodeMap bendMap = CreateBendMap(inPoint, outPoint);
					NodeList group = (NodeList)placer.grouper.groupedParents[localRoot];
					double x = graph.GetX(localRoot);
					double y = graph.GetY(localRoot);
					INodeCursor nodeCursor = group.Nodes();
					while (nodeCursor.Ok)
					{
						Node node = nodeCursor.Node;
						if (node != localRoot)
						{
							graph.SetLocation(node, graph.GetX(node) + x, graph.GetY(node) + y);
						}
						RouteGroupEdges(bendMap, node);
						nodeCursor.Next();
					}
					ShiftEdgeLabels(group);
					placer.grouper.hider.Hide(hiddenNodes);
				}
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (replacedAssignments.Get(edge) != null)
					{
						portAssignmentMap.Set(edge, replacedAssignments.Get(edge));
					}
					edgeCursor.Next();
				}
				if (sourcePortConstraints != null)
				{
					graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
				}
				if (targetPortConstraints != null)
				{
					graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
				}
			}

			/// <summary>
			/// Edge label positions are treated as relative to the edge's target, as in
			/// ComputeSubtreeBounds, and made absolute here. For members other than the root, each
			/// incident edge is shifted by its target's location, except out-edges into collapsed
			/// nodes. Of the root's in-edges, the first only takes groupOffset. The others take the
			/// root's location and go through orientation post-processing.
			/// </summary>
			private void ShiftEdgeLabels(NodeList group)
			{
				IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
				if (labelProvider != null)
				{
					INodeCursor nodeCursor = group.Nodes();
					while (nodeCursor.Ok)
					{
						Node node = nodeCursor.Node;
						if (node != localRoot)
						{
							IEdgeCursor edgeCursor = node.GetEdgeCursor();
							while (edgeCursor.Ok)
							{
								Edge edge = edgeCursor.Edge;
								if (edge.Source != node || !placer.grouper.IsCollapsed(edge.Target))
								{
									INodeLayout nodeLayout = graph.GetNodeLayout(edge.Target);
									LabelLayoutData[] labels = (LabelLayoutData[])labelProvider.Get(edge);
									if (labels != null)
									{
										for (int i = 0; i < labels.Length; i++)
										{
											LabelLayoutData label = labels[i];
											label.SetLocation(label.X + nodeLayout.X, label.Y + nodeLayout.Y);
											layout.GetEdgeLabelOrientationSupport().PostProcessLabel(graph, label);
										}
									}
								}
								edgeCursor.Next();
							}
						}
						nodeCursor.Next();
					}
					double x = groupOffset.X;
					double y = groupOffset.Y;
					IEdgeCursor inEdgeCursor = localRoot.GetInEdgeCursor();
					while (inEdgeCursor.Ok)
					{
						Edge inEdge = inEdgeCursor.Edge;
						LabelLayoutData[] inLabels = (LabelLayoutData[])labelProvider.Get(inEdge);
						if (inLabels != null)
						{
							if (localRoot.FirstInEdge == inEdge)
							{
								for (int j = 0; j < inLabels.Length; j++)
								{
									LabelLayoutData shiftedLabel = inLabels[j];
									shiftedLabel.SetLocation(shiftedLabel.X + x, shiftedLabel.Y + y);
								}
							}
							else
							{
								for (int k = 0; k < inLabels.Length; k++)
								{
									LabelLayoutData movedLabel = inLabels[k];
									movedLabel.SetLocation(movedLabel.X + graph.GetNodeLayout(localRoot).X, movedLabel.Y + graph.GetNodeLayout(localRoot).Y);
									layout.GetEdgeLabelOrientationSupport().PostProcessLabel(graph, movedLabel);
								}
							}
						}
						inEdgeCursor.Next();
					}
				}
			}

			/// <summary>
			/// Builds bend lists keyed by neighbour representative. An in-edge list ends at
			/// inPoint. If the edge's source is a non-original node, the bends of that node's first
			/// in-edge and its end point come first, so the route passes through it. Out-edge lists
			/// start at outPoint and are keyed by the child's downward representative.
			/// RouteGroupEdges copies them for each member.
			/// </summary>
			private INodeMap CreateBendMap(YPoint inPoint, YPoint outPoint)
			{
				INodeMap bendMap = Maps.CreateHashedNodeMap();
				IEdgeCursor inEdgeCursor = localRoot.GetInEdgeCursor();
				while (inEdgeCursor.Ok)
				{
					Edge edge = inEdgeCursor.Edge;
					YList points = new YList();
					if (placer.grouper.GetRepresentative(edge.Source, false) != edge.Source)
					{
						Edge firstInEdge = edge.Source.FirstInEdge;
						groupSourcePoint = graph.GetSourcePointRel(firstInEdge);
						points.AddAll(graph.GetPointList(firstInEdge));
						points.Add(graph.GetTargetPointAbs(firstInEdge));
					}
					points.AddAll(graph.GetPointList(edge));
					points.Add(inPoint);
					Node key = placer.grouper.GetRepresentative(edge.Source, false);
					bendMap.Set(key, points);
					inEdgeCursor.Next();
				}
				IEdgeCursor outEdgeCursor = localRoot.GetOutEdgeCursor();
				while (outEdgeCursor.Ok)
				{
					Edge outEdge = outEdgeCursor.Edge;
					YList outPoints = graph.GetPointList(outEdge);
					outPoints.Insert(0, outPoint);
					Node childKey = placer.grouper.GetRepresentative(outEdge.Target, true);
					bendMap.Set(childKey, outPoints);
					outEdgeCursor.Next();
				}
				return bendMap;
			}

			/// <summary>
			/// Each member's out-edges get a copy of the list stored for their target, and its
			/// in-edges a copy of the list for their source. One point is added between the
			/// member's port and the bus. Orthogonal keeps the port coordinate and takes the other
			/// from the nearest bend; Polyline also moves it one bus distance toward the member.
			/// Example, direction 0, Orthogonal: source port x 40 and first bend (60, 120) give a
			/// new first point (40, 120).
			/// </summary>
			private void RouteGroupEdges(INodeMap bendMap, Node node)
			{
				// The root's saved ports are put back, since the group layout had reset its
				// out-edges to the center.
				if (node == localRoot)
				{
					SetRotatedRelativeTargetPoint(localRoot.FirstInEdge, targetPort);
					IEdgeCursor rootOutEdgeCursor = localRoot.GetOutEdgeCursor();
					while (rootOutEdgeCursor.Ok)
					{
						Edge rootOutEdge = rootOutEdgeCursor.Edge;
						SetRotatedRelativeSourcePoint(rootOutEdge, sourcePort);
						rootOutEdgeCursor.Next();
					}
				}
				MultiParentEdgeStyle edgeStyle = descriptor.EdgeStyle;
				IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					YPoint sourcePoint = graph.GetSourcePointAbs(edge);
					double x = sourcePoint.X;
					double y = sourcePoint.Y;
					Node key = placer.grouper.GetRepresentative(edge.Target, true);
					YList points = new YList(((YList)bendMap.Get(key)).Cursor());
					if (!points.IsEmpty())
					{
						YPoint first = (YPoint)points.First;
						if (IsVertical(matrix))
						{
							if (edgeStyle == MultiParentEdgeStyle.Orthogonal)
							{
								points.Insert(0, new YPoint(x, first.Y));
							}
							else if (edgeStyle == MultiParentEdgeStyle.Polyline)
							{
								if (GetDirection(matrix) == 0)
								{
									points.Insert(0, new YPoint(x, first.Y - descriptor.MinimumBusDistance));
								}
								else
								{
									points.Insert(0, new YPoint(x, first.Y + descriptor.MinimumBusDistance));
								}
							}
						}
						else if (edgeStyle == MultiParentEdgeStyle.Orthogonal)
						{
							points.Insert(0, new YPoint(first.X, y));
						}
						else if (edgeStyle == MultiParentEdgeStyle.Polyline)
						{
							if (GetDirection(matrix) == 3)
							{
								points.Insert(0, new YPoint(first.X - descriptor.MinimumBusDistance, y));
							}
							else
							{
								points.Insert(0, new YPoint(first.X + descriptor.MinimumBusDistance, y));
							}
						}
					}
					if (!points.IsEmpty())
					{
						graph.SetPoints(edge, points);
					}
					outEdgeCursor.Next();
				}
				YPoint targetPoint = graph.GetTargetPointAbs(node.FirstInEdge);
				double targetX = targetPoint.X;
				double targetY = targetPoint.Y;
				IEdgeCursor inEdgeCursor = node.GetInEdgeCursor();
				while (inEdgeCursor.Ok)
				{
					Edge inEdge = inEdgeCursor.Edge;
					// Once CreateBendMap has set groupSourcePoint, every in-edge of each member
					// gets the same relative source point.
					if (groupSourcePoint != null)
					{
						graph.SetSourcePointRel(inEdge, groupSourcePoint);
					}
					Node sourceKey = placer.grouper.GetRepresentative(inEdge.Source, false);
					YList inPoints = new YList(((YList)bendMap.Get(sourceKey)).Cursor());
					if (!inPoints.IsEmpty())
					{
						YPoint last = (YPoint)inPoints.Last;
						if (IsVertical(matrix))
						{
							if (edgeStyle == MultiParentEdgeStyle.Orthogonal)
							{
								inPoints.Add(new YPoint(targetX, last.Y));
							}
							else if (edgeStyle == MultiParentEdgeStyle.Polyline)
							{
								if (GetDirection(matrix) == 0)
								{
									inPoints.Add(new YPoint(targetX, last.Y + descriptor.MinimumBusDistance));
								}
								else
								{
									inPoints.Add(new YPoint(targetX, last.Y - descriptor.MinimumBusDistance));
								}
							}
						}
						else if (edgeStyle == MultiParentEdgeStyle.Orthogonal)
						{
							inPoints.Add(new YPoint(last.X, targetY));
						}
						else if (edgeStyle == MultiParentEdgeStyle.Polyline)
						{
							if (GetDirection(matrix) == 3)
							{
								inPoints.Add(new YPoint(last.X + descriptor.MinimumBusDistance, targetY));
							}
							else
							{
								inPoints.Add(new YPoint(last.X - descriptor.MinimumBusDistance, targetY));
							}
						}
					}
					if (!inPoints.IsEmpty())
					{
						graph.SetPoints(inEdge, inPoints);
					}
					inEdgeCursor.Next();
				}
			}

			/// <summary>
			/// Reduces the matrix to four directions: 0 for Default and MirVert, 2 for Rot180 and
			/// MirHor, 3 for Rot90 and MirVertRot90, and 1 for every other matrix.
			/// </summary>
			private int GetDirection(RotatableNodePlacerBase.Matrix modificationMatrix)
			{
				if (!modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.Default) && !modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.MirVert))
				{
					if (!modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.Rot180) && !modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.MirHor))
					{
						if (!modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.Rot90) && !modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.MirVertRot90))
						{
							return 1;
						}
						return 3;
					}
					return 2;
				}
				return 0;
			}

			/// <summary>
			/// True for Default, MirVert, Rot180 and MirHor, the matrices that GetDirection maps to
			/// 0 or 2.
			/// </summary>
			private bool IsVertical(RotatableNodePlacerBase.Matrix modificationMatrix)
			{
				if (!modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.Default) && !modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.MirVert) && !modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.Rot180))
				{
					return modificationMatrix.EqualValues(RotatableNodePlacerBase.Matrix.MirHor);
				}
				return true;
			}

			/// <summary>
			/// Answers the loosened constraint for edges collected in PreProcess and asks the saved
			/// source provider for all others; the target provider below works the same way.
			/// </summary>
			private sealed class SourcePortConstraintProvider : DataProviderAdapter
			{

				private readonly HashMap constraints;

				private readonly SubtreeProcessor processor;

				public SourcePortConstraintProvider(SubtreeProcessor processor, HashMap constraints)
				{
					this.processor = processor;
					this.constraints = constraints;
				}

				public override object Get(object dataHolder)
				{
					if (!constraints.ContainsKey(dataHolder))
					{
						return processor.sourcePortConstraints.Get(dataHolder);
					}
					return constraints[dataHolder];
				}
			}

			private sealed class TargetPortConstraintProvider : DataProviderAdapter
			{

				private readonly HashMap constraints;

				private readonly SubtreeProcessor processor;

				public TargetPortConstraintProvider(SubtreeProcessor processor, HashMap constraints)
				{
					this.processor = processor;
					this.constraints = constraints;
				}

				public override object Get(object dataHolder)
				{
					if (!constraints.ContainsKey(dataHolder))
					{
						return processor.targetPortConstraints.Get(dataHolder);
					}
					return constraints[dataHolder];
				}
			}

			/// <summary>
			/// Builds a fresh node shape on each request. With integrated edge labeling, the node's
			/// incoming labels are placed into the shape first, except for parentNode. With
			/// extendBelow, a vertical segment 1000 units long is added under the shape at the x of
			/// the node's first out-edge source point, so that edge must exist then.
			/// </summary>
			private sealed class SubtreeShapeProvider : DataProviderAdapter
			{

				private readonly Node parentNode;

				private readonly bool extendBelow;

				private readonly SubtreeProcessor processor;

				public SubtreeShapeProvider(SubtreeProcessor processor, Node parentNode, bool extendBelow)
				{
					this.processor = processor;
					this.parentNode = parentNode;
					this.extendBelow = extendBelow;
				}

				public override object Get(object dataHolder)
				{
					Node node = (Node)dataHolder;
					TreeLayout.SubtreeShape subtreeShape = processor.layout.CreateNodeShape(node);
					if (processor.layout.IntegratedEdgeLabeling && node != parentNode)
					{
						new ParentEdgeLabelPlacer(node, processor.graph).PlaceIncomingLabels(subtreeShape, (sbyte)processor.GetDirection(processor.matrix), 2.0, processor.layout.GetEdgeLabelOrientationSupport(), false, processor.layout.GetEdgeLabelDP(), processor.layout.GetEdgeReversedMap());
					}
					if (extendBelow)
					{
						YPoint sourcePoint = processor.graph.GetSourcePointAbs(node.FirstOutEdge);
						subtreeShape.AddLineSegment(sourcePoint.X, subtreeShape.MaxY, sourcePoint.X, subtreeShape.MaxY + 1000.0);
					}
					return subtreeShape;
				}
			}

			/// <summary>
			/// Assigns ports for a collapsed node and its whole group. Unless the inner assignment
			/// is a DefaultPortAssignment in PortConstraint mode, the node gets a
			/// DefaultPortAssignment with mode None, and the map entry is replaced after its old
			/// value is saved. The node's group, its parent group and its child groups are then
			/// unhidden. Each member gets ports from the inner assignment, and all its in-edges and
			/// out-edges take the ports of its first in-edge and first out-edge. Visibility is
			/// reset to representatives afterwards.
			/// </summary>
			private sealed class MultiParentPortAssignment : IPortAssignment
			{

				private readonly IPortAssignment innerAssignment;

				private readonly IDataMap assignmentMap;

				private readonly SubtreeProcessor processor;

				public MultiParentPortAssignment(SubtreeProcessor processor, IPortAssignment innerAssignment, IDataMap assignmentMap)
				{
					this.processor = processor;
					this.innerAssignment = innerAssignment;
					this.assignmentMap = assignmentMap;
				}

				public void AssignPorts(LayoutGraph graph, Node node)
				{
					if (innerAssignment is DefaultPortAssignment && ((DefaultPortAssignment)innerAssignment).Mode == PortAssignmentMode.PortConstraint)
					{
						innerAssignment.AssignPorts(graph, node);
					}
					else
					{
						new DefaultPortAssignment(PortAssignmentMode.None, 0.5).AssignPorts(graph, node);
						if (assignmentMap != null)
						{
							processor.replacedAssignments.Set(node, assignmentMap.Get(node));
							assignmentMap.Set(node, new DefaultPortAssignment(PortAssignmentMode.None, 0.5));
						}
					}
					TreeLayoutNodeGrouper grouper = processor.placer.grouper;
					NodeList group = (NodeList)grouper.groupedParents[node];
					grouper.hider.UnhideNodes(group, true);
					NodeList parentGroup = new NodeList();
					Node parentRepresentative = grouper.GetRepresentative(node.FirstInEdge.Source, false);
					if (grouper.groupedParents.ContainsKey(parentRepresentative))
					{
						parentGroup.AddAll((NodeList)grouper.groupedParents[parentRepresentative]);
						grouper.hider.UnhideNodes(parentGroup, true);
					}
					NodeList childGroups = new NodeList();
					NodeList childRepresentatives = new NodeList();
					IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
					while (outEdgeCursor.Ok)
					{
						Edge edge = outEdgeCursor.Edge;
						Node child = grouper.GetRepresentative(edge.Target, true);
						childRepresentatives.Add(child);
						if (grouper.groupedParents.ContainsKey(child))
						{
							NodeList childGroup = (NodeList)grouper.groupedParents[child];
							childGroups.AddAll(childGroup);
						}
						outEdgeCursor.Next();
					}
					if (!childGroups.IsEmpty())
					{
						grouper.hider.UnhideNodes(childGroups, true);
					}
					INodeCursor nodeCursor = group.Nodes();
					while (nodeCursor.Ok)
					{
						Node member = nodeCursor.Node;
						innerAssignment.AssignPorts(graph, member);
						YPoint targetPointRel = graph.GetTargetPointRel(member.FirstInEdge);
						YPoint sourcePointRel = graph.GetSourcePointRel(member.FirstOutEdge);
						IEdgeCursor inEdgeCursor = member.GetInEdgeCursor();
						while (inEdgeCursor.Ok)
						{
							Edge inEdge = inEdgeCursor.Edge;
							graph.SetTargetPointRel(inEdge, targetPointRel);
							inEdgeCursor.Next();
						}
						IEdgeCursor memberOutEdgeCursor = member.GetOutEdgeCursor();
						while (memberOutEdgeCursor.Ok)
						{
							Edge outEdge = memberOutEdgeCursor.Edge;
							graph.SetSourcePointRel(outEdge, sourcePointRel);
							memberOutEdgeCursor.Next();
						}
						nodeCursor.Next();
					}
					if (!parentGroup.IsEmpty())
					{
						grouper.hider.Hide(parentGroup);
						grouper.hider.UnhideNode(parentRepresentative, true);
					}
					if (!childGroups.IsEmpty())
					{
						grouper.hider.Hide(childGroups);
						grouper.hider.UnhideNodes(childRepresentatives, true);
					}
					grouper.hider.Hide(group);
					grouper.hider.UnhideNode(node, true);
				}
			}

			/// <summary>
			/// Runs the inner assignment, then aligns edges at hidden group members. If the node's
			/// parent represents a group, that group is unhidden and every in-edge takes the target
			/// port of the first one. For each child that represents a group, the other members'
			/// first in-edges take this edge's source port. Each group is hidden again with its
			/// representative left visible.
			/// </summary>
			private sealed class SingleParentPortAssignment : IPortAssignment
			{

				private readonly IPortAssignment innerAssignment;

				private readonly SubtreeProcessor processor;

				public SingleParentPortAssignment(SubtreeProcessor processor, IPortAssignment innerAssignment)
				{
					this.processor = processor;
					this.innerAssignment = innerAssignment;
				}

				public void AssignPorts(LayoutGraph graph, Node node)
				{
					innerAssignment.AssignPorts(graph, node);
					TreeLayoutNodeGrouper grouper = processor.placer.grouper;
					if (node.InDegree > 0)
					{
						Node parent = grouper.GetRepresentative(node.FirstInEdge.Source, false);
						if (grouper.groupedParents.ContainsKey(parent))
						{
							NodeList parentGroup = (NodeList)grouper.groupedParents[parent];
							grouper.hider.UnhideNodes(parentGroup, true);
							YPoint targetPointRel = graph.GetTargetPointRel(node.FirstInEdge);
							IEdgeCursor inEdgeCursor = node.GetInEdgeCursor();
							while (inEdgeCursor.Ok)
							{
								Edge inEdge = inEdgeCursor.Edge;
								graph.SetTargetPointRel(inEdge, targetPointRel);
								inEdgeCursor.Next();
							}
							grouper.hider.Hide(parentGroup);
							grouper.hider.UnhideNode(parent, true);
						}
					}
					// The out-edges are copied into a list first, so hiding and unhiding child
					// groups cannot change the sequence being walked.
					EdgeList edgeList = new EdgeList(node.GetOutEdgeCursor());
					IEdgeCursor edgeCursor = edgeList.Edges();
					while (edgeCursor.Ok)
					{
						Edge edge = edgeCursor.Edge;
						Node child = grouper.GetRepresentative(edge.Target, true);
						if (grouper.groupedParents.ContainsKey(child))
						{
							NodeList childGroup = (NodeList)grouper.groupedParents[child];
							grouper.hider.UnhideNodes(childGroup, true);
							YPoint sourcePointRel = graph.GetSourcePointRel(edge);
							INodeCursor nodeCursor = childGroup.Nodes();
							while (nodeCursor.Ok)
							{
								Node member = nodeCursor.Node;
								if (member != child)
								{
									graph.SetSourcePointRel(member.FirstInEdge, sourcePointRel);
								}
								nodeCursor.Next();
							}
							grouper.hider.Hide(childGroup);
							grouper.hider.UnhideNode(child, true);
						}
						edgeCursor.Next();
					}
				}
			}
		}
	}
}
