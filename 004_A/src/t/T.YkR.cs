/*
 * Holds an integer as a long when it fits and as a YkD otherwise, with j telling which form is
 * active. Addition, subtraction and multiplication use long arithmetic only when a cheap test
 * rules out overflow. Otherwise both operands become YkD through h, which creates A on first use
 * and caches it. Every result is a new YkR, and the YkD constructor returns to the long form
 * whenever the YkD's l() test passes.
 */
using System;
using vY;
using vJ.vY;
using zaldaNia.jalsaTro.Algorithms;
using vZ;
namespace T {
    internal sealed class YkR : Yks {
        /// <summary>
        /// This equals 2^62 - 1: two positive values below it sum to less than 2^63.
        /// </summary>
        private const long Limit = 4611686018427387903L;
        internal readonly bool j;
        internal readonly long T;
        private readonly int S;
        internal YkD A = null;
        internal int R = -1;
        internal YkR(long value) {
            this.j = true;
            this.T = value;
            // S keeps the sign as -1, 0 or 1.
            this.S = value == 0 ? 0 : (value > 0 ? 1 : -1);
        }
        internal YkR(YkD value) {
            this.A = value;
            if (value.l()) {
                this.j = true;
                this.T = value.F();
                this.S = this.T == 0 ? 0 : (this.T > 0 ? 1 : -1);
            }
            else {
                this.j = false;
                // In YkD form, T and S hold placeholders, and the sign and value are read from the
                // YkD instead.
                this.T = 1L;
                this.S = 0;
            }
        }
        private YkD h() {
            if (A == null) {
                A = YkD.k(T);
            }
            return A;
        }
        internal int X() {
            return A == null ? S : A.M();
        }
        public Yks Wy(Yks a) {
            YkR other = (YkR) a;
            // Opposite signs cannot overflow, while equal signs need both magnitudes under Limit.
            // Two zeros share a sign, yet neither bounded branch applies, so 0 + 0 takes the YkD
            // route.
            if (j && other.j && (S != other.S || (S > 0 && T < Limit && other.T < Limit) || (S < 0 && T > -Limit && other.T > -Limit))) {
                return new YkR(T + other.T);
            }
            return new YkR(h().Y(other.h()));
        }
        public Yks WI(Yks a) {
            YkR other = (YkR) a;
            // Subtracting a value of the same sign cannot overflow, while mixed signs need both
            // values within Limit; for example, 5 - (-3) takes the long path.
            if (j && other.j && (S == other.S || (S > 0 && T < Limit && other.T > -Limit) || (S < 0 && T > -Limit && other.T < Limit))) {
                return new YkR(T - other.T);
            }
            return new YkR(h().Wf(other.h()));
        }
        public Yks WC(Yks a) {
            YkR other = (YkR) a;
            // When the leading-zero counts add up to more than 64, the bit lengths add up to less
            // than 64, so the product stays within a long.
            if (j && other.j && O() + other.O() > 64) {
                return new YkR(T * other.T);
            }
            return new YkR(h().Wo(other.h()));
        }
        private int O() {
            if (R >= 0) {
                return R;
            }
            // Finds the leading zeros of sk.c's result by halving shifts and caches the count in
            // R, where -1 means not yet computed. For example, value 1 leaves every shift at zero,
            // and the last step gives 64 - 1 = 63; value 0 is set to 64 directly.
            long value = sk.c(this.T, 445, 424);
            if (value == 0L) {
                R = 64;
                return R;
            }
            int zeros = 64;
            long shifted = value >> 32;
            if (shifted != 0L) {
                zeros -= 32;
                value = shifted;
            }
            shifted = value >> 16;
            if (shifted != 0L) {
                zeros -= 16;
                value = shifted;
            }
            shifted = value >> 8;
            if (shifted != 0L) {
                zeros -= 8;
                value = shifted;
            }
            shifted = value >> 4;
            if (shifted != 0L) {
                zeros -= 4;
                value = shifted;
            }
            shifted = value >> 2;
            if (shifted != 0L) {
                zeros -= 2;
                value = shifted;
            }
            shifted = value >> 1;
            R = shifted != 0L ? zeros - 2 : (int) (zeros - value);
            return R;
        }
        public int LS() {
            return !j ? h().M() : S;
        }
        public Yks LT() {
            // long.MinValue has no positive long counterpart, so its negation goes through YkD.
            return !j || T == long.MinValue ? new YkR(h().n()) : new YkR(-T);
        }
        public int Wq(object a) {
            YkR other = (YkR) a;
            return !j ? h().w(other.h()) : !other.j ? h().w(other.h()) : YJ.T(T, other.T);
        }
        public double LD() {
            return j ? T : h().t();
        }
        public override bool Equals(object a) {
            if (a == this) {
                return true;
            }
            if (!(a is YkR)) {
                return false;
            }
            YkR other = (YkR) a;
            // Values in different forms are unequal. Two long-form values compare by T, and two
            // YkD-form values compare through their YkD.
            return j == other.j ? (j ? T == other.T : OJ.Q<object, object>(h(), other.h(), 502, 462)) : false;
        }
        public override int GetHashCode() {
            return sn.s<object>(this.h(), '\u030A', '\u034E');
        }
        public override string ToString() {
            // Long values print in hexadecimal, and a negative one prints as "-" followed by the
            // helper's rendering of -T.
            return j ? (S < 0 ? fU.CH.W<string, string>("-", vJ.YV.Yf.f(-T, 16, '\u010A', 354), 74, 48) : System.Convert.ToString(T, 16)) : Bm.D<object>(h(), 652, 753);
        }
    }
}
