/*
 * Stores an angle and a string of directions for each edge, and a type of 0, 1 or 2 for each node,
 * on top of a wrapped nfV representation; it then derives, splits, merges and checks those values.
 * Edge records are AvA objects kept in a map taken from the graph and created on first access by
 * QQ(Dp), so even a read leaves an entry, with angle 0 and a null shape. Node types go to the niK
 * object when the wrapped representation is one; otherwise they go to Avd records in a local map,
 * where an unset node reads as 0. G turns undirected shapes into directions face by face, rr and Y
 * split edges into parts with one direction each, and QA and QQ remove type-2 nodes again. QX, Qc,
 * Qn and QK throw when the stored values break their rules, and Qm hands the maps back to the
 * graph.
 */
namespace l
{
    using System;
    using zaldaNia.jalsaTro.Algorithms;

    internal partial class nsC
    {
        /// <summary>
        /// Added before flooring in iR(Dp, double), so a value just below an integer still lands on
        /// it: 2.9995 + 0.001 floors to 3, while 2.998 + 0.001 floors to 2.
        /// </summary>
        private static double Epsilon = 0.001;

        /// <summary>
        /// Every graph query and edge pairing in this class goes through this object.
        /// </summary>
        private nfV representation;
        /// <summary>
        /// The same object as representation when that is a niK, otherwise null; this null test
        /// decides where node types are stored.
        /// </summary>
        private niK facetRepresentation;
        /// <summary>
        /// Maps each edge to its AvA record; entries are created lazily by QQ(Dp) and the map is
        /// handed back in Qm.
        /// </summary>
        private Ds edgeInfoMap;
        /// <summary>
        /// Created only when facetRepresentation is null, so Qw(DH), which reads it, must only be
        /// reached in that case.
        /// </summary>
        private DC nodeInfoMap;
        /// <summary>
        /// True only when the Graph constructor built the representation, which makes Qm call iD on
        /// it.
        /// </summary>
        private bool ownsRepresentation = false;

        public nsC(zaldaNia.jalsaTro.Algorithms.Graph d) : this(new nfV(d))
        {
            // The nfV was created here, so this object takes charge of releasing it in Qm.
            ownsRepresentation = true;
        }

        public nsC(nfV d)
        {
            // Assigned first because p(), used just below for both maps, reads the graph through
            // representation.
            representation = d;
            if (representation is niK)
            {
                facetRepresentation = (niK) representation;
            }
            else
            {
                facetRepresentation = null;
                // A local node map is needed only when there is no niK to hold node types.
                nodeInfoMap = p().EX();
            }

            // b holds the listeners that a(nsl) adds and i() returns.
            b = new nH();
            edgeInfoMap = p().EM();
        }

        /// <summary>
        /// The cast sends this to the general constructor, which detects the niK and stores node
        /// types in it.
        /// </summary>
        public nsC(niK d) : this((nfV) d)
        {
        }

        /// <summary>
        /// Returns the underlying graph.
        /// </summary>
        public virtual Graph p()
        {
            return representation.k();
        }

        /// <summary>
        /// Returns the underlying representation.
        /// </summary>
        public virtual nfV o()
        {
            return representation;
        }

        /// <summary>
        /// Returns the edge that the representation pairs with d; the rest of the class treats it
        /// as the twin, for example Qe writes the reversed shape into it.
        /// </summary>
        public virtual Dp QO(Dp d)
        {
            return representation.G(d);
        }

        public virtual void il(Dp d, Dp e)
        {
            representation.v(d, e);
        }

        public virtual nsz A()
        {
            return representation.t();
        }

        public virtual nif y()
        {
            return representation.s();
        }

        public virtual void a(nif d)
        {
            representation.d(d);
        }

        public virtual int F()
        {
            return representation.b();
        }

        public virtual nif Y(Dp d)
        {
            return representation.Y(d);
        }

        public virtual void E()
        {
            representation.F();
        }

        public virtual void L()
        {
            representation.S();
        }

        public virtual nsK W()
        {
            return representation.W();
        }

        public virtual void a(nsK d)
        {
            representation.a(d);
        }

        /// <summary>
        /// QH() throws when this returns false.
        /// </summary>
        public virtual bool c()
        {
            return representation.p();
        }

        public virtual void QM(Dp d)
        {
            representation.S(d);
        }

        /// <summary>
        /// rr refuses to split an edge for which this holds.
        /// </summary>
        public virtual bool L(Dp d)
        {
            return representation.IH(d);
        }

        protected virtual void il(DH d, int e)
        {
            // Without a niK, types go to Avd holders from nodeInfoMap, created on first use; with
            // one, niK.sl stores them.
            if (facetRepresentation == null)
            {
                this.Qw(d).u(e);
            }
            else
            {
                facetRepresentation.sl(d, e);
            }
        }

        protected virtual int QC(DH d)
        {
            // Through Qw, a node never typed gets a new holder and reads 0, so Qe(DH) is true for
            // it.
            if (facetRepresentation == null)
            {
                return this.Qw(d).P();
            }
            return facetRepresentation.d(d);
        }

        /// <summary>
        /// Copies the node types known to the facet representation.
        /// </summary>
        public virtual void I()
        {
            // Acts only when the representation is a niK; for each node it applies that object's
            // three tests and writes the matching type through il(DH, int), which stores it back
            // into the same niK. The tests are applied in the order 0, 1, 2, so when several hold
            // the last write wins; for example, TV and TX both true leave type 2.
            if (representation is niK)
            {
                niK graphBase = (niK) representation;
                DM faces = p().Eu();
                while (faces.r)
                {
                    DH face = faces.c;
                    if (graphBase.TV(face))
                    {
                        QU(face);
                    }
                    if (graphBase.Ta(face))
                    {
                        QH(face);
                    }
                    if (graphBase.TX(face))
                    {
                        QO(face);
                    }
                    faces.e();
                }
            }
        }

        public virtual bool QM(DH d)
        {
            // Type 1; Z counts nodes of this type, and QT accepts them along with type 2.
            return (this.QC(d) == 1);
        }

        public virtual void QH(DH d)
        {
            this.il(d, 1);
        }

