/*
 * Keeps a set of objects as the keys of a CZX map and stores the one shared PRESENT object as
 * every value, so membership, removal, counting and ordering all go through that map. Clone gives
 * the copy its own map from CZX.Clone.
 */
using System;
namespace A
{
	
	internal class BZX:ZJX,PZX,System.ICloneable
	{
        private static readonly System.Object PRESENT = new System.Object();

        private CZX m;   // The backing Map

		public override bool U
		{
			get
			{
				return m.T;
			}
			
		}
		public virtual object Clone()
		{
			BZX clone = null;
			clone = (BZX) MemberwiseClone();
			clone.m = (CZX) m.Clone();
			return clone;
		}
		public BZX()
		{
			m = new CZX();
		}
		
		public BZX(PFL c) : this()
		{
			V(c);
		}
		
		public BZX(System.Collections.IComparer c)
		{
			m = new CZX(c);
		}

        public BZX(PZX s)
            : this(s.MX())
        {
            V(s);
        }
        public override ZB DL()
        {
            return m.F().DL();
        }
		
		
		public override bool Contains(System.Object o)
		{
			return m.I(o);
		}
		
		/// <summary>
		/// True only when the key was present, because every stored value is PRESENT and a missing
		/// key yields null.
		/// </summary>
		public override bool Remove(System.Object o)
		{
			return (m.S(o) == PRESENT);
		}
		
		public override void  Clear()
		{
			m.G();
		}
		
		/// <summary>
		/// The map returns null for a new key and PRESENT for one already there, so this is true
		/// only when o was not yet in the set.
		/// </summary>
		public override bool H(System.Object o)
		{
			return (m.V(o, PRESENT) != PRESENT);
		}
		
		public override int Count
		{
			get
			{
				return m.K();
			}
		}
		public virtual System.Collections.IComparer MX()
		{
			return m.WL();
		}
		
		public virtual object XX()
		{
			return m.LL();
		}
		
		public virtual object EX()
		{
			return m.ML();
		}
	}
}
