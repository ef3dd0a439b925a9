/*
 * Orders the nodes inside each layer of a hierarchic layout so that sequence constraints hold.
 * AssignLayers builds a helper sequence graph from the constraint graph, and ApplyPriorities
 * merges it into the previous run's graph when one exists. BuildLayers, CreateComparer and
 * SortOrders then read that graph's topological order and reachability. The nested support class
 * maps layout nodes, group borders, edge groups and swimlane bounds to sequence nodes, links start
 * and end nodes to all others, breaks cycles by edge cost and precomputes reachability.
 * ComputeSequenceConstraints adds the current layer orders as temporary edges and resolves any
 * conflict by weighted cycle breaking. Both support objects live in fields, so AssignLayers must
 * be followed by ApplyPriorities before Reset is called.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Keeps nodes that belong to sequence constraints in a consistent order within the layers.
/// </summary>
internal class SequenceConstraintFilter:SequenceConstraintKeys, INodeOrdering
{
	/// <summary>
	/// When true, Initialize leaves constraint edges between nodes of different groups where they
	/// are instead of lifting them to the topmost differing groups.
	/// </summary>
	private readonly bool ignoreGroups;
	/// <summary>
	/// Chooses the reachability structure Initialize builds: a full all-pairs matrix when true,
	/// otherwise per-node sorted lists of reachable nodes in the same layer.
	/// </summary>
	private readonly bool twoSided;
	/// <summary>
	/// The support object of the current run; null before AssignLayers and after Reset, in which
	/// case the query methods either return a neutral answer or throw.
	/// </summary>
	private SequenceConstraintSupport sequenceConstraintGraph;
	/// <summary>
	/// Holds the previous run's support object between AssignLayers and ApplyPriorities;
	/// ApplyPriorities merges the new graph into it and then clears this field.
	/// </summary>
	private SequenceConstraintSupport oldSequenceConstraintGraph;
	/// <summary>
	/// Handed to each support object, which uses it to expand the edge of a bend node into the full
	/// group of edges that the bend node stands for.
	/// </summary>
	private EdgeGroupProcessor multiplexing;

	/// <summary>
	/// Creates an instance of this class.
	/// </summary>
	internal SequenceConstraintFilter(bool ignoreGroups, bool twoSided, EdgeGroupProcessor multiplexing)
	{
		this.ignoreGroups = ignoreGroups;
		this.twoSided = twoSided;
		this.multiplexing = multiplexing;
	}

	/// <summary>
	/// Throws when AssignLayers ran without a following ApplyPriorities, because the previous graph
	/// would otherwise be lost; on success only the current graph is dropped.
	/// </summary>
	public virtual void Reset()
	{
		if (oldSequenceConstraintGraph != null)
		{
			throw new InvalidOperationException("Internal sequence constraints not disposed.");
		}
		sequenceConstraintGraph = null;
	}

	/// <summary>
	/// Decides by the sequence graph whether source must come before target. Bend nodes and
	/// unmapped pairs give false. With both nodes indexed the reachability table decides; if only
	/// one is indexed, its start or end type decides; if neither, the answer is whether their types
	/// differ.
	/// </summary>
	public virtual bool IsSameLayer(Graph g, Node source, Node target)
	{
		if (sequenceConstraintGraph == null)
		{
			return false;
		}

		// Bend nodes stand for whole edge groups in the sequence graph, so no per-node answer is
		// given for them.
		if (!sequenceConstraintGraph.IsBendNode(source) && !sequenceConstraintGraph.IsBendNode(target))
		{
			Node sscgs = sequenceConstraintGraph.GetMappedNode(source);
			Node sscgt = sequenceConstraintGraph.GetMappedNode(target);
			if (sscgs != null)
			{
				SequenceNodeInfo sscgsInfo = sequenceConstraintGraph.GetInfo(sscgs);
				if (sscgt != null)
				{
					SequenceNodeInfo sscgtInfo = sequenceConstraintGraph.GetInfo(sscgt);
					// topoIndex stays -1 for sequence nodes whose info was made after Initialize
					// numbered the graph, such as nodes added by GetSequenceNode; these are judged
					// by type instead of reachability.
					if (sscgsInfo.topoIndex > -1)
					{
						if (sscgtInfo.topoIndex > -1)
						{
							return sequenceConstraintGraph.IsReachable(sscgsInfo.topoIndex, sscgtInfo.topoIndex);
						}
						return sscgsInfo.IsSequenceStart();
					}
					else if (sscgtInfo.topoIndex > -1)
					{
						return sscgtInfo.IsSequenceEnd();
					}
					// Neither node is indexed: for example a start node and an untyped node give
					// true, two start nodes give false.
					return !(sscgsInfo.sequenceType == sscgtInfo.sequenceType);
				}
				return sscgsInfo.IsSequenceStart();
			}
			else if (sscgt != null)
			{
				return sequenceConstraintGraph.GetInfo(sscgt).IsSequenceEnd();
			}
		}

		return false;
	}

	/// <summary>
	/// Fills positions and ranges for every layout node from longest-path levels of the sequence
	/// graph. A mapped non-bend node gets its level and its slack; every other node gets a shared
	/// default window between the last start level and the first end level.
	/// </summary>
	public virtual void SortOrders(Graph graph, int[] positions, int[] ranges)
	{
		if (sequenceConstraintGraph == null)
		{
			throw new InvalidOperationException("SequenceConstraintSupport has not been initialized.");
		}
		Graph scgraph = sequenceConstraintGraph.sequenceGraph;
		Node root = sequenceConstraintGraph.rootNode;
		int[] levels = new int[scgraph.NodeCount];
		int[] slack = new int[scgraph.NodeCount];
		int maxStartLevel = int.MinValue;
		int minEndLevel = int.MaxValue;
		int maxLevel = int.MinValue;

		// compute the longest path levels separately for each component
		INodeMap componentMap = scgraph.CreateNodeMap();
		int componentCount = GraphConnectivity.ConnectedComponents(scgraph, componentMap);
		GraphPartitionManager partitionManager = new GraphPartitionManager(scgraph, componentMap);
		INodeMap levelMap = scgraph.CreateNodeMap();
		// Hiding everything and unhiding a single partition per pass makes AssignLongestPathLevels
		// see only that component's nodes and edges.
		partitionManager.HideAll();
		for (int i = 0; i < componentCount; i++)
		{
			object partitionId = i;
			partitionManager.UnhidePartition(partitionId);
			AssignLongestPathLevels(scgraph, levelMap);
			partitionManager.HidePartition(partitionId);
		}
		// Unhiding everything restores the full graph before the slack pass, which must see edges
		// across the whole graph.
		partitionManager.UnhideAll();

		for (INodeCursor nc = scgraph.GetNodeCursor(); nc.Ok; nc.Next())
		{
			int level = levelMap.GetInt(nc.Node);
			levels[nc.Node.Index] = level;
			if (maxLevel < level)
			{
				maxLevel = level;
			}
		}
		scgraph.DisposeNodeMap(levelMap);

		for (INodeCursor nc = scgraph.GetNodeCursor(); nc.Ok; nc.Next())
		{
			Node node = nc.Node;
			// A node without successors gets the sentinel maxLevel + 1; for example with maxLevel
			// 4 a sink on level 4 gets slack 1.
			int minSuccessorLevel = maxLevel + 1;
			for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
			{
				int targetIndex = ec.Edge.Target.Index;
				if (minSuccessorLevel > levels[targetIndex])
				{
					minSuccessorLevel = levels[targetIndex];
				}
			}
			// Slack is the gap to the nearest successor: a node on level 2 whose successors lie on
			// levels 4 and 5 gets slack 2.
			slack[node.Index] = minSuccessorLevel - levels[node.Index];

			SequenceNodeInfo info = sequenceConstraintGraph.GetInfo(node);
			if (info.IsSequenceStart())
			{
				if (maxStartLevel < levels[node.Index])
				{
					maxStartLevel = levels[node.Index];
				}
			}
			else if (info.IsSequenceEnd() && minEndLevel > levels[node.Index])
			{
				minEndLevel = levels[node.Index];
			}
		}

		// Initialize links each start node to the root and the root to each end node, so a root
		// without in-edges, as when no start node exists, lets the default window begin at 0.
		if (root.InDegree == 0)
		{
			maxStartLevel = -1;
		}
		// Likewise a root without out-edges means no end bound, so the default window reaches one
		// past the highest level.
		if (root.OutDegree == 0)
		{
			minEndLevel = maxLevel + 1;
		}
		// Example: last start level 2 and first end level 7 give default position 3 and default
		// range 4.
		int defaultPosition = maxStartLevel + 1;
		int defaultRange = minEndLevel - defaultPosition;

		for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
		{
			Node mapped = sequenceConstraintGraph.GetMappedNode(nc.Node);
			// Bend nodes get the default window even when mapped, matching IsSameLayer, which also
			// leaves them unconstrained.
			int mappedIndex = mapped == null || sequenceConstraintGraph.IsBendNode(nc.Node) ? -1 : mapped.Index;
			if (mappedIndex > -1)
			{
				positions[nc.Node.Index] = levels[mappedIndex];
				ranges[nc.Node.Index] = slack[mappedIndex];
			}
			else
			{
				positions[nc.Node.Index] = defaultPosition;
				ranges[nc.Node.Index] = defaultRange;
			}
		}
	}

	/// <summary>
	/// Assigns each visible node one more than the highest level among its predecessors, so sources
	/// get 0; for edges a-&gt;b, a-&gt;c, b-&gt;c the levels are 0, 1 and 2. Topological traversal
	/// guarantees predecessors are levelled first.
	/// </summary>
	private static void AssignLongestPathLevels(Graph graph, INodeMap levelMap)
	{
		for (INodeCursor nc = NodeOrders.Topological(graph).Nodes(); nc.Ok; nc.Next())
		{
			Node node = nc.Node;
			int level = -1;
			for (IEdgeCursor ec = node.GetInEdgeCursor(null); ec.Ok; ec.Next())
			{
				int sourceLevel = levelMap.GetInt(ec.Edge.Source);
				if (level < sourceLevel)
				{
					level = sourceLevel;
				}
			}
			levelMap.SetInt(node, level + 1);
		}
	}

	/// <summary>
	/// Returns each sequence edge of the helper graph as a two-element array of layout nodes,
	/// source first; an uninitialized filter yields an empty list.
	/// </summary>
	public virtual ICollection<object> GetConstraintEdges(Graph graph)
	{
		if (sequenceConstraintGraph == null)
		{
			return ListUtilities.EmptyList;
		}
		Graph scgraph = sequenceConstraintGraph.sequenceGraph;
		IList<object> constraintEdges = new ObjectArrayList(scgraph.EdgeCount);
		for (IEdgeCursor ec = scgraph.GetEdgeCursor(); ec.Ok; ec.Next())
		{
			if (sequenceConstraintGraph.IsSequenceEdge(ec.Edge))
			{
				Node source = sequenceConstraintGraph.GetInfo(ec.Edge.Source).node;
				Node target = sequenceConstraintGraph.GetInfo(ec.Edge.Target).node;
				// Helper nodes such as the root, lane bound nodes or nodes added by
				// GetSequenceNode carry no layout node, and layout nodes removed from their graph
				// are skipped, so only live pairs are reported.
				if (source != null && source.Graph != null && target != null && target.Graph != null)
				{
					constraintEdges.Add(new Node[] { source, target });
				}
			}
		}
		return constraintEdges;
	}

	/// <summary>
	/// Re-sorts every layer by topological position, but only when the current layer orders
	/// conflict with the constraints; otherwise the layers are left untouched.
	/// </summary>
	public virtual void BuildLayers(Graph graph, ILayers layers, ILayoutDataProvider layoutData)
	{
		if (sequenceConstraintGraph == null)
		{
			return;
		}
		// The incremental-node provider is passed only when incremental hints exist; without it no
		// pair edge is treated as hard in ComputeSequenceConstraints.
		bool addedIncrementalHints = graph.GetDataProvider(HierarchicLayoutCore.IncrementalHintsDpKey) != null;

		// A false result means the layer orders already agree with the constraints, so sorting
		// would change nothing.
		if (!ComputeSequenceConstraints(new LayerIterator(layers), null, (addedIncrementalHints ? graph.GetDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey) : null)))
		{
			return;
		}

		IComparer<object> comparer = new LayerOrderComparer(this);
		// One buffer is reused for all layers and grows only when a longer layer appears.
		Node[] sortArray = new Node[0];
		for (int i = 0, n = layers.Size(); i < n; i++)
		{
			YList list = layers.GetLayer(i).List;
			if (sortArray.Length < list.Count)
			{
				sortArray = new Node[list.Count];
			}
			int j = 0;

			for (ListCell cell = list.FirstCell; cell != null; cell = cell.Succ())
			{
				sortArray[j++] = (Node) cell.Info;
			}
			// ComputeSequenceConstraints mapped every node of each layer with two or more nodes,
			// so GetPosition finds a sequence node for each compared node.
			ArrayUtilities.SortArrayRange(sortArray, 0, j, comparer);

			j = 0;
			// Writing the sorted nodes back into the existing cells keeps the list's cell objects
			// and only changes which node each cell holds.
			for (ListCell cell = list.FirstCell; cell != null; cell = cell.Succ())
			{
				cell.Info = sortArray[j++];
			}
			layers.GetLayer(i).SetNodeOrder(list);
		}
	}

	/// <summary>
	/// Unlike BuildLayers, always recomputes the topological order after sorting each layer by
	/// ranks, and returns a comparer that reads the current support object on each comparison.
	/// </summary>
	public virtual IComparer<object> CreateComparer(Graph graph, YList[] layers, int[] ranks)
	{
		if (sequenceConstraintGraph == null)
		{
			throw new InvalidOperationException("SequenceConstraintSupport has not been initialized.");
		}

		bool addedIncrementalHints = graph.GetDataProvider(HierarchicLayoutCore.IncrementalHintsDpKey) != null;

		ComputeSequenceConstraints(new ArrayIterator(layers), ranks, (addedIncrementalHints ? graph.GetDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey) : null));

		return new SequencePositionComparer(this);
	}

	/// <summary>
	/// Returns the sequence node of a layout node, creating one with empty info when missing; such
	/// new nodes carry no layout node and keep topoIndex -1.
	/// </summary>
	private static Node GetSequenceNode(Node node, SequenceConstraintSupport sequenceConstraintGraph)
	{
		Node anchor = sequenceConstraintGraph.GetMappedNode(node);
		if (anchor != null)
		{
			return anchor;
		}
		return sequenceConstraintGraph.CreateMappedNode(node);
	}

	/// <summary>
	/// True only when a provider exists and reports false for the node; a null provider gives false
	/// for every node.
	/// </summary>
	private static bool TestIncremental(Node node, IDataProvider incrementalNodes)
	{
		return incrementalNodes != null && incrementalNodes.GetBool(node) == false;
	}

	/// <summary>
	/// Adds edges between the nodes of each layer to maintain their current order and topologically sorts
	/// the sequence constraint graph accordingly. If ranks is not null, the nodes of each layer are sorted by these ranks first.
	/// Returns whether the layer orders conflicted with the sequence constraints.
	/// </summary>
	private bool ComputeSequenceConstraints(IToggleable layerIterator, int[] ranks, IDataProvider incrementalNodes)
	{
		Graph scgraph = sequenceConstraintGraph.sequenceGraph;

		bool multiplexed = false;

		// The order array of the support object is reused and replaced only when the sequence
		// graph has more nodes than it holds.
		int[] scgraphOrders = sequenceConstraintGraph.topologicalOrder;

		if (scgraphOrders.Length < scgraph.NodeCount)
		{
			scgraphOrders = new int[scgraph.NodeCount];
		}

		// The constraints alone must already be acyclic; otherwise no layer order can satisfy them
		// and an ArgumentException is thrown.
		if (!NodeOrders.Topological(scgraph, scgraphOrders))
		{
			throw new ArgumentException("Cyclic sequence constraints!");
		}

		//
		// Create the order constraints corresponding to the layer orders
		//

		IList<object> sequenceConstraintEdges = new YList();
		List<Node[]> newOrders = new List<Node[]>();

		// GetValue advances the iterator, so the continue below still moves on to the next layer.
		while (layerIterator.IsEnabled())
		{
			YList l = (YList) layerIterator.GetValue();

			// A layer with fewer than two nodes imposes no order and adds no edges.
			if (l.Count < 2)
			{
				continue;
			}

			Node[] orderedNodesInLayer = new Node[l.Count];
			l.ToArray(orderedNodesInLayer);
			if (ranks != null)
			{
				// With ranks, each layer is first put into rank order, so the edges below encode
				// that order instead of the list order.
				ArrayUtilities.SortArrayWithComparer(orderedNodesInLayer, new IndexComparer(ranks));
			}

			newOrders.Add(orderedNodesInLayer);

			// A layer a, b, c yields the chain edges a->b and b->c, n - 1 edges for n nodes.
			Node sourceNode = GetSequenceNode(orderedNodesInLayer[0], sequenceConstraintGraph);

			for (int i0 = 1; i0 < orderedNodesInLayer.Length; i0++)
			{
				Node targetNode = GetSequenceNode(orderedNodesInLayer[i0], sequenceConstraintGraph);
				sequenceConstraintEdges.Add(scgraph.CreateEdge(sourceNode, targetNode));

				sourceNode = targetNode;
			}
		}

		//
		// Do graph edits and layering
		//

		if (scgraphOrders.Length < scgraph.NodeCount)
		{
			// GetSequenceNode may have added nodes, so the order array may be too short again.
			scgraphOrders = new int[scgraph.NodeCount];
		}

		// If the chains plus the constraint edges stay acyclic, the layer orders agree with the
		// constraints and this new order is kept as it is.
		if (!NodeOrders.Topological(scgraph, scgraphOrders))
		{
			// the edges created from the layer orders are cyclic together with the constraint edges
			multiplexed = true;

			// The chain edges are replaced because a chain cannot tell which single pair of nodes
			// causes the conflict.
			IEnumerator<object> edgeEnumerator = sequenceConstraintEdges.GetEnumerator();
			while (edgeEnumerator.MoveNext())
			{
				scgraph.RemoveEdge((Edge) edgeEnumerator.Current);
			}
			sequenceConstraintEdges.Clear();

			// now construct edges between all pairs of nodes of each layer
			IEdgeMap isbackMap = scgraph.CreateEdgeMap();
			IEdgeMap hardEdgeMap = scgraph.CreateEdgeMap();

			IEnumerator<Node[]> orderIt = newOrders.GetEnumerator();
			while (orderIt.MoveNext())
			{
				Node[] orderedNodesInLayer = orderIt.Current;

				// Every ordered pair becomes an edge, so a layer a, b, c yields a->b, a->c and
				// b->c, n(n-1)/2 edges in all.
				for (int i0 = 0; i0 < orderedNodesInLayer.Length - 1; i0++)
				{
					Node nodeInLayer = orderedNodesInLayer[i0];
					bool sourceIsBend = TestIncremental(nodeInLayer, incrementalNodes);
					Node lhs = GetSequenceNode(nodeInLayer, sequenceConstraintGraph);

					for (int i1 = i0 + 1; i1 < orderedNodesInLayer.Length; i1++)
					{
						Node rNodeInLayer = orderedNodesInLayer[i1];
						Node rhs = GetSequenceNode(rNodeInLayer, sequenceConstraintGraph);
						Edge scgEdge = scgraph.CreateEdge(lhs, rhs);
						sequenceConstraintEdges.Add(scgEdge);
						isbackMap.SetBool(scgEdge, true);

						// A pair edge is hard only when both of its nodes pass TestIncremental,
						// that is, both are reported as not incremental.
						bool isHardEdge = sourceIsBend && TestIncremental(rNodeInLayer, incrementalNodes);
						hardEdgeMap.SetBool(scgEdge, isHardEdge);
					}
				}
			}

			//
			// Remove the cheapest conflicting edges
			//

			double softness = 1.0d;
			// With 3 pair edges in total, constraint edges weigh 6, hard pair edges 6 * 2 * 3 = 36
			// and soft pair edges 1, so cycle breaking gives up soft layer order first, then
			// constraints, and hard layer order last.
			double backWeight = 2 * sequenceConstraintEdges.Count;
			double hardForwardWeight = backWeight * 2d * sequenceConstraintEdges.Count;
			MakeAcyclic(scgraph, new EdgeWeightProvider(isbackMap, backWeight, hardEdgeMap, hardForwardWeight, softness));

			scgraph.DisposeEdgeMap(isbackMap);
			scgraph.DisposeEdgeMap(hardEdgeMap);
			// The graph is acyclic after MakeAcyclic, so the result of this sort is not checked.
			NodeOrders.Topological(scgraph, scgraphOrders);
		}

		// Stored so that GetPosition and the comparers read this order.
		sequenceConstraintGraph.topologicalOrder = scgraphOrders;

		// remove edges
		IEnumerator<object> it2 = sequenceConstraintEdges.GetEnumerator();
		while (it2.MoveNext())
		{
			Edge edge = (Edge) it2.Current;
			// Edges that MakeAcyclic already removed no longer belong to a graph and must not be
			// removed twice.
			if (edge.Graph != null)
			{
				scgraph.RemoveEdge(edge);
			}
		}

		// True exactly when the layer orders conflicted with the constraints.
		return multiplexed;
	}

	/// <summary>
	/// Starts from 0, so an empty graph or all-negative values give 0.
	/// </summary>
	private static double MaximumValue(Graph graph, IDataProvider dataProvider)
	{
		double value = 0;
		IEdgeCursor c = graph.GetEdgeCursor();
		while (c.Ok)
		{
			Edge edge = c.Edge;
			value = Math.Max(value, dataProvider.GetDouble(edge));
			c.Next();
		}
		return value;
	}

	/// <summary>
	/// Removes edges until the graph is acyclic, using the given weights as removal costs. Small
	/// graphs whose weights fit into an int go through the cost-based cycle breaking; the rest use
	/// cycle-edge detection.
	/// </summary>
	internal static void MakeAcyclic(Graph graph, IDataProvider dataProvider)
	{
		if (graph.EdgeCount < 1000 && MaximumValue(graph, dataProvider) < int.MaxValue)
		{
			// The weights are rounded up to ints, which is why the maximum is compared with
			// int.MaxValue beforehand.
			ConstraintIncrementalLayerer.BreakCycles(graph, new CeilingIntProvider(dataProvider));
		}
		else
		{
			// For more than 1000 edges or weights that might overflow, the optimal approach takes too long.
			// Fall back to removing cycle edges.
			if (!GraphChecker.IsAcyclic(graph))
			{
				// Only edges found as cycle edges are removed; the map is disposed afterwards
				// because maps hold storage in the graph.
				IEdgeMap edges2Remove = graph.CreateEdgeMap();
				Cycles.FindCycleEdges(graph, edges2Remove, dataProvider);

				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (edges2Remove.GetBool(edge))
					{
						graph.RemoveEdge(edge);
					}
					edgeCursor.Next();
				}
				graph.DisposeEdgeMap(edges2Remove);
			}
		}
	}

	/// <summary>
	/// Merges the new helper graph into the one of the previous run, so the previous graph is kept
	/// and gains the new nodes and edges. The all-pairs reachability matrix is dropped once the layering step no
	/// longer needs it.
	/// </summary>
	public virtual void ApplyPriorities(Graph graph, ILayoutDataProvider layoutData, bool incremental)
	{
		// Without a previous run the new support object simply stays; with one, CreateDerived
		// returns the previous object, so the older graph survives and gains the new nodes and
		// edges.
		if (oldSequenceConstraintGraph != null)
		{
			sequenceConstraintGraph = oldSequenceConstraintGraph.CreateDerived(sequenceConstraintGraph);
			oldSequenceConstraintGraph = null;
		}

		sequenceConstraintGraph.ClearReachability();
	}

	/// <summary>
	/// Keeps the previous support object for ApplyPriorities and builds a fresh one from the layout
	/// graph's current data; Reset throws until ApplyPriorities has run.
	/// </summary>
	public virtual void AssignLayers(Graph graph, ILayoutDataProvider layoutData, bool incremental)
	{
		oldSequenceConstraintGraph = sequenceConstraintGraph;

		sequenceConstraintGraph = new SequenceConstraintSupport(graph, layoutData, incremental, ignoreGroups, twoSided, multiplexing);
		sequenceConstraintGraph.Initialize();
	}

	/// <summary>
	/// Key under which Initialize looks up the layers of the layout graph, used for per-row
	/// swimlane bounds and for the same-layer reachability lists.
	/// </summary>
	internal static readonly GraphDpKey<ILayers> LayersDpKey = new GraphDpKey<ILayers>(typeof(SequenceConstraintFilter), "LayersDpKey");

	/// <summary>
	/// Orders layout nodes by the topological position of their sequence nodes; used by
	/// BuildLayers.
	/// </summary>
	private sealed class LayerOrderComparer:IComparer<object>
	{
		private readonly SequenceConstraintFilter parent;

		public LayerOrderComparer(SequenceConstraintFilter parent)
		{
			this.parent = parent;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(parent.sequenceConstraintGraph.GetPosition((Node) edge1), parent.sequenceConstraintGraph.GetPosition((Node) edge2));
		}
	}

	/// <summary>
	/// Orders layout nodes by the topological position of their sequence nodes, like
	/// LayerOrderComparer; returned by CreateComparer.
	/// </summary>
	private sealed class SequencePositionComparer:IComparer<object>
	{
		private readonly SequenceConstraintFilter parent;

		public SequencePositionComparer(SequenceConstraintFilter parent)
		{
			this.parent = parent;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(parent.sequenceConstraintGraph.GetPosition((Node) edge1), parent.sequenceConstraintGraph.GetPosition((Node) edge2));
		}
	}

	/// <summary>
	/// Orders layout nodes by the rank stored at their node index, so the ranks array must cover
	/// every compared node's index.
	/// </summary>
	private sealed class IndexComparer:IComparer<object>
	{
		private readonly int[] ranks;

		public IndexComparer(int[] ranks)
		{
			this.ranks = ranks;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(ranks[((Node) edge1).Index], ranks[((Node) edge2).Index]);
		}
	}

	/// <summary>
	/// Supplies cycle-breaking costs: edges outside the pair map cost backWeight, pair edges
	/// flagged in the second map cost hardForwardWeight, and the remaining pair edges cost
	/// softness.
	/// </summary>
	private sealed class EdgeWeightProvider:DataProviderAdapter
	{
		private readonly IEdgeMap isbackMap;
		private readonly double backWeight;

		private readonly IEdgeMap forwardMap;
		private readonly double hardForwardWeight;
		private readonly double softness;

		public EdgeWeightProvider(IEdgeMap isbackMap, double backWeight, IEdgeMap forwardMap, double hardForwardWeight, double softness)
		{
			this.isbackMap = isbackMap;
			this.backWeight = backWeight;
			this.forwardMap = forwardMap;
			this.hardForwardWeight = hardForwardWeight;
			this.softness = softness;
		}

		public override double GetDouble(object dataHolder)
		{
			Edge e = (Edge) dataHolder;
			if (!isbackMap.GetBool(e))
			{
				return backWeight;
			}
			if (forwardMap.GetBool(e))
			{
				return hardForwardWeight;
			}
			return softness;
		}
	}

	/// <summary>
	/// Rounds each double up to the next int, for example 2.5 to 3 and 1.0 to 1, for the integer
	/// cycle breaking.
	/// </summary>
	private sealed class CeilingIntProvider:DataProviderAdapter
	{
		private readonly IDataProvider ipd;

		public CeilingIntProvider(IDataProvider ipd)
		{
			this.ipd = ipd;
		}

		public override int GetInt(object dataHolder)
		{
			return LangSupport.TruncateToInt(Math.Ceiling(ipd.GetDouble(dataHolder)));
		}
	}

	/// <summary>
	/// One-pass forward iterator over an array of layer lists; each GetValue returns the next entry
	/// and advances, and Toggle is not supported.
	/// </summary>
	private sealed class ArrayIterator:IToggleable
	{
		private readonly object[] ilayers;
		private int index;

		internal ArrayIterator(object[] ilayers)
		{
			this.ilayers = ilayers;
			index = 0;
		}

		public bool IsEnabled()
		{
			return index < ilayers.Length;
		}

		public object GetValue()
		{
			if (!IsEnabled())
			{
				throw new InvalidOperationException();
			}
			return ilayers[index++];
		}

		public void Toggle()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// One-pass forward iterator over the node lists of the given layers, with the same contract as
	/// ArrayIterator.
	/// </summary>
	private sealed class LayerIterator:IToggleable
	{
		private readonly ILayers layers;

		private int index;

		internal LayerIterator(ILayers layers)
		{
			this.layers = layers;
			index = 0;
		}

		public bool IsEnabled()
		{
			return index < layers.Size();
		}

		public object GetValue()
		{
			if (!IsEnabled())
			{
				throw new InvalidOperationException();
			}
			return layers.GetLayer(index++).List;
		}

		public void Toggle()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Owns the helper sequence graph and its annotations: the map from layout objects to sequence
	/// nodes, per-node info, the flag for constraint edges, the topological order and the
	/// reachability data. Initialize builds all of this from the layout graph; CreateDerived merges
	/// another instance into this one.
	/// </summary>
	private sealed class SequenceConstraintSupport
	{
		/// <summary>
		/// The types are distinct bits, so GetGroupTypes can OR them: 3 means a group holds both
		/// start and end nodes.
		/// </summary>
		internal const sbyte StartType = 1;
		internal const sbyte EndType = 2;

		internal readonly Graph sequenceGraph;

		// map : sequence graph node -> SequenceNodeInfo
		private readonly INodeMap nodeInfoMap;
		/// <summary>
		/// True for edges that come from constraints or from start and end links; containment and
		/// lane edges stay false and cost the most in EdgeCostProvider.
		/// </summary>
		private readonly IEdgeMap sequenceEdgeMap;

		/// <summary>
		/// Maps a layout node, a group node or, for lane bounds, null to its sequence node; each
		/// lane bound overwrites the null entry.
		/// </summary>
		private readonly IDictionary<object, object> nodeMapping;
		private readonly Graph layoutGraph;

		private readonly ILayoutDataProvider layoutData;

		private readonly bool incremental;
		private readonly bool ignoreGroups;
		private readonly bool twoSided;
		private readonly EdgeGroupProcessor multiplexing;

		/// <summary>
		/// Topological position of each sequence node, indexed by node index.
		/// </summary>
		internal int[] topologicalOrder;

		/// <summary>
		/// Built only in two-sided mode: reachable[i][j] tells whether sequence node j can be
		/// reached from node i.
		/// </summary>
		private bool[][] reachable;

		/// <summary>
		/// Built only in one-sided mode: for each node index, the sorted indexes of same-layer
		/// nodes reachable from it, itself included.
		/// </summary>
		private int[][] insertionRanges;

		/// <summary>
		/// Shared anchor node: start nodes get edges into it, it gets edges to end nodes, and
		/// CreateDerived attaches edge ends without a layout node to it.
		/// </summary>
		internal Node rootNode;

		internal SequenceConstraintSupport(Graph layoutGraph, ILayoutDataProvider layoutData, bool incremental, bool ignoreGroups, bool twoSided, EdgeGroupProcessor multiplexing)
		{
			this.layoutGraph = layoutGraph;
			this.layoutData = layoutData;
			this.incremental = incremental;
			this.ignoreGroups = ignoreGroups;
			this.twoSided = twoSided;
			this.multiplexing = multiplexing;
			sequenceGraph = new Graph();
			nodeInfoMap = sequenceGraph.CreateNodeMap();
			sequenceEdgeMap = sequenceGraph.CreateEdgeMap();
			nodeMapping = new HashMap();
			rootNode = null;
		}

		/// <summary>
		/// In one-sided mode a missing list gives false; for example a list 2, 5, 9 for the source
		/// index finds target 9 by binary search.
		/// </summary>
		internal bool IsReachable(int sourcetindex, int targettindex)
		{
			if (twoSided)
			{
				return reachable[sourcetindex][targettindex];
			}
			int[] insertionRange = insertionRanges[sourcetindex];
			return insertionRange != null && !(ArrayUtilities.BinarySearchInts(insertionRange, targettindex) < 0);
		}

		internal bool IsBendNode(Node node)
		{
			INodeData nodeData = layoutData.GetNodeData(node);
			return nodeData != null && NodeDataType.Bend == nodeData.Type;
		}

		/// <summary>
		/// Helper nodes without a layout node never count as bend nodes.
		/// </summary>
		private bool IsBendNodeInfo(SequenceNodeInfo nodeInfo)
		{
			if (nodeInfo.node != null)
			{
				INodeData nodeData = layoutData.GetNodeData(nodeInfo.node);
				return nodeData != null && NodeDataType.Bend == nodeData.Type;
			}
			return false;
		}

		internal bool IsSequenceEdge(Edge edge)
		{
			return sequenceEdgeMap.GetBool(edge);
		}

		/// <summary>
		/// The node must already be mapped; the lookup goes from layout node to sequence node to
		/// topological position.
		/// </summary>
		internal int GetPosition(Node node)
		{
			return topologicalOrder[GetMappedNode(node).Index];
		}

		/// <summary>
		/// Merges another support object into this one and returns this. Unmapped nodes of the
		/// other graph are added with their info objects, new start and end nodes are linked to all
		/// others, and the other graph's edges are copied without duplicates. A cycle afterwards
		/// throws an ArgumentException.
		/// </summary>
		internal SequenceConstraintSupport CreateDerived(SequenceConstraintSupport other)
		{
			IList<object> startNodes = new ObjectArrayList();
			IList<object> endNodes = new ObjectArrayList();
			Graph otherGraph = other.sequenceGraph;

			// take over the nodes that are not known yet
			for (INodeCursor nc = otherGraph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				SequenceNodeInfo info = other.GetInfo(nc.Node);
				// Only nodes with a layout node that this graph does not map yet are taken over.
				if (info.node != null && GetMappedNode(info.node) == null)
				{
					Node newNode = sequenceGraph.CreateNode();
					nodeMapping[info.node] = newNode;
					nodeInfoMap.Set(newNode, info);
					if (info.sequenceType == StartType)
					{
						startNodes.Add(newNode);
					}
					else if (info.sequenceType == EndType)
					{
						endNodes.Add(newNode);
					}
				}
			}

			// Each new start node gets an edge to every node that is not a start node, the root
			// and the older nodes included.
			for (int i = 0, n = startNodes.Count; i < n; i++)
			{
				Node start = (Node) startNodes[i];
				for (INodeCursor nc = sequenceGraph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					if (GetInfo(node).sequenceType != StartType && start.GetEdgeTo(node) == null)
					{
						sequenceEdgeMap.SetBool(sequenceGraph.CreateEdge(start, node), true);
					}
				}
			}

			// Symmetrically, every node that is not an end node gets an edge to each new end node.
			for (int i = 0, n = endNodes.Count; i < n; i++)
			{
				Node end = (Node) endNodes[i];
				for (INodeCursor nc = sequenceGraph.GetNodeCursor(); nc.Ok; nc.Next())
				{
					Node node = nc.Node;
					if (GetInfo(node).sequenceType != EndType && node.GetEdgeTo(end) == null)
					{
						sequenceEdgeMap.SetBool(sequenceGraph.CreateEdge(node, end), true);
					}
				}
			}

			// copy the edges of the other graph
			for (IEdgeCursor ec = otherGraph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				SequenceNodeInfo sourceInfo = other.GetInfo(edge.Source);
				SequenceNodeInfo targetInfo = other.GetInfo(edge.Target);
				// Edge ends without a layout node are collapsed onto this graph's root; an edge
				// whose both ends lack a layout node is dropped, and existing edges are not
				// duplicated.
				if (sourceInfo.node != null)
				{
					Node source = GetMappedNode(sourceInfo.node);
					if (targetInfo.node != null)
					{
						Node target = GetMappedNode(targetInfo.node);
						if (source.GetEdgeTo(target) == null)
						{
							sequenceEdgeMap.SetBool(sequenceGraph.CreateEdge(source, target), other.IsSequenceEdge(edge));
						}
					}
					else if (source.GetEdgeTo(rootNode) == null)
					{
						sequenceEdgeMap.SetBool(sequenceGraph.CreateEdge(source, rootNode), other.IsSequenceEdge(edge));
					}
				}
				else if (targetInfo.node != null)
				{
					Node target = GetMappedNode(targetInfo.node);
					if (rootNode.GetEdgeTo(target) == null)
					{
						sequenceEdgeMap.SetBool(sequenceGraph.CreateEdge(rootNode, target), other.IsSequenceEdge(edge));
					}
				}
			}

			// The order array grows to the new node count before sorting.
			if (topologicalOrder.Length < sequenceGraph.NodeCount)
			{
				topologicalOrder = new int[sequenceGraph.NodeCount];
			}
			if (!NodeOrders.Topological(sequenceGraph, topologicalOrder))
			{
				throw new ArgumentException("Cyclic sequence constraints!");
			}
			return this;
		}

		/// <summary>
		/// A null stage means no recursive dummy edges exist.
		/// </summary>
		private static bool IsRecursiveDummy(Edge edge, RecursiveEdgeStage recursiveEdgeStage)
		{
			return recursiveEdgeStage != null && recursiveEdgeStage.IsRecursiveDummyEdge(edge);
		}

		/// <summary>
		/// Builds the sequence graph: maps constrained nodes, edge groups and constrained edges,
		/// copies constraint edges, lifts edges between groups, splits each group into a begin and
		/// an end node, links start and end nodes to all others, ties nodes to swimlanes, breaks
		/// cycles by cost and precomputes reachability for IsReachable.
		/// </summary>
		internal void Initialize()
		{
			Graph constraintGraph = (Graph) layoutGraph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey).Get(layoutGraph);
			// Looks up constraint nodes by node id, edge id, or the object itself when no id
			// provider exists.
			IDictionary<object, object> idToNode = (IDictionary<object, object>) constraintGraph.GetDataProvider(SequenceConstraintKeys.IdToNodeKey).Get(null);
			// A value of true marks a start constraint and false an end constraint; any other
			// value leaves the type unchanged.
			IDataProvider headTail = constraintGraph.GetDataProvider(SequenceConstraintKeys.HeadTailKey);

			// map constraint graph node -> sequence graph nodes that represent it
			INodeMap constraintNodes = constraintGraph.CreateNodeMap();

			// Several border nodes can stand for the same group, so each represented node is
			// processed once.
			HashSet addedAlready = new HashSet();

			IDataProvider nodeIds = layoutGraph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			IDataProvider edgeIds = layoutGraph.GetDataProvider(LayoutKeys.EdgeIdDpKey);
			RecursiveEdgeStage recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(layoutGraph);

			IDataProvider layersProvider = layoutGraph.GetDataProvider(LayersDpKey);
			ILayers layers = layersProvider != null ? (ILayers) layersProvider.Get(layoutGraph) : null;

			// Swimlane bounds per layout node index; entries stay null for nodes without swimlane
			// data and for group border nodes.
			SwimlaneDescriptor.MinMaxSwimlaneIndex[] lowestHighestSwimlaneIndex = new SwimlaneDescriptor.MinMaxSwimlaneIndex[layoutGraph.N];
			int maxindex = -1;

			// index all nodes; for bend nodes use the associated edge group instead of the node
			for (INodeCursor nit = layoutGraph.GetNodeCursor(); nit.Ok; nit.Next())
			{
				Node scgtNode;
				INodeData curNodeData = layoutData.GetNodeData(nit.Node);
				// Group begin and end nodes stand for their group node, and clearing the node data
				// keeps them out of the swimlane and bend handling below.
				if (curNodeData != null && (NodeDataType.GroupBegin == curNodeData.Type || NodeDataType.GroupEnd == curNodeData.Type))
				{
					scgtNode = curNodeData.GroupNode;
					curNodeData = null;
				}
				else
				{
					scgtNode = nit.Node;
				}

				SwimlaneDescriptor.MinMaxSwimlaneIndex lowestHighestTemp = null;
				if (curNodeData != null)
				{
					SwimlaneDescriptor swimlaneDescriptor = curNodeData.SwimLaneDescriptor;
					if (swimlaneDescriptor != null)
					{
						// With layers, the lane span of the node's row is used; without them, the
						// node occupies just its computed lane.
						if (layers != null)
						{
							RowDescriptor row = layers.GetLayer(curNodeData.Layer).Row;
							lowestHighestTemp = swimlaneDescriptor.GetMinMaxSwimlaneIndex(row);
							if (lowestHighestTemp != null && lowestHighestTemp.GetMaxIndex() > maxindex)
							{
								maxindex = lowestHighestTemp.GetMaxIndex();
							}
						}
						else
						{
							int computedLaneIndex = swimlaneDescriptor.ComputedLaneIndex;
							lowestHighestTemp = new SwimlaneDescriptor.MinMaxSwimlaneIndex(computedLaneIndex, computedLaneIndex);
							if (computedLaneIndex > maxindex)
							{
								maxindex = computedLaneIndex;
							}
						}
					}
				}
				lowestHighestSwimlaneIndex[nit.Node.Index] = lowestHighestTemp;

				if (!addedAlready.Contains(scgtNode))
				{
					addedAlready.TryAdd(scgtNode);
					object[] scgfNodes;
					// A bend node collects the constraint nodes of every edge in its edge group.
					if (curNodeData != null && curNodeData.Type == NodeDataType.Bend)
					{
						Edge edge = curNodeData.AssociatedEdge;
						// Recursive dummy edges are skipped entirely, so their bend nodes receive
						// no sequence node.
						if (IsRecursiveDummy(edge, recursiveEdgeStage))
						{
							continue;
						}
						EdgeList edgeGroup = GetEdgeGroup(edge, multiplexing);
						scgfNodes = new object[edgeGroup.Count];
						int c = 0;

						for (IEdgeCursor egit = edgeGroup.Edges(); egit.Ok; egit.Next())
						{
							scgfNodes[c++] = idToNode[ResolveId(egit.Edge, edgeIds)];
						}
					}
					else
					{
						scgfNodes = new object[]
						{
							idToNode[ResolveId(scgtNode, nodeIds)]
						};
					}

					// A node without swimlane bounds is mapped only if one of its constraint
					// entries exists; nodes with bounds are always mapped so the lane edges can
					// hold them.
					if (lowestHighestTemp == null)
					{
						bool anyHasSC = false;
						for (int i = 0; i < scgfNodes.Length; ++i)
						{
							if (scgfNodes[i] != null)
							{
								anyHasSC = true;
								break;
							}
						}
						if (!anyHasSC)
						{
							continue;
						}
					}

					Node sequenceNode = CreateMappedNode(scgtNode);
					SequenceNodeInfo sequenceNodeInfo = GetInfo(sequenceNode);
					sequenceNodeInfo.node = scgtNode;
					if (curNodeData != null)
					{
						sequenceNodeInfo.layerIndex = curNodeData.Layer;
					}

					// update node annotations
					for (int i = 0; i < scgfNodes.Length; ++i)
					{
						object scgfNode = scgfNodes[i];
						if (scgfNode == null)
						{
							continue;
						}
						// When several constraint nodes apply, the last one carrying a start or
						// end value sets the type.
						object headTailValue = headTail.Get(scgfNode);
						if (true.Equals(headTailValue))
						{
							sequenceNodeInfo.sequenceType = StartType;
						}
						else if (false.Equals(headTailValue))
						{
							sequenceNodeInfo.sequenceType = EndType;
						}

						// Records, for each constraint node, every sequence node that represents
						// it, so constraint edges can be copied between all of them.
						NodeList succ = (NodeList) constraintNodes.Get(scgfNode);
						if (succ == null)
						{
							succ = new NodeList();
							constraintNodes.Set(scgfNode, succ);
						}
						succ.Add(sequenceNode);
					}
				}
			}

			HashSet edgeConstraintNodes = new HashSet();
			// Seeding null makes TryAdd fail for edges without a constraint entry, so they are
			// skipped, and each constraint entry is handled once.
			edgeConstraintNodes.TryAdd(null);

			// index the end nodes of constrained edges
			for (IEdgeCursor eit = layoutGraph.GetEdgeCursor(); eit.Ok; eit.Next())
			{
				Edge edge = eit.Edge;
				if (IsRecursiveDummy(edge, recursiveEdgeStage))
				{
					continue;
				}

				IEdgeData edgeData = layoutData.GetEdgeData(edge);
				// Dummy edges are traced back to the original edge, whose id finds the constraint
				// entry.
				Edge orig = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
				object scgtEdge = idToNode[edgeIds != null ? edgeIds.Get(orig) : orig];
				if (edgeConstraintNodes.TryAdd(scgtEdge))
				{
					NodeList lhs = (NodeList) constraintNodes.Get(scgtEdge);
					if (lhs == null)
					{
						lhs = new NodeList();
						constraintNodes.Set(scgtEdge, lhs);
					}
					object edgeType = headTail.Get(scgtEdge);

					INodeData nodeData = layoutData.GetNodeData(orig.Source);
					// Only normal end nodes of the edge represent it; a missing sequence node is
					// created with its layer.
					if (nodeData.Type == NodeDataType.Normal)
					{
						Node sourceNode = GetMappedNode(orig.Source);
						if (sourceNode == null)
						{
							sourceNode = CreateMappedNode(orig.Source);
							SequenceNodeInfo newNodeInfo = GetInfo(sourceNode);
							newNodeInfo.node = orig.Source;
							newNodeInfo.layerIndex = nodeData.Layer;
						}
						// An endpoint that already has a type keeps it and does not join this
						// edge's representatives.
						if (GetInfo(sourceNode).sequenceType == 0)
						{
							if (true.Equals(edgeType))
							{
								GetInfo(sourceNode).sequenceType = StartType;
							}
							else if (false.Equals(edgeType))
							{
								GetInfo(sourceNode).sequenceType = EndType;
							}
							lhs.Add(sourceNode);
						}
					}
					INodeData nodeData2 = layoutData.GetNodeData(orig.Target);
					if (nodeData2.Type == NodeDataType.Normal)
					{
						Node targetNode = GetMappedNode(orig.Target);
						if (targetNode == null)
						{
							targetNode = CreateMappedNode(orig.Target);
							SequenceNodeInfo newNodeInfo = GetInfo(targetNode);
							newNodeInfo.node = orig.Target;
							newNodeInfo.layerIndex = nodeData2.Layer;
						}
						if (GetInfo(targetNode).sequenceType == 0)
						{
							if (true.Equals(edgeType))
							{
								GetInfo(targetNode).sequenceType = StartType;
							}
							else if (false.Equals(edgeType))
							{
								GetInfo(targetNode).sequenceType = EndType;
							}
							lhs.Add(targetNode);
						}
					}
				}
			}

			// copy the edges of the constraint graph
			IEdgeMap syntheticEdgeMap = Maps.CreateHashedEdgeMap();

			for (IEdgeCursor eci = constraintGraph.GetEdgeCursor(); eci.Ok; eci.Next())
			{
				Edge edge = eci.Edge;

				NodeList from = (NodeList) constraintNodes.Get(edge.Source);
				NodeList to = (NodeList) constraintNodes.Get(edge.Target);

				if (from != null && to != null)
				{
					// When either end of a constraint edge stands for a constrained edge, copies
					// are limited to pairs in the same layer and marked synthetic, the cheapest
					// kind to break.
					bool syntheticEdgeReq = edgeConstraintNodes.Contains(edge.Source) || edgeConstraintNodes.Contains(edge.Target);

					for (INodeCursor nc1 = from.Nodes(); nc1.Ok; nc1.Next())
					{
						Node scgedgesource = nc1.Node;
						for (INodeCursor nc2 = to.Nodes(); nc2.Ok; nc2.Next())
						{
							Node scgedgetarget = nc2.Node;
							// Self loops are skipped, since both representatives can be one
							// sequence node.
							if (scgedgesource != null && scgedgetarget != null && scgedgesource != scgedgetarget)
							{
								SequenceNodeInfo sourceNodeInfo = GetInfo(scgedgesource);
								SequenceNodeInfo targetNodeInfo = GetInfo(scgedgetarget);

								if (!syntheticEdgeReq || sourceNodeInfo.layerIndex == targetNodeInfo.layerIndex)
								{
									// Bounds are looked up only for nodes of the layout graph,
									// because the array is indexed by its node indexes.
									SwimlaneDescriptor.MinMaxSwimlaneIndex sourceNodeBoundaries = sourceNodeInfo.node.Graph == layoutGraph ? lowestHighestSwimlaneIndex[sourceNodeInfo.node.Index] : null;
									SwimlaneDescriptor.MinMaxSwimlaneIndex targetNodeBoundaries = targetNodeInfo.node.Graph == layoutGraph ? lowestHighestSwimlaneIndex[targetNodeInfo.node.Index] : null;
									// Nodes in disjoint swimlanes are not ordered; spans 1 to 3
									// and 3 to 5 overlap, while 1 to 2 and 3 to 4 do not.
									if (sourceNodeBoundaries == null || targetNodeBoundaries == null || OverlapInSwimlaneBounds(sourceNodeBoundaries, targetNodeBoundaries))
									{
										Edge scgedge = sequenceGraph.CreateEdge(scgedgesource, scgedgetarget);
										if (syntheticEdgeReq)
										{
											syntheticEdgeMap.SetBool(scgedge, true);
										}
										sequenceEdgeMap.SetBool(scgedge, true);
									}
								}
							}
						}
					}
				}
			}
			constraintGraph.DisposeNodeMap(constraintNodes);

			// The root gets a blank info object, so it is untyped and has no layout node.
			rootNode = sequenceGraph.CreateNode();
			nodeInfoMap.Set(rootNode, new SequenceNodeInfo());

			GroupHierarchy groupHierarchy = (GroupHierarchy) layoutGraph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey).Get(layoutGraph);

			// move constraint edges between different groups to the topmost groups below the common ancestor
			if (!ignoreGroups && groupHierarchy.IsGroupingEnabled())
			{
				// An edge between nodes of different parent groups is redirected to the topmost
				// groups that differ, so the constraint orders whole groups inside their common
				// parent; an edge that would become a self loop is removed.
				for (IEdgeCursor ec = sequenceGraph.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge edge = ec.Edge;
					Node source = GetInfo(edge.Source).node;
					Node target = GetInfo(edge.Target).node;
					Node sourceGroup = groupHierarchy.GetParentGroup(source);
					Node targetGroup = groupHierarchy.GetParentGroup(target);
					if (sourceGroup != targetGroup)
					{
						if (sourceGroup == null)
						{
							// A top-level source is ordered against the outermost group containing
							// the target.
							Node topGroup = targetGroup;
							while (targetGroup != null)
							{
								topGroup = targetGroup;
								targetGroup = groupHierarchy.GetParentGroup(targetGroup);
							}
							Node topGroupNode = GetMappedNode(topGroup);
							if (topGroupNode == null)
							{
								topGroupNode = CreateMappedNode(topGroup);
								GetInfo(topGroupNode).node = topGroup;
							}
							if (edge.Source != topGroupNode)
							{
								sequenceGraph.ChangeEdge(edge, edge.Source, topGroupNode);
							}
							else
							{
								sequenceGraph.RemoveEdge(edge);
							}
						}
						else if (targetGroup == null)
						{
							Node topGroup = sourceGroup;
							while (sourceGroup != null)
							{
								topGroup = sourceGroup;
								sourceGroup = groupHierarchy.GetParentGroup(sourceGroup);
							}
							Node topGroupNode = GetMappedNode(topGroup);
							if (topGroupNode == null)
							{
								topGroupNode = CreateMappedNode(topGroup);
								GetInfo(topGroupNode).node = topGroup;
							}
							if (edge.Target != topGroupNode)
							{
								sequenceGraph.ChangeEdge(edge, topGroupNode, edge.Target);
							}
							else
							{
								sequenceGraph.RemoveEdge(edge);
							}
						}
						else
						{
							// The source path lists the source and its ancestor groups upward, for
							// example s, B, A when s lies in B and B in A.
							IList<object> sourcePath = new ObjectArrayList();
							sourcePath.Add(source);
							HashSet sourceAncestors = new HashSet();
							Node ancestor = sourceGroup;
							while (ancestor != null)
							{
								sourcePath.Add(ancestor);
								sourceAncestors.TryAdd(ancestor);
								ancestor = groupHierarchy.GetParentGroup(ancestor);
							}
							// Null is added as the top of the path, so the upward walk from the
							// target also stops at top level.
							sourcePath.Add(ancestor);
							sourceAncestors.TryAdd(ancestor);

							ancestor = target;
							// Climbs from the target until its parent lies on the source path;
							// with the target in C and C in A, the walk stops at C with common
							// group A.
							while (!sourceAncestors.Contains(groupHierarchy.GetParentGroup(ancestor)))
							{
								ancestor = groupHierarchy.GetParentGroup(ancestor);
							}
							Node targetSide = ancestor;
							Node commonGroup = groupHierarchy.GetParentGroup(ancestor);
							// The path entry just below the common group is the source side, B in
							// the example, so the edge becomes B -> C.
							Node sourceSide = (Node) sourcePath[sourcePath.IndexOf(commonGroup) - 1];
							if (sourceSide != targetSide)
							{
								Node targetSideNode = GetMappedNode(targetSide);
								if (targetSideNode == null)
								{
									targetSideNode = CreateMappedNode(targetSide);
									GetInfo(targetSideNode).node = targetSide;
								}
								Node sourceSideNode = GetMappedNode(sourceSide);
								if (sourceSideNode == null)
								{
									sourceSideNode = CreateMappedNode(sourceSide);
									GetInfo(sourceSideNode).node = sourceSide;
								}
								sequenceGraph.ChangeEdge(edge, sourceSideNode, targetSideNode);
							}
							else
							{
								sequenceGraph.RemoveEdge(edge);
							}
						}
					}
				}
			}

			if (incremental)
			{
				IDataProvider unsafeNodes = layoutGraph.GetDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey);
				if (unsafeNodes != null)
				{
					// constraints between fixed nodes are kept by the existing order
					IList<object> toRemoveEdges = new ObjectArrayList(sequenceGraph.EdgeCount);

					for (IEdgeCursor edgeCursor = sequenceGraph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
					{
						Edge ge = edgeCursor.Edge;
						Node sga = GetInfo(ge.Source).node;
						Node sgb = GetInfo(ge.Target).node;

						if (!unsafeNodes.GetBool(sga) && sga.Graph != null && !unsafeNodes.GetBool(sgb) && sgb.Graph != null)
						{
							toRemoveEdges.Add(ge);
						}
					}

					for (int iToRemove = 0, toRemoveCount = toRemoveEdges.Count; iToRemove < toRemoveCount; iToRemove++)
					{
						sequenceGraph.RemoveEdge((Edge) toRemoveEdges[iToRemove]);
					}

					for (INodeCursor nit = sequenceGraph.GetNodeCursor(); nit.Ok; nit.Next())
					{
						SequenceNodeInfo info = GetInfo(nit.Node);
						// Nodes not marked by the provider lose their start or end type and are no
						// longer pulled to either end.
						if (info.sequenceType != 0 && !unsafeNodes.GetBool(info.node))
						{
							info.sequenceType = 0;
						}
					}
				}
			}

			// collect the group border nodes
			IDictionary<object, object> groupBeginNodes = new HashMap();
			IDictionary<object, object> groupEndNodes = new HashMap();
			IList<object> groups = new ObjectArrayList();
			HashSet groupSet = new HashSet();

			// Ensures each layout node has a sequence node, group border nodes through their
			// group, and records which groups have border nodes.
			for (INodeCursor nit = layoutGraph.GetNodeCursor(); nit.Ok; nit.Next())
			{
				Node node = nit.Node;
				INodeData nodeData = layoutData.GetNodeData(node);
				Node owner;
				bool isGroupBorder;
				if (nodeData != null && nodeData.Type == NodeDataType.GroupEnd)
				{
					owner = nodeData.GroupNode;
					IList<object> endNodes = (IList<object>) groupEndNodes[owner];
					if (endNodes == null)
					{
						endNodes = new ObjectArrayList();
						groupEndNodes[owner] = endNodes;
					}
					endNodes.Add(node);
					isGroupBorder = true;
				}
				else if (nodeData != null && nodeData.Type == NodeDataType.GroupBegin)
				{
					owner = nodeData.GroupNode;
					IList<object> beginNodes = (IList<object>) groupBeginNodes[owner];
					if (beginNodes == null)
					{
						beginNodes = new ObjectArrayList();
						groupBeginNodes[owner] = beginNodes;
					}
					beginNodes.Add(node);
					isGroupBorder = true;
				}
				else
				{
					owner = node;
					isGroupBorder = false;
				}
				if (isGroupBorder && !groupSet.Contains(owner))
				{
					groups.Add(owner);
					groupSet.TryAdd(owner);
				}
				Node mapped = GetMappedNode(owner);
				if (mapped == null)
				{
					mapped = CreateMappedNode(owner);
				}
				GetInfo(mapped).node = owner;
			}

			// replace each group by a begin and an end node
			IDictionary<object, object> beginNodeMap = new HashMap();
			IDictionary<object, object> endNodeMap = new HashMap();
			// Each group is replaced by a begin node taking its in-edges and an end node taking
			// its out-edges, each copy keeping the sequence flag.
			for (int i = 0, n = groups.Count; i < n; i++)
			{
				Node group = (Node) groups[i];
				Node groupNode = GetMappedNode(group);
				SequenceNodeInfo groupInfo = GetInfo(groupNode);
				// A typed group passes its type down to untyped descendants, level by level.
				if (groupInfo.sequenceType != 0)
				{
					PropagateType(groupHierarchy, groupHierarchy.GetChildNodes(group), groupInfo.sequenceType);
				}

				Node beginNode = sequenceGraph.CreateNode();
				nodeInfoMap.Set(beginNode, new SequenceNodeInfo());
				beginNodeMap[group] = beginNode;
				for (IEdgeCursor ec = groupNode.GetInEdgeCursor(null); ec.Ok; ec.Next())
				{
					Edge inEdge = ec.Edge;
					Node source = inEdge.Source;
					if (source.GetEdgeTo(beginNode) == null)
					{
						Edge newEdge = sequenceGraph.CreateEdge(source, beginNode);
						sequenceEdgeMap.SetBool(newEdge, sequenceEdgeMap.GetBool(inEdge));
					}
				}
				int minLayer = int.MaxValue;
				IList<object> borderNodes = (IList<object>) groupBeginNodes[group];
				Node[] beginBorderNodes = (Node[]) CollectionExtensions.CopyToArray<object>(borderNodes, new Node[borderNodes.Count]);
				for (int j = 0; j < beginBorderNodes.Length; j++)
				{
					// All begin border nodes now map to the shared begin node; their former
					// sequence nodes are removed.
					nodeMapping[beginBorderNodes[j]] = beginNode;
					Node oldNode = GetMappedNode(beginBorderNodes[j]);
					if (oldNode != null && beginNode != oldNode)
					{
						sequenceGraph.RemoveNode(oldNode);
					}
					int layer = layoutData.GetNodeData(beginBorderNodes[j]).Layer;
					// The border node on the lowest layer becomes the layout node of the begin
					// node.
					if (minLayer > layer)
					{
						minLayer = layer;
						GetInfo(beginNode).node = beginBorderNodes[j];
					}
				}

				Node endNode = sequenceGraph.CreateNode();
				nodeInfoMap.Set(endNode, new SequenceNodeInfo());
				endNodeMap[group] = endNode;
				for (IEdgeCursor ec = groupNode.GetOutEdgeCursor(null); ec.Ok; ec.Next())
				{
					Edge outEdge = ec.Edge;
					Node target = outEdge.Target;
					if (target.GetEdgeFrom(endNode) == null)
					{
						Edge newEdge = sequenceGraph.CreateEdge(endNode, target);
						sequenceEdgeMap.SetBool(newEdge, sequenceEdgeMap.GetBool(outEdge));
					}
				}
				minLayer = int.MaxValue;
				borderNodes = (IList<object>) groupEndNodes[group];
				Node[] endBorderNodes = (Node[]) CollectionExtensions.CopyToArray<object>(borderNodes, new Node[borderNodes.Count]);
				for (int j = 0; j < endBorderNodes.Length; j++)
				{
					nodeMapping[endBorderNodes[j]] = endNode;
					Node oldNode = GetMappedNode(endBorderNodes[j]);
					if (oldNode != null && endNode != oldNode)
					{
						sequenceGraph.RemoveNode(oldNode);
					}
					int layer = layoutData.GetNodeData(endBorderNodes[j]).Layer;
					if (minLayer > layer)
					{
						minLayer = layer;
						GetInfo(endNode).node = endBorderNodes[j];
					}
				}

				// The begin node precedes the end node, so the group's interior stays between
				// them.
				if (beginNode != endNode && beginNode.GetEdgeTo(endNode) == null)
				{
					sequenceGraph.CreateEdge(beginNode, endNode);
				}
			}

			// The group's own sequence node and mapping are dropped only after all groups are
			// split, since edges of nested groups were copied from it.
			for (int i = 0, n = groups.Count; i < n; i++)
			{
				Node group = (Node) groups[i];
				sequenceGraph.RemoveNode(GetMappedNode(group));
				nodeMapping.Remove(group);
			}

			IDictionary<object, object> groupTypeCache = new HashMap();
			INodeMap outerNodes = sequenceGraph.CreateNodeMap();
			for (int i = 0, n = groups.Count; i < n; i++)
			{
				Node group = (Node) groups[i];
				Node beginNode = (Node) beginNodeMap[group];
				Node endNode = (Node) endNodeMap[group];
				// A uniform group holds only start or only end nodes; its members become outer
				// nodes below.
				int groupType = GetUniformGroupType(group, groupHierarchy, layoutData);
				if (groupType != 0)
				{
					for (INodeCursor nc = groupHierarchy.GetNodesInGroup(group).Nodes(); nc.Ok; nc.Next())
					{
						Node mapped = GetMappedNode(nc.Node);
						if (mapped != null)
						{
							outerNodes.SetBool(mapped, groupType != 0);
						}
					}
				}
				// A group containing any start node gets a start begin node; only when all its
				// normal nodes are starts does the end node become a start too. Group types are
				// cached per group.
				if ((GetGroupTypes(group, groupTypeCache, groupHierarchy) & 1) != 0)
				{
					GetInfo(beginNode).sequenceType = StartType;
					if (groupType == 1)
					{
						GetInfo(endNode).sequenceType = StartType;
					}
				}
				if ((GetGroupTypes(group, groupTypeCache, groupHierarchy) & 2) != 0)
				{
					GetInfo(endNode).sequenceType = EndType;
					if (groupType == 2)
					{
						GetInfo(beginNode).sequenceType = EndType;
					}
				}
			}

			// Outer nodes are members of uniform groups and normal nodes outside any group.
			for (INodeCursor nc = sequenceGraph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				if (node != rootNode)
				{
					bool isOuter = outerNodes.GetBool(node) || IsTopLevelNormalNode(node, layoutData);
					outerNodes.SetBool(node, isOuter);
				}
			}

			// connect first and last nodes with all other nodes
			for (INodeCursor nc = sequenceGraph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				// Links start nodes before and end nodes after every other node. An outer start
				// node also precedes inner start nodes. Links against the node's enclosing group
				// border and against bend nodes are skipped.
				Node node = nc.Node;
				if (node == rootNode)
				{
					continue;
				}
				SequenceNodeInfo info = GetInfo(node);
				bool isOuter = outerNodes.GetBool(node);
				sbyte type = info.sequenceType;
				if (StartType == type)
				{
					for (INodeCursor nc2 = sequenceGraph.GetNodeCursor(); nc2.Ok; nc2.Next())
					{
						Node other = nc2.Node;
						SequenceNodeInfo otherInfo = GetInfo(other);
						if (otherInfo.sequenceType != StartType || isOuter && !outerNodes.GetBool(other))
						{
							// Linking a node before a begin node of its own group would run
							// against the containment edges that place that begin node before its
							// children.
							if (!IsEnclosingGroupBegin(groupHierarchy, layoutData, node, other) && !IsBendNodeInfo(otherInfo))
							{
								Edge synedge = node.GetEdgeTo(other);
								if (synedge == null)
								{
									synedge = sequenceGraph.CreateEdge(node, other);
								}
								sequenceEdgeMap.SetBool(synedge, true);
							}
						}
					}
				}
				else if (EndType == type)
				{
					for (INodeCursor nc2 = sequenceGraph.GetNodeCursor(); nc2.Ok; nc2.Next())
					{
						Node other = nc2.Node;
						SequenceNodeInfo otherInfo = GetInfo(other);
						if (otherInfo.sequenceType != EndType || isOuter && !outerNodes.GetBool(other))
						{
							if (!IsEnclosingGroupEnd(groupHierarchy, layoutData, node, other) && !IsBendNodeInfo(otherInfo))
							{
								Edge synedge = node.GetEdgeFrom(other);
								if (synedge == null)
								{
									synedge = sequenceGraph.CreateEdge(other, node);
								}
								sequenceEdgeMap.SetBool(synedge, true);
							}
						}
					}
				}

				// keep the content of a group between its begin and end node
				INodeData nodeData = layoutData.GetNodeData(info.node);
				// Containment edges keep each child between its group's begin and end nodes; they
				// carry no sequence flag, so cycle breaking removes them last.
				if (nodeData != null)
				{
					Node groupNode = nodeData.GroupNode;
					if (nodeData.Type == NodeDataType.GroupEnd)
					{
						for (INodeCursor cc = groupHierarchy.GetChildNodes(groupNode).Nodes(); cc.Ok; cc.Next())
						{
							if (groupHierarchy.IsGroupNode(cc.Node))
							{
								Node childEnd = (Node) endNodeMap[cc.Node];
								if (node != childEnd && childEnd != null && node.GetEdgeFrom(childEnd) == null)
								{
									sequenceGraph.CreateEdge(childEnd, node);
								}
							}
							else
							{
								INodeData childData = layoutData.GetNodeData(cc.Node);
								if (childData == null || NodeDataType.GroupBegin != childData.Type && NodeDataType.GroupEnd != childData.Type)
								{
									Node child = GetMappedNode(cc.Node);
									if (node != child && child != null && node.GetEdgeFrom(child) == null)
									{
										sequenceGraph.CreateEdge(child, node);
									}
								}
							}
						}
					}
					else if (nodeData.Type == NodeDataType.GroupBegin)
					{
						for (INodeCursor cc = groupHierarchy.GetChildNodes(groupNode).Nodes(); cc.Ok; cc.Next())
						{
							if (groupHierarchy.IsGroupNode(cc.Node))
							{
								Node childBegin = (Node) beginNodeMap[cc.Node];
								if (node != childBegin && childBegin != null && node.GetEdgeTo(childBegin) == null)
								{
									sequenceGraph.CreateEdge(node, childBegin);
								}
							}
							else
							{
								INodeData childData = layoutData.GetNodeData(cc.Node);
								if (childData == null || NodeDataType.GroupBegin != childData.Type && NodeDataType.GroupEnd != childData.Type)
								{
									Node child = GetMappedNode(cc.Node);
									if (node != child && child != null && node.GetEdgeTo(child) == null)
									{
										sequenceGraph.CreateEdge(node, child);
									}
								}
							}
						}
					}
				}
			}
			sequenceGraph.DisposeNodeMap(outerNodes);

			// find out how many swimlanes the graph holds and augment graph with scg edges
			if (maxindex > 0)
			{
				// first create the required nodes and the order of them.
				Node[] contightbounds = new Node[maxindex];
				// maxindex lane bounds form a chain; with maxindex 3 there are b0 -> b1 -> b2.
				for (int i = 0; i < contightbounds.Length; i++)
				{
					contightbounds[i] = CreateMappedNode(null);
					if (i > 0)
					{
						sequenceGraph.CreateEdge(contightbounds[i - 1], contightbounds[i]);
					}
				}
				// then bind the nodes into their respective lanes
				for (INodeCursor nit = layoutGraph.GetNodeCursor(); nit.Ok; nit.Next())
				{
					Node scgfNode = nit.Node;
					INodeData nodeData = layoutData.GetNodeData(scgfNode);
					if (nodeData != null)
					{
						SwimlaneDescriptor swimlaneDescriptor = nodeData.SwimLaneDescriptor;
						if (swimlaneDescriptor != null)
						{
							int indexmin, indexmax;
							if (layers != null)
							{
								RowDescriptor row = layers.GetLayer(nodeData.Layer).Row;
								SwimlaneDescriptor.MinMaxSwimlaneIndex minmaxtemp = swimlaneDescriptor.GetMinMaxSwimlaneIndex(row);
								indexmin = minmaxtemp.GetMinIndex();
								indexmax = minmaxtemp.GetMaxIndex();
							}
							else
							{
								indexmin = indexmax = swimlaneDescriptor.ComputedLaneIndex;
							}
							// A node spanning lanes min to max gets b[min-1] -> node and node ->
							// b[max] where they exist; a node in lane 1 sits between b0 and b1,
							// and lane 0 has no lower bound.
							if (indexmin >= 0)
							{
								if (indexmin > 0)
								{
									sequenceGraph.CreateEdge(contightbounds[indexmin - 1], GetMappedNode(scgfNode));
								}
								if (indexmax < contightbounds.Length)
								{
									sequenceGraph.CreateEdge(GetMappedNode(scgfNode), contightbounds[indexmax]);
								}
							}
						}
					}
				}
			}

			int scgEdgeCount = sequenceGraph.E;

			// Costs: synthetic edges 1, sequence edges the edge count, all others its square; with
			// 50 edges that is 1, 50 and 2500.
			MakeAcyclic(sequenceGraph, new EdgeCostProvider(this, syntheticEdgeMap, scgEdgeCount));

			topologicalOrder = new int[sequenceGraph.NodeCount];
			if (!NodeOrders.Topological(sequenceGraph, topologicalOrder))
			{
				throw new ArgumentException("Cyclic sequence constraints!");
			}

			for (INodeCursor snit = sequenceGraph.GetNodeCursor(); snit.Ok; snit.Next())
			{
				// topoIndex stores the node index, which is how the reachability matrix and the
				// insertion lists are indexed.
				GetInfo(snit.Node).topoIndex = snit.Node.Index;
			}

			if (twoSided)
			{
				double[] weights = new double[sequenceGraph.EdgeCount];
				// With unit weights every finite distance marks a reachable pair; the matrix needs
				// node count squared entries.
				double[][] apspm = (double[][]) LangSupport.NewJaggedArray(typeof(double), sequenceGraph.NodeCount, sequenceGraph.NodeCount);
				ArrayUtilities.FillDoubles(weights, 1.0);
				ShortestPaths.AllPairs(sequenceGraph, true, weights, apspm);
				reachable = (bool[][]) LangSupport.NewJaggedArray(typeof(bool), apspm.Length, apspm.Length);
				for (int i = 0; i < reachable.Length; i++)
				{
					for (int j = 0; j < reachable[i].Length; j++)
					{
						reachable[i][j] = !double.IsInfinity(apspm[i][j]);
					}
				}
				return;
			}

			// One-sided mode: for each layer, every mapped node records which mapped nodes of the
			// same layer it can reach.
			insertionRanges = new int[sequenceGraph.NodeCount][];
			for (int layerIndex = 0; layerIndex < layers.Size(); layerIndex++)
			{
				ILayer layer = layers.GetLayer(layerIndex);
				int k = 0;
				Node[] orderedOrigNodes = new Node[layer.List.Count];
				for (INodeCursor nit = layer.List.Nodes(); nit.Ok; nit.Next())
				{
					Node sn = GetMappedNode(nit.Node);
					if (sn != null)
					{
						orderedOrigNodes[k++] = sn;
					}
				}
				for (int i = 0; i < k; i++)
				{
					Node un = orderedOrigNodes[i];
					int unIndex = GetInfo(un).topoIndex;
					int outCount = 0;
					int[] outIndices = new int[k];
					double[] distances = new double[sequenceGraph.NodeCount];
					// A node reaches itself at distance 0, so its own index is always in its list.
					ShortestPaths.Uniform(sequenceGraph, un, true, distances, null);
					for (int j = 0; j < k; ++j)
					{
						Node vn = orderedOrigNodes[j];
						if (!double.IsInfinity(distances[vn.Index]))
						{
							outIndices[outCount++] = GetInfo(vn).topoIndex;
						}
					}
					if (outCount < outIndices.Length)
					{
						outIndices = CopyPrefix(outIndices, outCount);
					}
					ArrayUtilities.SortArray(outIndices);
					// A sequence node shared by several layers, such as a group begin node, merges
					// its lists from each layer.
					int[] outIndices2 = insertionRanges[unIndex];
					if (outIndices2 == null)
					{
						insertionRanges[unIndex] = outIndices;
					}
					else
					{
						insertionRanges[unIndex] = SortedMerge(outIndices2, outIndices);
					}
				}
			}
		}

		/// <summary>
		/// Expands an edge transitively through the processor's mapping and returns the leaf edges
		/// that map to nothing further. An edge with no mapped edges stands for itself. The seen
		/// set stops repeats and cycles.
		/// </summary>
		private static EdgeList GetEdgeGroup(Edge edge, EdgeGroupProcessor edgeGroupProcessor)
		{
			EdgeList edgegroupeedges = new EdgeList();
			EdgeList l = edgeGroupProcessor == null ? null : edgeGroupProcessor.GetMappedEdges(edge);
			if (l != null && !l.IsEmpty())
			{
				HashSet addedAlready = new HashSet();
				addedAlready.TryAdd(edge);
				EdgeList buffer = new EdgeList();
				AddOnlyNewEdges(buffer, l.GetForwardIterator(), addedAlready);
				while (!buffer.IsEmpty())
				{
					Edge anEdge = buffer.PopEdge();
					EdgeList l2 = edgeGroupProcessor.GetMappedEdges(anEdge);
					if (l2 == null)
					{
						edgegroupeedges.Add(anEdge);
					}
					else
					{
						AddOnlyNewEdges(buffer, l2.GetForwardIterator(), addedAlready);
					}
				}
				return edgegroupeedges;
			}
			edgegroupeedges.Add(edge);
			return edgegroupeedges;
		}

		/// <summary>
		/// Adds to the list all edges not already contained in the set.
		/// </summary>
		private static void AddOnlyNewEdges(YList yList, IToggleable iterator, IObjectSet addedAlready)
		{
			while (iterator.IsEnabled())
			{
				object info = iterator.GetValue();
				// TryAdd returns true only for a newly added element, so each edge enters the list
				// once.
				if (CollectionExtensions.TryAdd<object>(addedAlready, info))
				{
					yList.Add(info);
				}
			}
		}

		/// <summary>
		/// Falls back to the object itself when no provider exists or the provider has no id for
		/// it.
		/// </summary>
		private static object ResolveId(object nodeOrEdge, IDataProvider dataProvider)
		{
			if (dataProvider == null)
			{
				return nodeOrEdge;
			}
			object tempvar = dataProvider.Get(nodeOrEdge);
			if (tempvar != null)
			{
				return tempvar;
			}
			return nodeOrEdge;
		}

		private static int[] CopyPrefix(int[] values, int count)
		{
			int[] result = new int[count];
			Array.Copy(values, 0, result, 0, count);
			return result;
		}

		/// <summary>
		/// Unites two ascending arrays, keeping equal values once; 1, 4, 6 and 2, 4 give 1, 2, 4,
		/// 6, and the result is trimmed to its length.
		/// </summary>
		private static int[] SortedMerge(int[] first, int[] second)
		{
			int count = 0;
			int[] merged = new int[first.Length + second.Length];
			int i = 0;
			int j = 0;
			while (i < first.Length && j < second.Length)
			{
				if (first[i] < second[j])
				{
					merged[count++] = first[i++];
				}
				else if (first[i] > second[j])
				{
					while (j < second.Length && first[i] > second[j])
					{
						merged[count++] = second[j++];
					}
				}
				else
				{
					merged[count++] = first[i++];
					j++;
				}
			}
			if (i < first.Length)
			{
				int rest = first.Length - i;
				Array.Copy(first, i, merged, count, rest);
				count += rest;
			}
			if (j < second.Length)
			{
				int rest = second.Length - j;
				Array.Copy(second, j, merged, count, rest);
				count += rest;
			}
			if (count >= merged.Length)
			{
				return merged;
			}
			return CopyPrefix(merged, count);
		}

		/// <summary>
		/// True for a normal layout node outside any group; helper nodes give false.
		/// </summary>
		private bool IsTopLevelNormalNode(Node node, ILayoutDataProvider layoutDataProvider)
		{
			SequenceNodeInfo info = GetInfo(node);
			if (info.node == null)
			{
				return false;
			}
			INodeData nodeData = layoutDataProvider.GetNodeData(info.node);
			return nodeData != null && nodeData.GroupNode == null && nodeData.Type == NodeDataType.Normal;
		}

		/// <summary>
		/// Spans overlap when neither lies wholly to one side of the other.
		/// </summary>
		private bool OverlapInSwimlaneBounds(SwimlaneDescriptor.MinMaxSwimlaneIndex bounds1, SwimlaneDescriptor.MinMaxSwimlaneIndex bounds2)
		{
			return bounds1.GetMaxIndex() >= bounds2.GetMinIndex() && bounds1.GetMinIndex() <= bounds2.GetMaxIndex();
		}

		/// <summary>
		/// Drops the all-pairs matrix once layering no longer needs it, to free its node count
		/// squared storage.
		/// </summary>
		internal void ClearReachability()
		{
			reachable = null;
		}

		internal SequenceNodeInfo GetInfo(Node node)
		{
			return (SequenceNodeInfo) nodeInfoMap.Get(node);
		}

		/// <summary>
		/// Returns null for unmapped nodes, which callers check before creating a mapping.
		/// </summary>
		internal Node GetMappedNode(Node node)
		{
			return (Node) nodeMapping[node];
		}

		/// <summary>
		/// Replaces any earlier mapping of the same key; the new info leaves node null, so callers
		/// set it when a layout node applies.
		/// </summary>
		internal Node CreateMappedNode(Node node)
		{
			Node mappedNode = sequenceGraph.CreateNode();
			nodeMapping[node] = mappedNode;
			nodeInfoMap.Set(mappedNode, new SequenceNodeInfo());
			return mappedNode;
		}

		/// <summary>
		/// True when other is the begin border node of a group that contains node's layout node.
		/// </summary>
		private bool IsEnclosingGroupBegin(GroupHierarchy groupHierarchy, ILayoutDataProvider layoutDataProvider, Node node, Node other)
		{
			Node original = GetInfo(node).node;
			Node otherOriginal = GetInfo(other).node;
			if (original != null && otherOriginal != null)
			{
				INodeData otherData = layoutDataProvider.GetNodeData(otherOriginal);
				return otherData != null && otherData.Type == NodeDataType.GroupBegin && groupHierarchy.IsDescendantOf(original, otherData.GroupNode);
			}
			return false;
		}

		/// <summary>
		/// True when other is the end border node of a group that contains node's layout node.
		/// </summary>
		private bool IsEnclosingGroupEnd(GroupHierarchy groupHierarchy, ILayoutDataProvider layoutDataProvider, Node node, Node other)
		{
			Node original = GetInfo(node).node;
			Node otherOriginal = GetInfo(other).node;
			if (original != null && otherOriginal != null)
			{
				INodeData otherData = layoutDataProvider.GetNodeData(otherOriginal);
				return otherData != null && otherData.Type == NodeDataType.GroupEnd && groupHierarchy.IsDescendantOf(original, otherData.GroupNode);
			}
			return false;
		}

		/// <summary>
		/// Gives untyped mapped children the type and recurses into child groups with each child's
		/// resulting type, so a child's own type overrides its parent's below it.
		/// </summary>
		private void PropagateType(GroupHierarchy groupHierarchy, NodeList nodes, sbyte type)
		{
			for (INodeCursor nc = nodes.Nodes(); nc.Ok; nc.Next())
			{
				Node mapped = GetMappedNode(nc.Node);
				if (mapped != null && GetInfo(mapped).sequenceType == 0)
				{
					GetInfo(mapped).sequenceType = type;
				}
				sbyte nodeType = mapped != null ? GetInfo(mapped).sequenceType : (sbyte) 0;
				if (nodeType != 0 && groupHierarchy.IsGroupNode(nc.Node))
				{
					PropagateType(groupHierarchy, groupHierarchy.GetChildNodes(nc.Node), nodeType);
				}
			}
		}

		/// <summary>
		/// ORs the types of all mapped nodes of the group and caches the result, so 1, 2 or 3 says
		/// whether starts, ends or both occur.
		/// </summary>
		private int GetGroupTypes(Node group, IDictionary<object, object> cache, GroupHierarchy groupHierarchy)
		{
			object cached = cache[group];
			if (cached == null)
			{
				int types = 0;
				for (INodeCursor nc = groupHierarchy.GetNodesInGroup(group).Nodes(); nc.Ok; nc.Next())
				{
					Node mapped = GetMappedNode(nc.Node);
					if (mapped != null)
					{
						types |= GetInfo(mapped).sequenceType;
					}
				}
				cached = types;
				cache[group] = cached;
			}
			return LangSupport.ConvertToInt32((IConvertible) cached);
		}

		/// <summary>
		/// Returns 1 when every normal mapped node is typed and only starts occur, 2 when only ends
		/// occur, and 0 otherwise; for example a start and an untyped normal node give 0.
		/// </summary>
		private int GetUniformGroupType(Node group, GroupHierarchy groupHierarchy, ILayoutDataProvider layoutDataProvider)
		{
			int normalCount = 0;
			bool noEnds = true;
			bool noStarts = true;
			for (INodeCursor nc = groupHierarchy.GetNodesInGroup(group).Nodes(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				Node mapped = GetMappedNode(node);
				if (mapped != null)
				{
					int type = GetInfo(mapped).sequenceType;
					if (type == EndType)
					{
						noEnds = false;
					}
					else if (type == StartType)
					{
						noStarts = false;
					}
					if (!noEnds && !noStarts)
					{
						return 0;
					}
					INodeData nodeData = layoutDataProvider.GetNodeData(node);
					if (nodeData != null && nodeData.Type == NodeDataType.Normal)
					{
						normalCount++;
						if (type == 0)
						{
							return 0;
						}
					}
				}
			}
			if (normalCount != 0)
			{
				if (!noEnds)
				{
					return 2;
				}
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Cost provider for cycle breaking in Initialize, based on the edge count at the time it
		/// was created.
		/// </summary>
		private sealed class EdgeCostProvider:DataProviderAdapter
		{
			private readonly IEdgeMap syntheticEdgeMap;
			private readonly int edgeCount;
			private readonly SequenceConstraintSupport sequenceConstraintGraph;

			public EdgeCostProvider(SequenceConstraintSupport sequenceConstraintGraph, IEdgeMap syntheticEdgeMap, int edgeCount)
			{
				this.sequenceConstraintGraph = sequenceConstraintGraph;
				this.syntheticEdgeMap = syntheticEdgeMap;
				this.edgeCount = edgeCount;
			}

			public override double GetDouble(object dataHolder)
			{
				if (syntheticEdgeMap.GetBool(dataHolder))
				{
					return 1d;
				}
				if (sequenceConstraintGraph.sequenceEdgeMap.GetBool(dataHolder))
				{
					return edgeCount;
				}
				return edgeCount * edgeCount;
			}
		}
	}

	/// <summary>
	/// Annotation per sequence node: its layout node, start or end type (0 for none), topoIndex and
	/// layer; -1 marks unset values.
	/// </summary>
	private sealed class SequenceNodeInfo
	{
		internal Node node;
		internal sbyte sequenceType;
		internal int topoIndex;
		internal int layerIndex;

		internal SequenceNodeInfo()
		{
			node = null;
			sequenceType = 0;
			topoIndex = -1;
			layerIndex = -1;
		}

		internal bool IsSequenceStart()
		{
			return SequenceConstraintSupport.StartType == sequenceType;
		}

		internal bool IsSequenceEnd()
		{
			return SequenceConstraintSupport.EndType == sequenceType;
		}
	}
}
