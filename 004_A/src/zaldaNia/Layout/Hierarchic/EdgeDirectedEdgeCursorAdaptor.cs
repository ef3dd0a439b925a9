/*
 * Wraps a cursor taken from an eB list and forwards movement, validity and size calls to it, with
 * hd casting the current element to exT.
 */
using m;

namespace zaldaNia.Layout.Hierarchic
{
	internal sealed class EdgeDirectedEdgeCursorAdaptor : exW
	{
		internal eU cursor;

		internal EdgeDirectedEdgeCursorAdaptor(eB list)
		{
			cursor = list.L();
		}

		public exT hd()
		{
			return (exT)cursor.F;
		}

		/// <summary>
		/// Steps with K and falls back to x when Ok turns false; q does the same with L and n.
		/// </summary>
		public void U()
		{
			K();
			if (!Ok)
			{
				x();
			}
		}

		public void q()
		{
			L();
			if (!Ok)
			{
				n();
			}
		}

		public bool Ok
		{
			get
			{
				return cursor.Q;
			}
		}

		public void L()
		{
			cursor.L();
		}

		public void K()
		{
			cursor.K();
		}

		public void n()
		{
			cursor.n();
		}

		public void x()
		{
			cursor.x();
		}

		public object Current
		{
			get
			{
				return cursor.F;
			}
		}

		public int Size
		{
			get
			{
				return cursor.K;
			}
		}
	}
}
