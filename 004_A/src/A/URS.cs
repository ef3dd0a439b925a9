/*
 * Inserts new ports, and the dummy ports of their edges' paths, into existing port layers while
 * keeping edge crossings low. The public method S sorts the incoming elements into ports and edges
 * and gives each new port the edges that touch it. It places each port by running shortest-path
 * searches over the gaps between neighbouring ports of each layer, then routes edges between ports
 * that were already placed. Every search is a Dijkstra-style run on the IDC queue over QueueItem
 * objects kept per layer in the items array; costs are crossing counts plus stored gap penalties.
 * A searchStep counter marks which items belong to the current search, so raising it discards all
 * earlier per-search state at once. All fields are set at the start of S and cleared in its
 * finally block, so the private methods only work during a call to S.
 */
using System;

namespace A
{
	internal class URS
	{
		/// <summary>
		/// Per-port store of the list cell holding the port; borrowed from the graph with XS and
		/// returned with EC in the finally block of S.
		/// </summary>
		private IEE portCells;
		/// <summary>
		/// Working copy of each layer's port order. Gap i of a layer lies just before the port at
		/// position i, so a layer with n ports has n + 1 gaps, numbered 0 to n.
		/// </summary>
		private VSE[] layerPorts;
		private FZE graph;
		private int layerCount;
		/// <summary>
		/// Shared by every search and left empty after each one: Search calls U when it stops
		/// early, and InsertPort calls U when it has nothing to search for.
		/// </summary>
		private IDC queue;
		/// <summary>
		/// Search generation counter. An item whose Step differs from it is stale, and GetItem
		/// resets it the next time it is used.
		/// </summary>
		private int searchStep;
		private WVE layers;
		private GVE layerInfo;
		/// <summary>
		/// Position of each port within its layer, kept current by InsertPort(port, layer, index).
		/// </summary>
		private TJC.NJC portIndex;
		private OBE edgeData;
		/// <summary>
		/// Per-layer item arrays. For a layer with n ports, entries 0 to n hold its gap items, and
		/// entries from n + 1 on hold the target items made by GetTargetItem.
		/// </summary>
		private URS.QueueItem[][] items;
		private YVE paths;
		/// <summary>
		/// Set in S. When true, items created for an edge end record the matching segment of the
		/// edge's info.
		/// </summary>
		private bool useSegments;

		/// <summary>
		/// Inserts the given ports and edges incrementally into the port layers and
		/// stores the resulting paths.
		/// </summary>
		public virtual void S(FZE S, WVE P, GVE L, YVE T, DBE R, OBE K)
		{
			// An empty or null element list returns before S is checked for null and before any
			// field is touched.
			if (R == null || R.Count < 1)
			{
				return;
			}
			if (S == null)
			{
				throw new System.ArgumentNullException();
			}

			this.layers = P;
			this.edgeData = K;
			this.paths = T;
			this.graph = S;
			this.layerCount = P.V();
			this.layerInfo = L;
			this.useSegments = true;

			// portCells and indexMap are both borrowed from S and are handed back in the finally
			// block whether the run succeeds or throws.
			this.portCells = S.XS();
			IEE indexMap = S.XS();
			this.portIndex = new TJC.NJC((OBE) indexMap, (GBE) indexMap, 0);

			try
			{
				URS.QueueItemProvider provider = new URS.QueueItemProvider();
				// The same provider object is passed in both roles, so the queue keeps its handle
				// for each item in that item's QueueData.
				this.queue = new IDC(S.XE + this.layerCount, provider, provider);

				this.searchStep = 1;
				// Builds the working layer copies and the gap penalties before any port is
				// inserted, since every insertion searches over them.
				this.InitializeLayers();

				// ports to insert, mapped to the edges that end at them
				IVC portEdges = new VAC();
				int edgeCount = 0, portCount = 0;
				// The first pass only counts elements, so the two lists can be sized, and
				// registers every port as a key with no edges yet.
				for (int i = R.Count - 1; i >= 0; --i)
				{
					object element = R.NS(i);
					if (element is KSE)
					{
						portEdges.D(element, null);
						++portCount;
					}
					else if (element is ABE)
					{
						++edgeCount;
					}
				}

				DBE edges = new IES(edgeCount);
				DBE ports = new IES(portCount);
				// In the second pass each edge joins the list of its O port if that port is new,
				// otherwise the list of its G port. Only edges with neither end new are kept for
				// later routing. Example: an edge from a new port p to an existing port q lands in
				// p's list.
				for (int i = R.Count - 1; i >= 0; --i)
				{
					object element = R.NS(i);
					if (element is KSE)
					{
						if (portEdges.Q(element))
						{
							ports.M(element);
						}
						else
						{
							this.InsertPort((KSE) element, PAC.cdw, 1);
						}
					}
					else if (element is ABE)
					{
						ABE edge = (ABE) element;
						if (portEdges.Q(edge.O))
						{
							DBE sourceEdges = (DBE) portEdges.M(edge.O);
							if (sourceEdges == null)
							{
								sourceEdges = new IES();
								portEdges.D(edge.O, sourceEdges);
							}
							sourceEdges.M(edge);
						}
						else if (portEdges.Q(edge.G))
						{
							DBE targetEdges = (DBE) portEdges.M(edge.G);
							if (targetEdges == null)
							{
								targetEdges = new IES();
								portEdges.D(edge.G, targetEdges);
							}
							targetEdges.M(edge);
						}
						else
						{
							edges.M(edge);
						}
					}
					else
					{
						// Any element that is neither KSE nor ABE aborts the run; the finally
						// block still returns the borrowed maps.
						throw new System.ArgumentException("Don't know how to insert " + element + " incrementally!");
					}
				}

				// Ports are inserted in the order the second pass met them, from the end of R
				// backwards. Each port may choose any layer from 0 to layerCount - 1, and it sees
				// earlier ports and their dummies already in place.
				for (int i = 0; i < ports.Count; ++i)
				{
					KSE port = (KSE) ports.NS(i);
					DBE portEdgeList = (DBE) portEdges.M(port);
					this.InsertPort(port, portEdgeList, 0, this.layerCount - 1);
				}

				// Remaining edges are routed only after every new port has a layer and a position.
				for (int i = 0; i < edges.Count; ++i)
				{
					this.RouteEdge((ABE) edges.NS(i));
				}

				// Writes each layer's working port order back into its layer object.
				for (int i = 0; i < P.V(); ++i)
				{
					P.R(i).D(this.layerPorts[i]);
				}
			}
			finally
			{
				// Clears every field so the instance keeps no reference to the caller's data
				// between calls.
				S.EC(this.portCells);
				S.EC(indexMap);
				this.portIndex = null;
				this.layerPorts = null;
				this.queue = null;
				this.edgeData = null;
				this.layerInfo = null;
				this.graph = null;
				this.layers = null;
				this.paths = null;
				this.portCells = null;
				this.items = null;
			}
		}

