/*
 * Keeps a face as a cyclic sequence of edges that can be searched and edited in place, and keeps
 * small edge groups with counters. AhR calls U.w on a graph and then, for each edge, builds a text
 * label and passes a span to bsa.gC, both drawn from the values U.w filled. It also merges labels
 * around nodes that bsa.qq accepts. Ahx gives AhR weight 1 for every edge and 50000 for the
 * reverse of each edge collected from a tree walk. Maps taken from brz, graph or bsa.p() are
 * handed back through Sw at the end of each run.
 */
namespace E {

    internal sealed partial class Ahs {

        internal Ahs() {
            V = new YW();
        }

        /// <summary>
        /// Compares by reference through the object casts, so any overloaded equality on YG is
        /// bypassed; returns true as soon as one edge's m is the very instance given.
        /// </summary>
        public bool qL(YG node) {
            Yo cursor = F();
            while (cursor.r) {
                if ((object)cursor.l.m == (object)node) {
                    return true;
                }
                cursor.v();
            }
            return false;
        }

        public Yo F() { return V.s(); }

        public Anv D() { return new AMc(V.s()); }

        internal void qL(Az edge) { V.m((object)edge); }

        /// <summary>
        /// Finds the first cell whose edge has the same m as first, then inserts first and second
        /// at that cell in that order.
        /// </summary>
        public void fM(Az first, Az second) {
            YG node = first.m;
            Ao cell = null;
            cell = V.S;
            while (cell != null) {
                Az current = (Az)cell.W;
                if (AFp.SnC.B<object, object>(current.m, node, 604, 579)) {
                    break;
                }
                cell = V.F(cell);
            }
            // When no edge matches, the loop ends with cell null, and null is what V.N receives
            // here.
            V.N((object)first, cell);
            V.N((object)second, cell);
        }

        /// <summary>
        /// Per its message, swaps edge for first and second at edge's position; if edge is absent
        /// the message is written and V is left unchanged.
        /// </summary>
        public void m(Az edge, Az first, Az second) {
            Ao cell = null;
            cell = V.S;
            while (cell != null && !AFp.SnC.B<object, object>(cell.W, edge, 1009, 1006)) {
                cell = V.F(cell);
            }
            if (cell == null) {
                tM.F<string, System.IO.TextWriter>(AuE.G(268, 375), "Face: replace Edge: Edge not found !", 370, 374);
                return;
            }
            V.N((object)first, cell);
            V.N((object)second, cell);
            // V.o runs only after both inserts, because the inserts are placed relative to the
            // cell being dropped.
            V.o(cell);
        }

        /// <summary>
        /// Same search as the three-edge replace, but inserts every edge of replacements in cursor
        /// order before dropping the matched cell; an empty replacements list just drops it.
        /// </summary>
        internal void fM(Az edge, YW replacements) {
            Ao cell = null;
            cell = V.S;
            while (cell != null && !AFp.SnC.B<object, object>(cell.W, edge, 267, 276)) {
                cell = V.F(cell);
            }
            if (cell == null) {
                tM.F<string, System.IO.TextWriter>(AuE.G(377, 258), "Face: replace Edge: Edge not found !", 339, 343);
                return;
            }
            Yo cursor = replacements.s();
            while (cursor.r) {
                V.N((object)cursor.l, cell);
                cursor.v();
            }
            V.o(cell);
        }

