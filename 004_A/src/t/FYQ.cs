/*
 * Stores per-edge angle, direction-string, index, weight and two spare integers, plus a small
 * integer state per node, on top of an embedding that it wraps. It offers operations that assign,
 * split, merge and check this data. Edge data lives in GIb objects created lazily in a map taken
 * from the graph. Node states are written to the embedding when it is an FBM, and otherwise to GeZ
 * objects in a second graph map. W derives every edge's direction string face by face from angles
 * and bend patterns; C and mg cut edges into single-direction pieces; UG and Uy join the two edges
 * at state-2 nodes; Ux, UI, UO and Ud throw on inconsistent data; Ur gives the maps back.
 */
using System.Text;

namespace t
{
    using System;
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

    internal partial class FYQ
    {
        /// <summary>
        /// Added to an angle in Aw(FZ, double) before conversion, so a value a hair below a whole
        /// number is not pushed down to the next lower one.
        /// </summary>
        private static double epsilon = 0.001;

        /// <summary>
        /// Per-node holder of one integer state, used only when the wrapped embedding is not an
        /// FBM. The values read elsewhere are 0, 1 and 2, set by fv, fn and fJ.
        /// </summary>
        public sealed class GeZ
        {
            private int state;

            internal int W()
            {
                return state;
            }
            internal void W(int newState)
            {
                state = newState;
            }
        }

        /// <summary>
        /// Per-edge record: angle in quarter turns, direction string, index, weight and the two
        /// free integers y and R. fK creates one lazily for each edge that is touched.
        /// </summary>
        public class GIb : FBM.GdR
        {
            #region Data

            private int angle;
            private string shape;

            internal int R;
            private readonly FYQ owner;

            /// <summary>
            /// int.MinValue marks "no index assigned"; et(FZ) tests for exactly this value.
            /// </summary>
            private int index = System.Int32.MinValue;

            internal int y;
            /// <summary>
            /// Starts at 1.0, so an edge whose weight was never set reads as weight 1.
            /// </summary>
            private double weight = 1.0;

            public virtual int d()
            {
                return angle;
            }

            public virtual void b(int value)
            {
                angle = value;
            }

            public virtual string b()
            {
                return shape;
            }

            public virtual void a(string value)
            {
                shape = value;
            }

            public virtual int e()
            {
                return index;
            }

            public virtual void a(int value)
            {
                index = value;
            }

            public virtual double c()
            {
                return weight;
            }

            public virtual void a(double value)
            {
                weight = value;
            }

            internal GIb(FYQ representation)
            {
                owner = representation;
            }

            #endregion
        }

        /// <summary>
        /// The wrapped embedding; nearly every accessor below just forwards to it.
        /// </summary>
        private FQh embedding;
        /// <summary>
        /// Same object as embedding when that is an FBM, else null; node-state reads and writes
        /// branch on this.
        /// </summary>
        private FBM scanableEmbedding;
        /// <summary>
        /// Only created when the embedding is not an FBM; Ur gives it back under the same
        /// condition.
        /// </summary>
        private rY nodeStates;
        /// <summary>
        /// Map from edges to GIb records, filled lazily by fK.
        /// </summary>
        private rQ edgeStates;
        /// <summary>
        /// True only when the Graph constructor built the embedding itself, and Ur uses it to
        /// decide whether to call Ac on it.
        /// </summary>
        private bool ownsEmbedding;

        #region Constructors, factory methods

        /// <summary>
        /// Builds a fresh FQh for the graph; the ownership flag is set after the chained
        /// constructor has run.
        /// </summary>
        public FYQ(Graph graph)
            : this(new FQh(graph))
        {
            ownsEmbedding = true;
        }

        public FYQ(FQh source)
        {
            embedding = source;
            // When the embedding is an FBM it keeps node states itself, so no separate node map is
            // made.
            if (embedding is FBM)
            {
                scanableEmbedding = (FBM)embedding;
            }
            else
            {
                scanableEmbedding = null;
                nodeStates = p().ah();
            }

            // Both the listener list and the edge map are created for every construction path.
            b = new Fw();
            edgeStates = p().@as();
        }

        /// <summary>
        /// The cast only picks the FQh overload; the FBM is still detected there by its runtime
        /// type.
        /// </summary>
        public FYQ(FBM source)
            : this((FQh)source)
        {
        }

        #endregion

        #region Accessors

        public virtual Graph p()
        {
            return embedding.k();
        }

        public virtual FQh o()
        {
            return embedding;
        }

        /// <summary>
        /// Used throughout as the twin of an edge in the other direction: fw, ma and Ux all treat
        /// its direction string as the reverse of the edge's own.
        /// </summary>
        public virtual FZ fJ(FZ edge)
        {
            return embedding.N(edge);
        }

        public virtual void An(FZ edge, FZ other)
        {
            embedding.b(edge, other);
        }

        public virtual FYC G()
        {
            return embedding.W();
        }

