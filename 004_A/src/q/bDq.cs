/*
 * Keeps a factor (0.2 by default) and turns it into a ratio using the diagram's il()/im()
 * proportion; h then writes an offset that multiplies one component of a position by that ratio
 * and divides the other by it.
 */
namespace q
{
	using System;

	sealed class bDq : xG
	{
		private double factor;

		internal bDq(double radius)
		{
			this.factor = radius;
		}
		
		internal bDq() : this(0.2d)
		{
		}
		
		public ZS h(xy graph, xi context, Zu dest)
		{
			ZS pos = graph.gp();
			
			double sizeRatio = a(context);
			
			if (bPr.m(sizeRatio, 615, 586) || Nf.Lz.K(sizeRatio, 153, 230) || sizeRatio < 0.0000001)
			{
				return dest;
			}
			
			pos.EX(context.d().io(), dest);
			// With ratio 2 and EX giving components 10 and 10, GL receives 10, -5 and 0.
			dest.GL((dest.gh() * sizeRatio) - dest.gh(), (dest.gi() / sizeRatio) - dest.gi(), 0);
			return dest;
		}
		
		public double a()
		{
			return this.factor;
		}
		public void  a(double value)
		{
			this.factor = value;
		}
		internal double a(xi context)
		{
			xl diagram = context.d();
			double dx = diagram.il();
			double dy = diagram.im();
			double sizeRatio = dx / dy;
			return iJ.u(this.factor / sizeRatio, '\u0289', 727);
		}
		internal static System.Type[] F<T>(T type, char key, int seed) where T : System.Type
		{
			return type.GetInterfaces();
		}
	}
}
