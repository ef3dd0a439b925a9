/*
 * Computes a force-directed layout in three coordinates and writes the first two back to the
 * graph. AU prepares one Geb record per node in bwz and an order array bxb. It then repeatedly
 * picks a node, sums random, gravity, edge and repulsion forces into one reused GFq, adapts that
 * node's step in R and moves it in N. R and N keep running totals up to date: B and a over all
 * steps, and h over all positions, so the stop test and the centre pull need no full pass. Nodes
 * under a parent whose R is 3 hold coordinates relative to that parent until ag adds the parent
 * position back; aJ then undoes the graph changes made for grouping.
 */
namespace t
{
    using System;
    using c = lN.YY.YR;
    using System.Runtime.CompilerServices;
    using zaldaNia.jalsaTro.Algorithms;

    public partial class FlG : NB
    {
        /// <summary>
        /// Key of a node map read from the graph; ar and eG test nodes against it with p().
        /// </summary>
        public static readonly object bws = "SPHERE_OF_ACTION_NODES";
        public static readonly object f = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
        /// <summary>
        /// Key of an edge map read in eG; a positive value stored for an edge replaces the default
        /// length bww for that edge.
        /// </summary>
        public static readonly object H = "OrganicLayouter.EDGE_LENGTH_DATA";
        /// <summary>
        /// Backs property m. At 1 it zeroes the random and gravity forces of nodes whose D is
        /// false, damps their steps in R, and makes eG take edge lengths from the current drawing.
        /// </summary>
        private sbyte bwt;
        /// <summary>
        /// Stop level: the main loop runs while the step total B exceeds bwu * bwu * n. For
        /// example, with bwu 0.5 and 100 nodes it stops once B reaches 25.
        /// </summary>
        private double bwu;
        private double bwv;
        /// <summary>
        /// Running sum of every node's step y. R subtracts the old step and adds the new one.
        /// </summary>
        private double B;
        /// <summary>
        /// Running sum of the squared steps, kept the same way as B; AddDepthGravity divides by it.
        /// </summary>
        private double a;
        /// <summary>
        /// Per-axis sums of all node positions. N adds every move to them, so dividing by
        /// bxb.Length gives the current mean position.
        /// </summary>
        private FlG.GFq h;
        private double bwx;
        private int X;
        private rt bwy;
        /// <summary>
        /// Per-node records indexed by the graph node's H. The repulsion loops scan only the first
        /// bxa entries.
        /// </summary>
        private FlG.Geb[] bwz;
        private int bxa;
        /// <summary>
        /// Visiting order with one entry per node. NextNode permutes it in place, and its length is
        /// the node count n used throughout.
        /// </summary>
        private FlG.Geb[] bxb;
        private sd J;
        private double bxe;
        private double bxf;
        private Fi bxg;
        private double bxh;
        private double I;
        /// <summary>
        /// Per-edge attraction weights indexed by edge.i, used for plain edges in AddEdgeForces.
        /// </summary>
        private double[] bxi;
        /// <summary>
        /// Per-edge repulsion weights indexed by edge.i, subtracted from attraction in
        /// AddEdgeForces.
        /// </summary>
        private double[] bxj;
        /// <summary>
        /// Backs property v. When true on an ungrouped graph, AU calls hider.m before the layout
        /// and hider.W after it.
        /// </summary>
        private bool P;
        private bool bxk;
        /// <summary>
        /// Grouping structure that supplies group edge lists and member lists; aJ releases it with
        /// HH and clears it.
        /// </summary>
        private ss d;
        /// <summary>
        /// Edges that aJ deletes from the graph if they are still present.
        /// </summary>
        private rK bxn;
        /// <summary>
        /// Edges that aJ reinserts and whose bend points it shifts by how far their group moved.
        /// </summary>
        private rK bxo;
        /// <summary>
        /// Group positions recorded before the layout, read by aJ to work out each group's offset.
        /// </summary>
        private rJ bxp;
        /// <summary>
        /// Per-edge kind indexed by edge.i. When null, every edge takes the untyped branch of the
        /// force methods.
        /// </summary>
        private sbyte[] bxq;
        private double k;
        private double bxr;
        private MX bxu;
        private int[] bxv;
        private sbyte bxw;
        private sbyte M = 1;
        private double O = 0.65;
        /// <summary>
        /// Default edge length, also the floor of a group's extent in UpdateGroupExtent and an
        /// offset in E.
        /// </summary>
        private double bww = 80.0;
        /// <summary>
        /// Multiplier on n squared in AU's iteration budget.
        /// </summary>
        private double U = 3.0;
        /// <summary>
        /// When true, the force methods measure between node borders: each node's radius B is
        /// subtracted from the centre distance.
        /// </summary>
        private bool g = true;
        private bool bxc = true;
        /// <summary>
        /// Time limit in milliseconds, compared with bxg.c() only every K iterations.
        /// </summary>
        private long bxd = 30000;
        private sbyte bxl = 1;
        private sbyte bxm = 1;
        /// <summary>
        /// Number of iterations between time checks in AU.
        /// </summary>
        private int K = 1000;
        private int bxs = 1;
        private int bxt = 1;
        private int Q = 1;
        private double pO = 0.2;

        // / <summary>
        // / Initializes a new instance of FlG with default settings.
        // / </summary>
        public FlG()
        {
            // The constructor sets the step threshold, the default for property o, and a GFN
            // wrapper registered through base.N.
            bwu = Vh.b(0.1, 1.0d, 176, 203);
            bxu = new Mt();
            base.N(new GFN(this));
            base.h = false;
            ((sK)base.I).b = sN.p;
        }

        public virtual int V
        {
            get { return this.bxm; }
            // Repulsion exponent bxm: 0, 1 and 2 select division by gap, gap squared and gap cubed
            // in the repulsion methods.
            set
            {
                // The range is checked on the int before the sbyte cast, so a value such as 300 is
                // rejected instead of wrapping.
                if (value > 2)
                {
                    throw new System.ArgumentException("Repulsion must lie within [0,2]");
                }

                if (value < 0)
                {
                    throw new System.ArgumentException("Repulsion must lie within [0,2]");
                }

                this.bxm = (sbyte)value;
            }
        }

        // / <summary>
        // / Gets or sets the attraction configuration.
        // / </summary>
        public virtual int F
        {
            get { return bxl; }
            // Attraction exponent bxl: 0, 1 and 2 select gap, gap squared and gap cubed times the
            // edge weight; AddAttractionForces receives it as an argument.
            set
            {
                if (value > 2)
                {
                    throw new System.ArgumentException("Attraction must lie within [0,2]");
                }

                if (value < 0)
                {
                    throw new System.ArgumentException("Attraction must lie within [0,2]");
                }

                this.bxl = (sbyte)value;
            }
        }

        public virtual MX o
        {
            get { return bxu; }
            set { bxu = value; }
        }

