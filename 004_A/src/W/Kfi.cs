/*
 * Computes a node ordering, splits the graph's edges into two sets plus a set of hidden edges, and
 * then sets the order of edges around every node from that split. kf drives the whole run: KfH
 * yields the ordering (once, or the best of several random tries), Kfe partitions the edges
 * against the ranks, the incoming and outgoing maps record each node's links along the ordering,
 * and R builds every node's edge order. The y flag marks a finished kf, and g, d3 and d4 throw
 * until it is set. The other protected helpers write debug output or build a zY layout from the
 * ranks.
 */
namespace W;

using System;
using System.Collections;

internal partial class Kfi : Kfc {
    protected Kfi.OhL cgu;
    protected Kfi.Ohe A;
    protected Kfi.OhC w;
    protected KYu r;
    protected zaldaNia.jalsaTro.Algorithms.Graph cgv;
    protected bool y;
    protected KfH V;
    protected sp W;
    /// <summary>
    /// R sets x to an edge ordered at cgw, unless x is already set; kf then passes x through
    /// layoutGraph.S.
    /// </summary>
    protected Kz x;
    protected sH cgw;
    protected sH u;
    protected sH H;
    private bool randomized;
    private int maxIterations = 50;

    public Kfi() {
        x = null;
        cgw = null;
        u = null;
        H = null;
        y = false;
        A = new Kfi.Ohe();
        w = new Kfi.OhC();
        cgu = new Kfi.OhL();
        V = new KfH();
        this.W = new Kfi.UnitWeight();
    }

    public virtual bool c() {
        return randomized;
    }

    public virtual void c(bool value) {
        randomized = value;
    }

    public virtual int d() {
        return maxIterations;
    }

    public virtual void a(int value) {
        maxIterations = value;
    }

    /// <summary>
    /// Returns the hidden edges of the last kf run, which form an empty set when the graph had no
    /// nodes or no edges.
    /// </summary>
    public virtual se g() {
        if (y) {
            return cgx;
        }
        throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
    }

    /// <summary>
    /// The early return in kf for an empty graph still sets y, so u and H can come back null here.
    /// </summary>
    public virtual sH d3() {
        if (y) {
            return u;
        }
        throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
    }

    public virtual sH d4() {
        if (y) {
            return H;
        }
        throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
    }

    public virtual void kf(KYu layoutGraph) {
        r = layoutGraph;
        cgv = layoutGraph.k();
        // A graph with no nodes or no edges skips ordering and partitioning; only an empty hidden
        // set is stored.
        if (cgv.J == 0 || cgv.M == 0) {
            cgx = new se();
            y = true;
            return;
        }
        V.fu(cgv);
        V.a(randomized);
        // ranks is indexed by node.X and is filled with 1-based positions in jl.
        int[] ranks = new int[cgv.l];
        Kfe partitioner = new Kfe(cgv, this.W);
        ss ordering = jl(ranks, partitioner);
        // Partitioning runs again with the chosen ordering, because in randomized mode the
        // partitioner still holds the last try, which need not be the best one.
        partitioner.h(ordering, ranks);
        cgx = partitioner.c();
        si incoming = cgv.Jh();
        si outgoing = cgv.Jh();
        pU(incoming, outgoing, ordering);
        se firstSet = new se(((sr)partitioner.d()).H());
        se secondSet = new se(((sr)partitioner.b()).H());
        R(firstSet, secondSet, incoming, outgoing, ranks);
        cgv.OJ(incoming);
        cgv.OJ(outgoing);
        ((KcX)layoutGraph).N();
        // When R set no edge at cgw, the graph's d edge is used instead.
        if (x == null) {
            x = cgv.d;
        }
        layoutGraph.d(layoutGraph.S(x));
        y = true;
        // YZ is an empty hook for subclasses, called only after y is set.
        YZ();
    }

