/*
 * A circular doubly linked list of HqZ cells holding HCB roots, built around the sentinel cell t,
 * whose root is null. t.P is the first cell and t.R the last. Roots, cells or whole lists can be
 * added at either end. ar reverses the list in place, and kX(HqF) and Q(HqF) use it to splice a
 * list in in reversed order.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	internal sealed class HqF
	{
		internal HqZ t;
		internal HqF()
		{
			// An empty list has the sentinel linked to itself both ways, which is what w() checks.
			this.t = new HqZ(null, null, null);
			this.t.kT(this.t);
			this.t.D(this.t);
		}
		internal bool w()
		{
			return this.t.D() == this.t;
		}
		public SI D()
		{
			return new HqF.pKI(this);
		}
		internal HqZ kU(HCB root)
		{
			return this.t.R.kT(root);
		}
		internal void kU(HqZ cell)
		{
			this.t.R.B(cell);
		}
		internal HqZ kX(HCB root)
		{
			return this.t.kT(root);
		}
		internal void kX(HqZ cell)
		{
			this.t.B(cell);
		}
		internal void G(HqF list)
		{
			this.aw().kT(list);
		}
		internal void kU(HqF list)
		{
			this.t.kT(list);
		}
		internal void kX(HqF list)
		{
			list.ar();
			this.G(list);
		}
		internal void Q(HqF list)
		{
			list.ar();
			this.kU(list);
		}
		internal HqZ L()
		{
			return this.t.P;
		}
		internal HqZ aw()
		{
			return this.t.R;
		}
		internal HCB aa()
		{
			// Removing from an empty list throws, while aE and ag instead return the sentinel's
			// null root.
			HqZ cell = this.t.P;
			if (cell == this.t)
			{
				throw new Exception("List is empty! Cannot remove any elements!");
			}
			HCB result = cell.w();
			cell.h();
			return result;
		}
		internal HCB aD()
		{
			HqZ cell = this.t.R;
			if (cell == this.t)
			{
				throw new Exception("List is empty! Cannot remove any elements!");
			}
			HCB result = cell.w();
			cell.h();
			return result;
		}
		internal HCB aE()
		{
			return this.t.P.w();
		}
		internal HCB ag()
		{
			return this.t.R.w();
		}
		internal void ar()
		{
			HqZ next = null;
			HqZ cell = this.t;
			do
			{
				next = cell.D();
				// Every cell, the sentinel included, swaps its P and R links. Stepping to K()
				// after the swap follows the old P link, so each cell is visited once.
				cell.kT(cell.K());
				cell.D(next);
				cell = cell.K();
			}
			while (cell != this.t);
		}
		public override string ToString()
		{
			string text = "[";
			SI iterator = this.D();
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
		private sealed class pKI : SI
		{
			internal HqZ current;
			private readonly HqF list;
			public pKI(HqF list)
			{
				this.list = list;
				this.current = this.list.t;
			}
			public bool HasNext
			{
				get
				{
					return this.current.P != this.list.t;
				}
			}
			public object F()
			{
				this.current = this.current.P;
				return this.current.w();
			}
			public void e()
			{
				// Unlinks the current cell and steps back to its predecessor, so the next F
				// continues with the cell after the removed one.
				HqZ previous = this.current.R;
				this.current.h();
				this.current = previous;
			}
		}
	}
}
