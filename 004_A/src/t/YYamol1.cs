/*
 * Gives graph edges a weight before a base run and keeps per-edge and per-node records for a tree
 * built over a graph with an embedding. YxB pairs every edge with 1, then pairs edges reached from
 * tree nodes with 50000. It finds those edges with a bAC handler that YxD walks over the
 * splitter's tree, and it reads each node's edge list from a Yxs. Yxs creates its records lazily
 * in two maps taken from the graph and hands them back in G(). YxR links graph nodes to Yxh tree
 * nodes, and Yxm numbers graph nodes into groups by walking a tree.
 */
using System;

namespace T
{
    #region AdaptGraphHelper
    internal sealed partial class YxB : Yxq
    {
        /// <summary>
        /// Source of the per-node edge lists that bAC reads; set through a(Yxs) before Le runs.
        /// </summary>
        private Yxs P;
        /// <summary>
        /// Tree whose nodes bAC visits; set through a(YxR) before Le runs.
        /// </summary>
        private YxR t;
        public void a(Yxs tree)
        {
            P = tree;
        }

        public void a(YxR splitter)
        {
            t = splitter;
        }

        /// <summary>
        /// Two passes fill edgeMap, and order matters. Every edge is first paired with 1. Each edge
        /// collected from the tree, after mapping through buk.Ng, is then paired with 50000,
        /// overwriting the 1. The map goes to a() before base.Le and is handed back through WK only
        /// afterwards, so it must outlive the base run.
        /// </summary>
        public override void Le()
        {
            fY edgeMap = buk.p().xO();
            fp edges = buk.p().xx();
            while(edges.X)
            {
                YZ edge = edges.k;

                edgeMap.I(edge, 1);
                edges.v();
            }
            fp faceEdges = h().X();
            while(faceEdges.X)
            {
                YZ edge = faceEdges.k;

                // An edge listed under several tree nodes is written more than once, which leaves
                // the same value of 50000.
                edgeMap.I(buk.Ng(edge), 50000);
                faceEdges.v();
            }
            a(edgeMap);
            base.Le();
            buk.p().WK(edgeMap);
        }

        /// <summary>
        /// Walks t with YxD.k, which starts from t.gy() and goes through YxD.Y, and returns the
        /// list the handler filled. The list can hold duplicates.
        /// </summary>
        private fB h()
        {
            bAC handler = new bAC(this);
            
            YxD.k(handler, t);
            
            return handler.w;
        }
        
        #region Nested type: FacesHandler
        
        private sealed partial class bAC : YxE
        {
            readonly YxB E;
            /// <summary>
            /// Tree nodes for which ix() or iw() is true contribute nothing. Every other node must
            /// be a Yxh, or the cast throws.
            /// </summary>
            public void NT(YxO treeNode)
            {
                if(treeNode.ix())
                {
                    return;
                }
                if(treeNode.iw())
                {
                    return;
                }
                Yxh node = (Yxh) treeNode;
                fU realNode = node.a();

                // FG starts each node's m list as null, so every graph node reached here needs a
                // list set through Yxs.gx(node, list) first, or X() is called on null.
                fp cursor = E.P.eg(realNode).X();
                while(cursor.X)
                {
                    YZ edge = cursor.k;

                    w.Add(edge);
                    cursor.v();
                }
            }

            public bAC(YxB owner)
            {
                E = owner;
                w = new fB();
            }
        }
        
        #endregion
    }
    #endregion
    
    #region Node
    internal sealed class Yxh : Yxw
    {
        protected fU j;
        public Yxh() : this((Yxh) null, (Yi) null, (fU) null)
        {
        }

        /// <summary>
        /// A null dataNode is allowed. YxR.r only registers a node in its map when the node is
        /// non-null.
        /// </summary>
        public Yxh(Yxh parent, Yi children, fU dataNode) : base((Yxw) parent, children)
        {
            j = dataNode;
        }

        #region Property: DataNodeObject
        public fU a()
        {
            return j;
        }

        public void a(fU dataNode)
        {
            j = dataNode;
        }
        #endregion

