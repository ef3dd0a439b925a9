/*
 * Builds a weighted layered graph of its own from a planar embedding. Each inner face gets a
 * vector of nodes, one per layer it spans, and the outer face gets a left and a right vector.
 * Consecutive nodes in a vector are joined by zero-weight edges. Each original edge adds one edge
 * per spanned layer between the vectors of its two faces, weighted by the light and heavy sets and
 * mapped back to that edge. Layers come from a(eX), which runs DXj over the edges EdgeTypeFilter
 * accepts; wu(Dz, eM) builds everything, and eO hands the maps back.
 */
using System;

using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace S
{
	internal sealed class DXn:DuC
	{
		/// <summary>
		/// Layer of each original node, written by a(eX).
		/// </summary>
		private eX nodeLayers;
		private DuC original;
		private Graph originalGraph;
		private eL edgeValues;
		/// <summary>
		/// Maps a face to its node vector; the outer face has none, which a(Dz) uses to fall back
		/// to the outer vectors.
		/// </summary>
		private DRC faceVectors;
		/// <summary>
		/// Maps a face to its lowest value, used as the offset from layer to vector index.
		/// </summary>
		private DRC faceLevels;
		private DRC faceNodes;
		/// <summary>
		/// Maps each edge built for an original edge back to that edge.
		/// </summary>
		private eL edgeOrigins;
		private eI leftOuterFace;
		private eI rightOuterFace;
		private readonly eX nodeLabels;
		private DnC edgeTypes;
		private eL heavyEdges;
		private eL lightEdges;
		/// <summary>
		/// Value returned by a(nodeLayers) during wu.
		/// </summary>
		protected int cpo;

		public DXn(DuC e, DnC f):base(new Graph())
		{
			heavyEdges = null;
			lightEdges = null;
			original = e;
			originalGraph = original.k();
			edgeTypes = f;
			nodeLayers = originalGraph.pN();
			leftOuterFace = new KD();
			rightOuterFace = new KD();
			nodeLabels = base.k().pN();
			edgeValues = base.k().pb();
			faceVectors = ((DLq) original).E();
			faceNodes = ((DLq) original).E();
			edgeOrigins = base.k().pb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(eL e)
		{
			heavyEdges = e;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(eL e)
		{
			lightEdges = e;
		}

		public void wu(Dz e, eM f)
		{
			Graph graph = base.k();
			// e and f's edges are hidden from the original graph only while layers are computed,
			// so layering ignores them; e is removed from f at the end.
			f.Add(e);

			eD hidden = f.c();
			while (hidden.L)
			{
				originalGraph.Op(hidden.h);
				((Df) hidden).h();
			}
			cpo = a(nodeLayers);
			eD restored = f.c();
			while (restored.L)
			{
				originalGraph.z(restored.h);
				((Df) restored).h();
			}

			faceLevels = ((DLq) original).E();
			DRa faces = original.K();
			while (faces.L)
			{
				DRG face = faces.hd();
				int lowest = int.MaxValue;
				int highest = 0;
				eD faceEdges = face.Q();
				while (faceEdges.L)
				{
					Dz faceEdge = faceEdges.h;
					eP source = faceEdge.c;
					eP target = faceEdge.J;
					// lowest takes source layers and highest takes target layers, each combined
					// through Tv.Nqr.s; highest - lowest sets the vector length.
					lowest = Tv.Nqr.s(lowest, a(source), 'ϐ', 950);
					highest = Tv.Nqr.s(highest, a(target), 'Π', 967);
					((Df) faceEdges).h();
				}
				faceLevels.dp(face, lowest);
				if ((object) face == (object) original.s())
				{
					// The outer face gets two parallel vectors, labelled through XR.I from LO or
					// RO and the layer.
					for (int layer = 0; layer < highest - lowest; layer++)
					{
						eP left = graph.W();
						leftOuterFace.Add(left);
						nodeLabels.h(left, XR.I<object, object>("LO", (object) (lowest + layer), 142, 204));
						eP right = graph.W();
						rightOuterFace.Add(right);
						nodeLabels.h(right, XR.I<object, object>("RO", (object) (lowest + layer), 629, 567));
					}
				}
				else
				{
					// For example, lowest 2 and highest 5 give three nodes labelled 2, 3 and 4,
					// and faceLevels holds 2, so layer 3 maps to index 1.
					KD vector = new KD(highest - lowest);
					for (int layer = 0; layer < highest - lowest; layer++)
					{
						eP node = graph.W();
						nodeLabels.G(node, lowest + layer);
						vector.Add(node);
					}
					SetFaceVector(face, vector);
				}
				faces.h();
			}

			DRa innerFaces = original.K();
			while (innerFaces.L)
			{
				DRG face = innerFaces.hd();
				if (!Dnv.e<object, object>(face, original.s(), 812, '\u032A'))
				{
					eI vector = GetFaceVector(face);
					// index starts at 1 so each node links to the one before it; a one-node vector
					// gets no edge.
					for (int index = 1; index < vector.c; index++)
					{
						Dz link = graph.Q((eP) vector.A(index - 1), (eP) vector.A(index));
						this.wu(link, 0d);
					}
				}
				innerFaces.h();
			}

			for (int index = 1; index < leftOuterFace.c; index++)
			{
				Dz link = graph.Q((eP) leftOuterFace.A(index - 1), (eP) leftOuterFace.A(index));
				this.wu(link, 0d);
			}
			for (int index = 1; index < rightOuterFace.c; index++)
			{
				Dz link = graph.Q((eP) rightOuterFace.A(index - 1), (eP) rightOuterFace.A(index));
				this.wu(link, 0d);
			}

			// For each original edge, one edge per layer from first up to but excluding last joins
			// its face's vector to its twin's face's vector at that layer.
			eD edges = originalGraph.pj();
			while (edges.L)
			{
				Dz edge = edges.h;
				Dz twin = ((DLq) original).H(edges.h);
				DRG edgeFace = original.v(edge);
				DRG twinFace = original.v(twin);
				eI edgeVector = a(edge);
				eI twinVector = a(twin);
				if (edgeVector == null)
				{
					edgeVector = leftOuterFace;
				}
				if (twinVector == null)
				{
					twinVector = rightOuterFace;
				}
				int edgeOffset = faceLevels.m(edgeFace);
				int twinOffset = faceLevels.m(twinFace);
				int first = Tv.Nqr.s(nodeLayers.m(edge.c), nodeLayers.m(edge.J), 'Ɏ', 552);
				int last = Tv.Nqr.s(nodeLayers.m(edge.c), nodeLayers.m(edge.J), '}', 26);
				for (int layer = first; layer < last; layer++)
				{
					Dz link = graph.Q((eP) edgeVector.A(layer - edgeOffset), (eP) twinVector.A(layer - twinOffset));
					// Weight 1 if the edge is light, else 100 if it or its twin is heavy, else 10.
					// Light is tested first, so it wins over heavy.
					if (lightEdges != null && lightEdges.q(edge))
					{
						this.wu(link, 1d);
					}
					else if (heavyEdges != null && (heavyEdges.q(edge) || heavyEdges.q(twin)))
					{
						this.wu(link, 100d);
					}
					else
					{
						this.wu(link, 10d);
					}
					this.wu(link, edge);
				}
				((Df) edges).h();
			}
			original.g();
			// Undoes the Add at the start, so f leaves with its earlier edges.
			f.Remove((object) e);
		}

		protected void wu(DRG e, eP f)
		{
			faceNodes.ek(e, f);
		}

		protected eP b(DRG e)
		{
			return (eP) faceNodes.u(e);
		}
		
		protected internal Dz b(Dz e)
		{
			return (Dz) edgeOrigins.u(e);
		}
		
		protected void wu(Dz e, Dz f)
		{
			edgeOrigins.h(e, f);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double e)
		{
			// Sets the same value on every edge of the new graph.
			eD f = k().pj();
			while (true)
			{
				if (!f.L)
				{
					break;
				}
				edgeValues.y(f.h, e);
				((Df) f).h();
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		protected internal eL c()
		{
			return edgeValues;
		}
		
		protected double yj(Dz e)
		{
			return edgeValues.k(e);
		}
		
		protected internal void wu(Dz e, double f)
		{
			edgeValues.y(e, f);
		}

		protected internal void wu(eP e, System.Object f)
		{
			nodeLabels.h(e, f);
		}

		protected System.Object b(eP e)
		{
			return nodeLabels.u(e);
		}

		protected internal int yj(DRG e)
		{
			return faceLevels.m(e);
		}

		protected internal int a(eP e)
		{
			return nodeLayers.m(e);
		}
		
		private eI GetFaceVector(DRG e)
		{
			return (eI) faceVectors.u(e);
		}
		
		private void SetFaceVector(DRG e, eI f)
		{
			faceVectors.ek(e, f);
		}

		/// <summary>
		/// Without a face vector, an edgeTypes value of 1 picks the left outer vector and any other
		/// value picks the right.
		/// </summary>
		protected internal eI a(Dz e)
		{
			DRG face = original.v(e);
			eI vector = GetFaceVector(face);
			if (vector == null)
			{
				if (edgeTypes.a(e) != 1)
				{
					vector = rightOuterFace;
				}
				else
				{
					vector = leftOuterFace;
				}
			}
			return vector;
		}
		/// <summary> gets the left outer face.
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected eI b()
		{
			return leftOuterFace;
		}
		/// <summary> gets the right outer face.
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected eI a()
		{
			return rightOuterFace;
		}
		
		/// <summary>
		/// Compares with Equals against both outer vectors.
		/// </summary>
		protected internal bool b(eI e)
		{
			return ((KL)e).Equals(leftOuterFace) || ((KL)e).Equals(rightOuterFace);
		}
		/// <summary> returns the outer face vector that isn't the given one.
		/// 
		/// </summary>
		protected internal eI a(eI e)
		{
			if (((KL)e).Equals(leftOuterFace))
			{
				return rightOuterFace;
			}
			else if (((KL)e).Equals(rightOuterFace))
			{
				return leftOuterFace;
			}

			throw new System.Exception("given vector equals neither the left nor the right outer face vector!");
		}
		
		/// <summary>
		/// Nodes are visited in DXj order. Each gets one more than the Tv.Nqr.s combination of its
		/// filtered predecessors' layers, seeded with -1, and result combines every layer written
		/// the same way.
		/// </summary>
		internal int a(eX e)
		{
			eL filter = new EdgeTypeFilter(this);
			eK order = DXj.o(originalGraph, filter);
			int result = 0;
			eR nodes = order.H();
			while (nodes.L)
			{
				// Every node starts at -1, so a node without predecessors ends up at layer 0.
				e.G(nodes.A, -1);
				nodes.h();
			}
			nodes = order.H();
			while (nodes.L)
			{
				eP node = nodes.A;
				int layer = -1;
				eD inEdges = node.v();
				while (inEdges.L)
				{
					if (filter.q(inEdges.h))
					{
						layer = Tv.Nqr.s(layer, e.m(inEdges.h.c), 'Ƨ', 448);
					}
					((Df) inEdges).h();
				}
				e.G(node, layer + 1);
				result = Tv.Nqr.s(result, layer + 1, 'ȳ', 596);
				nodes.h();
			}
			return result;
		}
		
		/// <summary>
		/// The maps taken in the constructor and in wu go back to their graph or embedding before
		/// the base cleanup.
		/// </summary>
		public override void eO()
		{
			Graph graph = base.k();
			originalGraph.DX(nodeLayers);
			graph.DQ(edgeValues);
			((DLq) original).a(faceVectors);
			((DLq) original).a(faceLevels);
			((DLq) original).a(faceNodes);
			graph.DQ(edgeOrigins);
			base.eO();
		}

		/// <summary>
		/// Accepts an edge when edgeTypes gives it the value 1; it both guides DXj and picks
		/// predecessors in a(eX).
		/// </summary>
		private sealed class EdgeTypeFilter : MI
		{
			private readonly DXn owner;

			public EdgeTypeFilter(DXn e)
			{
				owner = e;
			}

			public override bool q(object e)
			{
				return owner.edgeTypes.a((Dz) e) == 1;
			}
		}
	}
}