    protected virtual ss jl(int[] ranks, Kfe partitioner) {
        ss ordering = new ss();
        ss best = null;
        // Without randomization the ordering is computed once, and its ranks are written after the
        // branch.
        if (!randomized) {
            V.kC(ordering);
            best = ordering;
        } else {
            int fewestHidden = int.MaxValue;
            // Stops after maxIterations tries, or as soon as a try hides no edges; for example,
            // hidden counts 4, 2, 0 end the loop after the third try.
            for (int iteration = 0; iteration < maxIterations && fewestHidden > 0; iteration++) {
                V.kC(ordering);
                int rank = 1;
                for (sc cursor = ordering.F(); cursor.W; cursor.V()) {
                    // Ranks count from 1 along the ordering, so a, b, c become 1, 2, 3.
                    ranks[cursor.I.X] = rank++;
                }
                partitioner.h(ordering, ranks);
                cgx = partitioner.c();
                if (fewestHidden > cgx.W) {
                    fewestHidden = cgx.W;
                    // kC clears and refills the same ordering object on each try, so the best one
                    // has to be copied node by node.
                    best = new ss();
                    for (sc cursor = ordering.F(); cursor.W; cursor.V()) {
                        best.h((object)cursor.I);
                    }
                }
                // Edges hidden by a try are put back into the working graph, so every try runs on
                // all edges.
                for (sK hidden = cgx.d(); hidden.W; hidden.V()) {
                    cgv.HW(hidden.D);
                }
            }
            ordering = best;
        }
        // Ranks are rewritten from the kept ordering, because in randomized mode the array still
        // holds the ranks of the last try.
        int index = 1;
        for (sc cursor = best.F(); cursor.W; cursor.V()) {
            ranks[cursor.I.X] = index++;
        }
        // u is the node at the cursor after k(), and H is the node after T().
        sc position = ordering.F();
        position.k();
        u = position.I;
        position.T();
        H = position.I;
        // cgw becomes the first node in ordering with a non-zero A; if there is none, it keeps its
        // earlier value.
        for (position = ordering.F(); position.W; position.V()) {
            sH node = position.I;
            if (node.A != 0) {
                cgw = node;
                break;
            }
        }
        return ordering;
    }

    protected virtual void pU(si incoming, si outgoing, ss ordering) {
        // Every ordered node gets a null entry first, so each node has an entry even when no edge
        // matches.
        for (sc cursor = ordering.F(); cursor.W; cursor.V()) {
            sH node = cursor.I;
            incoming.V(node, null);
            outgoing.V(node, null);
        }
        for (sc cursor = ordering.F(); cursor.W; cursor.V()) {
            sH node = cursor.I;
            Kw cell = ordering.e((object)node);
            for (sK edges = node.K(); edges.W; edges.V()) {
                Kz edge = edges.D;
                // An edge goes to incoming when its other end is the node in ordering.I(cell),
                // unless node is ordering.J. Otherwise it goes to outgoing when its other end is
                // in ordering.D(cell), unless node is ordering.R. No single edge is put in both
                // maps.
                if ((object)node != ordering.J && (object)edge.g(node) == ordering.I(cell).w) {
                    incoming.V(node, edge);
                } else if ((object)node != ordering.R && (object)edge.g(node) == ordering.D(cell).w) {
                    outgoing.V(node, edge);
                }
            }
        }
    }

    /// <summary>
    /// Adds each edge to the lists of both of its ends and creates a list on first use; a self-loop
    /// lands twice in one list.
    /// </summary>
    protected virtual void jl(se edges, si adjacency) {
        for (sK cursor = edges.d(); cursor.W; cursor.V()) {
            Kz edge = cursor.D;
            sH source = edge.F;
            sH target = edge.j;
            if (adjacency.D(source) != null) {
                ((se)adjacency.D(source)).Add(edge);
            } else {
                se sourceEdges = new se();
                sourceEdges.Add(edge);
                adjacency.V(source, sourceEdges);
            }
            if (adjacency.D(target) != null) {
                ((se)adjacency.D(target)).Add(edge);
            } else {
                se targetEdges = new se();
                targetEdges.Add(edge);
                adjacency.V(target, targetEdges);
            }
        }
    }

    /// <summary>
    /// Builds one list per node in the order: incoming edge, first-set edges sorted by A, outgoing
    /// edge, second-set edges sorted by w. Each edge whose F is not the node is added as r.v(edge)
    /// instead. node.u then receives cgu, which compares edges by their position in that list.
    /// </summary>
    protected virtual void R(se firstSet, se secondSet, si incoming, si outgoing, int[] ranks) {
        si firstAdjacency = cgv.Jh();
        si secondAdjacency = cgv.Jh();
        jl(firstSet, firstAdjacency);
        jl(secondSet, secondAdjacency);
        // YC hands every edge to r.K before any node's list is built.
        YC();
        A.a(ranks);
        w.a(ranks);
        for (sc cursor = cgv.S(); cursor.W; cursor.V()) {
            sH node = cursor.I;
            se order = new se();
            se firstEdges = (se)firstAdjacency.D(node);
            if (firstEdges != null) {
                // The comparer must know the current node, because it judges each edge by the rank
                // of the edge's other end against this node.
                A.a(node);
                firstEdges.V(A);
            }
            se secondEdges = (se)secondAdjacency.D(node);
            if (secondEdges != null) {
                w.a(node);
                secondEdges.V(w);
            }
            Kz edge = (Kz)incoming.D(node);
            if (edge != null) {
                if (edge.F == node) {
                    order.Add(edge);
                } else {
                    order.Add(r.v(edge));
                }
            }
            if (firstEdges != null) {
                for (sK edges = firstEdges.d(); edges.W; edges.V()) {
                    edge = edges.D;
                    if (edge.F == node) {
                        order.Add(edge);
                    } else {
                        order.Add(r.v(edge));
                    }
                    // At cgw, x takes order.R right after the first edge added past the incoming
                    // one; later adds leave it unchanged.
                    if (node == cgw && x == null) {
                        x = (Kz)order.R;
                    }
                }
            }
            edge = (Kz)outgoing.D(node);
            if (edge != null) {
                if (edge.F == node) {
                    order.Add(edge);
                } else {
                    order.Add(r.v(edge));
                }
                if (node == cgw && x == null) {
                    x = (Kz)order.R;
                }
            }
            if (secondEdges != null) {
                for (sK edges = secondEdges.d(); edges.W; edges.V()) {
                    edge = edges.D;
                    if (edge.F == node) {
                        order.Add(edge);
                    } else {
                        order.Add(r.v(edge));
                    }
                    if (node == cgw && x == null) {
                        x = (Kz)order.R;
                    }
                }
            }
            cgu.a(order);
            node.u((IComparer)cgu);
        }
        cgv.OJ(firstAdjacency);
        cgv.OJ(secondAdjacency);
    }

