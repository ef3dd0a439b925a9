/*
 * Keeps nodes inside a rectangle by producing a push vector for a node's target position, and can
 * shift a whole layout so its mean sits on the rectangle's center. Each bounds setter recomputes
 * the center, so it stays consistent with left, top and size. CalculatePath shrinks the rectangle
 * by the margin on every side. Inside that core the X and Y it writes are zero; past a side they
 * point back by overshoot divided by margin. In the four corner zones it mirrors the offset into
 * positive values, calls ComputeCornerForce and flips the signs back.
 */
using System;
using zaldaNia.Algorithms;

internal class RectangleRegion : IPathCalculator, ILayerAssigner
{
  private double sizeX;
  private double sizeY;
  private double left;
  private double top;
  private double centerX;
  private double centerY;
  private double strength = 0.5;
  private double margin = 50.0;

  public RectangleRegion()
  {
    // Size and position are still zero here, so the default region has center (0, 0) and
    // CalculatePath leaves targets untouched.
    this.centerX = this.left + this.sizeX / 2.0;
    this.centerY = this.top + this.sizeY / 2.0;
  }

  public RectangleRegion(double x, double y, double width, double height, double margin)
  {
    this.centerX = this.left + this.sizeX / 2.0;
    this.centerY = this.top + this.sizeY / 2.0;
    // SetBounds overwrites the center computed from the still-zero fields above.
    this.SetBounds(x, y, width, height);
    this.margin = margin;
  }

  public virtual void SetBounds(double x, double y, double width, double height)
  {
    this.left = x;
    this.top = y;
    this.sizeX = width;
    this.sizeY = height;
    this.centerX = this.left + this.sizeX / 2.0;
    this.centerY = this.top + this.sizeY / 2.0;
  }

  public virtual double GetMargin()
  {
    return this.margin;
  }

  public virtual void SetMargin(double value)
  {
    this.margin = value;
  }

  public virtual double GetStrength()
  {
    return this.strength;
  }

  public virtual void SetStrength(double value)
  {
    this.strength = value;
  }

  public virtual double GetRegionHeight()
  {
    return this.sizeY;
  }

  public virtual void SetRegionHeight(double value)
  {
    this.sizeY = value;
    this.centerY = this.top + value / 2.0;
  }

  public virtual double GetRegionWidth()
  {
    return this.sizeX;
  }

  public virtual void SetRegionWidth(double value)
  {
    this.sizeX = value;
    this.centerX = this.left + value / 2.0;
  }

  public virtual double GetRegionX()
  {
    return this.left;
  }

  public virtual void SetRegionX(double value)
  {
    this.left = value;
    this.centerX = value + this.sizeX / 2.0;
  }

  public virtual double GetRegionY()
  {
    return this.top;
  }

  public virtual void SetRegionY(double value)
  {
    this.top = value;
    this.centerY = value + this.sizeY / 2.0;
  }

