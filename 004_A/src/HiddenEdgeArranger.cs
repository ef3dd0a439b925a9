/*
 * Orders leaf nodes by walking the group tree depth first: each inner group's component is shown
 * alone, with multiple edges hidden, and ordered by the base NodeSequencer, and its child groups
 * are then visited in that order. Component contraction is set up before the walk and undone after
 * it.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using Graph = zaldaNia.Algorithms.Graph;

internal class HiddenEdgeArranger : NodeSequencer
{
private Graph graph;

private GroupTree nodeGroups;

public HiddenEdgeArranger(Graph graph, GroupTree nodeGroups)
{
	this.graph = graph;
	this.nodeGroups = nodeGroups;
}

public override void Sequence(NodeList result)
{
	ComponentContraction contraction = new ComponentContraction(graph, nodeGroups);
	contraction.CreateRepresentativeEdges();
	contraction.ContractEdges();
	YList stack = new YList();
	NodeList nodeList = new NodeList();
	LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
	contraction.HideAllComponents();
	stack.Push(nodeGroups.GetIterator());
	while (!stack.IsEmpty())
	{
		GroupTreeNode groupNode = (GroupTreeNode)stack.Pop();
		if (groupNode.IsAtEnd())
		{
			result.AddLast(groupNode.GetNode());
			continue;
		}
		contraction.UnhideComponent(groupNode);
		layoutGraphHider.HideMultipleEdges();
		nodeList.Clear();
		// Points the base sequencer at this graph before each run.
		Graph = graph;
		base.Sequence(nodeList);
		zaldaNia.Algorithms.INodeCursor nodeCursor = nodeList.Nodes();
		// Children are pushed from last to first, so they are popped, and their nodes emitted, in
		// the sequenced order.
		nodeCursor.ToLast();
		while (nodeCursor.Ok)
		{
			stack.Push(nodeGroups.GetItem(nodeCursor.Node));
			nodeCursor.Prev();
		}
		layoutGraphHider.UnhideEdges();
		contraction.HideComponent(groupNode);
	}
	contraction.UnhideAllComponents();
	contraction.RestoreEdges();
	contraction.Release();
}
}
