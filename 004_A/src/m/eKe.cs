/*
 * Keeps the faces of a planar embedding consistent while edges are inserted, removed, split into
 * chains through helper nodes, and later recovered. Each face is a cyclic edge list held in the
 * base class's collection m. Each edge's info records its face and whether the edge is original.
 * Splitting fills segmentLists and originalEdges and records the split original edge in
 * splitEdges. w() later reinserts those originals, gives them bend points gathered from their
 * segments, and deletes the helper nodes. Face changes made by the edge operations are reported to
 * the registered eKp listeners as removed and added faces.
 */
using System;

namespace m {
    internal partial class eKe : eLy {
        /// <summary>
        /// Maps a split original edge, and each of its segments, to the one shared ordered list of
        /// segments that currently replaces it.
        /// </summary>
        private WO segmentLists;
        /// <summary>
        /// Maps each segment to the original edge it stands for; tR falls back to the segment
        /// itself when no entry exists.
        /// </summary>
        private WO originalEdges;
        /// <summary>
        /// Original edges that are currently replaced by segments; w() walks this list to restore
        /// them, and a(Ws) also consults it.
        /// </summary>
        private Ws splitEdges;
        /// <summary>
        /// Per-node RlR records holding an int type, created lazily by QQ; a node with no record
        /// reads as type 0.
        /// </summary>
        private WR nodeTypes;
        /// <summary>
        /// Registered eKp listeners, notified in registration order by the four notify methods.
        /// </summary>
        private Wz listeners;

        /// <summary>
        /// Every edge present at construction is marked original, so later removal through
        /// RemoveEdge goes the PB route and ReinsertEdge accepts it.
        /// </summary>
        public eKe(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph) {
            nodeTypes = graph.VP();
            segmentLists = graph.Vn();
            originalEdges = graph.Vn();
            listeners = new Wz();
            splitEdges = new Ws();
            Wm edges = graph.VA();
            while (edges.Q) {
                d(edges.M).b(true);
                edges.L();
            }
        }

        /// <summary>
        /// Resets the base state, passes the three maps to bpb for release, and empties splitEdges,
        /// so no split bookkeeping carries over.
        /// </summary>
        public override void Re() {
            base.Re();
            bpb.rD(segmentLists);
            bpb.rD(originalEdges);
            bpb.ra(nodeTypes);
            splitEdges.Clear();
        }

        /// <summary>
        /// Stores the node's type in its RlR record; values 0, 1 and 2 are the ones used in this
        /// class.
        /// </summary>
        public virtual void dK(WC node, int type) {
            QQ(node).r(type);
        }

        public virtual int d(WC node) {
            return QQ(node).q();
        }

        /// <summary>
        /// True for type 1, the value H gives a type-2 endpoint when an edge is inserted at it.
        /// </summary>
        public virtual bool ez(WC node) {
            return d(node) == 1;
        }

        public virtual void tO(WC node) {
            dK(node, 1);
        }

        /// <summary>
        /// Type 2 is given to every helper node created by ez(Wv) and dK(Wv, int).
        /// </summary>
        public virtual void tP(WC node) {
            dK(node, 2);
        }

        public virtual bool tg(WC node) {
            return d(node) == 2;
        }

        public virtual bool th(WC node) {
            return d(node) == 0;
        }

        public virtual void td(WC node) {
            dK(node, 0);
        }

        /// <summary>
        /// Counts the type-1 nodes by scanning every node of bpb.
        /// </summary>
        public virtual int U() {
            int count = 0;
            WB nodes = bpb.VD();
            while (nodes.Q) {
                if (this.ez(nodes.f)) {
                    count++;
                }
                nodes.L();
            }
            return count;
        }

        /// <summary>
        /// Inserts edge into face and lets H search the face for both neighbouring side edges.
        /// </summary>
        public virtual exT[] dK(exT face, Wv edge) {
            exT[] faces = H(face, edge, null, null);
            return faces;
        }

