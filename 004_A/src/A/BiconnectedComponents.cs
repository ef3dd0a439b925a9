/*
 * Holds four classes in namespace A. SIT extends ZTT with a per-node cache of recursive
 * edge-weight sums, which it fills lazily after V() resets it. Its walk Q uses those sums to step
 * from a start node toward a target, explore two sides at each step, keep the lighter one and
 * carry edges forward. F and P run the base pass with a YTT in bqk and, on success, switch bqk to
 * an LTT. GIT passes SG-flagged items to graph.XG and later restores them, QIT groups layer nodes
 * into FIT arrays after delegating to a wrapped KUG, and HWT returns its items sorted by a UWT
 * comparer.
 */
namespace A
{
    /// <summary>
    /// V() must run before S, because S indexes bql, which V allocates with one slot per entry of
    /// bqg.
    /// </summary>
    internal class SIT : ZTT
    {
        /// <summary>
        /// Cache indexed by node.R(). A value of -1 means not yet computed; any other value is the
        /// sum S already returned for that node.
        /// </summary>
        internal int[] bql;
        public SIT() : base()
        {
        }

        internal SIT(UTT S) : base(S)
        {
        }

        /// <summary>
        /// Runs the base setup first, then sizes bql to bqg.Length and sets every slot to -1, so
        /// after each reset S recomputes each node once.
        /// </summary>
        internal override bool V()
        {
            bool result = base.V();
            this.bql = new int[this.bqg.Length];
            int index = 0;
            while (index < this.bql.Length)
            {
                this.bql[index] = -1;
                index++;
            }
            return result;
        }

        /// <summary>
        /// For each BTT reached through node.U(), adds the Q of every edge on the loop that starts
        /// at that BTT's P() edge and comes back to it, plus the S of each OTT passed on the way.
        /// The cache means each node is summed once. A node whose U() is null scores 0. Example: a
        /// loop with edge weights 1 and 2 passing one inner node that scores 4 gives 1 + 4 + 2 = 7.
        /// </summary>
        internal virtual int S(OTT node)
        {
            if (this.bql[node.R()] == -1)
            {
                int sum = 0;
                if (node.U() != null)
                {
                    AY cursor = node.U().CG();
                    while (cursor.F)
                    {
                        BTT first = (BTT)cursor.V();
                        FTT edge = first.P();
                        HTT current = edge.S((HTT)first);
                        sum = sum + edge.Q();
                        // Walks until it returns to the BTT it started from; every node strictly
                        // between is cast to OTT for the recursive call.
                        while (current != first)
                        {
                            sum = sum + this.S((OTT)current);
                            edge = current.M(edge);
                            sum = sum + edge.Q();
                            current = edge.S(current);
                        }
                    }
                }
                this.bql[node.R()] = sum;
            }
            return this.bql[node.R()];
        }

        /// <summary>
        /// Repeats while node.I(limit) holds. Each pass applies S(2 + this node's sum) to the ATT
        /// that node.S returns for the side pair; because S is cached, the weight is one lookup
        /// after the first pass.
        /// </summary>
        protected override void J(OTT node, int side, int limit)
        {
            while (node.I(limit))
            {
                ((ATT)node.S(node.GG().I(), (side ^ 1), side)).S(2 + this.S(node));
            }
        }

