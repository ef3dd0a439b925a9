/*
 * Flow compaction that runs G on the vertical, then the horizontal network. SnS reports its
 * constructor's cost for any item, and SnJ always reports zero.
 */
namespace E
{
	internal sealed partial class AhM:Ahn
	{
		public void bH(AhY layout, Anp verticalNetwork, Anp horizontalNetwork)
		{
			Yt.C(this, 3, "Flow Compaction");
			G(verticalNetwork);
			G(horizontalNetwork);
		}

		private sealed class SnS:vu
		{
			private readonly int cost;

			public SnS(int cost)
			{
				this.cost = cost;
			}

			public override int C(object item)
			{
				return cost;
			}
		}

		private sealed class SnJ:vu
		{
			public override int C(object item)
			{
				return 0;
			}
		}
	}
}