		/// <summary>
		/// Allocates the data structures that are used during the run and computes
		/// the initial penalties of the gaps in each port layer.
		/// </summary>
		private void  InitializeLayers()
		{
			this.layerPorts = new VSE[this.layers.V()];
			this.items = new URS.QueueItem[this.layerCount][];
			for (int layer = 0; layer < this.layerPorts.Length; ++layer)
			{
				// Builds a VSE list from the layer's Q.OS() so that insertions change only this
				// working list until S copies it back.
				this.layerPorts[layer] = new VSE(this.layers.R(layer).Q.OS());

				// Numbers the ports 0, 1, 2 and so on in list order and records each port's cell.
				int position = 0;
				QEE cell = this.layerPorts[layer].LE;
				while (cell != null)
				{
					KSE port = (KSE) cell.K;
					this.portIndex.G(port, position++);
					this.portCells.H(port, cell);
					cell = cell.T();
				}
			}

			for (int layer = 0; layer < this.layerPorts.Length; ++layer)
			{
				// Room for the n + 1 gap items and about as many target items. GrowItems enlarges
				// the array when a layer needs more.
				this.items[layer] = new URS.QueueItem[this.layerPorts[layer].Count * 2 + 2];
			}

			// Penalties are running sums: gap g, between ports g - 1 and g, holds the totals over
			// the edges of ports 0 to g - 1. The SE flag of each edge's info picks the lower or
			// the upper counter, which rises when the far end is on one side of g and falls
			// otherwise. Example: a port at position 0 with one SE edge whose far end is at
			// position 3 gives gap 1 a lowerPenalty of 1.
			for (int layer = 0; layer < this.layers.V(); ++layer)
			{
				int gap = 1;
				int lowerPenalty = 0;
				int upperPenalty = 0;
				for (QEE cell = this.layerPorts[layer].LE; cell != null; cell = cell.T(), gap++)
				{
					KSE port = (KSE) cell.K;
					for (QEE edgeCell = this.layerInfo.T(port).G; edgeCell != null; edgeCell = edgeCell.T())
					{
						ABE edge = (ABE) edgeCell.K;
						int oppositeIndex = this.portIndex.J(edge.W(port));
						UVE info = this.layerInfo.L(edge);
						if (info.SE)
						{
							if (oppositeIndex < gap)
							{
								lowerPenalty--;
							}
							else
							{
								lowerPenalty++;
							}
						}
						else
						{
							if (oppositeIndex >= gap)
							{
								upperPenalty++;
							}
							else
							{
								upperPenalty--;
							}
						}
					}

					// Only gaps with a positive counter get an item here, and then both counters
					// are stored, even a negative one. All other gaps start at zero when GetItem
					// first creates them.
					if (lowerPenalty > 0 || upperPenalty > 0)
					{
						URS.QueueItem item = this.GetItem(layer, gap);
						item.LowerPenalty = lowerPenalty;
						item.UpperPenalty = upperPenalty;
					}
				}
			}
		}

		/// <summary>
		/// Relaxes the gaps of the layer of the given item, counting the edges of
		/// the ports that are passed.
		/// </summary>
		private void  ExpandInLayer(URS.QueueItem source)
		{
			// Reached only for items whose flags include Within, which here means starts flagged
			// All.
			int layer = source.Layer;
			int last = this.layerPorts[layer].Count;
			int start = source.Index;
			int next = source.Index + 1;

			// Left walk: starts at the port at position start, steps back with R and relaxes gaps
			// start down to 0. A gap's cost is the source cost plus the smaller of the summed FE
			// and summed VE of the ports passed, skipping the source's own port. Example: passing
			// ports with FE 2, VE 1 and FE 0, VE 3 gives min(2, 4) = 2.
			int upCount = 0;
			int downCount = 0;
			QEE cell = this.layerPorts[layer].LE;
			for (int i = 0; i < start; ++i)
			{
				cell = cell.T();
			}
			for (int index = start; index >= 0; --index)
			{
				URS.QueueItem item = this.GetItem(layer, index);
				KSE port = (KSE) cell.K;
				if ((object) port != (object) source.Port)
				{
					upCount += port.FE;
					downCount += port.VE;
				}
				this.Relax(source, item, source.Cost + System.Math.Min(upCount, downCount));
				cell = cell.R();
			}

			// Right walk: starts again at the port at position start, steps forward with T and
			// relaxes gaps start + 1 to n using the same running minimum.
			upCount = 0;
			downCount = 0;
			cell = this.layerPorts[source.Layer].LE;
			for (int i = 0; i < next - 1; ++i)
			{
				cell = cell.T();
			}
			for (int index = next; index <= last; ++index)
			{
				URS.QueueItem item = this.GetItem(layer, index);
				KSE port = (KSE) cell.K;
				if ((object) port != (object) source.Port)
				{
					upCount += port.FE;
					downCount += port.VE;
				}
				this.Relax(source, item, source.Cost + System.Math.Min(upCount, downCount));
				cell = cell.T();
			}
		}

