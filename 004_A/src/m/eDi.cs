/*
 * Runs flow compaction through m on the vertical and then the horizontal graph. ROF and ROG are
 * value providers: ROF gives a fixed number for every item, and ROG gives 0.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed partial class eDi : eDs
	{
		public void gK(eDp eDp, eHe vertical, eHe horizontal)
		{
			WJ.Q((object)this, 3, "Flow Compaction");
			this.m(vertical);
			this.m(horizontal);
		}

		public eDi()
		{
		}

		private sealed class ROF : Re
		{
			private readonly int value;

			public ROF(int value)
			{
				this.value = value;
			}

			public override int L(object item)
			{
				return this.value;
			}
		}

		private sealed class ROG : Re
		{
			public ROG()
			{
			}

			public override int L(object item)
			{
				return 0;
			}
		}
	}
}
