/*
 * Marks edges and nodes of a representation. An edge's mark is a flag on the YQi record that Ib
 * supplies and jO returns, and a node counts as marked when its jj value is 3.
 */
using @zc;

namespace @i
{

	/// <summary>
	/// An orthogonal representation that marks edges and bend nodes.
	/// </summary>
	internal sealed class LMB : LOh
	{

		public bool a(Lz lz)
		{
			// The cast works only if jO returns a record made by Ib; any other type throws
			// InvalidCastException.
			return ((YQi) (object) this.jO(lz)).a();
		}

		public void jT(Lz lz)
		{
			((YQi) (object) this.jO(lz)).a(true);
		}

		protected override LOh.YQt Ib()
		{
			LMB.YQi l = new LMB.YQi(this);
			return l;
		}

		public bool a(NF nf)
		{
			return jj(nf) == 3;
		}

		public void jT(NF nf)
		{
			  this.QW(nf, 3);
		}

		public LMB(zaldaNia.jalsaTro.Algorithms.Graph b) : base(b)
		{
		}

		public sealed class YQi : LOh.YQt
		{
			private bool marked;
			private readonly LMB owner;

			public bool a()
			{
				return marked;
			}

			public void a(bool value)
			{
				marked = value;
			}

			internal YQi(LMB f) : base(f)
			{
				owner = f;
			}
		}
	}

}
