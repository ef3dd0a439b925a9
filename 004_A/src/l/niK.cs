/*
 * Keeps a graph in a split-and-recover form and keeps its faces up to date. Original edges can be
 * cut into chains of segments through new nodes. The segment records let each split edge be
 * rebuilt later. segmentLists and originalEdges link the segments of a split edge to each other
 * and back to their original, and cdu lists the originals that have such a chain. Methods that
 * insert or remove an edge rebuild the affected faces in bux and then tell the registered nOC
 * listeners. G() ends the cycle: it reinserts every split original, copies segment geometry into
 * the layout and removes helper nodes of type 1 or 2. Y() checks that the records form consistent
 * paths.
 */
using System;
using System.Reflection;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
    /// <summary>
    /// Node types are plain ints stored in AhU: 0 is the default for nodes never typed, Tg sets 1
    /// and Tw sets 2. Per-edge data is an Ahq whose flag marks original edges.
    /// </summary>
    internal class niK : nfV {
        /// <summary>
        /// Maps a split original edge, and every segment of it, to the same De of segments, so any
        /// segment can reach its siblings.
        /// </summary>
        private Ds segmentLists;
        /// <summary>
        /// Maps each segment to the original edge it was cut from; TB(Dp) treats edges missing here
        /// as their own original.
        /// </summary>
        private Ds originalEdges;
        /// <summary>
        /// Holds one AhU per node, created on first access by eD.
        /// </summary>
        private DC nodeTypes;
        /// <summary>
        /// nOC listeners, called in the order they were added.
        /// </summary>
        private DB listeners;
        public niK(Graph graph) : base(graph) {
            nodeTypes = graph.EX();
            this.segmentLists = graph.EM();
            originalEdges = graph.EM();
            listeners = new DB();
            cdu = new De();
            // Every edge present at construction is flagged original. Edges created later keep the
            // Ahq default of false unless Tg(Dp) is called on them.
            Di edges = graph.EC();
            while(true) {
                if (!edges.r) {
                    break;
                }
                d(edges.T).b(true);
                edges.e();
            }
        }

        /// <summary>
        /// Releases the three maps through buw after base.iD and empties cdu, so no split record
        /// survives disposal.
        /// </summary>
        public override void iD() {
            base.iD();
            buw.nr(this.segmentLists);
            buw.nr(originalEdges);
            buw.nk(nodeTypes);
            cdu.Clear();
        }
        /// <summary>
        /// Stores the type in the node's AhU, which eD creates on demand, so typing an unseen node
        /// never fails.
        /// </summary>
        public virtual void sl(DH node, int type) {
            this.eD(node).k(type);
        }
        /// <summary>
        /// Nodes never typed read as 0, because AhU starts at 0.
        /// </summary>
        public virtual int d(DH node)
        {
            return this.eD(node).t();
        }
        public virtual bool Ta(DH node)
        {
            return d(node) == 1;
        }
        public virtual void Tg(DH node)
        {
            this.sl(node, 1);
        }
        public virtual void Tw(DH node)
        {
            this.sl(node, 2);
        }
        public virtual bool TX(DH node)
        {
            return d(node) == 2;
        }
        public virtual bool TV(DH node)
        {
            return d(node) == 0;
        }
        public virtual void Ty(DH node)
        {
            this.sl(node, 0);
        }
        /// <summary>
        /// Walks every node of buw and counts those of type 1; costs one pass over all nodes.
        /// </summary>
        public virtual int P() {
            int count = 0;
            DM nodes = buw.Eu();
            while(nodes.r) {
                if(!this.Ta(nodes.c)) {
                    nodes.e();
                    continue;
                }
                count++;
                nodes.e();
            }
            return count;
        }
        /// <summary>
        /// Passing null boundary edges makes E find them itself by walking the face.
        /// </summary>
        public virtual nif[] sl(nif face, Dp edge)
        {
            nif[] faces = this.E(face, edge, null, null);
            return faces;
        }

        /// <summary>
        /// Splits face along edge into two new faces. sourceEdge must end at edge.d and targetEdge
        /// at edge.A. Example: for boundary a,b,c,d,e with b ending at edge.d and d ending at
        /// edge.A, firstFace becomes c,d plus firstEdge and secondFace becomes e,a,b plus
        /// secondEdge.
        /// </summary>
        public virtual nif[] E(nif face, Dp edge, Dp sourceEdge, Dp targetEdge)
        {
            // Given boundary edges must already lie on face; otherwise the split would mix two
            // faces.
            if (sourceEdge != null && Y(sourceEdge) != face)
            {
                throw new Exception("Fatal Error in edge to face assignment!");
            }
            if (targetEdge != null && Y(targetEdge) != face)
            {
                throw new Exception("Fatal Error in edge to face assignment!");
            }
            // A type-2 endpoint becomes type 1 once a new edge is attached to it.
            if (this.TX(edge.d))
            {
                this.Tg(edge.d);
            }
            if (this.TX(edge.A))
            {
                this.Tg(edge.A);
            }
            // The old face leaves bux before its edges are reassigned, so bux never holds both the
            // old face and its replacements.
            bux.Remove(face);
            Di cursor = face.r();
            // Searches the face for the edge whose target is edge.d.
            if (sourceEdge == null)
            {
                while (cursor.r && cursor.T.A != edge.d)
                {
                    cursor.nH();
                }
                sourceEdge = cursor.T;
            }
            // This search goes on from where the source search stopped, so targetEdge is found
            // after sourceEdge on the cycle.
            if (targetEdge == null)
            {
                while (cursor.r && cursor.T.A != edge.A)
                {
                    cursor.nH();
                }
                targetEdge = cursor.T;
            }
            Dp reverse = I(edge);
            nif[] result = new nif[2];
            nif firstFace = new nif();
            nif secondFace = new nif();
            Dp firstEdge;
            Dp secondEdge;
            if (sourceEdge.A != edge.A)
            {
                firstEdge = reverse;
                secondEdge = edge;
            }
            else
            {
                firstEdge = edge;
                secondEdge = reverse;
            }
            d(firstEdge).a(firstFace);
            d(secondEdge).a(secondFace);
            // Rewinds the cursor with Q so the second walk covers the whole cycle from the start.
            cursor.Q();
            while (cursor.r && cursor.T != sourceEdge)
            {
                cursor.nH();
            }
            // Steps past sourceEdge, so firstFace collects the edges strictly between sourceEdge
            // and targetEdge.
            cursor.nH();
            while (cursor.r && cursor.T != targetEdge)
            {
                d(cursor.T).a(firstFace);
                firstFace.Qj(cursor.T);
                cursor.nH();
            }
            d(targetEdge).a(firstFace);
            firstFace.Qj(targetEdge);
            firstFace.Qj(firstEdge);
            bux.Add(firstFace);
            result[0] = firstFace;
            // Steps past targetEdge, so secondFace collects the rest of the cycle up to and
            // including sourceEdge.
            cursor.nH();
            while (cursor.r && cursor.T != sourceEdge)
            {
                d(cursor.T).a(secondFace);
                secondFace.Qj(cursor.T);
                cursor.nH();
            }
            d(sourceEdge).a(secondFace);
            secondFace.Qj(sourceEdge);
            secondFace.Qj(secondEdge);
            bux.Add(secondFace);
            result[1] = secondFace;
            // When the split face is the one s() returns, the new face with the larger V count
            // takes its place through d.
            if (s() == face)
            {
                d(LargerFace(firstFace, secondFace));
            }
            buw.X(firstEdge, G(targetEdge), null, DU.E, DU.o);
            buw.X(secondEdge, G(sourceEdge), null, DU.E, DU.o);
            nif[] removed = new nif[] { face };
            nif[] added = new nif[] { firstFace, secondFace };
            // An original edge listed in cdu loses its cell there, so it no longer counts as
            // split.
            if (d(edge).S())
            {
                nC cell = cdu.W(edge);
                if (cell != null)
                {
                    cdu.m(cell);
                }
            }
            // Listeners get the one old face and the two new ones.
            this.Dg(edge, removed, added);
            return result;
        }

        /// <summary>
        /// Compares the V count of each face's cursor; on a tie the second face wins, so 3 against
        /// 3 returns second.
        /// </summary>
        private static nif LargerFace(nif first, nif second)
        {
            nif larger = first.r().V <= second.r().V ? second : first;
            return larger;
        }

        public virtual void G(Dp neighbor, Dp edge)
        {
            // With more than two edges at edge.d there is always another edge to use. The
            // recursive call then has a non-null neighbor and stops.
            if (neighbor == null && edge.d.E > 2)
            {
                Dp candidate = null;
                Di cursor = edge.d.WM();
                while (cursor.r)
                {
                    Dp other = cursor.T;
                    if (edge != other)
                    {
                        if (candidate == null)
                        {
                            candidate = other;
                        }
                        // Any other edge whose face has V count 1 overrides the first choice. The
                        // last such edge wins; if there is none, the first other edge is used.
                        if (Y(other).r().V == 1)
                        {
                            candidate = other;
                        }
                    }
                    cursor.e();
                }
                this.G(candidate, edge);
                return;
            }
            nif face = new nif();
            Dp reverse = I(edge);
            face.Qj(reverse);
            bux.Add(face);
            d(reverse).a(face);
            // Edge joins neighbor's face in place, so that face counts as both removed and added
            // for listeners.
            if (neighbor != null)
            {
                nif neighborFace = Y(neighbor);
                neighborFace.d(neighbor, edge, neighbor);
                d(edge).a(neighborFace);
                this.Dg(edge, new nif[]
                {
                    neighborFace
                }, new nif[]
                {
                    face,
                    neighborFace
                });
                return;
            }
            // No neighbor: edge also gets a new face, and the listeners see no face removed.
            nif edgeFace = new nif();
            bux.Add(edgeFace);
            d(edge).a(edgeFace);
            edgeFace.Qj(edge);
            nif[] removed = new nif[0];
            nif[] added = new nif[]
            {
                face,
                edgeFace
            };
            this.Dg(edge, removed, added);
        }

        public virtual nif Dg(Dp edge, Dp sourceEdge, Dp targetEdge)
        {
            nif face = new nif();
            nif sourceFace = null;
            nif targetFace = null;
            DH source = edge.d;
            DH target = edge.A;
            Dp reverse = I(edge);
            // sourceEdge must end at edge.d. The cycle after it leads back round to it, and then
            // edge leaves edge.d.
            if (sourceEdge != null)
            {
                face.Qj(reverse);
                d(reverse).a(face);
                sourceFace = Y(sourceEdge);
                bux.Remove(sourceFace);
                Di sourceCursor = sourceFace.r();
                while (sourceCursor.r && sourceCursor.T != sourceEdge)
                {
                    sourceCursor.nH();
                }
                sourceCursor.nH();
                while (sourceCursor.r && sourceCursor.T != sourceEdge)
                {
                    Dp segment = sourceCursor.T;
                    face.Qj(segment);
                    d(segment).a(face);
                    sourceCursor.nH();
                }
                face.Qj(sourceEdge);
                d(sourceEdge).a(face);
                face.Qj(edge);
                d(edge).a(face);
                // If the absorbed face is the one s() returns, the merged face takes that role.
                if (s() == sourceFace)
                {
                    d(face);
                }
            }
            else if (source.E == 2)
            {
                face.Qj(reverse);
                d(reverse).a(face);
                face.Qj(edge);
                d(edge).a(face);
            }
            else
            {
                face.Qj(reverse);
                d(reverse).a(face);
                // Uses source.b as the place to join the source side; if that is edge itself there
                // is nothing to join, so it throws.
                Dp first = source.b;
                if (first == edge)
                {
                    throw new Exception("Bridge Face failed !");
                }
                sourceFace = Y(first);
                bux.Remove(sourceFace);
                Di sourceCursor = sourceFace.r();
                while (sourceCursor.r && sourceCursor.T != first)
                {
                    sourceCursor.nH();
                }
                // The whole source face is copied, starting at first and going round once.
                Dp start = sourceCursor.T;
                face.Qj(start);
                d(start).a(face);
                sourceCursor.nH();
                while (sourceCursor.r && sourceCursor.T != start)
                {
                    face.Qj(sourceCursor.T);
                    d(sourceCursor.T).a(face);
                    sourceCursor.nH();
                }
                face.Qj(edge);
                d(edge).a(face);
                if (s() == sourceFace)
                {
                    d(face);
                }
            }
            // Same splice on the target side. The target cycle closes with targetEdge, which must
            // end at edge.A.
            if (targetEdge != null)
            {
                targetFace = Y(targetEdge);
                bux.Remove(targetFace);
                Di targetCursor = targetFace.r();
                while (targetCursor.r && targetCursor.T != targetEdge)
                {
                    targetCursor.nH();
                }
                targetCursor.nH();
                while (targetCursor.r && targetCursor.T != targetEdge)
                {
                    Dp segment = targetCursor.T;
                    face.Qj(segment);
                    d(segment).a(face);
                    targetCursor.nH();
                }
                face.Qj(targetEdge);
                d(targetEdge).a(face);
            }
            else if (target.E != 2)
            {
                Dp first = target.b;
                if (first == reverse)
                {
                    throw new Exception("Error in bridge Face !");
                }
                targetFace = Y(first);
                bux.Remove(targetFace);
                Di targetCursor = targetFace.r();
                while (targetCursor.r && targetCursor.T != first)
                {
                    targetCursor.nH();
                }
                Dp start = targetCursor.T;
                face.Qj(start);
                d(start).a(face);
                targetCursor.nH();
                while (targetCursor.r && targetCursor.T != start)
                {
                    face.Qj(targetCursor.T);
                    d(targetCursor.T).a(face);
                    targetCursor.nH();
                }
                if (s() == targetFace)
                {
                    d(face);
                }
            }
            // The finished face is added once, after both sides are copied.
            bux.Add(face);
            if (s() == targetFace)
            {
                d(face);
            }
            // buw.X is applied only to the sides given explicit boundary edges.
            if (sourceEdge != null)
            {
                buw.X(edge, G(sourceEdge), null, DU.E, DU.o);
            }
            if (targetEdge != null)
            {
                buw.X(G(edge), G(targetEdge), null, DU.E, DU.o);
            }
            nif[] added = new nif[]
            {
                face
            };
            // Between zero and two faces are reported as removed, depending on which sides were
            // merged.
            DB oldFaces = new DB(2);
            if (sourceFace != null)
            {
                oldFaces.Add(sourceFace);
            }
            if (targetFace != null)
            {
                oldFaces.Add(targetFace);
            }
            nif[] removed = new nif[oldFaces.get_Count()];
            oldFaces.s(removed);
            // An original edge listed in cdu loses its split record here as well.
            if (d(edge).S())
            {
                nC cell = cdu.W(edge);
                if (cell != null)
                {
                    cdu.m(cell);
                }
            }
            this.Dg(edge, removed, added);
            return face;
        }

        /// <summary>
        /// Bridge insertion where both ends are joined through their first edge, or through nothing
        /// when the degree is 2.
        /// </summary>
        public virtual nif TX(Dp edge)
        {
            nif face = this.Dg(edge, (Dp)null, (Dp)null);
            return face;
        }

        /// <summary>
        /// Removes edge and the edge G returns for it, and updates faces. One face is split in two,
        /// or two faces are merged into one.
        /// </summary>
        public virtual void Ty(Dp edge)
        {
            Dp reverse = G(edge);
            nif[] removed;
            nif[] added;
            // Both sides in the same face: the cycle breaks into the part between edge and reverse
            // and the part after reverse.
            if (Y(edge) == Y(reverse))
            {
                nif face = Y(edge);
                nif firstFace = new nif();
                nif secondFace = new nif();
                removed = new nif[]
                {
                    face
                };
                added = new nif[]
                {
                    firstFace,
                    secondFace
                };
                bux.Remove(face);
                Di cursor = face.r();
                // These loops do not test r, so edge and reverse must both lie on the face cycle.
                while (cursor.T != edge)
                {
                    cursor.nH();
                }
                cursor.nH();
                while (cursor.T != reverse)
                {
                    firstFace.Qj(cursor.T);
                    d(cursor.T).a(firstFace);
                    cursor.nH();
                }
                cursor.nH();
                while (cursor.T != edge)
                {
                    secondFace.Qj(cursor.T);
                    d(cursor.T).a(secondFace);
                    cursor.nH();
                }
                // Empty parts are dropped and never added to bux.
                if (firstFace.r().V > 0)
                {
                    if (face == s())
                    {
                        d(firstFace);
                    }
                    bux.Add(firstFace);
                }
                if (secondFace.r().V > 0)
                {
                    if (face == s())
                    {
                        d(secondFace);
                    }
                    bux.Add(secondFace);
                }
                // If both parts are empty, t().hd() is handed to d instead.
                if (firstFace.r().V == 0 && secondFace.r().V == 0)
                {
                    d(t().hd());
                }
                // Edges are removed only after the faces are rebuilt, since the walks above need
                // them.
                RemoveEdge(edge);
                RemoveEdge(reverse);
            }
            else
            {
                // Different faces: the target face, from after reverse back to reverse, is spliced
                // in where edge stood in the source face.
                nif sourceFace = Y(edge);
                nif targetFace = Y(reverse);
                nif merged = new nif();
                removed = new nif[]
                {
                    sourceFace,
                    targetFace
                };
                added = new nif[]
                {
                    merged
                };
                Di sourceCursor = sourceFace.r();
                Di targetCursor = targetFace.r();
                bux.Remove(sourceFace);
                bux.Remove(targetFace);
                while (sourceCursor.r)
                {
                    Dp current = sourceCursor.T;
                    if (current == edge)
                    {
                        // Again this relies on reverse lying on targetFace; there is no end check.
                        while (targetCursor.T != reverse)
                        {
                            targetCursor.nH();
                        }
                        targetCursor.nH();
                        while (targetCursor.T != reverse)
                        {
                            merged.Qj(targetCursor.T);
                            d(targetCursor.T).a(merged);
                            targetCursor.nH();
                        }
                    }
                    else
                    {
                        merged.Qj(current);
                        d(current).a(merged);
                    }
                    sourceCursor.e();
                }
                RemoveEdge(edge);
                RemoveEdge(reverse);
                bux.Add(merged);
                // The merged face inherits the s() role if either old face had it.
                if (sourceFace == s() || targetFace == s())
                {
                    d(merged);
                }
            }
            // Listeners are told through DO.
            this.I(edge, removed, added);
        }

        public virtual void Dg(Dp edge, DH node, nif face)
        {
            Dp reverse = I(edge);
            if (Qi.b<object, object>(edge.A, node, 1004, 930))
            {
                face.On(edge, reverse);
            }
            else
            {
                face.On(reverse, edge);
            }
            d(edge).a(face);
            d(reverse).a(face);
        }

        /// <summary>
        /// Splits edge at one new type-2 node, making two segments each way. Faces are patched in
        /// place, and edge and its counterpart are removed.
        /// </summary>
        public virtual DH Ta(Dp edge)
        {
            Dp reverse = G(edge);
            DH source = edge.d;
            DH target = edge.A;
            DH crossing = buw.F();
            this.Tw(crossing);
            // first runs source to crossing and second runs crossing to target; reverseFirst and
            // reverseSecond run the other way.
            Dp first = buw.X(source, edge, crossing, null, DU.o, DU.E);
            // Forward segments get P(false) and backward ones P(true).
            d(first).P(false);
            Dp second = buw.X(crossing, null, target, edge, DU.E, DU.o);
            d(second).P(false);
            Dp reverseFirst = buw.X(target, reverse, crossing, null, DU.o, DU.E);
            d(reverseFirst).P(true);
            Dp reverseSecond = buw.X(crossing, null, source, reverse, DU.E, DU.o);
            d(reverseSecond).P(true);

            De segments = new De();
            segments.Add(first);
            segments.Add(second);
            // The split must be recorded while edge is still present, since Dg reads its flag and
            // records.
            this.Dg(edge, segments, nMH.Split);
            nif face = Y(edge);
            nif reverseFace = Y(reverse);
            d(first).a(face);
            d(second).a(face);
            d(reverseFirst).a(reverseFace);
            d(reverseSecond).a(reverseFace);
            face.d(edge, first, second);
            reverseFace.d(reverse, reverseFirst, reverseSecond);
            // Pairs each segment with its counterpart over the same span.
            v(first, reverseSecond);
            v(second, reverseFirst);
            // Listeners hear of the split before the old edges disappear.
            this.sl(edge, segments.h());
            RemoveEdge(edge);
            RemoveEdge(reverse);
            return crossing;
        }

        /// <summary>
        /// Splits edge into count+1 segments through count new type-2 nodes. count must be at least
        /// 1, since crossings[0] is read. Example: count 2 gives path source,c0,c1,target and
        /// segments source-c0, c0-c1, c1-target.
        /// </summary>
        public virtual De sl(Dp edge, int count)
        {
            Dp reverse = G(edge);
            DH source = edge.d;
            DH target = edge.A;
            nif face = Y(edge);
            nif reverseFace = Y(reverse);
            DH[] crossings = new DH[count];
            DH[] path = new DH[count + 2];
            // The split is recorded for whichever direction IH chooses. The P flags of the new
            // segments follow the same choice.
            bool reversed = IH(edge);
            path[0] = source;
            path[count + 1] = target;
            int index;

            for (index = 0; index < count; index++)
            {
                crossings[index] = buw.F();
                path[index + 1] = crossings[index];
                this.Tw(crossings[index]);
            }
            De segments = new De();
            De reverseSegments = new De();
            // End segments are made with buw.X relative to edge or its counterpart; inner ones
            // with buw.U.
            Dp first = buw.X(source, edge, crossings[0], null, DU.o, DU.E);
            segments.U(first);
            Dp firstReverse = buw.X(crossings[0], null, source, reverse, DU.E, DU.o);
            reverseSegments.R(firstReverse);
            v(first, firstReverse);
            // With count 1 this loop does nothing; only the two end segments exist.
            for (index = 1; index < count; index++)
            {
                Dp segment = buw.U(path[index], path[index + 1]);
                Dp reverseSegment = buw.U(path[index + 1], path[index]);
                segments.U(segment);
                reverseSegments.R(reverseSegment);
                v(segment, reverseSegment);
            }
            Dp last = buw.X(crossings[count - 1], null, target, edge, DU.E, DU.o);
            segments.U(last);
            Dp lastReverse = buw.X(target, reverse, crossings[count - 1], null, DU.o, DU.E);
            reverseSegments.R(lastReverse);
            v(last, lastReverse);
            if (!reversed)
            {
                this.Dg(edge, segments, nMH.Split);
            }
            else
            {
                this.Dg(reverse, reverseSegments, nMH.Split);
            }
            // Listeners always get the forward segment list, whichever direction was recorded.
            this.sl(edge, segments.h());
            RemoveEdge(edge);
            RemoveEdge(reverse);
            Di cursor = segments.u();
            while(cursor.r) {
                d(cursor.T).a(face);
                d(cursor.T).P(reversed);
                cursor.e();
            }
            Di reverseCursor = reverseSegments.u();
            while(reverseCursor.r) {
                d(reverseCursor.T).a(reverseFace);
                d(reverseCursor.T).P(!reversed);
                reverseCursor.e();
            }
            // Each face swaps its old edge for the new chain with On.
            face.On(edge, segments);
            reverseFace.On(reverse, reverseSegments);
            return segments;
        }

        /// <summary>
        /// Undoes a one-node split. It joins the two in/out edge pairs of node into a restored edge
        /// and its counterpart, and removes node.
        /// </summary>
        public virtual Dp TB(DH node)
        {
            De segments = new De();
            // Both node.w and node.H must be 2; otherwise it throws.
            if (node.w != 2)
            {
                throw new Exception("Node is not a crossing");
            }
            if (node.H != 2)
            {
                throw new Exception("Node is not a crossing");
            }
            Di cursor = node.WR();
            Dp firstIn = cursor.T;
            cursor.e();
            Dp secondIn = cursor.T;
            cursor = node.WM();
            Dp firstOut = cursor.T;
            cursor.e();
            Dp secondOut = cursor.T;
            Dp incoming;
            Dp otherIncoming;
            // The incoming edge that is not IH is rebuilt forward; the other becomes the
            // counterpart.
            if (!IH(firstIn))
            {
                incoming = firstIn;
                otherIncoming = secondIn;
            }
            else
            {
                incoming = secondIn;
                otherIncoming = firstIn;
            }
            Dp outgoing;
            Dp otherOutgoing;
            // The outgoing edge that is G(incoming) belongs with the other incoming edge, so the
            // remaining one continues incoming.
            if (firstOut == G(incoming))
            {
                outgoing = secondOut;
                otherOutgoing = firstOut;
            }
            else
            {
                outgoing = firstOut;
                otherOutgoing = secondOut;
            }

            Dp original = (Dp)this.originalEdges.l(incoming);
            Dp restored;
            // The original is reinserted only if the pair spans exactly its endpoints; otherwise a
            // new edge is made with buw.U.
            if (incoming.d == original.d && outgoing.A == original.A)
            {
                ReinsertEdge(original);
                restored = original;
            }
            else
            {
                restored = buw.U(incoming.d, outgoing.A);
            }
            Dp reverse = I(restored);
            if (otherIncoming.d != reverse.d || otherOutgoing.A != reverse.A)
            {
                throw new Exception("Reverse Edge Restauration failed!");
            }
            nif face = Y(incoming);
            // Faces swap the two-edge chain for the single edge before node and its edges are
            // removed.
            face.A(incoming, outgoing, restored);
            d(restored).a(face);
            nif reverseFace = Y(otherIncoming);
            reverseFace.A(otherIncoming, otherOutgoing, reverse);
            d(reverse).a(reverseFace);
            RemoveNode(node);
            // Prepending outgoing, then incoming, leaves the list in path order incoming,
            // outgoing, as the Join check needs.
            segments.R(outgoing);
            segments.R(incoming);
            this.Dg(restored, segments, nMH.Join);
            this.sl(segments.h(), restored);
            return restored;
        }
        public virtual void b(nOC listener) {
            listeners.Add(listener);
        }

        /// <summary>
        /// Only the first match is removed; an unknown listener is ignored.
        /// </summary>
        public virtual void a(nOC listener)
        {
            int index = listeners.IndexOf(listener);
            if (index >= 0)
            {
                listeners.Remove(index);
            }
        }

        /// <summary>
        /// Tells listeners, through sO, that edge was cut into segments.
        /// </summary>
        protected internal virtual void sl(Dp edge, Dp[] segments)
        {
            int num = 0;
            while(num < listeners.get_Count()) {
                nOC x = (nOC)listeners.M(num);
                x.sO(edge, segments);
                num++;
            }
        }

        /// <summary>
        /// Tells listeners, through sM, that segments were joined back into edge.
        /// </summary>
        protected virtual void sl(Dp[] segments, Dp edge)
        {
            int num = 0;
          
            while(num < listeners.get_Count()) {
                nOC x = (nOC)listeners.M(num);
                x.sM(segments, edge);
                num++;
            }
        }

        /// <summary>
        /// Face update after an edge was inserted; listeners get it through Di.
        /// </summary>
        protected virtual void Dg(Dp edge, nif[] removed, nif[] added)
        {
            int num = 0;
            
            while (num < listeners.get_Count())
            {
                nOC x = (nOC)listeners.M(num);
                x.Di(edge, removed, added);
                num++;
            }
        }

        /// <summary>
        /// Face update after an edge was removed; listeners get it through DO.
        /// </summary>
        protected virtual void I(Dp edge, nif[] removed, nif[] added)
        {
            int num = 0;
            while(num < listeners.get_Count()) {
                nOC x = (nOC)listeners.M(num);
                x.DO(edge, removed, added);
                num++;
            }
        }

        /// <summary>
        /// Gives the segments of an original listed in cdu. Any other edge, a segment included,
        /// yields a one-element list holding just itself.
        /// </summary>
        public virtual Di Tw(Dp edge)
        {
            nC cell = cdu.W(edge);
            
            if (cell == null)
            {
                De single = new De();
                single.Add(edge);
                return single.u();
            }
            De segments = (De)this.segmentLists.l(edge);
            return segments.u();
        }

        /// <summary>
        /// Returns the original recorded for segment, or segment itself when it has none.
        /// </summary>
        public virtual Dp TB(Dp segment)
        {
            Dp original = (Dp)originalEdges.l(segment);
            if (original == null)
            {
                original = segment;
                
            }
            return original;
        }

        /// <summary>
        /// Records how segments replace edge (Split) or merge back into edge (Join). Any other mode
        /// throws.
        /// </summary>
        public virtual void Dg(Dp edge, De segments, nMH mode)
        {
            if (mode == nMH.Split)
            {
                // Splitting an original: it enters cdu once, and it and every new segment map to
                // the same list.
                if (d(edge).S())
                {
                    nC existing = cdu.W(edge);
                    if (existing == null)
                    {
                        cdu.Add(edge);
                    }
                    this.segmentLists.U(edge, segments);
                    Di added = segments.u();
                    while (added.r)
                    {
                        Dp segment = added.T;
                        originalEdges.U(segment, edge);
                        this.segmentLists.U(segment, segments);
                        added.e();
                    }
                    return;
                }
                // Splitting a segment again: its cell in the shared list is replaced by the new
                // pieces in order, for example s1,s2,s3 with s2 cut into a,b gives s1,a,b,s3.
                De list = (De)this.segmentLists.l(edge);
                nC cell = list.W(edge);
                Dp original = (Dp)originalEdges.l(cell.I);
                nC position = cell;
                Di replacements = segments.u();
                while (replacements.r)
                {
                    Dp replacement = replacements.T;
                    // New pieces point to the same original as the segment they replace.
                    originalEdges.U(replacement, original);
                    list.k(replacement, position);
                    position = list.c(position);
                    replacements.e();
                }
                list.m(cell);
                Di all = list.u();
                // Every entry is remapped to the list.
                while (all.r)
                {
                    this.segmentLists.U(all.T, list);
                    all.e();
                }
                return;
            }
            if (mode != nMH.Join)
            {
                throw new Exception("UNSPECIFIED EDGE RECOVERY");
            }
            // Join: edge takes the list and original of the first merged segment. It is inserted
            // at that segment's cell, and the merged run is then removed.
            Di merged = segments.u();
            this.segmentLists.U(edge, this.segmentLists.l(merged.T));
            originalEdges.U(edge, originalEdges.l(merged.T));
            De recovered = (De)this.segmentLists.l(edge);
            nC current = recovered.W(merged.T);
            recovered.E(edge, current);
            while (merged.r)
            {
                // Merged segments must appear one after another in the list, in the order given.
                if (merged.T != recovered.v(current))
                {
                    throw new Exception("WRONG SEGMENTS IN EDGE RECOVERY");
                }
                nC next = recovered.c(current);
                recovered.m(current);
                current = next;
                merged.e();
            }
            // Once edge is all that remains, the split is over: edge leaves cdu and is flagged
            // original.
            if (recovered.i == 1)
            {
                cdu.Remove(edge);
                this.Tg(edge);
            }
        }

        /// <summary>
        /// Reinserts every split original and gives it the segments' points through layout.y. It
        /// also sets values on the edge from its first and last segment, then drops all records and
        /// every node of type 1 or 2.
        /// </summary>
        public virtual void G()
        {
            pn layout = (pn)this.buw;
            nH points = new nH();
            Di edges = cdu.u();
            while (edges.r)
            {
                // points is reused, so it is cleared for each edge.
                points.Clear();
                Dp edge = edges.T;
                ReinsertEdge(edge);
                Di segments = ((De)this.segmentLists.l(edge)).u();
                if (segments != null && segments.r)
                {
                    while (segments.r)
                    {
                        // Each segment adds its own points; when a segment ends at a type-2 node,
                        // that node's position is added too.
                        points.t(layout.S(segments.T));
                        if (this.TX(segments.T.A))
                        {
                            points.Add(layout.b(segments.T.A));
                        }
                        segments.e();
                    }
                    layout.y(edge, points);
                    // The first segment, after rewinding, and the last segment, after T(), supply
                    // the values written by layout.k and layout.m.
                    segments.Q();
                    layout.k(edge, layout.nV(segments.T));
                    ((ng)segments).T();
                    layout.m(edge, layout.nk(segments.T));
                }
                this.segmentLists.U(edges.T, null);
                edges.e();
            }
            cdu.Clear();
            // Helper nodes are removed after all originals are back, so every segment edge goes
            // with them.
            DM nodes = this.buw.Eu();
            while (nodes.r)
            {
                if (this.Ta(nodes.c) || this.TX(nodes.c))
                {
                    RemoveNode(nodes.c);
                }
                nodes.e();
            }
        }

        /// <summary>
        /// Removes the given edges. A split original has each segment removed. Any inner node it
        /// passed through is then handed to TB, so another edge through that node is joined back.
        /// </summary>
        public virtual void a(De edges)
        {
            Di cursor = edges.u();
            while (cursor.r)
            {
                nC cell = cdu.W(cursor.T);
                if (cell != null)
                {
                    DO crossings = new DO();
                    De segments = (De)this.segmentLists.l(cursor.T);
                    cdu.m(cell);
                    Di segmentCursor = segments.u();
                    while (segmentCursor.r)
                    {
                        Dp segment = segmentCursor.T;
                        this.Ty(segment);
                        // Only segments that stop short of the original's target end at an inner
                        // node.
                        if (segment.A != cursor.T.A)
                        {
                            crossings.Add(segmentCursor.T.A);
                        }
                        segmentCursor.e();
                    }
                    // TB runs after all segments of this edge are gone, so each collected node has
                    // only the other edge's two pairs and meets TB's 2/2 rule.
                    DM nodes = crossings.P();
                    while (nodes.r)
                    {
                        this.TB(nodes.c);
                        nodes.e();
                    }
                }
                else
                {
                    this.Ty(cursor.T);
                }
                cursor.e();
            }
        }

        /// <summary>
        /// Flags the edge as original, which affects RemoveEdge, ReinsertEdge, Dg and Y.
        /// </summary>
        public virtual void Tg(Dp edge)
        {
            d(edge).b(true);
        }

        /// <summary>
        /// Creates the AhU on first access through F and stores it, so later reads share one
        /// object.
        /// </summary>
        protected virtual niK.AhU eD(DH node)
        {
            niK.AhU info = (niK.AhU)this.nodeTypes.l(node);
            if (info == null)
            {
                info = this.F();
                this.nodeTypes.U(node, info);
            }
            return info;
        }

        /// <summary>
        /// Factory used by eD.
        /// </summary>
        protected virtual niK.AhU F()
        {
            return new niK.AhU();
        }

        /// <summary>
        /// Casts the base class's per-edge data to Ahq; that data comes from ip, which builds it
        /// through v.
        /// </summary>
        protected virtual niK.Ahq d(Dp edge)
        {
            return (niK.Ahq)this.II(edge);
        }

        protected virtual niK.Ahq v()
        {
            return new niK.Ahq();
        }

        protected override nfV.ATb ip()
        {
            return this.v();
        }

        /// <summary>
        /// Original edges are removed with buw.z so ReinsertEdge can bring them back with buw.nf.
        /// Other edges go through buw.G.
        /// </summary>
        private void RemoveEdge(Dp edge)
        {
            if (this.d(edge).S())
            {
                this.buw.z(edge);
                return;
            }
            this.buw.G(edge);
        }

        /// <summary>
        /// Only original edges can be reinserted; any other edge throws.
        /// </summary>
        private void ReinsertEdge(Dp edge)
        {
            if (this.d(edge).S())
            {
                this.buw.nf(edge);
                return;
            }
            throw new Exception("Tried to reinsert non-original edge !");
        }

        /// <summary>
        /// All edges at node are removed first, then the node itself.
        /// </summary>
        private void RemoveNode(DH node)
        {
            Di edges = node.WW();
            while(edges.r) {
                this.RemoveEdge(edges.T);
                edges.e();
            }
            this.buw.r(node);
        }

        /// <summary>
        /// Checks the split records and throws on the first fault. Each chain must run from its
        /// original's source to its target, be connected, and point back to that original. Every
        /// edge that is neither IH nor original must lie on some chain.
        /// </summary>
        public virtual void Y()
        {
            // Indexed by edge.E, so every E must be below buw.C.
            bool[] onPath = new bool[this.buw.C];
            Di edges = cdu.u();
            while (edges.r)
            {
                Dp edge = edges.T;
                De segments = (De)this.segmentLists.l(edge);
                if (segments.P().d != edge.d)
                {
                    throw new Exception("Path has wrong source !!");
                }
                if (segments.m().A != edge.A)
                {
                    throw new Exception("Path has wrong target !!");
                }
                Dp previous = null;
                Di cursor = segments.u();
                while (cursor.r)
                {
                    Dp segment = cursor.T;
                    if (this.originalEdges.l(segment) != edge)
                    {
                        throw new Exception("Wrong backlink in segmentsToEdge : " + edge);
                    }
                    if (previous != null && previous.A != segment.d)
                    {
                        throw new Exception("Recovery info is no path :" + edge);
                    }
                    previous = segment;
                    onPath[segment.E] = true;
                    cursor.e();
                }
                edges.e();
            }
            Di all = this.buw.EC();
            while (all.r)
            {
                Dp edge = all.T;
                if (!this.IH(edge) && !this.d(edge).S() && !onPath[edge.E])
                {
                    throw new Exception("Edge " + edge + " is contained in no path");
                }
                all.e();
            }
        }

        /// <summary>
        /// Logs recovery data through DQ. In verbose mode it logs one line per segment with its
        /// original; otherwise one line per split edge with its list.
        /// </summary>
        public virtual void a(bool verbose)
        {
            Di di = this.cdu.u();
            this.DQ.b(0, "Edge recovery info:");
            if (verbose)
            {
                while (di.r)
                {
                    Dp dp = di.T;
                    Di di2 = ((De)this.segmentLists.l(dp)).u();
                    while (di2.r)
                    {
                        this.DQ.b(0, "    segment: " + di2.T + " org. Edge: " + (Dp)this.originalEdges.l(di2.T));
                        di2.e();
                    }
                    di.e();
                }
                return;
            }
            while (di.r)
            {
                Dp dp = di.T;
                De de = (De)this.segmentLists.l(dp);
                this.DQ.b(0, "edge: " + dp + " segments: " + de);
                di.e();
            }
        }

        /// <summary>
        /// Returns type.Assembly only when key XOR salt equals 6; otherwise null.
        /// </summary>
        internal static Assembly p<T>(T type, int key, char salt) where T : Type
        {
            if ((key ^ salt) - 6 == 0)
            {
                return type.Assembly;
            }
            return null;
        }

        /// <summary>
        /// Holds one node type; it starts at 0.
        /// </summary>
        public sealed class AhU
        {
            internal int t()
            {
                return this.type;
            }

            internal void k(int value)
            {
                this.type = value;
            }

            private int type;
        }

        /// <summary>
        /// Per-edge data with one original flag; it starts false.
        /// </summary>
        public class Ahq : nfV.ATb
        {
            internal virtual bool S()
            {
                return this.original;
            }

            internal virtual void b(bool value)
            {
                this.original = value;
            }

            private bool original;
        }
    }
}
