/*
 * Inserts partial nodes into a drawing whose other nodes serve as fixed anchors, then routes the
 * edges that join the two sets. ph runs Prepare first. Prepare splits nodes into partial (btl) and
 * fixed (btm) lists and groups the partial ones into components by btr. It tags every node with a
 * component id in K and records each component's fixed neighbors and its fixed, external and
 * internal edges, and then OrderComponents sorts the components through a constraint graph and the
 * TxI queue. Each component is then laid out alone by the core layouter and placed near its
 * anchors inside its group's area, while partial group sizes are estimated and refitted. All
 * per-run maps are rebuilt by Prepare, so it must run before C and the routing steps.
 */
namespace p
{
    public partial class LTD : gB
    {
        /// <summary>
        /// Core layouter exposed as L; LayoutComponentsInternally runs it once per component
        /// through ps, and rG defers to it when set.
        /// </summary>
        private yr btk;
        /// <summary>
        /// Estimated size per partial group node, rebuilt by EstimateGroupSizes and read by
        /// PlaceComponents when a group is sized; EstimateGroupSize compares old and new entries to
        /// tell whether ancestors must be refitted.
        /// </summary>
        private ny O;
        /// <summary>
        /// Per group, the bounding box of its fixed content gathered by EstimateGroupSize;
        /// PlaceComponents grows it into the extra rectangle that routing data may use.
        /// </summary>
        private ny b;
        /// <summary>
        /// Exposed as p; together with buf.i() it turns on group refitting after each placement,
        /// obstacle collection in CreateRoutingData and the ancestor links in BuildConstraintGraph.
        /// </summary>
        private bool btp;
        /// <summary>
        /// Added after g minus nS.p() into the time value handed to buf.a before each component is
        /// routed.
        /// </summary>
        private long btq;
        /// <summary>
        /// Layout_mode stored as sbyte; RouteEdges sends 0 and 4 to RouteOrthogonal, 1 to
        /// RouteWithRouter, 2 to z and 3 to RouteSelectedEdges unless bul is set.
        /// </summary>
        private sbyte c;
        /// <summary>
        /// Constraint_mode; AssignComponents handles 0, 1 and 2 explicitly and any other value
        /// through the assignment key, and region data is only built when it is 0.
        /// </summary>
        private sbyte btr;
        /// <summary>
        /// ResizeNodesMode; C places components only for 2 (sizes recomputed) and 3 (sizes kept),
        /// and ConfigureRouter passes 200 to buf.d for 3 and 500 otherwise.
        /// </summary>
        private sbyte bts;
        /// <summary>
        /// Written by P; the value -1 stops InitializeRegionData from building region data.
        /// </summary>
        private sbyte btt;
        /// <summary>
        /// Component id per node: btu for fixed nodes, otherwise the id built for the node's
        /// component. Edges count as connecting when their two ends hold different references here.
        /// </summary>
        private ny K;
        /// <summary>
        /// Component id to the set of fixed neighbor nodes. OrderComponents and PlaceComponents add
        /// nodes to these sets as components get placed, which lowers the priority value
        /// GetPriority returns.
        /// </summary>
        private nc btw;
        /// <summary>
        /// Component id to the list of edges that lead to fixed nodes; ComputeComponentLocation
        /// averages port-based positions over them.
        /// </summary>
        private nc btx;
        /// <summary>
        /// Parent group to the list of components whose first node lies directly in it; walked by
        /// EstimateGroupSize and BuildConstraintGraph.
        /// </summary>
        private ny bty;
        /// <summary>
        /// Node to the component (node list) it belongs to; OrderComponents uses it to turn a
        /// dequeued node back into its component.
        /// </summary>
        private nc G;
        /// <summary>
        /// Component to the placement candidates gathered in ComputeComponentLocation, handed on to
        /// buf.A when that component is routed.
        /// </summary>
        private nc btz;
        /// <summary>
        /// Component to edges whose other end lies outside it, fixed ends included;
        /// GetExternalEdgeLength sums their lengths.
        /// </summary>
        private nc bua;
        /// <summary>
        /// Component to edges with both ends inside it, each stored once from its source node;
        /// Mirror transforms their paths and ports.
        /// </summary>
        private nc bub;
        /// <summary>
        /// Marks partial group nodes. Such groups get estimated sizes and are fitted to their
        /// content, while unmarked groups are kept as obstacles and anchors.
        /// </summary>
        private ny buc;
        /// <summary>
        /// Helper built from the graph at the start of every Prepare; the code takes its l(node) as
        /// a node's parent, N(group) as a group's children and F(node) as the group test.
        /// </summary>
        private kU bud;
        /// <summary>
        /// Reference node picked by GetReferenceLocation; MoveToReferenceLocation shifts the whole
        /// drawing so this node's center returns to a given point.
        /// </summary>
        private nD bue;
        /// <summary>
        /// Router that places edges of each component in PlaceComponents; ConfigureRouter sets it
        /// up at the start of every C call.
        /// </summary>
        private LST buf;
        /// <summary>
        /// True when P is anything other than LTr.x. It switches placement to LSg candidates,
        /// limits OptimizeOrientation to horizontal mirroring and lets RouteOrthogonal add port
        /// constraints.
        /// </summary>
        private bool bug;
        /// <summary>
        /// Exposed as i; passed to the router and, when bug is false, makes
        /// ComputeComponentLocation gather LSy candidates.
        /// </summary>
        private bool buh;
        /// <summary>
        /// Only written by the T setter, as T plus 5; passed to LSg placers and to a Uv core.
        /// </summary>
        private double bui;
        /// <summary>
        /// Value set through T; obstacles are inflated by it on every side and it is pushed into
        /// Uv, Lnn and hB cores.
        /// </summary>
        private int buj;
        /// <summary>
        /// Router that RouteEdges runs for every mode except 2; Node_layouter also sets bul when it
        /// writes this field.
        /// </summary>
        private yr buk;
        /// <summary>
        /// Set by Node_layouter and cleared by Layout_mode, so whichever of the two was written
        /// last decides whether RouteEdges ignores c.
        /// </summary>
        private bool bul;
        /// <summary>
        /// Starts as the center of the first fixed node seen in CollectPartialNodes and then holds
        /// the last computed component location; fallback anchor for components with no fixed node
        /// nearby.
        /// </summary>
        private Ly bum;
        /// <summary>
        /// Exposed as k; enables the second placement pass for components that contain backward
        /// edges.
        /// </summary>
        private bool bun;
        /// <summary>
        /// Exposed as U; in resize mode 2 it adds an orientation pass followed by a second layout
        /// and group fit.
        /// </summary>
        private bool a;
        /// <summary>
        /// Exposed as g; int.MaxValue is passed on unchanged to buf.a, any other value is reduced
        /// by nS.p() and raised by btq first.
        /// </summary>
        private long buo;
        /// <summary>
        /// Exposed as E and passed to buf.e in ConfigureRouter.
        /// </summary>
        private bool bup;
        /// <summary>
        /// Exposed as R; when true, connecting edges are routed right after each component is
        /// placed and ph skips its final routing step.
        /// </summary>
        private bool buq;
        /// <summary>
        /// Region data, built only when btt is not -1 and btr is 0; GetPriority weights components
        /// with it and CreateRoutingData takes a fallback area from it.
        /// </summary>
        private LSD bur;

        /// <summary>
        /// Chains to the parameterless constructor before storing the core layouter.
        /// </summary>
        public LTD(yr core) : this()
        {
            this.btk = core;
        }

        public override yr L
        {
            get { return btk; }
            set { this.btk = value; }
        }

        public virtual long g
        {
            get { return buo; }
            set { this.buo = value; }
        }

        public virtual bool R
        {
            get { return buq; }
            set { this.buq = value; }
        }

        public virtual bool E
        {
            get { return bup; }
            set { this.bup = value; }
        }

        public virtual bool p
        {
            get { return btp; }
            set { this.btp = value; }
        }

        /// <summary>
        /// The enum is held in an sbyte field, so C and ConfigureRouter compare the raw numbers 2
        /// and 3.
        /// </summary>
        public virtual LvF ResizeNodesMode
        {
            get { return (LvF) bts; }
            set { this.bts = (sbyte) value; }
        }

        /// <summary>
        /// Writing 10 stores buj = 10 and bui = 15; only this setter writes either field, so they
        /// stay in step.
        /// </summary>
        public virtual int T
        {
            get { return buj; }
            set
            {
                this.buj = value;
                this.bui = value + 5;
            }
        }

        public virtual bool i
        {
            get { return buh; }
            set { this.buh = value; }
        }

        /// <summary>
        /// Without a core layouter any graph is accepted; otherwise the core's own check decides.
        /// </summary>
        public override bool rG(aq graph)
        {
            return btk == null || btk.rG(graph);
        }

        public virtual LTk Constraint_mode
        {
            get { return (LTk) btr; }
            set { this.btr = (sbyte) value; }
        }

        public virtual bool k
        {
            get { return bun; }
            set { this.bun = value; }
        }

        /// <summary>
        /// Writing a router here makes RouteEdges use RouteWithCustomRouter until Layout_mode is
        /// written again.
        /// </summary>
        public virtual yr Node_layouter
        {
            get { return buk; }
            set
            {
                this.buk = value;
                this.bul = true;
            }
        }

        /// <summary>
        /// Clears bul so RouteEdges chooses the router from this mode again, and hands the new raw
        /// value to pV.
        /// </summary>
        public virtual LTi Layout_mode
        {
            get { return (LTi) c; }
            set
            {
                this.c = (sbyte) value;
                this.bul = false;
                this.pV(c);
            }
        }

        /// <summary>
        /// Any value other than LTr.x sets bug, which changes placement, orientation search and
        /// orthogonal routing.
        /// </summary>
        public virtual LTr P
        {
            get { return (LTr) btt; }
            set
            {
                this.btt = (sbyte) value;
                this.bug = !(value == LTr.x);
            }
        }

        public virtual bool U
        {
            get { return a; }
            set { this.a = value; }
        }

        /// <summary>
        /// Called once per C run. The int overload of buf.c gets int.MaxValue after the bool
        /// overload, and fullResize (resize mode 3) passes 200 to buf.d instead of 500.
        /// </summary>
        private void ConfigureRouter(bool fullResize)
        {
            this.buf.a(buj);
            this.buf.f(buh);
            this.buf.c(true);
            this.buf.e(bup);
            this.buf.b(true);
            this.buf.c(int.MaxValue);
            if (fullResize)
            {
                this.buf.d(200);
            }
            else
            {
                this.buf.d(500);
            }
        }

        /// <summary>
        /// Picks the first node that is not partial, or the graph's h when every node is partial,
        /// and returns that node's center; with neither it returns null and bue stays null.
        /// </summary>
        private Ly GetReferenceLocation(aq graph)
        {
            this.bue = null;
            Lc partialNodes = graph.nh(btg);
            for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
            {
                nD node = nodes.u;
                if (partialNodes == null || !partialNodes.L(node))
                {
                    this.bue = node;
                    break;
                }
            }
            // Reached only when every node is partial or there are no nodes, so the graph's own h
            // stands in as reference.
            if (this.bue == null && ((zaldaNia.jalsaTro.Algorithms.Graph) graph).h != null)
            {
                this.bue = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).h;
            }
            if (this.bue == null)
            {
                return null;
            }
            return graph.p(this.bue);
        }

        /// <summary>
        /// One layout run. Prepare must come first because every later step reads the maps it
        /// builds, and bud.l() is called at the end after all placing and routing.
        /// </summary>
        public virtual void ph(aq graph)
        {
            this.Prepare(graph);
            if (!this.I.P)
            {
                gW hider = new gW(graph);
                hider.rf(this.btl);
                this.l(graph, this.I);
                hider.N();
            }
            this.LayoutComponentsInternally(graph);
            // Places each component in bto order; with buq set the connecting edges were already
            // routed there, so btn is routed here only otherwise.
            this.C(graph, this.bto);
            if (!this.buq)
            {
                this.W(graph, this.btn);
            }
            this.bud.l();
        }

