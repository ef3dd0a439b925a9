/*
 * Maintains, for one rectangular cell of a routing grid, sorted lists of axis-parallel segments,
 * per-side lists of estimated coordinates and a usage count per port, plus the comparers and
 * lookup providers used around them. SegmentSpace keeps its own segment list in n ordered by
 * Coordinate, and a second list of segments from crossing cells in cjf, kept in the same order.
 * Callers add segments with AddSegment or AddCrossingSegment; MoveSegment, ReplaceSegment and the
 * Remove methods change entries in place. The scan in HasCrossingSegment relies on that ordering
 * to stop early. NodePortsInfo counts how often each candidate port of a node is used and splits
 * the ports into available and occupied.
 */
namespace M {
    /// <summary>
    /// A cell that stores segments in the list n and crossing segments in cjf, with estimated
    /// coordinates in l split into index 0 for the lower side and index 1 for the other side.
    /// Segment coordinates are checked against z() and q(), and segment extents are clamped to u()
    /// and w().
    /// </summary>
    internal sealed class SegmentSpace : Fe {
        private bool marked;
        private bool ownsCrossingSegments;
        /// <summary>
        /// -1 means no count is cached, and CountDistinctCoordinates then scans n.
        /// </summary>
        private int cachedCoordinateCount;
        public SegmentSpace(double x1, double y1, double x2, double y2, bool vertical) : base(x1, y1, x2, y2, vertical) {
            cachedCoordinateCount = -1;
            // Both slots start null; the estimated-coordinate methods create a slot's list only
            // when the first value for that side is added.
            l = new BM[2];
        }
        /// <summary>
        /// Rejects a coordinate outside [z(), q()], clamps the extent to [u(), w()], and inserts a
        /// new Segment so that n stays ordered by Coordinate. Example with u()=0 and w()=10: from
        /// -2, to 5 is stored as 0..5.
        /// </summary>
        public void AddSegment(Bz edge, double coordinate, double from, double to) {
            if (coordinate < z()) {
                return;
            }
            if (coordinate > q()) {
                return;
            }
            // The two helper results become the lower and upper extent; the lower one is kept in a
            // local because to is overwritten before from is set.
            double lower = BGB.v(from, to, 572, 571);
            to = rF.ur.ux.M(from, to, 557, 'ɿ');
            from = lower;
            if (from < u()) {
                from = u();
            }
            if (to > w()) {
                to = w();
            }
            // The first segment creates the list, and no ordering is needed for a single entry.
            if (n == null) {
                n = new BM();
                n.Add(new Segment(edge, coordinate, from, to));
                return;
            }
            bool done = false;
            Bn cell = n.I;
            // Walks past smaller coordinates. At an equal coordinate it stops without adding when
            // the same edge is already there, and otherwise keeps going. Example with coordinates
            // 1, 3, 3: adding 2 stops at the first 3, while adding 3 for a new edge reaches the
            // end and is appended.
            while (cell != null && !done) {
                double current = ((Segment)cell.a).Coordinate;
                if (current < coordinate) {
                    cell = n.O(cell);
                } else if (current != coordinate) {
                    cell = n.Y(new Segment(edge, coordinate, from, to), cell);
                    done = true;
                } else if (((Segment)cell.a).Edge == edge) {
                    done = true;
                } else {
                    cell = n.O(cell);
                }
            }
            // No larger coordinate was found, so the new segment belongs at the end of the list.
            if (!done) {
                n.Add(new Segment(edge, coordinate, from, to));
            }
        }
        public void PrintSegments() {
            if (n == null) {
                return;
            }
            BaM.e('̓', 790).WriteLine(zx.R<object, object>("rp = ", this, 'Ψ', 'ϙ'));
            // Writes one line per segment in list order, using Segment.ToString.
            for (Bt cursor = n.w(); cursor.I; cursor.X()) {
                GM.gT.H<System.IO.TextWriter, string>(BaM.e('ʇ', 722), zx.R<object, object>("  reg seg = ", (Segment)cursor.t, 'ɟ', 'Ȯ'), 195, 231);
            }
        }
        /// <summary>
        /// Returns null rather than a cursor when no segment was ever added, so callers must check
        /// for null.
        /// </summary>
        public Bt GetSegmentCursor() {
            if (n != null) {
                return n.w();
            }
            return null;
        }
        /// <summary>
        /// Removes only the first segment at this coordinate that ends exactly on the cell bound:
        /// From equal to u() for the lower end, or To equal to w() for the upper end. The
        /// comparison uses exact doubles, so it matches clamped extents or extents that start
        /// exactly on the bound.
        /// </summary>
        public void RemoveSegmentAt(double coordinate, bool atLowerEnd) {
            if (n == null) {
                return;
            }
            double min = u();
            double max = w();
            bool removed = false;
            for (Bt cursor = n.w(); cursor.I && !removed; cursor.X()) {
                Segment segment = (Segment)cursor.t;
                bool touches = atLowerEnd ? segment.From == min : segment.To == max;
                if (touches && coordinate == segment.Coordinate) {
                    n.RemoveAt(cursor);
                    removed = true;
                }
            }
        }
        /// <summary>
        /// Works like RemoveSegmentAt but also requires the same edge; at most one entry is
        /// removed.
        /// </summary>
        public void RemoveSegment(Bz edge, double coordinate, bool atLowerEnd) {
            if (n == null) {
                return;
            }
            double min = u();
            double max = w();
            bool removed = false;
            for (Bt cursor = n.w(); cursor.I && !removed; cursor.X()) {
                Segment segment = (Segment)cursor.t;
                bool touches = atLowerEnd ? segment.From == min : segment.To == max;
                if (touches && edge == segment.Edge && coordinate == segment.Coordinate) {
                    n.RemoveAt(cursor);
                    removed = true;
                }
            }
        }
        /// <summary>
        /// Matches by reference, because Segment does not override equality; an equal-looking copy
        /// is not removed.
        /// </summary>
        public void RemoveSegment(Segment segment) {
            if (n == null) {
                return;
            }
            bool removed = false;
            for (Bt cursor = n.w(); cursor.I && !removed; cursor.X()) {
                Segment current = (Segment)cursor.t;
                if (current == segment) {
                    n.RemoveAt(cursor);
                    removed = true;
                }
            }
        }
        /// <summary>
        /// Returns the first segment of this edge whose extent reaches u() (lower end) or w()
        /// (upper end), or null.
        /// </summary>
        public Segment FindSegment(Bz edge, bool atLowerEnd) {
            if (n == null) {
                return null;
            }
            Segment result = null;
            double min = u();
            double max = w();
            bool found = false;
            for (Bt cursor = n.w(); cursor.I && !found; cursor.X()) {
                Segment segment = (Segment)cursor.t;
                bool touches = atLowerEnd ? segment.From == min : segment.To == max;
                if (touches && edge == segment.Edge) {
                    result = segment;
                    found = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Has no early exit, so when an edge has several segments this returns the one furthest
        /// along the list, which has the largest coordinate.
        /// </summary>
        public Segment FindSegment(Bz edge) {
            if (n == null) {
                return null;
            }
            Segment result = null;
            u();
            w();
            for (Bt cursor = n.w(); cursor.I; cursor.X()) {
                Segment segment = (Segment)cursor.t;
                if (edge == segment.Edge) {
                    result = segment;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a new extent from the two points, using ax when zm is false and ay otherwise, and
        /// combines it with u() and w(). From and To are readonly, so the segment is swapped for a
        /// new object in the same cell. The replacement keeps Edge and Coordinate but not Data.
        /// </summary>
        public void ReplaceSegment(Segment segment, BS start, BS end) {
            if (n == null) {
                return;
            }
            double from;
            double to;
            if (!zm) {
                from = BGB.v(start.ax, end.ax, 883, 884);
                to = rF.ur.ux.M(start.ax, end.ax, 437, 'ǧ');
            } else {
                from = BGB.v(start.ay, end.ay, 541, 538);
                to = rF.ur.ux.M(start.ay, end.ay, 15, ']');
            }
            from = rF.ur.ux.M(from, u(), 865, '̳');
            to = BGB.v(to, w(), 386, 389);
            Segment replacement = new Segment(segment.Edge, segment.Coordinate, from, to);
            bool replaced = false;
            Bn cell = n.I;
            // If the segment is not in n, the loop ends at the list end and nothing changes.
            while (cell != null && !replaced) {
                if (cell.a != segment) {
                    cell = n.O(cell);
                } else {
                    cell.a = replacement;
                    replaced = true;
                }
            }
        }
        /// <summary>
        /// Moves an existing segment object to a new coordinate and keeps n sorted. Targets outside
        /// [z(), q()] and unchanged coordinates are ignored. The coordinate is set only at the
        /// moment of placement, so the searches compare against the old value.
        /// </summary>
        public void MoveSegment(Segment segment, double coordinate) {
            if (n == null) {
                return;
            }
            if (coordinate < z()) {
                return;
            }
            if (coordinate > q()) {
                return;
            }
            if (coordinate == segment.Coordinate) {
                return;
            }
            bool done = false;
            Bn cell;
            // For a smaller target, the new position lies before the current one, so the entry is
            // placed first and the old cell is unlinked afterwards.
            if (coordinate < segment.Coordinate) {
                cell = n.I;
                while (cell != null && !done) {
                    double current = ((Segment)cell.a).Coordinate;
                    if (current < coordinate) {
                        cell = n.O(cell);
                    } else if (current != coordinate) {
                        segment.SetCoordinate(coordinate);
                        n.Y(segment, cell);
                        done = true;
                    } else if (((Segment)cell.a).Edge == segment.Edge) {
                        done = true;
                    } else {
                        cell = n.O(cell);
                    }
                }
                // Reset so the second loop looks for the cell holding this segment,
                // starting where the insertion stopped.
                done = false;
                while (cell != null && !done) {
                    if ((Segment)cell.a != segment) {
                        cell = n.O(cell);
                    } else {
                        n.j(cell);
                        done = true;
                    }
                }
                return;
            }
            // For a larger target, the old cell is unlinked first, and the ordered search then
            // continues from that point instead of the head.
            cell = n.I;
            while (cell != null && !done) {
                if ((Segment)cell.a != segment) {
                    cell = n.O(cell);
                } else {
                    n.j(cell);
                    done = true;
                }
            }
            done = false;
            while (cell != null && !done) {
                double current = ((Segment)cell.a).Coordinate;
                if (current < coordinate) {
                    cell = n.O(cell);
                } else if (current != coordinate) {
                    segment.SetCoordinate(coordinate);
                    cell = n.Y(segment, cell);
                    done = true;
                } else if (((Segment)cell.a).Edge == segment.Edge) {
                    done = true;
                } else {
                    cell = n.O(cell);
                }
            }
            // No cell with a larger coordinate remained, so the segment goes to the end.
            if (!done) {
                segment.SetCoordinate(coordinate);
                n.Add(segment);
            }
        }
        /// <summary>
        /// Gives NaN when n is null or n.m is set. Otherwise it reads the coordinate of the Segment
        /// held in n.J; callers must test with double.IsNaN, because NaN never compares equal.
        /// </summary>
        public double FirstSegmentCoordinate {
            get {
                if (n == null || n.m) {
                    return double.NaN;
                }
                Segment segment = (Segment)n.J;
                return segment.Coordinate;
            }
        }
        /// <summary>
        /// Works the same as FirstSegmentCoordinate, but reads the Segment held in n.Y.
        /// </summary>
        public double LastSegmentCoordinate {
            get {
                if (n == null || n.m) {
                    return double.NaN;
                }
                Segment segment = (Segment)n.Y;
                return segment.Coordinate;
            }
        }
        /// <summary>
        /// Gives 0 for a side whose list was never created.
        /// </summary>
        public int GetEstimatedCoordinateCount(bool lowerSide) {
            int index = lowerSide ? 0 : 1;
            if (l[index] == null) {
                return 0;
            }
            return l[index].l;
        }
        /// <summary>
        /// Creates the side's list on first use and appends without sorting or checking for
        /// duplicates; the new entry is returned so the caller can set Node or IsAssigned.
        /// </summary>
        public EstimatedCoordinate AddEstimatedCoordinate(double coordinate, double length, bool lowerSide) {
            int index = lowerSide ? 0 : 1;
            if (l[index] == null) {
                l[index] = new BM();
            }
            EstimatedCoordinate estimate = new EstimatedCoordinate(coordinate, length);
            l[index].Add(estimate);
            return estimate;
        }
        /// <summary>
        /// Checks both sides and removes at most the first exact match from each.
        /// </summary>
        public void RemoveEstimatedCoordinate(double coordinate) {
            for (int index = 0; index < 2; index++) {
                if (l[index] == null) {
                    continue;
                }
                for (Bt cursor = l[index].w(); cursor.I; cursor.X()) {
                    EstimatedCoordinate estimate = (EstimatedCoordinate)cursor.t;
                    if (coordinate == estimate.Coordinate) {
                        l[index].RemoveAt(cursor);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// May return null when nothing was added for that side.
        /// </summary>
        public BM GetEstimatedCoordinates(bool lowerSide) {
            int index = lowerSide ? 0 : 1;
            return l[index];
        }
        /// <summary>
        /// Debug output; an existing list is printed through its own string form in one line.
        /// </summary>
        public void PrintEstimatedCoordinates(bool lowerSide) {
            GM.gT.H<System.IO.TextWriter, string>(BaM.e('κ', 1007), "____DEBUG_printEstCoordsSpaceInfos()", 771, 807);
            int index = lowerSide ? 0 : 1;
            if (l[index] == null) {
                GM.gT.H<System.IO.TextWriter, string>(BaM.e('ʧ', 754), Fd.N<object, object, object>("  no estimated coords[", index, "] available", 'μ', 'Ϸ'), 786, 822);
                return;
            }
            System.IO.TextWriter writer = BaM.e('\u0080', 213);
            object[] parts = new object[4];
            parts[0] = "  estimated coords[";
            parts[1] = index;
            parts[2] = "] = ";
            parts[3] = l[index];
            writer.WriteLine(string.Concat(parts));
        }
        public bool IsMarked {
            get {
                return marked;
            }
            set {
                marked = value;
            }
        }
        /// <summary>
        /// Empties the side's list but keeps it, so later additions reuse the same list.
        /// </summary>
        public void ClearEstimatedCoordinates(bool lowerSide) {
            int index = lowerSide ? 0 : 1;
            if (l[index] != null) {
                l[index].Clear();
            }
        }
        /// <summary>
        /// Accepts a segment from a neighbouring cell only if its Coordinate lies in [u(), w()] and
        /// its extent overlaps (z(), q()) by more than a point. These roles are swapped compared
        /// with AddSegment. Example with z()=0 and q()=10: 10..15 and -5..0 are rejected, while
        /// 8..15 is kept and combined with the bounds.
        /// </summary>
        public void AddCrossingSegment(Segment segment) {
            if (segment.Coordinate < u()) {
                return;
            }
            if (segment.Coordinate > w()) {
                return;
            }
            if (segment.To <= z()) {
                return;
            }
            if (segment.From >= q()) {
                return;
            }
            double from = rF.ur.ux.M(z(), segment.From, 356, 'Ķ');
            double to = BGB.v(q(), segment.To, 760, 767);
            // Setting ownsCrossingSegments only when this cell creates cjf lets
            // ClearCrossingSegments empty only a list the cell made itself.
            if (cjf == null) {
                cjf = new BM();
                cjf.Add(new Segment(segment.Edge, segment.Coordinate, from, to));
                ownsCrossingSegments = true;
                return;
            }
            bool done = false;
            Bn cell = cjf.I;
            // The same ordered insertion as AddSegment: ascending Coordinate, and an entry with
            // the same edge and coordinate is not added twice.
            while (cell != null && !done) {
                double current = ((Segment)cell.a).Coordinate;
                if (current < segment.Coordinate) {
                    cell = cjf.O(cell);
                } else if (current != segment.Coordinate) {
                    cell = cjf.Y(new Segment(segment.Edge, segment.Coordinate, from, to), cell);
                    done = true;
                } else if (((Segment)cell.a).Edge == segment.Edge) {
                    done = true;
                } else {
                    cell = cjf.O(cell);
                }
            }
            if (!done) {
                cjf.Add(new Segment(segment.Edge, segment.Coordinate, from, to));
            }
        }
        /// <summary>
        /// Tells whether a crossing segment of a different edge lies at exactly this coordinate and
        /// covers position, ends included. Example: a segment of edge A at coordinate 4 spanning
        /// 2..6 gives true for position 6 and edge B, but false when edge A is asked. The loop
        /// stops as soon as a larger coordinate appears, which depends on cjf being sorted.
        /// </summary>
        public bool HasCrossingSegment(double position, double coordinate, Bz edge) {
            if (cjf == null) {
                return false;
            }
            bool done = false;
            bool result = false;
            for (Bt cursor = cjf.w(); cursor.I && !done; cursor.X()) {
                Segment segment = (Segment)cursor.t;
                if (segment.Coordinate == coordinate && segment.Edge != edge) {
                    if (position >= segment.From && position <= segment.To) {
                        done = true;
                        result = true;
                    }
                } else if (segment.Coordinate > coordinate) {
                    done = true;
                }
            }
            return result;
        }
        public void ClearCrossingSegments() {
            if (cjf != null && ownsCrossingSegments) {
                cjf.Clear();
            }
        }
        /// <summary>
        /// Counts each strictly larger coordinate in sorted order once; starting last below z()
        /// makes the first entry count. Example: coordinates 1, 3, 3, 5 give 3.
        /// </summary>
        public int CountDistinctCoordinates(Bx providerA, Bx providerB) {
            if (cachedCoordinateCount != -1) {
                return cachedCoordinateCount;
            }
            if (n == null) {
                return 0;
            }
            int count = 0;
            double last = z() - 1d;
            for (Bt cursor = n.w(); cursor.I; cursor.X()) {
                Segment segment = (Segment)cursor.t;
                if (segment.Coordinate > last) {
                    count++;
                    last = segment.Coordinate;
                }
            }
            return count;
        }
        /// <summary>
        /// An estimated coordinate with a length for one side of a cell; Node and IsAssigned are
        /// left to callers to fill in.
        /// </summary>
        internal sealed class EstimatedCoordinate {
            public double Coordinate;
            public double Length;
            public rF Node;
            public bool IsAssigned;
            internal EstimatedCoordinate(double coordinate, double length) {
                Coordinate = coordinate;
                Length = length;
            }
            public override string ToString() {
                object[] parts = new object[4];
                parts[0] = "c=";
                parts[1] = Coordinate;
                parts[2] = "/l=";
                parts[3] = Length;
                return pI.W(parts, 'Ă', 368);
            }
        }
        /// <summary>
        /// One segment of an edge at a fixed Coordinate, spanning From..To along the other axis.
        /// Edge, From and To are readonly, so only Coordinate changes after construction, through
        /// SetCoordinate or the field.
        /// </summary>
        internal sealed class Segment {
            public readonly Bz Edge;
            public double Coordinate;
            public readonly double From;
            public readonly double To;
            public BW data;
            internal Segment(Bz edge, double coordinate, double from, double to) {
                Edge = edge;
                Coordinate = coordinate;
                // The two helper results become To and From; upper is held in a local so both
                // calls see the original arguments.
                double upper = rF.ur.ux.M(from, to, 439, 'ǥ');
                From = BGB.v(from, to, 176, 183);
                To = upper;
            }
            internal void SetCoordinate(double coordinate) {
                Coordinate = coordinate;
            }
            public BW Data {
                get {
                    return this.data;
                }
                set {
                    this.data = value;
                }
            }
            public override string ToString() {
                object[] parts = new object[9];
                parts[0] = "[e=";
                parts[1] = Edge;
                parts[2] = "; coord=";
                parts[3] = Coordinate;
                parts[4] = "; from=";
                parts[5] = From;
                parts[6] = "; to=";
                parts[7] = To;
                parts[8] = "]";
                return pI.W(parts, 'A', 51);
            }
        }
    }
    internal sealed class SegmentDataProvider : Gr {
        private Ga values;
        public SegmentDataProvider() {
            values = new Ga();
        }
        public override bool gI(object a) {
            if (a is BW) {
                return true;
            }
            return false;
        }
        public override object I(object a) {
            return values.gn(a);
        }
        public void Set(BW key, object value) {
            values.u(key, value);
        }
    }
    /// <summary>
    /// Orders Sy objects by a distance to the reference point. Nulls sort before any object, and
    /// two nulls are equal.
    /// </summary>
    internal sealed class DistanceComparer : System.Collections.IComparer {
        private BS reference;
        public DistanceComparer(BS reference) {
            this.reference = reference;
        }
        /// <summary>
        /// Write-only, so one comparer can be pointed at another reference point between sorts.
        /// </summary>
        public BS Reference {
            set {
                reference = value;
            }
        }
        public int Compare(object x, object y) {
            Sy first = (Sy)x;
            Sy second = (Sy)y;
            if (first == null && second == null) {
                return 0;
            }
            if (first == null) {
                return -1;
            }
            if (second == null) {
                return 1;
            }
            double firstDistance;
            // When aa() is false the object is measured on r() against reference.ay, and otherwise
            // on s() against reference.ax; each difference goes through pI.B before the
            // comparison.
            if (!first.aa()) {
                firstDistance = pI.B(first.r() - reference.ay, '=', 78);
            } else {
                firstDistance = pI.B(first.s() - reference.ax, '˘', 683);
            }
            double secondDistance;
            if (!second.aa()) {
                secondDistance = pI.B(second.r() - reference.ay, '¤', 215);
            } else {
                secondDistance = pI.B(second.s() - reference.ax, 'ċ', 376);
            }
            if (firstDistance < secondDistance) {
                return -1;
            }
            if (firstDistance > secondDistance) {
                return 1;
            }
            return 0;
        }
    }
    /// <summary>
    /// Orders edges by the R value stored for the node that e(node) returns for each edge. The
    /// provider must return an FF.sy whose e() is an FF.so, or the casts throw.
    /// </summary>
    internal sealed class OppositeNodeComparer : System.Collections.IComparer {
        private rF node;
        private Bx provider;
        public OppositeNodeComparer(rF node, Bx provider) {
            this.node = node;
            this.provider = provider;
        }
        public int Compare(object x, object y) {
            Bz firstEdge = (Bz)x;
            Bz secondEdge = (Bz)y;
            rF firstNode = firstEdge.e(node);
            rF secondNode = secondEdge.e(node);
            FF.sy firstInfo = (FF.sy)provider.I(firstNode);
            FF.sy secondInfo = (FF.sy)provider.I(secondNode);
            double firstValue = ((FF.so)firstInfo.e()).R;
            double secondValue = ((FF.so)secondInfo.e()).R;
            if (firstValue < secondValue) {
                return -1;
            }
            if (firstValue > secondValue) {
                return 1;
            }
            return 0;
        }
    }
    internal sealed partial class SweepEvent {
        private double position;
        private double from;
        private double to;
        private sbyte type;
        private long id;
        private object data;
        public SweepEvent(double position, double from, double to, sbyte type, long id) {
            this.position = position;
            this.from = from;
            this.to = to;
            this.type = type;
            this.id = id;
            q = new BM();
            n = new BM();
        }
        public override bool Equals(object obj) {
            return obj is SweepEvent && ((SweepEvent)obj).id == id;
        }
        public override int GetHashCode() {
            // Folds the upper 32 bits of id into the lower ones. Example: id 0x1_0000_0002 gives 1
            // ^ 2 = 3.
            return (int)(id ^ (long)((ulong)id >> 32));
        }
        /// <summary>
        /// Adds to q when first is true and to n otherwise; both lists exist from construction, so
        /// no null check is needed.
        /// </summary>
        public void Add(bool first, SweepEvent item) {
            if (first) {
                q.Add(item);
                return;
            }
            n.Add(item);
        }
        public void Add(bool first, Sy item) {
            if (first) {
                q.Add(item);
                return;
            }
            n.Add(item);
        }
        public object Data {
            get {
                return this.data;
            }
            set {
                this.data = value;
            }
        }
        public double Position {
            get {
                return position;
            }
        }
        public double From {
            get {
                return from;
            }
        }
        public double To {
            get {
                return to;
            }
        }
        public sbyte Type {
            get {
                return type;
            }
        }
        public long Id {
            get {
                return id;
            }
        }
        public override string ToString() {
            object[] parts = new object[8];
            // Type 8 prints as OPEN, and any other value prints as CLOSE.
            parts[0] = type == 8 ? "OPEN;" : "CLOSE;";
            parts[1] = position;
            parts[2] = ";[";
            parts[3] = from;
            parts[4] = "..";
            parts[5] = to;
            parts[6] = "];#";
            parts[7] = id;
            return pI.W(parts, 'Ϳ', 781);
        }
    }
    /// <summary>
    /// The same lookup as SegmentDataProvider but keyed by SweepEvent, so matching follows the
    /// id-based Equals and GetHashCode.
    /// </summary>
    internal sealed class SweepEventDataProvider : Gr {
        private Ga values;
        public SweepEventDataProvider() {
            values = new Ga();
        }
        public override bool gI(object a) {
            if (a is SweepEvent) {
                return true;
            }
            return false;
        }
        public override object I(object a) {
            return values.gn(a);
        }
        public void Set(SweepEvent key, object value) {
            values.u(key, value);
        }
    }
    /// <summary>
    /// Counts uses per candidate port of one node; a port stays available until its count reaches
    /// the entry's u value.
    /// </summary>
    internal sealed class NodePortsInfo {
        private readonly rx usageCounts;
        private Gv candidates;
        private NodePortsInfo(Gv candidates) {
            this.candidates = candidates;
            usageCounts = new Ga();
        }
        /// <summary>
        /// Returns the info cached in the map stored under NodePortsInfoKey, or builds one from the
        /// candidates provided under Gv.N. The new info is cached only when that map exists;
        /// without it, each call builds a fresh info with empty counts. Returns null when there is
        /// no provider or no candidates.
        /// </summary>
        public static NodePortsInfo GetInfo(rF node) {
            rz map = (rz)node.I.gJ(NodePortsInfoKey);
            NodePortsInfo info;
            if (map != null) {
                info = (NodePortsInfo)map.I(node);
            } else {
                info = null;
            }
            if (info == null) {
                Bx provider = node.I.gJ(Gv.N);
                if (provider != null) {
                    Gv nodeCandidates = (Gv)provider.I(node);
                    if (nodeCandidates != null) {
                        info = new NodePortsInfo(nodeCandidates);
                        if (map != null) {
                            map.E(node, info);
                        }
                    }
                }
            }
            return info;
        }
        /// <summary>
        /// A port is listed when it has no count yet or its u value is larger than the count.
        /// Example with u = 2: after one IncrementUsage it is still available, and after two it is
        /// not.
        /// </summary>
        public rI AvailablePorts {
            get {
                rv result = new rv();
                if (candidates != null) {
                    rt cursor = candidates.I;
                    while (cursor.R) {
                        Gv.VW entry = (Gv.VW)cursor.o();
                        GU port = entry.p;
                        System.Nullable<int> count = (System.Nullable<int>)usageCounts.gn(port);
                        if (!count.HasValue || entry.u > re.W((System.IConvertible)count)) {
                            result.Add(port);
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// The exact complement of AvailablePorts for each candidate entry: a count exists and has
        /// reached u.
        /// </summary>
        public rI OccupiedPorts {
            get {
                rv result = new rv();
                if (candidates != null) {
                    rt cursor = candidates.I;
                    while (cursor.R) {
                        Gv.VW entry = (Gv.VW)cursor.o();
                        GU port = entry.p;
                        System.Nullable<int> count = (System.Nullable<int>)usageCounts.gn(port);
                        if (count.HasValue && entry.u <= re.W((System.IConvertible)count)) {
                            result.Add(port);
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// The first use stores 1, and each later use stores the previous count plus 1.
        /// </summary>
        public void IncrementUsage(GU port) {
            if (usageCounts.gt(port)) {
                System.Nullable<int> count = (System.Nullable<int>)usageCounts.gn(port);
                usageCounts.u(port, re.W((System.IConvertible)count) + 1);
                return;
            }
            usageCounts.u(port, 1);
        }
        internal static readonly object NodePortsInfoKey = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
    }
}
