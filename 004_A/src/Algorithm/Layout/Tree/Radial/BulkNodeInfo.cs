/*
 * Builds a layered dual graph over a planar embedding; the dual is this object's own embedding
 * graph, and a cheapest path through it shows which edges a new edge should cross. buildDualGraph
 * hides the edge to insert and the listed edges, then layers the remaining nodes by longest path
 * along orientation-1 edges. Each inner face gets a column of dual nodes, one per layer it spans,
 * and the outer face gets a left and a right column. Column nodes are chained at cost 0. For each
 * original edge, one dual edge per spanned layer joins the columns on its two sides, weighted 1,
 * 10 or 100. originalEdges and getColumn map dual results back to the embedding.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace Algorithm.Layout.Tree.Radial
{
	/// <summary>
	/// Layered dual graph of an embedding whose edges carry crossing costs.
	/// </summary>
	internal sealed class BulkNodeInfo : Embedding
	{
		/// <summary>
		/// Layer of each original node, filled by assignLayers during buildDualGraph.
		/// </summary>
		private INodeMap layers;
		private Embedding embedding;
		private Graph graph;
		private IEdgeMap costs;
		/// <summary>
		/// Maps an inner face to its IList of dual nodes, where index 0 is the face's lowest layer;
		/// the outer face has no entry.
		/// </summary>
		private IFaceMap faceColumns;
		/// <summary>
		/// Lowest layer of each face, used as the offset into its column.
		/// </summary>
		private IFaceMap faceLayers;
		private IFaceMap faceNodes;
		private IEdgeMap originalEdges;
		private IList leftOuter;
		private IList rightOuter;
		/// <summary>
		/// Dual node data: the layer as an int for inner-face nodes, or "LO"/"RO" followed by the
		/// layer for outer-face nodes.
		/// </summary>
		private readonly INodeMap nodeData;
		private OrientationInfo orientation;
		private IEdgeMap penalizedEdges;
		private IEdgeMap preferredEdges;
		/// <summary>
		/// Highest layer found by the latest buildDualGraph.
		/// </summary>
		protected int maxLayer;

		/// <summary>
		/// The base embedding wraps a fresh, empty Graph that becomes the dual. nodeData, costs and
		/// originalEdges live on that dual, while layers lives on the original graph and the face
		/// maps on the original embedding.
		/// </summary>
		public BulkNodeInfo(Embedding embedding, OrientationInfo orientation)
			: base(new Graph())
		{
			penalizedEdges = null;
			preferredEdges = null;
			this.embedding = embedding;
			graph = this.embedding.GetGraph();
			this.orientation = orientation;
			layers = graph.CreateNodeMap();
			leftOuter = new ArrayList();
			rightOuter = new ArrayList();
			nodeData = base.GetGraph().CreateNodeMap();
			costs = base.GetGraph().CreateEdgeMap();
			faceColumns = this.embedding.CreateFaceMap();
			faceNodes = this.embedding.CreateFaceMap();
			originalEdges = base.GetGraph().CreateEdgeMap();
		}

		/// <summary>
		/// Edges whose crossing is expensive.
		/// </summary>
		public IEdgeMap PenalizedEdges
		{
			set { penalizedEdges = value; }
		}

		/// <summary>
		/// Edges whose crossing is cheap.
		/// </summary>
		public IEdgeMap PreferredEdges
		{
			set { preferredEdges = value; }
		}

		/// <summary>
		/// Builds the dual graph for inserting the given edge while the
		/// edges of the given list are hidden for the layering.
		/// </summary>
		/// <param name="edge">The edge that shall be inserted.</param>
		/// <param name="hiddenEdges">Edges ignored while the layers are computed.</param>
		public void buildDualGraph(Edge edge, EdgeList hiddenEdges)
		{
			Graph dual = base.GetGraph();
			// The edge is added to the caller's list so it is hidden as well, and it is removed
			// again at the end, leaving the list as it was.
			hiddenEdges.Add(edge);
			for (EdgeCursor ec = hiddenEdges.Edges(); ec.Ok; ec.Next())
			{
				graph.HideEdge(ec.Edge);
			}
			// Layers are computed while the hidden edges are absent, so those edges do not
			// lengthen any path.
			maxLayer = assignLayers(layers);
			for (EdgeCursor ec = hiddenEdges.Edges(); ec.Ok; ec.Next())
			{
				graph.UnhideEdge(ec.Edge);
			}
			// Hiding and unhiding edges may leave the face lists stale, so the faces are
			// recalculated before they are used.
			embedding.CalculateFaces();

			faceLayers = embedding.CreateFaceMap();
			for (FaceCursor fc = embedding.GetFaceCursor(); fc.Ok; fc.Next())
			{
				Face face = fc.Face;
				// The lowest source layer and the highest target layer bound the rows a face
				// spans. For example, edges with layers from 2 to 5 give min 2 and max 5, and a
				// three-node column for layers 2, 3 and 4.
				int minFaceLayer = int.MaxValue;
				int maxFaceLayer = 0;
				for (EdgeCursor ec = face.Edges(); ec.Ok; ec.Next())
				{
					Edge faceEdge = ec.Edge;
					minFaceLayer = Math.Min(minFaceLayer, getLayer(faceEdge.Source));
					maxFaceLayer = Math.Max(maxFaceLayer, getLayer(faceEdge.Target));
				}
				faceLayers.SetInt(face, minFaceLayer);
				if (face != embedding.GetOuterFace())
				{
					IList column = new ArrayList(maxFaceLayer - minFaceLayer);
					for (int i = 0; i < maxFaceLayer - minFaceLayer; i++)
					{
						Node node = dual.CreateNode();
						nodeData.SetInt(node, minFaceLayer + i);
						column.Add(node);
					}
					setFaceColumn(face, column);
				}
				else
				{
					// The outer face gets two columns of equal height instead of one; getColumn
					// and getOppositeOuterColumn choose between them.
					for (int i = 0; i < maxFaceLayer - minFaceLayer; i++)
					{
						Node left = dual.CreateNode();
						leftOuter.Add(left);
						nodeData.Set(left, "LO" + (minFaceLayer + i));
						Node right = dual.CreateNode();
						rightOuter.Add(right);
						nodeData.Set(right, "RO" + (minFaceLayer + i));
					}
				}
			}

			for (FaceCursor fc = embedding.GetFaceCursor(); fc.Ok; fc.Next())
			{
				Face face = fc.Face;
				if (face == embedding.GetOuterFace())
				{
					continue;
				}
				IList column = getFaceColumn(face);
				// Joining consecutive column nodes at cost 0 makes moving between layers inside
				// one face free, so only crossing an original edge costs anything.
				for (int i = 1; i < column.Count; i++)
				{
					Edge columnEdge = dual.CreateEdge((Node)column[i - 1], (Node)column[i]);
					setCost(columnEdge, 0d);
				}
			}
			for (int i = 1; i < leftOuter.Count; i++)
			{
				Edge columnEdge = dual.CreateEdge((Node)leftOuter[i - 1], (Node)leftOuter[i]);
				setCost(columnEdge, 0d);
			}
			for (int i = 1; i < rightOuter.Count; i++)
			{
				Edge columnEdge = dual.CreateEdge((Node)rightOuter[i - 1], (Node)rightOuter[i]);
				setCost(columnEdge, 0d);
			}

			for (EdgeCursor ec = graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge original = ec.Edge;
				Edge reverse = embedding.GetReverse(original);
				Face face = embedding.GetFace(original);
				Face reverseFace = embedding.GetFace(reverse);
				IList column = getColumn(original);
				IList reverseColumn = getColumn(reverse);
				if (column == null)
				{
					column = leftOuter;
				}
				if (reverseColumn == null)
				{
					reverseColumn = rightOuter;
				}
				int offset = faceLayers.GetInt(face);
				int reverseOffset = faceLayers.GetInt(reverseFace);
				int from = Math.Min(layers.GetInt(original.Source), layers.GetInt(original.Target));
				int to = Math.Max(layers.GetInt(original.Source), layers.GetInt(original.Target));
				// For an edge spanning layers 3 to 5 in a face with offset 2, dual edges are made
				// at layers 3 and 4, from column[1] and column[2] to the nodes of the same layers
				// on the reverse side.
				for (int layer = from; layer < to; layer++)
				{
					Edge dualEdge = dual.CreateEdge((Node)column[layer - offset], (Node)reverseColumn[layer - reverseOffset]);
					// Preferred is tested on the edge only, and penalized on the edge or its
					// reverse; preference wins when both hold. One penalized crossing costs as
					// much as ten ordinary ones.
					if (preferredEdges != null && preferredEdges.GetBool(original))
					{
						setCost(dualEdge, 1d);
					}
					else if (penalizedEdges != null && (penalizedEdges.GetBool(original) || penalizedEdges.GetBool(reverse)))
					{
						setCost(dualEdge, 100d);
					}
					else
					{
						setCost(dualEdge, 10d);
					}
					// Lets a path found in the dual be mapped back to the original edges it
					// crosses.
					setOriginalEdge(dualEdge, original);
				}
			}
			hiddenEdges.Remove(edge);
		}

		protected void setFaceNode(Face face, Node node)
		{
			faceNodes.Set(face, node);
		}

		protected Node getFaceNode(Face face)
		{
			return (Node)faceNodes.Get(face);
		}

		protected internal Edge getOriginalEdge(Edge edge)
		{
			return (Edge)originalEdges.Get(edge);
		}

		protected void setOriginalEdge(Edge edge, Edge original)
		{
			originalEdges.Set(edge, original);
		}

		/// <summary>
		/// Assigns the same cost to all edges of the dual graph.
		/// </summary>
		public double UniformCost
		{
			// Overwrites every dual edge, including the zero-cost column edges set by
			// buildDualGraph.
			set
			{
				for (EdgeCursor ec = GetGraph().GetEdgeCursor(); ec.Ok; ec.Next())
				{
					costs.SetDouble(ec.Edge, value);
				}
			}
		}

		protected internal IEdgeMap CostMap
		{
			get { return costs; }
		}

		protected double getCost(Edge edge)
		{
			return costs.GetDouble(edge);
		}

		protected internal void setCost(Edge edge, double cost)
		{
			costs.SetDouble(edge, cost);
		}

		protected internal void setNodeData(Node node, object data)
		{
			nodeData.Set(node, data);
		}

		protected object getNodeData(Node node)
		{
			return nodeData.Get(node);
		}

		protected internal int getFaceLayer(Face face)
		{
			return faceLayers.GetInt(face);
		}

		protected internal int getLayer(Node node)
		{
			return layers.GetInt(node);
		}

		private IList getFaceColumn(Face face)
		{
			return (IList)faceColumns.Get(face);
		}

		private void setFaceColumn(Face face, IList column)
		{
			faceColumns.Set(face, column);
		}

		/// <summary>
		/// An inner face returns its own column. For the outer face, orientation 1 picks leftOuter
		/// and any other value picks rightOuter.
		/// </summary>
		protected internal IList getColumn(Edge edge)
		{
			Face face = embedding.GetFace(edge);
			IList column = getFaceColumn(face);
			if (column == null)
			{
				if (orientation.GetOrientation(edge) != 1)
				{
					column = rightOuter;
				}
				else
				{
					column = leftOuter;
				}
			}
			return column;
		}

		protected IList LeftOuterColumn
		{
			get { return leftOuter; }
		}

		protected IList RightOuterColumn
		{
			get { return rightOuter; }
		}

		protected internal bool isOuterColumn(IList column)
		{
			return column.Equals(leftOuter) || column.Equals(rightOuter);
		}

		protected internal IList getOppositeOuterColumn(IList column)
		{
			if (column.Equals(leftOuter))
			{
				return rightOuter;
			}
			if (column.Equals(rightOuter))
			{
				return leftOuter;
			}
			// Reached only when the column is neither outer column.
			throw new Exception("given vector equals neither the left nor the right outer face vector!");
		}

		/// <summary>
		/// Assigns each node of the original graph the length of the longest
		/// path that leads to it and returns the highest layer.
		/// </summary>
		internal int assignLayers(INodeMap layerMap)
		{
			// The filter keeps only edges with orientation 1, both for the sort and for the
			// predecessor scan below.
			IEdgeMap filter = new OrientationFilter(this);
			NodeList order = Sorting.TopologicalSort(graph, filter);
			int max = 0;
			for (NodeCursor nc = order.Nodes(); nc.Ok; nc.Next())
			{
				// Every node starts at -1, so a node with no filtered in-edge ends at layer 0.
				layerMap.SetInt(nc.Node, -1);
			}
			// In topological order every predecessor already has its final layer. For example,
			// a->b->c plus a->c gives a 0, b 1 and c 2, because c follows the longer path.
			for (NodeCursor nc = order.Nodes(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				int layer = -1;
				for (EdgeCursor pc = node.InEdges(); pc.Ok; pc.Next())
				{
					if (!filter.GetBool(pc.Edge))
					{
						continue;
					}
					layer = Math.Max(layer, layerMap.GetInt(pc.Edge.Source));
				}
				layerMap.SetInt(node, layer + 1);
				max = Math.Max(max, layer + 1);
			}
			// The result is at least 0, even when the graph is empty.
			return max;
		}

		/// <summary>
		/// Releases the maps on the original graph, the embedding and the dual before the base
		/// embedding is disposed.
		/// </summary>
		public override void Dispose()
		{
			Graph dual = base.GetGraph();
			graph.DisposeNodeMap(layers);
			dual.DisposeEdgeMap(costs);
			((IFaceMapFactory)embedding).DisposeFaceMap(faceColumns);
			((IFaceMapFactory)embedding).DisposeFaceMap(faceLayers);
			((IFaceMapFactory)embedding).DisposeFaceMap(faceNodes);
			dual.DisposeEdgeMap(originalEdges);
			base.Dispose();
		}

		private sealed class OrientationFilter : EdgeMapAdapter
		{
			private readonly BulkNodeInfo owner;

			public OrientationFilter(BulkNodeInfo owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// An edge passes only when its orientation is 1.
			/// </summary>
			public override bool GetBool(object dataHolder)
			{
				return owner.orientation.GetOrientation((Edge)dataHolder) == 1;
			}
		}
	}
}
