/*
 * Lays out only the nodes and edges flagged by the data providers under the keys bxo and T, and
 * leaves the rest of the graph in place; if neither provider exists, the whole graph goes to the
 * core layouter in bxq. xn records a reference node's position, resets grid rows and columns,
 * resolves a mode and runs a Tjc stage, which calls back into ts; tM then shifts the graph so the
 * reference node returns to where it was. ts calls tC first, which splits nodes into fixed and
 * partial sets, builds components and orders them with a constraint graph and the TrQ queue. After
 * that it places the components, refits group nodes and routes edges with the router chosen
 * through J. The many fields carry state from one step to the next, so the steps rely on the call
 * order that ts and tC set up.
 */
namespace l
{
    using zaldaNia.jalsaTro.Algorithms;
    using System;
    using System.Collections;
    
    public partial class FFb : Yb
    {
        /// <summary>
        /// Key of the data provider whose r method flags a node as partial; xn, ty and tn all read
        /// it from the graph with xB.
        /// </summary>
        public static readonly object bxo = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";
        
        /// <summary>
        /// Key of the provider that flags partial edges; xn only lays out partially when this
        /// provider or the bxo provider is registered.
        /// </summary>
        public static readonly object T = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";
        
        /// <summary>
        /// Key under which Ay registers the selected edges while a router runs; tw and Ac give it
        /// to tp and TrO routers as their selection key.
        /// </summary>
        public static readonly string W = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";
        
        /// <summary>
        /// Key of an optional provider that tm reads, in its last branch only, to group partial
        /// nodes by an assigned value.
        /// </summary>
        public static readonly object bxp = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";
        
        /// <summary>
        /// Core layouter: used by xn for the whole graph when nothing is flagged, by xV, and
        /// wrapped in an ni by tQ.
        /// </summary>
        private cA bxq;
        
        /// <summary>
        /// Per group node, the size computed by y; a nested group's entry is read when its parent's
        /// size is estimated.
        /// </summary>
        private uc a;
        
        /// <summary>
        /// Per group node, the union of its included children's bounds, written by y and read back
        /// for nested groups.
        /// </summary>
        private uc bxv;
        
        private bool bxw;
        
        /// <summary>
        /// Holds the value of ui.l() taken at the start of each partial run in xn.
        /// </summary>
        private long M;
        
        /// <summary>
        /// Routing strategy behind J, kept as an sbyte; Ay and tK branch on its values 0 to 4.
        /// </summary>
        private sbyte bxx;
        
        /// <summary>
        /// Component mode behind O; tm builds one component per node for 0, uses edge connectivity
        /// for 1, tA grouping for 2, and the bxp assignment for any other value.
        /// </summary>
        private sbyte D;
        
        /// <summary>
        /// Backing value for I; l places components for 2 (with optional mirroring) and 3, and
        /// places none for any other value.
        /// </summary>
        private sbyte bxy;
        
        /// <summary>
        /// Backing value for h; -1 by default. tD, tE, tG and K branch on it, with 1 and 3 swapping
        /// the grid axes in K.
        /// </summary>
        private sbyte bxz;
        
        /// <summary>
        /// Maps every node to its component id string, or to the "remain" marker in bya when it
        /// belongs to no component.
        /// </summary>
        private uc byc;
        
        /// <summary>
        /// Component id to the nodes outside the component that anchor it; tu adds already placed
        /// neighbours here.
        /// </summary>
        private us byd;
        
        /// <summary>
        /// Component id to the edges that lead from the component to its anchor nodes, kept in step
        /// with byd.
        /// </summary>
        private us bye;
        
        /// <summary>
        /// Parent group node to the list of components whose first node lies directly in it.
        /// </summary>
        private uc U;
        
        /// <summary>
        /// Node to the component (uu) that contains it.
        /// </summary>
        private us G;
        
        /// <summary>
        /// Component to the placement result produced for it in Q.
        /// </summary>
        private us byf;
        
        /// <summary>
        /// Component to the edges with one end outside the component, including those counted as
        /// anchor edges.
        /// </summary>
        private us byg;
        
        /// <summary>
        /// Component to its inner edges, each added once from the end that equals edge.u; m mirrors
        /// only these.
        /// </summary>
        private us byh;
        
        /// <summary>
        /// Marks the group nodes that are themselves partial; rebuilt in tn on each run.
        /// </summary>
        private uc byi;
        
        /// <summary>
        /// Grouping helper built on the current graph at the start of tC; most steps query parents,
        /// children and group status through it.
        /// </summary>
        private Jg B;
        
        /// <summary>
        /// Reference node chosen by ty whose position tM restores at the end of xn.
        /// </summary>
        private uA byj;
        
        /// <summary>
        /// Settings object that ta fills before components are placed; m and v also test its i().
        /// </summary>
        private Fex byk;
        
        private bool byl;
        
        private bool bym;
        
        /// <summary>
        /// Always byo + 5, kept in step by the constructor and the t setter, and used as the
        /// distance for the Fen placer.
        /// </summary>
        private double byn;
        
        /// <summary>
        /// Distance that pads obstacles around groups on each side in m and enters the gap in y.
        /// </summary>
        private int byo;
        
        /// <summary>
        /// Router run by tJ, tv and As; tw replaces it whenever J is set, and Ac swaps it only for
        /// the length of one call.
        /// </summary>
        private cA byp;
        
        /// <summary>
        /// True when a router was set through f; Ay then runs it through tJ and tK leaves it
        /// unconfigured.
        /// </summary>
        private bool byq;
        
        /// <summary>
        /// Centre used when a component has no anchor at all; seeded from the first fixed node and
        /// overwritten by each Q call.
        /// </summary>
        private Fc byr;
        
        private bool bys;
        
        private bool byt;
        
        /// <summary>
        /// Marker stored in byc for nodes outside every component; edges to such nodes become
        /// anchor edges.
        /// </summary>
        internal static readonly string bya = "remain";
        
        /// <summary>
        /// Prefix from which tm builds each component's id string.
        /// </summary>
        internal static readonly string byb = "component";
        
        /// <summary>
        /// Backing value for j; starts at 2147483647, the largest int value.
        /// </summary>
        private long byu;
        
        private bool byv;
        
        /// <summary>
        /// Zero insets returned by y when no insets are provided for a node.
        /// </summary>
        private static readonly uv byy = new uv(0d, 0d, 0d, 0d);
        
        /// <summary>
        /// Backing value for g; when true, ts skips routing with Av.
        /// </summary>
        private bool byw;
        
        /// <summary>
        /// Built by tD only when bxz is not -1 and D is 0; m asks it for an area when nothing else
        /// limits a component.
        /// </summary>
        private Feb byx;
        
        public FFb()
        {
            // bxz is set to -1 again a few lines below; the later assignment is the one that
            // stays.
            this.bxz = -1;
            this.byu = 2147483647L;
            this.byv = true;
            this.byi = Yv.w();
            this.bxq = null;
            this.bxy = 2;
            this.D = 0;
            this.bxz = -1;
            this.byo = 15;
            // Keeps byn at byo + 5, so the default distance 15 gives 20.
            this.byn = (byo + 5);
            this.byk = new Fex();
            this.byl = false;
            this.byt = false;
            this.bys = false;
            // Assigning through J rather than the field runs tw, so byp gets the router for this
            // strategy and byq starts out false.
            this.J = FFd.bKK;
        }
        
        public FFb(cA b) : 
                this()
        {
            // Runs the default constructor first, so every default is already in place before the
            // core layouter is stored.
            this.bxq = b;
        }
        
        public override cA o
        {
            get
            {
                return this.bxq;
            }
            set
            {
                this.bxq = value;
            }
        }
        
        public virtual long j
        {
            get
            {
                return this.byu;
            }
            set
            {
                this.byu = value;
            }
        }
        
        public virtual bool g
        {
            get
            {
                return this.byw;
            }
            set
            {
                this.byw = value;
            }
        }
        
        public virtual bool F
        {
            get
            {
                return this.byv;
            }
            set
            {
                this.byv = value;
            }
        }
        
        public virtual bool u
        {
            get
            {
                return this.bxw;
            }
            set
            {
                this.bxw = value;
            }
        }
        
        public virtual Fpc I
        {
            get
            {
                return ((Fpc)(this.bxy));
            }
            set
            {
                this.bxy = ((sbyte)(value));
            }
        }
        
        /// <remarks>
        /// Default is 15.
        /// </remarks>
        public virtual int t
        {
            get
            {
                return this.byo;
            }
            set
            {
                this.byo = value;
                // Keeps byn five above the distance: setting 30 gives byn 35, which Q passes to
                // the Fen placer.
                this.byn = (value + 5);
            }
        }
        
        public virtual bool Y
        {
            get
            {
                return this.bym;
            }
            set
            {
                this.bym = value;
            }
        }
        
        public override bool xV(uM graph)
        {
            // Without a core layouter any graph is accepted; otherwise the core layouter decides.
            return (this.bxq == null) || this.bxq.xV(graph);
        }
        
        public virtual FFl O
        {
            get
            {
                return ((FFl)(D));
            }
            set
            {
                this.D = ((sbyte)(value));
            }
        }
        
        public virtual bool c
        {
            get
            {
                return this.bys;
            }
            set
            {
                this.bys = value;
            }
        }
        
        public virtual cA f
        {
            get
            {
                return this.byp;
            }
            set
            {
                this.byp = value;
                // Marks the router as set by hand, so Ay runs it directly and tK leaves its
                // settings alone; setting J afterwards clears this and replaces the router.
                this.byq = true;
            }
        }
        
        /// <summary>
        /// Gets or sets the strategy used for routing edges.
        /// </summary>
        public virtual FFd J
        {
            get
            {
                return ((FFd)(this.bxx));
            }
            set
            {
                this.bxx = ((sbyte)(value));
                // A chosen strategy overrides any router set earlier through f; tw then builds the
                // router that matches the strategy.
                this.byq = false;
                this.tw(this.bxx);
            }
        }
        
        public virtual FFq h
        {
            get
            {
                return ((FFq)(this.bxz));
            }
            set
            {
                this.bxz = ((sbyte)(value));
                // Any value other than FFq.K turns on byl, which limits tX to horizontal mirroring
                // and makes Q use the Fen placer.
                this.byl = !(value == FFq.K);
            }
        }
        