        /// <summary>
        /// The depth value i comes from the Yxw base.
        /// </summary>
        public override string ToString()
        {
            object[] parts = new object[4];

            parts[0] = "\n\nNode: ";
            parts[1] = j;
            parts[2] = "\nDepth: ";
            parts[3] = i;

            return OJ.m(parts, 430, 406);
        }
    }
    #endregion
    #region SpqrTree
    internal sealed partial class Yxs
    {
        /// <summary>
        /// Graph whose node and edge maps hold all the records below; the same graph is passed in
        /// as vt to the constructor.
        /// </summary>
        internal zaldaNia.jalsaTro.Algorithms.Graph J;
        /// <summary>
        /// Embedding used by most edge lookups. Many calls cast it to YYf, so they throw
        /// InvalidCastException if another YGi is set.
        /// </summary>
        internal YGi H;
        private YxR n;
        private fA u;
        private fY g;
        /// <summary>
        /// Callback made once and passed into the embedding by V() and by gL(face, edge).
        /// </summary>
        private readonly YNk chp;
        public Yxs(vt graph, YxR splitter)
        {
            chp = new Yxs.bAL(this);

            J = graph;
            n = splitter;
            // u holds one bAs per node and g one bAY per edge. Both are created on first access by
            // FG and Fp.
            u = graph.xV();
            g = graph.xO();
        }

        public YGi l()
        {
            return H;
        }

        public void a(YGi embedding)
        {
            H = embedding;
        }

        /// <summary>
        /// Hands u and g back to the graph. Any accessor called afterwards still reads these same
        /// map objects.
        /// </summary>
        public void G()
        {
            J.WX(u);
            J.WK(g);
        }

        public YxR e()
        {
            return n;
        }

        public zaldaNia.jalsaTro.Algorithms.Graph d()
        {
            return J;
        }

        public bool F(YZ edge)
        {
            return H.B(edge);
        }

        public void gx(YZ edge, bool value)
        {
            ((YYf) H).LS(edge, value);
        }

        public Yxt Q(YZ edge)
        {
            return H.Q(edge);
        }

        public YZ E(YZ edge)
        {
            return ((YYf) H).F(edge);
        }

        public void gb(YZ edge, YZ other)
        {
            ((YYf) H).Q(edge, other);
        }

        public Yxc Y()
        {
            return ((YYf) H).Q();
        }

        public void V()
        {
            ((YYf) H).a(chp);
        }

        /// <summary>
        /// Sets flag s together with Q. A null list clears s, so G returns null for that edge.
        /// </summary>
        public void gL(YZ edge, fB list)
        {
            if(list == null)
            {
                gL(edge, false);
            }
            else
            {
                gL(edge, true);
            }
            Fp(edge).Q = list;
        }

        /// <summary>
        /// Reads go through the embedding partner when H.B(edge) is true. The setters and flag
        /// methods do not do this, so data must be written on the partner edge to be found here.
        /// For example, if H.B(e) holds and E(e) is e2, G(e) reads e2's record.
        /// </summary>
        public fB G(YZ edge)
        {
            if(H.B(edge))
            {
                edge = ((YYf) H).F(edge);
            }
            if(eg(edge))
            {
                // Q is shared with gJ(edge, YZ) and gb(edge, fB), and none of those setters clears
                // s. Once another setter has stored a YZ in Q, this cast throws.
                return (fB) Fp(edge).Q;
            }
            return null;
        }

        public void gx(YZ edge, YZ other)
        {
            Fp(edge).T = other;
        }

        public YZ M(YZ edge)
        {
            if(H.B(edge))
            {
                edge = ((YYf) H).F(edge);
            }
            return Fp(edge).T;
        }

        /// <summary>
        /// Resolves the partner, then follows T to another edge and returns that edge's list. It
        /// returns null when no T was set.
        /// </summary>
        public fB V(YZ edge)
        {
            if(H.B(edge))
            {
                edge = ((YYf) H).F(edge);
            }
            YZ other = M(edge);
            if(other == null)
            {
                return null;
            }
            return G(other);
        }

