/*
 * Provides five layout restrictions, named by their ToString texts: none, rectangular, circular
 * and elliptical cages, and an aspect ratio. DKw calls CR to record limits on the layout's DeG, ej
 * before a run to add stages, and eN afterwards to remove them. The private constructor means only
 * the nested classes derive from DKy.
 */
using zaldaNia.jalsaTro.Geometry;
using zaldaNia.jalsaTro.Layout;
using zaldaNia.jalsaTro.Layout.Organic;
namespace S
{
	public abstract class DKy
	{
		private DKy() {
		}

		public static DKy W(double x, double y, double width, double height) {
			return new RectangleRestriction(x, y, width, height);
		}

		/// <summary>
		/// Arguments are passed in the constructor's order: centerX, radius, centerY.
		/// </summary>
		public static DKy W(double centerX, double centerY, double radius) {
			return new CircleRestriction(centerX, radius, centerY);
		}

		public static DKy K(double x, double y, double width, double height) {
			return new EllipseRestriction(x, y, width, height);
		}

		public static DKy D(double ratio) {
			return new AspectRatioRestriction(ratio);
		}

		public static readonly DKy b = new NoRestriction();

		internal abstract void CR(DDX layout);
		internal virtual void ej(DDX a, KX c) {
		}
		internal virtual void eN(DDX a, KX c) {
		}

		/// <summary>
		/// Returns the output restrictions implementation or an empty one.
		/// </summary>
		internal virtual DeG L(DDX layout) {
			// Returns the first DeG found among the stages from layout.ab(); only when none is
			// found is a new one created and passed to layout.a.
			ez stages = ((KL)layout.ab()).O();

			while (stages.L) {
				DDH stage;
				if (((stage = (DDH)stages.e()) is DeG)) {
					return (DeG)stage;
				}
			}

			DeG restrictions = new DeG();
			layout.a((DDH)restrictions);
			return restrictions;
		}

		private sealed class NoRestriction : DKy
		{
			public NoRestriction() {
			}

			/// <summary>
			/// Adds no stages, because ej and eN keep the empty base versions.
			/// </summary>
			internal override void CR(DDX layout) {
				L(layout).K();
			}

			public override string ToString() {
				return "OutputRestriction.NONE";
			}
		}

		private sealed class RectangleRestriction : DKy
		{
			private DDD stage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;

			public RectangleRestriction(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				// Built once, so ej and eN handle the same stage object on every run.
				stage = new DKb(new Ds.Nt(x, y, width, height));
			}

			internal override void CR(DDX layout) {
				L(layout).W(x, y, width, height);
			}

			internal override void ej(DDX layout, KX graph) {
				layout.n(stage);
				layout.M(stage);
			}

			/// <summary>
			/// This passes the same stage to a and hw that ej passed to n and M.
			/// </summary>
			internal override void eN(DDX layout, KX graph) {
				layout.a(stage);
				layout.hw(stage);
			}

			public override string ToString() {
				return "Rectangular Cage OutputRestriction x:" + x + " y:" + y
				+ " w:" + width + " h:" + height;
			}
		}

		private sealed class CircleRestriction : DKy
		{
			private DDD boundsStage;
			private DDD circleStage;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;

			public CircleRestriction(double centerX, double radius, double centerY) {
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// A center of (100, 50) and radius 30 give a 60 by 60 square at (70, 20); DKq uses
				// the radius for both axes.
				boundsStage = new DKb(new Ds.Nt(centerX - radius, centerY - radius, radius * 2.0d, radius * 2.0d));
				circleStage = new DKq(centerX, centerY, radius, radius);
			}

			internal override void CR(DDX layout) {
				L(layout).E(centerX, centerY, radius);
			}

			internal override void ej(DDX layout, KX graph) {
				layout.n(boundsStage);
				layout.M(circleStage);
			}

			internal override void eN(DDX layout, KX graph) {
				layout.a(boundsStage);
				layout.hw(circleStage);
			}

			public override string ToString() {
				return "Circular Cage OutputRestriction center x:" + centerX
				+ " center y:" + centerY + " radius:" + radius;
			}
		}

		private sealed class EllipseRestriction : DKy
		{
			private DDD boundsStage;
			private DDD ellipseStage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;

			public EllipseRestriction(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsStage = new DKb(new Ds.Nt(x, y, width, height));
				// A box at (0, 0) of size 200 by 100 gives a center of (100, 50) and semi-axes of
				// 100 and 50.
				ellipseStage = new DKq(x + (width * 0.5d), y + (height * 0.5d), width * 0.5d, height * 0.5d);
			}

			internal override void CR(DDX layout) {
				L(layout).L(x, y, width, height);
			}

			internal override void ej(DDX layout, KX graph) {
				layout.n(boundsStage);
				layout.M(ellipseStage);
			}

			internal override void eN(DDX layout, KX graph) {
				layout.a(boundsStage);
				layout.hw(ellipseStage);
			}

			public override string ToString() {
				return "Elliptical Cage OutputRestriction x:" + x + " y:" + y
				+ " width:" + width + " height:" + height;
			}
		}

		private sealed class AspectRatioRestriction : DKy
		{
			private readonly double ratio;

			public AspectRatioRestriction(double ratio) {
				this.ratio = ratio;
			}

			/// <summary>
			/// Only records the ratio on the DeG.
			/// </summary>
			internal override void CR(DDX layout) {
				L(layout).a(ratio);
			}

			public override string ToString() {
				return "Aspect Ratio OutputRestriction " + ratio;
			}
		}
	}
}