        public virtual bool A
        {
            get
            {
                return this.byt;
            }
            set
            {
                this.byt = value;
            }
        }
        
        public override void xn(uM graph)
        {
            // Nothing is done for a null graph or one whose v is zero or less.
            if ((graph == null) 
                        || (((zaldaNia.jalsaTro.Algorithms.Graph)(graph)).v <= 0))
            {
                return;
            }
            // When neither the partial node provider nor the partial edge provider is registered,
            // the whole graph goes to the core layouter, if there is one.
            if ((graph.xB(bxo) == null) 
                        && (graph.xB(T) == null))
            {
                if (this.bxq != null)
                {
                    this.bxq.xn(graph);
                }
                return;
            }
            this.M = ui.l();
            // Resets each grid row and column from its stored values (x from I, L from d; v from
            // a, U from o); tE, tG and K read these fields when they bound components.
            Wz info = Wz.v(((zaldaNia.jalsaTro.Algorithms.Graph)(graph)));
            if (info != null)
            {
                Fp rows = info.q.o();
                while (rows.l)
                {
                    Jn row = ((Jn)(rows.C));
                    row.x = row.I;
                    row.L = row.d;
                    rows.D();
                }
                Fp columns = info.l.o();
                while (columns.l)
                {
                    Jh column = ((Jh)(columns.C));
                    column.v = column.a;
                    column.U = column.o;
                    columns.D();
                }
            }
            // The reference position is taken before anything moves, so tM can shift the result
            // back by the difference afterwards.
            Fc origin = this.ty(graph);
            sbyte mode = ((sbyte)(this.h));
            // Mode 5 is resolved from the current flagged selection through Au.u, and byl follows
            // the result, being off only for -1.
            if (mode == 5)
            {
                Fs partialNodes = graph.xB(bxo);
                Fs partialEdges = graph.xB(T);
                Fs selection = new Tja(partialNodes, partialEdges);
                mode = ((sbyte)(Au.u(graph, selection)));
                this.byl = !(mode == -1);
            }
            // A mode of -1, given directly or resolved from 5, is run as mode 0 with byl off.
            if (mode == -1)
            {
                mode = 0;
                this.byl = false;
            }
            // The stage gets this instance both as owner and as core, and its Ye override calls
            // back into ts, which does the partial layout.
            Wq stage = new Tjc(this, this);
            stage.R = ((WK)(mode));
            stage.t = Ws.Q;
            stage.xn(graph);
            // Runs after the stage so the graph can be shifted back to the reference position
            // recorded earlier.
            this.tM(graph, origin);
        }
        
        /// <summary>
        /// Builds the router for a strategy: 0 and 4 give a tp, 1 a TrO, both keyed by W; 2 leaves
        /// byp null so Ac picks a router per run; 3 gives a JA. Any other value leaves byp
        /// unchanged.
        /// </summary>
        private void tw(sbyte strategy)
        {
            if ((strategy == 4) 
                        || (strategy == 0))
            {
                tp router = new tp();
                router.x = W;
                this.byp = router;
                return;
            }
            if (strategy == 1)
            {
                TrO straightRouter = new TrO();
                straightRouter.T = W;
                this.byp = straightRouter;
                return;
            }
            if (strategy == 2)
            {
                this.byp = null;
                return;
            }
            if (strategy == 3)
            {
                this.byp = new JA();
            }
        }
        
        /// <summary>
        /// Copies the current settings into byk before placement; the option only chooses the value
        /// passed to d, 200 when true and 500 otherwise.
        /// </summary>
        private void ta(bool option)
        {
            this.byk.a(this.byo);
            this.byk.f(this.bym);
            this.byk.c(true);
            this.byk.e(this.byv);
            this.byk.b(true);
            // This c call takes an int, unlike the bool call above, so the two lines set different
            // things.
            this.byk.c(int.MaxValue);
            if (option)
            {
                this.byk.d(200);
            }
            else
            {
                this.byk.d(500);
            }
        }
        
        /// <summary>
        /// Picks the first node that is not flagged as partial as the reference; if every node is
        /// partial it falls back to graph.x, and with neither it returns null, in which case tM
        /// later does nothing.
        /// </summary>
        private Fc ty(uM graph)
        {
            this.byj = null;
            Fs partialNodes = graph.xB(bxo);
            uY nodes = graph.OF();
            while (nodes.l)
            {
                uA node = nodes.t;
                if (partialNodes == null || !partialNodes.r(node))
                {
                    this.byj = node;
                    break;
                }
                nodes.D();
            }
            if ((this.byj == null) 
                        && (graph.x != null))
            {
                this.byj = graph.x;
            }
            if (this.byj == null)
            {
                return null;
            }
            return graph.t(this.byj);
        }
        
        /// <summary>
        /// Runs the partial layout in a fixed order: tC prepares all state, AX routes the edges in
        /// C while the partial nodes are passed to Yx, then tp and l place the components, and
        /// finally Av routes the edges in bxt unless byw is set.
        /// </summary>
        public virtual void ts(uM graph)
        {
            this.tC(graph);
            // This routing runs only when C.t is false; the partial nodes go through Yx before AX
            // and s is called right after it.
            if (!this.C.t)
            {
                Yh hider = new Yh(graph);
                hider.Yx(this.bxr);
                this.AX(graph, this.C);
                hider.s();
            }
            this.tp(graph);
            this.l(graph, this.bxu);
            if (!this.byw)
            {
                this.Av(graph, this.bxt);
            }
            this.B.b();
        }
        
        /// <summary>
        /// Feb is only built for a set h value in mode 0, because tD runs before tm has built any
        /// components.
        /// </summary>
        private void tD(uM graph)
        {
            if ((this.bxz != -1) 
                        && (this.D == 0))
            {
                this.byx = new Feb(this.byo);
                this.byx.Q(graph, this.B);
            }
        }
        
        /// <summary>
        /// Prepares each run: a fresh B, then tn splits the nodes, tD builds byx, tm builds and
        /// orders the components, and tb and tr follow; later steps depend on this order.
        /// </summary>
        private void tC(uM graph)
        {
            this.B = new Jg(graph);
            this.tn(graph);
            this.tD(graph);
            this.tm(graph);
            this.tb(graph);
            this.tr(graph);
            // Every edge in bxt is passed to Au.v, and a source or target port for which Ap.X or
            // Ap.b answers false is reset to Fc.bc.
            uF edges = this.bxt.Q();
            while (edges.l)
            {
                Fz edge = edges.W;
                Au.v(graph, edge, false);
                if (!Ap.X(graph, edge))
                {
                    graph.r(edge, Fc.bc);
                }
                if (!Ap.b(graph, edge))
                {
                    graph.c(edge, Fc.bc);
                }
                edges.D();
            }
        }
        
        /// <summary>
        /// Separates the partial nodes from the fixed ones.
        /// </summary>
        private void tn(uM graph)
        {
            this.bxr = new uu();
            this.bxs = new uu();
            this.byi = Yv.w();
            Fs partialNodes = graph.xB(bxo);
            uY nodes = graph.OF();
            while (nodes.l)
            {
                uA node = nodes.t;
                // A node counts as fixed when there is no partial provider or the provider does
                // not flag it.
                if (partialNodes == null || !partialNodes.r(node))
                {
                    this.bxs.Add(node);
                    if (this.byr == null)
                    {
                        this.byr = graph.b(node);
                    }
                }
                else
                {
                    this.bxr.Add(node);
                    // Partial group nodes are recorded in byi as well as in bxr.
                    if (this.B.i(node))
                    {
                        this.byi.o(node, true);
                    }
                }
                nodes.D();
            }
        }
        
