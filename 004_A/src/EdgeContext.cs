/*
 * Keeps working state for each edge and node of a graph whose faces come from an embedding, and
 * lets stages walk and edit those faces. Records for edges and nodes are created lazily in graph
 * maps the first time any accessor touches an element, so even a read stores a default record.
 * Many edge getters first swap a flagged edge for its linked edge, so a mirrored edge and its
 * counterpart share one record. Face tracing goes through a nested resolver that calls
 * GetNextInCycle, which reads the primary and secondary node edge lists that PartitionNodeEdges
 * fills.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

internal class EdgeContext
{
	internal Graph Graph;

	/// <summary>
	/// Holds faces, edge flags and edge links; the constructor leaves it null, so SetFlags must run
	/// before any method that reads it.
	/// </summary>
	internal PlanarizedEmbedding EdgeFlags;

	/// <summary>
	/// Group tree whose parent relation decides between a node's primary and secondary edge list.
	/// </summary>
	private GroupTree nodeGroups;

	/// <summary>
	/// NodeData per node, filled lazily by GetNodeData and released by DisposeMaps.
	/// </summary>
	private INodeMap nodeDataMap;

	/// <summary>
	/// EdgeData per edge, filled lazily by GetEdgeData and released by DisposeMaps.
	/// </summary>
	private IEdgeMap edgeDataMap;

	/// <summary>
	/// Given to the embedding's face tracing so that each step around a face is chosen by
	/// GetNextInCycle.
	/// </summary>
	private readonly IEdgeMapper resolver;

	public EdgeContext(LayoutGraph layoutGraph, GroupTree groups)
	{
		resolver = new EdgeResolver(this);
		Graph = layoutGraph;
		nodeGroups = groups;
		nodeDataMap = layoutGraph.CreateNodeMap();
		edgeDataMap = layoutGraph.CreateEdgeMap();
	}

	public virtual PlanarizedEmbedding GetFlags()
	{
		return EdgeFlags;
	}

	public virtual void SetFlags(PlanarizedEmbedding flags)
	{
		EdgeFlags = flags;
	}

	/// <summary>
	/// Every per-edge and per-node accessor goes through these two maps, so this belongs after
	/// their last use.
	/// </summary>
	public virtual void DisposeMaps()
	{
		Graph.DisposeNodeMap(nodeDataMap);
		Graph.DisposeEdgeMap(edgeDataMap);
	}

	public virtual GroupTree GetNodeGroups()
	{
		return nodeGroups;
	}

	public virtual Graph GetGraph()
	{
		return Graph;
	}

	public virtual bool IsMirrored(Edge edge)
	{
		return EdgeFlags.IsEdgeFlagged(edge);
	}

	public virtual void SetMirrored(Edge edge, bool mirrored)
	{
		EdgeFlags.SetEdgeFlag(edge, mirrored);
	}

	public virtual Face GetBlock(Edge edge)
	{
		return EdgeFlags.GetFace(edge);
	}

	public virtual Edge GetCounterpart(Edge edge)
	{
		return EdgeFlags.GetLinkedEdge(edge);
	}

	public virtual void SetCounterpart(Edge edge, Edge counterpart)
	{
		EdgeFlags.LinkEdges(edge, counterpart);
	}

	public virtual IBendCursor GetBlockCursor()
	{
		return EdgeFlags.GetFaceCursor();
	}

	/// <summary>
	/// Retraces all faces, taking each next edge from GetNextInCycle, so the node edge lists must
	/// already contain every counterpart it looks up.
	/// </summary>
	public virtual void ApplyResolver()
	{
		EdgeFlags.TraceFacesWith(resolver);
	}

	/// <summary>
	/// A null list clears HasPrimary so GetEdgeList returns null; the edge is used as given,
	/// without the redirect GetEdgeList applies to flagged edges.
	/// </summary>
	public virtual void SetEdgeList(Edge edge, EdgeList edgeList)
	{
		if (edgeList == null)
		{
			SetHasEdgeList(edge, false);
		}
		else
		{
			SetHasEdgeList(edge, true);
		}
		GetEdgeData(edge).Payload = edgeList;
	}

	/// <summary>
	/// A flagged edge is read through its linked edge, so a mirrored edge reports its counterpart's
	/// list.
	/// </summary>
	public virtual EdgeList GetEdgeList(Edge edge)
	{
		if (EdgeFlags.IsEdgeFlagged(edge))
		{
			edge = EdgeFlags.GetLinkedEdge(edge);
		}
		if (!HasEdgeList(edge))
		{
			return null;
		}
		return GetEdgeData(edge).Payload as EdgeList;
	}

	public virtual void SetPartner(Edge edge, Edge partner)
	{
		GetEdgeData(edge).Partner = partner;
	}

	public virtual Edge GetPartner(Edge edge)
	{
		if (EdgeFlags.IsEdgeFlagged(edge))
		{
			edge = EdgeFlags.GetLinkedEdge(edge);
		}
		return GetEdgeData(edge).Partner;
	}

	public virtual EdgeList GetPartnerEdgeList(Edge edge)
	{
		if (EdgeFlags.IsEdgeFlagged(edge))
		{
			edge = EdgeFlags.GetLinkedEdge(edge);
		}
		Edge partner = GetPartner(edge);
		if (partner != null)
		{
			return GetEdgeList(partner);
		}
		return null;
	}

	/// <summary>
	/// Returns the edge in the cell before this edge's ListCell, or null when there is no cell or
	/// no earlier one; GetSuccessor does the same with the next cell.
	/// </summary>
	public virtual Edge GetPredecessor(Edge edge)
	{
		if (EdgeFlags.IsEdgeFlagged(edge))
		{
			edge = EdgeFlags.GetLinkedEdge(edge);
		}
		ListCell listCell = GetEdgeData(edge).Cell;
		if (listCell == null)
		{
			return null;
		}
		listCell = listCell.Pred();
		if (listCell == null)
		{
			return null;
		}
		return (Edge)listCell.Info;
	}

	public virtual Edge GetSuccessor(Edge edge)
	{
		if (EdgeFlags.IsEdgeFlagged(edge))
		{
			edge = EdgeFlags.GetLinkedEdge(edge);
		}
		ListCell listCell = GetEdgeData(edge).Cell;
		if (listCell == null)
		{
			return null;
		}
		listCell = listCell.Succ();
		if (listCell == null)
		{
			return null;
		}
		return (Edge)listCell.Info;
	}

	public virtual void SetAlternate(Edge edge, Edge alternate)
	{
		GetEdgeData(edge).Alternate = alternate;
	}

	public virtual Edge GetAlternate(Edge edge)
	{
		if (EdgeFlags.IsEdgeFlagged(edge))
		{
			edge = EdgeFlags.GetLinkedEdge(edge);
		}
		return GetEdgeData(edge).Alternate;
	}

	public virtual void SetListCell(Edge edge, ListCell listCell)
	{
		GetEdgeData(edge).Cell = listCell;
	}

	public virtual ListCell GetListCell(Edge edge)
	{
		return GetEdgeData(edge).Cell;
	}

	/// <summary>
	/// Adds the reverse edge from target to source, links it to the original in the embedding and
	/// marks the new edge, which is returned.
	/// </summary>
	public virtual Edge CreateMirror(Edge edge)
	{
		Edge mirror = EdgeFlags.GetLinkedEdge(edge);
		mirror = Graph.CreateEdge(edge.Target, edge.Source);
		EdgeFlags.LinkEdges(edge, mirror);
		EdgeFlags.MarkEdge(mirror);
		return mirror;
	}

	/// <summary>
	/// Picks the next edge around a face: the cyclic successor, in the target's list, of the edge
	/// linked to this one, as in a rotation-system face walk. The secondary list is used when the
	/// target's group item is the parent of the source's item, matching how PartitionNodeEdges
	/// sorted that reverse edge. Example: list [r, a, b] with r the linked edge gives a; with r
	/// last, the step wraps to the first entry.
	/// </summary>
	public virtual Edge GetNextInCycle(Edge edge)
	{
		GroupTreeNode targetItem = nodeGroups.GetItem(edge.Target);
		ComponentItem sourceItem = nodeGroups.GetItem(edge.Source);
		Edge counterpart = EdgeFlags.GetLinkedEdge(edge);
		EdgeList edgeList;
		if ((object)targetItem == (object)sourceItem.GetParent())
		{
			edgeList = GetSecondaryEdges(edge.Target);
		}
		else
		{
			edgeList = GetPrimaryEdges(edge.Target);
		}
		return (Edge)edgeList.CyclicSucc(edgeList.FindCell(counterpart)).Info;
	}

	/// <summary>
	/// Visited, Processed, Removed, Locked and Hidden are only ever set to true; no method here
	/// clears them.
	/// </summary>
	public virtual void SetVisited(Edge edge)
	{
		GetEdgeData(edge).Visited = true;
	}

	public virtual bool IsVisited(Edge edge)
	{
		return GetEdgeData(edge).Visited;
	}

	public virtual void SetProcessed(Edge edge)
	{
		GetEdgeData(edge).Processed = true;
	}

	public virtual bool IsProcessed(Edge edge)
	{
		return GetEdgeData(edge).Processed;
	}

	public virtual void SetRemoved(Edge edge)
	{
		GetEdgeData(edge).Removed = true;
	}

	public virtual bool IsRemoved(Edge edge)
	{
		return GetEdgeData(edge).Removed;
	}

	public virtual void SetLocked(Edge edge)
	{
		GetEdgeData(edge).Locked = true;
	}

	public virtual bool IsLocked(Edge edge)
	{
		return GetEdgeData(edge).Locked;
	}

	public virtual void SetHidden(Edge edge)
	{
		GetEdgeData(edge).Hidden = true;
	}

	public virtual bool IsHidden(Edge edge)
	{
		return GetEdgeData(edge).Hidden;
	}

	public virtual void SetHasEdgeList(Edge edge, bool value)
	{
		GetEdgeData(edge).HasPrimary = value;
	}

	public virtual bool HasEdgeList(Edge edge)
	{
		return GetEdgeData(edge).HasPrimary;
	}

	public virtual void SetLinked(Edge edge, bool value)
	{
		GetEdgeData(edge).HasLinked = value;
	}

	public virtual bool IsLinked(Edge edge)
	{
		return GetEdgeData(edge).HasLinked;
	}

	/// <summary>
	/// A null edge clears HasLinked so GetLinkedEdge returns null; this link lives in EdgeData,
	/// apart from the embedding link that GetCounterpart reads.
	/// </summary>
	public virtual void SetLinkedEdge(Edge edge, Edge linkedEdge)
	{
		if (linkedEdge == null)
		{
			GetEdgeData(edge).HasLinked = false;
		}
		else
		{
			GetEdgeData(edge).HasLinked = true;
		}
		GetEdgeData(edge).Payload = linkedEdge;
	}

	public virtual Edge GetLinkedEdge(Edge edge)
	{
		if (!GetEdgeData(edge).HasLinked)
		{
			return null;
		}
		return GetEdgeData(edge).Payload as Edge;
	}

	public virtual void SetHasSecondaryList(Edge edge, bool value)
	{
		GetEdgeData(edge).HasSecondary = value;
	}

	public virtual bool HasSecondaryList(Edge edge)
	{
		return GetEdgeData(edge).HasSecondary;
	}

	public virtual void SetSecondaryEdgeList(Edge edge, EdgeList edgeList)
	{
		if (edgeList == null)
		{
			GetEdgeData(edge).HasSecondary = false;
		}
		else
		{
			GetEdgeData(edge).HasSecondary = true;
		}
		GetEdgeData(edge).Payload = edgeList;
	}

	public virtual EdgeList GetSecondaryEdgeList(Edge edge)
	{
		if (!GetEdgeData(edge).HasSecondary)
		{
			return null;
		}
		return GetEdgeData(edge).Payload as EdgeList;
	}

	public virtual void IncrementCounter(Edge edge)
	{
		GetEdgeData(edge).Counter++;
	}

	public virtual void DecrementCounter(Edge edge)
	{
		GetEdgeData(edge).Counter--;
	}

	public virtual void SetCounter(Edge edge, int counter)
	{
		GetEdgeData(edge).Counter = counter;
	}

	public virtual int GetCounter(Edge edge)
	{
		return GetEdgeData(edge).Counter;
	}

	/// <summary>
	/// Any first access, even a read such as IsVisited, stores a new record with flags false,
	/// counter 0 and references null.
	/// </summary>
	private EdgeData GetEdgeData(Edge edge)
	{
		EdgeData data = (EdgeData)edgeDataMap.Get(edge);
		if (data == null)
		{
			data = CreateEdgeData();
			edgeDataMap.Set(edge, data);
		}
		return data;
	}

	private EdgeData CreateEdgeData()
	{
		return new EdgeData();
	}

	public virtual EdgeList GetPrimaryEdges(Node node)
	{
		return GetNodeData(node).PrimaryEdges;
	}

	public virtual void SetPrimaryEdges(Node node, EdgeList edgeList)
	{
		GetNodeData(node).PrimaryEdges = edgeList;
	}

	public virtual void RemovePrimaryEdge(Node node, Edge edge)
	{
		GetPrimaryEdges(node).Remove(edge);
	}

	/// <summary>
	/// FindCell locates the reference edge, which has to be in the node's list for the insert to
	/// have a position.
	/// </summary>
	public virtual void InsertPrimaryAfter(Node node, Edge reference, Edge edge)
	{
		EdgeList edgeList = GetPrimaryEdges(node);
		edgeList.InsertAfter(edge, edgeList.FindCell(reference));
	}

	public virtual void InsertPrimaryBefore(Node node, Edge reference, Edge edge)
	{
		EdgeList edgeList = GetPrimaryEdges(node);
		edgeList.InsertBefore(edge, edgeList.FindCell(reference));
	}

	/// <summary>
	/// Inserting after the old edge before removing it leaves the new edge at the old edge's place
	/// in the order.
	/// </summary>
	public virtual void ReplacePrimaryEdge(Node node, Edge oldEdge, Edge newEdge)
	{
		EdgeList edgeList = GetPrimaryEdges(node);
		edgeList.InsertAfter(newEdge, edgeList.FindCell(oldEdge));
		edgeList.Remove(oldEdge);
	}

	public virtual EdgeList GetSecondaryEdges(Node node)
	{
		return GetNodeData(node).SecondaryEdges;
	}

	public virtual void SetSecondaryEdges(Node node, EdgeList edgeList)
	{
		GetNodeData(node).SecondaryEdges = edgeList;
	}

	public virtual void RemoveSecondaryEdge(Node node, Edge edge)
	{
		GetSecondaryEdges(node).Remove(edge);
	}

	public virtual void InsertSecondaryAfter(Node node, Edge reference, Edge edge)
	{
		EdgeList edgeList = GetSecondaryEdges(node);
		edgeList.InsertAfter(edge, edgeList.FindCell(reference));
	}

	public virtual void InsertSecondaryBefore(Node node, Edge reference, Edge edge)
	{
		EdgeList edgeList = GetSecondaryEdges(node);
		edgeList.InsertBefore(edge, edgeList.FindCell(reference));
	}

	public virtual void ReplaceSecondaryEdge(Node node, Edge oldEdge, Edge newEdge)
	{
		EdgeList edgeList = GetSecondaryEdges(node);
		edgeList.InsertAfter(newEdge, edgeList.FindCell(oldEdge));
		edgeList.Remove(oldEdge);
	}

	/// <summary>
	/// States follow the NodeData constants: 0 closed, the default of a new record, 1 open and 2
	/// done.
	/// </summary>
	public virtual void SetNodeOpen(Node node)
	{
		GetNodeData(node).State = 1;
	}

	public virtual bool IsNodeOpen(Node node)
	{
		return GetNodeData(node).State == 1;
	}

	public virtual bool IsNodeClosed(Node node)
	{
		return GetNodeData(node).State == 0;
	}

	public virtual void SetNodeDone(Node node)
	{
		GetNodeData(node).State = 2;
	}

	public virtual bool IsNodeDone(Node node)
	{
		return GetNodeData(node).State == 2;
	}

	public virtual int GetNodeState(Node node)
	{
		return GetNodeData(node).State;
	}

	public virtual void SetSortedEdges(Node node, EdgeList edgeList)
	{
		GetNodeData(node).SortedEdges = edgeList;
	}

	public virtual EdgeList GetSortedEdges(Node node)
	{
		return GetNodeData(node).SortedEdges;
	}

	/// <summary>
	/// A new record starts closed, with empty primary and secondary lists and no sorted list.
	/// </summary>
	private NodeData GetNodeData(Node node)
	{
		NodeData data = (NodeData)nodeDataMap.Get(node);
		if (data == null)
		{
			data = new NodeData();
			data.SecondaryEdges = new EdgeList();
			data.PrimaryEdges = new EdgeList();
			data.State = 0;
			data.SortedEdges = null;
			nodeDataMap.Set(node, data);
		}
		return data;
	}

	public virtual void ResetNodes()
	{
		INodeCursor nodeCursor = Graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			PartitionNodeEdges(nodeCursor.Node);
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Splits out-edges by group. An edge goes to secondary when the node's item is the one
	/// GetParent gives for the target's item, and to primary otherwise. Both lists are cleared
	/// first, so the call is repeatable.
	/// </summary>
	public virtual void PartitionNodeEdges(Node node)
	{
		EdgeList primaryEdges = GetPrimaryEdges(node);
		primaryEdges.Clear();
		EdgeList secondaryEdges = GetSecondaryEdges(node);
		secondaryEdges.Clear();
		IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
		while (outEdgeCursor.Ok)
		{
			Node target = outEdgeCursor.Edge.Target;
			ComponentItem targetItem = nodeGroups.GetItem(target);
			if ((object)nodeGroups.GetItem(node) != (object)targetItem.GetParent())
			{
				primaryEdges.AddLast(outEdgeCursor.Edge);
			}
			else
			{
				secondaryEdges.AddLast(outEdgeCursor.Edge);
			}
			outEdgeCursor.Next();
		}
	}

	public virtual void SortAllNodes()
	{
		INodeCursor nodeCursor = Graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			SortNodeEdges(nodeCursor.Node);
			nodeCursor.Next();
		}
	}

	/// <summary>
	/// Reorders the node's out-edges so secondary edges come first and primary edges after, each
	/// keeping its list order. Example: secondary [a] and primary [c, b] give a, c, b.
	/// </summary>
	public virtual void SortNodeEdges(Node node)
	{
		EdgeList edgeList = new EdgeList();
		edgeList.AddAll(GetSecondaryEdges(node).Edges());
		edgeList.AddAll(GetPrimaryEdges(node).Edges());
		node.SortOutEdges(new EdgeOrderComparer(edgeList));
	}

	/// <summary>
	/// Drops the face from the embedding's face set and traces one face from the edge and one from
	/// its counterpart, returned in that order. Both traces share one visited array sized by the
	/// graph's edge count.
	/// </summary>
	public virtual Face[] SplitBlock(Face face, Edge edge)
	{
		EdgeFlags.Faces.Remove(face);
		Face[] faces = new Face[2];
		bool[] visited = new bool[Graph.E];
		faces[0] = EdgeFlags.TraceFace(edge, resolver, visited);
		faces[1] = EdgeFlags.TraceFace(GetCounterpart(edge), resolver, visited);
		return faces;
	}

	/// <summary>
	/// Orients the edge away from the node, then reads the node's primary list cyclically: the
	/// entry after it yields firstEdge as its counterpart, and the entry two further on is
	/// secondEdge. Example: [s, x, y, z] with start s gives the counterpart of x and z.
	/// </summary>
	public virtual Face[] MergeBlocks(Face face, Edge edge, Node node)
	{
		Edge start = edge;
		if (edge.Target == node)
		{
			start = GetCounterpart(edge);
		}
		EdgeList edgeList = GetPrimaryEdges(node);
		ListCell listCell = edgeList.FindCell(start);
		listCell = edgeList.CyclicSucc(listCell);
		Edge firstEdge = GetCounterpart((Edge)listCell.Info);
		listCell = edgeList.CyclicSucc(edgeList.CyclicSucc(listCell));
		Edge secondEdge = (Edge)listCell.Info;
		Edge matchEdge = null;
		// Searches the face for the edge from secondEdge's target to firstEdge's source; in its
		// counterpart's face that edge is replaced by firstEdge and secondEdge.
		IEdgeCursor edgeCursor = face.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			matchEdge = edgeCursor.Edge;
			if (matchEdge.Source == secondEdge.Target && matchEdge.Target == firstEdge.Source)
			{
				break;
			}
			edgeCursor.Next();
		}
		matchEdge = GetCounterpart(matchEdge);
		Face adjacentFace = GetBlock(matchEdge);
		adjacentFace.ReplaceEdge(matchEdge, firstEdge, secondEdge);
		EdgeFlags.SetFace(firstEdge, adjacentFace);
		EdgeFlags.SetFace(secondEdge, adjacentFace);
		// Finally splits the face along the given edge and returns the two new faces.
		return SplitBlock(face, edge);
	}

	private sealed class EdgeResolver : IEdgeMapper
	{
		private readonly EdgeContext context;

		public EdgeResolver(EdgeContext owner)
		{
			context = owner;
		}

		public Edge MapEdge(Edge edge)
		{
			return context.GetNextInCycle(edge);
		}
	}

	private class EdgeData : PlanarEmbedding.EdgeData
	{
		public EdgeData()
		{
		}

		/// <summary>
		/// Shared by SetEdgeList, SetLinkedEdge and SetSecondaryEdgeList; each getter reads it only
		/// when its own Has flag is set and casts with as, so a payload of another type comes back
		/// null.
		/// </summary>
		internal object Payload;

		internal Edge Partner;

		internal Edge Alternate;

		internal ListCell Cell;

		internal bool Visited;

		internal bool Processed;

		internal bool Removed;

		internal bool Locked;

		internal bool Hidden;

		internal bool HasPrimary;

		internal bool HasLinked;

		internal bool HasSecondary;

		internal int Counter;
	}

	private class NodeData
	{
		public NodeData()
		{
		}

		internal const int StateClosed = 0;

		internal const int StateOpen = 1;

		internal const int StateDone = 2;

		internal int State;

		internal EdgeList PrimaryEdges;

		internal EdgeList SecondaryEdges;

		internal EdgeList SortedEdges;
	}

	internal class EdgeOrderComparer : IComparer<object>
	{
		private EdgeList order;

		internal EdgeOrderComparer(EdgeList edgeOrder)
		{
			order = edgeOrder;
		}

		/// <summary>
		/// Compares positions in the given list; IndexOf searches linearly, so each comparison
		/// costs time proportional to the list length.
		/// </summary>
		public virtual int Compare(object edge1, object edge2)
		{
			Edge first = (Edge)edge1;
			Edge second = (Edge)edge2;
			return Comparers.CompareInts(order.IndexOf(first), order.IndexOf(second));
		}
	}
}
