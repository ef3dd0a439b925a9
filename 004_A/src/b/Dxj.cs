/*
 * Item joining two DxV ends, optionally linked into a DxL list through entry and carrying a marked
 * flag; its sD number comes from first.
 */
using System;

namespace B{
#pragma warning disable
	internal sealed class Dxj : DxM
	{
		
		private DxV first;
		private DxV second;
		private DxL entry;
		private bool marked;
		
		internal Dxj(DxV first, DxV second)
		{
			this.first = first;
			this.second = second;
		}
		
		public override String ToString()
		{
			if (t != null)
			{
				return jK.p(new object[] { sD(), "^", second.sD(), ": ", Ui.L<object>(t, 680, 'ˠ') }, 329, 'ś');
			}
			else
			{
				return sD() + "^" + second.sD();
			}
		}
		
		internal override String sk()
		{
			return Ux.Ch.Ci.x<object, object, object>(sD(), "^", second.sD(), 'ψ', 922);
		}
		
		internal override DxV se()
		{
			return first;
		}
		
		internal DxV X()
		{
			return second;
		}
		
		internal void l()
		{
			t.U();
			if (second != null)
			{
				second.mm().P();
			}
		}
		
		/// <summary>
		/// Marking also unlinks the item from its list and clears entry, so a second call does not
		/// unlink it again; E() clears the flag without relinking.
		/// </summary>
		internal void S()
		{
			marked = true;
			if (entry != null)
			{
				entry.Y();
			}
			entry = null;
		}
		
		internal void E()
		{
			marked = false;
		}
		
		internal void FB(DxL value)
		{
			entry = value;
		}
		
		internal override int sD()
		{
			return first.sD();
		}
		
		/// <summary>
		/// Both overloads compare value with second.mO(): FB tests for less than, and X tests for
		/// equality.
		/// </summary>
		internal bool FB(int value)
		{
			return second.mO() < value;
		}
		
		internal bool X(int value)
		{
			return second.mO() == value;
		}
		
		internal override bool so()
		{
			return marked;
		}
	}
}
