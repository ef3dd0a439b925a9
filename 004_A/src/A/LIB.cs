/*
 * Groups the nodes of originalGraph into partitions, each standing in this graph as one
 * representative node, and joins representatives by edges that each carry the list of original
 * edges between their partitions. G(sbyte) drives the setup: it builds the grouping for the chosen
 * mode, then runs F, J, V and D in that order. nodeToRep, partitionNodes and edgePaths are the
 * shared state every later step reads, so the grouping must run before any of those steps.
 * ComputeChildOrder derives an order value per node, which EdgeOrderComparer uses through S() to
 * sort edges.
 */
using System;
using zaldaNia;
using Comparer = System.Collections.IComparer;
namespace A
{
	internal class LIB : NFC
	{
		/// <summary>
		/// Mode values for G(sbyte): aap groups through FCC.M, aaq through Z(), and aar through the
		/// data provider stored under aas.
		/// </summary>
		internal const sbyte aap = 0;
		internal const sbyte aaq = (sbyte) 1;
		internal const sbyte aar = (sbyte) 2;
		/// <summary>
		/// Maps each representative to the ABC of the original nodes it stands for.
		/// </summary>
		private OCC partitionNodes;
		/// <summary>
		/// Filled by V(): maps each representative to the edges whose source and target both belong
		/// to its partition.
		/// </summary>
		private OCC innerEdges;
		/// <summary>
		/// Maps each original node to its representative; set by the grouping step that G(sbyte)
		/// chooses.
		/// </summary>
		private OCC nodeToRep;
		private OCC edgeEndNodes;
		private OCC visitedEndNodes;
		/// <summary>
		/// Maps each representative edge to the XGC of original edges it stands for.
		/// </summary>
		private MCC edgePaths;
		private zaldaNia.jalsaTro.Algorithms.Graph originalGraph;
		private MCC edgeOrder;
		/// <summary>
		/// Edges that J() adds to originalGraph, recorded so that I() can find them again.
		/// </summary>
		private JHM addedEdges;
		internal sbyte abc = aap;
		internal sbyte abd = (sbyte) 0;
		private DBC centralNode;
		private OOM edgeHider;
		private WOM subgraphHider;
		private XGC nonTreeEdges;
		public LIB(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			originalGraph = graph;
			partitionNodes = CM();
			edgePaths = BM();
		}
		/// <summary>
		/// Lookup key for a data provider that assigns each node the id of its custom partition.
		/// </summary>
		internal static readonly System.Object aas = "y.layout.circular.CircularLayouter.CIRCULAR_CUSTOM_GROUPS_DPKEY";
		internal virtual ABC R(DBC node)
		{
			ABC nodes = (ABC) partitionNodes.F(node);
			return nodes;
		}
		internal virtual void G(DBC node, ABC nodes)
		{
			partitionNodes.T(node, nodes);
		}
		internal virtual ABC I(DBC node)
		{
			return (ABC) edgeEndNodes.F(node);
		}
		public virtual void V()
		{
			if (innerEdges == null)
			{
				innerEdges = CM();
			}
			// partitionIndex holds the 1-based number of the partition a node has been assigned
			// to. Numbering starts at 1 so that 0 marks a node whose partition has not been
			// visited yet and can never match a source's number.
			int[] partitionIndex = new int[originalGraph.BB + 1];
			int node_num = 1;
			SCC s = AB();
			while (s.J)
			{
				ABC inner = R(s.LC);
				SCC t = inner.XB();
				while (t.J)
				{
					DBC member = t.LC;
					partitionIndex[member.Z] = node_num;
					t.Q();
				}
				XGC edges = new XGC();
				SCC members = inner.XB();
				while (members.J)
				{
					DBC source = members.LC;
					int sourceIndex = partitionIndex[source.Z];
					VGC outEdges = source.TC();
					while (outEdges.J)
					{
						KGC edge = outEdges.EC;
						DBC target = edge.Q;
						int targetIndex = partitionIndex[target.Z];
						// Example: members of the second partition carry 2, so an edge from one of
						// them to a node still at 0, or to a node carrying 1, is not counted as
						// inner.
						if (targetIndex == sourceIndex)
						{
							edges.MC(edge);
						}
						outEdges.Q();
					}
					members.Q();
				}
				innerEdges.T(s.LC, edges);
				s.Q();
				node_num++;
			}
		}
		/// <summary>
		/// Fills edgeEndNodes so that each representative lists the member nodes that touch at
		/// least one original edge on an edge path. visitedEndNodes keeps a node from being added
		/// twice when it lies on several paths. nodeToRep must already be set.
		/// </summary>
		internal virtual void F()
		{
			edgeEndNodes = CM();
			visitedEndNodes = originalGraph.CM();
			SCC s = AB();
			while (s.J)
			{
				DBC n = s.LC;
				edgeEndNodes.T(n, new ABC());
				s.Q();
			}
			VGC eit = KB();
			while (eit.J)
			{
				XGC path = G(eit.EC);
				VGC pit = path.WB();
				while (pit.J)
				{
					KGC e = pit.EC;
					DBC sn = e.J;
					DBC tn = e.Q;
					if (!visitedEndNodes.K(sn))
					{
						DBC rep_s = (DBC) nodeToRep.F(sn);
						I(rep_s).K(sn);
						visitedEndNodes.Z(sn, true);
					}
					if (!visitedEndNodes.K(tn))
					{
						DBC rep_t = (DBC) nodeToRep.F(tn);
						I(rep_t).K(tn);
						visitedEndNodes.Z(tn, true);
					}
					pit.Q();
				}
				eit.Q();
			}
		}
		internal virtual XGC U(DBC node)
		{
			return (XGC) innerEdges.F(node);
		}
		internal virtual XGC G(KGC edge)
		{
			return (XGC) edgePaths.F(edge);
		}
		internal virtual void G(KGC edge, XGC path)
		{
			edgePaths.T(edge, path);
		}
		/// <summary>
		/// The order of the calls below matters: F reads nodeToRep and edgePaths, J reads the paths
		/// and the mode in abc, V reads partitionNodes, and D picks the central node from the
		/// finished partitions.
		/// </summary>
		public virtual void G(sbyte mode)
		{
			abc = mode;
			nodeToRep = originalGraph.CM();
			switch (abc)
			{
				case aap:
				{
					OCC components = originalGraph.CM();
					FCC.M(originalGraph, components);
					M((GCC) components);
					originalGraph.MM(components);
					break;
				}

				case aaq:
				{
					Z();
					break;
				}

				case aar:
				{
					M(originalGraph.LC(aas));
					break;
				}
			}
			subgraphHider = new WOM(originalGraph, nodeToRep);
			F();
			J();
			V();
			D();
		}
		protected virtual void M(GCC groupIds)
		{
			this.G(groupIds);
			P();
		}
		/// <summary>
		/// Builds one partition per distinct group id from groupIds, plus one single-node partition
		/// for every node whose id is null. Then every original edge whose ends have different
		/// representatives is added to the path of the representative edge between them. That edge
		/// is created on first sight, so parallel original edges share one representative edge.
		/// </summary>
		internal virtual void G(GCC groupIds)
		{
			TSM partitionMap = new TSM();
			ABC l;
			SCC node = originalGraph.AB();
			while (node.J)
			{
				DBC node_n = node.LC;
				System.Object test = groupIds.F(node_n);
				if (test == null)
				{
					DBC rep = AC();
					l = new ABC();
					partitionNodes.T(rep, l);
					l.K(node_n);
					nodeToRep.T(node_n, rep);
				}
				else if (partitionMap.F(test))
				{
					// put it in the partition with the same id as the rep
					DBC rep = (DBC) partitionMap.K(test);
					l = (ABC) partitionNodes.F(rep);
					l.K(node_n);
					nodeToRep.T(node_n, rep);
				}
				else
				{
					DBC rep = AC();
					partitionMap.O(test, rep);
					l = new ABC();
					partitionNodes.T(rep, l);
					l.K(node_n);
					nodeToRep.T(node_n, rep);
				}
				node.Q();
			}
			VGC f = originalGraph.KB();
			while (f.J)
			{
				KGC e = f.EC;
				DBC start = (DBC) nodeToRep.F(e.J);
				DBC end = (DBC) nodeToRep.F(e.Q);
				// Edges inside one partition get no representative edge; V() collects them as
				// inner edges later.
				if (start != end)
				{
					KGC repEdge = start.GB(end);
					if (repEdge != null)
					{
						this.G(repEdge).K(e);
					}
					else
					{
						repEdge = KC(start, end);
						XGC path = new XGC();
						path.K(e);
						this.G(repEdge, path);
					}
				}
				f.Q();
			}
		}
		/// <summary>
		/// Weighs each representative edge by 1/(path length)², so an edge standing for 2 original
		/// edges gets 0.25 and one standing for a single edge gets 1.0. Edges missing from the list
		/// YMC.G returns go into nonTreeEdges, and edgeHider.W is applied to them.
		/// </summary>
		protected virtual void P()
		{
			MCC ad = BM();
			VGC ede = KB();
			while (ede.J)
			{
				KGC e = ede.EC;
				double weight = 1.0 / ((G(e).Count) * (G(e).Count));
				ad.J(e, weight);
				ede.Q();
			}
			XGC result = YMC.G(this, ad);
			nonTreeEdges = new XGC();
			bool[] visited = new bool[MB];
			VGC nie = result.WB();
			while (nie.J)
			{
				KGC n = nie.EC;
				visited[n.Z] = true;
				nie.Q();
			}
			VGC nid = KB();
			while (nid.J)
			{
				KGC n = nid.EC;
				if (!visited[n.Z])
				{
					nonTreeEdges.K(n);
				}
				nid.Q();
			}
			edgeHider = new OOM(this);
			edgeHider.W(nonTreeEdges);
			YM(ad);
		}
		/// <summary>
		/// Partitions nodes from the RCC results. Each node flagged in map gets a representative of
		/// its own. Every other edge list becomes one representative holding its unflagged
		/// endpoints, except that a single-edge list with both ends flagged becomes a direct edge
		/// between their representatives.
		/// </summary>
		internal virtual void Z()
		{
			OCC map = originalGraph.CM();
			MCC compid = DNM.M(new int[originalGraph.MB]);
			int compnum = RCC.R(originalGraph, compid, map);
			XGC[] parition = RCC.L(originalGraph, compid, compnum);
			TSM compMap = new TSM();
			bool[] ses = new bool[originalGraph.BB];
			SCC node = originalGraph.AB();
			while (node.J)
			{
				DBC o1 = node.LC;
				if (map.K(o1))
				{
					DBC rep = AC();
					ABC members = new ABC();
					members.K(o1);
					partitionNodes.T(rep, members);
					compMap.O(o1, rep);
					nodeToRep.T(o1, rep);
				}
				node.Q();
			}
			for (int i = 0; i < parition.Length; i++)
			{
				XGC l = parition[i];
				if (l.Count == 1)
				{
					KGC first = l.TB();
					if (map.K(first.J) && map.K(first.Q))
					{
						KGC bridge = KC((DBC) compMap.K(first.J), (DBC) compMap.K(first.Q));
						XGC path = new XGC();
						path.K(first);
						G(bridge, path);
						continue;
					}
				}
				DBC c = AC();
				ABC l1 = new ABC();
				VGC edges = l.WB();
				while (edges.J)
				{
					KGC e = edges.EC;
					DBC end = e.J;
					// ses keeps an unflagged node that lies in several edge lists in the first
					// representative that claims it.
					if (!ses[end.Z] && !map.K(end))
					{
						l1.K(end);
						ses[end.Z] = true;
						nodeToRep.T(end, c);
					}
					end = e.Q;
					if (!ses[end.Z] && !map.K(end))
					{
						l1.K(end);
						ses[end.Z] = true;
						nodeToRep.T(end, c);
					}
					edges.Q();
				}
				partitionNodes.T(c, l1);
				// compMap is keyed both by flagged nodes and by edge lists, so the loop below can
				// look up either kind of key.
				compMap.O(l, c);
			}
			XGC[] edgeComp = new XGC[originalGraph.YB];
			DBC[] oo = new DBC[2];
			for (int i = 0; i < parition.Length; i++)
			{
				XGC l = parition[i];
				DBC c = (DBC) compMap.K(l);
				if (c == null)
				{
					continue;
				}
				VGC edges = l.WB();
				while (edges.J)
				{
					edgeComp[edges.EC.Z] = l;
					edges.Q();
				}
				edges = l.WB();
				while (edges.J)
				{
					oo[0] = edges.EC.J;
					oo[1] = edges.EC.Q;
					for (int i1 = 0; i1 < oo.Length; i1++)
					{
						DBC o = oo[i1];
						DBC cut = (DBC) compMap.K(o);
						// cut is used only after map.K(o) succeeds. The GB check keeps each
						// representative pair joined by at most one edge, whose path gathers o's
						// edges into unflagged nodes of the same edge list l.
						if (map.K(o) && cut.GB(c) == null)
						{
							XGC path = new XGC();
							VGC os = o.NC();
							while (os.J)
							{
								KGC e = os.EC;
								if (!map.K(e.V(o)) && edgeComp[e.Z] == l)
								{
									path.K(e);
								}
								os.Q();
							}
							G(KC(c, cut), path);
						}
					}
					edges.Q();
				}
			}
			originalGraph.MM(map);
		}
		/// <summary>
		/// Only in mode aaq: for each path with more than one edge, the far ends of its edges as
		/// seen from start are chained together. An edge is added to originalGraph between
		/// consecutive ends that have none, and it is recorded in addedEdges.
		/// </summary>
		internal virtual void J()
		{
			addedEdges = new TSM();
			if (abc == aaq)
			{
				VGC edges = KB();
				while (edges.J)
				{
					KGC e = edges.EC;
					XGC path = G(e);
					if (path.Count > 1)
					{
						VGC be = path.WB();
						DBC start = R(e.Q).VB();
						DBC cur = be.EC.V(start);
						be.Q();
						while (be.J)
						{
							DBC ed = be.EC.V(start);
							if (cur.GB(ed) == null)
							{
								KGC fe = originalGraph.KC(cur, ed);
								addedEdges.O(fe, true);
							}
							cur = ed;
							be.Q();
						}
					}
					edges.Q();
				}
			}
			subgraphHider.H(nodeToRep);
		}
		internal virtual void H()
		{
			GNM.P("   Nodes " + new ABC(originalGraph.AB()));
			GNM.P("   Edges " + new XGC(originalGraph.KB()));
		}
		internal virtual void I()
		{
			VGC edges = originalGraph.KB();
			while (edges.J)
			{
				if (addedEdges.F(edges.EC))
				{
					originalGraph.NC(edges.EC);
				}
				edges.Q();
			}
		}
		/// <summary>
		/// Returns the component with the largest Count; on ties the first one wins, and an empty
		/// array gives null. map is not read.
		/// </summary>
		internal virtual XGC G(OCC map, XGC[] components)
		{
			XGC result = null;
			int max_nodes = -1;
			for (int i = 0; i < components.Length; i++)
			{
				XGC o = components[i];
				if (o.Count > max_nodes)
				{
					result = o;
					max_nodes = o.Count;
				}
			}
			return result;
		}
		internal virtual void L()
		{
			SCC node = AB();
			while (node.J)
			{
				DBC n = node.LC;
				GNM.U("node " + n + ", subnodes-> [");
				ABC l = R(n);
				SCC ne = l.XB();
				while (ne.J)
				{
					GNM.U(" " + ne.LC);
					ne.Q();
				}
				GNM.P("]");
				node.Q();
			}
			VGC ed = KB();
			while (ed.J)
			{
				KGC e = ed.EC;
				GNM.U("edge " + e + ", subedges-> [");
				XGC l = G(e);
				VGC ee = l.WB();
				while (ee.J)
				{
					GNM.U(" " + ee.EC);
					ee.Q();
				}
				GNM.P("]");
				ed.Q();
			}
		}
		/// <summary>
		/// Runs I() first, then passes nodeToRep and visitedEndNodes to originalGraph.MM.
		/// </summary>
		internal virtual void Q()
		{
			I();
			originalGraph.MM(nodeToRep);
			originalGraph.MM(visitedEndNodes);
		}
		/// <summary>
		/// Picks the representative with the largest partition as centralNode; on ties the first
		/// one wins, and with no nodes it stays null.
		/// </summary>
		protected virtual void U()
		{
			int max_nodes = -1;
			DBC max = null;
			SCC node = AB();
			while (node.J)
			{
				DBC n = node.LC;
				if (R(n).Count > max_nodes)
				{
					max = n;
					max_nodes = R(n).Count;
				}
				node.Q();
			}
			centralNode = max;
		}
		public virtual DBC R()
		{
			return centralNode;
		}
		internal virtual void D()
		{
			U();
			RMC.K(this, centralNode);
		}
		internal virtual void S()
		{
			WB(null, new LIB.EdgeOrderComparer(this));
		}
		/// <summary>
		/// Throws ArgumentException unless RMC.R(this) holds. The leaf groups from TV.G are visited
		/// in turn, and ReorderChildren runs once per node, with each node passed to hg.F
		/// beforehand. Afterwards each edge gets, in edgeOrder, the value sonderkennzeichen holds
		/// for its target node.
		/// </summary>
		private void ComputeChildOrder()
		{
			if (!RMC.R(this))
			{
				throw new System.ArgumentException("Graph must be rooted tree!");
			}
			OCC circ_to_edge_mapping = CM();
			SCC node = AB();
			while (node.J)
			{
				DBC n = node.LC;
				if (n != centralNode)
				{
					circ_to_edge_mapping.T(n, n.JC().LC);
				}
				node.Q();
			}
			OCC hidden_edges = CM();
			ABC spanning_tree_nodes = new ABC();
			spanning_tree_nodes.K(centralNode);
			ABC[] algo_leafs = TV.G(this, spanning_tree_nodes, hidden_edges);
			ABC bfsQueue = new ABC(AB());
			GNM.P("Now calculating child order:");
			edgeHider.F();
			WOM hg = new WOM(this, circ_to_edge_mapping);
			edgeOrder = BM();
			OCC sonderkennzeichen = CM();
			for (int i = 0; i < algo_leafs.Length; i++)
			{
				ABC o = algo_leafs[i];
				SCC sn = o.XB();
				while (sn.J)
				{
					DBC no = sn.LC;
					hg.F(no);
					GNM.P("   Visiting node " + no);
					GNM.P("   Current partition ");
					L();
					GNM.P("-----------------------------------");
					ReorderChildren(sonderkennzeichen);
					sn.Q();
				}
			}
			hg.Q();
			// edgeHider.W is applied to nonTreeEdges again, as in P().
			edgeHider.W(nonTreeEdges);
			SCC orderedNodes = AB();
			while (orderedNodes.J)
			{
				KGC e = orderedNodes.LC.FC;
				while (e != null)
				{
					edgeOrder.Q(e, sonderkennzeichen.W(e.Q));
					e = e.YC;
				}
				orderedNodes.Q();
			}
			MM(sonderkennzeichen);
		}
		/// <summary>
		/// Orders each of the components that RCC.G reports, one after another. The offset is
		/// advanced by CB after each component, so each component's values start where the previous
		/// component's ended.
		/// </summary>
		private void ReorderChildren(OCC order)
		{
			OCC result = CM();
			int number_of_comps = RCC.G(this, result);
			GNM.P("    - Reordering children");
			WOM hg = new WOM(this, result);
			int curmaxindex = 0;
			for (int i = 0; i < number_of_comps; i++)
			{
				hg.F((System.Int32) i);
				GNM.P("    - Current Component " + i);
				L();
				GNM.P("---------------------------");
				OrderComponent(order, curmaxindex);
				curmaxindex += CB;
			}
			hg.Q();
			L();
			MM(result);
		}
		/// <summary>
		/// Path nodes get positions 0..n-1. Every other node goes just before the path (curmax,
		/// moving down) or just after it (curmin, moving up), on whichever side is closer to its
		/// already placed nodes from ZC(). Example: with a 3-node path, a node next to position 0
		/// gets wf=0-(-1)=1 and wt=3-0=3, so it goes to -1.
		/// </summary>
		private void OrderComponent(OCC order, int offset)
		{
			ABC path = QBC.U(QBC.M(this));
			GNM.P(3, "      - Found path " + path);
			ABC visited = new ABC();
			bool[] wasinq = new bool[CB];
			int[] pres = new int[CB];
			int curNum = 0;
			SCC pathnodes = path.XB();
			while (pathnodes.J)
			{
				DBC currNode = pathnodes.LC;
				wasinq[currNode.Z] = true;
				pres[currNode.Z] = curNum;
				curNum++;
				pathnodes.Q();
			}
			int curmin = path.Count;
			int curmax = - 1;
			SCC pathnode = AB();
			while (pathnode.J)
			{
				DBC curnode = pathnode.LC;
				int wf = 0;
				int wt = 0;
				if (wasinq[curnode.Z] == false)
				{
					GNM.P(4, "      - Augmenting node " + curnode);
					SCC innode = curnode.ZC();
					while (innode.J)
					{
						DBC o = innode.LC;
						if (wasinq[o.Z])
						{
							wf += pres[o.Z] - curmax;
							wt += curmin - pres[o.Z];
						}
						innode.Q();
					}
					GNM.P("       + Weight for front is " + wf);
					GNM.P("       + Weight for back is " + wt);
					// On a tie the node goes to the back.
					if (wf < wt)
					{
						pres[curnode.Z] = curmax;
						curmax--;
					}
					else
					{
						pres[curnode.Z] = curmin;
						curmin++;
					}
					GNM.P("       + Set to position " + pres[curnode.Z]);
					wasinq[curnode.Z] = true;
					GNM.P("       + Free positions at " + curmax + " and " + curmin);
				}
				pathnode.Q();
			}
			SCC ns = AB();
			while (ns.J)
			{
				DBC n1 = ns.LC;
				// Shifts the positions so that the lowest one becomes offset. In the example
				// curmax ends at -2, so position -1 maps to 0 and path position 0 maps to 1.
				order.Q(n1, pres[n1.Z] - curmax - 1 + offset);
				GNM.P("      - Current order for " + n1 + " is " + order.W(n1));
				ns.Q();
			}
		}
		/// <summary>
		/// These four delegate to subgraphHider, which only G(sbyte) creates, so they need that
		/// call first.
		/// </summary>
		public virtual void  M()
		{
			subgraphHider.O();
		}
		public virtual void  BC()
		{
			subgraphHider.Q();
		}
		public virtual void  G(DBC node)
		{
			subgraphHider.D(node);
		}
		public virtual void  M(DBC node)
		{
			subgraphHider.S(node);
		}
		public virtual DBC P(DBC node)
		{
			return (DBC) nodeToRep.F(node);
		}
		private sealed class EdgeOrderComparer : Comparer
		{
			public EdgeOrderComparer(LIB owner) : base()
			{
				this.owner = owner;
			}
			/// <summary>
			/// Sorts edges in ascending order of their edgeOrder values; equal values compare as 0.
			/// </summary>
			public int Compare(System.Object o1, System.Object o2)
			{
				KGC e1 = (KGC) o1;
				KGC e2 = (KGC) o2;
				int d11 = owner.edgeOrder.W(e1);
				int d2 = owner.edgeOrder.W(e2);
				if (d11 > d2)
					return 1;
				else if (d11 < d2)
					return -1;
				return 0;
			}
			private readonly LIB owner;
		}
	}
}