        public virtual bool Qe(DH d)
        {
            // Type 0 is also what a node without a stored type reads in the local map, so this
            // holds for untyped nodes there.
            return (this.QC(d) == 0);
        }

        public virtual void QU(DH d)
        {
            this.il(d, 0);
        }

        /// <summary>
        /// Counts the nodes of type 1.
        /// </summary>
        public virtual int Z()
        {
            // Visits every node from Eu() once; an empty graph gives 0.
            int count = 0;
            DM faces = p().Eu();
            while (faces.r)
            {
                if (this.QM(faces.c))
                {
                    count++;
                }
                faces.e();
            }
            return count;
        }

        public virtual void QO(DH d)
        {
            // Type 2; rr marks its split points this way, and QA, QQ, QF, QK and QU(Dp) treat
            // type-2 nodes as bends.
            this.il(d, 2);
        }

        public virtual bool QQ(DH d)
        {
            return (this.QC(d) == 2);
        }

        public virtual bool QT(DH d)
        {
            // False only for nodes of type 0 or of a value other than 1 and 2.
            return this.QQ(d) || this.QM(d);
        }

        /// <summary>
        /// Assigns an angle to an edge.
        /// </summary>
        public virtual void iR(Dp d, int e)
        {
            // Creates the edge's AvA record through QQ(Dp) if it has none yet.
            this.QQ(d).b(e);
        }

        public virtual void iR(Dp d, double e)
        {
            // Flooring after adding Epsilon also pushes small negatives down: -0.5 gives
            // floor(-0.499) = -1.
            this.QQ(d).b((int) Math.Floor(e + nsC.Epsilon));
        }

        /// <summary>
        /// Provides the angle of an edge.
        /// </summary>
        public virtual int QH(Dp d)
        {
            // An edge whose angle was never set reads 0.
            return this.QQ(d).d();
        }

        public virtual string Qa(Dp d)
        {
            // Null until a shape is written; callers that index the result throw on null or empty
            // shapes.
            return this.QQ(d).b();
        }

        public virtual void il(Dp d, string e)
        {
            this.QQ(d).a(e);
        }

        public virtual void il(Dp d, char e)
        {
            // Stores the character as a one-character shape; rr passes single shape characters
            // through this overload.
            char[] data;
            char[] @string = new char[1];
            @string[0] = e;
            data = @string;
            this.QQ(d).a(new string(data));
        }

        public virtual void il(Dp d, nsy e)
        {
            // Stores the ToString form of e, which later code reads back one character at a time
            // with nsy.I.
            this.QQ(d).a(e.ToString());
        }

        public virtual void Qe(Dp d)
        {
            // Makes the twin's shape the E form of this edge's shape, which is the pairing that QX
            // checks.
            Dp twin = this.QO(d);
            string value = this.Qa(d);
            // Null is copied as null because E would throw when reading Length.
            if (value == null)
            {
                il(twin, (string) null);
            }
            else
            {
                il(twin, E(value));
            }
        }

        /// <summary>
        /// Reverses a shape string and turns each of its directions into the opposite one.
        /// </summary>
        public static string E(string d)
        {
            // Walks from the last character to the first, so a three-character shape yields d() of
            // the third, then of the second, then of the first; an empty string gives an empty
            // string, and every character must be one that nsy.I accepts.
            System.Text.StringBuilder twinFormSb = new System.Text.StringBuilder();
            int i = d.Length - 1;
            while (i >= 0)
            {
                nsy c = nsy.I(d[i]);
                c = c.d();
                twinFormSb.Append(c.ToString());
                i--;
            }
            return twinFormSb.ToString();
        }

        /// <summary>
        /// Transforms an undirected shape to a directed one.
        /// </summary>
        /// <param name="d"> the undirected shapes of the edges </param>
        /// <param name="e"> the edge to start with </param>
        /// <param name="f"> the direction of the start edge </param>
        public virtual void G(Ds d, Dp e, nsy f)
        {
            // Processes faces in rounds: a face is worked once one of its edges has been seeded in
            // doneEdges, and working it seeds the face across each edge's twin, so directions
            // spread outward from the start edge. Faces are numbered 0 to F()-1 through the nsK
            // from W(), and that numbering is passed back with a(fCns) at the end.
            nif face;
            bool[] done = new bool[F()];
            Dp[] doneEdges = new Dp[F()];
            // Numbers the faces in the order A() returns them; done and doneEdges are indexed by
            // that number.
            nsK fCns = W();
            int i = 0;
            nsz faces = A();
            while (faces.r)
            {
                nif actFace = faces.hd();
                fCns.Of(actFace, i);
                doneEdges[i] = null;
                done[i] = false;
                i++;
                faces.e();
            }

            faces = A();
            // The walk starts at the twin of e, and the edge paired with that twin gets the single
            // direction f.
            Dp startEdge = this.QO(e);
            face = Y(startEdge);
            il(this.QO(startEdge), f.ToString());
            // Seeds the face of the start edge, so the first round can work on it.
            doneEdges[fCns.R(face)] = startEdge;
            // The loop ends after F() faces are processed; until then it keeps cycling through A()
            // looking for a seeded face that is not done.
            int doneFaces = 0;
            while (doneFaces < F())
            {
                if (!done[fCns.R(face)] && doneEdges[fCns.R(face)] != null)
                {
                    Dp edge = doneEdges[fCns.R(face)];
                    // The direction entering this face is the reverse of the first direction on
                    // the seed's twin.
                    nsy dir = nsy.I(this.Qa(this.QO(edge))[0]);
                    dir = dir.d();
                    Di edges = face.r();
                    // Moves the face iterator onto the seed, so the walk begins at the edge after
                    // it.
                    while (!object.ReferenceEquals(edges.T, edge))
                    {
                        edges.e();
                    }
                    startEdge = edge;
                    do
                    {
                        // Advancing before reading means the seed itself is handled last, and that
                        // ends the do loop.
                        edges.nH();
                        edge = edges.T;
                        // Each edge starts at the reverse of the previous edge's last direction,
                        // turned through QB by this edge's angle.
                        nsy actDir = dir;
                        actDir = actDir.d();
                        actDir = actDir.QB(this.QH(edge));
                        // The undirected shape comes from map d and must be a string. A '<' turns
                        // the direction with h() and a '>' with c(); any other character keeps it,
                        // and each character appends one direction after the first. For example, a
                        // two-character shape yields three directions and an empty one yields only
                        // the start direction.
                        string shape = (string) d.l(edge);
                        string newShape;
                        if (shape.Length <= 0)
                        {
                            newShape = actDir.ToString();
                        }
                        else
                        {
                            System.Text.StringBuilder newShapeSb = new System.Text.StringBuilder(actDir.ToString());
                            int pos = 0;
                            while (pos < shape.Length)
                            {
                                if (shape[pos] == '<')
                                {
                                    actDir = actDir.h();
                                }
                                if (shape[pos] == '>')
                                {
                                    actDir = actDir.c();
                                }
                                newShapeSb.Append(actDir.ToString());
                                pos++;
                            }
                            newShape = newShapeSb.ToString();
                        }
                        il(edge, newShape);
                        // Seeds the face on the other side with this edge's twin, so it can be
                        // processed in a later round; a later seed overwrites an earlier one until
                        // that face is done.
                        doneEdges[fCns.R(Y(this.QO(edge)))] = this.QO(edge);
                        // The last written direction becomes the previous direction for the next
                        // edge of the face.
                        dir = nsy.I(newShape[newShape.Length - 1]);
                    } while (!object.ReferenceEquals(edge, startEdge));
                    done[fCns.R(face)] = true;
                    doneFaces++;
                }
                else
                {
                    // No seeded, unfinished face here: move on, wrapping to the start of A() after
                    // the last face.
                    faces.e();
                    if (!faces.r)
                    {
                        faces = A();
                    }
                    face = faces.hd();
                }
            }
            // Hands the face numbering back to the representation.
            a(fCns);
        }