        public virtual double b
        {
            get { return this.pO; }
            set
            {
                // The negated test also rejects NaN, since every comparison with NaN is false.
                if (!(value >= 0d && value <= 1d))
                {
                    throw new System.ArgumentException(global::lN.YY.YR.b<object, object>(value, " not in [0,1]", 'õ', 234));
                }

                this.pO = value;
            }
        }

        public virtual FhG Mode
        {
            get { return (FhG)this.bxw; }
            set
            {
                // Exactly three values are accepted; any other throws with a message formatted by
                // YY.t.
                if (value == FhG.m || value == 0 || value == FhG.e)
                {
                    this.bxw = (sbyte)value;
                    return;
                }

                throw new System.ArgumentException(YY.t((sbyte)value, 'ϲ', 903));
            }
        }

        public virtual double G
        {
            get { return O; }
            set { O = value; }
        }

        public virtual double s
        {
            get { return bwu; }
            set { bwu = value; }
        }

        public virtual bool i
        {
            get { return bxk; }
            set { bxk = value; }
        }

        public virtual bool v
        {
            get { return P; }
            set { P = value; }
        }

        public virtual double T
        {
            get { return bxe; }
            set { bxe = value; }
        }

        public virtual FhM m
        {
            get { return (FhM)this.bwt; }
            set
            {
                // Any nonzero value also overwrites D with FhN.e, so a different D must be set
                // after m.
                this.bwt = (sbyte)value;
                if (this.bwt != 0)
                {
                    this.D = FhN.e;
                }
            }
        }

        public virtual FhN D
        {
            get { return (FhN)this.M; }
            set { this.M = (sbyte)value; }
        }

        // / <summary>
        // / Gets or sets the duration in milliseconds after which the processing
        // / stops regardless of convergence.
        // / </summary>
        // / <remarks>
        // / The default value is 30s.
        // / </remarks>
        public virtual long x
        {
            // Since the check runs only every K iterations, a run can pass this limit by up to one
            // batch of iterations.
            get { return bxd; }
            set { bxd = value; }
        }

        public virtual double c
        {
            get { return U; }
            set { U = value; }
        }

        public virtual int p
        {
            // The getter passes bww through ru.vx, while the setter stores the int directly.
            get { return ru.vx(bww); }
            set { bww = value; }
        }

        public virtual bool W
        {
            get { return g; }
            set { g = value; }
        }

        public override bool AJ(rt e)
        {
            // Every graph, including null, is accepted here; AU itself returns at once on null.
            return true;
        }

        // / <summary>
        // / Calculates an organic layout of the given graph.
        // / </summary>
        public override void AU(rt graph)
        {
            if (graph == null)
            {
                return;
            }

            bwy = graph;
            // The branch decides setup and teardown: grouped graphs are prepared by eA and
            // restored by aJ, others are prepared by q and optionally wrapped by hider.
            bool grouped = ss.YK(graph);
            FlZ hider = null;
            if (!grouped)
            {
                hider = new FlZ(graph);
                if (this.v)
                {
                    hider.m();
                }

                // If q rejects the graph, hider is restored right away because the finally blocks
                // below are never reached.
                if (!q(graph, null))
                {
                    if (this.v)
                    {
                        hider.W();
                    }

                    return;
                }
            }
            else if (!eA(graph))
            {
                return;
            }

            // The inner finally runs ag, so positions are written even after an abort. The outer
            // finally then undoes the grouping or hider changes, after those positions are in
            // place.
            try
            {
                FlG.GFq force = new FlG.GFq();
                long iteration = 0L;
                // The budget grows with the square of the node count. With U at 3 and 10 nodes it
                // is 3 * 100 + 20 * 10 = 500 before ru.vk and hK.Hj.o adjust it.
                long maxIterations = ru.vk(U * eP(bxb.Length) + 20 * bxb.Length);
                maxIterations = hK.Hj.o(maxIterations, 10000L, 164, 230);
                double threshold = bwu * bwu * bxb.Length;
                // Postfix decrement means the first time check happens on iteration K + 1, that is
                // the 1001st with the default, and every K + 1 after that.
                int countdown = K;
                try
                {
                    while (B > threshold && iteration < maxIterations)
                    {
                        // Masking keeps the int non-negative once iteration exceeds int.MaxValue,
                        // so NextNode's modulo arithmetic stays in range.
                        FlG.Geb node = NextNode((int)(iteration & 2147483647L));
                        if (countdown-- == 0)
                        {
                            if (bxg.c() > bxd)
                            {
                                // Raising iteration to the cap ends the loop after this node is
                                // processed, so the layout stops cleanly instead of by exception.
                                iteration = maxIterations;
                            }

                            // If this call throws AlgorithmAbortedException, the empty catch below
                            // ends the loop and the finally still writes positions.
                            AlgorithmAbortedException.j();
                            countdown = K;
                        }

                        // SetRandomForce assigns rather than adds, so it also clears what the
                        // previous node left in the shared force.
                        if (this.bwt != 1 || node.D)
                        {
                            SetRandomForce(node, force);
                            AddGravity(node, force);
                            AddDepthGravity(node, force);
                        }
                        else
                        {
                            // Nodes that may not move under mode 1 still need a zeroed force
                            // before edge and repulsion terms are added.
                            force.U = force.d = force.M = 0d;
                        }

                        // bxc picks between the weighted edge model (bxi, bxj) and the plain
                        // exponent model driven by bxl and bxm.
                        if (bxc)
                        {
                            AddEdgeForces(node, force);
                            AddRepulsionForces(node, force);
                        }
                        else
                        {
                            AddAttractionForces(bxl, node, force);
                            AddScaledRepulsionForces(bxm, node, force);
                        }

                        // The scalar passed to R and N is computed by Ft.b from the squared force
                        // components.
                        double length = Ft.b(force.U * force.U + force.d * force.d + force.M * force.M, 300, 314);
                        // R must run before N: R compares the new force with the previous force
                        // that N stored on the node, and N then overwrites it.
                        R(node, force, length);
                        N(node, force, length);
                        // Only grouped layouts track group extents and grow or shrink radii while
                        // iterating.
                        if (grouped)
                        {
                            UpdateGroupExtent(node);
                            UpdateRadius(node);
                        }

                        iteration++;
                    }
                }
                catch (AlgorithmAbortedException)
                {
                }
                finally
                {
                    ag();
                }
            }
            finally
            {
                if (grouped)
                {
                    this.aJ();
                }
                else if (this.v)
                {
                    hider.W();
                }
            }
        }

