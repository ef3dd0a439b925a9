/*
 * Keeps per-edge shapes (strings of eDU direction characters), integer angles, indices and
 * weights, plus a node type of 0, 1 or 2, on top of the face-embedded graph wrapper eLy. It uses
 * this data to assign, split, merge and check those shapes. Edge records live in a map taken from
 * the graph's Vn and are created lazily by Ic. Node types live in the eKe wrapper when the wrapped
 * graph is one, and otherwise in a lazily filled map taken from VP. T walks the faces outward from
 * a start edge to derive shapes, IN and Y split edges, and vc and vr merge type-2 nodes away; vK,
 * vt, vX and vP throw on inconsistent data. vW must be called last to release the maps and, when
 * this instance created it, the oriented graph.
 */
using System.Text;
using hP.eDm;
using m;
using System;
using Math = System.Math;
using Object = System.Object;
using Cloneable = System.ICloneable;
using zaldaNia.jalsaTro.Algorithms;


namespace m {
    internal class eDp {
        /// <summary>
        /// Entries added through a(eDG) and handed out again by i(); nothing else in this class
        /// reads them.
        /// </summary>
        private eB entries;
        private eLy orientedGraph;
        private eKe extendedGraph;
        /// <summary>
        /// Map from edge to RME, filled on first access by Ic and released in vW through rD.
        /// </summary>
        private WO edgeData;
        /// <summary>
        /// Map from node to RMj. It is only allocated when the oriented graph is not an eKe, so eO
        /// must not be reached in the other case.
        /// </summary>
        private WR nodeData;
        /// <summary>
        /// True only when the Graph constructor built the eLy itself; vW then calls Re on it.
        /// </summary>
        private bool ownsOrientedGraph;
        /// <summary>
        /// Added to a double angle in Rn(Wv, double) before the value is converted to the stored
        /// int.
        /// </summary>
        private static double epsilon = .001;

        /// <summary>
        /// Wraps a plain graph in a new eLy. The ownership flag is set only after the chained
        /// constructor has finished, so vW releases that eLy.
        /// </summary>
        public eDp(zaldaNia.jalsaTro.Algorithms.Graph graph)
            : this(new eLy(graph)) {
            ownsOrientedGraph = true;
        }

        public eDp(eLy graph)
            : base() {
            orientedGraph = graph;
            // With an eKe, node types are read and written through its d and dK, so no node map is
            // allocated.
            if (orientedGraph is eKe) {
                extendedGraph = (eKe)orientedGraph
                ;
            }
            else {
                extendedGraph = null;
                nodeData = p().VP();
            }
            entries = new eB();
            // Edge data is always allocated, whatever kind of oriented graph is passed in.
            edgeData = p().Vn()
            ;
        }

        public eDp(eKe graph)
            : this((eLy)graph) {
        }

        /// <summary>
        /// Returns the underlying graph; this member and the ones that follow up to A(Wv) only
        /// forward to orientedGraph.
        /// </summary>
        public virtual zaldaNia.jalsaTro.Algorithms.Graph p() {
            return orientedGraph.k();
        }

        public virtual m.eLy o() {
            return orientedGraph;
        }

        public virtual Wv IM(Wv edge) {
            return orientedGraph.MM(edge);
        }

        public virtual void RK(Wv edge, Wv twin) {
            orientedGraph.b(edge, twin);
        }

        public virtual exW Y() {
            return orientedGraph.U();
        }

        public virtual exT y() {
            return orientedGraph.s();
        }

        public virtual void a(exT face) {
            orientedGraph.d(face);
        }

        public virtual int U() {
            return orientedGraph.G();
        }

        public virtual exT Y(Wv edge) {
            return orientedGraph.MK(edge);
        }

        public virtual void A() {
            orientedGraph.Y();
        }

        public virtual void G() {
            orientedGraph.A();
        }

        public virtual exe vB() {
            return orientedGraph.DV();
        }

        public virtual void a(exe faceMap) {
            orientedGraph.a(faceMap);
        }

        public virtual bool c() {
            return orientedGraph.p();
        }

        public virtual void Iu(Wv edge) {
            orientedGraph.Mx(edge);
        }

        public virtual bool A(Wv edge) {
            return orientedGraph.MD(edge);
        }

        /// <summary>
        /// Stores a node type (0, 1 or 2) either in the eKe wrapper or in this instance's node map.
        /// The typed setters In, IW and IM all route through here.
        /// </summary>
        protected virtual void RK(WC node, int type) {
            if (extendedGraph == null) {
                eO(node).r(type);
            }
            else {
                extendedGraph.dK(node, type);
            }
        }

        /// <summary>
        /// Reads the node type back. A node that has no RMj yet gets a new one here, and its type
        /// defaults to 0.
        /// </summary>
        protected virtual int IV(WC node) {
            if (extendedGraph == null) {
                return eO(node).G();
            }
            else {
                return extendedGraph.d(node);
            }
        }

