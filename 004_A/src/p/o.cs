/*
 * Supports work on a graph together with a tree of Gkj nodes that stand for graph nodes. GkR keeps
 * per-edge and per-node records in maps created on the graph. It fills each node's two edge lists
 * from the tree (M or Nl) and can apply them as the node's edge order (R or Na), and its face
 * methods work through the Gdb held in t. Gky links graph nodes to their Gkj, and GkO walks such
 * trees with a visitor. Gkn uses these to raise the cost of selected edges before running GkP's
 * setup. GkX groups edges with an index and capacity, and GkZ assigns group marks to nodes.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
	sealed partial class GkX
	{
		private int index;
		private System.Nullable<int> capacity;
		internal static int[] qw;

		public GkX()
		{
			// capacity starts at 10 and can be replaced, including with null, through a(int?).
			capacity = new System.Nullable<int>(10);
			ciq = new Wf();
		}

		public System.Nullable<int> b()
		{
			return capacity;
		}

		public void a(System.Nullable<int> value)
		{
			capacity = value;
		}

		public int a()
		{
			return index;
		}

		public void a(int value)
		{
			index = value;
		}

		public void a(GZ edge)
		{
			ciq.Add(edge);
		}

		public WG j()
		{
			return ciq.I();
		}

		/// <summary>
		/// Returns ciq.w minus 2; with ciq.w at 5 the result is 3.
		/// </summary>
		public int o()
		{
			return ciq.w - 2;
		}

		public override string ToString()
		{
			string text = string.Empty;
			// Each edge's text is appended followed by a space, and index and capacity are added
			// after all edges.
			for (WG cursor = j(); cursor.e; cursor.V())
			{
				text = cG.B<object, object, object>(text, cursor.e, " ", 327, 299);
			}
			text = Gsy.jTf.Y(new object[] { text, "=", index, "[", capacity, "]" }, 210, 161);
			return text;
		}
	}
	
	sealed partial class Gkn:GkP
	{
		private GkR embeddingData;
		private Gky tree;

		[System.Runtime.CompilerServices.SpecialName]
		public void a(GkR data)
		{
			this.embeddingData = data;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Gky embedding)
		{
			this.tree = embedding;
		}
		
		public override void iN()
		{
			// Builds a temporary cost map in which every edge gets 1. Then, for each edge gathered
			// by CollectEdges, the edge bvg.Ym gives for it gets 50000, overriding the 1. The map
			// is installed through a(Gt) before base.iN runs and handed back through UY once it
			// returns.
			WV c = bvg.p().UV();
			for (WG edges = bvg.p().Ue(); edges.e; edges.V())
			{
				GZ edge = edges.e;
				c.J(edge, 1);
			}
			for (WG collected = CollectEdges().I(); collected.e; collected.V())
			{
				GZ findID = collected.e;
				c.J(bvg.Ym(findID), 50000);
			}
			a((Gt) c);
			
			base.iN();
			
			bvg.p().UY(c);
		}
		
		/// <summary>
		/// Visits the elements of tree through GkO.R and returns what the collector gathered. tree
		/// and embeddingData must be set through the a overloads first.
		/// </summary>
		private Wf CollectEdges()
		{
			EdgeCollector collector = new EdgeCollector(this);
			GkO.R(collector, tree);
			return collector.O;
		}

		private sealed partial class EdgeCollector : GkM
		{
			private readonly Gkn owner;

			/// <summary>
			/// Elements for which ix or iw holds add nothing. Any other element is cast to Gkj, and
			/// its graph node's list from embeddingData.Nm is appended. That list starts as null in
			/// GkR, so it must have been set through mX(Wc, Wf) before the walk.
			/// </summary>
			public void YU(Gkh element)
			{
				if (element.ix())
				{
					return;
				}
				if (element.iw())
				{
					return;
				}
				Gkj node = (Gkj)(object) element;
				for (WG e = owner.embeddingData.Nm(node.a()).I(); e.e; e.V())
				{
					O.Add(e.e);
				}
			}

			public EdgeCollector(Gkn owner)
			{
				this.owner = owner;
				O = new Wf();
			}
		}
	}
	
	sealed class Gkj:GdV
	{
		protected Wc node;

        /// <summary> Returns the graph's node represented by this node.
        /// </summary>
        public Wc a()
        {
            return node;
        }

        /// <summary> Sets the graph's node associated with this node.
        /// </summary>
        public void a(Wc graphNode)
        {
            node = graphNode;
        }

        /// <summary>
        /// Builds a node with no parent, no element collection and no graph node.
        /// </summary>
        public Gkj():this(null, null, null)
        {
        }

        public Gkj(Gkj parent, Gd elements, Wc graphNode):base(parent, elements)
        {
            node = graphNode;
        }

        public override System.String ToString()
        {
            return Gsy.jTf.Y(new object[] { "\n\nNode: ", node, "\nDepth: ", cjb }, 20, 103);
        }
    }
	
	sealed partial class GkR
	{
		internal Graph w;
		internal Gdb t;
		private Gky embedding;
		private WQ nodeInfos;
		private WV edgeInfos;
		private readonly Geu nextEdgeProvider;

		/// <summary>
		/// Both record maps are created on the graph here and are handed back only by G, which must
		/// run once the records are no longer needed.
		/// </summary>
		public GkR(WO graph, Gky tree)
		{
			nextEdgeProvider = new NextEdgeProvider(this);
			w = graph;
			embedding = tree;
			nodeInfos = graph.Uk();
			edgeInfos = graph.UV();
		}

		public Gdb l()
		{
			return t;
		}

		public void a(Gdb dual)
		{
			this.t = dual;
		}

        public void G()
        {
            w.Uj(nodeInfos);
            w.UY(edgeInfos);
        }

        public Gky e()
        {
            return embedding;
        }

        /// <summary> Returns the underlying graph.
        /// </summary>
        public Graph d()
        {
            return w;
        }

        public bool Q(GZ edge)
        {
            return t.Z(edge);
        }

        public void mX(GZ edge, bool value)
        {
            ((Guc) t).ig(edge, value);
        }

        public Gki L(GZ edge)
        {
            return t.y(edge);
        }

        public GZ D(GZ edge)
        {
            return t.x(edge);
        }

        public void ma(GZ edge, GZ mirror)
        {
            t.F(edge, mirror);
        }

        public Gks Q()
        {
            return ((Guc)t).P();
        }

        /// <summary>
        /// Hands NextEdgeProvider to the Gdb in t, so its calls to Wi are answered by Nl(GZ).
        /// </summary>
        public void A()
        {
            ((Guc) t).a(nextEdgeProvider);
        }

        /// <summary>
        /// Stores list in the single data slot and sets holdsEdgeList to whether list is non-null.
        /// mq(GZ, GZ) and ma(GZ, Wf) also write that slot but leave this flag. After mi(e, list)
        /// then mq(e, other), Nm(e) is still true, but Z(e) yields null because data is no longer a
        /// Wf.
        /// </summary>
        public void mi(GZ edge, Wf list)
        {
            bool accessboolean;
            if (list == null)
            {
                accessboolean = false;
            }
            else
            {
                accessboolean = true;
            }
            mi(edge, accessboolean);
            GetEdgeInfo(edge).data = list;
        }

        /// <summary>
        /// An edge for which t.Z holds is replaced by t.x(edge) first, so it reads that edge's
        /// record. Ua, UU, US, Uc and Yz(GZ) use the same redirect.
        /// </summary>
        public Wf Z(GZ edge)
        {
            if (t.Z(edge))
            {
                edge = t.x(edge);
            }
            return !Nm(edge) ? null : GetEdgeInfo(edge).data as Wf;
        }

        public void mX(GZ edge, GZ linked)
        {
            GetEdgeInfo(edge).linkedEdge = linked;
        }

        public GZ Ua(GZ edge)
        {
            if (t.Z(edge))
            {
                edge = t.x(edge);
            }
            return GetEdgeInfo(edge).linkedEdge;
        }

        public Wf UU(GZ edge)
        {
            if (t.Z(edge))
            {
                edge = t.x(edge);
            }
            GZ edgeobj = Ua(edge);
            return edgeobj == null ? null : Z(edgeobj);
        }

        /// <summary>
        /// Returns the edge held by the cell that cell.g() reaches from the stored cell. Returns
        /// null when no cell was stored through mi(GZ, Gk) or g() gives none. Uc does the same with
        /// cell.N().
        /// </summary>
        public GZ US(GZ edge)
        {
            if (t.Z(edge))
            {
                edge = t.x(edge);
            }
            Gk cell = GetEdgeInfo(edge).cell;
            if (cell == null)
            {
                return null;
            }
            cell = cell.g();
            if (cell == null)
            {
                return null;
            }
            return (GZ) cell.t;
        }

        public GZ Uc(GZ edge)
        {
            if (t.Z(edge))
            {
                edge = t.x(edge);
            }
            Gk cell = GetEdgeInfo(edge).cell;
            if (cell == null)
            {
                return null;
            }
            cell = cell.N();
            if (cell == null)
            {
                return null;
            }
            return (GZ) cell.t;
        }

        public void mi(GZ edge, GZ other)
        {
            GetEdgeInfo(edge).otherEdge = other;
        }

        public GZ Yz(GZ edge)
        {
            if (t.Z(edge))
            {
                edge = t.x(edge);
            }
            return GetEdgeInfo(edge).otherEdge;
        }

        public void mi(GZ edge, Gk cell)
        {
            GetEdgeInfo(edge).cell = cell;
        }

        public Gk NC(GZ edge)
        {
            return GetEdgeInfo(edge).cell;
        }

        /// <summary>
        /// Creates a new edge through w.v(edge.s, edge.X), registers it with t for edge through F,
        /// and passes it to the Gdb's v method.
        /// </summary>
        public GZ Up(GZ edge)
        {
            GZ sign = t.x(edge);
            sign = w.v(edge.s, edge.X);
            t.F(edge, sign);
            ((Guc) t).v(sign);
            return sign;
        }

        /// <summary>
        /// Searches the Nq list of edge.s when edge.s's tree node equals iv() of edge.X's tree
        /// node, else its Yz list. Returns the edge in the cell that Wf.s gives for the cell
        /// holding t.x(edge).
        /// </summary>
        public GZ Nl(GZ edge)
        {
            GdV node1 = embedding.a(edge.s);
            GdV node2 = embedding.a(edge.X);
            GZ rightEdge = t.x(edge);
            Wf rightEdges;

            if (node1 == node2.iv())
            {
                rightEdges = Nq(edge.s);
            }
            else
            {
                rightEdges = Yz(edge.s);
            }
            GZ leftEdge = (GZ)rightEdges.s(rightEdges.b(rightEdge)).t;
            return leftEdge;
        }

        /// <summary>
        /// The five marks are only ever set to true here; a new record starts with all of them
        /// false.
        /// </summary>
        public void UQ(GZ edge)
        {
            GetEdgeInfo(edge).firstMark = true;
        }

        public bool NX(GZ edge)
        {
            return GetEdgeInfo(edge).firstMark;
        }

        public void Ub(GZ edge)
        {
            GetEdgeInfo(edge).secondMark = true;
        }

        public bool UN(GZ edge)
        {
            return GetEdgeInfo(edge).secondMark;
        }

        public void Na(GZ edge)
        {
            GetEdgeInfo(edge).thirdMark = true;
        }

        public bool Ni(GZ edge)
        {
            return GetEdgeInfo(edge).thirdMark;
        }

        public void Ug(GZ edge)
        {
            GetEdgeInfo(edge).fourthMark = true;
        }

        public bool Nq(GZ edge)
        {
            return GetEdgeInfo(edge).fourthMark;
        }

        public void Ue(GZ edge)
        {
            GetEdgeInfo(edge).fifthMark = true;
        }

        public bool Uj(GZ edge)
        {
            return GetEdgeInfo(edge).fifthMark;
        }

        public void mi(GZ edge, bool flag)
        {
            GetEdgeInfo(edge).holdsEdgeList = flag;
        }

        public bool Nm(GZ edge)
        {
            return GetEdgeInfo(edge).holdsEdgeList;
        }

        public void ma(GZ edge, bool flag)
        {
            GetEdgeInfo(edge).holdsEdge = flag;
        }

        public bool UL(GZ edge)
        {
            return GetEdgeInfo(edge).holdsEdge;
        }

        public void mq(GZ edge, GZ other)
        {
            bool accessboolean;
            if (other == null)
            {
                accessboolean = false;
            }
            else
            {
                accessboolean = true;
            }
            GetEdgeInfo(edge).holdsEdge = accessboolean;
            GetEdgeInfo(edge).data = other;
        }

        /// <summary>
        /// Returns data only when holdsEdge is set and data is a GZ; otherwise null.
        /// </summary>
        public GZ Nr(GZ edge)
        {
            return !GetEdgeInfo(edge).holdsEdge ? null : GetEdgeInfo(edge).data as GZ;
        }
        
        public void mq(GZ edge, bool flag)
        {
            GetEdgeInfo(edge).holdsOtherList = flag;
        }

        public bool Ui(GZ edge)
        {
            return GetEdgeInfo(edge).holdsOtherList;
        }

        public void ma(GZ edge, Wf list)
        {
            bool accessboolean;
            if (list == null)
            {
                accessboolean = false;
            }
            else
            {
                accessboolean = true;
            }
            GetEdgeInfo(edge).holdsOtherList = accessboolean;
            GetEdgeInfo(edge).data = list;
        }

        public Wf UY(GZ edge)
        {
            return !GetEdgeInfo(edge).holdsOtherList ? null : GetEdgeInfo(edge).data as Wf;
        }

        /// <summary>
        /// counter starts at 0 in a new record and can drop below zero through NH.
        /// </summary>
        public void Uk(GZ edge)
        {
            GetEdgeInfo(edge).counter++;
        }

        public void NH(GZ edge)
        {
            GetEdgeInfo(edge).counter--;
        }

        public void mi(GZ edge, int value)
        {
            GetEdgeInfo(edge).counter = value;
        }

        public int Nb(GZ edge)
        {
            return GetEdgeInfo(edge).counter;
        }

        /// <summary>
        /// A record is created on first access, so even a read of an edge inserts an empty record
        /// into edgeInfos instead of returning null.
        /// </summary>
        private EdgeInfo GetEdgeInfo(GZ edge)
        {
            EdgeInfo inc = (EdgeInfo)edgeInfos.g(edge);
            if (inc == null)
            {
                inc = CreateEdgeInfo();
                edgeInfos.V(edge, inc);
            }
            return inc;
        }

        private EdgeInfo CreateEdgeInfo()
        {
            return new EdgeInfo();
        }

        public Wf Yz(Wc node)
        {
            return GetNodeInfo(node).ciy;
        }

        public void ma(Wc node, Wf list)
        {
            GetNodeInfo(node).ciy = list;
        }

        public void ma(Wc node, GZ edge)
        {
            Wf listO1 = Yz(node);
            listO1.Remove(edge);
        }

        public void L(Wc node, GZ reference, GZ edge)
        {
            Wf listO = Yz(node);
            listO.G(edge, listO.b(reference));
        }

        public void E(Wc node, GZ reference, GZ edge)
        {
            Wf listO = Yz(node);
            listO.t(edge, listO.b(reference));
        }

        /// <summary>
        /// Inserts edge through G at reference's cell and then removes reference, so the list ends
        /// up holding edge and not reference. R does the same on the Nq list.
        /// </summary>
        public void Xg(Wc node, GZ reference, GZ edge)
        {
            Wf listO = Yz(node);
            listO.G(edge, listO.b(reference));
            listO.Remove(reference);
        }

        public Wf Nq(Wc node)
        {
            return GetNodeInfo(node).Y;
        }

        public void mi(Wc node, Wf list)
        {
            GetNodeInfo(node).Y = list;
        }

        public void mi(Wc node, GZ edge)
        {
            Wf listI1 = Nq(node);
            listI1.Remove(edge);
        }

        public void M(Wc node, GZ reference, GZ edge)
        {
            Wf listI = Nq(node);
            listI.G(edge, listI.b(reference));
        }

        public void P(Wc node, GZ reference, GZ edge)
        {
            Wf listI = Nq(node);
            listI.t(edge, listI.b(reference));
        }

        public void R(Wc node, GZ reference, GZ edge)
        {
            Wf listI = Nq(node);
            listI.G(edge, listI.b(reference));
            listI.Remove(reference);
        }

        /// <summary>
        /// direction is 0 for a new node; Ni sets 1 and NH sets 2. NX, Nb and Nr test for 1, 0 and
        /// 2.
        /// </summary>
        public void Ni(Wc node)
        {
            GetNodeInfo(node).direction = 1;
        }

        public bool NX(Wc node)
        {
            return GetNodeInfo(node).direction == 1;
        }

        public bool Nb(Wc node)
        {
            return GetNodeInfo(node).direction == 0;
        }

        public void NH(Wc node)
        {
            GetNodeInfo(node).direction = 2;
        }

        public bool Nr(Wc node)
        {
            return GetNodeInfo(node).direction == 2;
        }

        public int NC(Wc node)
        {
            return GetNodeInfo(node).direction;
        }

        public void mX(Wc node, Wf list)
        {
            GetNodeInfo(node).x = list;
        }

        public Wf Nm(Wc node)
        {
            return GetNodeInfo(node).x;
        }

        /// <summary>
        /// New records get two empty lists, so Nq and Yz return a list unless null was stored.
        /// Nm(Wc) returns null until mX sets x.
        /// </summary>
        private NodeInfo GetNodeInfo(Wc node)
        {
            NodeInfo nodeInfo = (NodeInfo)nodeInfos.g(node);
            if (nodeInfo == null)
            {
                nodeInfo = new NodeInfo();
                nodeInfo.Y = new Wf();
                nodeInfo.ciy = new Wf();
                nodeInfo.direction = 0;
                nodeInfo.x = null;
                nodeInfos.V(node, nodeInfo);
            }
            return nodeInfo;
        }

        public void M()
        {
            Wu nodeC = w.Ug();
            while (nodeC.e)
            {
                Wc nodeV = nodeC.h;
                Nl(nodeV);
                nodeC.V();
            }
        }

        /// <summary>
        /// Rebuilds both lists of v from its incident edges. An edge goes to the Nq list when v's
        /// tree node equals iv() of the tree node at the edge's s end, else to the Yz list.
        /// Clearing first makes repeated calls give the same lists. Every node at the s end needs a
        /// tree node in embedding.
        /// </summary>
        public void Nl(Wc v)
        {
            Wf listO = Yz(v);
            listO.Clear();
            Wf listI = Nq(v);
            listI.Clear();

            for (WG ent = v.wk(); ent.e; ent.V())
            {
                Wc target = ent.e.s;
                GdV node2 = embedding.a(target);
                GdV node3 = embedding.a(v);
                if (node3 == node2.iv())
                {
                    listI.U(ent.e);
                }
                else
                {
                    listO.U(ent.e);
                }
            }
        }

        public void R()
        {
            Wu nodeO = w.Ug();
            while (nodeO.e)
            {
                Na(nodeO.h);
                nodeO.V();
            }
        }

        /// <summary>
        /// Orders v's edges by the Nq list followed by the Yz list, so M, or Nl for v, must fill
        /// those lists first.
        /// </summary>
        public void Na(Wc v)
        {
            Wf theorder = new Wf();
            theorder.C(Nq(v).I());
            theorder.C(Yz(v).I());
            v.v(new jfs(theorder));
        }

        /// <summary>
        /// When edge.s is incom, D(edge) is used as the start. From its cell in incom's Yz list,
        /// one step with Wf.s gives the cell whose edge's D is e1, and two more steps give e2. The
        /// face edge whose s is e1.X and whose X is e2.s becomes e4. The Gki that L gives for D(e4)
        /// then receives e4, e1 and e2 through B and is assigned to e1 and e2 before mi(face, edge)
        /// builds the result.
        /// </summary>
        public Gki[] Xg(Gki face, GZ edge, Wc incom)
        {
            GZ e0 = edge;
            if (edge.s == incom)
            {
                e0 = D(edge);
            }
			
            Wf listC = Yz(incom);
            Gk currentC = listC.b(e0);
            currentC = listC.s(currentC);
            GZ e1 = D((GZ) currentC.t);
            currentC = listC.s(listC.s(currentC));
            GZ e2 = (GZ) currentC.t;

            GZ e4 = null;
            for (WG elements = face.k(); elements.e; elements.V())
            {
                e4 = elements.e;
                if (e4.X == e2.s && e4.s == e1.X)
                {
                    break;
                }
            }
            if (e4 == null)
            {
                bW.q<System.IO.TextWriter, string>(uP.B('ɽ', 637), "Error in splitFace!", 843, 790);
            }
            e4 = D(e4);
            Gki c = L(e4);
            c.B(e4, e1, e2);
            ((Guc) t).ig(e1, c);
            ((Guc) t).ig(e2, c);
            return mi(face, edge);
        }

        /// <summary>
        /// Z, GV, GG and GW write listings of nodes, edge lists, linked edges and faces to the
        /// writers from uP.B and to Console.Out. Through Ua, they can also create empty edge
        /// records.
        /// </summary>
        public void Z()
        {
            Wu nodeC = w.Ug();
            while (nodeC.e)
            {
                Wc nodeV = nodeC.h;
                bW.q<System.IO.TextWriter, string>(uP.B(']', 93), cG.B<object, object, object>("\nNode [", nodeV, "]: ", 787, 895), 77, 16);
                for (WG incident = nodeV.wk(); incident.e; incident.V())
                {
                    uP.B('Ύ', 910).WriteLine(string.Concat("\t", incident.e));
                }
                nodeC.V();
            }
        }

        public void GV()
        {
            bW.q<System.IO.TextWriter, string>(uP.B('ˀ', 704), "\nEdgeorders: \n-----------", 696, 741);
            Wu nodeC = w.Ug();
            while (nodeC.e)
            {
                Wc nodeV = nodeC.h;
                bW.q<System.IO.TextWriter, string>(uP.B('\u000B', 11), cG.B<object, object, object>("\nNode [", nodeV, "]: ", 577, 557), 463, 402);
                uP.B('Ê', 202).WriteLine("Inner edges: ");
                PrintEdges(Nq(nodeV));
                System.Console.Out.WriteLine("Outer edges: ");
                PrintEdges(Yz(nodeV));
                nodeC.V();
            }
        }

        public void GG()
        {
            Wu nodeC = w.Ug();
            while (nodeC.e)
            {
                Wc nodeV = nodeC.h;
                bW.q<System.IO.TextWriter, string>(uP.B('̫', 811), cG.B<object, object, object>("\nNode [", nodeV, "]: ", 689, 733), 220, 129);
                bW.q<System.IO.TextWriter, string>(uP.B('Ĺ', 313), "Outedges: ", 841, 788);
                for (WG incident = nodeV.wk(); incident.e; incident.V())
                {
                    System.IO.TextWriter writer = uP.B('\u0011', 17);
                    writer.WriteLine(string.Concat(new object[] { "\t", incident.e, "\t", Ua(incident.e) }));
                }
                nodeC.V();
            }
        }

        private void PrintEdges(Wf edges)
        {
            for (WG inc = edges.I(); inc.e; inc.V())
            {
                uP.B('ń', 324).WriteLine(cG.B<object, object, object>(inc.e, "\t", Ua(inc.e), 6, 106));
            }
        }

        public void GW()
        {
            bW.q<System.IO.TextWriter, string>(uP.B('ɘ', 600), "\nFaces: \n------", 814, 883);
            Gks faceEnum = ((Guc)t).P();
            while (faceEnum.e)
            {
                uP.B('Į', 302).WriteLine((object) faceEnum.hd());
                faceEnum.V();
            }
        }

        private sealed class NextEdgeProvider : Geu
        {
            private readonly GkR owner;

            public NextEdgeProvider(GkR owner)
            {
                this.owner = owner;
            }
			
            public GZ Wi(GZ edge)
            {
                return owner.Nl(edge);
            }
        }
		
        private sealed class EdgeInfo : Guc.jKo
        {
            internal object data;
            internal GZ linkedEdge;
            internal GZ otherEdge;
            internal Gk cell;
            internal bool firstMark;
            internal bool secondMark;
            internal bool thirdMark;
            internal bool fourthMark;
            internal bool fifthMark;
            internal bool holdsEdgeList;
            internal bool holdsEdge;
            internal bool holdsOtherList;
            internal int counter;
        }
		
        private sealed partial class NodeInfo
        {
            internal int direction;
        }
		
        internal sealed partial class jfs : System.Collections.IComparer
        {
            internal jfs(Wf order)
            {
                B = order;
            }

            /// <summary>
            /// Compares, through GR.F, the positions of the two edges in the list given at
            /// construction.
            /// </summary>
            public int Compare(object a, object b)
            {
                GZ first = (GZ) a;
                GZ second = (GZ) b;
                return GR.F(B.IndexOf(first), B.IndexOf(second));
            }
        }
    }

	sealed class Gky:Gdj
	{
		public Gky()
		{
			nodeMap = new uV();
		}
		
		public Gky(Graph graph):this()
		{
			a(graph);
		}

		protected Graph graph;
		
		protected Wt nodeMap;

        public void G()
        {
        }

        public Gkj mm(Gkj node, Wc k)
        {
            return B(node, null, k);
        }

        /// <summary>
        /// Registers the new node in nodeMap only when k is non-null, so a(Wc) finds nodes created
        /// with a graph node and never those created without one.
        /// </summary>
        public Gkj B(Gkj parent, Gd elements, Wc k)
        {
            Gkj newDualNode = new Gkj(parent, elements, k);
            if (k != null)
            {
                mm(k, newDualNode);
            }
            return newDualNode;
        }

        public void R()
        {
            cjq = null;
        }

        public void M()
        {
        }

        public void a(Graph graph)
        {
            this.graph = graph;
        }

        /// <summary>
        /// Uses node as the root, or a new unregistered empty node when node is null.
        /// </summary>
        public void NW(Gkj node)
        {
            this.cjq = node != null ? node : B(null, null, null);
        }

        public void mm(Wc node, Gkj element)
        {
            nodeMap.S(node, element);
        }

        public Gkj a(Wc node)
        {
            return (Gkj) nodeMap.lf(node);
        }

        public Wc a(Gkj element)
        {
            return element.a();
        }

        public override System.String ToString()
        {
            return Gdf.Q(this);
        }

        public void P()
        {
            for (WA ints = ((WP)nodeMap.lf()).l(); ints.d; ints.q())
            {
                Wc v = (Wc)ints.m();
                if (v.t == null)
                {
                    continue;
                }
            }
        }
    }
	
	sealed class GkO
    {
        /// <summary>
        /// G and M take each element out of a Gd through w and pass it to the visitor before adding
        /// its children. They differ only in adding through Gd.U or Gd.K. A child reachable from
        /// two parents is visited once per parent.
        /// </summary>
        public static void G(GkM v, Gkh x0)
        {
            Gd children = new Gd();
            children.U(x0);

            while (!children.M)
            {
                Gkh child = (Gkh) children.w();
                v.YU(child);
                for (GA its = child.it(); its.e; its.V())
                {
                    children.U((Gkh) its.s);
                }
            }
        }

        public static void R(GkM v, Gkt x)
        {
            M(v, x.gy());
        }

        public static void M(GkM v, Gkh x0)
        {
            Gd children = new Gd();
            children.K(x0);
            while (!children.M)
            {
                Gkh child = (Gkh) children.w();
                v.YU(child);
                for (GA its = child.it(); its.e; its.V())
                {
                    children.K((Gkh) its.s);
                }
            }
        }

        public static void k(GkM v, Gkt x)
        {
            P(v, x.gy());
        }

        /// <summary>
        /// Visits all children recursively before x0 itself, so leaves come first and the root
        /// last. Recursion depth grows with tree depth.
        /// </summary>
        public static void P(GkM v, Gkh x0)
        {
            for (GA its = x0.it(); its.e; its.V())
            {
                Gkh child = (Gkh) its.s;
                P(v, child);
            }
            v.YU(x0);
        }
    }

    public class GkZ : nu {

        private fZ tree;
        private hW store;

        public GkZ(uZ a) : base(a) {
            store = new hW();
        }

        public GkZ() {
            store = new hW();
        }

        public override bool lU(WO graph) {
            return base.lU(graph);
        }

        /// <summary>
        /// Every node's mark starts at -1, meaning unassigned. Candidates come from tree.P(tree.N)
        /// after H() is called on it. A candidate passing the I, k(c).M and L(c).M tests gives its
        /// unmarked descendants the current count. count rises only when s marked at least one
        /// node, so marks stay consecutive from 0. A last pass from the null root labels what is
        /// left. Groups of 3, 0 and 2 new nodes get marks 0 and 1 and a count of 2.
        /// </summary>
        protected virtual int B(WO graph, WQ marks) {
            WW joinedCandidates = tree.P(tree.N);
            joinedCandidates.H();
            for (Wu nodes = graph.Ug(); nodes.e; nodes.V())
            {
                marks.J(nodes.h, -1);
            }
            int count = 0;
            for (Wu selectedCandidates = joinedCandidates.s(); selectedCandidates.e; selectedCandidates.V())
            {
                Wc c = selectedCandidates.h;
                if (tree.I(c) && tree.k(c).M && tree.L(c).M && s(graph, c, marks, count) > 0)
                {
                    count++;
                }
            }
            if (s(graph, null, marks, count) > 0)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Gives mark to each still-unmarked child of root and descends only into children for
        /// which tree.I holds. It returns how many nodes it newly marked. A child marked earlier is
        /// skipped together with its subtree. For children a and b, where tree.I(a) holds and
        /// tree.A(a) lists only x, the result is 3.
        /// </summary>
        internal virtual int s(Graph graph, Wc root, WQ marks, int mark) {
            int visited = 0;
            for (Wu children = tree.A(root).s(); children.e; children.V()) {
                Wc child = children.h;
                if (marks.U(child) >= 0)
                    continue;
                marks.J(child, mark);
                visited++;
                if (tree.I(child))
                    visited += s(graph, child, marks, mark);
            }
            return visited;
        }
    }
}
