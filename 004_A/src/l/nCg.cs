/*
 * Builds a separate dual graph, layered, from an embedding. Source nodes get layers from a(DC),
 * counting only edges whose direction is 1. Each face other than source.s() gets one new node per
 * layer it spans, and source.s() gets a left and a right chain instead. Every source edge is
 * crossed by one weighted dual edge per layer it spans, joining the node lists on its two sides.
 * Weights, node data, face node lists and the source edge behind each dual edge live in maps that
 * iD returns to their creators.
 */
using l;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal sealed class nCg : niK
	{
		private DC layerMap;
		private niK source;
		private zaldaNia.jalsaTro.Algorithms.Graph sourceGraph;
		private Ds edgeWeights;
		private nsK faceNodes;
		private nsK faceMinLayers;
		private nsK faceDummies;
		private Ds edgeOrigins;
		/// <summary>
		/// Node chains standing for the source.s() face, one node per layer; a(Dp) falls back to
		/// one of them, chosen by edge direction.
		/// </summary>
		private DX leftOuter;
		private DX rightOuter;
		private readonly DC nodeData;
		private nMK directions;
		private Ds expensiveEdges;
		private Ds cheapEdges;
		protected int layerCount;

		/// <summary>
		/// The base gets a fresh empty graph that receives every dual node and edge; maps made from
		/// base.k() belong to it, the rest to the source graph or embedding.
		/// </summary>
		public nCg(niK embedding, nMK edgeDirections) : base(new zaldaNia.jalsaTro.Algorithms.Graph())
		{
			expensiveEdges = null;
			cheapEdges = null;
			source = embedding;
			sourceGraph = source.k();
			directions = edgeDirections;
			layerMap = sourceGraph.EX();
			leftOuter = new DB();
			rightOuter = new DB();
			nodeData = base.k().EX();
			edgeWeights = base.k().EM();
			faceNodes = source.W();
			faceDummies = source.W();
			edgeOrigins = base.k().EM();
		}

		public void a(Ds edges)
		{
			expensiveEdges = edges;
		}

		public void b(Ds edges)
		{
			cheapEdges = edges;
		}

		/// <summary>
		/// edge is added to edges, and all of them are hidden from the source graph only while
		/// layers are computed, so layering runs without them. They are restored before the dual
		/// edges are built, which therefore cross them too, and edge is removed from the list at
		/// the end.
		/// </summary>
		public void sl(Dp edge, De edges)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = base.k();
			edges.Add(edge);
			Di hidden = edges.u();
			while (hidden.r)
			{
				sourceGraph.nf(hidden.T);
				hidden.e();
			}
			layerCount = a(layerMap);
			Di restored = edges.u();
			while (restored.r)
			{
				sourceGraph.z(restored.T);
				restored.e();
			}
			faceMinLayers = source.W();
			nsz faces = source.t();
			while (faces.r)
			{
				nif face = faces.hd();
				// The span maxLayer - minLayer, folded over the face's edges through niH.b on
				// source nodes and HQ.u on target nodes, sets how many nodes the face gets.
				int minLayer = int.MaxValue;
				int maxLayer = 0;
				Di faceEdges = face.r();
				while (faceEdges.r)
				{
					Dp faceEdge = faceEdges.T;
					DH from = faceEdge.d;
					DH to = faceEdge.A;
					minLayer = niH.b(minLayer, a(from), 892, '\u0326');
					maxLayer = HQ.u(maxLayer, a(to), 780, 799);
					faceEdges.e();
				}
				faceMinLayers.Of(face, minLayer);
				if (face != source.s())
				{
					// One node per layer from minLayer up to maxLayer. A face spanning layers 2 to
					// 5 gets nodes with data 2, 3 and 4, and faceMinLayers keeps 2 to turn a layer
					// back into a list index.
					DB nodes = new DB(maxLayer - minLayer);
					for (int index = 0; index < maxLayer - minLayer; index++)
					{
						DH node = graph.F();
						nodeData.g(node, minLayer + index);
						nodes.Add(node);
					}
					SetFaceNodes(face, nodes);
				}
				else
				{
					// The source.s() face gets no faceNodes entry; instead each layer adds a node
					// to both outer chains, tagged with nMK.R results for "LO" and "RO".
					for (int index = 0; index < maxLayer - minLayer; index++)
					{
						DH left = graph.F();
						leftOuter.Add(left);
						nodeData.U(left, nMK.R<object, object>("LO", minLayer + index, 478, 456));
						DH right = graph.F();
						rightOuter.Add(right);
						nodeData.U(right, nMK.R<object, object>("RO", minLayer + index, 1020, 1002));
					}
				}
				faces.e();
			}
			nsz innerFaces = source.t();
			while (innerFaces.r)
			{
				nif face = innerFaces.hd();
				if (!Qi.b<object, object>(face, source.s(), 698, 756))
				{
					DX nodes = GetFaceNodes(face);
					// Consecutive nodes of each chain are joined by weight-0 edges.
					for (int index = 1; index < nodes.i; index++)
					{
						Dp chain = graph.U((DH)nodes.M(index - 1), (DH)nodes.M(index));
						this.sl(chain, 0d);
					}
				}
				innerFaces.e();
			}
			for (int index = 1; index < leftOuter.i; index++)
			{
				Dp chain = graph.U((DH)leftOuter.M(index - 1), (DH)leftOuter.M(index));
				this.sl(chain, 0d);
			}
			for (int index = 1; index < rightOuter.i; index++)
			{
				Dp chain = graph.U((DH)rightOuter.M(index - 1), (DH)rightOuter.M(index));
				this.sl(chain, 0d);
			}
			Di originalEdges = sourceGraph.EC();
			while (originalEdges.r)
			{
				Dp current = originalEdges.T;
				Dp reverse = source.G(originalEdges.T);
				nif currentFace = source.Y(current);
				nif reverseFace = source.Y(reverse);
				DX leftNodes = a(current);
				DX rightNodes = a(reverse);
				if (leftNodes == null)
				{
					leftNodes = leftOuter;
				}
				if (rightNodes == null)
				{
					rightNodes = rightOuter;
				}
				int leftOffset = faceMinLayers.R(currentFace);
				int rightOffset = faceMinLayers.R(reverseFace);
				// One dual edge per layer from start up to, but not including, end. Each side's
				// node is found by subtracting that side's face minimum layer from the layer.
				int start = niH.b(layerMap.R(current.d), layerMap.R(current.A), 12, 'V');
				int end = HQ.u(layerMap.R(current.d), layerMap.R(current.A), 399, 412);
				for (int layer = start; layer < end; layer++)
				{
					Dp dual = graph.U((DH)leftNodes.M(layer - leftOffset), (DH)rightNodes.M(layer - rightOffset));
					// Weight 1 if cheapEdges accepts the edge itself, else 100 if expensiveEdges
					// accepts it or its reverse, else 10; cheap wins when both match. Every dual
					// edge records current as its origin.
					if (cheapEdges != null && cheapEdges.K(current))
					{
						this.sl(dual, 1d);
					}
					else if (expensiveEdges != null && (expensiveEdges.K(current) || expensiveEdges.K(reverse)))
					{
						this.sl(dual, 100d);
					}
					else
					{
						this.sl(dual, 10d);
					}
					this.sl(dual, current);
				}
				originalEdges.e();
			}
			((nfV)source).F();
			edges.Remove(edge);
		}

		protected void sl(nif face, DH node)
		{
			faceDummies.ij(face, node);
		}

		protected DH b(nif face)
		{
			return (DH)faceDummies.l(face);
		}

		protected internal Dp b(Dp edge)
		{
			return (Dp)edgeOrigins.l(edge);
		}

		protected void sl(Dp edge, Dp origin)
		{
			edgeOrigins.U(edge, origin);
		}

		/// <summary>
		/// Gives the same weight to every edge currently in the dual graph.
		/// </summary>
		public void a(double weight)
		{
			Di edges = k().EC();
			while (edges.r)
			{
				edgeWeights.T(edges.T, weight);
				edges.e();
			}
		}

		protected internal Ds c()
		{
			return edgeWeights;
		}

		protected double TV(Dp edge)
		{
			return edgeWeights.j(edge);
		}

		protected internal void sl(Dp edge, double weight)
		{
			edgeWeights.T(edge, weight);
		}

		protected internal void sl(DH node, object data)
		{
			nodeData.U(node, data);
		}

		protected object b(DH node)
		{
			return nodeData.l(node);
		}

		protected internal int TV(nif face)
		{
			return faceMinLayers.R(face);
		}

		protected internal int a(DH node)
		{
			return layerMap.R(node);
		}

		private DX GetFaceNodes(nif face)
		{
			return (DX)faceNodes.l(face);
		}

		private void SetFaceNodes(nif face, DX nodes)
		{
			faceNodes.ij(face, nodes);
		}

		/// <summary>
		/// Returns the node list of the face on edge's side. A face with no stored list, which is
		/// the source.s() face, yields leftOuter for direction 1 and rightOuter otherwise.
		/// </summary>
		protected internal DX a(Dp edge)
		{
			nif face = source.Y(edge);
			DX nodes = GetFaceNodes(face);
			if (nodes == null)
			{
				if (directions.a(edge) == 1)
				{
					nodes = leftOuter;
				}
				else
				{
					nodes = rightOuter;
				}
			}
			return nodes;
		}

		protected DX b()
		{
			return leftOuter;
		}

		protected DX a()
		{
			return rightOuter;
		}

		protected internal bool b(DX nodes)
		{
			return ((Dy)nodes).Equals(leftOuter) || ((Dy)nodes).Equals(rightOuter);
		}

		/// <summary>
		/// Swaps one outer chain for the other; any other list throws.
		/// </summary>
		protected internal DX a(DX nodes)
		{
			if (((Dy)nodes).Equals(leftOuter))
			{
				return rightOuter;
			}
			if (((Dy)nodes).Equals(rightOuter))
			{
				return leftOuter;
			}
			throw new System.Exception("given vector equals neither the left nor the right outer face vector!");
		}

		/// <summary>
		/// Sets every node in nCa.b's order to -1, then visits them in that order. Each node gets
		/// one more than the HQ.u fold, from -1, of the layers of its accepted in-edges' sources,
		/// so a node with no accepted in-edges gets 0. A source not yet visited still reads -1.
		/// Returns the HQ.u fold, from 0, of all assigned layers.
		/// </summary>
		internal int a(DC layers)
		{
			Ds filter = new DirectedEdgeFilter(this);
			DO order = nCa.b(sourceGraph, filter);
			int maxLayer = 0;
			DM reset = order.P();
			while (reset.r)
			{
				layers.g(reset.c, -1);
				reset.e();
			}
			DM nodes = order.P();
			while (nodes.r)
			{
				DH node = nodes.c;
				int layer = -1;
				Di inEdges = node.WR();
				while (inEdges.r)
				{
					if (filter.K(inEdges.T))
					{
						layer = HQ.u(layer, layers.R(inEdges.T.d), 1019, 1000);
					}
					inEdges.e();
				}
				layers.g(node, layer + 1);
				maxLayer = HQ.u(maxLayer, layer + 1, 194, 209);
				nodes.e();
			}
			return maxLayer;
		}

		/// <summary>
		/// Returns each map to the graph or embedding that created it, then runs the base cleanup.
		/// </summary>
		public override void iD()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = base.k();
			sourceGraph.nk(layerMap);
			graph.nr(edgeWeights);
			((nfV)source).a(faceNodes);
			((nfV)source).a(faceMinLayers);
			((nfV)source).a(faceDummies);
			graph.nr(edgeOrigins);
			base.iD();
		}

		/// <summary>
		/// Accepts only edges whose direction is 1; a(DC) uses it both for nCa.b's order and to
		/// choose which in-edges count.
		/// </summary>
		private sealed class DirectedEdgeFilter : Te
		{
			private readonly nCg owner;

			public DirectedEdgeFilter(nCg owner)
			{
				this.owner = owner;
			}

			public override bool K(object item)
			{
				return owner.directions.a((Dp)item) == 1;
			}
		}
	}
}
