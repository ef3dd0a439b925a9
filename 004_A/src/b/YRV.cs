/*
 * Keeps a set as the keys of a YRa map whose values are all the shared Marker object, so
 * membership, count, clearing and enumeration go to the map; the optional IComparer is passed to
 * the map's constructor.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Utils;

namespace b
{
	sealed class YRV : YGd, Ynx, ICloneable
	{
		private static readonly object Marker = new object();

		private YRa map;

		public YRV()
		{
			map = new YRa();
		}

		public YRV(RE elements) : this()
		{
			x(elements);
		}

		public System.Collections.IComparer RM()
		{
			return map.RW();
		}

		/// <summary>
		/// Creates an ordered set
		/// </summary>
		/// <param name="order">the order of the elements in the set</param>
		public YRV(System.Collections.IComparer order)
		{
			map = new YRa(order);
		}

		public override bool Add(object element)
		{
			// True when the value the map hands back is not Marker, the only value this class ever
			// stores.
			return map.U(element, Marker) != Marker;
		}

		public override void Clear()
		{
			map.bx();
		}

		public object Clone()
		{
			YRV yRV = (YRV)MemberwiseClone();
			// MemberwiseClone alone would leave both sets sharing one map.
			yRV.map = (YRa)this.map.Clone();
			return yRV;
		}

		public override bool Contains(object element)
		{
			return map.yn(element);
		}

		public object Rq()
		{
			return map.Rj();
		}

		public object Rk()
		{
			return map.RE();
		}

		public override bool Empty
		{
			get
			{
				return map.Empty;
			}
		}

		public override Rk y()
		{
			return ((RE)map.by()).y();
		}

		public override bool Remove(object element)
		{
			return map.yI(element) == Marker;
		}

		public override int Count
		{
			get
			{
				return map.yI();
			}
		}
	}
}
