/*
 * Shifts groups of nodes, together with their edges, in the drawing held in graph so that each
 * group lands on free space or on a chosen horizontal or vertical line. Either N overload first
 * splits the nodes into NVM components made of NVG elements. Then, for every non-fixed component
 * and while H() reports time left, FindSpanner or PlaceComponent does the placement. Each one
 * rasterizes the other components into one NVy and the component itself into another, and searches
 * rings of growing cell radius around the component's center for an offset where the rasters do
 * not collide. A found cell offset is multiplied back by gridSize and applied to every element
 * through NVM.E. The one-letter accessor pairs read and write the settings fields, and gridSize
 * may be recomputed per component.
 */
namespace S {
    using System;
    using System.Collections;
    internal sealed partial class DXs {
        /// <summary>
        /// Drawing units per raster cell. Every conversion between drawing coordinates and cell
        /// indices divides or multiplies by it, so all rasters and lines of one placement must be
        /// built with the same value.
        /// </summary>
        private double gridSize = 10d;
        /// <summary>
        /// Used only by GetMinimumGridSize, as the divisor of the combined drawing extent; computed
        /// once from int.MaxValue through helper calls.
        /// </summary>
        private static readonly int maxRasterSize = eC.De(Pn.I(aL.S(2147483647d, 976, 948), 641, 'ˡ'));
        /// <summary>
        /// Set by each N overload before any NVM is built, because NVM.F, NVG.K, NVG.BoundingBox,
        /// NVG.GC and CreateRaster all read it.
        /// </summary>
        private KX graph;
        /// <summary>
        /// int.MaxValue means unlimited: GetSearchRadius passes it through without dividing, and
        /// CollectLines then accepts every line regardless of position.
        /// </summary>
        private int maxSearchDistance = 2147483647;
        /// <summary>
        /// Drawing distance between tested radii; FindSpanner and PlaceComponent divide it by
        /// gridSize to get the ring step in cells.
        /// </summary>
        private int searchStep = 10;
        /// <summary>
        /// Drawing margin around the component's own nodes in its raster; also added twice to each
        /// box side in the adaptive gridSize formula.
        /// </summary>
        private int clearance = 15;
        /// <summary>
        /// CollectLines uses snapDistance / gridSize cells, 20 with the defaults 200 and 10, to
        /// pick the lines near the center that feed crossings; NVy.Q uses the same ratio as one
        /// bound for accepting a crossing.
        /// </summary>
        private int snapDistance = 200;
        private bool excludeLabels = true;
        /// <summary>
        /// Compared with eC.L() - startTime in H(); once reached, the component loops in N and the
        /// ring loops in NVy stop early.
        /// </summary>
        private long timeLimit = 1000L;
        /// <summary>
        /// When false, FindSpanner still runs and may shift the component, but AlignToSpanner is
        /// skipped, the own raster gets no extra gridSize padding, and the second N never calls
        /// AlignToTangle.
        /// </summary>
        private bool useSpanners = true;
        /// <summary>
        /// Turns off overlap counting in both searches, skips the tangle early exit, allows the
        /// unrestricted retry in PlaceComponent and, in the second N, suppresses AlignToTangle.
        /// </summary>
        private bool strict;
        private bool adaptiveGridSize = true;
        /// <summary>
        /// When false, CreateRaster calls NVy.E on every raster it builds.
        /// </summary>
        private bool skipGapFilling = true;
        /// <summary>
        /// Created by either N only when p.Od(uD.S) is non-null; X() is called on it at the end of
        /// that call and the field is cleared.
        /// </summary>
        private jH graphState;
        private bool excludeNodes;
        private bool excludeEdges;
        /// <summary>
        /// Set at the start of each N; H() measures from here, so timeLimit covers the whole call,
        /// not each component.
        /// </summary>
        private long startTime;
        /// <summary>
        /// When true, the first N adds crossing lines through the centers of components placed
        /// earlier in the same call before searching for a spanner.
        /// </summary>
        private bool avoidCenters;
        [System.Runtime.CompilerServices.SpecialName()]
        public bool d() {
            return this.skipGapFilling;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void e(bool p) {
            this.skipGapFilling = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool k() {
            return this.adaptiveGridSize;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void c(bool p) {
            this.adaptiveGridSize = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool m() {
            return this.avoidCenters;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void f(bool p) {
            this.avoidCenters = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public int j() {
            return this.snapDistance;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void d(int p) {
            this.snapDistance = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool f() {
            return this.useSpanners;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void b(bool p) {
            this.useSpanners = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool b() {
            return this.excludeLabels;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void h(bool p) {
            this.excludeLabels = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public long c() {
            return this.timeLimit;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void a(long p) {
            this.timeLimit = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool o() {
            return this.excludeNodes;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void d(bool p) {
            this.excludeNodes = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool g() {
            return this.excludeEdges;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void a(bool p) {
            this.excludeEdges = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public int n() {
            return this.clearance;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void a(int p) {
            this.clearance = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public int l() {
            return this.searchStep;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void b(int p) {
            this.searchStep = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public bool i() {
            return this.strict;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void g(bool p) {
            this.strict = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public int e() {
            return this.maxSearchDistance;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void c(int p) {
            this.maxSearchDistance = p;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public double a() {
            return this.gridSize;
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void a(double p) {
            this.gridSize = p;
        }
        /// <summary>
        /// Converts maxSearchDistance to cells: the quotient maxSearchDistance / gridSize goes
        /// through Pn.I and eC.De, so 300 with gridSize 10 passes 30. The int.MaxValue sentinel is
        /// kept undivided. With a tangle p, the radius is further combined with p.D() through
        /// Tv.Nqr.s.
        /// </summary>
        private int GetSearchRadius(DXM p) {
            int radius = this.maxSearchDistance == 2147483647 ? 2147483647 : eC.De(Pn.I(this.maxSearchDistance / gridSize, 279, 'ŷ'));
            if (p != null) {
                radius = Tv.Nqr.s(radius, p.D(), 'ʳ', 725);
            }
            return radius;
        }

        /// <summary>
        /// Assigns every node of the given components to its component and all
        /// remaining nodes to the fixed component, then places the components.
        /// </summary>
        public void B(KX p, eK[] q, KP r, KP s) {
            // Keyed by node; N reads it back through q.u to group the nodes.
            eX nodeComponents = p.pN();
            // One shared id for every node not listed in q. N receives it as r, and each
            // component's fixed flag comes from Dnv.e(id, r), so these nodes form a component that
            // N never places and only rasterizes as obstacles.
            string fixedComp = "fixed component";
            for (int i = 0; i < q.Length; i++) {
                eK component = q[i];
                eR c = component.H();
                while (c.L) {
                    eP node = c.A;
                    nodeComponents.h(node, component);
                    c.h();
                }
            }
            eR allNodes = p.pL();
            while (allNodes.L) {
                eP node = allNodes.A;
                // Only nodes left without an entry by the loop above get the fixed id, so a node
                // listed in q keeps its component.
                if (nodeComponents.u(node) == null) {
                    nodeComponents.h(node, fixedComp);
                }
                allNodes.h();
            }
            this.N(p, (Db)nodeComponents, (object)fixedComp, r, s);
            p.DX(nodeComponents);
        }

        /// <summary>
        /// Groups nodes by the id q gives them and builds one NVM per id. Then it places each
        /// non-fixed component. s maps component ids to DXM tangles and t maps them to DXO line
        /// sets; either may be null. Throws as soon as a node has no id.
        /// </summary>
        public void N(KX p, Db q, object r, KP s, KP t) {
            startTime = eC.L();
            graph = p;
            // graphState lives only for the length of this call.
            if (p.Od(uD.S) != null) {
                graphState = new jH(p);
            }

            // group the nodes by their component id
            DX channelComps = new DX();
            Ks compPathMapping = new Ks();

            eR nodeIt = p.pL();
            while (nodeIt.L) {
                eP node = nodeIt.A;
                object compNode = q.u(node);
                if (compNode == null) {
                    throw new System.Exception("found node without component id");
                }
                // compPathMapping maps each id to its eK of nodes. channelComps keeps the ids in
                // first-met order, so components are built and placed in node iteration order.
                if (!compPathMapping.OV(compNode)) {
                    eK edgeComp = new eK();
                    edgeComp.Add(node);
                    compPathMapping.N(compNode, edgeComp);
                    channelComps.Add(compNode);
                } else {
                    ((eK)compPathMapping.Ox(compNode)).Add(node);
                }
                nodeIt.h();
            }

            // S must be complete before any placement starts, because CollectObstacles and
            // GetMinimumGridSize read every other component from it.
            S = new DX();
            Df compIt = channelComps.H();
            while (compIt.L) {
                object fcmp = compIt.N;
                eK edgeComp = (eK)compPathMapping.Ox(fcmp);
                // The edge filter argument is null, so NVM.F keeps every edge whose two end nodes
                // are both in the component.
                NVM component = new NVM(this, fcmp, edgeComp, Dnv.e<object, object>(fcmp, r, 773, '̃'), null);
                S.Add(component);
                compIt.h();
            }

            // Every inclusion branch in CollectObstacles and CollectOwnElements needs one of b(),
            // g(), o() to be false, so with all three true nothing could be rasterized and
            // placement is skipped.
            if (!(g() && b() && o())) {
                DX centers = new DX();
                Df f = S.H();
                while (f.L) {
                    NVM component = (NVM) f.N;
                    // Fixed components serve only as obstacles. Once H() fails, the remaining
                    // components are skipped, but the loop still runs to its end.
                    if (!component.b() && H()) {
                        DXO obstacles = null;
                        if (t != null) {
                            obstacles = (DXO) t.Ox(component.a());
                        }
                        DXM tangle = null;
                        if (s != null) {
                            tangle = (DXM) s.Ox(component.a());
                        }
                        // Without a line set there is nothing to align to, so the component only
                        // needs a free spot.
                        if (obstacles == null) {
                            PlaceComponent(component, tangle);
                        } else {
                            Da box = component.d();
                            // centers holds only components handled earlier in this loop, so the
                            // first component gets no center lines.
                            if (avoidCenters) {
                                AddCenterObstacles(box, obstacles, centers);
                            }
                            // The final false lets the spanner use any line; true would make NVy
                            // skip lines whose k is false.
                            NVV spanner = FindSpanner(component, tangle, obstacles, false);
                            // Null means the tangle check in FindSpanner gave up, or no line
                            // position was free, or a hit came at radius 0; the component then
                            // falls back to free-space placement.
                            if (spanner == null) {
                                PlaceComponent(component, tangle);
                            } else if (useSpanners) {
                                AlignToSpanner(component, spanner);
                            }
                        }
                        // Taken after the moves above; the center (cy + dn/2, N + dr/2) is what
                        // AddCenterObstacles offers to later components.
                        Da placedBox = component.d();
                        DR channelCenter = new DR(placedBox.cy + 0.5 * placedBox.dn, placedBox.N + 0.5 * placedBox.dr);
                        centers.Add(channelCenter);
                    }
                    f.h();
                }
            }

            if (graphState != null) {
                graphState.X();
                graphState = null;
            }
        }

        /// <summary>
        /// Places the single component s, which is not fixed, against one fixed component of every
        /// node for which q.q is true. Nodes in neither are not rasterized at all. Both components
        /// use r as edge filter. The tangle t and line set u apply to s, and v is handed to
        /// FindSpanner as the restriction to lines whose k is set.
        /// </summary>
        public void N(KX p, Db q, Db r, eK s, DXM t, DXO u, bool v) {
            startTime = eC.L();
            graph = p;
            if (p.Od(uD.S) != null) {
                graphState = new jH(p);
            }
            S = new DX();
            S.Add(new NVM(this, s, s, false, r));
            eK fixedNodes = new eK();
            eR nodeIt = p.pL();
            while (nodeIt.L) {
                eP node = nodeIt.A;
                if (q.q(node)) {
                    fixedNodes.Add(node);
                }
                nodeIt.h();
            }
            S.Add(new NVM(this, fixedNodes, fixedNodes, true, r));

            if (!(g() && b() && o())) {
                Df f = S.H();
                while (f.L) {
                    NVM component = (NVM) f.N;
                    if (!component.b() && H()) {
                        // An empty line set is handled like a missing one.
                        if (u == null || u.E) {
                            PlaceComponent(component, t);
                        } else {
                            NVV spanner = FindSpanner(component, t, u, v);
                            if (spanner == null) {
                                PlaceComponent(component, t);
                            } else if (useSpanners) {
                                AlignToSpanner(component, spanner);
                            }
                        }
                        // Runs after either placement. AlignToTangle returns early without a
                        // tangle box, for a restricted tangle, or when f.l accepts the component
                        // box.
                        if (useSpanners && !strict) {
                            AlignToTangle(component, t);
                        }
                    }
                    f.h();
                }
            }

            if (graphState != null) {
                graphState.X();
                graphState = null;
            }
        }

        /// <summary>
        /// Checks each earlier center with H against box. Each center closer than 500 drawing units
        /// gets one horizontal and one vertical NVr, 10000 units long, added to obstacles, which
        /// FindSpanner then reads as candidate lines. The priority is the distance through eC.De,
        /// so nearer centers get smaller values. Example: center (100, 200) yields (-4900,
        /// 200)-(5100, 200) and (100, -4800)-(100, 5200).
        /// </summary>
        private void AddCenterObstacles(Da box, DXO obstacles, DX centers) {
            Df f = centers.H();
            while (f.L) {
                DR center = (DR)f.N;
                double distance = H(box, center);
                if (distance < 500.0) {
                    obstacles.Add(new NVr(new DR(center.S - 5000.0, center.J), new DR(center.S + 5000.0, center.J), eC.De(distance)));
                    obstacles.Add(new NVr(new DR(center.S, center.J - 5000.0), new DR(center.S, center.J + 5000.0), eC.De(distance)));
                }
                f.h();
            }
        }

        /// <summary>
        /// Sorts the NVV objects in p with SpannerComparer: line count first, then priority K.
        /// </summary>
        internal void b(DX p) {
            p.y(new SpannerComparer());
        }

        /// <summary>
        /// Returns 0 when p.E accepts the point. Otherwise it folds W over the four box sides into
        /// v, starting from double.MaxValue, with the last step through Math.Min. The corner r is
        /// (c_, D), s is r offset by Dy.D in J, t is s offset by Dy.L in S, and u is t brought back
        /// to r's J.
        /// </summary>
        internal static double H(Da p, DR q) {
            if (p.E(q.S, q.J)) {
                return 0.0d;
            }
            DR r = new DR(p.c_, p.D);
            DR s = new DR(r.S, r.J + ((Dy)p).D);
            DR t = new DR(s.S + ((Dy)p).L, s.J);
            DR u = new DR(t.S, r.J);
            double v = double.MaxValue;
            DH w = new DH(r, s);
            v = DXH.S(v, W(w, q), '£', 166);
            DH x = new DH(u, t);
            v = DXH.S(v, W(x, q), '¢', 167);
            DH y = new DH(r, u);
            v = DXH.S(v, W(y, q), 'ʢ', 679);
            DH z = new DH(s, t);
            v = System.Math.Min(v, W(z, q));
            return v;
        }

        /// <summary>
        /// Shifts p so its current center lies on each spanner line. It uses the line's original
        /// segment in drawing coordinates, not the snapped cell copy. A vertical original (equal a_
        /// at both ends) sets the x shift and any other sets the y shift; a center x of 130 and a
        /// vertical original at 150 moves p by (20, 0). The center s is computed once, so a
        /// crossing's two shifts both refer to the starting center.
        /// </summary>
        private void AlignToSpanner(NVM p, NVV q) {
            Da r = p.d();
            DR s = new DR(r.cy + 0.5 * r.dn, r.N + 0.5 * r.dr);
            if (!q.L.E) {
                Df af;
                for (af = q.L.H(); af.L; af.h()) {
                    NVr line = (NVr)af.N;
                    DH original = line.b();
                    if (original.L.a_ == original.D.a_) {
                        p.E(original.L.a_ - s.a_, 0.0d);
                    } else {
                        p.E(0.0d, original.L.b_ - s.b_);
                    }
                }
            }
        }

        /// <summary>
        /// Translates so the segment starts at the origin. A positive dot product with the
        /// direction puts the projection past the start, so the vector is re-measured from the end.
        /// A second positive dot product puts it between the ends, and res, the squared projection,
        /// is removed. Example, segment (0,0)-(10,0): point (5,3) gives res 25 and sqDist 9; (-4,3)
        /// gives 25 from the start; (14,3) gives 25 from the end. Negative rounding results return
        /// 0 before aL.S.
        /// </summary>
        internal static double W(DH p, DR q) {
            double a1 = p.L.S;
            double a2 = p.D.S;
            double b1 = p.L.J;
            double b2 = p.D.J;
            double px = q.a_;
            double py = q.b_;

            a2 -= a1;
            b2 -= b1;
            px -= a1;
            py -= b1;

            double res = 0.0d;
            double len = px*a2+py*b2;
            if(len > 0.0d) {
                px = a2-px;
                py = b2-py;
                len = px*a2+py*b2;
                if(len > 0.0d)
                    res = len*len/(a2*a2+b2*b2);
            }
            double sqDist = px*px+py*py - res;
            if (sqDist < 0.0d) {
                return 0.0d;
            }
            return aL.S(sqDist, 795, 895);
        }

        /// <summary>
        /// Both N loops and both NVy ring loops poll this, so a call can end with components left
        /// where they were.
        /// </summary>
        internal bool H() {
            return eC.L()-startTime < timeLimit;
        }

        /// <summary>
        /// Derives a lower bound for gridSize from the box of all other components plus this
        /// component's own width and height. scaleWidth and scaleHeight are those extents. The
        /// result is Math.Floor of the larger of 5 * utility plus each extent divided by
        /// maxRasterSize.
        /// </summary>
        private int GetMinimumGridSize(NVM p) {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            // compute the bounding box of all other components
            Df it = S.H();
            while (it.L) {
                NVM f = (NVM) it.N;
                // The component being placed is left out of the box; its size is added to both
                // extents below instead.
                if (f == (object)p) {
                    it.h();
                    continue;
                }
                Da fb = f.d();
                minX = DXH.S(minX, fb.cy, 'ˊ', 719);
                minY = DXH.S(minY, fb.N, '͞', 859);
                maxX = PR.x(maxX, fb.cy + fb.dn, 703, 729);
                maxY = PR.x(maxY, fb.N + fb.dr, 984, 958);
                it.h();
            }
            Da pBox = p.d();
            double scaleWidth = maxX - minX + pBox.dn;
            double scaleHeight = maxY - minY + pBox.dr;
            double utility = PR.x(scaleWidth/maxRasterSize, scaleHeight/maxRasterSize, 220, 186);
            return eC.De(System.Math.Floor(System.Math.Max(5d*utility + scaleWidth / maxRasterSize,
                                                           5d*utility + scaleHeight/maxRasterSize)));
        }

        /// <summary>
        /// Searches for a position where the component's center lies on one of r's lines, or on a
        /// crossing of two, with the spot free of the other components. On success p has already
        /// been shifted by the raster offset and the NVV is returned. Null comes back when the
        /// tangle check gives up or no line position fits.
        /// </summary>
        private NVV FindSpanner(NVM p, DXM q, DXO r, bool s) {
            Da t = p.d();
            double oldGridSize = gridSize;
            if (adaptiveGridSize) {
                // Padded area over 150, through aL.S and rounding helpers: a 100 x 50 box with
                // clearance 15 gives 130 * 80 / 150 ≈ 69.3 before aL.S.
                gridSize = eC.De(DKX.NFt.H(aL.S((((Dy)t).D+2*clearance)*(((Dy)t).L+2*clearance)/150d, 847, 811), 464, 'ǝ'));
            }
            // Whatever the adaptive step chose, the value is then combined with GetMinimumGridSize
            // through PR.x.
            gridSize = PR.x(gridSize, GetMinimumGridSize(p), 160, 198);
            if (q != null) {
                // q.L receives the box and cell size before q.L() and q.r are read. Unless strict
                // or q.r holds, a true q.L() ends the search without a spanner.
                q.L(t, gridSize);
                if (!strict && !q.r && q.L()) {
                    return null;
                }
            }
            DR channelCenter = new DR(t.cy + 0.5*t.dn, t.N + 0.5*t.dr);
            // Unlike PlaceComponent, obstacles are not limited to the tangle box here.
            DX obstacles = CollectObstacles(null, p);
            NVy obstacleRaster = CreateRaster(obstacles, 0.0d);
            DX ownElements = CollectOwnElements(p);
            double distance = clearance;
            double extra = 0.0d;
            // With lines to align to and useSpanners on, the own raster is padded by one more
            // gridSize on top of clearance.
            if (!r.E && useSpanners) {
                extra = gridSize;
            }
            NVy ownRaster = CreateRaster(ownElements, distance + extra);
            // Center in cells: drawing coordinates divided by the same gridSize that both rasters
            // were built with.
            int centerX = eC.De(Pn.I(channelCenter.S/gridSize, 370, 'Ē'));
            int centerY = eC.De(Pn.I(channelCenter.J/gridSize, 503, 'Ɨ'));
            // The ring step comes from searchStep / gridSize, which is 1 with the defaults 10 and
            // 10, combined with 1 through PR.x.
            int step = eC.De(PR.x(1d, DKX.NFt.H(searchStep/gridSize, 564, 'ȹ'), 325, 291));
            int radius = GetSearchRadius(q);
            DX[] lines = CollectLines(radius, r, centerX, centerY);
            DX crossings = ComputeCrossings(lines[1]);
            bool checkClearance;
            // Overlap counting scores each tried offset by shared cells instead of a yes/no test.
            // It is off in strict or restricted-tangle mode, always on for own rasters under 150
            // cells (10 x 12 = 120 qualifies), and otherwise follows adaptiveGridSize.
            if (strict || (q != null && q.r)) {
                checkClearance = false;
            } else if (ownRaster.X*ownRaster.T < 150) {
                checkClearance = true;
            } else {
                checkClearance = adaptiveGridSize;
            }
            // lines[0] are the candidate lines within the radius; the crossings come from
            // lines[1], the lines near the center.
            NVV spanner = ownRaster.Q(obstacleRaster, centerX, centerY, step, radius, checkClearance, q, lines[0], crossings, s);
            if (spanner != null) {
                // A and cqp hold the raster's total cell shift, including the initial centering by
                // K, so multiplying by gridSize gives the drawing offset.
                p.E(ownRaster.H()*gridSize, ownRaster.M()*gridSize);
            }
            if (adaptiveGridSize) {
                gridSize = oldGridSize;
            }
            return spanner;
        }

        /// <summary>
        /// Splits the axis-parallel segments of q into two sets, both snapped to cells by J. Index
        /// 0 holds lines whose cell box meets the square of half side p around (r, s). Index 1
        /// holds those meeting the square of half side snapDistance / gridSize. A segment that is
        /// neither vertical nor horizontal throws.
        /// </summary>
        private DX[] CollectLines(int p, DXO q, int r, int s) {
            DX[] t = new DX[2];
            t[0] = new DX();
            t[1] = new DX();
            // The counter is raised before the test, so per orientation only the first 99 segments
            // pass count < 100 and the 100th and later are dropped.
            int horizontalCount = 0;
            int verticalCount = 0;
            ez it = ((KL)q).O();
            while (it.L) {
                DH f = (DH)it.e();
                bool accepted;
                if (f.L.a_ == f.D.a_) {
                    verticalCount++;
                    accepted = verticalCount < 100;
                } else if (f.L.b_ == f.D.b_) {
                    horizontalCount++;
                    accepted = horizontalCount < 100;
                } else {
                    throw new System.Exception("found non horizontal/vertical line segment!");
                }
                if (!accepted) {
                    continue;
                }
                // Later tests work on the snapped cell coordinates, not the drawing coordinates.
                NVr lin = J(f, gridSize);
                double minX = DXH.S(lin.L.S, lin.D.S, '¯', 170);
                double maxX = PR.x(lin.L.S, lin.D.S, 703, 729);
                double minY = DXH.S(lin.L.J, lin.D.J, 'B', 71);
                double maxY = PR.x(lin.L.J, lin.D.J, 932, 962);
                // lines within the search radius are candidates for spanners
                if (p >= 2147483647
                    || !(r - p > maxX || r + p < minX || s - p > maxY || s + p < minY)) {
                    t[0].Add(lin);
                }
                // lines near the center are used to compute crossings
                double near = Pn.I((snapDistance / gridSize), 418, 'ǂ');
                if (!(r - near > maxX || r + near < minX || s - near > maxY || s + near < minY)) {
                    t[1].Add(lin);
                }
            }
            return t;
        }

        /// <summary>
        /// Hands the lines and an NVO to DC.L and returns what NVO.f stored there.
        /// </summary>
        private DX ComputeCrossings(DX p) {
            NVO collector = new NVO();
            DC.L(p, collector);
            return collector.a();
        }

        /// <summary>
        /// Finds a cell offset where the component's raster meets no marked cell of the other
        /// components, searching rings around its center, and shifts p by it. Returns whether p was
        /// moved; a tangle that gives up early yields false with no search.
        /// </summary>
        private bool PlaceComponent(NVM p, DXM q) {
            double oldGridSize = gridSize;
            Da box = p.d();
            if (adaptiveGridSize) {
                gridSize = eC.De(DKX.NFt.H(aL.S(((((Dy)box).D+2*clearance) * (((Dy)box).L+2*clearance))/150d, 561, 597), 491, 'Ǧ'));
            }
            gridSize = System.Math.Max(gridSize, (double)GetMinimumGridSize(p));
            if (q != null) {
                q.L(box, gridSize);
                if (!strict && !q.r && q.L()) {
                    return false;
                }
            }
            DR center = new DR(box.cy + 0.5d*box.dn, box.N + 0.5d*box.dr);
            // With a tangle, only elements that GC reports as meeting the tangle box are
            // rasterized as obstacles.
            DX obstacles = CollectObstacles(q, p);
            NVy obstacleRaster = CreateRaster(obstacles, 0.0d);
            DX ownElements = CollectOwnElements(p);
            // Padded by clearance alone; the extra gridSize used in FindSpanner does not apply
            // here.
            NVy ownRaster = CreateRaster(ownElements, clearance);
            int centerX = eC.De(Pn.I(center.S/gridSize, 946, 'ϒ'));
            int centerY = eC.De(Pn.I(center.J/gridSize, 406, 'Ƕ'));
            int step = eC.De(PR.x(1d, DKX.NFt.H(searchStep/gridSize, 885, '\u0378'), 431, 457));
            int radius = GetSearchRadius(q);
            bool checkClearance;
            if (strict || (q != null && q.r)) {
                checkClearance = false;
            } else if (ownRaster.X*ownRaster.T >= 150) {
                checkClearance = adaptiveGridSize;
            } else {
                checkClearance = true;
            }
            // False for a free spot found at radius 0, so p moves only when the search left its
            // start or used the least-overlap fallback.
            bool placed = ownRaster.Q(obstacleRaster, centerX, centerY, step, radius, q, checkClearance);
            if (placed) {
                p.E(ownRaster.H()*gridSize, ownRaster.M()*gridSize);
            } else if (q != null && (strict || q.r)) {
                // retry without the restrictions of the tangle
                radius = GetSearchRadius((DXM)null);
                // The retry drops the tangle limit from the radius and takes obstacles from all
                // other components without the box filter.
                obstacles = CollectObstacles(null, p);
                obstacleRaster = CreateRaster(obstacles, 0.0d);
                // q.a(false) is in effect only for this one search and set back to true right
                // after; the retry passes false for clearance counting, so only a fully free spot
                // counts.
                q.a(false);
                placed = ownRaster.Q(obstacleRaster, centerX, centerY, step, radius, q, false);
                q.a(true);
                if (placed) {
                    p.E(ownRaster.H()*gridSize, ownRaster.M()*gridSize);
                }
            }
            // Without adaptive sizing, the value raised by Math.Max above stays in gridSize for
            // later components.
            if (adaptiveGridSize) {
                gridSize = oldGridSize;
            }
            return placed;
        }

        /// <summary>
        /// Returns an NVr whose ends are p's ends divided by cell size q, with p kept as original
        /// so AlignToSpanner can use exact drawing coordinates. The priority is copied from an NVr
        /// input and is 100 for any other DH. Example: q 10 with ends (25, 40) and (25, 95) passes
        /// 2.5, 4, 2.5 and 9.5 to Pn.I.
        /// </summary>
        internal static NVr J(DH p, double q) {
            int prio = (p is NVr) ? ((NVr)p).a() : 100;
            DR start = p.L;
            DR end = p.D;
            DR newStart = new DR((double)eC.De(Pn.I(start.S / q, 813, '͍')), (double)eC.De(Pn.I(start.J / q, 99, '\u0003')));
            DR newEnd = new DR((double)eC.De(Pn.I(end.S / q, 572, 'ɜ')), (double)eC.De(Pn.I(end.J / q, 116, '\u0014')));
            return new NVr(newStart, newEnd, prio, p);
        }

        /// <summary>
        /// Gathers the NVG elements of every component other than q in S, fixed ones included.
        /// Labels are kept unless b(), kind 1 unless g(), and kind 0 unless o(). With a tangle p,
        /// an element is kept only if GC reports it meets the tangle box O.
        /// </summary>
        private DX CollectObstacles(DXM p, NVM q) {
            DX b2 = new DX();
            Da tangleBox = p != null ? p.O : null;
            Df i = S.H();
            while (i.L) {
                NVM component = (NVM)i.N;
                if (component != q) {
                    Df e = component.c().H();
                    while (e.L) {
                        NVG f = (NVG)e.N;
                        bool include;
                        // A label under excludeLabels falls through to the later tests and fails
                        // both, since its kind is 2 or 3.
                        if (!b() && f.a()) {
                            include = true;
                        } else if (!g() && f.q == 1) {
                            include = true;
                        } else {
                            include = !o() && f.q == 0;
                        }
                        if (include && (tangleBox == null || f.GC(tangleBox))) {
                            b2.Add(f);
                        }
                        e.h();
                    }
                }
                i.h();
            }
            return b2;
        }

        /// <summary>
        /// The same kind filter as CollectObstacles, applied to p's own elements with no box
        /// filter.
        /// </summary>
        private DX CollectOwnElements(NVM p) {
            DX el = new DX();
            Df i;
            for (i = p.c().H(); i.L; i.h()) {
                NVG f = (NVG)i.N;
                if (!b() && f.a()) {
                    el.Add(f);
                } else if (!g() && f.q == 1) {
                    el.Add(f);
                } else if (!o() && f.q == 0) {
                    el.Add(f);
                }
            }
            return el;
        }

        /// <summary>
        /// Builds an NVy over elements p in cells of gridSize, in two passes: one finds the cell
        /// bounds, the other marks cells. Kind 1 marks along each path segment through N. Kind 0,
        /// when margin q is positive, marks its box grown by q on every side. Labels, and kind 0
        /// when q is 0, mark their plain box.
        /// </summary>
        private NVy CreateRaster(DX p, double q) {
            int minX = 2147483647;
            int maxX = -2147483648;
            int minY = 2147483647;
            int maxY = -2147483648;
            Ds.Nt su = new Ds.Nt();
            Df hn = p.H();
            while (hn.L) {
                NVG f = (NVG) hn.N;
                if (f.q == 1) {
                    eT path = graph.Uk((Dz)f.F);
                    DO s2 = path.Q();
                    while (s2.L) {
                        DH u2 = s2.a;
                        // Edge bounds come from the endpoints of each path segment.
                        minX = Tv.Nqr.s(minX, eC.De(Pn.I(u2.L.S/gridSize, 870, '̆')), 'φ', 928);
                        maxX = Tv.Nqr.s(maxX, eC.De(Pn.I(u2.L.S/gridSize, 579, 'ȣ')), 'ͩ', 782);
                        minY = Tv.Nqr.s(minY, eC.De(Pn.I(u2.L.J/gridSize, 237, '\u008D')), 'o', 9);
                        maxY = Tv.Nqr.s(maxY, eC.De(Pn.I(u2.L.J/gridSize, 252, '\u009C')), '\u000F', 104);
                        minX = Tv.Nqr.s(minX, eC.De(Pn.I(u2.D.S/gridSize, 381, 'ĝ')), 'ľ', 344);
                        maxX = Tv.Nqr.s(maxX, eC.De(Pn.I(u2.D.S/gridSize, 592, 'Ȱ')), 'ň', 303);
                        minY = Tv.Nqr.s(minY, eC.De(Pn.I(u2.D.J/gridSize, 9, 'i')), 'ʬ', 714);
                        maxY = Tv.Nqr.s(maxY, eC.De(Pn.I(u2.D.J/gridSize, 646, '˦')), 'Ƀ', 548);
                        s2.h();
                    }
                } else if (q > 0.0d && f.q == 0) {
                    Da box0 = f.BoundingBox;
                    su.p(box0.c_ - q, box0.D - q, ((Dy)box0).L + 2.0*q, ((Dy)box0).D + 2.0*q);
                    minX = Tv.Nqr.s(eC.De(Pn.I(su.bt/gridSize, 826, '͚')), minX, 'Ǌ', 428);
                    minY = Tv.Nqr.s(eC.De(Pn.I(su.bv/gridSize, 786, 'Ͳ')), minY, 'γ', 981);
                    maxX = Tv.Nqr.s(eC.De(Pn.I((su.bt+su.cg)/gridSize, 543, 'ɿ')), maxX, 'ë', 140);
                    maxY = System.Math.Max(eC.De(Pn.I((su.bv+su.ch)/gridSize, 846, '̮')), maxY);
                } else {
                    Da u0 = f.BoundingBox;
                    su.p(u0.c_, u0.D, ((Dy)u0).L, ((Dy)u0).D);
                    minX = Tv.Nqr.s(eC.De(Pn.I(su.bt/gridSize, 226, '\u0082')), minX, 'Ŗ', 304);
                    minY = Tv.Nqr.s(eC.De(Pn.I(su.bv/gridSize, 848, '̰')), minY, 'ħ', 321);
                    maxX = Tv.Nqr.s(eC.De(Pn.I((su.bt+su.cg)/gridSize, 560, 'ɐ')), maxX, '˛', 700);
                    maxY = Tv.Nqr.s(eC.De(Pn.I((su.bv+su.ch)/gridSize, 693, '˕')), maxY, 'Ǯ', 393);
                }
                hn.h();
            }
            // Two spare cells on each side. NVy.r throws for any cell outside the raster, so every
            // cell marked below must fall within these bounds.
            minX -= 2;
            minY -= 2;
            maxX += 2;
            maxY += 2;
            // Origin (minX, minY), X = maxX - minX cells per row, T = maxY - minY rows.
            NVy raster = new NVy(this, minX, minY, maxX - minX, maxY - minY);
            Df lq = p.H();
            while (lq.L) {
                NVG f = (NVG) lq.N;
                if (f.q == 1) {
                    eT path = graph.Uk((Dz)f.F);
                    DO s2 = path.Q();
                    while (s2.L) {
                        DH ss = s2.a;
                        N(raster, ss.L.S, ss.L.J, ss.D.S, ss.D.J, gridSize);
                        s2.h();
                    }
                } else if (q > 0.0d && f.q == 0) {
                    Da box0 = f.BoundingBox;
                    su.p(box0.c_ - q, box0.D - q, ((Dy)box0).L + 2.0d * q, ((Dy)box0).D + 2.0d * q);
                    // Example: with gridSize 10 and a grown box at x 85, y 85 of size 60 x 50, the
                    // call is raster.Q(8, 8, 15, 14), marking rows 8 to 13.
                    raster.Q(eC.De(System.Math.Floor(su.bt / gridSize)), eC.De(System.Math.Floor(su.bv / gridSize)), 1 + eC.De(System.Math.Floor((su.bt + su.cg) / gridSize)), 1 + eC.De(System.Math.Floor((su.bv + su.ch) / gridSize)));
                } else {
                    Da u0 = f.BoundingBox;
                    su.p(u0.c_, u0.D, ((Dy)u0).L, ((Dy)u0).D);
                    raster.Q(eC.De(Pn.I(su.bt / gridSize, 388, 'Ǥ')), eC.De(Pn.I(su.bv / gridSize, 278, 'Ŷ')), 1 + eC.De(Pn.I((su.bt + su.cg) / gridSize, 463, 'Ư')), 1 + eC.De(Pn.I((su.bv + su.ch) / gridSize, 812, '͌')));
                }
                lq.h();
            }
            // Gap filling runs after all marks, since it works from the marked extent of every row
            // and column.
            if (!skipGapFilling) {
                raster.E();
            }
            return raster;
        }

        /// <summary>
        /// Marks the raster cells that are crossed by the line segment from (q, r) to (s, t).
        /// </summary>
        internal static void N(NVy raster, double x1, double y1, double x2, double y2, double q) {
            double dx = x2 - x1;
            double dy = y2 - y1;
            // Below this tolerance dx counts as zero, so a nearly vertical segment is marked as
            // one column. It starts at 0.1 and, for cell sizes above 1, shrinks tenfold per
            // decimal digit of digits: 3 gives 0.01 and 12 gives 0.001. It is then combined with
            // 1e-05 through DXH.S.
            double xTolerance = 0.1d;
            if (q > 1) {
                int digits = 1 + eC.De(eC.H(q));
                while (digits > 0) {
                    xTolerance /= 10d;
                    digits /= 10;
                }
            }
            xTolerance = DXH.S(xTolerance, 1e-05, 'þ', 251);
            // Same derivation for dy and the horizontal case.
            double yTolerance = 0.1d;
            if (q > 1) {
                int digits = 1 + eC.De(eC.H(q));
                while (digits > 0) {
                    yTolerance /= 10d;
                    digits /= 10;
                }
            }
            yTolerance = DXH.S(yTolerance, 1e-05, '\u0087', 130);
            // End cells of the segment; columns and rows are the signed cell spans between them.
            int startX = eC.De(Pn.I(x1 / q, 380, 'Ĝ'));
            int startY = eC.De(Pn.I(y1 / q, 88, '8'));
            int endX = eC.De(Pn.I(x2 / q, 1009, 'Α'));
            int endY = eC.De(Pn.I(y2 / q, 212, '´'));
            int columns = endX - startX;
            int rows = endY - startY;
            if (columns == 0 || DLP.NXB.b(dx, 949, 954) < xTolerance) {
                // vertical segment
                raster.Q(startX, Tv.Nqr.s(startY, endY, 'â', 132), startX + 1, Tv.Nqr.s(startY, endY, 'ƞ', 505) + 1);
                return;
            }
            if (rows == 0 || DLP.NXB.b(dy, 193, 206) < yTolerance) {
                // horizontal segment
                raster.Q(Tv.Nqr.s(startX, endX, 'ϼ', 922), startY, Tv.Nqr.s(startX, endX, 'Ł', 294) + 1, startY + 1);
                return;
            }

            // The axis with the larger change, as measured by DLP.NXB.b, is walked one cell at a
            // time so no step jumps a cell. In each step the cell where the segment enters and the
            // cell at the next cell border are both marked.
            if (DLP.NXB.b(dx, 969, 966) > DLP.NXB.b(dy, 585, 582)) {
                // iterate the columns and mark the rows crossed in each of them
                double slope = dy / dx;
                // Walks from the left end. Each column marks the row of its entry y and, if
                // different, the row at the next column border. After the loop, the last column
                // gets the row of the running y plus the end cell.
                if (startX <= endX) {
                    double y = y1;
                    double nextY = ((Pn.I(x1 / q, 549, 'Ʌ') + 1d) * q - x1) * slope + y1;
                    double step = q * slope;
                    for (int col = startX; col < endX; col++) {
                        int row = eC.De(Pn.I(y / q, 69, '%'));
                        int nextRow = eC.De(Pn.I(nextY / q, 591, 'ȯ'));
                        raster.r(col, row, true);
                        if (row != nextRow) {
                            raster.r(col, nextRow, true);
                        }
                        y = nextY;
                        nextY += step;
                    }
                    int lastRow = eC.De(Pn.I(y / q, 396, 'Ǭ'));
                    raster.r(endX, lastRow, true);
                    if (lastRow != endY) {
                        raster.r(endX, endY, true);
                    }
                } else {
                    // For a segment running the other way the walk starts from (x2, y2), so
                    // columns are always visited in increasing order.
                    double y = y2;
                    double nextY = ((Pn.I(x2 / q, 293, 'Ņ') + 1d) * q - x2) * slope + y2;
                    double step = q * slope;
                    for (int col = endX; col < startX; col++) {
                        int row = eC.De(Pn.I(y / q, 171, 'Ë'));
                        int nextRow = eC.De(Pn.I(nextY / q, 250, '\u009A'));
                        raster.r(col, row, true);
                        if (row != nextRow) {
                            raster.r(col, nextRow, true);
                        }
                        y = nextY;
                        nextY += step;
                    }
                    int lastRow = eC.De(Pn.I(y / q, 14, 'n'));
                    raster.r(startX, lastRow, true);
                    if (lastRow != startY) {
                        raster.r(startX, startY, true);
                    }
                }
            } else {
                // iterate the rows and mark the columns crossed in each of them
                double slope = dx / dy;
                if (startY <= endY) {
                    double x = x1;
                    // Example: q 10, y1 5, x1 5 and slope 13 / 30 give nextX = (10 - 5) * 0.433 +
                    // 5 ≈ 7.17 at the first row border, then 4.33 more per row.
                    double nextX = ((System.Math.Floor(y1 / q) + 1d) * q - y1) * slope + x1;
                    double step = q * slope;
                    for (int row = startY; row < endY; row++) {
                        int col = eC.De(Pn.I(x / q, 743, 'ʇ'));
                        int nextCol = eC.De(Pn.I(nextX / q, 976, 'ΰ'));
                        raster.r(col, row, true);
                        if (col != nextCol) {
                            raster.r(nextCol, row, true);
                        }
                        x = nextX;
                        nextX += step;
                    }
                    int lastCol = eC.De(Pn.I(x / q, 41, 'I'));
                    raster.r(lastCol, endY, true);
                    if (lastCol != endX) {
                        raster.r(endX, endY, true);
                    }
                } else {
                    // Walks from (x2, y2) when the segment's rows decrease, so rows are always
                    // visited in increasing order.
                    double x = x2;
                    double nextX = ((Pn.I(y2 / q, 65, '!') + 1d) * q - y2) * slope + x2;
                    double step = q * slope;
                    for (int row = endY; row < startY; row++) {
                        int col = eC.De(System.Math.Floor(x / q));
                        int nextCol = eC.De(System.Math.Floor(nextX / q));
                        raster.r(col, row, true);
                        if (col != nextCol) {
                            raster.r(nextCol, row, true);
                        }
                        x = nextX;
                        nextX += step;
                    }
                    int lastCol = eC.De(Pn.I(x / q, 537, 'ɹ'));
                    raster.r(lastCol, startY, true);
                    if (lastCol != startX) {
                        raster.r(startX, startY, true);
                    }
                }
            }
        }

        /// <summary>
        /// Pulls p toward tangle box O on each axis separately. When the box is smaller on that
        /// axis (Dy.L or Dy.D), the centers are matched. Otherwise the component moves just far
        /// enough to put its cy (or N) onto the box's, or its far edge cy + dn (or N + dr) onto the
        /// box's far edge. Example: box cy 100, dn 200 and component cy 80, dn 50 shift by 20 in x.
        /// </summary>
        private void AlignToTangle(NVM p, DXM q) {
            if (q == null || q.O == null || q.r) {
                return;
            }
            Da f = q.O;
            DR fCenter = new DR(f.cy + 0.5 * f.dn, f.N + 0.5 * f.dr);
            Da compBox = p.d();
            DR compCenter = new DR(compBox.cy + 0.5 * compBox.dn, compBox.N + 0.5 * compBox.dr);
            // No shift when f.l accepts compBox.
            if (f.l(compBox)) {
                return;
            }
            if (((Dy)f).L < ((Dy)compBox).L) {
                p.E(fCenter.S - compCenter.S, 0.0d);
            } else if (f.cy > compBox.cy) {
                p.E(f.cy - compBox.cy, 0.0d);
            } else if (f.cy + f.dn < compBox.cy + compBox.dn) {
                p.E(f.cy + f.dn - compBox.cy - compBox.dn, 0.0d);
            }
            if (((Dy)f).D < ((Dy)compBox).D) {
                p.E(0.0d, fCenter.J - compCenter.J);
            } else if (f.N > compBox.N) {
                p.E(0.0d, f.N - compBox.N);
            } else if (f.N + f.dr < compBox.N + compBox.dr) {
                p.E(0.0d, f.N + f.dr - compBox.N - compBox.dr);
            }
        }

        /// <summary>
        /// Line count goes to Dv.L with the two spanners in swapped order, then priority K in
        /// forward order; the same criteria as NVP without its distance step.
        /// </summary>
        private sealed class SpannerComparer : IComparer {
            public SpannerComparer() {
            }

            public int Compare(object p, object q) {
                int r = Dv.L(((NVV)q).L.c, ((NVV)p).L.c);
                if (r != 0) {
                    return r;
                }
                return Dv.L(((NVV)p).K, ((NVV)q).K);
            }
        }

        internal sealed partial class NVV {
            /// <summary>
            /// N and W are the position in cell coordinates, taken through eC.De. K is the
            /// priority: one line's for a position on a line, the sum of both for a crossing.
            /// </summary>
            internal readonly int N;
            internal readonly int W;
            internal readonly int K;

            /// <summary>
            /// L holds the lines the position lies on, one for a line hit or two for a crossing;
            /// the public constructors fill it.
            /// </summary>
            private NVV(DR p, int q) {
                N = eC.De(p.S);
                W = eC.De(p.J);
                K = q;
                L = new DX();
            }

            internal NVV(DR p, int q, NVr r) : this(p, q) {
                L.Add(r);
            }

            internal NVV(DR p, int q, NVr r, NVr s) : this(p, q) {
                L.Add(r);
                L.Add(s);
            }
        }

        /// <summary>
        /// A segment carrying an integer priority and, when made by J, the unsnapped DH it came
        /// from. Equality and hashing use the priority and both ends but ignore original.
        /// </summary>
        internal sealed class NVr : DH {
            private readonly int priority;
            private readonly DH original;

            internal  NVr(DR p, DR r, int s) : base(p, r) {
                original = null;
                priority = s;
            }

            internal  NVr(DR p, DR r, int s, DH t) : base(p, r) {
                priority = s;
                original = t;
            }

            public override bool IsHorizontal {
                get {
                    return L.J == D.J;
                }
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public int a() {
                return this.priority;
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public DH b() {
                return this.original;
            }

            public override string ToString() {
                return DLP.NXB.n(new object[] {
                    L, 
                    " ", 
                    D, 
                    " priority: ", 
                    this.priority}, 610, 621);
            }

            public override bool Equals(object p) {
                if (this == p) {
                    return true;
                }
                if (p == null) {
                    return false;
                }

                if (DLP.NXB.M<object>(this, 934, 937) == p.GetType()) {
                    var other = (NVr)p;
                    if (priority == other.priority && Dnv.e<object, object>(L, other.L, 561, 'ȷ') &&
                        Dnv.e<object, object>(D, other.D, 924, 'Κ')) {
                        return true;
                    }
                }
                return false;
            }

            public override int GetHashCode() {
                // Mixes priority and both endpoints with factor 31, the same fields that Equals
                // compares.
                int hash = priority;
                hash = 31 * hash + GT.cO.p<object>(L, 'Ƚ', 'Ȁ');
                hash = 31 * hash + GT.cO.p<object>(D, 'ƽ', 'ƀ');
                return hash;
            }

            internal static readonly IComparer h = new LineComparer();
        }

        internal sealed class NVP : System.Collections.IComparer, Dv.NG {
            private DR reference;
            private readonly DXs owner;
            /// <summary>
            /// Without a reference point both distances are 0, so ordering falls through to line
            /// count and priority; NVy sorts the line hits of one ring this way.
            /// </summary>
            internal NVP(DXs p) {
                this.owner = p;
                reference = null;
            }

            internal NVP(DXs p, double q, double r) {
                this.owner = p;
                reference = new DR(q, r);
            }

            /// <summary>
            /// Compares two spanners by their distance to the reference point, 
            /// then by the number of their lines, then by their priority.
            /// </summary>
            public int Compare(object p, object q) {
                // Bucket width in cells for 50 drawing units. With gridSize 10 it is 5, so
                // spanners whose distances over 5 map to the same value through Pn.I are then
                // compared by line count.
                double r = 50.0d / this.owner.gridSize;

                NVV pView = (NVV) p;
                NVV qView = (NVV) q;
                double pDist;
                if (reference != null) {
                    pDist = DR.a(reference.S, reference.J, pView.N, pView.W);
                } else {
                    pDist = 0.0d;
                }
                double qDist;
                if (reference != null) {
                    qDist = DR.a(reference.S, reference.J, qView.N, qView.W);
                } else {
                    qDist = 0.0d;
                }
                // first sort by distance to the reference point
                int pInt = eC.De(Pn.I(pDist / r, 697, '˙'));
                int qInt = eC.De(Pn.I(qDist / r, 830, '͞'));
                if (pInt > qInt)
                    return 1;
                if (pInt < qInt)
                    return -1;
                // then sort by number of lines
                int compRes = Dv.L(((NVV)q).L.c, ((NVV)p).L.c);
                if (compRes != 0) {
                    return compRes;
                }
                // then sort by priority
                return Dv.L(((NVV)p).K, ((NVV)q).K);
            }
        }

        internal sealed partial class NVO : DC.NV {
            /// <summary>
            /// Each crossing that DH.L finds becomes an NVV with the summed priority of both lines,
            /// 100 + 100 = 200 for two lines snapped from plain segments.
            /// </summary>
            public void f(object p, object q) {
                NVr first = (NVr)p;
                NVr second = (NVr)q;
                int priority = first.a() + second.a();
                DR crossing = DH.L(first, second);
                if (crossing != null) {
                    e.Add(new NVV(crossing, priority, first, second));
                }
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public DX a() {
                return e;
            }

            public NVO() {
                e = new DX();
            }
        }

        /// <summary>
        /// Lines with k set come before lines without; then ascending priority, and 0 when both
        /// tie.
        /// </summary>
        private sealed class LineComparer : IComparer {
            public int Compare(object p, object q) {
                NVr pLine = (NVr)p;
                NVr qLine = (NVr)q;
                if (pLine.k && !qLine.k) {
                    return -1;
                }
                if (!pLine.k && qLine.k) {
                    return 1;
                }
                int pPrio = pLine.a();
                int qPrio = qLine.a();
                if (pPrio < qPrio) {
                    return -1;
                }
                if (pPrio > qPrio) {
                    return 1;
                }
                return 0;
            }
        }

        internal sealed partial class NVM {
            /// <summary>
            /// Fixed components are never placed by either N and only act as obstacles for the
            /// others.
            /// </summary>
            private bool isFixed;
            private object id;
            private readonly DXs owner;

            /// <summary>
            /// r is the node set; t, when non-null, decides through t.q which edges are kept. The
            /// node table is filled before F runs, because F keeps an edge only if both of its end
            /// nodes are in it.
            /// </summary>
            internal NVM(DXs p, object q, eK r, bool s, Db t) {
                owner = p;
                id = q;
                x = r;
                isFixed = s;
                eX nodeSet = Kw.I();
                eR nodeIt = r.H();
                while(nodeIt.L) {
                    eP node = nodeIt.A;
                    nodeSet.C(node, true);
                    nodeIt.h();
                }
                F(nodeSet, t);
            }

            /// <summary>
            /// Fills n with one kind-0 NVG per node. Then, for each distinct edge touching those
            /// nodes, it adds one kind-1 NVG and one kind-3 NVG per label from owner.graph.OG, but
            /// only when edge.c and edge.J are both in p and q is null or accepts the edge.
            /// seenEdges keeps an edge shared by two member nodes from being examined twice.
            /// </summary>
            private void F(Db p, Db q) {
                n = new DX();
                eM edges = new eM();
                eL seenEdges = Kw.H();
                eR nodeIt = x.H();
                while (nodeIt.L) {
                    eP node = nodeIt.A;
                    eD edgeIt = node.a();
                    while (edgeIt.L) {
                        Dz edge = edgeIt.h;
                        if (!seenEdges.q(edge)) {
                            edges.Add(edge);
                            seenEdges.C(edge, true);
                        }
                        ((Df)edgeIt).h();
                    }
                    NVG nodeElement = new NVG(owner, node, node, 0);
                    n.Add(nodeElement);
                    nodeIt.h();
                }
                eD candidates = edges.c();
                while (candidates.L) {
                    Dz edge = candidates.h;
                    if ((q == null || q.q(edge)) && p.q(edge.c) && p.q(edge.J)) {
                        NVG edgeElement = new NVG(owner, edge, edge, 1);
                        n.Add(edgeElement);
                        qC[] labels = owner.graph.OG(edge);
                        for (int i = 0; i < labels.Length; i++) {
                            NVG labelElement = new NVG(owner, labels[i], edge, 3);
                            n.Add(labelElement);
                        }
                    }
                    ((Df)candidates).h();
                }
            }

            public void E(double p, double q) {
                // The offset is part of the loop condition, so (0, 0) touches no element at all.
                for (Df it = n.H(); (p != 0.0d || q != 0.0d) && it.L;) {
                    NVG element = (NVG) it.N;
                    element.K(p, q);
                    it.h();
                }
            }

            /// <summary>
            /// Recomputed on every call from the current element boxes, labels included.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName()]
            public Da d() {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                Df it = n.H();
                while (it.L) {
                    NVG element = (NVG) it.N;
                    Da box = element.BoundingBox;
                    minX = DXH.S(minX, box.cy, 'ņ', 323);
                    minY = DXH.S(minY, box.N, '¼', 185);
                    maxX = PR.x(maxX, box.cy + box.dn, 300, 330);
                    maxY = PR.x(maxY, box.N + box.dr, 854, 816);
                    it.h();
                }
                return new Da(minX, minY, maxX-minX, maxY-minY);
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public object a() {
                return id;
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public bool b() {
                return isFixed;
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public eK e() {
                return x;
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public DX c() {
                return n;
            }
        }

        /// <summary>
        /// q is the element kind: 0 holds an eP in F, 1 holds a Dz, 3 a qC with its Dz in D, and 2
        /// a ue with its eP in D; a() is true for 2 and 3.
        /// </summary>
        internal sealed class NVG : Dw {
            internal sbyte q;
            internal object F;
            internal object D;
            private readonly DXs owner;
            internal NVG(DXs p, object r, object s, sbyte t) {
                owner = p;
                F = r;
                D = s;
                q = t;
            }

            [System.Runtime.CompilerServices.SpecialName()]
            public bool a() {
                return (this.q == 2) || (this.q == 3);
            }

            /// <summary>
            /// Kind 1 rebuilds F's point list shifted by (p, r) and hands it to graph.j. Kind 0
            /// reads F's point from graph.F and passes it shifted to graph.t. Kinds 2 and 3 have no
            /// case and are left unchanged.
            /// </summary>
            public void K(double p, double r) {
                switch(q) {
                    case 1: {
                        eT path = owner.graph.Up((Dz)F);
                        DX l = new DX();
                        DT points = path.s();
                        while (points.L) {
                            DR s = points.c;
                            l.Add(new DR(s.S + p, s.J + r));
                            points.h();
                        }
                        owner.graph.j((Dz)F, l);
                    } break; 
                    case 0: {
                        DR t = owner.graph.F((eP)F);
                        owner.graph.t((eP)F, new DR(t.S + p, t.J + r));
                    } break;
                }
            }

            public Da BoundingBox {
            	get {
                    switch(q) {
                        case 1: {
                            double minX = double.MaxValue;
                            double minY = double.MaxValue;
                            double maxX = double.MinValue;
                            double maxY = double.MinValue;
                            eT path = owner.graph.Uk((Dz)F);
                            DT points = path.s();
                            while (points.L) {
                                DR point = points.c;
                                minX = DXH.S(minX, point.S, '͙', 860);
                                minY = DXH.S(minY, point.J, 'N', 75);
                                maxX = PR.x(maxX, point.S, 179, 213);
                                maxY = PR.x(maxY, point.J, 1010, 916);
                                points.h();
                            }
                            return new Da(minX, minY, maxX - minX, maxY - minY);
                        }
                        case 3: {
                            Dz edge = (Dz)D;
                            qC label = (qC)F;
                            eG geometry = label.f.e(label.N.h, owner.graph.OC(edge), owner.graph.Oh(edge.c), owner.graph.Oh(edge.J), label.L);
                            return geometry.m;
                        }
                        case 2: {
                            eP node = (eP)D;
                            ue label = (ue)F;
                            eG geometry = label.h.f(label.N.h, owner.graph.Oh(node), label.L);
                            return geometry.m;
                        }
                    }

                    // Kind 0, and any kind without a case above, takes its box from
                    // owner.graph.Oh(F).
                    RR bounds = owner.graph.Oh(F);
                    return new Da(bounds.A, bounds.L, bounds.h, bounds.N);
                }
            }

            /// <summary>
            /// Kind 1 tests each path segment against p with DH.x and stops at the first hit; other
            /// kinds compare their BoundingBox with p through Da.G.
            /// </summary>
            public bool GC(Da p) {
                if (q == 1) {
                    eT path = owner.graph.Uk((Dz)F);
                    DO s2 = path.Q();
                    while (s2.L) {
                        DH s = s2.a;
                        if (s.x(p)) {
                            return true;
                        }
                        s2.h();
                    }
                    return false;
                }
                return Da.G(p, BoundingBox);
            }
        }

        internal sealed class NVy {
            internal int X;
            internal int T;
            internal int cqo;
            internal int m;
            /// <summary>
            /// A and cqp sum every shift applied since construction, in cells; callers multiply
            /// them by gridSize to move the elements.
            /// </summary>
            internal int A;
            internal int cqp;
            /// <summary>
            /// One bit per cell in row-major order: cell (col, row) is bit (row - m) * X + (col -
            /// cqo).
            /// </summary>
            private vL bits;
            /// <summary>
            /// Lowest overlap count seen in one search and the offset that produced it; both public
            /// Q searches reset them.
            /// </summary>
            private int bestClearance;
            private int bestDx;
            private int bestDy;
            private readonly DXs owner;

            // a raster of binary cells, X cells per row and T rows, located at (cqo, m)
            internal NVy(DXs p, int s, int t, int u, int v) {
                owner = p;
                X = u;
                T = v;
                cqo = s;
                A = 0;
                m = t;
                cqp = 0;
                bits = new vL(u*v);
            }

            internal int H() {
                return A;
            }

            internal int M() {
                return cqp;
            }

            /// <summary>
            /// Marks rows s to u - 1, each through the four-argument r with p and t as column
            /// bounds.
            /// </summary>
            internal void Q(int p, int s, int t, int u) {
                for (int i = s; i<u; i++)
                    r(p, t, i, true);
            }

            /// <summary>
            /// Fills cells between marks. It first records, through Tv.Nqr.s, the marked extent of
            /// every row and column; the arrays start at X or T and -1, so rows and columns without
            /// marks get an empty range. Then, for each row, it walks the columns within that row's
            /// extent. Wherever a column's own extent spans the row, it sets a run from that column
            /// through the following columns that also span it.
            /// </summary>
            internal void E() {
                int[] rowMin = new int[T];
                int[] rowMax = new int[T];
                int[] colMin = new int[X];
                int[] colMax = new int[X];
                for (int i = 0; i < rowMin.Length; i++) {
                    rowMin[i] = X;
                    rowMax[i] = -1;
                }
                for (int i = 0; i < colMin.Length; i++) {
                    colMin[i] = T;
                    colMax[i] = -1;
                }
                // Each index from bits.J is split into column f % X and row f / X; a negative
                // index ends the walk.
                int f = bits.J(0);
                while (f >= 0) {
                    int x = f%X;
                    int y = f/X;
                    rowMin[y] = Tv.Nqr.s(rowMin[y], x, 'ψ', 942);
                    colMin[x] = Tv.Nqr.s(colMin[x], y, 'Ȯ', 584);
                    rowMax[y] = Tv.Nqr.s(rowMax[y], x, 'Ǆ', 419);
                    colMax[x] = Tv.Nqr.s(colMax[x], y, 'ƹ', 478);

                    f = bits.J(f+1);
                }
                // fill the gaps of each row that are enclosed by occupied columns
                int rowStart = 0;
                for (int row = 0; row < T; row++) {
                    for (int col = rowMin[row]; col < rowMax[row]; col++) {
                        if (colMin[col] > row || colMax[col] < row) {
                            continue;
                        }
                        int end = col + 1;
                        while (colMin[end] <= row && colMax[end] >= row) {
                            end++;
                        }
                        bits.B(rowStart + col, rowStart + end);
                    }
                    rowStart += X;
                }
            }

            /// <summary>
            /// Spanner search. K first puts the raster's center cell on (s, t). Rings of growing
            /// radius are then tried through the six-argument Q, where each candidate is a position
            /// on one of lines z. When crossings aa exist, a crossing that sorts ahead of the found
            /// spanner and is close enough is tried and returned instead.
            /// </summary>
            internal DXs.NVV Q(DXs.NVy p, int s, int t, int u, int v, bool w, DXM x, DX z, DX aa, bool ab) {
                bestClearance = int.MaxValue;
                bestDx = 0;
                bestDy = 0;
                // center of the raster is the desired start
                int centerX = cqo + X/2;
                int centerY = m + T/2;
                K(s-centerX, t-centerY);
                centerX = cqo + X/2;
                centerY = m + T/2;
                NVV spanner = null;
                // Steps the search radius from 0 by u cells up to v; the first radius that yields
                // a spanner ends the loop. Once the time limit has passed, the loop ends and
                // falls through to the best-overlap fallback.
                for (int radius = 0; radius < v; radius += u) {
                    if (!owner.H()) {
                        break;
                    }
                    spanner = Q(p, radius, x, z, w, ab);
                    if (spanner == null) {
                        continue;
                    }
                    // Cell distance from the search center to the found spanner; one of the bounds
                    // for accepting a crossing.
                    double distance = aL.S((centerX - spanner.N) * (centerX - spanner.N) + (centerY - spanner.W) * (centerY - spanner.W), 908, 1000);
                    if (aa != null && !aa.E) {
                        // prefer a crossing of two lines near the found spanner
                        int dx = centerX - spanner.N;
                        int dy = centerY - spanner.W;
                        cqo += dx;
                        m += dy;
                        A += dx;
                        cqp += dy;
                        System.Collections.IComparer comparer = new NVP(owner, (double) centerX, (double) centerY);
                        aa.y(comparer);
                        Df it = aa.H();
                        while (it.L) {
                            NVV candidate = (NVV) it.N;
                            // A crossing wins when it sorts ahead of the spanner under NVP, and it
                            // lies within PR.x(snapDistance / gridSize, distance) of the center or
                            // within 15 / gridSize cells of the spanner, and its position passes
                            // the free test.
                            if (comparer.Compare(candidate, spanner) < 0
                                && (DR.a(centerX, centerY, candidate.N, candidate.W) < PR.x(owner.snapDistance / owner.gridSize, distance, 713, 687)
                                    || DR.a(spanner.N, spanner.W, candidate.N, candidate.W) < 15d / owner.gridSize)
                                && Q(p, candidate.N - centerX, candidate.W - centerY, x, w)) {
                                return candidate;
                            }
                            it.h();
                        }
                        cqo -= dx;
                        m -= dy;
                        A -= dx;
                        cqp -= dy;
                    }
                    // A spanner found at radius 0 comes back as null, so FindSpanner leaves the
                    // component unmoved.
                    if (radius == 0) {
                        return null;
                    }
                    return spanner;
                }
                // After the loop runs out or times out, the best-overlap offset is applied to the
                // raster only when overlap counting (w) was on; the private Q recorded it during
                // the ring tests.
                if (!w) {
                    return null;
                }
                cqo += bestDx;
                m += bestDy;
                A += bestDx;
                cqp += bestDy;
                return spanner;
            }

            /// <summary>
            /// Free-space search without lines: K centers the raster on (s, t), then N tests rings
            /// from radius 0 in steps of u below v. x turns on overlap counting per offset and,
            /// when nothing is free, makes the search apply the least-overlap offset and report
            /// success.
            /// </summary>
            internal bool Q(DXs.NVy p, int s, int t, int u, int v, DXM w, bool x) {
                bestClearance = int.MaxValue;
                bestDx = 0;
                bestDy = 0;
                int centerX = cqo + X/2;
                int centerY = m + T/2;
                K(s-centerX, t-centerY);
                for (int i = 0; i < v; i += u) {
                    if (!owner.H()) {
                        break;
                    }
                    if (N(p, 0, 0, i, w, x)) {
                        // A hit at radius 0 means the centered raster is already free; false then
                        // tells PlaceComponent not to move p.
                        return i != 0;
                    }
                }
                if (!x) {
                    return false;
                }
                // no free position found, apply the one with the smallest overlap
                cqo += bestDx;
                m += bestDy;
                A += bestDx;
                cqp += bestDy;
                return true;
            }

            /// <summary>
            /// Candidates for ring radius s around the current center (x, z). At radius 0 the
            /// center itself is tried on each line whose J accepts it. Otherwise the points come
            /// from circle DLM: circle.Ae at b_ for non-vertical lines, circle.L at a_ for vertical
            /// ones. w skips lines whose k is false. Ring hits are sorted by a reference-free NVP,
            /// and the first whose offset passes the free test is returned.
            /// </summary>
            internal DXs.NVV Q(DXs.NVy p, int s, DXM t, DX u, bool v, bool w) {
                int x = cqo + X/2;
                int z = m + T/2;
                if (s == 0) {
                    Df aa;
                    for (aa = u.H(); aa.L; aa.h()) {
                        NVr ab = (NVr) aa.N;
                        if (w && !ab.k) {
                            continue;
                        }
                        DR c2 = new DR(x, z);
                        if (!ab.J(c2)) {
                            continue;
                        }
                        if (Q(p, 0, 0, t, v)) {
                            return new NVV(c2, ab.a(), ab);
                        }
                    }
                } else {
                    DLM circle = new DLM(new DR(x, z), s);
                    DX candidates = new DX();
                    Df aa;
                    for (aa = u.H(); aa.L; aa.h()) {
                        NVr ab = (NVr) aa.N;
                        if (w && !ab.k) {
                            continue;
                        }
                        DR[] points;
                        if (ab.L.a_ != ab.D.a_) {
                            points = circle.Ae(ab.L.b_);
                        } else { // vertical line segment
                            points = circle.L(ab.L.a_);
                        }
                        if (points == null) {
                            continue;
                        }
                        for (int i = 0; i < points.Length; i++) {
                            if (ab.J(points[i])) {
                                int priority = ab.a();
                                candidates.Add(new NVV(points[i], priority, ab));
                            }
                        }
                    }
                    System.Collections.IComparer comparer = new NVP(owner);
                    candidates.y(comparer);
                    Df it = candidates.H();
                    while (it.L) {
                        NVV candidate = (NVV) it.N;
                        if (Q(p, candidate.N-x, candidate.W-z, t, v)) {
                            return candidate;
                        }
                        it.h();
                    }
                }
                return null;
            }

            /// <summary>
            /// Tests offsets on the circle of radius u around (s, t) with the midpoint method: d2
            /// tracks dx*dx + dy*dy while dx falls and dy rises, and each (dx, dy) is tried in all
            /// eight mirrored positions. Example u = 2: (2, 0) with d2 4, then (1, 1) with d2 2;
            /// the next step makes dy 2 and ends the loop. Radius 0 tests only (s, t).
            /// </summary>
            internal bool N(NVy p, int s, int t, int u, DXM v, bool w) {
                if (u == 0) {
                    return Q(p, s, t, v, w);
                }
                int dx = u;
                int dy = 0;
                // spiral algorithm
                int dd = u*u;
                int d2 = dd;
                while (dx >= dy) {
                    if (Q(p, s+dx, t+dy, v, w) || Q(p, s+dx, t-dy, v, w) || Q(p, s-dx, t+dy, v, w) || Q(p, s-dx, t-dy, v, w)) {
                        return true;
                    }
                    if (Q(p, s+dy, t+dx, v, w) || Q(p, s+dy, t-dx, v, w) || Q(p, s-dy, t+dx, v, w) || Q(p, s-dy, t-dx, v, w)) {
                        return true;
                    }
                    // At or outside the circle (d2 >= u*u) the step is diagonal: (dx-1)^2 +
                    // (dy+1)^2 = d2 + 2 - 2dx + 2dy. Otherwise only dy grows, adding 2dy + 1.
                    if (d2 >= dd) {
                        d2 += 2 - 2*dx + 2*dy;
                        dx--;
                        dy++;
                    } else {
                        d2 += 1 + 2*dy;
                        dy += 1;
                    }
                }
                return false;
            }

            private bool Q(NVy p, int s, int t, DXM u, bool v) {
                DR w = new DR(s + cqo + X*0.5, t + m + T*0.5);
                if (u != null && !u.a(w)) {
                    return false;
                }
                if (!v) {
                    return Q(p, s, t);
                }
                cqo += s;
                m += t;
                int x = I(p);
                if (x < bestClearance) {
                    bestClearance = x;
                    bestDx = s;
                    bestDy = t;
                }
                if (x == 0) {
                    A += s;
                    cqp += t;
                    return true;
                }
                cqo -= s;
                m -= t;
                return false;
            }

            /// <summary>
            /// Trial shift by (s, t). It is kept and added to A and cqp when J finds no shared
            /// marked cell with p; otherwise it is undone.
            /// </summary>
            private bool Q(NVy p, int s, int t) {
                cqo = cqo + s;
                m = m + t;
                if (!J(p)) {
                    A = A + s;
                    cqp = cqp + t;
                    return true;
                }
                cqo = cqo - s;
                m = m - t;
                return false;
            }

            /// <summary>
            /// Counts cells marked in both rasters over the index ranges from Tv.Nqr.s of their
            /// edges; J reads cells outside either raster as unmarked, so those add nothing.
            /// </summary>
            private int I(NVy p) {
                int r = Tv.Nqr.s(cqo, p.cqo, '\u0012', 117);
                int t = Tv.Nqr.s(cqo + X, p.cqo + p.X, 'ģ', 325);
                int u = Tv.Nqr.s(m, p.m, 'ǚ', 445);
                int v = Tv.Nqr.s(m + T, p.m + p.T, 'ȍ', 619);
                int clearance = 0;
                for (int z = r; z < t; z++) {
                    for (int aa = u; aa < v; aa++) {
                        if (!J(z, aa)) {
                            continue;
                        }
                        if (!p.J(z, aa)) {
                            continue;
                        }
                        clearance++;
                    }
                }
                return clearance;
            }

            /// <summary>
            /// Coordinates outside the raster read as unmarked instead of failing, so overlap tests
            /// can probe across raster borders.
            /// </summary>
            public bool J(int p, int s) {
                if (p < cqo || p >= cqo + X || s < m || s >= m + T) {
                    return false;
                }
                int t = ((s - m)*X + p - cqo);
                return bits.W(t);
            }

            /// <summary>
            /// Unlike J, writing outside the raster throws IndexOutOfRangeException.
            /// </summary>
            public void r(int p, int s, bool t) {
                if (p < cqo || p >= cqo + X || s < m || s >= m + T) {
                    throw new System.IndexOutOfRangeException();
                }
                int u = (s - m)*X + p - cqo;
                if (t) {
                    bits.P(u);
                } else {
                    bits.E(u);
                }
            }

            public void r(int p, int s, int t, bool u) {
                if (p < cqo || s > cqo + X || t < m || t >= m + T) {
                    throw new System.IndexOutOfRangeException();
                }
                int v = (t - m)*X + p - cqo;
                int w = (t - m)*X + s - cqo;
                if (u) {
                    bits.B(v, w);
                } else {
                    bits.t(v, w);
                }
            }

            /// <summary>
            /// Moves the origin and records the same shift in A and cqp; no bits change.
            /// </summary>
            public void K(int p, int s) {
                cqo = cqo + p;
                m = m + s;
                A = A + p;
                cqp = cqp + s;
            }

            /// <summary>
            /// True when the two rasters share a marked cell. After rejecting disjoint extents, it
            /// walks the marked cells of both inside their common rectangle in row-major order,
            /// like merging two sorted lists. Whichever side is behind jumps to the other's current
            /// cell, and a cell reached by both returns true; when either side runs out the answer
            /// is false.
            /// </summary>
            public bool J(NVy p) {
                if (p.cqo >= cqo + X) {
                    return false;
                }
                if (p.m >= m + T) {
                    return false;
                }
                if (p.cqo + p.X <= cqo) {
                    return false;
                }
                if (p.m + p.T <= m) {
                    return false;
                }
                NVy @this = this;
                NVy neighbour = p;
                int left = Tv.Nqr.s(@this.cqo, neighbour.cqo, 'Π', 967);
                int right = Tv.Nqr.s(@this.cqo + @this.X, neighbour.cqo + neighbour.X, '̅', 867);
                int up = Tv.Nqr.s(@this.m, neighbour.m, 'ǈ', 431);
                int down = Tv.Nqr.s(@this.m + @this.T, neighbour.m + neighbour.T, 'Ƒ', 502);
                if (left >= right) {
                    return false;
                }
                if (up >= down) {
                    return false;
                }
                int x = @this.r(left, up, left, up, right, down);
                int y = neighbour.r(left, up, left, up, right, down);
                while (x >= 0) {
                    if (y < 0) {
                        return false;
                    }
                    int thisX = x % @this.X + @this.cqo;
                    int otherX = y % neighbour.X + neighbour.cqo;
                    int thisY = x / @this.X + @this.m;
                    int otherY = y / neighbour.X + neighbour.m;
                    if (thisY == otherY && thisX == otherX) {
                        return true;
                    }
                    if (thisY > otherY || (thisY == otherY && thisX > otherX)) {
                        y = neighbour.r(thisX, thisY, left, up, right, down);
                    } else {
                        x = @this.r(otherX, otherY, left, up, right, down);
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns a marked index of this raster, found with bits.J, starting at cell (p, s)
            /// and inside the rectangle from (t, u) inclusive to (v, w) exclusive, or -1. The
            /// bounds are first made relative to the origin. An index outside the rectangle jumps
            /// to column t of its row when it lies left of t, or to the start of the next row
            /// otherwise, before bits.J is asked again.
            /// </summary>
            public int r(int p, int s, int t, int u, int v, int w) {
                int index = p - cqo + (s - m)*X;
                t -= cqo;
                v -= cqo;
                u -= m;
                w -= m;
                bool inside = index >= 0 && index % X >= t && index % X < v && index / X >= u && index / X < w;
                while (true) {
                    if (!inside) {
                        if (index % X >= t) {
                            index = index + X - index % X;
                        } else {
                            index = index + t - index % X;
                        }
                    }
                    index = bits.J(index);
                    if (index < 0) {
                        return -1;
                    }
                    inside = index % X >= t && index % X < v && index / X >= u && index / X < w;
                    if (inside) {
                        return index;
                    }
                }
            }
            /// <summary>
            /// Origin first, then one text line per row with # for marked and . for unmarked cells.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder text=new System.Text.StringBuilder(X*T+T+1);
                int x = 0;
                for(int y=0; y<T; y++) {
                    for(int col=0; col<X; col++) {
                        if(bits.W(x))
                            text.Append('#');
                        else
                            text.Append('.');
                        x++;
                    }
                    text.Append('\n');
                }
                return "x: "+cqo+" y: "+m+"\n"+text.ToString();
            }
        }
    }
}