        /// <summary>
        /// Region data needs the helper in bud, so this runs after bud is built; with btt at -1 or
        /// btr other than 0, bur is left as it is.
        /// </summary>
        private void InitializeRegionData(aq graph)
        {
            if (this.btt != -1 && this.btr == 0)
            {
                this.bur = new LSD(this.buj);
                this.bur.R(graph, this.bud);
            }
        }

        /// <summary>
        /// The steps depend on each other: CollectPartialNodes needs bud, AssignComponents needs
        /// the partial lists and region data, and CollectConnectingEdges needs the ids
        /// AssignComponents writes into K.
        /// </summary>
        private void Prepare(aq graph)
        {
            this.bud = new kU(graph);
            this.CollectPartialNodes(graph);
            this.InitializeRegionData(graph);
            this.AssignComponents(graph);
            this.CollectConnectingEdges(graph);
            this.CollectPartialEdges(graph);
            // Each connecting edge is passed to yx.G, and its source and target points are set to
            // Ly.e unless Dn.X or Dn.T holds for that end.
            for (nL edges = this.btn.e(); edges.u; edges.s())
            {
                LZ edge = edges.X;
                yx.G(graph, edge, false);
                if (!Dn.X(graph, edge))
                {
                    graph.S(edge, Ly.e);
                }
                if (!Dn.T(graph, edge))
                {
                    graph.e(edge, Ly.e);
                }
            }
        }

        /// <summary>
        /// Splits all nodes into btl (in the partial-node provider) and btm (everything else,
        /// including every node when the provider is missing).
        /// </summary>
        private void CollectPartialNodes(aq graph)
        {
            this.btl = new nn();
            this.btm = new nn();
            Lc partialNodes = graph.nh(btg);
            for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
            {
                nD node = nodes.u;
                if (partialNodes != null && partialNodes.L(node))
                {
                    this.btl.Add(node);
                    // Partial nodes that are groups are marked in buc, which makes them resizable
                    // groups in later steps.
                    if (this.bud.F(node))
                    {
                        this.buc.L(node, true);
                    }
                }
                else
                {
                    this.btm.Add(node);
                    // The first fixed node's center becomes the initial fallback location for
                    // components without anchors.
                    if (this.bum == null)
                    {
                        this.bum = graph.U(node);
                    }
                }
            }
        }

