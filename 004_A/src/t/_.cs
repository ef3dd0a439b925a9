/*
 * Builds, for one orientation, a graph whose nodes stand for segments and whose edges carry
 * minimal-distance constraints, then uses two such graphs to compact a layout. A segment is a
 * chain of original nodes linked by edges on one facet. YNi walks the original graph to form YNt
 * segments and keeps constraints either on its own edges or in a YNA matrix. It also records YNq
 * pairs taken from edges on the other orientation's facets. YNc.xR alternates between the two YNi
 * graphs; each pass in X sweeps segment start and end events through a sorted line, adds unit
 * constraints between neighbours, then runs the solver chosen by heuristic. The TRACE define keeps
 * System.Diagnostics.Trace calls in this file compiled.
 */
#define TRACE

using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
    /// <summary> Constraint graph over the segments of one orientation of a layout.
    /// </summary>
    internal sealed partial class YNi
    {
        /// <summary>
        /// Segment type, 0 or 1, fixed at construction; F and X throw for any segment whose g()
        /// differs from it.
        /// </summary>
        private int node_type;
        private Yps layout;
        private Graph graph;
        /// <summary>
        /// Per-edge minimal distance on the constraint graph, used when matrixMode is false;
        /// created only once BuildSegments has made every root node.
        /// </summary>
        private fY edgeConstraints;
        /// <summary>
        /// Per-edge shift; G(YZ) reads a missing entry as 0, and every edge created by F gets 0
        /// explicitly.
        /// </summary>
        private fY edgeShifts;
        private fA node_mapping;
        /// <summary>
        /// Maps a segment's root node to a YNq; a segment touched by several edges keeps the entry
        /// written last.
        /// </summary>
        private fA frozenPairs;
        /// <summary>
        /// Maps every original node that lies on a segment to that segment; it is created from the
        /// original graph (original.xV()), and V passes it to that graph's WX.
        /// </summary>
        private fA originalToSegment;
        /// <summary>
        /// Cells indexed by segment index, used instead of edgeConstraints when matrixMode is true;
        /// int.MaxValue in a cell means no constraint.
        /// </summary>
        private YNA distanceMatrix;
        private int segmentCount;
        /// <summary>
        /// Segments placed by Y(), so slot i holds the segment numbered i.
        /// </summary>
        private YNt[] segmentArray;
        private bool matrixMode;

        /// <summary> Sets up the constraint graph with respect to the given type of segments.
        /// </summary>
        public YNi(int type, Yps graphLayout)
        {
            node_type = type;
            layout = graphLayout;
            // BuildSegments must run first because it creates graph, W and the edge maps that G
            // then fills.
            BuildSegments(type, graphLayout);
            G();
        }

        /// <summary> Rebuilds the constraints for the segment type of this graph.
        /// </summary>
        public void G()
        {
            // G runs n and then rebuilds frozenPairs, while r runs only n and keeps the current
            // pairs.
            n(node_type, layout);
            BuildFrozenPairs(node_type, layout);
        }

        /// <summary>
        /// YNc.X calls this before each sweep, so constraints are refreshed without rebuilding
        /// frozen pairs.
        /// </summary>
        public void r()
        {
            n(node_type, layout);
        }

        /// <summary> Releases the internal data of this constraint graph.
        /// </summary>
        public void V()
        {
            // After V, graph, W, distanceMatrix and segmentArray are null, so E, Q, B and F can no
            // longer be used.
            layout.p().WX(originalToSegment);
            graph = null;
            distanceMatrix = null;
            W = null;
            segmentArray = null;
        }

        public vY E()
        {
            // W.m() walks the segments collected by BuildSegments; Q returns W.f() over the same
            // list.
            return W.m();
        }

        public YB Q()
        {
            return W.f();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int f()
        {
            // Also the length of segmentArray and one more than the highest segment index.
            return segmentCount;
        }

        /// <summary> Returns the segment that contains the given node of the original graph.
        /// </summary>
        public YNt yx(fU v)
        {
            // Original nodes enter this map in BuildSegments either as a segment start or as the
            // target of an along-facet edge.
            return (YNt) originalToSegment.S(v);
        }

        public fp B()
        {
            return graph.xx();
        }

        /// <summary> Returns the constraint between two nodes of the constraint graph, 
        /// <see cref="int.MaxValue"/> if there is none.
        /// </summary>
        /// <param name="firstNode">the start node of a path
        /// </param>
        /// <param name="secondNode">the end node of a path
        /// </param>
        public double gU(fU firstNode, fU secondNode)
        {
            if (matrixMode)
            {
                // In matrix mode the answer comes from the cell of the two segments' indices, so
                // int.MaxValue can come back here too.
                return distanceMatrix.gN(yb(firstNode).Y(), yb(secondNode).Y());
            }

            // Outside matrix mode the constraint lives on the edge that s finds between the two
            // nodes.
            YZ conn = firstNode.s(secondNode);

            if (conn == null)
            {
                // int.MaxValue, widened to double, signals that no constraint exists.
                return int.MaxValue;
            }

            return edgeConstraints.D(conn);
        }

        /// <summary> Returns the constraint (minimal distance) between two segments.
        /// </summary>
        public int X(YNt firstNode, YNt secondNode)
        {
            // Both segments must belong to this graph's orientation; this is checked before the
            // mode, so a type mismatch is reported first.
            if (firstNode.g() != node_type)
            {
                throw new System.Exception("Invalid call to get min-dist !");
            }

            if (secondNode.g() != node_type)
            {
                throw new System.Exception("Invalid call to get min-dist !");
            }

            // Only the matrix is indexed by segment pairs, so the value can be read here only in
            // matrix mode.
            if (!matrixMode)
            {
                throw new System.Exception("getMinDist not permitted in nonmatrix mode");
            }
            else
            {
                return distanceMatrix.gN(firstNode.Y(), secondNode.Y());
            }
        }

        /// <summary> Returns the segment represented by the given node of the constraint graph.
        /// </summary>
        public YNt yb(fU v)
        {
            return (YNt) node_mapping.S(v);
        }

        /// <summary> Sets up a constraint (-distance) on two segments. If there is no edge between
        /// them, a new one is created; if there is one with a weaker constraint, its constraint is raised.
        /// </summary>
        /// <param name="firstNode">the start node of a constraint
        /// </param>
        /// <param name="secondNode">the end node of a constraint
        /// </param>
        /// <param name="constraint">constraint (-distance) the constraint between these nodes
        /// </param>
        public YZ F(YNt firstNode, YNt secondNode, int constraint)
        {
            if (firstNode.g() != node_type)
            {
                throw new System.Exception("Invalid call to set min-dist !");
            }

            if (secondNode.g() != node_type)
            {
                throw new System.Exception("Invalid call to set min-dist !");
            }

            fU n1 = firstNode.f();
            fU n2 = secondNode.f();
            // Widens the requested gap by the first segment's trailing extent and the second's
            // leading extent. Example: constraint 1, firstNode.h() 3 and secondNode.a() 2 store 6.
            constraint += firstNode.h() + secondNode.a();

            if (matrixMode)
            {
                // An empty cell is filled and a new graph edge with shift 0 is returned; a cell
                // with a smaller value is raised without creating an edge.
                if (distanceMatrix.gN(firstNode.Y(), secondNode.Y()) == int.MaxValue)
                {
                    distanceMatrix.h(firstNode.Y(), secondNode.Y(), constraint);
                    YZ e = graph.c(n1, n2);
                    gU(e, 0);
                    return e;
                }
                else if (distanceMatrix.gN(firstNode.Y(), secondNode.Y()) < constraint)
                {
                    // Keeps the larger value; an existing value at or above the new one is left
                    // unchanged.
                    distanceMatrix.h(firstNode.Y(), secondNode.Y(), constraint);
                }
            }
            else
            {
                // Reuses the edge found by n1.s(n2) instead of adding a second one, and its
                // constraint only grows.
                YZ e = n1.s(n2);

                if (e != null)
                {
                    if (edgeConstraints.D(e) < constraint)
                    {
                        edgeConstraints.y(e, constraint);
                    }

                    return e;
                }

                // New edge: the constraint is stored first and then shift 0, so D(e1) gives the
                // widened value and G(e1) gives 0.
                YZ e1 = graph.c(n1, n2);
                edgeConstraints.y(e1, constraint);
                gU(e1, 0);
                return e1;
            }

            // Reached only in matrix mode when the cell already held a value; YNc.X ignores the
            // returned edge.
            return null;
        }

        public YNq yx(YNt v)
        {
            fU root = v.f();
            // Frozen pairs are keyed by the segment's constraint-graph root node, as
            // BuildFrozenPairs stores them.
            return (YNq) frozenPairs.S(root);
        }

        /// <summary> Sets the shift of an edge.
        /// </summary>
        public void gU(YZ e, int shift)
        {
            edgeShifts.I(e, shift);
        }

        /// <summary> Gets the shift of an edge.
        /// </summary>
        public int G(YZ e)
        {
            // A missing entry counts as shift 0 instead of being read through T.
            object d = edgeShifts.S(e);

            if (d == null)
            {
                return 0;
            }
            else
            {
                return edgeShifts.T(e);
            }
        }


        /// <summary> Tells whether the matrix holds a constraint for the given segments.
        /// </summary>
        public bool gU(YNt firstNode, YNt secondNode)
        {
            if (!matrixMode)
            {
                throw new System.Exception("areSeparated in non-matrix mode");
            }

            // Only the first-to-second cell is checked, so swapping the arguments can change the
            // result.
            return !(distanceMatrix.gN(firstNode.Y(), secondNode.Y()) == int.MaxValue);
        }

        /// <summary> Collects the segments of the given type, each represented by one node of the
        /// constraint graph.
        /// </summary>
        private void BuildSegments(int type, Yps source)
        {
            Graph original = source.p();
            Yxv alongFacet, incomingFacet;
            short segmentType;

            // Type 1 grows segments along Yxv.Y with Yxv.p as the incoming facet, and type 0 along
            // Yxv.v with Yxv.cgx; BuildFrozenPairs uses the opposite facet pairs.
            switch (type)
            {
                case 1:
                    alongFacet = Yxv.Y;
                    incomingFacet = Yxv.p;
                    segmentType = 1;
                    break;
                case 0:
                    alongFacet = Yxv.v;
                    incomingFacet = Yxv.cgx;
                    segmentType = 0;
                    break;
                default:

                    // An unknown type is logged and the method returns before graph, W and the
                    // maps are created, leaving them null.
                    fO.k((object)Di.b<object, object>("Constraint Graph Constructor: Unknown type:", (object)type, 'ͧ', 887));
                    return;
            }

            graph = new Graph();
            node_mapping = graph.xV();
            originalToSegment = original.xV();
            W = new Yi();
            segmentCount = 0;

            // A node with an edge on the incoming facet is reached from some other node, so only
            // nodes without one start a segment.
            for (fN nodes = original.xG(); nodes.X; nodes.v())
            {
                fU start = nodes.T;

                if (FindEdge(start, incomingFacet, source) != null)
                {
                    continue;
                }

                // Each segment gets one fresh root node and the next index, so indices run from 0
                // to segmentCount-1 in creation order.
                fU root = graph.i();
                YNt segment = new YNt(root, segmentCount, segmentType);
                W.Add(segment);
                segmentCount++;
                node_mapping.U(root, segment);
                originalToSegment.U(start, segment);
                segment.b(start);

                fU current = start;
                YZ edge = FindEdge(current, alongFacet, source);

                // Follows the first along-facet edge at each node until there is none. Each target
                // edge.m joins the segment, and both extents are recomputed from the edge's P and
                // B values.
                while (edge != null)
                {
                    current = edge.m;
                    segment.b(current);
                    originalToSegment.U(current, segment);
                    segment.a(sA.wR.a(source.P(edge), segment.a(), 575, 634));
                    segment.b(sA.wR.a(source.B(edge), segment.h(), 753, 692));
                    edge = FindEdge(current, alongFacet, source);
                }
            }

            // Every index from 0 to segmentCount-1 occurs once in W, so each slot is filled
            // exactly once.
            segmentArray = new YNt[segmentCount];

            for (vY all = W.m(); all.T;)
            {
                YNt segment = (YNt)all.J();
                segmentArray[segment.Y()] = segment;
            }

            edgeConstraints = graph.xO();
            edgeShifts = graph.xO();
        }

        /// <summary> Stores for every edge that is not of type 1 the pair of segments it connects.
        /// </summary>
        private void BuildFrozenPairs(int type, Yps source)
        {
            // Traces the start of this pass at level 5.
            fO.a(this, 5, "Init max-dist graph: ");
            frozenPairs = graph.xV();
            Yxv sourcefacet, targetfacet;
            YB edges;
            Yxx edge;
            YNt sourcefsegment, targetfsegment;
            YNq frozenNodes;

            // The facets are swapped against BuildSegments: for type 1, edges on Yxv.v or Yxv.cgx
            // are read here.
            switch (type)
            {
                case 1:
                    sourcefacet = Yxv.v;
                    targetfacet = Yxv.cgx;
                    break;
                case 0:
                    sourcefacet = Yxv.Y;
                    targetfacet = Yxv.p;
                    break;
                default:

                    fO.a(this, 5, Di.b<object, object>("Constraint Graph Constructor: Unknown type:", (object)type, 'Ǫ', 506));
                    return;
            }

            edges = source.i();

            while (edges.X)
            {
                edge = (Yxx)edges.h;

                // Edges with a() equal to 1 are skipped, and the cursor must still advance before
                // continue or the loop would never end.
                if (edge.a() == 1)
                {
                    edges.v();

                    continue;
                }

                sourcefsegment = null;
                targetfsegment = null;

                // On the source facet, e() gives the source segment and b() the target; on the
                // target facet the roles swap. An edge matching both facets ends with the
                // target-facet assignment because that check runs second.
                if (edge.c().NR(sourcefacet))
                {
                    sourcefsegment = yx(edge.e());
                    targetfsegment = yx(edge.b());
                }

                if (edge.c().NR(targetfacet))
                {
                    sourcefsegment = yx(edge.b());
                    targetfsegment = yx(edge.e());
                }

                // Edges whose two ends do not both lie on segments are ignored.
                if (sourcefsegment != null && targetfsegment != null)
                {
                    frozenNodes = new YNq(sourcefsegment, targetfsegment, edge.d());
                    // The same YNq is stored under both segments' roots, so yx(YNt) finds it from
                    // either end.
                    frozenPairs.U(sourcefsegment.f(), frozenNodes);
                    frozenPairs.U(targetfsegment.f(), frozenNodes);
                }

                edges.v();
            }
        }

        /// <summary> Lists the segments of this graph.
        /// </summary>
        internal string Gp()
        {
            StringBuilder sb = new StringBuilder();
            // Writes the header line with the segment type before listing the segments.
            Ypt.boI.boM.m<StringBuilder, string>(sb, YfE.g<object, object, object>("Segments of type: ", (object)node_type, "\n", 361, 332), 'ϟ', 940);
            YB en = W.f();

            while (en.X)
            {
                // One line per segment, in the order W yields them.
                sb.Append(string.Concat(Bm.D<object>(en.h, 755, 654), "\n"));
                en.v();
            }

            return sb.ToString();
        }

        /// <summary> Returns the first edge at the given node that lies on the given facet.
        /// </summary>
        private YZ FindEdge(fU v, Yxv facet, Yps graphproperties)
        {
            // Checks the edges at v in the order v.V() yields them and returns the first match, so
            // only one matching edge is ever followed from a node.
            fp d = v.V();

            while (d.X)
            {
                YZ e = d.k;

                if (graphproperties.G(e).NR(facet))
                {
                    return e;
                }

                d.v();
            }

            return null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Graph c()
        {
            return graph;
        }

        internal static string m<T0, T1, T2>(T2 input, T1 pattern, T0 replacement, short h, char i) where T0 : class where T1 : class where T2 : class
        {
            // All three arguments are cast to string for Regex.Replace, so each must be a string.
            return Regex.Replace((string)(object)input, (string)(object)pattern, (string)(object)replacement);
        }

        /// <summary>
        /// Orders edges by the integers stored for them in values, with YJ.r deciding the
        /// comparison.
        /// </summary>
        private sealed class EdgeValueComparer : IComparer
        {
            private readonly fY values;

            public EdgeValueComparer(fY values)
            {
                this.values = values;
            }

            public int Compare(object d, object e)
            {
                YZ first = (YZ)d;
                YZ second = (YZ)e;
                return YJ.r(values.T(first), values.T(second));
            }
        }
    }

    /// <summary> Compacts a layout by normalizing the constraints of both segment orientations in turn.
    /// </summary>
    internal sealed partial class YNc : Ypm
    {
        /// <summary>
        /// Selects the solver X runs after the sweep: 0 runs Yxk, 1 (the default) YpZ and 2 YxY;
        /// any other value runs none.
        /// </summary>
        private int heuristic = 1;

        public YNc() { }

        [System.Runtime.CompilerServices.SpecialName]
        public int a()
        {
            return heuristic;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int value)
        {
            heuristic = value;
        }

        /// <summary> Alternately normalizes both segment orientations as long as the total edge
        /// length decreases.
        /// </summary>
        public void xR(Yps b, YNi c, YNi d)
        {
            YNU evaluator = new YNU(c, d);
            // The evaluator is set up on the layout before the first pass.
            evaluator.a(b);
            // Starting at int.MaxValue makes the first pass count as an improvement unless its
            // length is int.MaxValue too.
            int bestLength = int.MaxValue;
            int nextPhase = 0;
            // Phase 1 normalizes d along Yxv.v and phase 0 normalizes c along Yxv.Y; the loop
            // alternates and starts with d.
            int phase = 1;
            int length = 0;
            bool improved = true;

            while (improved)
            {
                fO.Y((object)this, (object)Di.b<object, object>("New Iteration: ", (object)phase, 'ǁ', 465));
                improved = false;

                switch (phase)
                {
                    case 1:
                        nextPhase = 0;
                        X(b, d, Yxv.v);
                        length = YNU.k(b, c, d);

                        if (length < bestLength)
                        {
                            improved = true;
                        }

                        // bestLength takes the latest length even without improvement, so each
                        // pass is compared only with the one before it. Example: lengths 100, 90,
                        // 90 stop the loop after the third pass.
                        bestLength = length;
                        break;
                    case 0:
                        nextPhase = 1;
                        X(b, c, Yxv.Y);
                        length = YNU.k(b, c, d);

                        if (length < bestLength)
                        {
                            improved = true;
                        }

                        bestLength = length;
                        break;
                }

                phase = nextPhase;
                fO.Y((object)this, (object)Di.b<object, object>("Total Edge Length: ", (object)length, 'ſ', 367));
            }
        }

        /// <summary> Normalizes the edge lengths constraints for the given type of segments.
        /// </summary>
        public void X(Yps b, YNi c, Yxv d)
        {
            // Constraints are refreshed before the sweep adds more; frozen pairs are not rebuilt
            // here.
            c.r();
            Yi events = a(c.Q());
            YB cursor = events.f();
            YNc.bQY current;
            YNc.bQG sweepLine = new YNc.bQG(c);

            // A start event inserts the segment into the sweep line and constrains it against its
            // neighbours; an end event removes it.
            while (cursor.X)
            {
                current = (YNc.bQY)cursor.h;

                switch (current.b())
                {
                    case 0:
                        YNt starting = current.c();
                        YNt[] neighbours = sweepLine.l(starting);
                        YNt previous = neighbours[0];
                        YNt next = neighbours[1];

                        // A neighbour gets constraint 1, which F widens by the extents, only if
                        // its sort value differs and M finds no linking edge. The segment with the
                        // lower sort value is always the first argument.
                        if (previous != null && previous.k() != starting.k() && !M(b, previous, starting))
                        {
                            c.F(previous, starting, 1);
                        }

                        if (next != null && starting.k() != next.k() && !M(b, starting, next))
                        {
                            c.F(starting, next, 1);
                        }

                        break;
                    case 1:
                        sweepLine.F(current.c());
                        break;
                }

                cursor.v();
            }

            // The solver works on c after all sweep constraints are in place.
            switch (heuristic)
            {
                case 0:
                    {
                        Yxk standard = new Yxk();
                        standard.k(c);

                        break;
                    }
                case 1:
                    {
                        YpZ ac = new YpZ();
                        ac.M(c);

                        break;
                    }
                case 2:
                    {
                        YxY ah = new YxY();
                        // YxY is switched with a(true) before it runs on c.
                        ah.a(true);
                        ah.a(c);

                        break;
                    }
            }
        }

        /// <summary>
        /// Each segment yields a start event at its previous segment's sort value and an end event
        /// at its next segment's sort value. Both links must therefore be non-null.
        /// </summary>
        protected Yi a(YB b)
        {
            Yi c = new Yi();

            while (b.X)
            {
                YNt d = (YNt)(b.h);
                YNc.bQY e = new YNc.bQY(d.i().k(), 0, d);
                YNc.bQY f = new YNc.bQY(d.d().k(), 1, d);
                c.Add(e);
                c.Add(f);
                b.v();
            }

            // Sorting with bQs puts the events in sweep order before X reads them.
            c.k(new YNc.bQs(this));

            return c;
        }

        protected static bool M(Yps b, YNt c, YNt d)
        {
            // Compares the links by reference: c's next must be the same object as d's previous.
            // The edge is then looked up from c's last node to d's first node.
            if (System.Object.ReferenceEquals(c.d(), d.i()))
            {
                YZ connection = c.j().s(d.e());

                return !(connection == null);
            }

            // The mirrored case with d before c; X skips constraining any pair for which M is
            // true.
            if (System.Object.ReferenceEquals(d.d(), c.i()))
            {
                YZ connection = d.j().s(c.e());

                return !(connection == null);
            }

            return false;
        }

        internal sealed class bQY
        {
            private double position;
            /// <summary>
            /// 0 marks a start event and 1 an end event.
            /// </summary>
            private int kind;
            private YNt segment;

            public bQY(double d, int e, YNt f)
            {
                segment = f;
                position = d;
                kind = e;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return position;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public int b()
            {
                return kind;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public YNt c()
            {
                return segment;
            }

            public override string ToString()
            {
                switch (kind)
                {
                    // Start events print as "S: ", end events as "E: ", followed by position and
                    // segment; any other kind gives null.
                    case 0: object[] bA = new object[4]; bA[0] = "S: "; bA[1] = position; bA[2] = " "; bA[3] = segment; return OJ.m(bA, 110, 86);
                    case 1: object[] bB = new object[4]; bB[0] = "E: "; bB[1] = position; bB[2] = " "; bB[3] = segment; return OJ.m(bB, 872, 848);
                    default: return null;
                }
            }

            internal static string i<T0, T1, T2>(T0 d, T1 e, T2 f, char g, int h) where T0 : class where T1 : class where T2 : class
            {
                // Each argument is cast to string before concatenation, so each must be a string.
                return string.Concat((string)(object)d, (string)(object)e, (string)(object)f);
            }
        }

        public sealed class bQs : IComparer
        {
            private readonly YNc owner;

            public int Compare(object b, object c)
            {
                YNc.bQY left = (YNc.bQY)b;
                YNc.bQY right = (YNc.bQY)c;

                // Events are ordered by position first.
                if (left.a() < right.a())
                {
                    return -1;
                }
                else if (left.a() > right.a())
                {
                    return 1;
                }

                // At equal positions starts come before ends, so a segment starting where another
                // ends still finds it on the sweep line and is constrained against it.
                if (left.b() == 0 && right.b() == 1)
                {
                    return -1;
                }

                if (left.b() == 1 && right.b() == 0)
                {
                    return 1;
                }

                // The last tie-breaker is the segment's sort value; events equal on all three keys
                // compare as 0.
                if (left.c().k() < right.c().k())
                {
                    return -1;
                }

                if (left.c().k() > right.c().k())
                {
                    return 1;
                }

                return 0;
            }

            internal bQs(YNc b)
            {
                owner = b;
            }

            internal static void o<T0>(T0 b, char c, char e)
            {
                // This call stays compiled because TRACE is defined at the top of the file.
                System.Diagnostics.Trace.WriteLine((object)b);
            }

            internal static System.Array m<T0>(T0 b, int c, short e, int f) where T0 : System.Type
            {
                // Creates a one-dimensional array of element type b with length c.
                return System.Array.CreateInstance(b, c);
            }

            internal static bool l(System.DateTime b, System.DateTime c, int e, int f)
            {
                return b >= c;
            }
        }

        internal sealed partial class bQG
        {
            /// <summary>
            /// The YNi whose segments this line holds.
            /// </summary>
            internal YNi s;

            internal bQG(YNi b)
            {
                // x holds the active segments in ascending order of k().
                x = new Yi();
                s = b;
            }

            public YNt[] l(YNt b)
            {
                YNt[] neighbours = new YNt[2];
                neighbours[0] = null;
                neighbours[1] = null;
                YN cell = x.k;
                YN previousCell = null;

                // Stops at the first segment whose sort value is not below b's. Example: with
                // values 2, 5 and 9, inserting 6 stops at 9, giving neighbours 5 and 9.
                while (cell != null && ((YNt)x.F(cell)).k() < b.k())
                {
                    previousCell = cell;
                    cell = x.O(cell);
                }

                // b goes at the place the walk found, with cell as its successor, which keeps x
                // sorted.
                x.h((object)b, cell);

                if (previousCell != null)
                {
                    // A neighbour with an equal sort value can be returned here, but X then adds
                    // no constraint for it.
                    neighbours[0] = (YNt)x.F(previousCell);
                }

                if (cell != null)
                {
                    neighbours[1] = (YNt)x.F(cell);
                }

                return neighbours;
            }

            public void F(YNt b)
            {
                // Called on the segment's end event, so it no longer affects segments inserted
                // later.
                x.Remove(b);
            }

            internal static System.Reflection.ConstructorInfo k<T0>(T0 b, System.Type[] c, char d, int e) where T0 : System.Type
            {
                // Returns the public constructor of b that takes the parameter types c.
                return b.GetConstructor(c);
            }
        }
    }

    /// <summary> Represents a segment as a node of the internal constraint graph.
    /// </summary>
    internal sealed partial class YNt
    {
        private fU root;
        /// <summary>
        /// Kept apart from root and read or written only through l() and a(fU).
        /// </summary>
        private fU mappingNode;
        /// <summary>
        /// Position in YNi's segment list and in the YNA matrix rows and columns.
        /// </summary>
        private int index;
        private short segmentType;
        /// <summary>
        /// Set together by G(YNt, YNt); YNc.a uses their sort values as event positions, and YNc.M
        /// compares them by reference.
        /// </summary>
        private YNt previous;
        private YNt next;
        /// <summary>
        /// Order key on the sweep line and the last tie-breaker in bQs.
        /// </summary>
        private int sortValue;
        /// <summary>
        /// Added to a constraint when this segment is the second argument of YNi.F; trailingExtent
        /// is added when it is the first.
        /// </summary>
        private int leadingExtent;
        private int trailingExtent;
        internal static byte[] JK;

        /// <summary> Constructs a new segment with the given node as internal root node.
        /// </summary>
        public YNt(fU o, int p, short q)
        {
            root = o;
            index = p;
            segmentType = q;
            // Node list of the segment, filled by b(fU) in chain order.
            cjs = new Yi();
        }

        /// <summary> Adds the given node to the nodes of this segment.
        /// </summary>
        public void b(fU o)
        {
            // BuildSegments adds the start node first and then each target along the chain, so e()
            // is the start and j() the last node reached.
            cjs.Add(o);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public fU l()
        {
            return mappingNode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(fU o)
        {
            mappingNode = o;
        }

        /// <summary> Returns the node of the constraint graph that represents this segment.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public fU f()
        {
            return root;
        }

        /// <summary> Returns the index of this segment.
        /// </summary>
        public int Y()
        {
            return index;
        }

        /// <summary> Returns the segment type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public short g()
        {
            return segmentType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool b()
        {
            // Type 1 and type 0 are the two orientations YNi accepts.
            return segmentType == 1;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool n()
        {
            return segmentType == 0;
        }

        public void G(YNt o, YNt p)
        {
            previous = o;
            next = p;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public YNt i()
        {
            return previous;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public YNt d()
        {
            return next;
        }

        /// <summary> Returns the first node of this segment.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public fU e()
        {
            return (fU)cjs.a;
        }

        /// <summary> Returns the last node of this segment.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public fU j()
        {
            return (fU)cjs.r;
        }

        /// <summary> Returns the nodes of this segment.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Yi m()
        {
            return cjs;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int k()
        {
            return sortValue;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void c(int o)
        {
            sortValue = o;
        }

        public override string ToString()
        {
            StringBuilder c = new StringBuilder();
            // The separator is empty before the first node and "-" afterwards, so nodes a, b and c
            // print as a-b-c.
            string d = string.Empty;
            vY nodes = cjs.m();

            while (nodes.T)
            {
                Ypt.boI.boM.m<StringBuilder, string>(c, d, '\u035C', 815);
                qq.Mu.Q<object, StringBuilder>(c, nodes.J(), 'Ɖ', 'Ǧ');
                d = "-";
            }

            return c.ToString();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int a()
        {
            return leadingExtent;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int o)
        {
            leadingExtent = o;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int h()
        {
            return trailingExtent;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(int o)
        {
            trailingExtent = o;
        }
    }

    /// <summary>lightweight matrix storing integer constraints between segment indices</summary>
    internal sealed class YNA
    {
        private int[][] values;

        public YNA(int a)
        {
            // Square a-by-a jagged int array; YNi reads int.MaxValue in a cell as no constraint.
            values = (int[][])fR.k(typeof(int), a, a);
        }

        public YNA(int a, int b)
        {
            values = (int[][])fR.k(typeof(int), a, b);
        }

        public void h(int a, int b, int c)
        {
            // Overwrites the cell without comparing; keeping the larger value is done by YNi.F.
            values[a][b] = c;
        }

        public int gN(int a, int b)
        {
            return values[a][b];
        }

        public int gN(YNt a, YNt b)
        {
            // Looks the cell up by the two segments' indices.
            return gN(a.Y(), b.Y());
        }

        internal static void D<T0, T1>(T1 a, T0 b, short c, char d) where T1 : System.IO.TextWriter
        {
            // Writes b as one line to the writer a.
            a.WriteLine((object)b);
        }
    }

    /// <summary>
    /// Stores a pair of segments together with a value.
    /// </summary>
    internal sealed class YNq
    {
        /// <summary>
        /// BuildFrozenPairs stores the source-facet segment in h and the other segment in A.
        /// </summary>
        protected internal YNt h;
        protected internal YNt A;
        /// <summary>
        /// The value taken from the edge's d() when the pair is built.
        /// </summary>
        protected double k;

        public YNq(YNt d, YNt e, double f)
        {
            h = d;
            A = e;
            k = f;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public YNt b()
        {
            return h;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public YNt c()
        {
            return A;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double a()
        {
            return k;
        }
    }
}