        /// <summary>
        /// Determines the components of the partial part of the graph and collects
        /// the edges that connect them.
        /// </summary>
        private void tm(uM graph)
        {
            if (this.D == 0)
            {
                // Mode 0: every partial node forms its own one-node component, so three partial
                // nodes give three components.
                uu[] singletons = new uu[this.bxr.l];
                int index = 0;
                uY partialNodes = this.bxr.v();
                while (partialNodes.l)
                {
                    uA node = partialNodes.t;
                    singletons[index] = new uu();
                    singletons[index].Add(node);
                    index++;
                    partialNodes.D();
                }
                this.bxu = singletons;
            }
            else if (this.D == 1)
            {
                // Mode 1: AK and Ad pass edges to hider and the fixed nodes are passed to Yx, then
                // xb.u computes the components on what is left; s is called once they are known.
                Yh hider = new Yh(graph);
                this.AK(graph, hider);
                this.Ad(graph, hider);
                hider.Yx(this.bxs);
                this.bxu = xb.u(graph);
                hider.s();
            }
            else if (this.D == 2)
            {
                // Mode 2: the components come from tA, which groups the partial nodes by the ids
                // OM.K gives them.
                Yh hider = new Yh(graph);
                this.AK(graph, hider);
                this.Ad(graph, hider);
                this.bxu = tA(graph, this.bxr);
                hider.s();
            }
            else
            {
                // Last mode: partial non-group nodes sharing a parent and an assigned value are
                // tied together with helper edges so xb.u puts them in one component. With a, b
                // and c under one parent and only a and c assigned "x", an edge a-c is added and b
                // stays alone.
                Yh hider = new Yh(graph);
                hider.Yx(this.bxs);
                hider.g();
                Fs assignment = graph.xB(bxp);
                uW helperEdges = new uW();
                Yg representatives = new Yg();
                uY nodes = graph.OF();
                while (nodes.l)
                {
                    uA node = nodes.t;
                    if (!this.B.i(node))
                    {
                        // A missing assignment provider gives a null id for every node, so nodes
                        // are then grouped by parent alone.
                        object componentId = assignment != null ? assignment.U(node) : null;
                        object parent = this.B.s(node);
                        TjN key = new TjN(this, parent, componentId);
                        if (!representatives.xk(key))
                        {
                            representatives.W(key, node);
                        }
                        else
                        {
                            Fz helperEdge = graph.l(((uA)(representatives.xq(key))), node);
                            helperEdges.Add(helperEdge);
                        }
                    }
                    nodes.D();
                }
                // The helper edges are only needed while xb.u runs; they are passed to graph.N
                // before s is called.
                this.bxu = xb.u(graph);
                uF edges = helperEdges.Q();
                while (edges.l)
                {
                    graph.N(edges.W);
                    edges.D();
                }
                hider.s();
            }
            // Every node starts as "remain"; the loop below then overwrites the id for each
            // component member.
            this.byc = Yv.w();
            uY allNodes = graph.OF();
            while (allNodes.l)
            {
                uA node = allNodes.t;
                this.byc.S(node, bya);
                allNodes.D();
            }
            int componentCount = this.bxu.Length;
            string[] componentIds = new string[componentCount];
            this.G = new Yg();
            this.U = Yv.w();
            for (int i = 0; i < componentCount; i++)
            {
                // The id is built by FWW.r from the byb prefix and the component index i.
                componentIds[i] = FWW.r<string, string>(byb, zt.Tha.M(i, 730, 703), 338, 315);
                uu component = this.bxu[i];
                uY members = component.v();
                while (members.l)
                {
                    uA member = members.t;
                    this.byc.S(member, componentIds[i]);
                    this.G.W(member, component);
                    members.D();
                }
                // The parent of the component's first node decides which group's list in U
                // receives the component; top-level components join no list.
                uA parent = this.B.s(component.f());
                if (parent != null)
                {
                    Ft children = ((Ft)(this.U.U(parent)));
                    if (children == null)
                    {
                        children = new Ft();
                        children.Add(component);
                        this.U.S(parent, children);
                    }
                    else
                    {
                        children.Add(component);
                    }
                }
            }
            this.byd = new Yg();
            this.bye = new Yg();
            this.byg = new Yg();
            this.byh = new Yg();
            for (int i = 0; i < componentCount; i++)
            {
                uu component = this.bxu[i];
                string componentId = ((string)(this.byc.U(component.f())));
                uu remainNodes = new uu();
                uW remainEdges = new uW();
                uW outerEdges = new uW();
                uW innerEdges = new uW();
                uY members = component.v();
                while (members.l)
                {
                    uA member = members.t;
                    // Classifies each edge at a member by the id of its other end: remain ends
                    // become anchors, same-component ends inner edges, any other end outer edges.
                    // An anchor edge is also counted as outer.
                    uF edges = member.g();
                    while (edges.l)
                    {
                        Fz edge = edges.W;
                        uA opposite = edge.Q(member);
                        string oppositeId = ((string)(this.byc.U(opposite)));
                        if (lu.a<string, string>(oppositeId, bya, 954, 913))
                        {
                            remainNodes.Add(opposite);
                            remainEdges.Add(edge);
                        }
                        if (lu.a<string, string>(oppositeId, componentId, 358, 333))
                        {
                            // An inner edge is met once from each of its ends, and this test keeps
                            // it only from the end that equals edge.u.
                            if (edge.u == member)
                            {
                                innerEdges.Add(edge);
                            }
                        }
                        else
                        {
                            outerEdges.Add(edge);
                        }
                        edges.D();
                    }
                    members.D();
                }
                this.bye.W(componentId, remainEdges);
                this.byd.W(componentId, remainNodes);
                this.byg.W(component, outerEdges);
                this.byh.W(component, innerEdges);
            }
            this.tu(graph);
        }
        
        protected virtual void tQ(uM graph)
        {
            // Runs the core layouter wrapped in an ni on the given graph.
            new ni(bxq).xn(graph);
        }
        
        /// <summary>
        /// Calculates the barycenter of a given set of nodes.
        /// </summary>
        private Fc Barycenter(uM graph, uu nodes)
        {
            double sumX = 0d;
            double sumY = 0d;
            uY cursor = nodes.v();
            while (cursor.l)
            {
                uA node = cursor.t;
                sumX = sumX + graph.J(node);
                sumY = sumY + graph.E(node);
                cursor.D();
            }
            return new Fc((sumX / nodes.l), (sumY / nodes.l));
        }
        
        protected virtual void l(uM graph, uu[] components)
        {
            this.byf = new Yg();
            this.ta((this.bxy == 3));
            if (this.bxy == 2)
            {
                t(graph, components, false);
                this.to(graph);
                if (this.byt)
                {
                    this.tX(graph);
                    t(graph, components, false);
                    this.to(graph);
                }
            }
            else
            {
                if (this.bxy == 3)
                {
                    t(graph, components, true);
                }
            }
        }
        
        /// <summary>
        /// Estimates a group size: the children's extent grows by half, is combined with area, then
        /// gets the group's insets. With no area and no minimum size, 100 by 40 and insets of 10 on
        /// every side give 170 by 80.
        /// </summary>
        private Fq v(uA node, Fb area, double width, double height, uM graph)
        {
            double newWidth = width * 1.5d;
            double newHeight = height * 1.5d;
            if (area != null)
            {
                newWidth = Fxi.K(newWidth, area.j, 279, 'ě');
                newHeight = Fxi.K(newHeight, area.v, 269, 'ā');
            }
            uv insets = this.y(node, ((zaldaNia.jalsaTro.Algorithms.Graph)(graph)));
            newWidth = newWidth + (insets.o + insets.E);
            newHeight = newHeight + (insets.h + insets.a);
            // A minimum size from the provider under Av.o is applied last, after the insets.
            Fs sizeProvider = graph.xB(global::l.Av.o);
            if (sizeProvider != null)
            {
                Fq minimum = ((Fq)(sizeProvider.U(node)));
                if (minimum != null)
                {
                    newWidth = Fxi.K(newWidth, minimum.j, 774, '̊');
                    newHeight = Math.Max(newHeight, minimum.v);
                }
            }
            return new Fq(newWidth, newHeight);
        }
        
        /// <summary>
        /// Calculates the union of the given bounds, or null if the list is null or empty.
        /// </summary>
        private Fb th(Ft bounds)
        {
            if ((bounds == null) 
                        || bounds.t)
            {
                return null;
            }
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            Fp cursor = bounds.o();
            while (cursor.l)
            {
                Fb rect = ((Fb)(cursor.C));
                minX = Fec.O(minX, rect.f, 'ʛ', 643);
                maxX = Fxi.K(maxX, rect.f + ((Fq)(rect)).l, 978, 'Ϟ');
                minY = Fec.O(minY, rect.w, '\u009F', 135);
                maxY = Fxi.K(maxY, rect.w + ((Fq)(rect)).D, 728, '˔');
                cursor.D();
            }
            return new Fb(minX, minY, (maxX - minX), (maxY - minY));
        }
        
        /// <summary>
        /// Calculates the intersection of the two given bounds.
        /// If either one of the given bounds is null, the return value
        /// is the other.
        /// </summary>
        private static Fb v(Fb first, Fb second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            double minX = Fxi.K(first.f, second.f, 578, 'Ɏ');
            double minY = Fxi.K(first.w, second.w, 306, 'ľ');
            double maxX = Fec.O((first.f + ((Fq)(first)).l), (second.f + ((Fq)(second)).l), ':', 34);
            double maxY = Fec.O((first.w + ((Fq)(first)).D), (second.w + ((Fq)(second)).D), 'ċ', 275);
            return new Fb(minX, minY, (maxX - minX), (maxY - minY));
        }
        
        private void to(uM graph)
        {
            // Refits every partial group with X; each group takes its size from its children's
            // bounds as they are at the moment it is reached, after b() is applied to the list.
            uu groups = this.B.E(this.B.x);
            groups.b();
            uY cursor = groups.v();
            while (cursor.l)
            {
                uA group = cursor.t;
                if (this.byi.r(group))
                {
                    this.X(group, graph);
                }
                cursor.D();
            }
        }
        
        /// <summary>
        /// Fits a group around all its children, adds its insets and grows it evenly to any minimum
        /// size. If its children span 80 wide and the minimum is 100, extraWidth is 20 and 10 is
        /// added on each side, so the centre stays put.
        /// </summary>
        private void X(uA group, uM graph)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            uu children = this.B.X(group);
            // A group without children keeps its bounds unchanged.
            if (children.l > 0)
            {
                uY cursor = children.v();
                while (cursor.l)
                {
                    Fb bounds = graph.X(cursor.t);
                    minX = Fec.O(minX, bounds.f, 'ϭ', 1013);
                    maxX = Fxi.K(maxX, (bounds.f + ((Fq)(bounds)).l), 419, 'Ư');
                    minY = Fec.O(minY, bounds.w, '3', 43);
                    maxY = Fxi.K(maxY, (bounds.w + ((Fq)(bounds)).D), 363, 'ŧ');
                    cursor.D();
                }
                Fs insetsProvider = graph.xB(global::l.Av.H);
                if (insetsProvider != null)
                {
                    uv insets = ui.ws(insetsProvider.U(group));
                    if (insets != null)
                    {
                        minX = minX - insets.o;
                        maxX = maxX + insets.E;
                        minY = minY - insets.h;
                        maxY = maxY + insets.a;
                    }
                }
                Fs sizeProvider = graph.xB(global::l.Av.o);
                if (sizeProvider != null)
                {
                    Fq minimum = ((Fq)(sizeProvider.U(group)));
                    if (minimum != null)
                    {
                        double extraWidth = minimum.j - maxX + minX;
                        double extraHeight = minimum.v - maxY + minY;
                        if (extraWidth > 0d)
                        {
                            minX -= extraWidth * 0.5;
                            maxX += extraWidth * 0.5;
                        }
                        if (extraHeight > 0d)
                        {
                            minY -= extraHeight * 0.5;
                            maxY += extraHeight * 0.5;
                        }
                    }
                }
                // The size is set before the location, and the location is the top-left corner
                // minX, minY.
                graph.Q(group, (maxX - minX), (maxY - minY));
                graph.o(group, minX, minY);
            }
        }
        