        /// <summary>
        /// Uses the cell stored in C and steps to its neighbour with A(). It returns null if there
        /// is no cell or no neighbour. X below does the same with g().
        /// </summary>
        public YZ Y(YZ edge)
        {
            if(H.B(edge))
            {
                edge = ((YYf) H).F(edge);
            }
            YN cell = Fp(edge).C;
            if(cell == null)
            {
                return null;
            }
            cell = cell.A();
            if(cell == null)
            {
                return null;
            }
            return (YZ) cell.a;
        }

        public YZ X(YZ edge)
        {
            if(H.B(edge))
            {
                edge = ((YYf) H).F(edge);
            }
            YN cell = Fp(edge).C;
            if(cell == null)
            {
                return null;
            }
            cell = cell.g();
            if(cell == null)
            {
                return null;
            }
            return (YZ) cell.a;
        }

        public void gL(YZ edge, YZ other)
        {
            Fp(edge).K = other;
        }

        public YZ NZ(YZ edge)
        {
            if(H.B(edge))
            {
                edge = ((YYf) H).F(edge);
            }
            return Fp(edge).K;
        }

        public void gL(YZ edge, YN cell)
        {
            Fp(edge).C = cell;
        }

        public YN ep(YZ edge)
        {
            return Fp(edge).C;
        }

        public void FF(YZ edge)
        {
            Fp(edge).F = true;
        }

        public bool ex(YZ edge)
        {
            return Fp(edge).F;
        }

        public void Fu(YZ edge)
        {
            Fp(edge).u = true;
        }

        public bool FQ(YZ edge)
        {
            return Fp(edge).u;
        }

        public void eb(YZ edge)
        {
            Fp(edge).chq = true;
        }

        public bool eL(YZ edge)
        {
            return Fp(edge).chq;
        }

        public void FE(YZ edge)
        {
            Fp(edge).E = true;
        }

        public bool eJ(YZ edge)
        {
            return Fp(edge).E;
        }

        public void Fn(YZ edge)
        {
            Fp(edge).n = true;
        }

        public bool Fs(YZ edge)
        {
            return Fp(edge).n;
        }

        public void gL(YZ edge, bool value)
        {
            Fp(edge).s = value;
        }

        public bool eg(YZ edge)
        {
            return Fp(edge).s;
        }

        public void gb(YZ edge, bool value)
        {
            Fp(edge).o = value;
        }

        public bool Fo(YZ edge)
        {
            return Fp(edge).o;
        }

        /// <summary>
        /// Q is written even when other is null. eH checks only o, so it returns null in that case.
        /// </summary>
        public void gJ(YZ edge, YZ other)
        {
            if(other == null)
            {
                Fp(edge).o = false;
            }
            else
            {
                Fp(edge).o = true;
            }
            Fp(edge).Q = other;
        }

        public YZ eH(YZ edge)
        {
            if(!Fp(edge).o)
            {
                return null;
            }

            return (YZ) Fp(edge).Q;
        }

        public void gJ(YZ edge, bool value)
        {
            Fp(edge).H = value;
        }

        public bool Fc(YZ edge)
        {
            return Fp(edge).H;
        }

        public void gb(YZ edge, fB list)
        {
            if(list == null)
            {
                Fp(edge).H = false;
            }
            else
            {
                Fp(edge).H = true;
            }
            Fp(edge).Q = list;
        }

        /// <summary>
        /// Checks only H. If Q was last written as a YZ by gJ while H is still true, the cast to fB
        /// throws.
        /// </summary>
        public fB FH(YZ edge)
        {
            if(!Fp(edge).H)
            {
                return null;
            }

            return (fB) Fp(edge).Q;
        }

        /// <summary>
        /// Fd and eK adjust the counter with no bounds check. Calling eK on a fresh edge gives -1.
        /// </summary>
        public void Fd(YZ edge)
        {
            Fp(edge).A++;
        }

        public void eK(YZ edge)
        {
            Fp(edge).A--;
        }

        public void gL(YZ edge, int count)
        {
            Fp(edge).A = count;
        }

        public int eW(YZ edge)
        {
            return Fp(edge).A;
        }

        /// <summary>
        /// Any read on an untouched edge creates and stores a default record: null links, false
        /// flags and a count of 0.
        /// </summary>
        private bAY Fp(YZ edge)
        {
            bAY data = (bAY) g.S(edge);

            if(data == null)
            {
                data = O();
                g.U(edge, data);
            }
            return data;
        }

