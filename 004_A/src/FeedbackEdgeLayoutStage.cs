/*
 * Lays out a graph that is not series-parallel by laying out a series-parallel skeleton of it and
 * then routing the remaining edges. ApplyLayout reverses cycle edges, adds helper edges, a shared
 * root and a sink, and keeps a spanning tree plus non-conflicting chain edges. Below 300 edges it
 * also swaps and adds edges greedily while SeriesParallelDecomposer still accepts the visible
 * graph. During the core layout only kept edges are visible, and label and port-constraint
 * providers are swapped so reversed edges see mirrored data. Afterwards created nodes and edges
 * are removed, reversals are undone, and the configured algorithm routes the edges outside the
 * skeleton plus the edges of group nodes.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router;
using zaldaNia.Layout.Router.Polyline;
using zaldaNia.Layout.SeriesParallel;

/// <summary>
/// Layout stage whose core layout runs on a series-parallel subgraph, followed by a second
/// algorithm that routes the leftover edges.
/// </summary>
internal class FeedbackEdgeLayoutStage : LayoutStageBase
{
	/// <summary>
	/// Key under which ApplyCoreLayout publishes the edges to route; it defaults to the layout's
	/// affected-edges key.
	/// </summary>
	private object affectedEdgesKey;
	/// <summary>
	/// Runs last, on the restored graph; by default an EdgeRouter, which ApplyCoreLayout restricts
	/// to affected edges.
	/// </summary>
	private ILayoutAlgorithm algorithm;
	/// <summary>
	/// Taken from the graph at the start of each full ApplyLayout run; polled before every
	/// series-parallel test and at the start of each improvement pass.
	/// </summary>
	private AbortHandler abortHandler;
	/// <summary>
	/// Receives the kept-edge provider at the end of ApplyLayout and is used there without a null
	/// check, so it has to be set before a graph needing the full path is laid out.
	/// </summary>
	private SeriesParallelContext postProcessor;

	public FeedbackEdgeLayoutStage() : base(null)
	{
		EdgeRouter router = new EdgeRouter(null);
		// Requests routes that are monotonic in both directions for every edge the router handles
		// by default.
		router.DefaultEdgeLayoutDescriptor.MonotonicPathRestriction = MonotonicPathRestriction.Both;
		this.algorithm = router;
		this.affectedEdgesKey = LayoutKeys.AffectedEdgesDpKey;
	}

	/// <summary>
	/// For every node keeps the in-edge with the lowest cost, and the strict comparison keeps the
	/// first one on ties. With the constant cost that ApplyLayout passes, this is simply each
	/// node's first in-edge, giving every node at most one parent.
	/// </summary>
	private static EdgeList SelectMinimumInEdges(Graph graph, IDataProvider costs)
	{
		EdgeList result = new EdgeList();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			Edge best = null;
			IEdgeCursor edgeCursor = node.GetInEdgeCursor(null);
			while (edgeCursor.Ok)
			{
				if (best == null || costs.GetDouble(best) > costs.GetDouble(edgeCursor.Edge))
				{
					best = edgeCursor.Edge;
				}
				edgeCursor.Next();
			}
			result.Add(best);
			nodeCursor.Next();
		}
		return result;
	}

	/// <summary>
	/// The caller's hider records each hidden edge, so its UnhideAll restores them.
	/// </summary>
	private static void HideEdgesNotInSet(LayoutGraph graph, LayoutGraphHider hider, IObjectSet edges)
	{
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			if (!edges.Contains(edgeCursor.Edge))
			{
				hider.Hide(edgeCursor.Edge);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Polls the abort handler, then asks the decomposer whether the currently visible graph is
	/// series-parallel; the expander is null for flat or large graphs.
	/// </summary>
	private bool IsSeriesParallel(LayoutGraph graph, GroupNodeExpander expander)
	{
		this.abortHandler.Check();
		return SeriesParallelDecomposer.DecomposeInto(graph, null, expander);
	}

	/// <summary>
	/// Tries to replace each leaf's kept non-original out-edge, such as one ConnectLeaves created,
	/// with one of the leaf's original out-edges. For each candidate, every original edge is shown
	/// in turn while the synthetic edge is hidden. The first trial that stays series-parallel makes
	/// that original edge kept and deletes the synthetic edge. Passes repeat until one changes
	/// nothing or abort is requested.
	/// </summary>
	private void ReplaceLeafEdges(LayoutGraph graph, NodeList leaves, IObjectSet keptEdges, IDataProvider originalEdges, GroupNodeExpander expander)
	{
		NodeList candidates = new NodeList();
		INodeMap originalOutEdges = Maps.CreateHashedNodeMap();
		INodeMap keptOutEdge = Maps.CreateHashedNodeMap();
		INodeCursor leafCursor = leaves.Nodes();
		while (leafCursor.Ok)
		{
			Node leaf = leafCursor.Node;
			EdgeList outEdges = new EdgeList();
			IEdgeCursor edgeCursor = leaf.GetOutEdgeCursor(null);
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (originalEdges.GetBool(edge))
				{
					outEdges.Add(edge);
				}
				else if (keptEdges.Contains(edge))
				{
					candidates.Add(leaf);
					keptOutEdge.Set(leaf, edge);
				}
				edgeCursor.Next();
			}
			originalOutEdges.Set(leaf, outEdges);
			leafCursor.Next();
		}
		LayoutGraphHider hider = new LayoutGraphHider(graph);
		// Only kept edges are visible during the trials, so each test asks whether the skeleton
		// with one substitution stays series-parallel.
		HideEdgesNotInSet(graph, hider, keptEdges);
		bool changed = true;
		while (changed)
		{
			if (this.abortHandler.Check())
			{
				break;
			}
			changed = false;
			INodeCursor candidateCursor = candidates.Nodes();
			while (candidateCursor.Ok)
			{
				Node candidate = candidateCursor.Node;
				Edge keptEdge = (Edge)keptOutEdge.Get(candidate);
				IEdgeCursor edgeCursor = ((EdgeList)originalOutEdges.Get(candidate)).Edges();
				Edge replacement = null;
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					// The synthetic edge is shown again right after the test. A successful trial
					// leaves the original edge visible, while a failed one hides it again before
					// the next candidate edge.
					hider.UnhideEdge(edge);
					hider.Hide(keptEdge);
					bool seriesParallel = this.IsSeriesParallel(graph, expander);
					hider.UnhideEdge(keptEdge);
					if (seriesParallel)
					{
						replacement = edge;
						break;
					}
					hider.Hide(edge);
					edgeCursor.Next();
				}
				if (replacement != null)
				{
					keptEdges.TryAdd(replacement);
					// Removing through the cursor drops the leaf so later passes do not retry it.
					candidates.RemoveAt(candidateCursor);
					// The synthetic edge is deleted from the graph, not just hidden; it remains in
					// keptEdges but no longer exists.
					graph.RemoveEdge(keptEdge);
					changed = true;
				}
				candidateCursor.Next();
			}
		}
		hider.UnhideAll();
	}

	/// <summary>
	/// Tries to move each helper in-edge added for a former source so it starts at the root
	/// instead. The helper is hidden and root→target is created. If the visible graph stays
	/// series-parallel, the new edge is kept and the helper deleted; otherwise the new edge is
	/// deleted. Helpers already starting at the root are skipped, and passes repeat until nothing
	/// changes or abort is requested.
	/// </summary>
	private void RedirectSourceEdges(LayoutGraph graph, EdgeList sourceEdges, Node root, IObjectSet keptEdges, GroupNodeExpander expander)
	{
		LayoutGraphHider hider = new LayoutGraphHider(graph);
		HideEdgesNotInSet(graph, hider, keptEdges);
		bool changed = true;
		while (changed)
		{
			if (this.abortHandler.Check())
			{
				break;
			}
			changed = false;
			IEdgeCursor edgeCursor = sourceEdges.Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (edge.Source != root)
				{
					// Hidden through the graph rather than the hider and unhidden right after the
					// test, so it is never left in the hider's record.
					graph.Hide(edge);
					Edge rootEdge = graph.CreateEdge(root, edge.Target);
					bool seriesParallel = this.IsSeriesParallel(graph, expander);
					graph.Unhide(edge);
					if (seriesParallel)
					{
						keptEdges.TryAdd(rootEdge);
						sourceEdges.RemoveAt(edgeCursor);
						graph.RemoveEdge(edge);
						changed = true;
					}
					else
					{
						graph.RemoveEdge(rootEdge);
					}
				}
				edgeCursor.Next();
			}
		}
		hider.UnhideAll();
	}

	/// <summary>
	/// Greedy pass over original edges outside the skeleton. Each is shown in turn and stays
	/// visible and kept only if the graph still decomposes, so later candidates are tested against
	/// the enlarged skeleton. The edge cursor's order decides which of two mutually exclusive edges
	/// wins.
	/// </summary>
	private void AddOriginalEdges(LayoutGraph graph, IObjectSet keptEdges, IDataProvider originalEdges, GroupNodeExpander expander)
	{
		EdgeList candidates = new EdgeList();
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (originalEdges.GetBool(edge) && !keptEdges.Contains(edge))
			{
				candidates.Add(edge);
			}
			edgeCursor.Next();
		}
		LayoutGraphHider hider = new LayoutGraphHider(graph);
		HideEdgesNotInSet(graph, hider, keptEdges);
		IEdgeCursor candidateCursor = candidates.Edges();
		while (candidateCursor.Ok)
		{
			Edge candidate = candidateCursor.Edge;
			hider.UnhideEdge(candidate);
			if (this.IsSeriesParallel(graph, expander))
			{
				keptEdges.TryAdd(candidate);
			}
			else
			{
				hider.Hide(candidate);
			}
			candidateCursor.Next();
		}
		hider.UnhideAll();
	}

	/// <summary>
	/// Calculates a layout for the given graph.
	/// </summary>
	public override void ApplyLayout(LayoutGraph graph)
	{
		// Empty or edgeless graphs, and graphs the series-parallel layout already accepts, go
		// straight to the core layout without any of the transformations below.
		if (graph == null || graph.Empty || graph.EdgeCount == 0 || new SeriesParallelLayout().CanLayoutCoreImpl(graph))
		{
			this.ApplyLayoutCore(graph);
			return;
		}
		this.abortHandler = AbortHandler.GetFromGraph(graph);
		bool optimize;
		// Optimisation only runs below 300 edges. A group expander is built only when optimising a
		// graph that has groups; otherwise null goes to the decomposer.
		GroupNodeExpander expander = ((!(optimize = (graph.EdgeCount < 300)) || GroupingSupport.IsFlat(graph)) ? null : new GroupNodeExpander(graph, null));
		IDataProvider nodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		// Wraps the node id provider so a node without an id yields the node object itself; the
		// original provider is reinstalled after the group layout.
		if (nodeIdProvider != null)
		{
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new NodeIdFallbackProvider(nodeIdProvider));
		}
		// Every edge present now is marked original; any edge lacking the mark is deleted in the
		// cleanup loop at the end.
		IEdgeMap originalEdges = Maps.CreateHashedEdgeMap();
		IEdgeCursor originalCursor = graph.GetEdgeCursor();
		while (originalCursor.Ok)
		{
			originalEdges.SetBool(originalCursor.Edge, true);
			originalCursor.Next();
		}
		IObjectSet groupEdges = new HashSet();
		// Group nodes are hidden for the skeleton phases; their edges are recorded so the final
		// routing treats them as affected.
		LayoutGraphHider groupHider = FeedbackEdgeLayoutStage.HideGroupNodes(graph, groupEdges);
		EdgeList reversedEdges = new EdgeList();
		IEdgeMap cycleEdges = Maps.CreateHashedEdgeMap();
		// Edges reported by the cycle search are reversed in both layout and direction and
		// remembered, so they can be turned back after the layout.
		Cycles.FindCycleEdges(graph, cycleEdges, null);
		IEdgeCursor cycleCursor = graph.GetEdgeCursor();
		while (cycleCursor.Ok)
		{
			Edge edge = cycleCursor.Edge;
			if (cycleEdges.GetBool(edge))
			{
				ReverseEdge(edge, graph);
				reversedEdges.Add(edge);
			}
			cycleCursor.Next();
		}
		IEdgeMap reversedEdgeMap = Maps.CreateHashedEdgeMap();
		IEdgeCursor reversedCursor = reversedEdges.Edges();
		while (reversedCursor.Ok)
		{
			reversedEdgeMap.SetBool(reversedCursor.Edge, true);
			reversedCursor.Next();
		}
		IDataProvider labelProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		EdgeLabelOrientationSupport orientationSupport = new PortLabelOrientationSupport();
		// Mirrored labels are installed only when labels exist and at least one edge was reversed;
		// the same condition guards the restore.
		if (labelProvider != null && !reversedEdges.IsEmpty())
		{
			// Ambiguous descriptors are resolved first so that ReverseLabelLayout sees explicit
			// placements it can swap.
			orientationSupport.ReplaceAmbiguousLabelDescriptors(graph);
			IDataMap reversedLabels = Maps.CreateHashedDataMap();
			IEdgeCursor labelCursor = reversedEdges.Edges();
			while (labelCursor.Ok)
			{
				Edge edge = labelCursor.Edge;
				LabelLayoutData[] labels = ReverseLabelLayouts((LabelLayoutData[])labelProvider.Get(edge));
				reversedLabels.Set(edge, labels);
				labelCursor.Next();
			}
			graph.AddDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey, new LabelSwitchProvider(reversedEdgeMap, reversedLabels, labelProvider));
		}
		// Each in-degree-0 node is either hung under a predecessor of one of its successors by a
		// helper edge, or recorded as a source. Example: with p→s and n→s, and n having no
		// in-edges, the helper p→n is tried and stays if the graph remains acyclic.
		NodeList sources = new NodeList();
		EdgeList sourceEdges = new EdgeList();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (node.InDegree == 0)
			{
				bool connected = false;
				INodeCursor successorCursor = node.GetSuccessorCursor();
				while (successorCursor.Ok)
				{
					if (connected)
					{
						break;
					}
					INodeCursor predecessorCursor = successorCursor.Node.GetPredecessorCursor();
					while (predecessorCursor.Ok)
					{
						if (connected)
						{
							break;
						}
						Node predecessor = predecessorCursor.Node;
						if (predecessor != node)
						{
							Edge helperEdge = graph.CreateEdge(predecessor, node);
							// A helper edge that closes a cycle is deleted again, and the next
							// predecessor is tried.
							if (GraphChecker.IsCyclic(graph))
							{
								graph.RemoveEdge(helperEdge);
							}
							else
							{
								sourceEdges.Add(helperEdge);
								connected = true;
							}
						}
						predecessorCursor.Next();
					}
					successorCursor.Next();
				}
				if (!connected)
				{
					sources.Add(node);
				}
			}
			nodeCursor.Next();
		}
		// With several sources a new root points to each of them; with one source, that node is
		// the root.
		Node root = ((sources.Count > 1) ? graph.CreateNode() : sources.FirstNode());
		if (sources.Count > 1)
		{
			INodeCursor sourceCursor = sources.Nodes();
			while (sourceCursor.Ok)
			{
				graph.CreateEdge(root, sourceCursor.Node);
				sourceCursor.Next();
			}
		}
		// The first in-edge of every node forms a tree below the root. Its leaves are read with
		// the other edges hidden, and the tree edges seed keptEdges.
		EdgeList treeEdges = FeedbackEdgeLayoutStage.SelectMinimumInEdges(graph, DataProviders.CreateConstantDataProvider(1));
		LayoutGraphHider hider = new LayoutGraphHider(graph);
		IObjectSet treeEdgeSet = new HashSet(treeEdges);
		IEdgeCursor treeCursor = graph.GetEdgeCursor();
		while (treeCursor.Ok)
		{
			Edge edge = treeCursor.Edge;
			if (!treeEdgeSet.Contains(edge))
			{
				hider.Hide(edge);
			}
			treeCursor.Next();
		}
		NodeList leaves = Trees.GetLeafNodes(graph, true);
		hider.UnhideAll();
		IObjectSet keptEdges = new HashSet(treeEdges);
		// When no existing leaf qualifies as a sink, a dummy node takes that role. ConnectLeaves
		// links every other leaf to the chosen target, returning only newly created edges.
		Node sink = this.FindSink(leaves);
		Node dummySink = ((sink == null) ? graph.CreateNode() : null);
		EdgeList leafEdges = this.ConnectLeaves((sink == null) ? dummySink : sink, leaves, graph, keptEdges);
		// Runs only when a real leaf serves as the sink and optimisation is on. A dummy sink is
		// hung below that leaf, and each created leaf edge is retried toward the dummy; the
		// retried edge is kept if the graph stays series-parallel.
		if (dummySink == null & optimize && !this.abortHandler.Check())
		{
			dummySink = graph.CreateNode();
			Edge sinkEdge = graph.CreateEdge(sink, dummySink);
			keptEdges.TryAdd(sinkEdge);
			HideEdgesNotInSet(graph, hider, keptEdges);
			bool changed = true;
			while (changed)
			{
				if (this.abortHandler.Check())
				{
					break;
				}
				changed = false;
				IEdgeCursor leafEdgeCursor = leafEdges.Edges();
				while (leafEdgeCursor.Ok)
				{
					Edge leafEdge = leafEdgeCursor.Edge;
					hider.Hide(leafEdge);
					Edge replacement = graph.CreateEdge(leafEdge.Source, dummySink);
					bool seriesParallel = this.IsSeriesParallel(graph, expander);
					hider.UnhideEdge(leafEdge);
					if (seriesParallel)
					{
						graph.RemoveEdge(leafEdge);
						leafEdges.RemoveAt(leafEdgeCursor);
						keptEdges.TryAdd(replacement);
						changed = true;
					}
					else
					{
						graph.RemoveEdge(replacement);
					}
					leafEdgeCursor.Next();
				}
				hider.UnhideAll();
			}
		}
		// Chains are built along tree edges only; AddChainEdges may reverse further edges and
		// appends them to reversedEdges so they are turned back later.
		IList<object> chains = this.CollectChains(graph, treeEdgeSet);
		this.AddChainEdges(graph, reversedEdges, keptEdges, chains);
		// Leaf edges are swapped for original ones first, then helper edges are moved to the root,
		// then the remaining original edges are added greedily.
		if (optimize && !this.abortHandler.Check())
		{
			this.ReplaceLeafEdges(graph, leaves, keptEdges, originalEdges, expander);
			this.RedirectSourceEdges(graph, sourceEdges, root, keptEdges, expander);
			this.AddOriginalEdges(graph, keptEdges, originalEdges, expander);
		}
		// From here until the core layout finishes, only kept edges are visible.
		FeedbackEdgeLayoutStage.HideEdgesNotInSet(graph, hider, keptEdges);
		IDataProvider sourcePortConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
		IDataProvider targetPortConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
		// Source and target constraints of reversed edges are exchanged, so a reversed edge's
		// source constraint is its original target constraint.
		if ((sourcePortConstraints != null || targetPortConstraints != null) && !reversedEdges.IsEmpty())
		{
			graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, FeedbackEdgeLayoutStage.CreateMirrorProvider(reversedEdgeMap, sourcePortConstraints, targetPortConstraints));
			graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, FeedbackEdgeLayoutStage.CreateMirrorProvider(reversedEdgeMap, targetPortConstraints, sourcePortConstraints));
		}
		IDataProvider sourceGroupIds = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
		IDataProvider targetGroupIds = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
		if ((sourceGroupIds != null || targetGroupIds != null) && !reversedEdges.IsEmpty())
		{
			graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, FeedbackEdgeLayoutStage.CreateMirrorProvider(reversedEdgeMap, sourceGroupIds, targetGroupIds));
			graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, FeedbackEdgeLayoutStage.CreateMirrorProvider(reversedEdgeMap, targetGroupIds, sourceGroupIds));
		}
		ApplyLayoutCore(graph);
		hider.UnhideAll();
		// Providers were replaced only when an edge was reversed, so they are restored only then;
		// a key that had no provider before is removed.
		if (!reversedEdges.IsEmpty())
		{
			if (sourcePortConstraints != null)
			{
				graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraints);
			}
			else
			{
				graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
			}
			if (targetPortConstraints != null)
			{
				graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraints);
			}
			else
			{
				graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
			}
			if (sourceGroupIds != null)
			{
				graph.AddDataProvider(PortConstraintKeys.SourceGroupIdDpKey, sourceGroupIds);
			}
			else
			{
				graph.RemoveDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
			}
			if (targetGroupIds != null)
			{
				graph.AddDataProvider(PortConstraintKeys.TargetGroupIdDpKey, targetGroupIds);
			}
			else
			{
				graph.RemoveDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
			}
			if (labelProvider != null && !reversedEdges.IsEmpty())
			{
				graph.AddDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey, labelProvider);
				orientationSupport.ResetAmbiguousLabelDescriptors(graph);
			}
		}
		// Group nodes return before the group layout fits their bounds around the laid-out
		// content.
		FeedbackEdgeLayoutStage.UnhideAll(groupHider);
		this.ApplyGroupLayout(graph);
		if (nodeIdProvider != null)
		{
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIdProvider);
		}
		// Reversals are undone first, then every edge not marked original is deleted, which covers
		// the helper, root, sink and leaf edges.
		FeedbackEdgeLayoutStage.ReverseEdges(graph, reversedEdges);
		IEdgeCursor cleanupCursor = graph.GetEdgeCursor();
		while (cleanupCursor.Ok)
		{
			if (!originalEdges.GetBool(cleanupCursor.Edge))
			{
				graph.RemoveEdge(cleanupCursor.Edge);
			}
			cleanupCursor.Next();
		}
		// The root is a created node only when there were several sources.
		if (sources.Count > 1)
		{
			graph.RemoveNode(root);
		}
		if (dummySink != null)
		{
			graph.RemoveNode(dummySink);
		}
		// The router runs with this provider published under affectedEdgesKey, marking the edges
		// outside the skeleton and all edges of group nodes.
		FeedbackEdgeLayoutStage.KeptEdgeProvider keptEdgeProvider = new KeptEdgeProvider(keptEdges, groupEdges);
		this.ApplyCoreLayout(graph, keptEdgeProvider);
		this.postProcessor.SetExtraDataProvider(keptEdgeProvider);
		if (expander != null)
		{
			expander.Reset();
		}
	}

	/// <summary>
	/// Builds a new array with each label's placement mirrored; each label keeps its bounds.
	/// </summary>
	private static LabelLayoutData[] ReverseLabelLayouts(LabelLayoutData[] labels)
	{
		LabelLayoutData[] result = new LabelLayoutData[labels.Length];
		for (int i = 0; i < labels.Length; i++)
		{
			result[i] = FeedbackEdgeLayoutStage.ReverseLabelLayout(labels[i]);
		}
		return result;
	}

	/// <summary>
	/// Mirrors a placement for a flipped edge. At-source and at-target swap, left and right swap
	/// only when the side is measured relative to edge flow, and a flow-relative angle turns by π,
	/// e.g. 0 becomes π. The changes go to a new descriptor built from the original.
	/// </summary>
	private static LabelLayoutData ReverseLabelLayout(LabelLayoutData label)
	{
		PreferredPlacementDescriptor original = label.PreferredPlacementDescriptor;
		PreferredPlacementDescriptor reversed = new PreferredPlacementDescriptor(original);
		if (original.IsAtTarget)
		{
			reversed.PlaceAlongEdge = LabelPlacements.AtSource;
		}
		else if (original.IsAtSource)
		{
			reversed.PlaceAlongEdge = LabelPlacements.AtTarget;
		}
		if (original.IsSideRelativeToEdgeFlow)
		{
			if (original.IsLeftOfEdge)
			{
				reversed.SideOfEdge = LabelPlacements.RightOfEdge;
			}
			else if (original.IsRightOfEdge)
			{
				reversed.SideOfEdge = LabelPlacements.LeftOfEdge;
			}
		}
		if (original.IsAngleRelativeToEdgeFlow)
		{
			double angle = original.Angle;
			reversed.Angle = angle + Math.PI;
		}
		return new LabelLayoutData(label.Bounds, reversed);
	}

	/// <summary>
	/// Argument order matters: for reversed edges the opposite side's data is returned, and for all
	/// other edges the same side's data.
	/// </summary>
	private static IDataProvider CreateMirrorProvider(IDataProvider reversedEdges, IDataProvider provider, IDataProvider oppositeProvider)
	{
		return new PortConstraintMirrorProvider(reversedEdges, oppositeProvider, provider);
	}

	/// <summary>
	/// Chooses the leaf with the most predecessors that are leaves themselves, breaking ties by
	/// larger in-degree minus out-degree.
	/// </summary>
	private Node FindSink(NodeList leaves)
	{
		IObjectSet leafSet = new HashSet(leaves);
		Node best = null;
		int bestCount = 0;
		INodeCursor leafCursor = leaves.Nodes();
		while (leafCursor.Ok)
		{
			Node leaf = leafCursor.Node;
			int count = 0;
			INodeCursor predecessorCursor = leaf.GetPredecessorCursor();
			while (predecessorCursor.Ok)
			{
				if (leafSet.Contains(predecessorCursor.Node))
				{
					count++;
				}
				predecessorCursor.Next();
			}
			if (best == null || count > bestCount || (count == bestCount && leaf.InDegree - leaf.OutDegree > best.InDegree - best.OutDegree))
			{
				best = leaf;
				bestCount = count;
			}
			leafCursor.Next();
		}
		// The best count must reach half of the other leaves. With 5 leaves, a count of 2 passes
		// (2 ≥ 4 × 0.5), while 1 makes the caller create a dummy sink.
		if (!((double)bestCount >= (double)(leaves.Count - 1) * 0.5))
		{
			return null;
		}
		return best;
	}

	/// <summary>
	/// Links every leaf other than target to it, reusing an existing leaf→target edge. All such
	/// edges become kept, but only newly created ones are returned.
	/// </summary>
	private EdgeList ConnectLeaves(Node target, NodeList leaves, LayoutGraph graph, IObjectSet keptEdges)
	{
		EdgeList createdEdges = new EdgeList();
		INodeCursor leafCursor = leaves.Nodes();
		while (leafCursor.Ok)
		{
			Node leaf = leafCursor.Node;
			if (!leaf.Equals(target))
			{
				Edge edge = leaf.GetEdgeTo(target);
				if (edge == null)
				{
					edge = graph.CreateEdge(leaf, target);
					createdEdges.Add(edge);
				}
				keptEdges.TryAdd(edge);
			}
			leafCursor.Next();
		}
		return createdEdges;
	}

	/// <summary>
	/// Splits the tree into maximal paths of nodes with at most one tree in-edge and one tree
	/// out-edge, extended at both ends by the node that stopped the walk. It then records as marked
	/// edges the non-tree edges whose ends both lie on the chain. Example: for the tree path
	/// r→x→y→z with r the root, starting at x gives the chain r, x, y, z.
	/// </summary>
	private IList<object> CollectChains(LayoutGraph graph, IObjectSet treeEdges)
	{
		IList<object> chains = new ObjectArrayList();
		IObjectSet visited = new HashSet();
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (visited.TryAdd(node) && IsChainNode(node, treeEdges))
			{
				FeedbackEdgeLayoutStage.NodeChain chain = new NodeChain(node);
				if (CountInEdges(node, treeEdges) > 0)
				{
					Node first;
					for (first = FirstInEdge(node, treeEdges).Source; CountInEdges(first, treeEdges) > 0; first = FirstInEdge(first, treeEdges).Source)
					{
						if (!IsChainNode(first, treeEdges))
						{
							break;
						}
						visited.TryAdd(first);
						chain.PrependNode(first);
					}
					// The root end is marked visited so it cannot start a chain of its own; an
					// inner branching end stays unmarked, though as a non-chain node it never
					// starts one.
					chain.PrependNode(first);
					if (CountInEdges(first, treeEdges) == 0)
					{
						visited.TryAdd(first);
					}
				}
				if (CountOutEdges(node, treeEdges) > 0)
				{
					Node last;
					for (last = FirstOutEdge(node, treeEdges).Target; CountOutEdges(last, treeEdges) > 0; last = FirstOutEdge(last, treeEdges).Target)
					{
						if (!IsChainNode(last, treeEdges))
						{
							break;
						}
						visited.TryAdd(last);
						chain.AppendNode(last);
					}
					chain.AppendNode(last);
					if (CountOutEdges(last, treeEdges) == 0)
					{
						visited.TryAdd(last);
					}
				}
				NodeList chainNodes = chain.GetNodes();
				IObjectSet chainNodeSet = new HashSet(chainNodes);
				INodeCursor chainCursor = chainNodes.Nodes();
				while (chainCursor.Ok)
				{
					Node chainNode = chainCursor.Node;
					IEdgeCursor edgeCursor = chainNode.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						Edge edge = edgeCursor.Edge;
						if (!treeEdges.Contains(edge) && chainNodeSet.Contains(edge.Opposite(chainNode)))
						{
							chain.AddMarkedEdge(edge);
						}
						edgeCursor.Next();
					}
					chainCursor.Next();
				}
				chains.Add(chain);
			}
			nodeCursor.Next();
		}
		return chains;
	}

	/// <summary>
	/// A chain node has fewer than two tree in-edges and fewer than two tree out-edges.
	/// </summary>
	private static bool IsChainNode(Node node, IObjectSet treeEdges)
	{
		return CountInEdges(node, treeEdges) < 2 && CountOutEdges(node, treeEdges) < 2;
	}

	/// <summary>
	/// Counts only in-edges contained in the given set.
	/// </summary>
	private static int CountInEdges(Node node, IObjectSet treeEdges)
	{
		int count = 0;
		IEdgeCursor edgeCursor = node.GetInEdgeCursor(null);
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (treeEdges.Contains(edge))
			{
				count++;
			}
			edgeCursor.Next();
		}
		return count;
	}

	/// <summary>
	/// Counts only out-edges contained in the given set.
	/// </summary>
	private static int CountOutEdges(Node node, IObjectSet treeEdges)
	{
		int count = 0;
		IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (treeEdges.Contains(edge))
			{
				count++;
			}
			edgeCursor.Next();
		}
		return count;
	}

	/// <summary>
	/// Returns null when no in-edge is in the set; CollectChains calls it only after a positive
	/// count.
	/// </summary>
	private static Edge FirstInEdge(Node node, IObjectSet treeEdges)
	{
		IEdgeCursor edgeCursor = node.GetInEdgeCursor(null);
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (treeEdges.Contains(edge))
			{
				return edge;
			}
			edgeCursor.Next();
		}
		return null;
	}

	/// <summary>
	/// Returns null when no out-edge is in the set; CollectChains calls it only after a positive
	/// count.
	/// </summary>
	private static Edge FirstOutEdge(Node node, IObjectSet treeEdges)
	{
		IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (treeEdges.Contains(edge))
			{
				return edge;
			}
			edgeCursor.Next();
		}
		return null;
	}

	/// <summary>
	/// For each chain, every marked edge becomes a conflict-graph node and is turned forward along
	/// the chain, reversing it in the graph if needed. Its span first..last is registered in slots.
	/// An earlier edge found in those slots conflicts unless it starts at first or ends at last.
	/// Example: on indices 0–3, 0→2 followed by 1→3 conflict, while 0→3 after 0→2 does not. Edges
	/// of the returned independent set become kept.
	/// </summary>
	private void AddChainEdges(LayoutGraph graph, EdgeList reversedEdges, IObjectSet keptEdges, IList<object> chains)
	{
		IToggleable iterator = CollectionExtensions.AsIterator<object>(chains);
		while (iterator.IsEnabled())
		{
			NodeChain chain = (NodeChain)iterator.GetValue();
			Graph conflictGraph = new Graph();
			EdgeList[] slots = new EdgeList[chain.GetNodes().Count];
			IDictionary<object, object> nodeToEdge = new HashMap();
			IDictionary<object, object> edgeToNode = new HashMap();
			IEdgeCursor edgeCursor = chain.GetEdges().Edges();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				Node conflictNode = conflictGraph.CreateNode();
				nodeToEdge[conflictNode] = edge;
				edgeToNode[edge] = conflictNode;
				int first = chain.IndexOfNode(edge.Source);
				int last = chain.IndexOfNode(edge.Target);
				if (first > last)
				{
					FeedbackEdgeLayoutStage.ReverseEdge(edge, graph);
					reversedEdges.Add(edge);
					int swap = first;
					first = last;
					last = swap;
				}
				// Stops the same earlier edge from adding duplicate conflict edges when it
				// occupies several slots in the range.
				IObjectSet seen = new HashSet();
				for (int index = first; index <= last; index++)
				{
					EdgeList slot = slots[index];
					if (slot != null)
					{
						IEdgeCursor slotCursor = slot.Edges();
						while (slotCursor.Ok)
						{
							Edge other = slotCursor.Edge;
							if (seen.TryAdd(other) && chain.IndexOfNode(other.Source) != first && chain.IndexOfNode(other.Target) != last)
							{
								conflictGraph.CreateEdge(conflictNode, (Node)edgeToNode[other]);
							}
							slotCursor.Next();
						}
					}
					if (slot == null)
					{
						slot = new EdgeList();
						slots[index] = slot;
					}
					slot.Add(edge);
				}
				edgeCursor.Next();
			}
			INodeCursor independentCursor = IndependentSets.GetIndependentSet(conflictGraph).Nodes();
			while (independentCursor.Ok)
			{
				Node conflictNode = independentCursor.Node;
				Edge edge = (Edge)nodeToEdge[conflictNode];
				keptEdges.TryAdd(edge);
				independentCursor.Next();
			}
		}
	}

	/// <summary>
	/// Turns every listed edge back; null or empty lists are ignored.
	/// </summary>
	private static void ReverseEdges(LayoutGraph graph, EdgeList edges)
	{
		if (edges != null && !edges.IsEmpty())
		{
			IEdgeCursor edgeCursor = edges.Edges();
			while (edgeCursor.Ok)
			{
				FeedbackEdgeLayoutStage.ReverseEdge(edgeCursor.Edge, graph);
				edgeCursor.Next();
			}
		}
	}

	/// <summary>
	/// Reverses the stored edge layout together with the edge direction, so the two stay
	/// consistent.
	/// </summary>
	private static void ReverseEdge(Edge edge, LayoutGraph graph)
	{
		LayoutGraphUtilities.ReverseEdgeLayout(graph.GetEdgeLayout(edge));
		graph.ReverseEdge(edge);
	}

	/// <summary>
	/// Returns null for flat graphs. Otherwise it hides every node with children and records all of
	/// that node's edges in groupEdges; the grouping helper is disposed before returning.
	/// </summary>
	private static LayoutGraphHider HideGroupNodes(LayoutGraph graph, IObjectSet groupEdges)
	{
		LayoutGraphHider hider;
		if (!GroupingSupport.IsFlat(graph))
		{
			hider = new LayoutGraphHider(graph);
			GroupingSupport grouping = new GroupingSupport(graph);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (grouping.HasChildren(node))
				{
					IEdgeCursor edgeCursor = node.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						Edge edge = edgeCursor.Edge;
						groupEdges.TryAdd(edge);
						edgeCursor.Next();
					}
					hider.Hide(node);
				}
				nodeCursor.Next();
			}
			grouping.Dispose();
		}
		else
		{
			hider = null;
		}
		return hider;
	}

	private static void UnhideAll(LayoutGraphHider hider)
	{
		if (hider != null)
		{
			hider.UnhideAll();
		}
	}

	/// <summary>
	/// Fits group bounds after the skeleton layout, with RecursiveGroupLayout.NullLayout as core
	/// and BoundingBoxGroupBoundsCalculator for the bounds; empty groups are ignored.
	/// </summary>
	protected virtual void ApplyGroupLayout(LayoutGraph graph)
	{
		RecursiveGroupLayout recursiveGroupLayout = new RecursiveGroupLayout(RecursiveGroupLayout.NullLayout);
		recursiveGroupLayout.ConsiderEmptyGroups = false;
		recursiveGroupLayout.GroupBoundsCalculator = new BoundingBoxGroupBoundsCalculator();
		recursiveGroupLayout.ApplyLayout(graph);
	}

	/// <summary>
	/// Publishes affectedEdges under affectedEdgesKey for the run and reinstalls any previous
	/// provider afterwards. An EdgeRouter is set to route only the edges that key marks.
	/// </summary>
	protected virtual void ApplyCoreLayout(LayoutGraph graph, IDataProvider affectedEdges)
	{
		IDataProvider previousProvider = null;
		if (this.affectedEdgesKey != null)
		{
			previousProvider = graph.GetDataProvider(this.affectedEdgesKey);
			graph.AddDataProvider(this.affectedEdgesKey, affectedEdges);
		}
		if (this.algorithm is EdgeRouter)
		{
			EdgeRouter router = (EdgeRouter)this.algorithm;
			router.Scope = Scope.RouteAffectedEdges;
			router.AffectedEdgesDpKey = this.affectedEdgesKey;
		}
		this.algorithm.ApplyLayout(graph);
		graph.RemoveDataProvider(this.affectedEdgesKey);
		if (previousProvider != null)
		{
			graph.AddDataProvider(this.affectedEdgesKey, previousProvider);
		}
	}

	internal virtual SeriesParallelContext GetPostProcessor()
	{
		return this.postProcessor;
	}

	internal virtual void SetPostProcessor(SeriesParallelContext value)
	{
		this.postProcessor = value;
	}

	public virtual ILayoutAlgorithm GetAlgorithm()
	{
		return this.algorithm;
	}

	public virtual void SetAlgorithm(ILayoutAlgorithm value)
	{
		this.algorithm = value;
	}

	public virtual object GetAffectedEdgesKey()
	{
		return this.affectedEdgesKey;
	}

	public virtual void SetAffectedEdgesKey(object value)
	{
		this.affectedEdgesKey = value;
	}

	/// <summary>
	/// Returns the wrapped id, or the node itself when that id is null, so every node yields a
	/// non-null id.
	/// </summary>
	private sealed class NodeIdFallbackProvider : DataProviderAdapter
	{
		private readonly IDataProvider nodeIds;

		public NodeIdFallbackProvider(IDataProvider nodeIds)
		{
			this.nodeIds = nodeIds;
		}

		public override object Get(object dataHolder)
		{
			object id = this.nodeIds.Get(dataHolder);
			if (id != null)
			{
				return id;
			}
			return dataHolder;
		}
	}

	/// <summary>
	/// Reversed edges get the precomputed mirrored labels; all others pass through to the original
	/// provider.
	/// </summary>
	private sealed class LabelSwitchProvider : DataProviderAdapter
	{
		private readonly IEdgeMap reversedEdges;
		private readonly IDataMap reversedLabels;
		private readonly IDataProvider originalLabels;

		public LabelSwitchProvider(IEdgeMap reversedEdges, IDataMap reversedLabels, IDataProvider originalLabels)
		{
			this.reversedEdges = reversedEdges;
			this.reversedLabels = reversedLabels;
			this.originalLabels = originalLabels;
		}

		public override object Get(object dataHolder)
		{
			if (this.reversedEdges.GetBool(dataHolder))
			{
				return this.reversedLabels.Get(dataHolder);
			}
			return this.originalLabels.Get(dataHolder);
		}
	}

	/// <summary>
	/// True for edges outside keptEdges or touching a group node.
	/// </summary>
	private sealed class KeptEdgeProvider : DataProviderAdapter
	{
		private readonly IObjectSet keptEdges;
		private readonly IObjectSet groupEdges;

		public KeptEdgeProvider(IObjectSet keptEdges, IObjectSet groupEdges)
		{
			this.keptEdges = keptEdges;
			this.groupEdges = groupEdges;
		}

		public override bool GetBool(object dataHolder)
		{
			return !this.keptEdges.Contains(dataHolder) || this.groupEdges.Contains(dataHolder);
		}
	}

	/// <summary>
	/// Reversed edges read reversedProvider, others regularProvider; a missing provider yields
	/// null.
	/// </summary>
	private sealed class PortConstraintMirrorProvider : DataProviderAdapter
	{
		private readonly IDataProvider reversedEdges;
		private readonly IDataProvider reversedProvider;
		private readonly IDataProvider regularProvider;

		public PortConstraintMirrorProvider(IDataProvider reversedEdges, IDataProvider reversedProvider, IDataProvider regularProvider)
		{
			this.reversedEdges = reversedEdges;
			this.reversedProvider = reversedProvider;
			this.regularProvider = regularProvider;
		}

		public override object Get(object dataHolder)
		{
			if (this.reversedEdges.GetBool(dataHolder))
			{
				if (this.reversedProvider != null)
				{
					return this.reversedProvider.Get(dataHolder);
				}
				return null;
			}
			else
			{
				if (this.regularProvider != null)
				{
					return this.regularProvider.Get(dataHolder);
				}
				return null;
			}
		}
	}

	private sealed class BoundingBoxGroupBoundsCalculator : InsetsGroupBoundsCalculator
	{
		public BoundingBoxGroupBoundsCalculator()
			: base(null, null)
		{
		}

		/// <summary>
		/// Ignores the children list, measures the bounding box of the graph's nodes and edges, and
		/// enlarges it to the group's minimum size.
		/// </summary>
		public override Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
		{
			Rectangle2D box = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), false, false, true);
			return GroupNodeExpander.ApplyMinimumSize(graph, groupNode, box.X, box.Y, box.Width, box.Height);
		}
	}

	/// <summary>
	/// Ordered path of nodes plus the marked edges between them. CollectChains meets each marked
	/// edge from both of its end nodes, so the edge set stops AddMarkedEdge from listing an edge
	/// twice.
	/// </summary>
	private class NodeChain
	{
		private readonly NodeList nodes;
		private readonly EdgeList edges;
		private readonly IObjectSet edgeSet;

		public NodeChain(Node node)
		{
			this.nodes = new NodeList();
			this.edges = new EdgeList();
			this.edgeSet = new HashSet();
			this.nodes.Add(node);
		}

		public virtual void PrependNode(Node node)
		{
			this.nodes.AddFirst(node);
		}

		public virtual void AppendNode(Node node)
		{
			this.nodes.AddLast(node);
		}

		public virtual NodeList GetNodes()
		{
			return this.nodes;
		}

		public virtual EdgeList GetEdges()
		{
			return this.edges;
		}

		public virtual void AddMarkedEdge(Edge edge)
		{
			if (CollectionExtensions.TryAdd<object>(this.edgeSet, edge))
			{
				this.edges.Add(edge);
			}
		}

		public virtual int IndexOfNode(Node node)
		{
			return this.nodes.IndexOf(node);
		}
	}

	/// <summary>
	/// After the base resolution, a placement at the source or target port is re-expressed as
	/// at-source or at-target, which ReverseLabelLayout can swap.
	/// </summary>
	private class PortLabelOrientationSupport : EdgeLabelOrientationSupport
	{
		protected override PreferredPlacementDescriptor CreateNonAmbiguous(PreferredPlacementDescriptor ambiguous)
		{
			PreferredPlacementDescriptor descriptor = base.CreateNonAmbiguous(ambiguous);
			if (descriptor.IsAtSourcePort)
			{
				descriptor.PlaceAlongEdge = LabelPlacements.AtSource;
			}
			else if (descriptor.IsAtTargetPort)
			{
				descriptor.PlaceAlongEdge = LabelPlacements.AtTarget;
			}
			return descriptor;
		}
	}
}
