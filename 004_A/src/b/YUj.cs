/*
 * bb writes to force.e2 the negated position.e1() scaled by YUY.Q of context.h() and exponent
 * (default 1). The nested Fnb then applies weight through fM to nodes whose hw() is true.
 */
namespace b
{
	internal class YUj : Ybz
	{
		public virtual Ybt bb(Ybd node, YbG context, Ybs force)
		{
			Ybt position = node.h0();
			force.e2(-position.e1() * YUY.Q(context.h(), this.exponent));
			return force;
		}
		public virtual int b()
		{
			return this.exponent;
		}
		public virtual void a(int value)
		{
			this.exponent = value;
		}
		private int exponent = 1;
		public YUj() : base()
		{
		}
		sealed public class Fnb : YUj
		{
			public double a()
			{
				return this.weight;
			}
			public void a(double value)
			{
				this.weight = value;
			}
			public override Ybt bb(Ybd node, YbG context, Ybs force)
			{
				base.bb(node, context, force);
				if (node.hw())
				{
					force.fM(this.weight);
				}
				return force;
			}
			private double weight = 1.0;
			public Fnb() : base()
			{
			}
		}
	}
}