		/// <summary>
		/// Finds the best gap in the given layer for a port with the given edges
		/// and inserts it there.
		/// </summary>
		private void  InsertPort(KSE port, DBE edges, int layer)
		{
			int bestIndex = 0;

			// With at least as many gaps as edges, one search runs per edge, from its far port
			// toward this layer, and each gap's cost is added to its Score. Otherwise one search
			// runs per gap, to the target items of all edges, and the summed target costs are
			// compared. Either way the number of searches is the smaller of the two counts.
			if (this.layerPorts[layer].Count + 1 >= edges.Count)
			{
				// A new step gives fresh gap items. Score survives Reset, so it is zeroed here
				// before it accumulates.
				this.searchStep++;
				for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
				{
					URS.QueueItem slot = this.GetItem(layer, index);
					// Every gap of the layer is a blocked target: the search counts it but does
					// not expand past it.
					slot.Flags = URS.QueueItem.Blocked | URS.QueueItem.Target;
					slot.Score = 0;
				}

				HG it = edges.HE();
				while (it.I)
				{
					ABE edge = (ABE) it.Z();
					KSE opposite = edge.W(port);
					URS.QueueItem start = this.CreateItem(edge, opposite);
					// The start may only move toward this layer, so paths stay monotone in layer
					// number.
					start.Flags = layer < start.Layer ? URS.QueueItem.Decreasing : URS.QueueItem.Increasing;
					this.Enqueue(start, 0);
					// Runs until all n + 1 gaps of the layer have been reached.
					this.Search(this.layerPorts[layer].Count + 1);

					for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
					{
						URS.QueueItem slot = this.GetItem(layer, index);
						slot.Score += slot.Cost;
					}

					// The next step resets the gap items, clearing Cost and Flags but keeping
					// Score, so the flags are set again here.
					this.searchStep++;
					for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
					{
						URS.QueueItem slot = this.GetItem(layer, index);
						slot.Flags = URS.QueueItem.Blocked | URS.QueueItem.Target;
					}
				}

				// The lowest summed Score wins. The strict comparison keeps the leftmost gap on
				// ties.
				int bestScore = this.GetItem(layer, bestIndex).Score;
				for (int index = 1; index < this.layerPorts[layer].Count + 1; ++index)
				{
					URS.QueueItem slot = this.GetItem(layer, index);
					if (slot.Score < bestScore)
					{
						bestScore = slot.Score;
						bestIndex = index;
					}
				}
			}
			else
			{
				int bestCost = System.Int32.MaxValue;
				bestIndex = -1;
				for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
				{
					this.searchStep++;
					// Target items for the far ends are made under the new step so this gap's
					// search can reach them.
					DBE targets = new IES(edges.Count);
					HG it = edges.HE();
					while (it.I)
					{
						ABE edge = (ABE) it.Z();
						KSE opposite = edge.W(port);
						URS.QueueItem target = this.GetTargetItem(edge, opposite);
						targets.M(target);
					}

					// The gap item itself is the start. It carries the default Both flags, so it
					// expands to both neighbouring layers.
					URS.QueueItem start = this.GetItem(layer, index);
					this.Enqueue(start, 0);
					this.Search(edges.Count);

					int cost = 0;
					HG targetIt = targets.HE();
					while (targetIt.I)
					{
						URS.QueueItem target = (URS.QueueItem) targetIt.Z();
						cost += target.Cost;
					}

					// Strict comparison keeps the first gap on ties.
					if (cost < bestCost)
					{
						bestCost = cost;
						bestIndex = index;
					}
				}
			}

			// The four-argument overload does the placement and routes the edges.
			this.InsertPort(port, layer, bestIndex, edges);
		}

		/// <summary>
		/// Finds the best layer between the given layers and the best gap within it
		/// for a port with the given edges and inserts it there.
		/// </summary>
		private void  InsertPort(KSE port, DBE edges, int firstLayer, int lastLayer)
		{
			// A port without edges goes to the end of firstLayer. Index n + 1 is past the last
			// position, which the three-argument overload treats as an append.
			if (edges == null || edges.Count < 1)
			{
				this.graph.OE(port);
				this.InsertPort(port, firstLayer, this.layerPorts[firstLayer].Count + 1);
				return;
			}
			if (firstLayer == lastLayer)
			{
				this.InsertPort(port, edges, firstLayer);
				return;
			}
			if (firstLayer > lastLayer)
			{
				this.InsertPort(port, edges, lastLayer, firstLayer);
				return;
			}

			// Every gap of every layer in the range is a candidate. Its Score is zeroed here and
			// later summed over the edges.
			int totalSlots = 0;
			for (int layer = firstLayer; layer <= lastLayer; ++layer)
			{
				totalSlots += this.layerPorts[layer].Count + 1;
				for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
				{
					this.GetItem(layer, index).Score = 0;
				}
			}

			// Each weight is the one before it times slots × layerSpan, so search cost weighs
			// most, then a wrong direction, then sharing the far port's layer, then plain
			// distance. Example: 2 edges over 3 layers give slots = 3 and layerSpan = 3, so
			// sameLayerWeight = 9, directionWeight = 81 and costWeight = 729.
			int slots = edges.Count + 1;
			int unitWeight = 1;
			int layerSpan = lastLayer - firstLayer + 1;
			int stepWeight = 1;
			int sameLayerWeight = stepWeight * slots * layerSpan;
			int directionWeight = sameLayerWeight * slots * layerSpan;
			int costWeight = layerSpan * slots * directionWeight;

			this.searchStep++;
			int[] layerPenalties = new int[lastLayer - firstLayer + 1];
			HG it = edges.HE();
			while (it.I)
			{
				ABE edge = (ABE) it.Z();
				KSE opposite = edge.W(port);
				int oppositeLayer = this.layerInfo.T(opposite).M;
				bool oppositeIsSource = (object) opposite == (object) edge.O;
				// An edge leaving the far port prefers the layer just after it, and an edge
				// entering it prefers the layer just before. A preferred layer outside the range
				// is clamped to just past the nearer end.
				int preferredLayer = oppositeIsSource ? oppositeLayer + 1 : oppositeLayer - 1;
				if (preferredLayer < firstLayer)
				{
					preferredLayer = firstLayer - 1;
				}
				else if (preferredLayer > lastLayer)
				{
					preferredLayer = lastLayer + 1;
				}

				// Example: the far port is the source and sits in layer 2, so preferredLayer is 3.
				// Candidate layer 5 adds 2, candidate layer 1 (distance -2) adds 2 +
				// directionWeight, and layer 2 adds sameLayerWeight.
				for (int layer = firstLayer; layer <= lastLayer; ++layer)
				{
					int distance = layer - preferredLayer;
					if (layer == oppositeLayer)
					{
						layerPenalties[layer - firstLayer] += sameLayerWeight;
					}
					else if (distance > 0)
					{
						if (oppositeIsSource)
						{
							layerPenalties[layer - firstLayer] += distance * stepWeight;
						}
						else
						{
							layerPenalties[layer - firstLayer] += distance + directionWeight;
						}
					}
					else if (distance < 0)
					{
						if (oppositeIsSource)
						{
							layerPenalties[layer - firstLayer] -= distance - directionWeight;
						}
						else
						{
							layerPenalties[layer - firstLayer] -= distance * stepWeight;
						}
					}
				}
			}

			// Second pass: one search per edge, from its far port over the whole range.
			it = edges.HE();
			while (it.I)
			{
				ABE edge = (ABE) it.Z();
				KSE opposite = edge.W(port);
				URS.QueueItem start = this.CreateItem(edge, opposite);
				int startLayer = start.Layer;

				for (int layer = firstLayer; layer <= lastLayer; ++layer)
				{
					// A range's end layer is blocked unless the start lies beyond it on that side,
					// so the search does not spread past the range. Gaps get the direction
					// pointing away from the start's layer, and gaps in the start's own layer
					// become blocked targets.
					sbyte blocked = (layer == firstLayer && startLayer >= firstLayer) || (layer == lastLayer && startLayer <= lastLayer)
						? URS.QueueItem.Blocked
						: URS.QueueItem.None;
					sbyte direction;
					if (layer > startLayer)
					{
						direction = URS.QueueItem.Target | URS.QueueItem.Increasing;
					}
					else if (layer < startLayer)
					{
						direction = URS.QueueItem.Target | URS.QueueItem.Decreasing;
					}
					else
					{
						direction = URS.QueueItem.Target | URS.QueueItem.Blocked;
					}

					for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
					{
						URS.QueueItem slot = this.GetItem(layer, index);
						slot.Flags = (sbyte) (direction | blocked);
					}
				}

				// A start below the range may only rise and one above may only fall. A start
				// inside may go both ways and along its own layer (All).
				if (startLayer < firstLayer)
				{
					start.Flags = URS.QueueItem.Increasing;
				}
				else if (startLayer <= lastLayer)
				{
					start.Flags = URS.QueueItem.All;
				}
				else
				{
					start.Flags = URS.QueueItem.Decreasing;
				}

				this.Enqueue(start, 0);
				// Runs until every gap in the range has been counted.
				this.Search(totalSlots);

				// Unreached gaps get Score MaxValue and are never raised again, which rules them
				// out for this port. Gaps in the start's own layer also gain one unit per gap of
				// distance: with the start at position 3, gap 0 adds 3, gaps 3 and 4 add nothing,
				// and gap 6 adds 2.
				for (int layer = firstLayer; layer <= lastLayer; ++layer)
				{
					for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
					{
						URS.QueueItem slot = this.GetItem(layer, index);
						if (slot.Cost == System.Int32.MaxValue)
						{
							slot.Score = System.Int32.MaxValue;
						}
						else if (slot.Score < System.Int32.MaxValue)
						{
							if (slot.Layer == startLayer)
							{
								if (slot.Index < start.Index)
								{
									slot.Score += (start.Index - slot.Index) * unitWeight;
								}
								else if (slot.Index > start.Index + 1)
								{
									slot.Score += (slot.Index - (start.Index + 1)) * unitWeight;
								}
							}
							slot.Score += slot.Cost * costWeight;
						}
					}
				}

				// Advancing the step makes the next edge's search reset the gap items, while Score
				// carries over.
				this.searchStep++;
			}

			// Adds the layer penalties to every reachable gap and takes the lowest total. Ties go
			// to the earliest layer, then the earliest gap.
			int bestScore = System.Int32.MaxValue;
			int bestIndex = 0;
			int bestLayer = 0;
			for (int layer = firstLayer; layer <= lastLayer; ++layer)
			{
				for (int index = 0; index < this.layerPorts[layer].Count + 1; ++index)
				{
					URS.QueueItem slot = this.GetItem(layer, index);
					if (slot.Score < System.Int32.MaxValue)
					{
						slot.Score += layerPenalties[layer - firstLayer];
						if (slot.Score < bestScore)
						{
							bestScore = slot.Score;
							bestIndex = index;
							bestLayer = layer;
						}
					}
				}
			}

			this.InsertPort(port, bestLayer, bestIndex, edges);
		}

