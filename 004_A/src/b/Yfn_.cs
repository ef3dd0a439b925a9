/*
 * Keeps per-edge and per-node records for the graph byp. It works alongside the face structure G,
 * which most methods cast to YRM, and the tree that relates graph nodes. Edge records (EdgeInfo)
 * and node records (FAV) are created lazily in maps taken from the graph in the constructor and
 * handed back by H. Each node holds two edge lists that WD(RL) fills by a parent test on the tree,
 * and Wq(RL) sorts the node's edges by them. WD(Yh) reads those lists to give the next edge around
 * a face, and NextEdgeProvider passes that to G when faces are built or split.
 */
using System;
using System.Collections.Generic;

using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal sealed partial class Yfn {
        public YOq l ()
        {
            return G;
        }
        
        public void a (YOq value)
        {
            G = value;
        }
        
        /// <summary>
        /// Several methods cast G to YRM, so it must hold one before those methods are used.
        /// </summary>
        internal YOq G;
        internal zaldaNia.jalsaTro.Algorithms.Graph byp;
        private Yfj tree;
        private Rb nodeInfos;
        private Yz edgeInfos;
        
        /// <summary>
        /// Both maps come from the graph and must be given back through H once the records are no
        /// longer needed.
        /// </summary>
        public Yfn (RW graph, Yfj tree)
        {
            nextEdgeProvider = new NextEdgeProvider(this);
            byp = graph;
            this.tree = tree;
            nodeInfos = graph.fY();
            edgeInfos = graph.fx();
        }
        
        public void H ()
        {
            byp.kv(nodeInfos);
            byp.kX(edgeInfos);
        }
        
        private readonly YOV nextEdgeProvider;
        
        public Yfj e ()
        {
            return tree;
        }
        public zaldaNia.jalsaTro.Algorithms.Graph d ()
        {
            return byp;
        }
        
        /// <summary>
        /// Many readers below first swap an edge for which G.fD holds to G.u(edge), so their
        /// records are read from the other edge of that pair.
        /// </summary>
        public bool Q (Yh edge)
        {
            return G.fD(edge);
        }
        
        public void Py (Yh edge, Boolean value)
        {
            ((YRM) G).sa(edge, value);
        }
        
        public YfR Y (Yh edge)
        {
            return ((YRM) G).Y(edge);
        }
        
        public Yh Kh (Yh edge)
        {
            return G.u(edge);
        }
        
        public void Pb (Yh edge, Yh reverse)
        {
            G.u(edge, reverse);
        }
        
        public YfY pU ()
        {
            return G.Q();
        }
        
        public void pp ()
        {
            ((YRM) G).a(nextEdgeProvider);
        }
        
        /// <summary>
        /// Data is one slot shared by three uses: a list flagged by HasList, an edge flagged by
        /// HasEdge (Ps) and a list flagged by HasEdgeList (Pb). Each setter updates only its own
        /// flag, so one edge record should carry only one of these uses at a time.
        /// </summary>
        public void PL (Yh edge, RU list)
        {
            if (list != null)
                PL (edge, true);
            else
                PL (edge, false);
            KF(edge).Data = list;
        }
        
        /// <summary>
        /// Returns null unless HasList is set on the chosen edge. Setting HasList through PL(Yh,
        /// bool) alone, without a list, would make this return whatever Data holds.
        /// </summary>
        public RU KK (Yh edge)
        {
            if (G.fD(edge))
                edge = G.u(edge);
            if (!WT(edge))
                return null;
            return (RU) KF(edge).Data;
        }
        
        public void Py (Yh edge, Yh linked)
        {
            KF(edge).LinkedEdge = linked;
        }
        
        public Yh Ks (Yh edge)
        {
            if (G.fD(edge))
                edge = G.u(edge);
            return KF(edge).LinkedEdge;
        }
        
        /// <summary>
        /// Follows the LinkedEdge link and reads the list of the edge it finds. Returns null when
        /// there is no link or when the linked edge has no list.
        /// </summary>
        public RU KW (Yh edge)
        {
            if (G.fD(edge))
                edge = G.u(edge);
            Yh linked = Ks(edge);
            if (linked == null)
                return null;
            return KK(linked);
        }
        
        /// <summary>
        /// Returns the edge in the cell that t() gives from the stored cell. Returns null when the
        /// edge has no cell or t() yields none. KQ below does the same through H().
        /// </summary>
        public Yh Kn (Yh edge)
        {
            if (G.fD(edge))
                edge = G.u(edge);
            Yi cell = KF(edge).Cell;
            if (cell == null)
                return null;
            cell = cell.t();
            if (cell == null)
                return null;
            return (Yh) cell.C;
        }
        
        public Yh KQ (Yh edge)
        {
            if (G.fD(edge))
                edge = G.u(edge);
            Yi cell = KF(edge).Cell;
            if (cell == null)
                return null;
            cell = cell.H();
            if (cell == null)
                return null;
            return (Yh) cell.C;
        }
        
        public void PL (Yh edge, Yh partner)
        {
            KF(edge).PartnerEdge = partner;
        }
        
        public Yh WR (Yh edge)
        {
            if (G.fD(edge))
                edge = G.u(edge);
            return KF(edge).PartnerEdge;
        }
        
        public void PL (Yh edge, Yi cell)
        {
            KF(edge).Cell = cell;
        }
        
        public Yi WP (Yh edge)
        {
            return KF(edge).Cell;
        }
        
        public Yh Ki (Yh edge)
        {
            // The value read from G.u is overwritten straight away. The new edge runs the other way
            // between the same nodes and is recorded as the reverse.
            Yh created = G.u(edge);
            created = byp.o(edge.e, edge.R);
            G.u(edge, created);
            G.fH(created);
            return created;
        }
        
        /// <summary>
        /// Picks the inner list of edge.e when edge.e's tree node is the parent of edge.R's, and
        /// its outer list otherwise. It then returns the edge in the cell that order.G gives from
        /// the cell of the reverse edge G.u(edge), so that reverse must be in the chosen list.
        /// </summary>
        public Yh WD (Yh edge)
        {
            Yft sourceNode = tree.a(edge.e);
            Yft targetNode = tree.a(edge.R);
            Yh reverse = G.u(edge);
            RU order;
            if (sourceNode == targetNode.iv())
                order = this.Wf(edge.e);
            else
                order = this.WR(edge.e);
            Yh next = (Yh) order.G(order.tu(reverse)).C;
            return next;
        }
        
        /// <summary>
        /// Each of the five mark setters only sets its flag to true, and nothing here clears one. A
        /// mark therefore lasts as long as the record does.
        /// </summary>
        public void Ke (Yh edge)
        {
            KF(edge).FirstMark = true;
        }
        
        public bool WM (Yh edge)
        {
            return KF(edge).FirstMark;
        }
        
        public void KM (Yh edge)
        {
            KF(edge).SecondMark = true;
        }
        
        public bool KP (Yh edge)
        {
            return KF(edge).SecondMark;
        }
        
        public void Wq (Yh edge)
        {
            KF(edge).ThirdMark = true;
        }
        
        public bool Wk (Yh edge)
        {
            return KF(edge).ThirdMark;
        }
        
        public void KA (Yh edge)
        {
            KF(edge).FourthMark = true;
        }
        
        public bool Wf (Yh edge)
        {
            return KF(edge).FourthMark;
        }
        
        public void KG (Yh edge)
        {
            KF(edge).FifthMark = true;
        }
        
        public bool Kx (Yh edge)
        {
            return KF(edge).FifthMark;
        }
        
        public void PL (Yh edge, Boolean value)
        {
            KF(edge).HasList = value;
        }
        
        public bool WT (Yh edge)
        {
            return KF(edge).HasList;
        }
        
        public void Pb (Yh edge, Boolean value)
        {
            KF(edge).HasEdge = value;
        }
        
        public bool Kc (Yh edge)
        {
            return KF(edge).HasEdge;
        }
        
        /// <summary>
        /// HasEdge follows whether value is non-null, so WW returns null both for a null value and
        /// for an edge that was never set.
        /// </summary>
        public void Ps (Yh edge, Yh value)
        {
            if (value != null)
                KF(edge).HasEdge = true;
            else
                KF(edge).HasEdge = false;
            KF(edge).Data = value;
        }
        
        public Yh WW (Yh edge)
        {
            if (!KF(edge).HasEdge)
                return null;
            return (Yh) KF(edge).Data;
        }
        
        public void Ps (Yh edge, Boolean value)
        {
            KF(edge).HasEdgeList = value;
        }
        
        public bool Kl (Yh edge)
        {
            return KF(edge).HasEdgeList;
        }
        
        public void Pb (Yh edge, RU list)
        {
            if (list != null)
                KF(edge).HasEdgeList = true;
            else
                KF(edge).HasEdgeList = false;
            KF(edge).Data = list;
        }
        
        public RU Kj (Yh edge)
        {
            if (!KF(edge).HasEdgeList)
                return null;
            return (RU) KF(edge).Data;
        }
        
        /// <summary>
        /// Counter starts at 0 in a new record and is not bounded. Wj on a fresh edge makes it -1.
        /// </summary>
        public void KR (Yh edge)
        {
            KF(edge).Counter++;
        }
        
        public void Wj (Yh edge)
        {
            KF(edge).Counter--;
        }
        
        public void PL (Yh edge, Int32 value)
        {
            KF(edge).Counter = value;
        }
        
        public Int32 WE (Yh edge)
        {
            return KF(edge).Counter;
        }
        
        /// <summary>
        /// Creates and stores an empty record the first time an edge is asked for, so even the
        /// getters add entries. On an unseen edge they give null, false or 0.
        /// </summary>
        EdgeInfo KF(Yh edge)
        {
            EdgeInfo info = (EdgeInfo) edgeInfos.j(edge);
            if (info == null) {
                info = pK();
                edgeInfos.j(edge, info);
            }
            return info;
        }
        
        EdgeInfo pK()
        {
            return new EdgeInfo();
        }
        
        private sealed class EdgeInfo : YRM.FSe {
            internal System.Object Data;
            internal Yh LinkedEdge;
            internal Yh PartnerEdge;
            internal Yi Cell;
            internal Boolean FirstMark;
            internal Boolean SecondMark;
            internal Boolean ThirdMark;
            internal Boolean FourthMark;
            internal Boolean FifthMark;
            internal Boolean HasList;
            internal Boolean HasEdge;
            internal Boolean HasEdgeList;
            internal Int32 Counter;
        }
        
        /// <summary>
        /// The outer list (byw). The methods down to bn edit it in place.
        /// </summary>
        public RU WR (RL node)
        {
            return KO(node).byw;
        }
        
        public void Pb (RL node, RU list)
        {
            KO(node).byw = list;
        }
        
        public void Pb (RL node, Yh edge)
        {
            RU order = this.WR(node);
            order.Remove(edge);
        }
        
        /// <summary>
        /// F and J differ only in using X or O to place inserted relative to reference's cell. Both
        /// need reference to be in the outer list.
        /// </summary>
        public void F (RL node, Yh reference, Yh inserted)
        {
            RU order = this.WR(node);
            order.X(inserted, order.tu(reference));
        }
        
        public void J (RL node, Yh reference, Yh inserted)
        {
            RU order = this.WR(node);
            order.O(inserted, order.tu(reference));
        }
        
        /// <summary>
        /// The insert must come first, because tu needs replaced still present to find its
        /// position. Replaced is removed only after that.
        /// </summary>
        public void bn (RL node, Yh replaced, Yh inserted)
        {
            RU order = this.WR(node);
            order.X(inserted, order.tu(replaced));
            order.Remove(replaced);
        }
        
        /// <summary>
        /// The inner list (T). The methods down to A mirror the outer-list ones above.
        /// </summary>
        public RU Wf (RL node)
        {
            return KO(node).T;
        }
        
        public void PL (RL node, RU list)
        {
            KO(node).T = list;
        }
        
        public void PL (RL node, Yh edge)
        {
            RU order = this.Wf(node);
            order.Remove(edge);
        }
        
        public void S (RL node, Yh reference, Yh inserted)
        {
            RU order = this.Wf(node);
            order.X(inserted, order.tu(reference));
        }
        
        public void Y (RL node, Yh reference, Yh inserted)
        {
            RU order = this.Wf(node);
            order.O(inserted, order.tu(reference));
        }
        
        public void A (RL node, Yh replaced, Yh inserted)
        {
            RU order = this.Wf(node);
            order.X(inserted, order.tu(replaced));
            order.Remove(replaced);
        }
        
        /// <summary>
        /// S is 0 in a new record, Wk sets it to 1 and Wj sets it to 2. WE, WM and WW test for 0, 1
        /// and 2, and WP returns the raw number.
        /// </summary>
        public void Wk (RL node)
        {
            KO(node).S = 1;
        }
        
        public bool WM (RL node)
        {
            return KO(node).S == 1;
        }
        
        public bool WE (RL node)
        {
            return KO(node).S == 0;
        }
        
        public void Wj (RL node)
        {
            KO(node).S = 2;
        }
        
        public bool WW (RL node)
        {
            return KO(node).S == 2;
        }
        
        public Int32 WP (RL node)
        {
            return KO(node).S;
        }
        
        public void Py (RL node, RU list)
        {
            KO(node).y = list;
        }
        
        public RU WT (RL node)
        {
            return KO(node).y;
        }
        
        /// <summary>
        /// A new FAV starts with empty inner and outer lists, S at 0 and y null. WT(RL) therefore
        /// returns null until Py sets a list.
        /// </summary>
        FAV KO(RL node)
        {
            FAV info = (FAV) nodeInfos.j(node);
            if (info == null) {
                info = new FAV();
                info.T = new RU();
                info.byw = new RU();
                info.S = 0;
                info.y = null;
                nodeInfos.j(node, info);
            }
            return info;
        }
        
        private sealed partial class FAV {
            internal Int32 S;
        }
        
        /// <summary>
        /// Refills every node's inner and outer lists through WD(RL). Nodes the tree does not map
        /// are not handled here.
        /// </summary>
        public void po ()
        {
            RR nodes = byp.fu();
            while (nodes.h) {
                WD(nodes.d);
                nodes.G();
            }
        }
        
        /// <summary>
        /// Rebuilds both lists from the outgoing edges. An edge goes to the inner list when this
        /// node's tree node is the parent of the target's tree node, and to the outer list
        /// otherwise.
        /// </summary>
        public void WD (RL node)
        {
            RU outer = this.WR(node);
            outer.Clear();
            RU inner = this.Wf(node);
            inner.Clear();
            Rq edges = node.yI();
            while (edges.h) {
                RL source = edges.S.e;
                Yft sourceNode = tree.a(source);
                Yft treeNode = tree.a(node);
                if (treeNode == sourceNode.iv())
                    inner.Y(edges.S);
                else
                    outer.Y(edges.S);
                edges.G();
            }
        }
        
        public void pJ ()
        {
            RR nodes = byp.fu();
            while (nodes.h) {
                this.Wq(nodes.d);
                nodes.G();
            }
        }
        
        /// <summary>
        /// Builds the order inner list first, then outer list, and has the node sort its edges with
        /// FAW. For example, inner [a, b] and outer [c] give positions 0, 1 and 2, so a, b and c
        /// end up in that order.
        /// </summary>
        public void Wq (RL node)
        {
            RU order = new RU();
            order.x((Yk) this.Wf(node).A());
            order.x((Yk) this.WR(node).A());
            node.ee(new FAW(order));
        }
        
        internal sealed partial class FAW : System.Collections.IComparer {
            internal FAW(RU order)
            {
                C = order;
            }
            
            /// <summary>
            /// Compares two edges by their positions in C through YM.h.
            /// </summary>
            public int Compare (System.Object first, System.Object second)
            {
                Yh firstEdge = (Yh) first;
                Yh secondEdge = (Yh) second;
                return YM.h(C.IndexOf(firstEdge), C.IndexOf(secondEdge));
            }
        }
        
        /// <summary>
        /// Removes face from G.U, then builds two faces through bE. One starts at edge and the
        /// other at its reverse Kh(edge). Both calls share one visited array sized by byp.j, so the
        /// second walk sees what the first marked.
        /// </summary>
        public YfR[] PL (YfR face, Yh edge)
        {
            G.U.Remove(face);
            YfR[] faces = new YfR[2];
            Boolean[] visited = new Boolean[byp.j];
            faces[0] = ((YRM) G).bE(edge, nextEdgeProvider, visited);
            faces[1] = ((YRM) G).bE(Kh(edge), nextEdgeProvider, visited);
            return faces;
        }
        
        /// <summary>
        /// start is edge, or its reverse when edge.e is node. From start's cell in node's outer
        /// list, one step of G gives the edge whose reverse becomes first, and two further steps
        /// give second.
        /// </summary>
        public YfR[] bn (YfR face, Yh edge, RL node)
        {
            Yh start = edge;
            if (edge.e == node)
                start = Kh(edge);
            RU order = this.WR(node);
            Yi cell = order.tu(start);
            cell = order.G(cell);
            Yh first = Kh((Yh) cell.C);
            cell = order.G(order.G(cell));
            Yh second = (Yh) cell.C;
            Yh found = null;
            Rq edges = face.Q();
            // Looks for the face edge that runs from first.R to second.e. Its reverse then seeds a
            // new face, which V fills with first and second.
            while (edges.h) {
                found = edges.S;
                if (found.R == second.e && found.e == first.R)
                    break;
                edges.G();
            }
            if (found == null)
                YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('ǣ', 447), "Error in splitFace!", 'Ȫ', 570);
            found = Kh(found);
            YfR split = Y(found);
            split.V(found, first, second);
            ((YRM) G).sa(first, split);
            ((YRM) G).sa(second, split);
            return PL(face, edge);
        }
        
        /// <summary>
        /// pV, pH, pL and pt only write diagnostics. They list each node's edges, each node's inner
        /// and outer lists, each edge with its linked edge, and every face.
        /// </summary>
        public void pV ()
        {
            RR nodes = byp.fu();
            while (nodes.h) {
                RL node = nodes.d;
                YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('ȷ', 619), Gx.H<object, object, object>("\nNode [", node, "]: ", 633, 566), 'ʝ', 653);
                Rq edges = node.yI();
                while (edges.h) {
                    Ef.kU.l('Ŵ', 296).WriteLine(string.Concat("\t", edges.S));
                    edges.G();
                }
                nodes.G();
            }
        }
        
        public void pH ()
        {
            YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('ˈ', 660), "\nEdgeorders: \n-----------", 'Ƭ', 444);
            RR nodes = byp.fu();
            while (nodes.h) {
                RL node = nodes.d;
                YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('΅', 985), Gx.H<object, object, object>("\nNode [", node, "]: ", 280, 343), 'Á', 209);
                Ef.kU.l('̨', 884).WriteLine("Inner edges: ");
                KY(this.Wf(node));
                System.Console.Out.WriteLine("Outer edges: ");
                KY(this.WR(node));
                nodes.G();
            }
        }
        
        public void pL ()
        {
            RR nodes = byp.fu();
            while (nodes.h) {
                RL node = nodes.d;
                YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('\u0095', 201), Gx.H<object, object, object>("\nNode [", node, "]: ", 24, 87), 'ɬ', 636);
                YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('ʪ', 758), "Outedges: ", 'Á', 209);
                Rq edges = node.yI();
                while (edges.h) {
                    System.IO.TextWriter writer = Ef.kU.l('ɾ', 546);
                    writer.WriteLine(string.Concat(new object[] { "\t", edges.S, "\t", Ks(edges.S) }));
                    edges.G();
                }
                nodes.G();
            }
        }
        
        /// <summary>
        /// Writes each edge of the list next to its LinkedEdge, which may be null.
        /// </summary>
        void KY(RU list)
        {
            Rq edges = list.A();
            while (edges.h) {
                Ef.kU.l('˼', 672).WriteLine(Gx.H<object, object, object>(edges.S, "\t", Ks(edges.S), 585, 518));
                edges.G();
            }
        }
        
        public void pt ()
        {
            YRp.FSI.T<System.String, System.IO.TextWriter>(Ef.kU.l('À', 156), "\nFaces: \n------", 'ų', 355);
            YfY faces = G.Q();
            while (faces.h) {
                Ef.kU.l('ć', 347).WriteLine(faces.hd());
                faces.G();
            }
        }
        
        internal static void P<T0, T1>(T0 writer, T1 text, short key, short salt)
            where T0: System.IO.TextWriter
            where T1: class
        {
            int counter = default (int);
            int upper;
            int lower;
            byte[] keyBytes = b.pV.mT.lD;
            char[] firstChars = Yq.pk;
            char[] secondChars = xR.pW;
            byte[] moreBytes = bW.JO.pC;
            int state = 7;
            while (state != 6) {
                switch (state) {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        if (state != 0 && state != 3)
                            writer.Write((string) (object) text);
                        counter++;
                        lower = 282;
                        upper = 420;
                        state = 2520 > upper - lower * 6 ? 6 : moreBytes[55] / 5;
                        break;
                    case 5:
                        state = secondChars[236] - secondChars[236];
                        break;
                    case 8:
                        state = ((salt ^ key) - 81 ^ counter) == 0 ? firstChars[599] - 62316 : keyBytes[341];
                        break;
                    case 9:
                        state = firstChars[555] - 28332;
                        break;
                    default:
                        counter = 0;
                        state = 8;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Lets G ask for the next edge around a face. pp installs it in G, and face splitting
        /// passes it to bE. kk forwards to WD(Yh), so the inner and outer lists must be filled
        /// first.
        /// </summary>
        private sealed class NextEdgeProvider : YOV {
            private readonly Yfn owner;
            
            public NextEdgeProvider(Yfn owner)
            {
                this.owner = owner;
            }
            
            public Yh kk(Yh edge)
            {
                return owner.WD(edge);
            }
        }
    }
}
