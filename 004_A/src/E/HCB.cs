/*
 * Represents a second node for owner on the side of child. It reports owner's number and owner
 * itself as its real node, keeps its own edge list, and records whether it has been merged into
 * owner. B marks the merge and unlinks the cell that kc stored, and w flips its orientation.
 */
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace E
{
	internal sealed class HCB : HqX
	{
		private Hqk owner;
		private Hqk child;
		private HqZ cell;
		private bool merged;
		internal HCB(Hqk owner, Hqk child) : base()
		{
			this.owner = owner;
			this.child = child;
		}
		public override string ToString()
		{
			if (this.M != null)
			{
				return new StringBuilder().Append(this.Ik()).Append("^").Append(this.child.Ik()).Append(": ").Append(this.M).ToString();
			}
			return new StringBuilder().Append(this.Ik()).Append("^").Append(this.child.Ik()).ToString();
		}
		internal override string IR()
		{
			return this.Ik() + "^" + this.child.Ik();
		}
		internal override Hqk Iy()
		{
			return this.owner;
		}
		internal Hqk i()
		{
			return this.child;
		}
		internal void w()
		{
			// Swaps the two ends of the edge list, then negates the sign of child's parent edge.
			// The null check guards only the second step.
			this.M.K();
			if (this.child != null)
			{
				this.child.lp().RP();
			}
		}
		internal void B()
		{
			this.merged = true;
			if (this.cell != null)
			{
				// Unlinking the stored cell takes this root out of the list it was added to.
				// Clearing the field keeps a second call from unlinking it again.
				this.cell.h();
			}
			this.cell = null;
		}
		internal void G()
		{
			this.merged = false;
		}
		internal void kc(HqZ cell)
		{
			this.cell = cell;
		}
		internal override int Ik()
		{
			return this.owner.Ik();
		}
		internal bool kc(int number)
		{
			// True when child's low point is below number; B(int) tests for equality instead.
			return this.child.lU() < number;
		}
		internal bool B(int number)
		{
			return this.child.lU() == number;
		}
		internal override bool IW()
		{
			return this.merged;
		}
	}
}
