/*
 * Prepares a layout for compaction by replacing each cluster node with split nodes joined by
 * border edges, then building an eKe network over the result. The constructor registers two edge
 * maps on the graph, under the keys x and bwa, so that eDy can later read inset values and the
 * owning cluster of each border edge. The map under x is created only when node insets exist. RP
 * does the splitting and builds the network, and must run before u or Rg. Two listeners carry map
 * values across the network's edge splits and merges.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed class eDq : GJ
	{
		public static readonly string x = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public static readonly string bwa = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";
		private exp layout;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private exB representation;
		private Ws nodes;
		private eKe network;
		private WH nodeInsets;
		private WO edgeInsets;
		private WO borderInfo;
		private eKp insetsListener;
		private eKp borderInfoListener;

		public eDq(exp layout, Ws nodes)
		{
			this.layout = layout;
			this.nodes = nodes;
			this.graph = layout.d();
			// Node insets come from the Dz.x provider. Without it, neither the edgeInsets map nor
			// the insets listener is created.
			this.nodeInsets = this.graph.Pt(Dz.x);
			if (this.nodeInsets != null)
			{
				this.edgeInsets = this.graph.Vn();
				this.graph.j(eDq.x, (object) this.edgeInsets);
			}
			this.borderInfo = this.graph.Vn();
			this.graph.j(eDq.bwa, (object) this.borderInfo);
			this.representation = layout.e();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void s(eKe eKe)
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void t(int index)
		{
		}

		public void RP()
		{
			exi.Y(this.layout, this.nodes);
			this.layout.Qb();
			// Each event the representation yields goes to ClusterNodeSplitter.eF, between the Qb
			// and QL calls on the layout.
			exR.Y(new eDq.ClusterNodeSplitter(this), this.representation);
			this.layout.QL();
			this.network = new eKe(this.layout.d());
			for (Wm edges = this.layout.d().VA(); edges.Q; edges.L())
			{
				Wv edge = edges.M;
				Wv partner = this.layout.Z(edge);
				this.network.b(edge, partner);
				if (this.layout.Y(edge))
					this.network.Mx(edge);
			}
			for (WB graphNodes = this.graph.VD(); graphNodes.Q; graphNodes.L())
			{
				WC node = graphNodes.f;
				if (this.layout.eV(node) || this.layout.ee(node))
					this.network.tO(node);
			}
			this.network.A();
			if (this.edgeInsets != null)
			{
				this.insetsListener = new eDq.ROl(this.edgeInsets);
				this.network.b(this.insetsListener);
			}
			this.borderInfoListener = new eDq.ROh(this.borderInfo);
			this.network.b(this.borderInfoListener);
			// The start edge is the first entry of layout.eQ for the node of the exm reached
			// through gy().it().F.
			exm first = (exm)this.representation.gy().it().F;
			Wv startEdge = this.layout.eQ(first.a()).m().M;
			this.network.d(this.network.MK(startEdge));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public eKe u()
		{
			return this.network;
		}

		/// <summary>
		/// Undoes RP in reverse: removes the maps and the listeners, disposes the network, then runs
		/// eHL.C on the layout.
		/// </summary>
		public void Rg()
		{
			// Rg must follow RP, because network is set only there and is used here without a null
			// check. The listener checks cover the case where there are no node insets.
			if (this.edgeInsets != null)
				this.graph.rD(this.edgeInsets);
			if (this.insetsListener != null)
				this.network.a(this.insetsListener);
			if (this.borderInfoListener != null)
				this.network.a(this.borderInfoListener);
			this.graph.rD(this.borderInfo);
			this.network.w();
			eHL.C(this.layout, this.nodes);
		}

		private sealed class ClusterNodeSplitter : exv
		{
			private readonly eDq owner;

			public void eF(exO a)
			{
				if (a.ix() || a.iw())
					return;
				exm clusterEvent = (exm)(object)a;
				WC clusterNode = clusterEvent.a();
				Ws clusterEdges = this.owner.layout.eM(clusterNode);
				if (clusterEdges.u == 0)
					return;
				// Each cluster edge is paired with the edge layout.eQ gives for it. Both are moved
				// to start at a new split node, and their partners from layout.Z are moved to end
				// there, so the cluster node loses all these edges.
				Wp splitNodes = new Wp();
				Wm edges = clusterEdges.m();
				edges.x();
				while (edges.Q)
				{
					Wv edge = edges.M;
					Wv edgePartner = this.owner.layout.Z(edge);
					Wv next = this.owner.layout.eQ(edge);
					Wv nextPartner;
					// next is oriented so that it leaves the cluster node: if it points into the
					// cluster node, its partner takes its place.
					if (ReferenceEquals(next.M, clusterNode))
					{
						nextPartner = next;
						next = this.owner.layout.Z(next);
					}
					else
					{
						nextPartner = this.owner.layout.Z(next);
					}
					WC splitNode = this.owner.graph.w();
					this.owner.layout.eW(splitNode);
					this.owner.graph.v(edge, splitNode, edge.M);
					this.owner.graph.v(next, splitNode, next.M);
					this.owner.graph.v(edgePartner, edgePartner.c, splitNode);
					this.owner.graph.v(nextPartner, nextPartner.c, splitNode);
					Ws splitEdges = this.owner.layout.eQ(splitNode);
					splitEdges.Y((object)edge);
					splitEdges.Y((object)next);
					splitNodes.Y((object)splitNode);
					edges.K();
				}
				Wf insets = null;
				if (this.owner.nodeInsets != null)
					insets = Wi.yh(this.owner.nodeInsets.U(clusterNode));
				Ws borderEdges = new Ws();
				// Each split node gets a border edge from the node before it, starting from
				// splitNodes.U(). Three split nodes therefore give three border edges, each with a
				// reverse edge made by YW and marked through Mx.
				WC previousNode = splitNodes.U();
				for (WB cursor = splitNodes.r(); cursor.Q; cursor.L())
				{
					WC currentNode = cursor.f;
					Wv borderEdge = this.owner.graph.x(previousNode, currentNode);
					if (this.owner.nodeInsets != null)
						this.owner.edgeInsets.U((object)borderEdge, (object)insets);
					this.owner.layout.Ye(borderEdge);
					this.owner.borderInfo.U((object)borderEdge, (object)clusterNode);
					Wv reverseEdge = this.owner.layout.YW(borderEdge);
					this.owner.layout.Ye(reverseEdge);
					this.owner.borderInfo.U((object)reverseEdge, (object)clusterNode);
					this.owner.layout.l().Mx(reverseEdge);
					borderEdges.Y((object)borderEdge);
					Ws nodeEdges = this.owner.layout.eQ(previousNode);
					// The border edge goes into the previous node's edge list at the position A
					// gives, and the reverse edge into the current node's list at q.
					this.owner.layout.C(previousNode, nodeEdges.A(), borderEdge);
					nodeEdges = this.owner.layout.eQ(currentNode);
					this.owner.layout.C(currentNode, nodeEdges.q(), reverseEdge);
					previousNode = currentNode;
				}
				// The border edges are handed to the layout through FP before the cluster node is
				// removed from the graph.
				this.owner.layout.FP(clusterNode, borderEdges);
				this.owner.graph.PB(clusterNode);
			}

			internal ClusterNodeSplitter(eDq owner)
			{
				this.owner = owner;
			}
		}

		internal sealed class ROl : eKp
		{
			internal WO t;

			internal ROl(WO map)
			{
				this.t = map;
			}

			/// <summary>
			/// On a split, every part inherits the original edge's value, so insets survive the
			/// network dividing an edge.
			/// </summary>
			public void dR(Wv original, Wv[] parts)
			{
				for (int index = 0; index < parts.Length; ++index)
					this.t.U((object) parts[index], this.t.U((object) original));
			}

			public void dF(Wv[] parts, Wv merged)
			{
				// A merged edge takes the value mapped for the first part.
				this.t.U((object) merged, this.t.U((object) parts[0]));
			}

			public void gR(Wv edge, exT[] first, exT[] second)
			{
			}

			public void gF(Wv edge, exT[] first, exT[] second)
			{
			}
		}

		internal sealed class ROh : eKp
		{
			internal WO W;

			internal ROh(WO map)
			{
				this.W = map;
			}

			/// <summary>
			/// Copies values the same way as ROl, but for the cluster recorded in borderInfo. A
			/// merged edge takes the cluster of its first part.
			/// </summary>
			public void dR(Wv original, Wv[] parts)
			{
				for (int index = 0; index < parts.Length; ++index)
					this.W.U((object) parts[index], this.W.U((object) original));
			}

			public void dF(Wv[] parts, Wv merged)
			{
				this.W.U((object) merged, this.W.U((object) parts[0]));
			}

			public void gR(Wv edge, exT[] first, exT[] second)
			{
			}

			public void gF(Wv edge, exT[] first, exT[] second)
			{
			}
		}
	}
}
