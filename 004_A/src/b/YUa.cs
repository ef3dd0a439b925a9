namespace b
{
	/// <summary>
	/// Registers the handling of nodes that keep their relative positions as a fixed group.
	/// </summary>
	internal sealed class YUa : YLt
	{
		public static readonly object P = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";

		public override void fG(YbV cl)
		{
			base.fG(cl);
			B(cl, typeof(YLz));
			((tL)cl).Y(new YUx());
			YUW tmp = new YUW(cl);
			cl.b(tmp);
			cl.l(new Fnq(tmp));
		}

		private sealed class Fnq : Ybj
		{
			private readonly YUW handler;

			public Fnq(YUW candidate)
			{
				handler = candidate;
			}

			public void sb(YbG context,Ybk calc)
			{
				handler.H(calc);
			}
		}

	}
}
