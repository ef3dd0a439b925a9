/*
 * Provides three structures used by graph algorithms: a doubly linked list that can be walked in
 * both directions, a priority queue made of one bucket per integer priority, and an enumerator of
 * source-to-target paths in increasing length. The path enumerator builds a shortest-path tree
 * toward the target and gives every other reachable edge a detour cost. It then gives every node a
 * heap of these detours, sharing the heap of its tree parent by copying only changed nodes.
 * Finally it pulls candidate detour sequences from a weight-ordered heap, turning each into a full
 * path. Each call to next expands the cheapest candidate into its successors, so paths must be
 * taken in order.
 */
using System;
using System.Collections;
using IConvertible = System.IConvertible;
using ICloneable = System.ICloneable;
using Console = System.Console;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{

/// A doubly linked list of items that keeps its first item, its last item and its size.
internal class ASS
{
    /// <summary>
    /// The list ends; both are null exactly when the list is empty, and K, insertAfter and cut keep
    /// them in step with the links of the items.
    /// </summary>
    private  KBE headItem;
    private  KBE tailItem;
    /// <summary>
    /// Item count; kept by K, insertAfter and cut, so L() costs nothing instead of walking the
    /// list.
    /// </summary>
    private  int szp;
    /// <summary>
    /// Shared by every list: when set, K on an empty list links nothing in and the size stays 0.
    /// </summary>
    internal static bool ignoreInsertIntoEmpty;

    public ASS()
    {
    }

    public virtual  int L()
    {
        return szp;
    }

    internal virtual  bool isEmpty()
    {
        return (szp == 0);
    }

    internal virtual  KBE head()
    {
        return headItem;
    }

    internal virtual  KBE tail()
    {
        return tailItem;
    }

    internal virtual  KBE next(KBE tp)
    {
        return tp.Z();
    }

    internal virtual  KBE prev(KBE tp)
    {
        return tp.Q();
    }

    /// <summary>
    /// Appends tp after the current tail; the count is raised first and taken back when
    /// ignoreInsertIntoEmpty rejects an empty list.
    /// </summary>
    public virtual  void  K(KBE tp)
    {
        szp ++;
        tp.D(tailItem);
        tp.M(null);

        if (tailItem != null)
        {
            tailItem.M(tp);
            tailItem = tp;
        }
        else if (ignoreInsertIntoEmpty)
        {
            // Undoes the early increment; tp's own links were already written above, but head and
            // tail stay null.
            szp--;
        }
        else
        {
            tailItem = headItem = tp;
        }
    }

    /// <summary>
    /// Links tp next to tx, or appends it when tx is null; the count rises by one in every branch.
    /// </summary>
    internal virtual  void  insertAfter(KBE tp, KBE tx, int pos)
    {
        if (tx == null)
        {
            K(tp);
            return ;
        }

        // Despite the method's name, pos 1 places tp before tx; any other value places it after
        // tx.
        if (pos == 1)
        {
            KBE tpr = tx.Q();
            if (tpr != null)
            {
                tpr.M(tp);
            }
            else
            {
                headItem = tp;  // tx is head, new head is tp
            }
            tp.D(tpr);
            tp.M(tx);
            tx.D(tp);
        }

        else
        {
            KBE tn = tx.Z();
            if (tn != null)
            {
                tn.D(tp);
            }
            else
            {
                tailItem = tp; // tx is tail, new tail is tp
            }

            tp.M(tn);
            tp.D(tx);
            tx.M(tp);
        }

        szp ++;
    }

    /// <summary>
    /// Unlinks tp by joining its neighbours and moving head or tail when tp was at an end; tp's own
    /// links are left as they were.
    /// </summary>
    internal virtual  void  cut(KBE tp)
    {
        KBE tn = tp.Z();
        KBE tpr = tp.Q();
        szp--;
        if (tn != null)
        {
            tn.D(tpr);
        }
        else
        {
            tailItem = tpr;
        }

        if (tpr != null)
        {
            tpr.M(tn);
        }
        else
        {
            headItem = tn;
        }
    }

    internal virtual  KBE first()
    {
        return headItem;
    }

    internal virtual  KBE last()
    {
        return tailItem;
    }

    internal virtual  bool contains(KBE tp)
    {
        return indexOf(tp) > - 1;
    }

    /// <summary>
    /// Compares by reference from the head, so cost grows with the position; -1 means tp is not in
    /// this list.
    /// </summary>
    internal virtual  int indexOf(KBE tp)
    {
        int i = 0;
        KBE cp = headItem;
        while (cp != null)
        {
            if (cp == tp)
                return i;
            i++;
            cp = cp.Z();
        }
        return - 1;
    }

    /// <summary>
    /// Walks i links from the head, so i counts from 0: i = 2 returns the third item; i must lie in
    /// 0..L()-1.
    /// </summary>
    internal virtual  KBE get(int i)
    {
        KBE cp = headItem;
        int j = 0;
        while (j < i)
        {
            j++;
            cp = cp.Z();
        }
        return cp;
    }

    /// <summary>
    /// Only the list's own references are dropped; items keep their links to each other.
    /// </summary>
    internal virtual  void  clear()
    {
        headItem = null;
        tailItem = null;
        szp = 0;
    }

    internal virtual  ISS iterator()
    {
        return new VSS(this);
    }

    /// <summary>
    /// Cursor over the list that reads the outer list's head, tail and size live, so it reflects
    /// later changes.
    /// </summary>
    internal  class VSS : ISS
    {
        private KBE curr;
        private readonly ASS outerInstance;

        internal VSS(ASS enclosingInstance)
        {
            this.outerInstance = enclosingInstance;
            this.curr = this.outerInstance.headItem;
        }

        public virtual  bool O
        {
            get
            {
                return (curr != null);
            }
        }

        public virtual  void  G()
        {
            this.curr = this.curr.S;
        }

        public virtual  void  W()
        {
            this.curr = this.curr.P;
        }

        public virtual  void  EE()
        {
            this.curr = outerInstance.tailItem;
        }

        public virtual  void  BE()
        {
            this.curr = outerInstance.headItem;
        }

        public virtual  int CE
        {
            get
            {
                return outerInstance.szp;
            }
        }

        public virtual  System.Object SE
        {
            get
            {
                return curr;
            }
        }

        /// <summary>
        /// These casts throw InvalidCastException when the current item is not of the requested
        /// type.
        /// </summary>
        public virtual  KSE RE
        {
            get
            {
                return (KSE)curr;
            }
        }

        public virtual  ABE PE
        {
            get
            {
                return (ABE)curr;
            }
        }

        /// Moves forward and restarts at the first item after the end is reached.
        public virtual  void  LE()
        {
            G();
            if (!this.O)
                BE();
        }

        /// Moves backward and restarts at the last item after the start is reached.
        public virtual  void  TE()
        {
            W();
            if (!this.O)
                EE();
        }
    }
}

/// A queue of nodes in buckets of integer priorities; the highest priority comes first.
internal class ZSS : DBS
{
    private int maxPrio;
    /// <summary>
    /// Highest bucket that may hold items, or -1 for none; it is lowered lazily by T and R, not
    /// when items leave.
    /// </summary>
    private int maxUsedPrio;
    /* array of buckets */
    private VSE[] buckets;

    public ZSS(int maxPriority)
    {
        this.maxPrio = maxPriority;
        this.maxUsedPrio = - 1;
        // One bucket per priority 0..maxPriority, so a priority outside that range throws
        // IndexOutOfRangeException.
        buckets = new VSE[maxPriority + 1];
        for (int prio = 0; prio < maxPriority + 1; prio ++)
        {
            buckets[prio] = new VSE();
        }
    }

    /// <summary>
    /// Skips down past buckets whose G is set and takes from the first one left; null means every
    /// bucket was skipped.
    /// </summary>
    public virtual  KSE T()
    {
        for (; maxUsedPrio >= 0; )
        {
            if (buckets[maxUsedPrio].G)
                maxUsedPrio--;
            else
                return buckets[maxUsedPrio].XS();
        }
        return null;
    }

    public virtual  void  F(KSE e, int prio)
    {
        buckets[prio].EE(e);
        if (prio > maxUsedPrio)
        {
            maxUsedPrio = prio;
        }
    }

    /// <summary>
    /// Unlike F, this does not raise maxUsedPrio.
    /// </summary>
    public virtual  void  V(KSE e, int prio)
    {
        buckets[prio].M(e);
    }

    /// <summary>
    /// Same lazy descent as T; true once maxUsedPrio falls to -1.
    /// </summary>
    public virtual  bool R()
    {
        for (; maxUsedPrio >= 0; )
        {
            if (buckets[maxUsedPrio].G)
                maxUsedPrio--;
            else
                return false;
        }
        return true;
    }

    public virtual  void  K()
    {
        for (int prio = 0; prio <= maxPrio; prio ++)
        {
            buckets[prio].Clear();
        }
        maxUsedPrio = - 1;
    }
}

/// Computes the shortest paths between two nodes in the order of increasing length.
internal class YSS
{
    private JSS[] heaps;
    private KSE[] nodes;
    private XBE det;
    private XBE reached;

    public YSS()
    {
    }

    /// <summary>
    /// Wraps one enumerator, with both capacities set to k, in an MBE.
    /// </summary>
    public virtual  MBE S(zaldaNia.jalsaTro.Algorithms.Graph g, OBE lengths, KSE s, KSE t, int k)
    {
        MBE l = new MBE();
        l.D(new MSS(this, g, lengths, s, t, k, k));
        return l;
    }

    /// <summary>
    /// Returns the enumerator itself with a fixed primary capacity of 31 and at most k paths.
    /// </summary>
    public virtual  JU P(zaldaNia.jalsaTro.Algorithms.Graph g, OBE lengths, KSE s, KSE t, int k)
    {
        return new MSS(this, g, lengths, s, t, 31, k);
    }

    /// <summary>
    /// Builds the detour heap of node v from its reached outgoing edges and merges it into the heap
    /// of tree parent e; e's heap must already be built.
    /// </summary>
    internal virtual  void  pred(int v, int e)
    {
        JSS json_e = null;
        if (e != - 1)
        {
            json_e = heaps[e];
        }

        // find the cheapest reached outgoing edge and count the others
        int width = 0;
        ABE lsp = null;

        // Finds the cheapest reached edge and counts the others; e.g. reached costs 5, 2, 7 give
        // lsp with cost 2 and width 2.
        for (ABE ae = nodes[v].AE; ae != null; ae = ae.SE)
        {
            bool isReached = reached.M(ae);
            double cost = det.D(ae);
            if (!isReached)
            {
                continue;
            }

            if (lsp == null)
            {
                lsp = ae;
            }
            else
            {
                if (cost < det.D(lsp))
                {
                    lsp = ae;
                }
                ++width;
            }
        }

        // Without a reached edge of its own, v shares its parent's heap unchanged, which is null
        // at the target.
        if (lsp == null)
        {
            heaps[v] = json_e;
            return ;
        }

        heaps[v] = new JSS();
        heaps[v].edge = lsp;
        heaps[v].width = width;
        heaps[v].node = v;

        if (width > 0)
        {
            // all other reached outgoing edges form a heap of sidetracks
            ABE[] candidates = new ABE[width];
            int count = 0;
            for (ABE ae = nodes[v].AE; ae != null; ae = ae.SE)
            {
                if (reached.M(ae) && ae != lsp)
                {
                    candidates[count++] = ae;
                }
            }
            IComparer comparer = new DSS(this);
            // The other reached edges are arranged in place into an array heap ordered by detour
            // cost.
            heaps[v].sidetracks = new USS(candidates, comparer);
        }
        else
        {
            heaps[v].sidetracks = null;
        }

        // The new node is merged into the parent's heap as a single item; the parent's heap is
        // left unchanged.
        heaps[v] = mrge(json_e, heaps[v]);
    }

    /// <summary>
    /// Follows the tree edges stored in the predecessor map, passed here as lengths, from p until
    /// e, appending each one; p equal to e appends nothing.
    /// </summary>
    internal virtual  void  path(KSE p, KSE e, OBE lengths, UBE path)
    {
        KSE q = p;
        while (q != e)
        {
            ABE l = (ABE) lengths.Q(q);
            path.M(l);
            q = l.G;
        }
    }

    /// <summary>
    /// Formats an edge as its two end node values followed by its value in lengths.
    /// </summary>
    internal virtual  System.String dump(ABE e, OBE lengths)
    {
        System.String s = "(" + e.O.U + " " + e.G.U + " " +
                          MAC.S(lengths.D(e)) + ")";

        return s;
    }

    /// <summary>
    /// Inserts the single node H into the heap rooted at T_1, ordered by detour cost with the
    /// smallest at the root. Every node on the descent is cloned, so heaps built earlier and shared
    /// by other nodes stay intact.
    /// </summary>
    internal virtual  JSS mrge(JSS T_1, JSS H)
    {
        if (T_1 == null)
        {
            H.left = H.right = null;
            H.rank = 0;
            return H;
        }

        // Shallow copy: children and the sidetrack array are shared, only this node's fields may
        // change.
        JSS T = (JSS) T_1.Clone();
        T.rank++;

        // Descends into a missing child first, otherwise into the side with the smaller rank,
        // keeping the tree shallow.
        bool compB;
        if (T.left == null)
        {
            compB = true;
        }
        else if (T.right == null)
        {
            compB = false;
        }
        else
        {
            compB = (T.right.rank > T.left.rank);
        }

        // On equal costs the existing root stays on top.
        if (det.D(T.edge) > det.D(H.edge))
        {
            // H becomes the new root
            H.left = T.left;
            H.right = T.right;
            H.rank = T.rank;

            if (compB)
                H.left = mrge(H.left, T);
            else
                H.right = mrge(H.right, T);
            return H;
        }

        // The root keeps its place and H goes down into the chosen side.
        if (compB)
            T.left = mrge(T.left, H);
        else
            T.right = mrge(T.right, H);
        return T;
    }

    /// Iterates over the paths from source to target in the order of increasing length.
    internal class MSS : JU
    {
        internal zaldaNia.jalsaTro.Algorithms.Graph graph;
        internal OBE lengths;
        internal KSE source, target;
        /// <summary>
        /// Primary capacity sizes the candidate arrays; secondary capacity caps the number of paths
        /// returned.
        /// </summary>
        internal int primaryCapacity, secondaryCapacity;
        /// <summary>
        /// Paths produced so far, counting the first one from the tree.
        /// </summary>
        internal int pathCount;
        internal HSS iter;
        internal IEE pred;
        internal IEE dist;
        internal USS heap;
        /// <summary>
        /// Every candidate taken from the heap, kept so later candidates can refer back to it
        /// through parent.
        /// </summary>
        internal HSS[] pathIterators;
        internal int size;
        internal UBE ph;
        private readonly YSS outerInstance;

        internal MSS(YSS enclosingInstance, zaldaNia.jalsaTro.Algorithms.Graph g, OBE l, KSE s, KSE t, int primaryCapacity, int secondaryCapacity)
        {
            this.outerInstance = enclosingInstance;
            this.graph = g;
            this.lengths = l;
            this.source = s;
            this.target = t;

            this.primaryCapacity = primaryCapacity;
            this.secondaryCapacity = secondaryCapacity;
            constructPathIterator();
        }

        public virtual bool O
        {
            get
            {
                return ph != null;
            }
        }

        public virtual  void  G()
        {
            next();
        }

        public virtual  System.Object SE
        {
            get
            {
                return ph;
            }
        }

        /// <summary>
        /// Produces the shortest path at once and, when more paths are wanted, prepares the heaps
        /// and the candidate queue used by next.
        /// </summary>
        internal virtual  void  constructPathIterator()
        {
            ph = null;

            // 1) compute the shortest path tree to the target
            pred = TJC.S(new ABE[graph.XE]);
            dist = TJC.S(new double[graph.XE]);

            for (YBE edgeIt = graph.ZS(); edgeIt.O; edgeIt.G())
            {
                graph.UE(edgeIt.PE);
            }
            GSE.L(graph, target, true, lengths, dist, pred);
            for (YBE edgeIt = graph.ZS(); edgeIt.O; edgeIt.G())
            {
                graph.UE(edgeIt.PE);
            }

            UBE path = new UBE();
            // No tree edge from a source other than the target means no path exists: ph stays null
            // and next finds no heap.
            if (pred.Q(source) == null && source != target)
            {
                return ;
            }

            outerInstance.path(source, target, (OBE) pred, path);
            ph = path;

            // With a primary capacity of 1 only the shortest path is prepared, and heap stays
            // null.
            if (primaryCapacity > 1)
            {
                outerInstance.nodes = graph.VS();
                outerInstance.heaps = new YSS.JSS[graph.XE];
                outerInstance.det = TJC.P(new double[graph.ES]);
                outerInstance.reached = TJC.P(new bool[graph.ES]);

                // 2) compute the extra cost of every edge that leaves the tree
                for (REE nodeIt = graph.IS(); nodeIt.O; nodeIt.G())
                {
                    KSE u = nodeIt.RE;
                    ABE treeEdge = (ABE) pred.Q(u);
                    for (ABE ae = u.AE; ae != null; ae = ae.SE)
                    {
                        if (ae != treeEdge && dist.D(ae.G) < double.MaxValue)
                        {
                            // Extra length of a path that takes ae instead of u's tree edge: e.g.
                            // length 4, dist(u) 10, dist(head) 8 gives 4 - 2 = 2, a path of 12
                            // instead of 10.
                            double cost = lengths.D(ae) - (dist.D(u) - dist.D(ae.G));
                            outerInstance.det.O(ae, cost);
                            outerInstance.reached.U(ae, true);
                        }
                    }
                }

                // 3) build the heaps from the target down the tree
                HCS queue = new HCS(graph.XE);
                // Breadth-first walk down the tree from the target, so each parent's heap exists
                // before pred builds its children's.
                queue.S(target);
                while (!queue.P())
                {
                    KSE v = (KSE) queue.L();
                    ABE treeEdge = (ABE) pred.Q(v);
                    int parent = - 1;
                    if (treeEdge != null)
                    {
                        parent = treeEdge.G.U;
                    }
                    outerInstance.pred(v.U, parent);

                    for (ABE ie = v.IE; ie != null; ie = ie.CE)
                    {
                        KSE w = ie.O;
                        // Only tree children are enqueued, so every node reaching the target is
                        // handled exactly once.
                        if (pred.Q(w) == ie)
                        {
                            queue.S(w);
                        }
                    }
                }

                // 4) heap solution path iterator initialisation
                if (outerInstance.heaps[source.U] != null)
                {
                    IComparer comparer = new QSS();
                    pathIterators = new HSS[primaryCapacity + 1];
                    size = 0;
                    iter = new HSS();
                    // The first candidate is the cheapest detour reachable from the source; index
                    // -1 marks a heap node's own edge rather than an entry of its sidetrack array.
                    iter.weight = outerInstance.det.D(outerInstance.heaps[source.U].edge);
                    iter.index = - 1;
                    iter.heapNode = outerInstance.heaps[source.U];
                    iter.parent = null;
                    // iter is a reusable template; each Clone stored in the heap is an independent
                    // candidate.
                    heap = new USS(4 * (primaryCapacity + 1), comparer);
                    heap.add(iter.Clone());
                }
            }

            // Counts the shortest path as the first one.
            pathCount++;
        }

        /// <summary>
        /// Expands the cheapest candidate into the next path and pushes its successors, whose
        /// weights never fall below its own.
        /// </summary>
        internal virtual  void  next()
        {
            ph = null;
            if (heap == null)
            {
                return ;
            }
            if (heap.isEmpty())
            {
                return ;
            }

            pathCount++;
            // E.g. secondary capacity 3: the first path sets the count to 1, two calls reach 3,
            // and the fourth call stops.
            if (pathCount > secondaryCapacity)
            {
                return ;
            }

            XBE det = outerInstance.det;

            // collect the sidetrack edges of the best candidate, last one first
            HSS child = (HSS) heap.get(0);
            UBE sidetracks = new UBE();
            ABE e;
            // The candidate's detour edge is either an entry of the node's sidetrack array or the
            // node's own edge.
            if (child.index != - 1)
            {
                e = (ABE) child.heapNode.sidetracks.get(child.index);
            }
            else
            {
                e = child.heapNode.edge;
            }
            sidetracks.EE(e);

            HSS parent;
            while ((parent = child.parent) != null)
            {
                bool sameSidetrack;
                // A child made from the same sidetrack array, or from the same node tree, replaces
                // its parent's edge; only a jump keeps it, and then that edge joins the path.
                if (parent.index != - 1)
                {
                    sameSidetrack = child.index != - 1;
                }
                else
                {
                    // Index 0, a left child or a right child all replace the parent's edge in the
                    // heap of the same node.
                    sameSidetrack = child.index == 0
                                    || child.heapNode == parent.heapNode.left
                                    || child.heapNode == parent.heapNode.right;
                }

                if (!sameSidetrack)
                {
                    if (parent.index != - 1)
                    {
                        e = (ABE) parent.heapNode.sidetracks.get(parent.index);
                    }
                    else
                    {
                        e = parent.heapNode.edge;
                    }
                    sidetracks.EE(e);
                }
                child = parent;
            }

            // compose the path from the tree paths between the sidetracks
            UBE path = new UBE();
            // Between detours the path follows tree edges: from pv to the tail of each sidetrack,
            // then from its head onward.
            KSE pv = source;
            for (YBE it = sidetracks.DS(); it.O; it.G())
            {
                ABE sidetrack = it.PE;
                outerInstance.path(pv, sidetrack.O, (OBE) pred, path);
                pv = sidetrack.G;
                path.M(sidetrack);
            }
            outerInstance.path(pv, target, (OBE) pred, path);
            ph = path;

            // determine the successors of the best candidate
            if (pathIterators.Length <= size)
            {
                // Grows by the current length up to 1024 slots at a time: 32 becomes 64, 2048
                // becomes 3072.
                HSS[] grown = new HSS[pathIterators.Length + System.Math.Min(pathIterators.Length, 1024)];
                System.Array.Copy(pathIterators, 0, grown, 0, pathIterators.Length);
                pathIterators = grown;
            }

            // Same candidate as the peeked heap.get(0) above, now removed.
            HSS iter0 = (HSS) heap.remove();
            pathIterators[size++] = iter0;
            iter.parent = iter0;
            int index = iter0.index;
            JSS node = iter0.heapNode;
            double weight = iter0.weight;
            ABE edge;

            // Successors replace the current detour edge, so each weight adds the new cost and
            // subtracts the old: weight 5, old cost 3 and new cost 4 give 6.
            if (index == - 1)
            {
                edge = node.edge;
                iter.index = - 1;

                if (node.left != null)
                {
                    iter.heapNode = node.left;
                    iter.weight = weight + det.D(iter.heapNode.edge) - det.D(edge);
                    heap.add(iter.Clone());
                }

                if (node.right != null)
                {
                    iter.heapNode = node.right;
                    iter.weight = weight + det.D(iter.heapNode.edge) - det.D(edge);
                    heap.add(iter.Clone());
                }

                if (node.width > 0)
                {
                    iter.index = 0;
                    iter.heapNode = node;
                    // Moves from the node's own edge into the root of its array heap of other
                    // sidetracks.
                    iter.weight = weight + det.D(iter.heapNode.sidetracks.get(0)) - det.D(edge);
                    heap.add(iter.Clone());
                }
            }
            else
            {
                edge = (ABE) node.sidetracks.get(index);
                iter.heapNode = node;

                // Array-heap children 2i+1 and 2i+2 within width; e.g. index 1 and width 4 yield
                // only index 3.
                for (int childIndex = 2 * index + 1; childIndex <= 2 * index + 2 && childIndex < node.width; childIndex++)
                {
                    iter.index = childIndex;
                    iter.weight = weight + det.D(iter.heapNode.sidetracks.get(childIndex)) - det.D(edge);
                    heap.add(iter.Clone());
                }
            }

            // Jump successor: keeps the current edge and adds the cheapest detour from its head
            // node, e.g. weight 5 plus 2 gives 7.
            JSS jump = outerInstance.heaps[edge.G.U];
            if (jump != null)
            {
                iter.index = - 1;
                iter.heapNode = jump;
                iter.weight = weight + det.D(jump.edge);
                heap.add(iter.Clone());
            }
        }

        public virtual  void  W()
        {
            throw new System.NotSupportedException("prev() not supported");
        }

        public virtual  void  BE()
        {
            throw new System.NotSupportedException("toFirst() not supported");
        }

        public virtual  void  EE()
        {
            throw new System.NotSupportedException("toLast() not supported");
        }

        public virtual  int CE
        {
            get
            {
                throw new System.NotSupportedException("size() not supported");
            }
        }

        private sealed class QSS : System.Collections.IComparer
        {
            public QSS()
            {
            }

            public int Compare(System.Object o1, System.Object o2)
            {
                // Orders candidates by weight via TLE.I, so heap.get(0) is the cheapest one.
                return TLE.I(((HSS) o1).weight, ((HSS) o2).weight);
            }
        }
    }

    private sealed class DSS : System.Collections.IComparer
    {
        private readonly YSS outerInstance;

        public DSS(YSS enclosingInstance)
        {
            this.outerInstance = enclosingInstance;
        }

        public int Compare(System.Object o1, System.Object o2)
        {
            // Orders edges by their detour cost in det.
            return TLE.I(outerInstance.det.D(o1), outerInstance.det.D(o2));
        }
    }

    /// <summary>
    /// Node of the persistent detour heap: edge is the cheapest detour at node, sidetracks holds
    /// the rest of them (width entries), and left, right and rank shape the merge tree.
    /// </summary>
    internal class JSS : System.ICloneable
    {
        internal JSS left;
        internal JSS right;
        internal int rank;
        internal ABE edge;
        internal USS sidetracks;
        internal int width;
        internal int node;

        public JSS()
        {
        }

        /// <summary>
        /// Shallow copy; mrge depends on children and sidetracks staying shared.
        /// </summary>
        public virtual System.Object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Candidate detour sequence: heapNode and index pick its last edge, parent leads to the
    /// previous candidate, and weight is the total extra length over the shortest path.
    /// </summary>
    internal class HSS : System.ICloneable
    {
        internal JSS heapNode;
        internal int index;
        internal HSS parent;
        internal double weight;

        public HSS()
        {
        }

        public virtual System.Object Clone()
        {
            return MemberwiseClone();
        }
    }

    internal class USS
    {
        /// <summary>
        /// Binary heap in array order: the children of slot i sit at 2i+1 and 2i+2, and slot 0
        /// holds the smallest item under comparator.
        /// </summary>
        internal System.Object[] heap;
        internal System.Collections.IComparer comparator;
        internal int count;
        internal int capacity;

        internal USS(int capacity, System.Collections.IComparer comp)
        {
            heap = new System.Object[capacity];
            comparator = comp;
            this.capacity = capacity;
        }

        /// <summary>
        /// Uses the given array itself and orders it bottom-up from the last parent; e.g. length 5
        /// sifts slots 1 and 0.
        /// </summary>
        internal USS(System.Object[] array, System.Collections.IComparer comp)
        {
            heap = array;
            comparator = comp;
            count = array.Length;

            for (int i = array.Length / 2 - 1; i >= 0; i--)
                downHeap(i);
        }

        /// <summary>
        /// Sifts heap[node] down to its place, moving the smaller child up at each level.
        /// </summary>
        internal virtual void  downHeap(int node)
        {
            System.Object tmp = heap[node];
            int cur = node;
            int child = 2 * node + 1;
            int max = count - 1;

            // The loop handles nodes that have two children; with count 5, max is 4 and slot 1
            // compares children 3 and 4.
            while (child < max)
            {
                if (comparator.Compare(heap[child], heap[child + 1]) > 0)
                {
                    child++;
                }
                if (comparator.Compare(tmp, heap[child]) <= 0)
                {
                    break;
                }
                heap[cur] = heap[child];
                cur = child;
                child = 2 * child + 1;
            }

            // A lone last child, in slot max, is compared separately.
            if (child == max && comparator.Compare(tmp, heap[child]) > 0)
            {
                heap[cur] = heap[child];
                cur = child;
            }

            heap[cur] = tmp;
        }

        internal virtual void  add(System.Object o)
        {
            if (count == capacity)
            {
                // Grows by twice the capacity up to 1024: 4 becomes 12, 1024 becomes 2048.
                capacity += System.Math.Min(2 * capacity, 1024);
                System.Object[] newArray = new System.Object[capacity];
                System.Array.Copy((System.Array)heap, 0, (System.Array)newArray, 0, heap.Length);
                heap = newArray;
            }

            int child = count, parent;

            // Sifts the new item up, moving larger parents down one level each.
            for (; child > 0; )
            {
                parent = (child - 1) / 2;
                if (comparator.Compare(heap[parent], o) > 0)
                {
                    heap[child] = heap[parent];
                    child = parent;
                }

                else
                {
                    break;
                }
            }

            heap[child] = o;
            count++;
        }

        /// <summary>
        /// The last item fills the root and sinks; the heap must be nonempty.
        /// </summary>
        internal virtual System.Object remove()
        {
            System.Object o = heap[0];
            heap[0] = heap[-- count];
            downHeap(0);
            return o;
        }

        internal virtual bool isEmpty()
        {
            return (count == 0);
        }

        internal virtual int size()
        {
            return count;
        }

        /// <summary>
        /// Raw slot access: slot 0 is the minimum, and other slots follow the array layout that
        /// next uses for child indices.
        /// </summary>
        internal virtual System.Object get(int index)
        {
            return heap[index];
        }
    }
}
} // namespace A
