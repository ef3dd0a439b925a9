/*
 * Runs a plane sweep over a set of nfT segments and gives one of two results: a graph whose nodes
 * are event points and whose edges join successive event points along each input segment, or pair
 * reports sent to an ATE callback. A() seeds the event queue with every segment's endpoints and
 * puts two border segments into the status. E(kernel, segments) then takes events one at a time in
 * the order of the kernel comparer: it collects the status segments that status.u reports at the
 * point, removes ending segments, reverses the run through the point, inserts starting segments,
 * and queues later crossings between the new neighbours. ATr keeps the status as a list of nodes,
 * each holding a chain of ATY linked by F, placed by ATv at insertion and by ATh on ties. The
 * field mode selects graph output (0, set by g) or the callback (1, set by d).
 */
namespace l {
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    internal sealed partial class nfX
    {
        /// <summary>
        /// 0 makes E add graph nodes and edges; 1 makes E report pairs through callback.
        /// </summary>
        protected int mode;

        private nfU geometry;

        private nfX.ATm listener;

        private Graph graph;

        /// <summary>
        /// Maps each graph edge made by E to its ATY; g later replaces each value with the input
        /// nfT held in the ATY's k.
        /// </summary>
        private Ds segmentMap;

        /// <summary>
        /// Maps each graph node made by E to the event point it stands for.
        /// </summary>
        private DC pointMap;

        private nfX.ATE callback;

        [System.Runtime.CompilerServices.SpecialName]
        public void a(nfX.ATm c)
        {
            this.listener = c;
        }

        /// <summary>
        /// Switches to pair-report mode: the graph and both maps are cleared, and callback receives
        /// pairs from E while mode stays 1.
        /// </summary>
        public void d(nfU c, Dy e, nfX.ATE f)
        {
            this.callback = f;
            this.graph = null;
            this.segmentMap = null;
            this.pointMap = null;
            this.mode = 1;
        }

        public void g(nfU kernel, Dy segments, nfV graphBuilder, DC nodePoints, Ds edgeSegments)
        {
            // graph is obtained from graphBuilder.k(), and graph.k() is called on it before the
            // sweep adds anything.
            this.graph = graphBuilder.k();
            this.graph.k();
            this.pointMap = nodePoints;
            this.segmentMap = edgeSegments;
            this.mode = 0;
            this.E(kernel, segments);
            // The edge list is filled before any twin is added, so the loop below visits only
            // edges made by the sweep and never the twins it creates.
            DB edges = new DB(this.graph.C);
            Di edgeCursor = this.graph.EC();
            while (edgeCursor.r)
            {
                edges.Add(edgeCursor.T);
                edgeCursor.e();
            }
            // nz.K receives the edge list together with an ATK, which ranks edges by their ATY
            // through ATh and then by index.
            nz.K(edges, new nfX.ATK(this, edgeSegments));
            for (int j = 0; j < edges.get_Count(); j = j + 1)
            {
                Dp edge = (Dp)edges.M(j);
                // Each sweep edge gets a twin built by graph.X from edge.A to edge.d, and the two
                // are handed to graphBuilder.v as a pair.
                Dp twin = this.graph.X(edge.A, edge.A.b, edge.d, (Dp)null, DU.o, DU.o);
                graphBuilder.v(edge, twin);
                nfX.ATY segment = (nfX.ATY)edgeSegments.l(edge);
                // segment.a() decides which edge of the pair goes to graphBuilder.S: the sweep's
                // edge when it holds, the twin otherwise.
                if (segment.a())
                {
                    graphBuilder.S(edge);
                }
                else
                {
                    graphBuilder.S(twin);
                }
                // From here on both edges map to the input nfT instead of the ATY.
                edgeSegments.U(edge, segment.k);
                edgeSegments.U(twin, segment.k);
            }
        }

        public void g(nfU kernel, Dy segments, Graph targetGraph, DC nodePoints, Ds edgeSegments)
        {
            this.graph = targetGraph;
            targetGraph.k();
            this.pointMap = nodePoints;
            this.segmentMap = edgeSegments;
            this.mode = 0;
            this.E(kernel, segments);
            // Same sweep without twins; afterwards each edge's ATY mapping is replaced by the
            // input nfT from k.
            Di edgeCursor = targetGraph.EC();
            while (edgeCursor.r)
            {
                Dp edge = edgeCursor.T;
                object original = ((nfX.ATY)edgeSegments.l(edge)).k;
                edgeSegments.U(edge, original);
                edgeCursor.e();
            }
        }

        public void E(nfU kernel, Dy segments)
        {
            this.geometry = kernel;
            // Events are keyed by point and ordered with the kernel comparer from at(), which is
            // the same comparer A uses to orient each segment.
            nfy events = new nfy(kernel.at());
            nfX.ATr status = new nfX.ATr(this);
            // A fills events and places the two border segments into status before the first event
            // is taken.
            this.A(segments, events, status);
            // neighbors and containing are reused across events; status.u clears containing and
            // overwrites both neighbor slots on every call.
            nfX.ATY[] neighbors = new nfX.ATY[2];
            DB containing = new DB();
            DH node = null;
            while (!events.get_Empty())
            {
                // Each round reads the key from events.ii(), fetches its ATO with nX and passes
                // the same key to nV before doing anything else; crossings found later in the
                // round are added with B.
                object key = events.ii();
                nfX.ATO current = (nfX.ATO)events.nX(key);
                nfQ point = current.j;
                events.nV(key);
                // The listener sees each event before the status changes for it.
                if (this.listener != null)
                {
                    this.listener.m(current);
                }
                status.u(point, containing, neighbors);
                // Graph mode creates one node per event point; each segment reported at the point
                // gets a graph.X edge between this node and segment.l, and segment.l then moves
                // here. A segment reported at p1, p2 and p3 in turn thus yields edges p1–p2 and
                // p2–p3.
                if (this.mode == 0)
                {
                    node = this.graph.F();
                    this.pointMap.U(node, point);
                    for (int i = 0; i < containing.get_Count(); i++)
                    {
                        nfX.ATY segment = (nfX.ATY)containing.M(i);
                        Dp edge = this.graph.X(node, node.b, segment.l, (Dp)null, DU.o, DU.o);
                        this.segmentMap.U(edge, segment);
                        segment.l = node;
                    }
                }
                // Ending segments leave first, then status.ef(point) reverses the run through the
                // point, then starting segments go in; this way the reversal touches only segments
                // that continue past the point.
                for (int i = 0; i < current.g.get_Count(); i++)
                {
                    nfX.ATY ending = (nfX.ATY)current.g.M(i);
                    status.E(ending);
                }
                status.ef(point);
                for (int i = 0; i < current.y.get_Count(); i++)
                {
                    nfX.ATY starting = (nfX.ATY)current.y.M(i);
                    // starting.l records this event's node as the segment's first graph node; in
                    // mode 1 node stays null.
                    starting.l = node;
                    status.u(point, starting);
                }
                // Mode 1 adds the starting segments to containing and calls callback.v for every
                // ordered pair, each segment also paired with itself; k segments give k*k calls,
                // for example 3 give 9.
                if (this.mode == 1)
                {
                    containing.f(current.y);
                    for (int i = 0; i < containing.get_Count(); i++)
                    {
                        object first = containing.M(i);
                        for (int k = 0; k < containing.get_Count(); k++)
                        {
                            object second = containing.M(k);
                            this.callback.v(first, second);
                        }
                    }
                }
                // After the update, the segment after neighbors[0] and the one before neighbors[1]
                // in the status are tested against them for a crossing beyond the sweep point.
                nfX.ATY next = status.m(neighbors[0]);
                this.E(point, events, neighbors[0], next);
                nfX.ATY previous = status.ef(neighbors[1]);
                this.E(point, events, previous, neighbors[1]);
            }
        }

        private void A(Dy segments, nfy events, nfX.ATr status)
        {
            // index numbers each ATY in input order; the two borders take the next two values.
            int index = 0;
            IComparer comparer = this.geometry.at();
            double bound = 1.0;
            DV cursor = segments.n();
            while (cursor.J)
            {
                nfT segment = (nfT)cursor.i();
                nfQ start = segment.d();
                nfQ end = segment.b();
                // Endpoints are swapped so that start is not after end under the kernel comparer,
                // which keeps each start event ahead of its end event.
                if (comparer.Compare(start, end) > 0)
                {
                    nfQ swap = end;
                    end = start;
                    start = swap;
                }
                // The absolute values of HB and Hl for both endpoints drive bound, which doubles
                // from 1.0 until it exceeds all of them; a largest value of 5 gives 1, 2, 4, 8.
                double startX = this.geometry.HB(start);
                double startY = this.geometry.Hl(start);
                double endX = this.geometry.HB(end);
                double endY = this.geometry.Hl(end);
                if (startX < 0.0)
                {
                    startX = -startX;
                }
                if (startY < 0.0)
                {
                    startY = -startY;
                }
                if (endX < 0.0)
                {
                    endX = -endX;
                }
                if (endY < 0.0)
                {
                    endY = -endY;
                }
                while (startX >= bound || startY >= bound || endX >= bound || endY >= bound)
                {
                    bound *= 2.0;
                }
                // Endpoints shared by several segments reuse one ATO, so each point is processed
                // once with all its starting (y) and ending (g) segments.
                nfX.ATO startEvent = (nfX.ATO)events.nX(start);
                if (startEvent == null)
                {
                    startEvent = new nfX.ATO(start);
                    events.B(start, startEvent);
                }
                nfX.ATO endEvent = (nfX.ATO)events.nX(end);
                if (endEvent == null)
                {
                    endEvent = new nfX.ATO(end);
                    events.B(end, endEvent);
                }
                // When Qi.b holds for start and end, no ATY is made, but both event points are
                // still queued and processed.
                if (!Qi.b(start, end, 875, 805))
                {
                    nfX.ATY item = new nfX.ATY(this, start, end, segment, index++);
                    startEvent.y.Add(item);
                    endEvent.g.Add(item);
                }
            }
            // Corners from sX(±bound, ±bound) give a top and a bottom border via sy; these go
            // straight into status and into no event's lists, so no event ever removes them and
            // the status is never empty during the sweep.
            nfQ leftTop = this.geometry.sX(-bound, bound);
            nfQ rightTop = this.geometry.sX(bound, bound);
            nfQ leftBottom = this.geometry.sX(-bound, -bound);
            nfQ rightBottom = this.geometry.sX(bound, -bound);
            nfT topBorder = this.geometry.sy(leftTop, rightTop);
            nfT bottomBorder = this.geometry.sy(leftBottom, rightBottom);
            nfX.ATY value = new nfX.ATY(this, leftTop, rightTop, topBorder, index++);
            nfX.ATY value2 = new nfX.ATY(this, leftBottom, rightBottom, bottomBorder, index++);
            status.u(leftTop, value);
            status.u(leftBottom, value2);
        }

        /// <summary>
        /// Queues a crossing of first and second only when all three conditions hold: it is
        /// strictly after sweepPoint, each chain (followed through F) has some segment whose end Y
        /// lies after the crossing, and events.ng does not report the point. A crossing at or past
        /// every end in a chain needs no new event, since A already queued each end.
        /// </summary>
        protected void E(object sweepPoint, nfy events, nfX.ATY first, nfX.ATY second)
        {
            nfQ intersection = first.C.N(second.C);
            if (intersection == null)
            {
                return;
            }
            if (this.geometry.at().Compare(sweepPoint, intersection) >= 0)
            {
                return;
            }
            bool beforeFirstEnd = false;
            do
            {
                if (this.geometry.at().Compare(intersection, first.Y) < 0)
                {
                    beforeFirstEnd = true;
                }
                first = first.F;
            }
            while (first != null && !beforeFirstEnd);
            bool beforeSecondEnd = false;
            do
            {
                if (this.geometry.at().Compare(intersection, second.Y) < 0)
                {
                    beforeSecondEnd = true;
                }
                second = second.F;
            }
            while (second != null && !beforeSecondEnd);
            if (!beforeFirstEnd || !beforeSecondEnd)
            {
                return;
            }
            if (events.ng(intersection))
            {
                return;
            }
            nfX.ATO value = new nfX.ATO(intersection);
            events.B(intersection, value);
        }

        public nfX()
        {
        }
        /// <summary>
        /// One active piece of an input segment in the sweep, running from bus to Y with C built by
        /// the kernel's sy. It keeps its input nfT k, index S, status node Q, last graph node l,
        /// and the next ATY F that shares the same status node.
        /// </summary>
        public sealed class ATY
        {
            internal DH l;

            internal nC Q;

            internal nfQ bus;

            internal nfQ Y;

            internal nfT k;

            internal int S;

            internal nfT C;

            /// <summary>
            /// F links ATY that ATv ranked equal when they were inserted; each chain is kept in
            /// ascending S.
            /// </summary>
            internal nfX.ATY F;

            private readonly nfX owner;

            public ATY(nfX c, nfQ e, nfQ f, nfT h, int i)
            {
                this.owner = c;
                this.bus = e;
                this.Y = f;
                this.S = i;
                this.k = h;
                this.C = this.owner.geometry.sy(this.bus, this.Y);
                this.F = null;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(nfX.ATY c)
            {
                this.F = c;
            }

            public bool P()
            {
                return this.F != null;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(nC c)
            {
                this.Q = c;
            }

            public override string ToString()
            {
                return nUj.A(this.bus, " ", this.Y, '\u009D', 'ø');
            }

            /// <summary>
            /// True when Qi.b holds for bus and the input segment's d(); g uses it to choose which
            /// edge of a twin pair goes to graphBuilder.S.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public bool a()
            {
                return Qi.b(this.bus, this.k.d(), 774, 840);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public int b()
            {
                return this.S;
            }
        }

        /// <summary>
        /// Event for point j: y lists segments starting there and g those ending there; crossing
        /// events queued by E have both lists empty.
        /// </summary>
        public sealed class ATO
        {
            public DB y;

            public DB g;

            internal nfQ j;

            public ATO(nfQ c)
            {
                this.j = c;
                this.y = new DB();
                this.g = new DB();
            }

            [System.Runtime.CompilerServices.SpecialName]
            public object a()
            {
                return this.j;
            }

            public override string ToString()
            {
                return gO.v( this.j, 'À', 159);
            }

            /// <summary>
            /// Runs a state loop until state 3 or 9: state 1 sets result to text with oldValue
            /// replaced by newValue via string.Replace, state 7 sets it to null, and state 6
            /// chooses between them from offset, key and counter.
            /// </summary>
            internal static string V<T0, T1, T2>(T2 text, T1 oldValue, T0 newValue, int key, short offset) where T0 : class where T1 : class where T2 : class
            {
                string result = null;
                int parity = 0;
                int counter = 0;
                byte[] table1 = neH.AmU.rV;
                byte[] table2 = wT.rc;
                char[] table3 = wy.rg;
                byte[] table4 = nMV.L;
                int state = 11;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                            state = table2[330] - 236;
                            break;
                        case 1:
                            result = ((string)(object)text).Replace((string)(object)oldValue, (string)(object)newValue);
                            state = table3[196] - 61226;
                            break;
                        case 2:
                            counter++;
                            parity = offset * offset;
                            parity = offset + parity;
                            state = 4;
                            break;
                        case 3:
                        case 9:
                            return result;
                        case 4:
                        case 8:
                            state = parity % 2 != 0 ? table4[47] / 9 : 9;
                            break;
                        case 5:
                            state = 6;
                            break;
                        case 6:
                            state = ((offset ^ key) - 74 ^ counter) == 0 ? 1 : 7;
                            break;
                        case 7:
                            result = null;
                            state = table2[330] - 236;
                            break;
                        case 11:
                            counter = 0;
                            state = 6;
                            break;
                        default:
                            state = table1[80] - 115;
                            break;
                    }
                }
            }
        }

        private sealed partial class ATr
        {
            private nfX.ATv comparer;

            private readonly nfX owner;

            /// <summary>
            /// Walks the status nodes in list order and sorts each by the sign of sV(segment.C, c).
            /// Every chain at a 0 node is added to e; f[0] gets the value of the last positive node
            /// and f[1] the value of the first negative node. A 0 after any negative throws,
            /// because the list must run positive, then zero, then negative.
            /// </summary>
            internal void u(nfQ c, DB e, nfX.ATY[] f)
            {
                e.Clear();
                nC node = this.l.E;
                nC lastPositive = null;
                nC firstNegative = null;
                bool passed = false;
                while (node != null)
                {
                    nfX.ATY segment = (nfX.ATY)this.l.v(node);
                    int side = this.owner.geometry.sV(segment.C, c);
                    if (side > 0)
                    {
                        lastPositive = node;
                    }
                    if (side == 0)
                    {
                        if (passed)
                        {
                            throw new System.Exception("YStruct not correct on get !");
                        }
                        do
                        {
                            e.Add(segment);
                            segment = segment.F;
                        }
                        while (segment != null);
                    }
                    else if (side < 0)
                    {
                        if (!passed)
                        {
                            firstNegative = node;
                        }
                        passed = true;
                    }
                    node = this.l.c(node);
                }
                f[0] = (nfX.ATY)this.l.v(lastPositive);
                f[1] = (nfX.ATY)this.l.v(firstNegative);
            }

            /// <summary>
            /// Sets ATv's point to c, then inserts e before the first node where Compare(e,
            /// current) is positive, or at the end when there is none. A node ranked 0 takes e into
            /// its chain by S: with chain S 2→5, S 4 goes between them, S 1 becomes the new head
            /// stored in the node, and S 7 goes last. In every case e.Q ends as the node that now
            /// holds e or its chain.
            /// </summary>
            internal void u(nfQ c, nfX.ATY e)
            {
                nC node = this.l.E;
                this.comparer.u(c);
                while (node != null)
                {
                    nfX.ATY current = (nfX.ATY)this.l.v(node);
                    int num = this.comparer.Compare(e, current);
                    if (num > 0)
                    {
                        e.a(this.l.E(e, node));
                        return;
                    }
                    if (num == 0)
                    {
                        nfX.ATY previous = null;
                        while (current.b() < e.b())
                        {
                            previous = current;
                            current = current.F;
                            if (current == null)
                            {
                                break;
                            }
                        }
                        if (previous == null)
                        {
                            current = (nfX.ATY)this.l.v(node);
                            e.a(current);
                            this.l.G(node, e);
                        }
                        else
                        {
                            e.a(previous.F);
                            previous.a(e);
                        }
                        e.a(node);
                        return;
                    }
                    node = this.l.c(node);
                }
                e.a(this.l.k(e, null));
            }

            /// <summary>
            /// Removes c through its node Q. A head with no chain drops the node; a head with a
            /// chain hands the node to c.F, whose Q already points there; a chain member is
            /// unlinked from its predecessor.
            /// </summary>
            internal void E(nfX.ATY c)
            {
                nfX.ATY nfS = (nfX.ATY)this.l.v(c.Q);
                if (nfS == c)
                {
                    if (c.F == null)
                    {
                        this.l.m(c.Q);
                        return;
                    }
                    this.l.G(c.Q, c.F);
                    return;
                }
                while (nfS.F != c)
                {
                    nfS = nfS.F;
                }
                nfS.F = c.F;
            }

            /// <summary>
            /// Collects, in list order, each node head whose C.HK(c) holds and passes them to
            /// ef(DB); these heads must form one unbroken run of nodes, otherwise it throws.
            /// </summary>
            internal void ef(nfQ c)
            {
                DB containing = new DB();
                nC node = this.l.E;
                nC last = null;
                bool flag = false;
                while (node != null)
                {
                    nfX.ATY segment = (nfX.ATY)this.l.v(node);
                    if (!segment.C.HK(c))
                    {
                        if (last != null)
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        if (flag)
                        {
                            throw new System.Exception("YStruct not correct on swap !");
                        }
                        last = node;
                        containing.Add(segment);
                    }
                    node = this.l.c(node);
                }
                this.ef(containing);
            }

            /// <summary>
            /// Reverses the run in place. Starting from the node that holds c[0], the node at each
            /// step is checked with Qi.b against c in forward order and then given c in backward
            /// order, so nodes holding x, y, z end up holding z, y, x. Each ATY in a moved chain
            /// has its Q reset to its new node.
            /// </summary>
            internal void ef(DB c)
            {
                if (c.get_Count() != 0)
                {
                    nC node = this.l.E;
                    object first = c.M(0);
                    while (this.l.v(node) != first)
                    {
                        node = this.l.c(node);
                    }
                    for (int i = c.get_Count() - 1; i >= 0; i--)
                    {
                        if (Qi.b(this.l.v(node), c.M(c.get_Count() - 1 - i), 149, 219))
                        {
                            nfX.ATY nfS = (nfX.ATY)c.M(i);
                            this.l.G(node, nfS);
                            while (true)
                            {
                                nfS.a(node);
                                nfS = nfS.F;
                                if (nfS == null)
                                {
                                    break;
                                }
                            }
                            node = this.l.c(node);
                        }
                        else
                        {
                            throw new System.Exception("Cannot swap segments");
                        }
                    }
                }
            }

            /// <summary>
            /// Value of the node after c's node, or null when there is none.
            /// </summary>
            internal nfX.ATY m(nfX.ATY c)
            {
                nC node = this.l.c(c.Q);
                if (node != null)
                {
                    return (nfX.ATY)this.l.v(node);
                }
                return null;
            }

            /// <summary>
            /// Value of the node before c's node, or null when there is none.
            /// </summary>
            internal nfX.ATY ef(nfX.ATY c)
            {
                nC node = this.l.l(c.Q);
                if (node != null)
                {
                    return (nfX.ATY)this.l.v(node);
                }
                return null;
            }

            public ATr(nfX c)
            {
                this.owner = c;
                this.l = new nH();
                this.comparer = new nfX.ATv(this.owner);
            }
        }

        /// <summary>
        /// Ranks a segment being inserted against a status segment at point y, which ATr.u sets
        /// before each insertion. The sign DU gives for second's endpoints and y is negated, and
        /// only a 0 falls back to ATh.
        /// </summary>
        internal sealed class ATv : IComparer, nz.AE
        {
            internal nfQ y;

            internal IComparer buv;

            private readonly nfX owner;

            internal ATv(nfX c)
            {
                this.owner = c;
                this.buv = new nfX.ATh(this.owner);
            }

            internal void u(nfQ c)
            {
                this.y = c;
            }

            public int Compare(object c, object e)
            {
                nfX.ATY first = (nfX.ATY)c;
                nfX.ATY second = (nfX.ATY)e;
                int num = this.owner.geometry.DU(second.bus, second.Y, this.y);
                if (num != 0)
                {
                    return -num;
                }
                return this.buv.Compare(first, second);
            }
        }

        internal sealed class ATh : IComparer, nz.AE
        {
            internal IComparer j;

            private readonly nfX owner;

            public int Compare(object c, object e)
            {
                if (c == e)
                {
                    return 0;
                }
                nfX.ATY first = (nfX.ATY)c;
                nfX.ATY second = (nfX.ATY)e;
                return this.j.Compare(second.C, first.C);
            }

            public ATh(nfX c)
            {
                this.owner = c;
                this.j = this.owner.geometry.@as();
            }

            /// <summary>
            /// Runs a state loop until state 8 returns result: states 1, 2 and 4 set it to
            /// Math.Abs(value), state 7 sets it to a fixed constant, and state 9 branches on
            /// offset, key and counter.
            /// </summary>
            internal static double E(double value, char key, short offset)
            {
                double result = 0.0;
                int parity = 0;
                int counter = 0;
                char[] table1 = Dg.nj;
                byte[] table2 = pw.qg.rQ;
                char[] table3 = iz.X;
                char[] table4 = nes.ra;
                char[] table5 = Cs.rX;
                int state = 0;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                        case 6:
                            counter = 0;
                            state = table2[11] / 3;
                            break;
                        case 1:
                        case 2:
                        case 4:
                            result = Math.Abs(value);
                            state = table3[448] - 64754;
                            break;
                        case 3:
                            state = parity % 2 != 0 ? table4[220] - 37548 : 8;
                            break;
                        case 5:
                            state = table5[8] - 61359;
                            break;
                        case 7:
                            result = 14.836171926376378;
                            state = 10;
                            break;
                        case 8:
                            return result;
                        case 9:
                            state = ((offset ^ key) - 87 ^ counter) == 0 ? table1[176] - 24489 : 7;
                            break;
                        case 10:
                            counter++;
                            parity = key * key;
                            parity = key + parity;
                            state = 3;
                            break;
                        default:
                            state = table1[153] - 54300;
                            break;
                    }
                }
            }

            /// <summary>
            /// Runs a state loop until state 2 or 7 returns result: state 3 sets it to
            /// Convert.FromBase64String of c, states 0 and 1 set it to null, and state 8 branches
            /// on f, e and counter.
            /// </summary>
            internal static byte[] w<T0>(T0 c, char e, short f) where T0 : class
            {
                byte[] result = null;
                int counter = 0;
                char[] table1 = iz.X;
                byte[] table2 = nMV.L;
                byte[] table3 = yO.B;
                int state = 4;
                while (true)
                {
                    switch (state)
                    {
                        case 0:
                        case 1:
                            result = null;
                            state = 10;
                            break;
                        case 2:
                        case 7:
                            return result;
                        case 3:
                            result = System.Convert.FromBase64String((string)(object)c);
                            state = 10;
                            break;
                        case 4:
                            counter = 0;
                            state = 8;
                            break;
                        case 5:
                            state = 10;
                            break;
                        case 6:
                            state = table3[48] - 123;
                            break;
                        case 8:
                            state = ((f ^ e) - 87 ^ counter) == 0 ? 3 : table1[65] - 6918;
                            break;
                        case 9:
                            state = 8;
                            break;
                        case 10:
                            counter++;
                            state = (f * f + f) % 2 == 0 ? 2 : table2[47] - 45;
                            break;
                        default:
                            state = table1[346] - 35034;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Orders graph edges by the ATY each one maps to in segmentMap: first through ATh, then
        /// through nz.m on the two S indices in swapped order.
        /// </summary>
        internal sealed class ATK : IComparer, nz.AE
        {
            private Ds segmentMap;

            private nfX.ATh comparer;

            private readonly nfX owner;

            public ATK(nfX c, Ds e)
            {
                this.owner = c;
                this.segmentMap = e;
                this.comparer = new nfX.ATh(this.owner);
            }

            public int Compare(object c, object e)
            {
                if (c == e)
                {
                    return 0;
                }
                int num = this.comparer.Compare(this.segmentMap.l(c), this.segmentMap.l(e));
                if (num != 0)
                {
                    return num;
                }
                nfX.ATY first = (nfX.ATY)this.segmentMap.l(c);
                nfX.ATY second = (nfX.ATY)this.segmentMap.l(e);
                return nz.m(second.b(), first.b());
            }
        }

        /// <summary>
        /// Receives the segment pairs that E reports while mode is 1.
        /// </summary>
        public interface ATE
        {
            void v(object p0, object p1);
        }

        /// <summary>
        /// Notified with each event as E takes it, before the status is changed.
        /// </summary>
        public interface ATm
        {
            void m(nfX.ATO p0);
        }
    }
}