        /// <summary>
        /// Splits face into two by inserting edge across it, returning the two new faces.
        /// sourceSide and targetSide, when given, must already lie on face and be the face edges
        /// entering edge's source and target. A type-2 endpoint is turned into type 1. The old
        /// face's edges are shared out in cyclic order: from after sourceSide through targetSide
        /// they go to the first face, which is closed by firstEdge; from after targetSide through
        /// sourceSide they go to the second face, which is closed by secondEdge.
        /// </summary>
        public virtual exT[] H(exT face, Wv edge, Wv sourceSide, Wv targetSide) {
            if (sourceSide != null && MK(sourceSide) != face) {
                throw new System.Exception("Fatal Error in edge to face assignment!");
            }
            if (targetSide != null && MK(targetSide) != face) {
                throw new System.Exception("Fatal Error in edge to face assignment!");
            }
            if (tg(edge.c)) {
                tO(edge.c);
            }
            if (tg(edge.M)) {
                tO(edge.M);
            }
            // The face is taken out before the walk; the two new faces are added once they are
            // filled.
            this.m.Remove((object)face);
            Wm cursor = face.w();
            if (sourceSide == null) {
                // The side searches advance cyclically with Pn. The target search starts where the
                // source search stopped.
                while (cursor.Q && cursor.M.M != edge.c) {
                    cursor.Pn();
                }
                sourceSide = cursor.M;
            }
            if (targetSide == null) {
                while (cursor.Q && cursor.M.M != edge.M) {
                    cursor.Pn();
                }
                targetSide = cursor.M;
            }
            // Mg gives the reverse edge. One of edge and reverse closes each of the two new faces.
            Wv reverse = Mg(edge);
            exT[] result = new exT[2];
            exT firstFace = new exT();
            exT secondFace = new exT();
            Wv firstEdge;
            Wv secondEdge;
            // Normally sourceSide ends at edge's source, so the first face, which ends with
            // targetSide, is closed by the reverse edge.
            if (sourceSide.M != edge.M) {
                firstEdge = reverse;
                secondEdge = edge;
            } else {
                firstEdge = edge;
                secondEdge = reverse;
            }
            d(firstEdge).a(firstFace);
            d(secondEdge).a(secondFace);
            // Rewind, then step cyclically to the edge just after sourceSide, where the first
            // face's run begins.
            cursor.n();
            while (cursor.Q && cursor.M != sourceSide) {
                cursor.Pn();
            }
            cursor.Pn();
            while (cursor.Q && cursor.M != targetSide) {
                d(cursor.M).a(firstFace);
                firstFace.eB(cursor.M);
                cursor.Pn();
            }
            d(targetSide).a(firstFace);
            firstFace.eB(targetSide);
            firstFace.eB(firstEdge);
            this.m.Add(firstFace);
            result[0] = firstFace;
            cursor.Pn();
            while (cursor.Q && cursor.M != sourceSide) {
                d(cursor.M).a(secondFace);
                secondFace.eB(cursor.M);
                cursor.Pn();
            }
            d(sourceSide).a(secondFace);
            secondFace.eB(sourceSide);
            secondFace.eB(secondEdge);
            this.m.Add(secondFace);
            result[1] = secondFace;
            // If the outer face was split, the new face with more edges becomes the outer face.
            if (s() == face) {
                d(LargerFace(firstFace, secondFace));
            }
            // Positions each new edge with bpb.y relative to the reverse of the side edge that its
            // face ends with.
            bpb.y(firstEdge, MM(targetSide), null, Wa.H, Wa.l);
            bpb.y(secondEdge, MM(sourceSide), null, Wa.H, Wa.l);
            exT[] removedFaces = new exT[1];
            removedFaces[0] = face;
            exT[] addedFaces = new exT[2];
            addedFaces[0] = firstFace;
            addedFaces[1] = secondFace;
            // An original edge inserted here is no longer split, so its splitEdges entry is
            // dropped.
            if (d(edge).G()) {
                eO cell = splitEdges.cf(edge);
                if (cell != null) {
                    splitEdges.cS(cell);
                }
            }
            gL(edge, removedFaces, addedFaces);
            return result;
        }

        /// <summary>
        /// Picks the face with more edges; on equal counts the second face wins. For example, 3
        /// edges against 3 returns second.
        /// </summary>
        private static exT LargerFace(exT first, exT second) {
            exT larger;
            if (first.w().K <= second.w().K) {
                larger = second;
            } else {
                larger = first;
            }
            exT result = larger;
            return result;
        }

        /// <summary>
        /// Inserts edge so that the reverse edge forms a new face of its own. When no neighbor is
        /// given and the source has degree o above 2, a neighbor is chosen from the source's other
        /// edges. The first such edge is taken, but it is replaced by any edge whose face holds
        /// exactly one edge, with the last one found winning. The method then recurses with that
        /// neighbor.
        /// </summary>
        public virtual void A(Wv neighbor, Wv edge) {
            if (neighbor == null && edge.c.o > 2) {
                Wv chosen = null;
                Wm edges = edge.c.Yg();
                while (edges.Q) {
                    Wv candidate = edges.M;
                    if (edge != candidate) {
                        if (chosen == null) {
                            chosen = candidate;
                        }
                        if (MK(candidate).w().K == 1) {
                            chosen = candidate;
                        }
                    }
                    edges.L();
                }
                A(chosen, edge);
                return;
            }
            exT reverseFace = new exT();
            Wv reverse = Mg(edge);
            reverseFace.eB(reverse);
            this.m.Add(reverseFace);
            d(reverse).a(reverseFace);
            // With no neighbor at a source of degree 2 or less, edge also gets a one-edge face of
            // its own. Two faces are reported as added and none as removed.
            if (neighbor == null) {
                exT edgeFace = new exT();
                this.m.Add(edgeFace);
                d(edge).a(edgeFace);
                edgeFace.eB(edge);
                exT[] removedFaces = new exT[0];
                exT[] addedFaces = new exT[2];
                addedFaces[0] = reverseFace;
                addedFaces[1] = edgeFace;
                gL(edge, removedFaces, addedFaces);
                return;
            }
            exT face = MK(neighbor);
            // Otherwise edge is added to the neighbor's face through face.w. That face is reported
            // as both removed and added, together with the reverse edge's new face.
            face.w(neighbor, edge, neighbor);
            d(edge).a(face);
            exT[] oldFaces = new exT[1];
            oldFaces[0] = face;
            exT[] newFaces = new exT[2];
            newFaces[0] = reverseFace;
            newFaces[1] = face;
            gL(edge, oldFaces, newFaces);
        }