        /// <summary>
        /// Computes a group's radius from its children bottom-up. A child that is itself an
        /// expandable group, not flagged s and not of kind 3, gets its own radius first and stores
        /// it in A and B. Every other child contributes its current B.
        /// </summary>
        private double E(ss groupings, rB group)
        {
            rr info = groupings.N(group);
            double sum = 0d;
            FV cell = info.K;
            while (cell != null)
            {
                rB child = (rB)cell.b;
                FlG.Geb data = bwz[child.H];
                double radius;
                if (groupings.YG(child) && !groupings.N(child).s && data.R != 3)
                {
                    radius = E(groupings, child);
                    data.A = radius;
                    data.B = radius;
                }
                else
                {
                    radius = bwz[child.H].B;
                }

                // Each child adds three times its squared radius. For example, two children of
                // radius 10 give 600, and with info.I at 2 the average below becomes 600 / 3 =
                // 200.
                sum += radius * radius * 3.0;
                cell = cell.b();
            }

            // Dividing by info.I + 1 keeps the average finite for a group that reports zero
            // children.
            double average = sum / (info.I + 1);
            average = eQ(Ft.b(average, 462, 472) + bww * 0.9);

            // bww is added to the result, so even an empty group gets a radius of at least bww.
            return Ft.b(average * info.I, 747, 765) * 0.5 + bww;
        }

        private void aJ()
        {
            // Deletes helper edges left from grouping, but only those the graph still contains.
            if (bxn != null)
            {
                for (int index = 0; index < bxn.I; index++)
                {
                    FZ edge = (FZ)bxn.r(index);
                    if (bwy.tc(edge))
                    {
                        bwy.sD(edge);
                    }
                }
            }

            if (bxo != null)
            {
                for (int index = 0; index < bxo.I; index++)
                {
                    FZ edge = (FZ)bxo.r(index);
                    // Reinserts the edge, then moves every bend by the offset between the group's
                    // current position and the one recorded in bxp before the layout.
                    bwy.tI(edge);
                    YG path = bwy.tB(edge);
                    // Edges without bends need no shift.
                    if (path.yf() > 0)
                    {
                        rB group = bwz[edge.o.H].x.C;
                        FY current = bwy.YG(group);
                        FY previous = (FY)bxp.tZ(group);
                        double offsetX = current.bf - previous.bf;
                        double offsetY = current.bi - previous.bi;
                        for (int point = 0; point < path.yf(); point++)
                        {
                            FY location = path.yl(point);
                            path.y(point, location.bf + offsetX, location.bi + offsetY);
                        }
                    }
                }
            }

            // After the graph is restored, the temporary state is dropped and d is released, so
            // the instance holds no grouping data between runs.
            new Ne(null, new GFZ()).yA(bwy);
            bxn = null;
            bxv = null;
            bxq = null;
            if (d != null)
            {
                d.HH();
                d = null;
            }

            bxo = null;
        }

        /// <summary>
        /// Places nodes marked with bws at the mean of their unmarked or already placed neighbours.
        /// The walk goes breadth-first and starts from marked nodes that have unmarked neighbours.
        /// Sums are ints, so mean positions are truncated, and a node whose neighbours all fail the
        /// test keeps its place.
        /// </summary>
        private void ar()
        {
            Fw queue = new Fw();
            rY state = bwy.ah();
            // Two distinct objects serve as markers in the node state map and are compared by
            // reference.
            object queued = new object();
            object placed = new object();
            FJ marked = bwy.tM(bws);
            // Seeding: marked nodes adjacent to at least one unmarked node enter the queue first,
            // and each is flagged so it is queued once.
            for (rl nodes = bwy.aL(); nodes.V; nodes.l())
            {
                rB node = nodes.D;
                if (marked.p(node))
                {
                    continue;
                }

                for (rl neighbours = node.jS(); neighbours.V; neighbours.l())
                {
                    rB neighbour = neighbours.D;
                    // Unmarked nodes are never queued; only their positions are read.
                    if (marked.p(neighbour) && state.t(neighbour) == null)
                    {
                        state.t(neighbour, queued);
                        queue.m(neighbour);
                    }
                }
            }

            while (!queue.s)
            {
                rB node = (rB)queue.c();
                int count = 0;
                int sumX = 0;
                int sumY = 0;
                for (rl neighbours = node.jS(); neighbours.V; neighbours.l())
                {
                    rB neighbour = neighbours.D;
                    // Marked neighbours not yet seen are queued here, which extends the walk
                    // inward, one layer per step.
                    if (state.t(neighbour) == null && marked.p(neighbour))
                    {
                        state.t(neighbour, queued);
                        queue.m(neighbour);
                    }

                    // A marked neighbour that is queued but not yet placed is left out of the
                    // mean. Each position is cast as it is added, so neighbours at x 1.6 and 2.6
                    // sum to (int)(0 + 1.6) = 1, then (int)(1 + 2.6) = 3, and 3 / 2 gives 1.
                    if (!marked.p(neighbour) || state.t(neighbour) == placed)
                    {
                        sumX = (int)(sumX + bwz[neighbour.H].I);
                        sumY = (int)(sumY + bwz[neighbour.H].v);
                        count++;
                    }
                }

                if (count > 0)
                {
                    bwz[node.H].I = sumX / count;
                    bwz[node.H].v = sumY / count;
                }

                state.t(node, placed);
            }

            // The state map taken from bwy.ah() is handed back to the graph once the walk ends.
            bwy.sU(state);
        }

        /// <summary>
        /// Swaps the chosen entry into slot last, and last moves down by one each step. For n 4,
        /// steps 0 to 3 use last 3, 2, 1, 0 and step 4 starts again at 3. If J.ht returns an index
        /// below its argument, each block of n steps visits every node once.
        /// </summary>
        private FlG.Geb NextNode(int step)
        {
            int count = bxb.Length;
            int last = count - step % count - 1;
            int chosen = J.ht(last + 1);
            FlG.Geb node = bxb[chosen];
            bxb[chosen] = bxb[last];
            bxb[last] = node;
            return node;
        }

