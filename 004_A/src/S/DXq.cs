/*
 * Computes a minimum-cost flow with lower and upper edge capacities, node supplies and integer
 * costs by capacity scaling, and can check the result for negative residual cycles. Initialize
 * copies the maps into index-based arrays. S then links every node to a hub with costly, unbounded
 * auxiliary edges, shifts lower bounds and negative costs into node excess, and pushes at least
 * delta units along paths from Q while halving delta. Afterwards it undoes the shifts, removes the
 * auxiliary edges, rejects flows that still use them, and writes edge flows and normalized
 * potentials.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	internal sealed partial class DXq
	{
		private int rootIndex;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		private int[] lowerCapacity;

		private int[] upperCapacity;

		private int[] cost;

		private int[] supply;

		private int[] distance;

		private int[] potential;

		/// <summary>
		/// Per-edge flow indexed by edge.h, measured above the lower bound until S adds the bound
		/// back.
		/// </summary>
		private int[] flow;

		private int edgeCount;

		private int nodeCount;

		/// <summary>
		/// One more than the sum of positive supplies; it replaces int.MaxValue upper capacities,
		/// so that value only marks auxiliary edges in S.
		/// </summary>
		private int infiniteCapacity;

		private DXq.NVH statistics;

		/// <summary>
		/// When true, S runs HasNoNegativeCycle after computing the flow.
		/// </summary>
		private bool checkOptimality;

		private bool useDefaults;

		private DXq.NVi heap;

		private DXq.NVF[] heapEntries;

		private int[] labels;

		public DXq()
		{
			this.statistics = new DXq.NVH();
			this.checkOptimality = false;
			this.useDefaults = true;
		}

		[SpecialName]
		public string a()
		{
			return Kw.BL.F<object>(this.statistics, 464, 437);
		}

		[SpecialName]
		public void a(bool value)
		{
			this.checkOptimality = value;
		}

		[SpecialName]
		public void a(nj value)
		{
			this.useDefaults = false;
		}

		public int S(Graph network, Db lowerCapacities, Db upperCapacities, Db costs, Db supplies, eL flowMap, eX dualMap)
		{
			this.statistics.Q();
			this.Initialize(network, lowerCapacities, upperCapacities, costs, supplies);
			int maxCost = 0;
			int maxCapacity = 0;
			eD edgeCursor = this.graph.pj();
			while (edgeCursor.L)
			{
				Dz edge = edgeCursor.h;
				int edgeIndex = edge.h;
				int costValue = KI.XB.S(this.cost[edgeIndex], 643, 730);
				if (costValue > maxCost)
				{
					maxCost = costValue;
				}
				if (this.upperCapacity[edgeIndex] > maxCapacity)
				{
					maxCapacity = this.upperCapacity[edgeIndex];
				}
				((Df)edgeCursor).h();
			}
			// Keeps maxCost * nodeCount within int range; for example, maxCost 7 with 4 nodes
			// gives 28 as each auxiliary edge's cost. A zero product becomes 1.
			if (int.MaxValue / this.nodeCount < maxCost)
			{
				throw new Exception("Internal error: maxPathCost overflow!");
			}
			maxCost *= this.nodeCount;
			if (maxCost == 0)
				maxCost = 1;

			// Adds an edge to and from the hub for every other node directly to the graph, which
			// is why edgeCount is reread from graph.M below.
			eM auxiliaryEdges = new eM();
			eP hub = this.graph.c;
			eR nodeCursor = this.graph.pL();
			while (nodeCursor.L)
			{
				eP node = nodeCursor.A;
				if (node != hub)
				{
					auxiliaryEdges.Add(this.graph.Q(node, hub));
					auxiliaryEdges.Add(this.graph.Q(hub, node));
				}
				nodeCursor.h();
			}

			this.edgeCount = this.graph.M;
			this.potential = new int[this.nodeCount];
			this.flow = new int[this.edgeCount];
			int[] excess = new int[this.nodeCount];
			Dz[] predecessor = new Dz[this.nodeCount];
			int[] capacity = new int[this.edgeCount];
			int[] edgeCost = new int[this.edgeCount];
			int[] residual = new int[this.edgeCount];

			// Excess starts at each node's supply, and the KI.XB.S value of each supply also feeds
			// maxCapacity for the initial delta.
			eR supplyCursor = this.graph.pL();
			while (supplyCursor.L)
			{
				int nodeIndex = supplyCursor.A.K;
				int supplyValue = this.supply[nodeIndex];
				int supplyMagnitude = KI.XB.S(supplyValue, 499, 426);
				if (supplyMagnitude > maxCapacity)
				{
					maxCapacity = supplyMagnitude;
				}
				excess[nodeIndex] = supplyValue;
				supplyCursor.h();
			}

			eD auxiliaryCursor = auxiliaryEdges.c();
			while (auxiliaryCursor.L)
			{
				// Auxiliary edges get int.MaxValue capacity and residual; that capacity marks them
				// for the next loop.
				int edgeIndex = auxiliaryCursor.h.h;
				capacity[edgeIndex] = int.MaxValue;
				edgeCost[edgeIndex] = maxCost;
				residual[edgeIndex] = int.MaxValue;
				((Df)auxiliaryCursor).h();
			}

			eM reversedEdges = new eM();
			eD originalCursor = this.graph.pj();
			while (originalCursor.L)
			{
				Dz edge = originalCursor.h;
				int edgeIndex = edge.h;
				int sourceIndex = edge.c.K;
				int targetIndex = edge.J.K;
				// Skips auxiliary edges, because Initialize leaves no original edge with
				// int.MaxValue capacity.
				if (capacity[edgeIndex] != int.MaxValue)
				{
					capacity[edgeIndex] = this.upperCapacity[edgeIndex];
					edgeCost[edgeIndex] = this.cost[edgeIndex];
					int lower = this.lowerCapacity[edgeIndex];
					// The lower bound is sent in advance and only the remainder stays as capacity:
					// lower 2 and upper 5 give capacity 3, excess -2 at the source and +2 at the
					// target.
					if (lower != 0)
					{
						excess[sourceIndex] -= lower;
						excess[targetIndex] += lower;
						capacity[edgeIndex] -= lower;
					}
					residual[edgeIndex] = capacity[edgeIndex];
					// A negative-cost edge is treated as saturated: its capacity moves into
					// excess, its cost is negated, and it is recorded so its flow is turned back
					// into capacity minus flow after scaling, with graph.U called on it a second
					// time.
					if (edgeCost[edgeIndex] < 0)
					{
						reversedEdges.Add(edge);
						excess[sourceIndex] -= capacity[edgeIndex];
						excess[targetIndex] += capacity[edgeIndex];
						edgeCost[edgeIndex] = -edgeCost[edgeIndex];
						this.graph.U(edge);
					}
				}
				((Df)originalCursor).h();
			}

			int delta = 1;
			// delta becomes the smallest power of two above maxCapacity * edgeCount / nodeCount²;
			// 10, 12 edges and 4 nodes give 7, so delta is 8.
			maxCapacity = maxCapacity * this.edgeCount / (this.nodeCount * this.nodeCount);
			while (maxCapacity >= delta)
			{
				delta *= 2;
			}

			while (delta > 0)
			{
				this.statistics.scalings++;
				eD scalingCursor = this.graph.pj();
				while (scalingCursor.L)
				{
					Dz edge = scalingCursor.h;
					int edgeIndex = edge.h;
					int sourceIndex = edge.c.K;
					int targetIndex = edge.J.K;
					// An edge with at least delta residual and negative reduced cost is saturated.
					// An edge with at least delta flow and positive reduced cost is emptied.
					// Excess is adjusted at both ends.
					int reducedCost = edgeCost[edgeIndex] + this.potential[sourceIndex] - this.potential[targetIndex];
					if (residual[edgeIndex] >= delta && reducedCost < 0)
					{
						excess[targetIndex] += residual[edgeIndex];
						excess[sourceIndex] -= residual[edgeIndex];
						this.flow[edgeIndex] = capacity[edgeIndex];
						residual[edgeIndex] = 0;
					}
					else if (this.flow[edgeIndex] >= delta && reducedCost > 0)
					{
						excess[sourceIndex] += this.flow[edgeIndex];
						excess[targetIndex] -= this.flow[edgeIndex];
						this.flow[edgeIndex] = 0;
						residual[edgeIndex] = capacity[edgeIndex];
					}
					((Df)scalingCursor).h();
				}

				eR excessCursor = this.graph.pL();
				while (excessCursor.L)
				{
					eP start = excessCursor.A;
					int startIndex = start.K;
					// Pushes while this node's excess is at least delta; a null end from Q ends
					// work on this node for the phase.
					while (excess[startIndex] >= delta)
					{
						this.statistics.augmentations++;
						eP end = Q(start, delta, edgeCost, residual, this.flow, excess, predecessor);
						if (end == null)
						{
							break;
						}
						int endIndex = end.K;
						int amount = excess[startIndex];
						eP current = end;
						// Walks back from end via predecessor: reaching an edge's J means it was
						// used forward and is limited by residual, otherwise it is limited by
						// flow.
						while (current != start)
						{
							Dz edge = predecessor[current.K];
							int edgeIndex = edge.h;
							int available;
							if (current == edge.J)
							{
								available = residual[edgeIndex];
								current = edge.c;
							}
							else
							{
								available = this.flow[edgeIndex];
								current = edge.J;
							}
							if (available < amount)
							{
								amount = available;
							}
						}
						// The end node's deficit also caps the amount: excess 5, limits 7 and 3
						// and end excess -2 give 2.
						if (amount > -excess[endIndex])
						{
							amount = -excess[endIndex];
						}
						current = end;
						while (current != start)
						{
							Dz edge = predecessor[current.K];
							int edgeIndex = edge.h;
							if (current == edge.J)
							{
								this.flow[edgeIndex] += amount;
								residual[edgeIndex] -= amount;
								current = edge.c;
							}
							else
							{
								this.flow[edgeIndex] -= amount;
								residual[edgeIndex] += amount;
								current = edge.J;
							}
						}
						excess[startIndex] -= amount;
						excess[endIndex] += amount;
					}
					excessCursor.h();
				}
				delta /= 2;
			}

			eD reversedCursor = reversedEdges.c();
			while (reversedCursor.L)
			{
				Dz edge = reversedCursor.h;
				int edgeIndex = edge.h;
				this.flow[edgeIndex] = capacity[edgeIndex] - this.flow[edgeIndex];
				this.graph.U(edge);
				((Df)reversedCursor).h();
			}

			bool feasible = true;
			// Any flow left on an auxiliary edge means the supplies could not be met by original
			// edges. The auxiliary edges are removed before the possible exception.
			eD checkCursor = auxiliaryEdges.c();
			while (checkCursor.L)
			{
				Dz edge = checkCursor.h;
				if (this.flow[edge.h] != 0)
				{
					feasible = false;
				}
				((Df)checkCursor).h();
			}
			eD removeCursor = auxiliaryEdges.c();
			while (removeCursor.L)
			{
				Dz edge = removeCursor.h;
				this.graph.H(edge);
				((Df)removeCursor).h();
			}
			if (!feasible)
			{
				throw new Exception("Internal error: no feasible flow found!");
			}

			int totalCost = 0;
			eD resultCursor = this.graph.pj();
			while (resultCursor.L)
			{
				Dz edge = resultCursor.h;
				int edgeIndex = edge.h;
				// Adding the lower bound back makes flowMap get the real flow, and totalCost uses
				// the original, possibly negative, costs.
				this.flow[edgeIndex] += this.lowerCapacity[edgeIndex];
				totalCost += this.flow[edgeIndex] * this.cost[edgeIndex];
				flowMap.G(edge, this.flow[edgeIndex]);
				((Df)resultCursor).h();
			}

			// Potentials are shifted so the smallest reported value is 0.
			int minPotential = int.MaxValue;
			for (int i = 0; i < this.nodeCount; i++)
			{
				if (this.potential[i] < minPotential)
				{
					minPotential = this.potential[i];
				}
			}
			if (dualMap != null)
			{
				eR dualCursor = this.graph.pL();
				while (dualCursor.L)
				{
					eP node = dualCursor.A;
					dualMap.G(node, this.potential[node.K] - minPotential);
					dualCursor.h();
				}
			}
			if (this.checkOptimality)
			{
				// reached is shared, so a search starts only from nodes that no earlier search
				// touched.
				int[] reached = new int[this.nodeCount];
				for (int i = 0; i < this.nodeCount; i++)
				{
					if (reached[i] == 0 && !this.HasNoNegativeCycle(i, reached))
					{
						throw new Exception("Internal error: negative cost cycle found!");
					}
				}
			}
			this.statistics.L();
			return totalCost;
		}

		public int A(Graph network, Db upperCapacities, Db costs, Db supplies, eL flowMap, eX dualMap)
		{
			eL lowerCapacities = network.pb();
			return this.S(network, lowerCapacities, upperCapacities, costs, supplies, flowMap, dualMap);
		}

		/// <summary>
		/// The value from Ma.E becomes the supply at source and the demand at sink. flowMap, also
		/// passed to Ma.E, is set again for every edge by the full S.
		/// </summary>
		public int S(Graph network, eP source, eP sink, Db capacities, Db costs, eL flowMap, eX dualMap)
		{
			int maxFlow = Ma.E(network, source, sink, capacities, flowMap);
			eX supplies = network.pN();
			supplies.G(source, maxFlow);
			supplies.G(sink, -maxFlow);
			return this.A(network, capacities, costs, supplies, flowMap, dualMap);
		}

		/// <summary>
		/// Nodes are indexed by K and edges by h, so these must stay below graph.H and graph.M. A
		/// null lowerCapacities leaves every lower bound at 0. Supplies 3, 4 and -7 give
		/// infiniteCapacity 8.
		/// </summary>
		private void Initialize(Graph network, Db lowerCapacities, Db upperCapacities, Db costs, Db supplies)
		{
			this.graph = network;
			this.edgeCount = this.graph.M;
			this.nodeCount = this.graph.H;
			this.lowerCapacity = new int[this.edgeCount];
			this.upperCapacity = new int[this.edgeCount];
			this.cost = new int[this.edgeCount];
			this.supply = new int[this.nodeCount];
			this.distance = new int[this.nodeCount];
			this.heap = new DXq.NVi(this.nodeCount);
			this.heapEntries = new DXq.NVF[this.nodeCount];
			this.labels = new int[this.nodeCount];
			int supplySum = 0;
			this.infiniteCapacity = 1;
			eR nodeCursor = this.graph.pL();
			while (nodeCursor.L)
			{
				eP node = nodeCursor.A;
				int nodeIndex = node.K;
				this.heapEntries[nodeIndex] = new DXq.NVF(node, nodeIndex);
				this.supply[nodeIndex] = supplies.m(node);
				supplySum += this.supply[nodeIndex];
				if (this.supply[nodeIndex] > 0)
				{
					this.infiniteCapacity += this.supply[nodeIndex];
				}
				nodeCursor.h();
			}
			// A nonzero supply total only triggers the warning call, and solving continues.
			if (supplySum != 0)
			{
				DqG.d<string, TextWriter>(Dja.NtP.o(587, 622), "Warning: supply constraint broken!", '˜', 743);
			}
			eD edgeCursor = this.graph.pj();
			while (edgeCursor.L)
			{
				Dz edge = edgeCursor.h;
				int edgeIndex = edge.h;
				this.cost[edgeIndex] = costs.m(edge);
				if (lowerCapacities != null)
				{
					this.lowerCapacity[edgeIndex] = lowerCapacities.m(edge);
				}
				this.upperCapacity[edgeIndex] = upperCapacities.m(edge);
				if (this.lowerCapacity[edgeIndex] < 0 || this.upperCapacity[edgeIndex] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				if (this.lowerCapacity[edgeIndex] > this.upperCapacity[edgeIndex])
				{
					throw new InvalidGraphStructureException("found lCap > uCap");
				}
				if (this.upperCapacity[edgeIndex] == int.MaxValue)
				{
					this.upperCapacity[edgeIndex] = this.infiniteCapacity;
					// Needed because the lCap > uCap test cannot fire when both bounds are
					// int.MaxValue.
					if (this.lowerCapacity[edgeIndex] == int.MaxValue)
					{
						throw new InvalidGraphStructureException("found infinite lCap");
					}
				}
				((Df)edgeCursor).h();
			}
		}

		/// <summary>
		/// Runs Bellman-Ford over the residual network with original costs: forward where flow is
		/// below upper capacity, and backward at negated cost where flow is above the lower bound.
		/// After graph.H rounds, an edge that still relaxes means a negative cycle reachable from
		/// start. Every node given a distance is marked in reached.
		/// </summary>
		private bool HasNoNegativeCycle(int start, int[] reached)
		{
			for (int i = 0; i < this.nodeCount; i++)
			{
				this.distance[i] = int.MaxValue;
			}
			this.distance[start] = 0;
			reached[start] = 1;
			for (int round = 0; round <= this.graph.H - 1; round++)
			{
				eD edgeCursor = this.graph.pj();
				while (edgeCursor.L)
				{
					Dz edge = edgeCursor.h;
					int edgeIndex = edge.h;
					int sourceIndex = edge.c.K;
					int targetIndex = edge.J.K;
					if (this.flow[edgeIndex] < this.upperCapacity[edgeIndex] && this.distance[sourceIndex] != int.MaxValue)
					{
						int candidate = this.distance[sourceIndex] + this.cost[edgeIndex];
						if (this.distance[targetIndex] > candidate)
						{
							this.distance[targetIndex] = candidate;
							reached[targetIndex] = 1;
						}
					}
					if (this.flow[edgeIndex] > this.lowerCapacity[edgeIndex] && this.distance[targetIndex] != int.MaxValue)
					{
						int candidate = this.distance[targetIndex] - this.cost[edgeIndex];
						if (this.distance[sourceIndex] > candidate)
						{
							this.distance[sourceIndex] = candidate;
							reached[sourceIndex] = 1;
						}
					}
					((Df)edgeCursor).h();
				}
			}
			eD checkCursor = this.graph.pj();
			while (checkCursor.L)
			{
				Dz edge = checkCursor.h;
				int edgeIndex = edge.h;
				int sourceIndex = edge.c.K;
				int targetIndex = edge.J.K;
				if (this.distance[sourceIndex] != int.MaxValue && this.flow[edgeIndex] < this.upperCapacity[edgeIndex] && this.distance[targetIndex] > this.distance[sourceIndex] + this.cost[edgeIndex])
				{
					return false;
				}
				if (this.distance[targetIndex] != int.MaxValue && this.flow[edgeIndex] > this.lowerCapacity[edgeIndex] && this.distance[sourceIndex] > this.distance[targetIndex] - this.cost[edgeIndex])
				{
					return false;
				}
				((Df)checkCursor).h();
			}
			return true;
		}

		internal static double q<T0, T1>(T1 text, T0 provider, short keyA, int keyB) where T0 : IFormatProvider where T1 : class
		{
			return double.Parse(text as string, provider);
		}

		/// <summary>
		/// Heap handle for one node; position is its 1-based slot in NVi, updated on every move so
		/// the entry can be removed or re-keyed in place.
		/// </summary>
		internal sealed class NVF
		{
			internal int key;

			internal eP node;

			internal int index;

			internal int position;

			internal NVF(eP node, int index)
			{
				this.node = node;
				this.index = index;
			}

			internal static int c<T0>(T0 text, char value, short keyA, char keyB) where T0 : class
			{
				return (text as string).IndexOf(value);
			}
		}

		/// <summary>
		/// Binary min-heap on key in slots 1..count; capacity+2 leaves room for the sentinel at
		/// slot 0 and the slot written at count+1.
		/// </summary>
		internal sealed class NVi
		{
			private DXq.NVF[] entries;

			private int count;

			internal NVi(int capacity)
			{
				this.entries = new DXq.NVF[capacity + 2];
				this.count = 0;
			}

			public void L(int key, DXq.NVF entry)
			{
				this.count++;
				entry.key = key;
				entry.position = this.count;
				this.D(this.count, entry);
			}

			public void L()
			{
				for (int i = 1; i <= this.count; i++)
				{
					this.entries[i] = null;
				}
				this.count = 0;
			}

			/// <summary>
			/// Sifts up. Because slot 0 holds entry itself, the key comparison fails at the root,
			/// so no bounds check is needed.
			/// </summary>
			public void D(int position, DXq.NVF entry)
			{
				this.entries[0] = entry;
				int parent = position / 2;
				DXq.NVF item = this.entries[parent];
				while (item.key > entry.key)
				{
					this.entries[position] = item;
					item.position = position;
					position = parent;
					parent = parent >> 1;
					item = this.entries[parent];
				}
				this.entries[position] = entry;
				entry.position = position;
			}

			/// <summary>
			/// Sifts down, moving the smaller child up while its key is below entry's.
			/// </summary>
			public void dj(int position, DXq.NVF entry)
			{
				int child = position << 1;
				this.entries[this.count + 1] = this.entries[this.count];
				while (child <= this.count)
				{
					DXq.NVF item = this.entries[child];
					if (child != this.count && this.entries[child + 1].key < item.key)
					{
						item = this.entries[++child];
					}
					if (entry.key <= item.key)
					{
						break;
					}
					this.entries[position] = item;
					item.position = position;
					position = child;
					child = child << 1;
				}
				this.entries[position] = entry;
				entry.position = position;
			}

			/// <summary>
			/// The last item fills the removed entry's slot and is sifted up or down depending on
			/// how its key compares with the removed key.
			/// </summary>
			public void L(DXq.NVF entry)
			{
				DXq.NVF item = this.entries[this.count];
				this.entries[this.count] = null;
				this.count--;
				if (entry != item)
				{
					if (item.key <= entry.key)
					{
						this.D(entry.position, item);
					}
					else
					{
						this.dj(entry.position, item);
					}
				}
			}

			/// <summary>
			/// Only sifts up, so the new key must not be larger than the old one.
			/// </summary>
			public void dj(DXq.NVF entry, int key)
			{
				entry.key = key;
				this.D(entry.position, entry);
			}

			public DXq.NVF D()
			{
				return this.entries[1];
			}

			[SpecialName]
			public bool a()
			{
				return this.count == 0;
			}

			public int K()
			{
				return this.count;
			}
		}

		/// <summary>
		/// Holds run counters for S. Q resets them and restarts the timer, and L stores the elapsed
		/// time as text.
		/// </summary>
		private sealed class NVH
		{
			private string time;

			private DG timer;

			internal int scalings;

			internal int augmentations;

			internal int extractMins;

			internal NVH()
			{
				this.timer = new DG();
			}

			public void Q()
			{
				this.scalings = 0;
				this.augmentations = 0;
				this.extractMins = 0;
				this.time = "0";
				this.timer.E();
				this.timer.U();
			}

			public void L()
			{
				this.time = Kw.BL.F<object>(this.timer, 354, 263);
			}

			public override string ToString()
			{
				object[] parts = new object[] { "\nMinCostFlow-Statistics:\n   Time: ", this.time, "\n   Scalings: ", this.scalings, "\n   Augmentations : ", this.augmentations, "\n   ExtractMins: ", this.extractMins };
				return DLP.NXB.n(parts, 834, 845);
			}
		}
	}
}