		/// <summary>
		/// Inserts the port at the given position and routes its edges.
		/// </summary>
		private void  InsertPort(KSE port, int layer, int index, DBE edges)
		{
			// Registers the port with the graph (OE) and the layer object (I), then places it in
			// the working list.
			this.graph.OE(port);
			this.layers.R(layer).I(port);
			this.InsertPort(port, layer, index);

			IVC targets = new VAC();
			// One search from the placed port finds paths to all far ends at once.
			this.searchStep++;

			URS.QueueItem start = this.CreateItem(null, port);
			this.Enqueue(start, 0);
			// Both lets the start move to either neighbouring layer but not along its own layer.
			start.Flags = URS.QueueItem.Both;

			int targetCount = 0;
			HG it = edges.HE();
			while (it.I)
			{
				ABE edge = (ABE) it.Z();
				KSE opposite = edge.W(port);
				// An edge whose far end shares this layer gets no target and is later passed to
				// ApplyPath with a null path.
				if (this.layerInfo.T(opposite).M == layer)
				{
					continue;
				}

				URS.QueueItem target = this.GetTargetItem(edge, opposite);
				targetCount++;
				targets.D(opposite, target);
			}

			if (targetCount > 0)
			{
				this.Search(targetCount);
			}
			else
			{
				// With nothing to search for, the queued start is cleared so the next search
				// begins with an empty queue.
				this.queue.U();
			}

			// Edges are sorted before their dummies are placed. Each ApplyPath inserts ports and
			// shifts positions, so this order decides which edge's dummies go in first.
			System.Collections.IComparer comparer = new URS.EdgeComparer(this, port, layer, targets);
			TLE.Z(edges, comparer);

			it = edges.HE();
			while (it.I)
			{
				ABE edge = (ABE) it.Z();
				// targets is keyed by the far port, so edges to the same far port look up the same
				// entry.
				URS.QueueItem target = (URS.QueueItem) targets.M(edge.W(port));
				if (target == null)
				{
					this.ApplyPath(edge, null);
				}
				else
				{
					MBE path = this.BuildPath(target);
					this.ApplyPath(edge, path);
				}
			}
		}

		/// <summary>
		/// Routes an edge whose ports are both already placed.
		/// </summary>
		private void  RouteEdge(ABE edge)
		{
			this.edgeData.Q(edge);
			// Only edges whose ends both pass graph.PS are routed.
			if (this.graph.PS(edge.O) && this.graph.PS(edge.G))
			{
				KSE source = edge.O;
				KSE target = edge.G;
				// Example: a source in layer 1 and a target in layer 4 give delta 3 and a path
				// searched from source to target. Delta -3 searches from target to source. Deltas
				// -1 to 1 only call paths.ME and place no dummies.
				int layerDelta = this.layerInfo.T(target).M - this.layerInfo.T(source).M;
				if (layerDelta > 1)
				{
					MBE path = this.FindPath(edge, source, target);
					this.ApplyPath(edge, path);
					return;
				}
				if (layerDelta == 1 || layerDelta == 0 || layerDelta == -1)
				{
					this.paths.ME(edge);
					return;
				}

				MBE reversePath = this.FindPath(edge, target, source);
				this.ApplyPath(edge, reversePath);
			}
		}