        /// <summary>
        /// The outer face; Ux throws when it is null or not among the faces from G, and UO checks
        /// it against a larger angle sum.
        /// </summary>
        public virtual FYi y()
        {
            return embedding.s();
        }

        public virtual void a(FYi face)
        {
            embedding.d(face);
        }

        /// <summary>
        /// W sizes its per-face arrays with this count and runs until this many faces are
        /// processed.
        /// </summary>
        public virtual int N()
        {
            return embedding.N();
        }

        /// <summary>
        /// Face that an edge belongs to, used by W to find the face on the far side of an edge
        /// through its twin.
        /// </summary>
        public virtual FYi W(FZ edge)
        {
            return embedding.qa(edge);
        }

        public virtual void V()
        {
            embedding.G();
        }

        public virtual void UP()
        {
            embedding.vi();
        }

        public virtual FYM UU()
        {
            return embedding.vv();
        }

        public virtual void a(FYM faceIndex)
        {
            embedding.a(faceIndex);
        }

        /// <summary>
        /// Ua throws when this returns false.
        /// </summary>
        public virtual bool c()
        {
            return embedding.p();
        }
        
        #endregion

        public virtual void fU(FZ edge)
        {
            embedding.qT(edge);
        }
        /// <summary>
        /// mg refuses any edge for which this is true.
        /// </summary>
        public virtual bool N(FZ edge)
        {
            return embedding.qP(edge);
        }

        #region scanning

        /// <summary>
        /// Writes a node state to the FBM when there is one, else to a lazily created GeZ.
        /// </summary>
        protected virtual void An(rB node, int state)
        {
            if (scanableEmbedding == null)
            {
                eh(node).W(state);
            }
            else
            {
                scanableEmbedding.Pn(node, state);
            }
        }

        protected virtual int fB(rB node)
        {
            if (scanableEmbedding == null)
            {
                return eh(node).W();
            }
            else
            {
                return scanableEmbedding.d(node);
            }
        }

        /// <summary>
        /// Copies the FBM's own node classifications into node states: MA gives 0, Mt gives 1 and
        /// MP gives 2. The tests are not exclusive, so a node passing several ends with the last
        /// matching state. Does nothing for a plain FQh.
        /// </summary>
        public virtual void UK()
        {
            if (embedding is FBM)
            {
                FBM scanable = (FBM)embedding;
                rl allCol = p().aL();

                while (allCol.V)
                {
                    rB bendSearch = allCol.D;
                    if (scanable.MA(bendSearch))
                    {
                        fv(bendSearch);
                    }
                    if (scanable.Mt(bendSearch))
                    {
                        fn(bendSearch);
                    }
                    if (scanable.MP(bendSearch))
                    {
                        fJ(bendSearch);
                    }
                    allCol.l();
                }
            }
        }

        public virtual bool fU(rB node)
        {
            return fB(node) == 1;
        }

        public virtual void fn(rB node)
        {
            An(node, 1);
        }

        public virtual bool fw(rB node)
        {
            return fB(node) == 0;
        }

        public virtual void fv(rB node)
        {
            An(node, 0);
        }

        /// <summary>
        /// Counts the nodes whose state is 1.
        /// </summary>
        public virtual int Uh()
        {
            int col = 0;

            rl allCol = p().aL();

            while (allCol.V)
            {
                if (fU(allCol.D))
                {
                    col++;
                }
                allCol.l();
            }

            return col;
        }
        #endregion

        /// <summary>
        /// State 2 is what fK(rB) tests; UG, Uy and mg treat such nodes as bends between two edges.
        /// </summary>
        public virtual void fJ(rB node)
        {
            An(node, 2);
        }

        public virtual bool fK(rB node)
        {
            return fB(node) == 2;
        }

        /// <summary>
        /// True for a node in state 1 or 2, i.e. any node other than one in state 0 or an
        /// unassigned GeZ (which also reads 0).
        /// </summary>
        public virtual bool fZ(rB node)
        {
            return fK(node) || fU(node);
        }

        public virtual void Aw(FZ edge, int angle)
        {
            fK(edge).b(angle);
        }

        /// <summary>
        /// The epsilon is added before the value goes through the conversion, and the result is
        /// stored as an integer angle.
        /// </summary>
        public virtual void Aw(FZ edge, double angle)
        {
            fK(edge).b(ru.vx(FQt.i(angle + epsilon, 959, 911)));
        }

        public virtual int fn(FZ edge)
        {
            return fK(edge).d();
        }

        public virtual string eQ(FZ edge)
        {
            return fK(edge).b();
        }

        public virtual void An(FZ edge, string shape)
        {
            fK(edge).a(shape);
        }

        /// <summary>
        /// Stores a single character as a one-character direction string.
        /// </summary>
        public virtual void An(FZ edge, char direction)
        {
            fK(edge).a(new string(new char[] { direction }));
        }

        public virtual void An(FZ edge, FYa direction)
        {
            fK(edge).a(direction.ToString());
        }

