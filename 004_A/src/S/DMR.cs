/*
 * Distorts node positions around a center. NOW scales the distance from its center, with aspect
 * applied to the second offset, while NOB scales each axis separately, using yFactor on the
 * second. Both multiply distances below innerRadius by scale, bend them smoothly between the two
 * radii, and shift them by a constant beyond outerRadius. An instance keeps a list of transforms
 * that Ok applies in turn, while the static A, h and H apply a single transform directly to a
 * graph.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	public class DMR : Rq
	{
		public interface NOq
		{

			void TR(KR.WH a);
		}
		private sealed class NOW : NOq
		{
			private DR center;

			private double innerRadius;

			private double outerRadius;

			private double scale;

			private double falloff;

			private double offset;

			private double aspect;

			public NOW(DR center, double innerRadius, double outerRadius, double scale) : this(center, innerRadius, outerRadius, 1d, scale)
			{
			}

			public NOW(DR center, double innerRadius, double outerRadius, double aspect, double scale)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.scale = scale;
				this.aspect = aspect;
				// falloff and offset make the three pieces meet. With scale 2, inner 10 and outer
				// 20, falloff is 1/20 = 0.05 and offset is 40 - 5 = 35, so 10 maps to 20, 20 maps
				// to 35 from both sides, and the slope at 20 falls to 1, matching the outer piece.
				// Equal radii divide by zero.
				falloff = (scale - 1d) / (2d * (outerRadius - innerRadius));
				offset = scale * outerRadius - falloff * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void TR(KR.WH point)
			{
				double dx = point.H - center.S;
				// Dividing by aspect here and multiplying by it again at the end scales the second
				// offset by aspect around the distortion.
				double dy = (point.c - center.J) / aspect;
				double dist = aL.S(dx * dx + dy * dy, 879, 779);
				// A point exactly at the center has no direction, so it is left where it is.
				if (dist == 0d) return;
				double scaled;
				if (dist < innerRadius)
					scaled = dist * scale;
				else if (dist < outerRadius)
					scaled = dist * scale - (dist - innerRadius) * (dist - innerRadius) * falloff;
				else
					scaled = offset + dist - outerRadius;

				// The point moves along its offset from the center by the factor scaled/dist.
				point.H = center.S + dx * scaled / dist;
				point.c = center.J + aspect * dy * scaled / dist;
			}
		}

		private sealed class NOB : NOq
		{
			private DR center;

			private double yFactor;

			private double innerRadius;

			private double outerRadius;

			private double scale;

			private double falloff;

			private double offset;

			public NOB(DR center, double innerRadius, double outerRadius, double yFactor, double scale)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.yFactor = yFactor;
				this.scale = scale;
				falloff = (scale - 1d) / (2d * (outerRadius - innerRadius));
				offset = scale * outerRadius - falloff * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void TR(KR.WH point)
			{
				double dx = point.H - center.S;
				double dy = point.c - center.J;
				// The first axis is handled on its own: the b result for dx is scaled, and the
				// sign of dx is put back, so a dx of 0 or less takes the negated value.
				double dist = DLP.NXB.b(dx, 954, 949);
				double scaled;
				if (dist == 0d)
					scaled = 0d;
				else if (dist < innerRadius)
					scaled = dist * scale;
				else if (dist < outerRadius)
					scaled = dist * scale - (dist - innerRadius) * (dist - innerRadius) * falloff;
				else
					scaled = offset + dist - outerRadius;

				point.H = center.S + ((dx > 0d) ? scaled : (-scaled));
				// The second axis repeats this with the b result for dy multiplied by yFactor
				// before scaling and divided by it afterwards; there is no separate zero check
				// here.
				dist = DLP.NXB.b(dy, 945, 958) * yFactor;
				if (dist < innerRadius)
					scaled = dist * scale;
				else if (dist < outerRadius)
					scaled = dist * scale - (dist - innerRadius) * (dist - innerRadius) * falloff;
				else
					scaled = offset + dist - outerRadius;

				point.c = center.J + ((dy > 0d) ? scaled : (-scaled)) / yFactor;
			}
		}

		private eI transforms;

		public DMR() : base()
		{
			transforms = new KD();
		}

		public virtual void H(DR a, double b, double c, double d)
		{
			// Transforms added here have aspect 1; b is the inner radius, c the outer radius and d
			// the scale.
			transforms.Add(new NOW(a, b, c, d));
		}

		public virtual void H(DR a, double b, double c, double d, double e)
		{
			// Adds an NOB, where d is yFactor and e is scale.
			transforms.Add(new NOB(a, b, c, d, e));
		}

		public virtual bool Om(KX a)
		{
			return true;
		}

		public virtual void Ok(KX a)
		{
			KR.WH point = new KR.WH();
			eR nodes = a.pL();
			while (nodes.L)
			{
				point.H = a.U(nodes.A);
				point.c = a.Q(nodes.A);
				// Each node passes through every stored transform in index order, each seeing the
				// previous one's output, before the result is written back with a.A.
				for (int i = 0; i < transforms.c; i++)
				{
					NOq transform = (NOq)transforms.A(i);
					transform.TR(point);
				}
				a.A(nodes.A, point.H, point.c);
				nodes.h();
			}
		}

		/// <summary>
		/// Single-use form: b and c form the center, d and e the radii, g the scale, with aspect 1;
		/// nothing is stored on an instance.
		/// </summary>
		public static void A(KX a, double b, double c, double d, double e, double
				g)
		{
			H(a, (NOq)(new NOW(new DR(b, c), d, e, g)));
		}

		public static void h(KX a, double b, double c, double d, double e, double
				g, double i)
		{
			H(a, (NOq)(new NOB(new DR(b, c), d, e, g, i)));
		}

		/// <summary>
		/// Same per-node loop as Ok, but with one given transform.
		/// </summary>
		public static void H(KX a, NOq b)
		{
			KR.WH point = new KR.WH();
			eR nodes = a.pL();
			while (nodes.L)
			{
				point.H = a.U(nodes.A);
				point.c = a.Q(nodes.A);
				b.TR(point);
				a.A(nodes.A, point.H, point.c);
				nodes.h();
			}
		}
	}
}
