/*
 * Routes a given number of units from a source to a sink at minimum total cost, using successive
 * shortest paths with node potentials, and falls back to SXS when that fails. CE calls Compute,
 * which loads per-edge capacities from groups and costs and neighbour links from maps. Compute
 * then repeats three steps: FindShortestPaths builds a predecessor tree, the path's bottleneck is
 * pushed, and P raises costs around interval patterns in the flow. Any exception sends the same
 * arguments to SXS. Per-run arrays live in fields, so S(Graph) checks the last run's state.
 */
namespace A
{
	using zaldaNia.jalsaTro.Algorithms;
	
	
	internal class NXS : DGS
	{
		private Graph graph;
		
        public virtual string S()
        {
            return statistics.ToString();
        }
		
		/// <summary>
		/// Indexed by edge id (capacity, cost, flow, groups, previous, next) or by node id
		/// (distance, potential); all of them are reallocated on each Compute.
		/// </summary>
		private int[] capacity;
		private int[] cost;
		private int[] distance;
		private int[] potential;
		private int[] flow;
		private LWS[] groups;
		private int edgeCount;
		private int nodeCount;
		private Statistics statistics;
		private KMC queue;
		private IEE labels;
		private IES settled;
		private IES intervals;
		private ABE[] previous;
		private ABE[] next;
		/// <summary>
		/// Two levels of four slots each, holding the bounds of the flowing runs that P records.
		/// </summary>
		private ABE[][] intervalStart;
		private ABE[][] intervalEnd;

        public NXS() {
            statistics = new Statistics();
        }

		/// <summary>
		/// Labels are read only to build log and exception text: in FindShortestPaths when a
		/// reduced cost is negative, and in S(Graph). Set them before those paths can run.
		/// </summary>
		virtual public void S(IEE S)
		{
			labels = S;
		}
		
		virtual public int CE(zaldaNia.jalsaTro.Algorithms.Graph S, KSE P, KSE L, XBE T, XBE R, int K, IES F, IES V, XBE I, XBE Z)
		{
			try
			{
				return Compute(S, P, L, T, R, K, F, V, I, Z);
			}
			catch (System.Exception)
			{
				// On any failure the same inputs go to SXS, so callers still get a cost and a
				// filled result map.
				return (new SXS()).CE(S, P, L, T, R, K, F, V, I, Z);
				
			}
		}
		
		// This method computes the min cost flow and returns the cost of this flow
		private int Compute(zaldaNia.jalsaTro.Algorithms.Graph network, KSE source, KSE sink, XBE costs, XBE result, int units, IES groupList, IES intervalList, XBE nextMap, XBE previousMap)
		{
			edgeCount = network.SS;
			nodeCount = network.BS;
			graph = network;
			
			capacity = new int[edgeCount];
			cost = new int[edgeCount];
			distance = new int[nodeCount];
			
			groups = new LWS[edgeCount];
			potential = new int[nodeCount];
			flow = new int[edgeCount];
			object[] predecessor = new object[nodeCount];
			int[] residual = new int[edgeCount];
			previous = new ABE[edgeCount];
			next = new ABE[edgeCount];
			intervalStart = new[]{new ABE[4], new ABE[4]};
			intervalEnd = new[]{new ABE[4], new ABE[4]};

			intervals = intervalList;
			settled = new IES(network.BS);
			
			statistics.Reset();
			
			queue = new ZMC(network);
			// Every edge of a group takes the group's capacity P(). An edge outside all groups
			// keeps a null group and fails as soon as the search reaches it; CE then falls back.
			for (int i = 0; i < groupList.get_Count(); i++)
			{
				LWS g = (LWS) groupList.NS(i);
				YBE eg = g.T();
				while (eg.O)
				{
					ABE cm = eg.PE;
					int id = cm.U;
					groups[id] = g;
					capacity[id] = g.P();
					if (capacity[id] < 0)
					{
						throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("found negative capacity");
					}
					eg.G();
				}
			}
			
			// number of units that are not yet connected
			int remaining = units;
			// Residual starts at full capacity; cost, previous and next are copied from the maps
			// by edge id.
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				int id = edge.U;
				cost[id] = costs.J(edge);
				residual[id] = capacity[id];
				previous[edge.U] = (ABE) previousMap.Q(edge);
				next[edge.U] = (ABE) nextMap.Q(edge);
				edges.G();
			}
			
