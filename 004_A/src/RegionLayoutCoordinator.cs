/*
 * Holds at most one region constraint for an organic layout and forwards CalculatePath to it. Each
 * region setter reconfigures one shared component (rectangle, circle or elastic ellipse force). It
 * wraps that component in a WeightedCalculator with the square model over 0 to 1 and factor 1, and
 * makes it the active calculator, replacing any earlier choice. SetBaseScale installs instead a
 * linear-curve calculator over the scaling strategy, range 0 to 1000, factor 0.1. ClearRegion
 * removes the constraint, after which targets pass through untouched.
 */
using System;

internal class RegionLayoutCoordinator : IPathCalculator
{
  private IPathCalculator activeCalculator;
  private ScalingStrategy scaling;
  private RectangleRegion rectangleRegion;
  private ElasticEdgeForce elasticForce;
  private CircleRegion circleRegion;

  public RegionLayoutCoordinator()
  {
    this.scaling = new ScalingStrategy(1.0);
    this.rectangleRegion = new RectangleRegion(0.0, 0.0, 500.0, 500.0, 50.0);
    this.elasticForce = new ElasticEdgeForce();
    this.circleRegion = new CircleRegion();
  }

  public virtual void SetBaseScale(double value)
  {
    this.scaling.Factor = value;
    WeightedCalculator calculator = new WeightedCalculator(this.scaling, WeightedCalculator.LinearCurve, 0.0, 1000.0);
    calculator.Factor = 0.1;
    this.activeCalculator = calculator;
  }

  public virtual void SetRectangleRegion(double x, double y, double width, double height)
  {
    if (width <= 0.0 || height <= 0.0)
      throw new ArgumentException("Width and height must be > 0");
    // Margin is a third of the smaller side, clamped to [10, 50]; 90 × 300 gives 30. Bounds grow
    // by the margin on each side, so RectangleRegion's force-free core equals the requested
    // rectangle.
    double num = Math.Max(10.0, Math.Min(50.0, Math.Min(width, height) / 3.0));
    this.rectangleRegion.SetBounds(x - num, y - num, width + 2.0 * num, height + 2.0 * num);
    this.rectangleRegion.SetMargin(num);
    WeightedCalculator calculator = new WeightedCalculator(this.rectangleRegion, WeightedCalculator.SquareModel, 0.0, 1.0);
    calculator.Factor = 1.0;
    this.activeCalculator = calculator;
  }

  public virtual void SetCircleRegion(double x, double y, double radius)
  {
    if (radius <= 0.0)
      throw new ArgumentException("Radius must be > 0");
    // Outer radius = radius + margin and thickness = margin, so the ring's inner radius equals the
    // requested radius. Example: radius 60 gives margin 20, outer radius 80.
    double num = Math.Max(10.0, Math.Min(50.0, radius / 3.0));
    this.circleRegion.SetCenterPoint(new Point3F(x, y, 0.0));
    this.circleRegion.SetOuterRadius(radius + num);
    this.circleRegion.SetThickness(num);
    WeightedCalculator calculator = new WeightedCalculator(this.circleRegion, WeightedCalculator.SquareModel, 0.0, 1.0);
    calculator.Factor = 1.0;
    this.activeCalculator = calculator;
  }

  public virtual void ClearRegion()
  {
    this.activeCalculator = null;
  }

  public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target)
  {
    if (this.activeCalculator != null)
      return this.activeCalculator.CalculatePath(nodeView, context, target);
    return target;
  }

  public virtual void SetEllipseRegion(double x, double y, double width, double height)
  {
    if (width <= 0.0 || height <= 0.0)
      throw new ArgumentException("width and height must be > 0");
    // Same clamped one-third margin as the rectangle; it also becomes the force's strength below.
    double num = Math.Max(10.0, Math.Min(50.0, Math.Min(width / 3.0, height / 3.0)));
    this.elasticForce.Strength = num;
    this.elasticForce.AnchorPoint = new Point3F(x + width * 0.5, y + height * 0.5, 0.0);
    // The semi-axes are the half width and half height, each grown by the margin.
    this.elasticForce.IdealLength = width * 0.5 + num;
    this.elasticForce.AspectValue = height * 0.5 + num;
    WeightedCalculator calculator = new WeightedCalculator(this.elasticForce, WeightedCalculator.SquareModel, 0.0, 1.0);
    calculator.Factor = 1.0;
    this.activeCalculator = calculator;
  }
}
