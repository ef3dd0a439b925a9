/*
 * Gives a collection base set-style Equals, GetHashCode and bulk removal, and adds static
 * factories that create empty or copied jE instances of three kinds.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

using AII;
using AB;


namespace E
{
	internal abstract class AuI: jG, hG
	{
		public override bool Equals(object a)
		{
			if(a==this)
			{
				return true;
			}
			if(!(a is hG))
			{
				return false;
			}
			jE other=(jE)a;
			if(other.m!=Count)
			{
				return false;
			}
			return J(other);
		}
		public override int GetHashCode()
		{
			// Per-item hashes are summed, so the result does not depend on the order in which
			// items are visited.
			int hash=23;
			jM items=M();
			while(items.P)
			{
				object item=items.g();
				hash+=Fh.wk.W<object>(item, 19, '+');
			}
			return hash;
		}
		public override bool M(jE a)
		{
			bool changed=false;
			// Iterates whichever side is smaller. If this set is at least as large, it removes
			// each of a's items; otherwise it walks its own items and drops each one a contains
			// through the iterator. It returns true if anything was removed.
			if(Count>=a.m)
			{
				jM items=a.M();
				while(items.P)
				{
					object item=items.g();
					if(Remove(item))
					{
						changed=true;
					}
				}
			}
			else
			{
				jM items=M();
				while(items.P)
				{
					object item=items.g();
					if(a.Contains(item))
					{
						items.R();
						changed=true;
					}
				}
			}
			return changed;
		}
	}

	public static class Auu
	{
		public static jE c()
		{
			return new jQ();
		}
		public static jE n(jE a)
		{
			return new jQ(a);
		}
		public static jE Q()
		{
			return new hW();
		}
		public static jE B(jE a)
		{
			return new hW(a);
		}
		public static jE  K()
		{
			return new Acu();
		}
		public static jE  A(jE a)
		{
			return new Acu(a);
		}
	}
}
