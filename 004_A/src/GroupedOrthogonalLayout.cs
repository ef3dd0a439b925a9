/*
 * Runs an orthogonal layout over a graph with nested groups by reshaping the graph, handing it to
 * a configured staged layout and then undoing the reshaping. ApplyLayoutCore snapshots the
 * original nodes and edges, swaps in a per-edge descriptor map, sorts each edge's labels by
 * preferred placement, and builds the group tree when none was set. Edges between a group and
 * something nested in it are split through a zero-size node, connectivity edges are locked and
 * edges are redirected before the stage layout runs. Afterwards the dummy nodes are removed,
 * providers are restored and all per-run fields are cleared.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Orthogonal;

internal class GroupedOrthogonalLayout: MultiStageLayout
{
	/// <summary>
	/// Orders label data so that source labels come first, then center labels, then all others;
	/// labels of equal rank compare as 0, e.g. a source label against a center label gives -1.
	/// </summary>
	internal class LabelPlacementComparer: IComparer<object>
	{
		private const int SourceRank = 0;

		private const int CenterRank = 1;

		private const int TargetRank = 2;

		public virtual int Compare(object edge1, object edge2)
		{
			LabelLayoutData firstLabel = (LabelLayoutData)edge1;
			LabelLayoutData secondLabel = (LabelLayoutData)edge2;
			PreferredPlacementDescriptor preferredPlacementDescriptor = firstLabel.PreferredPlacementDescriptor;
			PreferredPlacementDescriptor preferredPlacementDescriptor2 = secondLabel.PreferredPlacementDescriptor;
			int firstRank = GetRank(preferredPlacementDescriptor);
			int secondRank = GetRank(preferredPlacementDescriptor2);
			if (firstRank < secondRank)
			{
				return -1;
			}
			if (firstRank > secondRank)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Center is tested first, so a descriptor at both source and center ranks 1; one that is
		/// neither at source nor at center ranks 2.
		/// </summary>
		private int GetRank(PreferredPlacementDescriptor descriptor)
		{
			if (descriptor.IsAtCenter)
			{
				return 1;
			}
			if (!descriptor.IsAtSource && !descriptor.IsAtCenter)
			{
				return 2;
			}
			return 0;
		}
	}

	private class PortLabelOrientation: EdgeLabelOrientationSupport
	{
		/// <summary>
		/// After the base resolves an ambiguous descriptor, a source-port label is also placed at
		/// the source along the edge, and a target-port label at the target.
		/// </summary>
		protected override PreferredPlacementDescriptor CreateNonAmbiguous(PreferredPlacementDescriptor ambiguous)
		{
			PreferredPlacementDescriptor preferredPlacementDescriptor = base.CreateNonAmbiguous(ambiguous);
			if (preferredPlacementDescriptor.IsAtSourcePort)
			{
				preferredPlacementDescriptor.PlaceAlongEdge = LabelPlacements.AtSource;
			}
			else if (preferredPlacementDescriptor.IsAtTargetPort)
			{
				preferredPlacementDescriptor.PlaceAlongEdge = LabelPlacements.AtTarget;
			}
			return preferredPlacementDescriptor;
		}
	}

	private GroupTree hierarchy;

	private EdgeContext layoutContext;

	private LayoutGraph layoutGraph;

	private int maximumIterations;

	private EdgeList originalEdges;

	private NodeList originalNodes;

	private EdgeLayoutDescriptor edgeLayoutDescriptor;

	private bool preferStraightEdges;

	private bool preserveBends;

	private bool compactEdges;

	private int searchDepth = 1;

	private bool compactComponents = true;

	private bool balanceSegments = true;

	private bool optimizeEdgeLabels = true;

	private long stepLimit = long.MaxValue;

	public virtual long StepLimit
	{
		get
		{
			return stepLimit;
		}
		set
		{
			stepLimit = value;
		}
	}

	public virtual bool PreserveBends
	{
		get
		{
			return preserveBends;
		}
		set
		{
			preserveBends = value;
		}
	}

	public virtual bool CompactEdges
	{
		get
		{
			return compactEdges;
		}
		set
		{
			compactEdges = value;
		}
	}

	public virtual bool OptimizeEdgeLabels
	{
		get
		{
			return optimizeEdgeLabels;
		}
		set
		{
			optimizeEdgeLabels = value;
		}
	}

	public virtual bool PreferStraightEdges
	{
		get
		{
			return preferStraightEdges;
		}
		set
		{
			preferStraightEdges = value;
		}
	}

	public virtual GroupTree Hierarchy
	{
		set
		{
			hierarchy = value;
		}
	}

	public virtual EdgeLayoutDescriptor EdgeLayoutDescriptor
	{
		get
		{
			return edgeLayoutDescriptor;
		}
		set
		{
			edgeLayoutDescriptor = value;
		}
	}

	public virtual int MaximumIterations
	{
		get
		{
			return maximumIterations;
		}
		set
		{
			maximumIterations = value;
		}
	}

	public virtual int SearchDepth
	{
		get
		{
			return searchDepth;
		}
		set
		{
			searchDepth = value;
		}
	}

	public virtual bool CompactComponents
	{
		get
		{
			return compactComponents;
		}
		set
		{
			compactComponents = value;
		}
	}

	public virtual bool BalanceSegments
	{
		get
		{
			return balanceSegments;
		}
		set
		{
			balanceSegments = value;
		}
	}

	/// <summary>
	/// Group hiding and parallel edge routing are off on this layout itself; components go through
	/// IsolatedGroupComponentLayout, and MaximumIterations starts at 25.
	/// </summary>
	public GroupedOrthogonalLayout()
	{
		hierarchy = null;
		HideGroupsStageEnabled = false;
		ParallelEdgeRouterEnabled = false;
		ComponentLayout = new IsolatedGroupComponentLayout(null);
		ComponentLayoutEnabled = true;
		edgeLayoutDescriptor = new EdgeLayoutDescriptor();
		MaximumIterations = 25;
	}

	public override void ApplyLayoutCore(LayoutGraph _graph)
	{
		layoutGraph = _graph;
		bool placeLabels = CompactComponents;
		bool reroute = BalanceSegments;
		bool optimizeLabels = optimizeEdgeLabels;
		bool straighten = preferStraightEdges;
		// A finite step limit turns the four optional steps off when it is zero, or when the graph
		// has more than 1000 edges and the limit is under 10000: 1500 edges with a limit of 5000
		// turn them off, while 800 edges with the same limit keep them.
		if (stepLimit < long.MaxValue && (stepLimit == 0L || (layoutGraph.EdgeCount > 1000 && stepLimit < 10000)))
		{
			placeLabels = false;
			reroute = false;
			optimizeLabels = false;
			straighten = false;
		}
		// The snapshots are taken before any dummy node or part edge is created, so they hold only
		// the caller's nodes and edges.
		originalNodes = new NodeList();
		originalEdges = new EdgeList();
		originalNodes.AddAll(layoutGraph.GetNodeCursor());
		originalEdges.AddAll(layoutGraph.GetEdgeCursor());
		// The caller's descriptor provider is kept so it can be put back after layout; the map
		// installed under its key holds the result of CreateCopy for each edge that has a
		// descriptor.
		IDataProvider dataProvider = layoutGraph.GetDataProvider(OrthogonalLayoutPipeline.EdgeDescriptorKey);
		IEdgeMap edgeMap = Maps.CreateHashedEdgeMap();
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			EdgeLayoutDescriptor descriptor = GetDescriptor(edge, dataProvider);
			if (descriptor != null)
			{
				edgeMap.Set(edge, descriptor.CreateCopy());
			}
			edgeCursor.Next();
		}
		layoutGraph.AddDataProvider(OrthogonalLayoutPipeline.EdgeDescriptorKey, edgeMap);
		IEdgeMap edgeMap2 = layoutGraph.CreateEdgeMap();
		IDataProvider dataProvider2 = layoutGraph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		EdgeLabelOrientationSupport edgeLabelOrientationSupport = null;
		// Labels are sorted only when an edge label provider exists; the orientation support first
		// rewrites ambiguous descriptors, and it is reset after layout.
		if (dataProvider2 != null)
		{
			edgeLabelOrientationSupport = new PortLabelOrientation();
			edgeLabelOrientationSupport.ReplaceAmbiguousLabelDescriptors(layoutGraph);
			IEdgeCursor edgeCursor2 = _graph.GetEdgeCursor();
			while (edgeCursor2.Ok)
			{
				Edge edge2 = edgeCursor2.Edge;
				LabelLayoutData[] array = (LabelLayoutData[])dataProvider2.Get(edge2);
				if (array != null)
				{
					ObjectArrayList labels = ToList(array);
					ListUtilities.SortWithComparer(labels, new LabelPlacementComparer());
					edgeMap2.Set(edge2, labels);
				}
				edgeCursor2.Next();
			}
		}
		if (hierarchy == null)
		{
			hierarchy = GroupTreeBuilder.Build(layoutGraph);
		}
		IDataProvider dataProvider3 = layoutGraph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
		// Tree items for which IsAtEnd holds and that are group nodes are grown to their minimum
		// size, dimension by dimension: a 30x80 group with a 50x50 minimum becomes 50x80.
		if (dataProvider3 != null)
		{
			using GroupingSupport groupingSupport = new GroupingSupport(layoutGraph);
			INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				ComponentItem item = hierarchy.GetItem(node);
				if (item != null && item.IsAtEnd() && groupingSupport.IsGroupNode(node))
				{
					YDimension yDimension = (YDimension)dataProvider3.Get(node);
					YDimension size = layoutGraph.GetSize(node);
					if (yDimension != null)
					{
						layoutGraph.SetSize(node, System.Math.Max(size.WidthValue, yDimension.WidthValue), System.Math.Max(size.HeightValue, yDimension.HeightValue));
					}
				}
				nodeCursor.Next();
			}
		}
		layoutContext = new EdgeContext(layoutGraph, hierarchy);
		IEdgeCursor edgeCursor3 = layoutContext.GetGraph().GetEdgeCursor();
		while (edgeCursor3.Ok)
		{
			layoutContext.SetVisited(edgeCursor3.Edge);
			edgeCursor3.Next();
		}
		// The split comes after the context exists because it records each split edge's parts
		// there through SetSecondaryEdgeList.
		SplitGroupEdges(edgeMap2, edgeMap);
		IEdgeCursor edgeCursor4 = ConnectivityEdgeFinder.MakeConnectedEdges(layoutContext.GetGraph(), layoutContext.GetNodeGroups()).Edges();
		while (edgeCursor4.Ok)
		{
			layoutContext.SetLocked(edgeCursor4.Edge);
			edgeCursor4.Next();
		}
		// Redirection receives the label and descriptor maps after splitting, so the part edges'
		// entries are already present.
		EdgeRedirector.RedirectEdges(layoutContext, edgeMap2, edgeMap);
		OrthogonalParallelEdgeRouter parallelRouter;
		// The parallel router exists only when CompactEdges is set; it is passed to several stages
		// as is, and the direct calls on it are guarded by null checks.
		if (CompactEdges)
		{
			parallelRouter = new OrthogonalParallelEdgeRouter();
		}
		else
		{
			parallelRouter = null;
		}
		if (parallelRouter != null)
		{
			parallelRouter.EdgeOrder = edgeMap;
			parallelRouter.Route(layoutGraph, new HashSet(originalEdges));
		}
		// The stage layout runs with its own component, group hiding, orientation, tree, group and
		// port handling off. It gets the context, the edge splitter as primary router, the
		// priority stage as secondary router and the spacing preprocessor as tertiary router.
		OrthogonalStageLayout stageLayout = new OrthogonalStageLayout();
		stageLayout.PathRefiner = parallelRouter;
		stageLayout.GridSpacing = maximumIterations;
		stageLayout.DefaultEdgeDescriptor = edgeLayoutDescriptor;
		stageLayout.ComponentLayoutEnabled = false;
		stageLayout.ParallelEdgeMerging = PreserveBends;
		stageLayout.LabelContext = layoutContext;
		stageLayout.TimeLimit = stepLimit;
		OrthogonalEdgeSplitter edgeSplitter = new OrthogonalEdgeSplitter(layoutContext, originalEdges);
		edgeSplitter.SubgraphMode(searchDepth);
		edgeSplitter.EdgeCallback(parallelRouter);
		edgeSplitter.Rerouting(reroute);
		edgeSplitter.PlaceLabels(placeLabels);
		stageLayout.PrimaryRouter = edgeSplitter;
		stageLayout.HideGroupsStageEnabled = false;
		GroupFlattener groupFlattener = new GroupFlattener(layoutContext, originalEdges);
		stageLayout.Preprocessor = groupFlattener;
		EdgePriorityStage priorityStage = new EdgePriorityStage();
		priorityStage.SetUseDegreeThreshold(straighten);
		priorityStage.SetApplyPostProcessing(optimizeLabels);
		priorityStage.Hierarchy = hierarchy;
		priorityStage.LayoutContext = layoutContext;
		stageLayout.SecondaryRouter = priorityStage;
		SpacingPreprocessor spacingPreprocessor = new SpacingPreprocessor();
		spacingPreprocessor.SetParallelRouter(parallelRouter);
		// A constant node inset of 5 is published for the stage run and removed again after it.
		layoutGraph.AddDataProvider(BoxAssignmentStage.NodeInsetKey, DataProviders.CreateConstantDataProvider(5));
		spacingPreprocessor.SetOptimizationLevel((short) (optimizeLabels ? 2 : 3));
		stageLayout.TertiaryRouter = spacingPreprocessor;
		// Node and edge label work in the stage is enabled only when the matching label provider
		// is present.
		stageLayout.PostProcessingEnabled = layoutGraph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey) != null;
		stageLayout.LabelsEnabled = layoutGraph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey) != null;
		EdgeLabelCollector labelCollector = new EdgeLabelCollector(edgeMap2);
		stageLayout.LabelLayouter = labelCollector;
		if (parallelRouter != null)
		{
			labelCollector.SetLabelPoints(parallelRouter.LabelPositions);
		}
		stageLayout.TreeLayouter = null;
		stageLayout.GroupLayouter = null;
		stageLayout.PortLayouter = null;
		stageLayout.IsSmoothing = true;
		stageLayout.OrientationLayoutEnabled = false;
		stageLayout.ApplyLayout(layoutGraph);
		// RemoveDummyNodes reads part lists from the context, so it runs before the context's maps
		// are disposed.
		RemoveDummyNodes();
		layoutContext.DisposeMaps();
		new RemoveCollinearBendsStage().ApplyLayout(layoutGraph);
		// The caller's descriptor provider is reinstated, or the key is removed when there was
		// none, so the per-run map does not outlive the call.
		if (dataProvider != null)
		{
			layoutGraph.AddDataProvider(OrthogonalLayoutPipeline.EdgeDescriptorKey, dataProvider);
		}
		else
		{
			layoutGraph.RemoveDataProvider(OrthogonalLayoutPipeline.EdgeDescriptorKey);
		}
		layoutGraph.RemoveDataProvider(BoxAssignmentStage.NodeInsetKey);
		// The label map is disposed once layout is done, whether or not there was a label
		// provider.
		layoutGraph.DisposeEdgeMap(edgeMap2);
		if (edgeLabelOrientationSupport != null)
		{
			edgeLabelOrientationSupport.ResetAmbiguousLabelDescriptors(layoutGraph);
		}
		if (parallelRouter != null)
		{
			parallelRouter.ApplyBundles(layoutGraph);
			parallelRouter.ResolveLabelOverlaps(layoutGraph);
		}
		// Clearing hierarchy means a tree set through Hierarchy serves only one call; later calls
		// build a new one from the graph.
		hierarchy = null;
		layoutContext = null;
		layoutGraph = null;
		originalEdges = null;
		originalNodes = null;
	}

	private static ObjectArrayList ToList(object[] items)
	{
		ObjectArrayList list = new ObjectArrayList(items.Length);
		for (int i = 0; i < items.Length; i++)
		{
			list.Add(items[i]);
		}
		return list;
	}

	/// <summary>
	/// For each edge with a part list, the target of its first part is the zero-size node from
	/// SplitGroupEdges, and that node is removed.
	/// </summary>
	internal virtual void RemoveDummyNodes()
	{
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			EdgeList edgeList = layoutContext.GetSecondaryEdgeList(edge);
			if (edgeList != null)
			{
				layoutGraph.RemoveNode(edgeList.FirstEdge().Target);
			}
			edgeCursor.Next();
		}
	}

	/// <summary>
	/// Walks the edges from last to first and skips self-loops. When the common ancestor of the two
	/// ends' tree items is one of the ends, the edge joins a group with something nested in it. A
	/// zero-size node is then added as a sibling of that enclosing end, and the edge is replaced by
	/// two parts through it. Labels and descriptors are shared out, the parts are recorded as the
	/// edge's secondary list and the edge is hidden.
	/// </summary>
	private void SplitGroupEdges(IEdgeMap labelMap, IEdgeMap descriptorMap)
	{
		IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
		edgeCursor.ToLast();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			if (edge.Source != edge.Target)
			{
				GroupTreeNode sourceItem = hierarchy.GetItem(edge.Source);
				GroupTreeNode targetItem = hierarchy.GetItem(edge.Target);
				GroupTreeNode commonAncestor = (GroupTreeNode)TreeUtil.FindCommonAncestor(sourceItem, targetItem);
				if (commonAncestor == sourceItem)
				{
					GroupTreeNode parentItem = (GroupTreeNode)sourceItem.GetParentItem();
					Node node = layoutGraph.CreateNode();
					layoutGraph.SetSize(node, 0.0, 0.0);
					GroupTreeNode dummyItem = hierarchy.AddChild(parentItem, node);
					parentItem.AddChild(dummyItem);
					Edge edge2 = layoutGraph.CreateEdge(edge.Source, node);
					Edge edge3 = layoutGraph.CreateEdge(node, edge.Target);
					EdgeList edgeList = new EdgeList();
					edgeList.AddLast(edge2);
					edgeList.AddLast(edge3);
					DistributeLabels(edge, edgeList, labelMap, false);
					DistributeDescriptors(edge, edgeList, descriptorMap);
					layoutContext.SetSecondaryEdgeList(edge, edgeList);
					layoutGraph.Hide(edge);
				}
				else if (commonAncestor == targetItem)
				{
					GroupTreeNode parentItem2 = (GroupTreeNode)targetItem.GetParentItem();
					Node node2 = layoutGraph.CreateNode();
					layoutGraph.SetSize(node2, 0.0, 0.0);
					GroupTreeNode dummyItem2 = hierarchy.AddChild(parentItem2, node2);
					parentItem2.AddChild(dummyItem2);
					Edge edge4 = layoutGraph.CreateEdge(edge.Source, node2);
					Edge edge5 = layoutGraph.CreateEdge(node2, edge.Target);
					EdgeList edgeList2 = new EdgeList();
					edgeList2.AddLast(edge4);
					edgeList2.AddLast(edge5);
					DistributeLabels(edge, edgeList2, labelMap, false);
					DistributeDescriptors(edge, edgeList2, descriptorMap);
					layoutContext.SetSecondaryEdgeList(edge, edgeList2);
					layoutGraph.Hide(edge);
				}
			}
			edgeCursor.Prev();
		}
	}

	/// <summary>
	/// With reversed false, labels that are neither at source nor at center go to the last part and
	/// all others go to the first. With reversed true, labels at center or target go to the last
	/// part. Edges with no labels or an empty list are left untouched.
	/// </summary>
	private void DistributeLabels(Edge edge, EdgeList parts, IEdgeMap labelMap, bool reversed)
	{
		ObjectArrayList labels = (ObjectArrayList)labelMap.Get(edge);
		if (labels != null && !labels.IsEmpty())
		{
			ObjectArrayList firstLabels = new ObjectArrayList();
			ObjectArrayList lastLabels = new ObjectArrayList();
			IToggleable iterator = labels.GetIterator();
			while (iterator.IsEnabled())
			{
				LabelLayoutData labelLayoutData = (LabelLayoutData)iterator.GetValue();
				PreferredPlacementDescriptor preferredPlacementDescriptor = labelLayoutData.PreferredPlacementDescriptor;
				if (reversed)
				{
					if (!preferredPlacementDescriptor.IsAtCenter && !preferredPlacementDescriptor.IsAtTarget)
					{
						firstLabels.Add(labelLayoutData);
					}
					else
					{
						lastLabels.Add(labelLayoutData);
					}
				}
				else if (!preferredPlacementDescriptor.IsAtSource && !preferredPlacementDescriptor.IsAtCenter)
				{
					lastLabels.Add(labelLayoutData);
				}
				else
				{
					firstLabels.Add(labelLayoutData);
				}
			}
			labelMap.Set(parts.FirstEdge(), firstLabels);
			labelMap.Set(parts.LastEdge(), lastLabels);
		}
	}

	/// <summary>
	/// A non-null per-edge descriptor from the provider wins; otherwise the layout's default
	/// descriptor, which may itself be null, is used.
	/// </summary>
	private EdgeLayoutDescriptor GetDescriptor(Edge edge, IDataProvider descriptorProvider)
	{
		if (descriptorProvider != null && descriptorProvider.Get(edge) != null)
		{
			return (EdgeLayoutDescriptor)descriptorProvider.Get(edge);
		}
		return edgeLayoutDescriptor;
	}

	/// <summary>
	/// An existing part descriptor only has its minimums raised to the split edge's: segment length
	/// on all parts, first segment on the first part, last segment on the last part. A part without
	/// one gets a copy of the edge's descriptor, with the first-segment minimum zeroed except on
	/// the first part and the last-segment minimum zeroed except on the last. With minimums of
	/// first 10 and last 20 over two parts, part 0 keeps 10 and gets last 0, and part 1 gets first
	/// 0 and keeps 20.
	/// </summary>
	private void DistributeDescriptors(Edge edge, EdgeList parts, IEdgeMap descriptorMap)
	{
		EdgeLayoutDescriptor descriptor = (EdgeLayoutDescriptor)descriptorMap.Get(edge);
		if (descriptor == null)
		{
			return;
		}
		int index = 0;
		IEdgeCursor edgeCursor = parts.Edges();
		while (edgeCursor.Ok)
		{
			Edge part = edgeCursor.Edge;
			EdgeLayoutDescriptor partDescriptor = (EdgeLayoutDescriptor)descriptorMap.Get(part);
			if (partDescriptor != null)
			{
				double minimumSegmentLength = System.Math.Max(partDescriptor.MinimumSegmentLength, descriptor.MinimumSegmentLength);
				partDescriptor.MinimumSegmentLength = minimumSegmentLength;
				if (index == 0)
				{
					double minimumFirstSegmentLength = System.Math.Max(partDescriptor.MinimumFirstSegmentLength, descriptor.MinimumFirstSegmentLength);
					partDescriptor.MinimumFirstSegmentLength = minimumFirstSegmentLength;
				}
				if (index == parts.Count - 1)
				{
					double minimumLastSegmentLength = System.Math.Max(partDescriptor.MinimumLastSegmentLength, descriptor.MinimumLastSegmentLength);
					partDescriptor.MinimumLastSegmentLength = minimumLastSegmentLength;
				}
			}
			else
			{
				partDescriptor = descriptor.CreateCopy();
				if (index > 0)
				{
					partDescriptor.MinimumFirstSegmentLength = 0.0;
				}
				if (index < parts.Count - 1)
				{
					partDescriptor.MinimumLastSegmentLength = 0.0;
				}
				descriptorMap.Set(part, partDescriptor);
			}
			edgeCursor.Next();
			index++;
		}
	}
}
