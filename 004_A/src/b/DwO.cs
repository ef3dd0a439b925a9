/*
 * Describes where a layout's output may go: anywhere, inside a rectangle, a circle or an ellipse,
 * or at an aspect ratio. Each of these is a private nested subclass built by the static factories
 * f, S, j and P, and bxg is the shared instance with no restriction. uq hands the restriction's
 * values to a DDK stage that j finds among layout.ab() or creates. The three cages also build
 * their stages once, in their constructors: a DwN for the bounding rectangle and, for the circle
 * and ellipse, a Dwx for the shape. vD and vo pass these stages to the layout.
 */
namespace B
{
	public abstract class DwO
	{
		public static readonly DwO bxg = new NoRestriction();

		/// <summary>
		/// With a private constructor only nested classes can derive, so the five variants here are
		/// the whole set.
		/// </summary>
		private DwO()
		{
		}

		public static DwO f(double x, double y, double width, double height)
		{
			return new RectangularCage(x, y, width, height);
		}

		public static DwO S(double centerX, double centerY, double radius)
		{
			// The arguments are reordered to match the CircularCage constructor, which takes the
			// radius second.
			return new CircularCage(centerX, radius, centerY);
		}

		public static DwO j(double x, double y, double width, double height)
		{
			return new EllipticalCage(x, y, width, height);
		}

		public static DwO P(double ratio)
		{
			return new AspectRatio(ratio);
		}

		internal abstract void uq(DML layout);

		internal virtual void vD(DML layout, wa graph)
		{
		}

		internal virtual void vo(DML layout, wa graph)
		{
		}

		/// <summary>
		/// Returns the first DDK among the stages that layout.ab() yields. If there is none, a new
		/// DDK is passed to layout.a and then returned.
		/// </summary>
		internal virtual DDK j(DML layout)
		{
			wq cursor = ((wi)layout.ab()).B();
			while (cursor.M)
			{
				DMR stage = (DMR)cursor.m();
				if (stage is DDK)
				{
					return (DDK)stage;
				}
			}
			DDK created = new DDK();
			layout.a(created);
			return created;
		}

		private sealed class NoRestriction : DwO
		{
			internal override void uq(DML layout)
			{
				// Passes no values to the DDK and only calls X on it.
				j(layout).X();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		private sealed class RectangularCage : DwO
		{
			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			/// <summary>
			/// Built once per cage, so the same DwN instance reaches both vD and vo.
			/// </summary>
			private zz boundsStage;

			public RectangularCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.boundsStage = new DwN(new Db.dR(x, y, width, height));
			}

			internal override void uq(DML layout)
			{
				j(layout).Q(this.x, this.y, this.width, this.height);
			}

			internal override void vD(DML layout, wa graph)
			{
				// The rectangle passes boundsStage to both E and X, whereas the round cages pass
				// their Dwx shape stage to X.
				layout.E(this.boundsStage);
				layout.X(this.boundsStage);
			}

			internal override void vo(DML layout, wa graph)
			{
				layout.a(this.boundsStage);
				layout.Ia(this.boundsStage);
			}

			public override string ToString()
			{
				return "Rectangular Cage OutputRestriction x:" + this.x + " y:" + this.y + " w:" + this.width + " h:" + this.height;
			}
		}

		private sealed class CircularCage : DwO
		{
			private readonly double centerX;

			private readonly double radius;

			private readonly double centerY;

			private zz boundsStage;

			private zz shapeStage;

			public CircularCage(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// Bounding square of the circle: a center of 50 and a radius of 10 give a corner
				// at 40 and a side of 20.
				this.boundsStage = new DwN(new Db.dR(centerX - radius, centerY - radius, radius * 2.0, radius * 2.0));
				this.shapeStage = new Dwx(centerX, centerY, radius, radius);
			}

			internal override void uq(DML layout)
			{
				j(layout).i(this.centerX, this.centerY, this.radius);
			}

			internal override void vD(DML layout, wa graph)
			{
				layout.E(this.boundsStage);
				layout.X(this.shapeStage);
			}

			internal override void vo(DML layout, wa graph)
			{
				layout.a(this.boundsStage);
				layout.Ia(this.shapeStage);
			}

			public override string ToString()
			{
				return "Circular Cage OutputRestriction center x:" + this.centerX + " center y:" + this.centerY + " radius:" + this.radius;
			}
		}

		private sealed class EllipticalCage : DwO
		{
			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			private zz boundsStage;

			private zz shapeStage;

			public EllipticalCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.boundsStage = new DwN(new Db.dR(x, y, width, height));
				// Center and half-sizes of the ellipse: x 0 and width 100 give a center of 50 and
				// a half-width of 50, while the DwN uses the full rectangle.
				this.shapeStage = new Dwx(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}

			internal override void uq(DML layout)
			{
				j(layout).w(this.x, this.y, this.width, this.height);
			}

			internal override void vD(DML layout, wa graph)
			{
				layout.E(this.boundsStage);
				layout.X(this.shapeStage);
			}

			internal override void vo(DML layout, wa graph)
			{
				layout.a(this.boundsStage);
				layout.Ia(this.shapeStage);
			}

			public override string ToString()
			{
				return "Elliptical Cage OutputRestriction x:" + this.x + " y:" + this.y + " width:" + this.width + " height:" + this.height;
			}
		}

		private sealed class AspectRatio : DwO
		{
			private readonly double ratio;

			public AspectRatio(double ratio)
			{
				this.ratio = ratio;
			}

			/// <summary>
			/// Builds no stages and keeps the empty vD and vo, so this variant acts only through
			/// the DDK.
			/// </summary>
			internal override void uq(DML layout)
			{
				j(layout).a(this.ratio);
			}

			public override string ToString()
			{
				return "Aspect Ratio OutputRestriction " + this.ratio;
			}
		}
	}
}
