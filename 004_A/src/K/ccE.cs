/*
 * Serves a list of Ty items by index and forwards the lookups Up, UI, UL and Ud to another ccw.
 * The parameterless constructor uses an empty list and LOM, whose lookups all return null.
 */
using System;

namespace k
{
	public class ccE : ccw
	{
		private Tf items;
		private ccw fallback;

		internal ccE() : this(new Tf(0), new LOM())
		{
		}

		internal ccE(Tf a, ccw b)
		{
			items = a;
			fallback = b;
		}

		public virtual int D()
		{
			return items.get_Count();
		}

		public virtual Ty R(int a)
		{
			try
			{
				return (Ty)items.s(a);
			}
			catch (IndexOutOfRangeException)
			{
				// Rethrown with the requested index and the current count in the message.
				throw new IndexOutOfRangeException("Index: " + a + ", Size: " + items.get_Count());
			}
		}

		public virtual ccU Up(MU a)
		{
			return fallback.Up(a);
		}

		public virtual ccy UI(Mi a)
		{
			return fallback.UI(a);
		}

		public virtual ccS UL(Hb a)
		{
			return fallback.UL(a);
		}

		public virtual ccG Ud(Sf a)
		{
			return fallback.Ud(a);
		}

		private sealed class LOM : ccw
		{
			public LOM()
			{
			}

			public ccy UI(Mi a)
			{
				return null;
			}

			public ccU Up(MU a)
			{
				return null;
			}

			public ccS UL(Hb a)
			{
				return null;
			}

			public ccG Ud(Sf a)
			{
				return null;
			}
		}
	}
}
