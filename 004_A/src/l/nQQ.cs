/*
 * Moves the two values read from each element of a pn through magnifying lenses. Inside the inner
 * radius, each lens scales the offset from its focus by a factor. Between the inner and outer
 * radii it blends through a quadratic band, and beyond the outer radius it adds a constant shift.
 * An instance keeps an ordered list of lenses that nj applies in turn; the static methods b, j and
 * u apply a single lens.
 */
namespace l
{
	public class nQQ : sp
	{
		/// <summary>
		/// Lenses are stored in the order they are added. Each lens works on the output of the one
		/// before it, so changing the order changes the result.
		/// </summary>
		private DX lenses;

		public nQQ()
		{
			lenses = new DB();
		}

		/// <summary>
		/// Sets inner radius d, outer radius e and factor f, with an aspect ratio of 1.
		/// </summary>
		public virtual void u(ni c, double d, double e, double f)
		{
			lenses.Add(new RadialLens(c, d, e, f));
		}

		/// <summary>
		/// Sets inner radius d, outer radius e, vertical scale f and factor g.
		/// </summary>
		public virtual void Y(ni c, double d, double e, double f, double g)
		{
			lenses.Add(new AxisLens(c, d, e, f, g));
		}

		public virtual bool nR(pn c)
		{
			return true;
		}

		/// <summary>
		/// For each element from c.Eu(), reads k and r into point, runs point through every lens,
		/// writes it back with c.I, then advances with e().
		/// </summary>
		public virtual void nj(pn c)
		{
			Dj.LU point = new Dj.LU();
			DM cursor = c.Eu();
			while (cursor.r)
			{
				point.Y = c.k(cursor.c);
				point.Q = c.r(cursor.c);
				int index;
				for (index = 0; index < lenses.i; index++)
				{
					Abv lens = (Abv)lenses.M(index);
					lens.wO(point);
				}
				c.I(cursor.c, point.Y, point.Q);
				cursor.e();
			}
		}

		/// <summary>
		/// The focus is built from d and e; f, g and h are the inner radius, outer radius and
		/// factor.
		/// </summary>
		public static void b(pn c, double d, double e, double f, double g, double h)
		{
			u(c, new RadialLens(new ni(d, e), f, g, h));
		}

		/// <summary>
		/// The focus is built from d and e; then f is inner, g outer, h vertical scale and i
		/// factor.
		/// </summary>
		public static void j(pn c, double d, double e, double f, double g, double h, double i)
		{
			u(c, new AxisLens(new ni(d, e), f, g, h, i));
		}

		public static void u(pn c, Abv d)
		{
			Dj.LU point = new Dj.LU();
			DM cursor = c.Eu();
			while (cursor.r)
			{
				point.Y = c.k(cursor.c);
				point.Q = c.r(cursor.c);
				d.wO(point);
				c.I(cursor.c, point.Y, point.Q);
				cursor.e();
			}
		}

		private sealed class RadialLens : Abv
		{
			private ni center;

			private double innerRadius;

			private double outerRadius;

			private double magnification;

			private double curvature;

			private double offset;

			private double aspectRatio;

			public RadialLens(ni focus, double inner, double outer, double factor)
				: this(focus, inner, outer, 1.0, factor)
			{
			}

			public RadialLens(ni focus, double inner, double outer, double aspect, double factor)
			{
				center = focus;
				innerRadius = inner;
				outerRadius = outer;
				magnification = factor;
				aspectRatio = aspect;
				// At the outer radius the band value equals offset and its slope is 1, so the
				// pieces join smoothly. Example: inner 10, outer 30 and factor 3 give curvature
				// 0.05 and offset 70.
				curvature = (factor - 1.0) / (2.0 * (outer - inner));
				offset = factor * outer - curvature * (outer - inner) * (outer - inner);
			}

			public void wO(Dj.LU c)
			{
				double dx = c.Y - center.bc;
				// The aspect ratio divides dy here and multiplies it back on write-back, so Q
				// returns in its original units.
				double dy = (c.Q - center.bd) / aspectRatio;
				double distance = DH.NT.I(dx * dx + dy * dy, 661, '\u02f1');
				// A point on the focus is left as it is, which also avoids dividing by distance
				// below.
				if (distance == 0.0)
				{
					return;
				}
				double scaled;
				// With inner 10, outer 30 and factor 3, distance 5 maps to 15, 20 to 55, 30 to 70
				// and 40 to 80.
				if (distance < innerRadius)
				{
					scaled = distance * magnification;
				}
				else if (distance < outerRadius)
				{
					scaled = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * curvature;
				}
				else
				{
					scaled = offset + distance - outerRadius;
				}
				// Scaling by scaled/distance keeps the direction from the focus and changes only
				// the length.
				c.Y = center.bc + dx * scaled / distance;
				c.Q = center.bd + aspectRatio * dy * scaled / distance;
			}
		}

		private sealed class AxisLens : Abv
		{
			private ni center;

			private double verticalScale;

			private double innerRadius;

			private double outerRadius;

			private double magnification;

			private double curvature;

			private double offset;

			public AxisLens(ni focus, double inner, double outer, double scale, double factor)
			{
				center = focus;
				innerRadius = inner;
				outerRadius = outer;
				verticalScale = scale;
				magnification = factor;
				curvature = (factor - 1.0) / (2.0 * (outer - inner));
				offset = factor * outer - curvature * (outer - inner) * (outer - inner);
			}

			public void wO(Dj.LU c)
			{
				double dx = c.Y - center.bc;
				double dy = c.Q - center.bd;
				double distance = nfX.ATh.E(dx, 'c', 52);
				// Only the centre itself returns early; a node straight above or below it still
				// has its vertical offset mapped.
				if (distance == 0.0 && dy == 0.0)
				{
					return;
				}
				double newX;
				if (distance < innerRadius)
				{
					newX = distance * magnification;
				}
				else if (distance < outerRadius)
				{
					newX = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * curvature;
				}
				else
				{
					newX = offset + distance - outerRadius;
				}
				// The sign of dx selects the side, and dx of 0 takes -newX.
				c.Y = center.bc + ((dx > 0.0) ? newX : (0.0 - newX));
				// The vertical scale is applied to the distance before mapping and is divided
				// back out afterwards.
				distance = nfX.ATh.E(dy, 'ˌ', 667) * verticalScale;
				double newY;
				if (distance < innerRadius)
				{
					newY = distance * magnification;
				}
				else if (distance < outerRadius)
				{
					newY = distance * magnification - (distance - innerRadius) * (distance - innerRadius) * curvature;
				}
				else
				{
					newY = offset + distance - outerRadius;
				}
				c.Q = center.bd + ((dy > 0.0) ? newY : (0.0 - newY)) / verticalScale;
			}
		}

		public interface Abv
		{
			void wO(Dj.LU p0);
		}
	}
}
