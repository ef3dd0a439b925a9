/*
 * Keeps a segment view over a graph on top of Fuv. Each edge carries a TyU flag that says whether
 * it is original, each node carries a Tyy integer state, and segments (FWd) are edge lists kept in
 * base.l. E splits edges into segments and TW joins or cuts them again, and both report each
 * change to the FtF listeners in cil through Yk or H. Edges divided into parts are listed in cik.
 * The map x ties an edge and each of its parts to one shared part list, and this.l maps each part
 * back to its original edge. Yk(edge, parts, mode) maintains these maps, Th and TL read them, and
 * Mx returns them to the graph.
 */
namespace l
{
    internal partial class FJb : Fuv {
        private ug x;

        private ug l;

        private uc t;

        private uh cil;

        /// <summary>
        /// Every edge present at construction is flagged original. Edges added later keep TyU's
        /// default of false until Tk(Fz) sets it.
        /// </summary>
        public FJb(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph) {
            t = graph.OK();
            x = graph.Ot();
            this.l = graph.Ot();
            cil = new uh();
            cik = new uW();
            uF edges = graph.Oi();
            while (true) {
                if (!edges.l) {
                    break;
                }
                d(edges.W).b(true);
                edges.D();
            }
        }

        /// <summary>
        /// After base.Mx, the maps x, this.l and t are returned to bzk and cik is emptied, so the
        /// lookups below have no data afterwards.
        /// </summary>
        public override void Mx() {
            base.Mx();
            bzk.wt(x);
            bzk.wt(this.l);
            bzk.ww(t);
            cik.Clear();
        }

        /// <summary>
        /// Node states used here: 0 set by TW, 1 by Tk, 2 by Th. A node never set reads 0, because
        /// DY hands out a fresh Tyy.
        /// </summary>
        public virtual void eU(uA node, int state) {
            DY(node).E(state);
        }

        public virtual int d(uA node) {
            return DY(node).J();
        }

        public virtual bool TG(uA node) {
            return d(node) == 1;
        }

        public virtual void Tk(uA node) {
            eU(node, 1);
        }

        public virtual void Th(uA node) {
            eU(node, 2);
        }

        public virtual bool Tq(uA node) {
            return d(node) == 2;
        }

        public virtual bool TF(uA node) {
            return d(node) == 0;
        }

        public virtual void TW(uA node) {
            eU(node, 0);
        }