        /// <summary>
        /// Makes the twin's direction string the reversed form of this edge's string, or null when
        /// this edge has none.
        /// </summary>
        public virtual void fw(FZ edge)
        {
            FZ reverse = fJ(edge);
            string shape = eQ(edge);
            if (shape == null)
            {
                An(reverse, (string)null);
                return;
            }
            An(reverse, ma(shape));
        }

        /// <summary>
        /// Reads the string backwards and replaces each direction by its d() form, giving the
        /// string as seen from the other end. For a string with characters a, b, c the result is
        /// c', b', a', where x' is d() of x. Throws on null input.
        /// </summary>
        public static string ma(string shape)
        {
            StringBuilder reversed = new StringBuilder();
            for (int i = shape.Length - 1; i >= 0; i--)
            {
                FYa direction = FYa.m(shape[i]);
                direction = direction.d();
                reversed.Append(direction.ToString());
            }
            return reversed.ToString();
        }

        /// <summary>
        /// Derives every edge's direction string from the stored angles. startEdge gets
        /// startDirection, and each face is walked once from a known entry edge, handing an entry
        /// to the neighbouring face. bendPatterns must give each edge a non-null string: '&lt;'
        /// applies h() and '&gt;' applies c() to the running direction, and each step appends one
        /// more direction character.
        /// </summary>
        public virtual void W(rQ bendPatterns, FZ startEdge, FYa startDirection)
        {
            // Both arrays are indexed by the face numbers assigned just below through faceIndex.
            bool[] done = new bool[N()];
            FZ[] entryEdges = new FZ[N()];
            FYM faceIndex = UU();
            int count = 0;
            FYC allFaces = G();
            while (allFaces.V)
            {
                FYi faceItem = allFaces.hd();
                faceIndex.sQ(faceItem, count);
                entryEdges[count] = null;
                done[count] = false;
                count++;
                allFaces.l();
            }

            // Separate cursor used to cycle through faces in search of the next one that is ready.
            FYC faceCursor = G();
            FZ edge = fJ(startEdge);
            FYi face = W(edge);
            // Seeds the walk: startEdge is the twin of edge, so edge's face can now read an
            // arrival direction from it.
            An(fJ(edge), startDirection.ToString());
            entryEdges[faceIndex.w(face)] = edge;
            int processed = 0;

            while (processed < N())
            {
                // Skips faces already done and faces no neighbour has reached yet. The cursor
                // wraps back to the first face when it runs past the end.
                while (done[faceIndex.w(face)] || entryEdges[faceIndex.w(face)] == null)
                {
                    faceCursor.l();
                    if (!faceCursor.V)
                    {
                        faceCursor = G();
                    }
                    face = faceCursor.hd();
                }

                FZ entry = entryEdges[faceIndex.w(face)];
                // The arrival direction along entry is the reverse of its twin's first direction,
                // which is why a face is only taken once that twin has a string.
                FYa direction = FYa.m(eQ(fJ(entry))[0]);
                direction = direction.d();
                rF faceEdges = face.j();
                // Positions the face's edge cursor on the entry edge so the walk below starts just
                // after it.
                while (faceEdges.J != entry)
                {
                    faceEdges.l();
                }

                do
                {
                    // Each step advances first, so the entry edge itself is handled last and
                    // closes the loop.
                    faceEdges.tU();
                    edge = faceEdges.J;
                    // The new edge starts in the reverse of the previous arrival direction,
                    // rotated by eg with the edge's angle.
                    FYa current = direction.d().eg(fn(edge));
                    string pattern = (string)bendPatterns.t(edge);
                    string shape;
                    // An empty pattern means no bends, giving a one-character string.
                    if (pattern.Length <= 0)
                    {
                        shape = current.ToString();
                    }
                    else
                    {
                        StringBuilder builder = new StringBuilder(current.ToString());
                        for (int pos = 0; pos < pattern.Length; pos++)
                        {
                            if (pattern[pos] == '<')
                            {
                                current = current.h();
                            }
                            if (pattern[pos] == '>')
                            {
                                current = current.c();
                            }
                            builder.Append(current.ToString());
                        }
                        shape = builder.ToString();
                    }
                    An(edge, shape);
                    // The twin lies in the neighbouring face, and its string can now be derived
                    // from the one just set, so the twin becomes that face's entry. Entries
                    // written for faces already done are ignored by the search above.
                    entryEdges[faceIndex.w(W(fJ(edge)))] = fJ(edge);
                    // The last character is the direction in which this edge arrives, feeding the
                    // next edge's start.
                    direction = FYa.m(shape[shape.Length - 1]);
                } while (edge != entry);

                done[faceIndex.w(face)] = true;
                processed++;
            }
            // Hands the face numbering back to the embedding.
            a(faceIndex);
        }

        /// <summary>
        /// Counts a node's outgoing edges by the index V() of their first direction, one slot per
        /// direction.
        /// </summary>
        public virtual int[] et(rB node)
        {
            int[] counts = new int[4];
            rF edges = node.jC();
            while (edges.V)
            {
                FZ edge = edges.J;
                FYa direction = FYa.m(eQ(edge)[0]);
                counts[direction.V()]++;
                edges.l();
            }
            return counts;
        }

