/*
 * Holds a mutable pair of ints, n set from the first constructor argument and d from the second,
 * with value equality, hashing and copying so that instances can be compared or duplicated. The
 * static generic D is a separate gate that forwards to a LicenseContext service lookup.
 */
using System;

namespace p {
    internal sealed class GlQ : ICloneable {
        public int d;
        public int n;
        
        public GlQ()
            : this(0, 0) {
        }
        
        public GlQ(int width, int height) {
            n = width;
            d = height;
        }
        
        /// <summary>
        /// The accessors are crossed: a() yields d and b() yields n, so a(GlQ) and Clone read them
        /// back in constructor order.
        /// </summary>
        public int a() {
            return d;
        }
        
        public int b() {
            return n;
        }
        
        public GlQ c() {
            return new GlQ(n, d);
        }
        
        public void a(GlQ other) {
            n = other.b();
            d = other.a();
        }
        
        public void mJ(int width, int height) {
            n = width;
            d = height;
        }
        
        public void mJ(double width, double height) {
            n = We.Wj(width);
            d = We.Wj(height);
        }
        
        public override int GetHashCode() {
            // Example: n = 2 and d = 3 give 37*23+2 = 853, then 37*853+3 = 31564; equal pairs
            // always hash alike because Equals compares the same two fields.
            int hash = 23;
            hash = 37 * hash + n;
            hash = 37 * hash + d;
            return hash;
        }
        
        public override bool Equals(object obj) {
            if (obj == this) {
                return true;
            }
            if (!(obj is GlQ)) {
                return false;
            }
            GlQ other = (GlQ) obj;
            if (other.b() != n) {
                return false;
            }
            return other.a() == d;
        }
        
        public override String ToString() {
            return "" + WW.N<System.Type>(GQt.N<object>(this, 619, 596), 951, 'Ͻ') + "[width=" + n + ",height=" + d + "]";
        }
        
        public Object Clone() {
            return new GlQ(b(), a());
        }
        
        internal static object D<T0, T1>(T0 context, T1 serviceType, int seed, short key) where T0 : System.ComponentModel.LicenseContext where T1 : System.Type {
            // Returns the service only when key XOR seed minus 76 is zero; any other pair gives
            // null.
            if ((key ^ seed) - 76 == 0) {
                return context.GetService(serviceType);
            }
            return null;
        }
    }
}
