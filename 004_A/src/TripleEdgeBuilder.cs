/*
 * Finds pairs of neighbours that sit next to each other around grouped candidate nodes, then joins
 * each such pair with a new edge when it fits the embedding. CollectTriples must run first: it
 * fills the triple list that CreateMissingEdges reads, and both use the tracker's side values and
 * the embedding's edge flags.
 */
using zaldaNia.Algorithms;

internal class TripleEdgeBuilder
{
	private INodeMap candidateNodes;

	private ObjectArrayList triples;
	private EmbeddingTracker tracker;

	private IEdgeMap connectedEdges;
	public TripleEdgeBuilder(INodeMap candidateNodes, EmbeddingTracker tracker, IEdgeMap connectedEdges)
	{
		this.candidateNodes = candidateNodes;
		this.tracker = tracker;
		this.connectedEdges = connectedEdges;
		this.triples = new ObjectArrayList();
	}

	/// <summary>
	/// For a grouped candidate node with exactly one edge of one kind, starts just after that edge
	/// and walks once around the node's edges. Every pair of consecutive targets reached through
	/// edges of the other kind becomes a triple when both targets are unmarked. Example: start
	/// target A, then matching edges to B and C give (node, A, B) and (node, B, C).
	/// </summary>
	public virtual void CollectTriples(PlanarizedEmbedding embedding)
	{
		IDataProvider groupProvider = embedding.Graph().GetDataProvider(EdgeGroupingLayout.DummyNodeGroupDpKey);
		INodeCursor nodeCursor = embedding.Graph().GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (this.candidateNodes.GetBool(node))
			{
				IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
				if (groupProvider.Get(node) != null)
				{
					int[] array = CountEdgeKinds(node, embedding);
					bool flag = array[0] == 1;
					bool flag2 = array[1] == 1;
					Edge edge = null;
					// The single unflagged case wins when a node has exactly one edge of each
					// kind.
					if (flag2)
					{
						edge = this.tracker.GetFirstIncoming(node);
					}
					else if (flag)
					{
						edge = this.tracker.GetFirstOutgoing(node);
					}
					if (edge != null)
					{
						// Moves the cursor to the start edge so that the cyclic walk below starts
						// just after it and stops on reaching it again.
						while (edgeCursor.Ok)
						{
							if (edgeCursor.Edge == edge)
							{
								break;
							}
							edgeCursor.CyclicNext();
						}
						Node node2 = edge.Target;
						edgeCursor.CyclicNext();
						while (edgeCursor.Edge != edge)
						{
							Edge current = edgeCursor.Edge;
							// previous advances only on matching edges, so other edges between
							// them do not break a pair.
							Node previous = node2;
							if ((embedding.IsEdgeFlagged(current) && flag2) || (!embedding.IsEdgeFlagged(current) && flag))
							{
								node2 = current.Target;
								if (embedding.IsUnmarked(previous) && embedding.IsUnmarked(node2))
								{
									this.triples.Add(new Triple(node, previous, node2));
								}
							}
							edgeCursor.CyclicNext();
						}
					}
				}
			}
			nodeCursor.Next();
		}
	}
	#region Helper
	/// <summary>
	/// Element 0 counts flagged out-edges and element 1 unflagged ones.
	/// </summary>
	private int[] CountEdgeKinds(Node node, PlanarizedEmbedding embedding)
	{
		int[] array = new int[] { 0, 0 };
		IEdgeCursor edgeCursor = node.GetOutEdgeCursor(null);
		while (edgeCursor.Ok)
		{
			if (embedding.IsEdgeFlagged(edgeCursor.Edge))
			{
				array[0]++;
			}
			else
			{
				array[1]++;
			}
			edgeCursor.Next();
		}
		return array;
	}
	#endregion
	/// <summary>
	/// Works through the triples from last to first. A pair already joined by an edge only gets
	/// that edge marked. Otherwise an edge is created only when the two ends, taken together, have
	/// exactly two edges on the side that is sought, and the face of the found edge at previous is
	/// the same as the face of the edge linked to the one found at next. Returns only the newly
	/// created edges.
	/// </summary>
	public virtual EdgeList CreateMissingEdges(PlanarizedEmbedding embedding)
	{
		EdgeList edgeList = new EdgeList();
		Graph graph = embedding.Graph();
		for (int i = this.triples.Count - 1; i >= 0; i--)
		{
			Triple triple = (Triple)this.triples[i];
			Node node = triple.GetPrevious();
			Node node2 = triple.GetNext();
			Edge edge = node.GetEdge(node2);
			if (edge == null)
			{
				Edge edge2 = null;
				Edge edge3 = null;
				int num = 0;
				Node center = triple.GetCenter();
				// The side sought is 2 when the center has exactly one flagged out-edge, and 1
				// otherwise.
				bool flag = CountEdgeKinds(center, embedding)[0] == 1;
				IEdgeCursor sourceCursor = node.GetOutEdgeCursor(null);
				while (sourceCursor.Ok)
				{
					Edge sourceEdge = sourceCursor.Edge;
					if ((this.tracker.GetSide(sourceEdge) == 2 && flag) || (this.tracker.GetSide(sourceEdge) == 1 && !flag))
					{
						Edge found = sourceEdge;
						// Steps back to take the linked edge of the preceding edge, then steps
						// forward again so that Next continues from the same place.
						sourceCursor.CyclicPrev();
						edge3 = embedding.GetLinkedEdge(sourceCursor.Edge);
						sourceCursor.CyclicNext();
						num++;
						edge2 = found;
					}
					sourceCursor.Next();
				}
				Edge edge4 = null;
				IEdgeCursor targetCursor = node2.GetOutEdgeCursor(null);
				while (targetCursor.Ok)
				{
					Edge targetEdge = targetCursor.Edge;
					if ((this.tracker.GetSide(targetEdge) == 2 && flag) || (this.tracker.GetSide(targetEdge) == 1 && !flag))
					{
						Edge found = targetEdge;
						num++;
						edge4 = found;
					}
					targetCursor.Next();
				}
				if (edge4 != null && edge2 != null)
				{
					Face face2 = embedding.GetFace(embedding.GetLinkedEdge(edge4));
					Face face3 = embedding.GetFace(edge2);
					if (num == 2 && face3 == face2)
					{
						Edge edge5 = graph.CreateEdge(node, node2);
						this.connectedEdges.SetBool(edge5, true);
						edgeList.Add(edge5);
						// Side 0 matches neither 1 nor 2, so later triples never pick this new
						// edge in their scans.
						this.tracker.SetSide(edge5, 0);
						embedding.MarkAsOriginal(edge5);
						Edge linked = embedding.GetLinkedEdge(edge4);
						// The new edge splits the shared face between the predecessor's linked
						// edge and the linked edge found at next.
						embedding.SplitFaceWithEdges(face3, edge5, edge3, linked);
					}
				}
			}
			else
			{
				this.connectedEdges.SetBool(edge, true);
			}
		}
		return edgeList;
	}
	/// <summary>
	/// Holds a center node and the two neighbours found next to each other around it; the values
	/// are set once and never changed.
	/// </summary>
	internal class Triple
	{
		private Node center;
		private Node previous;
		private Node next;

		internal Triple(Node center, Node previous, Node next)
		{
			this.center = center;
			this.previous = previous;
			this.next = next;
		}

		public virtual Node GetCenter()
		{
			return this.center;
		}

		public virtual Node GetPrevious()
		{
			return this.previous;
		}

		public virtual Node GetNext()
		{
			return this.next;
		}
	}
}
