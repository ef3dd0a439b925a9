/*
 * Lays out the edges of an FZE graph by grouping them into buses (EYE) and routing each group,
 * while buses that don't qualify for bus layout are routed edge by edge through simpleRouter. PF
 * drives the run: FindBuses groups edges by the K of their QUE descriptor, IsOrthogonal rejects
 * fixed edges with slanted segments, LayoutBus places bus segments through busPlacer and
 * segmentPlacer, and leftover or rejected edges go to RouteSimpleEdges or RouteBusEdges. The
 * router built by NEE is shared by simpleRouter, the forwarding properties and NYE, so values
 * written through AG, TEE, REE or LEE reach every stage. NYE builds per-node candidate results
 * before a bus is laid out, and the static helpers supply tolerance tests, raster rounding and
 * segment geometry.
 */
namespace A {
    using System;
    using System.Collections;
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    
    /// <summary>  Routes the edges of a graph as orthogonal bus structures.
    /// Edges that share a bus descriptor are combined into one bus.
    /// <p>
    /// Note that buses consisting of just one single edge path are NOT laid out as bus structures.
    /// Such edges are routed by a simple orthogonal edge router.
    /// </p>
    /// </summary>
    public class PYE:JG {
        internal const bool nm = false;
        internal const int nn = 1;
        internal const int no = 3;
        /// <summary>
        /// Built with this instance; the value its S() getter returns is copied into segmentPlacer
        /// both in the constructor and in the VEE setter, so the two stay equal.
        /// </summary>
        private readonly BPC busPlacer;
        /// <summary>
        /// Created by NEE and wrapped inside simpleRouter, so changes to router (MF, FT, the
        /// AllowRigModification entry) affect the next simpleRouter.PF run; the forwarding
        /// properties read and write it too.
        /// </summary>
        private readonly MYE router;
        private readonly EZE simpleRouter;
        private readonly PFC segmentPlacer;
        /// <summary>
        /// Candidate generator that PF runs on each bus right before LayoutBus; QEE writes its oo,
        /// op and L fields.
        /// </summary>
        internal readonly PYE.NYE D;
        private bool cleanUp;
        /// <summary>
        /// 0 takes every edge of the graph, 1 only the edges marked in the data stored under
        /// subsetKey; FindBuses throws for any other value.
        /// </summary>
        private sbyte scope;
        /// <summary>
        /// Starts as DN; the FT setter refuses null.
        /// </summary>
        private System.Object subsetKey;
        private int pass;
        /// <summary>
        /// When true, ComputeGaps widens fixed segments by max(0.5 * REE, 2.5); set through the
        /// "EFB" key of QEE.
        /// </summary>
        private bool useNodeMargin;
        /// <summary>
        /// When true, LayoutBus throws after rerouting the edges that XUE.R reported; set through
        /// "ReportAllErrors".
        /// </summary>
        private bool reportErrors;
        
        /// <summary>
        /// Order matters: router must exist before simpleRouter wraps it, and simpleRouter before
        /// segmentPlacer is built on it. NEE is virtual and called here, so an override runs before
        /// any derived constructor body and cannot rely on fields a subclass sets there.
        /// </summary>
        public PYE() {
            pass = 0;
            cleanUp = true;
            scope = 0;
            subsetKey = DN;
            router = NEE();
            simpleRouter = new FOE((YCE) new HGE(new JGE(router)));
            busPlacer = new BPC(this);
            busPlacer.S(100.0);
            busPlacer.S(2);
            busPlacer.S(false);
            segmentPlacer = new PFC(simpleRouter);
            segmentPlacer.P(150.0);
            segmentPlacer.S(3);
            segmentPlacer.S(busPlacer.S());
            D = new PYE.NYE(this);
            useNodeMargin = true;
            reportErrors = false;
        }
        
        /// <summary>
        /// Data key whose values are QUE descriptors; edges whose descriptors share a K end up in
        /// one EYE, see S(FZE, YBE, OBE).
        /// </summary>
        public static readonly System.Object MN = "y.layout.router.BusRouter.EDGE_DESCRIPTOR_DPKEY";
        /// <summary>
        /// Default subsetKey, read only when scope is 1.
        /// </summary>
        public static readonly System.Object DN = "y.layout.router.BusRouter.EDGE_SUBSET_DPKEY";
        /// <summary>
        /// Temporary key under which the selection of edges to reroute is registered while
        /// simpleRouter runs.
        /// </summary>
        private static readonly string SimpleRoutingEdgeKey = "y.layout.router.BusRouter.SIMPLE_ROUTING_EDGE_DPKEY";
        /// <summary>
        /// Bit value of each border, at the same index as in the array from S(FQE); a border is
        /// used only when its bit is set in the mask NYE receives, and 255 sets all four.
        /// </summary>
        private static readonly int[] Directions = new int[]{1, 4, 2, 8};
        internal static readonly string K = "y.layout.router.BusRouter.DEBUG_INFO_DPKEY";
        /// <summary>
        /// Tolerance 0.0001 used by P(double, double).
        /// </summary>
        internal static readonly double F = System.Math.Pow(0.1, 4.0);
        
        /// <summary>
        /// Called once from the constructor; the values set here are the starting values of the
        /// forwarding properties, e.g. TEE 10, REE (router.ISE) 5 and AG 10, and
        /// AllowRigModification stays false except during RouteSimpleEdges.
        /// </summary>
        protected virtual MYE NEE() {
            MYE result = new MYE();
            result.QEE("AllowRigModification", false);
            result.KQ = LOE.T;
            result.ZSE = false;
            result.TEE = 10;
            result.ISE = 5;
            result.QSE = false;
            result.QF = false;
            result.KEE = 1.0;
            result.LEE = false;
            result.VSE(0, 0);
            result.AG = 10;
            return result;
        }
        
        /// <summary>
        /// Both conditions must hold; PF repeats the orthogonality test and throws where this
        /// returns false.
        /// </summary>
        public override bool RF(FZE graph) {
            bool orthogonal = IsOrthogonal(FindBuses(graph));
            return orthogonal && LK(graph);
        }
        
