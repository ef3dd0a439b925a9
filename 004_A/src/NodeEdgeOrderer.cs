/*
 * Rebuilds per-node edge orders in the shared EdgeContext by visiting the group tree in
 * post-order. Nodes whose group HasNext are skipped. For the rest, those not at the end with
 * secondary edges get their secondary list rebuilt from the cycle and their primary list reordered
 * to match, and each then gets SortNodeEdges.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class NodeEdgeOrderer
{
private EdgeContext context;

private Graph graph;

private GroupTree nodeGroups;

public static void Run(EdgeContext edgeContext)
{
	new NodeEdgeOrderer(edgeContext).Execute();
}

public NodeEdgeOrderer(EdgeContext edgeContext)
{
	context = edgeContext;
	graph = context.GetGraph();
	nodeGroups = context.GetNodeGroups();
}

public virtual void Execute()
{
	context.ResetNodes();
	TreeWalker.VisitPostOrderOfContainer(new NodeVisitor(this), nodeGroups);
}

public virtual void OrderEdgesForward(Node node)
{
	EdgeList secondaryEdges = context.GetSecondaryEdges(node);
	EdgeList orderedEdges = new EdgeList();
	// Walks the cycle from the first secondary edge back to it. An edge entering the node is
	// swapped for its counterpart before the next step, and edges leaving the node are collected
	// with AddFirst, so the list ends up in reverse walk order. The list must be non-empty.
	Edge first = (Edge)secondaryEdges.First;
	Edge current = context.GetNextInCycle(first);
	orderedEdges.AddFirst(first);
	while (first != current)
	{
		if (current.Target == node)
		{
			current = context.GetCounterpart(current);
			continue;
		}
		if (current.Source == node)
		{
			orderedEdges.AddFirst(current);
		}
		current = context.GetNextInCycle(current);
	}
	context.SetSecondaryEdges(node, orderedEdges);
}

/// <summary>
/// Primary edges that are alternates of secondary edges go in front, each added with AddFirst, so
/// they end up in reverse secondary order. Remaining primary edges follow in their current order.
/// </summary>
public virtual void AppendRemainingEdges(Node node)
{
	EdgeList secondaryEdges = context.GetSecondaryEdges(node);
	EdgeList primaryEdges = context.GetPrimaryEdges(node);
	EdgeList orderedEdges = new EdgeList();
	zaldaNia.Algorithms.IEdgeCursor edgeCursor = secondaryEdges.Edges();
	while (edgeCursor.Ok)
	{
		Edge edge = edgeCursor.Edge;
		Edge alternate = context.GetAlternate(edge);
		// The alternate is turned when it ends at the node, so the new list holds only edges
		// leaving it; every secondary edge needs an alternate.
		if (node == alternate.Target)
		{
			alternate = context.GetCounterpart(alternate);
		}
		orderedEdges.AddFirst(alternate);
		primaryEdges.Remove(alternate);
		edgeCursor.Next();
	}
	orderedEdges.AddAll(primaryEdges);
	context.SetPrimaryEdges(node, orderedEdges);
}

private class NodeVisitor : IVisitor
{
	private readonly NodeEdgeOrderer owner;

	internal NodeVisitor(NodeEdgeOrderer owner)
	{
		this.owner = owner;
	}

	public virtual void Visit(IIterator item)
	{
		GroupTreeNode groupNode = (GroupTreeNode)item;
		Node node = groupNode.GetNode();
		if (groupNode.HasNext())
		{
			return;
		}
		EdgeList secondaryEdges = owner.context.GetSecondaryEdges(node);
		// The Count check keeps OrderEdgesForward from reading First of an empty list.
		if (!groupNode.IsAtEnd() && secondaryEdges.Count != 0)
		{
			owner.OrderEdgesForward(node);
			owner.AppendRemainingEdges(node);
		}
		owner.context.SortNodeEdges(node);
	}
}
}
