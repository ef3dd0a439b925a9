/*
 * Produces a node order for a graph. Where the flags do not already promise it, the graph is first
 * made connected and biconnected with temporary edges. Nodes of least degree are then peeled off
 * until three remain. The longest path through what is left gives the order, and the peeled nodes
 * are inserted next to placed neighbors. Peeling adds edges among a removed node's neighbors, and
 * those edges, like the connectivity edges from Nodes, are gone again before the order is
 * returned. BuildNodeOrder relies on CurrentGraph having been set by Nodes.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class BiconnectedNodeSequencer : INodeSequencer
{
	/// <summary>
	/// Key source for the insertion queue: GetInt counts a node's neighbors that already have a
	/// cell in NodeMap, and GetBool is true while the node itself has none.
	/// </summary>
	internal class PlacedNeighborProvider : DataProviderAdapter
	{
		internal INodeMap NodeMap;

		internal PlacedNeighborProvider(INodeMap nodeMap)
		{
			NodeMap = nodeMap;
		}

		public override int GetInt(object dataHolder)
		{
			int count = 0;
			INodeCursor neighborCursor = ((Node)dataHolder).GetNeighborCursor();
			while (neighborCursor.Ok)
			{
				if (NodeMap.Get(neighborCursor.Node) != null)
				{
					count++;
				}
				neighborCursor.Next();
			}
			return count;
		}

		public override bool GetBool(object dataHolder)
		{
			return NodeMap.Get((Node)dataHolder) == null;
		}
	}

	/// <summary>
	/// Keys the peeling queue by current degree, so DequeueMin yields a node of least degree.
	/// </summary>
	internal class DegreeProvider : DataProviderAdapter
	{
		public override int GetInt(object dataHolder)
		{
			return ((Node)dataHolder).Degree;
		}
	}

	internal Graph CurrentGraph;

	/// <summary>
	/// Biconnected implies Connected: the two setters below keep BiconnectedRequested true only
	/// while ConnectedRequested is true.
	/// </summary>
	internal bool BiconnectedRequested;

	internal bool ConnectedRequested;

	public BiconnectedNodeSequencer()
	{
		BiconnectedRequested = false;
		ConnectedRequested = false;
	}

	/// <summary>
	/// Edges added for connectivity are collected in edgeList and deleted only after
	/// BuildNodeOrder, because the order is built on the graph with those edges in place.
	/// </summary>
	public virtual INodeCursor Nodes(Graph graph)
	{
		CurrentGraph = graph;
		EdgeList edgeList = new EdgeList();
		// Connected false means the graph is not known to be connected, so edges are added; the
		// biconnecting edges are appended to the same list.
		if (!Connected)
		{
			edgeList = GraphConnectivity.MakeConnected(graph);
		}
		if (!Biconnected)
		{
			edgeList.Splice(GraphConnectivity.MakeBiconnected(graph));
		}
		NodeList nodeList = BuildNodeOrder();
		while (!edgeList.IsEmpty())
		{
			graph.RemoveEdge(edgeList.PopEdge());
		}
		return nodeList.Nodes();
	}

	public virtual bool Connected
	{
		get
		{
			return ConnectedRequested;
		}
		set
		{
			ConnectedRequested = value;
			if (!ConnectedRequested)
			{
				BiconnectedRequested = false;
			}
		}
	}

	public virtual bool Biconnected
	{
		get
		{
			return BiconnectedRequested;
		}
		set
		{
			BiconnectedRequested = value;
			if (BiconnectedRequested)
			{
				ConnectedRequested = true;
			}
		}
	}

	internal virtual NodeList BuildNodeOrder()
	{
		// With at most two nodes there is nothing to peel, and the graph's own node order is
		// returned.
		if (CurrentGraph.NodeCount < 3)
		{
			return new NodeList(CurrentGraph.GetNodeCursor());
		}
		INodeMap stepMap = CurrentGraph.CreateNodeMap();
		INodeMap coveredMap = CurrentGraph.CreateNodeMap();
		IEdgeMap addedEdges = CurrentGraph.CreateEdgeMap();
		BucketNodeQueue queue = new BucketNodeQueue(CurrentGraph, new DegreeProvider(), 0, GetMaxDegree(CurrentGraph));
		int remaining = CurrentGraph.NodeCount;
		EdgeList collectedEdges = new EdgeList();
		EdgeList stepEdges = new EdgeList();
		LayoutGraphHider hider = new LayoutGraphHider(CurrentGraph);
		// Each pass removes one node of least current degree; remaining doubles as a step stamp,
		// so stepMap entries equal to it mark the current node's neighbors without the map being
		// cleared between passes.
		while (remaining > 3)
		{
			Node current = queue.DequeueMin();
			int? step = remaining;
			INodeCursor neighborCursor = current.GetNeighborCursor();
			while (neighborCursor.Ok)
			{
				stepMap.Set(neighborCursor.Node, step);
				coveredMap.SetBool(neighborCursor.Node, false);
				neighborCursor.Next();
			}
			// Collects every existing edge that joins two neighbors of current, scanning out-edges
			// only so each edge is seen once, and marks both of its ends as covered.
			INodeCursor outerCursor = current.GetNeighborCursor();
			while (outerCursor.Ok)
			{
				IEdgeCursor outEdgeCursor = outerCursor.Node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					if (stepMap.GetInt(edge.Target) == remaining)
					{
						stepEdges.Add(edge);
						coveredMap.SetBool(edge.Source, true);
						coveredMap.SetBool(edge.Target, true);
					}
					outEdgeCursor.Next();
				}
				outerCursor.Next();
			}
			// The code aims for at least degree-1 edges among the neighbors; e.g. a node with four
			// neighbors and one edge between them gives 1 < 3, so edges are added.
			if (stepEdges.Count < current.Degree - 1)
			{
				// Uncovered neighbors are first paired off two at a time; an odd one left in
				// pending is then joined to some other neighbor it is not yet adjacent to.
				Node pending = null;
				INodeCursor pairCursor = current.GetNeighborCursor();
				while (pairCursor.Ok)
				{
					Node neighbor = pairCursor.Node;
					if (stepMap.GetInt(neighbor) == remaining && !coveredMap.GetBool(neighbor))
					{
						if (pending == null)
						{
							pending = neighbor;
							pairCursor.Next();
							continue;
						}
						Edge pairEdge = CurrentGraph.CreateEdge(pending, neighbor);
						addedEdges.SetBool(pairEdge, true);
						stepEdges.Add(pairEdge);
						pending = null;
					}
					pairCursor.Next();
				}
				if (pending != null)
				{
					INodeCursor partnerCursor = current.GetNeighborCursor();
					while (partnerCursor.Ok)
					{
						Node candidate = partnerCursor.Node;
						if ((object)candidate != pending && candidate.GetEdge(pending) == null)
						{
							Edge partnerEdge = CurrentGraph.CreateEdge(pending, candidate);
							addedEdges.SetBool(partnerEdge, true);
							stepEdges.Add(partnerEdge);
							break;
						}
						partnerCursor.Next();
					}
				}
				// If still short, the lowest-degree neighbor is linked to each neighbor it lacks
				// an edge to, stopping as soon as degree-1 is reached.
				if (stepEdges.Count < current.Degree - 1)
				{
					int minDegree = int.MaxValue;
					Node minNode = null;
					INodeCursor minCursor = current.GetNeighborCursor();
					while (minCursor.Ok)
					{
						Node neighbor = minCursor.Node;
						if (neighbor.Degree < minDegree)
						{
							minNode = neighbor;
							minDegree = neighbor.Degree;
						}
						minCursor.Next();
					}
					INodeCursor linkCursor = current.GetNeighborCursor();
					while (linkCursor.Ok)
					{
						Node neighbor = linkCursor.Node;
						if (minNode.GetEdge(neighbor) == null && (object)minNode != neighbor)
						{
							Edge linkEdge = CurrentGraph.CreateEdge(minNode, neighbor);
							addedEdges.SetBool(linkEdge, true);
							stepEdges.Add(linkEdge);
							if (stepEdges.Count >= current.Degree - 1)
							{
								break;
							}
						}
						linkCursor.Next();
					}
				}
			}
			// Hiding current lowers each neighbor's degree by one, and each added edge raises both
			// endpoints' degrees, so the queue keys are adjusted before the hide.
			INodeCursor updateCursor = current.GetNeighborCursor();
			while (updateCursor.Ok)
			{
				Node neighbor = updateCursor.Node;
				queue.MoveDown(neighbor);
				updateCursor.Next();
			}
			IEdgeCursor edgeCursor = stepEdges.Edges();
			while (edgeCursor.Ok)
			{
				Edge stepEdge = edgeCursor.Edge;
				if (addedEdges.GetBool(stepEdge))
				{
					queue.MoveUp(stepEdge.Source);
					queue.MoveUp(stepEdge.Target);
				}
				edgeCursor.Next();
			}
			// The step's edges are kept so they can be taken out before the path search and
			// restored afterwards.
			collectedEdges.Splice(stepEdges);
			hider.Hide(current);
			remaining--;
		}
		// Peeling edges are deleted if added and hidden if original, so the path search sees the
		// graph without them; the Graph null check skips edges that are already out of the graph.
		hider.UnhideAll();
		queue.Reset();
		IEdgeCursor collectedCursor = collectedEdges.Edges();
		while (collectedCursor.Ok)
		{
			Edge collected = collectedCursor.Edge;
			if (collected.Graph != null)
			{
				if (addedEdges.GetBool(collected))
				{
					CurrentGraph.RemoveEdge(collected);
				}
				else
				{
					CurrentGraph.Hide(collected);
				}
			}
			collectedCursor.Next();
		}
		// The start node is the end of the first path edge that the second edge does not share;
		// e.g. first (a,b) with second (b,c) gives a, and first (b,a) with second (c,b) also gives
		// a. Opposite then walks edge by edge.
		EdgeList longPath = Paths.FindLongPath(CurrentGraph);
		NodeList nodeList = new NodeList();
		Edge firstEdge = (Edge)longPath.ElementAt(0);
		Edge secondEdge = (Edge)longPath.ElementAt(1);
		Node pathNode;
		if ((object)firstEdge.Source != secondEdge.Source)
		{
			if ((object)firstEdge.Source == secondEdge.Target)
			{
				pathNode = firstEdge.Target;
			}
			else
			{
				pathNode = firstEdge.Source;
			}
		}
		else
		{
			pathNode = firstEdge.Target;
		}
		nodeList.Add(pathNode);
		IEdgeCursor pathCursor = longPath.Edges();
		while (pathCursor.Ok)
		{
			pathNode = pathCursor.Edge.Opposite(pathNode);
			nodeList.Add(pathNode);
			pathCursor.Next();
		}
		// Only original edges that are still hidden are brought back; added ones were deleted
		// above.
		IEdgeCursor restoreCursor = collectedEdges.Edges();
		while (restoreCursor.Ok)
		{
			Edge hiddenEdge = restoreCursor.Edge;
			if (!addedEdges.GetBool(hiddenEdge) && hiddenEdge.Graph == null)
			{
				CurrentGraph.Unhide(hiddenEdge);
			}
			restoreCursor.Next();
		}
		CurrentGraph.DisposeNodeMap(coveredMap);
		CurrentGraph.DisposeEdgeMap(addedEdges);
		CurrentGraph.DisposeNodeMap(stepMap);
		// Peeled nodes are not on the path and are placed next to their neighbors afterwards.
		InsertUnorderedNodes(nodeList);
		return nodeList;
	}

	internal virtual void InsertUnorderedNodes(NodeList order)
	{
		// Nothing to insert when the order already holds as many nodes as the graph.
		if (order.Count >= CurrentGraph.NodeCount)
		{
			return;
		}
		INodeMap cellMap = CurrentGraph.CreateNodeMap();
		for (ListCell listCell = order.FirstCell; listCell != null; listCell = listCell.Succ())
		{
			Node node = (Node)listCell.Info;
			cellMap.Set(node, listCell);
		}
		// Unplaced nodes are keyed by their number of placed neighbors, from 0 up to order.Count,
		// so DequeueMax picks the node most tied to the order.
		BucketNodeQueue queue = new BucketNodeQueue(CurrentGraph, new PlacedNeighborProvider(cellMap), 0, order.Count, new PlacedNeighborProvider(cellMap));
		while (!queue.IsReady())
		{
			Node next = queue.DequeueMax();
			INodeCursor neighborCursor = next.GetNeighborCursor();
			while (neighborCursor.Ok)
			{
				Node neighbor = neighborCursor.Node;
				// The node goes next to its first placed neighbor: before it, between it and its
				// cyclic predecessor, when the node is adjacent to that predecessor as well,
				// otherwise after it.
				if (cellMap.Get(neighbor) != null)
				{
					ListCell neighborCell = (ListCell)cellMap.Get(neighbor);
					Node predecessor = (Node)order.CyclicPred(neighborCell).Info;
					ListCell newCell = ((next.GetEdge(predecessor) == null) ? order.InsertAfter(next, neighborCell) : order.InsertBefore(next, neighborCell));
					cellMap.Set(next, newCell);
					break;
				}
				neighborCursor.Next();
			}
			// Each newly placed node raises the key of its still unplaced neighbors.
			INodeCursor updateCursor = next.GetNeighborCursor();
			while (updateCursor.Ok)
			{
				Node neighbor = updateCursor.Node;
				if (cellMap.Get(neighbor) == null)
				{
					queue.MoveUp(neighbor);
				}
				updateCursor.Next();
			}
		}
		CurrentGraph.DisposeNodeMap(cellMap);
		queue.Reset();
	}

	/// <summary>
	/// Highest degree in the graph, or 0 for an empty graph; it is the upper key bound of the
	/// peeling queue.
	/// </summary>
	internal virtual int GetMaxDegree(Graph graph)
	{
		int maxDegree = 0;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			maxDegree = Math.Max(maxDegree, nodeCursor.Node.Degree);
			nodeCursor.Next();
		}
		return maxDegree;
	}
}