        /// <summary>
        /// For each first direction, splits the outgoing edges into three counts. Column 1 is for
        /// edges ending at a node in state 0 or 1, column 0 for edges whose twin has angle 1, and
        /// column 2 for edges whose twin has angle 3. Any other edge is only logged.
        /// </summary>
        public virtual int[][] eQ(rB node)
        {
            int[][] counts = new int[4][];
            counts[0] = new int[3];
            counts[1] = new int[3];
            counts[2] = new int[3];
            counts[3] = new int[3];
            rF edges = node.jC();
            while (edges.V)
            {
                FZ edge = edges.J;
                FYa direction = FYa.m(eQ(edge)[0]);
                if (fw(edge.X) || fU(edge.X))
                {
                    counts[direction.V()][1]++;
                }
                else if (fn(fJ(edge)) == 1)
                {
                    counts[direction.V()][0]++;
                }
                else if (fn(fJ(edge)) == 3)
                {
                    counts[direction.V()][2]++;
                }
                else
                {
                    rw.b("Cannot classify edge : " + edge);
                }
                edges.l();
            }
            return counts;
        }

        public virtual int mm(FZ edge)
        {
            FYa direction = FYa.m(eQ(edge)[0]);
            return direction.V();
        }

        public virtual FYa me(FZ edge)
        {
            return FYa.m(eQ(edge)[0]);
        }

        public virtual int fZ(FZ edge)
        {
            GIb data = fK(edge);
            return data.e();
        }

        /// <summary>
        /// False exactly while the index still has its initial int.MinValue.
        /// </summary>
        public virtual bool et(FZ edge)
        {
            GIb data = fK(edge);
            return data.e() != int.MinValue;
        }

        public virtual void An(FZ edge, int index)
        {
            GIb data = fK(edge);
            data.a(index);
        }

        public virtual double eh(FZ edge)
        {
            GIb data = fK(edge);
            return data.c();
        }

        public virtual void An(FZ edge, double weight)
        {
            GIb data = fK(edge);
            data.a(weight);
        }

        public virtual void F(FZ edge, int value)
        {
            fK(edge).y = value;
        }

        public virtual void D(FZ edge, int value)
        {
            fK(edge).R = value;
        }

        public virtual int mL(FZ edge)
        {
            return fK(edge).y;
        }

        public virtual int mv(FZ edge)
        {
            return fK(edge).R;
        }

        public virtual void a(FYK listener)
        {
            b.Add(listener);
        }

        public virtual FN i()
        {
            return b.X();
        }

        /// <summary>
        /// Cuts a one-direction edge into pieces through the FBM. Every piece and twin keeps the
        /// original direction pair. Only the piece ends at the original endpoints inherit the
        /// original angles, and every new inner end gets angle 2. The new inner nodes are put in
        /// state 0.
        /// </summary>
        public virtual rs C(FZ edge, int count)
        {
            FBM scanable = (FBM)o();
            // Only one-character direction strings are accepted here.
            if (eQ(edge).Length != 1)
            {
                throw new Exception("Shape not simple: " + eQ(edge));
            }

            FYa direction = me(edge);
            FYa reverseDirection = direction.d();
            int angle = fn(edge);
            int reverseAngle = fn(fJ(edge));
            rs parts = scanable.Pn(edge, count);
            rF cursor = parts.m();
            while (cursor.V)
            {
                FZ part = cursor.J;
                An(part, direction);
                An(fJ(part), reverseDirection);
                // The twin piece ending at the original target keeps that end's angle; twins
                // ending at new inner nodes get 2.
                if (part.X == edge.X)
                {
                    Aw(fJ(part), reverseAngle);
                }
                else
                {
                    Aw(fJ(part), 2);
                }
                // Likewise the piece leaving the original source keeps the original angle.
                if (part.o == edge.o)
                {
                    Aw(part, angle);
                }
                else
                {
                    Aw(part, 2);
                }
                // Any piece target other than the original target is a new node.
                if (part.X != edge.X)
                {
                    fv(part.X);
                }
                cursor.l();
            }
            return parts;
        }

