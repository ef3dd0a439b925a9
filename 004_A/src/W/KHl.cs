/*
 * Nudges items toward a target width-to-height ratio. a compares ratio with the current dg/dh of
 * context.d(), and pp turns the resulting factor into a displacement.
 */
namespace W
{
	internal sealed class KHl : Kir
	{
		private double ratio;

		internal KHl(double ratio) : base()
		{
			this.ratio = ratio;
		}

		internal KHl() : this(0.2)
		{
		}

		public KiH pp(Kie item, Kis context, Kiw force)
		{
			KiH position = item.h0();
			double factor = a(context);
			if (ez.Xb.L(factor, 783, 895) || dJ.d(factor, 'ʑ', 733) || factor < 1e-07)
			{
				return force;
			}
			position.YX(context.d().dj(), force);
			// The displacement stretches x by factor and shrinks y by it: with factor 2 and a
			// vector of 10, 10, the force becomes 10, -5.
			force.pG(force.ex() * factor - force.ex(), force.ez() / factor - force.ez(), 0d);
			return force;
		}

		public double a()
		{
			return ratio;
		}

		public void a(double value)
		{
			ratio = value;
		}

		internal double a(Kis context)
		{
			double width = context.d().dg();
			double height = context.d().dh();
			double current = width / height;
			return KlY.W(ratio / current, 912, 1021);
		}
	}
}
