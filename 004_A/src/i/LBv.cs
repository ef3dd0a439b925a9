/*
 * Front constraint that holds at most one active LNU and forwards kk to it; with none set, the
 * vector comes back unchanged. Each setter (a for ratio, y for rectangle, w for circle, N for
 * ellipse) reconfigures its own reusable constraint and wraps it in a fresh LNI. That LNI replaces
 * whichever constraint was active, so only the last call counts, and C clears it.
 */
using System;
using OL;

namespace i
{
	internal sealed class LBv : LNU
	{
		private LNU activeConstraint;

		private LBa ratioConstraint;

		private LBk rectangleConstraint;

		private LBc ellipseConstraint;

		private LNN circleConstraint;

		public LBv ()
		{
			ratioConstraint = new LBa(1);
			rectangleConstraint = new LBk(0, 0, 500, 500, 50);
			ellipseConstraint = new LBc();
			circleConstraint = new LNN();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a (double ratio)
		{
			ratioConstraint.a(ratio);
			// Ratio mode is wrapped with LNI.T, 0, 1000 and b(0.1), unlike the shape modes, which
			// use LNI.S, 0, 1 and b(1).
			LNI constraint = new LNI(ratioConstraint, LNI.T, 0, 1000);
			constraint.b(0.1);
			this.activeConstraint = constraint;
		}

		public void y (double x, double y, double width, double height)
		{
			if (width <= 0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			if (height <= 0)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			// The margin is built from cP.M with 10 and wi.P with 50, applied to a third of
			// wi.P(width, height). The rectangle grows by it on every side: x=0, width=300 with
			// margin m becomes x=-m, width 300+2m.
			double margin = cP.M(10, wi.P(50, wi.P(width, height, 596, 516) / 3, 439, 487), 139, 'Ó');
			rectangleConstraint.r(x - margin, y - margin, width + 2 * margin, height + 2 * margin);
			rectangleConstraint.e(margin);
			LNI constraint = new LNI(rectangleConstraint, LNI.S, 0, 1);
			constraint.b(1);
			this.activeConstraint = constraint;
		}

		public void w (double x, double y, double radius)
		{
			if (radius <= 0)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			// The circle keeps its center, and its radius grows by the margin.
			double margin = cP.M(10, wi.P(50, radius / 3, 516, 596), 914, 'ϊ');
			circleConstraint.a(new LNv(x, y, 0));
			circleConstraint.a(radius + margin);
			circleConstraint.b(margin);
			LNI constraint = new LNI(circleConstraint, LNI.S, 0, 1);
			constraint.b(1);
			this.activeConstraint = constraint;
		}

		public void C ()
		{
			activeConstraint = null;
		}

		public LNB kk (LNO source, LNg layout, LNM vector)
		{
			if (this.activeConstraint != null)
			{
				return this.activeConstraint.kk(source, layout, vector);
			}
			return vector;
		}

		public void N (double x, double y, double width, double height)
		{
			if (width <= 0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			if (height <= 0)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			// As for the rectangle and circle, the ellipse's semi-axes grow by the margin.
			double margin = cP.M(10, wi.P(50, wi.P(width / 3, height / 3, 88, 8), 350, 270), 613, 'Ƚ');
			ellipseConstraint.b(margin);
			ellipseConstraint.a(new LNv(x + width * 0.5, y + height * 0.5, 0));
			ellipseConstraint.c(width * 0.5 + margin);
			ellipseConstraint.a(height * 0.5 + margin);
			LNI constraint = new LNI(ellipseConstraint, LNI.S, 0, 1);
			constraint.b(1);
			this.activeConstraint = constraint;
		}
	}
}
