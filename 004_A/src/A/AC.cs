/*
 * Static helpers on MKC turn an edge's source or target information from the graph into single end
 * descriptors and keep the two ends of one edge on different sides. DKC orders edges around a
 * reference node, putting edges whose segment is flagged D and constrained to one side first. JKC
 * is a segment between two points, and its vertical flag picks which coordinate counts as the main
 * axis. UKC adds per-segment state: a list of HKC points kept sorted by coordinate, forward and
 * backward neighbour lists whose back-references L updates, and cached range values. MKC.P(FZE,
 * ABE, DES, DES) expects the lists to hold end descriptors built by the other MKC.P overload.
 */
namespace A {
    /// <summary>
    /// Holds only static methods; the private constructor means it is never instantiated.
    /// </summary>
    internal sealed class MKC {
        //Constructors
        private MKC() {}
        //Methods
        public static DES S(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge, bool source) {
            // Looks up the provider registered under EHE.V for the source end or EHE.I for the
            // target end. Returns null when the graph has no such provider, and otherwise returns
            // PAC.S applied to the provider's value for the edge.
            object key;
            OBE provider;
            DES result;
            if (source) {
                key = EHE.V;
                }
            else {
                key = EHE.I;
                }
            provider = graph.RE(key);
            result = null;
            if (provider != null) {
                result = PAC.S(provider.Q(edge));
                }
            return result;
            }
        /// <summary>
        /// Same lookup as S, but a non-null result is wrapped in a new IES built from it. Callers
        /// can then pass the result to the four-argument P and have that list cleared and refilled.
        /// </summary>
        public static DES P(zaldaNia.jalsaTro.Algorithms.Graph graph, ABE edge, bool source) {
            object key;
            OBE provider;
            DES result;
            if (source) {
                key = EHE.V;
                }
            else {
                key = EHE.I;
                }
            provider = graph.RE(key);
            result = null;
            if (provider != null) {
                result = PAC.S(provider.Q(edge));
                if (result != null) {
                    result = new IES(result);
                    }
                }
            return result;
            }
        /// <summary>
        /// Reduces each list to one end descriptor, taking the first entry or, for an empty list,
        /// an end on side MME.I. If both ends share a side, that side is taken from one of them. A
        /// list passed as null is replaced by a local one, and the result stays in that local list.
        /// Nothing happens unless edge.BE is set.
        /// </summary>
        public static void P(FZE graph, ABE edge, DES sourceList, DES targetList) {
            EHE sourceEnd, targetEnd;
            bool[] sourceSides;
            bool[] targetSides;
            int index, other;
            if (!edge.BE) {
                return ;
                }
            if (sourceList == null) {
                sourceList = new IES(1);
                }
            if (!sourceList.G) {
                sourceEnd = (EHE)sourceList.HE().Z();
                }
            else {
                sourceEnd = EHE.NE(MME.I);
                }
            if (targetList == null) {
                targetList = new IES(1);
                }
            if (!targetList.G) {
                targetEnd = (EHE)targetList.HE().Z();
                }
            else {
                targetEnd = EHE.NE(MME.I);
                }
            // Side masks become four flags in the cyclic order of bits 1, 4, 2 and 8. This lets a
            // neighbouring side be found by stepping the index.
            if (MKC.SharesSide(sourceEnd, targetEnd)) {
                sourceSides = MKC.ToSides((int)sourceEnd.J);
                targetSides = MKC.ToSides((int)targetEnd.J);
                // The end with strictly more sides gives up the shared ones; on a tie the target
                // gives them up. Example: source mask 5 gives [T,T,F,F] and target mask 1 gives
                // [T,F,F,F]. Source has 2 > 1, so it loses index 0 and ends as mask 4, while the
                // target keeps mask 1.
                if (MKC.CountSides(sourceSides) > MKC.CountSides(targetSides)) {
                    for (index = 0; index < targetSides.Length; index++) {
                        if (sourceSides[index] && targetSides[index]) {
                            sourceSides[index] = false;
                            }
                        }
                    if (MKC.CountSides(sourceSides) == 0) {
                        for (index = 0; index < targetSides.Length; index++) {
                            if (!targetSides[index]) {
                                continue;
                                }
                            // The source lost every side, so it takes the side just before the
                            // target's first side and the target gives that side up. Example: a
                            // target with only index 0 makes the source take index 3, which is bit
                            // 8.
                            other = (targetSides.Length + index - 1) % targetSides.Length;
                            sourceSides[other] = true;
                            targetSides[other] = false;
                            break;
                            }
                        }
                    }
                else {
                    for (index = 0; index < sourceSides.Length; index++) {
                        if (sourceSides[index] && targetSides[index]) {
                            targetSides[index] = false;
                            }
                        }
                    if (MKC.CountSides(targetSides) == 0) {
                        for (index = 0; index < sourceSides.Length; index++) {
                            if (!sourceSides[index]) {
                                continue;
                                }
                            // The target lost every side, so it takes the side after the source's
                            // first side. Example: both masks 1 (a tie) empty the target. Index 0
                            // + 1 = 1 then gives the target bit 4 and leaves the source at mask 1.
                            other = (index + 1) % sourceSides.Length;
                            targetSides[other] = true;
                            sourceSides[other] = false;
                            break;
                            }
                        }
                    }
                sourceEnd = MKC.WithSides(sourceEnd, MKC.ToMask(sourceSides));
                targetEnd = MKC.WithSides(targetEnd, MKC.ToMask(targetSides));
                }
            // Each list always ends up with exactly one descriptor, even if it held several
            // before.
            sourceList.Clear();
            sourceList.M(sourceEnd);
            targetList.Clear();
            targetList.M(targetEnd);
            }
        /// <summary>
        /// Reverses ToSides: index 0, 1, 2 and 3 map to bits 1, 4, 2 and 8. Bits other than these
        /// four are lost in a round trip.
        /// </summary>
        private static int ToMask(bool[] sides) {
            int mask;
            mask = 0;
            if (sides[0]) {
                mask |= 1;
                }
            if (sides[1]) {
                mask |= 4;
                }
            if (sides[2]) {
                mask |= 2;
                }
            if (sides[3]) {
                mask |= 8;
                }
            return mask;
            }
        private static bool[] ToSides(int mask) {
            bool[] sides;
            sides = new bool[4];
            if ((mask & 1) != 0) {
                sides[0] = true;
                }
            if ((mask & 4) != 0) {
                sides[1] = true;
                }
            if ((mask & 2) != 0) {
                sides[2] = true;
                }
            if ((mask & 8) != 0) {
                sides[3] = true;
                }
            return sides;
            }
        private static int CountSides(bool[] sides) {
            int count, index;
            count = 0;
            for (index = 0; index < sides.Length; index++) {
                if (sides[index]) {
                    count++;
                    }
                }
            return count;
            }
        /// <summary>
        /// True when both ends have at least one of the four side flags MME.S, L, P or T in common.
        /// </summary>
        private static bool SharesSide(EHE first, EHE second) {
            if (first.D(MME.S) && second.D(MME.S)) {
                return true;
                }
            if (first.D(MME.L) && second.D(MME.L)) {
                return true;
                }
            if (first.D(MME.P) && second.D(MME.P)) {
                return true;
                }
            if (first.D(MME.T) && second.D(MME.T)) {
                return true;
                }
            return false;
            }
        /// <summary>
        /// Builds a new end with the given side mask and the same BE flag. The U and O values are
        /// copied only when H is set.
        /// </summary>
        private static EHE WithSides(EHE end, int mask) {
            if (end.H) {
                return EHE.NE(end.U, end.O, (MME)mask, end.BE);
                }
            else {
                return EHE.NE((MME)mask, end.BE);
                }
            }
        /// <summary>
        /// Appends one end descriptor for the edge's source (atSource) or target, built from the
        /// matching RHE segment. Returns the list unchanged when there is no segment, which is null
        /// if null was passed. Otherwise a new list is created on demand.
        /// </summary>
        public static DES P(FZE graph, ABE edge, DES list, bool atSource) {
            RHE segment;
            RY point;
            EHE end;
            segment = !atSource ? RHE.NE(graph, edge) : RHE.CE(graph, edge);
            if (segment != null) {
                end = EHE.NE(segment);
                // When the segment is flagged D, the end is pinned to the actual source or target
                // point from graph.ZC, keeping the side mask J.
                if (segment.D) {
                    if (atSource) {
                        point = graph.ZC(edge).I;
                        }
                    else {
                        point = graph.ZC(edge).Z;
                        }
                    end = EHE.NE(point.S, point.P, end.J);
                    }
                if (list == null) {
                    list = new IES(1);
                    }
                list.M(end);
                }
            return list;
            }
        }
    /// <summary>
    /// Compares edges by a score around referenceNode, and lower scores sort first. A segment
    /// flagged D adds -8, and a side mask with exactly one bit set (1, 2, 4 or 8) adds -4. Example:
    /// a D segment with mask 2 scores -12 and sorts before a plain mask-3 segment, which scores 0.
    /// </summary>
    internal class DKC : System.Collections.IComparer {
        //Variables
        private const int DirectedWeight = -8;
        /// <summary>
        /// Scores are negative so that the preferred edges come first in an ascending sort.
        /// </summary>
        private const int SingleSideWeight = -4;
        private const int NoWeight = 0;
        /// <summary>
        /// graph supplies the RHE segments; referenceNode picks which end of each edge is examined
        /// and can be changed by S.
        /// </summary>
        private FZE graph;
        private KSE referenceNode;
        //Constructors
        public DKC(FZE graph, KSE node) {
            this.graph = graph;
            referenceNode = node;
            }
        //Methods
        public virtual int Compare(System.Object o1, System.Object o2) {
            // An edge whose O is the reference node uses RHE.CE, and any other edge uses RHE.NE,
            // matching the atSource choice in MKC.P. A missing segment scores 0.
            ABE first;
            ABE second;
            RHE firstSegment, secondSegment;
            int firstValue, secondValue;
            firstValue = 0;
            secondValue = 0;
            first = (ABE)o1;
            second = (ABE)o2;
            if (referenceNode == first.O) {
                firstSegment = RHE.CE(graph, first);
                }
            else {
                firstSegment = RHE.NE(graph, first);
                }
            if (referenceNode == second.O) {
                secondSegment = RHE.CE(graph, second);
                }
            else {
                secondSegment = RHE.NE(graph, second);
                }
            if ((firstSegment != null) && (firstSegment.D)) {
                firstValue = DirectedWeight;
                }
            firstValue += Weight(firstSegment);
            if ((secondSegment != null) && (secondSegment.D)) {
                secondValue = DirectedWeight;
                }
            secondValue += Weight(secondSegment);
            // Equal scores return 0, so the order among equally scored edges depends on the sort
            // used.
            if (firstValue < secondValue) {
                return -1;
                }
            if (firstValue > secondValue) {
                return 1;
                }
            return 0;
            }
        private int Weight(RHE segment) {
            int weight;
            weight = NoWeight;
            if (segment != null) {
                // Any J other than 1, 2, 4 or 8, including values above 8 such as 9, scores
                // nothing.
                switch (segment.J) {
                    case 1 :
                    case 2 :
                    case 4 :
                    case 8 :
                        weight = SingleSideWeight;
                        break;
                    case 0 :
                    case 3 :
                    case 5 :
                    case 6 :
                    case 7 :
                        weight = NoWeight;
                        break;
                    default :
                        weight = NoWeight;
                        break;
                    }
                }
            return weight;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void S(KSE node) {
            // Lets one comparer instance be reused for another node without rebuilding it.
            referenceNode = node;
            }
        }
    /// <summary>
    /// A straight segment from car to P. The vertical flag cas decides which point component is the
    /// main axis read by H, W and BE, and which is the cross axis read by U, EE and SE.
    /// </summary>
    internal class JKC {
        //Variables
        public RY car;
        public RY P;
        /// <summary>
        /// Two end objects, set together by S and read back by D and J; both are null until S is
        /// called.
        /// </summary>
        private ZFC[] ends;
        protected bool cas;
        private bool marked;
        internal bool K = false;
        /// <summary>
        /// F and V start at the largest and smallest float values; nothing in this class updates
        /// them.
        /// </summary>
        internal float F = System.Single.MaxValue;
        internal float V = System.Single.MinValue;
        //Constructors
        public JKC(double startX, double startY, double endX, double endY, bool vertical) {
            this.car = new RY(startX, startY);
            this.P = new RY(endX, endY);
            this.ends = new ZFC[2];
            this.cas = vertical;
            }
        //Methods
        public virtual void S(ZFC first, ZFC second) {
            this.ends[0] = first;
            this.ends[1] = second;
            }
        public virtual void M() {
            this.marked = true;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual ZFC D() {
            return this.ends[0];
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual ZFC J() {
            return this.ends[1];
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double H() {
            // Length along the main axis as end minus start, so it is negative when the end lies
            // before the start. Example: cas false, car.P = 5 and P.P = 9 gives 4.
            return this.cas ? P.S - car.S : P.P - car.P;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double U() {
            return this.cas ? P.P - car.P : P.S - car.S;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double O() {
            // O and G are the midpoints of the S and P components and do not depend on cas.
            return (car.S + P.S) / 2;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double G() {
            return (car.P + P.P) / 2;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double W() {
            // W and BE are the start and end coordinates on the main axis. UKC uses them as the
            // accepted range for points.
            return this.cas ? car.S : car.P;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double BE() {
            return this.cas ? P.S : P.P;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double EE() {
            // EE and SE are the start and end on the cross axis; the flipped test picks the
            // component opposite to W and BE.
            return !this.cas ? car.S : car.P;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double SE() {
            return !this.cas ? P.S : P.P;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual bool CE() {
            return this.cas;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual bool NE() {
            return this.marked;
            }
        public override System.String ToString() {
            // Prints "vertical" when cas is true and "horizontal" otherwise, followed by both
            // points.
            return "[" + (!this.cas ? "horizontal" : "vertical") + ";" + "(" + car + ")" + "(" + P + ")" + "]";
            }
        }
    /// <summary>
    /// Adds to a segment a coordinate-sorted list cau of HKC points, two neighbour lists (cav
    /// forward, caw backward) and cached values.
    /// </summary>
    internal class UKC : JKC {
        //Variables
        private int level;
        /// <summary>
        /// Created lazily by the first point insertion and never reset to null, even when all
        /// points are removed.
        /// </summary>
        protected MBE cau;
        /// <summary>
        /// cav and caw are created by the constructor, so neighbour methods can use them without
        /// null checks.
        /// </summary>
        public MBE cav;
        public MBE caw;
        protected bool cax;
        protected double cay = 0;
        protected double caz = 0;
        protected double cba = 0;
        protected double cbb = 0;
        public MBE cbc;
        public MBE cbd;
        //Constructors
        public UKC(double startX, double startY, double endX, double endY, bool vertical) : base(startX, startY, endX, endY, vertical) {
            this.cav = new MBE();
            this.caw = new MBE();
            }
        //Methods
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual bool F() {
            return cax;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void K(bool value) {
            cax = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double I() {
            return cay;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void P(double value) {
            cay = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double PE() {
            return caz;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void L(double value) {
            caz = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void S(MBE value) {
            cbc = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void P(MBE value) {
            cbd = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double LE() {
            return cba;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void T(double value) {
            cba = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual double TE() {
            return cbb;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void R(double value) {
            cbb = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int V() {
            return level;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void S(int value) {
            level = value;
            }
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual MBE Q() {
            return cau;
            }
        public virtual bool Z() {
            // Reports only whether cau was ever created, not whether it still holds points.
            return cau != null ? true : false;
            }
        public virtual void S(bool forward, MBE segments) {
            if (forward) {
                // Adds the given segments to the forward or backward list through that list's BS
                // call.
                this.cav.BS(segments);
                }
            else {
                this.caw.BS(segments);
                }
            }
        public virtual void P(bool forward, UKC segment) {
            if (forward) {
                this.cav.M(segment);
                }
            else {
                this.caw.M(segment);
                }
            }
        public virtual void S(bool forward, UKC segment) {
            // Removes only the first matching entry. The cursor advances only when there is no
            // match, and the loop stops right after a removal.
            MBE list = (forward) ? this.cav : this.caw;
            JU cursor;
            for (cursor = list.JE(); cursor.O; ) {
                if (segment == cursor.SE) {
                    list.DE(cursor);
                    break;
                    }
                else {
                    cursor.G();
                    }
                }
            }
        public virtual void V(bool forward) {
            MBE list = (forward) ? this.cav : this.caw;
            list.Clear();
            }
        public virtual void L(bool forward, UKC replacement) {
            // Does not touch this segment's own lists. Each neighbour in the chosen direction has
            // its opposite-direction list updated, replacing or removing references to this
            // segment. The caller clears or swaps this segment's own lists.
            MBE list = (forward) ? this.cav : this.caw;
            JU cursor;
            if (replacement != null) {
                for (cursor = list.JE(); cursor.O; cursor.G()) {
                    UKC neighbor = (UKC)cursor.SE;
                    // A forward neighbour refers back to this segment from its backward list caw,
                    // and the reverse holds for a backward neighbour.
                    MBE neighborList = (forward) ? neighbor.caw : neighbor.cav;
                    QEE cell;
                    for (cell = neighborList.LE; cell != null; cell = neighborList.RE(cell)) {
                        if (this == (UKC)cell.K) {
                            neighborList.IE(cell, replacement);
                            }
                        }
                    }
                }
            else {
                // A null replacement means every back-reference to this segment is deleted instead
                // of redirected.
                for (cursor = list.JE(); cursor.O; cursor.G()) {
                    UKC neighbor = (UKC)cursor.SE;
                    MBE neighborList = (forward) ? neighbor.caw : neighbor.cav;
                    JU inner;
                    for (inner = neighborList.JE(); inner.O; inner.G()) {
                        if (this == (UKC)inner.SE) {
                            neighborList.DE(inner);
                            }
                        }
                    }
                }
            }
        public virtual void S(ABE edge, double coordinate, sbyte side, bool sourceEnd) {
            // Points outside [W, BE] are ignored, so if W exceeds BE nothing is accepted. Inside
            // the range the point goes before the first entry with a strictly greater coordinate.
            // Example: points at 1, 3, 3 and 5 receive a new 3 just before the 5. No duplicate
            // check is made.
            if (coordinate < this.W()) {
                return ;
                }
            if (coordinate > this.BE()) {
                return ;
                }
            HKC point;
            bool inserted = false;
            if (cau != null) {
                QEE cell;
                for (cell = cau.LE; cell != null; cell = cau.RE(cell)) {
                    double existing = ((HKC)cell.K).P;
                    if (existing > coordinate) {
                        point = new HKC(edge, coordinate, side, sourceEnd);
                        cau.J(point, cell);
                        inserted = true;
                        break;
                        }
                    }
                }
            else {
                cau = new MBE();
                point = new HKC(edge, coordinate, side, sourceEnd);
                cau.M(point);
                inserted = true;
                }
            // Reached when every existing coordinate is less than or equal to the new one, or when
            // the list is empty, so the point is appended.
            if (!inserted) {
                point = new HKC(edge, coordinate, side, sourceEnd);
                cau.M(point);
                }
            }
        public virtual void P(HKC point) {
            // Same range rule and sorted placement as the four-argument S, but an existing point
            // is reused instead of creating a new one.
            if (point.P < this.W()) {
                return ;
                }
            if (point.P > this.BE()) {
                return ;
                }
            if (cau != null) {
                bool handled = false;
                QEE cell;
                for (cell = cau.LE; cell != null; ) {
                    double existing = ((HKC)cell.K).P;
                    if (existing < point.P) {
                        cell = cau.RE(cell);
                        continue;
                        }
                    if (existing > point.P) {
                        cau.J(point, cell);
                        handled = true;
                        break;
                        }
                    HKC other = (HKC)cell.K;
                    // A point with the same edge and sourceEnd at an equal coordinate counts as
                    // already present and is not added again; the side L is not compared. Other
                    // points at that coordinate are stepped over, so the new one lands after them.
                    if (other.S == point.S && other.T == point.T) {
                        handled = true;
                        break;
                        }
                    cell = cau.RE(cell);
                    }
                if (!handled) {
                    cau.M(point);
                    }
                }
            else {
                cau = new MBE();
                cau.M(point);
                }
            }
        public virtual void P(ABE edge, double coordinate, bool sourceEnd) {
            if (cau != null) {
                JU cursor;
                for (cursor = cau.JE(); cursor.O; cursor.G()) {
                    HKC point = (HKC)cursor.SE;
                    // Removes only the first point whose edge, sourceEnd and coordinate all match,
                    // with the coordinate compared by exact equality. The side is ignored.
                    if (edge == point.S && coordinate == point.P && sourceEnd == point.T) {
                        cau.DE(cursor);
                        break;
                        }
                    }
                }
            else {
                return ;
                }
            }
        public virtual void S(HKC point) {
            // Removes a point by reference; an equal but different HKC object stays in the list.
            if (cau != null) {
                JU cursor;
                for (cursor = cau.JE(); cursor.O; cursor.G()) {
                    HKC other = (HKC)cursor.SE;
                    if (point == other) {
                        cau.DE(cursor);
                        break;
                        }
                    }
                }
            }
        public virtual void F(bool start) {
            if (start) {
                cay = this.W();
                }
            else {
                caz = this.BE();
                }
            }
        /// <summary>
        /// One point recorded on a segment: the edge S, its coordinate P along the segment's main
        /// axis, a side code L, and T telling whether it is the edge's source end.
        /// </summary>
        internal class HKC {
            //Variables
            public ABE S;
            public double P;
            public sbyte L;
            public bool T;
            //Constructors
            internal HKC(ABE edge, double coordinate, sbyte side, bool sourceEnd) {
                this.S = edge;
                this.P = coordinate;
                this.L = side;
                this.T = sourceEnd;
                }
            //Methods
            public override System.String ToString() {
                return "[e=" + S + "; coord=" + P + "; side=" + L + "; sourceEnd=" + T + "]";
                }
            }
        }
    }