  public virtual ISegmentMetrics CalculatePath(INodeView nodeView, OrganicLayoutContext context, ILayoutTarget target)
  {
    // A non-positive width or height turns the force off; the target keeps its previous contents.
    if (this.sizeX <= 0.0 || this.sizeY <= 0.0)
      return target;
    ISegmentMetrics position = nodeView.GetTarget();
    // Half extents of the core. Example: width 500 and margin 50 give 200.
    double num1 = (this.sizeX - 2.0 * this.margin) / 2.0;
    double num2 = (this.sizeY - 2.0 * this.margin) / 2.0;
    double num3 = this.centerX - position.X();
    double num4 = this.centerY - position.Y();
    // num3 and num4 are center minus position, so negated values past the half extents mean the
    // node is beyond the core's larger-x and larger-y corner.
    if (-num3 > num1 && -num4 > num2)
    {
      this.ComputeCornerForce(position.X() - (this.centerX + num1), position.Y() - (this.centerY + num2), target);
      return target;
    }
    if (num3 > num1 && -num4 > num2)
    {
      this.ComputeCornerForce(-position.X() + (this.centerX - num1), position.Y() - (this.centerY + num2), target);
      target.SetX(-target.X());
      return target;
    }
    if (num3 > num1 && num4 > num2)
    {
      this.ComputeCornerForce(-position.X() + (this.centerX - num1), -position.Y() + (this.centerY - num2), target);
      target.SetX(-target.X());
      target.SetY(-target.Y());
      return target;
    }
    if (-num3 > num1 && num4 > num2)
    {
      this.ComputeCornerForce(position.X() - (this.centerX + num1), -position.Y() + (this.centerY - num2), target);
      target.SetY(-target.Y());
      return target;
    }
    // Side zones. Example: center x 250, half extent 200, node at x 480 gives num3 = -230 and X =
    // (-230 + 200) / 50 = -0.6, pushing back toward the center.
    if (num3 > 0.0)
    {
      if (num3 > num1)
      {
        target.SetX((num3 - num1) / this.margin);
        return target;
      }
      target.SetX(0.0);
    }
    else
    {
      if (-num3 > num1)
      {
        target.SetX((num3 + num1) / this.margin);
        return target;
      }
      target.SetX(0.0);
    }
    // Reached only when X is inside the core's x range and has been set to 0; Y now gets the same
    // treatment.
    if (num4 > 0.0)
    {
      if (num4 > num2)
      {
        target.SetY((num4 - num2) / this.margin);
        return target;
      }
      target.SetY(0.0);
    }
    else
    {
      if (-num4 <= num2)
      {
        target.SetY(0.0);
        return target;
      }
      target.SetY((num4 + num2) / this.margin);
      return target;
    }
    return target;
  }

  /// <summary>
  /// dx and dy are the positive overshoots past the core corner, and num3 is margin × strength, the
  /// rounding radius. Clearly dominant axes push along that axis only, and points within num3 of
  /// the corner push straight back. The band between uses a blend that matches both formulas at its
  /// edges.
  /// </summary>
  private void ComputeCornerForce(double dx, double dy, ILayoutTarget target)
  {
    double num1 = 0.0;
    double num2 = 0.0;
    double num3 = this.margin * this.strength;
    if (dx - num3 >= dy)
      num1 = -dx / this.margin;
    else if (dy - num3 >= dx)
    {
      num2 = -dy / this.margin;
    }
    else if (dx < num3 && dy < num3 && Math.Sqrt(dx * dx + dy * dy) <= num3)
    {
      num1 = -dx / this.margin;
      num2 = -dy / this.margin;
    }
    else
    {
      // (num4, num4) is the point on the diagonal at distance num3 from (dx, dy), on the corner
      // side. The vector aims at it with length (num4 + num3) / margin. Example: margin 50,
      // strength 0.5, dx 30, dy 20 gives num4 ≈ 8.04 and result ≈ (-0.58, -0.32).
      double d = Math.Sqrt(num3 * num3 - (dx - dy) * (dx - dy) / 2.0);
      double num4 = (dx + dy) / 2.0 - d * 0.7071067811865476;
      double num5 = (num4 + num3) / (this.margin * num3);
      num1 = (num4 - dx) * num5;
      num2 = (num4 - dy) * num5;
    }
    target.SetX(num1);
    target.SetY(num2);
  }

  /// <summary>
  /// Translates all nodes by the same offset, so the mean of the nodes' positions lands on the
  /// region center.
  /// </summary>
  public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
  {
    // Example: region center (250, 250) and mean (100, 40) shift every node by (150, 210).
    double num1 = this.centerX - state.GetMeanX();
    double num2 = this.centerY - state.GetMeanY();
    INodeCursor nodeCursor = state.GetLayoutGraph().GetNodeCursor();
    while (nodeCursor.Ok)
    {
      OrganicLayoutState.NodeData node = state.GetNodeData(nodeCursor.Node);
      node.SetX(node.GetX() + num1);
      node.SetY(node.GetY() + num2);
      nodeCursor.Next();
    }
  }
}
