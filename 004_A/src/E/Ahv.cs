/*
 * Replaces nodes of an AFY layouter's graph with rings of new nodes and maps the result back. The
 * constructor registers edge maps under keys V and K, the keys Ahd reads. Ri passes an Snw to
 * AFh.D between layouter.I and layouter.V, then builds an AFp result mapper whose SnA and SnM
 * listeners carry map values across edge splits and merges. RT must follow Ri, because it releases
 * that mapper and those listeners.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal sealed class Ahv:xI
	{
		public static readonly string V = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";

		public static readonly string K = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		private AFY layouter;
		private Graph graph;
		private AFj layout;
		private AFp resultMapper;
		private Ax insetsProvider;
		private Yj insetsMap;
		private Yj borderInfoMap;
		private AnY insetsListener;
		private AnY borderInfoListener;

		public Ahv(AFY orthogonalLayouter, YW edgeList)
		{
			layouter = orthogonalLayouter;
			y = edgeList;
			graph = orthogonalLayouter.d();
			// The insets map exists only when the graph has an nI.L provider, while the
			// border-info map is always created.
			insetsProvider = graph.Mf(nI.L);
			if (insetsProvider != null)
			{
				insetsMap = graph.SU();
				graph.K(V, insetsMap);
			}
			borderInfoMap = graph.SU();
			graph.K(K, borderInfoMap);
			layout = orthogonalLayouter.e();
		}

		/// <summary>
		/// Ignores its argument; u returns the mapper built in Ri.
		/// </summary>
		public void s(AFp mapper)
		{
		}

		public void t(int mode)
		{
		}

		public void Ri()
		{
			AFM.r(layouter, y);
			layouter.I();
			AFh.D(new Ahv.Snw(this), layout);
			layouter.V();
			resultMapper = new AFp(layouter.d());
			// Each edge is paired with its layouter.X counterpart before resultMapper.I is called,
			// and listeners are added only after I.
			for (Yo edgeCursor = layouter.d().SS(); edgeCursor.r; edgeCursor.v())
			{
				Az edge = edgeCursor.l;
				Az originalEdge = layouter.X(edge);
				resultMapper.P(edge, originalEdge);
				if (layouter.D(edge))
				{
					resultMapper.y(edge);
				}
			}
			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				YG node = nodeCursor.y;
				if (layouter.xS(node) || layouter.xb(node))
				{
					resultMapper.xi(node);
				}
			}
			resultMapper.I();
			if (insetsMap != null)
			{
				insetsListener = new Ahv.SnA(insetsMap);
				resultMapper.b(insetsListener);
			}
			borderInfoListener = new Ahv.Snm(borderInfoMap);
			resultMapper.b(borderInfoListener);
			// The mapper is handed the entry for the first edge that layouter.qZ lists for the
			// root element's node.
			AFA rootElement = (AFA)layout.gy().it().P;
			Az firstEdge = layouter.qZ(rootElement.a()).s().l;
			resultMapper.d(resultMapper.W(firstEdge));
		}

		public AFp u()
		{
			return resultMapper;
		}

		/// <summary>
		/// Removes the listeners before resultMapper.Q, then calls Ank.U with the same list that Ri
		/// passed to AFM.r.
		/// </summary>
		public void RT()
		{
			if (insetsMap != null)
			{
				graph.Sw(insetsMap);
			}
			if (insetsListener != null)
			{
				resultMapper.a(insetsListener);
			}
			if (borderInfoListener != null)
			{
				resultMapper.a(borderInfoListener);
			}
			graph.Sw(borderInfoMap);
			resultMapper.Q();
			Ank.U(layouter, y);
		}

		private sealed class Snw:Ahz
		{
			private readonly Ahv owner;

			public void qC(AFc element)
			{
				// Elements for which ix or iw is true are left alone, as are split nodes whose xg
				// list has m equal to 0.
				if (element.ix())
				{
					return;
				}
				if (element.iw())
				{
					return;
				}
				AFA groupElement = (AFA)element;
				YG splitNode = groupElement.a();
				YW edges = owner.layouter.xg(splitNode);
				if (edges.m == 0)
				{
					return;
				}
				YM newNodes = new YM();
				Yo edgeCursor = edges.s();
				edgeCursor.O();
				while (edgeCursor.r)
				{
					Az edge = edgeCursor.l;
					Az originalEdge = owner.layouter.X(edge);
					Az partner = owner.layouter.qZ(edge);
					Az partnerOriginal;
					// When partner's N is the split node itself, the roles swap: partner is taken
					// as the original, and X of it becomes the working edge.
					if (partner.N != splitNode)
					{
						partnerOriginal = owner.layouter.X(partner);
					}
					else
					{
						partnerOriginal = partner;
						partner = owner.layouter.X(partner);
					}
					YG newNode = owner.graph.t();
					owner.layouter.xa(newNode);
					// Each of the four edges gets newNode in place of one end, keeping edge.N,
					// partner.N, originalEdge.m and partnerOriginal.m.
					owner.graph.c(edge, newNode, edge.N);
					owner.graph.c(partner, newNode, partner.N);
					owner.graph.c(originalEdge, originalEdge.m, newNode);
					owner.graph.c(partnerOriginal, partnerOriginal.m, newNode);
					YW newNodeEdges = owner.layouter.qZ(newNode);
					newNodeEdges.m(edge);
					newNodeEdges.m(partner);
					newNodes.m(newNode);
					edgeCursor.q();
				}
				jh insets = null;
				if (owner.insetsProvider != null)
				{
					insets = jA.sD(owner.insetsProvider.E(splitNode));
				}
				YW connectingEdges = new YW();
				YG previousNode = newNodes.l();
				for (Yu nodeCursor = newNodes.r(); nodeCursor.r; nodeCursor.v())
				{
					YG currentNode = nodeCursor.y;
					Az connector = owner.graph.c(previousNode, currentNode);
					if (owner.insetsProvider != null)
					{
						owner.insetsMap.v(connector, insets);
					}
					owner.layouter.DB(connector);
					// Both directions of each connector record the split node as border info,
					// which Ahd uses to group edges and look up the node's size.
					owner.borderInfoMap.v(connector, splitNode);
					Az reverseConnector = owner.layouter.DE(connector);
					owner.layouter.DB(reverseConnector);
					owner.borderInfoMap.v(reverseConnector, splitNode);
					owner.layouter.l().y(reverseConnector);
					connectingEdges.m(connector);
					YW edgeList = owner.layouter.qZ(previousNode);
					owner.layouter.U(previousNode, edgeList.l(), connector);
					edgeList = owner.layouter.qZ(currentNode);
					owner.layouter.U(currentNode, edgeList.U(), reverseConnector);
					previousNode = currentNode;
				}
				// Runs last, after every edge of the split node has been moved onto a new node.
				owner.layouter.fb(splitNode, connectingEdges);
				owner.graph.d(splitNode);
			}

			internal Snw(Ahv owner)
			{
				this.owner = owner;
			}
		}

		internal sealed class SnA:AnY
		{
			internal Yj r;

			internal SnA(Yj nodeBorders)
			{
				r = nodeBorders;
			}

			/// <summary>
			/// Every part inherits the original's value, and RS gives the merged edge the value of
			/// parts[0], so RS needs at least one part.
			/// </summary>
			public void Rf(Az original, Az[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					r.v(parts[i], r.E(original));
				}
			}

			public void RS(Az[] parts, Az merged)
			{
				r.v(merged, r.E(parts[0]));
			}

			public void bg(Az edge, Ahs[] before, Ahs[] after)
			{
			}

			public void bf(Az edge, Ahs[] before, Ahs[] after)
			{
			}
		}

		internal sealed class Snm:AnY
		{
			internal Yj D;

			internal Snm(Yj nodeBorders)
			{
				D = nodeBorders;
			}

			/// <summary>
			/// Same copying as SnA, applied to the border-info map.
			/// </summary>
			public void Rf(Az original, Az[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					D.v(parts[i], D.E(original));
				}
			}

			public void RS(Az[] parts, Az merged)
			{
				D.v(merged, D.E(parts[0]));
			}

			public void bg(Az edge, Ahs[] before, Ahs[] after)
			{
			}

			public void bf(Az edge, Ahs[] before, Ahs[] after)
			{
			}
		}
	}
}
