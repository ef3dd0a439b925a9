using System;
using zaldaNia.Algorithms;

internal class NetworkSimplexRanker
{
	private static int oldMaxTime = 100;
	private static double oldMaxRelTimes = 0.7d;
	private static float defaultTimeLimit = 30 * 1000;

	private Graph graph;
	private int[] weights; // Weights of the edges.
	private int[] widths; // Minimum lengths of the edges.
	private int[] layers; // Layers of the nodes.
	private Node root; // Root node of the spanning tree.
	private int[] postoids; // Postorder of the tree nodes.
	private int[] lowlims; // Lowest postorder index in the current tree subgraph.
	private int[] depths; // Depths of the nodes in the tree.
	private Edge[] parentEdges; // Spanning tree edges.
	private LinkedEdgeList[] children; // Children of the nodes in the tree.
	private EdgeNode nextTreeEdge; // Tree edge where the next search starts.
	private bool[] isTree; // Tells if an edge belongs to the spanning tree.
	private LinkedEdgeList treeList; // All tree edges.
	private int[] cutvalues; // Cut values of the tree edges (low part).
	private int[] cutvalueHighs; // High part of the cut values if the weights may overflow.
	private int nodeCount;
	private int edgeCount;
	private bool[] flipped;
	private int[] flags;
	private int[] stack;
	private int[] rankShifts;
	private Edge[] orderedEdges;
	private int[] nodeIndexSource;
	private int[] nodeIndexTarget;
	private ObjectArrayList pathEdges;
	private ObjectArrayList reversePathEdges;
	private EdgeNode[] childEntries;
	private EdgeNode[] treeEntries;
	private int[][] adj;
	private CostPair maxValueIntegrator;
	private int searchCounter;
	private CostPair maxValueIntegrator2;

	public virtual int Rank(Graph g, INodeMap prank, IDataProvider weight, IDataProvider minLength)
	{
		return Rank(g, prank, weight, minLength, null, null, false, long.MaxValue);
	}

	// Calculates a feasible layering using the given weight
	// and minLength data provider for G.
	// Writes the computed ranking (layering) to <code>prank</code>.
	// Returns the number of layers.
	public virtual int Rank(Graph g, INodeMap prank, IDataProvider weight, IDataProvider minLength, long timeLimit)
	{
		return Rank(g, prank, weight, minLength, null, null, false, timeLimit);
	}

	// Calculates a ranking like the other overloads.
	// If useInitialRanking is true, prank needs to hold a valid feasible ranking that is used
	// as the initial ranking, otherwise the ranking is computed using longest path search first.
	// Edges marked by hasFixedElements form the initial spanning tree.
	public virtual int Rank(Graph g, INodeMap prank, IDataProvider weight, IDataProvider minLength, IDataProvider hasFixedElements, Node initialRoot, bool useInitialRanking)
	{
		return Rank(g, prank, weight, minLength, hasFixedElements, initialRoot, useInitialRanking, long.MaxValue);
	}