        /// <summary>
        /// Provides the numbers of the 4 different edge directions around a node.
        /// </summary>
        public virtual int[] Qg(DH d)
        {
            // Buckets each edge by m() of its first direction, which must be 0 to 3 to fit the
            // array; a null or empty shape throws when indexed.
            int[] numEdgeTypes = new int[]{0, 0, 0, 0};
            Di edges = d.WM();
            while (edges.r)
            {
                Dp edge = edges.T;
                nsy dir = nsy.I(this.Qa(edge)[0]);
                numEdgeTypes[dir.m()]++;
                edges.e();
            }
            return numEdgeTypes;
        }

        /// <summary>
        /// Provides, for each of the 4 edge directions around a node, the numbers of edges
        /// classified by their neighbour and angle.
        /// </summary>
        public virtual int[][] Qa(DH d)
        {
            // Rows are the direction numbers 0 to 3; the columns are filled as described below.
            int[][] numEdgeTypes = new int[][]{new int[]{0, 0, 0}, new int[]{0, 0, 0}, new int[]{0, 0, 0}, new int[]{0, 0, 0}};
            Di edges = d.WM();
            while (edges.r)
            {
                Dp edge = edges.T;
                nsy dir = nsy.I(this.Qa(edge)[0]);
                // Column 1 counts edges whose A end has type 0 or 1.
                if (this.Qe(edge.A) || this.QM(edge.A))
                {
                    numEdgeTypes[dir.m()][1]++;
                }
                else
                {
                    // For other far ends, the twin's angle picks column 0 when it is 1 and column
                    // 2 when it is 3; any other angle is logged and left out of the counts.
                    switch (this.QH(this.QO(edge)))
                    {
                        case 1:
                            numEdgeTypes[dir.m()][0]++;
                            break;

                        case 3:
                            numEdgeTypes[dir.m()][2]++;
                            break;

                        default:
                            DQ.d("Cannot classify edge : " + edge);
                            break;
                    }
                }
                edges.e();
            }
            return numEdgeTypes;
        }

        /// <summary>
        /// Provides the first direction of an edge as a number.
        /// </summary>
        public virtual int S(Dp d)
        {
            // Needs a non-empty shape; the first character is parsed with nsy.I.
            nsy dir = nsy.I(this.Qa(d)[0]);
            return dir.m();
        }

        /// <summary>
        /// Provides the first direction of an edge.
        /// </summary>
        public virtual nsy I(Dp d)
        {
            return nsy.I(this.Qa(d)[0]);
        }

        public virtual int QT(Dp d)
        {
            // Returns int.MinValue until a value is set with il(Dp, int).
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            return a.e();
        }

        public virtual bool Qg(Dp d)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            // True once a combined angle is set; explicitly storing int.MinValue reads as unset
            // again.
            return !(a.e() == int.MinValue);
        }

