/*
 * Stores values under keys in a ps map. The setters put a value under a nif key with B. The
 * getters read with nX and convert through DT, returning false, 0.0 or 0 when nX gives null. r
 * calls map.nw.
 */
using System;

namespace l
{
    internal sealed class nOy : nsK
    {
        public nOy()
        {
            map = new ps();
        }

        private ps map;

        public void ij(nif key, object value)
        {
            map.B(key, value);
        }

        public object l(object key)
        {
            return map.nX(key);
        }

        public void iK(nif key, bool value)
        {
            map.B(key, value ? true : false);
        }

        /// <summary>
        /// The stored value must be a boxed bool, because it is cast to bool? before DT.I; a value
        /// stored by Of or iz makes that cast throw.
        /// </summary>
        public bool K(object key)
        {
            object b = map.nX(key);
            return b == null ? false : DT.I((IConvertible)(bool?)b);
        }

        public void iz(nif key, double value)
        {
            map.B(key, value);
        }

        public double j(object key)
        {
            object d = map.nX(key);
            return d == null ? 0.0 : DT.o((IConvertible)(double?)d);
        }

        public void Of(nif key, int value)
        {
            map.B(key, value);
        }

        public int R(object key)
        {
            object b = map.nX(key);
            return b == null ? 0 : DT.k((IConvertible)(int?)b);
        }

        public void r()
        {
            map.nw();
        }
    }
}