        /// <summary>
        /// Adds edge forces and stamps node and every neighbour reached with the same fresh counter
        /// value in G. AddRepulsionForNode skips records carrying that stamp, so edge-linked nodes
        /// get no repulsion on top of their edge force.
        /// </summary>
        private void AddEdgeForces(FlG.Geb node, FlG.GFq force)
        {
            double forceX = 0d;
            double forceY = 0d;
            double forceZ = 0d;
            this.X++;
            node.G = this.X;
            double groupFactor = 0d;
            // The group factor is the node's extent X over A raised through Vh.b with 3 and scaled
            // by bxr; typed kind-1 edges use it.
            if (node.V != null && node.A > 0d)
            {
                groupFactor = Vh.b(node.X / node.A, 3.0d, 658, 750) * bxr;
            }

            bool untyped = bxq == null;
            // For a kind-3 node, the edges of its members, kept in relative coordinates, also pull
            // on it. Member positions are offset by the node's own position, and far ends inside
            // another kind-3 parent are offset by that parent.
            if (node.R == 3)
            {
                FV cell = d.YI(node.C).K;
                while (cell != null)
                {
                    FZ edge = (FZ)cell.b;
                    FlG.Geb other = bwz[edge.o.H];
                    FlG.Geb member = bwz[edge.X.H];
                    member.G = this.X;
                    double dx;
                    double dy;
                    double dz;
                    if (other.x != null && other.x.R == 3)
                    {
                        dx = other.x.I + other.I - (node.I + member.I);
                        dy = other.x.v + other.v - (node.v + member.v);
                        dz = other.x.t + other.t - (node.t + member.t);
                    }
                    else
                    {
                        dx = other.I - (node.I + member.I);
                        dy = other.v - (node.v + member.v);
                        dz = other.t - (node.t + member.t);
                    }

                    double squared = dx * dx + dy * dy + dz * dz;
                    // With g set, only a positive gap between the two member borders produces a
                    // force, so overlapping members are not pulled.
                    if (g)
                    {
                        double distance = Ft.b(squared, 315, 301);
                        double gap = distance - (other.B + member.B);
                        if (gap > 0d)
                        {
                            double factor = k * Vh.b(gap, bxs + 1, 971, 951) / distance;
                            forceX += dx * factor;
                            forceY += dy * factor;
                            forceZ += dz * factor;
                        }
                    }
                    else
                    {
                        double factor = k * Vh.b(squared, bxs * 0.5, 681, 725);
                        forceX += dx * factor;
                        forceY += dy * factor;
                        forceZ += dz * factor;
                    }

                    cell = cell.b();
                }

                cell = d.YP(node.C).K;
                while (cell != null)
                {
                    FZ edge = (FZ)cell.b;
                    FlG.Geb other = bwz[edge.X.H];
                    FlG.Geb member = bwz[edge.o.H];
                    member.G = this.X;
                    double dx;
                    double dy;
                    double dz;
                    if (other.x != null && other.x.R == 3)
                    {
                        dx = other.x.I + other.I - (node.I + member.I);
                        dy = other.x.v + other.v - (node.v + member.v);
                        dz = other.x.t + other.t - (node.t + member.t);
                    }
                    else
                    {
                        dx = other.I - (node.I + member.I);
                        dy = other.v - (node.v + member.v);
                        dz = other.t - (node.t + member.t);
                    }

                    double squared = dx * dx + dy * dy + dz * dz;
                    if (g)
                    {
                        double distance = Ft.b(squared, 899, 917);
                        double gap = distance - (other.B + member.B);
                        if (gap > 0d)
                        {
                            double factor = k * Vh.b(gap, bxs + 1, 418, 478) / distance;
                            forceX += dx * factor;
                            forceY += dy * factor;
                            forceZ += dz * factor;
                        }
                    }
                    else
                    {
                        double factor = k * Vh.b(squared, bxs * 0.5, 538, 614);
                        forceX += dx * factor;
                        forceY += dy * factor;
                        forceZ += dz * factor;
                    }

                    cell = cell.b();
                }
            }

            // The first loop walks outgoing links of node.C through k and p; the second walks
            // incoming links through J and F. Both also stamp the far record.
            for (FZ edge = node.C.k; edge != null; edge = edge.p)
            {
                FlG.Geb target = bwz[edge.o.H];
                target.G = this.X;
                FlG.Geb parent = target.x;
                double dx;
                double dy;
                double dz;
                // A far end whose parent has kind 3 stores coordinates relative to that parent, so
                // the parent position is added to get an absolute offset.
                if (parent != null && parent.R == 3)
                {
                    dx = parent.I + target.I - node.I;
                    dy = parent.v + target.v - node.v;
                    dz = parent.t + target.t - node.t;
                }
                else
                {
                    dx = target.I - node.I;
                    dy = target.v - node.v;
                    dz = target.t - node.t;
                }

                double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                // Two coincident nodes give no direction and would divide by zero below, so the
                // edge is skipped.
                if (distance == 0d)
                {
                    continue;
                }

                double gap = distance;
                if (g)
                {
                    gap = Vh.b(1e-06, distance - (node.B + target.B), 377, 258);
                }

                double strength;
                // Untyped edges combine attraction and repulsion. With bxl 1, bxm 1, gap 4, weight
                // 0.5 and repulsion weight 8, strength is 16 * 0.5 - 8 / 16 = 7.5 before the
                // division by distance.
                if (untyped || bxq[edge.i] == 0)
                {
                    switch (bxl)
                    {
                        case 0:
                            strength = gap * bxi[edge.i];
                            break;

                        case 1:
                            strength = gap * gap * bxi[edge.i];
                            break;

                        case 2:
                            strength = gap * gap * gap * bxi[edge.i];
                            break;

                        default:
                            strength = Vh.b(gap, bxl + 1, 404, 488) * bxi[edge.i];
                            break;
                    }

                    switch (bxm)
                    {
                        case 0:
                            strength -= bxj[edge.i] / gap;
                            break;

                        case 1:
                            strength -= bxj[edge.i] / (gap * gap);
                            break;

                        case 2:
                            strength -= bxj[edge.i] / (gap * gap * gap);
                            break;

                        default:
                            strength -= bxj[edge.i] / Vh.b(gap, bxm + 1, 305, 333);
                            break;
                    }
                }
                else
                {
                    // Kind 1 pulls with the group factor, kind 2 adds nothing, although the far
                    // record is already stamped and stays exempt from repulsion, kind 3 uses k
                    // minus repulsion, and other kinds add zero.
                    switch (bxq[edge.i])
                    {
                        case 1:
                            strength = groupFactor * Vh.b(distance, Q + 1, 724, 680);
                            break;

                        case 2:
                            continue;

                        case 3:
                            strength = k * Vh.b(distance, bxs + 1, 770, 894);
                            switch (bxm)
                            {
                                case 0:
                                    strength -= bxj[edge.i] / gap;
                                    break;

                                case 1:
                                    strength -= bxj[edge.i] / (gap * gap);
                                    break;

                                case 2:
                                    strength -= bxj[edge.i] / (gap * gap * gap);
                                    break;

                                default:
                                    strength -= bxj[edge.i] / Vh.b(gap, bxm + 1, 982, 938);
                                    break;
                            }

                            break;

                        default:
                            strength = 0d;
                            break;
                    }
                }

                // Dividing by distance turns the offset into a unit direction, so strength alone
                // sets the size of the contribution.
                strength /= distance;
                forceX += dx * strength;
                forceY += dy * strength;
                forceZ += dz * strength;
            }

            for (FZ edge = node.C.J; edge != null; edge = edge.F)
            {
                FlG.Geb source = bwz[edge.X.H];
                source.G = this.X;
                FlG.Geb parent = source.x;
                double dx;
                double dy;
                double dz;
                if (parent != null && parent.R == 3)
                {
                    dx = parent.I + source.I - node.I;
                    dy = parent.v + source.v - node.v;
                    dz = parent.t + source.t - node.t;
                }
                else
                {
                    dx = source.I - node.I;
                    dy = source.v - node.v;
                    dz = source.t - node.t;
                }

                double distance = Ft.b(dx * dx + dy * dy + dz * dz, 69, 83);
                if (distance == 0d)
                {
                    continue;
                }

                double gap = distance;
                if (g)
                {
                    gap = Vh.b(1e-06, distance - (node.B + source.B), 533, 622);
                }

                double strength;
                if (untyped || bxq[edge.i] == 0)
                {
                    switch (bxl)
                    {
                        case 0:
                            strength = gap * bxi[edge.i];
                            break;

                        case 1:
                            strength = gap * gap * bxi[edge.i];
                            break;

                        case 2:
                            strength = gap * gap * gap * bxi[edge.i];
                            break;

                        default:
                            strength = Vh.b(gap, bxl + 1, 66, 62) * bxi[edge.i];
                            break;
                    }

                    switch (bxm)
                    {
                        case 0:
                            strength -= bxj[edge.i] / gap;
                            break;

                        case 1:
                            strength -= bxj[edge.i] / (gap * gap);
                            break;

                        case 2:
                            strength -= bxj[edge.i] / (gap * gap * gap);
                            break;

                        default:
                            strength -= bxj[edge.i] / Vh.b(gap, bxm + 1, 488, 404);
                            break;
                    }
                }
                else
                {
                    switch (bxq[edge.i])
                    {
                        case 1:
                            {
                                double sourceFactor = Vh.b(source.X / source.A, 3.0d, 881, 781) * bxr;
                                strength = sourceFactor * Vh.b(distance, Q + 1, 329, 309);
                                break;
                            }

                        case 2:
                            continue;

                        case 3:
                            strength = k * Vh.b(distance, bxs + 1, 545, 605);
                            switch (bxm)
                            {
                                case 0:
                                    strength -= bxj[edge.i] / gap;
                                    break;

                                case 1:
                                    strength -= bxj[edge.i] / (gap * gap);
                                    break;

                                case 2:
                                    strength -= bxj[edge.i] / (gap * gap * gap);
                                    break;

                                default:
                                    strength -= bxj[edge.i] / Vh.b(gap, bxm + 1, 653, 753);
                                    break;
                            }

                            break;

                        default:
                            strength = 0d;
                            break;
                    }
                }

                strength /= distance;
                forceX += dx * strength;
                forceY += dy * strength;
                forceZ += dz * strength;
            }

            force.U += forceX;
            force.d += forceY;
            force.M += forceZ;
        }

