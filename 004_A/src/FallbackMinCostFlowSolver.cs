/*
 * Solves min-cost flow by successive shortest paths. A label-setting search with node potentials
 * finds each path, and each edge is limited by its residual capacity and by its chain's remaining
 * MaxFlow. Flow can be sent back only along edges of single-edge chains. After each augmentation,
 * UpdateChainFlows examines every chain group and may raise some edge costs to 10000, which steers
 * later searches. Flows are written to flowMap and the total cost is returned. Any exception
 * reruns the whole problem on ChainReducingMinCostFlowSolver.
 */
using System;

using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal class FallbackMinCostFlowSolver : IEdgeLayoutAlgorithm
{
	private Graph graph;

	private int[] capacities;

	private int[] costs;

	private int[] distances;

	private int[] potentials;

	private int[] flows;

	/// <summary>
	/// chainOfEdge, capacities, costs, flows and the previous/next edge arrays are indexed by edge
	/// index; distances and potentials are indexed by node index.
	/// </summary>
	private FlowEdgeChain[] chainOfEdge;

	private int edgeCount;

	private int nodeCount;

	private INodeStack queue;

	private ObjectArrayList visitedNodes;

	private ObjectArrayList chainGroups;

	private Edge[] previousEdges;

	private Edge[] nextEdges;

	/// <summary>
	/// For sides 0 and 1, these arrays hold up to four flow-carrying runs found by
	/// UpdateChainFlows. They are reused for every group without clearing.
	/// </summary>
	private Edge[][] intervalStarts;

	private Edge[][] intervalEnds;

	public virtual int ComputeEdgePath(Graph graph, Node source, Node sink, IEdgeMap costMap, IEdgeMap flowMap, int supply, ObjectArrayList chains, ObjectArrayList chainGroups, IEdgeMap nextEdgeMap, IEdgeMap previousEdgeMap)
	{
		// Any exception from Solve discards this attempt, including a negative capacity, an
		// unreachable sink, too many intervals or a broken edge cycle. The problem is then solved
		// by the chain-reducing solver with the same maps.
		try
		{
			return this.Solve(graph, source, sink, costMap, flowMap, supply, chains, chainGroups, nextEdgeMap, previousEdgeMap);
		}
		catch (Exception)
		{
			return new ChainReducingMinCostFlowSolver().ComputeEdgePath(graph, source, sink, costMap, flowMap, supply, chains, chainGroups, nextEdgeMap, previousEdgeMap);
		}
	}

	private int Solve(Graph graph, Node source, Node sink, IEdgeMap costMap, IEdgeMap flowMap, int supply, ObjectArrayList chains, ObjectArrayList chainGroups, IEdgeMap nextEdgeMap, IEdgeMap previousEdgeMap)
	{
		this.edgeCount = graph.EdgeCount;
		this.nodeCount = graph.NodeCount;
		this.graph = graph;
		this.capacities = new int[this.edgeCount];
		this.costs = new int[this.edgeCount];
		this.distances = new int[this.nodeCount];
		this.chainOfEdge = new FlowEdgeChain[this.edgeCount];
		this.potentials = new int[this.nodeCount];
		this.flows = new int[this.edgeCount];
		object[] predecessors = new object[this.nodeCount];
		int[] residuals = new int[this.edgeCount];
		this.previousEdges = new Edge[this.edgeCount];
		this.nextEdges = new Edge[this.edgeCount];
		this.intervalStarts = new Edge[][]
		{
			new Edge[4],
			new Edge[4]
		};
		this.intervalEnds = new Edge[][]
		{
			new Edge[4],
			new Edge[4]
		};
		this.chainGroups = chainGroups;
		this.visitedNodes = new ObjectArrayList(graph.NodeCount);
		this.queue = new NodeIndexedQueue(graph);
		// Each chain edge gets its chain's capacity. An edge in no chain keeps capacity 0, so the
		// search never uses it.
		for (int i = 0; i < chains.Count; i++)
		{
			FlowEdgeChain chain = (FlowEdgeChain)chains[i];
			IEdgeCursor edgeCursor = chain.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				int index = edgeCursor.Edge.Index;
				this.chainOfEdge[index] = chain;
				this.capacities[index] = chain.GetCapacity();
				// A negative chain capacity throws, which ComputeEdgePath turns into a run of the
				// chain-reducing solver.
				if (this.capacities[index] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				edgeCursor.Next();
			}
		}
		int remaining = supply;
		IEdgeCursor edgeCursor2 = this.graph.GetEdgeCursor();
		while (edgeCursor2.Ok)
		{
			Edge edge = edgeCursor2.Edge;
			int index2 = edge.Index;
			this.costs[index2] = costMap.GetInt(edge);
			// Residuals start at full capacity and flows start at zero.
			residuals[index2] = this.capacities[index2];
			this.previousEdges[edge.Index] = (Edge)previousEdgeMap.Get(edge);
			this.nextEdges[edge.Index] = (Edge)nextEdgeMap.Get(edge);
			edgeCursor2.Next();
		}
		AbortHandler abortHandler = AbortHandler.GetFromGraph(this.graph);
		// Each round augments along one shortest path and lowers remaining by the amount sent. The
		// abort handler is checked once per round.
		while (remaining >= 1)
		{
			abortHandler.Check();
			this.ComputeShortestPath(source, sink, this.costs, residuals, this.flows, predecessors);
			int amount = remaining;
			Node node = sink;
			// The first walk from sink back to source finds the bottleneck. For example, remaining
			// 5 and forward edges allowing 3 and 2 give amount 2.
			while (node != source)
			{
				object predecessor = predecessors[node.Index];
				// A null predecessor means the search never reached this node, for example because
				// the sink is unreachable. The exception then triggers the fallback.
				if (!(predecessor is Edge))
				{
					throw new Exception("Unknown predecesor type !");
				}
				Edge pathEdge = (Edge)predecessor;
				int pathIndex = pathEdge.Index;
				int available;
				// Reaching a node through an edge's target means the edge is used forward, limited
				// by its residual capacity and by what its chain may still carry. Otherwise the
				// existing flow is cancelled, limited by that flow.
				if (node == pathEdge.Target)
				{
					available = Math.Min(residuals[pathIndex], this.chainOfEdge[pathIndex].MaxFlow - this.chainOfEdge[pathIndex].Flow);
					node = pathEdge.Source;
				}
				else
				{
					available = this.flows[pathIndex];
					node = pathEdge.Target;
				}
				if (available < amount)
				{
					amount = available;
				}
			}
			// The second walk applies amount along the same predecessors. Forward edges gain flow
			// on both the edge and its chain and lose residual. Backward edges return that amount
			// to residual.
			node = sink;
			while (node != source)
			{
				int nodeIndex = node.Index;
				if (predecessors[nodeIndex] is Edge)
				{
					Edge augmentEdge = (Edge)predecessors[nodeIndex];
					int augmentIndex = augmentEdge.Index;
					if (node == augmentEdge.Target)
					{
						this.flows[augmentIndex] += amount;
						this.chainOfEdge[augmentIndex].Flow += amount;
						residuals[augmentIndex] -= amount;
						node = augmentEdge.Source;
					}
					else
					{
						this.flows[augmentIndex] -= amount;
						residuals[augmentIndex] += amount;
						node = augmentEdge.Target;
					}
				}
			}
			remaining -= amount;
			// Costs may change after each augmentation, so the next search sees the new costs.
			this.UpdateChainFlows();
		}
		// The returned cost uses the current costs array, including any cost raised to 10000.
		int totalCost = 0;
		IEdgeCursor edgeCursor3 = this.graph.GetEdgeCursor();
		while (edgeCursor3.Ok)
		{
			Edge edge2 = edgeCursor3.Edge;
			int index3 = edge2.Index;
			totalCost += this.flows[index3] * this.costs[index3];
			flowMap.SetInt(edge2, this.flows[index3]);
			edgeCursor3.Next();
		}
		return totalCost;
	}

	/// <summary>
	/// The distance stored for a node is its reduced distance. Adding the node's potential and
	/// subtracting the neighbour's gives the neighbour's candidate. The search stops once the sink
	/// is popped, and predecessors then holds the edge used to reach each labelled node.
	/// </summary>
	private void ComputeShortestPath(Node source, Node sink, int[] edgeCosts, int[] residuals, int[] edgeFlows, object[] predecessors)
	{
		this.queue.Flush();
		for (int i = 0; i < this.nodeCount; i++)
		{
			this.distances[i] = int.MaxValue;
			predecessors[i] = null;
		}
		this.visitedNodes.Clear();
		this.distances[source.Index] = 0;
		this.queue.Assign(source, 0);
		while (!this.queue.IsReady())
		{
			Node node = this.queue.Pop();
			int index = node.Index;
			this.visitedNodes.Add(node);
			if (sink == node)
			{
				break;
			}
			// For example, distance 4 with potential -2, target potential -5 and edge cost 3 give
			// candidate 4 - 2 + 5 + 3 = 10.
			int reducedDistance = this.distances[index] + this.potentials[index];
			Edge edge = node.FirstOutEdge;
			while (edge != null)
			{
				int outIndex = edge.Index;
				if (residuals[outIndex] >= 1 && this.chainOfEdge[outIndex].Flow < this.chainOfEdge[outIndex].MaxFlow)
				{
					Node target = edge.Target;
					int targetIndex = target.Index;
					int candidate = reducedDistance - this.potentials[targetIndex] + edgeCosts[outIndex];
					if (candidate < this.distances[targetIndex])
					{
						// Assign enters a node on its first label; Push is used for a node that
						// already has one.
						if (this.distances[targetIndex] == int.MaxValue)
						{
							this.queue.Assign(target, candidate);
						}
						else
						{
							this.queue.Push(target, candidate);
						}
						this.distances[targetIndex] = candidate;
						predecessors[targetIndex] = edge;
					}
				}
				edge = edge.NextOutEdge;
			}
			edge = node.FirstInEdge;
			while (edge != null)
			{
				int inIndex = edge.Index;
				// Flow can be sent back against an edge only when the edge carries flow and its
				// chain has at most one edge. Going backward subtracts the edge cost.
				if (edgeFlows[inIndex] >= 1 && this.chainOfEdge[inIndex].GetEdgeCursor().Size <= 1)
				{
					Node origin = edge.Source;
					int originIndex = origin.Index;
					int candidate2 = reducedDistance - this.potentials[originIndex] - edgeCosts[inIndex];
					if (candidate2 < this.distances[originIndex])
					{
						if (this.distances[originIndex] == int.MaxValue)
						{
							this.queue.Assign(origin, candidate2);
						}
						else
						{
							this.queue.Push(origin, candidate2);
						}
						this.distances[originIndex] = candidate2;
						predecessors[originIndex] = edge;
					}
				}
				edge = edge.NextInEdge;
			}
		}
		int sinkDistance = this.distances[sink.Index];
		if (sinkDistance == 0)
		{
			return;
		}
		// Only nodes popped before the stop are updated, each by its distance minus the sink's.
		// For example, distance 3 with sink distance 7 lowers that node's potential by 4. A sink
		// distance of 0 leaves all potentials unchanged.
		for (int j = 0; j < this.visitedNodes.Count; j++)
		{
			int visitedIndex = ((Node)this.visitedNodes[j]).Index;
			this.potentials[visitedIndex] += this.distances[visitedIndex] - sinkDistance;
		}
	}

	/// <summary>
	/// For each non-empty group, finds a flow-carrying start edge and walks once around the group's
	/// nextEdges cycle. The walk splits flow into alternating runs: side 0 covers the edges
	/// themselves and side 1 their partners. When the interval index reaches 3, the cost of the
	/// partners inside those runs is set to 10000.
	/// </summary>
	public virtual void UpdateChainFlows()
	{
		for (int i = 0; i < this.chainGroups.Count; i++)
		{
			ObjectArrayList group = (ObjectArrayList)this.chainGroups[i];
			if (group.Count == 0)
			{
				continue;
			}
			Edge edge = ((FlowEdgeChain)group[0]).GetEdgeCursor().Edge;
			Edge startEdge = null;
			Edge flowEdge = null;
			int steps = 0;
			// Walks back through previousEdges from the first chain's first edge, for at most
			// group.Count + 3 steps. Once an edge with flow has been seen, the first edge whose
			// partner carries flow gives startEdge; if none does, the group is skipped.
			do
			{
				if (this.flows[edge.Index] > 0)
				{
					flowEdge = edge;
				}
				if (flowEdge != null && this.flows[this.GetPartner(edge).Index] > 0)
				{
					startEdge = this.GetPartner(edge);
				}
				edge = this.previousEdges[edge.Index];
				steps++;
			}
			while (startEdge == null && steps < group.Count + 3);
			if (startEdge != null)
			{
				int interval = 0;
				this.intervalStarts[0][0] = startEdge;
				this.intervalEnds[0][0] = startEdge;
				int side = 0;
				edge = this.nextEdges[startEdge.Index];
				// nextEdges must lead back to startEdge; a null next edge throws, which ends in
				// the fallback.
				while (edge != startEdge)
				{
					Edge ownEdge;
					Edge partnerEdge;
					if (side == 0)
					{
						ownEdge = edge;
						partnerEdge = this.GetPartner(edge);
					}
					else
					{
						partnerEdge = edge;
						ownEdge = this.GetPartner(edge);
					}
					if (this.flows[ownEdge.Index] > 0)
					{
						this.intervalEnds[side][interval] = ownEdge;
					}
					// Flow on the partner switches side, and interval advances only when switching
					// back from side 1. Switches one to seven therefore give intervals 0, 1, 1, 2,
					// 2, 3, 3, and an eighth throws.
					if (this.flows[partnerEdge.Index] > 0)
					{
						interval += side;
						if (interval > 3)
						{
							throw new Exception("Too many intervals !!!!");
						}
						side = 1 - side;
						this.intervalStarts[side][interval] = partnerEdge;
						this.intervalEnds[side][interval] = partnerEdge;
					}
					edge = this.nextEdges[edge.Index];
				}
				// In each of the four runs, partners of the edges strictly inside the run get cost
				// 10000. The run's end is excluded on side 0 and its start on side 1.
				if (interval == 3)
				{
					for (int k = 0; k < 4; k++)
					{
						Edge forwardEdge = this.intervalStarts[0][k];
						while (forwardEdge != this.intervalEnds[0][k])
						{
							this.costs[this.GetPartner(forwardEdge).Index] = 10000;
							forwardEdge = this.nextEdges[forwardEdge.Index];
						}
						Edge backwardEdge = this.intervalEnds[1][k];
						while (backwardEdge != this.intervalStarts[1][k])
						{
							this.costs[this.GetPartner(backwardEdge).Index] = 10000;
							backwardEdge = this.previousEdges[backwardEdge.Index];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the chain's first edge, or the second edge when given the first. A chain with one
	/// edge therefore throws when given its only edge.
	/// </summary>
	private Edge GetPartner(Edge edge)
	{
		Edge[] edges = this.chainOfEdge[edge.Index].GetEdges();
		if (!edges[0].Equals(edge))
		{
			return edges[0];
		}
		return edges[1];
	}
}