			// The algorithm terminates when all units are routed.
			QX checker = QX.EE(graph);
			while (remaining >= 1)
			{
				checker.O();
				statistics.Augmentations++;
				FindShortestPaths(source, sink, cost, residual, flow, predecessor);
				
				// Determine the maximum amount of units added to the path
				int maxUnits = remaining;
				KSE x = sink;
				// Walks the predecessor tree back from the sink. A null entry means the sink was
				// not reached, and that throws here.
				while (x != source)
				{
					object entry = predecessor[x.U];
					if (!(entry is ABE))
					{
						throw new System.Exception("Unknown predecesor type !");
					}
					ABE edge = (ABE) entry;
					int edgeID = edge.U;
					int available;
					// Entering x through the edge's target means a forward edge, limited by
					// residual capacity and by the group's K less its V. Otherwise the edge is
					// used backward, and only its current flow can be undone.
					if (x == edge.G)
					{
						available = System.Math.Min(residual[edgeID], groups[edgeID].K - groups[edgeID].V);
						x = edge.O;
					}
					else
					{
						available = flow[edgeID];
						x = edge.G;
					}
					if (available < maxUnits)
					{
						maxUnits = available;
					}
				}
				
				// Augment units through the path
				
				x = sink;
				// Forward edges gain flow and also add to their group's V, so K acts as a limit
				// shared by all edges of the group.
				while (x != source)
				{
					ABE cm = (ABE) predecessor[x.U];
					int tn = cm.U;
					
					if (x == cm.G)
					{
						flow[tn] += maxUnits;
						groups[tn].V += maxUnits;
						residual[tn] -= maxUnits;
						x = cm.O;
					}
					else
					{
						flow[tn] -= maxUnits;
						residual[tn] += maxUnits;
						x = cm.G;
					}
				}
				
				remaining -= maxUnits;
				// P runs after every augmentation, so the next search already sees any raised
				// costs.
				P();
			}
			
			// Re-translate the flow values to something desired
			
			int totalCost = 0;
			YBE all = graph.ZS();
			while (all.O)
			{
				ABE edge = all.PE;
				int id = edge.U;
				totalCost += flow[id] * cost[id];
				result.G(edge, flow[id]);
				all.G();
			}

			statistics.Stop();
			
			return totalCost;
		}
		