        /// <summary>
        /// Inserts edge as a bridge: it and its reverse join the faces around both endpoints into
        /// one new face. The face's edge order is: the reverse edge, the whole boundary of the
        /// source-side face ending at sourceLink (or starting at source.E), edge, and then the
        /// whole boundary of the target-side face. An endpoint of degree o equal to 2 adds no
        /// boundary. Its source side contributes only the reverse edge and edge.
        /// </summary>
        public virtual exT gL(Wv edge, Wv sourceLink, Wv targetLink) {
            exT face = new exT();
            exT sourceFace = null;
            exT targetFace = null;
            Wm sourceCursor = null;
            Wm targetCursor = null;
            WC source = edge.c;
            WC target = edge.M;
            Wv first;
            Wv reverse = Mg(edge);
            // Starting after sourceLink and stepping cyclically, every edge of its face up to
            // sourceLink is moved into the new face, and sourceLink itself comes last.
            if (sourceLink != null) {
                face.eB(reverse);
                d(reverse).a(face);
                sourceFace = MK(sourceLink);
                this.m.Remove((object)sourceFace);
                sourceCursor = sourceFace.w();
                while (sourceCursor.Q && sourceCursor.M != sourceLink) {
                    sourceCursor.Pn();
                }
                sourceCursor.Pn();
                while (sourceCursor.Q && sourceCursor.M != sourceLink) {
                    Wv current = sourceCursor.M;
                    face.eB(current);
                    d(current).a(face);
                    sourceCursor.Pn();
                }
                face.eB(sourceLink);
                d(sourceLink).a(face);
                face.eB(edge);
                d(edge).a(face);
                if (s() == sourceFace) {
                    d(face);
                }
            } else if (source.o == 2) {
                face.eB(reverse);
                d(reverse).a(face);
                face.eB(edge);
                d(edge).a(face);
            } else {
                face.eB(reverse);
                d(reverse).a(face);
                Wv start = source.E;
                if (start == edge) {
                    throw new System.Exception("Bridge Face failed !");
                }
                sourceFace = MK(start);
                this.m.Remove((object)sourceFace);
                sourceCursor = sourceFace.w();
                while (sourceCursor.Q && sourceCursor.M != start) {
                    sourceCursor.Pn();
                }
                first = sourceCursor.M;
                face.eB(first);
                d(first).a(face);
                sourceCursor.Pn();
                while (sourceCursor.Q && sourceCursor.M != first) {
                    face.eB(sourceCursor.M);
                    d(sourceCursor.M).a(face);
                    sourceCursor.Pn();
                }
                face.eB(edge);
                d(edge).a(face);
                if (s() == sourceFace) {
                    d(face);
                }
            }
            // The target side is handled like the source side. If target.E is the reverse edge,
            // the method stops with an exception.
            if (targetLink != null) {
                targetFace = MK(targetLink);
                this.m.Remove((object)targetFace);
                targetCursor = targetFace.w();
                while (targetCursor.Q && targetCursor.M != targetLink) {
                    targetCursor.Pn();
                }
                targetCursor.Pn();
                while (targetCursor.Q && targetCursor.M != targetLink) {
                    Wv current = targetCursor.M;
                    face.eB(current);
                    d(current).a(face);
                    targetCursor.Pn();
                }
                face.eB(targetLink);
                d(targetLink).a(face);
            } else if (target.o != 2) {
                Wv start = target.E;
                if (start == reverse) {
                    throw new System.Exception("Error in bridge Face !");
                }
                targetFace = MK(start);
                this.m.Remove((object)targetFace);
                targetCursor = targetFace.w();
                while (targetCursor.Q && targetCursor.M != start) {
                    targetCursor.Pn();
                }
                first = targetCursor.M;
                face.eB(first);
                d(first).a(face);
                targetCursor.Pn();
                while (targetCursor.Q && targetCursor.M != first) {
                    face.eB(targetCursor.M);
                    d(targetCursor.M).a(face);
                    targetCursor.Pn();
                }
                if (s() == targetFace) {
                    d(face);
                }
            }
            // Either old face that was the outer face hands that role to the merged face.
            this.m.Add(face);
            if (s() == targetFace) {
                d(face);
            }
            // When links were given, edge and the reverse of edge are repositioned next to the
            // reverse of each link with bpb.y.
            if (sourceLink != null) {
                bpb.y(edge, MM(sourceLink), null, Wa.H, Wa.l);
            }
            if (targetLink != null) {
                bpb.y(MM(edge), MM(targetLink), null, Wa.H, Wa.l);
            }
            exT[] addedFaces = new exT[1];
            addedFaces[0] = face;
            // The removed faces are whichever of sourceFace and targetFace were actually taken
            // out, so the list holds 0 to 2 entries.
            Wz removed = new Wz(2);
            if (sourceFace != null) {
                removed.Add(sourceFace);
            }
            if (targetFace != null) {
                removed.Add(targetFace);
            }
            exT[] removedFaces = new exT[removed.get_Count()];
            removed.F(removedFaces);
            if (d(edge).G()) {
                eO cell = splitEdges.cf(edge);
                if (cell != null) {
                    splitEdges.cS(cell);
                }
            }
            gL(edge, removedFaces, addedFaces);
            return face;
        }