		/// <summary>
		/// Inserts the dummy ports of the given path into the layers.
		/// </summary>
		private void  ApplyPath(ABE edge, MBE path)
		{
			// ME supplies the edge's segment list. When it is null, nothing is placed.
			UBE segments = this.paths.ME(edge);
			if (segments != null)
			{
				// Segment cells and path items are paired from the tail, both walking back with R.
				// Each segment's O port is inserted at its item's layer and gap, and the loop
				// stops at the head segment without placing its O. BuildPath orders path items by
				// rising layer number.
				QEE itemCell = path.TE;
				QEE segmentCell = segments.TE;
				while ((object) segmentCell != (object) segments.LE)
				{
					KSE dummy = ((ABE) segmentCell.K).O;
					URS.QueueItem item = (URS.QueueItem) itemCell.K;
					this.InsertPort(dummy, item.Layer, item.Index);
					segmentCell = segmentCell.R();
					itemCell = itemCell.R();
				}
			}
		}

		/// <summary>
		/// Searches the cheapest path for the edge between the given ports.
		/// </summary>
		private MBE FindPath(ABE edge, KSE from, KSE to)
		{
			// A fresh step makes the start, the target and the gap items belong to this search
			// alone.
			this.searchStep++;
			URS.QueueItem start = this.CreateItem(edge, from);
			URS.QueueItem target = this.GetTargetItem(edge, to);

			int targetLayer = target.Layer;
			// The target layer's gaps are blocked, so the search cannot pass that layer. Only the
			// target item carries Target, so Search(1) stops on it.
			for (int index = 0; index < this.layerPorts[targetLayer].Count + 1; index++)
			{
				URS.QueueItem slot = this.GetItem(targetLayer, index);
				slot.Flags = URS.QueueItem.Blocked;
			}

			start.Flags = targetLayer < start.Layer ? URS.QueueItem.Decreasing : URS.QueueItem.Increasing;
			this.Enqueue(start, 0);
			this.Search(1);
			return this.BuildPath(target);
		}

		/// <summary>
		/// Places the port in the given layer at the given index and shifts the
		/// following ports and their penalties.
		/// </summary>
		private void  InsertPort(KSE port, int layer, int index)
		{
			MBE portList = this.layerPorts[layer];
			// position starts at n, the position a port appended at the end would take.
			int position = portList.Count;

			// The layer will have n + 1 ports, so n + 2 gap entries must fit.
			if (this.items[layer].Length < portList.Count + 2)
			{
				this.GrowItems(layer, portList.Count + 2);
			}

			URS.QueueItem[] layerItems = this.items[layer];

			// An index at or beyond n appends the port, and no existing port moves.
			if (index >= position)
			{
				this.portCells.H(port, portList.I(port));
				this.portIndex.G(port, position);
				return;
			}

			// Walks from the tail, moving each port from position n - 1 down to index one place
			// right. The gap to its right takes over the penalties of the gap to its left.
			// Example: n = 5 and index = 2 renumber positions 4, 3 and 2 to 5, 4 and 3, and the
			// walk ends on the port at position 1.
			QEE cell = portList.TE;
			while (index < position)
			{
				this.portIndex.G(cell.K, position);
				if (position > 0 && layerItems[position - 1] != null)
				{
					URS.QueueItem previous = layerItems[position - 1];
					URS.QueueItem shifted = this.GetItem(layer, position);
					shifted.LowerPenalty = previous.LowerPenalty;
					shifted.UpperPenalty = previous.UpperPenalty;
				}
				position--;
				cell = cell.R();
			}

			// The new port goes right after the cell where the walk stopped, or at the front when
			// index is 0 and the walk ran off the head.
			if (cell != null)
			{
				this.portCells.H(port, portList.O(port, cell));
			}
			else
			{
				this.portCells.H(port, portList.V(port));
			}

			this.portIndex.G(port, index);
		}

		/// <summary>
		/// Returns a target item for the given port, stored behind the gap items of
		/// its layer.
		/// </summary>
		private URS.QueueItem GetTargetItem(ABE edge, KSE port)
		{
			int layer = this.layerInfo.T(port).M;
			// Skips entries already claimed under this step, so several targets of one search get
			// separate entries.
			int index = this.layerPorts[layer].Count + 1;
			URS.QueueItem[] layerItems = this.items[layer];
			while (index < layerItems.Length && layerItems[index] != null && layerItems[index].Step == this.searchStep)
			{
				index++;
			}

			// Reuses a stale item in that slot; otherwise a new item is made below. The Segment is
			// J when the port is the edge's O, otherwise O.
			if (index < layerItems.Length && layerItems[index] != null)
			{
				URS.QueueItem reused = layerItems[index];
				reused.Reset();
				reused.Port = port;
				reused.Step = this.searchStep;
				reused.Layer = layer;
				reused.Index = this.portIndex.J(port);
				reused.Cost = System.Int32.MaxValue;
				reused.Flags = URS.QueueItem.Blocked | URS.QueueItem.Target;
				if (edge != null && this.useSegments)
				{
					reused.Segment = (object) edge.O == (object) port ? this.layerInfo.L(edge).J : this.layerInfo.L(edge).O;
				}
				return reused;
			}

			URS.QueueItem item = this.CreateItem(null, port);
			item.Step = this.searchStep;
			item.Cost = System.Int32.MaxValue;
			item.Flags = URS.QueueItem.Blocked | URS.QueueItem.Target;
			if (index >= layerItems.Length)
			{
				// Grows the array to (index + 3) × 2 entries.
				this.GrowItems(layer, index + 3);
			}
			this.items[layer][index] = item;
			if (edge != null && this.useSegments)
			{
				item.Segment = (object) edge.O == (object) port ? this.layerInfo.L(edge).J : this.layerInfo.L(edge).O;
			}
			return item;
		}

		/// <summary>
		/// Enlarges the array that holds the items of the given layer.
		/// </summary>
		private void  GrowItems(int layer, int size)
		{
			// Allocates twice the requested size and copies the old entries to the same indices.
			URS.QueueItem[] grown = new URS.QueueItem[size * 2];
			System.Array.Copy(this.items[layer], 0, grown, 0, this.items[layer].Length);
			this.items[layer] = grown;
		}

