namespace zaldaNia.Layout.Hierarchic
{
	using System.Collections;
	using System.Collections.Generic;
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Util;
	using static zaldaNia.Algorithms.Util.Comparers;

	/// <summary>
	/// Simple base implementation of IPortConstraintOptimizer that handles same-layer edges.
	/// <para>
	/// After sequencing, structures are inserted into the graph that make sure that same-layer edges
	/// are sequenced correctly. For each same-layer edge a same-layer dummy node is inserted and
	/// two dummy edges are created.
	/// If the original same-layer edge starts at node n, a same-layer dummy node n_dum is inserted together with dummy edges
	/// n→n_dum and n_dum→trg(edge). Orientation of the dummy edges depends on whether the same-layer edge should be routed
	/// to the upper or lower hand side of the node.
	/// Afterwards the inserted structures are removed again.
	/// </para>
	/// </summary>
	public abstract class PortConstraintOptimizerBase:IPortConstraintOptimizer
	{
		/// <summary>
		/// Class to govern the insertion and removal of structures for same-layer edges.
		/// </summary>
		public class SameLayerData
		{
			/// <summary>
			/// Keeps dummy nodes in insertion order so that removal visits them in that order.
			/// </summary>
			private readonly NodeList dummyNodes;

			private readonly INodeMap originalEdges;

			public SameLayerData()
			{
				dummyNodes = new NodeList();
				originalEdges = Maps.CreateHashedNodeMap();
			}

			/// <summary>
			/// Stores the provided node and edge internally as a pair.
			/// Hence GetOriginalEdge(Node) can do the reverse lookup.
			/// </summary>
			/// <param name="sameLayerDummy">The node to register in the internal mapping.</param>
			/// <param name="originalEdge">The edge to associate with the node.</param>
			public virtual void AddDummyNode(Node sameLayerDummy, Edge originalEdge)
			{
				dummyNodes.Add(sameLayerDummy);
				originalEdges.Set(sameLayerDummy, originalEdge);
			}

			/// <summary>
			/// Gets the list of created dummy nodes.
			/// </summary>
			public virtual NodeList DummyNodes
			{
				get
				{
					return dummyNodes;
				}
			}

			/// <summary>
			/// Returns the original edge for which the given same-layer dummy node was added.
			/// </summary>
			/// <param name="sameLayerDummy">A node registered with AddDummyNode(Node, Edge).</param>
			/// <returns>The associated original edge.</returns>
			public virtual Edge GetOriginalEdge(Node sameLayerDummy)
			{
				return (Edge)originalEdges.Get(sameLayerDummy);
			}

		}

		/// <summary>
		/// Compares edges by a tie breaker first and then by the average offset of their port candidates.
		/// </summary>
		internal class PortOffsetComparer : IComparer<object>, IOrderedComparer
		{
			private readonly IDataProvider candidateProvider;

			private readonly IComparer<object> tieBreaker;

			private readonly sbyte orientation;

			private readonly int mirrorMode;

			internal PortOffsetComparer(IDataProvider candidateProvider, IComparer<object> tieBreaker, sbyte orientation, int mirrorMode)
			{
				this.candidateProvider = candidateProvider;
				this.tieBreaker = tieBreaker;
				this.mirrorMode = mirrorMode;
				this.orientation = orientation;
			}

			public virtual int Compare(object edge1, object edge2)
			{
				if (tieBreaker != null)
				{
					int result = tieBreaker.Compare(edge1, edge2);
					if (result != 0)
					{
						return result;
					}
				}
				if (candidateProvider == null)
				{
					return 0;
				}
				IEnumerable candidates1 = ReadOnlyCollections.AsEnumerable(candidateProvider.Get(edge1));
				IEnumerable candidates2 = ReadOnlyCollections.AsEnumerable(candidateProvider.Get(edge2));
				if (candidates1 == null && candidates2 == null)
				{
					return 0;
				}
				// An edge without candidates sorts before an edge that has them.
				if (candidates1 == null)
				{
					return -1;
				}
				if (candidates2 == null)
				{
					return 1;
				}
				double offset1 = AverageOffset(candidates1);
				double offset2 = AverageOffset(candidates2);
				// The difference is scaled by 100 before truncation, so offsets closer than 0.01
				// compare as equal; for example, offsets 3.456 and 3.45 give 0.6, which truncates
				// to 0.
				return LangSupport.TruncateToInt(100d * (offset1 - offset2));
			}

			private double AverageOffset(IEnumerable candidates)
			{
				double sum = 0d;
				int count = 0;
				foreach (object candidate in candidates)
				{
					count++;
					sum += ((PortCandidate) candidate).GetXOffsetForLayoutOrientation((LayoutOrientation) orientation, (MirrorModes) mirrorMode);
				}
				// An empty candidate collection gives 0/0, which is NaN, and NaN then goes through
				// the truncation in Compare.
				return sum / count;
			}
		}

