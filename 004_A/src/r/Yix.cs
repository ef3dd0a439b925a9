/*
 * Extends KP with three ordered stores. base.K holds qTV segments sorted by ascending coordinate
 * v, T holds clipped copies of segments passed to a(qTV), and the two slots of base.X hold qTf
 * estimate lists picked by a first flag, where true means slot 0. R inserts into K, and the Qk, TP
 * and b overloads remove, find, replace or move entries in K, while a(qTV) fills T and TP(double,
 * double, Yz) queries it. K, T and the X lists are created lazily, so most readers check for null,
 * and c(bool) can return null.
 */
namespace r {
    internal sealed class Yix : KP {
        
        private bool marked;
        
        /// <summary>
        /// Set only when a(qTV) creates T, so EE clears T only when this instance built it.
        /// </summary>
        private bool ownsSpanList;
        
        /// <summary>
        /// -1 means no count is cached; Qk(Yo, Yo) returns any other value without rescanning.
        /// </summary>
        private int cachedCount;
        
        public Yix(double first, double second, double third, double fourth, bool flag) : 
                base(first, second, third, fourth, flag) {
            this.cachedCount = -1;
            // Slot 0 serves first == true and slot 1 serves first == false; each slot's list is
            // created on first use by TP(double, double, bool).
            base.X = new YR[2];
        }
        
        /// <summary>
        /// Adds a segment for edge at coordinate into K and keeps K ordered by v; a coordinate
        /// outside z()..q() is dropped with no effect.
        /// </summary>
        public void R(Yz edge, double coordinate, double from, double to) {
            if ((coordinate < base.z())) {
                return;
            }
            if ((coordinate > base.q())) {
                return;
            }
            // The two helper results replace from and to, and then the ends are clipped: with u()
            // = 0 and w() = 10, a from of -2 becomes 0 and a to of 15 becomes 10.
            double lower = sq.d(from, to, 735, 662);
            to = Vf.d(from, to, 46, 88);
            from = lower;
            if ((from < base.u())) {
                from = base.u();
            }
            if ((to > base.w())) {
                to = base.w();
            }
            Yix.qTV segment;
            // The first segment creates K, so no walk is needed.
            if ((base.K == null)) {
                base.K = new YR();
                segment = new Yix.qTV(edge, coordinate, from, to);
                base.K.Add(segment);
                return;
            }
            bool done = false;
            Ys node = base.K.v;
            // Entries with a smaller v are passed over, and at the first larger v the new segment
            // goes to h with that node. An equal v with the same edge ends the walk with nothing
            // added, so R gives an edge at most one segment per coordinate. An equal v with
            // another edge is passed over, so the new segment follows the existing ones at that
            // coordinate.
            while (((node != null) && !done)) {
                double current = ((Yix.qTV)(node.Y)).v;
                if ((current < coordinate)) {
                    node = base.K.z(node);
                }
                else if ((current != coordinate)) {
                    segment = new Yix.qTV(edge, coordinate, from, to);
                    node = base.K.h(segment, node);
                    done = true;
                }
                else if ((((Yix.qTV)(node.Y)).Q == edge)) {
                    done = true;
                }
                else {
                    node = base.K.z(node);
                }
            }
            // No larger coordinate was met, so the segment belongs at the end.
            if (!done) {
                segment = new Yix.qTV(edge, coordinate, from, to);
                base.K.Add(segment);
            }
        }
        
        /// <summary>
        /// Writes this object and then each segment in K as debug text; nothing is written when K
        /// is missing.
        /// </summary>
        public void V() {
            if ((base.K == null)) {
                return;
            }
            Vf.C(819, 837).WriteLine(YiY.W<object, object>("rp = ", this, '\u03A7', 944));
            YG cursor = base.K.K();
            while (cursor.I) {
                Ki.PV.a<System.IO.TextWriter, string>(Vf.C(635, 525), YiY.W<object, object>(("  reg seg = "), ((Yix.qTV)(cursor.D)), 'ñ', 230), 44, 89);
                cursor.X();
            }
        }
        
        /// <summary>
        /// Returns null when no segment was ever added, so callers must check before iterating.
        /// </summary>
        public YG EC() {
            YG cursor = null;
            if ((base.K != null)) {
                cursor = base.K.K();
            }
            return cursor;
        }
        
