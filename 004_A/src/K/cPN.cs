/*
 * Describes limits on where a layout may put nodes: none, a rectangle, a circle, an ellipse or an
 * aspect ratio. Each kind writes its limit into the context's single cTc stage through hK. The
 * cage kinds also hand cage objects to the context, in Cs through J and R and in CT through a and
 * Wo. Instances come only from the static factories and the shared M.
 */
using System.Runtime.CompilerServices;
using System.Resources;
using System.Xml.Serialization;
using y;

namespace k
{
	public abstract class cPN
	{
		internal abstract void hK(cNO context);

		internal virtual void Cs(cNO context, Ty graph)
		{
		}

		internal virtual void CT(cNO context, Ty graph)
		{
		}

		internal virtual cTc ho(cNO context)
		{
			// Returns the first cTc in the context's list, or creates and registers a new one, so
			// repeated calls on one context reuse the same stage.
			Tk cursor = ((TS)context.ab()).n();
			while (cursor.HasNext)
			{
				cNi item = (cNi)cursor.A();
				if (!(item is cTc))
				{
					continue;
				}
				return (cTc)item;
			}
			cTc stage = new cTc();
			context.a(stage);
			return stage;
		}

		/// <summary>
		/// The constructor is private, so only the nested classes can derive and the set of
		/// restriction kinds stays closed.
		/// </summary>
		private cPN()
		{
		}

		public static cPN X(double x, double y, double width, double height)
		{
			return new RectangularCage(x, y, width, height);
		}

		public static cPN X(double centerX, double centerY, double radius)
		{
			// The constructor takes radius before centerY, which is why the arguments are passed
			// in a different order.
			return new CircularCage(centerX, radius, centerY);
		}

		public static cPN O(double x, double y, double width, double height)
		{
			return new EllipticalCage(x, y, width, height);
		}

		public static cPN hE(double ratio)
		{
			return new AspectRatio(ratio);
		}

		/// <summary>
		/// A single shared instance whose hK calls H on the stage.
		/// </summary>
		public static readonly cPN M = new NoRestriction();

		private sealed class NoRestriction : cPN
		{
			internal override void hK(cNO context)
			{
				ho(context).H();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		private sealed class RectangularCage : cPN
		{
			private cNV cage;

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			public RectangularCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				// The same rectangle cage serves both roles in Cs and CT.
				cage = new cPj(new MM.Ai(x, y, width, height));
			}

			internal override void hK(cNO context)
			{
				ho(context).u(x, y, width, height);
			}

			internal override void Cs(cNO context, Ty graph)
			{
				context.J(cage);
				context.R(cage);
			}

			internal override void CT(cNO context, Ty graph)
			{
				context.a(cage);
				context.Wo(cage);
			}

			public override string ToString()
			{
				object[] parts = new object[8] { "Rectangular Cage OutputRestriction x:", x, " y:", y, " w:", width, " h:", height };
				return cDr.u(parts, 200, 173);
			}
		}

		private sealed class CircularCage : cPN
		{
			private cNV boundsCage;

			private cNV shapeCage;

			private readonly double centerX;

			private readonly double radius;

			private readonly double centerY;

			public CircularCage(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The bounds are the square around the circle. For example, center (10,20) and
				// radius 5 give a box at (5,15) with side 10, while shapeCage uses radius 5 on
				// both axes.
				boundsCage = new cPj(new MM.Ai(centerX - radius, centerY - radius, radius * 2.0, radius * 2.0));
				shapeCage = new cTG(centerX, centerY, radius, radius);
			}

			internal override void hK(cNO context)
			{
				ho(context).S(centerX, centerY, radius);
			}

			internal override void Cs(cNO context, Ty graph)
			{
				context.J(boundsCage);
				context.R(shapeCage);
			}

			internal override void CT(cNO context, Ty graph)
			{
				context.a(boundsCage);
				context.Wo(shapeCage);
			}

			public override string ToString()
			{
				object[] parts = new object[6] { "Circular Cage OutputRestriction center x:", centerX, " center y:", centerY, " radius:", radius };
				return cDr.u(parts, 372, 273);
			}
		}

		private sealed class EllipticalCage : cPN
		{
			private cNV boundsCage;

			private cNV shapeCage;

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			public EllipticalCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsCage = new cPj(new MM.Ai(x, y, width, height));
				// The ellipse sits centred in the given box with half its sizes as radii. For
				// example, (0,0,100,40) gives center (50,20) and radii 50 and 20.
				shapeCage = new cTG(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}

			internal override void hK(cNO context)
			{
				ho(context).q(x, y, width, height);
			}

			internal override void Cs(cNO context, Ty graph)
			{
				context.J(boundsCage);
				context.R(shapeCage);
			}

			internal override void CT(cNO context, Ty graph)
			{
				context.a(boundsCage);
				context.Wo(shapeCage);
			}

			public override string ToString()
			{
				object[] parts = new object[8] { "Elliptical Cage OutputRestriction x:", x, " y:", y, " width:", width, " height:", height };
				return cDr.u(parts, 517, 608);
			}
		}

		private sealed class AspectRatio : cPN
		{
			private readonly double ratio;

			public AspectRatio(double ratio)
			{
				this.ratio = ratio;
			}

			internal override void hK(cNO context)
			{
				ho(context).a(ratio);
			}

			public override string ToString()
			{
				string prefix = "Aspect Ratio OutputRestriction ";
				return wc.b<object, object>(prefix, ratio, 'ǚ', 'ƻ');
			}
		}
	}
}