        /// <summary>
        /// Bridge insertion with both endpoints' first edges choosing the faces to merge.
        /// </summary>
        public virtual exT tg(Wv edge) {
            exT face = gL(edge, (Wv)null, (Wv)null);
            return face;
        }

        /// <summary>
        /// Removes edge and its reverse, then reports the face change through v. If the two lie on
        /// different faces, those faces merge. Walking edge's face, edge is replaced by the reverse
        /// face's edges that run from after reverse up to reverse. If both lie on one face, that
        /// face splits into the run after edge up to reverse and the run after reverse up to edge.
        /// These inner loops have no validity check, so they rely on edge and reverse being on the
        /// faces that MK reports.
        /// </summary>
        public virtual void td(Wv edge) {
            Wv reverse = MM(edge);
            exT[] removedFaces;
            exT[] addedFaces;
            if (MK(edge) != MK(reverse)) {
                exT edgeFace = MK(edge);
                exT reverseFace = MK(reverse);
                exT merged = new exT();
                removedFaces = new exT[2];
                addedFaces = new exT[1];
                removedFaces[0] = edgeFace;
                removedFaces[1] = reverseFace;
                addedFaces[0] = merged;
                Wm edgeCursor = edgeFace.w();
                Wm reverseCursor = reverseFace.w();
                this.m.Remove((object)edgeFace);
                this.m.Remove((object)reverseFace);
                while (edgeCursor.Q) {
                    Wv current = edgeCursor.M;
                    if (current == edge) {
                        // Advance to reverse and step past it, so the spliced run starts with the
                        // edge that follows reverse in its face.
                        while (reverseCursor.M != reverse) {
                            reverseCursor.Pn();
                        }
                        reverseCursor.Pn();
                        while (reverseCursor.M != reverse) {
                            merged.eB(reverseCursor.M);
                            d(reverseCursor.M).a(merged);
                            reverseCursor.Pn();
                        }
                    } else {
                        merged.eB(current);
                        d(current).a(merged);
                    }
                    edgeCursor.L();
                }
                RemoveEdge(edge);
                RemoveEdge(reverse);
                this.m.Add(merged);
                if (edgeFace == s() || reverseFace == s()) {
                    d(merged);
                }
            } else {
                exT face = MK(edge);
                exT firstFace = new exT();
                exT secondFace = new exT();
                removedFaces = new exT[1];
                addedFaces = new exT[2];
                addedFaces[0] = firstFace;
                addedFaces[1] = secondFace;
                removedFaces[0] = face;
                this.m.Remove((object)face);
                Wm cursor = face.w();
                while (cursor.M != edge) {
                    cursor.Pn();
                }
                cursor.Pn();
                while (cursor.M != reverse) {
                    firstFace.eB(cursor.M);
                    d(cursor.M).a(firstFace);
                    cursor.Pn();
                }
                cursor.Pn();
                while (cursor.M != edge) {
                    secondFace.eB(cursor.M);
                    d(cursor.M).a(secondFace);
                    cursor.Pn();
                }
                // An empty half is dropped. If the removed face was outer and both halves are
                // kept, the second half is set last and stays outer.
                if (firstFace.w().K > 0) {
                    if (face == s()) {
                        d(firstFace);
                    }
                    this.m.Add(firstFace);
                }
                if (secondFace.w().K > 0) {
                    if (face == s()) {
                        d(secondFace);
                    }
                    this.m.Add(secondFace);
                }
                // When the face held only edge and reverse, both halves are empty. The outer face
                // then becomes the first entry of the base class's U() collection.
                if (firstFace.w().K == 0 && secondFace.w().K == 0) {
                    d(((eLy)this).U().hd());
                }
                RemoveEdge(edge);
                RemoveEdge(reverse);
            }
            v(edge, removedFaces, addedFaces);
        }

