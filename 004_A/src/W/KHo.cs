/*
 * Keeps one boundary constraint active at a time. a, t, F and A each configure a reused force,
 * wrap it in a new KiB and make it current, so the last call wins, and P clears it. pp hands each
 * item to the current force, or returns the force unchanged when none is set.
 */
namespace W
{
	using System;

	internal sealed class KHo : Kir
	{
		/// <summary>
		/// This is null until one of the setup methods runs.
		/// </summary>
		private Kir current;
		private KHl ratioForce;
		private KHJ rectangleForce;
		private KHQ ellipseForce;
		private Kii circleForce;

		public KHo()
		{
			ratioForce = new KHl(1d);
			rectangleForce = new KHJ(0d, 0d, 500d, 500d, 50d);
			ellipseForce = new KHQ();
			circleForce = new Kii();
		}

		public void a(double ratio)
		{
			ratioForce.a(ratio);
			// Only the ratio of the shared ratioForce changes; a fresh KiB wrapper with b set to
			// 0.1 replaces current.
			KiB weighted = new KiB(ratioForce, KiB.W, 0d, 1000d);
			weighted.b(0.1);
			current = weighted;
		}

		public void t(double x, double y, double width, double height)
		{
			if (width <= 0d || height <= 0d)
			{
				throw new ArgumentException("Width and height must be > 0");
			}
			double margin = Qf.aI.m(10d, ni.YK.C(50d, ni.YK.C(width, height, 408, 399) / 3d, 216, 207), 'Ɏ', 544);
			// The rectangle grows by margin on each side, and KHJ shrinks it by margin again. Its
			// inner half-width (width + 2m - 2m) / 2 therefore equals width / 2, so the push
			// starts exactly at the requested area.
			rectangleForce.w(x - margin, y - margin, width + 2d * margin, height + 2d * margin);
			rectangleForce.e(margin);
			KiB weighted = new KiB(rectangleForce, KiB.y, 0d, 1d);
			weighted.b(1d);
			current = weighted;
		}

		public void F(double x, double y, double radius)
		{
			if (radius <= 0d)
			{
				throw new ArgumentException("Radius must be > 0");
			}
			double margin = Qf.aI.m(10d, ni.YK.C(50d, radius / 3d, 238, 249), 'Ϙ', 950);
			circleForce.a(new Kio(x, y, 0d));
			circleForce.a(radius + margin);
			circleForce.b(margin);
			KiB weighted = new KiB(circleForce, KiB.y, 0d, 1d);
			weighted.b(1d);
			current = weighted;
		}

		public void P()
		{
			current = null;
		}

		public KiH pp(Kie item, Kis context, Kiw force)
		{
			if (current != null)
			{
				return current.pp(item, context, force);
			}
			return force;
		}

		public void A(double x, double y, double width, double height)
		{
			if (width <= 0d || height <= 0d)
			{
				throw new ArgumentException("width and height must be > 0");
			}
			// For 90 by 300 the margin is 30, so the radii become 75 and 180 around the area's
			// center.
			double margin = Qf.aI.m(10d, ni.YK.C(50d, ni.YK.C(width / 3d, height / 3d, 546, 565), 873, 894), '£', 205);
			ellipseForce.b(margin);
			ellipseForce.a(new Kio(x + width * 0.5, y + height * 0.5, 0d));
			// KHQ's inner radius is radiusX - margin, which here equals width / 2, so no force
			// acts inside the requested area along x.
			ellipseForce.c(width * 0.5 + margin);
			ellipseForce.a(height * 0.5 + margin);
			KiB weighted = new KiB(ellipseForce, KiB.y, 0d, 1d);
			weighted.b(1d);
			current = weighted;
		}
	}
}