        /// <summary>
        /// Per its messages, undoes a replace: first must be found and second must sit directly
        /// after it, and then the pair collapses back into original.
        /// </summary>
        internal void A(Az first, Az second, Az original) {
            Ao cell = null;
            cell = V.S;
            while (cell != null && !AFp.SnC.B<object, object>(cell.W, first, 592, 591)) {
                cell = V.F(cell);
            }
            if (cell == null) {
                tM.F<string, System.IO.TextWriter>(AuE.G(259, 376), "Face: unreplace Edge: first edge not found !", 831, 827);
                return;
            }
            // The sequence wraps around, so when first is in the last cell, second is looked for
            // in the head cell V.S.
            Ao next = V.F(cell);
            if (next == null) {
                next = V.S;
            }
            // This is a reference check; if it fails, the message is written and nothing is
            // removed.
            if (V.P(next) != (object)second) {
                tM.F<string, System.IO.TextWriter>(AuE.G(782, 885), "Face: unreplace Edge: second edge not found !", 662, 658);
                return;
            }
            // The cell after first is dropped, and only then is first's cell given original.
            V.o(next);
            V.D(cell, (object)original);
        }

        public override string ToString() {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            uh.w<System.Text.StringBuilder, string>(text, "Edges: ", '\u012A', 358);
            Yo cursor = F();
            while (cursor.r) {
                uh.w<System.Text.StringBuilder, string>(text, AnQ.M<object>(cursor.l, 495, 449), 'D', 8).Append(" ");
                cursor.v();
            }
            return text.ToString();
        }

        /// <summary>
        /// Starts in state 4, which falls to default; there attempt is reset, the shared static
        /// entry vI.cO[68] is rewritten, and the next state comes from a table entry. document.Load
        /// runs only in state 3, which state 9 picks only when ((key ^ seed) - 73 ^ attempt) is
        /// zero.
        /// </summary>
        internal static void Q<T0, T1>(T0 document, T1 stream, char key, int seed) where T0 : System.Xml.XmlDocument where T1 : System.IO.Stream {
            int attempt = 0;
            byte[] table = QR.anf;
            char[] chars = vI.cO;
            int state = 4;
            while (true) {
                switch (state) {
                case 0:
                case 5:
                    return;
                case 1:
                    attempt++;
                    // key * key + key equals key * (key + 1), which is always even, even after an
                    // unchecked wrap, so this always chooses 5 and returns; for example 'A' gives
                    // 65 * 66 = 4290.
                    state = (key * key + key) % 2 == 0 ? 5 : 8;
                    break;
                case 2:
                    state = (key * key + key) % 2 == 0 ? 5 : 8;
                    break;
                case 3:
                    document.Load((System.IO.Stream)stream);
                    attempt++;
                    state = (key * key + key) % 2 == 0 ? 5 : 8;
                    break;
                case 6:
                case 8:
                    state = 9;
                    break;
                case 7:
                    state = chars[510] - 5951;
                    break;
                case 9:
                    state = ((key ^ seed) - 73 ^ attempt) == 0 ? 3 : 7;
                    break;
                default:
                    attempt = 0;
                    byte divisor = table[46];
                    vI.cO[68] = (char)(vI.cO[68] + seed & 94);
                    state = divisor / 6;
                    break;
                }
            }
        }
    }

    internal sealed partial class AhB {

        /// <summary>
        /// Array copy of W, rebuilt whenever an edge is added, so indexing reads the snapshot.
        /// </summary>
        public Az[] n;

        public int cet;

        public int O;

        public int M;

        public AhB(int value) {
            W = new YW();
            cet = value;
        }

        /// <summary>
        /// Starts with one edge, so n has length 1 right away.
        /// </summary>
        public AhB(Az edge, int value) {
            W = new YW();
            cet = value;
            W.Add(edge);
            n = (Az[])(object)W.R((System.Array)new Az[1]);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int b() { return cet; }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int value) { cet = value; }

        /// <summary>
        /// Each added edge rebuilds n at the new size of W, so adding k edges one by one copies the
        /// list k times.
        /// </summary>
        public void b(Az edge) {
            W.Add(edge);
            n = (Az[])(object)W.R((System.Array)new Az[W.m]);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Yo d() { return W.s(); }

        [System.Runtime.CompilerServices.SpecialName]
        public Az[] a() { return n; }

        [System.Runtime.CompilerServices.SpecialName]
        public int c() { return O; }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(int value) { O = value; }

        /// <summary>
        /// Returns the other end of a two-edge group: given n[0] it yields n[1], and given anything
        /// else it yields n[0]. n must be set, and must hold two entries when edge is n[0].
        /// </summary>
        public Az a(Az edge) {
            if ((object)n[0] == (object)edge) {
                return n[1];
            }
            return n[0];
        }
    }