        private void AddRepulsionForces(FlG.Geb node, FlG.GFq force)
        {
            // A kind-3 node carries members in relative coordinates. Each member is moved to
            // absolute coordinates for the call, given the node's stamp so the same neighbours are
            // skipped, and then put back. Its repulsion adds to the node's force.
            if (node != null && node.R == 3)
            {
                FV cell = node.V.K;
                while (cell != null)
                {
                    FlG.Geb child = bwz[((rB)cell.b).H];
                    double savedX = child.I;
                    double savedY = child.v;
                    double savedZ = child.t;
                    child.I += node.I;
                    child.v += node.v;
                    child.t += node.t;
                    child.G = node.G;
                    AddRepulsionForNode(child, force);
                    child.I = savedX;
                    child.v = savedY;
                    child.t = savedZ;
                    cell = cell.b();
                }
            }

            AddRepulsionForNode(node, force);
        }

        private void AddRepulsionForNode(FlG.Geb node, FlG.GFq force)
        {
            double forceX = 0d;
            double forceY = 0d;
            double forceZ = 0d;
            // Walks the first bxa records from the end and collects a push away from each one,
            // since the offset points from the other record to node.
            for (int index = bxa - 1; index >= 0; index--)
            {
                FlG.Geb other = bwz[index];
                // Skips the node itself and every neighbour that AddEdgeForces stamped in this
                // step.
                if (other.G == node.G)
                {
                    continue;
                }

                FlG.Geb parent = other.x;
                double dx;
                double dy;
                double dz;
                if (parent != null && parent.R == 3)
                {
                    // Members of the node itself or of its own kind-3 parent are skipped, so a
                    // group does not push on its own contents.
                    if (parent == node || parent == node.x)
                    {
                        continue;
                    }

                    dx = node.I - (parent.I + other.I);
                    dy = node.v - (parent.v + other.v);
                    dz = node.t - (parent.t + other.t);
                }
                else
                {
                    dx = node.I - other.I;
                    dy = node.v - other.v;
                    dz = node.t - other.t;
                }

                double squared = dx * dx + dy * dy + dz * dz;
                // Coincident records have no direction and are skipped.
                if (squared == 0.0d)
                {
                    continue;
                }

                double distance = Ft.b(squared, 182, 160);
                double gap = distance;
                if (g)
                {
                    gap = Vh.b(1e-06, distance - (node.B + other.B), 628, 527);
                }

                double strength;
                switch (bxm)
                {
                    case 0:
                        strength = I / (gap * distance);
                        break;

                    case 1:
                        strength = I / (gap * gap * distance);
                        break;

                    case 2:
                        strength = I / (gap * gap * gap * distance);
                        break;

                    default:
                        strength = I / (Vh.b(gap, bxm + 1, 42, 86) * distance);
                        break;
                }

                forceX += dx * strength;
                forceY += dy * strength;
                forceZ += dz * strength;
            }

            force.U += forceX;
            force.d += forceY;
            force.M += forceZ;
        }