    /// <summary>
    /// Walks a copy of the edge list that is taken before any call to r.K.
    /// </summary>
    protected virtual void YC() {
        se edges = new se(cgv.A());
        for (sK cursor = edges.d(); cursor.W; cursor.V()) {
            r.K(cursor.D);
        }
    }

    public virtual void YZ() {
    }

    /// <summary>
    /// Logs each node with its rank under a VERTEX ORDER heading.
    /// </summary>
    protected virtual void c(int[] ranks) {
        sY.J(0, "VERTEX ORDER");
        for (sc cursor = cgv.S(); cursor.W; cursor.V()) {
            sH node = cursor.I;
            object[] parts = new object[4];
            parts[0] = "Node: ";
            parts[1] = node;
            parts[2] = " index: ";
            parts[3] = ranks[node.X];
            sY.J(0, nu.Q(parts, 'ʡ', 741));
        }
    }

    /// <summary>
    /// Logs both edge sets and the hidden edges held in cgx.
    /// </summary>
    protected virtual void jl(sl firstSet, sl secondSet) {
        sY.J(0, "EDGE PARTITION RESULT");
        sY.J(0, "SET ONE");
        for (int i = 0; i < firstSet.W; i++) {
            sY.J(0, KlJ.r<object, object>(" edge: ", firstSet.s(i), 694, '˫'));
        }
        sY.J(0, "SET TWO");
        for (int i = 0; i < secondSet.W; i++) {
            sY.J(0, KlJ.r<object, object>(" edge: ", secondSet.s(i), 475, 'Ɔ'));
        }
        sY.J(0, "HIDDEN EDGES");
        for (sK cursor = cgx.d(); cursor.W; cursor.V()) {
            sY.J(0, KlJ.r<object, object>(" edge: ", cursor.D, 888, '̥'));
        }
    }

    /// <summary>
    /// Nodes are 20 by 20 at x = rank * 40, and each edge gets one point with y of -span * 20 for
    /// the first set and span * 20 for the second. For example, a second-set edge with F rank 2 and
    /// j rank 5 has span 3 and its point at x 2*40 + 3*20 + 10 = 150, y 60.
    /// </summary>
    protected virtual void pU(se firstSet, se secondSet, int[] ranks) {
        zY layout = new zY();
        for (sc cursor = cgv.S(); cursor.W; cursor.V()) {
            sH node = cursor.I;
            YK nodeLayout = new YK();
            nodeLayout.C(20d, 20d);
            double x = ranks[node.X] * 40;
            nodeLayout.a(x, 0d);
            layout.w(node, nodeLayout);
        }
        sK edges;
        for (edges = firstSet.d(); edges.W; edges.V()) {
            zp edgeLayout = new zp();
            int span = ranks[edges.D.j.X] - ranks[edges.D.F.X];
            edgeLayout.HH(ranks[edges.D.l] * 40 + span * 20 + 10, -span * 20);
            layout.u(edges.D, edgeLayout);
        }
        for (edges = secondSet.d(); edges.W; edges.V()) {
            zp edgeLayout = new zp();
            int span = ranks[edges.D.j.X] - ranks[edges.D.F.X];
            edgeLayout.HH(ranks[edges.D.F.X] * 40 + span * 20 + 10, span * 20);
            layout.u(edges.D, edgeLayout);
        }
    }

