/*
 * Routes byj units of flow from byk to byl at minimum total cost by successive shortest paths on
 * reduced costs. It then reruns the flow while any pair of edges in a face group both carry one
 * unit, zeroing capacities along one side's chain before each rerun. Solve builds per-edge arrays
 * indexed by edge.G and per-node arrays indexed by node.e, which ComputeMinCostFlow and
 * FindShortestPaths share as instance state. When an augmenting walk back from the sink meets no
 * edge, B solves the whole problem again through DLV.
 */
using System;
namespace B
{
	internal sealed class DUR : DUE
	{
		/// <summary>
		/// Maps edge.G to the DUP group holding that edge; the length and release walks read it to
		/// find each edge's partner.
		/// </summary>
		protected DUP[] edgeGroup;

		private zaldaNia.jalsaTro.Algorithms.Graph currentGraph;

		private int[] capacity;

		private int[] edgeCost;

		/// <summary>
		/// Per-node shortest distance in reduced costs for the current search; int.MaxValue marks a
		/// node not yet reached.
		/// </summary>
		private int[] distance;

		/// <summary>
		/// Node potentials that keep reduced costs usable between searches; reset to zero at the
		/// start of each ComputeMinCostFlow.
		/// </summary>
		private int[] potential;

		private int[] flow;

		private int edgeCount;

		private int nodeCount;

		private DLw queue;

		private wK reachedNodes;

		private Dz[] previousEdge;

		private Dz[] nextEdge;

		/// <summary>
		/// Remaining forward capacity per edge; starts equal to capacity and falls as flow rises.
		/// </summary>
		private int[] residual;

		/// <summary>
		/// Predecessor edge for each node index from the last search; null where that search did
		/// not reach.
		/// </summary>
		internal object[] byi;

		internal int byj;

		internal wG byk;

		internal wG byl;

		internal wM N;

		internal DLU[] bym;

		/// <summary>
		/// Runs Solve and, only if UnknownPredecessorException escapes it, solves the same inputs
		/// again with a new DLV and returns that result.
		/// </summary>
		public int B(zaldaNia.jalsaTro.Algorithms.Graph graph, wG source, wG sink, wM cost, wM flowMap, int flowValue, wK groups, wK faceGroups, wM nextEdges, wM previousEdges)
		{
			int result;
			try
			{
				result = this.Solve(graph, source, sink, cost, flowMap, flowValue, groups, faceGroups, nextEdges, previousEdges);
			}
			catch (DUR.UnknownPredecessorException)
			{
				DLV fallback = new DLV();
				result = fallback.B(graph, source, sink, cost, flowMap, flowValue, groups, faceGroups, nextEdges, previousEdges);
			}
			return result;
		}