        /// <summary>
        /// At each step explores both sides of current up to a boundary BTT, adding edge Q and node
        /// S values into weights[side]. It keeps the open side, moves that side's bqh edges into
        /// bqi, and continues from the boundary's SG(). When the boundary's R() equals the target
        /// index, it attaches the pending edges to that boundary and returns true. If two target
        /// hits are counted within one step, it returns false.
        /// </summary>
        protected override bool Q(OTT target, OTT start, FTT startEdge)
        {
            int targetIndex = target.R();
            bool found = false;
            int count = 0;
            int[] weights = new int[2];
            bool[] done = new bool[2];
            OTT current = start;
            BTT previous = null;
            int previousSide = 0;
            HTT anchor = current;
            int anchorSide = 0;
            // bqh holds the edges created on each side during one step, and bqi holds the edges
            // carried forward. All three are shared fields, so they are cleared here; startEdge
            // becomes the first pending edge.
            this.bqh[0].T();
            this.bqh[1].T();
            this.bqi.T();
            this.bqi.I(startEdge);
            int orientation = 0;
            bool reached = false;
            bool entered = false;
            while (!found && count < 2)
            {
                // reached is sticky: once current matches the target or a target hit has been
                // entered, it stays true for the rest of the walk.
                reached = reached || entered || current.M(targetIndex);
                // Side 0 is skipped entirely when current.Z() is false; side 1 always starts open.
                done[0] = !current.Z();
                done[1] = false;
                weights[0] = 0;
                weights[1] = 0;
                HTT walker = null;
                FTT edge = null;
                BTT last = null;
                int lastSide = 0;
                if (!reached && current.I(targetIndex))
                {
                    J(current, 1, targetIndex);
                }
                for (int side = 0; side < 2; side++)
                {
                    if (done[side])
                    {
                        continue;
                    }
                    anchor = current;
                    anchorSide = side;
                    // After the first step, side 1 starts at current itself with orientation 1 and
                    // reuses the side-0 edge, adding no weight up front. Otherwise the walk steps
                    // over current.U(side) and counts that edge's Q plus current's own sum.
                    if (side == 1 && !reached && previous != null)
                    {
                        walker = current;
                        orientation = side;
                        edge = current.U(side ^ 1);
                    }
                    else
                    {
                        edge = current.U(side);
                        walker = edge.S((HTT)current);
                        weights[side] += edge.Q();
                        weights[side] += this.S(current);
                    }
                    bool stopped = false;
                    while (!stopped && !done[side])
                    {
                        if (walker is BTT)
                        {
                            BTT boundary = (BTT)walker;
                            stopped = true;
                            if (reached)
                            {
                                // When both sides end at a boundary, the ZTT.G call closes the
                                // heavier side using its weight, and the other side stays open to
                                // be chosen. Example: weights 5 and 7 close side 1, so chosen
                                // becomes 0; weights 7 and 7 close side 0.
                                if (side == 1 && !done[0])
                                {
                                    if (weights[0] < weights[1])
                                    {
                                        edge = last.M(ZTT.G(anchor, last, anchorSide, lastSide ^ 1, weights[1]));
                                        done[1] = true;
                                    }
                                    else
                                    {
                                        ZTT.G(current, last, 0, lastSide, weights[0]);
                                        done[0] = true;
                                    }
                                }
                            }
                            else if (side != 1)
                            {
                                // Before the target is reached, a side-0 boundary gets a ZTT.G
                                // edge from the anchor, and that edge's side on the boundary then
                                // sets lastSide.
                                edge = ZTT.G(anchor, boundary, anchorSide, boundary.S(edge, side ^ 1), weights[0]);
                            }
                            else if (!done[0] && weights[0] < weights[1])
                            {
                                done[1] = true;
                                edge = last.M(ZTT.G(anchor, last, anchorSide, lastSide ^ 1, weights[1]));
                            }
                            else
                            {
                                done[0] = true;
                            }
                            last = boundary;
                            lastSide = boundary.S(edge, side ^ 1);
                        }
                        else if (walker is OTT)
                        {
                            OTT inner = (OTT)walker;
                            weights[side] += this.S(inner);
                            if (inner.M(targetIndex))
                            {
                                count++;
                                done[side] = true;
                                ZTT.G(anchor, walker, anchorSide, inner.S(edge, 1 ^ orientation), weights[side]);
                                weights[side] = 0;
                                entered = true;
                                stopped = !done[0];
                            }
                            else
                            {
                                // A node that G(targetIndex) accepts flips the orientation. Unless
                                // its G().R is set, it also gets a fresh WG edge that moves the
                                // anchor there, resets this side's weight and is recorded in
                                // bqh[side].
                                if (inner.G(targetIndex))
                                {
                                    orientation = inner.S(edge, orientation ^ 1) ^ 1;
                                    if (inner.I(targetIndex))
                                    {
                                        J(inner, orientation, targetIndex);
                                    }
                                    if (!inner.G().R)
                                    {
                                        FTT newEdge = inner.WG();
                                        anchorSide = orientation;
                                        anchor = inner;
                                        weights[side] = 0;
                                        if (anchorSide == 1)
                                        {
                                            inner.W(newEdge);
                                        }
                                        else
                                        {
                                            inner.I(newEdge);
                                        }
                                        edge = newEdge;
                                        this.bqh[side].I(newEdge);
                                        // Once reached, opening a new anchor also closes the other
                                        // side, which adds to count only the first time.
                                        if (reached)
                                        {
                                            if (side == 1 && !done[0])
                                            {
                                                ZTT.G(current, last, 0, lastSide, weights[0]);
                                            }
                                            if (!done[side ^ 1])
                                            {
                                                count++;
                                            }
                                            done[side ^ 1] = true;
                                        }
                                    }
                                }
                                // Advances to the next edge after walker, then to that edge's
                                // other end, adding the edge's Q.
                                edge = walker.M(edge);
                                walker = edge.S(walker);
                                weights[side] += edge.Q();
                            }
                        }
                    }
                }
                // With two target hits in this step, the while condition fails and found stays
                // false.
                if (count >= 2)
                {
                    continue;
                }
                // chosen is the side left open; if both are open, side 0 is taken.
                int chosen = done[0] ? 1 : 0;
                // On the first step startEdge is attached to current on the chosen side. Later
                // steps link current's O() list with the previous boundary's, calling previous.S()
                // first when the same side is chosen as last time.
                if (previous == null)
                {
                    if (chosen != 0)
                    {
                        current.I(startEdge);
                    }
                    else
                    {
                        current.W(startEdge);
                    }
                    current.WG();
                }
                else
                {
                    if (previousSide == chosen)
                    {
                        previous.S();
                    }
                    if (chosen != 0)
                    {
                        current.O().I(previous.O());
                    }
                    else
                    {
                        current.O().G(previous.O());
                    }
                }
                // Edges from the chosen side always carry forward. Before the target is reached,
                // the other side's edges are added as well, through W rather than I.
                this.bqi.I(this.bqh[chosen]);
                if (!reached)
                {
                    this.bqi.W(this.bqh[chosen ^ 1]);
                }
                // At the target boundary, each pending edge is bound to it with G and finished
                // with V. The whole list is then added to its O() on the side given by lastSide.
                if (last.R() == targetIndex)
                {
                    found = true;
                    AY cursor = this.bqi.I();
                    while (cursor.F)
                    {
                        FTT pending = (FTT)cursor.V();
                        pending.G((HTT)last);
                        pending.V();
                    }
                    if (lastSide != 0)
                    {
                        last.O().S(this.bqi);
                    }
                    else
                    {
                        last.O().G(this.bqi);
                    }
                    this.bqi.T();
                }
                else
                {
                    // Otherwise the boundary becomes previous, the walk resumes at last.SG(), and
                    // the hit count restarts for the next step.
                    last.G();
                    previous = last;
                    previousSide = lastSide;
                    current = last.SG();
                    count = 0;
                }
                // The per-side buffers are emptied every step so the next step records only its
                // own edges.
                this.bqh[0].T();
                this.bqh[1].T();
            }
            return found;
        }