        /// <summary>
        /// Adds edge and its reverse to face as a pair and records face on both. The order in which
        /// they are handed to FO depends on vH.l's result for edge.M and node.
        /// </summary>
        public virtual void gL(Wv edge, WC node, exT face) {
            Wv reverse = Mg(edge);
            if (vH.l<object, object>(edge.M, node, 948, '\u03CE')) {
                face.FO(edge, reverse);
            } else {
                face.FO(reverse, edge);
            }
            d(edge).a(face);
            d(reverse).a(face);
        }

        /// <summary>
        /// Splits edge at one new type-2 helper node. It creates source-to-helper and
        /// helper-to-target segments and their reverses with bpb.y. Segments running edge's
        /// direction are flagged w(false) and the reverse ones w(true). The segments are registered
        /// as edge's replacement in mode 0. The segments take over edge's and reverse's places in
        /// their faces, are paired as reverses with b, and are announced to listeners before edge
        /// and reverse leave the graph. Returns the helper node.
        /// </summary>
        public virtual WC ez(Wv edge) {
            Wv reverse = MM(edge);
            WC source = edge.c;
            WC target = edge.M;
            WC dummy = bpb.w();
            tP(dummy);
            Wv first = bpb.y(source, edge, dummy, null, Wa.l, Wa.H);
            d(first).w(false);
            Wv second = bpb.y(dummy, null, target, edge, Wa.H, Wa.l);
            d(second).w(false);
            Wv secondReverse = bpb.y(target, reverse, dummy, null, Wa.l, Wa.H);
            d(secondReverse).w(true);
            Wv firstReverse = bpb.y(dummy, null, source, reverse, Wa.H, Wa.l);
            d(firstReverse).w(true);
            Ws segments = new Ws();
            segments.Add(first);
            segments.Add(second);
            gL(edge, segments, 0);
            exT edgeFace = MK(edge);
            exT reverseFace = MK(reverse);
            d(first).a(edgeFace);
            d(second).a(edgeFace);
            d(secondReverse).a(reverseFace);
            d(firstReverse).a(reverseFace);
            edgeFace.w(edge, first, second);
            reverseFace.w(reverse, secondReverse, firstReverse);
            b(first, firstReverse);
            b(second, secondReverse);
            dK(edge, segments.r());
            RemoveEdge(edge);
            RemoveEdge(reverse);
            return dummy;
        }

        /// <summary>
        /// Splits edge into count+1 segments through count new type-2 helper nodes, so count must
        /// be at least 1 because dummies[0] is used. path runs source, helpers, target. For
        /// example, count 2 gives path [source, h0, h1, target] and segments source-h0, h0-h1,
        /// h1-target, each paired with a reverse segment. If MD reports edge as reversed, the
        /// reverse edge's segment list is registered instead.
        /// </summary>
        public virtual Ws dK(Wv edge, int count) {
            Wv reverse = MM(edge);
            WC source = edge.c;
            WC target = edge.M;
            exT edgeFace = MK(edge);
            exT reverseFace = MK(reverse);
            WC[] dummies = new WC[count];
            WC[] path = new WC[count + 2];
            bool reversed = MD(edge);
            path[0] = source;
            path[count + 1] = target;
            int i = 0;
            while (i < count) {
                dummies[i] = bpb.w();
                path[i + 1] = dummies[i];
                tP(dummies[i]);
                i++;
            }
            Ws segments = new Ws();
            Ws reverseSegments = new Ws();
            Wv firstSegment = bpb.y(source, edge, dummies[0], null, Wa.l, Wa.H);
            segments.Y((object)firstSegment);
            Wv firstReverse = bpb.y(dummies[0], null, source, reverse, Wa.H, Wa.l);
            reverseSegments.x((object)firstReverse);
            b(firstSegment, firstReverse);
            int j = 1;
            while (j < count) {
                // Middle segments are created with bpb.x. Only the first and last segments go
                // through bpb.y anchored at edge or reverse.
                Wv segment = bpb.x(path[j], path[j + 1]);
                Wv reverseSegment = bpb.x(path[j + 1], path[j]);
                segments.Y((object)segment);
                reverseSegments.x((object)reverseSegment);
                b(segment, reverseSegment);
                j++;
            }
            Wv lastSegment = bpb.y(dummies[count - 1], null, target, edge, Wa.H, Wa.l);
            segments.Y((object)lastSegment);
            Wv lastReverse = bpb.y(target, reverse, dummies[count - 1], null, Wa.l, Wa.H);
            reverseSegments.x((object)lastReverse);
            b(lastSegment, lastReverse);
            if (!reversed) {
                gL(edge, segments, 0);
            } else {
                gL(reverse, reverseSegments, 0);
            }
            dK(edge, segments.r());
            RemoveEdge(edge);
            RemoveEdge(reverse);
            // Segments on edge's side take edgeFace and flag w(reversed). Reverse segments take
            // reverseFace and the opposite flag. FO then puts each list in place of the edge it
            // replaces.
            Wm cursor = segments.m();
            while (cursor.Q) {
                Wv segment = cursor.M;
                d(segment).a(edgeFace);
                d(segment).w(reversed);
                cursor.L();
            }
            Wm reverseCursor = reverseSegments.m();
            while (reverseCursor.Q) {
                Wv segment = reverseCursor.M;
                d(segment).a(reverseFace);
                d(segment).w(!reversed);
                reverseCursor.L();
            }
            edgeFace.FO(edge, segments);
            reverseFace.FO(reverse, reverseSegments);
            return segments;
        }

