/*
 * Builds a constraint graph in cgh and cgj from the graph cgg: each node of cgg gets either four
 * port nodes (bxf) or a single dummy (bxV), stored in T, and edges get dummy nodes, stored in cgn.
 * Yxx constraints between these nodes are then added to cgj. B must fill T before Nf, V, X and u
 * read it, and M must fill cgn before u, Y and the N map read it. r then chooses X, which spreads
 * each side's edges with distances and shifts, or Y, which only keeps them in order. The node
 * model W, chosen from a short code, supplies the node sizes and the yg test.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace T {
    sealed partial class YpD {

        /// <summary>
        /// A and cgf are static, so a(bool) changes them for every instance; they are always set
        /// together, A as 1 or 0 matching cgf.
        /// </summary>
        private static int A;
        private static bool cgf;
        /// <summary>
        /// cgg is the graph taken from graphInfo.p(); B, M, V, X and Y walk its nodes.
        /// </summary>
        protected Graph cgg;
        protected Yps J;

        protected YNZ W;

        /// <summary>
        /// cgh receives the nodes and edges that B and o create, and cgj is told about each of
        /// them.
        /// </summary>
        protected Graph cgh;
        protected mG cgi;
        protected Ypw cgj;

        /// <summary>
        /// cgm is the grid distance. It is at least 1, three of the node models are built from it,
        /// and X uses it to scale insets.
        /// </summary>
        protected int cgm;
        private bool C;

        /// <summary>
        /// T maps each node of cgg to its bxQ port set. B fills it, and Nf, V and X read it.
        /// </summary>
        protected fA T;

        /// <summary>
        /// cgn maps an edge to its dummy node. M fills it, and u and Y read it.
        /// </summary>
        protected fY cgn;

        /// <summary>
        /// N maps an edge to the dummy of its reverse edge.
        /// </summary>
        protected fY N;

        /// <summary>
        /// x collects the signed shift that s computes for each edge and its reverse.
        /// </summary>
        protected fY x;

        /// <summary>
        /// cgo and y start at -1 and are returned by k() and m(); cgp is returned by l().
        /// </summary>
        protected int cgo = -1;

        protected int y = -1;

        protected int cgp;

        /// <summary>
        /// cgk is a copy of W.a9() taken when the instance is built.
        /// </summary>
        protected bool cgk = true;

        /// <summary>
        /// cgm is stored and checked before Nq runs, because three of the node models are built
        /// from it. A grid distance below 1, or a node model code that Nq does not know, raises
        /// ArgumentException, so a built instance always has cgm at least 1 and a non-null W.
        /// </summary>
        public YpD(Yps graphInfo, short nodeModel, int gridDistance) {
            this.cgg = graphInfo.p();
            this.J = graphInfo;
            this.cgm = gridDistance;
            if (this.cgm < 1)
                throw new System.ArgumentException("Invalid grid distance !");
            this.W = this.Nq(nodeModel);
            if (this.W == null)
                throw new System.ArgumentException("Invalid node model !");
            this.cgk = this.W.a9();
        }

        /// <summary>
        /// Codes 0, 1 and 2 give models built with cgm, and codes 3 and 4 give models built without
        /// it. Any other code gives null, which the constructor rejects.
        /// </summary>
        protected YNZ Nq(short nodeModel) {
            switch (nodeModel) {
                case 4:
                    return new Yix();
                case 2:
                    return new Yik(this.cgm);
                case 1:
                    return new Yiv(this.cgm);
                case 3:
                    return new Yif();
                case 0:
                    return new YiG(this.cgm);
            }
            return null;
        }

        /// <summary>
        /// true gives A = 1 and cgf = true; false gives A = 0 and cgf = false.
        /// </summary>
        public static void a(bool enabled) {
            if (enabled) {
                A = 1;
                cgf = true;
            } else {
                A = 0;
                cgf = false;
            }
        }

        public bool i(){
            return C;
        }


        public void b(bool flag){
            C = flag;
        }

        /// <summary>
        /// Returns cgj, the object into which the methods below put nodes, edges and Yxx
        /// constraints.
        /// </summary>
        public Ypw g() {
            return this.cgj;
        }

        public Yi h(){
            return cgl;
        }

        /// <summary>
        /// Copies each constraint from source into target after Nf has rewritten it to use port
        /// nodes, so T must already hold an entry for both ends of every constraint.
        /// </summary>
        private void Q(Yps source, Yps target) {
            YB cursor = source.i();
            while (cursor.X)
            {
                Yxx constraint = (Yxx) cursor.h;
                target.a(Nf(constraint));
                cursor.v();
            }
        }

        /// <summary>
        /// Keeps the constraint's d() and a() values and its direction, and only swaps its two ends
        /// for ports from their entries in T. v links first's JS to second's JR, cgx links first's
        /// JR to second's JS, Y links first's JD to second's JR, and any other direction links
        /// first's JR to second's JD. A bxV entry answers every port with the same dummy, so the
        /// direction only matters for four-port nodes.
        /// </summary>
        private Yxx Nf(Yxx constraint) {
            fU first = constraint.e();
            fU second = constraint.b();
            YpD.bxQ firstPorts = (YpD.bxQ) this.T.S(first);
            YpD.bxQ secondPorts = (YpD.bxQ) this.T.S(second);
            Yxv direction = constraint.c();
            if (direction == Yxv.v) {
                return new Yxx(firstPorts.JS(), secondPorts.JR(), constraint.d(), constraint.a(), direction);
            } else if (direction == Yxv.cgx) {
                return new Yxx(firstPorts.JR(), secondPorts.JS(), constraint.d(), constraint.a(), direction);
            } else if (direction == Yxv.Y) {
                return new Yxx(firstPorts.JD(), secondPorts.JR(), constraint.d(), constraint.a(), direction);
            } else {
                return new Yxx(firstPorts.JR(), secondPorts.JD(), constraint.d(), constraint.a(), direction);
            }
        }

        /// <summary>
        /// W.gb() decides whether each side's edges are placed with distances and shifts (X) or
        /// only kept in order (Y).
        /// </summary>
        protected void r() {
            if (this.W.gb())
                X();
            else
                Y();
        }

        /// <summary>
        /// Gives each node of cgg its nodes in cgh and records them in T. When W.yg(node) is false
        /// the node gets one dummy held in a bxV; otherwise it gets four port nodes held in a bxf.
        /// </summary>
        private void B(){
            for (fN nodes = this.cgg.xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                if (!this.W.yg(node))
                {
                    // The dummy is passed to cgj once for each J test that holds: NW for Nv and
                    // again for NH, Ng for NN. If no test holds, the dummy is only recorded in T.
                    fU dummy = this.cgh.i();
                    if (this.J.Nv(node))
                        this.cgj.NW(dummy);
                    if (this.J.NN(node))
                        this.cgj.Ng(dummy);
                    if (this.J.NH(node))
                        this.cgj.NW(dummy);
                    this.T.U(node, new YpD.bxV(dummy));
                    continue;
                }
                // The creation order fixes the port roles: the first node becomes JR, the second
                // JD, the third JT and the fourth JS. Each one is also passed to cgj.Nf.
                YpD.bxf ports = new YpD.bxf();
                fU first = this.cgh.i();
                this.cgj.Nf(first);
                ports.j(first);
                fU second = this.cgh.i();
                this.cgj.Nf(second);
                ports.X(second);
                fU third = this.cgh.i();
                this.cgj.Nf(third);
                ports.M(third);
                fU fourth = this.cgh.i();
                this.cgj.Nf(fourth);
                ports.i(fourth);
                this.T.U(node, ports);
            }
        }

        protected YZ Nq(fU node) {
            if (node.f == 0) return null;
            short[] used = new short[4];
            int minDirection = 4;
            YZ edge = null;
            for (fp cursor = node.V(); cursor.X; cursor.v())
            {
                edge = cursor.k;
                int direction = J.M(edge);
                used[direction] = 1;
                if (direction < minDirection)
                    minDirection = direction;
            }
            bool searching = true;
            // When used does not hold exactly one value, the first loop reads edges until one
            // differs from minDirection, and the second then reads until one equals it; that edge
            // is returned. For example, values 0, 0, 1, 2 stop the first loop at the 1, and the
            // second loop stops at the next 0 it reads.
            if (used[0] + used[1] + used[2] + used[3] != 1)
            {
                fp cursor = node.V();
                while (searching)
                {
                    edge = cursor.k;
                    if (J.M(edge) != minDirection)
                        searching = false;
                    cursor.mW();
                }
                searching = true;
                while (searching)
                {
                    edge = cursor.k;
                    if (J.M(edge) == minDirection)
                        searching = false;
                    cursor.mW();
                }
            }
            else
            {
                // When all edges share one value, the returned edge is the first one read whose
                // J.NW value is 4.
                fp cursor = node.V();
                while (searching)
                {
                    edge = cursor.k;
                    if (J.NW(edge) == 4)
                        searching = false;
                    cursor.mW();
                }
            }
            return edge;
        }

        /// <summary>
        /// Creates two opposite edges in cgh between source and target and returns the one from
        /// target to source, or returns null when OJ.Q(source, target, ...) is true. Through
        /// cgj.JS, each edge gets a value derived from Yxv.w(side) (c() for the first, h() for the
        /// reverse), then weight, then priority. The last call links the first edge to its reverse.
        /// </summary>
        private YZ o(fU node, fU source, fU target, int side, double weight, int priority) {
            if (OJ.Q<object, object>(source, target, 698, 642))
                return null;
            Yxv firstDirection = Yxv.w(side).c();
            Yxv secondDirection = Yxv.w(side).h();
            YZ edge = this.cgh.c(source, target);
            cgj.JS(edge, Bm.D<object>(firstDirection, 3, 126));
            cgj.JS(edge, weight);
            cgj.JS(edge, priority);
            YZ reverse;
            // When target.V() has an element, the reverse edge is made with cgh.X, given the edge
            // read after the first one, fE.t and fE.c; otherwise cgh.c makes it.
            fp cursor = target.V();
            if (cursor.X)
            {
                cursor.v();
                YZ next = cursor.k;
                reverse = this.cgh.X(target, next, source, null, fE.t, fE.c);
            }
            else
            {
                reverse = this.cgh.c(target, source);
            }
            cgj.JS(reverse, Bm.D<object>(secondDirection, 860, 801));
            cgj.JS(reverse, weight);
            cgj.JS(reverse, priority);
            cgj.JS(edge, reverse);
            return reverse;
        }

        /// <summary>
        /// Starting at the edge Nq picks, walks each node's edges with J.o().vx: counts[0] edges go
        /// to side 0, then counts[1] edges to side 1, and so on. Sides are therefore assigned by
        /// position after that edge, and each edge reached gets a dummy from No, stored in cgn.
        /// </summary>
        private void M() {
            for (fN nodes = this.cgg.xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                int[] counts = J.NI(node);
                YZ edge = this.Nq(node);
                for (int side = 0; side < 4; side++)
                {
                    for (int n = 0; n < counts[side]; n++)
                    {
                        fU dummy = No(edge);
                        this.cgn.U(edge, dummy);
                        edge = J.o().vx(edge);
                    }
                }
            }
            // With cgn filled, N maps each edge to the dummy of its reverse J.Ng(edge) and maps
            // the reverse to the edge's dummy, so either end can find the dummy at the other end.
            for (fp edges = this.cgg.xx(); edges.X; edges.v())
            {
                YZ edge = edges.k;
                YZ reverse = J.Ng(edge);
                this.N.U(edge, this.cgn.S(reverse));
                this.N.U(reverse, this.cgn.S(edge));
            }
        }

        /// <summary>
        /// For four-port nodes, ties JR to JT twice: once with length W.yK(node) in direction Y,
        /// and once with W.yW(node) in direction v. These are the same values X takes as the side
        /// size for g() sides and a() sides.
        /// </summary>
        private void V() {
            for (fN nodes = this.cgg.xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                if (!this.W.yg(node))
                    continue;
                YpD.bxQ ports = (YpD.bxQ)this.T.S(node);
                fU first = ports.JR();
                fU third = ports.JT();
                // The value after the length is 0 when W.yH(node) holds and 1 otherwise; u and Y
                // always pass 1 in that position.
                int lane = this.W.yH(node) ? 0 : 1;

                Yxx firstConstraint = new Yxx(first, third, this.W.yK(node), lane, Yxv.Y);
                this.cgj.a(firstConstraint);
                Yxx secondConstraint = new Yxx(first, third, this.W.yW(node), lane, Yxv.v);
                this.cgj.a(secondConstraint);
            }
        }

        /// <summary>
        /// For each chain from cgj.Y(), sets each edge's value through cgj.JT to Yxv.w(direction -
        /// shift).B(). Here direction is the edge's cgj.M value and shift is
        /// cgj.G(previous).d().B() of the edge before it. The walk starts at the second edge, with
        /// the first edge as its previous, and stops when the cursor is on that second edge again.
        /// </summary>
        private void w() {
            for (Yxc chains = this.cgj.Y(); chains.X; chains.v())
            {
                Yxt chain = chains.hd();
                fp cursor = chain.X();
                YZ previous = cursor.k;
                cursor.v();
                YZ start = cursor.k;
                do
                {
                    YZ edge = cursor.k;
                    int shift = this.cgj.G(previous).d().B();
                    int direction = this.cgj.M(edge);
                    this.cgj.JT(edge, Yxv.w(direction - shift).B());
                    previous = edge;
                    cursor.mW();
                } while (cursor.k != start);
            }
        }

        private void Y() {
            fO.a(this, 1, "Do not center edges !");
            for (fN nodes = this.cgg.xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                if (!this.W.yg(node))
                    continue;
                // Ny gives three counts for each of the four sides; a side whose counts sum to 0
                // adds nothing.
                int[][] counts = J.Ny(node);
                for (int m = 0; m < 4; ++m)
                {
                    Yxv direction = Yxv.w(m);
                    int[] sideCounts = counts[m];
                    int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
                    if (total == 0)
                        continue;
                    fB head = new fB();
                    fB tail = new fB();
                    YZ middle = I(node, direction, head, tail, sideCounts);
                    fB edges = new fB();
                    edges.p(head.X());
                    edges.Add(middle);
                    edges.p(tail.X());
                    if (direction.g())
                    {
                        char kind = '>';
                        YZ previous = null;
                        for (fp cursor = edges.X(); cursor.X; cursor.v())
                        {
                            if (previous == null)
                            {
                                previous = cursor.k;
                                continue;
                            }
                            fU source = (fU)cgn.S(previous);
                            fU target = (fU)cgn.S(cursor.k);
                            Yxx constraint = new Yxx(source, target, 1, 1, Yxv.i(kind));
                            this.cgj.a(constraint);
                            previous = cursor.k;
                        }
                    }
                    else
                    {
                        char kind = '_';
                        YZ previous = null;
                        for (fp cursor = edges.X(); cursor.X; cursor.v())
                        {
                            if (previous == null)
                            {
                                previous = cursor.k;
                                continue;
                            }
                            fU source = (fU)cgn.S(previous);
                            fU target = (fU)cgn.S(cursor.k);
                            Yxx constraint = new Yxx(source, target, 1, 1, Yxv.i(kind));
                            this.cgj.a(constraint);
                            previous = cursor.k;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places each side's edges of a four-port node by their distance from the ports. Head
        /// edges count from the start border and tail edges from the end, with their shifts from s
        /// stored in x. The middle edge goes between them through u. Side sizes come from W,
        /// borders from extents and optional insets, and groups can push the middle edge toward one
        /// end.
        /// </summary>
        private void X() {
            Yl groups = J.p().mg(ZA.bvk);
            Yl insets = J.p().mg(Yip.cko);
            // Groups are used only with the YiG node model and data under ZA.bvk. Insets are read
            // only when data exists under Yip.cko and J.Nv(node) holds.
            bool useGroups = this.W is YiG && groups != null;
            for (fN nodes = this.cgg.xG(); nodes.X; nodes.v())
            {
                fU node = nodes.T;
                if (!this.W.yg(node))
                    continue;
                YpD.bxQ ports = (YpD.bxQ)this.T.S(node);
                int[][] counts = J.Ny(node);
                for (int m = 0; m < 4; ++m)
                {
                    Yxv direction = Yxv.w(m);
                    int[] sideCounts = counts[m];
                    int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
                    if (total == 0)
                        continue;
                    fB head = new fB();
                    fB tail = new fB();
                    YZ middle = I(node, direction, head, tail, sideCounts);
                    tail.g();
                    int size = 0;
                    int extent = 0;
                    // g() sides take W.yv as extent and W.yK as size, and a() sides take W.yU and
                    // W.yW; a side that is neither keeps 0 for both.
                    if (direction.g())
                    {
                        extent = W.yv(node);
                        size = W.yK(node);
                    }
                    if (direction.a())
                    {
                        extent = W.yU(node);
                        size = W.yW(node);
                    }
                    int unit = fR.G(W.bg());
                    int border = fR.G(hJ.wf.h((double)extent / unit, 921, 951));
                    int startInset = extent;
                    int endInset = extent;
                    int startBorder = border;
                    int endBorder = border;
                    // Insets are divided by cgm / unit and added to the extents, and then both
                    // borders are recomputed from those extents. A node without an inset entry
                    // keeps both borders equal to border.
                    if (insets != null && J.Nv(node))
                    {
                        Yip.bQx inset = (Yip.bQx)insets.S(node);
                        if (inset != null)
                        {
                            double scale = (double)this.cgm / unit;
                            if (direction.g())
                            {
                                startInset += fR.G(Yts.U(inset.c() / scale, 301, 'Ĝ'));
                                endInset += fR.G(Yts.U(inset.b() / scale, 825, '̈'));
                            }
                            else if (direction.a())
                            {
                                startInset += fR.G(Yts.U(inset.a() / scale, 405, 'Ƥ'));
                                endInset += fR.G(Yts.U(inset.h() / scale, 13, '<'));
                            }
                        }
                        startBorder = fR.G(hJ.wf.h((double)startInset / unit, 265, 295));
                        endBorder = fR.G(hJ.wf.h((double)endInset / unit, 309, 283));
                    }
                    // offset is half of what the side size leaves after both borders, with a floor
                    // of 0. Size 10 with borders 2 and 2 gives (10 - 4) * 0.5 = 3.0 before the
                    // Yts.U and fR.G calls, and borders larger than the size give 0. offset is
                    // also the slot count passed to s.
                    int offset = Math.Max(0, fR.G(Yts.U((size - startBorder - endBorder) * 0.5, 74, '{')));
                    // Head and tail both pass startBorder. forward true makes head count slots
                    // from the start and false makes tail count from the end. The sum of both
                    // insets is what s subtracts from the side length when offset is 0.
                    s(head, ports, size, offset, unit, endInset + startInset, startBorder, true);
                    if (middle != null)
                    {
                        if (useGroups && groups.S(node) != null)
                        {
                            GA group = (GA)groups.S(node);
                            GU groupInfo = group.a;
                            // The side used by the group rule is direction.d() when J.Y(middle)
                            // holds and direction otherwise; towardsStart is true for cgx and Y.
                            Yxv side = J.Y(middle) ? direction.d() : direction;
                            bool towardsStart = side == Yxv.cgx || side == Yxv.Y;
                            int startDistance = offset + border;
                            int endDistance = offset + border;
                            if (groupInfo.I)
                            {
                                startDistance = towardsStart ? 2 * startDistance : 0;
                                endDistance = towardsStart ? 0 : 2 * endDistance;
                            }
                            else if (!groupInfo.C)
                            {
                                startDistance = towardsStart ? 0 : 2 * startDistance;
                                endDistance = towardsStart ? 2 * endDistance : 0;
                            }
                            u(middle, ports, startDistance, endDistance);
                        }
                        else
                        {
                            // Without groups the middle edge sits offset beyond each border, and
                            // each border is taken from its own inset.
                            u(middle, ports, offset + startBorder, offset + endBorder);
                        }
                    }
                    s(tail, ports, size, offset, unit, endInset + startInset, startBorder, false);
                }
            }
        }

        /// <summary>
        /// Spreads the edges over slots + 1 slots, each slot one distance step from the border, and
        /// gives each edge a shift within its slot. The slot sets the distance passed to u, with
        /// size - distance on the other side, and sign * shift is stored in x for the edge and its
        /// J.Ng reverse. An empty list does nothing.
        /// </summary>
        private void s(fB edges, YpD.bxQ ports, int size, int slots, int unit, int reserved, int start, bool forward) {
            int count = ((Yi)edges).X;
            if (count == 0)
                return;
            int sign = forward ? 1 : -1;
            int[] perSlot = new int[slots + 1];
            double spacing = 1.0;
            // Inner slots get slotSize edges each, and the two outer slots half of slotSize each,
            // computed by different calls. The first surplus slots then lose one edge each; for
            // example, count 5, slots 2 and slotSize 3 give surplus 1. spacing is unit / slotSize.
            if (slots > 0)
            {
                int slotSize = fR.G(hJ.wf.h((double)count / slots, 807, 777));
                int surplus = slotSize * slots - count;
                perSlot[0] = fR.G(hJ.wf.h(slotSize * 0.5, 976, 1022));
                perSlot[slots] = fR.G(Yts.U(slotSize * 0.5, 535, 'Ȧ'));
                for (int slot = 1; slot < slots; slot++)
                {
                    perSlot[slot] = slotSize;
                }
                for (int slot = 0; slot < surplus; slot++)
                {
                    perSlot[slot]--;
                }
                spacing = (double)unit / slotSize;
            }
            else
            {
                // With no slots every edge sits in slot 0, and spacing spreads the edges over the
                // side length less the reserved insets. Size 4, unit 10, reserved 8 and count 2
                // give (40 - 8) / 4 = 8.0; size 0 gives spacing 0.
                perSlot[0] = count;
                if (size != 0)
                {
                    spacing = (size * unit - reserved) / (count * 2.0);
                }
                else
                {
                    spacing = 0.0;
                }
            }
            fp cursor = edges.X();
            // distance works out to start + slot when forward and start + 2 * slots - slot
            // otherwise, so both lists meet at start + slots. Start 2 and slots 3 give distances 2
            // up to 5 forward and 8 down to 5 backward.
            int baseDistance = start + slots;
            for (int slot = 0; slot < perSlot.Length; slot++)
            {
                double shift = 0.0;
                if (slot > 0)
                {
                    // Slots after the first start their shift at minus spacing times hJ.wf.h of
                    // (perSlot - 1) / 2. The last slot, which is also slot 0 when slots is 0,
                    // starts at -perSlot * spacing instead. Each edge then adds spacing.
                    shift = -fR.G(hJ.wf.h((perSlot[slot] - 1) / 2.0, 934, 904)) * spacing;
                }
                if (slot == perSlot.Length - 1)
                {
                    shift = -perSlot[slot] * spacing;
                }
                for (int index = 0; index < perSlot[slot]; index++)
                {
                    YZ edge = cursor.k;
                    int distance = baseDistance - sign * (slots - slot);
                    u(edge, ports, distance, size - distance);
                    cursor.v();
                    x.y(edge, sign * shift);
                    x.y(J.Ng(edge), sign * shift);
                    shift += spacing;
                }
            }
        }

        /// <summary>
        /// Ties an edge's cgn dummy between two ports of its node: before is the length from the
        /// first port to the dummy and after the length from the dummy to the second port, so size
        /// 10 and distance 3 give 3 and 7. p uses JR and JS and Y uses JD and JT, both in direction
        /// v; cgx uses JR and JD and v uses JS and JT, both in direction Y. When several tests
        /// hold, the last one wins.
        /// </summary>
        private void u(YZ edge, YpD.bxQ ports, int before, int after) {
            Yxx first = null;
            Yxx second = null;
            fU dummy = (fU)cgn.S(edge);
            Yxv direction = this.J.G(edge);
            if (direction.NR(Yxv.p))
            {
                first = new Yxx(ports.JR(), dummy, before, 1, Yxv.v);
                second = new Yxx(dummy, ports.JS(), after, 1, Yxv.v);
            }
            if (direction.NR(Yxv.Y))
            {
                first = new Yxx(ports.JD(), dummy, before, 1, Yxv.v);
                second = new Yxx(dummy, ports.JT(), after, 1, Yxv.v);
            }
            if (direction.NR(Yxv.cgx))
            {
                first = new Yxx(ports.JR(), dummy, before, 1, Yxv.Y);
                second = new Yxx(dummy, ports.JD(), after, 1, Yxv.Y);
            }
            if (direction.NR(Yxv.v))
            {
                first = new Yxx(ports.JS(), dummy, before, 1, Yxv.Y);
                second = new Yxx(dummy, ports.JT(), after, 1, Yxv.Y);
            }
            this.cgj.a(first);
            this.cgj.a(second);
        }

        /// <summary>
        /// Splits one side's edges into head, middle and tail, reading from the edge Nq picks and
        /// keeping only edges for which J.G(edge).NR(direction) holds. The first counts[2] such
        /// edges go to first, the next becomes middle when counts[1] is 1, and the rest go to last.
        /// For example, counts {1, 1, 2} put two edges in first, one in middle and one in last. A
        /// side whose counts sum to 0 returns null.
        /// </summary>
        protected YZ I(fU node, Yxv direction, fB head, fB tail, int[] counts) {
            head.Clear();
            tail.Clear();
            YZ middle = null;
            fP cursor = null;
            fp edges = node.B (Nq (node));
            int m = 0;
            int total = counts [0] + counts [1] + counts [2];
            if (total == 0) return null;
            fB first = new fB ();
            fB last = new fB ();
            while (m < total)
            {
                YZ edge = edges.k;
                if (J.G (edge).NR (direction))
                {
                    if (m < counts [2])
                    {
                        first.Add (edge);
                    }
                    else if (m == counts [2] && counts [1] == 1)
                    {
                        middle = edge;
                    }
                    else
                    {
                        last.Add (edge);
                    }
                    m++;
                }
                edges.mW ();
            }
            // For p and v sides, first and last are passed through g() and swapped, so head holds
            // last and tail holds first; other sides keep head as first and tail as last.
            if (direction.NR (Yxv.p) || direction.NR (Yxv.v))
            {
                first.g ();
                last.g ();
                head.p (last.X ());
                tail.p (first.X ());
            }
            else
            {
                head.p (first.X ());
                tail.p (last.X ());
            }
            // When there is no middle edge, one is taken from head if head holds more edges than
            // tail and otherwise from tail, so ties go to tail.
            if (middle == null)
            {
                if (((Yi) head).X > ((Yi) tail).X)
                {
                    middle = head.t ();
                    head.l (head.m);
                }
                else
                {
                    middle = tail.M ();
                    tail.l (tail.k);
                }
            }
            return middle;
        }

        /// <summary>
        /// cgo and y both start at -1.
        /// </summary>
        public int k(){
            return this.cgo;
        }


        public int m(){
            return y;
        }


        public int l(){
            return cgp;
        }

        /// <summary>
        /// Holds the four ports B creates for a node: r answers JR, J answers JS, T answers JT and
        /// k answers JD. The setter names do not match these: j sets r, i sets J, M sets T and X
        /// sets k.
        /// </summary>
        internal sealed class bxf : bxQ {
            internal fU r, J, T, k;

            internal void j(fU nO) {
                this.r = nO;
            }

            internal void i(fU nO) {
                this.J = nO;
            }

            internal void M(fU nO) {
                this.T = nO;
            }

            internal void X(fU nO) {
                this.k = nO;
            }


            public fU JR() {
                return this.r;
            }

            public fU JS() {
                return this.J;
            }

            public fU JT() {
                return this.T;
            }

            public fU JD() {
                return this.k;
            }
        }

        /// <summary>
        /// Answers all four ports with one node, so a port asked for on any side is the same dummy.
        /// </summary>
        internal sealed class bxV : bxQ {
            internal fU k;
            internal bxV(fU nO) {
                this.k = nO;
            }


            public fU JR() {
                return this.k;
            }

            public fU JS() {
                return this.k;
            }

            public fU JT() {
                return this.k;
            }

            public fU JD() {
                return this.k;
            }

        }

        /// <summary>
        /// The four port accessors that Nf, V, X and u read from the entries in T.
        /// </summary>
        internal interface bxQ {

            fU JR();

            fU JS();

            fU JT();

            fU JD();
        }

    }
}
