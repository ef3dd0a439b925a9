/*
 * Holds a vv item list and forwards each of four keyed lookups to an inner Ykv provider. The
 * parameterless constructor pairs an empty list with a provider that returns null for every
 * lookup.
 */
using System;

namespace T 
{
	public class YkG
		: Ykv
    {
		private vv items;
		private Ykv provider;

		internal YkG() : 
			this(new vv(0), new NullProvider())
		{
		}

		internal YkG(vv itemList, Ykv innerProvider) 
		{
			items = itemList;
			provider = innerProvider;
		}

		public virtual int h()
		{
			return items.Count;
		}

		public virtual vt Y(int index)
		{
			try 
			{
				return (vt)items.H(index);
			}
			catch (IndexOutOfRangeException) 
			{
				// Rethrows the error with a message that gives the requested index and the current
				// item count.
				throw new System.IndexOutOfRangeException("" + "Index: " + index + ", Size: " + items.Count);
			}
		}

		public virtual YkY WN(YZ key)
		{
			return provider.WN(key);
		}

		public virtual Ykp WU(fU key)
		{
			return provider.WU(key);
		}

		public virtual Zm Wv(xp key)
		{
			return provider.Wv(key);
		}

		public virtual Ykf WW(AN key)
		{
			return provider.WW(key);
		}

		private sealed class NullProvider : Ykv
        {
			public Ykp WU(fU key)
			{
				return null;
			}

			public YkY WN(YZ key)
			{
				return null;
			}

			public Zm Wv(xp key)
			{
				return null;
			}

			public Ykf WW(AN key)
			{
				return null;
			}
		}
	}
}