        /// <summary>
        /// Copies node types from the eKe wrapper's predicates: th gives 0, ez gives 1 and tg gives
        /// 2. Because the checks run in that order, a node matching several ends with the last one.
        /// With a non-eKe graph nothing is copied.
        /// </summary>
        public virtual void vv() {
            if (orientedGraph is eKe) {
                eKe graph = (eKe)orientedGraph
                ;
                WB nodes = p().VD();
                while (nodes.Q) {
                    WC node = nodes.f;
                    if (graph.th(node)) {
                        In(node);
                    }
                    if (graph.ez(node)) {
                        IW(node);
                    }
                    if (graph.tg(node)) {
                        IM(node);
                    }
                    nodes.L();
                }
            }
            else {
                return;
            }
        }

        public virtual bool Iu(WC node) {
            return IV(node) == 1;
        }

        public virtual void IW(WC node) {
            RK(node, 1);
        }

        public virtual bool IK(WC node) {
            return IV(node) == 0;
        }

        public virtual void In(WC node) {
            RK(node, 0);
        }

        /// <summary>
        /// Counts the nodes whose type is 1, walking every node once.
        /// </summary>
        public virtual int vd() {
            int count = 0;
            WB nodes = p().VD();
            while (nodes.Q) {
                WC node = nodes.f;
                if (Iu(node)) {
                    count++;
                }
                nodes.L();
            }
            return count;
        }

        public virtual void IM(WC node) {
            RK(node, 2);
        }

        public virtual bool Ic(WC node) {
            return IV(node) == 2;
        }

        /// <summary>
        /// True for type 2 or type 1; type 0 nodes are excluded.
        /// </summary>
        public virtual bool Ix(WC node) {
            return Ic(node) || Iu(node);
        }

        /// <summary>
        /// Sets the edge's int angle directly. Note that RK(Wv, int) sets the index and RK(Wv,
        /// double) sets the weight, not the angle.
        /// </summary>
        public virtual void Rn(Wv edge, int angle) {
            Ic(edge).b(angle);
        }

        /// <summary>
        /// The double angle is shifted by epsilon and passed through the conversion helpers; the
        /// resulting int is stored as the angle.
        /// </summary>
        public virtual void Rn(Wv edge, double angle) {
            Ic(edge).b(Wi.yE(pO.Uz.a(angle + epsilon, 536, 512)));
        }

        public virtual int IW(Wv edge) {
            return Ic(edge).d();
        }

        public virtual String IS(Wv edge) {
            return Ic(edge).b();
        }

        public virtual void RK(Wv edge, String shape) {
            Ic(edge).a(shape);
        }

        /// <summary>
        /// Wraps the single character in a one-character string, so a shape set this way is always
        /// simple.
        /// </summary>
        public virtual void RK(Wv edge, char shape) {
            char[] chars = new char[1];
            chars[0] = shape;
            Ic(edge).a(new String(chars));
        }

        public virtual void RK(Wv edge, eDU direction) {
            Ic(edge).a(direction.ToString());
        }

        /// <summary>
        /// Gives the twin the reverse of this edge's shape as built by Z, or a null shape when this
        /// edge has none.
        /// </summary>
        public virtual void IK(Wv edge) {
            Wv twin = IM(edge);
            String shape = IS(edge);
            if (shape == null) {
                RK(twin, (String)null);
            }
            else {
                RK(twin, Z(shape));
            }
        }

