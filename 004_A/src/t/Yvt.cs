/*
 * Holds at most one active force and lets xx delegate to it, returning d unchanged when none is
 * set. a sets an aspect-ratio force, while s, h and M set a rectangle, a circle and an ellipse;
 * each wraps its shape in a YfG and replaces whatever force was active before. h() with no
 * arguments clears the active force. Each shape gets a margin derived from its size through
 * YYY.bYn.c and Yts.J, and is enlarged by that margin.
 */
using System;
namespace T
{
	internal sealed class Yvt : YfN
	{
		private YfN activeForce;
		private Yvx aspectRatioForce = new Yvx(1.0);
		/// <summary>
		/// Default bounds, which s overwrites before this force is ever made active.
		/// </summary>
		private YvA rectangleForce = new YvA(0.0, 0.0, 500.0, 500.0, 50.0);
		private Yvq ellipseForce = new Yvq();
		private YYm circleForce = new YYm();
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double b)
		{
			this.aspectRatioForce.a(b);
			YfG force = new YfG(this.aspectRatioForce, YfG.cch, 0.0, 1000.0);
			force.b(0.1);
			this.activeForce = force;
		}
		public void s(double b, double c, double d, double e)
		{
			if (d <= 0.0 || e <= 0.0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}
			double margin = YYY.bYn.c(10.0, Yts.J(50.0, Yts.J(d, e, 938, '΅') / 3.0, 163, '\u008C'), 946, 901);
			// Growing each side by margin makes YvA's inner force-free area match the requested
			// rectangle exactly. For example, s(0, 0, 300, 200) gives left −m and width 300 + 2m,
			// so halfWidth is 150 and centerX is 150.
			this.rectangleForce.h(b - margin, c - margin, d + 2.0 * margin, e + 2.0 * margin);
			this.rectangleForce.e(margin);
			YfG force = new YfG(this.rectangleForce, YfG.V, 0.0, 1.0);
			force.b(1.0);
			this.activeForce = force;
		}
		public void h(double b, double c, double d)
		{
			if (d <= 0.0)
			{
				throw new System.ArgumentException("Radius must be > 0");
			}
			double margin = YYY.bYn.c(10.0, Yts.J(50.0, d / 3.0, 173, '\u0082'), 26, 45);
			this.circleForce.a(new Yft(b, c, 0.0));
			this.circleForce.a(d + margin);
			this.circleForce.b(margin);
			YfG force = new YfG(this.circleForce, YfG.V, 0.0, 1.0);
			force.b(1.0);
			this.activeForce = force;
		}
		public void h()
		{
			this.activeForce = null;
		}
		public YYw xx(YYl b, YYD c, YYZ d)
		{
			if (this.activeForce != null)
			{
				return this.activeForce.xx(b, c, d);
			}
			return d;
		}
		public void M(double b, double c, double d, double e)
		{
			if (d <= 0.0 || e <= 0.0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}
			// As the rectangle, the ellipse grows its radii by the margin.
			double margin = YYY.bYn.c(10.0, Yts.J(50.0, Yts.J(d / 3.0, e / 3.0, 65, 'n'), 145, '¾'), 276, 291);
			this.ellipseForce.b(margin);
			// With border equal to the margin, Yvq's inner radius works out to d/2, half the
			// requested width.
			this.ellipseForce.a(new Yft(b + d * 0.5, c + e * 0.5, 0.0));
			this.ellipseForce.c(d * 0.5 + margin);
			this.ellipseForce.a(e * 0.5 + margin);
			YfG force = new YfG(this.ellipseForce, YfG.V, 0.0, 1.0);
			force.b(1.0);
			this.activeForce = force;
		}
	}
}
