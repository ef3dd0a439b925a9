/*
 * A cell of HqF's circular list holding one HCB root, with P as its next link and R as its
 * previous link.
 */
namespace E
{
	internal sealed class HqZ
	{
		internal HCB L;
		internal HqZ P;
		internal HqZ R;
		internal HqZ(HCB root, HqZ next, HqZ previous)
		{
			this.L = root;
			this.P = next;
			this.R = previous;
		}
		internal HCB w()
		{
			return this.L;
		}
		internal void kT(HqZ next)
		{
			this.P = next;
		}
		internal void D(HqZ previous)
		{
			this.R = previous;
		}
		internal HqZ D()
		{
			return this.P;
		}
		internal HqZ K()
		{
			return this.R;
		}
		internal void h()
		{
			// Only the neighbors are relinked; this cell keeps its own P and R.
			this.P.D(this.R);
			this.R.kT(this.P);
		}
		internal void B(HqZ cell)
		{
			cell.kT(this.P);
			cell.D(this);
			this.P.D(cell);
			this.kT(cell);
		}
		internal void kT(HqF list)
		{
			if (!list.w())
			{
				// Splices a non-empty list's cells in directly after this cell, with the list's
				// last cell placed before the old P.
				this.P.D(list.aw());
				list.aw().kT(this.P);
				this.kT(list.L());
				list.L().D(this);
			}
		}
		internal HqZ kT(HCB root)
		{
			HqZ cell = new HqZ(root, this.P, this);
			this.P.D(cell);
			this.kT(cell);
			return cell;
		}
	}
}