        /// <summary>
        /// Like X, but counts only the children in included plus fixed groups, and keeps the group
        /// at least as large as it was by merging the old bounds; returns true when the bounds
        /// changed.
        /// </summary>
        private bool FitGroupBounds(uA group, uM graph, uc included)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            uY children = this.B.X(group).v();
            while (children.l)
            {
                uA child = children.t;
                if (included.r(child) 
                            || (this.B.i(child) 
                            && !this.byi.r(child)))
                {
                    Fb bounds = graph.X(children.t);
                    minX = Fec.O(minX, bounds.f, 'J', 82);
                    maxX = Fxi.K(maxX, (bounds.f + ((Fq)(bounds)).l), 249, 'õ');
                    minY = Fec.O(minY, bounds.w, '΅', 925);
                    maxY = Fxi.K(maxY, (bounds.w + ((Fq)(bounds)).D), 541, 'ȑ');
                }
                children.D();
            }
            Fs insetsProvider = graph.xB(global::l.Av.H);
            if (insetsProvider != null)
            {
                uv insets = ui.ws(insetsProvider.U(group));
                if (insets != null)
                {
                    minX = minX - insets.o;
                    maxX = maxX + insets.E;
                    minY = minY - insets.h;
                    maxY = maxY + insets.a;
                }
            }
            Fb oldBounds = graph.X(group);
            minX = Fec.O(minX, oldBounds.cm, '͙', 833);
            minY = Fec.O(minY, oldBounds.cn, 'ɿ', 615);
            maxX = Fxi.K(maxX, (oldBounds.cm + oldBounds.j), 409, 'ƕ');
            maxY = Fxi.K(maxY, (oldBounds.cn + oldBounds.v), 884, '\u0378');
            graph.Q(group, (maxX - minX), (maxY - minY));
            graph.o(group, minX, minY);
            return !graph.X(group).Equals(oldBounds);
        }
        
        /// <summary>
        /// Returns the node's insets from the provider under Av.H, or the shared zero insets byy
        /// when none are given.
        /// </summary>
        private uv y(uA node, zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            Fs insetsProvider = graph.xB(global::l.Av.H);
            if (insetsProvider != null)
            {
                uv insets = ui.ws(insetsProvider.U(node));
                if (insets != null)
                {
                    return insets;
                }
            }
            return byy;
        }
        
        /// <summary>
        /// Collects where a component may go: the inner area of its parent group, any grid area,
        /// and the areas of groups around it marked as obstacles. byx only supplies an area when
        /// none of these has set one.
        /// </summary>
        private FeO m(uu component, uM graph, uc marked, Fb area)
        {
            FeO partner = new FeO();
            uA first = component.f();
            uA parent = this.B.s(first);
            if (parent != null)
            {
                Fb parentBounds = graph.X(parent);
                uv insets = this.y(parent, ((zaldaNia.jalsaTro.Algorithms.Graph)(graph)));
                // Takes the insets off the parent's bounds: a parent at (0, 0) of 200 by 100 with
                // insets of 10 all round gives (10, 10) of 180 by 80.
                partner.cnf = new Fb((parentBounds.cm + insets.o), (parentBounds.cn + insets.h), (parentBounds.j - insets.o - insets.E), (parentBounds.v - insets.h - insets.a));
                // Other groups are obstacles only when the parent is a fixed group and u is set,
                // or when byk.i() is true.
                partner.j = (!this.byi.r(parent) && this.bxw) || this.byk.i();
            }
            if (area != null)
            {
                partner.cnf = FFb.v(partner.cnf, area);
            }
            if (partner.j)
            {
                Fb firstBounds = graph.X(first);
                uY groups = this.L.v();
                while (groups.l)
                {
                    uA group = groups.t;
                    Fb groupBounds = graph.X(group);
                    // A group is skipped when it is the parent or when either group's bounds and
                    // the first node's bounds pass L, so groups that pass this test with the first
                    // node are not treated as obstacles.
                    if ((group != parent) 
                                && (!groupBounds.L(firstBounds) 
                                && !firstBounds.L(groupBounds)))
                    {
                        // Each obstacle is padded by byo on every side: a 50 by 30 group at (100,
                        // 100) with byo 15 becomes (85, 85) of 80 by 60.
                        Fb obstacle = new Fb((groupBounds.cm - this.byo), (groupBounds.cn - this.byo), (((Fq)(groupBounds)).l + 2 * this.byo), (((Fq)(groupBounds)).D + 2 * this.byo));
                        partner.N.Add(obstacle);
                    }
                    groups.D();
                }
            }
            uY siblings = this.B.X(parent).v();
            while (siblings.l)
            {
                uA sibling = siblings.t;
                if (this.B.i(sibling))
                {
                    // Sibling groups count as obstacles when marked, meaning they hold fixed
                    // content, or when they are fixed themselves.
                    if (marked.r(sibling) || !this.byi.r(sibling))
                    {
                        Fb siblingBounds = graph.X(sibling);
                        Fb obstacle = new Fb((siblingBounds.cm - this.byo), (siblingBounds.cn - this.byo), (((Fq)(siblingBounds)).l + 2 * this.byo), (((Fq)(siblingBounds)).D + 2 * this.byo));
                        partner.N.Add(obstacle);
                    }
                }
                siblings.D();
            }
            Fb gridBounds = this.K(graph, first);
            if (gridBounds != null)
            {
                partner.cnf = FFb.v(partner.cnf, gridBounds);
            }
            if ((this.byx != null) 
                        && (partner.cnf == null))
            {
                Fb freeBounds = this.byx.O(first, graph, marked);
                if (freeBounds != null)
                {
                    Fb combined = FFb.v(partner.cnf, freeBounds);
                    // Only an area with a positive width and height replaces the current limit.
                    if ((combined.j > 0d) 
                                && (combined.v > 0d))
                    {
                        partner.cnf = combined;
                    }
                }
            }
            return partner;
        }
        
        /// <summary>
        /// Climbs past partial ancestors to the nearest fixed group and returns its bounds as the
        /// space available; with no such ancestor the size is zero.
        /// </summary>
        private Fq s(uM graph, uA node)
        {
            uA parent = this.B.s(node);
            while ((parent != null) 
                        && this.byi.r(parent))
            {
                parent = this.B.s(parent);
            }
            if (parent == null)
            {
                return new Fq(0d, 0d);
            }
            return graph.X(parent);
        }
        
        /// <summary>
        /// For bxz 2 or 3 the row's stored offset L is taken off: x 100 and L 40 give 60.
        /// </summary>
        private double tE(Jn row)
        {
            if ((this.bxz == 2) 
                        || (this.bxz == 3))
            {
                return row.x - row.L;
            }
            return row.x;
        }
        
        /// <summary>
        /// For bxz 1 or 2 the column's U is taken off v, in the same way as tE does for rows.
        /// </summary>
        private double tG(Jh column)
        {
            if ((this.bxz == 2) 
                        || (this.bxz == 1))
            {
                return (column.v - column.U);
            }
            return column.v;
        }
        
        /// <summary>
        /// Returns the span of grid cells given for the node, or null when no grid data is provided
        /// for it. For bxz 1 or 3 the column span becomes the horizontal extent and the row span
        /// the vertical one.
        /// </summary>
        private Fb K(uM graph, uA node)
        {
            Fs gridProvider = graph.xB(Wz.acw);
            if ((gridProvider == null) 
                        || (gridProvider.U(node) == null))
            {
                return null;
            }
            double minRow = double.MaxValue;
            double minColumn = double.MaxValue;
            double maxRow = double.MinValue;
            double maxColumn = double.MinValue;
            Jb grid = ((Jb)(gridProvider.U(node)));
            up cells = grid.L.x();
            while (cells.J)
            {
                Jb.US cell = ((Jb.US)(cells.M()));
                Jn row = cell.f;
                minRow = Fec.O(minRow, (this.tE(row) + row.w), 'c', 123);
                maxRow = Fxi.K(maxRow, (this.tE(row) + row.L - row.J), 293, 'ĩ');
                Jh column = cell.K;
                minColumn = Fec.O(minColumn, (this.tG(column) + column.w), 'ú', 226);
                maxColumn = Math.Max(maxColumn, (this.tG(column) + column.U - column.n));
            }
            if ((this.bxz == 1) 
                        || (this.bxz == 3))
            {
                return new Fb(minColumn, minRow, (maxColumn - minColumn), (maxRow - minRow));
            }
            return new Fb(minRow, minColumn, (maxRow - minRow), (maxColumn - minColumn));
        }
        
        /// <summary>
        /// Estimates a group's needed size by adding its included children and components one by
        /// one, each either below or beside the earlier ones, with a gap of byo + 5 between them.
        /// It returns whether the stored size changed.
        /// </summary>
        private bool y(uM graph, uA group, bool keepSize, uc included)
        {
            double gap = 5 + this.byo;
            Ft bounds = new Ft();
            Fq size = this.s(graph, group);
            Fq gridSize = this.K(graph, group);
            // The limit is the space from s, cut down to the grid size when the group lies in a
            // grid.
            Fq limit = gridSize != null ? new Fq(Fec.O(size.j, gridSize.j, '˽', 741), Fec.O(size.v, gridSize.v, 'Κ', 898)) : size;
            double width = 0d;
            double height = 0d;
            uY children = this.B.X(group).v();
            while (children.l)
            {
                uA child = children.t;
                if (included.r(child))
                {
                    bounds.Add(graph.X(child));
                    // The item goes below when more room would remain in that direction. With
                    // limit D 200, l 300 and an item of i 40 and w 50, 160 is not more than 250,
                    // so it goes beside and width grows by 50 + 20 = 70.
                    if ((limit.D - (height + graph.i(child))) > (limit.l - (width + graph.w(child))))
                    {
                        height += graph.i(child) + gap;
                        width = Fxi.K(width, graph.w(child), 854, '͚');
                    }
                    else
                    {
                        height = Fxi.K(height, graph.i(child), 457, 'ǅ');
                        width += graph.w(child) + gap;
                    }
                }
                children.D();
            }
            Ft components = ((Ft)(this.U.U(group)));
            if (components != null)
            {
                Fp cursor = components.o();
                while (cursor.l)
                {
                    uu component = ((uu)(cursor.C));
                    uA first = component.f();
                    if (this.B.i(first))
                    {
                        // A nested group's size is taken from a, so the nested group needs its
                        // entry before its parent is handled.
                        Fq groupSize = ((Fq)(this.a.U(first)));
                        if ((limit.D - (height + groupSize.D)) > (limit.l - (width + groupSize.l)))
                        {
                            height += groupSize.D + gap;
                            width = Fxi.K(width, groupSize.l, 783, '̃');
                        }
                        else
                        {
                            height = Fxi.K(height, groupSize.D, 248, 'ô');
                            width += groupSize.l + gap;
                        }
                        Fb groupBounds = ((Fb)(this.bxv.U(first)));
                        if (groupBounds != null)
                        {
                            uv insets = this.y(first, ((zaldaNia.jalsaTro.Algorithms.Graph)(graph)));
                            bounds.Add(new Fb((groupBounds.cm - insets.o), (groupBounds.cn - insets.h), (groupBounds.j + insets.o + insets.E), (groupBounds.v + insets.h + insets.a)));
                        }
                    }
                    else
                    {
                        Fv box = this.Ab(graph, component);
                        if ((limit.D - (height + box.O)) > (limit.l - (width + box.T)))
                        {
                            height += box.O + gap;
                            width = Fxi.K(width, box.T, 654, 'ʂ');
                        }
                        else
                        {
                            height = Fxi.K(height, box.O, 405, 'ƙ');
                            width += box.T + gap;
                        }
                    }
                    cursor.D();
                }
            }
            Fb union = this.th(bounds);
            this.bxv.S(group, union);
            // With keepSize, or a group without children, the group keeps its current bounds as
            // its size and false is returned.
            if (keepSize 
                        || (this.B.X(group).l <= 0))
            {
                this.a.S(group, graph.X(group));
                return false;
            }
            Fq oldSize = ((Fq)(this.a.U(group)));
            Fq newSize = this.v(group, union, width, height, graph);
            this.a.S(group, newSize);
            // The first estimate for a group is never reported as a change.
            if (oldSize == null)
            {
                return false;
            }
            return !Fcr.T<object, object>(oldSize, newSize, 108, 28);
        }
        
        /// <summary>
        /// Resets both size maps and estimates every partial group with y; the change flags y
        /// returns are not used here.
        /// </summary>
        private void E(uM graph, bool keepSize, uc included)
        {
            this.a = Yv.w();
            this.bxv = Yv.w();
            uu groups = this.B.E(this.B.x);
            groups.b();
            uY cursor = groups.v();
            while (cursor.l)
            {
                uA group = cursor.t;
                if (this.byi.r(group))
                {
                    this.y(graph, group, keepSize, included);
                }
                cursor.D();
            }
        }
        
        /// <summary>
        /// Tries each mirror state of every component and keeps the one with the lowest At value.
        /// m(true) is tried first and, when byl is set, undone by a second m(true); otherwise
        /// vertical, horizontal and vertical mirrors in turn give states 2 and 3 and then the start
        /// again.
        /// </summary>
        private void tX(uM graph)
        {
            for (int i = 0; i < this.bxu.Length; i++)
            {
                uu component = this.bxu[i];
                double best = this.At(graph, component);
                sbyte bestMirror = 0;
                this.m(graph, component, true);
                double cost = this.At(graph, component);
                if (cost < best)
                {
                    best = cost;
                    bestMirror = 1;
                }
                if (this.byl)
                {
                    this.m(graph, component, true);
                }
                else
                {
                    this.m(graph, component, false);
                    cost = this.At(graph, component);
                    if (cost < best)
                    {
                        best = cost;
                        bestMirror = 2;
                    }
                    this.m(graph, component, true);
                    cost = this.At(graph, component);
                    if (cost < best)
                    {
                        best = cost;
                        bestMirror = 3;
                    }
                    this.m(graph, component, false);
                }
                // Replays the winning sequence from the restored state: case 3 passes through the
                // first two states to reach vertical only; case 0 needs no move.
                switch (bestMirror)
                {
                    case 1:
                        {
                            this.m(graph, component, true);
                            break;
                        }
                    case 2:
                        {
                            this.m(graph, component, true);
                            this.m(graph, component, false);
                            break;
                        }
                    case 3:
                        {
                            this.m(graph, component, true);
                            this.m(graph, component, false);
                            this.m(graph, component, true);
                            break;
                        }
                }
            }
        }
        
        /// <summary>
        /// Mirrors the given component, together with the bends and ports of its inner
        /// edges, horizontally if <code>horizontal</code> is <code>true</code> and
        /// vertically otherwise, keeping its center in place.
        /// </summary>
        private void m(uM graph, uu component, bool horizontal)
        {
            uW innerEdges = ((uW)(this.byh.xq(component)));
            // Outer edges are left as they are, so only edges listed in byh for this component
            // follow the mirror.
            Fv box = Au.H(graph, component.v());
            double dx = 0d - box.I;
            double dy = 0d - box.e;
            Au.j(graph, component.v(), dx, dy);
            if (horizontal)
            {
                uY nodes = component.v();
                while (nodes.l)
                {
                    uA node = nodes.t;
                    graph.W(node, 0d - graph.J(node), graph.E(node));
                    nodes.D();
                }
                uF edges = innerEdges.Q();
                while (edges.l)
                {
                    Fz edge = edges.W;
                    ux path = graph.H(edge);
                    uh points = new uh();
                    FK pointCursor = path.E();
                    while (pointCursor.l)
                    {
                        Fc point = pointCursor.P;
                        points.Add(new Fc((0d - point.a_), point.Q));
                        pointCursor.D();
                    }
                    ux mirroredPath = new ux(((uO)(points)));
                    graph.F(edge, mirroredPath);
                    Fc sourcePort = graph.SJ(edge);
                    Fc mirroredSourcePort = new Fc((0d - sourcePort.a_), sourcePort.Q);
                    graph.r(edge, mirroredSourcePort);
                    Fc targetPort = graph.SS(edge);
                    Fc mirroredTargetPort = new Fc((0d - targetPort.a_), targetPort.Q);
                    graph.c(edge, mirroredTargetPort);
                    edges.D();
                }
            }
            else
            {
                uY nodes = component.v();
                while (nodes.l)
                {
                    uA node = nodes.t;
                    graph.W(node, graph.J(node), 0d - graph.E(node));
                    nodes.D();
                }
                uF edges = innerEdges.Q();
                while (edges.l)
                {
                    Fz edge = edges.W;
                    ux path = graph.H(edge);
                    uh points = new uh();
                    FK pointCursor = path.E();
                    while (pointCursor.l)
                    {
                        Fc point = pointCursor.P;
                        points.Add(new Fc(point.a_, (0d - point.Q)));
                        pointCursor.D();
                    }
                    ux mirroredPath = new ux(((uO)(points)));
                    graph.F(edge, mirroredPath);
                    Fc sourcePort = graph.SJ(edge);
                    Fc mirroredSourcePort = new Fc(sourcePort.a_, (0d - sourcePort.Q));
                    graph.r(edge, mirroredSourcePort);
                    Fc targetPort = graph.SS(edge);
                    Fc mirroredTargetPort = new Fc(targetPort.a_, (0d - targetPort.Q));
                    graph.c(edge, mirroredTargetPort);
                    edges.D();
                }
            }
            dx = box.I;
            dy = box.e;
            Au.j(graph, component.v(), dx, dy);
        }
        
        /// <summary>
        /// Marks every group node that contains fixed nodes, directly or through
        /// nested marked groups.
        /// </summary>
        private void tl(uc marked)
        {
            uc fixedNodes = Yv.w();
            uY cursor = this.bxs.v();
            while (cursor.l)
            {
                fixedNodes.o(cursor.t, true);
                cursor.D();
            }
            uu groups = this.B.E(this.B.x);
            groups.b();
            uY groupCursor = groups.v();
            while (groupCursor.l)
            {
                uA group = groupCursor.t;
                if (this.B.i(group))
                {
                    uY children = this.B.X(group).v();
                    while (children.l)
                    {
                        uA child = children.t;
                        if (fixedNodes.r(child) 
                                    || marked.r(child))
                        {
                            marked.o(group, true);
                            break;
                        }
                        children.D();
                    }
                }
                groupCursor.D();
            }
        }
        
        /// <summary>
        /// Builds the graph of ordering constraints between group nodes and components.
        /// </summary>
        private zaldaNia.jalsaTro.Algorithms.Graph v(uM graph, uc constraintNodes, uu order)
        {
            zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            uc groupEnds = Yv.w();
            this.L = new uu();
            uY nodes = graph.OF();
            while (nodes.l)
            {
                uA node = nodes.t;
                if (this.B.i(node))
                {
                    uA start = constraintGraph.v();
                    constraintNodes.S(node, start);
                    // Only fixed groups put their start node into order and are collected in L,
                    // which m later reads as obstacle groups.
                    if (!this.byi.r(node))
                    {
                        order.Add(start);
                        this.L.Add(node);
                    }
                    uA end = constraintGraph.v();
                    order.Add(end);
                    groupEnds.S(node, end);
                }
                nodes.D();
            }
            uA source = constraintGraph.v();
            order.Add(source);
            uA sink = constraintGraph.v();
            order.Add(sink);
            for (int i = 0; i < this.bxu.Length; i++)
            {
                uA first = this.bxu[i].f();
                uA parent = this.B.s(first);
                uA predecessor = parent != null ? ((uA)(constraintNodes.U(parent))) : source;
                uA componentNode;
                // A component that starts with a group node shares that group's start node instead
                // of getting a new one.
                if (!this.B.i(first))
                {
                    componentNode = constraintGraph.v();
                    constraintNodes.S(first, componentNode);
                }
                else
                {
                    componentNode = ((uA)(constraintNodes.U(first)));
                }
                constraintGraph.l(predecessor, componentNode);
            }
            // With u set or byk.i() true, every fixed group and the components under it are also
            // tied to its nearest fixed ancestor or to the source.
            if (this.bxw 
                        || this.byk.i())
            {
                uY fixedGroups = this.L.v();
                while (fixedGroups.l)
                {
                    uA group = fixedGroups.t;
                    uA groupNode = ((uA)(constraintNodes.U(group)));
                    uA ancestor = this.B.s(group);
                    while ((ancestor != null) 
                                && this.byi.r(ancestor))
                    {
                        ancestor = this.B.s(ancestor);
                    }
                    uA target = ancestor != null ? ((uA)(constraintNodes.U(ancestor))) : source;
                    constraintGraph.l(groupNode, target);
                    Ft pending = ((Ft)(this.U.U(group)));
                    if (pending != null)
                    {
                        // Components are taken from pending until t reports it empty; lists of
                        // nested partial groups are added with p, so deeper components are reached
                        // too.
                        while (!pending.t)
                        {
                            uu component = ((uu)(pending.Q()));
                            uA first = component.f();
                            uA firstNode = ((uA)(constraintNodes.U(first)));
                            constraintGraph.l(firstNode, target);
                            if (this.byi.r(first) 
                                        && (this.U.U(first) != null))
                            {
                                pending.p(((un)(((Ft)(this.U.U(first))))));
                            }
                        }
                    }
                    fixedGroups.D();
                }
            }
            uc marked = Yv.w();
            this.tl(marked);
            for (int i = 0; i < this.bxu.Length; i++)
            {
                uA first = this.bxu[i].f();
                uA componentNode = ((uA)(constraintNodes.U(first)));
                uA parent = this.B.s(first);
                uA groupEnd = parent != null ? ((uA)(groupEnds.U(parent))) : sink;
                if (!marked.r(first))
                {
                    constraintGraph.l(groupEnd, componentNode);
                }
                else
                {
                    constraintGraph.l(componentNode, groupEnd);
                }
            }
            // Throws when Od.X reports the constraint graph as cyclic.
            if (Od.X(constraintGraph))
            {
                throw new Exception("constraint graph is cyclic!");
            }
            return constraintGraph;
        }
        
        /// <summary>
        /// Orders components for placement: the first nodes wait in TrQ with a priority from w, and
        /// placing one adds its members as anchors of unplaced neighbour components and updates
        /// their priorities. bxu is then replaced by the placement order.
        /// </summary>
        private void tu(uM graph)
        {
            uc constraintNodes = Yv.w();
            uu order = new uu();
            zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = this.v(graph, constraintNodes, order);
            TrQ queue = new TrQ(graph, constraintGraph, constraintNodes, order);
            int count = this.bxu.Length;
            for (int i = 0; i < count; i++)
            {
                uu component = this.bxu[i];
                string componentId = ((string)(this.byc.U(component.f())));
                uu remainNodes = ((uu)(this.byd.xq(componentId)));
                int priority = w(component.f(), graph, remainNodes);
                queue.xD(component.f(), priority);
            }
            uh placedIds = new uh();
            uu[] sorted = new uu[count];
            int index = 0;
            while (!queue.Empty)
            {
                uA first = queue.Yo();
                uu component = ((uu)(this.G.xq(first)));
                sorted[index] = component;
                index++;
                string componentId = ((string)(this.byc.U(first)));
                placedIds.Add(componentId);
                uY members = component.v();
                while (members.l)
                {
                    uA member = members.t;
                    uF edges = member.g();
                    while (edges.l)
                    {
                        Fz edge = edges.W;
                        uA opposite = edge.Q(member);
                        string oppositeId = ((string)(this.byc.U(opposite)));
                        uu oppositeComponent = ((uu)(this.G.xq(opposite)));
                        // Only neighbours in another component that is not yet placed and is still
                        // queued gain the member as an anchor; remain ends and placed components
                        // are skipped.
                        if (!lu.a<string, string>(oppositeId, bya, 416, 395) 
                                    && !placedIds.Contains(oppositeId) 
                                    && queue.YL(oppositeComponent.f()))
                        {
                            uu remainNodes = ((uu)(this.byd.xq(oppositeId)));
                            remainNodes.Add(member);
                            uW remainEdges = ((uW)(this.bye.xq(oppositeId)));
                            remainEdges.Add(edge);
                            int priority = w(oppositeComponent.f(), graph, remainNodes);
                            queue.xS(oppositeComponent.f(), priority);
                        }
                        edges.D();
                    }
                    members.D();
                }
            }
            this.bxu = sorted;
        }
        
        /// <summary>
        /// Moves a centre point so a box of the given size stays inside the area: the area shrinks
        /// by half the box on each side and an outside point goes to the nearest edge or corner.
        /// Area (0, 0) of 100 by 100 and box 20 by 20 give (10, 10) of 80 by 80, so (-5, 50)
        /// becomes (10, 50) and (120, -3) becomes (90, 10).
        /// </summary>
        private Fc l(double x, double y, Fv box, Fb area)
        {
            Fb inner = new Fb((area.f + box.T / 2d), (area.w + box.O / 2d), (((Fq)(area)).l - box.T), (((Fq)(area)).D - box.O));
            double left = inner.f;
            double top = inner.w;
            double width = ((Fq)(inner)).l;
            double height = ((Fq)(inner)).D;
            if (!inner.l(x, y))
            {
                if (x <= left)
                {
                    if (y <= top)
                    {
                        x = left;
                        y = top;
                    }
                    else if (y <= top + height)
                    {
                        x = left;
                    }
                    else if (y > top + height)
                    {
                        x = left;
                        y = top + height;
                    }
                }
                else if (x <= left + width)
                {
                    if (y <= top)
                    {
                        y = top;
                    }
                    else if (y > top + height)
                    {
                        y = top + height;
                    }
                }
                else if (x > left + width)
                {
                    if (y <= top)
                    {
                        x = left + width;
                        y = top;
                    }
                    else if (y <= top + height)
                    {
                        x = left + width;
                    }
                    else if (y > top + height)
                    {
                        x = left + width;
                        y = top + height;
                    }
                }
            }
            return new Fc(x, y);
        }
        
        /// <summary>
        /// Walks the layers from xz.t starting at index 1 and gathers the marked nodes of the first
        /// layer that has any; the loop stops at the next layer once the result is no longer
        /// reported empty by t.
        /// </summary>
        private static uu X(uM graph, uu nodes, uc marked)
        {
            uu result = new uu();
            uu[] layers = xz.t(graph, nodes);
            for (int i = 1; i < layers.Length; i++)
            {
                if (!result.t)
                {
                    break;
                }
                uY cursor = layers[i].v();
                while (cursor.l)
                {
                    uA node = cursor.t;
                    if (marked.r(node))
                    {
                        result.Add(node);
                    }
                    cursor.D();
                }
            }
            return result;
        }
        
        /// <summary>
        /// Chooses, from the entries stored for the edge under kf or D, the one with the smallest
        /// M; on a tie an entry with J false beats one with J true, else one that passes l(Yr.F)
        /// wins. Returns null when no entries exist or when the winner passes l(Yr.F) while J is
        /// false.
        /// </summary>
        private static Yq H(Fz edge, bool upper, uM graph)
        {
            Fs provider;
            if (upper)
            {
                provider = graph.xB(Yq.kf);
            }
            else
            {
                provider = graph.xB(Yq.D);
            }
            if (provider == null)
            {
                return null;
            }
            un lines = ((un)(provider.U(edge)));
            if ((lines == null) 
                        || lines.t)
            {
                return null;
            }
            up cursor = lines.x();
            // The first M call both reads the first entry and moves the cursor on, so the loop
            // compares the remaining entries with it.
            Yq best = ((Yq)(cursor.M()));
            double bestValue = best.M;
            while (cursor.J)
            {
                Yq candidate = ((Yq)(cursor.M()));
                double candidateValue = candidate.M;
                if (candidateValue < bestValue)
                {
                    best = candidate;
                    bestValue = candidateValue;
                }
                else if (candidateValue == bestValue)
                {
                    if (best.J && !candidate.J)
                    {
                        best = candidate;
                        bestValue = candidateValue;
                    }
                    else if (!best.l(Yr.F) && candidate.l(Yr.F))
                    {
                        best = candidate;
                        bestValue = candidateValue;
                    }
                }
            }
            if (!best.l(Yr.F) 
                        || best.J)
            {
                return best;
            }
            return null;
        }
        
        /// <summary>
        /// For every anchor edge, takes the vector between the two R points, pointing from the
        /// component's end to the far end, adds it to the centre and averages. Centre (0, 0) with
        /// one edge from (10, 0) to (40, 30) gives (30, 30); an empty list divides by zero.
        /// </summary>
        private Fc w(uu component, uW edges, Fc center, uM graph)
        {
            string componentId = ((string)(this.byc.U(component.f())));
            double sumX = 0d;
            double sumY = 0d;
            uF cursor = edges.Q();
            while (cursor.l)
            {
                Fz edge = cursor.W;
                Fc sourcePoint = R(edge, true, graph);
                Fc targetPoint = R(edge, false, graph);
                // An edge counts as outgoing when Fcr.T matches the component id with the id of
                // edge.u; this flips the vector so both cases point the same way.
                bool outgoing = Fcr.T<object, object>(componentId, this.byc.U(edge.u), 617, 537);
                double dx = outgoing ? targetPoint.az - sourcePoint.az : sourcePoint.az - targetPoint.az;
                double dy = outgoing ? targetPoint.ba - sourcePoint.ba : sourcePoint.ba - targetPoint.ba;
                sumX = sumX + (center.a_ + dx);
                sumY = sumY + (center.Q + dy);
                cursor.D();
            }
            int count = edges.l;
            return new Fc((sumX / count), (sumY / count));
        }
        
        /// <summary>
        /// Finds a target centre for the component, keeps it inside the allowed area and runs a
        /// placer; records the result and the final centre in byr for later components.
        /// </summary>
        private Fc Q(uM graph, uu nodes, uc marked, uu component, FeO partner, bool connected, uc ignore)
        {
            string componentId = ((string)(this.byc.U(component.f())));
            uu remainNodes = ((uu)(this.byd.xq(componentId)));
            Fv box = this.Ab(graph, component);
            Fc center = new Fc(box.I, box.e);
            double centerX = 0d;
            double centerY = 0d;
            // An unconnected component keeps its current centre.
            if (!connected)
            {
                centerX = box.I;
                centerY = box.e;
            }
            else if (remainNodes.l > 0)
            {
                // A partial group component moves to the average position of its anchors; any
                // other component follows its anchor edges through w.
                if (this.byi.r(component.f()))
                {
                    uY cursor = remainNodes.v();
                    while (cursor.l)
                    {
                        uA node = cursor.t;
                        centerX = centerX + graph.J(node);
                        centerY = centerY + graph.E(node);
                        cursor.D();
                    }
                    centerX = centerX / remainNodes.l;
                    centerY = centerY / remainNodes.l;
                }
                else
                {
                    uW remainEdges = ((uW)(this.bye.xq(componentId)));
                    Fc target = this.w(component, remainEdges, center, graph);
                    centerX = target.a_;
                    centerY = target.Q;
                }
            }
            else
            {
                // Without anchors the average of the nearest marked nodes is used, then the last
                // centre in byr, then the origin.
                uu nearest = FFb.X(graph, component, marked);
                if (!nearest.t)
                {
                    uY cursor = nearest.v();
                    while (cursor.l)
                    {
                        uA node = cursor.t;
                        centerX = centerX + graph.J(node);
                        centerY = centerY + graph.E(node);
                        cursor.D();
                    }
                    centerX = centerX / nearest.l;
                    centerY = centerY / nearest.l;
                }
                else
                {
                    centerX = this.byr != null ? this.byr.az : 0d;
                    centerY = this.byr != null ? this.byr.ba : 0d;
                }
            }
            if ((partner != null) 
                        && (partner.cnf != null))
            {
                Fc clamped = this.l(centerX, centerY, box, partner.cnf);
                centerX = clamped.a_;
                centerY = clamped.Q;
            }
            if (this.byl)
            {
                Fen placer = new Fen();
                placer.a(this.byn);
                Fep result = placer.N(graph, component, nodes, marked, this.byg, new Fc(centerX, centerY), this.Y, partner, this.byi, ignore);
                this.byf.W(component, result);
                if (result.l > 0)
                {
                    Fn firstSegment = ((Fn)(((un)(result)).x().M()));
                    if (firstSegment != null)
                    {
                        // Only the vertical coordinate comes from the placer's first segment; it
                        // is kept at least half the box height inside the area. With cn 0, v 200
                        // and O 40 the range is 20 to 180, so 190 becomes 180.
                        centerY = firstSegment.N.Q;
                        if ((partner != null) 
                                    && (partner.cnf != null))
                        {
                            double lower = partner.cnf.cn + box.O / 2d;
                            double upper = partner.cnf.cn + partner.cnf.v - box.O / 2d;
                            if (lower > centerY)
                            {
                                centerY = lower;
                            }
                            else if (upper < centerY)
                            {
                                centerY = upper;
                            }
                        }
                    }
                }
            }
            else if (this.Y)
            {
                Feh placer = new Feh();
                Fc start = new Fc(centerX, centerY);
                Fen.Tdg area = null;
                if ((partner != null) 
                            && (partner.cnf != null))
                {
                    area = new Fen.Tdg(partner.cnf.f, partner.cnf.w, ((Fq)(partner.cnf)).l, ((Fq)(partner.cnf)).D, start);
                }
                else
                {
                    // Without an area the Feh placer gets a fixed square of 30000 on each side
                    // starting at -10000.
                    area = new Fen.Tdg(-10000d, -10000d, 30000d, 30000d, start);
                }
                Fep result = placer.l(graph, nodes, component, area, start, false);
                this.byf.W(component, result);
            }
            this.byr = new Fc(centerX, centerY);
            return this.byr;
        }
        
        /// <summary>
        /// Routes the edges left after placement; ts calls this unless g is set.
        /// </summary>
        protected virtual void Av(uM graph, uW edges)
        {
            this.Ay(graph, edges.Q());
        }
        
        /// <summary>
        /// Routes the edges in C, called by ts before placement; like Av it only hands the edges to
        /// Ay.
        /// </summary>
        protected virtual void AX(uM graph, uW edges)
        {
            this.Ay(graph, edges.Q());
        }
        
        /// <summary>
        /// Registers the given edges under key W for the router, runs the router for the current
        /// strategy, then removes the key, puts back any provider that held it before and releases
        /// the selection with wt.
        /// </summary>
        private void Ay(uM graph, uF edges)
        {
            ug selection = graph.Ot();
            while (edges.l)
            {
                selection.o(edges.W, true);
                edges.D();
            }
            object key = W;
            Fs previous = graph.xB(key);
            graph.h(key, selection);
            // A router set through f comes first and is used whatever the strategy value is.
            if (this.byq)
            {
                this.tJ(graph);
            }
            else if (this.bxx == 0 || this.bxx == 4)
            {
                this.Ag(graph, selection);
            }
            else if (this.bxx == 1)
            {
                this.tv(graph);
            }
            else if (this.bxx == 2)
            {
                this.Ac(graph, selection);
            }
            else if (this.bxx == 3)
            {
                this.As(graph, selection);
            }
            graph.wj(key);
            if (previous != null)
            {
                graph.h(key, previous);
            }
            graph.wt(selection);
        }
        
        /// <summary>
        /// Tests whether the selected edges (all edges when selection is null) mostly have segments
        /// for which the FYd.Q values of K, of e or of their difference stay within 0.001. All
        /// matching gives true; no more matches than two-point paths gives false; otherwise over
        /// half must match. For 10 edges, 7 matches and 3 two-point paths give true.
        /// </summary>
        private static bool Af(uM graph, Fs selection)
        {
            int considered = 0;
            int matching = 0;
            int twoPoint = 0;
            uF edges = graph.Oi();
            while (edges.l)
            {
                Fz edge = edges.W;
                if ((selection == null) 
                            || selection.r(edge))
                {
                    considered++;
                    ux path = graph.R(edge);
                    if (path.g() == 2)
                    {
                        twoPoint++;
                    }
                    bool matches = true;
                    FO segments = path.H();
                    while (segments.l)
                    {
                        Fn segment = segments.R;
                        double dx = FYd.Q(segment.K, 114, '\u000B');
                        double dy = FYd.Q(segment.e, 605, 'Ȥ');
                        if ((dx > 0.001) 
                                    && (dy > 0.001) 
                                    && (FYd.Q((dx - dy), 486, 'Ɵ') > 0.001))
                        {
                            matches = false;
                            break;
                        }
                        segments.D();
                    }
                    if (matches)
                    {
                        matching++;
                    }
                }
                edges.D();
            }
            if (matching == considered)
            {
                return true;
            }
            if (matching <= twoPoint)
            {
                return false;
            }
            return matching > 0.5d * considered;
        }
        
        private void Ac(uM graph, ug selection)
        {
            cA previous = this.byp;
            Fs partialNodes = graph.xB(bxo);
            Fs partialEdges = graph.xB(T);
            Fs partialSelection = new TrT(partialNodes, partialEdges);
            bool matches = Au.J(graph, partialSelection);
            if (matches 
                        || FFb.Af(graph, partialSelection))
            {
                tp router = new tp();
                router.x = W;
                router.I = !matches;
                this.byp = router;
                this.Ag(graph, selection);
            }
            else
            {
                TrO router = new TrO();
                router.T = W;
                this.byp = router;
                this.tv(graph);
            }
            this.byp = previous;
        }
        
        /// <summary>
        /// Runs byp after tK; a router set through f is passed on unchanged because tK returns
        /// early.
        /// </summary>
        private void tJ(uM graph)
        {
            this.tK(this.byp);
            this.byp.xn(graph);
        }
        
        /// <summary>
        /// Same steps as tJ; Ay calls this for strategy 1 and Ac for its TrO case.
        /// </summary>
        private void tv(uM graph)
        {
            this.tK(this.byp);
            this.byp.xn(graph);
        }
        
        /// <summary>
        /// Also registers the selection under JA.adz while the router runs, and puts back any
        /// earlier provider afterwards.
        /// </summary>
        private void As(uM graph, Fs selection)
        {
            Fs previous = graph.xB(JA.adz);
            graph.h(JA.adz, selection);
            this.tK(this.byp);
            this.byp.xn(graph);
            graph.wj(JA.adz);
            if (previous != null)
            {
                graph.h(JA.adz, previous);
            }
        }
        
        /// <summary>
        /// Configures the given router unless a custom router was set.
        /// </summary>
        protected virtual void tK(cA router)
        {
            if (this.byq)
            {
                return;
            }
            if (router is tp)
            {
                tp d = ((tp)(router));
                d.s = 4d;
                d.I = (this.bxx == 4);
                tO e = d.l;
                e.L = 5d;
                tO i = e;
                Aq k;
                if (this.byl)
                {
                    k = Aq.u;
                }
                else
                {
                    k = Aq.J;
                }
                i.T = k;
            }
        }
        
        /// <summary>
        /// Gives the box around the nodes as computed by Au.H; Q and y use its I, e, T and O
        /// values.
        /// </summary>
        private Fv Ab(uM graph, uu nodes)
        {
            return Au.H(graph, nodes.v());
        }
        
        /// <summary>
        /// For every group node, passes to hider each edge with a non-null N from the two lists B
        /// gives for it and from its own edges.
        /// </summary>
        private void AK(uM graph, Yh hider)
        {
            uY nodes = graph.OF();
            while (nodes.l)
            {
                uA node = nodes.t;
                if (this.B.i(node))
                {
                    uF firstEdges = this.B.Q(node).Q();
                    while (firstEdges.l)
                    {
                        Fz edge = firstEdges.W;
                        if (edge.N != null)
                        {
                            hider.Yx(edge);
                        }
                        firstEdges.D();
                    }
                    uF secondEdges = this.B.l(node).Q();
                    while (secondEdges.l)
                    {
                        Fz edge = secondEdges.W;
                        if (edge.N != null)
                        {
                            hider.Yx(edge);
                        }
                        secondEdges.D();
                    }
                    uF ownEdges = node.g();
                    while (ownEdges.l)
                    {
                        Fz edge = ownEdges.W;
                        if (edge.N != null)
                        {
                            hider.Yx(edge);
                        }
                        ownEdges.D();
                    }
                }
                nodes.D();
            }
        }
        
        /// <summary>
        /// Moves the whole graph so that the reference node returns to the given position.
        /// </summary>
        private void tM(uM graph, Fc position)
        {
            if ((this.byj == null) 
                        || (position == null))
            {
                return;
            }
            Fc current = graph.t(this.byj);
            if ((current.a_ == position.a_) 
                        && (current.Q == position.Q))
            {
                return;
            }
            double dx = -(current.a_ - position.a_);
            double dy = -(current.Q - position.Q);
            Au.j(graph, graph.OF(), dx, dy);
        }
        
        /// <summary>
        /// Groups nodes by the ids OM.K assigns: after sorting by id, the ids are renumbered from 0
        /// so 7, 7, 12 becomes 0, 0, 1, and each node goes into the bucket of its new id. An empty
        /// or null set gives an empty array.
        /// </summary>
        private static uu[] tA(zaldaNia.jalsaTro.Algorithms.Graph graph, uu nodes)
        {
            if ((nodes == null) 
                        || nodes.t)
            {
                return new uu[0];
            }
            uc groupIds = graph.OK();
            OM.K(graph, groupIds, false, 1, graph.v, null);
            uA[] sorted = nodes.Q();
            Yp.v(((Array)(sorted)), Fr.V(groupIds));
            int current = groupIds.V(sorted[0]);
            int index = 0;
            for (int i = 0; i < sorted.Length; i++)
            {
                uA node = sorted[i];
                int id = groupIds.V(node);
                if (id != current)
                {
                    current = id;
                    index++;
                }
                groupIds.G(node, index);
            }
            uu[] result = new uu[index + 1];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new uu();
            }
            for (int i = 0; i < sorted.Length; i++)
            {
                uA node = sorted[i];
                result[groupIds.V(node)].Add(node);
            }
            // The id map was made by graph.OK for this call and is handed back through ww before
            // returning.
            graph.ww(groupIds);
            return result;
        }
        
        private sealed partial class Tja : Yu
        {
            private readonly Fs u;
            
            private readonly Fs t;
            
            public Tja(Fs nodes, Fs edges)
            {
                this.u = nodes;
                this.t = edges;
            }
        }
        
        /// <summary>
        /// Stage used by xn: it gets this layouter as its core and sends the graph to the owner's
        /// ts when its Ye runs.
        /// </summary>
        private sealed class Tjc : Wq
        {
            private readonly FFb I;
            
            public Tjc(FFb owner, FFb router) : 
                    base(((cA)(router)))
            {
                this.I = owner;
            }
            
            protected internal override void Ye(uM graph)
            {
                this.I.ts(graph);
            }
        }
        
        /// <summary>
        /// Key made of a parent and an assigned value, so tm can find the first node for each pair;
        /// equal pairs give equal hashes.
        /// </summary>
        private sealed class TjN
        {
            private readonly object Q;
            
            private readonly object E;
            
            private readonly FFb f;
            
            internal TjN(FFb owner, object parent, object componentId)
            {
                this.f = owner;
                this.Q = parent;
                this.E = componentId;
            }
            
            public override bool Equals(object other)
            {
                if (((object)(this)) == other)
                {
                    return true;
                }
                // After the reference check, pY.W of this and bh.M of the other must be the same
                // reference, or the keys differ.
                if ((other == null) 
                            || ((object)(pY.W<object>(this, 281, 'Ŏ')) != (object)(bh.M<object>(other, 719, 716))))
                {
                    return false;
                }
                TjN key = ((TjN)(other));
                // Each part is compared with Fcr.T, and two null parts count as equal.
                if (this.E != null ? !Fcr.T<object, object>(this.E, key.E, 829, 845) : key.E != null)
                {
                    return false;
                }
                if (this.Q != null ? !Fcr.T<object, object>(this.Q, key.Q, 743, 663) : key.Q != null)
                {
                    return false;
                }
                return true;
            }
            
            public override int GetHashCode()
            {
                int hash = this.Q != null ? Fxc.M<object>(this.Q, 771, 827) : 0;
                // Combines the two hashes as 31 times the parent hash plus the other: 3 and 5 give
                // 98; a null part adds 0.
                hash = 31 * hash + (this.E != null ? Fxc.M<object>(this.E, 465, 489) : 0);
                return hash;
            }
        }
        
        /// <summary>
        /// Accepts what the filter accepts except the nodes B.E lists for the group; it reads the
        /// owner's B, so it needs B built by tC first.
        /// </summary>
        internal sealed class TjI : Yu
        {
            private uc u;

            private Fs I;
            
            private readonly FFb E;
            
            internal TjI(FFb owner, uA group, Fs filter)
            {
                this.E = owner;
                this.I = filter;
                this.u = Yv.w();
                uY cursor = E.B.E(group).v();
                while (cursor.l)
                {
                    uA node = cursor.t;
                    this.u.o(node, true);
                    cursor.D();
                }
            }
            
            public override bool r(object item)
            {
                return this.I.r(item) && (!this.u.r(item));
            }
        }
        
        /// <summary>
        /// Accepts what the filter accepts except group nodes; the cast to uA only happens after
        /// the filter accepts the item.
        /// </summary>
        private sealed class TjF : Yu
        {
            private readonly uc J;
            
            private readonly FFb S;
            
            public TjF(FFb owner, uc filter)
            {
                this.S = owner;
                this.J = filter;
            }
            
            public override bool r(object item)
            {
                return this.J.r(item) && (!this.S.B.i(((uA)(item))));
            }
        }
        
        internal sealed partial class TjZ : IComparer
        {
            internal int[] l;

            public int Compare(object first, object second)
            {
                uA firstNode = ((uA)(first));
                uA secondNode = ((uA)(second));
                return Fr.j(this.l[firstNode.X], this.l[secondNode.X]);
            }
        }
        
        /// <summary>
        /// Priority queue of the components' first nodes: J holds the waiting nodes, E their
        /// priorities and w their constraint nodes. A node can only leave once its constraint node
        /// has w of 0.
        /// </summary>
        internal sealed class TrQ : Jv
        {
            private uM M;
            
            private zaldaNia.jalsaTro.Algorithms.Graph v;
            
            private uc E;
            
            private uc w;
            
            internal TrQ(uM graph, zaldaNia.jalsaTro.Algorithms.Graph constraintGraph, uc constraintNodes, uu order)
            {
                this.M = graph;
                this.v = constraintGraph;
                this.w = constraintNodes;
                this.J = new uu();
                this.E = Yv.w();
                this.S = order;
                // Sorts the order list by the constraint graph once, before any node is taken.
                order.e(new TjZ(constraintGraph));
            }
            
            public bool Empty
            {
                get
                {
                    return this.J.t;
                }
            }
            
            public bool YL(uA node)
            {
                return this.J.Contains(node);
            }
            
            public void xD(uA node, int priority)
            {
                this.J.Add(node);
                this.E.G(node, priority);
            }
            
            public uA Min
            {
                get
                {
                    if (this.Empty)
                    {
                        return null;
                    }
                    // First takes every constraint node with w of 0 out of the order list and out
                    // of the constraint graph.
                    uY cursor = this.S.v();
                    while (cursor.l)
                    {
                        uA node = cursor.t;
                        if (node.w == 0)
                        {
                            this.S.RemoveAt(cursor);
                            this.v.w(node);
                        }
                        cursor.D();
                    }
                    int bestPriority = int.MaxValue;
                    uA best = null;
                    double bestArea = 0d;
                    uY candidates = this.J.v();
                    while (candidates.l)
                    {
                        uA candidate = candidates.t;
                        double area = this.M.w(candidate) * this.M.i(candidate);
                        int priority = this.YU(candidate);
                        uA constraintNode = ((uA)(this.w.U(candidate)));
                        if ((constraintNode == null) 
                                    || (constraintNode.w == 0))
                        {
                            // Among the free candidates the lowest priority wins and a tie goes to
                            // the larger area w times i. With priorities 2 and 2 and areas 400 and
                            // 900, the second wins.
                            if ((bestPriority > priority) 
                                        || ((bestPriority == priority) 
                                        && (area > bestArea)))
                            {
                                bestPriority = priority;
                                best = candidate;
                                bestArea = area;
                            }
                        }
                        candidates.D();
                    }
                    if (best != null)
                    {
                        return best;
                    }
                    // Throws when nodes wait but none has a free constraint node.
                    throw new Exception("Found no valid element!");
                }
            }
            
            public uA Yo()
            {
                uA node = this.Min;
                this.J.Remove(node);
                uA constraintNode = ((uA)(this.w.U(node)));
                // Removing the taken node's constraint node can free the components that waited on
                // it.
                this.v.w(constraintNode);
                return node;
            }
            
            /// <summary>
            /// Only changes the priority; the node must already be waiting, as tu checks with YL.
            /// </summary>
            public void xS(uA node, int priority)
            {
                this.E.G(node, priority);
            }
            
            /// <summary>
            /// Empties the queue and starts a new priority map; YG does the same.
            /// </summary>
            public void YT()
            {
                this.J.Clear();
                this.E = Yv.w();
            }
            
            public int YU(uA node)
            {
                return this.E.V(node);
            }
            
            public void YG()
            {
                this.YT();
            }
        }
        
        private sealed partial class TrT : Yu
        {
            private readonly Fs Q;
            
            private readonly Fs T;
            
            public TrT(Fs nodes, Fs edges)
            {
                this.Q = nodes;
                this.T = edges;
            }
        }
        
        /// <summary>
        /// Router that calls Au.s for each edge accepted by the provider under the key T, or for
        /// every edge when that key has no provider.
        /// </summary>
        public class TrO : cA
        {
            internal object S;
            
            public virtual object T
            {
                get
                {
                    return this.S;
                }
                set
                {
                    if (value == null)
                    {
                        // The key must not be null, since xn looks up the provider with it.
                        throw new ArgumentException("null");
                    }
                    this.S = value;
                }
            }
            
            public TrO()
            {
                this.S = Ar.p;
            }
            
            public virtual bool xV(uM graph)
            {
                // Accepts any graph.
                return true;
            }
            
            public virtual void xn(uM graph)
            {
                Fs selection = graph.xB(this.T);
                uF edges = graph.Oi();
                while (edges.l)
                {
                    Fz edge = edges.W;
                    if ((selection == null) 
                                || selection.r(edge))
                    {
                        Au.s(graph, edge);
                    }
                    edges.D();
                }
            }
        }
    }
}