		protected int Solve(zaldaNia.jalsaTro.Algorithms.Graph graph, wG source, wG sink, wM cost, wM flowMap, int flowValue, wK groups, wK faceGroups, wM nextEdges, wM previousEdges)
		{
			this.byj = flowValue;
			this.byk = source;
			this.byl = sink;
			this.edgeCount = graph.b;
			this.nodeCount = graph.y;
			this.currentGraph = graph;
			this.capacity = new int[this.edgeCount];
			this.edgeCost = new int[this.edgeCount];
			this.distance = new int[this.nodeCount];
			this.potential = new int[this.nodeCount];
			this.flow = new int[this.edgeCount];
			this.byi = new object[this.nodeCount];
			this.residual = new int[this.edgeCount];
			this.previousEdge = new Dz[this.edgeCount];
			this.nextEdge = new Dz[this.edgeCount];
			this.N = cost;
			this.edgeGroup = new DUP[this.edgeCount];
			this.reachedNodes = new wK(graph.y);
			this.queue = new DLw(this.nodeCount);

			// Edges outside every group keep capacity 0 and so never carry flow; an edge listed in
			// two groups takes the capacity of the later group.
			for (int i = 0; i < groups.get_Count(); i++)
			{
				DUP group = (DUP)groups.k(i);
				wD groupEdges = group.d();
				while (groupEdges.C)
				{
					Dz edge = groupEdges.b;
					int index = edge.G;
					this.edgeGroup[edge.G] = group;
					this.capacity[index] = group.b();
					if (this.capacity[index] < 0)
					{
						throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
					}
					groupEdges.T();
				}
			}

			wD edges = this.currentGraph.OI();
			while (edges.C)
			{
				Dz edge = edges.b;
				this.previousEdge[edge.G] = (Dz)previousEdges.m(edge);
				this.nextEdge[edge.G] = (Dz)nextEdges.m(edge);
				edges.T();
			}

			this.bym = new DLU[this.nodeCount];
			wU nodes = graph.OT();
			while (nodes.C)
			{
				wG node = nodes.f;
				this.bym[node.e] = new DLU(node, node.e);
				nodes.T();
			}

			int result;
			int conflicts;
			do
			{
				// Each pass recomputes flow from scratch on the current capacities, so capacities
				// zeroed by earlier releases shape the new result.
				result = this.ComputeMinCostFlow();
				conflicts = 0;
				for (int i = 0; i < faceGroups.get_Count(); i++)
				{
					wK pairs = (wK)faceGroups.k(i);
					bool released = false;
					int firstTotal = 0;
					int secondTotal = 0;
					for (int j = 0; j < pairs.get_Count(); j++)
					{
						DUP pair = (DUP)pairs.k(j);
						// A pair is a conflict only when both of its edges carry exactly one unit.
						if (this.flow[pair.V[0].G] != 1 || this.flow[pair.V[1].G] != 1)
						{
							continue;
						}
						conflicts++;
						// Each length starts at the edge after the pair edge and sums the cost of
						// the partner of every edge along the nextEdge chain while flow is 1, plus
						// the partner of the first edge that ends the chain.
						Dz edge = this.nextEdge[pair.V[0].G];
						int firstLength = 0;
						while (this.flow[edge.G] == 1)
						{
							firstLength += cost.q(this.edgeGroup[edge.G].a(edge));
							edge = this.nextEdge[edge.G];
						}
						firstLength += cost.q(this.edgeGroup[edge.G].a(edge));
						int secondLength = 0;
						edge = this.nextEdge[pair.V[1].G];
						while (this.flow[edge.G] == 1)
						{
							secondLength += cost.q(this.edgeGroup[edge.G].a(edge));
							edge = this.nextEdge[edge.G];
						}
						secondLength += cost.q(this.edgeGroup[edge.G].a(edge));
						// If either side exceeds 400, the longer side is released, the second on a
						// tie; lengths 450 and 200 release the first. Any such release skips the
						// group-wide pass below for this group.
						if (secondLength > 400 || firstLength > 400)
						{
							if (secondLength >= firstLength)
							{
								this.ReleaseSecond(pair);
							}
							else
							{
								this.ReleaseFirst(pair);
							}
							released = true;
						}
						secondTotal += secondLength;
						firstTotal += firstLength;
					}
					// With no long side in the group, every conflicting pair releases the same
					// side, chosen by comparing the summed lengths; a tie again releases the
					// second.
					if (!released)
					{
						for (int j = 0; j < pairs.get_Count(); j++)
						{
							DUP pair = (DUP)pairs.k(j);
							if (this.flow[pair.V[0].G] != 1 || this.flow[pair.V[1].G] != 1)
							{
								continue;
							}
							if (secondTotal >= firstTotal)
							{
								this.ReleaseSecond(pair);
							}
							else
							{
								this.ReleaseFirst(pair);
							}
						}
					}
				}
			}
			while (conflicts > 0);

			// Flow values reach flowMap only after a pass finds no conflict.
			edges = this.currentGraph.OI();
			while (edges.C)
			{
				Dz edge = edges.b;
				int index = edge.G;
				flowMap.q(edge, this.flow[index]);
				edges.T();
			}
			return result;
		}