    internal class AhR : xQ {

        protected Yv W;

        /// <summary>
        /// Value provider; defaults to UnitValue, so every item counts as 1 until a(Ax) replaces
        /// it.
        /// </summary>
        protected Ax ceu;

        protected bool cev;

        private Yj partnerEdges;

        private Yv nodeEdges;

        private Yj presetValues;

        /// <summary>
        /// Read in J for nodes that bsa.qq accepts, so it must be set through b(Yj) before such a
        /// graph is run.
        /// </summary>
        private Yj markedEdges;

        public AhR() {
            ceu = new AhR.UnitValue();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(Yj values) { presetValues = values; }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b(Yj edges) { markedEdges = edges; }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(Ax provider) { ceu = provider; }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(Yv map) { W = map; }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(bool flag) { cev = flag; }

        /// <summary>
        /// Takes fresh maps from brz for node edges and partner edges. Values are either preset or,
        /// when none are set, built here by bsa.V from the first edge of brz.SS() before they reach
        /// c.
        /// </summary>
        public override void Rx() {
            c(false);
            nodeEdges = brz.SP();
            partnerEdges = brz.SU();
            if (presetValues == null) {
                Yj values = brz.SU();
                c(values);
                bsa.V(values, brz.SS().l, AhQ.E);
                brz.Sw(values);
            } else {
                c(presetValues);
            }
            brz.SF(nodeEdges);
        }

        /// <summary>
        /// Needs endpoints to hold at least two nodes. The result comes from U.w before any
        /// labeling, so the later loops change labels and bsa values but never the returned number.
        /// </summary>
        protected override double J(zaldaNia.jalsaTro.Algorithms.Graph graph, int mode, Yj edgeData, YG[] endpoints, jQ firstSide, jQ secondSide, Yj edgeLabels, Yv nodeData) {
            Ap watch = new Ap();
            Yj values = graph.SU();
            double result = -1d;
            result = U.w(graph, endpoints[0], endpoints[1], edgeData, values, mode, firstSide, secondSide, Y, v);
            watch.m();
            Yo edges = brz.SS();
            while (edges.r) {
                Az edge = edges.l;
                Az opposite = bsa.qf(edges.l);
                // Label order: w then u of the edge, q of the opposite edge then q of the edge, u
                // then w of the opposite edge, each written with '<' or '>' by xQ.F.
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                object first = u.E(edge);
                object second = w.E(edge);
                // A missing u or w entry counts as 0, but the q lookups below have no such guard.
                int firstValue = first == null ? 0 : values.C(first);
                int secondValue = second == null ? 0 : values.C(second);
                xQ.F(text, secondValue, '<');
                xQ.F(text, firstValue, '>');
                int ownValue = values.C(q.E(edge));
                int oppositeValue = values.C(q.E(opposite));
                xQ.F(text, oppositeValue, '>');
                xQ.F(text, ownValue, '<');
                first = u.E(opposite);
                second = w.E(opposite);
                firstValue = first == null ? 0 : values.C(first);
                secondValue = second == null ? 0 : values.C(second);
                xQ.F(text, firstValue, '<');
                xQ.F(text, secondValue, '>');
                bsb += oj.s<System.Text.StringBuilder>(text, 545, '\u0206');
                edgeLabels.v(edge, AnQ.M<object>(text, 959, 913));
                int upper = values.C(L.E(edge));
                int lower = 0;
                // For special nodes the lower bound is 0, so the span is upper + 1: upper 5 gives
                // 6, while upper 5 with lower 3 gives 3.
                if (!IsSpecialNode(edge.m)) {
                    lower = values.C(R.E(edge));
                }
                bsa.gC(edge, upper - lower + 1);
                edges.v();
            }
            Yu nodes = brz.SK();
            while (nodes.r) {
                YG node = nodes.y;
                if (bsa.qq(node)) {
                    Yo outgoing = node.OO();
                    while (outgoing.r) {
                        Az reverse = bsa.qf(outgoing.l);
                        // Only reverses listed in markedEdges with a partner of positive value are
                        // handled; others keep their labels.
                        if (markedEdges.Z(reverse)) {
                            Az target = (Az)nodeEdges.E(node);
                            Az partner = (Az)partnerEdges.E(reverse);
                            if (partner != null) {
                                int extra = values.C(partner);
                                if (extra > 0) {
                                    // Grows the node's edge in nodeEdges by the partner's value,
                                    // for example from 4 to 7 when extra is 3.
                                    bsa.gC(target, bsa.qk(target) + extra);
                                    Az back = bsa.qf(reverse);
                                    string reverseLabel = (string)edgeLabels.E(reverse);
                                    string backLabel = (string)edgeLabels.E(back);
                                    // After Mk, the cursor's current edge next to back receives
                                    // the merged labels, and the two labels it absorbed are
                                    // cleared.
                                    Yo incident = node.X(back);
                                    incident.Mk();
                                    Az lastEdge = incident.l;
                                    Az lastReverse = bsa.qf(incident.l);
                                    string lastLabel = (string)edgeLabels.E(lastEdge);
                                    string lastReverseLabel = (string)edgeLabels.E(lastReverse);
                                    edgeLabels.v(lastEdge, AuA.U<string, string>(reverseLabel, lastLabel, 450, 438));
                                    edgeLabels.v(lastReverse, AuA.U<string, string>(lastReverseLabel, backLabel, 187, 207));
                                    edgeLabels.v(reverse, string.Empty);
                                    edgeLabels.v(back, string.Empty);
                                }
                            }
                        }
                        outgoing.v();
                    }
                }
                nodes.v();
            }
            bsb /= 2;
            // Every map taken during the run is handed back, and values goes to the graph it came
            // from.
            brz.Sw(L);
            brz.Sw(R);
            brz.Sw(q);
            brz.Sw(w);
            brz.Sw(u);
            brz.Sw(partnerEdges);
            graph.Sw(values);
            return result;
        }

        private bool IsSpecialNode(YG node) {
            return bsa.qS(node) || bsa.qq(node);
        }

        protected static readonly System.Nullable<int> B = new System.Nullable<int>(2);

        /// <summary>
        /// Default provider: gives 1 for any item, so unweighted runs treat all edges alike.
        /// </summary>
        private sealed class UnitValue : hQ {
            public UnitValue() { }

            public override int C(object item) { return 1; }
        }
    }