        /// <summary>
        /// Collects edges of partial nodes whose two ends carry different component ids, that is
        /// edges that leave their component; an edge between two partial nodes of different
        /// components appears once per end.
        /// </summary>
        private void CollectConnectingEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            this.btn = new nk();
            if (this.btl != null && !this.btl.P)
            {
                for (ng nodes = this.btl.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    for (nL edges = node.z(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        // The ids are compared by reference; both come from K, where each
                        // component's nodes share one string instance.
                        if (this.K.n(edge.b) != this.K.n(edge.w))
                        {
                            this.btn.Add(edge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only edges listed in the partial-edge provider whose ends are both fixed; edges
        /// touching a partial node are left to component routing instead.
        /// </summary>
        private void CollectPartialEdges(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            this.I = new nk();
            Lc partialEdges = graph.nh(bth);
            if (partialEdges != null)
            {
                Lc partialNodes = graph.nh(btg);
                for (nL edges = graph.gD(); edges.u; edges.s())
                {
                    LZ edge = edges.X;
                    if (!partialEdges.L(edge))
                    {
                        continue;
                    }
                    if (partialNodes == null || !partialNodes.L(edge.b) && !partialNodes.L(edge.w))
                    {
                        this.I.Add(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the components in bto by mode, then tags nodes in K, indexes components per node
        /// and parent, records each component's edge sets and finally orders them. Hidden elements
        /// are always restored through hider.N before the tagging starts.
        /// </summary>
        private void AssignComponents(aq graph)
        {
            // Mode 0: each partial node forms its own one-node component, in btl order.
            if (this.btr == 0)
            {
                nn[] singles = new nn[this.btl.A];
                int index = 0;
                for (ng nodes = this.btl.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    singles[index] = new nn();
                    singles[index].Add(node);
                    index++;
                }
                this.bto = singles;
            }
            else if (this.btr == 1)
            {
                // Mode 1: edges chosen by ER and edges across partitions are hidden along with all
                // fixed nodes, so vk.V only sees partial nodes and the edges between them.
                gW hider = new gW(graph);
                ER(graph, hider);
                this.HideEdgesAcrossPartitions(graph, hider);
                hider.rf(this.btm);
                this.bto = vk.V(graph);
                hider.N();
            }
            else if (this.btr == 2)
            {
                // Mode 2: the same edges are hidden, then partial nodes are split into layers by
                // SplitIntoLayers instead of vk.V.
                gW hider = new gW(graph);
                ER(graph, hider);
                this.HideEdgesAcrossPartitions(graph, hider);
                this.bto = SplitIntoLayers(graph, this.btl);
                hider.N();
            }
            else
            {
                // Other modes: nodes sharing one assigned id and one parent are joined by
                // temporary edges, so vk.V returns exactly those groups as components.
                gW hider = new gW(graph);
                hider.rf(this.btm);
                hider.X();
                Lc assignment = graph.nh(btj);
                nk addedEdges = new nk();
                gT representatives = new gT();
                for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    // Group nodes are skipped here and only reach components through their own
                    // parent relation.
                    if (this.bud.F(node))
                    {
                        continue;
                    }
                    object componentId = assignment != null ? assignment.n(node) : null;
                    object parent = this.bud.l(node);
                    // The key compares parent and assigned id; a null id or null parent still
                    // forms a valid key, so unassigned nodes under one parent end up together.
                    LTD.TxW key = new LTD.TxW(this, parent, componentId);
                    if (!representatives.na(key))
                    {
                        representatives.I(key, node);
                    }
                    else
                    {
                        // The first node seen for a key is its representative; every later node
                        // gets a temporary edge to it, e.g. three nodes with one key yield two
                        // added edges.
                        LZ edge = graph.t((nD) representatives.rK(key), node);
                        addedEdges.Add(edge);
                    }
                }
                this.bto = vk.V(graph);
                // The temporary edges are handed to graph.e after components are found, before the
                // hidden elements are restored.
                for (nL edges = addedEdges.e(); edges.u; edges.s())
                {
                    graph.e(edges.X);
                }
                hider.N();
            }

            // Every node starts with btu; the loop below overwrites the ids of component nodes, so
            // only fixed nodes keep btu.
            this.K = gU.p();
            for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
            {
                this.K.n(nodes.u, btu);
            }

            int count = this.bto.Length;
            string[] componentIds = new string[count];
            this.G = new gT();
            this.bty = gU.p();
            for (int i = 0; i < count; i++)
            {
                // One id per component index, built from btv and i; all nodes of a component share
                // this very string instance.
                componentIds[i] = hA.K<string, string>(btv, LDM.e(i, '̻', 879), 134, 238);
                nn component = this.bto[i];
                for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    this.K.n(node, componentIds[i]);
                    this.G.I(node, component);
                }
                // A component is filed under the parent of its first node only; components at the
                // top level get no entry in bty.
                nD parent = this.bud.l(component.o());
                if (parent != null)
                {
                    Lr children = (Lr) this.bty.n(parent);
                    if (children == null)
                    {
                        children = new Lr();
                        children.Add(component);
                        this.bty.n(parent, children);
                    }
                    else
                    {
                        children.Add(component);
                    }
                }
            }

            // These four maps are rebuilt here on every run; OrderComponents then adds to the
            // neighbor and fixed-edge sets.
            this.btw = new gT();
            this.btx = new gT();
            this.bua = new gT();
            this.bub = new gT();
            for (int i = 0; i < count; i++)
            {
                nn component = this.bto[i];
                string componentId = (string) this.K.n(component.o());
                nn fixedNeighbors = new nn();
                nk fixedEdges = new nk();
                nk externalEdges = new nk();
                nk internalEdges = new nk();
                for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    for (nL edges = node.z(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        nD opposite = edge.nL(node);
                        string oppositeId = (string) this.K.n(opposite);
                        // When the opposite node's id matches btu it is a fixed neighbor; the same
                        // edge is also external, since btu differs from any component id.
                        if (Wc.U<string, string>(oppositeId, btu, 691, 721))
                        {
                            fixedNeighbors.Add(opposite);
                            fixedEdges.Add(edge);
                        }
                        // Edges inside the component are stored only from their source node, so
                        // each is recorded once although it is visited from both ends.
                        if (!Wc.U<string, string>(oppositeId, componentId, 276, 374))
                        {
                            externalEdges.Add(edge);
                        }
                        else if (edge.b == node)
                        {
                            internalEdges.Add(edge);
                        }
                    }
                }
                this.btx.I(componentId, fixedEdges);
                this.btw.I(componentId, fixedNeighbors);
                this.bua.I(component, externalEdges);
                this.bub.I(component, internalEdges);
            }
            // Must come last: ordering reads btw, btx, G and bty that the loops above have just
            // filled.
            this.OrderComponents(graph);
        }

        /// <summary>
        /// For each component: record the average center, run the core on the component alone, then
        /// shift the result so its bounds center lands on the old average. Example: average (100,
        /// 50) and new bounds 40 by 20 at the origin give a center (20, 10) and a shift of (80,
        /// 40).
        /// </summary>
        private void LayoutComponentsInternally(aq graph)
        {
            if (this.L != null && this.bto != null)
            {
                // The value of T is pushed into cores of these three types; a Uv core also gets
                // bui, which is T plus 5.
                if (this.btk is Uv)
                {
                    ((Uv) (object) this.btk).j = this.bui;
                    ((Uv) (object) this.btk).p = this.buj;
                }
                if (this.btk is Lnn)
                {
                    ((Lnn) (object) this.btk).W = this.buj;
                }
                if (this.btk is hB)
                {
                    ((hB) (object) this.btk).E = this.buj;
                }
                int count = this.bto.Length;
                gW hider = new gW(graph);
                for (int i = 0; i < count; i++)
                {
                    nn partialGraph = this.bto[i];
                    Ly oldCenter = this.GetCenter(graph, partialGraph);
                    // The hider is reset and the component is passed to hider.Z before ps runs the
                    // core, and hider.N restores the graph after each component.
                    hider.o();
                    hider.Z(partialGraph, true);
                    this.ps(graph);
                    Lj bounds = this.GetBounds(graph, partialGraph);
                    Ly newCenter = new Ly(bounds.u + bounds.E / 2d, bounds.h + bounds.r / 2d);
                    yx.W(graph, partialGraph.p(), oldCenter.V - newCenter.V, oldCenter.bi - newCenter.bi);
                    hider.N();
                }
            }
        }

        /// <summary>
        /// Runs the core through an Uc wrapper; subclasses can override this to lay out each
        /// component differently.
        /// </summary>
        protected virtual void ps(aq graph)
        {
            new Uc(this.btk).rm(graph);
        }

        /// <summary>
        /// Averages node centers, not bounds; an empty component divides 0 by 0 and yields NaN
        /// coordinates.
        /// </summary>
        private Ly GetCenter(aq graph, nn partialGraph)
        {
            double x = 0d;
            double y = 0d;
            for (ng nodes = partialGraph.p(); ((LU) nodes).u; nodes.s())
            {
                nD node = nodes.u;
                x += graph.V(node);
                y += graph.i(node);
            }
            return new Ly(x / partialGraph.A, y / partialGraph.A);
        }

        /// <summary>
        /// Routing options are set before any placement; resize modes other than 2 and 3 leave
        /// components where LayoutComponentsInternally put them.
        /// </summary>
        protected virtual void C(aq graph, nn[] components)
        {
            this.btz = new gT();
            this.ConfigureRouter(this.bts == 3);
            // With U set, orientations are chosen after a first placement and then the whole
            // placement and group fit run again with the new orientations.
            if (this.bts == 2)
            {
                this.LayoutComponents(graph, components, false);
                this.FitGroupsToContent(graph);
                if (this.a)
                {
                    this.OptimizeOrientation(graph);
                    this.LayoutComponents(graph, components, false);
                    this.FitGroupsToContent(graph);
                }
            }
            else if (this.bts == 3)
            {
                this.LayoutComponents(graph, components, true);
            }
        }

        /// <summary>
        /// Starts from the packed content size scaled by 1.5, folds in the fixed content rectangle,
        /// adds insets and folds in any minimum size. Example: content 100 by 60 with insets of 10
        /// on every side gives 170 by 110 before the fixed and minimum sizes are applied.
        /// </summary>
        private LW ComputeGroupSize(nD group, LM fixedRect, double width, double height, aq graph)
        {
            double w = width * 1.5;
            double h = height * 1.5;
            if (fixedRect != null)
            {
                w = vE.oU.n(w, ((LW) fixedRect).X, '͟', 793);
                h = vE.oU.n(h, ((LW) fixedRect).t, 'ɝ', 539);
            }
            // fx and G are added to the width and W and L to the height; nodes without insets get
            // the zero insets in bus.
            nj insets = this.GetInsets(group, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
            w += insets.fx + insets.G;
            h += insets.W + insets.L;
            Lc minimumSizes = graph.nh(yZ.S);
            if (minimumSizes != null)
            {
                LW minimumSize = (LW) minimumSizes.n(group);
                if (minimumSize != null)
                {
                    w = vE.oU.n(w, minimumSize.X, 'Ʈ', 488);
                    h = System.Math.Max(h, minimumSize.t);
                }
            }
            return new LW(w, h);
        }

        /// <summary>
        /// Returns null for a null or empty list, so callers get no fixed rectangle rather than one
        /// built from the double extremes.
        /// </summary>
        private LM GetBoundingBox(Lr rects)
        {
            if (rects == null || rects.P)
            {
                return null;
            }
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (LU it = rects.s(); it.u; it.s())
            {
                LM rect = (LM) it.K;
                minX = vE.oU.n(minX, rect.b_, 'ɒ', 535);
                maxX = vE.oU.n(maxX, rect.b_ + rect.K, 'ȥ', 611);
                minY = vE.oU.n(minY, rect.c_, '9', 124);
                maxY = vE.oU.n(maxY, rect.c_ + rect.n, 'ν', 1019);
            }
            return new LM(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Either argument may be null; the other is returned as is, and two nulls give null.
        /// </summary>
        private static LM Union(LM first, LM second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            double x = vE.oU.n(first.b_, second.b_, 'Ň', 257);
            double y = vE.oU.n(first.c_, second.c_, '͗', 785);
            double maxX = vE.oU.n(first.b_ + first.K, second.b_ + second.K, '¢', 231);
            double maxY = vE.oU.n(first.c_ + first.n, second.c_ + second.n, 'Ǘ', 402);
            return new LM(x, y, maxX - x, maxY - y);
        }

        /// <summary>
        /// Only partial groups are resized; the order of the list from bud.U after groups.l()
        /// decides whether inner groups are fitted before their parents.
        /// </summary>
        private void FitGroupsToContent(aq graph)
        {
            nn groups = this.bud.U(this.bud.b);
            groups.l();
            for (ng nodes = groups.p(); ((LU) nodes).u; nodes.s())
            {
                nD group = nodes.u;
                if (this.buc.L(group))
                {
                    this.FitGroupToChildren(group, graph);
                }
            }
        }

        /// <summary>
        /// Groups without children keep their rectangle. Otherwise the children's box is grown by
        /// the group's insets and then padded to the minimum size, and the size is set before the
        /// location.
        /// </summary>
        private void FitGroupToChildren(nD group, aq graph)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            nn children = this.bud.N(group);
            if (children.A > 0)
            {
                for (ng nodes = children.p(); ((LU) nodes).u; nodes.s())
                {
                    LM rect = graph.aV(nodes.u);
                    minX = vE.oU.n(minX, rect.b_, 'Þ', 155);
                    maxX = vE.oU.n(maxX, rect.b_ + rect.K, '͆', 768);
                    minY = vE.oU.n(minY, rect.c_, 'Ȥ', 609);
                    maxY = vE.oU.n(maxY, rect.c_ + rect.n, 'Ǿ', 440);
                }
                Lc insetsProvider = graph.nh(yZ.x);
                if (insetsProvider != null)
                {
                    nj insets = nS.EK(insetsProvider.n(group));
                    if (insets != null)
                    {
                        minX -= insets.fx;
                        maxX += insets.G;
                        minY -= insets.W;
                        maxY += insets.L;
                    }
                }
                Lc minimumSizes = graph.nh(yZ.S);
                if (minimumSizes != null)
                {
                    LW minimumSize = (LW) minimumSizes.n(group);
                    if (minimumSize != null)
                    {
                        // Example: children spanning 40 across with a minimum width of 100 give
                        // extraWidth 60, so 30 is added on each side and the group stays centered
                        // on its children.
                        double extraWidth = minimumSize.X - maxX + minX;
                        double extraHeight = minimumSize.t - maxY + minY;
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
                graph.j(group, maxX - minX, maxY - minY);
                graph.c(group, minX, minY);
            }
        }

        /// <summary>
        /// Only fixed children and groups that are not partial count. The result is folded with the
        /// old rectangle, and the return value reports whether the group's rectangle changed, which
        /// drives the ancestor loop in PlaceComponents.
        /// </summary>
        private bool FitGroupToFixedChildren(nD group, aq graph, ny fixedNodes)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            for (ng nodes = this.bud.N(group).p(); ((LU) nodes).u; nodes.s())
            {
                nD child = nodes.u;
                if (fixedNodes.L(child) || this.bud.F(child) && !this.buc.L(child))
                {
                    LM rect = graph.aV(nodes.u);
                    minX = vE.oU.n(minX, rect.b_, 'E', 0);
                    maxX = vE.oU.n(maxX, rect.b_ + rect.K, 'ō', 267);
                    minY = vE.oU.n(minY, rect.c_, '̻', 894);
                    maxY = vE.oU.n(maxY, rect.c_ + rect.n, '˫', 685);
                }
            }
            Lc insetsProvider = graph.nh(yZ.x);
            if (insetsProvider != null)
            {
                nj insets = nS.EK(insetsProvider.n(group));
                if (insets != null)
                {
                    minX -= insets.fx;
                    maxX += insets.G;
                    minY -= insets.W;
                    maxY += insets.L;
                }
            }
            LM oldRect = graph.aV(group);
            // The old rectangle is folded into the new extents, combining the children's box with
            // the group's current bounds.
            minX = vE.oU.n(minX, oldRect.X, 'ò', 183);
            minY = vE.oU.n(minY, oldRect.dn, '˯', 682);
            maxX = vE.oU.n(maxX, oldRect.X + ((LW) oldRect).X, 'ɣ', 549);
            maxY = vE.oU.n(maxY, oldRect.dn + ((LW) oldRect).t, 'ƞ', 472);
            graph.j(group, maxX - minX, maxY - minY);
            graph.c(group, minX, minY);
            // PlaceComponents stops walking up the ancestors as soon as this returns false.
            return !graph.aV(group).Equals(oldRect);
        }

        /// <summary>
        /// Falls back to bus, all four insets zero, when there is no insets provider or it has no
        /// entry for the node.
        /// </summary>
        private nj GetInsets(nD node, zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            Lc insetsProvider = graph.nh(yZ.x);
            if (insetsProvider != null)
            {
                nj insets = nS.EK(insetsProvider.n(node));
                if (insets != null)
                {
                    return insets;
                }
            }
            return bus;
        }

        /// <summary>
        /// Builds the routing data for one component: the allowed area from its parent's interior,
        /// obstacles when data.K is set, sibling group obstacles, any restriction rectangle and,
        /// last, region data if no area was found yet.
        /// </summary>
        private LSL CreateRoutingData(nn partialGraph, aq graph, ny fixedNodes, LM extraRect)
        {
            LSL data = new LSL();
            nD mainNode = partialGraph.o();
            nD parent = this.bud.l(mainNode);
            if (parent != null)
            {
                LM parentRect = graph.aV(parent);
                nj insets = this.GetInsets(parent, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
                // The area is the parent's rectangle minus its insets; e.g. a 200 by 100 parent
                // with insets of 10 leaves 180 by 80.
                data.u = new LM(parentRect.X + insets.fx, parentRect.dn + insets.W, ((LW) parentRect).X - insets.fx - insets.G, ((LW) parentRect).t - insets.W - insets.L);
                // Obstacles are collected when the parent is not partial and p is set, or whenever
                // buf.i() is true.
                data.K = !this.buc.L(parent) && this.btp || this.buf.i();
            }
            if (extraRect != null)
            {
                data.u = Union(data.u, extraRect);
            }
            // D holds the groups that are not partial, filled by BuildConstraintGraph, so
            // OrderComponents must have run before this.
            if (data.K)
            {
                LM mainRect = graph.aV(mainNode);
                for (ng nodes = this.D.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    LM rect = graph.aV(node);
                    if (node != parent && !rect.a(mainRect) && !mainRect.a(rect))
                    {
                        // Each obstacle is the node rectangle inflated by T on all sides; e.g. 100
                        // by 50 at (10, 20) with T of 5 becomes 110 by 60 at (5, 15).
                        LM obstacle = new LM(rect.X - buj, rect.dn - buj, rect.K + 2 * buj, rect.n + 2 * buj);
                        data.h.Add(obstacle);
                    }
                }
            }
            // Group siblings that are fixed or not partial become obstacles too, inflated the same
            // way.
            for (ng nodes = this.bud.N(parent).p(); ((LU) nodes).u; nodes.s())
            {
                nD sibling = nodes.u;
                if (this.bud.F(sibling))
                {
                    if (fixedNodes.L(sibling) || !this.buc.L(sibling))
                    {
                        LM rect = graph.aV(sibling);
                        LM obstacle = new LM(rect.X - buj, rect.dn - buj, rect.K + 2 * buj, rect.n + 2 * buj);
                        data.h.Add(obstacle);
                    }
                }
            }
            LM restriction = this.V(graph, mainNode);
            if (restriction != null)
            {
                data.u = Union(data.u, restriction);
            }
            // Region data only fills in when no other area was found, and only if the resulting
            // rectangle has positive width and height.
            if (this.bur != null && data.u == null)
            {
                LM regionRect = this.bur.Q(mainNode, graph, fixedNodes);
                if (regionRect != null)
                {
                    LM combined = Union(data.u, regionRect);
                    if (((LW) combined).X > 0d && ((LW) combined).t > 0d)
                    {
                        data.u = combined;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Skips partial ancestors, whose sizes are still being estimated, and returns the first
        /// other ancestor's rectangle; without one the size is 0 by 0.
        /// </summary>
        private LW GetEnclosingGroupBounds(aq graph, nD node)
        {
            nD parent = this.bud.l(node);
            while (parent != null && this.buc.L(parent))
            {
                parent = this.bud.l(parent);
            }
            if (parent != null)
            {
                return graph.aV(parent);
            }
            return new LW(0d, 0d);
        }

        /// <summary>
        /// Packs the fixed children and the child components greedily to estimate the group's
        /// content size, records the fixed content box in b and stores the new size in O. The
        /// return value tells whether an earlier estimate changed.
        /// </summary>
        private bool EstimateGroupSize(aq graph, nD group, bool keepSizes, ny fixedNodes)
        {
            // Gap between packed items is 5 plus T, e.g. 15 for T of 10.
            double spacing = 5 + buj;
            Lr fixedRects = new Lr();
            LW enclosing = this.GetEnclosingGroupBounds(graph, group);
            LW restriction = this.V(graph, group);
            LW available;
            if (restriction == null)
            {
                available = enclosing;
            }
            else
            {
                available = new LW(vE.oU.n(enclosing.X, restriction.X, '̱', 884), vE.oU.n(enclosing.t, restriction.t, 'î', 171));
            }

            double x = 0d;
            double y = 0d;
            for (ng nodes = this.bud.N(group).p(); ((LU) nodes).u; nodes.s())
            {
                nD child = nodes.u;
                if (!fixedNodes.L(child))
                {
                    continue;
                }
                fixedRects.Add(graph.aV(child));
                // Each item goes on the side that keeps more room: the remaining height test is
                // compared with the remaining width test. With room 200 across and 300 down, an
                // empty pack and a 50 by 40 child, 260 beats 150, so the child is stacked below
                // and y grows by 40 plus the gap.
                if (available.n - (y + graph.aM(child)) > available.K - (x + graph.e(child)))
                {
                    y += graph.aM(child) + spacing;
                    x = vE.oU.n(x, graph.e(child), 'u', 51);
                }
                else
                {
                    y = vE.oU.n(y, graph.aM(child), 'ɓ', 533);
                    x += graph.e(child) + spacing;
                }
            }

            // Child components are packed after the fixed children, with partial groups using
            // their own estimate from O.
            Lr childComponents = (Lr) this.bty.n(group);
            if (childComponents != null)
            {
                for (LU it = childComponents.s(); it.u; it.s())
                {
                    nn component = (nn) it.K;
                    nD mainNode = component.o();
                    // A nested partial group contributes its estimated size, and its fixed box,
                    // widened by its insets, joins the fixed rectangles of this group.
                    if (this.bud.F(mainNode))
                    {
                        LW size = (LW) this.O.n(mainNode);
                        if (available.n - (y + size.n) > available.K - (x + size.K))
                        {
                            y += size.n + spacing;
                            x = vE.oU.n(x, size.K, 'ș', 607);
                        }
                        else
                        {
                            y = vE.oU.n(y, size.n, '˙', 671);
                            x += size.K + spacing;
                        }
                        LM fixedRect = (LM) this.b.n(mainNode);
                        if (fixedRect != null)
                        {
                            nj insets = this.GetInsets(mainNode, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
                            fixedRects.Add(new LM(fixedRect.X - insets.fx, fixedRect.dn - insets.W, ((LW) fixedRect).X + insets.fx + insets.G, ((LW) fixedRect).t + insets.W + insets.L));
                        }
                    }
                    else
                    {
                        // Other components contribute the bounds of their nodes as currently laid
                        // out.
                        Lj bounds = this.GetBounds(graph, component);
                        if (available.n - (y + bounds.r) > available.K - (x + bounds.E))
                        {
                            y += bounds.r + spacing;
                            x = vE.oU.n(x, bounds.E, 'ş', 281);
                        }
                        else
                        {
                            y = vE.oU.n(y, bounds.r, 'ə', 543);
                            x += bounds.E + spacing;
                        }
                    }
                }
            }

            // Stored even when keepSizes is set, so PlaceComponents can still build the extra
            // rectangle from it.
            LM fixedBounds = this.GetBoundingBox(fixedRects);
            this.b.n(group, fixedBounds);
            // With sizes kept, or no children, the estimate is the current rectangle and nothing
            // counts as changed.
            if (keepSizes || this.bud.N(group).A <= 0)
            {
                this.O.n(group, graph.aV(group));
                return false;
            }
            LW oldSize = (LW) this.O.n(group);
            LW newSize = this.ComputeGroupSize(group, fixedBounds, x, y, graph);
            this.O.n(group, newSize);
            if (oldSize == null)
            {
                return false;
            }
            // A first estimate for a group never counts as a change; later ones are compared with
            // vE.oU.r.
            return !vE.oU.r<object, object>(oldSize, newSize, 'Ʀ', 483);
        }

        /// <summary>
        /// Both maps start empty, so estimates from an earlier call do not carry over.
        /// </summary>
        private void EstimateGroupSizes(aq graph, bool keepSizes, ny fixedNodes)
        {
            this.O = gU.p();
            this.b = gU.p();
            nn groups = this.bud.U(this.bud.b);
            groups.l();
            for (ng nodes = groups.p(); ((LU) nodes).u; nodes.s())
            {
                nD group = nodes.u;
                if (this.buc.L(group))
                {
                    this.EstimateGroupSize(graph, group, keepSizes, fixedNodes);
                }
            }
        }

        /// <summary>
        /// Fixed nodes start as the btm list, and fixedNodes grows as components are placed.
        /// fixedGroupNodes keeps the starting set for group size estimates.
        /// </summary>
        private void LayoutComponents(aq graph, nn[] components, bool keepSizes)
        {
            ny fixedNodes = gU.p();
            ny fixedGroupNodes = gU.p();
            for (ng nodes = this.btm.p(); ((LU) nodes).u; nodes.s())
            {
                fixedNodes.L(nodes.u, true);
                fixedGroupNodes.L(nodes.u, true);
            }
            // The filter accepts nodes that are fixed and not groups, and its view changes as
            // fixedNodes changes.
            Lc routableEdges = new LTD.Txo(this, fixedNodes);
            nT sameComponentEdges = gU.N();
            for (nL edges = graph.gD(); edges.u; edges.s())
            {
                LZ edge = edges.X;
                // Edges inside one component start as routed; connecting edges start as not
                // routed.
                sameComponentEdges.L(edge, this.K.n(edge.b) == this.K.n(edge.w));
            }
            this.EstimateGroupSizes(graph, keepSizes, fixedGroupNodes);
            this.PlaceComponents(graph, components, this.btm, keepSizes, fixedNodes, fixedGroupNodes, sameComponentEdges, routableEdges);
            // The backward-edge pass needs final positions from the first pass, so it runs after
            // PlaceComponents.
            if (this.bun)
            {
                this.ReplaceComponentsWithBackwardEdges(graph, keepSizes, fixedNodes, fixedGroupNodes, sameComponentEdges, routableEdges);
            }
        }

        /// <summary>
        /// A component counts as backward when an edge from one of its nodes' ss or sX lists has a
        /// target whose i is not greater than its source's. Such a component is unfixed, its
        /// connecting edges to fixed nodes are marked unrouted, and it is placed again on its own.
        /// </summary>
        private void ReplaceComponentsWithBackwardEdges(aq graph, bool keepSizes, ny fixedNodes, ny fixedGroupNodes, nT routedEdges, Lc routableEdges)
        {
            for (int i = 0; i < this.bto.Length; i++)
            {
                nn component = this.bto[i];
                bool backward = false;
                for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    for (nL edges = node.ss(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        // Equal values count too, so an edge whose ends have the same i marks the
                        // component.
                        if (graph.i(edge.w) <= graph.i(edge.b))
                        {
                            backward = true;
                            break;
                        }
                    }
                    if (backward)
                    {
                        break;
                    }
                    for (nL edges = node.sX(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        if (graph.i(edge.w) <= graph.i(edge.b))
                        {
                            backward = true;
                            break;
                        }
                    }
                    if (backward)
                    {
                        break;
                    }
                }
                if (backward)
                {
                    // The component's own nodes stop being fixed so they cannot anchor themselves
                    // during the second placement.
                    for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                    {
                        fixedNodes.L(nodes.u, false);
                    }
                    for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        for (nL edges = node.z(); edges.u; edges.s())
                        {
                            LZ edge = edges.X;
                            // The routed state is cleared for every connecting edge with an end
                            // that is still fixed, across the whole graph, not only this
                            // component's edges.
                            if (fixedNodes.L(edge.nL(node)) && this.K.n(edge.b) != this.K.n(edge.w))
                            {
                                routedEdges.L(edge, false);
                            }
                        }
                    }
                    nn[] single = new nn[1];
                    single[0] = component;
                    // An empty placed list is passed, so the placer sees no earlier placed nodes
                    // on this pass.
                    this.PlaceComponents(graph, single, new nn(), keepSizes, fixedNodes, fixedGroupNodes, routedEdges, routableEdges);
                }
            }
        }

        /// <summary>
        /// Places components in the given order. Each placed component joins fixedNodes and becomes
        /// an anchor for the next ones, so the order from OrderComponents matters.
        /// </summary>
        private void PlaceComponents(aq graph, nn[] components, nn placedNodes, bool keepSizes, ny fixedNodes,
            ny fixedGroupNodes, nT routedEdges, Lc routableEdges)
        {
            // Copied so the caller's list is not changed; non-group components are added as they
            // are placed.
            nn placed = new nn(placedNodes);
            for (int i = 0; i < components.Length; i++)
            {
                nn component = components[i];
                if (component == null || component.A <= 0)
                {
                    continue;
                }
                // A partial group is placed as one unit: its size comes from O, its location from
                // its fixed neighbors, and edges into its content are left out of routing.
                if (this.buc.L(component.o()))
                {
                    nD mainNode = component.o();
                    string componentId = (string) this.K.n(mainNode);
                    nn neighbors = (nn) this.btw.rK(componentId);
                    // Fixed ends of edges reaching the group's content are added to the
                    // component's neighbor set, so group placement is pulled toward them.
                    for (nL edges = this.bud.ss(mainNode).e(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        if (fixedNodes.L(edge.b))
                        {
                            neighbors.Add(edge.b);
                        }
                    }
                    for (nL edges = this.bud.so(mainNode).e(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        if (fixedNodes.L(edge.w))
                        {
                            neighbors.Add(edge.w);
                        }
                    }
                    LW groupSize = (LW) this.O.n(mainNode);
                    graph.l(mainNode, groupSize);
                    LM extraRect = null;
                    LM fixedRect = (LM) this.b.n(mainNode);
                    if (fixedRect != null)
                    {
                        // The fixed box is grown on each side by the difference between group size
                        // and box size. Example: group 200 by 100 and fixed box 120 by 60 at (10,
                        // 10) give extra 80 and 40, so the rectangle is 280 by 140 at (-70, -30).
                        double extraWidth = groupSize.X - ((LW) fixedRect).X;
                        double extraHeight = groupSize.t - ((LW) fixedRect).t;
                        extraRect = new LM(fixedRect.X - extraWidth, fixedRect.dn - extraHeight,
                            ((LW) fixedRect).X + 2d * extraWidth, ((LW) fixedRect).t + 2d * extraHeight);
                    }
                    LSL routingData = this.CreateRoutingData(component, graph, fixedNodes, extraRect);
                    Ly location = this.ComputeComponentLocation(graph, placed, fixedNodes, component, routingData, !keepSizes, this.O);
                    graph.N(mainNode, location);
                    this.buf.f(false);
                    // The time limit passes through unchanged when it is int.MaxValue; otherwise
                    // nS.p() is subtracted and btq added.
                    this.buf.a(this.buo == int.MaxValue ? int.MaxValue : this.buo - nS.p() + this.btq);
                    // Routes only routable items outside the group's own content, so edges inside
                    // the group are not rerouted here.
                    Lc groupEdges = new LTD.TxM(this, mainNode, routableEdges);
                    this.buf.A(graph, groupEdges, (Lc) routedEdges, component, routingData, (LSn) this.btz.rK(component), this.bug);
                    fixedNodes.L(mainNode, true);
                }
                else
                {
                    LSL routingData = this.CreateRoutingData(component, graph, fixedNodes, null);
                    Ly location = this.ComputeComponentLocation(graph, placed, fixedNodes, component, routingData, !keepSizes, this.O);
                    Lj bounds = this.GetBounds(graph, component);
                    // The component is shifted so its bounds corner lands on the computed
                    // location; e.g. corner (5, 5) and location (100, 40) move it by (95, 35).
                    double xDiff = -(bounds.t - location.V);
                    double yDiff = -(bounds.V - location.bi);
                    yx.W(graph, component.p(), xDiff, yDiff);
                    this.buf.f(this.i);
                    this.buf.a(this.buo == int.MaxValue ? int.MaxValue : this.buo - nS.p() + this.btq);
                    this.buf.A(graph, routableEdges, (Lc) routedEdges, component, routingData, (LSn) this.btz.rK(component), this.bug);
                    for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                    {
                        fixedNodes.L(nodes.u, true);
                    }
                    // Only non-group components join the placed list passed to later placers.
                    placed.K((nP) component);
                }

                nD parent = this.bud.l(component.o());
                // After placing, the parent is resized and the change is carried up the ancestors,
                // stopping at the first one that does not change.
                if (this.btp || this.buf.i())
                {
                    if (parent != null)
                    {
                        bool changed;
                        if (this.buc.L(parent))
                        {
                            changed = this.EstimateGroupSize(graph, parent, keepSizes, fixedGroupNodes);
                        }
                        else
                        {
                            changed = this.FitGroupToFixedChildren(parent, graph, fixedNodes);
                        }
                        nD ancestor = this.bud.l(parent);
                        while (changed && ancestor != null)
                        {
                            if (this.buc.L(ancestor))
                            {
                                changed = this.EstimateGroupSize(graph, ancestor, keepSizes, fixedGroupNodes);
                            }
                            else
                            {
                                changed = this.FitGroupToFixedChildren(ancestor, graph, fixedNodes);
                            }
                            ancestor = this.bud.l(ancestor);
                        }
                    }
                }

                // With buq set, all nodes that are not fixed yet are hidden and the component's
                // connecting edges are routed now, then marked as routed.
                if (this.buq)
                {
                    gW hider = new gW(graph);
                    for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        if (!fixedNodes.L(node))
                        {
                            hider.rf(node);
                        }
                    }
                    nk connectingEdges = new nk();
                    for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        for (nL edges = node.z(); edges.u; edges.s())
                        {
                            LZ edge = edges.X;
                            if (this.K.n(edge.b) != this.K.n(edge.w))
                            {
                                connectingEdges.Add(edge);
                            }
                        }
                    }
                    if (!connectingEdges.P)
                    {
                        this.W(graph, connectingEdges);
                        for (nL edges = connectingEdges.e(); edges.u; edges.s())
                        {
                            routedEdges.L(edges.X, true);
                        }
                    }
                    hider.N();
                }
            }
        }

        /// <summary>
        /// Tries the component unmirrored, mirrored horizontally and, when bug is false, mirrored
        /// vertically and both ways, and keeps the one with the shortest external edge length.
        /// Trace: choice 1 is H, 2 is H then V, 3 is H, V, H, which equals V alone.
        /// </summary>
        private void OptimizeOrientation(aq graph)
        {
            for (int i = 0; i < this.bto.Length; i++)
            {
                nn component = this.bto[i];
                double best = this.GetExternalEdgeLength(graph, component);
                sbyte choice = 0;
                this.Mirror(graph, component, true);
                double length = this.GetExternalEdgeLength(graph, component);
                if (length < best)
                {
                    best = length;
                    choice = 1;
                }
                // When bug is set, only the horizontal mirror is tried and it is undone at once.
                if (this.bug)
                {
                    this.Mirror(graph, component, true);
                }
                else
                {
                    this.Mirror(graph, component, false);
                    length = this.GetExternalEdgeLength(graph, component);
                    if (length < best)
                    {
                        best = length;
                        choice = 2;
                    }
                    this.Mirror(graph, component, true);
                    length = this.GetExternalEdgeLength(graph, component);
                    if (length < best)
                    {
                        best = length;
                        choice = 3;
                    }
                    this.Mirror(graph, component, false);
                }
                // The measuring sequence always ends with the component back in its starting
                // orientation, so the chosen mirrors are applied from there.
                switch (choice)
                {
                    case 1:
                        this.Mirror(graph, component, true);
                        break;
                    case 2:
                        this.Mirror(graph, component, true);
                        this.Mirror(graph, component, false);
                        break;
                    case 3:
                        this.Mirror(graph, component, true);
                        this.Mirror(graph, component, false);
                        this.Mirror(graph, component, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Sums yx.P over the external edges stored in bua; a component with no such edges scores 0
        /// in every orientation.
        /// </summary>
        private double GetExternalEdgeLength(aq graph, nn component)
        {
            double length = 0d;
            nk edges = (nk) this.bua.rK(component);
            for (nL cursor = edges.e(); cursor.u; cursor.s())
            {
                LZ edge = cursor.X;
                length += yx.P(graph, edge.b, edge.w);
            }
            return length;
        }

        /// <summary>
        /// Mirroring flips node centers, bend points and both port offsets of internal edges only;
        /// edges to other components keep their old geometry.
        /// </summary>
        private void Mirror(aq graph, nn component, bool horizontal)
        {
            nk internalEdges = (nk) this.bub.rK(component);
            Lj bounds = yx.d(graph, component.p());
            // The component is moved so its bounds corner is at the origin, mirrored around the
            // axes, then its mirrored bounds are moved back onto its first bounds.
            double xTrans = 0d - bounds.t;
            double yTrans = 0d - bounds.V;
            yx.W(graph, component.p(), xTrans, yTrans);
            if (horizontal)
            {
                for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    // The horizontal case negates the x value of each node center and keeps the y
                    // value.
                    graph.m(node, -graph.V(node), graph.i(node));
                }
                for (nL edges = internalEdges.e(); edges.u; edges.s())
                {
                    LZ edge = edges.X;
                    nv oldPath = graph.aw(edge);
                    nx points = new nx();
                    for (LE bends = oldPath.i(); bends.u; bends.s())
                    {
                        Ly point = bends.K;
                        points.Add(new Ly(-point.u, point.E));
                    }
                    // Bend points are rebuilt as a new path since every point changes.
                    graph.P(edge, new nv((nQ) points));
                    Ly sourcePort = graph.aS(edge);
                    graph.S(edge, new Ly(-sourcePort.u, sourcePort.E));
                    Ly targetPort = graph.ai(edge);
                    graph.e(edge, new Ly(-targetPort.u, targetPort.E));
                }
            }
            else
            {
                for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    graph.m(node, graph.V(node), -graph.i(node));
                }
                for (nL edges = internalEdges.e(); edges.u; edges.s())
                {
                    LZ edge = edges.X;
                    nv oldPath = graph.aw(edge);
                    nx points = new nx();
                    for (LE bends = oldPath.i(); bends.u; bends.s())
                    {
                        Ly point = bends.K;
                        points.Add(new Ly(point.u, -point.E));
                    }
                    graph.P(edge, new nv((nQ) points));
                    Ly sourcePort = graph.aS(edge);
                    graph.S(edge, new Ly(sourcePort.u, -sourcePort.E));
                    Ly targetPort = graph.ai(edge);
                    graph.e(edge, new Ly(targetPort.u, -targetPort.E));
                }
            }
            // After the flip the bounds corner has moved; this shift puts the component back over
            // its first bounds.
            Lj mirroredBounds = yx.d(graph, component.p());
            xTrans = bounds.t - mirroredBounds.t;
            yTrans = bounds.V - mirroredBounds.V;
            yx.W(graph, component.p(), xTrans, yTrans);
        }

        /// <summary>
        /// A partial group is fixed when any child is a fixed node or a fixed group. A fixed nested
        /// group only counts if it was visited before its parent, so the result depends on the
        /// order of the group list.
        /// </summary>
        private void MarkFixedGroups(ny fixedGroups)
        {
            ny nonPartial = gU.p();
            for (ng nodes = this.btm.p(); ((LU) nodes).u; nodes.s())
            {
                nonPartial.L(nodes.u, true);
            }
            nn groups = this.bud.U(this.bud.b);
            groups.l();
            for (ng nodes = groups.p(); ((LU) nodes).u; nodes.s())
            {
                nD group = nodes.u;
                if (!this.bud.F(group))
                {
                    continue;
                }
                for (ng children = this.bud.N(group).p(); ((LU) children).u; children.s())
                {
                    nD child = children.u;
                    if (nonPartial.L(child) || fixedGroups.L(child))
                    {
                        fixedGroups.L(group, true);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an acyclic graph of start and end nodes for groups and components.
        /// OrderComponents takes components only when their start node is free of incoming links,
        /// so the links decide which components may be placed first.
        /// </summary>
        private zaldaNia.jalsaTro.Algorithms.Graph BuildConstraintGraph(aq graph, ny startNodes, nn constraintNodes)
        {
            zaldaNia.jalsaTro.Algorithms.Graph constraints = new zaldaNia.jalsaTro.Algorithms.Graph();
            ny endNodes = gU.p();
            D = new nn();
            for (ng nodes = graph.gp(); ((LU) nodes).u; nodes.s())
            {
                nD node = nodes.u;
                if (!this.bud.F(node))
                {
                    continue;
                }
                nD start = constraints.U();
                startNodes.n(node, start);
                // Only groups that are not partial have their start node ranked and are collected
                // in D; every group's end node is ranked.
                if (!this.buc.L(node))
                {
                    constraintNodes.Add(start);
                    D.Add(node);
                }
                nD end = constraints.U();
                constraintNodes.Add(end);
                endNodes.n(node, end);
            }

            nD rootStart = constraints.U();
            constraintNodes.Add(rootStart);
            nD rootEnd = constraints.U();
            constraintNodes.Add(rootEnd);
            // Each component's start follows its parent's start, or the root start at the top
            // level; a group component reuses the group's own start node.
            for (int i = 0; i < this.bto.Length; i++)
            {
                nn component = this.bto[i];
                nD mainNode = component.o();
                nD parent = this.bud.l(mainNode);
                nD parentStart = parent != null ? (nD) startNodes.n(parent) : rootStart;
                nD componentStart;
                if (this.bud.F(mainNode))
                {
                    componentStart = (nD) startNodes.n(mainNode);
                }
                else
                {
                    componentStart = constraints.U();
                    startNodes.n(mainNode, componentStart);
                }
                constraints.t(parentStart, componentStart);
            }

            // With p or buf.i(), fixed groups and the components nested in them through partial
            // groups are linked to the nearest non-partial ancestor's start.
            if (this.btp || this.buf.i())
            {
                for (ng groups = D.p(); ((LU) groups).u; groups.s())
                {
                    nD group = groups.u;
                    nD groupStart = (nD) startNodes.n(group);
                    nD ancestor = this.bud.l(group);
                    while (ancestor != null && this.buc.L(ancestor))
                    {
                        ancestor = this.bud.l(ancestor);
                    }
                    nD ancestorStart = ancestor != null ? (nD) startNodes.n(ancestor) : rootStart;
                    constraints.t(groupStart, ancestorStart);
                    // pending is worked off as a queue, and nested partial groups append their own
                    // child components, so deeper levels get the same link.
                    Lr pending = (Lr) this.bty.n(group);
                    if (pending != null)
                    {
                        while (!pending.P)
                        {
                            nn child = (nn) pending.c();
                            nD childMain = child.o();
                            nD childStart = (nD) startNodes.n(childMain);
                            constraints.t(childStart, ancestorStart);
                            if (this.buc.L(childMain) && this.bty.n(childMain) != null)
                            {
                                pending.K((nP) (Lr) this.bty.n(childMain));
                            }
                        }
                    }
                }
            }

            ny fixedGroups = gU.p();
            this.MarkFixedGroups(fixedGroups);
            for (int i = 0; i < this.bto.Length; i++)
            {
                nn component = this.bto[i];
                nD mainNode = component.o();
                nD componentStart = (nD) startNodes.n(mainNode);
                nD parent = this.bud.l(mainNode);
                nD parentEnd = parent != null ? (nD) endNodes.n(parent) : rootEnd;
                // A component in a fixed group must come before that group's end; any other
                // component must come after its parent's end.
                if (fixedGroups.L(mainNode))
                {
                    constraints.t(componentStart, parentEnd);
                }
                else
                {
                    constraints.t(parentEnd, componentStart);
                }
            }

            // A cycle would leave no component free to place, so it is reported at once.
            if (Qr.T(constraints))
            {
                throw new System.Exception("constraint graph is cyclic!");
            }
            return constraints;
        }

        /// <summary>
        /// Repeatedly takes the free component with the lowest priority, then counts its nodes as
        /// anchors for neighboring components and lowers their priority before the next pick.
        /// </summary>
        private void OrderComponents(aq graph)
        {
            ny startNodes = gU.p();
            nn constraintNodes = new nn();
            zaldaNia.jalsaTro.Algorithms.Graph constraints = this.BuildConstraintGraph(graph, startNodes, constraintNodes);
            // The queue sorts constraintNodes by rank when it is built, so the constraint graph
            // must be complete first.
            LTD.TxI queue = new LTD.TxI(graph, constraints, startNodes, constraintNodes);
            int count = this.bto.Length;
            for (int i = 0; i < count; i++)
            {
                nn component = this.bto[i];
                string componentId = (string) this.K.n(component.o());
                nn neighbors = (nn) this.btw.rK(componentId);
                int priority = this.GetPriority(component.o(), graph, neighbors);
                queue.nf(component.o(), priority);
            }

            nx placedIds = new nx();
            nn[] ordered = new nn[count];
            int index = 0;
            // Each pass removes one component, so the loop ends after all count components are
            // taken.
            while (!queue.Empty)
            {
                nD mainNode = queue.ra();
                nn component = (nn) this.G.rK(mainNode);
                ordered[index] = component;
                index++;
                string placedId = (string) this.K.n(mainNode);
                placedIds.Add(placedId);
                for (ng nodes = component.p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    for (nL edges = node.z(); edges.u; edges.s())
                    {
                        LZ edge = edges.X;
                        nD opposite = edge.nL(node);
                        string oppositeId = (string) this.K.n(opposite);
                        nn oppositeComponent = (nn) this.G.rK(opposite);
                        // Fixed nodes and nodes of components already taken are skipped; only
                        // neighbors still waiting in the queue are updated.
                        if (Wc.U<string, string>(oppositeId, btu, 977, 947) || placedIds.Contains(oppositeId))
                        {
                            continue;
                        }
                        if (!queue.BB(oppositeComponent.o()))
                        {
                            continue;
                        }
                        // The taken component's node now counts as a fixed neighbor and the edge
                        // as a fixed edge of the waiting component.
                        nn neighbors = (nn) this.btw.rK(oppositeId);
                        neighbors.Add(node);
                        nk fixedEdges = (nk) this.btx.rK(oppositeId);
                        fixedEdges.Add(edge);
                        int priority = this.GetPriority(oppositeComponent.o(), graph, neighbors);
                        queue.nj(oppositeComponent.o(), priority);
                    }
                }
            }
            // bto is replaced by the new order, which PlaceComponents and OptimizeOrientation then
            // follow.
            this.bto = ordered;
        }

        /// <summary>
        /// Lower values are taken first. Example: no region data, a graph P of 50 and 3 neighbors
        /// give 1 * 50 - 3 = 47; with region value 1 the weight is 3 and the result 147.
        /// </summary>
        private int GetPriority(nD node, aq graph, nn neighbors)
        {
            int weight;
            if (this.bur != null)
            {
                weight = this.bur.p(node) + 2;
            }
            else
            {
                weight = 1;
            }
            return weight * ((zaldaNia.jalsaTro.Algorithms.Graph) graph).P - neighbors.A;
        }

        /// <summary>
        /// Shrinks the allowed area by half the component's size on each side, so a point inside it
        /// keeps the whole component inside. Example: area 100 by 80 at the origin and a 20 by 10
        /// component leave 80 by 70 at (10, 5); x = 95 becomes 90.
        /// </summary>
        private Ly ClampToRect(double x, double y, Lj bounds, LM relevantRect)
        {
            LM rect = new LM(relevantRect.b_ + bounds.E / 2d, relevantRect.c_ + bounds.r / 2d,
                relevantRect.K - bounds.E, relevantRect.n - bounds.r);
            double left = rect.b_;
            double top = rect.c_;
            double width = rect.K;
            double height = rect.n;
            if (!rect.h(x, y))
            {
                if (x <= left)
                {
                    x = left;
                }
                else if (x > left + width)
                {
                    x = left + width;
                }
                if (y <= top)
                {
                    y = top;
                }
                else if (y > top + height)
                {
                    y = top + height;
                }
            }
            return new Ly(x, y);
        }

        /// <summary>
        /// Collects the fixed nodes of the first layer from vU.U that holds any, skipping index 0.
        /// Example: none in layer 1 and two in layer 2 returns those two, and the loop stops at
        /// index 3.
        /// </summary>
        private static nn GetNearestFixedNodes(aq graph, nn nodes, ny fixedNodes)
        {
            nn nearest = new nn();
            nn[] layers = vU.U((zaldaNia.jalsaTro.Algorithms.Graph) graph, nodes);
            for (int i = 1; i < layers.Length; i++)
            {
                if (!nearest.P)
                {
                    break;
                }
                for (ng cursor = layers[i].p(); ((LU) cursor).u; cursor.s())
                {
                    nD node = cursor.u;
                    if (fixedNodes.L(node))
                    {
                        nearest.Add(node);
                    }
                }
            }
            return nearest;
        }

        /// <summary>
        /// Picks the cheapest port candidate from the source or target provider. Among equal costs
        /// it prefers a candidate with g false over one with g true, then one with p(yL.R) true.
        /// </summary>
        private static yT GetBestPortCandidate(LZ edge, bool atSource, aq graph)
        {
            Lc candidatesProvider = atSource ? graph.nh(yT.kt) : graph.nh(yT.ku);
            if (candidatesProvider == null)
            {
                return null;
            }
            nP candidates = (nP) candidatesProvider.n(edge);
            if (candidates == null || candidates.P)
            {
                return null;
            }
            nU cursor = candidates.r();
            yT best = (yT) cursor.m();
            // The first candidate read from the cursor is the starting best; the loop then reads
            // the remaining ones.
            double bestCost = best.w;
            while (cursor.u)
            {
                yT candidate = (yT) cursor.m();
                double cost = candidate.w;
                if (cost < bestCost)
                {
                    best = candidate;
                    bestCost = cost;
                    continue;
                }
                if (cost != bestCost)
                {
                    continue;
                }
                if (best.g && !candidate.g)
                {
                    best = candidate;
                    bestCost = cost;
                    continue;
                }
                if (!best.p(yL.R) && candidate.p(yL.R))
                {
                    best = candidate;
                    bestCost = cost;
                }
            }
            // A best candidate with p(yL.R) and g false is not used, and the caller falls back to
            // the node center.
            if (!best.p(yL.R) || best.g)
            {
                return best;
            }
            return null;
        }

        /// <summary>
        /// Port point for one edge end: a constraint takes priority, then the best port candidate;
        /// any case not covered ends at the node center.
        /// </summary>
        private static Ly GetPortLocation(LZ edge, bool atSource, aq graph)
        {
            nD node = atSource ? edge.b : edge.w;
            Dn constraint = atSource ? Dn.W(graph, edge) : Dn.l(graph, edge);
            if (constraint != null)
            {
                // A constraint whose h is true keeps the edge's current end point at that side.
                if (constraint.h)
                {
                    if (atSource)
                    {
                        return graph.aX(edge);
                    }
                    return graph.ac(edge);
                }
                // The four flags pick the middle of the top, bottom, left or right side of the
                // node box.
                if (!constraint.Y)
                {
                    LM box = graph.aV(node);
                    if (constraint.J)
                    {
                        return new Ly(box.b_ + box.K * 0.5, box.c_);
                    }
                    if (constraint.e)
                    {
                        return new Ly(box.b_ + box.K * 0.5, box.c_ + box.n);
                    }
                    if (constraint.d)
                    {
                        return new Ly(box.b_, box.c_ + box.n * 0.5);
                    }
                    if (constraint.G)
                    {
                        return new Ly(box.b_ + box.K, box.c_ + box.n * 0.5);
                    }
                }
            }

            yT candidate = GetBestPortCandidate(edge, atSource, graph);
            if (candidate == null)
            {
                return graph.p(node);
            }
            // A candidate with g set is an offset from the node center by Q and N.
            if (candidate.g)
            {
                Ly center = graph.p(node);
                return new Ly(center.u + candidate.Q, center.E + candidate.N);
            }
            if (candidate.p(yL.R))
            {
                return graph.p(node);
            }
            LM rect = graph.aV(node);
            if (candidate.V == yL.F)
            {
                return new Ly(rect.b_ + rect.K * 0.5, rect.c_);
            }
            if (candidate.V == yL.j)
            {
                return new Ly(rect.b_ + rect.K * 0.5, rect.c_ + rect.n);
            }
            if (candidate.V == yL.Q)
            {
                return new Ly(rect.b_, rect.c_ + rect.n * 0.5);
            }
            if (candidate.V == yL.W)
            {
                return new Ly(rect.b_ + rect.K, rect.c_ + rect.n * 0.5);
            }
            return graph.p(node);
        }

        /// <summary>
        /// Averages, over the fixed edges, the corner plus the port vector seen from the component.
        /// Example: corner (0, 0) and one edge from port (10, 0) in the component to port (50, 30)
        /// gives (40, 30).
        /// </summary>
        private Ly GetLocationFromEdges(nn partialGraph, nk edges, Ly topLeft, aq graph)
        {
            string componentId = (string) this.K.n(partialGraph.o());
            double x = 0d;
            double y = 0d;
            for (nL cursor = edges.e(); cursor.u; cursor.s())
            {
                LZ edge = cursor.X;
                Ly sourcePort = GetPortLocation(edge, true, graph);
                Ly targetPort = GetPortLocation(edge, false, graph);
                // An edge counts as outgoing when the component owns its source; otherwise the
                // vector is reversed so it still points toward the component.
                bool outgoing = vE.oU.r<object, object>(componentId, this.K.n(edge.b), 'Ò', 151);
                double dx = outgoing ? targetPort.V - sourcePort.V : sourcePort.V - targetPort.V;
                double dy = outgoing ? targetPort.bi - sourcePort.bi : sourcePort.bi - targetPort.bi;
                x += topLeft.u + dx;
                y += topLeft.E + dy;
            }
            int count = edges.A;
            return new Ly(x / count, y / count);
        }

        /// <summary>
        /// Finds a location from fixed neighbors, nearby fixed nodes or the last location, clamps
        /// it into the allowed area and may refine it with a placer. The result is kept in bum, so
        /// the next component without anchors starts there.
        /// </summary>
        private Ly ComputeComponentLocation(aq graph, nn placedNodes, ny fixedNodes, nn component,
            LSL routingData, bool useNeighbors, ny groupSizes)
        {
            string componentId = (string) this.K.n(component.o());
            nn neighbors = (nn) this.btw.rK(componentId);
            Lj bounds = this.GetBounds(graph, component);
            Ly topLeft = new Ly(bounds.t, bounds.V);
            double x = 0d;
            double y = 0d;
            // When sizes are kept the current bounds corner is used as is.
            if (!useNeighbors)
            {
                x = bounds.t;
                y = bounds.V;
            }
            else if (neighbors.A > 0)
            {
                // A group is placed at the average center of its fixed neighbors.
                if (this.buc.L(component.o()))
                {
                    for (ng nodes = neighbors.p(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        x += graph.V(node);
                        y += graph.i(node);
                    }
                    x /= neighbors.A;
                    y /= neighbors.A;
                }
                else
                {
                    nk fixedEdges = (nk) this.btx.rK(componentId);
                    Ly location = this.GetLocationFromEdges(component, fixedEdges, topLeft, graph);
                    x = location.u;
                    y = location.E;
                }
            }
            else
            {
                // Without direct neighbors, the nearest fixed nodes are averaged; failing that,
                // the last location or the origin is used.
                nn nearest = GetNearestFixedNodes(graph, component, fixedNodes);
                if (!nearest.P)
                {
                    for (ng nodes = nearest.p(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        x += graph.V(node);
                        y += graph.i(node);
                    }
                    x /= nearest.A;
                    y /= nearest.A;
                }
                else
                {
                    x = this.bum != null ? this.bum.V : 0d;
                    y = this.bum != null ? this.bum.bi : 0d;
                }
            }

            // Only an allowed area set by CreateRoutingData clamps the point.
            if (routingData != null && routingData.u != null)
            {
                Ly clamped = this.ClampToRect(x, y, bounds, routingData.u);
                x = clamped.u;
                y = clamped.E;
            }

            // The LSg placer's candidates are stored for routing, and the first candidate supplies
            // only y, clamped between the area's top and bottom minus half the component's height.
            if (this.bug)
            {
                LSg placer = new LSg();
                placer.a(this.bui);
                LSn candidates = placer.A(graph, component, placedNodes, fixedNodes, this.bua, new Ly(x, y), this.i, routingData, this.buc, groupSizes);
                this.btz.I(component, candidates);
                if (candidates.A > 0)
                {
                    LP first = (LP) ((nP) candidates).r().m();
                    if (first != null)
                    {
                        y = first.R.E;
                        if (routingData != null && routingData.u != null)
                        {
                            double minY = routingData.u.dn + bounds.r / 2d;
                            double maxY = routingData.u.dn + ((LW) routingData.u).t - bounds.r / 2d;
                            if (minY > y)
                            {
                                y = minY;
                            }
                            else if (maxY < y)
                            {
                                y = maxY;
                            }
                        }
                    }
                }
            }
            else if (this.i)
            {
                // Without an area, candidates are searched in a square from -10000 to 20000 on
                // both axes around the location.
                LSy placer = new LSy();
                Ly location = new Ly(x, y);
                LSg.TWp area;
                if (routingData != null && routingData.u != null)
                {
                    area = new LSg.TWp(routingData.u.b_, routingData.u.c_, routingData.u.K, routingData.u.n, location);
                }
                else
                {
                    area = new LSg.TWp(-10000d, -10000d, 30000d, 30000d, location);
                }
                LSn candidates = placer.X(graph, placedNodes, component, area, location, false);
                this.btz.I(component, candidates);
            }

            // Kept as the fallback anchor for the next component.
            this.bum = new Ly(x, y);
            return this.bum;
        }

        /// <summary>
        /// Returns 0 when the two node boxes overlap vertically.
        /// </summary>
        private static double GetVerticalDistance(LZ edge, aq graph)
        {
            LM sourceRect = graph.aV(edge.b);
            LM targetRect = graph.aV(edge.w);
            if (sourceRect.c_ + sourceRect.n < targetRect.c_)
            {
                return targetRect.c_ - sourceRect.c_ + sourceRect.n;
            }
            if (targetRect.c_ + targetRect.n < sourceRect.c_)
            {
                return sourceRect.c_ - targetRect.c_ + targetRect.n;
            }
            return 0d;
        }

        /// <summary>
        /// Routes the connecting edges; subclasses may override it.
        /// </summary>
        protected virtual void W(aq graph, nk edges)
        {
            this.RouteEdges(graph, edges.e());
        }

        /// <summary>
        /// Routes partial edges between fixed nodes; subclasses may override it.
        /// </summary>
        protected virtual void l(aq graph, nk edges)
        {
            this.RouteEdges(graph, edges.e());
        }

        /// <summary>
        /// Marks the given edges in a fresh map, registers it under bti for the router, dispatches
        /// by bul and c, then removes the key, restores any earlier provider and hands the map to
        /// graph.RY.
        /// </summary>
        private void RouteEdges(aq graph, nL edges)
        {
            nT selectedEdges = graph.gx();
            while (edges.u)
            {
                selectedEdges.L(edges.X, true);
                edges.s();
            }
            // Any earlier provider under bti is saved first so the temporary selection does not
            // replace it for good.
            object selectionKey = bti;
            Lc previousSelection = graph.nh(selectionKey);
            graph.X(selectionKey, selectedEdges);
            // A router set through Node_layouter wins over the mode; a mode value other than 0 to
            // 4 routes nothing.
            if (this.bul)
            {
                this.RouteWithCustomRouter(graph);
            }
            else if (this.c == 0 || this.c == 4)
            {
                this.RouteOrthogonal(graph, selectedEdges);
            }
            else if (this.c == 1)
            {
                this.RouteWithRouter(graph);
            }
            else if (this.c == 2)
            {
                z(graph, selectedEdges);
            }
            else if (this.c == 3)
            {
                this.RouteSelectedEdges(graph, selectedEdges);
            }
            graph.RI(selectionKey);
            if (previousSelection != null)
            {
                graph.X(selectionKey, previousSelection);
            }
            graph.RY(selectedEdges);
        }

        /// <summary>
        /// All orthogonal paths give true; if orthogonal paths do not outnumber paths with two
        /// points the answer is false; otherwise a strict majority is needed. Example: 10 edges, 7
        /// orthogonal and 4 with two points give true.
        /// </summary>
        private static bool IsMostlyOrthogonal(aq graph, Lc edgeFilter)
        {
            int edgeCount = 0;
            int orthogonalCount = 0;
            int straightCount = 0;
            for (nL edges = graph.gD(); edges.u; edges.s())
            {
                LZ edge = edges.X;
                if (edgeFilter != null && !edgeFilter.L(edge))
                {
                    continue;
                }
                edgeCount++;
                nv path = graph.aH(edge);
                if (path.il() == 2)
                {
                    straightCount++;
                }
                bool orthogonal = true;
                for (LQ segments = path.ib(); segments.u; segments.s())
                {
                    LP segment = segments.V;
                    double dy = vE.oU.K(segment.t, 'ϫ', 942);
                    double dx = vE.oU.K(segment.P, 'Ĺ', 380);
                    if (dy > 0.001 && dx > 0.001 && vE.oU.K(dy - dx, '̿', 890) > 0.001)
                    {
                        orthogonal = false;
                        break;
                    }
                }
                if (orthogonal)
                {
                    orthogonalCount++;
                }
            }
            if (orthogonalCount == edgeCount)
            {
                return true;
            }
            if (orthogonalCount <= straightCount)
            {
                return false;
            }
            return orthogonalCount > 0.5 * edgeCount;
        }

        /// <summary>
        /// With bug set, selected edges whose ends lie far enough apart vertically get temporary
        /// source and target constraints so they leave and enter on facing sides. The original
        /// providers are put back after routing, and the cast requires buk to be an rx, otherwise
        /// it throws.
        /// </summary>
        private void RouteOrthogonal(aq graph, nT selectedEdges)
        {
            tt(this.buk);
            Lc sourceConstraints = graph.nh(Dx.u);
            Lc targetConstraints = graph.nh(Dx.E);
            if (this.bug)
            {
                ny newSourceConstraints = gU.p();
                ny newTargetConstraints = gU.p();
                graph.X(Dx.u, newSourceConstraints);
                graph.X(Dx.E, newTargetConstraints);
                for (nL edges = graph.gD(); edges.u; edges.s())
                {
                    LZ edge = edges.X;
                    rP edgeSettings = ((rx) (object) this.buk).K;
                    // The required gap is the router's two edge settings plus 5; e.g. settings 10
                    // and 10 need a vertical distance of at least 25.
                    double requiredDistance = edgeSettings.n + edgeSettings.I + 5d;
                    if (!selectedEdges.L(edge) || !(GetVerticalDistance(edge, graph) >= requiredDistance))
                    {
                        continue;
                    }
                    // The end with the smaller i gets the Dg 2 constraint and the other end Dg 1.
                    if (graph.i(edge.b) < graph.i(edge.w))
                    {
                        newSourceConstraints.n(edge, Dn.l((Dg) 2));
                        newTargetConstraints.n(edge, Dn.l((Dg) 1));
                    }
                    else
                    {
                        newSourceConstraints.n(edge, Dn.l((Dg) 1));
                        newTargetConstraints.n(edge, Dn.l((Dg) 2));
                    }
                }
            }
            ((rx) (object) this.buk).G = yQ.E;
            // The router's G is set to yQ.E just before it runs, whether or not constraints were
            // added.
            this.buk.rm(graph);
            // The temporary maps are dropped and the saved providers reinstated; a key that had no
            // provider stays removed.
            if (this.bug)
            {
                graph.RI(Dx.u);
                if (sourceConstraints != null)
                {
                    graph.X(Dx.u, sourceConstraints);
                }
                graph.RI(Dx.E);
                if (targetConstraints != null)
                {
                    graph.X(Dx.E, targetConstraints);
                }
            }
        }

        /// <summary>
        /// Used whenever bul is set, whatever c holds.
        /// </summary>
        private void RouteWithCustomRouter(aq graph)
        {
            tt(this.buk);
            this.buk.rm(graph);
        }

        private void RouteWithRouter(aq graph)
        {
            tt(this.buk);
            this.buk.rm(graph);
        }

        /// <summary>
        /// Registers the selected edges under kW.adt while buk runs, then restores the earlier
        /// provider if there was one.
        /// </summary>
        private void RouteSelectedEdges(aq graph, Lc selectedEdges)
        {
            Lc originalSelection = graph.nh(kW.adt);
            graph.X(kW.adt, selectedEdges);
            tt(this.buk);
            this.buk.rm(graph);
            graph.RI(kW.adt);
            if (originalSelection != null)
            {
                graph.X(kW.adt, originalSelection);
            }
        }

        private Lj GetBounds(aq graph, nn nodes)
        {
            return yx.d(graph, nodes.p());
        }

        /// <summary>
        /// An edge is hidden only when both ends have a partition and vE.oU.r does not match them;
        /// edges with an end outside any partition stay.
        /// </summary>
        private void HideEdgesAcrossPartitions(aq graph, gW hider)
        {
            Lc partitions = graph.nh(kQ.t);
            if (partitions != null)
            {
                for (nL edges = graph.gD(); edges.u; edges.s())
                {
                    LZ edge = edges.X;
                    iM sourcePartition = (iM) partitions.n(edge.b);
                    iM targetPartition = (iM) partitions.n(edge.w);
                    if (sourcePartition != null && targetPartition != null
                        && !vE.oU.r<object, object>(sourcePartition, targetPartition, '̬', 873))
                    {
                        hider.rf(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Shifts every node by the gap between the reference node's center and the given point;
        /// nothing moves without a reference node, without a point, or when they already match.
        /// </summary>
        private void MoveToReferenceLocation(aq graph, Ly location)
        {
            if (this.bue != null && location != null)
            {
                Ly current = graph.p(this.bue);
                if (current.u != location.u || current.E != location.E)
                {
                    double xDiff = -(current.u - location.u);
                    double yDiff = -(current.E - location.E);
                    yx.W(graph, graph.gp(), xDiff, yDiff);
                }
            }
        }

        /// <summary>
        /// Assigns layers to the graph, sorts the partial nodes by layer and renumbers the used
        /// layers densely. Example: layers 2, 2, 5, 7 become 0, 0, 1, 2, giving three node lists.
        /// </summary>
        private static nn[] SplitIntoLayers(zaldaNia.jalsaTro.Algorithms.Graph graph, nn partialNodes)
        {
            if (partialNodes == null || partialNodes.P)
            {
                return new nn[0];
            }
            ny layers = graph.gn();
            // Layers are computed over the whole graph as the caller has left it visible.
            Qv.X(graph, layers, false, 1, graph.y, (Lc) null);
            nD[] nodes = partialNodes.T();
            // Sorting by layer makes equal layers adjacent, so a change of value marks the start
            // of the next list.
            gF.U((System.Array) nodes, LB.F(layers));
            int currentLayer = layers.J(nodes[0]);
            int index = 0;
            for (int i = 0; i < nodes.Length; i++)
            {
                nD node = nodes[i];
                int layer = layers.J(node);
                // Each node's old layer is read before it is overwritten with the dense index, so
                // reusing the same map is sound.
                if (layer != currentLayer)
                {
                    currentLayer = layer;
                    index++;
                }
                layers.J(node, index);
            }
            nn[] partialGraphs = new nn[index + 1];
            for (int i = 0; i < partialGraphs.Length; i++)
            {
                partialGraphs[i] = new nn();
            }
            for (int i = 0; i < nodes.Length; i++)
            {
                nD node = nodes[i];
                partialGraphs[layers.J(node)].Add(node);
            }
            // The layer map is handed back through graph.RS once the lists are built.
            graph.RS(layers);
            return partialGraphs;
        }

        /// <summary>
        /// Data provider key naming the partial nodes; a missing provider makes every node fixed.
        /// </summary>
        public static readonly object btg = "y.layout.partial.PartialLayouter.PARTIAL_NODES_DPKEY";

        /// <summary>
        /// Data provider key naming partial edges; only those with two fixed ends are routed in ph.
        /// </summary>
        public static readonly object bth = "y.layout.partial.PartialLayouter.PARTIAL_EDGES_DPKEY";

        /// <summary>
        /// Key under which RouteEdges registers the edges selected for routing.
        /// </summary>
        public static readonly string bti = "y.layout.partial.PartialLayouter.ROUTE_EDGE_DPKEY";

        /// <summary>
        /// Key for the node assignment that joins nodes with one id and one parent into a
        /// component.
        /// </summary>
        public static readonly object btj = "y.layout.PartialLayouter.COMPONENT_ASSIGNMENT_DPKEY";

        /// <summary>
        /// Component id that marks fixed nodes in K.
        /// </summary>
        internal static readonly string btu = "remain";

        /// <summary>
        /// Base for the per-component id strings built in AssignComponents.
        /// </summary>
        internal static readonly string btv = "component";

        /// <summary>
        /// Zero insets returned by GetInsets when a node has none.
        /// </summary>
        private static readonly nj bus = new nj(0d, 0d, 0d, 0d);

        /// <summary>
        /// Accepts an edge only when neither end passes the node filter and the edge itself does
        /// not pass the edge filter; a null filter rejects nothing.
        /// </summary>
        private sealed class Txs : gD
        {
            private readonly Lc nodeFilter;
            private readonly Lc edgeFilter;

            public Txs(Lc nodes, Lc edges)
            {
                this.nodeFilter = nodes;
                this.edgeFilter = edges;
            }

            public override bool L(object item)
            {
                LZ edge = (LZ) item;
                if (this.nodeFilter != null && (this.nodeFilter.L(edge.b) || this.nodeFilter.L(edge.w)))
                {
                    return false;
                }
                if (this.edgeFilter != null && this.edgeFilter.L(edge))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs the owner's whole partial layout in place of its own work, on top of a base built
        /// with the core layouter.
        /// </summary>
        private sealed class TxL : kT
        {
            private readonly LTD layouter;

            public TxL(LTD owner, LTD core) : base((yr) core)
            {
                this.layouter = owner;
            }

            protected internal override void rq(aq graph)
            {
                this.layouter.ph(graph);
            }
        }

        /// <summary>
        /// Key for grouping nodes by parent and assigned id in AssignComponents; equal keys must
        /// yield equal hash codes, which the pair below keeps.
        /// </summary>
        private sealed class TxW
        {
            private readonly object parent;
            private readonly object componentId;
            private readonly LTD owner;

            internal TxW(LTD owner, object parent, object componentId)
            {
                this.owner = owner;
                this.parent = parent;
                this.componentId = componentId;
            }

            /// <summary>
            /// Keys are equal when both ids and both parents match, with null matching only null.
            /// </summary>
            public override bool Equals(object other)
            {
                if ((object) this == other)
                {
                    return true;
                }
                if (other == null || (object) UT.Ij.K<object>(this, 'ʌ', 752) != (object) LAi.u<object>(other, 662, 687))
                {
                    return false;
                }
                LTD.TxW key = (LTD.TxW) other;
                bool differentId = this.componentId != null
                    ? !vE.oU.r<object, object>(this.componentId, key.componentId, 'ē', 342)
                    : key.componentId != null;
                if (differentId)
                {
                    return false;
                }
                bool differentParent = this.parent != null
                    ? !vE.oU.r<object, object>(this.parent, key.parent, 'c', 38)
                    : key.parent != null;
                return !differentParent;
            }

            /// <summary>
            /// Combines the two parts as 31 * parent hash + id hash, using 0 for a null part.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = parent != null ? yU.R<object>(parent, 289, 'ā') : 0;
                hash = 31 * hash + (componentId != null ? yU.R<object>(componentId, 479, 'ǿ') : 0);
                return hash;
            }
        }

        /// <summary>
        /// Edge filter for group placement: accepts what the routable filter accepts unless it
        /// belongs to the group's content, collected once when the filter is built.
        /// </summary>
        internal sealed class TxM : gD
        {
            private ny groupContent;
            private Lc routableEdges;
            private readonly LTD owner;

            internal TxM(LTD owner, nD group, Lc routableEdges)
            {
                this.owner = owner;
                this.routableEdges = routableEdges;
                this.groupContent = gU.p();
                for (ng nodes = this.owner.bud.U(group).p(); ((LU) nodes).u; nodes.s())
                {
                    nD node = nodes.u;
                    this.groupContent.L(node, true);
                }
            }

            public override bool L(object item)
            {
                return this.routableEdges.L(item) && !this.groupContent.L(item);
            }
        }

        /// <summary>
        /// Accepts nodes that are currently fixed and are not groups; it reads the live fixedNodes
        /// map.
        /// </summary>
        private sealed class Txo : gD
        {
            private readonly ny fixedNodes;
            private readonly LTD owner;

            public Txo(LTD owner, ny fixedNodes)
            {
                this.owner = owner;
                this.fixedNodes = fixedNodes;
            }

            public override bool L(object item)
            {
                return this.fixedNodes.L(item) && !this.owner.bud.F((nD) item);
            }
        }

        /// <summary>
        /// Orders constraint nodes by rank from iS.b; the constructor throws when the constraint
        /// graph has a cycle.
        /// </summary>
        internal sealed class Txb : System.Collections.IComparer
        {
            internal int[] ranks;

            internal Txb(zaldaNia.jalsaTro.Algorithms.Graph constraints)
            {
                if (Qr.T(constraints))
                {
                    throw new System.Exception("Found cycle in constraint graph!");
                }
                // The rank array is sized by the constraint graph's e and read through each node's
                // Q.
                this.ranks = new int[constraints.e];
                iS.b(constraints, this.ranks);
            }

            public int Compare(object first, object second)
            {
                nD firstNode = (nD) first;
                nD secondNode = (nD) second;
                return LB.q(this.ranks[firstNode.Q], this.ranks[secondNode.Q]);
            }
        }

        internal sealed partial class TxI : iD
        {
            /// <summary>
            /// Graph whose node sizes break priority ties in Min.
            /// </summary>
            private aq graph;
            private zaldaNia.jalsaTro.Algorithms.Graph constraints;
            private ny priorities;
            private ny startNodes;

            internal TxI(aq graph, zaldaNia.jalsaTro.Algorithms.Graph constraints, ny startNodes, nn constraintNodes)
            {
                this.graph = graph;
                this.constraints = constraints;
                this.startNodes = startNodes;
                // buv holds the main nodes still waiting; buw holds the constraint nodes, sorted
                // by rank here.
                this.buv = new nn();
                this.priorities = gU.p();
                this.buw = constraintNodes;
                constraintNodes.ym(new LTD.Txb(constraints));
            }

            /// <summary>
            /// True once every added node has been taken by ra or the queue was cleared.
            /// </summary>
            public bool Empty
            {
                get { return this.buv.P; }
            }

            /// <summary>
            /// OrderComponents only updates priorities of nodes that are still waiting.
            /// </summary>
            public bool BB(nD node)
            {
                return this.buv.Contains(node);
            }

            /// <summary>
            /// Adds a waiting node with its starting priority.
            /// </summary>
            public void nf(nD node, int priority)
            {
                this.buv.Add(node);
                this.priorities.J(node, priority);
            }

            /// <summary>
            /// First releases ranked constraint nodes whose E has reached 0 by passing them to
            /// constraints.p. Then it returns the waiting node with the lowest priority among those
            /// whose start node is null or has E of 0, preferring the larger area on a tie.
            /// </summary>
            public nD Min
            {
                get
                {
                    if (this.Empty)
                    {
                        return null;
                    }
                    for (ng nodes = this.buw.p(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        if (node.E == 0)
                        {
                            this.buw.RemoveAt(nodes);
                            this.constraints.p(node);
                        }
                    }
                    int bestPriority = int.MaxValue;
                    nD best = null;
                    double bestArea = 0d;
                    for (ng nodes = this.buv.p(); ((LU) nodes).u; nodes.s())
                    {
                        nD node = nodes.u;
                        double area = this.graph.e(node) * this.graph.aM(node);
                        int priority = this.Bc(node);
                        nD start = (nD) this.startNodes.n(node);
                        // A component whose start node still has incoming links is not allowed
                        // yet.
                        if (start != null && start.E != 0)
                        {
                            continue;
                        }
                        // Example: priorities 47 and 47 with areas 200 and 500 pick the second
                        // node; a priority of 46 would win over both.
                        if (bestPriority > priority || bestPriority == priority && area > bestArea)
                        {
                            bestPriority = priority;
                            best = node;
                            bestArea = area;
                        }
                    }
                    // No allowed node while nodes are waiting means the constraints block every
                    // one of them.
                    if (best == null)
                    {
                        throw new System.Exception("Found no valid element!");
                    }
                    return best;
                }
            }

            /// <summary>
            /// Takes the node chosen by Min and passes its start node to constraints.p, which lets
            /// the components linked after it become allowed.
            /// </summary>
            public nD ra()
            {
                nD node = this.Min;
                this.buv.Remove(node);
                nD start = (nD) this.startNodes.n(node);
                this.constraints.p(start);
                return node;
            }

            /// <summary>
            /// Only the stored priority changes; the next Min call reads it.
            /// </summary>
            public void nj(nD node, int priority)
            {
                this.priorities.J(node, priority);
            }

            /// <summary>
            /// Empties the waiting list and starts a fresh priority map.
            /// </summary>
            public void rZ()
            {
                this.buv.Clear();
                this.priorities = gU.p();
            }

            public int Bc(nD node)
            {
                return this.priorities.J(node);
            }

            public void BK()
            {
                this.rZ();
            }
        }

        /// <summary>
        /// Accepts an edge only when neither end passes the node filter and the edge itself does
        /// not pass the edge filter; null filters reject nothing.
        /// </summary>
        private sealed class TxG : gD
        {
            private readonly Lc nodeFilter;
            private readonly Lc edgeFilter;

            public TxG(Lc nodes, Lc edges)
            {
                this.nodeFilter = nodes;
                this.edgeFilter = edges;
            }

            public override bool L(object item)
            {
                LZ edge = (LZ) item;
                if (this.nodeFilter != null && (this.nodeFilter.L(edge.b) || this.nodeFilter.L(edge.w)))
                {
                    return false;
                }
                if (this.edgeFilter != null && this.edgeFilter.L(edge))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Layouter that applies yx.Y to every edge selected by the provider under h, or to all
        /// edges when no such provider exists.
        /// </summary>
        public class TxH : yr
        {
            internal object e;

            public virtual object h
            {
                get { return e; }
                set
                {
                    // A null key is rejected because rm looks the provider up by this key.
                    if (value == null)
                    {
                        throw new System.ArgumentException("null");
                    }
                    this.e = value;
                }
            }

            public virtual bool rG(aq graph)
            {
                return true;
            }

            /// <summary>
            /// rG accepts every graph, so this may run on any input.
            /// </summary>
            public virtual void rm(aq graph)
            {
                Lc selectedEdges = graph.nh(h);
                for (nL edges = graph.gD(); edges.u; edges.s())
                {
                    LZ edge = edges.X;
                    if (selectedEdges == null || selectedEdges.L(edge))
                    {
                        yx.Y(graph, edge);
                    }
                }
            }

            /// <summary>
            /// Starts with DS.P as the selection key.
            /// </summary>
            public TxH()
            {
                this.e = DS.P;
            }
        }
    }
}