		/// <summary>
		/// Zeroes partner capacities along the flow-carrying chain forward from V[0] and along the
		/// chain that starts after V[1].
		/// </summary>
		protected void ReleaseForward(DUP pair)
		{
			Dz edge = pair.V[0];
			while (this.flow[edge.G] == 1)
			{
				this.capacity[this.edgeGroup[edge.G].a(edge).G] = 0;
				edge = this.nextEdge[edge.G];
			}
			edge = this.nextEdge[pair.V[1].G];
			while (this.flow[edge.G] == 1)
			{
				this.capacity[this.edgeGroup[edge.G].a(edge).G] = 0;
				edge = this.nextEdge[edge.G];
			}
		}

		/// <summary>
		/// Zeroes partner capacities forward from V[0] while flow stays 1, then backward through
		/// previousEdge, where the stop test reads the flow of each edge's partner rather than of
		/// the edge itself.
		/// </summary>
		protected void ReleaseFirst(DUP pair)
		{
			Dz edge = pair.V[0];
			while (this.flow[edge.G] == 1)
			{
				this.capacity[this.edgeGroup[edge.G].a(edge).G] = 0;
				edge = this.nextEdge[edge.G];
			}
			edge = this.previousEdge[pair.V[0].G];
			while (this.flow[this.edgeGroup[edge.G].a(edge).G] == 1)
			{
				this.capacity[this.edgeGroup[edge.G].a(edge).G] = 0;
				edge = this.previousEdge[edge.G];
			}
		}

		/// <summary>
		/// Same two walks as ReleaseFirst, starting from V[1].
		/// </summary>
		protected void ReleaseSecond(DUP pair)
		{
			Dz edge = pair.V[1];
			while (this.flow[edge.G] == 1)
			{
				this.capacity[this.edgeGroup[edge.G].a(edge).G] = 0;
				edge = this.nextEdge[edge.G];
			}
			edge = this.previousEdge[pair.V[1].G];
			while (this.flow[this.edgeGroup[edge.G].a(edge).G] == 1)
			{
				this.capacity[this.edgeGroup[edge.G].a(edge).G] = 0;
				edge = this.previousEdge[edge.G];
			}
		}

		protected int ComputeMinCostFlow()
		{
			int remaining = this.byj;
			wD edges = this.currentGraph.OI();
			while (edges.C)
			{
				Dz edge = edges.b;
				int index = edge.G;
				this.edgeCost[index] = this.N.q(edge);
				this.residual[index] = this.capacity[index];
				this.flow[index] = 0;
				edges.T();
			}
			for (int i = 0; i < this.nodeCount; i++)
			{
				this.potential[i] = 0;
			}
			// Each round augments along one shortest path; remaining 3 with a bottleneck of 2
			// sends 2 and leaves 1 for the next round.
			while (remaining >= 1)
			{
				this.FindShortestPaths(this.byk, this.byl, this.edgeCost, this.residual, this.flow, this.byi);
				int amount = remaining;
				wG node = this.byl;
				while (node != this.byk)
				{
					object predecessor = this.byi[node.e];
					// A null entry, as left for a sink the search did not reach, fails this test
					// too, so this exception is what hands the problem to DLV in B.
					if (!(predecessor is Dz))
					{
						throw new DUR.UnknownPredecessorException();
					}
					Dz edge = (Dz)predecessor;
					int index = edge.G;
					int available;
					// Reaching node through an edge whose H is not node means the edge was used
					// backward, so the limit is its flow and the walk moves to H; otherwise the
					// limit is its residual and the walk moves to M.
					if (node != edge.H)
					{
						available = this.flow[index];
						node = edge.H;
					}
					else
					{
						available = this.residual[index];
						node = edge.M;
					}
					if (available < amount)
					{
						amount = available;
					}
				}
				node = this.byl;
				while (node != this.byk)
				{
					Dz edge = (Dz)this.byi[node.e];
					int index = edge.G;
					if (node != edge.H)
					{
						this.flow[index] -= amount;
						this.residual[index] += amount;
						node = edge.H;
					}
					else
					{
						this.flow[index] += amount;
						this.residual[index] -= amount;
						node = edge.M;
					}
				}
				remaining -= amount;
			}
			// Total cost is the sum over all graph edges of flow times the cost read from N.
			int totalCost = 0;
			edges = this.currentGraph.OI();
			while (edges.C)
			{
				Dz edge = edges.b;
				int index = edge.G;
				totalCost += this.flow[index] * this.edgeCost[index];
				edges.T();
			}
			return totalCost;
		}

