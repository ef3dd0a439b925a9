/*
 * Replaces cluster nodes with rings of split nodes and builds the AyF compaction graph around the
 * result. The constructor registers edge maps under the key u (only when yF.y data exists) and
 * under Q. My runs ClusterSplitter over the representation, builds the compaction graph and adds
 * listeners that carry map values along when that graph splits or merges edges. MW must run after
 * My: it removes the listeners and maps and releases the compaction graph.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class ADR : tl
	{
		private ADN source;
		private Graph graph;
		private ADb representation;
		private AyF compactionGraph;
		private Dx insetsProvider;
		private Dc insetsMap;
		private Dc borderInfoMap;
		private AyN insetsListener;
		private AyN borderInfoListener;
		public ADR(ADN data, Dj edges)
		{
			this.source = data;
			// W holds the edges passed to AyA.k in My and to ARW.U in MW.
			this.W = edges;
			this.graph = data.d();
			this.insetsProvider = graph.DV(yF.y);
			if (this.insetsProvider != null)
			{
				this.insetsMap = graph.pD();
				graph.n(u, this.insetsMap);
			}
			this.borderInfoMap = graph.pD();
			graph.n(Q, this.borderInfoMap);
			this.representation = data.e();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void am(AyF value)
		{
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void an(int value)
		{
		}
		public void My()
		{
			AyA.k(this.source, W);
			this.source.CI();
			ADj.f(new ClusterSplitter(this), this.representation);
			this.source.CC();
			this.compactionGraph = new AyF(this.source.d());
			DF edges = this.source.d().pp();
			while (edges.S)
			{
				DA edge = edges.g;
				DA reverse = this.source.Vk(edge);
				// Every edge is registered together with its reverse from source.Vk; edges for
				// which source.U is true are also passed to Z.
				this.compactionGraph.L(edge, reverse);
				if (this.source.U(edge))
				{
					this.compactionGraph.Z(edge);
				}
				edges.R();
			}
			Do nodes = this.graph.po();
			while (nodes.S)
			{
				ag node = nodes.C;
				if (this.source.lC(node) || this.source.lW(node))
				{
					this.compactionGraph.lp(node);
				}
				nodes.R();
			}
			this.compactionGraph.P();
			if (this.insetsMap != null)
			{
				this.insetsListener = new InsetsListener(this, this.insetsMap);
				this.compactionGraph.b(this.insetsListener);
			}
			this.borderInfoListener = new BorderInfoListener(this, this.borderInfoMap);
			this.compactionGraph.b(this.borderInfoListener);
			// The start edge given to t and d is the first entry of source.lI for the node held by
			// the representation's first ADE.
			ADE first = (ADE)this.representation.ex().eq().m;
			DA startEdge = this.source.lI(first.a()).j().g;
			this.compactionGraph.d(((Zy)this.compactionGraph).t(startEdge));
		}
		[System.Runtime.CompilerServices.SpecialName]
		public AyF ao()
		{
			return this.compactionGraph;
		}
		/// <summary>
		/// Undoes My: removes the maps and the listeners, and releases the compaction graph before
		/// ARW.U acts on the same edges.
		/// </summary>
		public void MW()
		{
			if (this.insetsMap != null)
			{
				graph.Gv(this.insetsMap);
			}
			if (this.insetsListener != null)
			{
				this.compactionGraph.a(this.insetsListener);
			}
			if (this.borderInfoListener != null)
			{
				this.compactionGraph.a(this.borderInfoListener);
			}
			graph.Gv(this.borderInfoMap);
			this.compactionGraph.v();
			ARW.U(source, W);
		}

		/// <summary>
		/// Keys under which the constructor registers the insets map and the border map; ADD reads
		/// both back.
		/// </summary>
		public readonly static string u = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public readonly static string Q = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		private sealed class ClusterSplitter : ADu
		{
			private readonly ADR owner;

			internal ClusterSplitter(ADR owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Skips changes for which eu or et is true, and clusters whose source.lR list is
			/// empty. For each boundary edge it makes a split node and moves onto it one end of
			/// that edge, of the next edge from source.lI and of both their reverses. When the next
			/// edge's target is the cluster, that edge and its reverse swap roles first.
			/// </summary>
			public void la(ADV change)
			{
				if (change.eu())
				{
					return;
				}
				if (change.et())
				{
					return;
				}
				ADE clusterChange = (ADE)(object)change;
				ag cluster = clusterChange.a();
				Dj boundaryEdges = owner.source.lR(cluster);
				if (boundaryEdges.S == 0)
				{
					return;
				}
				DG splitNodes = new DG();
				DF cursor = boundaryEdges.j();
				while (cursor.S)
				{
					DA edge = cursor.g;
					DA reverseEdge = owner.source.Vk(edge);
					DA next = owner.source.lI(edge);
					DA nextReverse;
					if (next.d == cluster)
					{
						nextReverse = next;
						next = owner.source.Vk(next);
					}
					else
					{
						nextReverse = owner.source.Vk(next);
					}
					ag splitNode = owner.graph.B();
					owner.source.lS(splitNode);
					// splitNode takes the place of the first endpoint of edge and next and of the
					// second endpoint of the reverses; the other endpoint is passed on unchanged.
					owner.graph.d(edge, splitNode, edge.d);
					owner.graph.d(next, splitNode, next.d);
					owner.graph.d(reverseEdge, reverseEdge.M, splitNode);
					owner.graph.d(nextReverse, nextReverse.M, splitNode);
					Dj splitEdges = owner.source.lI(splitNode);
					splitEdges.f(edge);
					splitEdges.f(next);
					splitNodes.f(splitNode);
					cursor.u();
				}
				// Every boundary edge of this cluster gets the same insets, read once from the
				// provider's value for the cluster.
				yh insets = null;
				if (owner.insetsProvider != null)
				{
					insets = AR.C(owner.insetsProvider.p(cluster));
				}
				Dj newEdges = new Dj();
				// previous starts at splitNodes.A(), so each split node in list order is linked
				// from the one before it. Each new edge and its reverse from Vt are marked with QV
				// and mapped to the cluster in the border map; insets go only on the forward edge.
				ag previous = splitNodes.A();
				Do nodeCursor = splitNodes.r();
				while (nodeCursor.S)
				{
					ag current = nodeCursor.C;
					DA boundary = owner.graph.P(previous, current);
					if (owner.insetsProvider != null)
					{
						owner.insetsMap.u(boundary, insets);
					}
					owner.source.QV(boundary);
					owner.borderInfoMap.u(boundary, cluster);
					DA reverseBoundary = owner.source.Vt(boundary);
					owner.source.QV(reverseBoundary);
					owner.borderInfoMap.u(reverseBoundary, cluster);
					owner.source.l().Z(reverseBoundary);
					newEdges.f(boundary);
					Dj adjacent = owner.source.lI(previous);
					// The forward edge goes into previous's adjacency list relative to H(), and
					// the reverse goes into current's list relative to d().
					owner.source.B(previous, adjacent.H(), boundary);
					adjacent = owner.source.lI(current);
					owner.source.B(current, adjacent.d(), reverseBoundary);
					previous = current;
					nodeCursor.R();
				}
				// The new boundary edges go to source.hp for the cluster before the cluster node
				// is passed to graph.DE.
				owner.source.hp(cluster, newEdges);
				owner.graph.DE(cluster);
			}
		}

		/// <summary>
		/// Keeps the insets map in step with the compaction graph: each part of a split edge copies
		/// the original's value, and DK and Dz do nothing.
		/// </summary>
		internal sealed class InsetsListener : AyN
		{
			internal Dc map;
			private readonly ADR owner;

			internal InsetsListener(ADR owner, Dc map)
			{
				this.owner = owner;
				this.map = map;
			}

			public void Ml(DA original, DA[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					map.u(parts[i], map.p(original));
				}
			}

			public void MR(DA[] parts, DA merged)
			{
				// A merged edge takes the value mapped for parts[0].
				map.u(merged, map.p(parts[0]));
			}

			public void DK(DA edge, ADl[] first, ADl[] second)
			{
			}

			public void Dz(DA edge, ADl[] first, ADl[] second)
			{
			}
		}

		/// <summary>
		/// Applies the same copying rule as InsetsListener to the border map, so split or merged
		/// boundary edges keep their cluster, which ADD reads.
		/// </summary>
		internal sealed class BorderInfoListener : AyN
		{
			internal Dc map;
			private readonly ADR owner;

			internal BorderInfoListener(ADR owner, Dc map)
			{
				this.owner = owner;
				this.map = map;
			}

			public void Ml(DA original, DA[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					map.u(parts[i], map.p(original));
				}
			}

			public void MR(DA[] parts, DA merged)
			{
				map.u(merged, map.p(parts[0]));
			}

			public void DK(DA edge, ADl[] first, ADl[] second)
			{
			}

			public void Dz(DA edge, ADl[] first, ADl[] second)
			{
			}
		}
	}
}