		/// <summary>
		/// Dijkstra on reduced costs: a neighbour's label is this node's distance plus its
		/// potential, minus the neighbour's potential, plus the edge cost when going forward or
		/// minus it when going backward. A distance of int.MaxValue marks an unreached node and
		/// selects insert rather than decrease-key.
		/// </summary>
		private void FindShortestPaths(KSE source, KSE target, int[] edgeCost, int[] residual, int[] edgeFlow, object[] predecessor)
		{
			queue.H();
			
			for (int i = 0; i < nodeCount; i++)
			{
				distance[i] = int.MaxValue;
				predecessor[i] = null;
			}
			
			settled.Clear();
			distance[source.U] = 0;
			queue.Q(source, 0);
			
			while (!queue.I)
			{
				statistics.ExtractMins++;
				KSE b = queue.D();
				int cn = b.U;
				settled.M(b);
				
				// Stops once the target is extracted; nodes still in the queue are not settled and
				// keep their potentials.
				if (target == b)
				{
					break;
				}
				
				int reduced = distance[cn] + potential[cn];
				
				// deal with out edges
				ABE cq = b.AE;
				while (cq != null)
				{
					int bs = cq.U;
					// A forward edge is usable while it has residual capacity and its group is
					// still below K.
					if (residual[bs] >= 1 && groups[bs].V < groups[bs].K)
					{
						KSE opposite = cq.G;
						int oppositeId = opposite.U;
						int compare = reduced - potential[oppositeId] + edgeCost[bs];
						
						if (compare < distance[oppositeId])
						{
							if (distance[oppositeId] != int.MaxValue)
							{
								// A negative reduced cost is only logged and not queued, yet
								// distance and predecessor still record it.
								if (compare >= 0)
								{
									queue.J(opposite, compare);
								}
								else
								{
									HDC.T("decrease: Out edges smaller 0: " + labels.Q(b) + " -> " + labels.Q(opposite) + " : " + compare);
								}
							}
							else
							{
								if (compare >= 0)
								{
									queue.Q(opposite, compare);
								}
								else
								{
									HDC.T("insert: Out edges smaller 0: " + labels.Q(b) + " -> " + labels.Q(opposite) + " : " + compare);
								}
							}
							distance[oppositeId] = compare;
							predecessor[oppositeId] = cq;
						}
					}
					cq = cq.SE;
				}

				// deal with in edges
				ABE cu = b.IE;
				while (cu != null)
				{
					int bu = cu.U;
					// A backward edge needs flow to undo, and is used only when the CE value of
					// its group's edge cursor is at most 1.
					if (edgeFlow[bu] >= 1 && groups[bu].T().CE <= 1)
					{
						KSE opposite = cu.O;
						int oppositeId = opposite.U;
						int compare = reduced - potential[oppositeId] - edgeCost[bu];
						
						// Unlike forward edges, a negative backward label is logged and still
						// queued.
						if (compare < 0)
						{
							HDC.T("In edges smaller 0: " + compare);
						}
						
						if (compare < distance[oppositeId])
						{
							if (distance[oppositeId] != int.MaxValue)
							{
								queue.J(opposite, compare);
							}
							else
							{
								queue.Q(opposite, compare);
							}
							distance[oppositeId] = compare;
							predecessor[oppositeId] = cu;
						}
					}
					cu = cu.CE;
				}
			}
			
			// Each settled node's potential gains its distance less the target's; for example,
			// distance 3 with target distance 7 lowers the potential by 4. A target distance of 0
			// leaves all potentials unchanged.
			int targetDistance = distance[target.U];
			if (targetDistance == 0)
			{
				return;
			}
			
			for (int i = 0; i < settled.get_Count(); i++)
			{
				int id = ((KSE) settled.NS(i)).U;
				potential[id] += distance[id] - targetDistance;
			}
		}
		
		/// <summary>
		/// Returns the other edge of the group: the first entry of S() unless that entry is this
		/// edge, in which case the second.
		/// </summary>
		private ABE Opposite(ABE edge)
		{
			var endpoints = groups[edge.U].S();
			if (endpoints[0] != edge)
				return endpoints[0];
			return endpoints[1];
		}
		