		private void FindShortestPaths(wG source, wG sink, int[] costs, int[] residuals, int[] flows, object[] predecessors)
		{
			// Distances and predecessors are reset for every node, not only for those reached
			// before.
			this.queue.E();
			for (int i = 0; i < this.nodeCount; i++)
			{
				this.distance[i] = int.MaxValue;
				predecessors[i] = null;
			}
			this.reachedNodes.Clear();
			this.distance[source.e] = 0;
			this.queue.t(0, this.bym[source.e]);
			while (!this.queue.a())
			{
				DLU item = this.queue.P();
				this.queue.E(item);
				wG node = item.t;
				int nodeIndex = item.e;
				this.reachedNodes.Add(node);
				// The search stops once the sink is taken, so nodes still queued keep tentative
				// distances and are left out of reachedNodes.
				if (sink == node)
				{
					break;
				}
				// Candidates use reduced cost: this distance plus this node's potential, minus the
				// target's potential, plus the edge cost for forward arcs or minus it for backward
				// arcs.
				int reduced = this.distance[nodeIndex] + this.potential[nodeIndex];
				for (Dz edge = node.n; edge != null; edge = edge.w)
				{
					int edgeIndex = edge.G;
					if (residuals[edgeIndex] < 1)
					{
						continue;
					}
					int target = edge.H.e;
					int candidate = reduced - this.potential[target] + costs[edgeIndex];
					if (candidate >= this.distance[target])
					{
						continue;
					}
					// A finite distance means the target already has a queue entry, which sa
					// updates; otherwise t adds one.
					if (this.distance[target] != int.MaxValue)
					{
						this.queue.sa(this.bym[target], candidate);
					}
					else
					{
						this.queue.t(candidate, this.bym[target]);
					}
					this.distance[target] = candidate;
					predecessors[target] = edge;
				}
				// Backward arcs run from an edge's H to its M and exist only where the edge
				// carries flow.
				for (Dz edge = node.S; edge != null; edge = edge.B)
				{
					int edgeIndex = edge.G;
					if (flows[edgeIndex] < 1)
					{
						continue;
					}
					int target = edge.M.e;
					int candidate = reduced - this.potential[target] - costs[edgeIndex];
					if (candidate >= this.distance[target])
					{
						continue;
					}
					if (this.distance[target] != int.MaxValue)
					{
						this.queue.sa(this.bym[target], candidate);
					}
					else
					{
						this.queue.t(candidate, this.bym[target]);
					}
					this.distance[target] = candidate;
					predecessors[target] = edge;
				}
			}
			int sinkDistance = this.distance[sink.e];
			// A zero sink distance leaves all potentials unchanged.
			if (sinkDistance == 0)
			{
				return;
			}
			// Only reached nodes change: each gains its distance minus the sink's, so distance 5
			// with sink distance 8 lowers the potential by 3.
			for (int i = 0; i < this.reachedNodes.get_Count(); i++)
			{
				int index = ((wG)this.reachedNodes.k(i)).e;
				this.potential[index] += this.distance[index] - sinkDistance;
			}
		}

		/// <summary>
		/// Thrown by ComputeMinCostFlow when a predecessor walk finds no edge; B catches it.
		/// </summary>
		[Serializable]
		internal sealed class UnknownPredecessorException : Exception
		{
			internal UnknownPredecessorException() : base("Unknown predecessor type !")
			{
			}
		}
	}
}