        /// <summary>
        /// Removes at most one segment: the first whose v equals coordinate and whose x equals u()
        /// when atLower is true, or whose p equals w() otherwise. The comparisons are exact, so
        /// only ends stored as exactly those bounds match.
        /// </summary>
        public void Qk(double coordinate, bool atLower) {
            if ((base.K != null)) {
                double lower = base.u();
                double upper = base.w();
                bool removed = false;
                YG cursor = base.K.K();
                while ((cursor.I && !removed)) {
                    Yix.qTV segment = ((Yix.qTV)(cursor.D));
                    double current = segment.v;
                    if ((coordinate == current)) {
                        bool touches;
                        if (atLower) {
                            touches = (segment.x == lower);
                        }
                        else {
                            touches = (segment.p == upper);
                        }
                        if (touches) {
                            base.K.RemoveAt(cursor);
                            removed = true;
                        }
                    }
                    cursor.X();
                }
            }
        }
        
        /// <summary>
        /// Works like Qk(double, bool), except the segment must also belong to edge; the first
        /// match is removed and the scan stops.
        /// </summary>
        public void TP(Yz edge, double coordinate, bool atLower) {
            if ((base.K != null)) {
                double lower = base.u();
                double upper = base.w();
                bool removed = false;
                YG cursor = base.K.K();
                while ((cursor.I && !removed)) {
                    Yix.qTV segment = ((Yix.qTV)(cursor.D));
                    bool touches;
                    if (atLower) {
                        touches = (segment.x == lower);
                    }
                    else {
                        touches = (segment.p == upper);
                    }
                    if (((touches && (edge == segment.Q)) 
                                && (coordinate == segment.v))) {
                        base.K.RemoveAt(cursor);
                        removed = true;
                    }
                    cursor.X();
                }
            }
        }
        
        /// <summary>
        /// Matches by reference, since qTV keeps the default equality, and removes at most the
        /// first occurrence.
        /// </summary>
        public void b(Yix.qTV segment) {
            if ((base.K != null)) {
                bool removed = false;
                YG cursor = base.K.K();
                while ((cursor.I && !removed)) {
                    Yix.qTV current = ((Yix.qTV)(cursor.D));
                    if ((current == segment)) {
                        base.K.RemoveAt(cursor);
                        removed = true;
                    }
                    cursor.X();
                }
            }
        }
        
        /// <summary>
        /// Returns the first segment of edge whose x equals u() when atLower is true, or whose p
        /// equals w() otherwise; it returns null when there is none or K is missing.
        /// </summary>
        public Yix.qTV Qk(Yz edge, bool atLower) {
            Yix.qTV result = null;
            if ((base.K != null)) {
                double lower = base.u();
                double upper = base.w();
                bool found = false;
                YG cursor = base.K.K();
                while ((cursor.I && !found)) {
                    Yix.qTV segment = ((Yix.qTV)(cursor.D));
                    bool touches;
                    if (atLower) {
                        touches = (segment.x == lower);
                    }
                    else {
                        touches = (segment.p == upper);
                    }
                    if ((touches && (edge == segment.Q))) {
                        result = segment;
                        found = true;
                    }
                    cursor.X();
                }
            }
            return result;
        }
        
        /// <summary>
        /// The scan does not stop at a match, so the last segment of edge in K order is returned,
        /// one with the highest v among its matches; null means there is none.
        /// </summary>
        public Yix.qTV a(Yz edge) {
            Yix.qTV result = null;
            if ((base.K != null)) {
                double lower = base.u();
                double upper = base.w();
                YG cursor = base.K.K();
                while (cursor.I) {
                    Yix.qTV segment = ((Yix.qTV)(cursor.D));
                    if ((edge == segment.Q)) {
                        result = segment;
                    }
                    cursor.X();
                }
            }
            return result;
        }
        