        /// <summary>
        /// Cuts an edge with several directions into one-direction pieces, each new joint becoming
        /// a state-2 node. For a string of length 3, Pn is asked for 2 and the pieces are walked
        /// with k = 0, 1, 2. Piece 0 keeps the edge's angle and pieces 1 and 2 get the turn between
        /// consecutive characters. On the twin side the twins of pieces 0 and 1 get turns from the
        /// reverse string read from its end, and the twin of piece 2 keeps the twin's angle.
        /// </summary>
        public virtual void mg(FZ edge)
        {
            if (embedding.qP(edge))
            {
                throw new ArgumentException("Edge: " + edge + " is inserted !");
            }

            string shape = eQ(edge);
            // A one-character string needs no cutting.
            if (shape.Length == 1)
            {
                return;
            }

            FZ reverse = fJ(edge);
            string reverseShape = eQ(reverse);
            FBM scanable = (FBM)o();
            rs parts = scanable.Pn(edge, shape.Length - 1);
            int k = 0;
            rF cursor = parts.m();
            while (cursor.V)
            {
                FZ part = cursor.J;
                FZ reversePart = fJ(part);
                rB target = part.X;
                if (k == 0)
                {
                    Aw(part, fn(edge));
                }
                else
                {
                    // The angle at a joint comes from FYa.q applied to the difference of the two
                    // direction indices.
                    int from = FYa.m(shape[k - 1]).V();
                    int to = FYa.m(shape[k]).V();
                    Aw(part, FYa.q(from - to).V());
                }

                // Every piece but the last ends at a new joint, so only those targets are marked
                // state 2 and passed to Mh.
                if (k != shape.Length - 1)
                {
                    // The reverse string lists directions from the far end, so piece k matches
                    // character Length - k - 1 and its turn uses the one before it.
                    int reverseFrom = FYa.m(reverseShape[reverseShape.Length - k - 2]).V();
                    int reverseTo = FYa.m(reverseShape[reverseShape.Length - k - 1]).V();
                    Aw(reversePart, FYa.q(reverseFrom - reverseTo).V());
                    fJ(target);
                    scanable.Mh(target);
                }
                else
                {
                    Aw(reversePart, fn(reverse));
                }

                // A '+' character leaves the piece's direction string untouched.
                if (shape[k] != '+')
                {
                    An(part, shape[k]);
                }
                if (reverseShape[reverseShape.Length - k - 1] != '+')
                {
                    An(reversePart, reverseShape[reverseShape.Length - k - 1]);
                }
                k++;
                cursor.l();
            }
        }

        /// <summary>
        /// Joins the two edges at every state-2 node whose two outgoing edges pass the eg check
        /// between the d() form of the first's direction and the second's direction. The joined
        /// edge gets both strings combined and the two outer angles. The outer face is moved to the
        /// new edge's side when either old side was outer. Coordinates are carried over when the
        /// graph is an rt.
        /// </summary>
        public virtual void UG()
        {
            Graph graph = p();
            FBM scanable = (FBM)o();
            rl nodes = graph.aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                if (fK(node))
                {
                    rF edges = node.jC();
                    FZ first = edges.J;
                    edges.l();
                    FZ second = edges.J;
                    // Only the first two outgoing edges are read, so a state-2 node is expected to
                    // have at least two.
                    if (me(first).d().eg(me(second)))
                    {
                        FZ firstReverse = scanable.N(first);
                        FZ secondReverse = scanable.N(second);
                        string shape = eQ(firstReverse);
                        // The first edge's twin string is followed by the second edge's string
                        // after ru.T with 1.
                        shape = shape + ru.T(eQ(second), 1);
                        double firstAngle = fn(firstReverse);
                        double secondAngle = fn(secondReverse);
                        // Recorded before Mg, since the outer face has to be set again on the
                        // joined edge's sides afterwards.
                        bool firstSideOuter = scanable.qa(first) == scanable.s();
                        bool reverseSideOuter = scanable.qa(firstReverse) == scanable.s();
                        FZ merged = scanable.Mg(node);
                        FZ mergedReverse = scanable.N(merged);

                        // Mg may return the joined edge in either orientation; each branch assigns
                        // strings and angles to match, and any other result throws.
                        if (merged.o == firstReverse.o && merged.X == second.X)
                        {
                            An(merged, shape);
                            fw(merged);
                            Aw(merged, firstAngle);
                            Aw(mergedReverse, secondAngle);
                            if (reverseSideOuter)
                            {
                                scanable.d(scanable.qa(merged));
                            }
                            if (firstSideOuter)
                            {
                                scanable.d(scanable.qa(mergedReverse));
                            }
                            // Takes the end points from the old edges; the point list is given
                            // rd.t.
                            if (graph is rt)
                            {
                                rt layout = (rt)graph;
                                layout.j(merged, layout.YX(firstReverse));
                                layout.G(merged, layout.YN(second));
                                layout.r(merged, rd.t);
                            }
                        }
                        else if (merged.o == secondReverse.o && merged.X == first.X)
                        {
                            // Reversed orientation: the combined string goes on the twin, and the
                            // angles and outer-face sides are swapped to match.
                            An(mergedReverse, shape);
                            fw(mergedReverse);
                            Aw(merged, secondAngle);
                            Aw(mergedReverse, firstAngle);
                            if (firstSideOuter)
                            {
                                scanable.d(scanable.qa(merged));
                            }
                            if (reverseSideOuter)
                            {
                                scanable.d(scanable.qa(mergedReverse));
                            }
                            if (graph is rt)
                            {
                                rt layout = (rt)graph;
                                layout.j(merged, layout.YX(secondReverse));
                                layout.G(merged, layout.YN(first));
                                layout.r(merged, rd.t);
                            }
                        }
                        else
                        {
                            throw new Exception("Error in remove 180 degree bends");
                        }
                    }
                }
                nodes.l();
            }
            // Called once after all joins.
            scanable.G();
        }

