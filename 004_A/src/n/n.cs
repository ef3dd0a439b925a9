/*
 * The file holds the helper types for a face-based embedding and edge-cost step. FtP stores a tree
 * of faces, each of which may belong to a node, together with a master face for each node, and FtD
 * walks that tree with a visitor. FtJ keeps per-edge and per-node records for an embedding K,
 * including inner and outer edge orders per node, and splits faces through K. FtE asks FtD to
 * visit the faces, and its visitor gathers each face node's extra edges from FtJ. FtE then raises
 * the cost of the reverse of each gathered edge and runs the Ftc pass, which builds and merges
 * edge labels. FtM and Ftq are small containers that hold edges with positions or goodness values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using n;
namespace n
{
    /// <summary>
    /// A block is a set of edges with a position i and orientation values. The array v is taken
    /// from the edge set X again each time an edge is added, and partner lookups read from v.
    /// </summary>
    internal sealed class FtM
    {
        /// <summary>
        /// All considered edges of this block </summary>
        public Bv X;

        /// <summary>
        /// Topmost and lowermost edge possible for an embedding. Oriented counterclockwise! </summary>
        public Fz[] v;

        /// <summary>
        /// Position of the edgeset (starting from the center) </summary>
        public int i;

        /// <summary>
        /// The directed block orientation </summary>
        public int B;
        /// <summary>
        /// The (un)directed block orientation </summary>
        public int l;
        /// <summary>
        /// Constructs a new empty block with the specified position </summary>
        public FtM(int p)
        {
            // v stays null until the first edge is added, so a() returns null for a block built
            // with this constructor.
            X = new Bv();
            i = p;
        }
        /// <summary>
        /// Constructs a new block with one edge </summary>
        public FtM(Fz e, int p)
        {
            X = new Bv();
            i = p;
            X.Add(e);
            // v is filled from X through X.p, which is given an array with one slot for the single
            // edge.
            v = (Fz[])X.p(new Fz[1]);
        }
        /// <summary>
        /// Returns the block position </summary>
        public int b()
        {
            return i;
        }
        /// <summary>
        /// Sets the block position </summary>
        public void a(int p)
        {
            i = p;
        }
        /// <summary>
        /// Adds another edge to this block. </summary>
        public void b(Fz e)
        {
            X.Add(e);
            // After every add, v is rebuilt from all of X, using an array sized to X.D, so v
            // always reflects the current edge set.
            v = (Fz[])X.p(new Fz[X.D]);
        }

        /// <summary>
        /// Returns an iterator of all edges of a block in an arbitrary order </summary>
        public BF d()
        {
            return X.O();
        }
        /// <summary>
        /// Returns the minimum and the maximum edge </summary>
        public Fz[] a()
        {
            return v;
        }

        /// <summary>
        /// Returns the directed block orientation value. </summary>
        public int c()
        {
            return B;
        }

        /// <summary>
        /// Sets the directed block orientation value </summary>
        public void b(int p)
        {
            B = p;
        }
        /// <param name="edge"></param>
        /// <returns>The partnerEdge of edge</returns>
        public Fz a(Fz edge)
        {
            // The partner is whichever of the first two entries of v is not the given edge. With v
            // = {e1, e2}, a(e1) returns e2 and a(e2) returns e1. Any edge that is not e1 also
            // returns e1, because only v[0] is compared.
            if (!(v[0] == edge))
            {
                return v[0];
            }
            return v[1];
        }
    }
}
namespace n
{
    /// <summary>
    /// Ftc is a layout pass over graph w. Before tR runs, its setters let callers supply node
    /// labels, edge labels, an edge cost evaluator, a map of edges to reverse and a back-edge flag.
    /// </summary>
    internal class Ftc : La
    {
        protected Ba cdc;
        /// <summary>
        /// By default every edge costs 1, through UnitCost, until a(FL) replaces the evaluator. FtE
        /// replaces it with its own map before it runs.
        /// </summary>
        protected FL cdd = new UnitCost();
        protected bool v = false;
        private BG partnerEdges;
        private Ba nodeEdgeMap;
        private BG nodeLabels;
        private BG edgeLabels;

        /// <summary>
        /// Sets the node labeling.
        /// </summary>
        /// <param name="nodeLabeling">The node labeling for this layout algorithm.</param>
        public virtual void a(BG nodeLabeling)
        {


            nodeLabels = nodeLabeling;
        }


        /// <summary>
        /// Sets the edge labeling.
        /// </summary>
        /// <param name="edgeLabeling">The edge labeling for this layout algorithm.</param>
        public virtual void b(BG edgeLabeling)
        {


            edgeLabels = edgeLabeling;
        }


        /// <summary>
        /// Sets the edge cost evaluator.
        /// </summary>
        /// <param name="edgeCosts">The edge cost evaluator for this layout algorithm.</param>
        public virtual void a(FL edgeCosts)
        {


            cdd = edgeCosts;
        }

        /// <summary>
        /// Sets the edge reversal evaluator.
        /// </summary>
        /// <param name="edgesToBeReversed">The edge reversal evaluator for this layout algorithm.</param>
        public virtual void a(Ba edgesToBeReversed)
        {


            cdc = edgesToBeReversed;
        }


        /// <summary>
        /// Set whether or not to find back feedback-set edges.
        /// </summary>
        public virtual void a(bool findingBackfeedEdges)
        {


            v = findingBackfeedEdges;
        }

        /// <summary>
        /// tR turns off a flag through c(false) and creates nodeEdgeMap. It then hands either the
        /// caller's node labels or a temporary map to c.
        /// </summary>
        public override void tR()
        {
            c(false);
            // nodeEdgeMap exists only while tR runs: it is created here and released at the end of
            // tR. Code that reads it, such as d, must run between those two points.
            nodeEdgeMap = w.YK();
            if (nodeLabels != null)
            {
                c(nodeLabels);
            }
            else
            {
                // When no node labels were supplied, a temporary map is made and passed to c. It
                // is then filled through bqo.M from the first edge of w and released right away,
                // so it never outlives this call.
                BG nodeLabeling = w.YM();
                c(nodeLabeling);
                bqo.M(nodeLabeling, w.YD().J, Fta.v);
                w.JP(nodeLabeling);
            }
            w.Jx(nodeEdgeMap);
        }

        /// <summary>
        /// The new modifier hides an inherited cdb. Code that reaches cdb through a base reference
        /// sees the base value, not 2.
        /// </summary>
        protected new static readonly int? cdb = 2;



        /// <summary>
        /// d gets its return value from bqx.d. After that it rewrites the edge labels in neworder
        /// and the values set through bqo.QV, and finally releases the working maps.
        /// </summary>
        protected override double d(zaldaNia.jalsaTro.Algorithms.Graph graph, int vertex, BG initial, BI[] nodes, BR isSourceRank, BR isTargetRank, BG neworder, Ba swappableNodes)
        {
            Fu nodesToIgnore = new Fu();

            // input is a temporary map on graph. bqx.d fills it, the loops below read it, and it
            // is released on graph just before the method returns.
            BG input = graph.YM();
            double reduction = -1;
            reduction = bqx.d(graph, nodes[0], nodes[1], initial, input, vertex, isSourceRank, isTargetRank, x, bqs);
            nodesToIgnore.i();

            // Every edge of w gets a label built from six integers, each looked up in input. Three
            // relate to the edge and three to its reverse, which bqo.gp returns.
            for (BF edgeCursor = w.YD(); edgeCursor.g; edgeCursor.x())
            {
                Fz edge = edgeCursor.J;
                Fz reverse = bqo.gp(edgeCursor.J);
                System.Text.StringBuilder label = new System.Text.StringBuilder();
                object first = bqq.t(edge);
                object second = H.t(edge);
                // A null lookup from bqq or H is counted as 0, so an edge without these entries
                // still gets a full six-part label.
                int firstValue = first == null ? 0 : input.G(first);
                int secondValue = second == null ? 0 : input.G(second);
                // The appending order is fixed: the edge's H and bqq values, then the bqp values
                // of the reverse and of the edge, then the reverse's bqq and H values. Each is
                // written with its own separator character.
                La.Bs(label, secondValue, '<');
                La.Bs(label, firstValue, '>');
                int edgeValue = input.G(bqp.t(edge));
                int reverseValue = input.G(bqp.t(reverse));
                La.Bs(label, reverseValue, '>');
                La.Bs(label, edgeValue, '<');
                first = bqq.t(reverse);
                second = H.t(reverse);
                firstValue = first == null ? 0 : input.G(first);
                secondValue = second == null ? 0 : input.G(second);
                La.Bs(label, firstValue, '<');
                La.Bs(label, secondValue, '>');
                // bqt collects a value computed from the label of each edge visited. The label
                // itself, after conversion by nc.g, becomes the edge's entry in neworder.
                bqt += LE.Q<System.Text.StringBuilder>(label, 'ȟ', 'Ȧ');
                neworder.t(edge, nc.g<object>(label, 'ǚ', 439));
                int value = input.G(bqr.t(edge));
                int offset = 0;
                // The Q offset is subtracted only when the edge's X node is not marked by bqo.gs
                // or bqo.gl.
                if (!IsMarkedNode(edge.X))
                {
                    offset = input.G(Q.t(edge));
                }
                // For example, with a bqr value of 5 and a Q value of 2, an edge from an unmarked
                // node gets 5 − 2 + 1 = 4. If its X node is marked, the offset stays 0 and the
                // edge gets 6.
                bqo.QV(edge, value - offset + 1);
            }

            // The second pass looks only at nodes for which bqo.gl holds. For each outgoing edge
            // there, it folds the partner's value into the node's edge and merges labels into the
            // neighbouring edge.
            for (Bt nodeCursor = w.Ya(); nodeCursor.g; nodeCursor.x())
            {
                BI node = nodeCursor.X;
                if (!bqo.gl(node))
                {
                    continue;
                }
                for (BF outCursor = node.Qu(); outCursor.g; outCursor.x())
                {
                    Fz edge = bqo.gp(outCursor.J);
                    // An edge is skipped when edgeLabels.H rejects it, when it has no partner, or
                    // when the partner's input value is zero or negative. Such edges keep their
                    // labels unchanged.
                    if (!edgeLabels.H(edge))
                    {
                        continue;
                    }
                    Fz nodeEdge = (Fz)nodeEdgeMap.t(node);
                    Fz partner = (Fz)partnerEdges.t(edge);
                    if (partner == null)
                    {
                        continue;
                    }
                    int partnerValue = input.G(partner);
                    if (partnerValue <= 0)
                    {
                        continue;
                    }
                    // The partner's value is added to the current bqo.go value of the edge stored
                    // for this node. Three qualifying edges with partner values 2, 3 and 4
                    // therefore raise it by 9 in total.
                    bqo.QV(nodeEdge, bqo.go(nodeEdge) + partnerValue);
                    Fz edgeReverse = bqo.gp(edge);
                    string s = (string)neworder.t(edge);
                    string s2 = (string)neworder.t(edgeReverse);
                    // The neighbour is the edge reached from a cursor that starts at edgeReverse
                    // on this node and moves one step through dI.
                    BF neighbourCursor = node.r(edgeReverse);
                    neighbourCursor.dI();
                    Fz neighbour = neighbourCursor.J;
                    Fz neighbourReverse = bqo.gp(neighbourCursor.J);
                    string s3 = (string)neworder.t(neighbour);
                    string s4 = (string)neworder.t(neighbourReverse);
                    // The neighbour's label gets the edge's label combined with its own, and the
                    // neighbour's reverse gets its own label combined with edgeReverse's. The edge
                    // and its reverse are then emptied, so each label survives only in its merged
                    // form.
                    neworder.t(neighbour, FnW.k<string, string>(s, s3, '̞', 856));
                    neworder.t(neighbourReverse, FnW.k<string, string>(s4, s2, 'í', 171));
                    neworder.t(edge, string.Empty);
                    neworder.t(edgeReverse, string.Empty);
                }
            }

            bqt /= 2;
            // The working maps are released here, after both loops, because every lookup in the
            // loops depends on them.
            w.JP(bqr);
            w.JP(Q);
            w.JP(bqp);
            w.JP(H);
            w.JP(bqq);
            w.JP(partnerEdges);
            graph.JP(input);
            return reduction;
        }

        /// <summary>
        /// A node counts as marked if either bqo.gs or bqo.gl holds for it. Marked nodes cause the
        /// Q offset to be skipped in the first loop of d.
        /// </summary>
        private bool IsMarkedNode(BI node)
        {
            return bqo.gs(node) || bqo.gl(node);
        }

        /// <summary>
        /// UnitCost is the fallback cost evaluator and returns 1 for every object, including null.
        /// </summary>
        private sealed class UnitCost : Wo
        {
            public override int G(object edge)
            {
                return 1;
            }
        }
    }
    /// <summary>
    /// Ftq collects edges in m, along with an integer goodness w and a nullable limit d.
    /// </summary>
    internal sealed class Ftq
    {
        private Bv m;
        private int w;
        /// <summary>
        /// The limit starts at 10, and a(int?) may set it to null.
        /// </summary>
        private System.Nullable<int> d = 10;
        /// <summary>
        /// Return the limit of the goodness value.
        /// </summary>
        /// <returns> Returns the limit.
        /// </returns>
        public System.Nullable<int> b()
        {
            return this.d;
        }

        /// <summary>
        /// setting the limit of the goodness value.
        /// </summary>
        /// <param name="limit"> The limit to set.
        /// </param>
        public void a(System.Nullable<int> limit)
        {
            this.d = limit;
        }

        /// <summary>
        /// Returns the goodness value.
        /// </summary>
        /// <returns> Returns the goodness.
        /// </returns>
        public int a()
        {
            return w;
        }

        /// <summary>
        /// Set the goodness to the value.
        /// </summary>
        /// <param name="goodness"> The goodness to set.
        /// </param>
        public void a(int goodness)
        {
            w = goodness;
        }

        /// <summary>
        /// Constructs a new empty representative.
        /// </summary>
        public Ftq()
        {
            m = new Bv();
        }

        /// <summary>
        /// Adds an edge.
        /// </summary>
        public void a(Fz edge)
        {
            m.Add(edge);
        }
        public BF O()
        {
            return m.O();
        }

        /// <summary>
        /// The number of dummy nodes: nodeCount-2
        /// </summary>
        public int i()
        {
            // i() returns the size of the edge list minus 2: five entries give 3, two give 0, and
            // an empty list gives −2.
            return m.D - 2;
        }


        /// <summary>
        /// The text lists the edges separated by spaces, then "=", the goodness and the limit in
        /// brackets, as in "e1 e2 =3[10]". A null limit prints as "[]".
        /// </summary>
        public override string ToString()
        {
            string cos = string.Empty;
            BF _local = O();
            while (_local.g)
            {
                cos = cos + _local.J + " ";
                _local.x();
            }
            return cos + "=" + w + "[" + d + "]";
        }
    }
}
namespace n
{
    /// <summary>
    /// FtE is an Ftc whose edge costs come from the face structure. Edges that belong to the extra
    /// edge lists of face nodes make their reverses very costly.
    /// </summary>
    internal sealed class FtE : Ftc
    {
        /// <summary>
        /// The positions and faces must both be set before tR runs, because CollectEdges reads both
        /// of them.
        /// </summary>
        public void a(FtJ positions1)
        {
            positions = positions1;
        }
        private FtJ positions;
        public void a(FtP faceList1)
        {
            faces = faceList1;
        }
        private FtP faces;

        /// <summary>
        /// tR builds a cost map on bqo.p(), installs it as the edge cost evaluator, runs the base
        /// pass, and releases the map afterwards.
        /// </summary>
        public override void tR()
        {
            BG coeffs = bqo.p().YM();
            BF edges = bqo.p().YD();
            while (edges.g)
            {
                Fz edge = edges.J;
                // Every edge first gets the baseline cost of 1.
                coeffs.G(edge, 1);
                edges.x();
            }

            BF cutEdges = CollectEdges().O();
            while (cutEdges.g)
            {
                Fz node = cutEdges.J;
                // The reverse of each collected edge is raised to 50000. Giving the same reverse
                // twice makes no difference, because the value is set, not added.
                coeffs.G(bqo.gp(node), 50000);
                cutEdges.x();
            }

            // The cost map is passed as the FL evaluator, replacing UnitCost or any earlier
            // evaluator, so base.tR sees these costs.
            a((FL)coeffs);
            base.tR();
            // The map is released after base.tR returns. cdd still refers to it, so it must not be
            // read as costs after this point.
            bqo.p().JP(coeffs);
        }



        /// <summary>
        /// CollectEdges starts at the root face and visits the face tree through FtD.Y, which uses
        /// M. It returns the edges that the visitor gathered, in visiting order.
        /// </summary>
        private Bv CollectEdges()
        {
            EdgeCollector collector = new EdgeCollector(this);
            FtD.Y(collector, faces);
            return collector.edges;
        }

        /// <summary>
        /// EdgeCollector is the visitor used by CollectEdges. It reads the positions object of the
        /// FtE that created it.
        /// </summary>
        private sealed class EdgeCollector : Fts
        {
            internal Bv edges;
            private readonly FtE owner;

            public EdgeCollector(FtE owner)
            {
                this.owner = owner;
                edges = new Bv();
            }

            public void ge(Ftu face)
            {
                // Faces for which ix() or iw() holds add nothing.
                if (face.ix() || face.iw())
                {
                    return;
                }
                // Every other face is treated as an FtR. The extra edge list that positions keeps
                // for the face's node (Is) is appended in full.
                BI node = ((FtR)face).a();
                BF cursor = owner.positions.Is(node).O();
                while (cursor.g)
                {
                    edges.Add(cursor.J);
                    cursor.x();
                }
            }
        }
    }
}
namespace n
{
    /// <summary>
    /// FtR is a face in the face tree that may be embedded in a node K. It gets its parent and edge
    /// list from the Ftz base.
    /// </summary>
    internal sealed class FtR : Ftz
    {
        /// <summary>
        /// The node this face is attached to or null if this is not a face embedded in a node </summary>
        protected BI K;

        /// <summary>
        /// The default constructor makes a face with no parent, no edge list and no node.
        /// </summary>
        public FtR() : this((FtR)null, (Fo)null, (BI)null)
        {
        }

        /// <summary>
        /// Creates a new face.
        /// </summary>
        public FtR(FtR b, Fo c, BI d) : base(b, c)
        {
            // The node is only stored here. Registering this face as a node's master face is done
            // by FtP.i.
            K = d;
        }
        /// <summary>
        /// Returns the embedding node of this face, null if this face isn't embedded into a node!
        /// </summary>
        public BI a()
        {
            return K;
        }

        /// <summary>
        /// Sets the embedding node of this face </summary>
        public void a(BI b)
        {
            K = b;
        }

        /// <summary>
        /// Returns a debug string </summary>
        public override string ToString()
        {
            // The debug text shows the embedding node and the depth j that the base class keeps.
            return "\n\nNode: " + K + "\nDepth: " + j;
        }
    }
}
namespace n
{
    /// <summary>
    /// FtJ stores per-edge and per-node records for graph cdf, both created lazily in two graph
    /// maps. It reads and splits faces through the embedding K, and for several calls it casts K to
    /// FGt.
    /// </summary>
    internal sealed class FtJ
    {
        /// <summary>
        /// nextEdgeProvider lets FGt ask this object for the next edge around a face, which IB(Fz)
        /// answers.
        /// </summary>
        private readonly FIB nextEdgeProvider;
        internal zaldaNia.jalsaTro.Algorithms.Graph cdf;
        internal Fan K;
        private FtP faces;
        private Ba nodeData;
        private BG edgeData;

        /// <summary>
        /// The node map and edge map are created on b here. They stay allocated until L is called.
        /// </summary>
        public FtJ(WW b, FtP c)
        {
            this.nextEdgeProvider = new NextEdgeProvider(this);
            this.cdf = b;
            this.faces = c;
            this.nodeData = b.YK();
            this.edgeData = b.YM();
        }

        public Fan l()
        {
            return this.K;
        }

        public void a(Fan b)
        {
            this.K = b;
        }

        /// <summary>
        /// L releases both record maps. After this call, no edge or node accessor of this object
        /// should be used.
        /// </summary>
        public void L()
        {
            this.cdf.Jx(this.nodeData);
            this.cdf.JP(this.edgeData);
        }

        public FtP e()
        {
            return this.faces;
        }

        public zaldaNia.jalsaTro.Algorithms.Graph d()
        {
            return this.cdf;
        }

        /// <summary>
        /// The same K.GM test decides, in the getters below, whether an edge is first redirected
        /// through K.Gn.
        /// </summary>
        public bool Y(Fz b)
        {
            return this.K.GM(b);
        }

        public void pd(Fz b, bool c)
        {
            ((FGt)this.K).tU(b, c);
        }

        public FtY O(Fz b)
        {
            return this.K.GG(b);
        }

        public Fz BA(Fz b)
        {
            return this.K.Gn(b);
        }

        public void pB(Fz b, Fz c)
        {
            this.K.J(b, c);
        }

        public FtK O()
        {
            return ((FGt)this.K).G();
        }

        public void Sg()
        {
            ((FGt)this.K).a(this.nextEdgeProvider);
        }

        /// <summary>
        /// The edge-list flag is set to match whether c is null, and c is stored in the payload
        /// slot. pt(Fz,Fz) and pB(Fz,Bv) write to that same slot.
        /// </summary>
        public void pm(Fz b, Bv c)
        {
            if (c != null)
                this.pm(b, true);
            else
                this.pm(b, false);
            this.GetEdgeData(b).payload = (object)c;
        }

        /// <summary>
        /// The getters redirect b through K.Gn when K.GM holds, but the setters store on the edge
        /// exactly as given. Values meant for these getters must therefore be stored on the
        /// redirected edge.
        /// </summary>
        public Bv BY(Fz b)
        {
            if (this.K.GM(b))
                b = this.K.Gn(b);
            if (!this.Is(b))
                return (Bv)null;
            // Because the payload slot is shared, pm(e, list) followed by pt(e, other) leaves the
            // edge-list flag true while the payload holds an Fz. BY then returns null because of
            // the as cast.
            return this.GetEdgeData(b).payload as Bv;
        }

        public void pd(Fz b, Fz c)
        {
            this.GetEdgeData(b).associatedEdge = c;
        }

        public Fz BO(Fz b)
        {
            if (this.K.GM(b))
                b = this.K.Gn(b);
            return this.GetEdgeData(b).associatedEdge;
        }

        /// <summary>
        /// BT follows the associated edge and returns that edge's list. It returns null if there is
        /// no associated edge.
        /// </summary>
        public Bv BT(Fz b)
        {
            if (this.K.GM(b))
                b = this.K.Gn(b);
            Fz fz = this.BO(b);
            if (fz != null)
                return this.BY(fz);
            else
                return (Bv)null;
        }

        /// <summary>
        /// BJ and BS return the edge in the list cell after (O) or before (d) the cell stored for
        /// the edge. They return null when the edge has no cell or the neighbour cell is missing.
        /// </summary>
        public Fz BJ(Fz b)
        {
            if (this.K.GM(b))
                b = this.K.Gn(b);
            Fv fv = this.GetEdgeData(b).listCell;
            if (fv == null)
                return (Fz)null;
            fv = fv.O();
            if (fv != null)
                return (Fz)fv.n;
            else
                return (Fz)null;
        }

        public Fz BS(Fz b)
        {
            if (this.K.GM(b))
                b = this.K.Gn(b);
            Fv fv = this.GetEdgeData(b).listCell;
            if (fv == null)
                return (Fz)null;
            fv = fv.d();
            if (fv != null)
                return (Fz)fv.n;
            else
                return (Fz)null;
        }

        public void pm(Fz b, Fz c)
        {
            this.GetEdgeData(b).referenceEdge = c;
        }

        public Fz Ic(Fz b)
        {
            if (this.K.GM(b))
                b = this.K.Gn(b);
            return this.GetEdgeData(b).referenceEdge;
        }

        public void pm(Fz b, Fv c)
        {
            this.GetEdgeData(b).listCell = c;
        }

        public Fv Id(Fz b)
        {
            return this.GetEdgeData(b).listCell;
        }

        /// <summary>
        /// BP creates a new edge in cdf from b's y node to its X node, links it to b through K.J,
        /// registers it with K.GJ, and returns it.
        /// </summary>
        public Fz BP(Fz b)
        {
            Fz fz1 = this.K.Gn(b);
            Fz fz2 = this.cdf.q(b.y, b.X);
            this.K.J(b, fz2);
            this.K.GJ(fz2);
            return fz2;
        }

        /// <summary>
        /// IB(Fz) chooses a list at b's y node by comparing faces. If the master face of y equals
        /// iv() of X's master face, it uses y's inner list, and otherwise its outer list.
        /// </summary>
        public Fz IB(Fz b)
        {
            Ftz ftz1 = this.faces.a(b.y);
            Ftz ftz2 = this.faces.a(b.X);
            Fz fz1 = this.K.Gn(b);
            Bv bv;
            if (ftz1 == ftz2.iv())
                bv = this.Ip(b.y);
            else
                bv = this.Ic(b.y);
            // The result is the entry in the cell after the cell that holds K.Gn(b). The partner
            // edge must therefore already be in the chosen list.
            Fz fz2 = (Fz)bv.xi(bv.xS(fz1)).n;
            return fz2;
        }

        public void Bi(Fz b)
        {
            this.GetEdgeData(b).firstMark = true;
        }

        public bool Im(Fz b)
        {
            return this.GetEdgeData(b).firstMark;
        }

        public void Bw(Fz b)
        {
            this.GetEdgeData(b).secondMark = true;
        }

        public bool Bv(Fz b)
        {
            return this.GetEdgeData(b).secondMark;
        }

        public void It(Fz b)
        {
            this.GetEdgeData(b).thirdMark = true;
        }

        public bool IQ(Fz b)
        {
            return this.GetEdgeData(b).thirdMark;
        }

        public void Bz(Fz b)
        {
            this.GetEdgeData(b).fourthMark = true;
        }

        public bool Ip(Fz b)
        {
            return this.GetEdgeData(b).fourthMark;
        }

        public void Ag(Fz b)
        {
            this.GetEdgeData(b).fifthMark = true;
        }

        public bool AB(Fz b)
        {
            return this.GetEdgeData(b).fifthMark;
        }

        public void pm(Fz b, bool c)
        {
            this.GetEdgeData(b).hasEdgeList = c;
        }

        public bool Is(Fz b)
        {
            return this.GetEdgeData(b).hasEdgeList;
        }

        public void pB(Fz b, bool c)
        {
            this.GetEdgeData(b).hasLinkedEdge = c;
        }

        public bool AA(Fz b)
        {
            return this.GetEdgeData(b).hasLinkedEdge;
        }

        /// <summary>
        /// pt(Fz,Fz) sets the linked-edge flag from whether c is null and stores c in the shared
        /// payload slot.
        /// </summary>
        public void pt(Fz b, Fz c)
        {
            if (c != null)
                this.GetEdgeData(b).hasLinkedEdge = true;
            else
                this.GetEdgeData(b).hasLinkedEdge = false;
            this.GetEdgeData(b).payload = (object)c;
        }

        /// <summary>
        /// IW returns null when the flag is off. It also returns null when the payload currently
        /// holds something other than an Fz.
        /// </summary>
        public Fz IW(Fz b)
        {
            if (!this.GetEdgeData(b).hasLinkedEdge)
                return (Fz)null;
            return this.GetEdgeData(b).payload as Fz;
        }

        public void pt(Fz b, bool c)
        {
            this.GetEdgeData(b).hasSecondList = c;
        }

        public bool AY(Fz b)
        {
            return this.GetEdgeData(b).hasSecondList;
        }

        /// <summary>
        /// pB(Fz,Bv) sets the second-list flag from whether c is null and stores c in the same
        /// shared payload slot.
        /// </summary>
        public void pB(Fz b, Bv c)
        {
            if (c != null)
                this.GetEdgeData(b).hasSecondList = true;
            else
                this.GetEdgeData(b).hasSecondList = false;
            this.GetEdgeData(b).payload = (object)c;
        }

        public Bv Ak(Fz b)
        {
            if (!this.GetEdgeData(b).hasSecondList)
                return (Bv)null;
            return this.GetEdgeData(b).payload as Bv;
        }

        /// <summary>
        /// The counter starts at 0 in a new record and is not bounded, so it can go negative if Io
        /// is called more often than AH.
        /// </summary>
        public void AH(Fz b)
        {
            this.GetEdgeData(b).counter = this.GetEdgeData(b).counter + 1;
        }

        public void Io(Fz b)
        {
            this.GetEdgeData(b).counter = this.GetEdgeData(b).counter - 1;
        }

        public void pm(Fz b, int c)
        {
            this.GetEdgeData(b).counter = c;
        }

        public int IF(Fz b)
        {
            return this.GetEdgeData(b).counter;
        }

        /// <summary>
        /// Any read creates a record if none exists. The flags then read false, the references null
        /// and the counter 0.
        /// </summary>
        private FtJ.EdgeData GetEdgeData(Fz b)
        {
            FtJ.EdgeData data = (FtJ.EdgeData)this.edgeData.t((object)b);
            if (data == null)
            {
                data = this.CreateEdgeData();
                this.edgeData.t((object)b, (object)data);
            }
            return data;
        }

        private FtJ.EdgeData CreateEdgeData()
        {
            return new FtJ.EdgeData();
        }

        public Bv Ic(BI b)
        {
            return this.GetNodeData(b).outerEdges;
        }

        public void pB(BI b, Bv c)
        {
            this.GetNodeData(b).outerEdges = c;
        }

        /// <summary>
        /// The node list edits work on the outer list (Ic) or, in the matching methods further
        /// down, the inner list (Ip). Each finds c's cell with xS, so c must already be in the
        /// list.
        /// </summary>
        public void pB(BI b, Fz c)
        {
            Bv bv = this.Ic(b);
            bv.Remove((object)c);
        }

        /// <summary>
        /// J and D insert f next to c's cell, using Bv.x and Bv.v respectively.
        /// </summary>
        public void J(BI b, Fz c, Fz f)
        {
            Bv bv = this.Ic(b);
            bv.x(f, bv.xS(c));
        }

        public void D(BI b, Fz c, Fz f)
        {
            Bv bv = this.Ic(b);
            bv.v(f, bv.xS(c));
        }

        /// <summary>
        /// BV inserts f with x and then removes c, so f ends up where c stood. E does the same on
        /// the inner list.
        /// </summary>
        public void BV(BI b, Fz c, Fz f)
        {
            Bv bv = this.Ic(b);
            bv.x(f, bv.xS(c));
            bv.Remove((object)c);
        }

        public Bv Ip(BI b)
        {
            return this.GetNodeData(b).innerEdges;
        }

        public void pm(BI b, Bv c)
        {
            this.GetNodeData(b).innerEdges = c;
        }

        public void pm(BI b, Fz c)
        {
            Bv bv = this.Ip(b);
            bv.Remove((object)c);
        }

        public void C(BI b, Fz c, Fz f)
        {
            Bv bv = this.Ip(b);
            bv.x(f, bv.xS(c));
        }

        public void M(BI b, Fz c, Fz f)
        {
            Bv bv = this.Ip(b);
            bv.v(f, bv.xS(c));
        }

        public void E(BI b, Fz c, Fz f)
        {
            Bv bv = this.Ip(b);
            bv.x(f, bv.xS(c));
            bv.Remove((object)c);
        }

        /// <summary>
        /// A node's state is 0 when its record is created. IQ sets it to 1 and Io sets it to 2, and
        /// Im, IF and IW test for 1, 0 and 2.
        /// </summary>
        public void IQ(BI b)
        {
            this.GetNodeData(b).state = 1;
        }

        public bool Im(BI b)
        {
            return this.GetNodeData(b).state == 1;
        }

        public bool IF(BI b)
        {
            return this.GetNodeData(b).state == 0;
        }

        public void Io(BI b)
        {
            this.GetNodeData(b).state = 2;
        }

        public bool IW(BI b)
        {
            return this.GetNodeData(b).state == 2;
        }

        public int Id(BI b)
        {
            return this.GetNodeData(b).state;
        }

        public void pd(BI b, Bv c)
        {
            this.GetNodeData(b).extraEdges = c;
        }

        public Bv Is(BI b)
        {
            return this.GetNodeData(b).extraEdges;
        }

        /// <summary>
        /// A new node record starts with empty inner and outer lists, state 0 and a null extra
        /// list. Is(BI) returns null until pd(BI,Bv) stores a list.
        /// </summary>
        private FtJ.NodeData GetNodeData(BI b)
        {
            FtJ.NodeData data = (FtJ.NodeData)this.nodeData.t((object)b);
            if (data == null)
            {
                data = new FtJ.NodeData();
                data.innerEdges = new Bv();
                data.outerEdges = new Bv();
                data.state = 0;
                data.extraEdges = (Bv)null;
                this.nodeData.t((object)b, (object)data);
            }
            return data;
        }

        /// <summary>
        /// SP rebuilds the inner and outer lists of every node in cdf.
        /// </summary>
        public void SP()
        {
            Bt bt = this.cdf.Ya();
            while (bt.g)
            {
                this.IB(bt.X);
                bt.x();
            }
        }

        /// <summary>
        /// IB(BI) clears both lists and sorts each outgoing edge of b by faces. If b's master face
        /// equals iv() of the target's master face, the edge goes to the inner list, and otherwise
        /// to the outer list.
        /// </summary>
        public void IB(BI b)
        {
            Bv bv1 = this.Ic(b);
            bv1.Clear();
            Bv bv2 = this.Ip(b);
            bv2.Clear();
            BF bf = b.Qu();
            while (bf.g)
            {
                BI bi = bf.J.y;
                Ftz ftz1 = this.faces.a(bi);
                Ftz ftz2 = this.faces.a(b);
                if (ftz2 == ftz1.iv())
                    bv2.U((object)bf.J);
                else
                    bv1.U((object)bf.J);
                bf.x();
            }
        }

        public void Sw()
        {
            Bt bt = this.cdf.Ya();
            while (bt.g)
            {
                this.It(bt.X);
                bt.x();
            }
        }

        /// <summary>
        /// It concatenates the inner list and then the outer list, and passes a dAt comparer built
        /// from that order to b.wM. The edge order at b therefore follows list position.
        /// </summary>
        public void It(BI b)
        {
            Bv bv = new Bv();
            bv.B((Fc)this.Ip(b).O());
            bv.B((Fc)this.Ic(b).O());
            b.wM(new FtJ.dAt(bv));
        }

        /// <summary>
        /// The face b is removed from K.M. Two faces are then built through Bn, starting at c and
        /// at BA(c), and both use one flag array sized to cdf.Q.
        /// </summary>
        public FtY[] pm(FtY b, Fz c)
        {
            this.K.M.Remove((object)b);
            FtY[] fyArray = new FtY[2];
            bool[] flagArray = new bool[this.cdf.Q];
            fyArray[0] = ((FGt)this.K).Bn(c, this.nextEdgeProvider, flagArray);
            fyArray[1] = ((FGt)this.K).Bn(this.BA(c), this.nextEdgeProvider, flagArray);
            return fyArray;
        }

        /// <summary>
        /// BV splits face b at edge c around node f. It uses f's outer list to find the edges on
        /// either side, then attaches them to the face on the far side before calling pm.
        /// </summary>
        public FtY[] BV(FtY b, Fz c, BI f)
        {
            Fz fz1 = c;
            // c is turned around with BA when its y node is f, so that the lookup in f's outer
            // list uses the partner.
            if (c.y == f)
                fz1 = this.BA(c);
            Bv bv = this.Ic(f);
            Fv fv1 = bv.xS(fz1);
            // fz2 is the partner of the edge in the cell after fz1, and fz3 is the edge three
            // cells after fz1. With the order fz1, a, b, c, that gives fz2 = BA(a) and fz3 = c.
            Fv fv2 = bv.xi(fv1);
            Fz fz2 = this.BA((Fz)fv2.n);
            Fv fv3 = bv.xi(bv.xi(fv2));
            Fz fz3 = (Fz)fv3.n;
            Fz fz4 = (Fz)null;
            BF bf = b.Y();
            while (bf.g)
            {
                fz4 = bf.J;
                // The search looks in b for the edge whose X node is fz3's y node and whose y node
                // is fz2's X node.
                if (fz4.X == fz3.y && fz4.y == fz2.X)
                    break;
                bf.x();
            }
            if (fz4 == null)
                Wu.N<System.IO.TextWriter, string>(oM.J(150, '\u00A0'), "Error in splitFace!", 111, '\x000E');
            fz4 = this.BA(fz4);
            FtY fty = this.O(fz4);
            // The face of the found edge's partner gets fz2 and fz3 through A. Both edges are then
            // assigned to that face through tU before b is replaced.
            fty.A(fz4, fz2, fz3);
            ((FGt)this.K).tU(fz2, fty);
            ((FGt)this.K).tU(fz3, fty);
            return this.pm(b, c);
        }

        /// <summary>
        /// SH writes each node and its outgoing edges to a text writer.
        /// </summary>
        public void SH()
        {
            Bt bt = this.cdf.Ya();
            while (bt.g)
            {
                BI bi = bt.X;
                Wu.N<System.IO.TextWriter, string>(oM.J(290, 'Ĕ'), "\nNode [" + bi + "]: ", 909, 'Ϭ');
                BF bf = bi.Qu();
                while (bf.g)
                {
                    oM.J(760, 'ˎ').WriteLine("\t" + (object)bf.J);
                    bf.x();
                }
                bt.x();
            }
        }

        /// <summary>
        /// SV writes each node's inner and outer edge lists, with the associated edge of each
        /// entry.
        /// </summary>
        public void SV()
        {
            Wu.N<System.IO.TextWriter, string>(oM.J(679, 'ʑ'), "\nEdgeorders: \n-----------", 823, '͖');
            Bt bt = this.cdf.Ya();
            while (bt.g)
            {
                BI bi = bt.X;
                Wu.N<System.IO.TextWriter, string>(oM.J(406, 'Ơ'), "\nNode [" + bi + "]: ", 515, 'ɢ');
                oM.J(787, '̥').WriteLine("Inner edges: ");
                this.PrintEdges(this.Ip(bi));
                Console.Out.WriteLine("Outer edges: ");
                this.PrintEdges(this.Ic(bi));
                bt.x();
            }
        }

        /// <summary>
        /// Sb writes each node's outgoing edges, each paired with its associated edge from BO.
        /// </summary>
        public void Sb()
        {
            Bt bt = this.cdf.Ya();
            while (bt.g)
            {
                BI bi = bt.X;
                Wu.N<System.IO.TextWriter, string>(oM.J(848, 'ͦ'), "\nNode [" + bi + "]: ", 758, 'ʗ');
                Wu.N<System.IO.TextWriter, string>(oM.J(314, 'Č'), "Outedges: ", 572, 'ɝ');
                BF bf = bi.Qu();
                while (bf.g)
                {
                    oM.J(467, 'ǥ').WriteLine("\t" + (object)bf.J + "\t" + this.BO(bf.J));
                    bf.x();
                }
                bt.x();
            }
        }

        private void PrintEdges(Bv b)
        {
            BF bf = b.O();
            while (bf.g)
            {
                oM.J(240, 'Æ').WriteLine((object)bf.J + "\t" + this.BO(bf.J));
                bf.x();
            }
        }

        /// <summary>
        /// Sj writes every face returned by the FGt face cursor, using hd().
        /// </summary>
        public void Sj()
        {
            Wu.N<System.IO.TextWriter, string>(oM.J(128, '¶'), "\nFaces: \n------", 845, '̬');
            FtK ftK = ((FGt)this.K).G();
            while (ftK.g)
            {
                oM.J(306, 'Ą').WriteLine((object)ftK.hd());
                ftK.x();
            }
        }
        /// <summary>
        /// NextEdgeProvider forwards each request to IB(Fz) on the FtJ that owns it.
        /// </summary>
        private sealed class NextEdgeProvider : FIB
        {
            private readonly FtJ owner;

            public NextEdgeProvider(FtJ b)
            {
                this.owner = b;
            }

            public Fz Fn(Fz b)
            {
                return this.owner.IB(b);
            }
        }


        /// <summary>
        /// EdgeData is the record for one edge. Its single payload slot is shared by the edge-list,
        /// linked-edge and second-list setters.
        /// </summary>
        private sealed class EdgeData : FGt.dVc
        {

            internal object payload;
            internal Fz associatedEdge;
            internal Fz referenceEdge;
            internal Fv listCell;
            internal bool firstMark;
            internal bool secondMark;
            internal bool thirdMark;
            internal bool fourthMark;
            internal bool fifthMark;
            internal bool hasEdgeList;
            internal bool hasLinkedEdge;
            internal bool hasSecondList;
            internal int counter;
        }


        /// <summary>
        /// NodeData is the record for one node, holding its state and its outer, inner and extra
        /// edge lists.
        /// </summary>
        private sealed class NodeData
        {
            internal int state;
            internal Bv outerEdges;
            internal Bv innerEdges;
            internal Bv extraEdges;
        }
        /// <summary>
        /// dAt orders edges by their position in a fixed list given at construction.
        /// </summary>
        internal sealed class dAt : System.Collections.IComparer
        {

            private Bv order;

            internal dAt(Bv b)
            {
                this.order = b;
            }

            /// <summary>
            /// Compare passes the IndexOf position of each edge in the list to FP.q, so the result
            /// depends only on where the two edges stand in that list.
            /// </summary>
            public int Compare(object b, object c)
            {
                Fz fz1 = (Fz)b;
                Fz fz2 = (Fz)c;
                return FP.q(this.order.IndexOf(fz1), this.order.IndexOf(fz2));
            }

            /// <summary>
            /// G loops over a switch on state until case 0 or 4 returns result. Several next states
            /// are read from static tables, so the tables, together with c and f, decide whether
            /// b.InnerText or null is returned.
            /// </summary>
            internal static string G<T0>(T0 b, short c, short f) where T0 : System.Xml.XmlNode
            {
                object result = null;
                int square = 0;
                int attempt = 0;
                byte[] first = Faa.dAz.Kg;
                byte[] second = KD.pq.Ku;
                int[] third = Fth.Kw;
                int state = 5;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                        case 4:
                            return (string)result;
                        case 1:
                            state = ((f ^ c) - 15 ^ attempt) == 0 ? first[70] - 214 : 9;
                            break;
                        case 3:
                        case 8:
                        case 11:
                            result = b.InnerText;
                            state = second[147] - second[140];
                            break;
                        case 5:
                            attempt = 0;
                            state = 1;
                            break;
                        case 6:
                            state = third[199] - 6785;
                            break;
                        case 7:
                            state = square % 2 != 0 ? 1 : 0;
                            break;
                        case 9:
                            result = null;
                            state = 10;
                            break;
                        case 10:
                            attempt++;
                            square = f * f;
                            square = f + square;
                            state = 7;
                            break;
                        default:
                            state = 5;
                            break;
                    }
                }
            }
        }
    }
}
namespace n
{
    /// <summary>
    /// The faceIterator - also as list used to store all faces of a graph.
    /// </summary>
    internal sealed class FtP : FaR
    {
        /// <summary>
        /// The graph of this faceList.
        /// </summary>
        protected zaldaNia.jalsaTro.Algorithms.Graph Q;

        /// <summary>
        /// The map storing the master face of each node.
        /// </summary>
        protected Wt E;


        /// <summary>
        /// Constructs a empty faceList
        /// </summary>
        public FtP()
        {
            // The node-to-master-face map starts empty. The graph Q remains unset unless it is set
            // through a(Graph).
            E = new WI();
        }

        /// <summary>
        /// Constructs a empty faceList with storing space for graph b.
        /// </summary>
        /// <param name="b"> The graph. </param>
        public FtP(zaldaNia.jalsaTro.Algorithms.Graph b) : this()
        {
            this.a(b);
        }

        public void f()
        {
        }

        /// <summary>
        /// Creates a new face as leaf on father, embedded in node c.
        /// </summary>
        public FtR pQ(FtR b, BI c)
        {
            return this.i(b, (Fo)null, c);
        }

        /// <summary>
        /// Creates a new face as leaf on father and registers it as master face of the embedding node.
        /// </summary>
        public FtR i(FtR father, Fo newFacesPassEdges, BI nodeToEmbeddIn)
        {
            // A new face becomes the master face of its node only when the node is not null. A
            // later face for the same node replaces the earlier one in E.
            FtR facesLeaf = new FtR(father, newFacesPassEdges, nodeToEmbeddIn);
            if (nodeToEmbeddIn != null)
                this.pQ(nodeToEmbeddIn, facesLeaf);
            return facesLeaf;
        }

        /// <summary>
        /// Clears the first face.
        /// </summary>
        public void O()
        {
            // O only clears the first face. Master-face entries in E are kept.
            cdw = (FtR)null;
        }

        public void G()
        {
            return;
        }

        /// <summary>
        /// Sets the graph of this faceList.
        /// </summary>
        /// <param name="graph1"> The graph to set. </param>
        public void a(zaldaNia.jalsaTro.Algorithms.Graph graph1)
        {
            Q = graph1;
        }

        /// <summary>
        /// Set the first face in the faceList to b.
        /// </summary>
        /// <param name="b"> The new first face. </param>
        public void Ix(FtR b)
        {
            // Passing null creates a fresh root face with no parent, no edges and no node, so the
            // list always ends up with a first face.
            if (b == null)
                cdw = this.i((FtR)null, (Fo)null, (BI)null);
            else
                cdw = b;
        }

        /// <summary>
        /// Add the node with his masterface in the faceList.
        /// </summary>
        /// <param name="b"> The node to add. </param>
        /// <param name="c"> The master face to add. </param>
        public void pQ(BI b, FtR c)
        {
            E.R(b, c);
        }

        /// <summary>
        /// Returns the master face of the node.
        /// </summary>
        /// <param name="b"> The node to find. </param>
        public FtR a(BI b)
        {
            // The stored object is cast to FtR when it is returned.
            return (FtR)E.dy(b);
        }

        /// <summary>
        /// Returns the node the face is embedded in.
        /// </summary>
        /// <param name="b"> The face. </param>
        public BI a(FtR b)
        {
            return b.a();
        }

        public override string ToString()
        {
            return Faa.Y((Ftx)this);
        }

        /// <summary>
        /// Removes the master faces of nodes that are no longer part of a graph.
        /// </summary>
        public void i()
        {
            // i walks the keys of the master-face map and removes the current entry through k.c()
            // when that node's K is null.
            Bs k = ((Bu)E.dj()).m();
            while (k.c)
            {
                BI node = (BI)k.d();
                if (node.K == null)
                    k.c();
            }
        }
    }
}
namespace n
{
    /// <summary>
    /// FtD runs visitors over a face tree, calling ge on each face with children taken from it().
    /// </summary>
    internal sealed class FtD
    {
        /// <summary>
        /// Visits the root and all its descendants with the visitor.
        /// </summary>
        /// <param name="a"> The visitor. </param>
        /// <param name="b"> The root node. </param>
        public static void T(Fts a, Ftu b)
        {
            // T adds children to the work list with U, while M adds them with i. With V taking the
            // next face each time, the two orders of visiting differ only in where the children
            // are placed.
            Fo c = new Fo();
            c.U((object)b);
            while (!c.y)
            {
                Ftu d = (Ftu)c.V();
                a.ge(d);
                Fc e = d.it();
                while (true)
                {
                    if (!e.g)
                    {
                        break;
                    }
                    c.U((object)(Ftu)e.S);
                    e.x();
                }
            }
        }
        /// <summary>
        /// Visits the root face of the list and all its descendants with the visitor.
        /// </summary>
        /// <param name="a"> The visitor. </param>
        /// <param name="b"> The face list. </param>
        public static void Y(Fts a, Ftx b)
        {
            // Y starts M at the root face that gy() returns.
            M(a, b.gy());
        }


        /// <summary>
        /// Visits the root and all its descendants with the visitor.
        /// </summary>
        /// <param name="a"> The visitor. </param>
        /// <param name="b"> The root node. </param>
        public static void M(Fts a, Ftu b)
        {
            Fo c = new Fo();
            c.i((object)b);
            while (!c.y)
            {
                Ftu d = (Ftu)c.V();
                a.ge(d);
                Fc e = d.it();
                while (true)
                {
                    if (!e.g)
                    {
                        break;
                    }
                    c.i((object)(Ftu)e.S);
                    e.x();
                }
            }
        }

        /// <summary>
        /// Visits all descendants of the root bottom-up and the root last with the visitor.
        /// </summary>
        /// <param name="a"> The visitor. </param>
        /// <param name="b"> The root node. </param>
        public static void u(Fts a, Ftu b)
        {
            // u recurses into every child before calling ge on the node, so each face is visited
            // after all of its descendants. The recursion depth equals the depth of the tree.
            Fc c = b.it();
            while (true)
            {
                if (c.g)
                {
                    Ftu d = (Ftu)c.S;
                    u(a, d);
                    c.x();
                }
                else
                {
                    a.ge(b);
                    return;
                }
            }
        }
        /// <summary>
        /// Visits the root face of the list and all its descendants bottom-up with the visitor.
        /// </summary>
        /// <param name="a"> The visitor. </param>
        /// <param name="b"> The face list. </param>
        public static void E(Fts a, Ftx b)
        {
            // E starts the bottom-up walk at the root face that gy() returns.
            u(a, b.gy());
        }
    }

}