		/// <summary>
		/// For each interval list, looks for runs of flow around the cyclic next/previous order.
		/// When exactly four pairs are found, it sets the cost of the partner edges inside them to
		/// 10000.
		/// </summary>
		public virtual void P()
		{
			for (int i = 0; i < intervals.get_Count(); i++)
			{
				IES interval = (IES) intervals.NS(i);
				if (interval.get_Count() == 0)
				{
					continue;
				}
				
				LWS lws = (LWS) interval.NS(0);
				ABE edge = lws.T().PE;
				ABE start = null;
				ABE last = null;
				int steps = 0;
				// Walks backward from the first group's first edge, for at most the list size plus
				// three steps. Once a flowing edge has been seen, the first edge whose partner
				// carries flow makes that partner the start.
				do
				{
					if (flow[edge.U] > 0)
					{
						last = edge;
					}
					if (last != null && flow[Opposite(edge).U] > 0)
					{
						start = Opposite(edge);
					}
					edge = previous[edge.U];
					steps++;
				}
				while (start == null && steps < interval.get_Count() + 3);
				
				if (start == null)
				{
					continue;
				}
				
				int count = 0;
				intervalStart[0][0] = start;
				intervalEnd[0][0] = start;
				int level = 0;
				ABE cu = next[start.U];
				// Circles once through next until it returns to start, so next must form a cycle
				// through start. At level 0, cu is checked as closing and its partner as opening;
				// at level 1 the roles are reversed. Each flowing opening flips the level, and
				// leaving level 1 moves to the next slot.
				while (cu != start)
				{
					ABE closing;
					ABE opening;
					if (level != 0)
					{
						opening = cu;
						closing = Opposite(cu);
					}
					else
					{
						closing = cu;
						opening = Opposite(cu);
					}
					
					if (flow[closing.U] > 0)
					{
						intervalEnd[level][count] = closing;
					}
					
					if (flow[opening.U] > 0)
					{
						count += level;
						// Slots run from 0 to 3; a fifth pair throws, and CE then falls back to
						// SXS.
						if (count > 3)
						{
							throw new System.Exception("Too many intervals !!!!");
						}
						level = 1 - level;
						intervalStart[level][count] = opening;
						intervalEnd[level][count] = opening;
					}
					
					cu = next[cu.U];
				}
				
				// Costs change only when all four slots were filled.
				if (count != 3)
				{
					continue;
				}
				
				for (int j = 0; j < 4; j++)
				{
					// Level 0 runs are walked forward from start to end, and level 1 runs backward
					// from end to start; both walks stop before reaching the far bound.
					ABE e = intervalStart[0][j];
					while (e != intervalEnd[0][j])
					{
						cost[Opposite(e).U] = 10000;
						e = next[e.U];
					}
					
					e = intervalEnd[1][j];
					while (e != intervalStart[1][j])
					{
						cost[Opposite(e).U] = 10000;
						e = previous[e.U];
					}
				}
			}
		}
		
		/// <summary>
		/// Checks every edge of the given graph against the arrays of the last Compute. Flow must
		/// lie between 0 and capacity; otherwise the method logs and throws.
		/// </summary>
		virtual public void S(zaldaNia.jalsaTro.Algorithms.Graph S)
		{
			HDC.T("");
			HDC.T("Check invariant");
			
			YBE edges = S.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				string description = labels.Q(edge.O) + " -> " + labels.Q(edge.G);
				int id = edge.U;
				
				if (flow[id] < 0)
				{
					HDC.T("Negative flow");
					throw new System.Exception("Negative flow: " + description);
				}
				
				if (flow[id] > capacity[id])
				{
					HDC.T("Flow > capacity");
					throw new System.Exception("flow > capacity: " + description);
				}
			
				edges.G();
			}
		}
        /// <summary>
        /// Counts augmentations and queue extractions and keeps the elapsed time as text. Reset
        /// runs at the start of each Compute and Stop at its end, so after a failed run the time
        /// stays "0".
        /// </summary>
        private class Statistics {

            internal Statistics() {
                this.timer = new PNS();
            }
            private string time;
            private PNS timer;
            virtual public void Reset() {
                this.Augmentations = 0;
                this.ExtractMins = 0;
                this.time = "0";
                this.timer.P();
                this.timer.V();
            }
            virtual public void Stop() {
                this.time = this.timer.ToString();
            }
            public override string ToString() {
                return "\nMinCostFlow-Statistics:\n   Time: " + this.time + "\n   Augmentations : " + this.Augmentations + "\n   ExtractMins: " + this.ExtractMins;
            }
            internal int Augmentations;
            internal int ExtractMins;
        }
	}
}