        /// <summary>
        /// Runs the base pass with a YTT in bqk. Only if that succeeds does it run the pass again
        /// with an LTT built from the same input, returning the second result.
        /// </summary>
        public override bool F(BYM S)
        {
            this.bqk = new YTT();
            if (base.F(S))
            {
                this.bqk = new LTT(S);
                return base.F(S);
            }
            return false;
        }

        /// <summary>
        /// Stores graph in bqf and tries one base F pass with a YTT. On success it switches bqk to
        /// an LTT and calls V() to reset the cache; otherwise it falls back to base.P. info.EG()
        /// runs in both cases.
        /// </summary>
        internal override void P(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            this.bqf = graph;
            this.bqk = new YTT();
            BYM info = new BYM(graph);
            if (base.F(info))
            {
                this.bqk = new LTT(info);
                this.V();
            }
            else
            {
                base.P(graph);
            }
            info.EG();
        }
    }
    /// <summary>
    /// S must run before G, since G only works through the items S collected.
    /// </summary>
    internal class GIT
    {
        private XSG hiddenEdges;
        private BYM layout;
        public GIT(BYM layout)
        {
            this.hiddenEdges = new XSG();
            this.layout = layout;
        }

        public virtual void S()
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = this.layout.J();
            NSG cursor = graph.BM();
            while (cursor.Z)
            {
                if (cursor.WG.SG)
                {
                    // Recorded before graph.XG so that G can find it again.
                    this.hiddenEdges.GG(cursor.WG);
                    graph.XG(cursor.WG);
                }
                cursor.R();
            }
        }