        /// <summary>
        /// Joins the two edges at every state-2 node while keeping their geometry. The new point
        /// list is the first twin's points, then the node's own point, then the second edge's
        /// points. The graph must be an rt, or the cast throws.
        /// </summary>
        public virtual void Uy()
        {
            rt layout = (rt)p();
            FBM scanable = (FBM)o();
            rl nodes = layout.aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                if (fK(node))
                {
                    rF edges = node.jC();
                    FZ first = edges.J;
                    edges.l();
                    FZ second = edges.J;
                    FZ firstReverse = scanable.N(first);
                    FZ secondReverse = scanable.N(second);
                    FY sourcePoint = layout.YX(firstReverse);
                    FY targetPoint = layout.YN(second);
                    FY bendPoint = layout.V(node);
                    // The list from YE is extended in place before being handed to the joined
                    // edge.
                    Fw points = layout.YE(firstReverse);
                    points.Add(bendPoint);
                    points.aF(layout.YE(second));
                    FZ merged = scanable.Mg(node);
                    FZ mergedReverse = scanable.N(merged);

                    // As in UG, the joined edge may come back in either orientation, and
                    // coordinates go on whichever one runs from the first twin's source to the
                    // second edge's target.
                    if (merged.o == firstReverse.o && merged.X == second.X)
                    {
                        layout.j(merged, sourcePoint);
                        layout.G(merged, targetPoint);
                        layout.r(merged, points);
                        YM.m(layout, mergedReverse, merged);
                    }
                    else if (merged.o == secondReverse.o && merged.X == first.X)
                    {
                        layout.j(mergedReverse, sourcePoint);
                        layout.G(mergedReverse, targetPoint);
                        layout.r(mergedReverse, points);
                        YM.m(layout, merged, mergedReverse);
                    }
                    else
                    {
                        throw new Exception("Error in remove bend");
                    }
                }
                nodes.l();
            }
            // Called once after all joins.
            scanable.G();
        }

        /// <summary>
        /// Throws on the first violation found: a missing or empty direction string, an angle
        /// outside 0..4, twins whose strings are not reverses of each other, a node whose angles do
        /// not add up to 4, an angle that disagrees with the directions, or an outer face that is
        /// null or not among the faces.
        /// </summary>
        public virtual void Ux()
        {
            rw.T(this, "Check if all necessary data is set..");
            rF edges = p().aD();
            while (edges.V)
            {
                FZ edge = edges.J;
                if (eQ(edge) == null)
                {
                    throw new Exception("Null shape !");
                }
                if (eQ(edge).Length == 0)
                {
                    throw new Exception("Empty shape !");
                }
                if (fn(edge) < 0 || fn(edge) > 4)
                {
                    throw new Exception("Angle out of bounds !");
                }
                edges.l();
            }

            rw.b(this, 0, "Check if reverse directions are compatible..");
            rF reverseCheck = p().aD();
            while (reverseCheck.V)
            {
                FZ edge = reverseCheck.J;
                string shape = eQ(edge);
                string reversed = ma(shape);
                if (!string.Equals(reversed, eQ(fJ(edge))))
                {
                    throw new Exception("Shapes are not compatible for " + edge + " !");
                }
                reverseCheck.l();
            }

            rw.b(this, 0, "Check if sum of angles around a node is four..");
            rl nodes = p().aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                int sum = 0;
                // A node with q equal to 0 starts at 4, so it passes when it has no edges to add.
                if (node.q == 0)
                {
                    sum = 4;
                }
                rF outEdges = node.jC();
                while (outEdges.V)
                {
                    sum += fn(outEdges.J);
                    outEdges.l();
                }
                if (sum != 4)
                {
                    throw new Exception("Node [" + node + "] has anglesum != 4 (" + sum + ") !");
                }
                nodes.l();
            }

            // For each edge and the next one from Of, the turn between their first directions must
            // equal the angle of the next edge modulo 4.
            rw.b(this, 0, "Check if angles are compatible with shape..");
            rl angleNodes = p().aL();
            while (angleNodes.V)
            {
                rB node = angleNodes.D;
                rF outEdges = node.jC();
                while (outEdges.V)
                {
                    FZ edge = outEdges.J;
                    FZ next = embedding.Of(edge);
                    int direction = mm(edge);
                    int nextDirection = mm(next);
                    int angle = fn(next);
                    // For example directions 3 then 0 give -3, corrected to 1, so the angle must
                    // be 1; an angle of 4 matches only equal directions.
                    int shapeAngle = (nextDirection - direction) % 4;
                    if (shapeAngle < 0)
                    {
                        shapeAngle += 4;
                    }
                    if (shapeAngle != angle % 4)
                    {
                        throw new Exception("Angle <-> shape inconsistency ( " + edge + "[" + eQ(edge) + "],  "
                            + next + "[" + eQ(next) + "], angle field " + angle + ", shape: " + shapeAngle + " ) !");
                    }
                    outEdges.l();
                }
                angleNodes.l();
            }

            rw.b(this, 0, "Check if outer face is set correctly..");
            if (y() == null)
            {
                throw new Exception("No outer face defined !");
            }
            FYi outerFace = y();
            bool found = false;
            FYC faces = G();
            while (faces.V)
            {
                FYi face = faces.hd();
                if (outerFace == face)
                {
                    found = true;
                }
                faces.l();
            }
            if (!found)
            {
                throw new Exception("Non existing face set to outer face : " + outerFace);
            }
        }

        /// <summary>
        /// Logs each node with the direction strings of its edges. When an edge leads into a
        /// state-2 node, the string of the continuing edge on the other side is appended.
        /// </summary>
        public virtual void UB()
        {
            rl nodes = p().aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                rw.b("node: " + node + " index: " + node.H);
                string text = string.Empty;
                rF edges = node.jC();
                // Runs edges.i times and advances with tU rather than stopping when V turns false.
                for (int k = 0; k < edges.i; k++)
                {
                    FZ edge = edges.J;
                    text = text + eQ(edge);
                    rB opposite = edge.q(node);
                    if (fK(opposite))
                    {
                        rF next = opposite.jC();
                        // Skips the twin of the arriving edge so the other edge at the state-2
                        // node is printed.
                        if (next.J == fJ(edge))
                        {
                            next.tU();
                        }
                        text = text + eQ(next.J);
                    }
                    text = text + " , ";
                    edges.tU();
                }
                rw.b("\t" + text);
                nodes.l();
            }
        }

        /// <summary>
        /// Throws unless every edge has a one-character direction string.
        /// </summary>
        public virtual void UI()
        {
            rF edges = p().aD();
            while (edges.V)
            {
                FZ edge = edges.J;
                if (eQ(edge) == null)
                {
                    throw new Exception("Null shape !");
                }
                if (eQ(edge).Length != 1)
                {
                    throw new Exception("non-simple shape !");
                }
                edges.l();
            }
        }

        /// <summary>
        /// After UI, checks each face's angle sum against its edge count. An inner square of 4
        /// edges with angle 1 sums 4 = 2*4 - 4. Seen as the outer face, the same square has angles
        /// 3, summing 12 = 2*4 + 4.
        /// </summary>
        public virtual void UO()
        {
            UI();
            FYC faces = G();
            while (faces.V)
            {
                FYi face = faces.hd();
                int sum = 0;
                int count = 0;
                rF edges = face.j();
                while (edges.V)
                {
                    sum += fn(edges.J);
                    count++;
                    edges.l();
                }

                if (y() == face)
                {
                    if (sum != 2 * count + 4)
                    {
                        throw new Exception("Outer Face ( " + face + " ) has wrong angle sum (" + sum + " != " + (2 * count + 4) + " ) !");
                    }
                }
                else
                {
                    if (sum != 2 * count - 4)
                    {
                        throw new Exception("Inner Face ( " + face + " ) has wrong angle sum (" + sum + " != " + (2 * count - 4) + " ) !");
                    }
                }
                faces.l();
            }
        }

        public virtual void Ua()
        {
            if (!c())
            {
                throw new Exception("Graph is not planar !");
            }
        }

        #region colored functions

        /// <summary>
        /// Reads the angle of the edge that Of gives for this edge's twin: 1 gives true, 3 gives
        /// false, anything else throws.
        /// </summary>
        protected virtual bool fB(FZ edge)
        {
            FZ side = embedding.Of(embedding.N(edge));
            int angle = fn(side);
            if (angle == 1)
            {
                return true;
            }
            else
                if (angle == 3)
                {
                return false;
            }
            else
            {
                throw new Exception("Undefined Angle: " + angle);
            }
        }

        /// <summary>
        /// True only when the edge leaves a state-0 node, both it and the edge from qq end at
        /// state-2 nodes, and its angle is 0. Beyond that, fB must be true for the qq edge and
        /// false for this edge.
        /// </summary>
        protected virtual bool fv(FZ edge)
        {
            FZ reverseEdge = embedding.qq(edge);
            if (!fw(edge.o))
            {
                return false;
            }
            if (!fK(edge.X))
            {
                return false;
            }
            if (!fK(reverseEdge.X))
            {
                return false;
            }
            if (fn(edge) != 0)
            {
                return false;
            }
            if (!fB(reverseEdge))
            {
                return false;
            }
            // Any angle other than 1 or 3 met here throws in fB rather than returning.
            return !fB(edge);
        }

        #endregion colored functions

        /// <summary>
        /// Uses the flags from UN, indexed by edge number, to check two limits, throwing when one
        /// is broken. Around each node, at most one edge per direction may be unflagged. At each
        /// state-2 node, at most one incoming edge may be flagged.
        /// </summary>
        public virtual void Ud()
        {
            bool[] corner = UN();

            rM[] c = new rM[4];
            for (int j = 0; j < 4; j++)
            {
                c[j] = new rM();
            }

            rl nodes = p().aL();
            while (nodes.V)
            {
                rB node = nodes.D;
                for (int j = 0; j < 4; j++)
                {
                    c[j].Clear();
                }

                rF edges = node.jC();
                FZ start = null;
                while (edges.V)
                {
                    if (fn(edges.J) > 0)
                    {
                        start = edges.J;
                        break;
                    }
                    edges.l();
                }

                if (start == null)
                {
                    nodes.l();
                    continue;
                }
                // The walk starts at an edge with a positive angle, so that each side's list of
                // edges starts after a gap. A node where every outgoing angle is 0 leaves start
                // null and is skipped above.
                FZ outer = start;
                do
                {
                    // Of steps to the next edge around the node, and each edge is filed under the
                    // W() index of its first direction.
                    outer = embedding.Of(outer);
                    c[me(outer).W()].Add(outer);
                } while (outer != start);

                // Only the second unflagged edge on the same side throws; one per side is allowed.
                for (int side = 0; side < 4; side++)
                {
                    int nonKandinsky = 0;
                    for (int n = 0; n < c[side].Count; n++)
                    {
                        FZ arc = (FZ)c[side].r(n);
                        if (!corner[arc.i])
                        {
                            if (nonKandinsky > 0)
                            {
                                throw new Exception("More than one non Kandinsky edge !");
                            }
                            nonKandinsky++;
                        }
                    }
                }
                nodes.l();
            }

            // Second pass: counts flagged incoming edges at each state-2 node.
            rl bends = p().aL();
            while (bends.V)
            {
                rB bend = bends.D;
                if (fK(bend))
                {
                    int zeroAngles = 0;
                    rF inEdges = bend.jR();
                    while (inEdges.V)
                    {
                        FZ inEdge = inEdges.J;
                        if (corner[inEdge.i])
                        {
                            zeroAngles++;
                        }
                        inEdges.l();
                    }
                    if (zeroAngles > 1)
                    {
                        throw new Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
                    }
                }
                bends.l();
            }
        }

        #region checking

        /// <summary>
        /// Gives the edge map back to the graph, the node map only if this object made one, and
        /// calls Ac on the embedding only if this object built it.
        /// </summary>
        public virtual void Ur()
        {
            p().sp(edgeStates);

            if (scanableEmbedding == null)
            {
                p().sU(nodeStates);
            }

            if (this.ownsEmbedding)
            {
                embedding.Ac();
            }
        }

        #endregion

        /// <summary>
        /// Each extra character after the first is one bend, and the total is halved because an
        /// edge and its twin carry the same bends. Twins with 3 characters each add 2 + 2 = 4,
        /// giving 2.
        /// </summary>
        public virtual int q()
        {
            int count = 0;
            rF edges = p().aD();
            while (edges.V)
            {
                FZ edge = edges.J;
                count += eQ(edge).Length - 1;
                edges.l();
            }
            // Integer division drops an odd remainder.
            return count / 2;
        }

        /// <summary>
        /// Lists every outgoing edge of every node with its direction string, one per line.
        /// </summary>
        public virtual string u()
        {
            StringBuilder builder = new StringBuilder();
            rl nodes = p().aL();
            while (nodes.V)
            {
                rF edges = nodes.D.jC();
                while (edges.V)
                {
                    FZ edge = edges.J;
                    builder.Append(edge + ": " + eQ(edge) + "\n");
                    edges.l();
                }
                nodes.l();
            }
            return builder.ToString();
        }

        /// <summary>
        /// Lists every edge with its angle, one per line.
        /// </summary>
        public virtual string n()
        {
            StringBuilder builder = new StringBuilder();
            rF edges = p().aD();
            while (edges.V)
            {
                FZ edge = edges.J;
                builder.Append(edge + ": " + fn(edge) + "\n");
                edges.l();
            }
            return builder.ToString();
        }

        /// <summary>
        /// Lazily creates the node's holder through the overridable Uc, so it is only valid when
        /// nodeStates exists, i.e. without an FBM.
        /// </summary>
        protected virtual GeZ eh(rB node)
        {
            GeZ state = (GeZ)nodeStates.t(node);
            if (state == null)
            {
                state = Uc();
                nodeStates.t(node, state);
            }
            return state;
        }

        protected virtual GeZ Uc()
        {
            return new GeZ();
        }

        /// <summary>
        /// Lazily creates the edge's record through the overridable sh, so every edge reads
        /// defaults until something is stored.
        /// </summary>
        protected virtual GIb fK(FZ edge)
        {
            GIb data = (GIb)edgeStates.t(edge);
            if (data == null)
            {
                data = this.sh();
                edgeStates.t(edge, data);
            }
            return data;
        }

        /// <summary>
        /// Subclasses can override this to store a derived record type in the edge map.
        /// </summary>
        protected virtual GIb sh()
        {
            return new GIb(this);
        }
    }
}