        /// <summary>
        /// Builds the twin's shape by walking the characters from last to first and mapping each
        /// one through d(), the same mapping used elsewhere to get a twin's direction. A shape with
        /// characters in order A, B yields d(B), d(A).
        /// </summary>
        public static String Z(String shape) {
            StringBuilder builder = new StringBuilder();
            for (int index = iz.Wz.M<string>(shape, 'İ', 'ĵ') - 1; index >= 0; index--) {
                eDU direction = eDU.Y(Gf.Y<string>(shape, index, 'ē', 282));
                direction = direction.d();
                Wp.NN.q<System.Text.StringBuilder, string>(builder, direction.ToString(), 715, 'ˮ');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Assigns a shape to every edge face by face. A face can only be processed once one of its
        /// edges has been reached from a neighbouring face, which stores that edge in entryEdges.
        /// The loop ends after U() faces have been processed. The temporary face index map is
        /// released at the end through a(faceIndices).
        /// </summary>
        public virtual void T(WO labels, Wv startEdge, eDU startDirection) {
            exT face;
            // Both arrays are indexed by the number each face receives in faceIndices during the
            // first pass.
            bool[] done = new bool[U()];
            Wv[] entryEdges = new Wv[U()];
            exe faceIndices = vB();
            int counter = 0;
            exW faces = Y();
            while (faces.Q) {
                exT nextFace = faces.hd();
                faceIndices.Rz(nextFace, counter);
                entryEdges[counter] = null;
                done[counter] = false;
                counter++;
                faces.L();
            }
            exW cursor = Y();
            Wv last = IM(startEdge);
            exT startFace = Y(last);
            // The seed: the twin of the start face's entry edge is given the start direction, so
            // the first face has a shape to read its incoming direction from.
            RK(IM(last), startDirection.ToString());
            entryEdges[faceIndices.L(startFace)] = last;
            int processed = 0;
            face = startFace;
            while (processed < U()) {
                // Skips faces that are already done or not yet reachable. The cursor wraps to a
                // fresh face iterator when it runs out, so faces are revisited until they become
                // reachable.
                if (done[faceIndices.L(face)] || entryEdges[faceIndices.L(face)] == null) {
                    cursor.L();
                    if (!cursor.Q) {
                        cursor = Y();
                    }
                    face = cursor.hd();
                    continue;
                }
                Wv edge = entryEdges[faceIndices.L(face)];
                // The incoming direction is the reverse of the first character of the entry edge's
                // twin shape.
                eDU direction = eDU.Y(IS(IM(edge))[0]);
                direction = direction.d();
                Wm edges = face.w();
                // Positions the edge cursor on the entry edge so that the walk below starts just
                // after it.
                while (edges.M != edge) {
                    edges.L();
                }
                last = edge;
                // Visits every edge of the face once, ending with the entry edge itself, which is
                // therefore reassigned as the last step.
                do {
                    edges.Pn();
                    edge = edges.M;
                    eDU current = direction;
                    current = current.d();
                    // Reverses the previous direction, then turns it by this edge's angle to get
                    // the edge's first direction.
                    current = current.ed(IW(edge));
                    String label = (String)labels.U(edge);
                    String shape;
                    // An empty label gives a one-character shape. Otherwise each '<' turns with
                    // h() and each '>' with c(), and one direction is appended per label
                    // character: a two-character label yields a three-character shape.
                    if (label.Length <= 0) {
                        shape = current.ToString();
                    }
                    else {
                        StringBuilder builder = new StringBuilder(current.ToString());
                        for (int i = 0; i < label.Length; i++) {
                            if (label[i] == '<') {
                                current = current.h();
                            }
                            if (label[i] == '>') {
                                current = current.c();
                            }
                            builder.Append(current.ToString());
                        }
                        shape = builder.ToString();
                    }
                    RK(edge, shape);
                    // Records the twin as the entry edge of the face across this edge, which makes
                    // that face processable later.
                    entryEdges[faceIndices.L(Y(IM(edge)))] = IM(edge);
                    // The next edge continues from the last direction of this shape.
                    direction = eDU.Y(shape[shape.Length - 1]);
                } while (edge != last);
                done[faceIndices.L(face)] = true;
                processed++;
            }
            a(faceIndices);
        }

        /// <summary>
        /// Counts the edges of the node by the direction index p() of the first shape character.
        /// p() must lie in 0 to 3, and every edge needs a non-empty shape.
        /// </summary>
        public virtual int[] Iz(WC node) {
            int[] counts = new int[4];
            Wm edges = node.Yg();
            while (edges.Q) {
                Wv edge = edges.M;
                eDU direction = eDU.Y(Gf.Y<string>(IS(edge), 0, 'ó', 250));
                counts[direction.p()]++;
                edges.L();
            }
            return counts;
        }

        /// <summary>
        /// Builds a 4 by 3 table: the row is the first shape direction. Column 1 is used when the
        /// edge's M node has type 0 or 1, column 2 when the twin's angle is 3, and column 0 when it
        /// is 1. Any other edge is reported through WJ.w and not counted.
        /// </summary>
        public virtual int[][] IS(WC node) {
            int[][] counts = new int[4][];
            counts[0] = new int[3];
            counts[1] = new int[3];
            counts[2] = new int[3];
            counts[3] = new int[3];
            Wm edges = node.Yg();
            while (edges.Q) {
                Wv edge = edges.M;
                eDU direction = eDU.Y(Gf.Y<string>(IS(edge), 0, 'ƺ', 435));
                if (IK(edge.M)) {
                    counts[direction.p()][1]++;
                }
                else if (Iu(edge.M)) {
                    counts[direction.p()][1]++;
                }
                else if (IW(IM(edge)) == 3) {
                    counts[direction.p()][2]++;
                }
                else if (IW(IM(edge)) == 1) {
                    counts[direction.p()][0]++;
                }
                else {
                    WJ.w(yJ.RRz.V<object,object>("Cannot classify edge : ", edge, 114, 125));
                }
                edges.L();
            }
            return counts;
        }

        /// <summary>
        /// Direction index, from 0 to 3, of the edge's first shape character.
        /// </summary>
        public virtual int Io(Wv edge) {
            eDU direction = eDU.Y(Gf.Y<string>(IS(edge), 0, 'Ƴ', 442));
            return direction.p();
        }

        public virtual eDU Ip(Wv edge) {
            return eDU.Y(Gf.Y<string>(IS(edge), 0, '˯', 742));
        }

        public virtual int Ix(Wv edge) {
            eDp.RME data = Ic(edge);
            return data.e();
        }

        /// <summary>
        /// An index of int.MinValue is RME's initial value, so this is false until RK(Wv, int) has
        /// been called for the edge.
        /// </summary>
        public virtual bool Iz(Wv edge) {
            eDp.RME data = Ic(edge);
            return data.e() != int.MinValue;
        }

        public virtual void RK(Wv edge, int index) {
            eDp.RME data = Ic(edge);
            data.a(index);
        }

        public virtual double eO(Wv edge) {
            eDp.RME data = Ic(edge);
            return data.c();
        }

        public virtual void RK(Wv edge, double weight) {
            eDp.RME data = Ic(edge);
            data.a(weight);
        }

        public virtual void N(Wv edge, int value) {
            eDp.RME data = Ic(edge);
            data.y = value;
        }

        public virtual void G(Wv edge, int value) {
            eDp.RME data = Ic(edge);
            data.K = value;
        }

        public virtual int Iq(Wv edge) {
            eDp.RME data = Ic(edge);
            return data.y;
        }

        public virtual int Is(Wv edge) {
            eDp.RME data = Ic(edge);
            return data.K;
        }

        public virtual void a(eDG entry) {
            entries.Add(entry);
        }

        public virtual eU i() {
            return entries.L();
        }

        /// <summary>
        /// Splits an edge with a one-character shape into parts through the eKe's dK; any other
        /// shape throws. Every part keeps the direction, and every part's twin gets the reverse
        /// direction.
        /// </summary>
        public virtual Ws Y(Wv edge, int count) {
            eDU direction;
            eDU reverse;
            int angle;
            int twinAngle;
            eKe graph = (eKe)o();
            if (IS(edge).Length == 1) {
                direction = Ip(edge);
                reverse = direction.d();
                angle = IW(edge);
                twinAngle = IW(IM(edge));
                Ws parts = graph.dK(edge, count);
                Wm cursor = parts.m();
                while (cursor.Q) {
                    Wv part = cursor.M;
                    RK(part, direction);
                    RK(IM(part), reverse);
                    // Only the parts that touch the original end nodes keep the original angles
                    // there. Every other angle becomes 2, which in the units checked by vK (1 for
                    // each inner corner of a four-edge face) is a straight run.
                    if (part.M == edge.M) {
                        Rn(IM(part), twinAngle);
                    }
                    else {
                        Rn(IM(part), 2);
                    }
                    if (part.c == edge.c) {
                        Rn(part, angle);
                    }
                    else {
                        Rn(part, 2);
                    }
                    // Nodes created by the split get type 0.
                    if (part.M != edge.M) {
                        In(part.M);
                    }
                    cursor.L();
                }
                return parts;
            }
            else {
                throw new Exception(eHW.RlI.E<string, string>("Shape not simple: ", IS(edge), 'ř', 300));
            }
        }

        /// <summary>
        /// Splits a non-inserted edge at its shape changes, one part per shape step, and each new
        /// node becomes type 2 through IM and then tP. When the helper value on the shape is 1, the
        /// edge is left untouched. MD returning true throws.
        /// </summary>
        public virtual void IN(Wv edge) {
            if (orientedGraph.MD(edge)) {
                throw new ArgumentException(eLf.RcF.D<object,object,object>("Edge: ", edge, " is inserted !", 956, 916));
            }
            String shape = IS(edge);
            if (iz.Wz.M<string>(shape, '\u0092', '\u0097') == 1) {
                return;
            }
            Wv twin = IM(edge);
            String twinShape = IS(twin);
            eKe graph = (eKe)o();
            Ws parts = graph.dK(edge, iz.Wz.M<string>(shape, 'ͪ', 'ͯ') - 1);
            int index = 0;
            Wm cursor = parts.m();
            while (cursor.Q) {
                Wv part = cursor.M;
                Wv partTwin = IM(part);
                WC bend = part.M;
                // The first part keeps the edge's own angle. Later parts get the turn between the
                // previous and the current shape character, computed from their direction indices
                // through eDU.w.
                if (index == 0) {
                    Rn(part, IW(edge));
                }
                else {
                    int before = eDU.Y(shape[index - 1]).p();
                    int after = eDU.Y(shape[index]).p();
                    Rn(part, eDU.w(before - after).p());
                }
                if (index == shape.Length - 1) {
                    Rn(partTwin, IW(twin));
                }
                else {
                    // The twin shape is read from the back so that it mirrors the forward shape.
                    // With a twin shape of length 3, index 0 reads characters 1 and 2 and index 1
                    // reads characters 0 and 1, while the last part's twin keeps the twin's
                    // original angle.
                    int before = eDU.Y(twinShape[twinShape.Length - index - 2]).p();
                    int after = eDU.Y(twinShape[twinShape.Length - index - 1]).p();
                    Rn(partTwin, eDU.w(before - after).p());
                    IM(bend);
                    graph.tP(bend);
                }
                // '+' characters are not written as shapes; the part keeps whatever shape it
                // already had.
                if (shape[index] != '+') {
                    RK(part, shape[index]);
                }
                if (twinShape[twinShape.Length - index - 1] != '+') {
                    RK(partTwin, twinShape[twinShape.Length - index - 1]);
                }
                index++;
                cursor.L();
            }
        }

        /// <summary>
        /// Removes each type-2 node whose first two edges pass the ed test on their directions,
        /// merging the pair into one edge through the eKe's tR. The combined shape and both outer
        /// angles are moved onto whichever orientation the merged edge has. Ends with the eKe's
        /// Y().
        /// </summary>
        public virtual void vc() {
            zaldaNia.jalsaTro.Algorithms.Graph graph = p();
            eKe extended = (eKe)o();
            WB nodes = graph.VD();
            while (nodes.Q) {
                WC node = nodes.f;
                if (Ic(node)) {
                    Wm edges = node.Yg();
                    Wv first = edges.M;
                    edges.L();
                    Wv second = edges.M;
                    if (Ip(first).d().ed(Ip(second))) {
                        Wv firstTwin = extended.MM(first);
                        Wv secondTwin = extended.MM(second);
                        String shape = IS(firstTwin);
                        shape = eHW.RlI.E<string, string>(shape, Wi.m(IS(second), 1), 'J', 63);
                        double firstAngle = IW(firstTwin);
                        double secondAngle = IW(secondTwin);
                        // The outer-face relations are captured before tR, because the merge
                        // replaces the edges they are read from.
                        bool firstOnOuterFace = extended.MK(first) == extended.s();
                        bool twinOnOuterFace = extended.MK(firstTwin) == extended.s();
                        Wv joined = extended.tR(node);
                        Wv joinedTwin = extended.MM(joined);
                        // tR may return the merged edge in either orientation. This branch handles
                        // the one running from firstTwin's c node to second's M node; the next
                        // branch handles the reverse, and any other result throws.
                        if (joined.c == firstTwin.c && joined.M == second.M) {
                            RK(joined, shape);
                            IK(joined);
                            Rn(joined, firstAngle);
                            Rn(joinedTwin, secondAngle);
                            if (twinOnOuterFace) {
                                extended.d(extended.MK(joined));
                            }
                            if (firstOnOuterFace) {
                                extended.d(extended.MK(joinedTwin));
                            }
                            // When the graph is a TK, the merged edge also takes over the end
                            // points of the removed edges and gets its bends reset to Wy.i.
                            if (graph is TK) {
                                TK layout = (TK)graph;
                                layout.D(joined, layout.wG(firstTwin));
                                layout.A(joined, layout.wT(second));
                                layout.u(joined, Wy.i);
                            }
                        }
                        else if (joined.c == secondTwin.c && joined.M == first.M) {
                            RK(joinedTwin, shape);
                            IK(joinedTwin);
                            Rn(joined, secondAngle);
                            Rn(joinedTwin, firstAngle);
                            if (firstOnOuterFace) {
                                extended.d(extended.MK(joined));
                            }
                            if (twinOnOuterFace) {
                                extended.d(extended.MK(joinedTwin));
                            }
                            if (graph is TK) {
                                TK layout = (TK)graph;
                                layout.D(joined, layout.wG(secondTwin));
                                layout.A(joined, layout.wT(first));
                                layout.u(joined, Wy.i);
                            }
                        }
                        else {
                            throw new Exception("Error in remove 180 degree bends");
                        }
                    }
                }
                nodes.L();
            }
            extended.Y();
        }

        /// <summary>
        /// Merges every type-2 node away using layout data; the graph must be a TK or the cast
        /// throws. The merged edge's point list is firstTwin's points, then the node's own point,
        /// then second's points, and Da.G is called with the merged edge pair. Ends with the eKe's
        /// Y().
        /// </summary>
        public virtual void vr() {
            TK graph = (TK)p();
            eKe extended = (eKe)o();
            WB nodes = graph.VD();
            while (nodes.Q) {
                WC node = nodes.f;
                if (Ic(node)) {
                    ex sourcePoint;
                    ex targetPoint;
                    ex bendPoint;
                    eB points;
                    Wm edges = node.Yg();
                    Wv first = edges.M;
                    edges.L();
                    Wv second = edges.M;
                    Wv firstTwin = extended.MM(first);
                    Wv secondTwin = extended.MM(second);
                    sourcePoint = graph.wG(firstTwin);
                    targetPoint = graph.wT(second);
                    bendPoint = graph.s(node);
                    points = graph.wL(firstTwin);
                    points.Add(bendPoint);
                    points.cY(graph.wL(second));
                    Wv joined = extended.tR(node);
                    Wv joinedTwin = extended.MM(joined);
                    if (joined.c == firstTwin.c && joined.M == second.M) {
                        graph.D(joined, sourcePoint);
                        graph.A(joined, targetPoint);
                        graph.u(joined, points);
                        Da.G(graph, joinedTwin, joined);
                    }
                    else if (joined.c == secondTwin.c && joined.M == first.M) {
                        graph.D(joinedTwin, sourcePoint);
                        graph.A(joinedTwin, targetPoint);
                        graph.u(joinedTwin, points);
                        Da.G(graph, joined, joinedTwin);
                    }
                    else {
                        throw new Exception("Error in remove bend");
                    }
                }
                nodes.L();
            }
            extended.Y();
        }

        public virtual void vQ() {
            WB nodes = p().VD();
            while (nodes.Q) {
                WC node = nodes.f;
                // Debug output: for each node, each adjacent edge's shape, followed by the shape
                // continuing through a type-2 neighbour.
                WJ.w("node: " + node + " index: " + node.s);
                String text = string.Empty;
                Wm edges = node.Yg();
                int index = 0;
                while (index < edges.K) {
                    Wv edge = edges.M;
                    text = eHW.RlI.E<string, string>(text, IS(edge), 'Ɛ', 485);
                    WC opposite = edge.q(node);
                    if (Ic(opposite)) {
                        Wm oppositeEdges = opposite.Yg();
                        // At a type-2 neighbour the continuing edge is the one that is not this
                        // edge's twin, so the cursor steps past the twin.
                        if (oppositeEdges.M == IM(edge)) {
                            oppositeEdges.Pn();
                        }
                        text = text + IS(oppositeEdges.M);
                    }
                    text = eHW.RlI.E<string, string>(text, " , ", '̌', 889);
                    edges.Pn();
                    index++;
                }
                WJ.w("\t" + text);
                nodes.L();
            }
        }

        /// <summary>
        /// Throws unless every edge has a shape of exactly one character.
        /// </summary>
        public virtual void vt() {
            Wm edges = p().VA();
            while (edges.Q) {
                Wv edge = edges.M;
                if (IS(edge) == null) {
                    throw new Exception("Null shape !");
                }
                else {
                    if (IS(edge).Length != 1) {
                        throw new Exception("non-simple shape !");
                    }
                }
                edges.L();
            }
        }

        /// <summary>
        /// Checks the angle sum of every face, after vt has checked the shapes. An inner face needs
        /// 2·edges − 4, so four edges with angle 1 give 4 = 8 − 4. The outer face needs 2·edges +
        /// 4, so four edges with angle 3 give 12 = 8 + 4.
        /// </summary>
        public virtual void vK() {
            vt();
            exW faces = Y();
            while (faces.Q) {
                exT face = faces.hd();
                int angleSum = 0;
                int edgeCount = 0;
                Wm edges = face.w();
                while (edges.Q) {
                    angleSum += IW(edges.M);
                    edgeCount++;
                    edges.L();
                }
                if (face == y()) {
                    if (angleSum != 2 * edgeCount + 4) {
                        String message = "Outer Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount + 4) + " ) !";
                        throw new Exception(message);
                    }
                }
                else {
                    if (angleSum != 2 * edgeCount - 4) {
                        String message = "Inner Face ( " + face + " ) has wrong angle sum (" + angleSum + " != " + (2 * edgeCount - 4) + " ) !";
                        throw new Exception(message);
                    }
                }
                faces.L();
            }
        }

        public virtual void vY() {
            if (!c()) {
                throw new System.Exception("Graph is not planar !");
            }
        }

        /// <summary>
        /// Reads the angle of the QQ edge of this edge's twin and maps 1 to true and 3 to false;
        /// any other angle throws.
        /// </summary>
        protected virtual bool IV(Wv edge) {
            Wv previous = orientedGraph.QQ(orientedGraph.MM(edge));
            int angle = IW(previous);
            switch (angle) {
                case 1:
                    return true;
                case 3:
                    return false;
                default:
                    throw new System.Exception(yJ.RRz.V<object,object>("Undefined Angle: ", angle, 832, 847));
            }
        }

        /// <summary>
        /// True only when the edge runs from a type-0 node into a type-2 node, the next edge also
        /// ends at a type-2 node, the edge's angle is 0, IV(next) holds and IV(edge) does not.
        /// </summary>
        protected virtual bool In(Wv edge) {
            Wv next = orientedGraph.ME(edge);
            if (IK(edge.c)) {
                if (Ic(edge.M)) {
                    if (Ic(next.M)) {
                        if (IW(edge) == 0) {
                            if (IV(next)) {
                                return !IV(edge);
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks edges, indexed by their t value, in two passes. The first pass covers each type-0
        /// node's edges into type-2 nodes: where the angle before or after is 0, the edge is marked
        /// directly, or marked when both IV checks agree. The second pass walks each face from a
        /// stopping edge and, for each edge where In holds, marks either that edge or the next one
        /// depending on whether the opposite edge is already marked.
        /// </summary>
        public virtual bool[] vX() {
            bool[] marked = new bool[p().q];
            WB nodes = p().VD();
            while (nodes.Q) {
                WC node = nodes.f;
                if (IK(node)) {
                    Wm edges = node.Yg();
                    while (edges.Q) {
                        Wv edge = edges.M;
                        if (Ic(edge.M)) {
                            Wv previous = orientedGraph.QQ(edge);
                            Wv next = orientedGraph.ME(edge);
                            if (IW(previous) == 0) {
                                if (Ic(previous.M)) {
                                    if (IV(previous) && IV(edge)) {
                                        marked[edge.t] = true;
                                    }
                                }
                                else {
                                    marked[edge.t] = true;
                                }
                            }
                            if (IW(edge) == 0) {
                                if (Ic(next.M)) {
                                    if (!IV(next) && !IV(edge)) {
                                        marked[edge.t] = true;
                                    }
                                }
                                else {
                                    marked[edge.t] = true;
                                }
                            }
                        }
                        edges.L();
                    }
                }
                nodes.L();
            }
            exW faces = orientedGraph.U();
            while (faces.Q) {
                exT face = faces.hd();
                Wv stop = null;
                Wm edges = face.w();
                while (edges.Q) {
                    stop = edges.M;
                    // At a type-0 c node the walk stops on an edge where In fails; at any other c
                    // node it stops when the M node is not type 0.
                    if (IK(stop.c) ? !In(stop) : !IK(stop.M)) {
                        break;
                    }
                    edges.L();
                }
                // When no edge stopped the walk, stop holds the last edge visited and the cursor
                // is reset with n(), so the loop below still ends on stop.
                if (edges.Q) {
                    edges.Pn();
                }
                else {
                    edges.n();
                }
                while (edges.M != stop) {
                    Wv current = edges.M;
                    Wv next = orientedGraph.ME(current);
                    if (In(current)) {
                        Wv opposite = orientedGraph.MM(orientedGraph.QQ(orientedGraph.MM(next)));
                        if (marked[opposite.t]) {
                            marked[current.t] = true;
                        }
                        else {
                            marked[next.t] = true;
                        }
                    }
                    edges.Pn();
                }
                faces.L();
            }
            return marked;
        }

        /// <summary>
        /// Validates the marks from vX. Around each node, starting after the first edge with a
        /// positive angle, at most one unmarked edge may fall into each of the four Ip(...).q()
        /// buckets. Each type-2 node may have at most one marked edge in YE(). Either violation
        /// throws.
        /// </summary>
        public virtual void vP() {
            bool[] marked = vX();
            Wz[] buckets = new Wz[4];
            for (int i = 0; i < 4; i++) {
                buckets[i] = new Wz();
            }
            WB nodes = p().VD();
            while (nodes.Q) {
                WC node = nodes.f;
                for (int i = 0; i < 4; i++) {
                    buckets[i].Clear();
                }
                Wm edges = node.Yg();
                Wv start = null;
                while (edges.Q) {
                    if (IW(edges.M) > 0) {
                        start = edges.M;
                        break;
                    }
                    else {
                        edges.L();
                    }
                }
                // Nodes whose edges all have angle 0 or less are skipped.
                if (start == null) {
                    nodes.L();
                    continue;
                }
                Wv edge = start;
                do {
                    edge = orientedGraph.QQ(edge);
                    buckets[Ip(edge).q()].Add(edge);
                } while (edge != start);
                for (int side = 0; side < 4; side++) {
                    int unmarked = 0;
                    for (int position = 0; position < buckets[side].Count; position++) {
                        Wv candidate = (Wv)buckets[side].I(position);
                        if (!marked[candidate.t]) {
                            if (unmarked > 0) {
                                throw new Exception("More than one non Kandinsky edge !");
                            }
                            unmarked++;
                        }
                    }
                }
                nodes.L();
            }
            WB bendNodes = p().VD();
            while (bendNodes.Q) {
                WC bend = bendNodes.f;
                if (Ic(bend)) {
                    int zeroAngles = 0;
                    Wm edges = bend.YE();
                    while (edges.Q) {
                        Wv edge = edges.M;
                        if (marked[edge.t]) {
                            zeroAngles++;
                        }
                        edges.L();
                    }
                    if (zeroAngles > 1) {
                        throw new Exception(eLf.RcF.D<object,object,object>("Bend: ", bend, " is assigned to two zero-degree angles !", 798, 822));
                    }
                }
                bendNodes.L();
            }
        }

        /// <summary>
        /// Releases the edge map, the node map when one was allocated, and the oriented graph when
        /// this instance created it. Nothing else may be called afterwards.
        /// </summary>
        public virtual void vW() {
            p().rD(edgeData);
            if (extendedGraph == null) {
                p().ra(nodeData);
            }
            if (ownsOrientedGraph) {
                orientedGraph.Re();
            }
        }

        /// <summary>
        /// Sums the helper value minus 1 over the shapes of all edges and halves the total with
        /// integer division. Every edge needs a shape here.
        /// </summary>
        public virtual int q() {
            int count = 0;
            Wm edges = p().VA();
            while (edges.Q) {
                Wv edge = edges.M;
                count += iz.Wz.M<string>(IS(edge), 'ʌ', 'ʉ') - 1;
                edges.L();
            }
            return count / 2;
        }

        /// <summary>
        /// Debug text listing every edge's shape, grouped by node in Yg order.
        /// </summary>
        public virtual String u() {
            StringBuilder builder = new StringBuilder();
            WB nodes = p().VD();
            while (nodes.Q) {
                Wm edges = nodes.f.Yg();
                while (edges.Q) {
                    Wv edge = edges.M;
                    Wp.NN.q<System.Text.StringBuilder, string>(builder, edge + ": " + IS(edge) + "\n", 811, '̎');
                    edges.L();
                }
                nodes.L();
            }
            return builder.ToString();
        }

        /// <summary>
        /// Debug text listing every edge's angle.
        /// </summary>
        public virtual String n() {
            StringBuilder builder = new StringBuilder();
            Wm edges = p().VA();
            while (edges.Q) {
                Wv edge = edges.M;
                Wp.NN.q<System.Text.StringBuilder, string>(builder, edge + ": " + IW(edge) + "\n", 528, 'ȵ');
                edges.L();
            }
            return builder.ToString();
        }

        /// <summary>
        /// Lazily creates the node's RMj, so a newly seen node reads as type 0. This relies on
        /// nodeData, which exists only for non-eKe graphs.
        /// </summary>
        protected virtual eDp.RMj eO(WC node) {
            eDp.RMj data = nodeData.U(node) as eDp.RMj;
            if (data == null) {
                data = vS();
                nodeData.U(node, data);
            }
            return data;
        }

        protected virtual eDp.RMj vS() {
            return new eDp.RMj();
        }

        /// <summary>
        /// Lazily creates the edge's RME through the overridable FR, so reads on an unseen edge
        /// return the defaults: angle 0, null shape, index int.MinValue and weight 1.
        /// </summary>
        protected virtual eDp.RME Ic(Wv edge) {
            eDp.RME data = edgeData.U(edge) as eDp.RME;
            if (data == null) {
                data = FR();
                edgeData.U(edge, data);
            }
            return data;
        }

        protected virtual eDp.RME FR() {
            return new eDp.RME(this);
        }

        /// <summary>
        /// Per-node type holder used only when the oriented graph is not an eKe; type starts at 0.
        /// </summary>
        public sealed class RMj {
            private int type;

            internal int G() {
                return type;
            }

            internal void r(int value) {
                type = value;
            }
        }

        /// <summary>
        /// Per-edge record behind the angle, shape, index, weight, y and K accessors of the outer
        /// class.
        /// </summary>
        public class RME : eKe.RlQ {
            private int angle;
            private String shape;
            internal int y;
            internal int K;
            private readonly eDp owner;

            public virtual int d() {
                return angle;
            }

            public virtual void b(int value) {
                angle = value;
            }

            public virtual String b() {
                return shape;
            }

            public virtual void a(String value) {
                shape = value;
            }

            public virtual int e() {
                return index;
            }

            public virtual void a(int value) {
                index = value;
            }

            public virtual double c() {
                return weight;
            }

            public virtual void a(double value) {
                weight = value;
            }

            /// <summary>
            /// int.MinValue marks an index that has not been set yet, which is how Iz(Wv) tells
            /// them apart; the weight starts at 1.
            /// </summary>
            private int index = int.MinValue;
            private double weight = 1;

            internal RME(eDp representation) {
                owner = representation;
            }
        }
    }
}
