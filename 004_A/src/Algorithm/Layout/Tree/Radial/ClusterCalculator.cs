using System;
using zaldaNia.jalsaTro.Algorithms;

namespace Algorithm.Layout.Tree.Radial
{
	/// <summary>
	/// Inserts edges into an embedding, either across a list of edges
	/// that they cross or into a face shared by their end nodes.
	/// </summary>
	internal sealed class ClusterCalculator
	{
		private Embedding embedding;
		private Graph graph;

		public ClusterCalculator(Embedding embedding)
		{
			this.embedding = embedding;
			graph = embedding.GetGraph();
		}

		/// <summary>
		/// Inserts the edge so that it crosses the given edges.
		/// </summary>
		/// <param name="crossedEdges">The edges that are crossed in this order.</param>
		/// <param name="edge">The edge to insert.</param>
		/// <returns>The edges that now represent the inserted edge.</returns>
		public EdgeList insertEdge(EdgeList crossedEdges, Edge edge)
		{
			return insertEdge(crossedEdges, null, null, edge);
		}

		/// <summary>
		/// Inserts the edge so that it crosses the given edges.
		/// </summary>
		/// <param name="crossedEdges">The edges that are crossed in this order.</param>
		/// <param name="sourcePredecessor">The edge after which the edge is placed at its source.</param>
		/// <param name="targetPredecessor">The edge after which the edge is placed at its target.</param>
		/// <param name="edge">The edge to insert.</param>
		/// <returns>The edges that now represent the inserted edge.</returns>
		public EdgeList insertEdge(EdgeList crossedEdges, Edge sourcePredecessor, Edge targetPredecessor, Edge edge)
		{
			// A self loop cannot cross anything, so it is hidden and stored without a reverse
			// instead of being inserted.
			if (edge.Source == edge.Target)
			{
				graph.HideEdge(edge);
				embedding.SetReverse(null, edge);
				embedding.CalculateFaces();
				EdgeList loop = new EdgeList();
				loop.Add(edge);
				return loop;
			}
			// A null list means the edge is deferred; an empty list means it goes into a face
			// shared by both ends.
			if (crossedEdges == null)
			{
				return deferEdge(sourcePredecessor, targetPredecessor, edge);
			}
			if (crossedEdges.Count == 0)
			{
				return insertIntoCommonFace(sourcePredecessor, targetPredecessor, edge);
			}

			Node source = edge.Source;
			Node target = edge.Target;
			Edge predecessor = sourcePredecessor;
			Edge successor = targetPredecessor;
			Face face;
			EdgeList path = new EdgeList();
			Node last = source;
			if (sourcePredecessor != null)
			{
				face = embedding.GetFace(sourcePredecessor);
			}
			else
			{
				Edge first = crossedEdges.FirstEdge();
				// Without a predecessor, the start face is whichever side of the first crossed
				// edge contains the source.
				if (embedding.GetFace(first).ContainsNode(last))
				{
					face = embedding.GetFace(first);
				}
				else
				{
					face = embedding.GetFace(embedding.GetReverse(first));
				}
			}

			for (EdgeCursor ec = crossedEdges.Edges(); ec.Ok; ec.Next())
			{
				Edge crossed = ec.Edge;
				// Splitting always uses the forward edge, so a reversed entry is swapped for its
				// reverse.
				if (embedding.IsReversed(crossed))
				{
					crossed = embedding.GetReverse(crossed);
				}
				Node crossing = embedding.SplitEdge(crossed);
				EdgeList inEdges = new EdgeList(crossing.InEdges());
				EdgeList outEdges = new EdgeList(crossing.OutEdges());
				// Splitting replaces the crossed edge, so predecessor and successor references to
				// it are moved to the new halves.
				if (crossed == predecessor)
				{
					predecessor = outEdges.FirstEdge();
				}
				else if (embedding.GetReverse(crossed) == predecessor)
				{
					predecessor = outEdges.LastEdge();
				}
				if (crossed == successor)
				{
					successor = outEdges.FirstEdge();
				}
				else if (embedding.GetReverse(crossed) == successor)
				{
					successor = outEdges.LastEdge();
				}

				Edge created = graph.CreateEdge(last, crossing);
				path.Add(created);
				embedding.InsertEdge(face, created, predecessor, null);
				// The source predecessor only applies to the first segment.
				predecessor = null;
				face = null;
				// The next face is the one where an incoming half is directly followed by an
				// outgoing half, that is the far side.
				for (EdgeCursor ic = inEdges.Edges(); ic.Ok && face == null; ic.Next())
				{
					Face candidate = embedding.GetFace(ic.Edge);
					EdgeCursor fc = candidate.Edges();
					while (fc.Ok && fc.Edge != ic.Edge)
					{
						fc.Next();
					}
					fc.CyclicNext();
					if (outEdges.Contains(fc.Edge))
					{
						predecessor = ic.Edge;
						face = candidate;
					}
				}
				last = crossing;
			}

			graph.HideEdge(edge);
			Edge lastEdge = graph.CreateEdge(last, target);
			path.Add(lastEdge);
			embedding.InsertEdge(face, lastEdge, predecessor, successor);
			Edge[] route = new Edge[path.Count];
			// The segments are recorded as the route of the original edge in crossing order.
			embedding.SetEdgePath(edge, (Edge[])path.ToArray(route));
			embedding.StoreEdge(edge, path, EdgeRouteKind.Default);
			return path;
		}

		/// <summary>
		/// Hides the edge and keeps it for a later insertion.
		/// </summary>
		private EdgeList deferEdge(Edge sourcePredecessor, Edge targetPredecessor, Edge edge)
		{
			EdgeList result = new EdgeList();
			graph.HideEdge(edge);
			embedding.StoreEdge(edge, sourcePredecessor, targetPredecessor);
			result.Add(edge);
			return result;
		}

		/// <summary>
		/// Inserts the edge into a face that contains both of its end nodes.
		/// </summary>
		private EdgeList insertIntoCommonFace(Edge sourcePredecessor, Edge targetPredecessor, Edge edge)
		{
			EdgeList result = new EdgeList();
			Node source = edge.Source;
			Node target = edge.Target;
			graph.HideEdge(edge);
			YList faces = new YList();
			Face face = null;
			if (sourcePredecessor != null || targetPredecessor != null)
			{
				if (sourcePredecessor == null)
				{
					face = embedding.GetFace(targetPredecessor);
				}
				else
				{
					face = embedding.GetFace(sourcePredecessor);
				}
			}
			else
			{
				// The search starts from the end node with the lower index.
				Node start = target;
				Node other = source;
				if (source.Index < target.Index)
				{
					start = source;
					other = target;
				}
				for (EdgeCursor ec = start.OutEdges(); ec.Ok; ec.Next())
				{
					if (ec.Edge != edge)
					{
						faces.Add(embedding.GetFace(ec.Edge));
					}
				}
				for (ICursor cursor = faces.Cursor(); cursor.Ok; cursor.Next())
				{
					Face candidate = (Face)cursor.Current;
					for (EdgeCursor ec = candidate.Edges(); ec.Ok; ec.Next())
					{
						// The last face found that reaches the other node wins.
						if (ec.Edge.Target == other)
						{
							face = embedding.GetFace(ec.Edge);
						}
					}
				}
			}
			if (face == null)
			{
				// The edge is unhidden again before throwing so the graph is left as it was.
				graph.UnhideEdge(edge);
				throw new Exception("No common face found !");
			}
			embedding.InsertEdge(face, edge, sourcePredecessor, targetPredecessor);
			result.Add(edge);
			return result;
		}
	}
}