		private sbyte layoutOrientation;

		/// <summary>
		/// 4 is the initial mirror mode; the constructor sets it again.
		/// </summary>
		private int mirrorMode = 4;

		/// <summary>
		/// Called after layering. See the description of IPortConstraintOptimizer.
		/// </summary>
		/// <param name="graph">The graph these port constraints apply to.</param>
		/// <param name="layers">The layers assigned by the layer assigner.</param>
		/// <param name="layoutDataProvider">The data provider related to the nodes and edges.</param>
		/// <param name="itemFactory">The factory for creating dummy nodes and groups.</param>
		public abstract void OptimizeAfterLayering(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

		/// <summary>
		/// Called for every normal node of the layered graph after sequencing.
		/// </summary>
		protected abstract void OptimizeAfterSequencing(Node node, IComparer<object> inEdgeOrder, IComparer<object> outEdgeOrder, LayoutGraph graph, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory);

		/// <summary>
		/// Gets or sets the layout orientation used to evaluate port candidate offsets.
		/// </summary>
		public virtual LayoutOrientation LayoutOrientation
		{
			get
			{
				return (LayoutOrientation)layoutOrientation;
			}
			set
			{
				layoutOrientation = (sbyte) value;
			}
		}

		/// <summary>
		/// Gets or sets the mirroring mode used to evaluate port candidate offsets.
		/// </summary>
		public virtual MirrorModes MirrorMode
		{
			get
			{
				return (MirrorModes) mirrorMode;
			}
			set
			{
				mirrorMode = (int) value;
			}
		}

		protected PortConstraintOptimizerBase()
		{
			// Orientation 0 and mirror mode 4 are the values passed to PortCandidate offset
			// evaluation unless they are changed.
			layoutOrientation = 0;
			mirrorMode = 4;
		}

		/// <summary>
		/// Runs the port constraint optimizer on the graph after sequencing.
		/// See the description of IPortConstraintOptimizer.
		/// </summary>
		/// <param name="graph">The graph these port constraints apply to.</param>
		/// <param name="layers">The layers assigned by the layer assigner.</param>
		/// <param name="layoutDataProvider">The data provider related to the nodes and edges.</param>
		/// <param name="itemFactory">The factory for creating dummy nodes and groups.</param>
		public virtual void OptimizeAfterSequencing(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// The dummy structures must exist before the comparers are built, because the edge
			// order is read from the layers that now hold the dummy nodes; they are removed only
			// after every node has been optimized.
			PortConstraintOptimizerBase.SameLayerData sameLayerData = InsertSameLayerStructures(graph, layers, layoutDataProvider, itemFactory);
			IComparer<object>[] incmr = CreateEdgeOrderComparers(sameLayerData, graph, layers, layoutDataProvider);
			// The comparers come back as in-edge order (edges compared by their sources) then
			// out-edge order (compared by their targets), so index 0 is the in-edge argument and
			// index 1 the out-edge argument, as DefaultLayerSequencer sorts them.
			OptimizeAfterSequencing(incmr[0], incmr[1], graph, layers, layoutDataProvider, itemFactory);
			RemoveSameLayerStructures(sameLayerData, graph, layoutDataProvider, itemFactory);
		}

		/// <summary>
		/// Calls the per-node optimization for every normal node of the layered graph after sequencing.
		/// </summary>
		/// <param name="inEdgeOrder">IComparer that compares incoming edges of the current node by the sequence established during ordering.</param>
		/// <param name="outEdgeOrder">IComparer that compares outgoing edges of the current node by the sequence established during ordering.</param>
		/// <param name="graph">The graph in which each node's port constraints should be optimized.</param>
		/// <param name="layers">The layer info for each node in the graph.</param>
		/// <param name="layoutDataProvider">The data provider for the nodes and edges.</param>
		/// <param name="itemFactory">The factory for creating dummy nodes and groups.</param>
		protected virtual void OptimizeAfterSequencing(IComparer<object> inEdgeOrder, IComparer<object> outEdgeOrder, LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// Only normal nodes are optimized; dummy nodes, including the same-layer dummies, are
			// skipped.
			for (int i = 0; i < layers.Size(); i++)
			{
				for (ListCell listCell1 = layers.GetLayer(i).List.FirstCell; listCell1 != null; listCell1 = listCell1.Succ())
				{
					Node node = (Node) listCell1.Info;
					if (layoutDataProvider.GetNodeData(node).Type == NodeDataType.Normal)
					{
						OptimizeAfterSequencing(node, inEdgeOrder, outEdgeOrder, graph, layoutDataProvider, itemFactory);
					}
				}
			}
		}

		/// <summary>
		/// For each same-layer edge a same-layer dummy node is inserted together with two dummy edges.
		/// If the original same-layer edge starts at node n, a same-layer dummy node n_dum is inserted together with dummy edges
		/// n→n_dum and n_dum→trg(edge). Orientation of the dummy edges depends on whether the same-layer edge should be routed
		/// to the upper or lower hand side of the node.
		/// </summary>
		/// <param name="graph">The LayoutGraph to optimize.</param>
		/// <param name="layers">The layering info for the nodes in the graph.</param>
		/// <param name="layoutDataProvider">The data provider for the nodes and edges.</param>
		/// <param name="itemFactory">The factory for creating dummy nodes and groups.</param>
		/// <returns>A data structure to govern the insertion of the dummy structures.</returns>
		protected virtual PortConstraintOptimizerBase.SameLayerData InsertSameLayerStructures(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			PortConstraintOptimizerBase.SameLayerData sameLayerData = new PortConstraintOptimizerBase.SameLayerData();
			for (int i = 0; i < layers.Size(); i++)
			{
				for (ListCell sourceCell = layers.GetLayer(i).List.FirstCell; sourceCell != null; sourceCell = sourceCell.Succ())
				{
					Node source = (Node) sourceCell.Info;
					INodeData nodeData = layoutDataProvider.GetNodeData(source);
					if (nodeData.SameLayerEdgeCount() > 0)
					{
						for (ListCell listCell1 = nodeData.FirstSameLayerEdgeCell; listCell1 != null; listCell1 = listCell1.Succ())
						{
							Edge edge = (Edge) listCell1.Info;
							// Each same-layer edge is listed at both of its end nodes, so it is
							// handled only when seen from its source; this way it gets exactly one
							// dummy node.
							if (edge.Source.Equals(source))
							{
								Node source2 = graph.CreateNode();
								sameLayerData.AddDummyNode(source2, edge);
								// For an upper edge both dummy edges leave the dummy node; for a
								// lower edge both enter it. RemoveSameLayerStructures relies on
								// this to tell the two cases apart by the out-degree of the dummy.
								if (layoutDataProvider.GetEdgeData(edge).UpperSameLayerEdge)
								{
									itemFactory.CreateReverseDummyEdge(source2, source, edge, false, true);
									itemFactory.CreateDummyEdge(source2, edge.Target, edge, false, true);
								}
								else
								{
									itemFactory.CreateDummyEdge(source, source2, edge, true, false);
									itemFactory.CreateReverseDummyEdge(edge.Target, source2, edge, true, false);
								}
							}
						}
					}
				}
			}
			return sameLayerData;
		}

		/// <summary>
		/// Removes the structures inserted for same-layer edges.
		/// </summary>
		/// <remarks>
		/// Transfers the port constraints and port positions determined for the dummy edges to the original edges.
		/// </remarks>
		/// <param name="sameLayerData">A data structure to govern the insertion and removal of dummy edges and nodes.</param>
		/// <param name="graph">The LayoutGraph.</param>
		/// <param name="layoutDataProvider">The data provider related to the nodes and edges in the graph.</param>
		/// <param name="itemFactory">The factory for creating dummy nodes and groups.</param>
		protected virtual void RemoveSameLayerStructures(PortConstraintOptimizerBase.SameLayerData sameLayerData, LayoutGraph graph, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			INodeCursor nodeCursor = sameLayerData.DummyNodes.Nodes();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				Edge originalEdge = sameLayerData.GetOriginalEdge(node);
				// The original edge is shown only while its constraints and points are being set,
				// and is hidden again afterwards, so it stays out of the graph while other steps
				// run.
				graph.Unhide(originalEdge);
				IEdgeData edgeData = layoutDataProvider.GetEdgeData(originalEdge);
				// Out-degree > 0 means the upper case, where both dummy edges start at the dummy
				// node and their target ports lie on the real nodes.
				if (node.OutDegree > 0)
				{
					Edge edge = node.FirstOutEdge;
					Edge edge2 = node.LastOutEdge;
					IEdgeData edgeData2 = layoutDataProvider.GetEdgeData(edge);
					IEdgeData edgeData3 = layoutDataProvider.GetEdgeData(edge2);
					// The first out-edge may lead to either the original source or the original
					// target, so this check decides which dummy edge gives the source end and
					// which gives the target end.
					if (edge.Target == originalEdge.Source)
					{
						// A temporary constraint is set only where the port chosen for the dummy
						// edge differs from the constraint the original edge already has.
						if (edgeData2.TargetPortConstraint != edgeData.SourcePortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, true, edgeData2.TargetPortConstraint);
						}
						if (edgeData3.TargetPortConstraint != edgeData.TargetPortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, false, edgeData3.TargetPortConstraint);
						}
						graph.SetSourcePointRel(originalEdge, graph.GetTargetPointRel(edge));
						graph.SetTargetPointRel(originalEdge, graph.GetTargetPointRel(edge2));
					}
					else
					{
						if (edgeData3.TargetPortConstraint != edgeData.SourcePortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, true, edgeData3.TargetPortConstraint);
						}
						if (edgeData2.TargetPortConstraint != edgeData.TargetPortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, false, edgeData2.TargetPortConstraint);
						}
						graph.SetSourcePointRel(originalEdge, graph.GetTargetPointRel(edge2));
						graph.SetTargetPointRel(originalEdge, graph.GetTargetPointRel(edge));
					}
				}
				else
				{
					// Lower case: both dummy edges end at the dummy node, so the ports come from
					// their source ends.
					Edge edge3 = node.FirstInEdge;
					Edge edge4 = node.LastInEdge;
					IEdgeData edgeData4 = layoutDataProvider.GetEdgeData(edge3);
					IEdgeData edgeData5 = layoutDataProvider.GetEdgeData(edge4);
					if (edge3.Source == originalEdge.Source)
					{
						if (edgeData4.SourcePortConstraint != edgeData.SourcePortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, true, edgeData4.SourcePortConstraint);
						}
						if (edgeData5.SourcePortConstraint != edgeData.TargetPortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, false, edgeData5.SourcePortConstraint);
						}
						graph.SetSourcePointRel(originalEdge, graph.GetSourcePointRel(edge3));
						graph.SetTargetPointRel(originalEdge, graph.GetSourcePointRel(edge4));
					}
					else
					{
						if (edgeData5.SourcePortConstraint != edgeData.SourcePortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, true, edgeData5.SourcePortConstraint);
						}
						if (edgeData4.SourcePortConstraint != edgeData.TargetPortConstraint)
						{
							itemFactory.SetTemporaryPortConstraint(originalEdge, false, edgeData4.SourcePortConstraint);
						}
						graph.SetSourcePointRel(originalEdge, graph.GetSourcePointRel(edge4));
						graph.SetTargetPointRel(originalEdge, graph.GetSourcePointRel(edge3));
					}
				}
				graph.Hide(originalEdge);
				nodeCursor.Next();
			}
			// Dummy nodes are removed in a second pass, after every original edge has been
			// updated; removing a node also removes its dummy edges.
			INodeCursor nodeCursor2 = sameLayerData.DummyNodes.Nodes();
			while (nodeCursor2.Ok)
			{
				graph.RemoveNode(nodeCursor2.Node);
				nodeCursor2.Next();
			}
		}

		private IComparer<object>[] CreateEdgeOrderComparers(PortConstraintOptimizerBase.SameLayerData sameLayerData, LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider)
		{
			int[] nodeOrder = new int[graph.N];
			EdgeOrderComparers edgeOrderComparers = EdgeOrderComparers.CreateFromLayers(graph, layers, layoutDataProvider, nodeOrder, new int[graph.N], new sbyte[graph.E], new int[graph.E], new sbyte[graph.E], new int[graph.E], 1, 0);
			INodeCursor nodeCursor = sameLayerData.DummyNodes.Nodes();
			while (nodeCursor.Ok)
			{
				int index = nodeCursor.Node.Index;
				// Dummy nodes get order -1 so that the comparers treat them apart from the real
				// sequence of nodes.
				nodeOrder[index] = -1;
				nodeCursor.Next();
			}
			// The port offset tie breaker is only attached when the side comparer has the expected
			// type; any other comparer is used unchanged.
			IComparer<object> comparer = edgeOrderComparers.CreateSideComparer(true);
			if (comparer is EdgeOrderComparers.InEdgeTargetComparer)
			{
				EdgeOrderComparers.InEdgeTargetComparer inEdgeComparer = (EdgeOrderComparers.InEdgeTargetComparer) comparer;
				// The existing tie breaker is wrapped, not replaced: it is asked first, and the
				// port candidate offsets decide only when it returns zero.
				inEdgeComparer.SetTieBreaker(new PortOffsetComparer(graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey), inEdgeComparer.GetTieBreaker(), layoutOrientation, mirrorMode));
			}
			IComparer<object> comparer2 = edgeOrderComparers.CreateSideComparer(false);
			if (comparer2 is EdgeOrderComparers.OutEdgeSourceComparer)
			{
				EdgeOrderComparers.OutEdgeSourceComparer outEdgeComparer = (EdgeOrderComparers.OutEdgeSourceComparer) comparer2;
				outEdgeComparer.SetTieBreaker(new PortOffsetComparer(graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey), outEdgeComparer.GetTieBreaker(), layoutOrientation, mirrorMode));
			}
			return new IComparer<object>[]
			{
				comparer2,
				comparer
			};
		}
	}
}
