/*
 * Pulls nodes back toward the z = 0 plane: the z force is minus z times LBT.r of context.h() and
 * exponent. YSQ also calls force.ux(weight), with weight 1 by default, for nodes whose hw() holds.
 */
namespace i
{
	internal class LBz : LNU
	{
		private int exponent = 1;
		public virtual LNB kk(LNO node, LNg context, LNM force)
		{
			LNB position = node.h0();
			force.e2(-position.e1() * LBT.r(context.h(), exponent));
			return force;
		}
		public virtual int b()
		{
			return exponent;
		}
		public virtual void a(int value)
		{
			exponent = value;
		}
		public sealed class YSQ : LBz
		{
			public double a()
			{
				return weight;
			}
			public void a(double value)
			{
				weight = value;
			}
			public override LNB kk(LNO node, LNg context, LNM force)
			{
				base.kk(node, context, force);
				if (node.hw())
				{
					force.ux(weight);
				}
				return force;
			}
			private double weight = 1.0;
		}
	}
}
