/*
 * Holds a node's bounds as the upper-left corner x, y plus a width and height, all doubles. The
 * setters write the fields directly, without checks.
 */
using zaldaNia.Layout;

internal class NodeLayout : INodeLayout
{
  private double x;

  private double y;

  private double width;

  private double height;

  /// <summary>
  /// All four values start at zero.
  /// </summary>
  public NodeLayout()
  {
  }

  public NodeLayout(INodeLayout layout)
          : this(layout.X, layout.Y, layout.Width, layout.Height)
  {
  }

  public NodeLayout(double x, double y, double width, double height)
  {
    this.x = x;
    this.y = y;
    this.width = width;
    this.height = height;
  }

  /// <summary>
  /// The point is taken as the upper-left corner, not the center.
  /// </summary>
  public NodeLayout(zaldaNia.Algorithms.Geometry.YPoint point, zaldaNia.Algorithms.Geometry.YDimension dimension)
          : this(point.X, point.Y, dimension.WidthValue, dimension.HeightValue)
  {
  }


  public virtual void SetLocation(double x, double y)
  {
    this.x = x;
    this.y = y;
  }

  /// <summary>
  /// Turns a center into the upper-left corner using the current size, so SetSize must come first.
  /// With width 40, height 20 and center (100, 50), this gives x 80 and y 40.
  /// </summary>
  public virtual void SetCenter(double x, double y)
  {
    this.x = x - width / 2;
    this.y = y - height / 2;
  }

  public virtual void SetSize(double width, double height)
  {
    this.width = width;
    this.height = height;
  }


  public virtual double Height
  {
    get
    {
      return height;
    }
    set
    {
      height = value;
    }
  }

  public virtual double Width
  {
    get
    {
      return width;
    }
    set
    {
      width = value;
    }
  }

  public virtual double X
  {
    get
    {
      return x;
    }
    set
    {
      x = value;
    }
  }

  public virtual double Y
  {
    get
    {
      return y;
    }
    set
    {
      y = value;
    }
  }
}