		/// <summary>
		/// Collects the gap items on the way from the given item back to the start
		/// of the search.
		/// </summary>
		private MBE BuildPath(URS.QueueItem item)
		{
			// descending is true when the path climbs to higher layer numbers toward item. Items
			// found while walking back are then prepended, otherwise appended, so the list always
			// runs from low to high layer number.
			bool descending = item.Layer > item.Predecessor.Layer;
			MBE path = new MBE();
			// A gap item given as the end belongs to the path itself. A target item, which has a
			// port, does not.
			if (item.Port == null)
			{
				if (item.Step != this.searchStep)
				{
					throw new System.InvalidOperationException();
				}
				if (descending)
				{
					path.V(item);
				}
				else
				{
					path.I(item);
				}
			}

			URS.QueueItem current = item.Predecessor;
			// Collects every item between the end and the search start, which is the only item
			// with no predecessor and is left out. Each collected item must belong to the current
			// step and be a gap item, or InvalidOperationException is thrown.
			while (current != null && current.Predecessor != null)
			{
				if (current.Step != this.searchStep)
				{
					throw new System.InvalidOperationException();
				}
				if (current.Port != null)
				{
					throw new System.InvalidOperationException();
				}
				if (descending)
				{
					path.V(current);
				}
				else
				{
					path.I(current);
				}

				current = current.Predecessor;
				if (current.Step != this.searchStep)
				{
					throw new System.InvalidOperationException();
				}
			}

			return path;
		}

		/// <summary>
		/// Runs the search until the given number of target items has been reached.
		/// </summary>
		/// <returns>The last target item reached or <code>null</code>.</returns>
		private URS.QueueItem Search(int remaining)
		{
			// Items leave the IDC queue keyed by cost. A target counts toward remaining when
			// dequeued even if it is blocked, but blocked items are never expanded.
			while (!this.IsQueueEmpty())
			{
				URS.QueueItem item = this.Dequeue();
				if ((item.Flags & URS.QueueItem.Target) == URS.QueueItem.Target)
				{
					--remaining;
					if (remaining <= 0)
					{
						// Stopping early leaves items queued, so U empties the queue for the next
						// search.
						this.queue.U();
						return item;
					}
				}

				if ((item.Flags & URS.QueueItem.Blocked) == URS.QueueItem.Blocked)
				{
					continue;
				}

				// An item may expand along its layer and to either neighbouring layer, as its
				// flags allow.
				if ((item.Flags & URS.QueueItem.Within) == URS.QueueItem.Within)
				{
					this.ExpandInLayer(item);
				}
				if ((item.Flags & URS.QueueItem.Increasing) == URS.QueueItem.Increasing)
				{
					this.ExpandToLayer(item, item.Layer + 1);
				}
				if ((item.Flags & URS.QueueItem.Decreasing) == URS.QueueItem.Decreasing)
				{
					this.ExpandToLayer(item, item.Layer - 1);
				}
			}

			if (remaining <= 0)
			{
				return null;
			}
			// Throws if the queue runs dry before enough targets were reached.
			throw new System.InvalidOperationException("Could not find route to " + remaining + " items!");
		}

		/// <summary>
		/// Counts the edges crossed when moving from the source item to the target
		/// item and adds the source's penalty for the direction.
		/// </summary>
		private int ComputeCrossingScore(URS.QueueItem source, URS.QueueItem target)
		{
			// descending means the target lies in a lower-numbered layer.
			bool descending = target.Layer < source.Layer;
			int origin = source.Index;
			int crossings = 0;
			int balance = 0;

			// Walks the target layer's ports before the target's port, using AE/SE when descending
			// and IE/CE otherwise. An edge whose far end is at or after origin adds 1 to balance.
			// One before origin adds a crossing and lowers balance. The target's port must be in
			// this list, or the walk runs off the end.
			QEE cell = this.layerPorts[target.Layer].LE;
			while (cell.K != (object) target.Port)
			{
				if (descending)
				{
					for (ABE edge = ((KSE) cell.K).AE; edge != null; edge = edge.SE)
					{
						if (this.portIndex.J(edge.G) >= origin)
						{
							balance++;
						}
						else
						{
							crossings++;
							balance--;
						}
					}
				}
				else
				{
					for (ABE edge = ((KSE) cell.K).IE; edge != null; edge = edge.CE)
					{
						if (this.portIndex.J(edge.O) >= origin)
						{
							balance++;
						}
						else
						{
							crossings++;
							balance--;
						}
					}
				}
				cell = cell.T();
			}

			if (this.useSegments)
			{
				if (descending)
				{
					for (ABE edge = ((KSE) cell.K).AE; edge != null; edge = edge.SE)
					{
						int side = this.CompareSide(edge.O, edge, source.Index, target.Segment);
						if (side != 0)
						{
							crossings++;
						}
					}
				}
				else
				{
					for (ABE edge = ((KSE) cell.K).IE; edge != null; edge = edge.CE)
					{
						int side = this.CompareSide(edge.G, edge, source.Index, target.Segment);
						if (side != 0)
						{
							crossings++;
						}
					}
				}
			}

			// Ports after the target's port count an edge only when its far end lies before
			// origin.
			cell = cell.T();
			while (cell != null)
			{
				if (descending)
				{
					for (ABE edge = ((KSE) cell.K).AE; edge != null; edge = edge.SE)
					{
						if (this.portIndex.J(edge.G) < origin)
						{
							crossings++;
						}
					}
				}
				else
				{
					for (ABE edge = ((KSE) cell.K).IE; edge != null; edge = edge.CE)
					{
						if (this.portIndex.J(edge.O) < origin)
						{
							crossings++;
						}
					}
				}
				cell = cell.T();
			}

			// Example: one earlier port and one later port, each with an edge ending left of
			// origin, give crossings 2 and balance -1, so the score is 1 plus the source's lower
			// or upper penalty.
			int total = crossings + balance;
			int penalty = descending ? source.LowerPenalty : source.UpperPenalty;
			return total + penalty;
		}

		/// <summary>
		/// Tells on which side of the given index the edge leaves.
		/// </summary>
		private int CompareSide(KSE port, ABE edge, int index, RHE segment)
		{
			bool isSource = (object) port == (object) edge.O;
			TJC.NJC indices = this.portIndex;
			KSE opposite = isSource ? edge.G : edge.O;
			int oppositeIndex = indices.J(opposite);
			// offset is index minus the far end's position, or -1 when the two are equal.
			int offset = index == oppositeIndex ? -1 : index - oppositeIndex;
			RHE end = isSource ? this.layerInfo.L(edge).J : this.layerInfo.L(edge).O;

			int balance = 0;
			if (balance == 0)
			{
				return 0;
			}
			if (balance > 0)
			{
				return offset > 0 ? 0 : -1;
			}
			return offset < 0 ? 0 : 1;
		}