        public virtual void b(eKp listener) {
            listeners.Add(listener);
        }

        /// <summary>
        /// Removes only the first matching registration. An unknown listener is ignored.
        /// </summary>
        public virtual void a(eKp listener) {
            int index = listeners.IndexOf(listener);
            if (index >= 0) {
                listeners.Remove(index);
            }
        }

        /// <summary>
        /// Reports that edge was replaced by segments, through each listener's dR.
        /// </summary>
        protected internal virtual void dK(Wv edge, Wv[] segments) {
            int i = 0;
            while (i < listeners.get_Count()) {
                eKp listener = (eKp)listeners.I(i);
                listener.dR(edge, segments);
                i++;
            }
        }

        protected virtual void dK(Wv[] segments, Wv edge) {
            int i = 0;
            while (i < listeners.get_Count()) {
                eKp listener = (eKp)listeners.I(i);
                listener.dF(segments, edge);
                i++;
            }
        }

        /// <summary>
        /// Reports an insertion (gR) with the faces it removed and added. Used by H, A and the
        /// bridge insertion.
        /// </summary>
        protected virtual void gL(Wv edge, exT[] removedFaces, exT[] addedFaces) {
            int i = 0;
            while (i < listeners.get_Count()) {
                eKp listener = (eKp)listeners.I(i);
                listener.gR(edge, removedFaces, addedFaces);
                i++;
            }
        }

        /// <summary>
        /// Reports a removal (gF) with the removed and added faces. Used by td(Wv).
        /// </summary>
        protected virtual void v(Wv edge, exT[] removedFaces, exT[] addedFaces) {
            int i = 0;
            while (i < listeners.get_Count()) {
                eKp listener = (eKp)listeners.I(i);
                listener.gF(edge, removedFaces, addedFaces);
                i++;
            }
        }

        /// <summary>
        /// Gives a cursor over edge's current segments, or over a one-element list holding edge
        /// itself when edge is not in splitEdges.
        /// </summary>
        public virtual Wm tP(Wv edge) {
            eO cell = splitEdges.cf(edge);
            if (cell == null) {
                Ws single = new Ws();
                single.Add(edge);
                return single.m();
            }
            Ws segments = (Ws)segmentLists.U((object)edge);
            return segments.m();
        }

        public virtual Wv tR(Wv segment) {
            Wv original = (Wv)originalEdges.U((object)segment);
            if (original == null) {
                original = segment;
            }
            return original;
        }

