/*
 * Replaces every graph edge whose end nodes lie in different branches of the group tree with a
 * chain of new edges that climbs from the source's group and then descends to the target's group.
 * Collect resets node state in the shared EdgeContext, runs BuildEdgePath on each edge and sorts
 * all nodes. The chain becomes the edge's list and is linked through partner, alternate and
 * list-cell data, and the original pair is hidden.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class EdgePathBuilder
{
private EdgeContext context;
private zaldaNia.Algorithms.Graph graph;
private GroupTree nodeGroups;

public static EdgeList Collect(EdgeContext edgeContext)
{
	return new EdgePathBuilder(edgeContext).CollectEdges();
}

public EdgePathBuilder(EdgeContext edgeContext)
{
	context = edgeContext;
	graph = context.GetGraph();
	nodeGroups = context.GetNodeGroups();
}

public virtual EdgeList CollectEdges()
{
	EdgeList edgeList = new EdgeList();
	context.ResetNodes();
	Edge[] edgeArray = graph.GetEdgeArray();
	for (int i = 0; i < edgeArray.Length; i++)
	{
		// Only edges that were replaced by a chain are collected; edges no longer in the graph, or
		// whose ends share a parent group, give null.
		if (BuildEdgePath(edgeArray[i]) != null)
		{
			edgeList.Add(edgeArray[i]);
		}
	}
	context.SortAllNodes();
	return edgeList;
}

public virtual EdgeList BuildEdgePath(Edge edge)
{
	EdgeList result;
	if (!graph.Contains(edge))
	{
		result = null;
	}
	else
	{
		// A mirrored edge is exchanged for its counterpart, so the chain is always built from the
		// unmirrored direction.
		if (context.IsMirrored(edge))
		{
			edge = context.GetCounterpart(edge);
		}
		OrthogonalEdgeCosts costs = context.GetFlags().GetEdgeCosts();
		Edge counterpart = context.GetCounterpart(edge);
		EdgeList edgeList = null;
		GroupTreeNode sourceGroup = nodeGroups.GetItem(edge.Source);
		GroupTreeNode targetGroup = nodeGroups.GetItem(edge.Target);
		if (TreeUtil.IsSameParent(sourceGroup, targetGroup))
		{
			result = null;
		}
		else
		{
			YList pending = new YList();
			edgeList = new EdgeList();
			context.SetEdgeList(edge, edgeList);
			// Lifts the target until its index is no larger than the source's, stacking the groups
			// passed so the descent can replay them top-down. Example: source index 1 and target
			// index 3 push two groups.
			while (targetGroup.GetIndex() > sourceGroup.GetIndex())
			{
				pending.Push(targetGroup);
				targetGroup = (GroupTreeNode)targetGroup.GetParentItem();
			}
			Edge previousEdge = null;
			Edge lastDescending = null;
			while (!TreeUtil.IsSameParent(sourceGroup, targetGroup))
			{
				GroupTreeNode parentGroup = (GroupTreeNode)sourceGroup.GetParentItem();
				Edge upEdge = graph.CreateEdge(sourceGroup.GetNode(), parentGroup.GetNode());
				context.CreateMirror(upEdge);
				ListCell listCell = edgeList.AddLast(upEdge);
				context.SetListCell(upEdge, listCell);
				context.SetPartner(upEdge, edge);
				if (previousEdge != null)
				{
					context.SetAlternate(previousEdge, upEdge);
				}
				// When both sides share an index, the target is lifted as well, so the two climb
				// together until they have the same parent.
				if (sourceGroup.GetIndex() == targetGroup.GetIndex())
				{
					pending.Push(targetGroup);
					targetGroup = (GroupTreeNode)targetGroup.GetParentItem();
				}
				previousEdge = upEdge;
				sourceGroup = parentGroup;
			}
			pending.Push(targetGroup);
			while (!pending.IsEmpty())
			{
				targetGroup = (GroupTreeNode)pending.Pop();
				Edge downEdge = graph.CreateEdge(sourceGroup.GetNode(), targetGroup.GetNode());
				context.CreateMirror(downEdge);
				ListCell listCell = edgeList.AddLast(downEdge);
				context.SetListCell(downEdge, listCell);
				context.SetPartner(downEdge, edge);
				// Each descending segment points back to the previous descending one; the first
				// gets null.
				context.SetAlternate(downEdge, lastDescending);
				// Only the first descending segment becomes the alternate of the last climbing
				// segment.
				if (previousEdge != null && lastDescending == null)
				{
					context.SetAlternate(previousEdge, downEdge);
				}
				lastDescending = downEdge;
				previousEdge = downEdge;
				sourceGroup = targetGroup;
			}
			// The chain's first edge takes the original edge's slot at the source, and the
			// counterpart of its last edge takes the counterpart's slot at the target.
			context.ReplacePrimaryEdge(edge.Source, edge, edgeList.FirstEdge());
			context.ReplacePrimaryEdge(edge.Target, counterpart, context.GetCounterpart(edgeList.LastEdge()));
			if (costs != null)
			{
				costs.SetCost(edge, edgeList);
			}
			graph.Hide(edge);
			graph.Hide(counterpart);
			result = edgeList;
		}
	}
	return result;
}
}
