/*
 * Computes a force along the offset from a node's position to center, measured over an ellipse:
 * the vertical part is rescaled by radiusY / radiusX, and the force acts only in a band of width
 * borderWidth just inside radiusX. The static w routine is a separate switch-driven state loop.
 */
using System;
namespace b
{
	sealed internal class YUL : Ybz
	{
		private double borderWidth;
		private double radiusX;
		private double radiusY;
		private Ybt center;
		public YUL()
		{
			this.center = new YLR();
		}
		public double b()
		{
			return this.borderWidth;
		}
		public void b(double value)
		{
			this.borderWidth = value;
		}
		public double c()
		{
			return this.radiusX;
		}
		public void c(double value)
		{
			this.radiusX = value;
		}
		public double a()
		{
			return this.radiusY;
		}
		public void a(double value)
		{
			this.radiusY = value;
		}
		public Ybt d()
		{
			return this.center;
		}
		public void a(Ybt value)
		{
			this.center = value;
		}
		public Ybt bb(Ybd node, YbG context, Ybs force)
		{
			Ybt position = node.h0();
			// Dividing dy by ratio stretches the vertical offset so the ellipse is measured as a
			// circle of radius radiusX; for example, radiusX 100 and radiusY 50 give a ratio of
			// 0.5, which doubles dy.
			double ratio = this.radiusY / this.radiusX;
			double dx = this.center.ex() - position.ex();
			double dy = this.center.ez() - position.ez();
			dy /= ratio;
			double distance = YkR.FDY.h(dx * dx + dy * dy, 561, 546);
			double innerRadius = this.radiusX - this.borderWidth;
			if (this.borderWidth <= 0.0)
			{
				return force;
			}
			if (innerRadius <= 0.0)
			{
				return force;
			}
			// Inside the inner radius nothing is written, so the values the caller passed in force
			// stand.
			if (distance < innerRadius)
			{
				return force;
			}
			// strength runs from 0 at innerRadius to 1 at radiusX: with radiusX 100 and
			// borderWidth 20, innerRadius is 80, and a distance of 90 gives 0.5.
			double strength = (distance - innerRadius) / this.borderWidth;
			double forceX = dx / distance * strength;
			double forceY = dy / distance * strength;
			// Multiplying by ratio undoes the earlier stretch of dy.
			forceY *= ratio;
			force.ey(forceX);
			force.e0(forceY);
			force.e2(0.0);
			return force;
		}
		internal static float w(float value, float limit, short key, int seed)
		{
			float result = default(float);
			int counter = 0;
			int state = 0;
			byte[] lookup = pV.mT.lD;
			int[] offsets = bW.pB;
			byte[] targets = YOL.F;
			char[] codes = Yq.pk;
			while (true)
			{
				switch (state)
				{
				case 0:
					// State 7 is reached only from this zero case, and it stores Math.Min(value,
					// limit).
					switch (((seed ^ key) - 59) ^ counter)
					{
					case 0:
						state = 7;
						break;
					default:
						state = offsets[40] - 46582;
						break;
					}
					break;
				case 1:
				case 2:
				case 10:
					counter++;
					state = codes[404] - 43704;
					break;
				case 4:
					state = 0;
					break;
				case 5:
					counter = 0;
					state = 0;
					break;
				case 6:
					state = targets[7];
					break;
				case 7:
					result = Math.Min(value, limit);
					state = lookup[436] - lookup[27];
					break;
				case 8:
					return result;
				case 9:
					result = value;
					state = targets[7];
					break;
				default:
					state = lookup[341];
					break;
				}
			}
		}
	}
}
