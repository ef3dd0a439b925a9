/*
 * Builds the restrictions a layout result may be held to: none, a rectangle, a circle, an ellipse
 * or an aspect ratio, each made through a static factory behind the abstract type. A restriction's
 * Ya writes its limits into a Gci that B finds among the layouter's providers or adds to them. The
 * cage-based kinds also pair qK, which hands their Guy cages to layouter.G and layouter.o, with
 * qS, which hands the same cages to layouter.a and layouter.Vi.
 */
namespace p {
	/// <summary>
	///Enumeration of the possible restrictions on the output of the layout calculation.
	/// </summary>
	public abstract class GfP {
		/// <summary>
		/// One shared instance serves every caller; its Ya only calls k on the Gci.
		/// </summary>
		public static readonly GfP t = new NoRestriction();

		public static GfP s(double x, double y, double w, double h) {
			return new RectangleRestriction(x, y, w, h);
		}

		/// <summary>
		/// The constructor takes the radius before y, so the arguments are reordered here; o(5, 7,
		/// 2) yields center (5, 7) and radius 2.
		/// </summary>
		public static GfP o(double x, double y, double r) {
			return new CircleRestriction(x, r, y);
		}

		public static GfP G(double x, double y, double w, double h) {
			return new EllipseRestriction(x, y, w, h);
		}

		public static GfP E(double b) {
			return new AspectRatioRestriction(b);
		}

		// Does not restrict the output.
		private class NoRestriction : GfP {
			public NoRestriction() {
			}

			internal override void Ya(GQu layouter) {
				B(layouter).k();
			}

			public override string ToString() {
				return "OutputRestriction.NONE";
			}
		}

		// Restricts output on a rectangular area.
		private class RectangleRestriction : GfP {
			private Guy cage;
			private double x;
			private double y;
			private double width;
			private double height;

			public RectangleRestriction(double x, double y, double w, double h)
			{
				this.x = x;
				this.y = y;
				this.width = w;
				this.height = h;
				this.cage = new Gfh(new Gb.jH(x, y, w, h));
			}

			internal override void Ya(GQu layouter) {
				B(layouter).L(x, y, width, height);
			}

			internal override void qK(GQu layouter, WO graph) {
				layouter.G(this.cage);
				layouter.o(this.cage);
			}

			internal override void qS(GQu layouter, WO graph) {
				layouter.a(this.cage);
				layouter.Vi(this.cage);
			}

			public override string ToString() {
				return
					"Rectangular Cage OutputRestriction"
					+ " x:" + x
					+ " y:" + y
					+ " w:" + width
					+ " h:" + height;
			}
		}


		// Restricts output on a circular area.
		private class CircleRestriction : GfP {
			private Guy boundsCage;
			private Guy circleCage;
			private double centerX;
			private double radius;
			private double centerY;

			public CircleRestriction(double x, double r, double y)
			{
				this.centerX = x;
				this.radius = r;
				this.centerY = y;
				// The bounding square starts one radius left of and above the center, with side
				// 2r; center (50, 50) and r = 10 give (40, 40, 20, 20).
				this.boundsCage = new Gfh(new Gb.jH(x - r, y - r, r * 2, r * 2));
				this.circleCage = new Gfc(x, y, r, r);
			}

			internal override void Ya(GQu layouter) {
				B(layouter).I(centerX, centerY, radius);
			}

			internal override void qK(GQu layouter, WO graph) {
				layouter.G(this.boundsCage);
				layouter.o(this.circleCage);
			}

			internal override void qS(GQu layouter, WO graph) {
				layouter.a(this.boundsCage);
				layouter.Vi(this.circleCage);
			}

			public override string ToString() {
				return
					"Circular Cage OutputRestriction"
					+ " center x:" + centerX
					+ " center y:" + centerY
					+ " radius:" + radius;
			}
		}

		// Restricts output on an elliptical area.
		private class EllipseRestriction : GfP {
			private Guy boundsCage, ellipseCage;
			private double x, y, width, height;

			public EllipseRestriction(double x, double y, double w, double h)
			{
				this.x = x;
				this.y = y;
				this.width = w;
				this.height = h;
				boundsCage = new Gfh(new Gb.jH(x, y, w, h));
				// Center and radii come from the box: (0, 0, 40, 20) gives center (20, 10) with
				// radii 20 and 10.
				ellipseCage = new Gfc(x + w * 0.5, y + h * 0.5, w * 0.5, h * 0.5);
			}

			internal override void Ya(GQu layouter) {
				B(layouter).o(x, y, width, height);
			}

			internal override void qK(GQu layouter, WO graph) {
				layouter.G(this.boundsCage);
				layouter.o(this.ellipseCage);
			}

			internal override void qS(GQu layouter, WO graph) {
				layouter.a(this.boundsCage);
				layouter.Vi(this.ellipseCage);
			}

			public override string ToString() {
				return
					"Elliptical Cage OutputRestriction"
					+ " x:" + x
					+ " y:" + y
					+ " width:" + width
					+ " height:" + height;
			}
		}

		// Restricts output to a certain aspect ratio.
		private class AspectRatioRestriction : GfP {
			readonly double ratio;

			public AspectRatioRestriction(double b) {
				this.ratio = b;
			}

			internal override void Ya(GQu layouter) {
				B(layouter).a(this.ratio);
			}

			public override string ToString() {
				return "Aspect Ratio OutputRestriction " + ratio;
			}
		}

		// for subclasses
		private GfP() {
		}

		/// <summary>
		/// Each kind must push its limits into the Gci; qK and qS below default to doing nothing,
		/// which the none and aspect-ratio kinds keep.
		/// </summary>
		internal abstract void Ya(GQu layouter);

		internal virtual void qK(GQu layouter, WO graph) {
		}


		internal virtual void qS(GQu layouter, WO graph) {
		}

		/// <summary>
		/// Looks through the providers from layouter.ab() and returns the first one that is a Gci;
		/// if none is found, a fresh Gci is registered with layouter.a and returned, so Ya always
		/// has a target.
		/// </summary>
		internal virtual Gci B(GQu layouter) {
			WA cursor = ((WP)layouter.ab()).l();
			while (cursor.d) {
				GQl provider = (GQl)cursor.m();
				if (provider is Gci)
					return (Gci)provider;
			}

			Gci output = new Gci();
			layouter.a(output);
			return output;
		}
	}
}
