using M;
using System;
using System.Collections;
namespace M
{
    internal sealed partial class BSK
    {
        internal zaldaNia.jalsaTro.Algorithms.Graph cdb;
        /// <summary>
        /// Most methods delegate to this object, and several cast it to zv, so it must also be a
        /// zv.
        /// </summary>
        internal BSy I;
        private BSn tree;
        private rS nodeInfos;
        private ra edgeInfos;
        private readonly BFt successorProvider;
        public BSK(rH graph, BSn decomposition)
        {
            successorProvider = new BSK.SuccessorProvider(this);

            cdb = graph;
            tree = decomposition;
            nodeInfos = graph.Mr();
            edgeInfos = graph.MN();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public BSy l()
        {
            return I;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(BSy embedding)
        {
            I = embedding;
        }

        /// <summary>
        /// Hands both record maps back to cdb, matching the Mr and MN calls in the constructor;
        /// call it only after the last record access.
        /// </summary>
        public void Y()
        {
            cdb.NC(nodeInfos);
            cdb.NV(edgeInfos);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public BSn e()
        {
            return tree;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public zaldaNia.jalsaTro.Algorithms.Graph d()
        {
            return cdb;
        }

        public bool Q(Bz edge)
        {
            return I.G(edge);
        }

        public void JM(Bz edge, bool value)
        {
            ((zv)I).FI(edge, value);
        }

        public BGx W(Bz edge)
        {
            return I.C(edge);
        }

        public Bz Y(Bz edge)
        {
            return ((zv)I).Y(edge);
        }

        public void Jy(Bz edge, Bz other)
        {
            I.S(edge, other);
        }

        public BGH K()
        {
            return I.W();
        }

        /// <summary>
        /// Installs the successor rule based on Ag(Bz) in I. Ag(Bz) reads the node lists, so fill
        /// them with N first.
        /// </summary>
        public void U()
        {
            ((zv)I).a(successorProvider);
        }

        /// <summary>
        /// Stores the list in the shared payload slot and sets hasList from whether it is null.
        /// Jo(Bz, Bz) and Jy(Bz, rK) write the same slot, so the latest of the three writes wins.
        /// </summary>
        public void JF(Bz edge, rK list)
        {
            if (list == null)
            {
                JF(edge, false);
            }
            else
            {
                JF(edge, true);
            }

            GetEdgeInfo(edge).payload = list;
        }

        /// <summary>
        /// When I.G(edge) holds, this reads under the mapped edge ((zv)I).Y(edge), while the setter
        /// writes under the edge as given. It returns null unless hasList is set, and also when the
        /// payload is not an rK.
        /// </summary>
        public rK R(Bz edge)
        {
            if (I.G(edge))
            {
                edge = ((zv)I).Y(edge);
            }

            if (AJ(edge))
            {
                return GetEdgeInfo(edge).payload as rK;
            }

            return null;
        }

        public void JM(Bz edge, Bz linked)
        {
            GetEdgeInfo(edge).linkedEdge = linked;
        }

        public Bz S(Bz edge)
        {
            if (I.G(edge))
            {
                edge = ((zv)I).Y(edge);
            }

            return GetEdgeInfo(edge).linkedEdge;
        }

        /// <summary>
        /// Follows the stored link and returns the linked edge's hasList payload, or null when
        /// there is no link.
        /// </summary>
        public rK K(Bz edge)
        {
            if (I.G(edge))
            {
                edge = ((zv)I).Y(edge);
            }

            Bz linked = S(edge);

            if (linked == null)
            {
                return null;
            }

            return R(linked);
        }

        /// <summary>
        /// Steps with P() from the cell recorded by JF(Bz, Bn) and returns the edge in that
        /// neighbouring cell. It returns null if no cell was recorded or if the step yields none; L
        /// does the same with M().
        /// </summary>
        public Bz O(Bz edge)
        {
            if (I.G(edge))
            {
                edge = ((zv)I).Y(edge);
            }

            Bn cell = GetEdgeInfo(edge).position;

            if (cell == null)
            {
                return null;
            }

            cell = cell.P();

            if (cell == null)
            {
                return null;
            }

            return (Bz)cell.a;
        }

        public Bz L(Bz edge)
        {
            if (I.G(edge))
            {
                edge = ((zv)I).Y(edge);
            }

            Bn cell = GetEdgeInfo(edge).position;

            if (cell == null)
            {
                return null;
            }

            cell = cell.M();

            if (cell == null)
            {
                return null;
            }

            return (Bz)cell.a;
        }

        public void JF(Bz edge, Bz next)
        {
            GetEdgeInfo(edge).nextEdge = next;
        }

        public Bz kz(Bz edge)
        {
            if (I.G(edge))
            {
                edge = ((zv)I).Y(edge);
            }

            return GetEdgeInfo(edge).nextEdge;
        }

        public void JF(Bz edge, Bn cell)
        {
            GetEdgeInfo(edge).position = cell;
        }

        public Bn As(Bz edge)
        {
            return GetEdgeInfo(edge).position;
        }

        /// <summary>
        /// Creates a new edge in cdb between the same endpoints, links it to the given edge through
        /// I.S and passes it to I.O.
        /// </summary>
        public Bz V(Bz edge)
        {
            Bz created = ((zv)I).Y(edge);

            created = cdb.W(edge.m, edge.R);

            I.S(edge, created);
            I.O(created);

            return created;
        }

        /// <summary>
        /// This is the successor rule used for face tracing. If the source's tree node equals
        /// targetNode.iv(), the source node's inner list (Ao) is used; otherwise its outer list
        /// (kz) is used. The result is the edge one H step from the reverse edge ((zv)I).Y(edge) in
        /// that list, which relies on the reverse edge being in it.
        /// </summary>
        public Bz Ag(Bz edge)
        {
            BSd sourceNode = tree.a(edge.m);
            BSd targetNode = tree.a(edge.R);
            Bz reverse = ((zv)I).Y(edge);
            rK order;

            if (sourceNode == targetNode.iv())
            {
                order = Ao(edge.m);
            }
            else
            {
                order = kz(edge.m);
            }

            Bz next = (Bz)order.H(order.K(reverse)).a;

            return next;
        }

        /// <summary>
        /// Each of these flag setters only sets its flag to true, and no method here resets marked,
        /// visited, processed, locked or done.
        /// </summary>
        public void Qc(Bz edge)
        {
            GetEdgeInfo(edge).marked = true;
        }

        public bool AM(Bz edge)
        {
            return GetEdgeInfo(edge).marked;
        }

        public void QQ(Bz edge)
        {
            GetEdgeInfo(edge).visited = true;
        }

        public bool QD(Bz edge)
        {
            return GetEdgeInfo(edge).visited;
        }

        public void Ay(Bz edge)
        {
            GetEdgeInfo(edge).processed = true;
        }

        public bool AF(Bz edge)
        {
            return GetEdgeInfo(edge).processed;
        }

        public void QW(Bz edge)
        {
            GetEdgeInfo(edge).locked = true;
        }

        public bool Ao(Bz edge)
        {
            return GetEdgeInfo(edge).locked;
        }

        public void Qp(Bz edge)
        {
            GetEdgeInfo(edge).done = true;
        }

        public bool QY(Bz edge)
        {
            return GetEdgeInfo(edge).done;
        }

        public void JF(Bz edge, bool value)
        {
            GetEdgeInfo(edge).hasList = value;
        }

        public bool AJ(Bz edge)
        {
            return GetEdgeInfo(edge).hasList;
        }

        public void Jy(Bz edge, bool value)
        {
            GetEdgeInfo(edge).hasEdge = value;
        }

        public bool QR(Bz edge)
        {
            return GetEdgeInfo(edge).hasEdge;
        }

        /// <summary>
        /// Uses the same payload slot as JF(Bz, rK). After Jo(e, x) and then Jy(e, list), hasEdge
        /// is still true, but AB(e) gives null because the payload is now an rK.
        /// </summary>
        public void Jo(Bz edge, Bz value)
        {
            if (value == null)
            {
                GetEdgeInfo(edge).hasEdge = false;
            }
            else
            {
                GetEdgeInfo(edge).hasEdge = true;
            }

            GetEdgeInfo(edge).payload = value;
        }

        public Bz AB(Bz edge)
        {
            if (!GetEdgeInfo(edge).hasEdge)
            {
                return null;
            }

            return GetEdgeInfo(edge).payload as Bz;
        }

        public void Jo(Bz edge, bool value)
        {
            GetEdgeInfo(edge).hasEdgeList = value;
        }

        public bool Qt(Bz edge)
        {
            return GetEdgeInfo(edge).hasEdgeList;
        }

        public void Jy(Bz edge, rK list)
        {
            if (list == null)
            {
                GetEdgeInfo(edge).hasEdgeList = false;
            }
            else
            {
                GetEdgeInfo(edge).hasEdgeList = true;
            }

            GetEdgeInfo(edge).payload = list;
        }

        public rK QF(Bz edge)
        {
            if (!GetEdgeInfo(edge).hasEdgeList)
            {
                return null;
            }

            return GetEdgeInfo(edge).payload as rK;
        }

        /// <summary>
        /// The counter starts at 0 in a new record. Qi and Aq step it by one and JF(Bz, int)
        /// overwrites it, with no bound checked.
        /// </summary>
        public void Qi(Bz edge)
        {
            GetEdgeInfo(edge).counter++;
        }

        public void Aq(Bz edge)
        {
            GetEdgeInfo(edge).counter--;
        }

        public void JF(Bz edge, int value)
        {
            GetEdgeInfo(edge).counter = value;
        }

        public int AP(Bz edge)
        {
            return GetEdgeInfo(edge).counter;
        }

        /// <summary>
        /// On first access this creates and stores a default record with null references, false
        /// flags and counter 0, so every getter on an unseen edge returns those defaults.
        /// </summary>
        private BSK.EdgeInfo GetEdgeInfo(Bz edge)
        {
            BSK.EdgeInfo info = (BSK.EdgeInfo)edgeInfos.I(edge);

            if (info == null)
            {
                info = CreateEdgeInfo();
                edgeInfos.E(edge, info);
            }

            return info;
        }

        private BSK.EdgeInfo CreateEdgeInfo()
        {
            return new BSK.EdgeInfo();
        }

        /// <summary>
        /// Returns the outer edge list (field a), which K, T, MI and Jy(rF, Bz) edit in place.
        /// </summary>
        public rK kz(rF node)
        {
            return GetNodeInfo(node).a;
        }

        public void Jy(rF node, rK list)
        {
            GetNodeInfo(node).a = list;
        }

        public void Jy(rF node, Bz edge)
        {
            rK list = kz(node);
            list.Remove(edge);
        }

        /// <summary>
        /// K and T insert at the cell that holds edge, through h and Y respectively; both rely on
        /// edge being in the list.
        /// </summary>
        public void K(rF node, Bz edge, Bz inserted)
        {
            rK list = kz(node);
            list.h(inserted, list.K(edge));
        }

        public void T(rF node, Bz edge, Bz inserted)
        {
            rK list = kz(node);
            list.Y(inserted, list.K(edge));
        }

        /// <summary>
        /// The replacement is inserted at edge's cell before edge is removed, so it lands where
        /// edge stood in the order.
        /// </summary>
        public void MI(rF node, Bz edge, Bz replacement)
        {
            rK list = kz(node);
            list.h(replacement, list.K(edge));
            list.Remove(edge);
        }

        /// <summary>
        /// Returns the inner edge list (field B), which the Y, U, S and JF(rF, Bz) overloads edit
        /// the same way as the outer list.
        /// </summary>
        public rK Ao(rF node)
        {
            return GetNodeInfo(node).B;
        }

        public void JF(rF node, rK list)
        {
            GetNodeInfo(node).B = list;
        }

        public void JF(rF node, Bz edge)
        {
            rK list = Ao(node);
            list.Remove(edge);
        }

        public void Y(rF node, Bz edge, Bz inserted)
        {
            rK list = Ao(node);
            list.h(inserted, list.K(edge));
        }

        public void U(rF node, Bz edge, Bz inserted)
        {
            rK list = Ao(node);
            list.Y(inserted, list.K(edge));
        }

        public void S(rF node, Bz edge, Bz replacement)
        {
            rK list = Ao(node);
            list.h(replacement, list.K(edge));
            list.Remove(edge);
        }

        /// <summary>
        /// Node state is 0 in a new record, 1 after AF and 2 after Aq. AP, AM and AB test for these
        /// values, and As returns the raw number.
        /// </summary>
        public void AF(rF node)
        {
            GetNodeInfo(node).state = 1;
        }

        public bool AM(rF node)
        {
            return GetNodeInfo(node).state == 1;
        }

        public bool AP(rF node)
        {
            return GetNodeInfo(node).state == 0;
        }

        public void Aq(rF node)
        {
            GetNodeInfo(node).state = 2;
        }

        public bool AB(rF node)
        {
            return GetNodeInfo(node).state == 2;
        }

        public int As(rF node)
        {
            return GetNodeInfo(node).state;
        }

        /// <summary>
        /// The list r starts null, and BSr's collector reads it through AJ for each tree node it
        /// visits.
        /// </summary>
        public void JM(rF node, rK list)
        {
            GetNodeInfo(node).r = list;
        }

        public rK AJ(rF node)
        {
            return GetNodeInfo(node).r;
        }

        /// <summary>
        /// A new node record starts with two empty lists, state 0 and a null r.
        /// </summary>
        private BSK.Wqs GetNodeInfo(rF node)
        {
            BSK.Wqs info = (BSK.Wqs)nodeInfos.I(node);

            if (info == null)
            {
                info = new BSK.Wqs();
                info.B = new rK();
                info.a = new rK();
                info.state = 0;
                info.r = null;
                nodeInfos.E(node, info);
            }

            return info;
        }

        /// <summary>
        /// Rebuilds the inner and outer lists for every node of cdb. Run it before Z, which reads
        /// those lists.
        /// </summary>
        public void N()
        {
            rG nodes = cdb.Mg();

            while (nodes.I)
            {
                Ag(nodes.a);
                nodes.X();
            }
        }

        /// <summary>
        /// Clears both lists, then places each edge from node.m() by comparing tree nodes. If the
        /// node's tree node equals iv() of the source's tree node, the edge goes to the inner list;
        /// otherwise it goes to the outer list. Repeated calls give a fresh split.
        /// </summary>
        public void Ag(rF node)
        {
            rK outer = kz(node);

            outer.Clear();

            rK inner = Ao(node);

            inner.Clear();

            rB edges = node.m();

            while (edges.I)
            {
                rF source = edges.x.m;
                BSd sourceTreeNode = tree.a(source);
                BSd nodeTreeNode = tree.a(node);

                if (nodeTreeNode == sourceTreeNode.iv())
                {
                    inner.x(edges.x);
                }
                else
                {
                    outer.x(edges.x);
                }

                edges.X();
            }
        }

        public void Z()
        {
            rG nodes = cdb.Mg();

            while (nodes.I)
            {
                Ay(nodes.a);
                nodes.X();
            }
        }

        /// <summary>
        /// Builds an inner-then-outer order and gives node.O a Wqf comparer over it. For example,
        /// inner [e1, e2] and outer [e3] rank e1 &lt; e2 &lt; e3.
        /// </summary>
        public void Ay(rF node)
        {
            rK order = new rK();

            order.s(Ao(node).m());
            order.s(kz(node).m());
            node.O(new BSK.Wqf(order));
        }

        /// <summary>
        /// Removes the old face from I.bup, then traces two faces, starting once from edge and once
        /// from Y(edge). Both traces share one visited array sized by cdb.S, so entries set by the
        /// first trace are seen by the second.
        /// </summary>
        public BGx[] JF(BGx face, Bz edge)
        {
            I.bup.Remove(face);

            BGx[] faces = new BGx[2];
            bool[] visited = new bool[cdb.S];

            faces[0] = ((zv)I).Mt(edge, successorProvider, visited);
            faces[1] = ((zv)I).Mt(Y(edge), successorProvider, visited);

            return faces;
        }

        /// <summary>
        /// Uses Y(edge) in place of edge when edge starts at node. From start's cell in node's
        /// outer list, one H step gives x1 with first = Y(x1), and two more steps give second = x3.
        /// The face edge running from first.R to second.m is then mapped through Y and put into a
        /// new face from I.C together with first and second. Finally the old face is split through
        /// JF.
        /// </summary>
        public BGx[] MI(BGx face, Bz edge, rF node)
        {
            Bz start = edge;

            if (edge.m == node)
            {
                start = Y(edge);
            }

            rK order = kz(node);
            Bn cell = order.K(start);
            cell = order.H(cell);
            Bz first = Y((Bz)cell.a);
            cell = order.H(order.H(cell));
            Bz second = (Bz)cell.a;
            Bz match = null;
            rB faceEdges = face.x();

            while (faceEdges.I)
            {
                match = faceEdges.x;

                if (match.R == second.m && match.m == first.R)
                {
                    break;
                }

                faceEdges.X();
            }

            if (match == null)
            {
                GM.gT.H<System.IO.TextWriter, string>(BaM.e('ͫ', 830), "Error in splitFace!", 570, 542);
            }

            match = Y(match);

            BGx created = W(match);

            created.m(match, first, second);
            ((zv)I).FI(first, created);
            ((zv)I).FI(second, created);

            return JF(face, edge);
        }

        /// <summary>
        /// Writes each node of cdb, followed by its out-edges from node.m(), one tab-indented line
        /// per edge.
        /// </summary>
        public void EY()
        {
            rG nodes = cdb.Mg();

            while (nodes.I)
            {
                rF node = nodes.a;

                GM.gT.H<System.IO.TextWriter, string>(BaM.e('*', 127), Fd.N<object, object, object>("\nNode [", node, "]: ", 'ǲ', 'ƹ'), 156, 184);

                rB edges = node.m();

                while (edges.I)
                {
                    BaM.e('Ɯ', 457).WriteLine(string.Concat("\t", edges.x));
                    edges.X();
                }

                nodes.X();
            }
        }

        /// <summary>
        /// Writes each node's inner list and then its outer list, each edge followed by its link
        /// S(edge).
        /// </summary>
        public void EE()
        {
            GM.gT.H<System.IO.TextWriter, string>(BaM.e('Ͽ', 938), "\nEdgeorders: \n-----------", 382, 346);

            rG nodes = cdb.Mg();

            while (nodes.I)
            {
                rF node = nodes.a;

                GM.gT.H<System.IO.TextWriter, string>(BaM.e('Ƿ', 418), Fd.N<object, object, object>("\nNode [", node, "]: ", 'Í', '\u0086'), 603, 639);
                BaM.e('˥', 688).WriteLine("Inner edges: ");
                PrintEdges(Ao(node));
                System.Console.Out.WriteLine("Outer edges: ");
                PrintEdges(kz(node));

                nodes.X();
            }
        }

        /// <summary>
        /// Writes each node's out-edges in node.m() order, each with its link, instead of using the
        /// inner and outer lists.
        /// </summary>
        public void Ea()
        {
            rG nodes = cdb.Mg();

            while (nodes.I)
            {
                rF node = nodes.a;

                GM.gT.H<System.IO.TextWriter, string>(BaM.e('ƿ', 490), Fd.N<object, object, object>("\nNode [", node, "]: ", 'ˑ', 'ʚ'), 646, 674);
                GM.gT.H<System.IO.TextWriter, string>(BaM.e('ů', 314), "Outedges: ", 675, 647);

                rB edges = node.m();

                while (edges.I)
                {
                    BaM.e('ƽ', 488).WriteLine(string.Concat("\t", edges.x, "\t", S(edges.x)));
                    edges.X();
                }

                nodes.X();
            }
        }

        private void PrintEdges(rK list)
        {
            rB edges = list.m();

            while (edges.I)
            {
                BaM.e('\u0383', 982).WriteLine(Fd.N<object, object, object>(edges.x, "\t", S(edges.x), 'p', ';'));
                edges.X();
            }
        }

        public void Er()
        {
            GM.gT.H<System.IO.TextWriter, string>(BaM.e('̅', 848), "\nFaces: \n------", 520, 556);

            BGH faces = I.W();

            while (faces.I)
            {
                BaM.e('ʘ', 717).WriteLine(faces.hd());
                faces.X();
            }
        }

        private sealed class SuccessorProvider : BFt
        {
            private readonly BSK owner;
            public SuccessorProvider(BSK owner)
            {
                this.owner = owner;
            }

            public Bz XF(Bz edge)
            {
                return owner.Ag(edge);
            }
        }

        /// <summary>
        /// One record per edge, created by GetEdgeInfo. The payload slot is shared by the three
        /// list and edge setters, and each of them is guarded by its own flag.
        /// </summary>
        private sealed class EdgeInfo : zv.WVu
        {
            internal object payload;
            internal Bz linkedEdge;
            internal Bz nextEdge;
            internal Bn position;
            internal bool marked;
            internal bool visited;
            internal bool processed;
            internal bool locked;
            internal bool done;
            internal bool hasList;
            internal bool hasEdge;
            internal bool hasEdgeList;
            internal int counter;

            public EdgeInfo()
            {
            }
        }

        private sealed partial class Wqs
        {
            internal int state;

            public Wqs()
            {
            }
        }

        internal sealed partial class Wqf : System.Collections.IComparer
        {
            /// <summary>
            /// Ranks edges by their index in order. The list is held by reference, so any later
            /// edit to it changes the ranking.
            /// </summary>
            internal Wqf(rK order)
            {
                B = order;
            }

            public int Compare(object x, object y)
            {
                Bz first = (Bz)x;
                Bz second = (Bz)y;

                return Bj.Y(B.IndexOf(first), B.IndexOf(second));
            }
        }
    }
}