        /// <summary>
        /// Counts the nodes of bzk in state 1. Each TG call goes through DY, so counting also
        /// creates and stores a Tyy for every node that lacked one.
        /// </summary>
        public virtual int Q() {
            int count = 0;
            for (uY nodes = bzk.OF(); nodes.l; nodes.D()) {
                if (TG(nodes.t)) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Passes two null extra arguments to the base K and returns its array as is.
        /// </summary>
        public virtual FWd[] eU(FWd segment, Fz edge) {
            FWd[] result = K(segment, edge, null, null);
            return result;
        }

        /// <summary>
        /// Returns the segment with more edges; on a tie the second argument wins.
        /// </summary>
        private static FWd O(FWd first, FWd second) {
            FWd larger = first.l().v > second.l().v ? first : second;
            return larger;
        }

        /// <summary>
        /// Splits off y(edge) into a new one-edge segment, places edge itself in a segment, and
        /// reports the change to listeners through Yk(edge, removed, added).
        /// </summary>
        public virtual void E(Fz neighbor, Fz edge) {
            // With no neighbour given and more than 2 (f) edges at the source node u, another edge
            // at u is picked and the method recurses with it. The first such edge is taken unless
            // a later one has a segment of exactly one edge, in which case the last of those wins.
            // Example: with edges e, a, b at u, where only b's segment has one edge, chosen goes
            // from a to b.
            if (neighbor == null && edge.u.f > 2) {
                Fz chosen = null;
                for (uF edges = edge.u.l(); edges.l; edges.D()) {
                    Fz candidate = edges.W;
                    if (edge == candidate) {
                        continue;
                    }
                    if (chosen == null) {
                        chosen = candidate;
                    }
                    if (P(candidate).l().v == 1) {
                        chosen = candidate;
                    }
                }
                E(chosen, edge);
                return;
            }
            FWd newSegment = new FWd();
            Fz splitEdge = y(edge);
            newSegment.on(splitEdge);
            base.l.Add(newSegment);
            d(splitEdge).a(newSegment);
            // Without a neighbour, edge gets its own new segment, so listeners receive no removed
            // segment and two added ones.
            if (neighbor == null) {
                FWd ownSegment = new FWd();
                base.l.Add(ownSegment);
                d(edge).a(ownSegment);
                ownSegment.on(edge);
                FWd[] removed = new FWd[0];
                FWd[] added = new FWd[2];
                added[0] = newSegment;
                added[1] = ownSegment;
                Yk(edge, removed, added);
                return;
            }
            // Otherwise edge is inserted into the neighbour's segment through f(neighbor, edge,
            // neighbor). That one segment is reported both as removed and as added, because it
            // changed in place.
            FWd neighborSegment = P(neighbor);
            neighborSegment.f(neighbor, edge, neighbor);
            d(edge).a(neighborSegment);
            FWd[] oldSegments = new FWd[1];
            oldSegments[0] = neighborSegment;
            FWd[] newSegments = new FWd[2];
            newSegments[0] = newSegment;
            newSegments[1] = neighborSegment;
            Yk(edge, oldSegments, newSegments);
        }

        public virtual FWd Tq(Fz edge) {
            FWd segment = Yk(edge, (Fz)null, (Fz)null);
            return segment;
        }

        /// <summary>
        /// Undoes a split at edge and its partner H(edge). When both lie in one segment, that
        /// segment is cut into two. When they lie in different segments, the two segments are
        /// merged. Either way J then takes edge and partner out of bzk, and listeners are told
        /// through H.
        /// </summary>
        public virtual void TW(Fz edge) {
            Fz partner = H(edge);
            FWd[] removed;
            FWd[] added;
            if (P(edge) == P(partner)) {
                FWd segment = P(edge);
                FWd first = new FWd();
                FWd second = new FWd();
                removed = new FWd[1];
                added = new FWd[2];
                added[0] = first;
                added[1] = second;
                removed[0] = segment;
                base.l.Remove((object)segment);
                uF cursor = segment.l();
                // The three loops stop only on meeting edge or partner, and the last one gets back
                // to edge by wrapping past the end with xj. Both edges must therefore be in
                // segment.
                while (cursor.W != edge) {
                    cursor.xj();
                }
                cursor.xj();
                while (cursor.W != partner) {
                    first.on(cursor.W);
                    d(cursor.W).a(first);
                    cursor.xj();
                }
                cursor.xj();
                while (cursor.W != edge) {
                    second.on(cursor.W);
                    d(cursor.W).a(second);
                    cursor.xj();
                }
                // An empty half is dropped. A non-empty half is passed to d when the cut segment
                // was the one s() returns.
                if (first.l().v > 0) {
                    if (segment == s()) {
                        d(first);
                    }
                    base.l.Add(first);
                }
                if (second.l().v > 0) {
                    if (segment == s()) {
                        d(second);
                    }
                    base.l.Add(second);
                }
                // When both halves are empty, d receives P().hd() instead.
                if (first.l().v == 0 && second.l().v == 0) {
                    d(P().hd());
                }
                J(edge);
                J(partner);
            } else {
                FWd firstSegment = P(edge);
                FWd secondSegment = P(partner);
                FWd merged = new FWd();
                removed = new FWd[2];
                added = new FWd[1];
                removed[0] = firstSegment;
                removed[1] = secondSegment;
                added[0] = merged;
                uF firstCursor = firstSegment.l();
                uF secondCursor = secondSegment.l();
                base.l.Remove((object)firstSegment);
                base.l.Remove((object)secondSegment);
                // Copies firstSegment in order, and where edge stood inserts the edges of
                // secondSegment that follow partner, wrapping until partner again, so neither edge
                // nor partner is kept. Example: first [a, edge, b] and second [partner, c, d] give
                // [a, c, d, b].
                for (; firstCursor.l; firstCursor.D()) {
                    Fz current = firstCursor.W;
                    if (current == edge) {
                        while (secondCursor.W != partner) {
                            secondCursor.xj();
                        }
                        secondCursor.xj();
                        while (secondCursor.W != partner) {
                            merged.on(secondCursor.W);
                            d(secondCursor.W).a(merged);
                            secondCursor.xj();
                        }
                    } else {
                        merged.on(current);
                        d(current).a(merged);
                    }
                }
                J(edge);
                J(partner);
                base.l.Add(merged);
                // The merged segment is passed to d when either input was the one s() returns.
                if (firstSegment == s() || secondSegment == s()) {
                    d(merged);
                }
            }
            H(edge, removed, added);
        }

        /// <summary>
        /// Listeners are kept in insertion order and duplicates are allowed. The remover a deletes
        /// only the first match found by IndexOf.
        /// </summary>
        public virtual void b(FtF listener) {
            cil.Add(listener);
        }

        public virtual void a(FtF listener) {
            int index = cil.IndexOf(listener);
            if (index >= 0) {
                cil.Remove(index);
            }
        }

        /// <summary>
        /// This notifier and the three after it call every listener in cil by index, in the order
        /// they were added.
        /// </summary>
        protected internal virtual void eU(Fz edge, Fz[] parts) {
            int index = 0;
            while (true) {
                if (index >= cil.Count) {
                    break;
                }
                FtF listener = (FtF)cil.C(index);
                listener.eB(edge, parts);
                index++;
            }
        }

        protected virtual void eU(Fz[] parts, Fz edge) {
            int index = 0;
            while (true) {
                if (index >= cil.Count) {
                    break;
                }
                FtF listener = (FtF)cil.C(index);
                listener.eI(parts, edge);
                index++;
            }
        }

        protected virtual void Yk(Fz edge, FWd[] removed, FWd[] added) {
            int index = 0;
            while (true) {
                if (index >= cil.Count) {
                    break;
                }
                FtF listener = (FtF)cil.C(index);
                listener.YM(edge, removed, added);
                index++;
            }
        }

        protected virtual void H(Fz edge, FWd[] removed, FWd[] added) {
            int index = 0;
            while (true) {
                if (index >= cil.Count) {
                    break;
                }
                FtF listener = (FtF)cil.C(index);
                listener.YB(edge, removed, added);
                index++;
            }
        }

        /// <summary>
        /// For an edge listed in cik, returns a cursor over its part list from x. For any other
        /// edge, returns a cursor over a new list holding just that edge.
        /// </summary>
        public virtual uF Th(Fz edge) {
            FJ cell = cik.t(edge);
            uW single;
            if (cell == null) {
                single = new uW();
                single.Add(edge);
                return single.Q();
            }
            uW segments = (uW)x.U(edge);
            return segments.Q();
        }

        /// <summary>
        /// A part maps back to its original through this.l, and an edge without an entry counts as
        /// its own original.
        /// </summary>
        public virtual Fz TL(Fz edge) {
            Fz original = (Fz)this.l.U(edge);
            if (original == null) {
                original = edge;
            }
            return original;
        }

        /// <summary>
        /// Mode 0 records how edge is divided into parts, mode 1 restores edge from its parts, and
        /// any other mode throws.
        /// </summary>
        public virtual void Yk(Fz edge, uW parts, Fiu mode) {
            if (mode == (Fiu)0) {
                // For an original edge, parts becomes its part list. edge enters cik once, edge
                // and every part map in x to that same list, and every part maps in this.l back to
                // edge.
                if (d(edge).Q()) {
                    if (cik.t(edge) == null) {
                        cik.Add(edge);
                    }
                    x.S(edge, parts);
                    for (uF cursor = parts.Q(); cursor.l; cursor.D()) {
                        Fz part = cursor.W;
                        this.l.S(part, edge);
                        x.S(part, parts);
                    }
                    return;
                }
                // For a non-original edge, which is itself a part, the new parts replace it at its
                // place in the shared list and inherit its original. The whole list is then
                // remapped in x. Example: [p, q, r] with q divided into q1 and q2 becomes [p, q1,
                // q2, r].
                uW segments = (uW)x.U(edge);
                FJ edgeCell = segments.t(edge);
                Fz original = (Fz)this.l.U(edgeCell.M);
                FJ insertAfter = edgeCell;
                for (uF cursor = parts.Q(); cursor.l; cursor.D()) {
                    Fz part = cursor.W;
                    this.l.S(part, original);
                    segments.X((object)part, insertAfter);
                    insertAfter = segments.c(insertAfter);
                }
                segments.u(edgeCell);
                for (uF cursor = segments.Q(); cursor.l; cursor.D()) {
                    x.S(cursor.W, segments);
                }
                return;
            }
            // Mode 1: edge takes the list and original of the first part and is inserted with f at
            // that part's cell. The parts are then removed one by one, and each must be the next
            // entry in order or the method throws. If one entry remains, edge leaves cik and is
            // flagged original again.
            if (mode != (Fiu)1) {
                throw new System.Exception("UNSPECIFIED EDGE RECOVERY");
            }
            uF partCursor = parts.Q();
            x.S(edge, x.U(partCursor.W));
            this.l.S(edge, this.l.U(partCursor.W));
            uW edgeSegments = (uW)x.U(edge);
            FJ cell = edgeSegments.t(partCursor.W);
            edgeSegments.f(edge, cell);
            for (; partCursor.l; partCursor.D()) {
                if (partCursor.W != edgeSegments.m(cell)) {
                    throw new System.Exception("WRONG SEGMENTS IN EDGE RECOVERY");
                }
                FJ next = edgeSegments.c(cell);
                edgeSegments.u(cell);
                cell = next;
            }
            if (edgeSegments.l == 1) {
                cik.Remove((object)edge);
                Tk(edge);
            }
        }

        public virtual void Tk(Fz edge) {
            d(edge).b(true);
        }

        /// <summary>
        /// Creates and stores a node's Tyy on first access, so state reads get a record rather than
        /// null.
        /// </summary>
        protected virtual FJb.Tyy DY(uA node) {
            FJb.Tyy data = (FJb.Tyy)t.U(node);
            if (data == null) {
                data = N();
                t.S(node, data);
            }
            return data;
        }

        protected virtual FJb.Tyy N() {
            return new FJb.Tyy();
        }

        /// <summary>
        /// Casts the edge record from the base K to TyU. MY, which supplies new records through We,
        /// returns TyU.
        /// </summary>
        protected virtual FJb.TyU d(Fz edge) {
            return (FJb.TyU)(object)K(edge);
        }

        protected virtual FJb.TyU We() {
            return new FJb.TyU();
        }

        protected override Fuv.Trc MY() {
            return We();
        }

        /// <summary>
        /// Original edges are passed to bzk.Z, all other edges to bzk.N.
        /// </summary>
        private void J(Fz edge) {
            if (d(edge).Q()) {
                bzk.Z(edge);
                return;
            }
            bzk.N(edge);
        }

        /// <summary>
        /// Only an original edge may go back through xp; any other edge throws.
        /// </summary>
        private void u(Fz edge) {
            if (d(edge).Q()) {
                bzk.xp(edge);
                return;
            }
            throw new System.Exception("Tried to reinsert non-original edge !");
        }

        /// <summary>
        /// Applies J to every edge at node, then passes the node to bzk.w.
        /// </summary>
        private void R(uA node) {
            uF edges = node.g();
            while (true) {
                if (!edges.l) {
                    break;
                }
                J(edges.W);
                edges.D();
            }
            bzk.w(node);
        }

        /// <summary>
        /// Logs the divided edges in cik. Verbose mode prints one line per part with its original
        /// edge; otherwise it prints one line per edge with its whole part list.
        /// </summary>
        public virtual void a(bool verbose) {
            uF edges = cik.Q();
            ut.v(0, "Edge recovery info:");
            if (verbose) {
                for (; edges.l; edges.D()) {
                    Fz edge = edges.W;
                    for (uF segments = ((uW)x.U(edge)).Q(); segments.l; segments.D()) {
                        object[] parts = new object[4];
                        parts[0] = "    segment: ";
                        parts[1] = segments.W;
                        parts[2] = " org. Edge: ";
                        parts[3] = (Fz)this.l.U(segments.W);
                        ut.v(0, Fcu.t(parts, 'Χ', 1001));
                    }
                }
                return;
            }
            for (; edges.l; edges.D()) {
                Fz edge = edges.W;
                uW segments = (uW)x.U(edge);
                object[] parts = new object[4];
                parts[0] = "edge: ";
                parts[1] = edge;
                parts[2] = " segments: ";
                parts[3] = segments;
                ut.v(0, Fcu.t(parts, 'Ϟ', 912));
            }
        }

        /// <summary>
        /// Per-edge record whose flag is set for edges present when the FJb was built, and again by
        /// Tk(Fz).
        /// </summary>
        public class TyU : Fuv.Trc {

            private bool original;

            internal virtual bool Q() {
                return original;
            }

            internal virtual void b(bool value) {
                original = value;
            }

            public TyU() {
            }
        }

        /// <summary>
        /// Per-node record holding the 0, 1 or 2 state read by TF, TG and Tq.
        /// </summary>
        public sealed class Tyy {
        
            private int state;

            internal int J() {
                return state;
            }

            internal void E(int value) {
                state = value;
            }

            public Tyy() {
            }
        }
    }
}