        private bAY O()
        {
            return new bAY();
        }
        
        #region Nested type: EdgeData
        
        /// <summary>
        /// One record per edge. The flags s, o and H tell which setter last filled Q: a list
        /// through gL or gb, or an edge through gJ.
        /// </summary>
        private sealed class bAY : YYf.bYz
        {
            internal object Q;
            internal YZ T;
            internal YZ K;
            internal YN C;
            internal bool F;
            internal bool u;
            internal bool chq;
            internal bool E;
            internal bool n;
            internal bool s;
            internal bool o;
            internal bool H;
            internal int A;
        }
        #endregion

        public fB NZ(fU node)
        {
            return FG(node).S;
        }

        public void gb(fU node, fB edges)
        {
            FG(node).S = edges;
        }

        public void gb(fU node, YZ edge)
        {
            fB edges = NZ(node);

            edges.Remove(edge);
        }

        /// <summary>
        /// Q and X both find the position of reference with D and pass it to C or h respectively,
        /// so reference must already be in the list.
        /// </summary>
        public void Q(fU node, YZ reference, YZ edge)
        {
            fB edges = NZ(node);

            edges.C(edge, edges.D(reference));
        }

        public void X(fU node, YZ reference, YZ edge)
        {
            fB edges = NZ(node);

            edges.h(edge, edges.D(reference));
        }

        /// <summary>
        /// Calls C at the position of reference, then removes reference. As a result, edge takes
        /// reference's place among the outer edges. B does the same for the inner edges.
        /// </summary>
        public void xS(fU node, YZ reference, YZ edge)
        {
            fB edges = NZ(node);

            edges.C(edge, edges.D(reference));
            edges.Remove(reference);
        }

        public fB eJ(fU node)
        {
            return FG(node).R;
        }

        public void gL(fU node, fB edges)
        {
            FG(node).R = edges;
        }

        public void gL(fU node, YZ edge)
        {
            fB edges = eJ(node);

            edges.Remove(edge);
        }

        public void G(fU node, YZ reference, YZ edge)
        {
            fB edges = eJ(node);

            edges.C(edge, edges.D(reference));
        }

        public void V(fU node, YZ reference, YZ edge)
        {
            fB edges = eJ(node);

            edges.h(edge, edges.D(reference));
        }

        public void B(fU node, YZ reference, YZ edge)
        {
            fB edges = eJ(node);

            edges.C(edge, edges.D(reference));
            edges.Remove(reference);
        }

        /// <summary>
        /// M takes three states: 0 when the record is created, 1 after eL and 2 after eK. ex, eW
        /// and eH each test for exactly one of them.
        /// </summary>
        public void eL(fU node)
        {
            FG(node).M = 1;
        }

        public bool ex(fU node)
        {
            return FG(node).M == 1;
        }

        public bool eW(fU node)
        {
            return FG(node).M == 0;
        }

        public void eK(fU node)
        {
            FG(node).M = 2;
        }

        public bool eH(fU node)
        {
            return FG(node).M == 2;
        }

        public int ep(fU node)
        {
            return FG(node).M;
        }

        public void gx(fU node, fB edges)
        {
            FG(node).m = edges;
        }

        public fB eg(fU node)
        {
            return FG(node).m;
        }

        /// <summary>
        /// Creates a record on first access with empty R and S lists, M = 0 and m = null.
        /// </summary>
        private bAs FG(fU node)
        {
            bAs data = (bAs) u.S(node);
            if(data == null)
            {
                data = new bAs();
                data.R = new fB();
                data.S = new fB();
                data.M = 0;
                data.m = null;
                u.U(node, data);
            }
            return data;
        }

        #region Nested type: RealData
        
        private sealed partial class bAs
        {
            internal int M;
        }
        #endregion

        /// <summary>
        /// Rebuilds the inner and outer lists for every graph node by calling em(fU) on each.
        /// </summary>
        public void E()
        {
            fN nodes = J.xG();

            while(true)
            {
                if(!nodes.X)
                {
                    break;
                }
                em(nodes.T);
                nodes.v();
            }
        }

