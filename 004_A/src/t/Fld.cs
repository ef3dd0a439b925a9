/*
 * Sets up and runs a force-based pass that keeps the members of group nodes inside those groups.
 * Fld.Ph builds two shapes for each group node: an inner rectangle shrunk by the group's insets,
 * and an outer GFm box enlarged by a derived radius. It nests each outer shape into the inner list
 * of the nearest group ancestor, or into a root list when there is none. It then records which
 * shape list applies to each node, sets a value on edges that cross groups, and registers a GFK
 * provider with the shared FFw; Yg later releases that map and removes the provider, so it must
 * follow Ph. FlK places each group's contents into the group's inset rectangle through Pi.F. FlN
 * walks a cached node array, applies every registered FFG to each node, and reorders the array as
 * it goes.
 */
namespace t
{
    internal sealed class Fld : FFF
    {
        /// <summary>
        /// Shared with the caller; Ph adds the group-shape provider to it and Yg removes it again.
        /// </summary>
        private readonly FFw forces;
        /// <summary>
        /// Created by Ph and kept past its end, because the registered GFK reads it; only Yg
        /// returns it to the graph through sU.
        /// </summary>
        private rY groupShapes;
        private Fld.GFK groupShapeProvider;

        internal Fld(FFw forces)
        {
            this.forces = forces;
        }

        /// <summary>
        /// Uses the graph's data stored under Fla.J when present, and falls back to lO.py(true)
        /// otherwise, so Ph still runs when the graph carries no group map.
        /// </summary>
        private FJ GetGroupNodes(rt graph)
        {
            FJ groupNodes = graph.tM(Fla.J);
            if (groupNodes == null)
            {
                groupNodes = lO.py(true);
            }
            return groupNodes;
        }