		/// <summary>
		/// Relaxes the gaps and target items of the given layer from the source item.
		/// </summary>
		private void  ExpandToLayer(URS.QueueItem source, int layer)
		{
			// Layers outside 0 to layerCount - 1 are skipped, so the outermost layers do not
			// expand beyond themselves.
			if (layer < 0 || layer >= this.items.Length)
			{
				return;
			}

			bool descending = layer < source.Layer;
			// Row r is the gap after the r-th port, with row 0 before all ports. Crossings holds a
			// running difference that the shift completes later.
			int row = 0;
			int origin = source.Index;
			this.GetItem(layer, row).Crossings = 0;
			row++;
			int shift = 0;
			int crossings = 0;

			// Per port: an edge ending left of origin raises shift and lowers the running count,
			// and one ending right raises it. Example: ports A and B with edges ending at 0 and 3,
			// and origin 2, give rows -1 after A and 0 after B, and shift 1.
			QEE cell = this.layerPorts[layer].LE;
			while (cell != null)
			{
				if (descending)
				{
					for (ABE edge = ((KSE) cell.K).AE; edge != null; edge = edge.SE)
					{
						int offset = this.portIndex.J(edge.G) - origin;
						if (offset < 0)
						{
							shift++;
							crossings--;
						}
						else if (offset > 0 || source.Port == null)
						{
							crossings++;
						}
					}
				}
				else
				{
					for (ABE edge = ((KSE) cell.K).IE; edge != null; edge = edge.CE)
					{
						int offset = this.portIndex.J(edge.O) - origin;
						if (offset < 0)
						{
							shift++;
							crossings--;
						}
						else if (offset > 0 || source.Port == null)
						{
							crossings++;
						}
					}
				}

				this.GetItem(layer, row).Crossings = crossings;
				cell = cell.T();
				row++;
			}

			// Adding shift gives each gap the number of edges it would cross: edges of earlier
			// ports ending right of origin plus edges of later ports ending left. In the example
			// above the gaps get 1, 0 and 1.
			int slotCount = this.layerPorts[layer].Count + 1;
			for (int index = 0; index < slotCount; ++index)
			{
				URS.QueueItem slot = this.GetItem(layer, index);
				slot.Crossings += shift;
				// The cost also adds the source's penalty toward the target layer and the slot's
				// penalty on the opposite side.
				if (descending)
				{
					this.Relax(source, slot, slot.Crossings + source.Cost + source.LowerPenalty + slot.UpperPenalty);
				}
				else
				{
					this.Relax(source, slot, slot.Crossings + source.Cost + source.UpperPenalty + slot.LowerPenalty);
				}
			}

			// Target items made for this search follow the gaps and share the current step, and
			// each is costed with ComputeCrossingScore. The scan ends at the first null or stale
			// entry.
			URS.QueueItem[] layerItems = this.items[layer];
			for (int index = slotCount; index < layerItems.Length && layerItems[index] != null; ++index)
			{
				if (layerItems[index].Step != this.searchStep)
				{
					break;
				}

				URS.QueueItem target = layerItems[index];
				int score = this.ComputeCrossingScore(source, target);
				this.Relax(source, target, source.Cost + score);
			}
		}

		/// <summary>
		/// Offers the target item the given cost over the source item.
		/// </summary>
		private void  Relax(URS.QueueItem source, URS.QueueItem target, int cost)
		{
			// An item already queued only takes a lower cost and the new predecessor.
			if (this.IsQueued(target))
			{
				if (cost < target.Cost)
				{
					this.UpdateCost(target, cost);
					target.Predecessor = source;
				}
			}
			else
			{
				// already settled in this search
				if (target.State == 2)
				{
					return;
				}

				this.Enqueue(target, cost);
				// An item still carrying both direction bits, the default after Reset, keeps only
				// the direction it was reached from. Example: reached from layer 3 into layer 2 it
				// gets Decreasing. An item in the source's own layer copies the source's direction
				// bits, so a path keeps one direction in layer number.
				if ((target.Flags & URS.QueueItem.Both) == URS.QueueItem.Both)
				{
					target.Flags &= ~URS.QueueItem.Both;
					int layerDelta = target.Layer - source.Layer;
					sbyte direction;
					if (layerDelta < 0)
					{
						direction = URS.QueueItem.Decreasing;
					}
					else if (layerDelta > 0)
					{
						direction = URS.QueueItem.Increasing;
					}
					else
					{
						direction = (sbyte) (source.Flags & URS.QueueItem.Both);
					}
					target.Flags = (sbyte) (target.Flags | direction);
				}
				target.Predecessor = source;
			}
		}

		private bool  IsQueueEmpty()
		{
			return this.queue.M;
		}

		private bool IsQueued(URS.QueueItem item)
		{
			return this.queue.Q(item);
		}

		private URS.QueueItem Enqueue(URS.QueueItem item, int cost)
		{
			// State 1 marks the item as queued. Dequeue sets 2 (settled), which Relax checks.
			this.queue.T(item, cost);
			item.Step = this.searchStep;
			item.State = 1;
			item.Cost = cost;
			return item;
		}

		private URS.QueueItem UpdateCost(URS.QueueItem item, int cost)
		{
			item.Cost = cost;
			// Stores the new cost, then lets the queue reposition the item with R.
			this.queue.R(item, cost);
			return item;
		}

		private URS.QueueItem Dequeue()
		{
			URS.QueueItem item = (URS.QueueItem) this.queue.V();
			item.State = 2;
			return item;
		}

		/// <summary>
		/// Returns the item of the given gap, allocating or resetting it for the
		/// current search.
		/// </summary>
		private URS.QueueItem GetItem(int layer, int index)
		{
			// Gap items are created lazily. Reset keeps Score, Layer and both penalties, so Score
			// can add up over several searches and penalties outlive each search.
			URS.QueueItem item = this.items[layer][index];
			if (item == null)
			{
				item = new URS.QueueItem();
				item.Reset();
				item.Layer = layer;
				item.Index = index;
				item.Step = this.searchStep;
				this.items[layer][index] = item;
			}
			else if (item.Step != this.searchStep)
			{
				item.Reset();
				item.Index = index;
				item.Step = this.searchStep;
			}
			return item;
		}

		/// <summary>
		/// Creates a new item for the given port.
		/// </summary>
		private URS.QueueItem CreateItem(ABE edge, KSE port)
		{
			// Port items are never stored in items, so each call makes a separate object. Segment
			// is J when the port is the edge's O, otherwise O.
			URS.QueueItem item = new URS.QueueItem();
			item.Reset();
			item.Port = port;
			item.Index = this.portIndex.J(port);
			item.Layer = this.layerInfo.T(port).M;
			item.Step = this.searchStep;
			if (edge != null && this.useSegments)
			{
				item.Segment = (object) edge.O == (object) port ? this.layerInfo.L(edge).J : this.layerInfo.L(edge).O;
			}
			return item;
		}

