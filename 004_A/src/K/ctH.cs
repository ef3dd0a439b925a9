/*
 * Defines a cjK built with mode cjK.DCC.H whose ql always returns rd.j. Its Nq hands out a DLV,
 * whose NE passes the stored node and the first Xd to d and ignores the other two.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{

	public partial class ctH : cjK
	{

		public ctH() : base(cjK.DCC.H)
		{
		}

		protected override rd ql(Hg node)
		{
			return rd.j;
		}

		public override rK Nq(rV layout, Xa graph, Hg node)
		{
			return new ctH.DLV(this, node);
		}

		private sealed class DLV : rK
		{

			private readonly Hg node;

			private readonly ctH owner;

			public DLV(ctH owner, Hg node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void NE(Xd a, Xd b, Xd c)
			{
				d(this.node, a);
			}

			public void SX()
			{
			}
		}
	}

}