        public void Ph(FFr context, FFl layout)
        {
            // The whole pass is skipped when ss.YE reports on the graph; in that case no map is
            // allocated and groupShapes keeps its previous value.
            rt graph = layout.@do();
            if (ss.YE(graph))
            {
                return;
            }
            FJ insetsMap = graph.tM(YZ.P);
            // groupShapes is allocated even when no group is found later, so Yg is still needed to
            // release it.
            this.groupShapes = graph.ah();
            ss hierarchy = new ss(graph);
            rY innerShapes = graph.ah();
            rY outerShapes = graph.ah();
            rM rootShapes = new rM();
            // Default insets used for any group without its own entry, either because the insets
            // map is absent or because ru.vj returns null for that node.
            ra defaultInsets = new ra(5, 5, 5, 5);
            FJ groupNodes = this.GetGroupNodes(graph);
            int groupCount = 0;
            rl nodes = graph.aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                // Only nodes that pass hierarchy.YG and are also in the group map get shapes;
                // every other node is skipped in this first pass.
                if (!hierarchy.YG(node) || !groupNodes.p(node))
                {
                    nodes.l();
                    continue;
                }
                groupCount++;
                ra insets = defaultInsets;
                if (insetsMap != null)
                {
                    ra nodeInsets = ru.vj(insetsMap.t(node));
                    if (nodeInsets != null)
                    {
                        insets = nodeInsets;
                    }
                }
                // The inner rectangle is the node's box shrunk by the insets: with the default 5
                // on each side, an YY value of 100 gives a width of 100 - 5 - 5 = 90.
                double x = graph.N(node) + insets.o;
                double y = graph.m(node) + insets.I;
                double width = graph.YY(node) - insets.o - insets.h;
                double height = graph.YA(node) - insets.I - insets.gq;
                // The radius is one tenth of what MV.g returns for the inner width and height, so
                // it grows with the group's inner size.
                double radius = MV.g(width, height, 672, 656) / 10;
                FFN innerShape = new FFN(new FrO(x, y, width, height, radius), FFN.I, 0d, 1d);
                innerShape.b(10);
                rM innerList = new rM(1);
                innerList.Add(innerShape);
                innerShapes.t(node, innerList);
                // The outer box is the node's full box grown by the radius on every side: with YY
                // 100 and radius 4 its width is 100 + 2 * 4 = 108 and its left edge lies 4 to the
                // left of N.
                FFN outerShape = new FFN(new Fld.GFm(graph.N(node) - radius, graph.m(node) - radius, graph.YY(node) + 2 * radius, graph.YA(node) + 2 * radius, radius), FFN.bui, 0d, 1d);
                outerShape.a(FFN.V);
                outerShape.b(10);
                // The pass below adds the outer shape to the inner list of the nearest group
                // ancestor, or to the root list when there is none.
                outerShapes.t(node, outerShape);
                // Marks the group's own layout data through d(1) and b(true) once its shapes
                // exist.
                layout.ch(node).d(1);
                layout.ch(node).b(true);
                nodes.l();
            }
            // All nesting, edge values and provider registration happen only when at least one
            // group was found; otherwise only the temporary maps are released.
            if (groupCount > 0)
            {
                rl groupCursor = graph.aL();
                while (groupCursor.V)
                {
                    rB group = groupCursor.D;
                    if (hierarchy.YG(group) && groupNodes.p(group))
                    {
                        rB parent = hierarchy.V(group);
                        // Walks up the hierarchy until it reaches hierarchy.o or an ancestor that
                        // is in the group map, skipping plain intermediate nodes.
                        while (parent != hierarchy.o && !groupNodes.p(parent))
                        {
                            parent = hierarchy.V(parent);
                        }
                        if (parent != hierarchy.o)
                        {
                            ((rM)innerShapes.t(parent)).Add(outerShapes.t(group));
                        }
                        else
                        {
                            rootShapes.Add(outerShapes.t(group));
                        }
                    }
                    groupCursor.l();
                }
                rl nodeCursor = graph.aL();
                while (nodeCursor.V)
                {
                    rB current = nodeCursor.D;
                    FFl.Gjp nodeData = layout.ch(current);
                    // Nodes whose hz() is false, or that are not groups, get a shape list; group
                    // nodes with hz() true are left out of groupShapes.
                    if (!nodeData.hz() || !groupNodes.p(current))
                    {
                        rB owner = hierarchy.V(current);
                        while (owner != hierarchy.o && !groupNodes.p(owner))
                        {
                            owner = hierarchy.V(owner);
                        }
                        if (owner == hierarchy.o)
                        {
                            // Nodes with no group ancestor share the single rootShapes list, so
                            // they all see the outer shapes of every top-level group.
                            this.groupShapes.t(current, rootShapes);
                        }
                        else
                        {
                            this.groupShapes.t(current, innerShapes.t(owner));
                        }
                    }
                    nodeCursor.l();
                }
                rF edges = graph.aD();
                while (edges.V)
                {
                    FZ edge = edges.J;
                    // Edges for which hierarchy.YA holds are ignored; the others are classified by
                    // the parents of their two end nodes.
                    if (!hierarchy.YA(edge))
                    {
                        rB source = hierarchy.V(edge.o);
                        rB target = hierarchy.V(edge.X);
                        bool sourceIsGroup = source != hierarchy.o && groupNodes.p(source);
                        bool targetIsGroup = target != hierarchy.o && groupNodes.p(target);
                        // When both ends sit in different groups, the edge value is Ft.b of the
                        // squared distance between the G and q values of the two groups.
                        if (sourceIsGroup && targetIsGroup && target != source)
                        {
                            double sourceX = graph.G(source);
                            double sourceY = graph.q(source);
                            double targetX = graph.G(target);
                            double targetY = graph.q(target);
                            double distance = Ft.b((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), 972, 986);
                            layout.ch(edge).a(distance);
                        }
                        else if (targetIsGroup && source == hierarchy.o)
                        {
                            double halfWidth = graph.YY(target) / 2;
                            double halfHeight = graph.YA(target) / 2;
                            double halfDiagonal = Ft.b(halfWidth * halfWidth + halfHeight * halfHeight, 786, 772);
                            layout.ch(edge).a(halfDiagonal * 0.3);
                        }
                        else if (sourceIsGroup && target == hierarchy.o)
                        {
                            double halfWidth = graph.YY(source) / 2;
                            double halfHeight = graph.YA(source) / 2;
                            double halfDiagonal = Ft.b(halfWidth * halfWidth + halfHeight * halfHeight, 230, 240);
                            layout.ch(edge).a(halfDiagonal * 0.3);
                        }
                    }
                    edges.l();
                }
                // The provider holds the groupShapes map itself, so later changes made through
                // groupShapes are visible to it until Yg clears both.
                this.groupShapeProvider = new Fld.GFK(this.groupShapes);
                this.forces.a(this.groupShapeProvider);
            }
            // The per-group inner and outer maps are only needed while building the lists; the
            // lists themselves live on inside groupShapes and rootShapes.
            graph.sU(innerShapes);
            graph.sU(outerShapes);
            hierarchy.HH();
        }

