/*
 * Represents a directed segment between two nfQ points and answers three questions about it:
 * whether a point lies on it, whether it meets another segment, and where the two meet. The
 * constructor stores source and target, precomputes deltaY and deltaX from their components, and
 * uses the kernel's comparer to fix lower and upper, so the range test in HK(nfQ) does not depend
 * on direction. HK(nfT) and A first split off segments where a() holds, then test each endpoint of
 * one segment against the other with geometry.sV in both directions. Only when those tests differ
 * on both sides does A hand over to N for the actual point.
 */
namespace l {
    using System;
    using System.Collections;
    internal sealed class nfT {
        private readonly nfU geometry;
        private readonly nfQ source;
        private readonly nfQ target;
        /// <summary>
        /// lower and upper hold the same two points as source and target, reordered so that lower
        /// is not after upper under geometry.at(); when the comparer returns 0, target goes to
        /// lower.
        /// </summary>
        private readonly nfQ lower;
        private readonly nfQ upper;
        private readonly nfC deltaY;
        private readonly nfC deltaX;
        public nfT(nfQ start, nfQ end, nfU kernel) {
            source = start;
            target = end;
            // Each delta pairs f() (for deltaY) or e() (for deltaX) of one endpoint with a() of
            // the other, so no division takes place; N later combines these values from both
            // segments.
            deltaY = target.f().Hw(source.a()).Hg(source.f().Hw(target.a()));
            deltaX = target.e().Hw(source.a()).Hg(source.e().Hw(target.a()));
            geometry = kernel;
            if (geometry.at().Compare(source, target) < 0) {
                lower = source;
                upper = target;
            } else {
                lower = target;
                upper = source;
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public nfQ d() {
            return source;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public nfQ b() {
            return target;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public nfC c() {
            return deltaY;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public nfC e() {
            return deltaX;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool a() {
            return deltaY.sl()==0 && deltaX.sl()==0;
        }
        public bool HK(nfQ point) {
            // A segment where a() holds matches a point only when Qi.b holds for its source and
            // that point.
            if (a()) {
                return Qi.b(source, point, 976, 926);
            }
            nfQ start = d();
            nfQ end = b();
            // When DU gives 0 for the endpoints and the point, the point must also lie between
            // lower and upper, inclusive at both ends; with lower p1 and upper p3, both p1 and a
            // p2 ranked between them pass.
            if (geometry.DU(start, end, point) == 0) {
                IComparer ascending = geometry.at();
                if (ascending.Compare(lower, point) <= 0) {
                    return ascending.Compare(point, upper) <= 0;
                }
                return false;    // outside bounds
            }
            return false;    // outside of segment
        }
        public bool HK(nfT other) {
            // When a() holds on either side, the test reduces to a point test against the other
            // segment.
            if (a()) {
                return other.HK(source);
            }
            if (other.a()) {
                return HK(other.d());
            }
            // sV is asked about each endpoint of the other segment against this one, and about
            // this segment's endpoints against the other.
            int startSide = geometry.sV(this, other.d());
            int endSide = geometry.sV(this, other.b());
            int ownStartSide = geometry.sV(other, d());
            int ownEndSide = geometry.sV(other, b());
            // When both of the other's endpoints give 0, the answer comes purely from endpoint
            // containment, which also covers overlapping or touching segments.
            if (startSide==0 && endSide==0) {
                return other.HK(d()) || other.HK(b()) || HK(other.d()) || HK(other.b());
            }
            // Equal nonzero results for the other's endpoints mean no meeting; otherwise this
            // segment's own endpoints must give different results, one of which may be 0.
            if (startSide==endSide) {
                return false;
            }
            return ownStartSide!=ownEndSide;
        }
        public nfQ A(nfT other) {
            nfQ start = source;
            nfQ end = target;
            nfQ otherStart = other.d();
            nfQ otherEnd = other.b();
            // Same classification as HK(nfT), but returns a point on both segments or null.
            if (a()) {
                if (other.HK(start)) {
                    return start;
                }
                return null;
            }
            if (other.a()) {
                if (HK(otherStart)) {
                    return otherStart;
                }
                return null;
            }
            int startSide = geometry.sV(this, other.d());
            int endSide = geometry.sV(this, other.b());
            int ownStartSide = geometry.sV(other, d());
            int ownEndSide = geometry.sV(other, b());
            // In the zero-zero case the first endpoint contained in the other segment is returned,
            // checked in the order start, end, otherStart, otherEnd; for overlapping segments this
            // is an end of the overlap, not a unique point.
            if (startSide == 0 && endSide == 0) {
                if (other.HK(start)) {
                    return start;
                }
                if (other.HK(end)) {
                    return end;
                }
                if (HK(otherStart)) {
                    return otherStart;
                }
                if (HK(otherEnd)) {
                    return otherEnd;
                }
                return null;
            }
            // Equal results on either side rule out a meeting; only the remaining case reaches N.
            if (startSide == endSide || ownStartSide == ownEndSide) {
                return null;
            }
            return N(other);
        }
        public nfQ N(nfT other) {
            nfQ start = source;
            nfQ end = target;
            nfQ otherStart = other.d();
            nfQ otherEnd = other.b();
            // N makes no side tests of its own, so A is the guarded entry; when the denominator's
            // sl() is 0, no point is produced.
            nfC denominator = deltaX.Hw(other.c()).Hg(other.e().Hw(deltaY));
            if (denominator.sl() == 0) {
                return null;
            }
            // cross and otherCross combine each segment's endpoints the way the deltas do; first
            // and second mix them with the other segment's deltas, and the denominator is passed
            // undivided as the third constructor argument.
            nfC cross = end.f().Hw(start.e()).Hg(start.f().Hw(end.e()));
            nfC otherCross = otherEnd.f().Hw(otherStart.e()).Hg(otherStart.f().Hw(otherEnd.e()));
            nfC first = otherCross.Hw(deltaY).Hg(cross.Hw(other.c()));
            nfC second = otherCross.Hw(deltaX).Hg(cross.Hw(other.e()));
            return new nfQ(first, second, denominator);
        }
        public override bool Equals(object obj) {
            if (obj==this) {
                return true;
            }
            if (obj is nfT) {
                nfT other = (nfT)obj;
                // Sources are compared first, then targets, both through Qi.b, so a segment with
                // its ends swapped is not equal.
                if (Qi.b(other.d(), source, 601, 535)) {
                    return Qi.b(other.b(), target, 554, 612);
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Mixes source through UV.n with target's own hash code, using the factor 31.
        /// </summary>
        public override int GetHashCode() {
            return (31 * UV.n(source, '\u008D', 148)) + target.GetHashCode();
        }
        public override string ToString() {
            object[] parts = new object[5];
            parts[0] = "[S: ";
            parts[1] = source;
            parts[2] = " - T:";
            parts[3] = target;
            parts[4] = ']';
            return nfM.b(parts, 'Ƕ', 448);
        }
        /// <summary>
        /// Runs a state loop until state 4 returns result: states 8 and 9 set result to
        /// Convert.ToString(value, toBase), states 5 and 6 set it to null, and state 1 picks
        /// between those paths from key, offset and counter.
        /// </summary>
        internal static string j(long value, int toBase, char key, short offset) {
            string result = null;
            int counter = 0;
            int dividend = 202;
            int subtrahend = 98;
            char[] table1 = Ma.nd;
            byte[] table2 = neH.AmU.rV;
            int[] table3 = nHi.rE;
            char[] table4 = wy.rg;
            char[] table5 = nes.ra;
            int state = 0;
            while (true) {
                switch (state) {
                case 0:
                    counter = 0;
                    state = table1[325] - 11767;
                    break;
                case 1:
                    state = ((key ^ offset) - 123 ^ counter) == 0 ? table2[19] + table2[4] : 6;
                    break;
                case 3:
                case 7:
                    state = table5[276] - 22640;
                    break;
                case 4:
                    return result;
                case 5:
                case 6:
                    result = null;
                    state = table3[8] - 11242;
                    break;
                case 8:
                case 9:
                    result = Convert.ToString(value, toBase);
                    state = 10;
                    break;
                case 10:
                    counter++;
                    state = 101 < dividend / 2 - subtrahend ? 1 : table4[105] - 5487;
                    break;
                default:
                    state = 0;
                    break;
                }
            }
        }
    }
}