        /// <summary>
        /// Gives each stored item back through graph.NG. It then either ties the item to a
        /// reference through layout.G and layout.Z or, when hidden.Z.FG is 0, places it through
        /// layout.O, D and T.
        /// </summary>
        public virtual void G()
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = this.layout.J();
            NSG cursor = this.hiddenEdges.KM();
            while (cursor.Z)
            {
                OSG hidden = cursor.WG;
                if (hidden.Z.FG != 0)
                {
                    OSG reference = null;
                    NSG candidates = hidden.Z.AG();
                    while (candidates.Z)
                    {
                        // The reference defaults to the first candidate and is replaced by every
                        // candidate whose layout TG equals 1, so the last such candidate wins.
                        // Example: TG values 0, 1, 1 pick the third.
                        if (reference == null)
                        {
                            reference = candidates.WG;
                        }
                        if (this.layout.R(candidates.WG).S().TG == 1)
                        {
                            reference = candidates.WG;
                        }
                        candidates.R();
                    }
                    graph.NG(hidden);
                    this.layout.G(reference, hidden);
                    this.layout.Z();
                }
                else
                {
                    graph.NG(hidden);
                    this.layout.O(hidden);
                    this.layout.D();
                    this.layout.T(this.layout.P().VG());
                }
                cursor.R();
            }
        }
    }
    /// <summary>
    /// KM first lets the wrapped KUG do its work and then rebuilds groups. S() exposes the groups
    /// until M() sets them back to null.
    /// </summary>
    internal class QIT : KUG
    {
        private KUG inner;
        private FIT[] groups;
        public QIT(KUG inner)
        {
            this.inner = inner;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual KUG G()
        {
            return this.inner;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual FIT[] S()
        {
            return this.groups;
        }

        public virtual void M()
        {
            this.groups = null;
        }

        public virtual void KM(JBG graph, LJG layers, RJG data, NJG helper)
        {
            this.inner.KM(graph, layers, data, helper);
            // No layers gives an empty array rather than null; the static G reads layer 0, so it
            // needs at least one layer.
            if (layers.H() == 0)
            {
                this.groups = new FIT[0];
            }
            else
            {
                this.groups = QIT.G(layers, data);
            }
        }

        /// <summary>
        /// Builds one FIT per layer whose Q is neither YHG.M nor YHG.T. Unless layer 0 holds
        /// exactly one node with default MG, an extra FIT(0) holding a PIT comes first and layer
        /// groups start at index 1. Example: three qualifying layers and two such nodes in layer 0
        /// give length 4, with the layers at indices 1 to 3.
        /// </summary>
        private static FIT[] G(LJG layers, RJG data)
        {
            int groupCount = QIT.S(layers);
            int plainCount = QIT.S(layers, data);
            FIT[] result;
            int index = 0;
            if (plainCount == 1)
            {
                result = new FIT[groupCount];
            }
            else
            {
                result = new FIT[groupCount + 1];
                FIT first = new FIT(0);
                first.S((BIT)new PIT());
                result[0] = first;
                index = 1;
            }
            int layer = 0;
            while (layer < layers.H())
            {
                SQG entry = layers.I(layer);
                if (entry.Q != YHG.M && entry.Q != YHG.T)
                {
                    FIT group = new FIT(index);
                    result[index] = group;
                    int position = 0;
                    // Nodes with default MG become KIT, and those with RHG.G become DIT carrying
                    // info.V. Any other kind is skipped without taking a position, so positions
                    // stay consecutive.
                    for (DGG cell = entry.J.EG; cell != null; cell = cell.T())
                    {
                        VMG node = (VMG)cell.W;
                        ZJG info = data.T(node);
                        if (info.MG == default(RHG))
                        {
                            KIT item = new KIT(index, position++, node);
                            group.S((BIT)item);
                        }
                        else if (info.MG == RHG.G)
                        {
                            DIT item = new DIT(index, position++, info.V);
                            group.S((BIT)item);
                        }
                    }
                    index++;
                }
                layer++;
            }
            return result;
        }

        /// <summary>
        /// Counts the same layers that G turns into groups, so the array has room for each of them.
        /// </summary>
        private static int S(LJG layers)
        {
            int count = 0;
            int index = 0;
            while (index < layers.H())
            {
                SQG entry = layers.I(index);
                if (entry.Q != YHG.M && entry.Q != YHG.T)
                {
                    count++;
                }
                index++;
            }
            return count;
        }

        /// <summary>
        /// Counts only the first layer's nodes whose MG is default. G uses this count to decide
        /// whether to add the leading group.
        /// </summary>
        private static int S(LJG layers, RJG data)
        {
            int count = 0;
            DGG cell = layers.I(0).J.EG;
            while (cell != null)
            {
                VMG node = (VMG)cell.W;
                ZJG info = data.T(node);
                if (info.MG == default(RHG))
                {
                    count++;
                }
                cell = cell.T();
            }
            return count;
        }
    }
    /// <summary>
    /// Stores a graph, settings and an item list, and returns the items ordered by a comparer built
    /// from the graph and settings.
    /// </summary>
    internal class HWT
    {
        internal JBG bsj;
        internal KXG G;
        private XSG items;
        public HWT(JBG graph, XSG items, KXG settings)
        {
            this.bsj = graph;
            this.G = settings;
            this.items = items;
        }

        /// <summary>
        /// Creates a new UWT comparer on each call and uses LG to sort a new XSG made from items.
        /// </summary>
        public virtual XSG S()
        {
            UWT comparer = new UWT(this.bsj, this.G);
            XSG sorted = new XSG(this.items);
            sorted.LG((System.Collections.IComparer)comparer);
            return sorted;
        }
    }
}