        /// <summary>
        /// Keeps the segment maps up to date. Mode 0 records that edge was split into segments. For
        /// an original edge, the list is stored for the edge and for every segment, and each
        /// segment maps back to edge. For a segment that is split again, the new segments take its
        /// place in the shared list and inherit its original edge. For example, [a, b, c] with b
        /// split into b1 and b2 becomes [a, b1, b2, c]. Mode 1 puts parts back together into edge,
        /// and any other mode throws.
        /// </summary>
        public virtual void gL(Wv edge, Ws segments, eHB mode) {
            if (mode == 0) {
                if (d(edge).G()) {
                    eO cell = splitEdges.cf(edge);
                    if (cell == null) {
                        splitEdges.Add(edge);
                    }
                    segmentLists.U((object)edge, (object)segments);
                    Wm segmentCursor = segments.m();
                    while (segmentCursor.Q) {
                        Wv segment = segmentCursor.M;
                        originalEdges.U((object)segment, (object)edge);
                        segmentLists.U((object)segment, (object)segments);
                        segmentCursor.L();
                    }
                    return;
                }
                Ws list = (Ws)segmentLists.U((object)edge);
                eO position = list.cf(edge);
                Wv original = (Wv)originalEdges.U(position.E);
                eO insertAfter = position;
                Wm newSegments = segments.m();
                while (newSegments.Q) {
                    Wv segment = newSegments.M;
                    originalEdges.U((object)segment, (object)original);
                    list.J((object)segment, insertAfter);
                    // Moving insertAfter forward keeps the new segments in the order they were
                    // given.
                    insertAfter = list.m(insertAfter);
                    newSegments.L();
                }
                list.cS(position);
                Wm all = list.m();
                // Every entry of the updated list, including the new segments, is mapped to that
                // list.
                while (all.Q) {
                    segmentLists.U((object)all.M, (object)list);
                    all.L();
                }
                return;
            }
            if (mode != (eHB)1) {
                throw new System.Exception("UNSPECIFIED EDGE RECOVERY");
            }
            // Recovery: edge takes over the list and the original edge of the first part and is
            // inserted just before it. The parts must then follow edge one after another in the
            // list; each is removed in turn, and a mismatch throws.
            Wm parts = segments.m();
            segmentLists.U((object)edge, segmentLists.U((object)parts.M));
            originalEdges.U((object)edge, originalEdges.U((object)parts.M));
            Ws owner = (Ws)segmentLists.U((object)edge);
            eO current = owner.cf(parts.M);
            owner.H(edge, current);
            while (parts.Q) {
                if (parts.M != owner.cx(current)) {
                    throw new System.Exception("WRONG SEGMENTS IN EDGE RECOVERY");
                }
                eO following = owner.m(current);
                owner.cS(current);
                current = following;
                parts.L();
            }
            // When edge is the only entry left, it is the fully restored original. It leaves
            // splitEdges and is marked original again.
            if (owner.u == 1) {
                splitEdges.Remove((object)edge);
                tO(edge);
            }
        }

        /// <summary>
        /// Undoes every split. Each original edge is reinserted and given bend points made from
        /// each segment's points (wL), plus the position of every type-2 node that a segment ends
        /// at. It also gets the ws value of its first segment and the wa value of its last segment.
        /// The split bookkeeping is then cleared, and every node of type 1 or 2 is deleted together
        /// with its edges.
        /// </summary>
        public virtual void w() {
            TK graph = (TK)(object)bpb;
            eB points = new eB();
            Wm edges = splitEdges.m();
            while (edges.Q) {
                points.Clear();
                Wv edge = edges.M;
                ReinsertEdge(edge);
                Wm segments = ((Ws)segmentLists.U((object)edge)).m();
                if (segments != null && segments.Q) {
                    while (segments.Q) {
                        eB segmentPoints = graph.wL(segments.M);
                        points.cY(segmentPoints);
                        if (tg(segments.M.M)) {
                            points.Add(graph.s(segments.M.M));
                        }
                        segments.L();
                    }
                    graph.u(edge, points);
                    // Rewinding and jumping to the end give the first and last segments, which
                    // supply the end values for edge.
                    segments.n();
                    graph.q(edge, graph.ws(segments.M));
                    segments.x();
                    graph.k(edge, graph.wa(segments.M));
                }
                segmentLists.U((object)edges.M, (object)null);
                edges.L();
            }
            splitEdges.Clear();
            WB nodes = bpb.VD();
            while (nodes.Q) {
                if (this.ez(nodes.f) || tg(nodes.f)) {
                    RemoveNode(nodes.f);
                }
                nodes.L();
            }
        }

        /// <summary>
        /// Removes the given edges with td. A split edge has each of its segments removed instead.
        /// Every helper node reached by a segment, other than the original edge's target, is
        /// collected and then passed to tR.
        /// </summary>
        public virtual void a(Ws edges) {
            Wm cursor = edges.m();
            while (cursor.Q) {
                eO cell = splitEdges.cf(cursor.M);
                if (cell != null) {
                    Wp dummies = new Wp();
                    Ws segments = (Ws)segmentLists.U((object)cursor.M);
                    splitEdges.cS(cell);
                    Wm segmentCursor = segments.m();
                    while (segmentCursor.Q) {
                        Wv segment = segmentCursor.M;
                        td(segment);
                        if (segment.M != cursor.M.M) {
                            dummies.Add(segmentCursor.M.M);
                        }
                        segmentCursor.L();
                    }
                    WB nodes = dummies.r();
                    while (nodes.Q) {
                        tR(nodes.f);
                        nodes.L();
                    }
                } else {
                    td(cursor.M);
                }
                cursor.L();
            }
        }

        public virtual void tO(Wv edge) {
            d(edge).b(true);
        }

        /// <summary>
        /// Creates the node's record on first access, so reading a type never returns null.
        /// </summary>
        protected virtual eKe.RlR QQ(WC node) {
            eKe.RlR info = (eKe.RlR)nodeTypes.U((object)node);
            if (info == null) {
                info = G();
                nodeTypes.U((object)node, (object)info);
            }
            return info;
        }