        /// <summary>
        /// Like AddEdgeForces, but the weights come from bxh and k and the exponent is passed in.
        /// Plain edges do not stamp the far record here, so those neighbours still receive
        /// repulsion.
        /// </summary>
        private void AddAttractionForces(int attraction, FlG.Geb node, FlG.GFq force)
        {
            double forceX = 0d;
            double forceY = 0d;
            double forceZ = 0d;
            X++;
            node.G = X;
            double groupFactor = 0d;
            // Here the group factor is computed only for nodes of kind 1.
            if (node.R == 1)
            {
                groupFactor = Vh.b(node.X / node.A, 3.0d, 223, 163) * bxr;
            }

            bool typed = bxq != null;
            if (node.R == 3)
            {
                FV cell = d.YI(node.C).K;
                while (cell != null)
                {
                    FZ edge = (FZ)cell.b;
                    FlG.Geb other = bwz[edge.o.H];
                    FlG.Geb member = bwz[edge.X.H];
                    member.G = this.X;
                    double dx;
                    double dy;
                    double dz;
                    if (other.x != null && other.x.R == 3)
                    {
                        dx = other.x.I + other.I - (node.I + member.I);
                        dy = other.x.v + other.v - (node.v + member.v);
                        dz = other.x.t + other.t - (node.t + member.t);
                    }
                    else
                    {
                        dx = other.I - (node.I + member.I);
                        dy = other.v - (node.v + member.v);
                        dz = other.t - (node.t + member.t);
                    }

                    double squared = dx * dx + dy * dy + dz * dz;
                    if (g)
                    {
                        double distance = Ft.b(squared, 665, 655);
                        double gap = distance - (other.B + member.B);
                        if (gap > 0d)
                        {
                            double factor = k * Math.Pow(gap, bxs + 1) / distance;
                            forceX += dx * factor;
                            forceY += dy * factor;
                            forceZ += dz * factor;
                        }
                    }
                    else
                    {
                        double factor = k * Vh.b(squared, bxs * 0.5, 191, 195);
                        forceX += dx * factor;
                        forceY += dy * factor;
                        forceZ += dz * factor;
                    }

                    cell = cell.b();
                }

                cell = d.YP(node.C).K;
                while (cell != null)
                {
                    FZ edge = (FZ)cell.b;
                    FlG.Geb other = bwz[edge.X.H];
                    FlG.Geb member = bwz[edge.o.H];
                    member.G = this.X;
                    double dx;
                    double dy;
                    double dz;
                    if (other.x != null && other.x.R == 3)
                    {
                        dx = other.x.I + other.I - (node.I + member.I);
                        dy = other.x.v + other.v - (node.v + member.v);
                        dz = other.x.t + other.t - (node.t + member.t);
                    }
                    else
                    {
                        dx = other.I - (node.I + member.I);
                        dy = other.v - (node.v + member.v);
                        dz = other.t - (node.t + member.t);
                    }

                    double squared = dx * dx + dy * dy + dz * dz;
                    if (g)
                    {
                        double distance = Ft.b(squared, 772, 786);
                        double gap = distance - (other.B + member.B);
                        if (gap > 0d)
                        {
                            double factor = k * Vh.b(gap, bxs + 1, 917, 1001) / distance;
                            forceX += dx * factor;
                            forceY += dy * factor;
                            forceZ += dz * factor;
                        }
                    }
                    else
                    {
                        double factor = k * Vh.b(squared, bxs * 0.5, 231, 155);
                        forceX += dx * factor;
                        forceY += dy * factor;
                        forceZ += dz * factor;
                    }

                    cell = cell.b();
                }
            }

            for (FZ edge = node.C.k; edge != null; edge = edge.p)
            {
                FlG.Geb target = bwz[edge.o.H];
                FlG.Geb parent = target.x;
                double dx;
                double dy;
                double dz;
                if (parent != null && parent.R == 3)
                {
                    dx = parent.I + target.I - node.I;
                    dy = parent.v + target.v - node.v;
                    dz = parent.t + target.t - node.t;
                }
                else
                {
                    dx = target.I - node.I;
                    dy = target.v - node.v;
                    dz = target.t - node.t;
                }

                double squared = dx * dx + dy * dy + dz * dz;
                double strength;
                // For plain edges with g set, a non-positive gap adds nothing. The strengths
                // already carry the division by distance, and the loop does not divide again.
                if (!typed || bxq[edge.i] == 0)
                {
                    if (g)
                    {
                        double distance = Ft.b(squared, 833, 855);
                        double gap = distance - (target.B + node.B);
                        if (gap <= 0d)
                        {
                            continue;
                        }

                        switch (attraction)
                        {
                            case 0:
                                strength = gap * bxh / distance;
                                break;

                            case 1:
                                strength = gap * gap * bxh / distance;
                                break;

                            case 2:
                                strength = gap * gap * gap * bxh / distance;
                                break;

                            default:
                                strength = bxh * Vh.b(gap, attraction + 1, 509, 385) / distance;
                                break;
                        }
                    }
                    else
                    {
                        // Without g the unscaled offset is multiplied directly. With exponent 0
                        // the pull grows linearly with distance, and with exponent 2 it grows with
                        // its cube.
                        switch (attraction)
                        {
                            case 0:
                                strength = bxh;
                                break;

                            case 1:
                                strength = bxh * Ft.b(squared, 373, 355);
                                break;

                            case 2:
                                strength = bxh * squared;
                                break;

                            default:
                                strength = bxh * Vh.b(squared, attraction * 0.5, 843, 823);
                                break;
                        }
                    }
                }
                else
                {
                    switch (bxq[edge.i])
                    {
                        // Only kind-1 and kind-2 edges stamp the far record, which exempts it from
                        // repulsion in AddScaledRepulsionForNode.
                        case 1:
                            target.G = X;
                            strength = groupFactor * Vh.b(squared, Q * 0.5, 863, 803);
                            break;

                        case 2:
                            target.G = X;
                            continue;

                        case 3:
                            if (g)
                            {
                                double distance = Ft.b(squared, 1010, 996);
                                double gap = distance - (target.B + node.B);
                                if (!(gap > 0d))
                                {
                                    continue;
                                }

                                strength = k * Vh.b(gap, bxs + 1, 991, 931) / distance;
                            }
                            else
                            {
                                strength = k * Vh.b(squared, bxs * 0.5, 975, 947);
                            }

                            break;

                        default:
                            // Edge kinds other than 0 to 3 add no force.
                            continue;
                    }
                }

                forceX += dx * strength;
                forceY += dy * strength;
                forceZ += dz * strength;
            }

            for (FZ edge = node.C.J; edge != null; edge = edge.F)
            {
                FlG.Geb source = bwz[edge.X.H];
                FlG.Geb parent = source.x;
                double dx;
                double dy;
                double dz;
                if (parent != null && parent.R == 3)
                {
                    dx = parent.I + source.I - node.I;
                    dy = parent.v + source.v - node.v;
                    dz = parent.t + source.t - node.t;
                }
                else
                {
                    dx = source.I - node.I;
                    dy = source.v - node.v;
                    dz = source.t - node.t;
                }

                double squared = dx * dx + dy * dy + dz * dz;
                double strength;
                if (!typed || bxq[edge.i] == 0)
                {
                    if (g)
                    {
                        double distance = Ft.b(squared, 1017, 1007);
                        double gap = distance - (source.B + node.B);
                        if (gap <= 0d)
                        {
                            continue;
                        }

                        switch (attraction)
                        {
                            case 0:
                                strength = gap * bxh / distance;
                                break;

                            case 1:
                                strength = gap * gap * bxh / distance;
                                break;

                            case 2:
                                strength = gap * gap * gap * bxh / distance;
                                break;

                            default:
                                strength = bxh * Vh.b(gap, attraction + 1, 560, 588) / distance;
                                break;
                        }
                    }
                    else
                    {
                        switch (attraction)
                        {
                            case 0:
                                strength = bxh;
                                break;

                            case 1:
                                strength = bxh * Ft.b(squared, 872, 894);
                                break;

                            case 2:
                                strength = bxh * squared;
                                break;

                            default:
                                strength = bxh * Math.Pow(squared, attraction * 0.5);
                                break;
                        }
                    }
                }
                else
                {
                    switch (bxq[edge.i])
                    {
                        case 1:
                            source.G = X;
                            strength = Vh.b(source.X / source.A, 3.0d, 758, 650) * bxr * Vh.b(squared, Q * 0.5, 596, 552);
                            break;

                        case 2:
                            source.G = X;
                            continue;

                        case 3:
                            if (g)
                            {
                                double distance = Ft.b(squared, 95, 73);
                                double gap = distance - (source.B + node.B);
                                if (!(gap > 0d))
                                {
                                    continue;
                                }

                                strength = k * Vh.b(gap, bxs + 1, 114, 14) / distance;
                            }
                            else
                            {
                                strength = k * Vh.b(squared, bxs * 0.5, 750, 658);
                            }

                            break;

                        default:
                            continue;
                    }
                }

                forceX += dx * strength;
                forceY += dy * strength;
                forceZ += dz * strength;
            }

            force.U += forceX;
            force.d += forceY;
            force.M += forceZ;
        }