        // returns false if some segment of a fixed bus edge is not orthogonal
        private bool IsOrthogonal(PYE.EYE[] buses) {
            // Only fixed edges from bus.V are checked. A pair of consecutive points passes when S
            // or P agree within F: (S 0, P 0) then (S 10, P 0) passes, while (S 0, P 0) then (S
            // 10, P 5) fails and ends the check.
            for (int i = 0; i < buses.Length; ++i) {
                PYE.EYE bus = buses[i];
                for (YBE edges = bus.V(); edges.O; edges.G()) {
                    RY[] points = bus.Z().AN(edges.PE).I();
                    for (int j = 1; j < points.Length; ++j) {
                        RY previous = points[j - 1];
                        RY current = points[j];
                        if (! P(previous.S, current.S) && ! P(previous.P, current.P))
                            return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Steps run in a fixed order: TK, bus grouping, the orthogonality test, routing, then Q on
        /// the hider, CleanUp and resetting pass.
        /// </summary>
        public override void PF(FZE graph) {
            TK(graph);
            PYE.EYE[] buses = FindBuses(graph);
            if (! IsOrthogonal(buses))
                throw new System.ArgumentException("Method canLayout() returned false. Please check the layout requirements.");
            // One KDC serves the whole run: J receives every movable edge of every bus first,
            // single edges are passed back through D inside RouteSimpleEdges, and Q runs only
            // after all buses are done.
            KDC hider = new KDC(graph);
            UBE innerEdges = new UBE();
            for (int i = 0; i < buses.Length; ++i)
                innerEdges.D((JU) buses[i].S());
            hider.J(innerEdges);
            UBE simpleEdges = new UBE();
            for (int i = 0; i < buses.Length; ++i) {
                PYE.EYE bus = buses[i];
                // A bus with no movable component is skipped and its fixed edges keep their
                // routes; a bus whose every edge is fixed is such a case, because AddEdgeEnd
                // removed all its components from the movable set.
                if (bus.K().Count == 0)
                    continue;
                // A bus whose edge cursor reports CE 1 is never laid out as a bus; its edge is
                // collected only when the movable-edge cursor also reports CE 1.
                if (bus.L().CE == 1) {
                    if (bus.S().CE == 1)
                        simpleEdges.M(bus.L().PE);
                }
                else if (bus.T().CE != 1) {
                    // D.S stores a candidate result for each bus node through bus.S(node, result),
                    // which bus.F() exposes, before LayoutBus runs.
                    D.S(bus);
                    LayoutBus(bus, hider);
                }
                else if (bus.S().CE > 0) {
                    simpleEdges.D((JU) bus.S());
                }
            }
            // All collected edges are routed in one simpleRouter pass after every bus has been
            // handled.
            RouteSimpleEdges(graph, simpleEdges, hider);
            hider.Q();
            CleanUp(graph);
            pass = 0;
        }
        
        /// <summary>
        /// Places bus segments for one bus, attaches its edges to them, removes the helper nodes
        /// again and reroutes the edges XUE.R reports.
        /// </summary>
        private void LayoutBus(PYE.EYE bus, KDC hider) {
            FZE graph = bus.Z();
            bool hasFixedEdges = bus.ob.Count > 0;
            DBE[] gaps = new DBE[0];
            if (hasFixedEdges) {
                gaps = ComputeGaps(bus);
                // When G holds for both direction lists, bus.P() turns the fixed edges into
                // movable ones and releases all component positions, and the bus continues along
                // the path for buses without fixed edges.
                if (gaps[0].G && gaps[1].G) {
                    bus.P();
                    hasFixedEdges = false;
                    gaps = new DBE[0];
                }
            }
            // Filled only in the fixed case, with the fixed edge segments and the new placement
            // lines, and then passed to XUE.R.
            DES segments = new MBE();
            DBE placements;
            if (hasFixedEdges) {
                // With fixed edges the placer works from the gap segments, otherwise from the bus
                // nodes.
                placements = busPlacer.P(graph, gaps);
                for (YBE edges = bus.V(); edges.O; edges.G()) {
                    // S(RY[]) rewrites the point array in place before consecutive pairs become CY
                    // segments.
                    RY[] points = S(graph.AN(edges.PE).I());
                    for (int i = 1; i < points.Length; ++i)
                        segments.M(new CY(points[i - 1], points[i]));
                }
                for (HG it = placements.HE(); it.I; ) {
                    QFC line = ((EPC) it.Z()).L();
                    // Each placement contributes one segment from (S, T) to (R, K) of its QFC
                    // line.
                    segments.M(new CY(new RY(line.S(), line.T()), new RY(line.R(), line.K())));
                }
            }
            else {
                placements = busPlacer.P(graph, bus.T());
            }
            hider.J(bus.V());
            VSE busNodes;
            if (hasFixedEdges) {
                // For buses with fixed edges the iteration count is forced to 1 for this call and
                // restored afterwards, so AEE keeps the value set by the user.
                int iterations = segmentPlacer.P();
                segmentPlacer.S(1);
                busNodes = segmentPlacer.S(bus, placements);
                segmentPlacer.S(iterations);
            }
            else {
                busNodes = segmentPlacer.S(bus, placements);
            }
            UBE busEdges = new UBE();
            // Gathers the edges on each new bus node's chain that starts at AE and follows SE.
            for (REE nodes = busNodes.OS(); nodes.O; nodes.G()) {
                for (ABE edge = nodes.RE.AE; edge != null; edge = edge.SE)
                    busEdges.M(edge);
            }
            // All bus edges are passed to hider.D before XUE.R checks them against busEdges and
            // segments.
            hider.D(new UBE(bus.L()));
            UBE invalidEdges = XUE.R(bus, busEdges, segments);
            // The helper nodes from the placements and from segmentPlacer are removed from the
            // graph whatever XUE.R returned.
            for (HG it = placements.HE(); it.I; )
                graph.QE(((EPC) it.Z()).T());
            for (REE nodes = busNodes.OS(); nodes.O; nodes.G())
                graph.QE(nodes.RE);
            // Reported edges are rerouted first; with reportErrors the exception comes only after
            // that rerouting and names the edge returned by JS.
            if (! invalidEdges.G) {
                RouteBusEdges(bus, invalidEdges);
                if (reportErrors)
                    throw new System.InvalidOperationException("Invalid port for edge " + invalidEdges.JS());
            }
        }
        
        /// <summary>
        /// Routes the given edges with simpleRouter while only they are marked in a selection map.
        /// The map is registered under SimpleRoutingEdgeKey and router.FT points at it before PF;
        /// afterwards the key, the AllowRigModification option and the map are undone in that
        /// order.
        /// </summary>
        private void RouteSimpleEdges(FZE graph, UBE edges, KDC hider) {
            // No routing happens when G holds for edges.
            if (edges.G)
                return;
            hider.D(edges);
            XBE selection = graph.BC();
            S((WBE) selection, (MBE) edges);
            router.QEE("AllowRigModification", true);
            router.MF = POE.P;
            router.FT = SimpleRoutingEdgeKey;
            graph.LC(SimpleRoutingEdgeKey, selection);
            simpleRouter.PF(graph);
            graph.TC(SimpleRoutingEdgeKey);
            router.QEE("AllowRigModification", false);
            graph.SC(selection);
        }
        
        /// <summary>
        /// Works like RouteSimpleEdges but with its own KDC: all bus edges go to J, the edges to
        /// reroute to D, and Q runs after routing; AllowRigModification is left as it is.
        /// </summary>
        private void RouteBusEdges(PYE.EYE bus, UBE edges) {
            FZE graph = bus.Z();
            XBE selection = graph.BC();
            S((WBE) selection, (MBE) edges);
            KDC hider = new KDC(graph);
            hider.J(bus.L());
            hider.D(edges);
            router.MF = POE.P;
            router.FT = SimpleRoutingEdgeKey;
            graph.LC(SimpleRoutingEdgeKey, selection);
            simpleRouter.PF(graph);
            graph.TC(SimpleRoutingEdgeKey);
            hider.Q();
            graph.SC(selection);
        }
        
        /// <summary>
        /// Skipped when IEE is false; otherwise IHE with DX set runs on the graph between V and Q
        /// of a fresh KDC.
        /// </summary>
        private void CleanUp(FZE graph) {
            if (! cleanUp)
                return;
            KDC hider = new KDC(graph);
            hider.V();
            IHE remover = new IHE();
            remover.DX = true;
            remover.PF(graph);
            hider.Q();
        }
        
        /// <summary>
        /// Gives other classes in the assembly the shared router; changes made through it also
        /// affect simpleRouter.
        /// </summary>
        internal virtual MYE PEE() {
            return router;
        }
        
        /// <summary>
        /// With scope 1 and no data under FT, S receives an empty edge cursor, so no edge of the
        /// graph is grouped.
        /// </summary>
        private PYE.EYE[] FindBuses(FZE graph) {
            if (scope == 0)
                return S(graph, graph.ZS(), graph.RE(MN));
            if (scope != 1)
                throw new System.InvalidOperationException("Scope is not valid: " + scope);
            OBE subset = graph.RE(FT);
            UBE edges = (subset != null) ? new UBE(graph.ZS(), subset) : new UBE();
            return S(graph, edges.DS(), graph.RE(MN));
        }
        
        /// <summary>
        /// Builds, for each of two directions, a list of CY segments from the straight paths
        /// collector forms out of the fixed edges. With REE 5, TEE 10 and useNodeMargin on, margin
        /// is max(2.5, 2.5) = 2.5 and distance 12.5; with useNodeMargin off, margin is 0 and the
        /// segments are not widened.
        /// </summary>
        private DBE[] ComputeGaps(PYE.EYE bus) {
            XUE.YUE collector = new XUE.YUE();
            double margin = useNodeMargin ? System.Math.Max(0.5 * this.REE, 2.5) : 0.0;
            double distance = this.TEE + margin;
            FZE graph = bus.Z();
            for (YBE edges = bus.V(); edges.O; edges.G()) {
                ABE edge = edges.PE;
                // EJE.RE gets the edge path, both end nodes' bounds and distance; its points pass
                // through S(RY[]) before collector takes them.
                RY[] points = EJE.RE(graph.ZC(edge), graph.IC(edge.O), graph.IC(edge.G), distance).I();
                collector.S(S(points));
            }
            // collector.F runs once, after every fixed edge is added and before the per-direction
            // lists are read.
            collector.F();
            // directions holds true then false; the second entry keeps the default false.
            bool[] directions = new bool[2];
            directions[0] = true;
            DBE[] result = new DBE[directions.Length];
            for (int i = 0; i < directions.Length; ++i) {
                DBE paths = collector.P(directions[i]);
                result[i] = new IES(paths.Count);
                for (HG it = paths.HE(); it.I; ) {
                    // Each path gives one segment between the WC positions of its P and S nodes,
                    // widened by margin at both ends.
                    PYE.CYE path = (PYE.CYE) it.Z();
                    RY first = collector.I().WC(path.P());
                    RY last = collector.I().WC(path.S());
                    result[i].M(P(first, last, margin));
                }
            }
            return result;
        }
        
        /// <summary>
        /// Raster interval that NYE rounds to when LEE is true; NEE starts it at 10.
        /// </summary>
        public virtual int AG {
            get {
                return router.AG;
            }
            set {
                router.AG = value;
            }
        }
        /// <summary>
        /// Switches NYE between raster-based and free distribution of positions.
        /// </summary>
        public virtual bool LEE {
            get {
                return router.LEE;
            }
            set {
                router.LEE = value;
            }
        }
        public virtual int TEE {
            get {
                return router.TEE;
            }
            set {
                router.TEE = value;
            }
        }
        /// <summary>
        /// Forwards to router.ISE; NYE uses it as the spacing between positions and as the
        /// clearance around obstacles, and ComputeGaps derives its margin from it.
        /// </summary>
        public virtual int REE {
            get {
                return router.ISE;
            }
            set {
                router.ISE = value;
            }
        }
        public virtual double KEE {
            get {
                return router.KEE;
            }
            set {
                router.KEE = value;
            }
        }
        public virtual bool QF {
            get {
                return router.QF;
            }
            set {
                router.QF = value;
            }
        }
        public virtual int FEE {
            get {
                return busPlacer.L();
            }
            set {
                busPlacer.S(value);
            }
        }
        /// <summary>
        /// The setter also copies the new busPlacer value into segmentPlacer, keeping both equal as
        /// in the constructor.
        /// </summary>
        public virtual double VEE {
            get {
                return busPlacer.S();
            }
            set {
                busPlacer.S(value);
                segmentPlacer.S(busPlacer.S());
            }
        }
        /// <summary>
        /// LayoutBus overrides this count for one call on buses with fixed edges and then restores
        /// it.
        /// </summary>
        public virtual int AEE {
            get {
                return segmentPlacer.P();
            }
            set {
                segmentPlacer.S(value);
            }
        }
        public virtual bool IEE {
            get {
                return cleanUp;
            }
            set {
                cleanUp = value;
            }
        }
        /// <summary>
        /// Key of the edge subset data read when scope is 1.
        /// </summary>
        public virtual System.Object FT {
            get {
                return subsetKey;
            }
            set {
                if (value == null)
                    throw new System.ArgumentException("null");
                subsetKey = value;
            }
        }
        /// <summary>
        /// Stored as sbyte; values other than 0 and 1 are accepted here and only rejected by
        /// FindBuses at layout time.
        /// </summary>
        public virtual SOE ZEE {
            get {
                return (SOE) scope;
            }
            set {
                scope = (sbyte) value;
            }
        }
        
        /// <summary>
        /// Returns true only for a known key with a value of the expected type; e.g. "MinTLCount"
        /// with 5 sets D.op and returns true, while the same key with 5.0, or an unknown key,
        /// changes nothing and returns false.
        /// </summary>
        public virtual bool QEE(string key, System.Object value) {
            bool handled = false;
            if ("CenterPC".Equals(key)) {
                if (value is bool) {
                    D.oo = MAC.R((System.IConvertible) value);
                    handled = true;
                }
            }
            else if ("EFB".Equals(key)) {
                if (value is bool) {
                    useNodeMargin = MAC.R((System.IConvertible) value);
                    handled = true;
                }
            }
            else if ("MinTLCount".Equals(key)) {
                if (value is int) {
                    D.op = MAC.P((System.IConvertible) value);
                    handled = true;
                }
            }
            else if ("ReportAllErrors".Equals(key)) {
                if (value is bool) {
                    reportErrors = MAC.R((System.IConvertible) value);
                    handled = true;
                }
            }
            else if ("TLMultiplicity".Equals(key)) {
                if (value is int) {
                    D.L = MAC.P((System.IConvertible) value);
                    handled = true;
                }
            }
            return handled;
        }
        
        /// <summary>
        /// Groups edges into EYE objects keyed by the K of their QUE descriptor, in cursor order
        /// after BE. An edge without a descriptor, or any edge when descriptors is null, gets a new
        /// QUE built on a fresh object. bus.S throws when an edge reaches the same bus twice.
        /// </summary>
        internal static PYE.EYE[] S(FZE graph, YBE edges, OBE descriptors) {
            IVC buses = new VAC();
            for (edges.BE(); edges.O; edges.G()) {
                ABE edge = edges.PE;
                QUE descriptor;
                if (descriptors == null || descriptors.Q(edge) == null)
                    descriptor = new QUE(new System.Object());
                else
                    descriptor = (QUE) descriptors.Q(edge);
                PYE.EYE bus;
                if (buses.Q(descriptor.K)) {
                    bus = (PYE.EYE) buses.M(descriptor.K);
                }
                else {
                    bus = new PYE.EYE(graph, descriptor.K);
                    buses.D(descriptor.K, bus);
                }
                bus.S(edge, descriptor);
            }
            // PAC.P is applied to the list before it is copied into the returned array.
            DBE list = new IES(buses.G());
            PAC.P(list);
            return (PYE.EYE[]) list.GE(new PYE.EYE[list.Count]);
        }
        
        /// <summary>
        /// Reads the LEVEL entry of the data under K; 0 when that data is absent.
        /// </summary>
        internal static int P(Graph graph) {
            if (graph.RE(K) == null)
                return 0;
            return graph.RE(K).J("LEVEL");
        }
        
        /// <summary>
        /// Appends every source to target in array order; a null array adds nothing.
        /// </summary>
        internal static void  S(DES target, DES[] sources) {
            if (sources != null) {
                for (int i = 0; i < sources.Length; ++i)
                    target.D(sources[i]);
            }
        }
        
        /// <summary>
        /// Sets true in map for each listed edge; other entries are left untouched.
        /// </summary>
        internal static void  S(WBE map, MBE edges) {
            JU cursor = edges.JE();
            for (; cursor.O; cursor.G()) {
                map.U(cursor.SE, true);
            }
        }
        
        /// <summary>
        /// Returns a reversed copy and leaves the input unchanged; e.g. [a, b, c] gives [c, b, a].
        /// </summary>
        internal static RY[] P(RY[] points) {
            RY[] reversed = new RY[points.Length];
            for (int i = 0; i < points.Length; ++i) {
                reversed[points.Length - 1 - i] = points[i];
            }
            return reversed;
        }
        
        // this method checks whether the edges of the graph are ortho-linear polylines
        // returns false if some connecting line of a polyline is NOT ortho-linear
        internal static bool S(FZE graph) {
            // Same test as IsOrthogonal, but over every edge of the graph rather than only fixed
            // bus edges.
            YBE edges = graph.ZS();
            for (; edges.O; edges.G()) {
                RY[] points = graph.AN(edges.PE).I();
                for (int i = 1; i < points.Length; ++i) {
                    RY previous = points[i - 1];
                    RY current = points[i];
                    if (! P(previous.S, current.S) && ! P(previous.P, current.P)) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Equality within F: 3.00005 and 3.0 match, 3.0002 and 3.0 do not.
        /// </summary>
        internal static bool P(double first, double second) {
            return System.Math.Abs(first - second) < F;
        }
        internal static int S(double first, double second) {
            return first.CompareTo(second);
        }
        internal static double T(double value) {
            return SPC.P(value, 1);
        }
        internal static double L(double value) {
            return SPC.L(value, 1);
        }
        internal static double P(double value) {
            return SPC.S(value, 1);
        }
        internal static double S(double value) {
            return SPC.S(value, 3);
        }
        internal static RY S(RY point) {
            return new RY(S(point.S), S(point.P));
        }
        internal static LY S(LY size) {
            return new LY(S(size.HE), S(size.UE));
        }
        /// <summary>
        /// Rewrites each entry in place through S(RY) and returns the same array; null gives null.
        /// </summary>
        internal static RY[] S(RY[] points) {
            if (points != null) {
                for (int i = 0; i < points.Length; ++i)
                    points[i] = S(points[i]);
                return points;
            }
            return null;
        }
        internal static QFC S(QFC line) {
            return new QFC(S(line.S()), S(line.T()), S(line.R()), S(line.K()));
        }
        /// <summary>
        /// Returns the first segment (atSource) or the last segment of a point list, built from the
        /// T and R members, or null when the two points share neither R nor T exactly; the list
        /// needs at least two entries. NYE collects node obstacles with it.
        /// </summary>
        internal static QFC S(RY[] points, bool atSource) {
            RY first, second;
            if (atSource) {
                first = new RY(points[0].T, points[0].R);
                second = new RY(points[1].T, points[1].R);
            }
            else {
                first = new RY(points[points.Length - 1].T, points[points.Length - 1].R);
                second = new RY(points[points.Length - 2].T, points[points.Length - 2].R);
            }
            return (first.R == second.R || first.T == second.T)?new QFC(first, second):null;
        }
        /// <summary>
        /// Box around a segment widened by margin on every side; with S 0, T 0, R 10, K 0 and
        /// margin 2 the arguments are -2, -2, 14 and 4.
        /// </summary>
        internal static JY S(QFC line, double margin) {
            return new JY.DY(System.Math.Min(line.S(), line.R()) - margin, System.Math.Min(line.T(), line.K()) - margin, System.Math.Abs(line.R() - line.S()) + 2.0 * margin, System.Math.Abs(line.K() - line.T()) + 2.0 * margin);
        }
        /// <summary>
        /// With x 5, y 5, width 10, height 20 and margin 1 the arguments are 4, 4, 12 and 22.
        /// </summary>
        internal static JY S(double x, double y, double width, double height, double margin) {
            return new JY.DY(x - margin, y - margin, width + 2.0 * margin, height + 2.0 * margin);
        }
        /// <summary>
        /// Extends a segment by extension at both ends along its own axis. When R matches, the T
        /// range is widened: T 10 and 40 with extension 2.5 give 7.5 and 42.5 at the same R;
        /// otherwise the R range is widened at the T of first. An extension within F of 0 returns
        /// the points as given.
        /// </summary>
        internal static CY P(RY first, RY second, double extension) {
            if (P(extension, 0.0)) {
                return new CY(first, second);
            }
            else if (P(first.R, second.R)) {
                double min = System.Math.Min(first.T, second.T);
                double max = System.Math.Max(first.T, second.T);
                return new CY(new RY(min - extension, first.R), new RY(max + extension, first.R));
            }
            else {
                double min = System.Math.Min(first.R, second.R);
                double max = System.Math.Max(first.R, second.R);
                return new CY(new RY(first.T, min - extension), new RY(first.T, max + extension));
            }
        }
        /// <summary>
        /// Intersects by the parametric form start + ratio * (dx, dy) along line, after
        /// line.S(other) is tested. With line S 0, T 0, R 10, K 0 and other S 4, T -5, R 4, K 5: dx
        /// 10, dy 0, otherDx 0, otherDy 10, denominator -100, ratio -40 / -100 = 0.4, giving the
        /// point 4, 0.
        /// </summary>
        internal static QY S(QFC line, QFC other, bool includeEnds) {
            if (! line.S(other))
                return null;
            double dx = line.R() - line.S();
            double dy = line.K() - line.T();
            double otherDx = other.R() - other.S();
            double otherDy = other.K() - other.T();
            // Cross product of the two direction vectors; it is exactly zero only when they are
            // parallel.
            double denominator = otherDx * dy - otherDy * dx;
            // stop in case of division by zero
            if (denominator == 0.0)
                return null;
            double ratio = (otherDx * (other.T() - line.T()) + otherDy * (line.S() - other.S())) / denominator;
            // stop if intersection lies on an end of this line
            if (! includeEnds && (P(ratio, 0.0) || P(ratio, 1.0)))
                return null;
            return new QY.ZY(line.S() + ratio * dx, line.T() + ratio * dy);
        }
        /// <summary>
        /// Returns the coordinates along line where perpendicular axis-parallel segments cross it,
        /// in segment order, with the ends of the crossing segment included; a slanted line gives
        /// an empty array. Orientation is tested with exact equality. For a horizontal line each
        /// entry is the F member of the crossing, otherwise the V member.
        /// </summary>
        internal static double[] S(QFC line, DES segments) {
            bool horizontal = line.T() == line.K();
            bool vertical = line.S() == line.R();
            if (! horizontal && ! vertical)
                return new double[0];
            IES result = new IES();
            for (HG it = segments.HE(); it.I; ) {
                QFC other = (QFC) it.Z();
                bool otherHorizontal = other.T() == other.K();
                bool otherVertical = other.S() == other.R();
                // skip if no intersection can exist
                if (! otherHorizontal && ! otherVertical)
                    continue;
                if ((horizontal && otherHorizontal) || (vertical && otherVertical))
                    continue;
                QY intersection = S(other, line, true);
                if (intersection != null)
                    result.M(S(intersection, horizontal));
            }
            return S((DES) result);
        }
        /// <summary>
        /// Borders named by their corners, in the order top, right, bottom, left, matching
        /// Directions; each runs from its corner with the smaller coordinate when F and V are not
        /// negative.
        /// </summary>
        internal static QFC[] S(FQE rectangle) {
            RY topLeft = new RY(rectangle.R, rectangle.K);
            RY topRight = new RY(rectangle.R + rectangle.F, rectangle.K);
            RY bottomRight = new RY(rectangle.R + rectangle.F, rectangle.K + rectangle.V);
            RY bottomLeft = new RY(rectangle.R, rectangle.K + rectangle.V);
            QFC[] sides = new QFC[4];
            sides[0] = new QFC(topLeft, topRight);
            sides[1] = new QFC(topRight, bottomRight);
            sides[2] = new QFC(bottomLeft, bottomRight);
            sides[3] = new QFC(topLeft, bottomLeft);
            return sides;
        }
        /// <summary>
        /// When vector.I() is at most distance, end is returned unchanged; otherwise vector is
        /// scaled by (I() - distance) / I(), e.g. 0.75 for I() 20 and distance 5, and passed with
        /// end to IY.F.
        /// </summary>
        internal static RY S(RY start, RY end, double distance) {
            IY vector = new IY(start, end);
            if (vector.I() <= distance)
                return end;
            vector.V((vector.I() - distance) / vector.I());
            return IY.F(end, vector);
        }
        /// <summary>  Rounds the specified coordinate <code>value</code> so that it lies in a
        /// raster defined by the given <code>offset</code> and <code>raster</code> interval.
        /// </summary>
        /// <param name="value"> the given position
        /// </param>
        /// <param name="offset">  the offset of the raster 
        /// </param>
        /// <param name="raster"> the interval size of the raster
        /// </param>
        /// <returns> the given position rounded according to the given raster
        /// </returns>
        internal static double S(double value, int offset, int raster) {
            // Rounds to the nearest raster coordinate, with no direction given to RoundToRaster.
            return RoundToRaster(value, offset, raster, default(System.Nullable<bool> ));
        }
        
        /// <summary>  Rounds the specified coordinate <code>value</code> so that it lies in the
        /// raster defined by the given <code>offset</code> and <code>raster</code> parameters.
        /// </summary>
        /// <param name="value"> the coordinate
        /// </param>
        /// <param name="offset">  the offset of the raster 
        /// </param>
        /// <param name="raster"> the raster interval
        /// </param>
        /// <param name="upwards"> if true, the value is rounded upwards,
        /// otherwise the value is rounded downwards
        /// </param>
        /// <returns> the rounded coordinate
        /// </returns>
        internal static double S(double value, int offset, int raster, bool upwards) {
            // upwards picks the raster coordinate above or below a value that is not already on
            // the raster.
            return RoundToRaster(value, offset, raster, new System.Nullable<bool> (upwards));
        }
        /// <summary>
        /// Finds the raster coordinate at or below value, then decides. With offset 0 and raster
        /// 10, value 23 gives index 2 and rounded 20; with no direction 23 stays 20 since 3 &lt; 5
        /// while 27 becomes 30; with upwards true 23 becomes 30, with false 20. A value within F of
        /// rounded returns rounded in every mode.
        /// </summary>
        private static double RoundToRaster(double value, int offset, int raster, System.Nullable<bool > upwards) {
            double start = offset;
            double interval = raster;
            double index = System.Math.Floor((value - start) / interval);
            double rounded = System.Math.Floor(0.5 + index * interval + start);
            if (P(value, rounded))
                return rounded;
            if (upwards.HasValue) {
                if (MAC.R((System.IConvertible) upwards))
                    return rounded + interval;
                else
                    return rounded;
            }
            else if (System.Math.Abs(value - rounded) < 0.5 * interval)
                // round coordinate value to the nearest raster coordinate
                return rounded;
            else
                return rounded + interval;
        }
        
        /// <summary>  Rounds the specified coordinate <code>value</code> so that it lies in a
        /// raster that is defined by the given <code>offset</code> and <code>raster</code> interval.
        /// The result must lie within the given bounds.
        /// </summary>
        /// <param name="value"> the given position
        /// </param>
        /// <param name="offset">  the offset of the raster 
        /// </param>
        /// <param name="raster"> the interval size of the raster
        /// </param>
        /// <param name="min"> the lower bound
        /// </param>
        /// <param name="max"> the upper bound
        /// </param>
        /// <returns> the given position rounded according to the given raster, or
        /// <code>NaN</code> if no raster coordinate lies within the bounds
        /// </returns>
        internal static double S(double value, int offset, int raster, double min, double max) {
            // Nearest raster coordinate shifted by at most one interval into range. With raster
            // 10, offset 0 and value 23: min 25, max 40 moves 20 up to 30; min 31, max 39 moves 20
            // to 30, still below 31, so NaN is returned.
            double rounded = S(value, offset, raster);
            if (rounded < min)
                rounded += raster;
            if (rounded > max)
                rounded -= raster;
            if (rounded < min)
                return System.Double.NaN;  // return invalid value
            return rounded;
        }
        internal static double S(QY point, bool horizontal) {
            return horizontal?point.F:point.V;
        }
        internal static double S(RY point, bool horizontal) {
            return horizontal?point.T:point.R;
        }
        /// <summary>
        /// Copies the values into an array in iteration order, converting each element with MAC.V.
        /// </summary>
        internal static double[] S(DES values) {
            double[] result = new double[values.Count];
            int index = 0;
            for (HG it = values.HE(); it.I; ) {
                result[index] = MAC.V((System.IConvertible) it.Z());
                ++index;
            }
            return result;
        }
        /// <summary>
        /// One group of edge ends at a single node, keyed by id. edges keeps every added edge while
        /// openEdges holds those not yet removed by cell; nu is filled by AddEdgeEnd, nv holds a
        /// path from MKC, and nw a fixed position that stays null for movable components.
        /// </summary>
        internal class BYE {
            private readonly KSE node;
            private readonly System.Object id;
            private readonly UBE edges;
            private readonly UBE openEdges;
            internal readonly UBE nu;
            internal DES nv = null;
            internal RY nw = null;
            internal BYE(KSE node, System.Object id) {
                this.node = node;
                this.id = id;
                edges = new UBE();
                openEdges = new UBE();
                nu = new UBE();
            }
            internal virtual System.Object K() {
                return id;
            }
            internal virtual KSE T() {
                return node;
            }
            internal virtual UBE P() {
                return nu;
            }
            internal virtual DES L() {
                return nv;
            }
            internal virtual RY V() {
                return nw;
            }
            internal virtual void  S(RY position) {
                nw = position;
            }
            internal virtual YBE R() {
                return edges.DS();
            }
            internal virtual YBE S() {
                return openEdges.DS();
            }
            internal virtual UBE I() {
                return openEdges;
            }
            internal virtual ABE Z() {
                return openEdges.JS();
            }
            internal virtual void  S(System.Collections.IComparer comparer) {
                edges.XE(comparer);
                openEdges.XE(comparer);
            }
            /// <summary>
            /// Adds the edge to both lists; the returned cell is the handle S(QEE) later needs to
            /// take it out of openEdges, while edges keeps it.
            /// </summary>
            internal virtual QEE S(ABE edge) {
                edges.M(edge);
                return openEdges.I(edge);
            }
            internal virtual void  S(QEE cell) {
                openEdges.ME(cell);
            }
            /// <summary>
            /// True when the ON value of every edge, after S(RY), equals that of the edge from
            /// edges.JS(); the comparison uses Equals, not the F tolerance.
            /// </summary>
            internal virtual bool F() {
                FZE graph = (FZE) node.H;
                RY first = PYE.S(graph.ON(edges.JS()));
                YBE cursor = edges.DS();
                for (; cursor.O; ) {
                    RY other = PYE.S(graph.ON(cursor.PE));
                    if (! first.Equals(other))
                        return false;
                    else
                        cursor.G();
                }
                return true;
            }
            public override System.String ToString() {
                return "[node=" + node + " id=" + id + "]";
            }
        }
        internal class EYE:System.IComparable {
            private readonly FZE graph;
            private readonly System.Object busId;
            /// <summary>
            /// Sum over the bus's nodes of MAC.L applied to the T and R members of each node's EN
            /// value, added once per node in AddNode; CompareTo uses it to break ties.
            /// </summary>
            private long cost = 0;
            private readonly UBE edges; // all edges of this bus
            internal readonly UBE ob; // edges with fixed routes
            private readonly UBE movableEdges; // edges that are routed by the bus layout
            private readonly VSE nodes; // nodes of this bus
            private readonly IEE nodeComponents; // nodes -> components by id
            private readonly IEE results; // nodes -> results
            private readonly XBE sourceComponents; // edges -> source components
            private readonly XBE targetComponents; // edges -> target components
            private readonly MBE components;
            private readonly PYE.ComponentSet movable; // components without fixed position
            
            internal EYE(FZE graph, System.Object busId) {
                this.graph = graph;
                this.busId = busId;
                edges = new UBE();
                ob = new UBE();
                movableEdges = new UBE();
                nodes = new VSE();
                nodeComponents = TJC.L();
                results = TJC.L();
                sourceComponents = TJC.R();
                targetComponents = TJC.R();
                components = new MBE();
                movable = new PYE.ComponentSet();
            }
            /// <summary>
            /// Registers the edge and both its ends; descriptor.I decides whether it goes to ob or
            /// to movableEdges. An edge already known through sourceComponents throws before
            /// anything changes.
            /// </summary>
            internal virtual void  S(ABE edge, QUE descriptor) {
                if (L(edge)) {
                    throw new System.ArgumentException("Edge is already part of this bus: " + edge);
                }
                edges.M(edge);
                if (descriptor.I)
                    ob.M(edge);
                else
                    movableEdges.M(edge);
                AddEdgeEnd(edge, descriptor, true);
                AddEdgeEnd(edge, descriptor, false);
            }
            /// <summary>
            /// Finds or creates the component for one end, keyed by node and by descriptor.F at the
            /// source or descriptor.V at the target. New components start movable; since Add runs
            /// only on creation, one fixed edge pins a component shared with movable edges until
            /// P() releases it. The pinned position comes from YN at the source or ON at the
            /// target, passed through S(RY).
            /// </summary>
            private void  AddEdgeEnd(ABE edge, QUE descriptor, bool source) {
                KSE node = source ? edge.O : edge.G;
                System.Object componentId = source ? descriptor.F : descriptor.V;
                AddNode(node);
                PYE.BYE component = S(node, componentId);
                if (component == null) {
                    component = new PYE.BYE(node, componentId);
                    ((IVC) nodeComponents.Q(node)).D(componentId, component);
                    components.M(component);
                    movable.Add(component);
                }
                if (descriptor.I) {
                    movable.Remove(component);
                    component.nw = source ? PYE.S(graph.YN(edge)) : PYE.S(graph.ON(edge));
                }
                XBE map = source ? sourceComponents : targetComponents;
                map.H(edge, component);
                component.nu.M(edge);
                // The path from MKC.P is refined by a second overload and stored only when
                // non-null and not G; otherwise an earlier stored path stays.
                DES path = MKC.P((Graph) graph, edge, source);
                path = MKC.P(graph, edge, path, source);
                if (path != null && ! path.G)
                    component.nv = path;
            }
            /// <summary>
            /// Throws for a node graph.PS rejects; each node is added once, with an empty id map
            /// for its components and its size added to cost.
            /// </summary>
            private void  AddNode(KSE node) {
                if (! graph.PS(node)) {
                    throw new System.ArgumentException("This graph does not contain the node " + node.ToString());
                }
                if (! L(node)) {
                    nodes.M(node);
                    nodeComponents.H(node, new VAC());
                    RY size = ((FZE) node.H).EN(node);
                    cost += MAC.L(size.T) + MAC.L(size.R);
                }
            }
            /// <summary>  Treats the fixed edges of this bus as movable edges and releases
            /// the positions of all components.
            /// </summary>
            internal void  P() {
                // Order matters: ob is copied into movableEdges before Clear. Every component
                // loses its position and rejoins movable; Add ignores components already there.
                movableEdges.D(ob); // adds all elements of ob to movableEdges
                ob.Clear();
                JU cursor = components.JE();
                for (; cursor.O; cursor.G()) {
                    PYE.BYE component = (PYE.BYE) cursor.SE;
                    component.S((RY) null);
                    movable.Add(component);
                }
            }
            /// <summary>
            /// Stores the candidate result NYE.S computed for the node; F() returns the whole map.
            /// </summary>
            internal virtual void  S(KSE node, THE result) {
                results.H(node, result);
            }
            internal virtual IEE F() {
                return results;
            }
            /// <summary>
            /// An edge counts as part of the bus once its source component is recorded.
            /// </summary>
            internal virtual bool L(ABE edge) {
                return sourceComponents.Q(edge) != null;
            }
            internal virtual bool L(KSE node) {
                return nodeComponents.Q(node) != null;
            }
            /// <summary>
            /// Expects a node for which L(node) is true; for any other node the map lookup yields
            /// null and the call on it fails.
            /// </summary>
            internal virtual DES P(KSE node) {
                return ((IVC) nodeComponents.Q(node)).G();
            }
            internal virtual PYE.BYE S(KSE node, System.Object componentId) {
                return (PYE.BYE) ((IVC) nodeComponents.Q(node)).M(componentId);
            }
            internal virtual PYE.BYE S(ABE edge) {
                return (PYE.BYE) sourceComponents.Q(edge);
            }
            internal virtual PYE.BYE P(ABE edge) {
                return (PYE.BYE) targetComponents.Q(edge);
            }
            internal virtual System.Object R() {
                return busId;
            }
            internal virtual FZE Z() {
                return graph;
            }
            internal virtual YBE L() {
                return edges.DS();
            }
            internal virtual YBE V() {
                return ob.DS();
            }
            internal virtual YBE S() {
                return movableEdges.DS();
            }
            internal virtual REE T() {
                return nodes.OS();
            }
            internal virtual DES I() {
                return PAC.S((DES) components);
            }
            internal virtual DES K() {
                return PAC.S((DES) movable.items);
            }
            /// <summary>  Compares this bus structure with another one to sort them by relevance.
            /// Buses with more nodes come first; buses with the same number of nodes are
            /// compared by the sum of their node sizes.
            /// </summary>
            /// <param name="o">  another bus structure
            /// </param>
            /// <returns> a negative value, zero or a positive value if this bus structure is less than,
            /// equal to or greater than the argument <code>o</code>
            /// </returns>
            public virtual int CompareTo(System.Object o) {
                // With equal node counts, costs 100 and 140 give -1 for the bus with cost 100. The
                // node-count comparison passes the other bus's count first.
                PYE.EYE other = (PYE.EYE) o;
                int result = TLE.I(other.nodes.Count, nodes.Count);
                if (result == 0)
                    if (cost < other.cost)
                        return - 1;
                    else if (cost > other.cost)
                        return 1;
                    else
                        return 0;
                return result;
            }
            public override System.String ToString() {
                return "[n=" + nodes.Count + " e=" + edges.Count + " movable=" + movable.Count() + "]";
            }
        }
        /// <summary>
        /// Components in insertion order with removal by cell: cells maps each item to the cell
        /// from items.V, so Add ignores duplicates and Remove finds the cell to drop from items;
        /// unknown items are ignored.
        /// </summary>
        private class ComponentSet {
            internal readonly IVC cells;
            internal readonly MBE items;
            internal ComponentSet() {
                cells = new VAC();
                items = new MBE();
            }
            internal virtual void  Clear() {
                cells.U();
                items.Clear();
            }
            internal virtual void  Add(System.Object item) {
                if (! cells.Q(item)) {
                    QEE cell = items.V(item);
                    cells.D(item, cell);
                }
            }
            internal virtual void  Remove(System.Object item) {
                if (cells.Q(item)) {
                    QEE cell = (QEE) cells.J(item);
                    items.ME(cell);
                }
            }
            internal virtual HG Iterator() {
                return items.HE();
            }
            /// <summary>
            /// Count comes from cells, not from items.
            /// </summary>
            internal virtual int Count() {
                return cells.V();
            }
        }
        internal class CYE {
            private readonly KSE first; // first node in the straight edge path
            private readonly KSE last; // last node in the straight edge path
            private readonly double length; // distance between first and last node
            private readonly UBE path; // the path edges
            
            private CYE() {
                path = new UBE();
                first = null;
                last = null;
                length = System.Double.NegativeInfinity;
            }
            private CYE(UBE path, KSE first, KSE last, double length) {
                this.path = path;
                this.first = first;
                this.last = last;
                this.length = length;
            }
            /// <summary>
            /// Walks from start while NextEdge finds a continuation; every step strictly increases
            /// T (forward) or R (backward), so the walk cannot return to a node and ends. With no
            /// edge the private constructor gives null ends and length negative infinity; otherwise
            /// length is K between the WC positions of start and the last node.
            /// </summary>
            internal static PYE.CYE P(FZE graph, KSE start, bool forward) {
                UBE edges = new UBE();
                KSE current = start;
                ABE edge = NextEdge(graph, current, forward);
                for (; edge != null; edge = NextEdge(graph, current, forward)) {
                    current = edge.W(current);
                    edges.M(edge);
                }
                if (edges.G)
                    return new PYE.CYE();
                return new PYE.CYE(edges, start, current, graph.WC(start).K(graph.WC(current)));
            }
            /// <summary>
            /// Returns the first incident edge, in ME order, whose other node has the same R within
            /// F and larger T (forward), or the same T within F and larger R (backward).
            /// </summary>
            private static ABE NextEdge(FZE graph, KSE node, bool forward) {
                RY position = graph.WC(node);
                for (YBE edges = node.ME(); edges.O; edges.G()) {
                    RY next = graph.WC(edges.PE.W(node));
                    if (forward && PYE.P(position.R, next.R) && position.T < next.T)
                        return edges.PE;
                    else if (! forward && PYE.P(position.T, next.T) && position.R < next.R)
                        return edges.PE;
                }
                return null;
            }
            internal virtual UBE T() {
                return path;
            }
            internal virtual KSE P() {
                return first;
            }
            internal virtual KSE S() {
                return last;
            }
            internal virtual double L() {
                return length;
            }
            public override System.String ToString() {
                return "[first=" + first + " last=" + last + " length=" + length + "]";
            }
        }
        /// <summary>
        /// Holds oo (spread positions from the interval middle, "CenterPC"), op (cap on positions
        /// per border, "MinTLCount") and L (positions per component, "TLMultiplicity"), with
        /// starting values true, 20 and 3.
        /// </summary>
        internal class NYE {
            internal bool oo;
            internal int op;
            internal int L;
            private readonly PYE owner;
            internal NYE(PYE owner) {
                this.owner = owner;
                oo = true;
                op = 20;
                L = 3;
            }
            /// <summary>
            /// For each bus node builds a THE result. Given candidates with H set are added through
            /// R(candidate, 1), all of them when the node has at most one component; for the rest
            /// only their J side bits are collected. Without given candidates all 255 bits are
            /// allowed. Nodes with more than one component request componentCount * L new
            /// positions, e.g. 2 components and L 3 request 6.
            /// </summary>
            internal virtual void  S(PYE.EYE bus) {
                OBE candidateMap = bus.Z().RE(THE.S);
                REE nodes = bus.T();
                for (; nodes.O; nodes.G()) {
                    KSE node = nodes.RE;
                    int componentCount = bus.P(nodes.RE).Count;
                    int sides = 0;
                    THE result = new THE();
                    if (candidateMap != null && candidateMap.Q(node) != null) {
                        THE given = (THE) candidateMap.Q(node);
                        for (HG it = given.V; it.I; ) {
                            EHE candidate = ((THE.PHE) it.Z()).T;
                            if (candidate.H || componentCount <= 1)
                                result.R(candidate, 1);
                            else
                                sides |= (int) candidate.J;
                        }
                    }
                    else {
                        sides = 255;
                    }
                    if (componentCount > 1)
                        this.S(bus.Z(), node, componentCount * L, sides, result);
                    bus.S(node, result);
                }
            }
            /// <summary>
            /// Generates candidates on each allowed border of the node. Obstacles are the
            /// axis-parallel first segments of edges on the AE chain and last segments of edges on
            /// the IE chain. Each position gets its offset from the centre along the border and the
            /// distance from the centre to the border across it.
            /// </summary>
            internal virtual void  S(FZE graph, KSE node, int count, int sides, THE result) {
                DBE obstacles = new IES();
                // the first and last segments of the incident edges are obstacles
                for (ABE edge = node.AE; edge != null; edge = edge.SE) {
                    QFC line = PYE.S(graph.AN(edge).I(), true);
                    if (line != null)
                        obstacles.M(PYE.S(line));
                }
                for (ABE edge = node.IE; edge != null; edge = edge.CE) {
                    QFC line = PYE.S(graph.AN(edge).I(), false);
                    if (line != null)
                        obstacles.M(PYE.S(line));
                }
                FQE bounds = graph.IC(node);
                RY center = graph.WC(node);
                QFC[] borders = PYE.S(bounds);
                for (int i = 0; i < borders.Length; ++i) {
                    if ((PYE.Directions[i] & sides) == 0)
                        continue; // proceed if this side (north/south/east/west) is not allowed
                    QFC border = PYE.S(borders[i]);
                    bool horizontal = border.T() == border.K();
                    double distance = PYE.S(border.L(), ! horizontal) - PYE.S(center, ! horizontal);
                    double min = PYE.S(PYE.S(border.L(), horizontal));
                    double max = PYE.S(PYE.S(border.P(), horizontal));
                    // Cost rises linearly from 0.2 at the centre: a border of length 40 and offset
                    // 10 give 0.2 / 40 * 10 + 0.2 = 0.25.
                    double factor = 0.2 / (max - min);
                    // Crossings of the obstacles with this border, which Distribute keeps clear by
                    // REE.
                    double[] gaps = PYE.S(border, (DES) obstacles);
                    DES positions = Distribute(count, gaps, min, max, horizontal);
                    for (HG it = positions.HE(); it.I; ) {
                        double offset = MAC.V((System.IConvertible) it.Z()) - PYE.S(center, horizontal);
                        double cost = factor * System.Math.Abs(offset) + 0.2;
                        // The offset goes into the first argument of EHE.NE on horizontal borders
                        // and into the second on vertical ones; distance takes the other.
                        if (horizontal)
                            result.R(EHE.NE(offset, distance, (MME) PYE.Directions[i], cost), 1);
                        else
                            result.R(EHE.NE(distance, offset, (MME) PYE.Directions[i], cost), 1);
                    }
                }
            }
            /// <summary>
            /// Splits up to min(total, op, count) positions over the free intervals between gaps in
            /// proportion to how many fit in each. Example without LEE, with oo, REE 5, min 0, max
            /// 100, one gap at 50 and count 6: fitting is [9, 9], total 18, remaining 6, the first
            /// share is ceil(6 * 9 / 18) = 3 inside [0, 45], then start is 55 and the last interval
            /// receives what is left.
            /// </summary>
            private IES Distribute(int count, double[] gaps, double min, double max, bool horizontal) {
                int[] fitting = this.S(gaps, min, max, horizontal);
                int total = 0;
                for (int i = 0; i < fitting.Length; ++i)
                    total += fitting[i];
                int remaining = System.Math.Min(total, System.Math.Min(this.op, count));
                IES result = new IES(remaining);
                double start = min;
                for (int i = 0; i < gaps.Length && total > 0; ++i) {
                    double gap = gaps[i];
                    // remaining * fitting[i] is multiplied as int before the division.
                    int share = MAC.S(System.Math.Ceiling((double) (remaining * fitting[i]) / (double) total));
                    // With oo an even share is raised by one, e.g. 2 becomes 3; only the count
                    // actually placed is subtracted, so an overshoot shrinks what later intervals
                    // get.
                    if (this.oo)
                        if ((share & 1) == 0)
                            share = share + 1;
                    DES positions = this.S(share, start, gap - this.owner.REE, horizontal);
                    result.D(positions);
                    remaining -= positions.Count;
                    total -= fitting[i];
                    // The next interval starts REE past the gap, as the previous one ended REE
                    // before it.
                    start = gap + this.owner.REE;
                }
                // next distribution pass for the remaining groups
                result.D(this.S(remaining, start, max, horizontal));
                return result;
            }
            /// <summary>
            /// Produces up to count positions in [min, max]. When max &lt; min or count &lt;= 0 a
            /// fresh IES(1) is returned with no position added.
            /// </summary>
            internal virtual IES S(int count, double min, double max, bool horizontal) {
                if (max < min || count <= 0)
                    return new IES(1);
                IES positions = new IES(count);
                if (this.owner.LEE) {
                    // With LEE the raster is anchored at router.ASE, T for horizontal and R
                    // otherwise, converted with MAC.S.
                    double origin = horizontal ? this.owner.router.ASE.T : this.owner.router.ASE.R;
                    int offset = MAC.S(origin);
                    double[] raster = Raster(min, max, horizontal);
                    double increment = raster[0], first = raster[1], last = raster[2];
                    if (last < first)
                        return positions;
                    int fitting = this.P(min, max, horizontal);
                    if (oo) {
                        double middle = PYE.S(0.5 * (min + max), offset, this.owner.AG, first, last);
                        if (double.IsNaN(middle))
                            return positions;
                        positions.M(middle);
                        // With increment 10, fitting 9 and count 3: floor(floor(4) / ceil(1)) = 4,
                        // so step 40 and positions middle, middle - 40 and middle + 40; count 1
                        // uses increment.
                        double step = (count == 1) ? increment : increment * System.Math.Max(1.0, System.Math.Floor(System.Math.Floor(0.5 * (fitting - 1)) / System.Math.Ceiling(0.5 * (count - 1))));
                        // Positions alternate below and above the middle; the loop ends once count
                        // is reached or both sides have left [min, max].
                        for (int i = 1; positions.Count < count; ++i) {
                            double lower = middle - step * i;
                            if (min <= lower)
                                positions.M(System.Math.Floor(lower + 0.5));
                            double upper = middle + step * i;
                            if (upper <= max && positions.Count < count)
                                positions.M(System.Math.Floor(upper + 0.5));
                            if (lower < min && max < upper)
                                break;
                        }
                    }
                    else {
                        // With increment 10, fitting 9 and count 3 the step is 10 * 4 = 40, giving
                        // first, first + 40 and first + 80.
                        double step = (count == 1) ? increment : increment * System.Math.Max(1.0, System.Math.Floor((double) (fitting - 1) / (double) (count - 1)));
                        for (double position = first; positions.Count < count && position <= last; position += step)
                            positions.M(System.Math.Floor(position + 0.5));
                    }
                }
                else {
                    double lower = PYE.L(min);
                    double upper = PYE.T(max);
                    if (oo) {
                        double middle = 0.5 * (lower + upper);
                        positions.M(PYE.P(middle));
                        // Example before P is applied: lower 0, upper 60, count 3 and REE 5 give
                        // middle 30, step 20 and half 30, so 30, 50 and 10.
                        double step = System.Math.Max(System.Math.Floor((upper - lower) / count), (double) this.owner.REE);
                        double half = 0.5 * (upper - lower);
                        for (double distance = step; positions.Count < count && distance <= half; distance += step) {
                            positions.M(PYE.P(middle + distance));
                            if (positions.Count < count)
                                positions.M(PYE.P(middle - distance));
                        }
                    }
                    else {
                        // Example: lower 0, upper 60 and count 4 give step floor(60 / 3) = 20 and
                        // rest 0, so 0, 20, 40 and 60; a nonzero rest is split evenly before the
                        // first position.
                        double step = (count == 1) ? this.owner.REE : System.Math.Max(System.Math.Floor((upper - lower) / (count - 1)), (double) this.owner.REE);
                        double rest = PYE.P((upper - lower) % step);
                        for (double position = lower + 0.5 * rest; positions.Count < count && position <= upper; position += step)
                            positions.M(PYE.P(position));
                    }
                }
                return positions;
            }
            /// <summary>  Calculates for each free interval between the given gaps the number
            /// of edge groups that fit into it.
            /// </summary>
            /// <param name="gaps">  the positions of the obstacles between the bounds
            /// </param>
            /// <param name="min"> the lower bound
            /// </param>
            /// <param name="max"> the upper bound
            /// </param>
            /// <param name="horizontal"> whether the interval is horizontal
            /// </param>
            /// <returns> the number of edge groups for each free interval
            /// </returns>
            internal virtual int[] S(double[] gaps, double min, double max, bool horizontal) {
                // Example with REE 5, min 0, max 100 and gaps [50]: counts for [0, 45] and [55,
                // 100], two entries. The margin is at least 1 even when REE is smaller.
                double margin = System.Math.Max((double) this.owner.REE, 1.0);
                int[] result = new int[gaps.Length + 1];
                double start = min;
                for (int i = 0; i < gaps.Length; ++i) {
                    double gap = gaps[i];
                    result[i] += this.P(start, gap - margin, horizontal);
                    start = gap + margin;
                }
                result[result.Length - 1] += this.P(start, max, horizontal);
                return result;
            }
            /// <summary>  Calculates the number of edge groups that fit 
            /// into the given bounds.
            /// </summary>
            /// <param name="min"> the lower bound
            /// </param>
            /// <param name="max"> the upper bound
            /// </param>
            /// <param name="horizontal"> whether the interval is horizontal
            /// </param>
            /// <returns> the number of edge groups
            /// </returns>
            internal virtual int P(double min, double max, bool horizontal) {
                // Without LEE and with oo, the span 0 to 45 with REE 5 holds 1 + 2 * floor(0.5 *
                // 45 / 5) = 9; without oo 1 + floor(45 / 5) = 10. With LEE the count comes from
                // the raster bounds and is 0 when no raster coordinate fits.
                if ((max < min))
                    return 0;
                if (this.owner.LEE) {
                    double[] raster = Raster(min, max, horizontal);
                    double increment = raster[0], first = raster[1], last = raster[2];
                    if (last < first)
                        return 0;
                    if (! oo)
                        return 1 + MAC.S(System.Math.Floor((last - first) / increment));
                    double origin = horizontal ? this.owner.router.ASE.T : this.owner.router.ASE.R;
                    int offset = MAC.S(origin);
                    double middle = PYE.S(0.5 * (min + max), offset, this.owner.AG, first, last);
                    if (double.IsNaN(middle))
                        return 0;
                    return 1 + MAC.S(System.Math.Floor((last - middle) / increment)) + MAC.S(System.Math.Floor((middle - first) / increment));
                }
                else {
                    if (oo)
                        return 1 + 2 * MAC.S(System.Math.Floor(0.5 * (max - min) / this.owner.REE));
                    else
                        return 1 + MAC.S(System.Math.Floor((max - min) / this.owner.REE));
                }
            }
            /// <summary>  Determines the increment and the rasterized bounds for a given region.
            /// </summary>
            /// <param name="min"> the lower bound
            /// </param>
            /// <param name="max"> the upper bound
            /// </param>
            /// <param name="horizontal"> whether the region is horizontal
            /// </param>
            /// <returns> an array containing the increment, and the rasterized
            /// values for min and max; the increment is the edge distance rounded up
            /// to a multiple of the grid size, but at least 1.
            /// </returns>
            private double[] Raster(double min, double max, bool horizontal) {
                // The increment is REE rounded up to a multiple of AG, at least 1: REE 5 with AG
                // 10 gives 10, REE 15 gives 20. first rounds min up and last rounds max down, e.g.
                // min 23 and max 47 give 30 and 40 with offset 0; last < first means no raster
                // coordinate fits.
                double origin = horizontal ? this.owner.router.ASE.T : this.owner.router.ASE.R;
                int offset = MAC.S(origin);
                double[] result = new double[3];
                result[0] = System.Math.Max(1.0, System.Math.Ceiling((double) this.owner.REE / (double) this.owner.AG) * this.owner.AG);
                result[1] = PYE.S(min, offset, this.owner.AG, true);
                result[2] = PYE.S(max, offset, this.owner.AG, false);
                return result;
            }
        }
    }
}
