using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	/// A layerer that assigns layers with respect to edge weights.
	/// </summary>
	public class WeightedLayerer : INodeLayerAssigner, ILayerer
	{
		/// <summary>
		/// Remaining weights below this are treated as used up, which absorbs floating-point
		/// leftovers after repeated subtraction.
		/// </summary>
		private const double WeightEpsilon = 0.001;
		private long maximumDuration;
		/// <summary>
		/// The weight map to use by default.
		/// </summary>
		protected zaldaNia.Algorithms.IDataProvider weight;
		/// <summary>
		/// The key of the data provider that holds the edge weights.
		/// </summary>
		protected object weightDataKey;
		private bool weightedCycleRemoval;
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="weightKey">the key of the data provider that holds the edge weights, or <see langword="null"/>.</param>
		public WeightedLayerer(object weightKey = null) : base()
		{
			this.maximumDuration = long.MaxValue;
			this.weightDataKey = weightKey;
		}
		/// <summary>
		/// Gets or sets whether weighted cycle removal should be performed as part of the layering.
		/// </summary>
		public virtual bool WeightedCycleRemoval
		{
			get
			{
				return this.weightedCycleRemoval;
			}
			set
			{
				this.weightedCycleRemoval = value;
			}
		}
		/// <summary>
		/// Gets or sets the maximum duration for the layerer in milliseconds.
		/// </summary>
		public virtual long MaximumDuration
		{
			get
			{
				return this.maximumDuration;
			}
			set
			{
				if (value < 0L)
				{
					throw new ArgumentException("Maximum duration must be non-negative: " + value);
				}
				this.maximumDuration = value;
			}
		}
		internal virtual int AssignNodeLayer(LayoutGraph graph, zaldaNia.Algorithms.INodeMap layerID, zaldaNia.Algorithms.EdgeList reversedEdges)
		{
			if (this.weightDataKey != null)
			{
				return this.AssignNodeLayer(graph, layerID, reversedEdges, graph.GetDataProvider(this.weightDataKey));
			}
			return this.AssignNodeLayer(graph, layerID, reversedEdges, null);
		}
		int INodeLayerAssigner.AssignNodeLayer(LayoutGraph graph, zaldaNia.Algorithms.INodeMap layerID, zaldaNia.Algorithms.EdgeList reversedEdges)
		{
			return this.AssignNodeLayer(graph, layerID, reversedEdges);
		}
		/// <summary>
		/// Assigns a layer id to each node.
		/// </summary>
		/// <param name="graph">the graph to assign layer IDs.</param>
		/// <param name="layerID">the result node ID map.</param>
		/// <param name="reversedEdges">the list of edges that have been reversed to make the graph free of directed cycles.</param>
		/// <param name="weight">the edge data provider providing the weights to comply with.</param>
		/// <returns>the number of layers in the graph.</returns>
		public virtual int AssignNodeLayer(LayoutGraph graph, zaldaNia.Algorithms.INodeMap layerID, zaldaNia.Algorithms.EdgeList reversedEdges, zaldaNia.Algorithms.IDataProvider weight)
		{
			this.weight = weight;
			bool weightedCycleRemoval;
			INodeMap lastEdgeToTarget;
			IEdgeMap edgeWeights;
			// The node and edge maps are only needed by weighted cycle removal and are disposed
			// only when they were created here.
			if (weightedCycleRemoval = this.WeightedCycleRemoval)
			{
				lastEdgeToTarget = graph.CreateNodeMap();
				edgeWeights = graph.CreateEdgeMap();
			}
			else
			{
				lastEdgeToTarget = null;
				edgeWeights = null;
			}
			INodeMap componentMap = graph.CreateNodeMap();
			// Each connected component is shown alone, made acyclic and ranked separately; the
			// layer count returned is the largest over all components.
			int componentCount = zaldaNia.Algorithms.GraphConnectivity.ConnectedComponents(graph, componentMap);
			GraphPartitionManager graphPartitionManager = new GraphPartitionManager(graph, componentMap);
			int result = 0;
			for (int i = 0; i < componentCount; i++)
			{
				graphPartitionManager.DisplayPartition(i);
				this.RemoveCycles(graph, reversedEdges, lastEdgeToTarget, edgeWeights);
				result = Math.Max(result, this.AssignLayers(graph, layerID));
			}
			graphPartitionManager.UnhideAll();
			graph.DisposeNodeMap(componentMap);
			if (weightedCycleRemoval)
			{
				graph.DisposeEdgeMap(edgeWeights);
				graph.DisposeNodeMap(lastEdgeToTarget);
			}
			return result;
		}
		private void RemoveCycles(LayoutGraph graph, zaldaNia.Algorithms.EdgeList reversedEdges, INodeMap lastEdgeToTarget, IEdgeMap edgeWeights)
		{
			if (this.WeightedCycleRemoval)
			{
				this.RemoveCyclesWeighted(graph, reversedEdges, lastEdgeToTarget, edgeWeights);
				return;
			}
			this.MakeDFSAcyclic(graph, reversedEdges);
		}
		private void RemoveCyclesWeighted(LayoutGraph graph, zaldaNia.Algorithms.EdgeList reversedEdges, INodeMap lastEdgeToTarget, IEdgeMap edgeWeights)
		{
			// With fewer than two edges or nodes nothing is done, so self-loops in such graphs are
			// not reversed here.
			if (graph.EdgeCount >= 2 && graph.NodeCount >= 2)
			{
				LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						Edge edge = outEdgeCursor.Edge;
						// Self-loops are hidden so they cannot form cycles.
						if (edge.SelfLoop)
						{
							layoutGraphHider.Hide(edge);
						}
						else
						{
							Edge edge2 = (Edge)lastEdgeToTarget.Get(edge.Target);
							// Parallel edges from the same source are merged: the first one
							// collects the summed weight, each later one stores that first edge in
							// edgeWeights and is hidden, so cycle search sees one edge per pair.
							// This relies on out-edges of a node being visited consecutively.
							if (edge2 != null && edge2.Source == node)
							{
								double @double = edgeWeights.GetDouble(edge2);
								edgeWeights.SetDouble(edge2, @double + this.GetWeight(edge));
								edgeWeights.Set(edge, edge2);
								layoutGraphHider.Hide(edge);
							}
							else
							{
								lastEdgeToTarget.Set(edge.Target, edge);
								edgeWeights.SetDouble(edge, this.GetWeight(edge));
							}
						}
						outEdgeCursor.Next();
					}
					nodeCursor.Next();
				}
				HashSet cycleEdges = new HashSet();
				// Above 500 edges the library cycle finder is used instead of the repeated cycle
				// search below.
				if (graph.EdgeCount > 500)
				{
					Cycles.FindCycleEdges(graph, new FeedbackEdgeMap(cycleEdges), edgeWeights);
				}
				else
				{
					WeightedLayerer.FindWeightedCycleEdges(graph, new FeedbackEdgeMap(cycleEdges), edgeWeights);
				}
				layoutGraphHider.UnhideAll();
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge3 = edgeCursor.Edge;
					// A hidden parallel edge is reversed together with the representative it was
					// merged into.
					if (cycleEdges.Contains(edge3) || cycleEdges.Contains(edgeWeights.Get(edge3)))
					{
						graph.ReverseEdge(edge3);
						reversedEdges.Add(edge3);
					}
					edgeCursor.Next();
				}
				return;
			}
		}
		/// <summary>
		/// Repeatedly finds a cycle, subtracts its lightest remaining weight from all its edges and
		/// hides edges that drop to zero; then restores those edges heaviest first, marking as
		/// cycle edges only those whose return creates a cycle again.
		/// </summary>
		private static void FindWeightedCycleEdges(zaldaNia.Algorithms.Graph graph, IEdgeMap cycleEdges, zaldaNia.Algorithms.IDataProvider weights)
		{
			if (GraphChecker.IsAcyclic(graph))
			{
				return;
			}
			LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
			IEdgeMap iedgeMap = Maps.CreateHashedEdgeMap();
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				iedgeMap.SetDouble(edge, weights.GetDouble(edge));
				cycleEdges.SetBool(edge, false);
				if (edge.SelfLoop)
				{
					layoutGraphHider.Hide(edge);
					cycleEdges.SetBool(edge, true);
				}
				edgeCursor.Next();
			}
			EdgeList edgeList = new EdgeList();
			zaldaNia.Algorithms.EdgeList edgeList2;
			while (!(edgeList2 = zaldaNia.Algorithms.Cycles.FindCycle(graph, true)).IsEmpty())
			{
				double num = double.MaxValue;
				IEdgeCursor edgeCursor2 = edgeList2.Edges();
				while (edgeCursor2.Ok)
				{
					double @double = iedgeMap.GetDouble(edgeCursor2.Edge);
					if (@double < num)
					{
						num = @double;
					}
					edgeCursor2.Next();
				}
				IEdgeCursor edgeCursor3 = edgeList2.Edges();
				while (edgeCursor3.Ok)
				{
					Edge edge2 = edgeCursor3.Edge;
					double remaining = iedgeMap.GetDouble(edge2) - num;
					iedgeMap.SetDouble(edge2, remaining);
					if (remaining < WeightedLayerer.WeightEpsilon)
					{
						layoutGraphHider.Hide(edge2);
						edgeList.Add(edge2);
					}
					edgeCursor3.Next();
				}
			}
			// Sorting by descending original weight keeps heavy edges in their direction whenever
			// possible.
			edgeList.Sort(new WeightComparer(weights));
			IEdgeCursor edgeCursor4 = edgeList.Edges();
			while (edgeCursor4.Ok)
			{
				Edge edge3 = edgeCursor4.Edge;
				layoutGraphHider.UnhideEdge(edge3);
				if (!zaldaNia.Algorithms.GraphChecker.IsAcyclic(graph))
				{
					layoutGraphHider.Hide(edge3);
					cycleEdges.SetBool(edge3, true);
				}
				edgeCursor4.Next();
			}
			layoutGraphHider.UnhideAll();
		}
		/// <summary>
		/// Returns the weight for edge.
		/// </summary>
		/// <param name="edge">the edge to query.</param>
		/// <returns>the weight for edge, 1 by default.</returns>
		protected virtual double GetWeight(zaldaNia.Algorithms.Edge edge)
		{
			return 1d;
		}
		/// <summary>
		/// Reverses all edges of the given graph that are back edges in a
		/// DFS-Traversal to make the graph acyclic.
		/// </summary>
		/// <param name="graph">the input graph to remove cycles from.</param>
		/// <param name="reversedEdges">the list of edges that have been reversed to make the graph free of directed cycles.</param>
		public virtual void MakeDFSAcyclic(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.EdgeList reversedEdges)
		{
			// The boolean array is indexed by edge index, so it must have one slot per edge.
			zaldaNia.Algorithms.IEdgeMap iedgeMap = zaldaNia.Algorithms.Util.Maps.CreateIndexEdgeMap(new bool[graph.E]);
			zaldaNia.Algorithms.Cycles.FindCycleEdgesDFS(graph, iedgeMap);
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (iedgeMap.GetBool(edge))
				{
					graph.ReverseEdge(edge);
					reversedEdges.Add(edge);
				}
				edgeCursor.Next();
			}
		}
		/// <summary>
		/// Assigns node layer values such that all edges stretch between layers in a way that the edge length
		/// plus the head node's layer value is less than the tail node's layer value.
		/// <p/>
		/// Calculates a solution by minimizing the overall edge lengths, while
		/// observing distances between the nodes, which may vary, usually due to
		/// the size of the nodes or due to edges on which labels are placed. Uses
		/// a network simplex algorithm.
		/// </summary>
		/// <param name="graph">the graph to assign the layers for.</param>
		/// <param name="layerID">the result node ID map.</param>
		/// <returns>the number of layers required for the layering.</returns>
		public virtual int AssignLayers(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.INodeMap layerID)
		{
			// Ranks are found with network simplex using the current weight map, bounded by
			// MaximumDuration.
			return zaldaNia.Algorithms.RankAssignments.Simplex(graph, layerID, this.weight, null, this.maximumDuration);
		}
		/// <summary>
		/// Quickly assigns node layer values in topological order, such that the layer value of each edge's
		/// ending node is at least the layer value of its starting node plus the edge's weight.
		/// </summary>
		/// <param name="graph">the graph to assign the layers for.</param>
		/// <param name="layerID">the result node ID map.</param>
		/// <returns>the number of layers required for the layering.</returns>
		public virtual int AssignLayersFast(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.INodeMap layerID)
		{
			// Reversed DFS completion order is a topological order, so every node's layer is final
			// before its out-edges push their targets; this requires an acyclic graph and a
			// non-null weight map.
			NodeList nodeList = zaldaNia.Algorithms.NodeOrders.DfsCompletion(graph);
			nodeList.Reverse();
			INodeCursor nodeCursor = nodeList.Nodes();
			while (nodeCursor.Ok)
			{
				layerID.SetInt(nodeCursor.Node, 0);
				nodeCursor.Next();
			}
			int num = 0;
			INodeCursor nodeCursor2 = nodeList.Nodes();
			while (nodeCursor2.Ok)
			{
				Node node = nodeCursor2.Node;
				int @int = layerID.GetInt(node);
				if (@int > num)
				{
					num = @int;
				}
				IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
				while (outEdgeCursor.Ok)
				{
					Edge edge = outEdgeCursor.Edge;
					// A target is only ever moved down, to its source's layer plus the edge
					// weight; for example layer 2 and weight 3 put the target at least at layer 5.
					if (@int + this.weight.GetInt(edge) > layerID.GetInt(edge.Target))
					{
						layerID.SetInt(edge.Target, @int + this.weight.GetInt(edge));
					}
					outEdgeCursor.Next();
				}
				nodeCursor2.Next();
			}
			// Layers count from zero, so the count is the highest layer plus one.
			return num + 1;
		}
		/// <summary>
		/// Assigns the nodes of the graph to layers, using this instance for the layer assignment.
		/// </summary>
		/// <param name="graph">the graph to assign the layers for.</param>
		/// <param name="layers">the <see cref="T:zaldaNia.Layout.Hierarchic.Layers"/> data structure to act upon.</param>
		/// <param name="provider">the LayoutDataProvider providing additional data for this layout.</param>
		public virtual void AssignLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider provider)
		{
			new BfsLayerAssigner(this).AssignLayers(graph, layers, provider);
		}
		private sealed class WeightComparer : IComparer<object>
		{
			private readonly IDataProvider weights;

			public WeightComparer(IDataProvider weights)
			{
				this.weights = weights;
			}

			public int Compare(object edge1, object edge2)
			{
				// Negating the weights sorts the heaviest edges first.
				return Comparers.Compare(-this.weights.GetDouble(edge1), -this.weights.GetDouble(edge2));
			}
		}

		/// <summary>
		/// Edge map view over a set that only supports boolean access; true adds an edge to the set
		/// and false removes it, and every other accessor throws.
		/// </summary>
		private sealed class FeedbackEdgeMap : IDataMap, zaldaNia.Algorithms.IDataProvider, zaldaNia.Algorithms.IDataAcceptor, zaldaNia.Algorithms.IEdgeMap
		{
			private readonly IObjectSet edges;

			internal FeedbackEdgeMap(IObjectSet edges)
			{
				this.edges = edges;
			}

			public object Get(object edge)
			{
				throw new NotSupportedException();
			}

			public void Set(object edge, object value)
			{
				throw new NotSupportedException();
			}

			public void SetBool(object edge, bool value)
			{
				if (value)
				{
					this.edges.TryAdd(edge);
					return;
				}
				this.edges.Remove(edge);
			}

			public bool GetBool(object edge)
			{
				return this.edges.Contains(edge);
			}

			public void SetDouble(object edge, double value)
			{
				throw new NotSupportedException();
			}

			public double GetDouble(object edge)
			{
				throw new NotSupportedException();
			}

			public void SetInt(object edge, int value)
			{
				throw new NotSupportedException();
			}

			public int GetInt(object edge)
			{
				throw new NotSupportedException();
			}
		}
	}
}
