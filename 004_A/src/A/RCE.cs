/*
 * Pairs ACE items with LCE descriptors as TCE entries in an IES list. A plain entry holds one
 * pair, while a combined entry holds every descriptor-item pair, passed through PAC.P after
 * construction. R and K read the first stored pair, and equality covers both the pair list and the
 * combined flag.
 */
using System;

namespace A
{
	//
	// Imports: 
	using Iterator = HG;

	public class RCE
	{
		private IES entries;
		private readonly bool combined;

		internal RCE(ACE item, LCE descriptor)
		{
			this.entries = new IES();
			this.entries.M(new TCE(item, descriptor));
			this.combined = false;
		}

		internal RCE(DES items, DES descriptors)
		{
			this.entries = new IES();

			// The outer loop runs over descriptors and the inner over items, recreating the item
			// iterator each time. Descriptors d1, d2 and items a, b give (a,d1), (b,d1), (a,d2),
			// (b,d2) before PAC.P runs.
			Iterator F = descriptors.HE();
			while (F.I)
			{
				LCE left = (LCE) F.Z();
				Iterator iter = items.HE();
				while (iter.I)
				{
					ACE right = (ACE) iter.Z();
					this.entries.M(new TCE(right, left));
				}
			}

			PAC.P(this.entries);
			this.combined = true;
		}

		public virtual DES L
		{
			get
			{
				return PAC.S((DES) entries);
			}
		}

		public virtual bool T
		{
			get
			{
				return combined;
			}
		}

		public virtual ACE R
		{
			get
			{
				TCE xresult = (TCE) entries.NS(0);
				return xresult.item;
			}
		}

		public virtual LCE K
		{
			get
			{
				TCE xresult = (TCE) entries.NS(0);
				return xresult.descriptor;
			}
		}

		/// <param name="o"> the reference object with which to compare. </param>
		public override bool Equals(object o)
		{
			if (this == o)
			{
				return true;
			}
			if (o == null)
			{
				return false;
			}
			if (GetType() != o.GetType())
			{
				return false;
			}

			RCE that = (RCE) o;

			if (combined != that.combined)
			{
				return false;
			}
			if (entries != null ? !entries.Equals(that.entries) : that.entries != null)
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			int xresult;
			xresult = entries != null ? entries.GetHashCode() : 0;
			// Multiplying the list hash by 31 and adding 1 when combined keeps the two flag states
			// apart for equal lists.
			xresult = 31 * xresult + (combined ? 1 : 0);
			return xresult;
		}

		public sealed class TCE : System.IComparable
		{
			internal readonly ACE item;

			internal readonly LCE descriptor;

			internal TCE(ACE item, LCE descriptor)
			{
				this.item = item;
				this.descriptor = descriptor;
			}

			public ACE L
			{
				get
				{
					return item;
				}
			}

			public LCE T
			{
				get
				{
					return descriptor;
				}
			}


			/// <summary>
			/// Orders by the item's M first, then the descriptor's M, both through TLE.I.
			/// </summary>
			public int CompareTo(object o)
			{
				TCE that = (TCE) o;
				int c = TLE.I(item.M, that.item.M);
				if (c != 0)
				{
					return c;
				}

				return TLE.I(descriptor.M, that.descriptor.M);
			}

			public override bool Equals(object o)
			{
				if (this == o)
				{
					return true;
				}
				if (o == null)
				{
					return false;
				}
				if (GetType() != o.GetType())
				{
					return false;
				}

				TCE that = (TCE) o;

				// LCE keeps the default reference Equals, so descriptors match only as the same
				// instance, even when their keys compare equal.
				if (descriptor != null ? !descriptor.Equals(that.descriptor) : that.descriptor != null)
				{
					return false;
				}
				if (item != null ? !item.Equals(that.item) : that.item != null)
				{
					return false;
				}

				return true;
			}

			public override int GetHashCode()
			{
				int xresult;
				xresult = item != null ? item.GetHashCode() : 0;
				xresult = 31 * xresult + (descriptor != null ? descriptor.GetHashCode() : 0);
				return xresult;
			}
		}
	}
}
