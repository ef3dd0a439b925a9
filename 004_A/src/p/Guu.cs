/*
 * Keeps a set as the keys of a Guf map, with Add storing the static Marker as each key's value and
 * membership, size and enumeration delegated to the map.
 */
using System;
using System.Collections;

namespace p
{
    /// <summary>
    /// Set whose elements are stored as the keys of an underlying map.
    /// </summary>
    internal sealed class Guu : GiG, Gbd, ICloneable
    {
        private Guf map;
        /// <summary>
        /// One Marker object is shared by every Guu instance.
        /// </summary>
        private static readonly object Marker = new object();

        public Guu()
        {
            map = new Guf();
        }

        public Guu(WP elements) : this()
        {
            C(elements);
        }

        /// <summary>
        /// Unlike the WP constructor, this one does not chain to the parameterless one; it builds
        /// the map directly from the comparer.
        /// </summary>
        public Guu(IComparer comparer)
        {
            map = new Guf(comparer);
        }

        /// <summary>
        /// Add and Remove report success by comparing the map call's return value with Marker by
        /// reference, so Add returns false when S hands back Marker.
        /// </summary>
        public override bool Add(object element) => !(map.S(element, Marker) == Marker);

        public override void Clear() => map.le();

        public object Clone()
        {
            Guu copy = null;
            // MemberwiseClone alone would leave both sets sharing one Guf, so the copy is given
            // map.Clone().
            copy = (Guu)MemberwiseClone();
            copy.map = (Guf)map.Clone();
            return copy;
        }

        public override bool Contains(object element) => map.lO(element);

        public IComparer iT() => map.qa();

        public object iz() => map.qi();

        public object qC() => map.qq();

        public override bool Empty => map.Empty;

        public override WA l() => ((WP)map.lf()).l();

        public override bool Remove(object element) => map.lK(element) == Marker;

        public override int Count => map.lJ();
    }
}