        public virtual void il(Dp d, int e)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            a.a(e);
        }

        /// <summary>
        /// Returns 1.0 until il(Dp, double) stores another value.
        /// </summary>
        public virtual double Qw(Dp d)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            return a.c();
        }

        public virtual void il(Dp d, double e)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            a.a(e);
        }

        public virtual void I(Dp d, int e)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            // B and T are plain fields that are written and read directly, with no checks.
            a.B = e;
        }

        public virtual void G(Dp d, int e)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            a.T = e;
        }

        public virtual int Z(Dp d)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            return a.B;
        }

        public virtual int rj(Dp d)
        {
            nsC.AvA a = (nsC.AvA) this.QQ(d);
            return a.T;
        }

        /// <summary>
        /// Adds a node change listener to this orthogonal representation.
        /// </summary>
        public virtual void a(nsl d)
        {
            // Adds the listener to list b, which was created in the constructor.
            b.Add(d);
        }

        /// <summary>
        /// Returns the node change listeners that are currently registered.
        /// </summary>
        public virtual ng i()
        {
            // Returns the result of b.K() cast to ng; the cast throws if K() returns another type.
            return (ng) b.K();
        }

        /// <summary>
        /// Splits an edge with a simple shape and assigns directions and angles to the parts.
        /// </summary>
        public virtual De Y(Dp d, int e)
        {
            // Only an edge with a one-direction shape can be split this way; any other shape
            // throws. The direction, its reverse and the angles at both ends are read before sl
            // changes the graph.
            niK graph = (niK) o();
            if (this.Qa(d).Length == 1)
            {
                nsy dir = I(d);
                nsy opposite = dir.d();
                int angle = this.QH(d);
                int targetAngle = this.QH(this.QO(d));

                // sl splits d into parts, and the loop assigns each part its direction and angles.
                De edgeconfig = graph.sl(d, e);
                Di sEn = edgeconfig.u();
                while (sEn.r)
                {
                    // Each part keeps d's direction and its twin the reverse. An end that is still
                    // at d's A node keeps the twin's old angle, and an end at d's d node keeps d's
                    // angle; every end at a new node gets 2, so a new node between two parts sums
                    // to 2 + 2 = 4, as QX requires.
                    Dp biHalfSat = sEn.T;
                    il(biHalfSat, dir);
                    il(this.QO(biHalfSat), opposite);
                    if (object.ReferenceEquals(biHalfSat.A, d.A))
                    {
                        this.iR(this.QO(biHalfSat), targetAngle);
                    }
                    else
                    {
                        this.iR(this.QO(biHalfSat), 2);
                    }
                    if (object.ReferenceEquals(biHalfSat.d, d.d))
                    {
                        this.iR(biHalfSat, angle);
                    }
                    else
                    {
                        this.iR(biHalfSat, 2);
                    }
                    // Nodes created by the split are typed 0.
                    if (!object.ReferenceEquals(biHalfSat.A, d.A))
                    {
                        this.QU(biHalfSat.A);
                    }
                    sEn.e();
                }
                return edgeconfig;
            }
            else
            {
                throw new Exception("Shape not simple: " + this.Qa(d));
            }
        }

        public virtual void rr(Dp d)
        {
            // Edges for which IH holds are rejected before any change is made.
            if (representation.IH(d))
                throw new ArgumentException("Edge: " + d + " is inserted !");

            string shape = this.Qa(d);
            // A one-direction shape needs no split.
            if (shape.Length == 1)
            {
                return;
            }

            Dp twin = this.QO(d);
            string twinShape = this.Qa(twin);
            niK graph = (niK) o();
            // A shape of n directions gives n - 1 new nodes and is expected to yield n parts in
            // order, with part i taking shape[i]. The twin's shape is read from its end, so part
            // i's twin takes twinShape[n - 1 - i].
            De edges = graph.sl(d, shape.Length - 1);
            int i = 0;
            Di sIt = edges.u();
            while (sIt.r)
            {
                Dp halfEdge = sIt.T;
                Dp halfEdgeTwin = this.QO(halfEdge);
                DH bend = halfEdge.A;
                // The first part keeps d's angle at d's start.
                if (i == 0)
                {
                    this.iR(halfEdge, this.QH(d));
                }
                else
                {
                    // Later parts get the turn from the previous direction to the current one,
                    // computed as nsy.P(fromDir - toDir).m(); for part 1 this is the turn from
                    // shape[0] to shape[1].
                    int fromDir = (nsy.I(shape[i - 1])).m();
                    int toDir = (nsy.I(shape[i])).m();
                    this.iR(halfEdge, nsy.P(fromDir - toDir).m());
                }

                // Each part except the last ends at a new node. There the twin's angle is the turn
                // between twin characters n-i-2 and n-i-1, and the node is typed 2 and passed to
                // Tw. For n = 3 and i = 0 the turn runs from twinShape[1] to twinShape[2]. The
                // last part's twin keeps the original twin's angle.
                if (i != shape.Length - 1)
                {
                    int fromDir = (nsy.I(twinShape[twinShape.Length - i - 2])).m();
                    int toDir = (nsy.I(twinShape[twinShape.Length - i - 1])).m();
                    this.iR(halfEdgeTwin, nsy.P(fromDir - toDir).m());
                    this.QO(bend);
                    graph.Tw(bend);
                }
                else
                {
                    this.iR(halfEdgeTwin, this.QH(twin));
                }

                // A '+' character leaves that part's direction unwritten.
                if (shape[i] != '+')
                {
                    il(halfEdge, shape[i]);
                }
                if (twinShape[twinShape.Length - i - 1] != '+')
                {
                    il(halfEdgeTwin, twinShape[twinShape.Length - i - 1]);
                }
                i++;
                sIt.e();
            }
        }

        /// <summary>
        /// Removes the bends of type 2 whose two edges continue in a straight line.
        /// </summary>
        public virtual void QA()
        {
            // Visits type-2 nodes and merges the two edges at such a node when the reverse of the
            // first edge's direction passes the QB test against the second edge's direction. TB
            // removes the node and returns one edge of the merged pair, and the code then finds
            // its orientation from its ends.
            Graph graph = p();
            niK facetGraph = (niK) o();
            DM faces = graph.Eu();
            while (faces.r)
            {
                DH bend = faces.c;
                if (this.QQ(bend))
                {
                    Di edgeIt = bend.WM();
                    Dp firstEdge = edgeIt.T;
                    edgeIt.e();
                    Dp secondEdge = edgeIt.T;
                    // Only the first two edges from WM() are compared.
                    if (I(firstEdge).d().QB(I(secondEdge)))
                    {
                        Dp firstTwin = facetGraph.G(firstEdge);
                        Dp secondTwin = facetGraph.G(secondEdge);
                        // The merged shape is firstTwin's shape followed by secondEdge's shape
                        // without its first character; lengths 2 and 3 give 2 + 2 = 4 directions.
                        string shape = this.Qa(firstTwin);
                        shape = shape + this.Qa(secondEdge).Substring(1);
                        // The angles are read before TB changes the graph, and are stored back
                        // through iR(Dp, double).
                        double firstangle = this.QH(firstTwin);
                        double secondangle = this.QH(secondTwin);
                        // Records whether either side lies on the outer face before TB, so the
                        // outer face can be set again on the matching face afterwards.
                        bool firstEdgeFaceIsOuter = facetGraph.Y(firstEdge) == facetGraph.s();
                        bool firstTwinFaceIsOuter = facetGraph.Y(firstTwin) == facetGraph.s();
                        Dp secondoutgoing = facetGraph.TB(bend);
                        Dp nextedge = facetGraph.G(secondoutgoing);
                        // In this orientation, secondoutgoing runs from firstTwin's d end to
                        // secondEdge's A end; it gets the merged shape, and Qe gives its twin the
                        // reverse.
                        if (object.ReferenceEquals(secondoutgoing.d, firstTwin.d) && object.ReferenceEquals(secondoutgoing.A, secondEdge.A))
                        {
                            il(secondoutgoing, shape);
                            this.Qe(secondoutgoing);
                            this.iR(secondoutgoing, firstangle);
                            this.iR(nextedge, secondangle);
                            if (firstTwinFaceIsOuter)
                            {
                                facetGraph.d(facetGraph.Y(secondoutgoing));
                            }
                            if (firstEdgeFaceIsOuter)
                            {
                                facetGraph.d(facetGraph.Y(nextedge));
                            }
                            // For a pn graph, the layout end points are copied from the old edges,
                            // and Dw.dq is set as the edge's list.
                            if (graph is pn)
                            {
                                pn graphLayout = (pn) graph;
                                graphLayout.o(secondoutgoing, graphLayout.nr(firstTwin));
                                graphLayout.Y(secondoutgoing, graphLayout.nb(secondEdge));
                                graphLayout.y(secondoutgoing, Dw.dq);
                            }
                        }
                        else if (object.ReferenceEquals(secondoutgoing.d, secondTwin.d) && object.ReferenceEquals(secondoutgoing.A, firstEdge.A))
                        {
                            // Opposite orientation: nextedge carries the merged shape, and the two
                            // angles and outer-face tests swap places.
                            il(nextedge, shape);
                            this.Qe(nextedge);
                            this.iR(secondoutgoing, secondangle);
                            this.iR(nextedge, firstangle);
                            if (firstEdgeFaceIsOuter)
                            {
                                facetGraph.d(facetGraph.Y(secondoutgoing));
                            }
                            if (firstTwinFaceIsOuter)
                            {
                                facetGraph.d(facetGraph.Y(nextedge));
                            }
                            if (graph is pn)
                            {
                                pn graphLayout = (pn) graph;
                                graphLayout.o(secondoutgoing, graphLayout.nr(secondTwin));
                                graphLayout.Y(secondoutgoing, graphLayout.nb(firstEdge));
                                graphLayout.y(secondoutgoing, Dw.dq);
                            }
                        }
                        else
                        {
                            // Thrown when the edge from TB matches neither orientation.
                            throw new Exception("Error in remove 180 degree bends");
                        }
                    }
                }

                faces.e();
            }
            ((nfV) facetGraph).F();
        }

        /// <summary>
        /// Removes the bends of type 2 and keeps their points in the layout.
        /// </summary>
        public virtual void QQ()
        {
            // The cast throws unless the graph is a pn. Unlike QA, this removes every type-2 node
            // without a direction test and keeps the node's position in the layout.
            pn graphLayout = (pn) p();
            niK facetGraph = (niK) o();
            DM faces = graphLayout.Eu();
            while (faces.r)
            {
                DH bend = faces.c;
                if (this.QQ(bend))
                {
                    Di edgeIt = bend.WM();
                    Dp firstEdge = edgeIt.T;
                    edgeIt.e();
                    Dp secondEdge = edgeIt.T;
                    Dp firstTwin = facetGraph.G(firstEdge);
                    Dp secondTwin = facetGraph.G(secondEdge);
                    // The end points are read from the old edges before TB removes the node.
                    ni firstBend = graphLayout.nr(firstTwin);
                    ni secondBend = graphLayout.nb(secondEdge);
                    ni insertedBend = graphLayout.b(bend);

                    // The merged edge's list is firstTwin's list, then the removed node's own
                    // point from b(bend), then secondEdge's list, in that order.
                    nH insertedBendBendStructList = graphLayout.S(firstTwin);
                    insertedBendBendStructList.Add(insertedBend);
                    insertedBendBendStructList.t(graphLayout.S(secondEdge));

                    // The same orientation test as in QA picks which of the two paired edges
                    // receives the layout data.
                    Dp secondoutgoing = facetGraph.TB(bend);
                    Dp nextedge = facetGraph.G(secondoutgoing);
                    if (object.ReferenceEquals(secondoutgoing.d, firstTwin.d) && object.ReferenceEquals(secondoutgoing.A, secondEdge.A))
                    {
                        graphLayout.o(secondoutgoing, firstBend);
                        graphLayout.Y(secondoutgoing, secondBend);
                        graphLayout.y(secondoutgoing, insertedBendBendStructList);
                        sU.h(graphLayout, nextedge, secondoutgoing);
                    }
                    else if (object.ReferenceEquals(secondoutgoing.d, secondTwin.d) && object.ReferenceEquals(secondoutgoing.A, firstEdge.A))
                    {
                        graphLayout.o(nextedge, firstBend);
                        graphLayout.Y(nextedge, secondBend);
                        graphLayout.y(nextedge, insertedBendBendStructList);
                        sU.h(graphLayout, secondoutgoing, nextedge);
                    }
                    else
                    {
                        throw new Exception("Error in remove bend");
                    }
                }
                faces.e();
            }
            ((nfV) facetGraph).F();
        }

        /// <summary>
        /// Tests if all necessary information is set and consistent.
        /// </summary>
        public virtual void QX()
        {
            // Runs five checks in order and throws at the first failure; the first check guards
            // the later ones, which index shapes and read angles.
            DQ.a(this, "Check if all necessary data is set..");
            Di faceIt = p().EC();
            while (faceIt.r)
            {
                Dp face = faceIt.T;
                if (this.Qa(face) == null)
                {
                    throw new Exception("Null shape !");
                }
                if (this.Qa(face).Length == 0)
                {
                    throw new Exception("Empty shape !");
                }
                // Angles must lie in 0 to 4, inclusive.
                if (this.QH(face) < 0)
                    throw new Exception("Angle out of bounds !");
                if (this.QH(face) > 4)
                    throw new Exception("Angle out of bounds !");

                faceIt.e();
            }

            // Each edge's reversed shape, formed with E, must equal its twin's shape exactly.
            DQ.j(this, 0, "Check if reverse directions are compatible..");
            Di edgeIt = p().EC();
            while (edgeIt.r)
            {
                Dp edge = edgeIt.T;
                string shape = this.Qa(edge);
                string reverse = E(shape);

                if (!string.Equals(reverse, this.Qa(QO(edge))))
                {
                    throw new Exception("Shapes are not compatible for " + edge + " !");
                }
                edgeIt.e();
            }

            DQ.j(this, 0, "Check if sum of angles around a node is four..");
            DM nIt = p().Eu();
            while (nIt.r)
            {
                DH nodeN = nIt.c;
                int angleSum = 0;
                // A node whose H is 0 starts at 4, so it passes only if its edges' angles add up
                // to 0.
                if (nodeN.H == 0)
                {
                    angleSum = 4;
                }

                Di e = nodeN.WM();
                while (e.r)
                {
                    angleSum += this.QH(e.T);
                    e.e();
                }
                if (angleSum != 4)
                    throw new Exception("Node [" + nodeN + "] has anglesum != 4 (" + angleSum + ") !");

                nIt.e();
            }

            DQ.j(this, 0, "Check if angles are compatible with shape..");
            DM nodes = p().Eu();
            while (nodes.r)
            {
                DH node = nodes.c;
                Di edges1 = node.WM();
                while (edges1.r)
                {
                    Dp predEdge = edges1.T;
                    // succEdge is the eD neighbour of predEdge, and its angle must match the turn
                    // between the two edges' first directions.
                    Dp succEdge = representation.eD(predEdge);
                    int predDir = S(predEdge);
                    int succDir = S(succEdge);
                    int angle = this.QH(succEdge);
                    // C# % keeps the sign, so negative turns are moved into 0 to 3. For example,
                    // directions 3 then 0 give -3 % 4 = -3, plus 4 is 1, so the angle must be 1;
                    // an angle of 4 matches equal directions because 4 % 4 is 0.
                    int shapeAngle = (succDir - predDir) % 4;
                    if (shapeAngle < 0)
                    {
                        shapeAngle += 4;
                    }
                    if (shapeAngle != angle % 4)
                    {
                        throw new Exception("Angle <-> shape inconsistency ( " + predEdge + "[" + this.Qa(predEdge) + "],  " + succEdge + "[" + this.Qa(succEdge) + "], angle field " + angle + ", shape: " + shapeAngle + " ) !");
                    }
                    edges1.e();
                }
                nodes.e();
            }

            DQ.j(this, 0, "Check if outer face is set correctly..");
            // The outer face must be set and must be one of the faces from A(), compared by
            // reference.
            if (y() == null)
            {
                throw new Exception("No outer face defined !");
            }

            nif outerFace = y();
            bool outerFaceSet = false;
            nsz faceNodes = A();
            while (faceNodes.r)
            {
                nif faceN = faceNodes.hd();
                if (object.ReferenceEquals(outerFace, faceN))
                    outerFaceSet = true;
                faceNodes.e();
            }
            if (!outerFaceSet)
                throw new Exception("Non existing face set to outer face : " + outerFace);
        }

        /// <summary>
        /// Writes the shapes of the edges around each node to the log.
        /// </summary>
        public virtual void QU()
        {
            // For each node, visits V edges cyclically and logs their shapes on one line.
            DM nIt = p().Eu();
            while (nIt.r)
            {
                DH n1 = nIt.c;
                DQ.d("node: " + n1 + " index: " + n1.k);
                string nodeInfo = string.Empty;
                Di ePred = n1.WM();
                int j = 0;
                while (j < ePred.V)
                {
                    Dp e = ePred.T;
                    nodeInfo += this.Qa(e);
                    DH opposite = e.L(n1);

                    // When the far end is typed 2, the shape of that node's other edge is appended
                    // as well; the first edge of WM() is skipped if it is the twin of e.
                    if (this.QQ(opposite))
                    {
                        Di bendEdges = opposite.WM();
                        if (object.ReferenceEquals(bendEdges.T, this.QO(e)))
                        {
                            bendEdges.nH();
                        }
                        nodeInfo += this.Qa(bendEdges.T);
                    }
                    nodeInfo += " , ";
                    ePred.nH();
                    j++;
                }
                DQ.d("\t" + nodeInfo);
                nIt.e();
            }
        }

        /// <summary>
        /// Checks that every edge has a simple shape.
        /// </summary>
        public virtual void Qc()
        {
            // Throws on the first edge whose shape is null or has other than one direction; it
            // passes when there are no edges.
            Di faceIt = p().EC();
            while (faceIt.r)
            {
                Dp face = faceIt.T;
                if (this.Qa(face) == null)
                {
                    throw new Exception("Null shape !");
                }

                if (this.Qa(face).Length != 1)
                {
                    throw new Exception("non-simple shape !");
                }
                faceIt.e();
            }
        }

        /// <summary>
        /// Checks the angle sums of the outer face and the inner faces.
        /// </summary>
        public virtual void Qn()
        {
            // Qc runs first, so every shape has one direction. For a face with n edges the angles
            // must total 2n - 4, or 2n + 4 for the outer face.
            Qc();
            nsz nodeIt = A();
            while (nodeIt.r)
            {
                nif node = nodeIt.hd();
                int angleSum = 0;
                int n = 0;
                Di it = node.r();
                while (it.r)
                {
                    angleSum += this.QH(it.T);
                    n++;
                    it.e();
                }
                if (object.ReferenceEquals(y(), node))
                {
                    // For example, a four-edge inner face with angle 1 at each corner sums to 4 =
                    // 2·4 - 4, and the outer side of the same face, with angle 3 at each corner,
                    // sums to 12 = 2·4 + 4.
                    if (angleSum != (2 * n + 4))
                    {
                        throw new Exception("Outer Face ( " + node + " ) has wrong angle sum (" + angleSum + " != " + (2 * n + 4) + " ) !");
                    }
                }
                else if (angleSum != (2 * n - 4))
                {
                    throw new Exception("Inner Face ( " + node + " ) has wrong angle sum (" + angleSum + " != " + (2 * n - 4) + " ) !");
                }
                nodeIt.e();
            }
        }

        public virtual void QH()
        {
            // Throws when c(), that is the representation's p(), is false.
            if (!c())
            {
                throw new Exception("Graph is not planar !");
            }
        }

        protected virtual bool QC(Dp d)
        {
            // Reads the angle at the eD neighbour of d's twin: 1 gives true, 3 gives false, and
            // any other value throws, so callers must only reach this where that angle is 1 or 3.
            Dp inverse = representation.eD(representation.G(d));
            int angle = this.QH(inverse);
            switch (angle)
            {
                case 1:
                    return true;
                case 3:
                    return false;
                default:
                    throw new Exception("Undefined Angle: " + angle);
            }
        }

        protected virtual bool QU(Dp d)
        {
            // True only when d starts at a type-0 node, d and N(d) both end at type-2 nodes, d's
            // angle is 0, QC(N(d)) is true and QC(d) is false. The tests run in this order, so QC,
            // which throws on other angles, is reached only after the cheaper tests pass.
            Dp target = representation.N(d);
            if (!this.Qe(d.d))
            {
                return false;
            }
            if (!this.QQ(d.A))
            {
                return false;
            }
            if (!this.QQ(target.A))
            {
                return false;
            }
            if (this.QH(d) != 0)
            {
                return false;
            }
            if (!this.QC(target))
            {
                return false;
            }
            return !this.QC(d);
        }

        /// <summary>
        /// Marks the edges that are connected to a free edge.
        /// </summary>
        public virtual bool[] QF()
        {
            // The array is indexed by edge number E but sized by p().P. The first pass looks
            // around type-0 nodes at each edge leading to a type-2 node and marks it when a zero
            // angle on either side reaches a node that is not type 2, or when it meets matching QC
            // results on both edges.
            bool[] connectedNodes = new bool[p().P];
            DM faces = p().Eu();
            while (faces.r)
            {
                DH startNode = faces.c;
                if (this.Qe(startNode))
                {
                    Di outit = startNode.WM();
                    while (outit.r)
                    {
                        Dp edge = outit.T;
                        if (this.QQ(edge.A))
                        {
                            // pred and succ are this edge's eD and N neighbours; the first check
                            // uses pred's angle and the second uses this edge's own angle.
                            Dp pred = representation.eD(edge);
                            Dp succ = representation.N(edge);
                            if (this.QH(pred) == 0)
                            {
                                if (!this.QQ(pred.A))
                                {
                                    connectedNodes[edge.E] = true;
                                }
                                else if (this.QC(pred) && this.QC(edge))
                                {
                                    connectedNodes[edge.E] = true;
                                }
                            }
                            if (this.QH(edge) == 0)
                            {
                                if (!this.QQ(succ.A))
                                {
                                    connectedNodes[edge.E] = true;
                                }
                                else if (!this.QC(succ) && !this.QC(edge))
                                {
                                    connectedNodes[edge.E] = true;
                                }
                            }
                        }
                        outit.e();
                    }
                }

                faces.e();
            }

            // The second pass, per face, first finds stopEdge, the first edge that fails the test:
            // QU for edges leaving type-0 nodes, a type-0 far end otherwise. It then walks once
            // around the face, from just after stopEdge back to it.
            nsz faceIt = representation.t();
            while (faceIt.r)
            {
                nif face = faceIt.hd();
                Dp stopEdge = null;
                Di edges = face.r();
                while (edges.r)
                {
                    stopEdge = edges.T;
                    bool proceed;
                    if (this.Qe(stopEdge.d))
                    {
                        proceed = this.QU(stopEdge);
                    }
                    else
                    {
                        proceed = this.Qe(stopEdge.A);
                    }
                    if (!proceed)
                    {
                        break;
                    }
                    edges.e();
                }

                // If every edge passed, the iterator is exhausted and Q is called on it; otherwise
                // it moves one step past stopEdge.
                if (!edges.r)
                {
                    edges.Q();
                }
                else
                {
                    edges.nH();
                }

                while (!object.ReferenceEquals(edges.T, stopEdge))
                {
                    Dp current = edges.T;
                    Dp next = representation.N(current);
                    // For an edge passing QU, the edge reached by G, eD, G from next decides: if
                    // it is unmarked, next is marked, otherwise current is.
                    if (this.QU(current))
                    {
                        Dp opposite = representation.G(representation.eD(representation.G(next)));
                        if (!connectedNodes[opposite.E])
                        {
                            connectedNodes[next.E] = true;
                        }
                        else
                        {
                            connectedNodes[current.E] = true;
                        }
                    }
                    edges.nH();
                }
                faceIt.e();
            }
            return connectedNodes;
        }

        /// <summary>
        /// Checks that each sector around a node holds at most one non Kandinsky edge
        /// and that no bend is assigned to two zero-degree angles.
        /// </summary>
        public virtual void QK()
        {
            // The marks from QF decide which edges count as unmarked in the first check and as
            // marked in the second.
            bool[] connectedNodes = QF();

            // Four lists, one per direction number from q(), created once and cleared for every
            // node.
            DB[] unassignedEdges = new DB[4];
            {
                int i = 0;
                while (i < 4)
                {
                    unassignedEdges[i] = new DB();
                    i++;
                }
            }

            DM faces = p().Eu();
            while (faces.r)
            {
                DH node = faces.c;
                {
                    int i = 0;
                    while (i < 4)
                    {
                        unassignedEdges[i].Clear();
                        i++;
                    }
                }

                Di inedges = node.WM();
                // A node with no edge of positive angle is skipped.
                Dp reducedEdge = null;
                while (inedges.r)
                {
                    if (this.QH(inedges.T) > 0)
                    {
                        reducedEdge = inedges.T;
                        break;
                    }
                    inedges.e();
                }

                if (reducedEdge == null)
                {
                    faces.e();
                    continue;
                }
                // Steps with eD from reducedEdge until it comes back, so each edge around the node
                // goes into the list for q() of its first direction, with reducedEdge added last.
                Dp edge = reducedEdge;
                do
                {
                    edge = representation.eD(edge);
                    unassignedEdges[I(edge).q()].Add(edge);
                } while (!object.ReferenceEquals(edge, reducedEdge));

                {
                    int i = 0;
                    while (i < 4)
                    {
                        // More than one unmarked edge in one direction's list throws.
                        int nonKandinskyEdges = 0;
                        for (int j = 0; j < unassignedEdges[i].get_Count(); j++)
                        {
                            Dp n1 = (Dp) unassignedEdges[i].M(j);
                            if (!(connectedNodes[n1.E]))
                            {
                                if (nonKandinskyEdges > 0)
                                {
                                    throw new Exception("More than one non Kandinsky edge !");
                                }
                                nonKandinskyEdges++;
                            }
                        }
                        i++;
                    }
                }
                faces.e();
            }

            // Second check: for each type-2 node, the marked edges from WR() are counted, and more
            // than one throws.
            DM bends = p().Eu();
            while (bends.r)
            {
                DH bend = bends.c;
                if (this.QQ(bend))
                {
                    int zeroAngleEdges = 0;
                    Di bendEdges = bend.WR();
                    while (bendEdges.r)
                    {
                        Dp bendEdge = bendEdges.T;
                        if (connectedNodes[bendEdge.E])
                        {
                            zeroAngleEdges++;
                        }
                        bendEdges.e();
                    }
                    if (zeroAngleEdges > 1)
                    {
                        throw new Exception("Bend: " + bend + " is assigned to two zero-degree angles !");
                    }
                }
                bends.e();
            }
        }

        /// <summary>
        /// Releases the data maps of this representation.
        /// </summary>
        public virtual void Qm()
        {
            // Returns the edge map to the graph. The node map exists only when facetRepresentation
            // is null, and iD runs only on a representation this object created.
            p().nr(edgeInfoMap);
            if (facetRepresentation == null)
            {
                p().nk(nodeInfoMap);
            }
            if (ownsRepresentation)
            {
                representation.iD();
            }
        }

        /// <summary>
        /// Provides the size of the orthogonal representation, which equals the
        /// number of bends in this orthogonal representation.
        /// </summary>
        /// <returns> The size of the orthogonal representation
        /// </returns>
        public virtual int q()
        {
            // A shape of k directions adds k - 1, and a null shape throws.
            int bends = 0;
            Di faceIt = p().EC();
            while (faceIt.r)
            {
                Dp face = faceIt.T;
                // Halving with integer division counts a bend once when both an edge and its twin
                // are visited; an edge and twin with 3 directions each give (2 + 2) / 2 = 2.
                bends = bends + (this.Qa(face).Length - 1);
                faceIt.e();
            }
            return bends / 2;
        }

        public virtual string u()
        {
            // Lists the edges around each node as "edge: shape" lines.
            System.Text.StringBuilder res = new System.Text.StringBuilder();
            DM nEn = p().Eu();
            while (nEn.r)
            {
                DH node = nEn.c;
                Di edges = node.WM();
                while (edges.r)
                {
                    Dp edge = edges.T;
                    res.Append(edge + ": " + this.Qa(edge) + "\n");
                    edges.e();
                }
                nEn.e();
            }
            return res.ToString();
        }

        public virtual string n()
        {
            // Lists each edge from EC() with its angle, one per line.
            System.Text.StringBuilder res = new System.Text.StringBuilder();
            Di faceIt = p().EC();
            while (faceIt.r)
            {
                Dp edge = faceIt.T;
                res.Append(edge + ": " + this.QH(edge) + "\n");
                faceIt.e();
            }
            return res.ToString();
        }

        protected virtual nsC.Avd Qw(DH d)
        {
            // Creates and stores a holder on first access, through the overridable factory Qg().
            nsC.Avd indexHolder = (nsC.Avd) nodeInfoMap.l(d);
            if (indexHolder == null)
            {
                indexHolder = this.Qg();
                nodeInfoMap.U(d, indexHolder);
            }
            return indexHolder;
        }

        protected virtual nsC.Avd Qg()
        {
            // Protected and virtual, so a subclass can supply its own node holder.
            return new nsC.Avd();
        }

        protected virtual nsC.AvA QQ(Dp d)
        {
            // Every read or write of edge data passes here, so even a read leaves a holder in
            // edgeInfoMap.
            nsC.AvA edgeHolder = (nsC.AvA) edgeInfoMap.l(d);
            if (edgeHolder == null)
            {
                edgeHolder = this.iR();
                edgeInfoMap.U(d, edgeHolder);
            }
            return edgeHolder;
        }

        protected virtual nsC.AvA iR()
        {
            // Protected and virtual, so a subclass can supply its own edge holder.
            return new nsC.AvA(this);
        }

        /// <summary>
        /// Stores the type of a node.
        /// </summary>
        public sealed class Avd
        {
            public Avd()
            {
            }

            /// <summary>
            /// Starts at 0, which Qe(DH) reads as type 0.
            /// </summary>
            private int type;

            internal int P()
            {
                return type;
            }

            internal void u(int d)
            {
                type = d;
            }
        }

        /// <summary>
        /// Stores the angle and direction information of an edge.
        /// </summary>
        public class AvA : niK.Ahq
        {
            /// <summary>
            /// Starts at 0, which QH(Dp) returns for an edge whose angle was never set.
            /// </summary>
            private int angle;

            /// <summary>
            /// Null until set; Qa(Dp) returns it as is.
            /// </summary>
            private string dirs;

            /// <summary>
            /// Written by I(Dp, int) and read by Z(Dp); T pairs in the same way with G(Dp, int) and
            /// rj(Dp).
            /// </summary>
            internal int B;

            internal int T;

            /// <summary>
            /// Set once, by the constructor.
            /// </summary>
            private readonly nsC owner;

            /// <summary>
            /// int.MinValue marks the value as unset for Qg(Dp).
            /// </summary>
            private int combinedAngle = int.MinValue;

            /// <summary>
            /// Returned by Qw(Dp) until il(Dp, double) stores another value.
            /// </summary>
            private double originAngle = 1.0;

            /// <summary>
            /// Returns the angle value.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual int d()
            {
                return angle;
            }

            /// <summary>
            /// Sets the angle value.
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void b(int f)
            {
                angle = f;
            }

            /// <summary>
            /// Returns the direction representation
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual string b()
            {
                return dirs;
            }

            /// <summary>
            /// Sets the direction representation
            /// </summary>
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void a(string f)
            {
                dirs = f;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual int e()
            {
                return combinedAngle;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void a(int f)
            {
                combinedAngle = f;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual double c()
            {
                return originAngle;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual void a(double f)
            {
                originAngle = f;
            }

            internal AvA(nsC f)
            {
                owner = f;
            }
        }
    }
}