        /// <summary>
        /// Both lists are cleared before refilling, so repeated calls do not pile up edges. An edge
        /// is inner when the node's tree node equals iv() of the opposite end's tree node, and
        /// outer otherwise. Every neighbour must have a tree node registered in n, because iv() is
        /// called on the result of that lookup.
        /// </summary>
        public void em(fU node)
        {
            fB outerEdges = NZ(node);

            outerEdges.Clear();
            fB innerEdges = eJ(node);

            innerEdges.Clear();
            fp cursor = node.V();
            while(cursor.X)
            {
                fU opposite = cursor.k.m;
                Yxw oppositeTreeNode = n.a(opposite);
                Yxw treeNode = n.a(node);
                if(treeNode == oppositeTreeNode.iv())
                {
                    innerEdges.N(cursor.k);
                }
                else
                {
                    outerEdges.N(cursor.k);
                }
                cursor.v();
            }
        }

        /// <summary>
        /// Sets an edge comparer on each node. It relies on em having filled the lists.
        /// </summary>
        public void xG()
        {
            fN nodes = J.xG();

            while(true)
            {
                if(!nodes.X)
                {
                    break;
                }
                eb(nodes.T);
                nodes.v();
            }
        }

        /// <summary>
        /// The order list holds the inner edges first, then the outer edges. For example, R = [a]
        /// and S = [b, c] give [a, b, c].
        /// </summary>
        public void eb(fU node)
        {
            fB order = new fB();
            
            order.p((YB) eJ(node).X());
            order.p((YB) NZ(node).X());
            node.j(new bAG(order));
        }
        
        #region Nested type: ArrangementComparer
        
        internal sealed partial class bAG : System.Collections.IComparer
        {
            internal bAG(fB order)
            {
                B = order;
            }

            /// <summary>
            /// Compares the positions of both edges in the order list through YJ.r. With [a, b, c],
            /// Compare(c, a) compares 2 with 0. IndexOf scans the list on every comparison.
            /// </summary>
            public int Compare(object x, object y)
            {
                YZ first = (YZ) x;

                YZ second = (YZ) y;

                return YJ.r(B.IndexOf(first), B.IndexOf(second));
            }
        }
        #endregion

        /// <summary>
        /// Drops the given face from H.bzg and rebuilds two faces with xI: one from edge and one
        /// from its partner E(edge). Both calls share a single visited array of size J.f, so marks
        /// left by the first walk carry into the second.
        /// </summary>
        public Yxt[] gL(Yxt face, YZ edge)
        {
            H.bzg.Remove(face);
            Yxt[] faces = new Yxt[2];
            
            bool[] visited = new bool[J.f];
            faces[0] = ((YYf) H).xI(edge, chp, visited);
            faces[1] = ((YYf) H).xI(E(edge), chp, visited);

            return faces;
        }

        /// <summary>
        /// Writes each node and then each of its edges, one per line.
        /// </summary>
        public void xs()
        {
            fN nodes = J.xG();
            while(nodes.X)
            {
                fU node = nodes.T;
                
                ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(0xc5, '\u00fd'), YfE.g<object, object, object>("\nNode [", node, "]: ", 922, 959), 'Ɓ', 456);
                fp edges = node.V();
                while(edges.X)
                {
                    YGm.G(0x23f, '\u0207').WriteLine(string.Concat((object) "\t", (object) edges.k));
                    edges.v();
                }
                nodes.v();
            }
        }

