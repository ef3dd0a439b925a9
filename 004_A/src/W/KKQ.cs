/*
 * Turns each face of the visibility graph into a cycle of Kfg segments, then repeatedly collapses
 * runs of four segments in that cycle, recording each collapse in the horizontal or vertical Kfu
 * storage through Kfv.S. pl stores the graph and both storages and must run before J, because J,
 * CreateCycle and K read those fields. J walks every face from F(). CreateCycle builds the face's
 * cycle from its edges. ReduceCycle then rotates that cycle and calls K at each position until a
 * full pass brings no change.
 */
namespace W {
    internal sealed class KKQ : KKd {
        private Kwp graph;
        private Kfu horizontal;
        private Kfu vertical;
        public void pl(Kwp visibilityGraph, Kfu horizontalSegments, Kfu verticalSegments) {
            graph = visibilityGraph;
            horizontal = horizontalSegments;
            vertical = verticalSegments;
            J();
        }
        public void J() {
            KwT faces = graph.F();
            while (faces.W) {
                ReduceCycle(CreateCycle(faces.hd()));
                faces.V();
            }
        }
        private void ReduceCycle(KY segments) {
            // count is the cycle length at the start of a pass, and i counts rotations since the
            // last successful reduction, so the loop ends only after count positions in a row
            // fail. A reduction turns four segments into two, so count is re-read and i restarts.
            // A cycle shorter than four ends after count rotations, because K rejects it at once.
            int count = segments.W;
            int i = 0;
            while (i < count) {
                if (K(segments)) {
                    i = 0;
                    count = segments.W;
                } else {
                    // Moves the front segment to the back, so the next four-segment window starts
                    // one position later.
                    segments.Add(segments.m());
                    i++;
                }
            }
        }
        private KY CreateCycle(Kwo face) {
            KY segments = new KY();
            sK edges = face.A();
            while (edges.W) {
                Kz edge = edges.D;
                // Edges for which iE returns 2 add no segment. Values 1 and 3 add one segment
                // each, value 4 adds two, and any other value only reports an error.
                if (graph.iE(edge) != 2) {
                    Kfu nodeStorage;
                    Kfu edgeStorage;
                    // Edges whose direction is n or U take the edge segment from the horizontal
                    // storage and the source node's segment from the vertical one. All other edges
                    // use the opposite pairing.
                    if (graph.S(edge) == KwM.n || graph.S(edge) == KwM.U) {
                        nodeStorage = vertical;
                        edgeStorage = horizontal;
                    } else {
                        nodeStorage = horizontal;
                        edgeStorage = vertical;
                    }
                    Kfo edgeEntry = edgeStorage.TH(edge);
                    sH source = edge.F;
                    Kfv edgeSegment = new Kfv(edgeEntry);
                    Kfo nodeEntry = nodeStorage.TH(source);
                    Kfv nodeSegment = new Kfv(nodeEntry);
                    Kfg segment;
                    switch (graph.iE(edge)) {
                    // Adds an edge-to-node segment with the reversed direction from h(), then a
                    // node-to-edge segment with the edge's own direction, both marked 1.
                    case 4: {
                            KwM reversed = graph.S(edge).h();
                            segment = new Kfg(edgeSegment, nodeSegment, 1, reversed, 2);
                            segments.Add(segment);
                            segment = new Kfg(nodeSegment, edgeSegment, 1, graph.S(edge), 2);
                            segments.Add(segment);
                            break;
                        }
                    case 3: {
                            segment = new Kfg(nodeSegment, edgeSegment, 1, graph.S(edge), 2);
                            segments.Add(segment);
                            break;
                        }
                    case 1: {
                            // Unlike value 3, which marks its node-to-edge segment 1, value 1
                            // marks it 0.
                            segment = new Kfg(nodeSegment, edgeSegment, 0, graph.S(edge), 2);
                            segments.Add(segment);
                            break;
                        }
                    default: {
                            Kfr.k<string, System.IO.TextWriter>(KHc.I(349, 355), "Impossible Angle !", 216, '\u0084');
                            break;
                        }
                    }
                }
                edges.V();
            }
            return segments;
        }
        /// <summary>
        /// Cancels out two topologically equivalent horizontal visibility segments from a set of four
        /// segments ordered clock-wisely. Afterwards the remaining segments are combined to one
        /// segment which is added as a replacement to the former cycle. As a side effect
        /// horizontal visibility segments and combined vertical visibility segments are xchanged. 
        /// This action is repeated until the all segments are cancelled out successively.
        /// </summary>
        /// <param name="segments">segment cycle</param>
        public bool K(KY segments) {
            // Only the first four segments are examined. The reduction applies only when the
            // fourth's e() is 1 and the third's and second's are 0; the first is not tested.
            if (segments.W < 4) {
                return false;
            }
            Kw cell = segments.a;
            Kfg first = (Kfg)cell.w;
            cell = cell.K();
            Kfg second = (Kfg)cell.w;
            cell = cell.K();
            Kfg third = (Kfg)cell.w;
            cell = cell.K();
            Kfg fourth = (Kfg)cell.w;
            if (fourth.e() != 1) {
                return false;
            }
            if (third.e() != 0) {
                return false;
            }
            if (second.e() != 0) {
                return false;
            }
            // Drops the four examined segments from the front. It then appends a combined segment
            // from fourth.g() to second.b(), marked 0 with second's direction, followed by the
            // first segment again, so the cycle shrinks by two.
            segments.K();
            segments.K();
            segments.K();
            segments.K();
            Kfg combined = new Kfg(fourth.g(), second.b(), 0, second.d(), 2);
            segments.Add(combined);
            segments.Add(first);
            Kfv start = fourth.g();
            Kfv end = first.b();
            // The fourth segment's direction picks the storage and argument order: j and W go to
            // horizontal, U and n to vertical. j and n pass start then end, while W and U pass end
            // then start.
            if (fourth.d().im(KwM.j)) {
                Kfv.S(horizontal, start, end, 1);
            } else if (fourth.d().im(KwM.W)) {
                Kfv.S(horizontal, end, start, 1);
            } else if (fourth.d().im(KwM.U)) {
                Kfv.S(vertical, end, start, 1);
            } else if (fourth.d().im(KwM.n)) {
                Kfv.S(vertical, start, end, 1);
            } else {
                // For any other direction this only reports an error, and K still returns true
                // because the cycle was already rewritten.
                sY.y("Consistency Error in rect decomp.");
            }
            return true;
        }
    }
}