    /// <summary>
    /// Logs each node's outgoing and incoming edge and the edges of both adjacency lists.
    /// </summary>
    protected virtual void L(si firstAdjacency, si secondAdjacency, sp incoming, sp outgoing) {
        sY.J(0, "INCIDENT EDGES");
        for (sc cursor = cgv.S(); cursor.W; cursor.V()) {
            sH node = cursor.I;
            object[] outgoingParts = new object[4];
            outgoingParts[0] = " Node: ";
            outgoingParts[1] = node;
            outgoingParts[2] = " ->: ";
            outgoingParts[3] = (Kz)outgoing.D(node);
            sY.J(0, nu.Q(outgoingParts, 'ſ', 315));
            object[] incomingParts = new object[4];
            incomingParts[0] = " Node: ";
            incomingParts[1] = node;
            incomingParts[2] = " <-: ";
            incomingParts[3] = (Kz)incoming.D(node);
            sY.J(0, nu.Q(incomingParts, 'ȷ', 627));
            se edges = (se)firstAdjacency.D(node);
            if (edges != null) {
                for (sK edgeCursor = edges.d(); edgeCursor.W; edgeCursor.V()) {
                    object[] parts = new object[4];
                    parts[0] = "  MIS1: Node: ";
                    parts[1] = node;
                    parts[2] = " Edge: ";
                    parts[3] = edgeCursor.D;
                    sY.J(0, nu.Q(parts, 'ͫ', 815));
                }
            }
            edges = (se)secondAdjacency.D(node);
            if (edges != null) {
                for (sK edgeCursor = edges.d(); edgeCursor.W; edgeCursor.V()) {
                    object[] parts = new object[4];
                    parts[0] = "  MIS2: Node: ";
                    parts[1] = node;
                    parts[2] = " Edge: ";
                    parts[3] = edgeCursor.D;
                    sY.J(0, nu.Q(parts, 'ő', 277));
                }
            }
        }
    }

    /// <summary>
    /// This is given to Kfe as the weight source; every item returns 1.
    /// </summary>
    private sealed class UnitWeight : Bd {
        public override int U(object item) {
            return 1;
        }
    }

    public sealed class Ohe : IComparer {
        internal sH node;
        internal int[] ranks;

        public void a(int[] value) {
            ranks = value;
        }

        public void a(sH value) {
            node = value;
        }

        /// <summary>
        /// Compares edges by the rank of their other end: when both ends lie on the same side of
        /// node, the higher rank comes first, otherwise the lower. With node rank 5, ends 9 and 7
        /// put 9 first, while ends 3 and 7 put 3 first.
        /// </summary>
        public int Compare(object b, object e) {
            Kz first = (Kz)b;
            Kz second = (Kz)e;
            int ownRank = ranks[node.X];
            int firstRank = ranks[first.g(node).X];
            int secondRank = ranks[second.g(node).X];
            bool bothAbove = firstRank > ownRank && secondRank > ownRank;
            bool bothBelow = firstRank < ownRank && secondRank < ownRank;
            if (bothAbove || bothBelow) {
                return firstRank > secondRank ? -1 : (firstRank < secondRank ? 1 : 0);
            }
            return firstRank > secondRank ? 1 : (firstRank < secondRank ? -1 : 0);
        }
    }

    public sealed class OhC : IComparer {
        internal sH node;
        internal int[] ranks;

        public void a(sH value) {
            node = value;
        }

        public void a(int[] value) {
            ranks = value;
        }

        /// <summary>
        /// Mirror of Ohe: ends on the same side sort by ascending rank, mixed sides by descending
        /// rank. With node rank 5, ends 9 and 7 put 7 first, and ends 3 and 7 also put 7 first.
        /// </summary>
        public int Compare(object b, object e) {
            Kz first = (Kz)b;
            Kz second = (Kz)e;
            int ownRank = ranks[node.X];
            int firstRank = ranks[first.g(node).X];
            int secondRank = ranks[second.g(node).X];
            bool bothAbove = firstRank > ownRank && secondRank > ownRank;
            bool bothBelow = firstRank < ownRank && secondRank < ownRank;
            if (bothAbove || bothBelow) {
                return firstRank > secondRank ? 1 : (firstRank < secondRank ? -1 : 0);
            }
            return firstRank > secondRank ? -1 : (firstRank < secondRank ? 1 : 0);
        }
    }

    public sealed partial class OhL : IComparer {
        public void a(se order) {
            y = order;
        }

        /// <summary>
        /// Edges are compared by their index in the list last given to a(se), which is the order R
        /// built.
        /// </summary>
        public int Compare(object b, object e) {
            Kz first = (Kz)b;
            Kz second = (Kz)e;
            return Kd.y(y.IndexOf(first), y.IndexOf(second));
        }
    }
}
