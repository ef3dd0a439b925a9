/*
 * Wraps a YBE edge cursor so that each step yields two edges instead of one. KE fills an array
 * with PE read before and after calling LE on the cursor, then calls TE. SE builds a new
 * two-element array the same way, and the movement methods forward to the cursor.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class ASC : VSC
	{
		private YBE cursor;

		private bool valid;

		public virtual bool O => valid;

		public virtual object SE
		{
			get
			{
				ABE[] array = new ABE[2];
				KE(array);
				return array;
			}
		}

		public virtual int CE => cursor.CE;

		public ASC(YBE edgeCursor)
		{
			cursor = edgeCursor;
			cursor.BE();
			valid = cursor.O;
		}

		public virtual void KE(ABE[] pair)
		{
			if (pair == null)
			{
				throw new ArgumentException("Parameter == null");
			}
			if (pair.Length < 2)
			{
				throw new ArgumentException("Parameter Array Size < 2");
			}
			// valid is a cached copy of cursor.O, refreshed only by the constructor and the
			// movement methods here, so moving the wrapped cursor any other way leaves it stale.
			if (!valid)
			{
				throw new Exception("Cursor is not valid");
			}
			pair[0] = cursor.PE;
			cursor.LE();
			pair[1] = cursor.PE;
			cursor.TE();
		}

		public virtual void G()
		{
			cursor.G();
			valid = cursor.O;
		}

		public virtual void W()
		{
			cursor.W();
			valid = cursor.O;
		}

		public virtual void BE()
		{
			cursor.BE();
			valid = cursor.O;
		}

		public virtual void EE()
		{
			cursor.EE();
			valid = cursor.O;
		}
	}
}
