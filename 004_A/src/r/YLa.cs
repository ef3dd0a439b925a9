/*
 * Serves a list of tx items by index and forwards each keyed lookup to a YLq provider; the
 * parameterless constructor uses an empty tB and a provider that answers every lookup with null.
 */
using System;

namespace r
{
	public class YLa : YLq
	{
		private tB items;
		
		private YLq provider;
		
		internal YLa() : this(new tB(0), new YLa.EmptyProvider())
		{
		}
		
		internal YLa(tB items, YLq provider)
		{
			this.items = items;
			this.provider = provider;
		}
		
		public virtual int t()
		{
			return this.items.Count;
		}
		
		public virtual tx q(int index)
		{
			try
			{
				return (tx)this.items.A(index);
			}
			catch (IndexOutOfRangeException)
			{
				// Rethrows with a message that carries both the requested index and the current
				// item count.
				object[] parts = new object[]{"Index: ", index, ", Size: ", this.items.Count};
				throw new IndexOutOfRangeException(Vf.L(parts, 1004, 922));
			}
		}
		
		public virtual YLf IM(Yz key)
		{
			return this.provider.IM(key);
		}
		
		public virtual YLh IS(tK key)
		{
			return this.provider.IS(key);
		}
		
		public virtual YLi IJ(Nq key)
		{
			return this.provider.IJ(key);
		}
		
		public virtual YLB IF(iR key)
		{
			return this.provider.IF(key);
		}

		/// <summary>
		/// Used by the parameterless constructor so every lookup returns null without needing a
		/// null check on provider.
		/// </summary>
		private sealed class EmptyProvider : YLq
		{			
			public YLh IS(tK key)
			{
				return null;
			}
			
			public YLf IM(Yz key)
			{
				return null;
			}
			
			public YLi IJ(Nq key)
			{
				return null;
			}
			
			public YLB IF(iR key)
			{
				return null;
			}
		}
	}
}