        private void AddScaledRepulsionForces(int repulsion, FlG.Geb node, FlG.GFq force)
        {
            // Same relative-to-absolute handling for kind-3 members as AddRepulsionForces, but it
            // uses the scaled repulsion with the given exponent.
            if (node != null && node.R == 3)
            {
                FV cell = node.V.K;
                while (cell != null)
                {
                    FlG.Geb child = bwz[((rB)cell.b).H];
                    double savedX = child.I;
                    double savedY = child.v;
                    double savedZ = child.t;
                    child.I += node.I;
                    child.v += node.v;
                    child.t += node.t;
                    child.G = node.G;
                    AddScaledRepulsionForNode(repulsion, child, force);
                    child.I = savedX;
                    child.v = savedY;
                    child.t = savedZ;
                    cell = cell.b();
                }
            }

            AddScaledRepulsionForNode(repulsion, node, force);
        }

        private void AddScaledRepulsionForNode(int repulsion, FlG.Geb node, FlG.GFq force)
        {
            double forceX = 0d;
            double forceY = 0d;
            double forceZ = 0d;
            bool typed = !(bxq == null);
            for (int index = bxa - 1; index >= 0; index--)
            {
                FlG.Geb other = bwz[index];
                // The stamp test applies only when edge kinds exist. Otherwise every other record
                // repels, and the node itself is dropped by the zero-distance test.
                if (typed && other.G == node.G)
                {
                    continue;
                }

                FlG.Geb parent = other.x;
                double dx;
                double dy;
                double dz;
                if (parent != null && parent.R == 3)
                {
                    if (parent == node || parent == node.x)
                    {
                        continue;
                    }

                    dx = node.I - (parent.I + other.I);
                    dy = node.v - (parent.v + other.v);
                    dz = node.t - (parent.t + other.t);
                }
                else
                {
                    dx = node.I - other.I;
                    dy = node.v - other.v;
                    dz = node.t - other.t;
                }

                double squared = dx * dx + dy * dy + dz * dz;
                if (squared == 0.0)
                {
                    continue;
                }

                double strength;
                if (g)
                {
                    double distance = Ft.b(squared, 590, 600);
                    double gap = distance - (node.B + other.B);
                    if (gap <= 0d)
                    {
                        strength = I / (1e-8 * distance);
                    }
                    else
                    {
                        switch (repulsion)
                        {
                            case 0:
                                strength = I / (gap * distance);
                                break;

                            case 1:
                                strength = I / (gap * gap * distance);
                                break;

                            case 2:
                                strength = I / (gap * gap * gap * distance);
                                break;

                            default:
                                strength = I / (Vh.b(gap, repulsion + 1, 352, 284) * distance);
                                break;
                        }
                    }
                }
                else
                {
                    // Without g the exponent acts on squared distance. Repulsion 0 gives I /
                    // squared, so after multiplying the offset the push falls off as one over
                    // distance.
                    switch (repulsion)
                    {
                        case 0:
                            strength = I / squared;
                            break;

                        case 1:
                            strength = I / (squared * Ft.b(squared, 934, 944));
                            break;

                        case 2:
                            strength = I / (squared * squared);
                            break;

                        default:
                            strength = I / Vh.b(squared, (repulsion + 2) * 0.5, 451, 447);
                            break;
                    }
                }

                forceX += dx * strength;
                forceY += dy * strength;
                forceZ += dz * strength;
            }

            force.U += forceX;
            force.d += forceY;
            force.M += forceZ;
        }

        private void AddDepthGravity(FlG.Geb node, FlG.GFq force)
        {
            // Pulls the third coordinate toward the mean depth h.M / n, scaled by n over the sum
            // of squared steps a.
            double offset = h.M / (double)bxb.Length - node.t;
            force.M += offset * (double)bxb.Length / a;
        }

        private void AddGravity(FlG.Geb node, FlG.GFq force)
        {
            // When bxf is zero, no pull toward the centre of all nodes is added.
            if (bxf != 0d)
            {
                double offsetX = h.U / (double)bxb.Length - node.I;
                double offsetY = h.d / (double)bxb.Length - node.v;
                double offsetZ = h.M / (double)bxb.Length - node.t;
                force.U += offsetX * bxf;
                force.d += offsetY * bxf;
                force.M += offsetZ * bxf;
            }
        }

        private void SetRandomForce(FlG.Geb node, FlG.GFq force)
        {
            // The jitter range grows with the node's step. A step of 1 gives components drawn
            // between -0.0003 and 0.0003.
            double range = 0.0001 * (node.y + 2d);
            if (range > 0d)
            {
                force.U = J.N(-range, range);
                force.d = J.N(-range, range);
                force.M = J.N(-range, range);
            }
        }

        private void UpdateRadius(FlG.Geb node)
        {
            // A zero A leaves the radius as it is.
            if (node.A == 0d)
            {
                return;
            }

            double target = MV.g(node.X, node.A, 255, 207);
            if (target > 0d)
            {
                int growDamping = 10;
                int shrinkDamping = 4;
                // Inside a band of 10 around the target nothing changes. Below it the radius grows
                // by a tenth of the gap, so 20 toward 50 gives 23. Above it the radius shrinks by
                // a quarter, so 100 toward 50 gives 87.5.
                if (node.B < target - 10)
                {
                    node.B = ((growDamping - 1) * node.B + target) / growDamping;
                }
                else if (node.B > target + 10)
                {
                    node.B = ((shrinkDamping - 1) * node.B + target) / shrinkDamping;
                }
            }
        }

        private void UpdateGroupExtent(FlG.Geb node)
        {
            FlG.Geb group = node.x;
            // Only parents of kind 1 are updated; their members hold absolute coordinates.
            if (group != null && group.R == 1)
            {
                Fw members = group.V;
                // The extent is the largest member distance from the group plus that member's
                // radius, never less than bww + 1.
                double extent = bww + 1d;
                FV cell = members.K;
                while (cell != null)
                {
                    FlG.Geb member = bwz[((rB)cell.b).H];
                    double dx = group.I - member.I;
                    double dy = group.v - member.v;
                    double dz = group.t - member.t;
                    double reach = Ft.b(dx * dx + dy * dy + dz * dz, 871, 881) + member.B;
                    if (reach > extent)
                    {
                        extent = reach;
                    }

                    cell = cell.b();
                }

                group.X = extent;
            }
        }

