using System;
using System.Collections;

using Dv;

namespace S
{
	internal sealed class DLX : Dqj, DXO, System.ICloneable
	{
		private DLs map;

		/// <summary>
		/// Creates an empty set.
		/// </summary>
		public DLX()
		{
			map = new DLs();
		}

		/// <summary>
		/// Creates a set that contains the elements of the given collection.
		/// </summary>
		public DLX(KL basics):this()
		{
			p(basics);
		}

		/// <summary>
		/// Creates an empty set sorted according to the specified comparator.
		/// </summary>
		/// <param name="c">The comparator that will be used to sort this set.</param>
		public DLX(IComparer c)
		{
			map = new DLs(c);
		}

		public override bool Add(object o)
		{
			// The map stores a shared marker as each value; a previous value equal to the marker
			// means the element was already there and Add returns false.
			return map.N(o, Present) != Present;
		}

		public override void Clear()
		{
			map.OT();
		}

		public object Clone()
		{
			DLX variable = null;
			variable = (DLX)(MemberwiseClone());
			// The map is cloned so the copy and the original do not share storage; the elements
			// themselves are not cloned.
			variable.map = (DLs)(map.Clone());
			return variable;
		}

		public override bool Contains(object o)
		{
			return map.OV(o);
		}

		public override bool Empty
		{
			get
			{
				return map.get_Empty();
			}
		}

		/// <summary>
		/// Returns the comparator used to order this set.
		/// </summary>
		public IComparer wq()
		{
			return map.eR();
		}

		/// <summary>
		/// Returns the first (lowest) element currently in this sorted set.
		/// </summary>
		public object wz()
		{
			return map.ew();
		}

		/// <summary>
		/// Returns the last (highest) element currently in this sorted set.
		/// </summary>
		public object ep()
		{
			return map.ee();
		}

		public override ez O()
		{
			return ((KL)map.Ox()).O();
		}

		public override bool Remove(object o)
		{
			// True only when the removed entry held the marker, meaning the element was present.
			return map.Oj(o) == Present;
		}

		public override int Count
		{
			get
			{
				return map.OG();
			}
		}

		private static readonly object Present = new object();
	}
}
