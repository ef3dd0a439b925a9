/*
 * Planarize takes the graph from the given PlanarInformation and hides its self-loops and then any
 * second or later edge between the same pair of nodes, recording each in removedEdges. It then
 * runs the inherited CreatePlanarization with a GuidedNodeOrdering built from the graph and the
 * info's auxiliary data. Afterwards every reversal edge the embedding created is copied into the
 * info together with its reverse. The edges the book embedder hid are appended last. removedEdges
 * is cleared at the start of each call, so it reflects only the latest run.
 */
namespace zaldaNia.jalsaTro.Algorithms.Compat
{
	/// <summary>
	/// Planarizes a graph after hiding its self-loops and multiple edges.
	/// </summary>
	internal class SimpleTwoPagePlanarizer : TwoPagePlanarizer, IPlanarizer
	{
		private EdgeList removedEdges;
		private Graph inputGraph;
		
		public SimpleTwoPagePlanarizer()
		{
			removedEdges = new EdgeList();
		}

		/// <summary>
		/// the edges that were hidden: self-loops, multiple edges and edges that did not fit into the embedding.
		/// </summary>
		public virtual EdgeList RemovedEdges
		{
			get
			{
				return removedEdges;
			}
		}

		public virtual void Planarize(PlanarInformation info)
		{
			inputGraph = info.GetGraph();
			PlanarEmbedding embedding = new PlanarEmbedding(inputGraph);
			// Cleared before hiding so edges from a previous call do not accumulate.
			removedEdges.Clear();

			HideSelfLoops();
			HideMultiEdges();

			nodeOrdering = new GuidedNodeOrdering(info.GetGraph(), info.GetAuxiliaryData());
			CreatePlanarization(embedding);

			// transfer the created reverse edges
			for (EdgeCursor ec = inputGraph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				if (embedding.IsReversalEdge(edge))
				{
					info.SetReversalEdge(edge, true);
					embedding.SetReversalEdge(edge, false);
					Edge reverse = embedding.GetReverse(edge);
					info.SetReverse(edge, reverse);
				}
			}

			removedEdges.AddAll(HiddenEdges);
			embedding.Dispose();
		}

		private void HideSelfLoops()
		{
			for (EdgeCursor ec = inputGraph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				if (ec.Edge.IsSelfLoop)
				{
					removedEdges.AddLast(ec.Edge);
					inputGraph.HideEdge(ec.Edge);
				}
			}
		}

		/// <summary>
		/// knownEdges maps each neighbour of the current node to the first edge seen to it, and any
		/// later edge to the same neighbour is hidden. For example, with edges e1 and e2 both
		/// joining a and b, visiting a keeps e1 and hides e2.
		/// </summary>
		private void HideMultiEdges()
		{
			INodeMap knownEdges = inputGraph.CreateNodeMap();
			for (NodeCursor nc = inputGraph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				for (EdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					Edge edge = ec.Edge;
					Node opposite = edge.Opposite(node);
					Edge known = (Edge)knownEdges.Get(opposite);
					if (known == edge)
						continue;

					if (known != null)
					{
						removedEdges.AddLast(edge);
						inputGraph.HideEdge(edge);
					}
					else
					{
						knownEdges.Set(opposite, edge);
					}
				}

				// Resets only the entries this node set, so the map is empty again for the next
				// node without being recreated. Every neighbour that got an entry is still reached
				// through its first, unhidden edge.
				for (EdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
				{
					knownEdges.Set(ec.Edge.Opposite(node), null);
				}
			}
			inputGraph.DisposeNodeMap(knownEdges);
		}
	}
}