        internal virtual void R(FlG.Geb node, FlG.GFq force, double length)
        {
            // Adapts the node's step from the cosine between this force and the last one. Skipped
            // when either length is zero, which the starting O of 0.0001 avoids on the first
            // visit.
            if (length != 0.0d && node.O != 0d)
            {
                double cosine = (force.U * node.Q + force.d * node.W + force.M * node.P) / (length * node.O);
                // The old step leaves both totals before it changes and the new one is added back
                // after, so B and a stay the exact sums over all nodes.
                a -= node.y * node.y;
                B -= node.y;
                // When the cosine keeps the sign of the previous one held in U, the step changes
                // by 0.45 times the cosine, otherwise by 0.15 times. For step 1, cosine 0.8 and
                // previous 0.5 it becomes 1.36; with cosine -0.8 it becomes 0.88.
                if (node.U * cosine > 0d)
                {
                    node.y += cosine * 0.45d;
                }
                else
                {
                    node.y += cosine * 0.15d;
                }

                // The step is clamped to between 0.1 and bwx before the mode-1 damping below.
                if (node.y > bwx)
                {
                    node.y = bwx;
                }
                else if (node.y < 0.1d)
                {
                    node.y = 0.1d;
                }

                if (this.bwt == 1 && !node.D)
                {
                    // Nodes that may not move under mode 1 lose 6.6 percent of the step per unit
                    // of T + 1 on every visit.
                    node.y *= 1d - 0.066d * (node.T + 1);
                }

                B += node.y;
                a += node.y * node.y;
                node.U = cosine;
            }
        }

        internal virtual void N(FlG.Geb node, FlG.GFq force, double length)
        {
            // Moves the node by force times y over length and adds the same move to h, keeping the
            // position sums current. The force and length are stored for the next comparison in R.
            if (length > 0d)
            {
                double scale = node.y / length;
                double stepX = force.U * scale;
                node.I += stepX;
                h.U += stepX;
                double stepY = force.d * scale;
                node.v += stepY;
                h.d += stepY;
                double stepZ = force.M * scale;
                node.t += stepZ;
                h.M += stepZ;
                node.O = length;
                node.Q = force.U;
                node.W = force.d;
                node.P = force.M;
            }
        }

        public virtual void ah()
        {
            // Drops references to the graph and the per-run arrays.
            bwy = null;
            bwz = null;
            bxb = null;
            bxj = null;
            bxi = null;
        }

        private void ag()
        {
            // Members of kind-3 parents still hold relative coordinates, so the parent position is
            // added to turn them back into absolute ones before writing.
            if (d != null)
            {
                FV cell = d.m(d.o).K;
                while (cell != null)
                {
                    FlG.Geb node = bwz[((rB)cell.b).H];
                    FlG.Geb parent = node.x;
                    if (parent != null && parent.R == 3)
                    {
                        node.I += parent.I;
                        node.v += parent.v;
                        node.t += parent.t;
                    }

                    cell = cell.b();
                }
            }

            int index = bwz.Length - 1;
            while (index >= 0)
            {
                FlG.Geb node = bwz[index];
                bwy.h(node.C, node.I, node.v);
                index--;
            }
        }

        private static int eP(int e)
        {
            // The int product overflows once e exceeds 46340.
            return e * e;
        }

        private static double eQ(double e)
        {
            return e * e;
        }

        private double eG(FZ edge)
        {
            // Preferred length of an edge: bww, or a positive value from the H map, or under mode
            // 1 the current distance between two unmarked endpoints.
            double length = bww;
            FJ lengths = bwy.tM(H);
            if (lengths != null && lengths.w(edge) > 0)
            {
                length = lengths.w(edge);
            }

            if (bwt == 1)
            {
                FJ marked = bwy.tM(bws);
                if (!marked.p(edge.o) && !marked.p(edge.X))
                {
                    double dx = bwy.G(edge.o) - bwy.G(edge.X);
                    double dy = bwy.q(edge.o) - bwy.q(edge.X);
                    // The current distance is shrunk to 95 percent plus one, and with g set the
                    // two radii are subtracted before Vh.b is applied with 1.0.
                    length = Ft.b(dx * dx + dy * dy, 882, 868) * 0.95 + 1.0;
                    if (g)
                    {
                        length -= bwz[edge.o.H].B + bwz[edge.X.H].B;
                        length = Vh.b(1.0d, length, 336, 299);
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// Mutable per-node state shared by all force methods. I, v and t hold the position, y the
        /// step, B the radius, O with Q, W and P the last force length and vector, U the last
        /// cosine, and G the repulsion stamp. R is the kind, x the parent record, V the members,
        /// and X and A feed the group factor.
        /// </summary>
        internal sealed class Geb
        {
            public readonly rB C;
            public double Q;
            public double W;
            public double P;
            public double O;
            public int G;
            public double y;
            public double I;
            public double v;
            public double t;
            public double B;
            public double U;
            public readonly bool D;
            public int T;
            public sbyte R;
            public FlG.Geb x;
            public double X;
            public double A;
            public Fw V;

            /// <summary>
            /// Kind 0 scatters the node randomly in a cube whose half-width grows with spread and
            /// count. Kind 1 puts it at the origin. Any other kind starts from the graph position,
            /// with a random depth only when the node is movable.
            /// </summary>
            internal Geb(rB node, double step, bool movable, double spread, int count, sd random, rt graph, sbyte kind)
            {
                C = node;
                O = 0.0001;
                D = movable;
                y = step;
                U = 1.0;
                // The starting radius is a quarter of graph.YY plus graph.YA for the node.
                B = (graph.YY(node) + graph.YA(node)) / 4.0;
                X = spread;
                switch (kind)
                {
                    case 0:
                        {
                            double range = 0.45 * spread * Ft.b(count, 574, 552);
                            I = random.N(-range, range);
                            v = random.N(-range, range);
                            this.t = random.N(-range, range);
                            return;
                        }

                    case 1:
                        this.I = v = this.t = 0d;
                        return;

                    default:
                        I = graph.V(node).b;
                        v = graph.V(node).a_;
                        if (D)
                        {
                            this.t = random.N(-spread * 0.3d, spread * 0.3d);
                        }
                        else
                        {
                            this.t = 0d;
                        }

                        return;
                }
            }
        }

        /// <summary>
        /// Force accumulator reused for every node; U, d and M are the components along I, v and t.
        /// </summary>
        internal sealed class GFq
        {
            public double U;
            public double d;
            public double M;

            public GFq()
            {
            }
        }

        /// <summary>
        /// Answers yP by asking the wrapped Y when both the graph and Y are present, and returns
        /// true otherwise.
        /// </summary>
        private sealed class GFN : lX
        {
            private readonly FlG Q;

            public override bool yP(rt e)
            {
                if (e != null && Y != null)
                {
                    return Y.yP(e);
                }

                return true;
            }

            internal GFN(FlG enclosing)
            {
                this.Q = enclosing;
            }
        }

        /// <summary>
        /// Used in aJ. For groupings flagged s it builds the result from the graph's tX data for
        /// the node instead of the base computation.
        /// </summary>
        private sealed class GFZ : Mt
        {
            public GFZ()
            {
            }

            public override Fa n(rt l, rB w, rr y)
            {
                if (!y.s)
                {
                    return base.n(l, w, y);
                }

                Yr z = l.tX(w);
                return new Fa.sK(z.m, z.W, z.o, z.O);
            }
        }
    }
}