    internal sealed partial class AhL {

        private int value;

        /// <summary>
        /// Starts at 10 and can be set to null; when null, the boxed part in ToString is null too.
        /// </summary>
        private System.Nullable<int> limit;

        public AhL() {
            limit = new System.Nullable<int>(10);
            h = new YW();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Nullable<int> b() { return limit; }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(System.Nullable<int> newLimit) { limit = newLimit; }

        [System.Runtime.CompilerServices.SpecialName]
        public int a() { return value; }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int newValue) { value = newValue; }

        public void a(Az edge) { h.Add(edge); }

        public Yo gZ() { return h.s(); }

        /// <summary>
        /// Gives h.m less two, which is negative when h.m is below 2.
        /// </summary>
        public int fw() { return h.m - 2; }

        /// <summary>
        /// Appends each edge and a space, then adds "=", the value and the limit in brackets.
        /// </summary>
        public override string ToString() {
            string text = string.Empty;
            Yo cursor = gZ();
            while (cursor.r) {
                text = QI.b<object, object, object>(text, cursor.l, " ", 201, 180);
                cursor.v();
            }
            object head;
            object[] parts;
            head = text;
            parts = new object[6];
            parts[0] = head;
            parts[1] = "=";
            parts[2] = value;
            parts[3] = "[";
            parts[4] = limit;
            parts[5] = "]";
            text = AnA.g(parts, 734, 680);
            return text;
        }
    }