        /// <summary>
        /// Undoes Ph: returns groupShapes to the graph and unregisters the provider from forces,
        /// nulling both so a second call does nothing.
        /// </summary>
        internal void Yg(FFl layout)
        {
            if (this.groupShapes != null)
            {
                layout.@do().sU(this.groupShapes);
                this.groupShapes = null;
            }
            if (this.groupShapeProvider != null)
            {
                this.forces.b(this.groupShapeProvider);
                this.groupShapeProvider = null;
            }
        }

        /// <summary>
        /// Casts both arguments to string and compares them with Equals in states 2 and 8; which
        /// states run, and thus whether that comparison or the forced false of state 4 decides the
        /// result, depends on the values of c and d and on entries read from shared tables.
        /// </summary>
        internal static bool D<T0, T1>(T1 a, T0 b, char c, int d)
            where T0 : class
            where T1 : class
        {
            bool result = false;
            int square = 0;
            int counter = 0;
            char[] firstTable = Kd.Aq.NY;
            int[] secondTable = global::t.Ph.Gcb.NS;
            char[] thirdTable = FsC.NT;
            char[] fourthTable = FlN.NA;
            int state = 5;
            while (true)
            {
                switch (state)
                {
                    case 1:
                        state = (((c ^ d) - 12) ^ counter) == 0 ? firstTable[136] - 124 : 4;
                        break;
                    case 2:
                    case 8:
                        result = ((string)(object)a).Equals((string)(object)b);
                        state = secondTable[274] - 54406;
                        break;
                    case 3:
                        state = 10;
                        break;
                    case 4:
                        result = false;
                        state = 10;
                        break;
                    case 6:
                        state = 1;
                        break;
                    case 7:
                        state = square % 2 != 0 ? 1 : fourthTable[212] - 27161;
                        break;
                    case 9:
                        return result;
                    case 10:
                        counter++;
                        state = 11;
                        break;
                    case 11:
                        square = c * c;
                        square = c + square;
                        state = thirdTable[54] - 7147;
                        break;
                    default:
                        counter = 0;
                        state = 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Hands the same map back for any graph passed to fM, tying the force provider to the map
        /// built by Ph.
        /// </summary>
        internal sealed class GFK : FlQ
        {
            private FJ map;
            internal GFK(FJ map)
            {
                this.map = map;
            }
            protected override FJ fM(rt graph)
            {
                return this.map;
            }
        }

        /// <summary>
        /// Box shape whose force pushes nodes back from its border, fading over a band one radius
        /// wide inside the edges.
        /// </summary>
        internal sealed class GFm : FFG
        {
            private double width;
            private double height;
            private double x;
            private double y;
            private double centerX;
            private double centerY;
            private double radius = 50;
            /// <summary>
            /// Sets all four bounds at once and recomputes the center; each single setter below
            /// also updates the matching center coordinate, so centerX and centerY always follow x,
            /// y, width and height.
            /// </summary>
            public void H(double x, double y, double width, double height)
            {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
                this.centerX = this.x + this.width / 2;
                this.centerY = this.y + this.height / 2;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public double e()
            {
                return this.radius;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void d(double value)
            {
                this.radius = value;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public double b()
            {
                return this.height;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void b(double value)
            {
                this.height = value;
                this.centerY = this.y + value / 2;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public double c()
            {
                return this.width;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void e(double value)
            {
                this.width = value;
                this.centerX = this.x + value / 2;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return this.x;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void a(double value)
            {
                this.x = value;
                this.centerX = value + this.width / 2;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public double d()
            {
                return this.y;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void c(double value)
            {
                this.y = value;
                this.centerY = value + this.height / 2;
            }
            public GFm()
            {
                this.centerX = this.x + this.width / 2;
                this.centerY = this.y + this.height / 2;
            }
            /// <summary>
            /// The first two assignments use the still-zero fields; H then overwrites them with the
            /// real center.
            /// </summary>
            public GFm(double x, double y, double width, double height, double radius)
            {
                this.centerX = this.x + this.width / 2;
                this.centerY = this.y + this.height / 2;
                this.H(x, y, width, height);
                this.radius = radius;
            }
            /// <summary>
            /// Writes into the caller's result vector and returns it; a box with zero or negative
            /// width or height leaves the vector untouched.
            /// </summary>
            public FFB yy(FFs node, FFr context, FFV result)
            {
                FFB position = node.h0();
                if (this.width <= 0 || this.height <= 0)
                {
                    return result;
                }
                // Inner sizes exclude a border band of one radius on every side: width 100, height
                // 60 and radius 10 give an inner area of 80 by 40.
                double innerWidth = this.width - 2 * this.radius;
                double innerHeight = this.height - 2 * this.radius;
                // The offset is taken from the box center.
                double dx = position.ex() - this.centerX;
                double dy = position.ez() - this.centerY;
                // A position outside the full box gets a cleared vector (AJ) and no force.
                if (FQt.i(dx, 203, 228) > this.width / 2 || FQt.i(dy, 897, 942) > this.height / 2)
                {
                    result.AJ();
                    return result;
                }
                // Inside the inner area, the vector holds the raw offset from the center and AU is
                // called on it.
                if (FQt.i(dx, 79, 96) <= innerWidth / 2 && FQt.i(dy, 22, 57) <= innerHeight / 2)
                {
                    result.yr(dx, dy, 0.0);
                    result.AU();
                    return result;
                }
                double offsetX = 0.0;
                double offsetY = 0.0;
                // In the right band, offsetX is the distance to the right edge: with width 100,
                // radius 10 and dx 45 it is 50 - 45 = 5, and if FQt.i(dy) is at most 20 the vector
                // becomes 5 / 10 = 0.5 in x.
                if (dx > innerWidth / 2)
                {
                    offsetX = this.width / 2 - dx;
                    if (FQt.i(dy, 88, 119) <= innerHeight / 2)
                    {
                        result.yr(offsetX / this.radius, 0.0, 0.0);
                        return result;
                    }
                }
                else if (dx < -innerWidth / 2)
                {
                    offsetX = -this.width / 2 - dx;
                    if (FQt.i(dy, 460, 483) <= innerHeight / 2)
                    {
                        result.yr(offsetX / this.radius, 0.0, 0.0);
                        return result;
                    }
                }
                // Top and bottom bands mirror the side bands in y; a position reaching this point
                // with both offsets set lies in a corner.
                if (dy > innerHeight / 2)
                {
                    offsetY = this.height / 2 - dy;
                    if (FQt.i(dx, 388, 427) <= innerWidth / 2)
                    {
                        result.yr(0.0, offsetY / this.radius, 0.0);
                        return result;
                    }
                }
                else if (dy < -innerHeight / 2)
                {
                    offsetY = -this.height / 2 - dy;
                    if (FQt.i(dx, 591, 608) <= innerWidth / 2)
                    {
                        result.yr(0.0, offsetY / this.radius, 0.0);
                        return result;
                    }
                }
                // In a corner, the position is measured against a circle of the radius centered
                // where the two bands meet.
                double cornerX = this.radius - FQt.i(offsetX, 578, 621);
                double cornerY = this.radius - FQt.i(offsetY, 640, 687);
                double cornerDistance = Ft.b(cornerX * cornerX + cornerY * cornerY, 848, 838);
                // Corner positions outside that circle get a cleared vector, like positions
                // outside the box.
                if (cornerDistance > this.radius)
                {
                    result.AJ();
                    return result;
                }
                // Strength falls linearly from 1 at the circle's center to 0 at its edge: if Ft.b
                // gives 4 with radius 10, strength is 1 - 4 / 10 = 0.6.
                double strength = 1 - cornerDistance / this.radius;
                result.yr(offsetX, offsetY, 0.0);
                result.AU();
                result.ce(strength);
                return result;
            }
        }
    }

    /// <summary>
    /// Places the contents of every group node inside the group's inset rectangle, running any
    /// chained Y handler first.
    /// </summary>
    internal sealed class FlK : lX
    {
        public FlK()
        {
        }

        public override bool yP(rt a)
        {
            return true;
        }

        public override void yA(rt a)
        {
            // The chained handler always runs first, even when the checks below end the pass
            // early.
            if (this.Y != null)
            {
                this.Y.yA(a);
            }
            FJ insetsMap = a.tM(YZ.P);
            FJ groupNodes = a.tM(Fla.J);
            bool flag = !ss.YE(a);
            if (!flag)
            {
                return;
            }
            // Unlike Fld, there is no fallback group map here: without data under Fla.J nothing is
            // placed.
            if (groupNodes == null)
            {
                return;
            }
            ra defaultInsets = new ra(5, 5, 5, 5);
            ss hierarchy = new ss(a);
            rY parentMap = a.ah();
            ls visited = new ls();
            rr groups = new rr();
            rl nodes = a.aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                // Group nodes are collected once each, kept in first-seen order through visited;
                // every other node is mapped to its nearest group ancestor, or hierarchy.o when
                // there is none.
                if (hierarchy.YG(node) && groupNodes.p(node))
                {
                    if (visited.Add(node))
                    {
                        groups.Add(node);
                    }
                }
                else
                {
                    rB parent = hierarchy.V(node);
                    while (parent != hierarchy.o && !groupNodes.p(parent))
                    {
                        parent = hierarchy.V(parent);
                    }
                    parentMap.t(node, parent);
                }
                nodes.l();
            }
            // sJ is built from parentMap, and dd is called for each group before that group is
            // placed; Xo is called once after all groups.
            sJ grouping = new sJ(a, parentMap);
            rl groupCursor = groups.m();
            while (groupCursor.V)
            {
                rB group = groupCursor.D;
                grouping.dd(group);
                ra insets = defaultInsets;
                if (insetsMap != null)
                {
                    ra groupInsets = ru.vj(insetsMap.t(group));
                    if (groupInsets != null)
                    {
                        insets = groupInsets;
                    }
                }
                // Same inset rectangle as Fld.Ph: default 5 on every side unless ru.vj finds
                // insets for the group.
                double x = a.N(group) + insets.o;
                double y = a.m(group) + insets.I;
                double width = a.YY(group) - insets.o - insets.h;
                double height = a.YA(group) - insets.I - insets.gq;
                // A fresh lP is used for each group; when FlG.bws data exists, every node outside
                // it goes through hider.yd before Pi.F and hider.q runs right after.
                lP hider = new lP(a);
                FJ fixedNodes = a.tM(FlG.bws);
                if (fixedNodes != null)
                {
                    rl others = a.aL();
                    while (others.V)
                    {
                        rB other = others.D;
                        if (!fixedNodes.p(other))
                        {
                            hider.yd(other);
                        }
                        others.l();
                    }
                }
                Pi.F(a, x, y, width, height);
                if (fixedNodes != null)
                {
                    hider.q();
                }
                groupCursor.l();
            }
            grouping.Xo();
            // Returns the temporary parent map and ends the hierarchy helper; the group list and
            // visited set need no release.
            a.sU(parentMap);
            hierarchy.HH();
        }
    }

    /// <summary>
    /// Per-iteration node update that applies every registered FFG to each node and shuffles the
    /// node order between nodes.
    /// </summary>
    internal sealed class FlN : Frd
    {
        private rB[] nodes;
        /// <summary>
        /// Value of layout.de() when the node array was collected; a mismatch makes fI collect the
        /// nodes again.
        /// </summary>
        private int revision;
        private bool useHeat;
        private int swapDistance;
        private FFV resultVector;
        private FFV forceVector;
        /// <summary>
        /// Used only when useHeat is set; with the default 0.25, a node swaps once its h6 value
        /// exceeds 1.75 times the current temperature.
        /// </summary>
        private double threshold = 0.25;
        internal FlN() : this(false)
        {
        }
        internal FlN(bool useHeat)
        {
            this.resultVector = new FFi();
            this.forceVector = new FFi();
            this.useHeat = useHeat;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double b()
        {
            return this.threshold;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(double value)
        {
            this.threshold = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool a()
        {
            return this.useHeat;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value)
        {
            this.useHeat = value;
        }
        public override void st()
        {
            // Forces a fresh node array on the next fI call, since -1 cannot match the stored
            // revision check once nodes is null.
            this.nodes = null;
            this.revision = -1;
        }
        public override void fI(FFr context)
        {
            FFl layout = context.xx();
            if (this.nodes == null || this.revision != layout.de())
            {
                this.nodes = this.CollectNodes(layout);
            }
            for (int i = 0; i < this.nodes.Length; i++)
            {
                FFl.Gjp nodeData = layout.ch(this.nodes[i]);
                // Nodes whose h9() is 1 skip the force loop and the swap; they only get oT() and a
                // fresh bwf.AX value.
                if (nodeData.h9() == 1)
                {
                    nodeData.oT();
                    nodeData.e(bwf.AX(nodeData, context));
                }
                else
                {
                    this.E(nodeData, context);
                    // Swapping inside the loop changes later work: the node moved from the target
                    // index into slot i is skipped this pass, while the current node moves to that
                    // index and, if it lies further on, is handled again.
                    this.SwapNodes(i, nodeData, context);
                }
            }
        }
        private void SwapNodes(int index, FFs nodeData, FFr context)
        {
            double temperature = context.d().dp();
            double heat = nodeData.h6();
            if (!this.useHeat)
            {
                // Without heat, each node always swaps with the index returned by
                // context.j().ht(index + 1).
                this.Swap(index, context.j().ht(index + 1));
                return;
            }
            // With threshold 0.25 and temperature 10, a heat above 17.5 swaps the node forward:
            // with index 2, swapDistance 4 and 9 nodes it goes to (2 + 4 + 1) % 9 = 7.
            if (heat > temperature * (2 - this.threshold))
            {
                this.Swap(index, (index + this.swapDistance + 1) % this.nodes.Length);
            }
            // With more than two nodes, a further swap happens when context.j().T(0, 2) returns 1,
            // using two separate T draws between index + 1 and index + swapDistance, each wrapped
            // by the node count.
            if (this.nodes.Length > 2 && context.j().T(0, 2) == 1)
            {
                this.Swap(context.j().T(index + 1, index + this.swapDistance) % this.nodes.Length, context.j().T(index + 1, index + this.swapDistance) % this.nodes.Length);
            }
        }
        protected void E(FFl.Gjp nodeData, FFr context)
        {
            // Resets the node's data with oT, then lets each FFG write into the shared
            // forceVector, cleared before every force, and passes each result on through
            // nodeData.d.
            nodeData.oT();
            int i = 0;
            while (i < this.V.I)
            {
                FFG force = (FFG)this.V.r(i);
                this.forceVector.AJ();
                this.a(nodeData);
                nodeData.d(force.yy(nodeData, context, this.forceVector));
                this.a(force);
                i++;
            }
            // After all forces, the node's value comes from bwf.AX, and bwe.yU runs on a cleared
            // resultVector.
            nodeData.e(bwf.AX(nodeData, context));
            this.resultVector.AJ();
            bwe.yU(nodeData, context, this.resultVector);
        }
        private rB[] CollectNodes(FFl layout)
        {
            this.revision = layout.de();
            this.swapDistance = layout.@do().I / 3 + 1;
            return layout.@do().aF();
        }
        protected void a(FFl.Gjp nodeData)
        {
        }
        protected void a(FFG force)
        {
        }
        private void Swap(int first, int second)
        {
            // Equal indices leave the array unchanged.
            if (first != second)
            {
                rB node = this.nodes[second];
                this.nodes[second] = this.nodes[first];
                this.nodes[first] = node;
            }
        }
        internal static char[] NA;
    }
}
