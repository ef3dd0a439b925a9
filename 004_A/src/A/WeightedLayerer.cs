using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A
{
	/// <summary> Layerer that removes the cycles of a graph, optionally with an edge weight based
	/// heuristic, and assigns the layers by weighted longest paths, one connected component at a time.
	/// </summary>
	public class WeightedLayerer : PNE, RNE
	{
		virtual public bool WeightedCycleRemoval
		{
			get
			{
				return weightedCycleRemoval;
			}
			
			set
			{
				weightedCycleRemoval = value;
			}
			
		}
		
		virtual public long MaximumDuration
		{
			get
			{
				return maximumDuration;
			}
			
			set
			{
				maximumDuration = value;
			}
			
		}
		
		
		private const double Epsilon = 0.001;
		private long maximumDuration;
		protected OBE edgeWeights;
		protected object weightDpKey;
		private bool weightedCycleRemoval;
		
		public WeightedLayerer():this(null)
		{
		}
		
		public WeightedLayerer(object weightDpKey)
		{
			maximumDuration = System.Int64.MaxValue;
			this.weightDpKey = weightDpKey;
		}
		
		/// <summary>
		/// Uses the data provider registered under the weight key as edge weights; without a key
		/// the weights stay null and the layering step receives null.
		/// </summary>
		public virtual int Assign(FZE graph, IEE layer, UBE reversedEdges)
		{
			if (weightDpKey != null)
			{
				return Assign(graph, layer, reversedEdges, graph.RE(weightDpKey));
			}
			else
			{
				return Assign(graph, layer, reversedEdges, null);
			}
		}

		public virtual int Assign(FZE graph, IEE layer, UBE reversedEdges, OBE weights)
		{
			edgeWeights = weights;
			bool weighted = WeightedCycleRemoval;
			IEE lastEdgeMap;
			XBE costs;
			if (weighted)
			{
				lastEdgeMap = graph.XS();
				costs = graph.BC();
			}
			else
			{
				lastEdgeMap = null;
				costs = null;
			}
			// Maps created here are disposed after the loop, and the cost and representative maps
			// exist only when weighted cycle removal is on.
			IEE componentMap = graph.XS();
			int componentCount = PEE.S((Graph)graph, componentMap);
			VDC componentHider = new VDC(graph, componentMap);
			int layerCount = 0;
			for (int i = 0; i < componentCount; i++)
			{
				// Shows only component i, so cycle removal and layering see one component at a
				// time; the hider is restored after the loop.
				componentHider.Q(i);
				HDC.T(this, "Make acyclic");
				RemoveCycles(graph, reversedEdges, lastEdgeMap, costs);
				HDC.T(this, "Assign layers");
				// Layers of all components start at zero, so the result is the largest count of
				// any component, not their sum.
				layerCount = System.Math.Max(layerCount, WeightedLayering((Graph)graph, layer));
				HDC.T(this, "done");
			}
			componentHider.G();
			graph.EC(componentMap);
			if (weighted)
			{
				graph.SC(costs);
				graph.EC(lastEdgeMap);
			}
			return layerCount;
		}
		
		private void  RemoveCycles(FZE graph, UBE reversedEdges, IEE lastEdgeMap, XBE costs)
		{
			if (WeightedCycleRemoval)
			{
				RemoveCyclesWeighted(graph, reversedEdges, lastEdgeMap, costs);
			}
			else
			{
				MakeAcyclic(graph, reversedEdges);
			}
		}
		
		private void  RemoveCyclesWeighted(FZE graph, UBE reversedEdges, IEE lastEdgeMap, XBE costs)
		{
			// With fewer than two nodes or edges there is no cycle that reversing could break, so
			// nothing is reversed.
			if (graph.SS < 2 || graph.BS < 2)
			{
				return;
			}
			KDC hider = new KDC(graph);
			// Merges parallel edges: the first edge seen from a node to a target becomes the
			// representative, later ones are hidden and add their cost to it. Two edges of cost 1
			// give the representative a cost of 2.
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				for (YBE edges = node.JE(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					// Self-loops are hidden here and never land in the reversed list.
					if (edge.BE)
					{
						hider.J(edge);
						continue;
					}
					ABE representative = (ABE) lastEdgeMap.Q(edge.G);
					// The stored representative counts only if it leaves this node; an entry left
					// by another source node is overwritten instead.
					if (representative != null && (object) representative.O == (object) node)
					{
						double edgeCost = costs.D(representative);
						costs.O(representative, edgeCost + GetEdgeCost(edge));
						// Records the representative for a hidden duplicate, so the duplicate is
						// reversed together with it below.
						costs.H(edge, representative);
						hider.J(edge);
					}
					else
					{
						lastEdgeMap.H(edge.G, edge);
						costs.O(edge, GetEdgeCost(edge));
					}
				}
			}
			IAC reversed = new IAC();
			// Up to 500 nodes the cost-based heuristic runs; larger graphs use the other routine
			// with the same costs.
			if (graph.SS <= 500)
			{
				MarkFeedbackEdges((Graph)graph, new SetDataAcceptor(reversed), costs);
			}
			else
			{
				VBE.S((Graph)graph, new SetDataAcceptor(reversed), (OBE) costs);
			}
			// Restores the hidden duplicates before reversing, so each duplicate whose
			// representative was chosen is reversed too.
			hider.Q();
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				if (reversed.Contains(edge) || reversed.Contains(costs.Q(edge)))
				{
					graph.UE(edge);
					reversedEdges.M(edge);
				}
			}
		}
		
		/// <summary>
		/// Breaks cycles by cost: on each cycle found, its cheapest remaining cost is subtracted
		/// from every edge, and edges dropping below Epsilon are hidden. Costs 3, 1 and 2 leave 2,
		/// 0 and 1, so the second edge is removed.
		/// </summary>
		private static void  MarkFeedbackEdges(Graph graph, XBE reversedMarks, OBE weights)
		{
			// An acyclic graph needs no reversal, so the marks are left untouched.
			if (CEE.S(graph))
			{
				return;
			}
			KDC hider = new KDC(graph);
			XBE costs = TJC.R();
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				costs.O(edge, weights.D(edge));
				reversedMarks.U(edge, false);
				// Self-loops are always marked, and hidden so they never count as cycles.
				if (edge.BE)
				{
					hider.J(edge);
					reversedMarks.U(edge, true);
				}
			}
			UBE removedEdges = new UBE();
			UBE graphCycle;
			while (!(graphCycle = VBE.L(graph, true)).G)
			{
				// Epsilon rather than zero absorbs rounding left after repeated subtractions.
				double minCost = System.Double.MaxValue;
				for (YBE cycleEdges = graphCycle.DS(); cycleEdges.O; cycleEdges.G())
				{
					double edgeCost = costs.D(cycleEdges.PE);
					if (edgeCost < minCost)
					{
						minCost = edgeCost;
					}
				}
				for (YBE cycleEdges = graphCycle.DS(); cycleEdges.O; cycleEdges.G())
				{
					ABE edge = cycleEdges.PE;
					double remainingCost = costs.D(edge) - minCost;
					costs.O(edge, remainingCost);
					if (remainingCost < Epsilon)
					{
						hider.J(edge);
						removedEdges.M(edge);
					}
				}
			}
			// Tries to restore the heaviest removed edges first; an edge stays removed and marked
			// only if putting it back would make the graph cyclic again.
			removedEdges.XE(new DescendingWeightComparer(weights));
			for (YBE edges = removedEdges.DS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				hider.O(edge);
				if (!CEE.S(graph))
				{
					hider.J(edge);
					reversedMarks.U(edge, true);
				}
			}
			hider.Q();
		}
		
		/// <summary> Callback for cost calculation.
		/// </summary>
		/// <returns> the cost of reversing the given edge, 1 by default
		/// </returns>
		/// <param name="edge">current edge
		/// </param>
		protected virtual double GetEdgeCost(ABE edge)
		{
			return 1;
		}

		/// <summary> Removes the cycles of the given graph and assigns the layers of its nodes.
		/// </summary>
		/// <param name="graph">The graph which should be layered.
		/// </param>
		/// <param name="layer"> Stores for each node the corresponding layer.
		/// </param>
		/// <param name="reversedEdges">receives the edges that were reversed
		/// </param>
		/// <param name="weights">the edge weights
		/// </param>
		/// <returns> The number of layers.
		/// </returns>
		[System.Obsolete("Use zaldaNia.jalsaTro.Layout.Hierarchic.WeightedLayerer.AssignNodeLayer(zaldaNia.jalsaTro.Layout.LayoutGraph,zaldaNia.jalsaTro.Algorithms.INodeMap,zaldaNia.jalsaTro.Algorithms.EdgeList,zaldaNia.jalsaTro.Algorithms.IDataProvider) instead. This method does not support graphs that have several disjoint graph components nor the edge weight based cycle removal heuristic.")]
		public virtual int Assign(Graph graph, IEE layer, UBE reversedEdges, OBE weights)
		{
			edgeWeights = weights;
			
			HDC.T(this, "Make acyclic");
			
			MakeAcyclic(graph, reversedEdges);
			HDC.T(this, "Assign layers");
			
			int numLayers = WeightedLayering(graph, layer);
			
			HDC.T(this, "done");
			
			return numLayers;
		}
		
        /// <summary>
        /// This method removes the cycles from the given graph.
        /// If the graph was cyclic, the list parameter will
        /// contain those edges that had to be reversed in order to make
        /// the given graph cycle free.
        /// </summary>
        /// <param name="graph">Graph whose cycles should be removed</param>
        /// <param name="reversedEdges">receives the reversed edges</param>
        public virtual void MakeAcyclic(FZE graph, UBE reversedEdges)
        {
            this.MakeAcyclic((Graph)graph, reversedEdges);
        }
		
        public virtual void  MakeAcyclic(Graph graph, UBE reversedEdges)
        {
            // Marks are indexed by edge index, so the array holds one entry per edge.
            XBE cycleEdges = TJC.P(new bool[graph.ES]);
            VBE.P(graph, cycleEdges);
			
            for (YBE edges = graph.ZS(); edges.O; edges.G())
            {
                ABE cycleEdge = edges.PE;
                if (!cycleEdges.M(cycleEdge))
                    continue;

                // Reverses the edge in place; callers get it in reversedEdges so they can restore
                // its direction later.
                graph.UE(cycleEdge);

				reversedEdges.M(cycleEdge);
			}
		}
		
        public virtual int WeightedLayering(Graph graph, IEE layer)
        {
            return OSE.S(graph, layer, edgeWeights, null, maximumDuration);
        }

	    /// <summary> Assigns each node the longest weighted path that leads to it
		/// and returns the number of layers.
		/// </summary>
		public virtual int LongestPathLayering(Graph graph, IEE layer)
		{
            // Visits nodes in the order of this list, so a node's layer is final before its
            // outgoing edges push their targets.
            VSE nodes = ISE.P(graph);
            nodes.WE();

            for (REE it = nodes.OS(); it.O; it.G())
            {
                layer.G(it.RE, 0);
            }

            int maxLayer = 0;
            for (REE it = nodes.OS(); it.O; it.G())
            {
                KSE node = it.RE;
                int nodeLayer = layer.J(node);
                if (nodeLayer > maxLayer)
                {
                    maxLayer = nodeLayer;
                }

                for (YBE edges = node.JE(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    // Each target moves down to at least its source layer plus the edge weight,
                    // giving the longest weighted path.
                    if (nodeLayer + edgeWeights.J(edge) > layer.J(edge.G))
                    {
                        layer.G(edge.G, nodeLayer + edgeWeights.J(edge));
                    }
                }
            }
            // Layers are zero-based, so the count is the highest layer plus one.
            return maxLayer + 1;
        }
        
        
        /// <summary>
		/// Moves nodes with at least as many outgoing as incoming edges
		/// down towards their successors.
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="layer"></param>
		/// <param name="maxLayer">not exceeded</param>
		protected virtual void DownShiftNodes(Graph graph, IEE layer, int maxLayer)
		{
			// Each node is bucketed by layer; buckets are scanned upward from the second-to-last,
			// so successors are placed before their predecessors move.
			MBE[] reversedBuckets = new MBE[maxLayer + 1];
			for (int i = 0; i <= maxLayer; i++)
				reversedBuckets[i] = new MBE();
			
            for (REE nodes = graph.IS(); nodes.O; nodes.G())
            {
                reversedBuckets[layer.J(nodes.RE)].I(nodes.RE);
            }

            for (int i = maxLayer - 1; i >= 0; i--)
            {
                MBE bucket = reversedBuckets[i];
                for (JU cells = bucket.JE(); cells.O; cells.G())
                {
                    KSE node = (KSE) cells.SE;
                    // Nodes without outgoing edges have no successor to move towards.
                    if (node.VE == 0)
                    {
                        continue;
                    }

                    // The target is the lowest layer that still keeps every outgoing edge at least
                    // its weight long, capped at maxLayer.
                    int min = maxLayer;
                    for (YBE outIt = node.JE(); outIt.O; outIt.G())
                    {
                        min = System.Math.Min(min, layer.J(outIt.PE.G) - edgeWeights.J(outIt.PE));
                    }

                    // Moves only nodes whose outgoing count is at least their incoming count;
                    // moving down shortens outgoing edges more than it lengthens incoming ones.
                    if (min > layer.J(node) && node.VE >= node.FE)
                    {
                        layer.G(node, min);
                    }
                }
            }
        }

        /// <summary>
        /// This method assigns the layers to the nodes of the graph.
        /// </summary>
        /// <param name="graph">The graph which should contain all the data needed.</param>
        public virtual void  AssignLayers(FZE graph, WVE layers, GVE layoutData)
        {
            new KAE(this).AZ(graph, layers, layoutData);
        }

		private sealed class DescendingWeightComparer : System.Collections.IComparer
		{
			private readonly OBE weights;
			
			public DescendingWeightComparer(OBE weights)
			{
				this.weights = weights;
			}
			
			public int Compare(object o1, object o2)
			{
				// Negating both weights turns an ascending comparison into descending, heavier
				// edges first.
				return TLE.I(-weights.D(o1), -weights.D(o2));
			}
		}

		/// <summary>
		/// Works only as a boolean marker over a set; a true mark adds the key, false removes it,
		/// and every other accessor throws.
		/// </summary>
		private sealed class SetDataAcceptor : XBE
		{
			private readonly QVC set;
			
			internal SetDataAcceptor(QVC set)
			{
				this.set = set;
			}
			
			public object Q(object key)
			{
				throw new System.NotSupportedException();
			}
			
			public void H(object key, object value)
			{
				throw new System.NotSupportedException();
			}
			
			public void U(object key, bool value)
			{
				if (value)
				{
					set.M(key);
					return;
				}
				set.Remove(key);
			}
			
			public bool M(object key)
			{
				return set.Contains(key);
			}
			
			public void O(object key, double value)
			{
				throw new System.NotSupportedException();
			}
			
			public double D(object key)
			{
				throw new System.NotSupportedException();
			}
			
			public void G(object key, int value)
			{
				throw new System.NotSupportedException();
			}
			
			public int J(object key)
			{
				throw new System.NotSupportedException();
			}
		}
	}
}