        /// <summary>
        /// Replaces segment with a new qTV of the same edge and v whose span is rebuilt from source
        /// and target. Their T values are used when base.wm is true and their be values otherwise,
        /// combined with u() and w() through the helpers. Only the list node is repointed, so the
        /// old object is left unchanged and the order by v holds; if segment is not in K, nothing
        /// changes.
        /// </summary>
        public void TP(Yix.qTV segment, YN source, YN target) {
            double from;
            double to;
            if ((base.K != null)) {
                if (base.wm) {
                    from = sq.d(source.T, target.T, 268, 325);
                    to = Vf.d(source.T, target.T, 451, 437);
                }
                else {
                    from = sq.d(source.be, target.be, 456, 385);
                    to = Vf.d(source.be, target.be, 647, 753);
                }
                from = Vf.d(from, base.u(), 156, 234);
                to = sq.d(to, base.w(), 999, 942);
                Yix.qTV replacement = new Yix.qTV(segment.Q, segment.v, from, to);
                bool replaced = false;
                Ys node = base.K.v;
                while (((node != null) && !replaced)) {
                    if ((node.Y != segment)) {
                        node = base.K.z(node);
                    }
                    else {
                        node.Y = replacement;
                        replaced = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves segment to coordinate while keeping K ordered by v. Nothing happens when K is
        /// missing, when coordinate lies outside z()..q(), or when it already equals the segment's
        /// v.
        /// </summary>
        public void Qk(Yix.qTV segment, double coordinate) {
            if ((base.K == null)) {
                return;
            }
            if ((coordinate < base.z())) {
                return;
            }
            if ((coordinate > base.q())) {
                return;
            }
            if ((coordinate == segment.v)) {
                return;
            }
            bool found = false;
            // When moving down, the insert point lies ahead of the old entry, so the insert point
            // is found first and the scan then continues on to the old entry.
            if ((coordinate < segment.v)) {
                Ys node = base.K.v;
                while (((node != null) && !found)) {
                    double current = ((Yix.qTV)(node.Y)).v;
                    if ((current < coordinate)) {
                        node = base.K.z(node);
                    }
                    else if ((current != coordinate)) {
                        // Setting v through l just before h links the segment in keeps the stored
                        // coordinate in step with its new place in the order.
                        segment.l(coordinate);
                        base.K.h(segment, node);
                        found = true;
                    }
                    else if ((((Yix.qTV)(node.Y)).Q == segment.Q)) {
                        found = true;
                    }
                    else {
                        node = base.K.z(node);
                    }
                }
                // Resumes from the insert point to the segment's old entry, found by reference.
                found = false;
                while (((node != null) && !found)) {
                    Yix.qTV other = ((Yix.qTV)(node.Y));
                    if ((other != segment)) {
                        node = base.K.z(node);
                    }
                    else {
                        base.K.GB(node);
                        found = true;
                    }
                }
                return;
            }
            // When moving up, the old entry comes first in K, so it is removed by reference first
            // and the search for the new place continues from there.
            Ys position = base.K.v;
            while (((position != null) && !found)) {
                Yix.qTV other = ((Yix.qTV)(position.Y));
                if ((other != segment)) {
                    position = base.K.z(position);
                }
                else {
                    base.K.GB(position);
                    found = true;
                }
            }
            found = false;
            while (((position != null) && !found)) {
                double current = ((Yix.qTV)(position.Y)).v;
                if ((current < coordinate)) {
                    position = base.K.z(position);
                }
                else if ((current != coordinate)) {
                    segment.l(coordinate);
                    position = base.K.h(segment, position);
                    found = true;
                }
                else if ((((Yix.qTV)(position.Y)).Q == segment.Q)) {
                    found = true;
                }
                else {
                    position = base.K.z(position);
                }
            }
            // No entry has a larger v, so the moved segment goes to the end with its new v.
            if (!found) {
                segment.l(coordinate);
                base.K.Add(segment);
            }
        }
        
        /// <summary>
        /// NaN means no segment coordinate is available, and NaN never compares equal to anything,
        /// so callers must test the result with double.IsNaN.
        /// </summary>
        public double c() {
            if ((base.K == null)) {
                return double.NaN;
            }
            if (base.K.W) {
                return double.NaN;
            }
            Yix.qTV segment = ((Yix.qTV)(base.K.j));
            return segment.v;
        }
        
        /// <summary>
        /// Follows the same NaN rule as c(), but reads v from K.Y instead of K.j.
        /// </summary>
        public double f() {
            if ((base.K == null)) {
                return double.NaN;
            }
            if (base.K.W) {
                return double.NaN;
            }
            Yix.qTV segment = ((Yix.qTV)(base.K.Y));
            return segment.v;
        }
        
        /// <summary>
        /// Returns y of the chosen estimate list, or 0 when that list was never created.
        /// </summary>
        public int d(bool first) {
            int index;
            if (!first) {
                index = 1;
            }
            else {
                index = 0;
            }
            if ((base.X[index] == null)) {
                return 0;
            }
            return base.X[index].y;
        }
        
        /// <summary>
        /// Creates the slot's list on first use and appends a new qTf, which is returned so the
        /// caller can fill P and I.
        /// </summary>
        public Yix.qTf TP(double coordinate, double length, bool first) {
            int index;
            if (!first) {
                index = 1;
            }
            else {
                index = 0;
            }
            if ((base.X[index] == null)) {
                base.X[index] = new YR();
            }
            Yix.qTf estimate = new Yix.qTf(coordinate, length);
            base.X[index].Add(estimate);
            return estimate;
        }
        
        /// <summary>
        /// In each of the two slots, removes only the first estimate whose g equals coordinate
        /// exactly, so at most two estimates go per call.
        /// </summary>
        public void a(double coordinate) {
            YG cursor;
            for (int index = 0; (index < 2); index = (index + 1)) {
                if ((base.X[index] != null)) {
                    cursor = base.X[index].K();
                    while (cursor.I) {
                        Yix.qTf estimate = ((Yix.qTf)(cursor.D));
                        if ((coordinate == estimate.g)) {
                            base.X[index].RemoveAt(cursor);
                            break;
                        }
                        cursor.X();
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the list itself, or null, without creating it.
        /// </summary>
        public YR c(bool first) {
            int index;
            if (!first) {
                index = 1;
            }
            else {
                index = 0;
            }
            return base.X[index];
        }
        
        /// <summary>
        /// Writes a debug line saying either that the chosen slot has no estimates or what the list
        /// holds.
        /// </summary>
        public void a(bool first) {
            Ki.PV.a<System.IO.TextWriter, string>(Vf.C(668, 746), "____DEBUG_printEstCoordsSpaceInfos()", 937, 988);
            int index;
            if (!first) {
                index = 1;
            }
            else {
                index = 0;
            }
            if ((base.X[index] == null)) {
                Ki.PV.a<System.IO.TextWriter, string>(Vf.C(944, 966), YiC.i<object, object, object>(("  no estimated coords["), index, "] available", '\u0319', 834), 923, 1006);
            }
            else {
                Vf.C(192, 182).WriteLine((("  estimated coords[" + index) 
                                + ("] = " + base.X[index])));
            }
        }
        
        public bool d() {
            return this.marked;
        }
        
        public void e(bool value) {
            this.marked = value;
        }
        
        /// <summary>
        /// Empties the chosen list but leaves the slot pointing at the same list, so c(bool) still
        /// returns it afterwards.
        /// </summary>
        public void b(bool first) {
            int index;
            if (!first) {
                index = 1;
            }
            else {
                index = 0;
            }
            if ((base.X[index] != null)) {
                base.X[index].Clear();
            }
        }
        
        /// <summary>
        /// Stores a clipped copy of segment in T, kept in ascending v. Unlike R, this checks v
        /// against u()..w() and the span against z()..q(), and a span that only touches a bound,
        /// such as p equal to z(), is rejected.
        /// </summary>
        public void a(Yix.qTV segment) {
            if ((segment.v < base.u())) {
                return;
            }
            if ((segment.v > base.w())) {
                return;
            }
            if ((segment.p <= z())) {
                return;
            }
            if ((segment.x >= q())) {
                return;
            }
            // The copy's span is built from z(), q() and the segment's own ends through the
            // helpers. The segment itself is never stored, so later changes to its v do not reach
            // T.
            double from = Vf.d(z(), segment.x, 161, 215);
            double to = sq.d(q(), segment.p, 102, 47);
            Yix.qTV copy = null;
            // Only the instance that creates T marks itself as owner, which is what lets EE clear
            // T.
            if ((T == null)) {
                T = new YR();
                copy = new Yix.qTV(segment.Q, segment.v, from, to);
                T.Add(copy);
                this.ownsSpanList = true;
                return;
            }
            bool done = false;
            Ys node = T.v;
            // Smaller v values and other edges at the same v are passed over, and the copy goes to
            // h at the first larger v. The same edge at the same v means a copy is already
            // present, so nothing is added.
            while (((node != null) && !done)) {
                double current = ((Yix.qTV)(node.Y)).v;
                if ((current != segment.v)) {
                    if ((current > segment.v)) {
                        copy = new Yix.qTV(segment.Q, segment.v, from, to);
                        node = T.h(copy, node);
                        done = true;
                        break;
                    }
                    node = T.z(node);
                    continue;
                }
                Yz edge = ((Yix.qTV)(node.Y)).Q;
                if ((edge == segment.Q)) {
                    done = true;
                    break;
                }
                node = T.z(node);
            }
            if (!done) {
                copy = new Yix.qTV(segment.Q, segment.v, from, to);
                T.Add(copy);
            }
        }
        
        /// <summary>
        /// Returns true when T holds a segment at exactly coordinate, from an edge other than edge,
        /// whose span covers position inclusively; because T is sorted by v, the scan stops at the
        /// first larger v. With one entry v = 5, x = 2, p = 4 from edge B, position 3 at coordinate
        /// 5 gives true for edge A and false for edge B, and position 4.5 gives false.
        /// </summary>
        public bool TP(double position, double coordinate, Yz edge) {
            if ((T == null)) {
                return false;
            }
            bool stop = false;
            bool covered = false;
            YG cursor = T.K();
            while ((cursor.I && !stop)) {
                Yix.qTV segment = ((Yix.qTV)(cursor.D));
                if (((segment.v == coordinate) 
                            && (segment.Q != edge))) {
                    if (((position >= segment.x) 
                                && (position <= segment.p))) {
                        stop = true;
                        covered = true;
                    }
                }
                else {
                    if ((segment.v > coordinate)) {
                        stop = true;
                    }
                }
                cursor.X();
            }
            return covered;
        }
        
        /// <summary>
        /// Leaves untouched a T that this instance did not create.
        /// </summary>
        public void EE() {
            if ((this.ownsSpanList && (T != null))) {
                T.Clear();
            }
        }
        
        /// <summary>
        /// Counts distinct coordinates in K. Because K is ascending, each rise in v is a new value,
        /// and starting last at z() - 1 lets a first entry at z() or above count. Coordinates 1, 1,
        /// 3 give 2, and an empty or missing K gives 0.
        /// </summary>
        public int Qk(Yo first, Yo second) {
            if ((this.cachedCount != -1)) {
                return this.cachedCount;
            }
            int count = 0;
            double last = (z() - 1);
            if ((base.K == null)) {
                return count;
            }
            YG cursor = K.K();
            while (cursor.I) {
                Yix.qTV segment = ((Yix.qTV)(cursor.D));
                if ((segment.v > last)) {
                    count = (count + 1);
                    last = segment.v;
                }
                cursor.X();
            }
            return count;
        }
        
        internal sealed class qTf {
            
            public double g;
            
            public double V;
            
            public tK P;
            
            public bool I;
            
            internal qTf(double coordinate, double length) {
                this.g = coordinate;
                this.V = length;
            }
            
            public override string ToString() {
                return Vf.L(new object[] {"c=", this.g, "/l=", this.V}, 987, 941);
            }
        }
        
        /// <summary>
        /// A segment of edge Q at coordinate v that spans x to p. v can change through l so the
        /// segment can move within K, while Q, x and p are fixed at construction and cex carries an
        /// attached Yf.
        /// </summary>
        internal sealed class qTV {
            
            public readonly Yz Q;
            
            public double v;
            
            public readonly double x;
            
            public readonly double p;

            public Yf cex;
            
            internal qTV(Yz edge, double coordinate, double from, double to) {
                this.Q = edge;
                this.v = coordinate;
                double upper = Vf.d(from, to, 312, 334);
                this.x = sq.d(from, to, 572, 629);
                this.p = upper;
            }
            
            internal void l(double coordinate) {
                this.v = coordinate;
            }
            
            public Yf a() {
                return this.cex;
            }
            
            public void a(Yf value) {
                this.cex = value;
            }
            
            public override string ToString() {
                return Vf.L(new object[] {
                        "[e=", 
                        this.Q, 
                        "; coord=", 
                        this.v, 
                        "; from=", 
                        this.x, 
                        "; to=", 
                        this.p, 
                        "]"}, 633, 527);
            }
            
            /// <summary>
            /// The loop begins at a state taken from startTable. Case 2 concatenates parts only
            /// when (key ^ seed) - 5 equals counter, and case 3 sets result to null; both move to
            /// case 1, which increments counter, and case 4 returns result.
            /// </summary>
            internal static string L(string[] parts, short seed, int key) {
                byte[] stateTable = iV.DP.hE;
                int[] startTable = YwP.L;
                byte[] stepTable = Nx.hL;
                string result = null;
                int counter = 0;
                int state = (startTable[78] - 4201);
                while (true) {
                    switch (state) {
                        case 0:
                            state = (((((key ^ seed) - 5) ^ counter) == 0) ? 2 : 3);
                            break;
                        case 1:
                            counter = (counter + 1);
                            state = ((((seed * seed) + seed) % 2) == 0) ? (stepTable[247] - stepTable[262]) : 7;
                            break;
                        case 2:
                            result = string.Concat(parts);
                            state = 1;
                            break;
                        case 3:
                            result = null;
                            state = 1;
                            break;
                        case 4:
                            return result;
                        case 5:
                        case 6:
                            counter = 0;
                            state = (startTable[78] - 4201);
                            break;
                        case 7:
                        case 8:
                        case 9:
                        case 11:
                            state = 0;
                            break;
                        default:
                            state = stateTable[44];
                            break;
                    }
                }
            }
        }
    }
}
