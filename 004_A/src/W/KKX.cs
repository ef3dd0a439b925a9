/*
 * Chooses bend and angle data for the planar representation by running a KwQ optimizer and then
 * picking the best of four rotations. Xk fills initialData and nodeData through L and marks edges
 * around nodes that planarInfo.ii accepts. It gives every edge the same weight and runs the
 * optimizer into a result map. SelectBestRotation then compares each rotation's quarter turns
 * against the angles in initialData and applies the rotation with the smallest total deviation.
 * All maps are released at the end, and b1 afterwards returns the optimizer's b1 value.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace W{
	//============================================================
	internal sealed partial class KKX:KKi {
		static bool defaultFlag;
		protected Graph graph;
		protected Kwp planarInfo;
		/// <summary>
		/// Edges accepted by this filter, in either direction, are left out of the deviation sum.
		/// The default filter accepts none.
		/// </summary>
		protected Kg ignoredEdges;
		int resultValue;
		int baseWeight = 10;
		int firstWeight = 5;
		int secondWeight = 2;

		public KKX() {
			ignoredEdges = new NoEdgeFilter();
		}
		//------------------------------------------------------------
		public void b0(Kwp value) {
			planarInfo = value;
			graph = value.p();
		}
		public int b1() {
			return resultValue;
		}
		//------------------------------------------------------------
		public void b(sp value) {
			ignoredEdges = value;
		}
		//-----------------------------------------------------------
		public int b() {
			return baseWeight;
		}
		//-----------------------------------------------------------
		public void b(int value) {
			baseWeight = value;
		}
		//-----------------------------------------------------------
		public int a() {
			return firstWeight;
		}
		//-----------------------------------------------------------
		public void a(int value) {
			firstWeight = value;
		}
		//-----------------------------------------------------------
		public int c() {
			return secondWeight;
		}
		//-----------------------------------------------------------
		public void c(int value) {
			secondWeight = value;
		}
		//-----------------------------------------------------------
		public void Xk() {
			sv graphView = (sv)(object) graph;
			si nodeData = graph.Jh();
			sp initialData = graph.Jq();
			L(graphView, initialData, ignoredEdges, nodeData);

			sp markedEdges = graph.Jq();
			MarkEdges(markedEdges);

			// With the default weights 5 and 2, every edge gets 2 * (5 + 2) = 14.
			int weight = 2 * (firstWeight + secondWeight);
			sp edgeWeights = graphView.Jq();
			sK edges = graphView.A();
			while (edges.W) {
				edgeWeights.T(edges.D, weight);
				edges.V();
			}

			KwQ optimizer = new KwQ();
			optimizer.b0(planarInfo);
			optimizer.a(nodeData);
			optimizer.b(markedEdges);
			optimizer.a((Kg) edgeWeights);
			optimizer.a(defaultFlag);
			sp result = graph.Jq();
			optimizer.a(result);
			optimizer.Xk();

			SelectBestRotation(result, initialData);

			planarInfo.kk();
			graph.Of(result);
			graph.Of(initialData);
			graph.OJ(nodeData);
			graph.Of(markedEdges);
			resultValue = optimizer.b1();
			graphView.Of(edgeWeights);
		}

		//-------------------------------------------------------------
		void MarkEdges(sp marked) {
			sc nodes = graph.S();
			while (nodes.W) {
				sH node = nodes.I;
				if (planarInfo.ii(node)) {
					sK edges = node.JJ();
					while (edges.W) {
						Kz edge = edges.D;
						if (!IsSpecialNode(edge.j)) {
							marked.i(planarInfo.ij(edge), true);
						}
						edges.V();
					}
				}
				nodes.V();
			}
		}

		void SelectBestRotation(sp result, sp angles) {
			KwM bestRotation = null;
			double minDeviation = double.MaxValue;
			Kz firstEdge = graph.A().D;
			int i = 0;
			while (i < 4) {
				KwM rotation = KwM.u(i);
				planarInfo.J(result, firstEdge, rotation);
				double deviation = 0;
				sK edges = graph.A();
				while (edges.W) {
					Kz edge = edges.D;
					if (!ignoredEdges.C(edge) && !ignoredEdges.C(planarInfo.ij(edge))) {
						// The quarter-turn count comes from the current rotation applied to
						// result. For example, 1 gives a target of π/2.
						int quarterTurns = planarInfo.S(edge).im(2).P();
						double target = quarterTurns * Math.PI / 2;
						double angle = angles.f(edge);
						if (!ez.Xb.L(angle, 585, 569)) {
							double difference = Ksz.F(target, -angle);
							// Differences above π are folded back, so 3π/2 counts as π/2.
							if (difference > Math.PI) {
								difference = 2 * Math.PI - difference;
							}
							deviation += difference;
						}
					}
					edges.V();
				}
				// Because the comparison is strict, the earliest rotation is kept on ties.
				if (deviation < minDeviation) {
					minDeviation = deviation;
					bestRotation = rotation;
				}
				i++;
			}
			// The loop leaves the last tried rotation applied, so the winning rotation has to be
			// applied again here.
			planarInfo.J(result, firstEdge, bestRotation);
			planarInfo.kI();
		}
		//-----------------------------------------------------------

		bool IsSpecialNode(sH node) {
			return planarInfo.@is(node) || planarInfo.ii(node);
		}

		sealed class NoEdgeFilter:cY {
			public override bool C(object item) {
				return false;
			}
		}
	}
}
