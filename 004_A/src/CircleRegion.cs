/*
 * Pulls a node back toward a center point once its target position enters a ring around that
 * point. CalculatePath measures the distance from the node's target to the center and compares it
 * with the inner radius, which is the outer radius minus the thickness. Inside the inner radius
 * the caller's target is returned unchanged. Otherwise the target receives a vector toward the
 * center whose length grows linearly with how far the node has gone into the ring, measured in
 * units of thickness.
 */
using System;

internal class CircleRegion : IPathCalculator
{
  private double thickness;
  private double outerRadius;
  private ISegmentMetrics centerPoint;

  public CircleRegion()
  {
    this.centerPoint = new Point3F();
  }

  public CircleRegion(ISegmentMetrics centerPoint, double thickness, double outerRadius)
  {
    this.centerPoint = new Point3F();
    this.thickness = thickness;
    this.outerRadius = outerRadius;
    this.centerPoint = centerPoint;
  }

  public virtual double GetThickness()
  {
    return this.thickness;
  }

  public virtual void SetThickness(double value)
  {
    this.thickness = value;
  }

  public virtual double GetOuterRadius()
  {
    return this.outerRadius;
  }

  public virtual void SetOuterRadius(double value)
  {
    this.outerRadius = value;
  }

  public virtual ISegmentMetrics GetCenterPoint()
  {
    return this.centerPoint;
  }

  public virtual void SetCenterPoint(ISegmentMetrics value)
  {
    this.centerPoint = value;
  }

  public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target)
  {
    ISegmentMetrics position = nodeView.GetTarget();
    double num1 = this.centerPoint.X() - position.X();
    double num2 = this.centerPoint.Y() - position.Y();
    double num3 = Math.Sqrt(num1 * num1 + num2 * num2);
    double num4 = this.outerRadius - this.thickness;
    // Nothing is written when thickness or inner radius is not positive or the node lies strictly
    // inside the inner radius, so the target keeps whatever it held. Because num3 must reach a
    // positive num4, the divisions by num3 below never divide by zero.
    if (this.thickness > 0.0 && num4 > 0.0 && num3 >= num4)
    {
      // Example: outer radius 60 and thickness 10 give inner radius 50; a node 55 away gets
      // magnitude 0.5 and one 70 away gets 2.0, so the value passes 1 at the outer edge and keeps
      // growing.
      double num5 = (num3 - num4) / this.thickness;
      // (num1, num2) / num3 is the unit vector from the node toward the center, scaled by the
      // magnitude.
      double num6 = num1 / num3 * num5;
      double num7 = num2 / num3 * num5;
      target.SetX(num6);
      target.SetY(num7);
      target.SetZ(0.0);
      return target;
    }
    return target;
  }
}