    internal sealed partial class Ahx : AhR {

        private AFY edgeSource;

        private AFj tree;

        [System.Runtime.CompilerServices.SpecialName]
        public void a(AFY source) { edgeSource = source; }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(AFj newTree) { tree = newTree; }

        /// <summary>
        /// Every edge first gets weight 1. The reverses of collected edges are then set to 50000,
        /// overriding that 1; a duplicate edge only sets the same value again.
        /// </summary>
        public override void Rx() {
            Yj weights = bsa.p().SU();
            Yo edges = bsa.p().SS();
            while (edges.r) {
                Az edge = edges.l;
                weights.O(edge, 1);
                edges.v();
            }
            Yo collected = CollectEdges().s();
            while (collected.r) {
                Az edge = collected.l;
                weights.O(bsa.qf(edge), 50000);
                collected.v();
            }
            ((AhR)this).a((Ax)weights);
            // The weights are installed as the provider before the base run and handed back to
            // bsa.p() after it.
            base.Rx();
            bsa.p().Sw(weights);
        }

        /// <summary>
        /// Walks tree through AFh.D with a collector that gathers edges; tree must be set through
        /// a(AFj) first.
        /// </summary>
        private YW CollectEdges() {
            Ahx.SnV collector = new Ahx.SnV(this);
            AFh.D(collector, tree);
            return collector.N;
        }

        public Ahx() { }

        /// <summary>
        /// Starts in state 4, which falls to default, resets the counter and moves to state 7. From
        /// there the key, salt, counter and table entries choose whether state 3 or 11 stores
        /// type.Module or state 6 sets null, and state 8 returns it.
        /// </summary>
        internal static System.Reflection.Module c<T0>(T0 type, short salt, char key) where T0 : System.Type {
            System.Reflection.Module module = null;
            int counter = 0;
            byte[] first = LG.V;
            byte[] second = nB.Bk.Yx;
            int[] third = zL.U;
            byte[] fourth = AFM.T;
            int state = 4;
            while (true) {
                switch (state) {
                case 1:
                case 10:
                    counter++;
                    state = (key * key + key) % 2 == 0 ? fourth[123] + 3 : 2;
                    break;
                case 2:
                    state = 7;
                    break;
                case 3:
                case 11:
                    module = ((System.Type)type).Module;
                    state = third[48] - 27470;
                    break;
                case 5:
                case 7:
                    state = ((key ^ salt) - 24 ^ counter) == 0 ? second[149] + 9 : first[6] - 168;
                    break;
                case 6:
                    module = null;
                    state = 1;
                    break;
                case 8:
                    return module;
                case 9:
                    state = first[104] / 2;
                    break;
                default:
                    counter = 0;
                    state = 7;
                    break;
                }
            }
        }

        private sealed partial class SnV : Ahz {

            private readonly Ahx owner;

            /// <summary>
            /// Skips items for which ix() or iw() is true. Every other item must be an AFA, or the
            /// cast throws, and all edges edgeSource.xf gives for its node are added with
            /// duplicates kept.
            /// </summary>
            public void qC(AFc item) {
                if (item.ix()) {
                    return;
                }
                if (item.iw()) {
                    return;
                }
                AFA treeNode = (AFA)(object)item;
                YG node = treeNode.a();
                Yo cursor = owner.edgeSource.xf(node).s();
                while (cursor.r) {
                    Az edge = cursor.l;
                    N.Add(edge);
                    cursor.v();
                }
            }

            public SnV(Ahx collectorOwner) {
                owner = collectorOwner;
                N = new YW();
            }
        }
    }
}