        /// <summary>
        /// Writes each node's inner and outer edge lists through Ft, under a header line.
        /// </summary>
        public void xY()
        {
            ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(0x326, '̞'), "\nEdgeorders: \n-----------", 'ʏ', 710);
            fN nodes = J.xG();
            while(true)
            {
                if(!nodes.X)
                {
                    break;
                }
                fU node = nodes.T;
                ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(0x325, '̝'), YfE.g<object, object, object>("\nNode [", node, "]: ", 36, 1), 'Ĭ', 357);
                YGm.G(0x2dd, '˥').WriteLine("Inner edges: ");
                Ft(eJ(node));
                Console.Out.WriteLine("Outer edges: ");
                Ft(NZ(node));
                nodes.v();
            }
        }

        /// <summary>
        /// Writes each edge of each node together with the T link stored on it.
        /// </summary>
        public void xi()
        {
            fN nodes = J.xG();
            while(nodes.X)
            {
                fU node = nodes.T;

                ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(0x155, '\u016d'), YfE.g<object, object, object>("\nNode [", node, "]: ", 664, 701), 'Β', 987);
                ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(0x50, 'h'), "Outedges: ", 'Φ', 1007);
                fp edges = node.V();
                while(edges.X)
                {
                    System.IO.TextWriter writer = YGm.G(0x33e, '̆');

                    object[] parts = new object[4];
            
                    parts[0] = "\t";
                    parts[1] = edges.k;
                    parts[2] = "\t";
                    parts[3] = M(edges.k);

                    writer.WriteLine(string.Concat(parts));
                    edges.v();
                }
                nodes.v();
            }
        }

        /// <summary>
        /// Writes each edge with its T link, separated by a tab.
        /// </summary>
        private void Ft(fB edges)
        {
            fp cursor = edges.X();

            while(true)
            {
                if(!cursor.X)
                {
                    break;
                }
                YGm.G(0x248, 'ɰ').WriteLine(YfE.g(cursor.k, "\t", M(cursor.k), 1016, 989));
                cursor.v();
            }
        }

        /// <summary>
        /// Writes the hd() text of each face in the embedding.
        /// </summary>
        public void xV()
        {
            ss.Hu.ap.k<string, System.IO.TextWriter>(YGm.G(0x2c9, '˱'), "\nFaces: \n------", 'ʻ', 754);
            Yxc faces = ((YYf) H).Q();

            while(true)
            {
                if(!faces.X)
                {
                    break;
                }
                YGm.G(0x2f0, 'ˈ').WriteLine(faces.hd());
                faces.v();
            }
        }
        
        #region Nested type: SkeletonNodeNeighborhoodCallback
        
        /// <summary>
        /// Callback through which the embedding asks this tree about an edge; vL forwards the edge
        /// to the owning tree's em.
        /// </summary>
        private sealed class bAL : YNk
        {
            readonly Yxs W;
            public bAL(Yxs tree)
            {
                W = tree;
            }

            public YZ vL(YZ edge)
            {
                return W.em(edge);
            }
        }
        #endregion
    }
    #endregion
    #region Splitter
    internal sealed class YxR : YGh
    {
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected vA nodeMap;
        /// <summary>
        /// Static array that is never read or written in this class.
        /// </summary>
        internal static int[] tb;
        public YxR()
        {
            nodeMap = new vU();
        }

        public YxR(zaldaNia.jalsaTro.Algorithms.Graph value) : this()
        {
            a(value);
        }

        public void G()
        {
        }

        /// <summary>
        /// Creates a tree node with no child list and registers it for node.
        /// </summary>
        public Yxh gg(Yxh parent, fU node)
        {
            return r(parent, null, node);
        }

        /// <summary>
        /// Links node to the new tree node only when node is non-null. A node registered twice
        /// keeps whatever mapping nodeMap.R leaves.
        /// </summary>
        public Yxh r(Yxh parent, Yi children, fU node)
        {
            Yxh treeNode = new Yxh(parent, children, node);

            if(node != null)
            {
                gg(node, treeNode);
            }
            return treeNode;
        }

        public void t()
        {
            T = null;
        }

        public void B()
        {
        }

        public void a(zaldaNia.jalsaTro.Algorithms.Graph value)
        {
            graph = value;
        }

        /// <summary>
        /// A null root is replaced by a fresh tree node with no parent, no children and no data
        /// node; that node is not registered in nodeMap.
        /// </summary>
        public void ev(Yxh root)
        {
            if(root == null)
            {
                T = r(null, null, null);
                return;
            }
            T = root;
        }

        public void gg(fU node, Yxh treeNode)
        {
            nodeMap.R(node, treeNode);
        }

        public Yxh a(fU node)
        {
            return (Yxh) nodeMap.mq(node);
        }

        public fU a(Yxh treeNode)
        {
            return treeNode.a();
        }

        public override string ToString()
        {
            return YGv.O(this);
        }

        /// <summary>
        /// Goes through nodeMap's entries and calls L on each entry whose node has a null X.
        /// </summary>
        public void h()
        {
            vY entries = ((vf) nodeMap.mq()).m();
            while(entries.T)
            {
                fU node = (fU) entries.J();
                if(node.X == null)
                {
                    entries.L();
                }
            }
        }
    }
    #endregion
    #region DFSWalker
    internal sealed class YxD
    {
        /// <summary>
        /// Works through a Yi: each node taken out with A is passed to the handler, then its
        /// children are added with N. Y below follows the same pattern but adds with q.
        /// </summary>
        public static void r(YxE handler, YxO root)
        {
            Yi queue = new Yi();

            queue.N(root);
            while(!queue.T)
            {
                YxO current = (YxO) queue.A();
                handler.NT(current);
                YB children = current.it();
                while(children.X)
                {
                    queue.N((YxO) children.h);
                    children.v();
                }
            }
        }

        public static void k(YxE handler, YxJ tree)
        {
            Y(handler, tree.gy());
        }

        public static void Y(YxE handler, YxO root)
        {
            Yi stack = new Yi();

            stack.q(root);
            while(!stack.T)
            {
                YxO current = (YxO) stack.A();
                handler.NT(current);
                YB children = current.it();
                while(children.X)
                {
                    stack.q((YxO) children.h);
                    children.v();
                }
            }
        }

        /// <summary>
        /// Recursive walk in which every child subtree is handled before its root. For a root R
        /// with children A and B, the handler sees A's subtree, then B's subtree, then R. The
        /// recursion goes one level deeper per tree level.
        /// </summary>
        public static void P(YxE handler, YxO root)
        {
            YB children = root.it();

            while(true)
            {
                if(!children.X)
                {
                    break;
                }
                YxO child = (YxO) children.h;
                
                P(handler, child);
                children.v();
            }
            handler.NT(root);
        }

        public static void B(YxE handler, YxJ tree)
        {
            P(handler, tree.gy());
        }
    }
    #endregion
    #region TutteLayouter
    public class Yxm : BA
    {
        private Gt tree;
        private Ot helper;
        public Yxm(pq b) : base(b)
        {
            helper = new Ot();
        }

        public Yxm()
        {
            helper = new Ot();
        }

        public override bool mT(vt b)
        {
            return base.mT(b);
        }

        /// <summary>
        /// Returns the number of groups. First every node is set to -1. Then nodes from
        /// tree.F(tree.X), as reordered by g(), open a new group when they pass the three tree
        /// tests. A final pass from the null parent collects whatever remains, and the counter
        /// rises only when a pass assigns at least one node.
        /// </summary>
        protected virtual int h(vt graph, fA componentMap)
        {
            fG order = tree.F(tree.X);
            order.g();

            fN nodes = graph.xG();
            while(nodes.X)
            {
                componentMap.I(nodes.T, -1);
                nodes.v();
            }

            int count = 0;
            fN cursor = order.k();
            while(cursor.X)
            {
                fU node = cursor.T;

                if(tree.i(node) && tree.n(node).T && tree.h(node).T)
                {
                    if(X(graph, node, componentMap, count) > 0)
                    {
                        count++;
                    }
                }
                cursor.v();
            }
            if(X(graph, null, componentMap, count) > 0)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Assigns component to each child of parent that is still negative and recurses into a
        /// child when tree.i reports true for it. It returns how many nodes it assigned. A child
        /// already numbered is skipped together with its subtree, so it keeps its earlier group.
        /// For example, children c1 (unset, not inner) and c2 (already 0) give a return of 1.
        /// </summary>
        internal virtual int X(zaldaNia.jalsaTro.Algorithms.Graph graph, fU parent, fA componentMap, int component)
        {
            int count = 0;
            fN children = tree.P(parent).k();

            while(children.X)
            {
                fU child = children.T;

                if(componentMap.T(child) < 0)
                {
                    componentMap.I(child, component);
                    count++;

                    if(tree.i(child))
                    {
                        count += X(graph, child, componentMap, component);
                    }
                }
                children.v();
            }
            return count;
        }
    }
    #endregion
}
