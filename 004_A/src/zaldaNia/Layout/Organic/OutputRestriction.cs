using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Organic
{
	/// <summary>
	/// This class defines the output restriction of a layout algorithm in terms of the
	/// shapes, e.g. aspect ratio, rectangular canvas, elliptical canvas.
	/// </summary>
	/// <remarks>
	/// To get an instance of this class the static factory methods can be used, e.g. <see cref="CreateRectangularCageRestriction"/>.
	/// </remarks>
	public abstract class OutputRestriction
	{
		/// <summary>
		/// Sets the bounds force model for this restriction; PreProcess and PostProcess add and
		/// remove matching stages.
		/// </summary>
		internal abstract void Configure(OrganicLayouter layouter);

		internal virtual void PreProcess(OrganicLayouter context, LayoutGraph graph)
		{
		}

		internal virtual void PostProcess(OrganicLayouter context, LayoutGraph graph)
		{
		}

		/// <summary>
		/// Reuses the first RegionLayoutCoordinator among the layouter's force models, or adds a
		/// new one, so restrictions applied again share one coordinator rather than stacking up
		/// several.
		/// </summary>
		internal virtual RegionLayoutCoordinator GetBoundsRestrictionForceCalculator(OrganicLayouter layouter)
		{
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(layouter.ForceModels);
			while (enumerator.IsEnabled())
			{
				IPathCalculator forceModel = (IPathCalculator)enumerator.GetValue();
				if (forceModel is RegionLayoutCoordinator)
				{
					return (RegionLayoutCoordinator)forceModel;
				}
			}
			RegionLayoutCoordinator calculator = new RegionLayoutCoordinator();
			layouter.AddForceModel(calculator);
			return calculator;
		}

		/// <summary>
		/// The private constructor limits subclasses to the nested types, so instances come only
		/// from the factory methods and None.
		/// </summary>
		private OutputRestriction()
		{
		}

		/// <summary>
		/// Creates a <see cref="OutputRestriction"/> that forces the output to be placed inside a rectangle with the given coordinates.
		/// </summary>
		/// <param name="x">the x-position of the upper left corner</param>
		/// <param name="y">the y-position of the upper left corner</param>
		/// <param name="width">the width of the rectangle</param>
		/// <param name="height">the height of the rectangle</param>
		/// <returns>the created output restriction object</returns>
		public static OutputRestriction CreateRectangularCageRestriction(double x, double y, double width, double height)
		{
			// Zero sizes are rejected as well, so the cage always has some area.
			if (width <= 0.0 || height <= 0.0)
			{
				throw new ArgumentException("Width and height of the restriction rectangle need to be > 0.");
			}
			return new OutputRestriction.RectangularCageRestriction(x, y, width, height);
		}

		/// <summary>
		/// Creates a <see cref="OutputRestriction"/> that forces the output to be placed inside a circle with the given coordinates.
		/// </summary>
		/// <param name="x">the center x coordinate</param>
		/// <param name="y">the center y coordinate</param>
		/// <param name="radius">the radius of the circle</param>
		/// <returns>the created output restriction object</returns>
		public static OutputRestriction CreateCircularCageRestriction(double x, double y, double radius)
		{
			if (radius <= 0.0)
			{
				throw new ArgumentException("Radius of restriction circle needs to be > 0.");
			}
			// The arguments are ordered (x, radius, y) to match the CircularCageRestriction
			// constructor.
			return new OutputRestriction.CircularCageRestriction(x, radius, y);
		}

		/// <summary>
		/// Creates a <see cref="OutputRestriction"/> that forces the output to be placed inside an ellipse with the given coordinates.
		/// </summary>
		/// <param name="x">the x-position of the upper left corner</param>
		/// <param name="y">the y-position of the upper left corner</param>
		/// <param name="width">the width of the ellipse</param>
		/// <param name="height">the height of the ellipse</param>
		/// <returns>the created output restriction object</returns>
		public static OutputRestriction CreateEllipticalCageRestriction(double x, double y, double width, double height)
		{
			if (width <= 0.0 || height <= 0.0)
			{
				throw new ArgumentException("Width and height of the restriction ellipse need to be > 0.");
			}
			return new OutputRestriction.EllipticalCageRestriction(x, y, width, height);
		}

		/// <summary>
		/// Creates a <see cref="OutputRestriction"/> that forces the output to be scaled to a given ratio.
		/// </summary>
		/// <param name="ratio">the ratio to be applied to the output</param>
		/// <returns>a new output restriction object</returns>
		public static OutputRestriction CreateAspectRatioRestriction(double ratio)
		{
			if (ratio <= 0.0)
			{
				throw new ArgumentException("Aspect ratio needs to be > 0.");
			}
			return new OutputRestriction.AspectRatioRestriction(ratio);
		}

		/// <summary>
		/// The instance that does not impose any restriction on the output.
		/// </summary>
		public static readonly OutputRestriction None = new OutputRestriction.NoRestriction();

		private sealed class NoRestriction : OutputRestriction
		{
			internal override void Configure(OrganicLayouter layouter)
			{
				// Clears any region left over from an earlier restriction on the same layouter.
				GetBoundsRestrictionForceCalculator(layouter).ClearRegion();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		private sealed class RectangularCageRestriction : OutputRestriction
		{
			public RectangularCageRestriction(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsFitter = new BoundsFitter(new Rectangle2D(x, y, width, height));
			}
			internal override void Configure(OrganicLayouter layouter)
			{
				GetBoundsRestrictionForceCalculator(layouter).SetRectangleRegion(x, y, width, height);
			}

			/// <summary>
			/// The same fitter is added as both a setup and a final stage, so nodes are fitted
			/// before and after the force layout; PostProcess has to remove it from both.
			/// </summary>
			internal override void PreProcess(OrganicLayouter context, LayoutGraph graph)
			{
				context.AddSetupStage(boundsFitter);
				context.AddFinalStage(boundsFitter);
			}

			internal override void PostProcess(OrganicLayouter context, LayoutGraph graph)
			{
				context.RemoveSetupStage(boundsFitter);
				context.RemoveFinalStage(boundsFitter);
			}

			public override string ToString()
			{
				return string.Concat(new string[]
				{
					"Rectangular Cage OutputRestriction x:",
					x.ToString(),
					" y:",
					y.ToString(),
					" w:",
					width.ToString(),
					" h:",
					height.ToString()
				});
			}

			private ILayerAssigner boundsFitter;

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;
		}

		private sealed class CircularCageRestriction : OutputRestriction
		{
			public CircularCageRestriction(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The circle is fitted first to its bounding square; the final stage then places
				// nodes inside the circle itself, with both radii equal.
				boundsFitter = new BoundsFitter(new Rectangle2D(centerX - radius, centerY - radius, radius * 2.0, radius * 2.0));
				overlapRemover = new NodeOverlapRemover(centerX, centerY, radius, radius);
			}

			internal override void Configure(OrganicLayouter layouter)
			{
				GetBoundsRestrictionForceCalculator(layouter).SetCircleRegion(centerX, centerY, radius);
			}

			internal override void PreProcess(OrganicLayouter context, LayoutGraph graph)
			{
				context.AddSetupStage(boundsFitter);
				context.AddFinalStage(overlapRemover);
			}

			internal override void PostProcess(OrganicLayouter context, LayoutGraph graph)
			{
				context.RemoveSetupStage(boundsFitter);
				context.RemoveFinalStage(overlapRemover);
			}

			public override string ToString()
			{
				return string.Concat(new string[]
				{
					"Circular Cage OutputRestriction center x:",
					centerX.ToString(),
					" center y:",
					centerY.ToString(),
					" radius:",
					radius.ToString()
				});
			}

			private ILayerAssigner boundsFitter;

			private ILayerAssigner overlapRemover;

			private readonly double centerX;

			private readonly double radius;

			private readonly double centerY;
		}

		private sealed class EllipticalCageRestriction : OutputRestriction
		{
			public EllipticalCageRestriction(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsFitter = new BoundsFitter(new Rectangle2D(x, y, width, height));
				// Takes center and semi-axes from the bounding box; for example, x=0, y=0, w=100,
				// h=40 gives center (50,20) and radii 50 and 20.
				overlapRemover = new NodeOverlapRemover(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}

			internal override void Configure(OrganicLayouter layouter)
			{
				GetBoundsRestrictionForceCalculator(layouter).SetEllipseRegion(x, y, width, height);
			}

			internal override void PreProcess(OrganicLayouter context, LayoutGraph graph)
			{
				context.AddSetupStage(boundsFitter);
				context.AddFinalStage(overlapRemover);
			}

			internal override void PostProcess(OrganicLayouter context, LayoutGraph graph)
			{
				context.RemoveSetupStage(boundsFitter);
				context.RemoveFinalStage(overlapRemover);
			}

			public override string ToString()
			{
				return string.Concat(new string[]
				{
					"Elliptical Cage OutputRestriction x:",
					x.ToString(),
					" y:",
					y.ToString(),
					" width:",
					width.ToString(),
					" height:",
					height.ToString()
				});
			}

			private ILayerAssigner boundsFitter;

			private ILayerAssigner overlapRemover;

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;
		}

		private sealed class AspectRatioRestriction : OutputRestriction
		{
			public AspectRatioRestriction(double ratio)
			{
				this.ratio = ratio;
			}
			internal override void Configure(OrganicLayouter layouter)
			{
				// Only the force model is set; no setup or final stages are added, so the ratio is
				// applied only through the forces.
				GetBoundsRestrictionForceCalculator(layouter).SetBaseScale(ratio);
			}

			public override string ToString()
			{
				return "Aspect Ratio OutputRestriction " + ratio.ToString();
			}

			private readonly double ratio;
		}
	}
}
