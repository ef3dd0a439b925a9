/*
 * Forwards bb to one active limiter, or returns the point unchanged when none is set. The setup
 * methods a, d, Q and u each reconfigure one of four reused limiter objects, wrap it in a new Ybh
 * and make that wrapper active. The last setup call therefore wins, and l switches limiting off.
 */
using System;

namespace b
{
	sealed internal class YUR : Ybz
	{
		/// <summary>
		/// Null until a setup method runs, and again after l.
		/// </summary>
		private Ybz activeLimiter;
		private YLx zoomLimiter;
		private YUb areaLimiter;
		private YUL boxLimiter;
		private YbE circleLimiter;

		public YUR()
		{
			zoomLimiter = new YLx(1d);
			areaLimiter = new YUb(0d, 0d, 500d, 500d, 50d);
			boxLimiter = new YUL();
			circleLimiter = new YbE();
		}

		/// <summary>
		/// Zoom limiting uses Ybh.F, range 0 to 1000 and b(0.1). The area, circle and box setups
		/// use Ybh.T, range 0 to 1 and b(1).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			zoomLimiter.a(value);
			Ybh limiter = new Ybh(zoomLimiter, Ybh.F, 0d, 1000d);
			limiter.b(0.1);
			activeLimiter = limiter;
		}

		/// <summary>
		/// Validation runs first, so bad sizes throw and keep the previous limiter active. The area
		/// grows by inset on every side: x 0, y 0, width 300 and height 200 with inset 20 become
		/// J(-20, -20, 340, 240).
		/// </summary>
		public void d(double x, double y, double width, double height)
		{
			if (width <= 0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}
			if (height <= 0)
			{
				throw new System.ArgumentException("Width and height must be > 0");
			}
			double inset = Ybi.FSm.h(10d, Eq.U(50d, Eq.U(width, height, 818, '̴') / 3d, 158, '\u0098'), 77, 63);
			areaLimiter.J(x - inset, y - inset, width + 2d * inset, height + 2d * inset);
			areaLimiter.e(inset);
			Ybh limiter = new Ybh(areaLimiter, Ybh.T, 0d, 1d);
			limiter.b(1d);
			activeLimiter = limiter;
		}

		/// <summary>
		/// The same threshold enlarges the radius passed to a and is also given to b.
		/// </summary>
		public void Q(double x, double y, double radius)
		{
			if (radius <= 0)
			{
				throw new System.ArgumentException("Radius must be > 0");
			}
			double threshold = Ybi.FSm.h(10d, Eq.U(50d, radius / 3d, 232, 'î'), 358, 276);
			circleLimiter.a((Ybt) new YLR(x, y, 0d));
			circleLimiter.a(radius + threshold);
			circleLimiter.b(threshold);
			Ybh limiter = new Ybh(circleLimiter, Ybh.T, 0d, 1d);
			limiter.b(1d);
			activeLimiter = limiter;
		}

		public void l()
		{
			activeLimiter = null;
		}

		public Ybt bb(Ybd view, YbG context, Ybs point)
		{
			if (activeLimiter != null)
			{
				return activeLimiter.bb(view, context, point);
			}
			else
			{
				return point;
			}
		}

		/// <summary>
		/// Works from the box centre: x 0, y 0, width 100 and height 40 give centre (50, 20) and
		/// half extents 50 + threshold and 20 + threshold.
		/// </summary>
		public void u(double x, double y, double width, double height)
		{
			if (width <= 0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}
			if (height <= 0)
			{
				throw new System.ArgumentException("width and height must be > 0");
			}
			// Threshold is taken from a third of the box sides, combined with 50 and 10 as above,
			// and is added to the half extents.
			double threshold = Ybi.FSm.h(10d, Eq.U(50d, Eq.U(width / 3d, height / 3d, 446, 'Ƹ'), 272, 'Ė'), 873, 795);
			boxLimiter.b(threshold);
			boxLimiter.a((Ybt) new YLR(x + width * 0.5, y + height * 0.5, 0d));
			boxLimiter.c(width * 0.5 + threshold);
			boxLimiter.a(height * 0.5 + threshold);
			Ybh limiter = new Ybh(boxLimiter, Ybh.T, 0d, 1d);
			limiter.b(1d);
			activeLimiter = limiter;
		}
	}

}
