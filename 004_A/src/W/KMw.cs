/*
 * Builds a helper graph over the faces of an inner layout: each face gets a chain of nodes, one
 * per layer its border spans, and each inner edge becomes helper edges joining the chains on its
 * two sides, one per layer it spans. Layers come from a(si), which numbers nodes along a KMe order
 * using only edges whose edgeSides value is 1. XD(edge, edges) builds all of it; the outer face
 * gets a left and a right chain instead of one. Helper edge costs live in edgeCosts, and YH
 * releases the maps.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed class KMw : KYu
	{
		private zaldaNia.jalsaTro.Algorithms.Graph innerGraph;
		private KYu inner;
		private si nodeLayers;           //a mapping of nodes to layers
		private sp edgeCosts;            //a mapping of edges to their cost value
		private Kwu faceChains;          //mapping faces to the chains of helper nodes
		private Kwu faceMinLayers;       //mapping faces to the lowest layer on their border

		private Kwu faceNodes;
		private sp originalEdges;        //mapping helper edges to the edges they cross
		private sl leftOuterChain;       //stores the helper nodes of the left outer face
		private sl rightOuterChain;      //stores the helper nodes of the right outer face
		private readonly si nodeLabels;
		private KXu edgeSides;
		private sp heavyEdges = null;
		private sp lightEdges = null;

		private int maxLayer;

		/// <summary>
		/// Node labels, costs and crossed-edge maps are created from k(), node layers from the
		/// inner graph, and face maps from the inner layout.
		/// </summary>
		public KMw(KYu e, KXu g) : base(new Graph())
		{
			this.inner = e;
			innerGraph = this.inner.k();
			edgeSides = g;

			nodeLayers = innerGraph.Jh();
			leftOuterChain = new su();
			rightOuterChain = new su();
			nodeLabels = k().Jh();
			edgeCosts = k().Jq();
			faceChains = this.inner.A();
			faceNodes = this.inner.A();
			originalEdges = k().Jq();
		}

		#region Getter/Setter

		[System.Runtime.CompilerServices.SpecialName]
		public void a(sp e)
		{
			heavyEdges = e;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(sp e)
		{
			lightEdges = e;
		}

		#endregion

		/// <summary>
		/// edge and the listed edges are hidden only while layers are computed, so they play no
		/// part in the layering, and are then restored; edge is removed from the list again at the
		/// end.
		/// </summary>
		public void XD(Kz edge, se edges)
		{
			Graph helperGraph = k();

			edges.Add(edge);

			for (sK hidden = edges.d(); hidden.W; hidden.V()) {
				innerGraph.HW(hidden.D);
			}

			maxLayer = a(nodeLayers);

			for (sK restored = edges.d(); restored.W; restored.V()) {
				innerGraph.Z(restored.D);
			}

			faceMinLayers = this.inner.A();
			for (KwT faces = this.inner.L(); faces.W; faces.V()) {
				Kwo face = faces.hd();
				int minLayer = int.MaxValue;
				int maxFaceLayer = 0;
				for (sK faceEdges = face.A(); faceEdges.W; faceEdges.V()) {
					Kz faceEdge = faceEdges.D;
					sH source = faceEdge.F;
					sH target = faceEdge.j;
					// minLayer folds Yv.J over source layers and maxFaceLayer folds Hz.Xf.f over
					// target layers of the border edges. A chain gets one node per layer from
					// minLayer up to, but not including, maxFaceLayer.
					minLayer = Yv.J(minLayer, a(source), 81, 17);
					maxFaceLayer = Hz.Xf.f(maxFaceLayer, a(target), 296, 267);
				}

				faceMinLayers.jW(face, minLayer);
				// The outer face gets two parallel chains labeled with KlJ.r values; other faces
				// get one chain labeled with the plain layer number.
				if (ReferenceEquals(face, this.inner.s())) {
					for (int offset = 0; offset < maxFaceLayer - minLayer; offset++) {
						sH left = helperGraph.q();
						leftOuterChain.Add(left);
						nodeLabels.V(left, KlJ.r<object, object>("LO", minLayer + offset, 358, 'Ļ'));
						sH right = helperGraph.q();
						rightOuterChain.Add(right);
						nodeLabels.V(right, KlJ.r<object, object>("RO", minLayer + offset, 240, '\u00AD'));
					}
				} else {
					su chain = new su(maxFaceLayer - minLayer);
					for (int offset = 0; offset < maxFaceLayer - minLayer; offset++) {
						sH chainNode = helperGraph.q();
						nodeLabels.T(chainNode, minLayer + offset);
						chain.Add(chainNode);
					}
					SetChain(face, chain);
				}
			}

			for (KwT faces = this.inner.L(); faces.W; faces.V()) {
				Kwo face = faces.hd();
				if (Ke.v<object, object>(face, this.inner.s(), 161, 142))
					continue;

				sl chain = GetChain(face);
				for (int index = 1; index < chain.W; index++) {
					Kz chainEdge = helperGraph.c((sH)chain.s(index - 1), (sH)chain.s(index));
					XD(chainEdge, 0d);
				}
			}

			// Consecutive chain nodes are joined by cost-0 edges.
			for (int index = 1; index < leftOuterChain.W; index++) {
				Kz chainEdge = helperGraph.c((sH)leftOuterChain.s(index - 1), (sH)leftOuterChain.s(index));
				XD(chainEdge, 0d);
			}

			for (int index = 1; index < rightOuterChain.W; index++) {
				Kz chainEdge = helperGraph.c((sH)rightOuterChain.s(index - 1), (sH)rightOuterChain.s(index));
				XD(chainEdge, 0d);
			}

			for (sK innerEdges = innerGraph.A(); innerEdges.W; innerEdges.V()) {
				Kz innerEdge = innerEdges.D;
				Kz reverse = this.inner.v(innerEdge);
				Kwo leftFace = this.inner.S(innerEdge);
				Kwo rightFace = this.inner.S(reverse);
				sl leftChain = a(innerEdge);
				sl rightChain = a(reverse);
				if (ReferenceEquals(leftChain, null))
					leftChain = leftOuterChain;
				if (ReferenceEquals(rightChain, null))
					rightChain = rightOuterChain;

				int leftOffset = faceMinLayers.U(leftFace);
				int rightOffset = faceMinLayers.U(rightFace);
				int fromLayer = Yv.J(nodeLayers.U(innerEdge.F), nodeLayers.U(innerEdge.j), 112, 48);
				int toLayer = Hz.Xf.f(nodeLayers.U(innerEdge.F), nodeLayers.U(innerEdge.j), 381, 350);
				// Example: a face with stored minimum 2 has chain nodes for layers 2, 3 and 4; an
				// edge with fromLayer 3 and toLayer 5 uses chain indices 1 and 2, adding one
				// crossing edge per layer.
				for (int layer = fromLayer; layer < toLayer; layer++) {
					Kz crossing = helperGraph.c((sH)leftChain.s(layer - leftOffset), (sH)rightChain.s(layer - rightOffset));
					// Cost is 1 for light edges, 100 for heavy ones in either direction and 10
					// otherwise; light is checked first, so an edge in both maps costs 1. Each
					// crossing is mapped back to its inner edge in originalEdges.
					if (!ReferenceEquals(lightEdges, null) && lightEdges.C(innerEdge)) {
						XD(crossing, 1d);
					} else if (!ReferenceEquals(heavyEdges, null) && (heavyEdges.C(innerEdge) || heavyEdges.C(reverse))) {
						XD(crossing, 100d);
					} else {
						XD(crossing, 10d);
					}
					XD(crossing, innerEdge);
				}
			}

			((KcX)this.inner).I();
			edges.Remove((Object)(edge));
		}

		protected void XD(Kwo e, sH g)
		{
			faceNodes.Yf(e, g);
		}

		protected sH b(Kwo e)
		{
			return (sH)faceNodes.D(e);
		}

		protected internal Kz b(Kz e)
		{
			return (Kz)originalEdges.D(e);
		}

		protected void XD(Kz e, Kz g)
		{
			originalEdges.V(e, g);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double e)
		{
			for (sK edges = k().A(); edges.W; edges.V()) {
				edgeCosts.k(edges.D, e);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected internal sp c()
		{
			return edgeCosts;
		}

		protected double kO(Kz e)
		{
			return edgeCosts.f(e);
		}

		protected internal void XD(Kz e, double g)
		{
			edgeCosts.k(e, g);
		}

		protected internal void XD(sH e, object g)
		{
			nodeLabels.V(e, g);
		}

		protected object b(sH e)
		{
			return nodeLabels.D(e);
		}

		protected internal int kO(Kwo e)
		{
			return faceMinLayers.U(e);
		}

		protected internal int a(sH e)
		{
			return nodeLayers.U(e);
		}

		private sl GetChain(Kwo face)
		{
			return (sl)faceChains.D(face);
		}

		private void SetChain(Kwo face, sl chain)
		{
			faceChains.Yf(face, chain);
		}

		/// <summary>
		/// Returns the chain of e's face; for a face with no stored chain, edges whose edgeSides
		/// value is 1 map to the left chain and all others to the right.
		/// </summary>
		protected internal sl a(Kz e)
		{
			Kwo face = this.inner.S(e);
			sl chain = GetChain(face);
			if (ReferenceEquals(chain, null)) {
				if (edgeSides.a(e) != 1) {
					chain = rightOuterChain;
				} else {
					chain = leftOuterChain;
				}
			}
			return chain;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected sl b()
		{
			return leftOuterChain;
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected sl a()
		{
			return rightOuterChain;
		}

		protected internal bool b(sl e)
		{
			return e.Equals(leftOuterChain) || e.Equals(rightOuterChain);
		}

		/// <summary>
		/// Gives the opposite outer chain; any other chain throws.
		/// </summary>
		protected internal sl a(sl e)
		{
			if (e.Equals(leftOuterChain)) {
				return rightOuterChain;
			} else if (e.Equals(rightOuterChain)) {
				return leftOuterChain;
			}
			throw new System.Exception("given vector equals neither the left nor the right outer face vector!");
		}

		/// <summary>
		/// Sets every ordered node to -1 first, so each has a value before any is read. Each node
		/// then gets one more than the Hz.Xf.f fold of its filtered predecessors' layers, starting
		/// from -1, so a node with no filtered incoming edge lands on layer 0. Returns the same
		/// fold over the assigned layers, starting from 0.
		/// </summary>
		internal int a(si e)
		{
			sp filter = new EdgeSideFilter(this);
			ss order = KMe.w(innerGraph, filter);
			int maximum = 0;
			for (sc nodes = order.F(); nodes.W; nodes.V()) {
				e.T(nodes.I, -1);
			}

			for (sc nodes = order.F(); nodes.W; nodes.V()) {
				sH node = nodes.I;
				int layer = -1;
				for (sK inEdges = node.Jl(); inEdges.W; inEdges.V()) {
					if (filter.C(inEdges.D)) {
						layer = Hz.Xf.f(layer, e.U(inEdges.D.F), 660, 695);
					}
				}

				e.T(node, layer + 1);
				maximum = Hz.Xf.f(maximum, layer + 1, 929, 898);
			}

			return maximum;
		}

		/// <summary>
		/// Releases each map through the graph or layout that created it, then calls the base YH.
		/// </summary>
		public override void YH()
		{
			Graph helperGraph = k();
			innerGraph.OJ(nodeLayers);
			helperGraph.Of(edgeCosts);
			((KcX)this.inner).a(faceChains);
			((KcX)this.inner).a(faceMinLayers);
			((KcX)this.inner).a(faceNodes);
			helperGraph.Of(originalEdges);
			base.YH();
		}

		private sealed class EdgeSideFilter : Bd
		{
			private readonly KMw owner;

			public EdgeSideFilter(KMw e)
			{
				owner = e;
			}

			public override bool C(Object e)
			{
				// Same test as in a(Kz): edges with edgeSides value 1 are the ones used for
				// layering and, on the outer face, map to the left chain.
				return owner.edgeSides.a((Kz)(e)) == 1;
			}
		}
	}
}
