/*
 * A face Kns owned by one Kne and tied to a partner Kne; it reports its owner's id, and Kni
 * redirects edges from a removed face to that owner.
 */
using System;

namespace W
{
	internal sealed class Knf : Kns
	{
		private Kne owner;
		private Kne partner;
		private KnY entry;
		private bool removed;
		internal Knf(Kne first, Kne second)
		{
			owner = first;
			partner = second;
		}
		public override string ToString()
		{
			if (d != null)
			{
				object[] array = new object[5];
				array[0] = jl();
				array[1] = "^";
				array[2] = partner.jl();
				array[3] = ": ";
				array[4] = (d);
				return String.Concat(array);
			}
			return jl() + "^" + partner.jl();
		}
		internal override string js()
		{
			return "" + jl() + "^" + (partner.jl());
		}
		internal override Kne jb()
		{
			return owner;
		}
		internal Kne y()
		{
			return partner;
		}
		/// <summary>
		/// Reverses the edge list and flips the sign of the partner's parent edge to match.
		/// </summary>
		internal void S()
		{
			d.S();
			if (partner != null)
			{
				(partner.jQ()).o();
			}
		}
		/// <summary>
		/// Marks the face removed and unlinks it from the Knw entry set by Ri; N clears the flag
		/// without relinking.
		/// </summary>
		internal void J()
		{
			removed = true;
			if (entry != null)
			{
				entry.N();
			}
			entry = null;
		}
		internal void N()
		{
			removed = false;
		}
		internal void Ri(KnY listEntry)
		{
			entry = listEntry;
		}
		internal override int jl()
		{
			return owner.jl();
		}
		internal bool Ri(int value)
		{
			if (partner.jD() < value)
			{
				return true;
			}
			return false;
		}
		internal bool F(int value)
		{
			if (partner.jD() == value)
			{
				return (true);
			}
			return (false);
		}
		internal override bool jE()
		{
			return removed;
		}
	}
}
