/*
 * Stands in for a set of nodes with a single new group node, so that a layout can move them as one
 * unit and the content can then follow. The constructor creates the group node, and the
 * inter-group edges added through AddSourceEdge and AddTargetEdge supply dummy endpoints.
 * PlaceGroupNode sizes and positions the group node as a thin bar across the graph's bounding box
 * and records where it put it. RedirectEdgesToGroupNode and RestoreEdges detach those dummies'
 * edges onto the group node and then reattach them. MoveContent shifts the content and dummies by
 * however far the group node has moved since placement.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
using System.Collections.Generic;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;

internal class CollapsedNodeGroup
{
	private object owner;
	private Node groupNode;
	private NodeList nodes;
	/// <summary>
	/// When set before PlaceGroupNode, the content is first shifted so the first node's location
	/// lands on this point.
	/// </summary>
	private YPoint anchor;
	/// <summary>
	/// Maps each redirected edge to the dummy it was taken from. RedirectEdgesToGroupNode fills it
	/// and RestoreEdges reads it.
	/// </summary>
	private IEdgeMap originalEndpoints;
	/// <summary>
	/// Where PlaceGroupNode put the group node. MoveContent measures the group node's later
	/// displacement from here.
	/// </summary>
	private YPoint placedLocation;
	private YRectangle bounds;
	private ObjectArrayList sourceEdges;
	private ObjectArrayList targetEdges;
	/// <summary>
	/// Rejects a null or empty list. The group node is added to the graph right away and centered
	/// on the first listed node, so it exists before any placement.
	/// </summary>
	internal CollapsedNodeGroup(object owner, zaldaNia.Layout.LayoutGraph graph, NodeList nodes)
	{
		if (nodes == null || nodes.IsEmpty())
		{
			throw new ArgumentException("List of nodes is null or empty.");
		}
		this.nodes = nodes;
		this.owner = owner;
		groupNode = graph.CreateNode();
		graph.SetCenter(groupNode, graph.GetCenter(nodes.FirstNode()));
	}
	internal virtual NodeList GetNodes()
	{
		return nodes;
	}
	internal virtual Node GetGroupNode()
	{
		return groupNode;
	}
	internal virtual object GetOwner()
	{
		return owner;
	}
	internal virtual YRectangle GetBounds()
	{
		return bounds;
	}
	internal virtual void SetBounds(YRectangle bounds)
	{
		this.bounds = bounds;
	}
	internal virtual void AddSourceEdge(SubComponentLayoutStage.InterGroupEdge edge)
	{
		if (sourceEdges == null)
		{
			sourceEdges = new ObjectArrayList();
		}
		sourceEdges.Add(edge);
	}
	internal virtual void AddTargetEdge(SubComponentLayoutStage.InterGroupEdge edge)
	{
		if (targetEdges == null)
		{
			targetEdges = new ObjectArrayList();
		}
		targetEdges.Add(edge);
	}
	internal virtual IList<object> GetSourceEdges()
	{
		return sourceEdges;
	}
	internal virtual IList<object> GetTargetEdges()
	{
		return targetEdges;
	}
	/// <summary>
	/// Returns null when no source edge was added, which is why MoveContentNodes and
	/// RedirectEdgesToGroupNode test the result before use.
	/// </summary>
	internal virtual NodeList GetSourceNodes()
	{
		if (sourceEdges != null)
		{
			NodeList nodeList = new NodeList();
			IToggleable iterator = sourceEdges.GetIterator();
			while (iterator.IsEnabled())
			{
				SubComponentLayoutStage.InterGroupEdge interGroupEdge = (SubComponentLayoutStage.InterGroupEdge)iterator.GetValue();
				nodeList.Add(interGroupEdge.GetSourceDummy());
			}
			return nodeList;
		}
		return null;
	}
	internal virtual NodeList GetTargetNodes()
	{
		if (targetEdges != null)
		{
			NodeList nodeList = new NodeList();
			IToggleable iterator = targetEdges.GetIterator();
			while (iterator.IsEnabled())
			{
				SubComponentLayoutStage.InterGroupEdge interGroupEdge = (SubComponentLayoutStage.InterGroupEdge)iterator.GetValue();
				nodeList.Add(interGroupEdge.GetTargetDummy());
			}
			return nodeList;
		}
		return null;
	}
	internal virtual YPoint GetAnchor()
	{
		return anchor;
	}
	internal virtual void SetAnchor(YPoint anchor)
	{
		this.anchor = anchor;
	}
	/// <summary>
	/// The orientation picks the bar's direction. Values 0 and 2 give a full-width bar one unit
	/// high, and any other value gives a full-height bar one unit wide. The ratio places the bar
	/// along the other axis, measured from the near edge for 0 and 1 and from the far edge for 2
	/// and 3.
	/// </summary>
	internal virtual void PlaceGroupNode(zaldaNia.Layout.LayoutGraph graph, sbyte orientation, double ratio)
	{
		if (anchor != null)
		{
			double deltaX = anchor.X - graph.GetX(nodes.FirstNode());
			double deltaY = anchor.Y - graph.GetY(nodes.FirstNode());
			MoveContentNodes(graph, deltaX, deltaY);
		}
		// The box spans every node and edge in the graph, not just this group, and is measured
		// after the anchor shift.
		zaldaNia.Algorithms.Geometry.Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), true, true, true);
		double x;
		double y;
		// Example: with box Y 10, height 100 and ratio 0.25, orientation 0 gives y = 35 and
		// orientation 2 gives y = 10 + 0.75 * 100 = 85.
		if (orientation == 0 || orientation == 2)
		{
			graph.SetSize(groupNode, boundingBox.Width, 1.0);
			x = boundingBox.X;
			if (orientation == 0)
			{
				y = boundingBox.Y + ratio * boundingBox.Height;
			}
			else
			{
				y = boundingBox.Y + (1.0 - ratio) * boundingBox.Height;
			}
		}
		else
		{
			graph.SetSize(groupNode, 1.0, boundingBox.Height);
			y = boundingBox.Y;
			if (orientation == 1)
			{
				x = boundingBox.X + ratio * boundingBox.Width;
			}
			else
			{
				x = boundingBox.X + (1.0 - ratio) * boundingBox.Width;
			}
		}
		graph.SetLocation(groupNode, x, y);
		// Must be recorded here, because MoveContent throws if it is still null.
		placedLocation = new YPoint(x, y);
		new OccupiedRowLabelPlacer().ComputeNodeLabelLayouts(graph, groupNode, boundingBox);
	}
	/// <summary>
	/// Only the first out-edge of each source dummy and the first in-edge of each target dummy are
	/// moved. Each call starts a fresh map, so only the latest redirection can be undone.
	/// </summary>
	internal virtual void RedirectEdgesToGroupNode(zaldaNia.Layout.LayoutGraph graph)
	{
		originalEndpoints = Maps.CreateHashedEdgeMap();
		NodeList sourceNodes = GetSourceNodes();
		if (sourceNodes != null)
		{
			INodeCursor nodeCursor = sourceNodes.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				Edge firstOutEdge = node.FirstOutEdge;
				originalEndpoints.Set(firstOutEdge, node);
				// The absolute port point is saved and written back after ChangeEdge, so the edge
				// keeps its drawn end point instead of one taken relative to the group node.
				YPoint sourcePointAbs = graph.GetSourcePointAbs(firstOutEdge);
				graph.ChangeEdge(firstOutEdge, groupNode, firstOutEdge.Target);
				graph.SetSourcePointAbs(firstOutEdge, sourcePointAbs);
				nodeCursor.Next();
			}
		}
		NodeList targetNodes = GetTargetNodes();
		if (targetNodes != null)
		{
			INodeCursor targetCursor = targetNodes.Nodes();
			while (targetCursor.Ok)
			{
				Node targetNode = targetCursor.Node;
				Edge firstInEdge = targetNode.FirstInEdge;
				originalEndpoints.Set(firstInEdge, targetNode);
				YPoint targetPointAbs = graph.GetTargetPointAbs(firstInEdge);
				graph.ChangeEdge(firstInEdge, firstInEdge.Source, groupNode);
				graph.SetTargetPointAbs(firstInEdge, targetPointAbs);
				targetCursor.Next();
			}
		}
	}
	/// <summary>
	/// Needs a prior RedirectEdgesToGroupNode. It throws if the group node holds an edge the map
	/// does not know. Port points are not restored here.
	/// </summary>
	internal virtual void RestoreEdges(zaldaNia.Layout.LayoutGraph graph)
	{
		if (originalEndpoints == null || groupNode == null)
		{
			throw new InvalidOperationException("No reference node or original endpoint information for redirecting edges found");
		}
		// Each ChangeEdge takes the edge off the group node, so FirstOutEdge moves on and the loop
		// ends once none are left.
		while (groupNode.FirstOutEdge != null)
		{
			Edge firstOutEdge = groupNode.FirstOutEdge;
			Node source = (Node)originalEndpoints.Get(firstOutEdge);
			if (source == null)
			{
				throw new InvalidOperationException("Did not find original source for edge " + firstOutEdge);
			}
			graph.ChangeEdge(firstOutEdge, source, firstOutEdge.Target);
		}
		while (groupNode.FirstInEdge != null)
		{
			Edge firstInEdge = groupNode.FirstInEdge;
			Node target = (Node)originalEndpoints.Get(firstInEdge);
			if (target == null)
			{
				throw new InvalidOperationException("Did not find original target for edge" + firstInEdge);
			}
			graph.ChangeEdge(firstInEdge, firstInEdge.Source, target);
		}
	}
	/// <summary>
	/// Example: placed at (50, 20) and now at (80, 20), the content and dummies move 30 to the
	/// right. This requires PlaceGroupNode to have run first.
	/// </summary>
	internal virtual void MoveContent(zaldaNia.Layout.LayoutGraph graph)
	{
		if (groupNode == null || placedLocation == null)
		{
			throw new InvalidOperationException("No reference node/location to base movement of content nodes on");
		}
		double deltaX = graph.GetX(groupNode) - placedLocation.X;
		double deltaY = graph.GetY(groupNode) - placedLocation.Y;
		MoveContentNodes(graph, deltaX, deltaY);
	}
	private void MoveContentNodes(zaldaNia.Layout.LayoutGraph graph, double deltaX, double deltaY)
	{
		// Works on a copy, so the group's own node list is not extended with the dummy nodes.
		NodeList nodeList = new NodeList();
		nodeList.AddAll(nodes);
		NodeList sourceNodes = GetSourceNodes();
		if (sourceNodes != null)
		{
			nodeList.AddAll(sourceNodes);
		}
		NodeList targetNodes = GetTargetNodes();
		if (targetNodes != null)
		{
			nodeList.AddAll(targetNodes);
		}
		LayoutGraphUtilities.MoveSubgraph(graph, nodeList.Nodes(), deltaX, deltaY);
	}
}
