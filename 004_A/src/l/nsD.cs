/*
 * Restriction objects for the output area, made only through the static factories because the
 * constructor is private. Each kind configures the algorithm's npf stage in Qp through Y. The cage
 * kinds also hold extra stages built once in their constructors: iV passes them to algorithm.m and
 * algorithm.I, and iy passes them to algorithm.a and algorithm.Us. The base iV and iy do nothing,
 * so the none and aspect-ratio kinds add no stages.
 */
namespace l
{
	public abstract class nsD
	{
		internal abstract void Qp(nnw algorithm);

		internal virtual void iV(nnw algorithm, pn graph)
		{
		}

		internal virtual void iy(nnw algorithm, pn graph)
		{
		}

		internal virtual npf Y(nnw algorithm)
		{
			// Returns the first npf found in the collection from algorithm.ab(), and creates and
			// adds one only when none is there, so repeated calls share one stage.
			DV stages = ((Dy)algorithm.ab()).n();
			while (stages.J)
			{
				nnj stage = (nnj)stages.i();
				if (stage is npf)
				{
					return (npf)stage;
				}
			}
			npf restriction = new npf();
			algorithm.a((nnj)restriction);
			return restriction;
		}

		private nsD()
		{
		}

		public static nsD u(double x, double y, double width, double height)
		{
			return new nsD.Arm(x, y, width, height);
		}

		/// <summary>
		/// Arb's constructor takes the radius second, so the arguments are reordered here.
		/// </summary>
		public static nsD W(double centerX, double centerY, double radius)
		{
			return new nsD.Arb(centerX, radius, centerY);
		}

		public static nsD P(double x, double y, double width, double height)
		{
			return new nsD.Arw(x, y, width, height);
		}

		public static nsD G(double ratio)
		{
			return new nsD.Ari(ratio);
		}

		/// <summary>
		/// Shared instance for no restriction; its Qp calls A() on the npf stage.
		/// </summary>
		public static readonly nsD I = new nsD.ArE();

		private sealed class ArE : nsD
		{
			public ArE()
			{
			}

			internal override void Qp(nnw algorithm)
			{
				this.Y(algorithm).A();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		private sealed class Arm : nsD
		{
			private nnH cageStage;

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			public Arm(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				// The same nsO cage goes to both calls in iV and in iy.
				this.cageStage = new nsO(new nQ.AT(x, y, width, height));
			}

			internal override void Qp(nnw algorithm)
			{
				this.Y(algorithm).Y(this.x, this.y, this.width, this.height);
			}

			internal override void iV(nnw algorithm, pn graph)
			{
				algorithm.m(this.cageStage);
				algorithm.I(this.cageStage);
			}

			internal override void iy(nnw algorithm, pn graph)
			{
				algorithm.a(this.cageStage);
				algorithm.Us(this.cageStage);
			}

			public override string ToString()
			{
				return nfM.b(new object[] { "Rectangular Cage OutputRestriction x:", this.x, " y:", this.y, " w:", this.width, " h:", this.height }, '\u0084', 178);
			}
		}

		private sealed class Arb : nsD
		{
			private nnH boundsStage;

			private nnH shapeStage;

			private readonly double centerX;

			private readonly double radius;

			private readonly double centerY;

			public Arb(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The bounds box is the square around the circle: centre (50, 50) with radius 20
				// gives x 30, y 30 and a side of 40. npV gets the radius for both axes.
				this.boundsStage = new nsO(new nQ.AT(centerX - radius, centerY - radius, radius * 2, radius * 2));
				this.shapeStage = new npV(centerX, centerY, radius, radius);
			}

			internal override void Qp(nnw algorithm)
			{
				this.Y(algorithm).u(this.centerX, this.centerY, this.radius);
			}

			internal override void iV(nnw algorithm, pn graph)
			{
				algorithm.m(this.boundsStage);
				algorithm.I(this.shapeStage);
			}

			internal override void iy(nnw algorithm, pn graph)
			{
				algorithm.a(this.boundsStage);
				algorithm.Us(this.shapeStage);
			}

			public override string ToString()
			{
				return nfM.b(new object[] { "Circular Cage OutputRestriction center x:", this.centerX, " center y:", this.centerY, " radius:", this.radius }, '«', 157);
			}
		}

		private sealed class Arw : nsD
		{
			private nnH boundsStage;

			private nnH shapeStage;

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			public Arw(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.boundsStage = new nsO(new nQ.AT(x, y, width, height));
				// Ellipse centre and radii come from the box: x 0 and width 200 give centre 100
				// and radius 100.
				this.shapeStage = new npV(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}

			internal override void Qp(nnw algorithm)
			{
				this.Y(algorithm).N(this.x, this.y, this.width, this.height);
			}

			internal override void iV(nnw algorithm, pn graph)
			{
				algorithm.m(this.boundsStage);
				algorithm.I(this.shapeStage);
			}

			internal override void iy(nnw algorithm, pn graph)
			{
				algorithm.a(this.boundsStage);
				algorithm.Us(this.shapeStage);
			}

			public override string ToString()
			{
				return nfM.b(new object[] { "Elliptical Cage OutputRestriction x:", this.x, " y:", this.y, " width:", this.width, " height:", this.height }, '0', 6);
			}
		}

		private sealed class Ari : nsD
		{
			private readonly double ratio;

			public Ari(double ratio)
			{
				this.ratio = ratio;
			}

			internal override void Qp(nnw algorithm)
			{
				this.Y(algorithm).a(this.ratio);
			}

			public override string ToString()
			{
				return nMK.R<object, object>("Aspect Ratio OutputRestriction ", this.ratio, 875, 893);
			}
		}
	}
}