		public virtual System.Object P(int S)
		{
			return null;
		}

		public virtual System.Object L(int S)
		{
			return null;
		}

		public virtual System.Object L(int S, int P)
		{
			return null;
		}

		public virtual System.Object R()
		{
			return null;
		}

		public virtual System.Object T()
		{
			return null;
		}

		/// <summary>
		/// Flag bits: 1 and 2 are the two layer directions, 4 moves along the layer, 8 stops
		/// expansion and 16 counts toward Search's remaining. Both is 3 and All is 7.
		/// </summary>
		internal sealed class QueueItem
		{
			internal const sbyte Decreasing = 1;
			internal const sbyte Increasing = 2;
			internal const sbyte Within = 4;
			internal const sbyte Both = 3;
			internal const sbyte All = 7;
			internal const sbyte Blocked = 8;
			internal const sbyte Target = 16;
			internal const sbyte None = 0;
			internal const sbyte Up = 1;
			internal const sbyte Down = 2;

			/// <summary>
			/// Search generation this item belongs to. State is 0 when unseen, 1 when queued and 2
			/// when settled.
			/// </summary>
			internal int Step;
			internal sbyte State;
			internal int LowerPenalty;
			internal int UpperPenalty;
			internal int Layer;
			/// <summary>
			/// For a gap item, the gap number. For a port item, the port's position.
			/// </summary>
			internal int Index;
			internal KSE Port;
			internal RHE Segment;
			/// <summary>
			/// Scratch count filled in by ExpandToLayer.
			/// </summary>
			internal int Crossings;
			internal int Cost;
			/// <summary>
			/// Summed over several searches by the InsertPort overloads. Reset leaves it alone.
			/// </summary>
			internal int Score;
			internal URS.QueueItem Predecessor;
			/// <summary>
			/// Handle the IDC queue keeps for this item, read and written through
			/// QueueItemProvider.
			/// </summary>
			internal object QueueData;
			internal sbyte Flags = Both;

			/// <summary>
			/// Leaves Step, Layer, Index, Score and both penalties untouched.
			/// </summary>
			public void  Reset()
			{
				Port = null;
				Cost = System.Int32.MaxValue;
				State = 0;
				Predecessor = null;
				Flags = Both;
				Crossings = 0;
				Segment = null;
				QueueData = null;
			}

			public override System.String ToString()
			{
				return "QueueItem [" + Layer + ":" + Index + "] costs: " + Cost + " score: " + Score;
			}
		}

		internal sealed class Direction
		{
			internal const int Backward = 1;
			internal const int Forward = 2;

			internal int Value;
		}

		/// <summary>
		/// Only Q and H carry data: they read and write QueueData. The other members return fixed
		/// defaults or do nothing.
		/// </summary>
		internal sealed class QueueItemProvider : GBE, OBE
		{
			public System.Object Q(System.Object item)
			{
				return ((URS.QueueItem) item).QueueData;
			}

			public bool M(System.Object item)
			{
				return false;
			}

			public double D(System.Object item)
			{
				return 0.0;
			}

			public int J(System.Object item)
			{
				return 0;
			}

			public void H(System.Object item, System.Object value)
			{
				((URS.QueueItem) item).QueueData = value;
			}

			public void U(System.Object item, bool value)
			{
			}

			public void O(System.Object item, double value)
			{
			}

			public void G(System.Object item, int value)
			{
			}
		}

		/// <summary>
		/// Orders the edges of a port by the direction and the gap sequence of the
		/// paths found for them.
		/// </summary>
		internal sealed class EdgeComparer : System.Collections.IComparer
		{
			/// <summary>
			/// Caches each edge's gap sequence so BuildSequence runs once per edge per sort.
			/// </summary>
			private readonly IVC sequences;
			private readonly KSE port;
			private readonly IVC itemsByPort;
			private readonly int layer;
			private readonly URS owner;

			internal EdgeComparer(URS owner, KSE port, int layer, IVC itemsByPort)
			{
				this.owner = owner;
				this.sequences = new VAC();
				this.itemsByPort = itemsByPort;
				this.layer = layer;
				this.port = port;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				ABE first = (ABE) o1;
				ABE second = (ABE) o2;
				KSE firstTarget = first.W(port);
				KSE secondTarget = second.W(port);
				URS.QueueItem firstItem = (URS.QueueItem) itemsByPort.M(firstTarget);
				URS.QueueItem secondItem = (URS.QueueItem) itemsByPort.M(secondTarget);

				// Edges without a target item sort after those with one.
				if (firstItem == null)
				{
					return secondItem != null ? 1 : 0;
				}
				if (secondItem == null)
				{
					return -1;
				}

				// Edges whose far end lies in a lower-numbered layer sort first.
				bool firstDescending = firstItem.Layer < layer;
				bool secondDescending = secondItem.Layer < layer;
				if (firstDescending != secondDescending)
				{
					return firstDescending ? -1 : 1;
				}

				int[] firstSequence = (int[]) sequences.M(first);
				if (firstSequence == null)
				{
					sequences.D(first, firstSequence = BuildSequence(first));
				}
				int[] secondSequence = (int[]) sequences.M(second);
				if (secondSequence == null)
				{
					sequences.D(second, secondSequence = BuildSequence(second));
				}

				// Compares the sequences entry by entry. The first difference is decided by TLE.I
				// with the second edge's value given first. When one sequence is a prefix of the
				// other, the shorter one sorts first.
				int i = 0;
				while (i < firstSequence.Length && i < secondSequence.Length && firstSequence[i] == secondSequence[i])
				{
					i++;
				}

				if (i < firstSequence.Length)
				{
					return i < secondSequence.Length ? TLE.I(secondSequence[i], firstSequence[i]) : 1;
				}
				return i < secondSequence.Length ? -1 : 0;
			}

			/// <summary>
			/// Length equals the layer distance. The array is filled from its end with the target's
			/// port position and then the gap indices back toward the start. Example: a port in
			/// layer 2 and a far end in layer 5 give [gap in 3, gap in 4, position in 5].
			/// </summary>
			private int[] BuildSequence(ABE edge)
			{
				KSE opposite = edge.W(port);
				int layerDistance = System.Math.Abs(owner.layerInfo.T(port).M - owner.layerInfo.T(opposite).M);
				int[] sequence = new int[layerDistance];

				URS.QueueItem item = (URS.QueueItem) itemsByPort.M(edge.W(port));
				int i = sequence.Length - 1;
				while (item.Predecessor != null)
				{
					sequence[i] = item.Index;
					item = item.Predecessor;
					--i;
				}

				return sequence;
			}
		}
	}
}
