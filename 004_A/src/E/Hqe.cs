/*
 * A list of HqM edges made of HqT cells between the sentinels head and tail, each of which has one
 * null link. The end cells are reached as head.Q(null) and tail.Q(null), so K reverses the list
 * just by swapping the sentinels. Splicing a whole list in empties the donor, and ks(Hqe) and
 * kJ(Hqe) reverse the donor first.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace E
{
	internal sealed class Hqe
	{
		private HqT head;
		private HqT tail;
		internal Hqe()
		{
			this.head = new HqT(null, null, null);
			this.tail = new HqT(null, null, this.head);
			this.head.IT(0, this.tail);
		}
		internal bool G()
		{
			return this.head.Q(null) == this.tail;
		}
		internal void Q()
		{
			this.head.IT(0, this.tail);
			this.head.IT(1, null);
			this.tail.IT(1, this.head);
			this.tail.IT(0, null);
		}
		internal void K()
		{
			HqT swap = this.head;
			this.head = this.tail;
			this.tail = swap;
		}
		public SI L()
		{
			return new Hqe.pKc(this);
		}
		internal HqT ka(HqM element)
		{
			HqT cell = new HqT(element, null, null);
			this.ka(cell);
			return cell;
		}
		internal void ka(HqT cell)
		{
			// Appends. The last cell (head when the list is empty) inserts cell on the side away
			// from its predecessor, which is the side facing tail.
			this.tail.Q(null).IT(this.tail.Q(null).Q(this.tail), cell);
		}
		internal HqT kv(HqM element)
		{
			HqT cell = new HqT(element, null, null);
			this.ks(cell);
			return cell;
		}
		internal void ks(HqT cell)
		{
			// Prepends. A null from makes head insert cell on its non-null side, before the first
			// cell.
			this.head.IT(null, cell);
		}
		internal void ka(Hqe list)
		{
			this.tail.Q(null).Ic(this.tail.Q(null).Q(this.tail), list);
		}
		internal void kv(Hqe list)
		{
			this.head.Ic(null, list);
		}
		internal void ks(Hqe list)
		{
			list.K();
			this.ka(list);
		}
		internal void kJ(Hqe list)
		{
			list.K();
			this.kv(list);
		}
		internal void kJ(HqM element)
		{
			SI iterator = this.L();
			while (iterator.HasNext)
			{
				// Removes only the first occurrence, compared by reference; an absent element
				// leaves the list unchanged.
				if (iterator.F() == (object)element)
				{
					iterator.e();
					return;
				}
			}
		}
		internal HqT dd()
		{
			return this.head.Q(null);
		}
		internal HqT dC()
		{
			return this.tail.Q(null);
		}
		internal HqT dG()
		{
			return this.head;
		}
		internal HqT dV()
		{
			return this.tail;
		}
		internal HqM da()
		{
			return this.head.Q(null).D();
		}
		internal HqM dt()
		{
			return this.tail.Q(null).D();
		}
		internal HqM dF()
		{
			HqT cell = this.head.Q(null);
			if (cell != null)
			{
				cell = cell.Q(this.head);
			}
			return cell.D();
		}
		internal HqT dQ()
		{
			HqT cell = this.head.Q(null);
			if (cell != null)
			{
				return cell.Q(this.head);
			}
			return null;
		}
		internal HqM dW()
		{
			HqT cell = this.tail.Q(null).Q(this.tail);
			if (cell != null)
			{
				return cell.D();
			}
			return null;
		}
		internal HqT dK()
		{
			HqT cell = this.tail.Q(null).Q(this.tail);
			if (cell != null)
			{
				return cell;
			}
			return null;
		}
		internal void kv(HqT cell)
		{
			// Rewrites only the last cell's link so that it points at cell, leaving tail alone.
			// HqT.Ic(from, list) relies on this and on kJ(HqT) during a splice, then resets the
			// sentinels.
			this.tail.Q(null).Ic(this.tail, cell);
		}
		internal void kJ(HqT cell)
		{
			this.head.Q(null).Ic(this.head, cell);
		}
		internal HqM ks(HqM element)
		{
			if (this.G())
			{
				throw new Exception("Cannot search for the opposite element if list is empty!");
			}
			// For a list [a, b, c], ks(a) gives c and ks(c) gives a. A one-element list gives back
			// the same element, and an element not at either end throws.
			if (this.head.Q(null).D() == element)
			{
				return this.tail.Q(null).D();
			}
			if (this.tail.Q(null).D() == element)
			{
				return this.head.Q(null).D();
			}
			throw new Exception(new StringBuilder().Append("Element ").Append(element).Append(" is not at one of the ends of the list ").Append(this).Append("!").ToString());
		}
		internal bool db()
		{
			// A one-edge list is non-empty but has the same edge at both ends, so it gives false.
			return !this.G() && this.head.Q(null).D() != this.tail.Q(null).D();
		}
		public override string ToString()
		{
			string text = "[";
			SI iterator = this.L();
			while (iterator.HasNext)
			{
				text = text + "(" + iterator.F() + ")";
				if (iterator.HasNext)
				{
					text += ", ";
				}
			}
			return text + "]";
		}
		private sealed class pKc : SI
		{
			internal HqT previous;
			internal HqT current;
			private readonly Hqe list;
			public pKc(Hqe list)
			{
				this.list = list;
				this.previous = null;
				this.current = this.list.head;
			}
			public bool HasNext
			{
				get
				{
					return this.current.Q(this.previous) != this.list.tail;
				}
			}
			public object F()
			{
				HqT last = this.current;
				this.current = this.current.Q(this.previous);
				this.previous = last;
				return this.current.D();
			}
			public void e()
			{
				HqT last = this.previous;
				// Steps back one cell so that iteration can resume, then unlinks the cell after
				// the new current cell, which is the one F just returned.
				this.previous = this.previous.Q(this.current);
				this.current = last;
				this.current.Q(this.previous).h();
			}
		}
	}
}