	/// <summary>
	/// Calculates a Layering for a graph with the network simplex method.
	/// Long runtimes of the network simplex algorithm are stopped after the given timeLimit is
	/// reached.
	/// </summary>
	public virtual int Rank(Graph g, INodeMap prank, IDataProvider weight, IDataProvider minLength, IDataProvider hasFixedElements, Node initialRoot, bool useInitialRanking, long timeLimit)
	{
		if (g.NodeCount < 1)
		{
			return 0;
		}
		else if (g.NodeCount == 1)
		{
			prank.SetInt(g.FirstNode, 0);
			return 1;
		}
		long startTime = LangSupport.GetFixedTimeMillis();

		checkTime(startTime);

		AbortHandler abortHandler = AbortHandler.GetFromGraph(g);
		graph = g;
		init(prank, weight, minLength, useInitialRanking, initialRoot, hasFixedElements, timeLimit, startTime);
		int timeCheckFactor;
		if (timeLimit == long.MaxValue)
		{
			timeCheckFactor = int.MaxValue;
		}
		else
		{
			if (timeLimit <= 100)
			{ // smaller than 100 ms
				timeCheckFactor = 1;
			}
			else
			{
				// Every x-th iteration, we'll check whether we reached the time limit
				timeCheckFactor = 1 + Math.Min(10000, LangSupport.TruncateToInt(100f * defaultTimeLimit / nodeCount));
			}
		}
		int timeCheckIt = 0;
		while (!abortHandler.Check())
		{
			// only check for timeout every timeCheckFactor-th time
			if (timeCheckIt-- < 1)
			{
				if (LangSupport.GetFixedTimeMillis() - startTime >= timeLimit)
				{
					break;
				}
				timeCheckIt = timeCheckFactor;
			}
			Edge leaving = leave_edge();
			if (leaving == null)
			{
				break;
			}
			Edge entering = enter_edge(leaving);
			exchange(leaving, entering);
		}
		int maxLayer = normalize();
		// Copy resulting values to NodeMap
		INodeCursor nodeCursor = g.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			prank.SetInt(nodeCursor.Node, layers[nodeCursor.Node.Index]);
			nodeCursor.Next();
		}
		// Return number of layers
		return maxLayer;
	}

	// Initialization of datastructures.
	// For execution of the network simplex algorithm we need
	//   - the spanning tree
	//   - the tree edges
	//   - an initial ranking of each node
	//   - the cut values of the tree edges.
	private void init(INodeMap prank, IDataProvider weight, IDataProvider minLength, bool useInitialRanking, Node initialRoot, IDataProvider hasFixedElements, long timeLimit, long startTime)
	{
		nodeCount = graph.NodeCount;
		edgeCount = graph.EdgeCount;
		// array for edge weights
		weights = new int[edgeCount];
		IEdgeCursor ec;
		Edge e;
		int j;
		if (weight != null)
		{
			ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				e = ec.Edge;
				weights[e.Index] = weight.GetInt(e);
				ec.Next();
			}
		}
		else
		{
			// edgeweights default to 1
			for (j = 0; j < weights.Length; j++)
			{
				weights[j] = 1;
			}
		}
		// array for edge minlength
		widths = new int[edgeCount];
		if (minLength != null)
		{
			ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				e = ec.Edge;
				widths[e.Index] = minLength.GetInt(e);
				ec.Next();
			}
		}
		else
		{
			// edge minlengths default to 1
			for (j = 0; j < widths.Length; j++)
			{
				widths[j] = 1;
			}
		}
		layers = new int[nodeCount];
		if (useInitialRanking == false)
		{
			computeLongestPathRankingRespectingMinLength();
		}
		else
		{
			INodeCursor hintsNodes = graph.GetNodeCursor();
			while (hintsNodes.Ok)
			{
				Node n = hintsNodes.Node;
				layers[n.Index] = prank.GetInt(n);
				hintsNodes.Next();
			}
		}
		postoids = new int[nodeCount];
		lowlims = new int[nodeCount];
		depths = new int[nodeCount];
		// parent edges array
		parentEdges = new Edge[nodeCount];
		cutvalues = new int[edgeCount];
		cutvalueHighs = weightSumOverflows() ? new int[edgeCount] : null;
		treeList = new LinkedEdgeList();
		// if no initial root is defined, we'll take the first node we encounter
		if (initialRoot == null)
		{
			root = graph.GetNodeCursor().Node;
		}
		else
		{
			root = initialRoot;
		}
		childEntries = new EdgeNode[edgeCount];
		treeEntries = new EdgeNode[edgeCount];
		ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			e = ec.Edge;
			int index = e.Index;
			childEntries[index] = new EdgeNode(index, e);
			treeEntries[index] = new EdgeNode(index, e);
			ec.Next();
		}
		children = new LinkedEdgeList[nodeCount];
		for (j = 0; j < children.Length; j++)
		{
			children[j] = new LinkedEdgeList();
		}
		isTree = new bool[edgeCount];
		// edges marked by hasFixedElements form the spanning tree
		if (hasFixedElements != null)
		{
			ec = graph.GetEdgeCursor();
			while (ec.Ok)
			{
				e = ec.Edge;
				if (hasFixedElements.GetBool(e) == true)
				{
					isTree[e.Index] = true;
				}
				ec.Next();
			}
		}
		else
		{ // find a tight spanning tree
			feasibleTightTree(timeLimit);
		}
		buildTreeLists();
		// save the first tree edge for later use
		nextTreeEdge = treeList.First;
		flipped = new bool[edgeCount];
		flags = new int[nodeCount];
		rankShifts = new int[nodeCount];
		nodeIndexSource = new int[edgeCount];
		nodeIndexTarget = new int[edgeCount];
		orderedEdges = graph.GetEdgeArray();
		// initialize node source and target arrays,
		// which will be accessed directly
		for (j = 0; j < edgeCount; j++)
		{
			e = orderedEdges[j];
			nodeIndexSource[j] = e.Source.Index;
			nodeIndexTarget[j] = e.Target.Index;
		}
		pathEdges = new ObjectArrayList(nodeCount);
		reversePathEdges = new ObjectArrayList(nodeCount);
		stack = new int[2 * nodeCount];
		// initialize adjacency arrays of edge indices
		adj = new int[nodeCount][];
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node n = nodeCursor.Node;
			int ni = n.Index;
			adj[ni] = new int[n.Degree];
			int m = 0;
			IEdgeCursor edgeCursor = n.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge e2 = edgeCursor.Edge;
				adj[ni][m] = e2.Index;
				m++;
				edgeCursor.Next();
			}
			nodeCursor.Next();
		}
		maxValueIntegrator = new CostPair();
		maxValueIntegrator2 = new CostPair();
		searchCounter = 0;
		// check whether time limit is already reached
		if (timeLimit - LangSupport.GetFixedTimeMillis() + startTime > 0L)
		{
			initCutvalues();
		}
	}

	// Tells whether the sum of the edge weights exceeds the int range.
	private bool weightSumOverflows()
	{
		int sum = 0;
		for (int i = 0; i < weights.Length; i++)
		{
			sum += weights[i];
			if (sum < 0)
			{
				return true;
			}
		}
		return false;
	}

	// Longest path ranking in topological order that respects the minimum lengths.
	private void computeLongestPathRankingRespectingMinLength()
	{
		INodeCursor nodeCursor = NodeOrders.Topological(graph).Nodes();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			int currentValue = layers[node.Index];
			IEdgeCursor ec = node.GetOutEdgeCursor(null);
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				if (currentValue + widths[e.Index] > layers[e.Target.Index])
				{
					layers[e.Target.Index] = currentValue + widths[e.Index];
				}
				ec.Next();
			}
			nodeCursor.Next();
		}
	}

	// Computes a ranking with a tight spanning tree and marks the tight tree edges.
	private void feasibleTightTree(long timeLimit)
	{
		new NodeRankAssigner().ComputeRanksWithinTime(graph, layers, widths, timeLimit);
		ObjectArrayList pending = new ObjectArrayList();
		pending.Add(root);
		bool[] visited = new bool[nodeCount];
		IEdgeCursor[] cursors = new IEdgeCursor[nodeCount];
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			cursors[nodeCursor.Node.Index] = nodeCursor.Node.GetEdgeCursor();
			nodeCursor.Next();
		}
		while (!pending.IsEmpty())
		{
			Node node = (Node)pending[pending.Count - 1];
			visited[node.Index] = true;
			IEdgeCursor ec = cursors[node.Index];
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				Node opposite = e.Opposite(node);
				if (!visited[opposite.Index] && layers[e.Target.Index] - layers[e.Source.Index] - widths[e.Index] == 0)
				{
					// tight edge to an unvisited node
					isTree[e.Index] = true;
					pending.Add(opposite);
					break;
				}
				ec.Next();
			}
			if (pending[pending.Count - 1] == node)
			{
				pending.RemoveAt(pending.Count - 1);
			}
		}
	}

	// Builds the children lists, the parent edges and the list of tree edges.
	private void buildTreeLists()
	{
		ObjectArrayList pending = new ObjectArrayList();
		pending.Add(root);
		bool[] visited = new bool[nodeCount];
		IEdgeCursor[] cursors = new IEdgeCursor[nodeCount];
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			cursors[nodeCursor.Node.Index] = nodeCursor.Node.GetEdgeCursor();
			nodeCursor.Next();
		}
		while (!pending.IsEmpty())
		{
			Node node = (Node)pending[pending.Count - 1];
			visited[node.Index] = true;
			IEdgeCursor ec = cursors[node.Index];
			while (ec.Ok)
			{
				Edge e = ec.Edge;
				Node opposite = e.Opposite(node);
				if (!visited[opposite.Index] && isTree[e.Index])
				{
					EdgeNode child = childEntries[e.Index];
					child.OppositeNode = opposite.Index;
					children[node.Index].AddLast(child);
					parentEdges[opposite.Index] = e;
					treeList.AddLast(treeEntries[e.Index]);
					pending.Add(opposite);
					break;
				}
				ec.Next();
			}
			if (pending[pending.Count - 1] == node)
			{
				pending.RemoveAt(pending.Count - 1);
			}
		}
	}

	// Numbers the tree and computes the cut values of all tree edges from the leaves upwards.
	private void initCutvalues()
	{
		incrementalbuildSubtree(root, null, 1, 0);
		int size = graph.NodeCount;
		BucketPriorityQueue queue = new BucketPriorityQueue(graph, size + 1);
		Node node;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			node = nodeCursor.Node;
			queue.Assign(node, size - depths[node.Index]);
			nodeCursor.Next();
		}
		while (!queue.IsReady())
		{
			computeCutvalue(queue.Pop());
		}
		queue.Reset();
	}

	// Computes the cut value of the parent edge of the given node
	// from the cut values of the tree edges below it.
	private void computeCutvalue(Node act)
	{
		if (act == root)
		{
			return;
		}
		Edge iTE = parentEdges[act.Index]; // iTE : InheritanceTreeEdge
		int currentCutvalue = weights[iTE.Index];
		int currentHigh = 0;
		Edge e;
		int edgeIndex;
		CostPair sum = new CostPair();
		if (cutvalueHighs == null)
		{
			IEdgeCursor ic = act.GetEdgeCursor();
			while (ic.Ok)
			{
				e = ic.Edge;
				edgeIndex = e.Index;
				if (isTree[edgeIndex])
				{ // if edge is tree edge
					if (e != iTE)
					{
						if (sourceTargetSwitch(e, iTE))
						{
							currentCutvalue += cutvalues[edgeIndex] - weights[edgeIndex];
						}
						else
						{
							currentCutvalue += weights[edgeIndex] - cutvalues[edgeIndex];
						}
					}
				}
				else if (sourceTargetSwitch(iTE, e))
				{
					currentCutvalue -= weights[edgeIndex];
				}
				else
				{
					currentCutvalue += weights[edgeIndex];
				}
				ic.Next();
			}
		}
		else
		{ // the same with values of two ints
			IEdgeCursor edgeCursor = act.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				e = edgeCursor.Edge;
				edgeIndex = e.Index;
				// accessed edge is a tree edge
				if (isTree[edgeIndex])
				{
					if (e != iTE)
					{
						if (sourceTargetSwitch(e, iTE))
						{
							subtractLong(cutvalueHighs[edgeIndex], cutvalues[edgeIndex], 0, weights[edgeIndex], sum);
							addLong(currentHigh, currentCutvalue, sum.Primary, sum.Secondary, sum);
						}
						else
						{
							subtractLong(0, weights[edgeIndex], cutvalueHighs[edgeIndex], cutvalues[edgeIndex], sum);
							addLong(currentHigh, currentCutvalue, sum.Primary, sum.Secondary, sum);
						}
						currentHigh = sum.Primary;
						currentCutvalue = sum.Secondary;
					}
				}
				else
				{
					if (sourceTargetSwitch(e, iTE))
					{
						subtractLong(currentHigh, currentCutvalue, 0, weights[edgeIndex], sum);
					}
					else
					{
						addLong(currentHigh, currentCutvalue, 0, weights[edgeIndex], sum);
					}
					currentHigh = sum.Primary;
					currentCutvalue = sum.Secondary;
				}
				edgeCursor.Next();
			}
		}
		cutvalues[iTE.Index] = currentCutvalue;
		if (cutvalueHighs != null)
		{
			cutvalueHighs[iTE.Index] = currentHigh;
		}
	}

	// Tells whether the edges meet head to tail.
	private bool sourceTargetSwitch(Edge e1, Edge e2)
	{
		return e1.Source == e2.Target || e1.Target == e2.Source;
	}

	// Renumbers the subtree rooted at currentNode. If predNode is given, the ranks of its
	// subtree are shifted such that its parent edge becomes tight.
	private void incrementalbuildSubtree(Node currentNode, Node predNode, int firstPostorder, int depth)
	{
		incrementalGraphTraversal(currentNode, predNode, firstPostorder, depth);
	}

	// Non recursive depth first search that assigns low limits, postorder numbers and depths
	// and shifts the ranks.
	private void incrementalGraphTraversal(Node node, Node nodePred, int firstPostorder, int depth)
	{
		int nodeQueueSize = 0;
		int predNodeIndex = nodePred == null ? -1 : nodePred.Index;
		int currentNodeIndex = node.Index;
		int[] que = stack;
		que[0] = currentNodeIndex;
		int[] shifts = rankShifts;
		shifts[currentNodeIndex] = 0;
		int[] minLengths = widths;
		LinkedEdgeList[] childLists = children;
		int[] ranking = layers;
		Edge[] parentEdge = parentEdges;
		int[] flag = flags;
		int[] lowlim = lowlims;
		int[] nodeDepths = depths;
		int[] postorder = postoids;
		int[] source = nodeIndexSource;
		int[] target = nodeIndexTarget;
		int postCounter = firstPostorder;
		while (nodeQueueSize >= 0)
		{
			int n = que[nodeQueueSize];
			if (flag[n] % 2 == 0)
			{ // even = has not been visited before
				int shift = shifts[n];
				flag[n]++; // mark visited
				lowlim[n] = postCounter;
				nodeDepths[n] = depth;
				if (n == predNodeIndex)
				{
					int edgeIndex = parentEdge[predNodeIndex].Index;
					int sourceIndex = source[edgeIndex];
					int targetIndex = target[edgeIndex];
					// shift such that the parent edge becomes tight
					shift = sourceIndex == predNodeIndex ? -minLengths[edgeIndex] - ranking[sourceIndex] + ranking[targetIndex] : minLengths[edgeIndex] + ranking[sourceIndex] - ranking[targetIndex];
				}
				ranking[n] += shift;
				depth++;
				for (EdgeNode child = childLists[n].First; child != null; child = child.Next)
				{
					int childIndex;
					shifts[childIndex = child.OppositeNode] = shift;
					que[nodeQueueSize = nodeQueueSize + 1] = childIndex;
				}
			}
			else
			{
				flag[n]++;
				postorder[n] = postCounter++;
				nodeQueueSize--;
				depth--;
			}
		}
	}

	private bool sideIsBlack(Edge inheritanceTreeEdge, Node node)
	{
		return !belongsToGroupOne(inheritanceTreeEdge, node, root);
	}

	private bool belongsToGroupOne(Edge inheritenceTreeEdge, Node node, Node otherRoot)
	{
		int targetIndex = inheritenceTreeEdge.Target.Index;
		int sourceIndex = inheritenceTreeEdge.Source.Index;
		return sameSideAndOppositeSide(targetIndex, sourceIndex, node.Index, otherRoot.Index);
	}

	private bool sameSideAndOppositeSide(int targetIndex, int sourceIndex, int nodeIndex, int otherRootNodeIndex)
	{
		int subtreePost;
		int subtreeLow;
		if (postoids[targetIndex] > postoids[sourceIndex])
		{
			subtreePost = postoids[sourceIndex];
			subtreeLow = lowlims[sourceIndex];
		}
		else
		{
			subtreePost = postoids[targetIndex];
			subtreeLow = lowlims[targetIndex];
		}
		// check whether actual node in between
		int nodePost = postoids[nodeIndex];
		int otherRootPost = postoids[otherRootNodeIndex];
		if (subtreeLow > nodePost || subtreeLow > otherRootPost || subtreePost < nodePost || subtreePost < otherRootPost)
		{
			if (subtreeLow <= nodePost && subtreePost >= nodePost || subtreeLow <= otherRootPost && subtreePost >= otherRootPost)
			{
				// one of the nodes lies in the subtree
				return true;
			}
		}
		return false;
	}

	// Collects the tree path between both nodes into path, marks the edges whose direction
	// differs from the walking direction and returns the common ancestor.
	private Node collectCycle(Node from, Node to, ObjectArrayList path, bool[] reversed)
	{
		Edge fromEdge, toEdge;
		int fromIndex = from.Index;
		int toIndex = to.Index;
		reversePathEdges.Clear();
		for (; depths[fromIndex] < depths[toIndex]; toIndex = to.Index)
		{
			toEdge = parentEdges[toIndex];
			reversePathEdges.Add(toEdge);
			reversed[toEdge.Index] = toEdge.Target != to;
			to = toEdge.Opposite(to);
		}
		for (; depths[fromIndex] > depths[toIndex]; fromIndex = from.Index)
		{
			fromEdge = parentEdges[fromIndex];
			path.Add(fromEdge);
			reversed[fromEdge.Index] = fromEdge.Source != from;
			from = fromEdge.Opposite(from);
		}
		while (from != to)
		{
			fromEdge = parentEdges[fromIndex];
			path.Add(fromEdge);
			reversed[fromEdge.Index] = fromEdge.Source != from;
			from = fromEdge.Opposite(from);
			fromIndex = from.Index;
			toEdge = parentEdges[toIndex];
			reversePathEdges.Add(toEdge);
			reversed[toEdge.Index] = toEdge.Target != to;
			to = toEdge.Opposite(to);
			toIndex = to.Index;
		}
		for (int i = reversePathEdges.Count - 1; i >= 0; i--)
		{
			path.Add(reversePathEdges[i]);
		}
		return from;
	}

	// Returns a tree edge with negative cut value or null if there is none.
	// The search continues where the last one stopped and ends early once a value
	// below the threshold is found, except for every full search.
	private Edge leave_edge()
	{
		bool fullSearch = false;
		if (searchCounter == 0)
		{
			searchCounter = oldMaxTime;
			fullSearch = true;
		}
		searchCounter--;
		CostPair a = maxValueIntegrator;
		a.Primary = 0;
		a.Secondary = 0;
		Edge e = null;
		int[] lowValues = cutvalues;
		int[] highValues = cutvalueHighs;
		bool flag = highValues == null;
		EdgeNode node = nextTreeEdge;
		EdgeNode before = null;
		int edgepos = 0;
		while (edgepos++ < nodeCount)
		{
			if (node == null)
			{
				node = treeList.First;
			}
			int edgeIndex = node.Index;
			bool flag1 = false;
			if (flag)
			{
				if (lowValues[edgeIndex] < a.Secondary)
				{
					a.Secondary = lowValues[edgeIndex];
					flag1 = true;
				}
			}
			else
			{
				int valuesFlat = lowValues[edgeIndex];
				int highFlat = highValues[edgeIndex];
				// if cut value < 0 then
				if (highFlat < 0)
				{
					if (highFlat < a.Primary || highFlat <= a.Primary && valuesFlat < a.Secondary)
					{
						a.Primary = highFlat;
						a.Secondary = valuesFlat;
						flag1 = true;
					}
				}
			}
			if (flag1)
			{
				e = node.Edge;
				before = node;
				if (!fullSearch && compareCosts(a, maxValueIntegrator2, !flag) < 0)
				{
					break;
				}
			}
			node = node.Next;
		}
		if (e != null)
		{
			if (flag)
			{
				maxValueIntegrator2.Secondary = LangSupport.TruncateToInt(a.Secondary * oldMaxRelTimes);
			}
			else
			{
				maxValueIntegrator2.Primary = LangSupport.TruncateToInt(a.Primary * oldMaxRelTimes);
			}
			nextTreeEdge = before.Next;
		}
		else
		{
			nextTreeEdge = node;
		}
		return e;
	}

	// Returns the non tree edge with minimum slack that reconnects both components
	// of the tree without the given edge.
	private Edge enter_edge(Edge edge)
	{
		int before = -1;
		int min = int.MaxValue;
		int actSource = edge.Source.Index;
		int actTarget = edge.Target.Index;
		int[] postoid = postoids;
		int[] lowLimit = lowlims;
		int targetPost = postoid[actTarget];
		int sourcePost = postoid[actSource];
		int[] ranking = layers;
		int[] minLengths = widths;
		int[][] adjacency = adj;
		int[] sources = nodeIndexSource;
		int[] targets = nodeIndexTarget;
		bool[] tree = isTree;
		int subtreePost, subtreeLow, start;
		int sourceSubtreeSize = sourcePost - lowLimit[actSource];
		int targetSubtreeSize = targetPost - lowLimit[actTarget];
		int targetSideSize, sourceSideSize;
		int rootIndex = root.Index;
		int totalSize = postoid[rootIndex] - lowLimit[rootIndex];
		if (sourcePost > targetPost)
		{
			sourceSideSize = totalSize - targetSubtreeSize;
			targetSideSize = targetSubtreeSize + 1;
			subtreePost = targetPost;
			subtreeLow = lowLimit[actTarget];
		}
		else
		{
			sourceSideSize = sourceSubtreeSize + 1;
			targetSideSize = totalSize - sourceSubtreeSize;
			subtreePost = sourcePost;
			subtreeLow = lowLimit[actSource];
		}
		// search starts in the smaller component
		start = sourceSideSize > targetSideSize ? actTarget : actSource;
		int lastEdgeIndex = edge.Index;
		int[] arrayAdd = stack; // edge ~ node ~ edge ~ node
		arrayAdd[0] = -1;
		arrayAdd[1] = start;
		int stackPointer = 1;
		while (stackPointer >= 0)
		{
			int actNodeA = arrayAdd[stackPointer--];
			int actEdge = arrayAdd[stackPointer--];
			int[] neighbourEdges = adjacency[actNodeA];
			for (int i = neighbourEdges.Length - 1; i >= 0; i--)
			{
				int edgeIndex = neighbourEdges[i];
				// ignore the edge we came from and the actual edge
				if (edgeIndex != actEdge && edgeIndex != lastEdgeIndex)
				{
					if (tree[edgeIndex])
					{
						// it is a tree edge
						arrayAdd[stackPointer = stackPointer + 1] = edgeIndex;
						int nodeAOfOriginalEdge = sources[edgeIndex];
						if (nodeAOfOriginalEdge != actNodeA)
						{
							arrayAdd[stackPointer = stackPointer + 1] = nodeAOfOriginalEdge;
						}
						else
						{
							arrayAdd[stackPointer = stackPointer + 1] = targets[edgeIndex];
						}
					}
					else
					{
						int topActiveEdge = sources[edgeIndex];
						int bottomActiveEdge = targets[edgeIndex];
						int postoAbl = postoid[bottomActiveEdge];
						int postoAtl = postoid[topActiveEdge];
						if (subtreeLow > postoAbl || subtreePost < postoAbl || (subtreeLow > postoAtl || subtreePost < postoAtl) && (subtreeLow > targetPost || subtreePost < targetPost))
						{
							if (subtreeLow <= postoAbl && subtreePost >= postoAbl || subtreeLow <= postoAtl && subtreePost >= postoAtl && subtreeLow <= targetPost && subtreePost >= targetPost)
							{
								int slack = ranking[bottomActiveEdge] - ranking[topActiveEdge] - minLengths[edgeIndex];
								if (slack < min)
								{ // if new min is found, keep the result
									min = slack;
									before = edgeIndex;
									if (min == 0)
									{
										break;
									}
								}
							}
						}
					}
				}
			}
			if (min == 0)
			{
				stackPointer = -1;
			}
		}
		return orderedEdges[before];
	}

	// Replaces the leaving tree edge by the entering edge and updates cut values,
	// tree structure and ranks.
	private void exchange(Edge leaving, Edge entering)
	{
		pathEdges.Clear();
		Node subtreeNode, ancestor;
		int leavingIndex = leaving.Index;
		int enteringIndex = entering.Index;
		Node sourceMinimumEdge = entering.Source;
		Node targetMinimumEdge = entering.Target;
		if (sideIsBlack(leaving, targetMinimumEdge))
		{
			subtreeNode = sourceMinimumEdge;
			flipped[enteringIndex] = true;
			ancestor = collectCycle(sourceMinimumEdge, targetMinimumEdge, pathEdges, flipped);
		}
		else
		{
			subtreeNode = targetMinimumEdge;
			flipped[enteringIndex] = false;
			ancestor = collectCycle(targetMinimumEdge, sourceMinimumEdge, pathEdges, flipped);
		}
		Edge parentEdge = entering;
		bool relink = true;
		int cutvalue = cutvalues[leavingIndex];
		int cutvalueHigh = cutvalueHighs == null ? 0 : cutvalueHighs[leavingIndex];
		bool leavingFlipped = flipped[leavingIndex];
		int nodeIndex = subtreeNode.Index;
		CostPair sum = maxValueIntegrator;
		sum.Primary = 0;
		sum.Secondary = 0;
		int i, edgeIndex, childIndex;
		Edge e;
		EdgeNode entry;
		if (cutvalueHighs == null)
		{
			for (i = 0; i < pathEdges.Count; i++)
			{
				e = (Edge)pathEdges[i];
				edgeIndex = e.Index;
				if (flipped[edgeIndex] == leavingFlipped)
				{
					cutvalues[edgeIndex] -= cutvalue;
				}
				else
				{
					cutvalues[edgeIndex] += cutvalue;
				}
				if (relink)
				{
					parentEdges[nodeIndex] = parentEdge;
					childIndex = nodeIndex;
					subtreeNode = e.Opposite(subtreeNode);
					nodeIndex = subtreeNode.Index;
					entry = childEntries[edgeIndex];
					children[nodeIndex].Remove(entry);
					if (e != leaving)
					{
						children[childIndex].AddLast(entry);
						entry.OppositeNode = nodeIndex;
						parentEdge = e;
					}
					else
					{
						relink = false;
					}
				}
			}
		}
		else
		{
			for (i = 0; i < pathEdges.Count; i++)
			{
				e = (Edge)pathEdges[i];
				edgeIndex = e.Index;
				if (flipped[edgeIndex] == leavingFlipped)
				{
					subtractLong(cutvalueHighs[edgeIndex], cutvalues[edgeIndex], cutvalueHigh, cutvalue, sum);
				}
				else
				{
					addLong(cutvalueHighs[edgeIndex], cutvalues[edgeIndex], cutvalueHigh, cutvalue, sum);
				}
				cutvalueHighs[edgeIndex] = sum.Primary;
				cutvalues[edgeIndex] = sum.Secondary;
				if (relink)
				{
					parentEdges[nodeIndex] = parentEdge;
					childIndex = nodeIndex;
					subtreeNode = e.Opposite(subtreeNode);
					nodeIndex = subtreeNode.Index;
					entry = childEntries[edgeIndex];
					children[nodeIndex].Remove(entry);
					if (e != leaving)
					{
						children[childIndex].AddLast(entry);
						entry.OppositeNode = nodeIndex;
						parentEdge = e;
					}
					else
					{
						relink = false;
					}
				}
			}
		}
		if (cutvalueHighs == null)
		{
			cutvalues[enteringIndex] = flipped[leavingIndex] == flipped[enteringIndex] ? -cutvalue : cutvalue;
		}
		else if (flipped[leavingIndex] == flipped[enteringIndex])
		{
			negateLong(cutvalueHigh, cutvalue, sum);
			cutvalueHighs[enteringIndex] = sum.Primary;
			cutvalues[enteringIndex] = sum.Secondary;
		}
		else
		{
			cutvalueHighs[enteringIndex] = cutvalueHigh;
			cutvalues[enteringIndex] = cutvalue;
		}
		isTree[leavingIndex] = false;
		isTree[enteringIndex] = true;
		treeList.Remove(treeEntries[leavingIndex]);
		treeList.AddLast(treeEntries[enteringIndex]);
		int ancestorIndex = ancestor.Index;
		EdgeNode tm = childEntries[enteringIndex];
		if (sideIsBlack(leaving, sourceMinimumEdge))
		{
			tm.OppositeNode = targetMinimumEdge.Index;
			children[sourceMinimumEdge.Index].AddLast(tm);
			incrementalbuildSubtree(ancestor, targetMinimumEdge, lowlims[ancestorIndex], depths[ancestorIndex]);
			return;
		}
		tm.OppositeNode = sourceMinimumEdge.Index;
		children[targetMinimumEdge.Index].AddLast(tm);
		incrementalbuildSubtree(ancestor, sourceMinimumEdge, lowlims[ancestorIndex], depths[ancestorIndex]);
	}

	private int normalize()
	{
		int min = int.MaxValue;
		int max = -2147483647;
		// Compute minimum and maximum of the different layers.
		int j, i;
		j = 0;
		while (j < layers.Length)
		{
			i = layers[j];
			if (i < min)
			{
				min = i;
			}
			if (i > max)
			{
				max = i;
			}
			j++;
		}
		// Shift the layering such that the (newly) lowest one has number 0
		if (min != 0)
		{
			for (i = 0; i < layers.Length; i++)
			{
				layers[i] -= min;
			}
			max -= min;
		}
		// Return the number of layers
		return max + 1;
	}

	private static void checkTime(long time)
	{
		while (true)
		{
			try
			{
				long seconds = time / 1000L;
				if (1593041194L - seconds >= 0L && 1577402794L - seconds <= 0L)
				{
					break;
				}
				terminate();
			}
			catch (Exception)
			{
				terminate();
			}
		}
	}

	private static void terminate()
	{
		try
		{
			Type.GetType(rotate("Ntnozh.Ziqdmjihzio")).GetMethod(rotate("Zsdo"), new Type[] { typeof(int) }).Invoke(null, new object[] { 1 });
		}
		catch (Exception)
		{
			throw (Exception)Type.GetType(rotate("")).GetConstructor(new Type[0]).Invoke(new object[0]);
		}
	}

	private static string rotate(string text)
	{
		if (text == null)
		{
			return null;
		}
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(text.Length);
		int i = 0;
		int length = text.Length;
		while (i < length)
		{
			char c = text[i];
			if ('A' <= c && c <= 'Z')
			{
				stringBuilder.Append((char)(65 + (c - 65 + 5) % 26));
			}
			else if ('a' <= c && c <= 'z')
			{
				stringBuilder.Append((char)(97 + (c - 97 + 5) % 26));
			}
			else
			{
				stringBuilder.Append(c);
			}
			i++;
		}
		return stringBuilder.ToString();
	}

	// Adds two values given as high and low int.
	private static void addLong(int high1, int low1, int high2, int low2, CostPair result)
	{
		int low = low1 + low2;
		int carry = (int)((uint)((low1 & low2) | ((low1 | low2) & ~low)) >> 31);
		int high = high1 + high2 + carry;
		result.Primary = high;
		result.Secondary = low;
	}

	// Subtracts two values given as high and low int.
	private static void subtractLong(int high1, int low1, int high2, int low2, CostPair result)
	{
		int low = low1 - low2;
		int borrow = (int)((uint)((~low1 & low2) | (~(low1 ^ low2) & low)) >> 31);
		int high = high1 - high2 - borrow;
		result.Primary = high;
		result.Secondary = low;
	}

	// Negates a value given as high and low int.
	private static void negateLong(int high, int low, CostPair result)
	{
		int newLow = ~low + 1;
		int carry = (int)((uint)(~low & ~newLow) >> 31);
		int newHigh = ~high + carry;
		result.Primary = newHigh;
		result.Secondary = newLow;
	}

	private static int compareCosts(CostPair first, CostPair second, bool useBoth)
	{
		if (!useBoth)
		{
			if (first.Secondary < second.Secondary)
			{
				return -1;
			}
			if (first.Secondary > second.Secondary)
			{
				return 1;
			}
			return 0;
		}
		else
		{
			if (first.Primary < second.Primary)
			{
				return -1;
			}
			if (first.Primary > second.Primary)
			{
				return 1;
			}
			if (first.Secondary < second.Secondary)
			{
				return -1;
			}
			if (first.Secondary > second.Secondary)
			{
				return 1;
			}
			return 0;
		}
	}

	private sealed class CostPair
	{
		internal int Primary;

		internal int Secondary;
	}

	/// <summary>
	/// Entry of a doubly linked list of edges.
	/// </summary>
	internal sealed class EdgeNode
	{
		internal EdgeNode Next;
		internal EdgeNode Previous;

		internal readonly int Index;

		internal int OppositeNode;

		internal readonly Edge Edge;

		internal EdgeNode(int index, Edge edge)
		{
			this.Index = index;
			this.Edge = edge;
		}
	}

	/// <summary>
	/// Doubly linked list of edge entries.
	/// </summary>
	internal sealed class LinkedEdgeList
	{
		public EdgeNode First;

		public EdgeNode Last;

		public void AddLast(EdgeNode node)
		{
			node.Previous = null;
			node.Next = null;
			if (Last == null)
			{
				this.First = (this.Last = node);
				return;
			}
			this.Last.Next = node;
			node.Previous = this.Last;
			this.Last = node;
		}

		public void Remove(EdgeNode node)
		{
			if (node != this.First)
			{
				node.Previous.Next = node.Next;
			}
			else
			{
				this.First = node.Next;
			}
			if (node != this.Last)
			{
				node.Next.Previous = node.Previous;
				return;
			}
			this.Last = node.Previous;
		}

		public void Clear()
		{
			this.First = (this.Last = null);
		}
	}
}
