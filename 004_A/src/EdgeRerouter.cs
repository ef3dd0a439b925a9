/*
 * Inserts edges into an existing embedding by following paths that a SplitNodePathFinder finds
 * through its blocks. A non-loop edge is rebuilt segment by segment: currentEdge always runs from
 * the last node reached to the original target, and each path step starts it, ends it, retargets
 * it to an owner node, or creates a split node on a crossed edge and retargets it there. Segments
 * are appended to routedEdges and tied to the original edge through partner, list-cell and
 * alternate data in the shared EdgeContext. With applyChanges on, each closed segment also splits
 * or merges a block; with it off, the finder is dropped after every edge.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class EdgeRerouter
{
private EdgeContext context;
private Graph graph;
private GroupTree nodeGroups;

/// <summary>
/// Created lazily in RouteEdges; kept across edges only while applyChanges is true.
/// </summary>
private SplitNodePathFinder pathFinder;

/// <summary>
/// Open segment: its source is the last node reached, and its target stays the original edge's
/// target until a later step retargets it.
/// </summary>
private Edge currentEdge;

private Edge currentMirror;

private Edge originalEdge;

/// <summary>
/// Segments of the current route in path order; EndRoute hands this list to the context as the
/// original edge's list.
/// </summary>
private EdgeList routedEdges;

/// <summary>
/// When false, blocks are not split or merged, and the finder is released after each edge.
/// </summary>
private bool applyChanges = true;

public EdgeRerouter(EdgeContext edgeContext)
{
	context = edgeContext;
	graph = context.GetGraph();
	nodeGroups = context.GetNodeGroups();
}

public virtual void Finish()
{
	if (pathFinder != null)
	{
		pathFinder.ReleaseMaps();
	}
}

public virtual bool ApplyChanges
{
	get
	{
		return applyChanges;
	}
	set
	{
		applyChanges = value;
	}
}

public static void RouteEdge(EdgeContext edgeContext, Edge edge)
{
	EdgeRerouter rerouter = new EdgeRerouter(edgeContext);
	rerouter.applyChanges = false;
	rerouter.RouteEdges(new EdgeList(edge));
	rerouter.Finish();
}

/// <summary>
/// Returns true when the path around the edge costs no more than the number of segments in its
/// current chain. Example: a chain of 3 segments with cost 3.0 gives true, cost 3.5 gives false.
/// The path list is filled but not routed here.
/// </summary>
public static bool IsRouteCheaper(EdgeContext edgeContext, Edge edge)
{
	EdgeList path = new EdgeList();
	EdgeList currentPath = edgeContext.GetEdgeList(edge);
	EdgeRerouter rerouter = new EdgeRerouter(edgeContext);
	rerouter.pathFinder = new SplitNodePathFinder(edgeContext);
	rerouter.applyChanges = false;
	double cost = rerouter.pathFinder.FindPathAroundEdge(edge, path);
	rerouter.Finish();
	bool result;
	if (cost > (double)currentPath.Count)
	{
		result = false;
	}
	else
	{
		result = true;
	}
	return result;
}

public virtual void RouteEdges(EdgeList edges)
{
	for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
	{
		if (pathFinder == null)
		{
			pathFinder = new SplitNodePathFinder(context);
		}
		originalEdge = edgeCursor.Edge;
		if (originalEdge.SelfLoop)
		{
			RouteSelfLoop(originalEdge);
		}
		else
		{
			EdgeList path = pathFinder.FindPath(originalEdge.Source, originalEdge.Target);
			RoutePath(path);
		}
		// With changes off, the finder is released and set to null, so the next edge gets a new
		// finder.
		if (!applyChanges)
		{
			pathFinder.ReleaseMaps();
			pathFinder = null;
		}
	}
}

/// <summary>
/// The loop and its mirror are both put at the front of the source's primary edges, the mirror
/// ahead of the loop. With changes on, the block of the last primary edge is split by the loop.
/// </summary>
private void RouteSelfLoop(Edge loop)
{
	Node source = loop.Source;
	Edge mirror = context.CreateMirror(loop);
	EdgeList edgeList = context.GetPrimaryEdges(source);
	edgeList.AddFirst(loop);
	edgeList.AddFirst(mirror);
	if (applyChanges)
	{
		Edge lastEdge = edgeList.LastEdge();
		Face face = context.GetBlock(lastEdge);
		SplitFace(face, loop);
	}
}

private void RoutePath(EdgeList path)
{
	Edge lastRouted = null;
	for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = path.Edges(); edgeCursor.Ok; edgeCursor.Next())
	{
		Edge edge = edgeCursor.Edge;
		// Edge kinds: 0 starts the route, 1 ends it at the original target, 2 crosses an existing
		// edge through a new split node, and 3 and 4 pass an owner node, placing the closed and
		// new segments in opposite lists; any other value throws.
		int side = pathFinder.GetEdgeSide(edge);
		switch (side)
		{
		case 0:
			lastRouted = StartRoute(edge);
			break;
		case 1:
			lastRouted = EndRoute(edge);
			break;
		case 2:
			lastRouted = RouteThroughSplit(edge);
			break;
		case 3:
			lastRouted = RouteBeforeOwner(edge);
			break;
		case 4:
			lastRouted = RouteAfterOwner(edge);
			break;
		default:
			{
				throw new System.Exception("Bad routing edge type!");
			}
		}
		// StartRoute returns null, so kind 0 is excluded; every other kind returns the segment it
		// just closed, which then divides the block around the path edge's source.
		if (applyChanges && side != 0)
		{
			Face face = pathFinder.GetBlockOfNode(edge.Source);
			SplitFace(face, lastRouted);
		}
	}
}

/// <summary>
/// Opens the first segment straight from the original source to the original target and places it
/// in the source's primary list before that node's edge on the block of the path edge's target.
/// routedEdges is created here, so this kind must come first for each edge.
/// </summary>
private Edge StartRoute(Edge pathEdge)
{
	currentEdge = graph.CreateEdge(originalEdge.Source, originalEdge.Target);
	Edge faceEdge = FindFaceEdge(originalEdge.Source, pathEdge.Target);
	context.InsertPrimaryBefore(originalEdge.Source, faceEdge, currentEdge);
	routedEdges = new EdgeList();
	ListCell listCell = routedEdges.AddLast(currentEdge);
	context.SetListCell(currentEdge, listCell);
	context.SetPartner(currentEdge, originalEdge);
	return null;
}

/// <summary>
/// The open segment already ends at the original target, so only its mirror is placed there, and
/// the collected segments become the original edge's list.
/// </summary>
private Edge EndRoute(Edge pathEdge)
{
	currentMirror = context.CreateMirror(currentEdge);
	Edge faceEdge = FindFaceEdge(originalEdge.Target, pathEdge.Source);
	context.InsertPrimaryBefore(originalEdge.Target, faceEdge, currentMirror);
	context.SetEdgeList(originalEdge, routedEdges);
	return currentEdge;
}

/// <summary>
/// Retargets the open segment to the owner, puts its mirror into the owner's secondary list before
/// the first cycle edge leaving the owner, then opens a new segment from the owner placed after
/// that cycle edge's alternate, turned so it leaves the owner. The closed segment's alternate is
/// the new one.
/// </summary>
private Edge RouteBeforeOwner(Edge pathEdge)
{
	Node owner = pathFinder.GetEdgeOwner(pathEdge);
	graph.ChangeEdge(currentEdge, currentEdge.Source, owner);
	currentMirror = context.CreateMirror(currentEdge);
	Edge cycleEdge = null;
	cycleEdge = FindCycleEdgeFrom(owner, currentMirror);
	context.InsertSecondaryBefore(owner, cycleEdge, currentMirror);
	Edge result = currentEdge;
	currentEdge = graph.CreateEdge(owner, originalEdge.Target);
	Edge alternate = context.GetAlternate(cycleEdge);
	if (alternate.Source != owner)
	{
		alternate = context.GetCounterpart(alternate);
	}
	context.InsertPrimaryAfter(owner, alternate, currentEdge);
	context.SetAlternate(result, currentEdge);
	ListCell listCell = routedEdges.AddLast(currentEdge);
	context.SetListCell(currentEdge, listCell);
	context.SetPartner(currentEdge, originalEdge);
	return result;
}

/// <summary>
/// Opposite placement to RouteBeforeOwner: the closed segment's mirror goes into the owner's
/// primary list after the face edge's alternate, the new segment into the secondary list before the
/// face edge, and the new segment's alternate points back to the closed one.
/// </summary>
private Edge RouteAfterOwner(Edge pathEdge)
{
	Node owner = pathFinder.GetEdgeOwner(pathEdge);
	graph.ChangeEdge(currentEdge, currentEdge.Source, owner);
	currentMirror = context.CreateMirror(currentEdge);
	Edge faceEdge = FindFaceEdge(owner, pathEdge.Target);
	Edge alternate = context.GetAlternate(faceEdge);
	if (alternate.Source != owner)
	{
		alternate = context.GetCounterpart(alternate);
	}
	context.InsertPrimaryAfter(owner, alternate, currentMirror);
	Edge result = currentEdge;
	currentEdge = graph.CreateEdge(owner, originalEdge.Target);
	context.InsertSecondaryBefore(owner, faceEdge, currentEdge);
	ListCell listCell = routedEdges.AddLast(currentEdge);
	context.SetListCell(currentEdge, listCell);
	context.SetPartner(currentEdge, originalEdge);
	context.SetAlternate(currentEdge, result);
	return result;
}

/// <summary>
/// Splits the crossed edge, which the finder gives as the path edge's mirror, at a new open node:
/// the crossed edge and its counterpart are replaced by two edge pairs through that node in the
/// owning chain and in the node edge lists. The open segment then ends at the split node and the
/// next one starts there.
/// </summary>
private Edge RouteThroughSplit(Edge pathEdge)
{
	Edge splitEdge = pathFinder.GetMirrorEdge(pathEdge);
	Edge counterpart = context.GetCounterpart(splitEdge);
	Edge splitToFirst = null;
	Edge splitToSecond = null;
	Edge firstToSplit = null;
	Edge secondToSplit = null;
	Node firstNode = splitEdge.Target;
	Node secondNode = splitEdge.Source;
	Node splitNode = null;
	GroupTreeNode firstGroup = nodeGroups.GetItem(firstNode);
	GroupTreeNode secondGroup = nodeGroups.GetItem(secondNode);
	bool swapped = false;
	// Normalizes the pair so that firstGroup is the child when one group is the parent (GetParentItem) of
	// the other.
	if (secondGroup == firstGroup.GetParentItem())
	{
		// When secondGroup is firstGroup's parent, the roles are exchanged, so from here
		// firstGroup holds the parent; splitEdge and counterpart trade places with the nodes.
		swapped = true;
		Node tempNode = firstNode;
		firstNode = secondNode;
		secondNode = tempNode;
		GroupTreeNode tempGroup = firstGroup;
		firstGroup = secondGroup;
		secondGroup = tempGroup;
		Edge tempEdge = counterpart;
		counterpart = splitEdge;
		splitEdge = tempEdge;
	}
	// Parent and child case: the split node becomes a child of the parent group. Otherwise it is
	// placed beside firstGroup under firstGroup's parent.
	if (firstGroup == secondGroup.GetParentItem())
	{
		splitNode = graph.CreateNode();
		context.SetNodeOpen(splitNode);
		GroupTreeNode splitGroup = nodeGroups.AddChild(firstGroup, splitNode);
		firstGroup.AddChildNode(splitGroup);
		// Works on whichever of the pair is not mirrored: its partner's list gets the two new
		// edges inserted in order before its cell, then the old edge is removed, keeping the chain
		// contiguous.
		if (!context.IsMirrored(counterpart))
		{
			Edge successor = context.GetSuccessor(counterpart);
			Edge alternate = context.GetAlternate(counterpart);
			Edge partner = context.GetPartner(counterpart);
			EdgeList edgeList = context.GetEdgeList(partner);
			context.IncrementCounter(partner);
			firstToSplit = graph.CreateEdge(firstNode, splitNode);
			splitToFirst = context.CreateMirror(firstToSplit);
			splitToSecond = graph.CreateEdge(splitNode, secondNode);
			secondToSplit = context.CreateMirror(splitToSecond);
			context.SetPartner(firstToSplit, partner);
			context.SetPartner(splitToSecond, partner);
			ListCell listCell = edgeList.InsertBefore(firstToSplit, context.GetListCell(counterpart));
			context.SetListCell(firstToSplit, listCell);
			listCell = edgeList.InsertBefore(splitToSecond, context.GetListCell(counterpart));
			context.SetListCell(splitToSecond, listCell);
			edgeList.Remove(counterpart);
			context.SetAlternate(firstToSplit, alternate);
			// The successor's alternate moves to the second half only when it has one.
			if (successor != null && context.GetAlternate(successor) != null)
			{
				context.SetAlternate(successor, splitToSecond);
			}
		}
		else
		{
			Edge predecessor = context.GetPredecessor(splitEdge);
			Edge alternate = context.GetAlternate(splitEdge);
			Edge partner = context.GetPartner(splitEdge);
			EdgeList edgeList = context.GetEdgeList(partner);
			context.IncrementCounter(partner);
			splitToFirst = graph.CreateEdge(splitNode, firstNode);
			firstToSplit = context.CreateMirror(splitToFirst);
			secondToSplit = graph.CreateEdge(secondNode, splitNode);
			splitToSecond = context.CreateMirror(secondToSplit);
			context.SetPartner(splitToFirst, partner);
			context.SetPartner(secondToSplit, partner);
			ListCell listCell = edgeList.InsertBefore(secondToSplit, context.GetListCell(splitEdge));
			context.SetListCell(secondToSplit, listCell);
			listCell = edgeList.InsertBefore(splitToFirst, context.GetListCell(splitEdge));
			context.SetListCell(splitToFirst, listCell);
			edgeList.Remove(splitEdge);
			context.SetAlternate(splitToFirst, alternate);
			if (predecessor != null && context.GetAlternate(predecessor) != null)
			{
				context.SetAlternate(predecessor, secondToSplit);
			}
		}
		// Here firstNode is the parent, so the crossed edge is replaced in its secondary list,
		// while secondNode's primary list gets the other half.
		context.ReplaceSecondaryEdge(firstNode, counterpart, firstToSplit);
		context.GetPrimaryEdges(splitNode).Add(splitToFirst);
		context.ReplacePrimaryEdge(secondNode, splitEdge, secondToSplit);
		context.GetPrimaryEdges(splitNode).Add(splitToSecond);
		RemoveOrHide(counterpart);
		RemoveOrHide(splitEdge);
	}
	else
	{
		splitNode = graph.CreateNode();
		context.SetNodeOpen(splitNode);
		GroupTreeNode parentGroup = (GroupTreeNode)firstGroup.GetParentItem();
		GroupTreeNode splitGroup = nodeGroups.AddChild(parentGroup, splitNode);
		parentGroup.AddChildNode(splitGroup);
		if (!context.IsMirrored(counterpart))
		{
			firstToSplit = graph.CreateEdge(firstNode, splitNode);
			splitToFirst = context.CreateMirror(firstToSplit);
			splitToSecond = graph.CreateEdge(splitNode, secondNode);
			secondToSplit = context.CreateMirror(splitToSecond);
			Edge partner = context.GetPartner(counterpart);
			// A crossed edge without a partner is in no chain yet, so it gets its own two-edge
			// list and becomes the partner of both halves.
			if (partner == null)
			{
				EdgeList edgeList = new EdgeList();
				context.SetEdgeList(counterpart, edgeList);
				ListCell listCell = edgeList.AddLast(firstToSplit);
				context.SetListCell(firstToSplit, listCell);
				listCell = edgeList.AddLast(splitToSecond);
				context.SetListCell(splitToSecond, listCell);
				context.SetPartner(firstToSplit, counterpart);
				context.SetPartner(splitToSecond, counterpart);
				context.IncrementCounter(counterpart);
			}
			else
			{
				context.IncrementCounter(partner);
				EdgeList edgeList = context.GetEdgeList(partner);
				Edge successor = context.GetSuccessor(counterpart);
				Edge predecessor = context.GetPredecessor(counterpart);
				ListCell listCell = edgeList.InsertBefore(firstToSplit, context.GetListCell(counterpart));
				context.SetListCell(firstToSplit, listCell);
				listCell = edgeList.InsertBefore(splitToSecond, context.GetListCell(counterpart));
				context.SetListCell(splitToSecond, listCell);
				edgeList.Remove(counterpart);
				context.SetPartner(firstToSplit, partner);
				context.SetPartner(splitToSecond, partner);
				// Chain neighbours whose alternate was the removed edge are pointed at the
				// adjacent new half.
				if (successor != null && context.GetAlternate(successor) == counterpart)
				{
					context.SetAlternate(successor, splitToSecond);
				}
				if (predecessor != null && context.GetAlternate(predecessor) == counterpart)
				{
					context.SetAlternate(predecessor, firstToSplit);
				}
			}
		}
		else
		{
			secondToSplit = graph.CreateEdge(secondNode, splitNode);
			splitToSecond = context.CreateMirror(secondToSplit);
			splitToFirst = graph.CreateEdge(splitNode, firstNode);
			firstToSplit = context.CreateMirror(splitToFirst);
			Edge partner = context.GetPartner(splitEdge);
			if (partner == null)
			{
				EdgeList edgeList = new EdgeList();
				context.SetEdgeList(splitEdge, edgeList);
				ListCell listCell = edgeList.AddLast(secondToSplit);
				context.SetListCell(secondToSplit, listCell);
				listCell = edgeList.AddLast(splitToFirst);
				context.SetListCell(splitToFirst, listCell);
				context.SetPartner(secondToSplit, splitEdge);
				context.SetPartner(splitToFirst, splitEdge);
				context.IncrementCounter(splitEdge);
			}
			else
			{
				context.IncrementCounter(partner);
				EdgeList edgeList = context.GetEdgeList(partner);
				Edge successor = context.GetSuccessor(splitEdge);
				Edge predecessor = context.GetPredecessor(splitEdge);
				ListCell listCell = edgeList.InsertBefore(secondToSplit, context.GetListCell(splitEdge));
				context.SetListCell(secondToSplit, listCell);
				listCell = edgeList.InsertBefore(splitToFirst, context.GetListCell(splitEdge));
				context.SetListCell(splitToFirst, listCell);
				edgeList.Remove(splitEdge);
				context.SetPartner(secondToSplit, partner);
				context.SetPartner(splitToFirst, partner);
				if (successor != null && context.GetAlternate(successor) == splitEdge)
				{
					context.SetAlternate(successor, splitToFirst);
				}
				if (predecessor != null && context.GetAlternate(predecessor) == splitEdge)
				{
					context.SetAlternate(predecessor, secondToSplit);
				}
			}
		}
		// In this case both end nodes hold the crossed edge in their primary lists.
		context.ReplacePrimaryEdge(firstNode, counterpart, firstToSplit);
		context.GetPrimaryEdges(splitNode).Add(splitToFirst);
		context.ReplacePrimaryEdge(secondNode, splitEdge, secondToSplit);
		context.GetPrimaryEdges(splitNode).Add(splitToSecond);
		RemoveOrHide(counterpart);
		RemoveOrHide(splitEdge);
	}
	context.IncrementCounter(originalEdge);
	graph.ChangeEdge(currentEdge, currentEdge.Source, splitNode);
	Edge result = currentEdge;
	Edge resultMirror = context.CreateMirror(result);
	// The closed segment's mirror goes after the split node's edge toward the source of the edge
	// the finder returned, and the new segment after the edge toward its target; swapped tells
	// which of first and second that is.
	if (swapped)
	{
		context.InsertPrimaryAfter(splitNode, splitToFirst, resultMirror);
	}
	else
	{
		context.InsertPrimaryAfter(splitNode, splitToSecond, resultMirror);
	}
	currentEdge = graph.CreateEdge(splitNode, originalEdge.Target);
	if (swapped)
	{
		context.InsertPrimaryAfter(splitNode, splitToSecond, currentEdge);
	}
	else
	{
		context.InsertPrimaryAfter(splitNode, splitToFirst, currentEdge);
	}
	context.SetPartner(currentEdge, originalEdge);
	ListCell routedCell = routedEdges.AddLast(currentEdge);
	context.SetListCell(currentEdge, routedCell);
	return result;
}

/// <summary>
/// Walks the cycle from the edge after start until one leaves source; the loop ends only when such
/// an edge exists, and start itself is checked last.
/// </summary>
private Edge FindCycleEdgeFrom(Node source, Edge start)
{
	Edge edge = context.GetNextInCycle(start);
	while (edge.Source != source)
	{
		edge = context.GetNextInCycle(edge);
	}
	return edge;
}

/// <summary>
/// Returns the first edge of the block holding faceNode that leaves source, or null when none does.
/// </summary>
private Edge FindFaceEdge(Node source, Node faceNode)
{
	Edge result = null;
	for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = pathFinder.GetBlockOfNode(faceNode).GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
	{
		if (edgeCursor.Edge.Source != source)
		{
			continue;
		}
		result = edgeCursor.Edge;
		break;
	}
	return result;
}

/// <summary>
/// A segment ending at an open node, as split nodes are, makes the context merge blocks; otherwise
/// it splits the block. Either way the finder is told which faces replaced the old one.
/// </summary>
private void SplitFace(Face face, Edge edge)
{
	Face[] faces;
	Node target = edge.Target;
	if (context.IsNodeOpen(target))
	{
		faces = context.MergeBlocks(face, edge, target);
	}
	else
	{
		faces = context.SplitBlock(face, edge);
	}
	pathFinder.SplitNode(face, faces);
}

/// <summary>
/// Visited edges are removed from the graph; all others are only hidden.
/// </summary>
private void RemoveOrHide(Edge edge)
{
	if (context.IsVisited(edge))
	{
		graph.RemoveEdge(edge);
	}
	else
	{
		graph.Hide(edge);
	}
}
}