        protected virtual eKe.RlR G() {
            return new eKe.RlR();
        }

        /// <summary>
        /// Edge info comes from the base class through Mu. The cast holds because Rt makes the base
        /// class create RlQ records.
        /// </summary>
        protected virtual eKe.RlQ d(Wv edge) {
            return (eKe.RlQ)Mu(edge);
        }

        protected virtual eKe.RlQ fL() {
            return new eKe.RlQ();
        }

        protected override eLy.Rcl Rt() {
            return this.fL();
        }

        /// <summary>
        /// Original edges go through bpb.PB, so ReinsertEdge can bring them back with bpb.Py. Other
        /// edges go through bpb.rq.
        /// </summary>
        private void RemoveEdge(Wv edge) {
            if (d(edge).G()) {
                bpb.PB(edge);
            } else {
                bpb.rq(edge);
            }
        }

        private void ReinsertEdge(Wv edge) {
            if (!d(edge).G()) {
                throw new System.Exception("Tried to reinsert non-original edge !");
            }
            bpb.Py(edge);
        }

        /// <summary>
        /// The node's edges are removed first, each by the rule in RemoveEdge, and then the node
        /// itself.
        /// </summary>
        private void RemoveNode(WC node) {
            Wm edges = node.YV();
            while (edges.Q) {
                RemoveEdge(edges.M);
                edges.L();
            }
            bpb.r(node);
        }

        /// <summary>
        /// Writes the split bookkeeping through WJ.C. The short form prints each split edge with
        /// its segment list. The detailed form prints every segment with its original edge.
        /// </summary>
        public virtual void a(bool detailed) {
            Wv edge;
            Ws segments;
            Wm segmentCursor;
            Wm edges = splitEdges.m();
            WJ.C(0, "Edge recovery info:");
            if (!detailed) {
                while (edges.Q) {
                    edge = edges.M;
                    segments = (Ws)segmentLists.U((object)edge);
                    WJ.C(0, Jy.E(new object[]{"edge: ", edge, " segments: ", segments}, '#', 'I'));
                    edges.L();
                }
                return;
            }
            while (edges.Q) {
                edge = edges.M;
                segmentCursor = ((Ws)segmentLists.U((object)edge)).m();
                while (segmentCursor.Q) {
                    WJ.C(0, Jy.E(new object[]{"    segment: ", segmentCursor.M, " org. Edge: ", (Wv)originalEdges.U((object)segmentCursor.M)}, '\u035C', '\u0336'));
                    segmentCursor.L();
                }
                edges.L();
            }
        }

        /// <summary>
        /// Edge info that adds the original flag to the base record. It is set for edges present at
        /// construction and for recovered edges.
        /// </summary>
        public class RlQ : eLy.Rcl {
            private bool original;

            internal virtual bool G() {
                return original;
            }

            internal virtual void b(bool value) {
                original = value;
            }

            public RlQ() {
            }
        }

        /// <summary>
        /// Node info holding the int node type, which is 0 until set.
        /// </summary>
        public sealed class RlR {
            private int type;

            internal int q() {
                return type;
            }

            internal void r(int value) {
                type = value;
            }

            public RlR() {
            }

            /// <summary>
            /// The result starts false. It is set to the string equality of left and right in cases
            /// 3 and 4, set to false in case 6, and returned in case 2. Which states run depends on
            /// the two key arguments, the loop counter and values read from shared static tables.
            /// Case 8/10 also updates an entry of WC.Nj.I.
            /// </summary>
            internal static bool V<T0, T1>(T1 left, T0 right, char keyA, short keyB) where T0 : class where T1 : class {
                bool result = false;
                int counter = 0;
                int state = 1;
                char[] table = yJ.Rdp.yy;
                char[] chars = TJ.cO.Rt;
                int[] numbers = xN.Oc.ya;
                while (true) {
                    switch (state) {
                    case 1:
                        counter = 0;
                        state = 10;
                        break;
                    case 2:
                        return result;
                    case 3:
                    case 4:
                        result = (string)(object)left == (string)(object)right;
                        state = 5;
                        break;
                    case 5:
                        counter++;
                        int total = 640;
                        int offset = 102;
                        if (160 < total / 4 - offset) {
                            state = numbers[180] - 24787;
                        } else {
                            state = 2;
                        }
                        break;
                    case 6:
                        result = false;
                        state = 5;
                        break;
                    case 8:
                    case 10:
                        if ((keyA ^ keyB ^ counter) == 0) {
                            char current = chars[236];
                            int bias = 47148;
                            WC.Nj.I[49] = (byte)((WC.Nj.I[49] + keyB) & 170);
                            state = current - bias;
                        } else {
                            state = table[274] - 2400;
                        }
                        break;
                    case 9:
                        state = 10;
                        break;
                    default:
                        state = 1;
                        break;
                    }
                }
            }
        }
    }
}
