using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// This class represents a simple rectangle with integer valued position and bounds.
/// <para>
/// Simple rectangles are used, e.g., to represent bounding boxes used in the framework
/// </para>
/// </summary>
internal class IntRectangle : Rectangle2D {
    /// <summary>
    /// These hold the values, and the X, Y, Width and Height overrides read them; the inherited
    /// double fields are never written for this type.
    /// </summary>
    internal int left2;
    internal int top2;
    internal int height2;
    internal int width2;

    /// <summary>
    /// Constructor with given rectangle bounds.
    /// </summary>
    public IntRectangle(int x, int y, int width, int height)
        : base() {
        SetBounds(x, y, width, height);
    }

    /// <summary>
    /// Constructor with given size located at (0,0).
    /// </summary>
    public IntRectangle(int width, int height)
        : base() {
        SetBounds(0, 0, width, height);
    }

    /// <summary>
    /// Constructor copying the bounds of another rectangle.
    /// </summary>
    public IntRectangle(IntRectangle rect)
        : base() {
        SetBounds(rect.left2, rect.top2, rect.width2, rect.height2);
    }

    /// <summary>
    /// Default constructor creating an empty rectangle at (0,0).
    /// </summary>
    public IntRectangle()
        : this(0, 0, 0, 0) {
    }


    /// <summary>Updates the size of the rectangle.</summary>
    /// <remarks>
    /// This method should be called whenever the rectangle does not
    /// change its location in the plane.
    /// </remarks>
    /// <param name="width">the width of the rectangle</param>
    /// <param name="height">the height of the rectangle</param>
    virtual internal void SetSize(int width, int height) {
        // X and Y already hold whole numbers, so keeping the location loses nothing.
        SetRect(X, Y, width, height);
    }

    /// <summary>
    /// Updates the rectangle by setting its x and y location.
    /// </summary>
    /// <remarks>
    /// This method should be called whenever the rectangle does not
    /// change its size, only its location in the plane.
    /// </remarks>
    /// <param name="x">the x coordinate of the rectangle</param>
    /// <param name="y">the y coordinate of the rectangle</param>
    virtual public void SetLocation(int x, int y) {
        SetRect(x, y, Width, Height);
    }

    /// <summary>
    /// Updates the rectangle, truncating the values to integer locations.
    /// </summary>
    /// <param name="x">the x coordinate of the rectangle</param>
    /// <param name="y">the y coordinate of the rectangle</param>
    /// <param name="width">the width of the rectangle</param>
    /// <param name="height">the height of the rectangle</param>
    public override void SetRect(double x, double y, double width, double height) {
        // Every setter ends here, so all stored bounds are truncated as the LangSupport helper
        // does.
        this.left2 = LangSupport.TruncateToInt(x);
        this.top2 = LangSupport.TruncateToInt(y);
        this.height2 = LangSupport.TruncateToInt(height);
        this.width2 = LangSupport.TruncateToInt(width);
    }

    /// <summary>
    /// Copies the bounds of the given rectangle.
    /// </summary>
    virtual public void CopyFrom(IntRectangle r) {
        SetBounds(r.left2, r.top2, r.width2, r.height2);
    }

    /// <summary>
    /// Sets the bounds of this rectangle.
    /// </summary>
    virtual public void SetBounds(int x, int y, int width, int height) {
        SetRect(x, y, width, height);
    }

    /// <summary>
    /// Enlarge rectangle by delta values.
    /// </summary>
    virtual public void Inflate(int dx, int dy) {
        // Each side moves by dx and dy, so the width grows by 2*dx; negative values shrink it.
        SetRect(X - dx, Y - dy, Width + 2 * dx, Height + 2 * dy);
    }

    /// <summary>
    /// Translates the rectangle bounds by the specified amounts.
    /// </summary>
    virtual public void Offset(int x, int y) {
        SetRect(X + x, Y + y, Width, Height);
    }

    /// <summary>Adds a coordinate to this rectangle.</summary>
    virtual public void AddPoint(int newx, int newy) {
        // The base Add stores through the overridden SetRect, so the result stays integer.
        base.Add(newx, newy);
    }

    /// <summary>Calculates the union of this rectangle with the argument rectangle.</summary>
    virtual public void UnionWith(IntRectangle rect2D) {
        Union(this, rect2D, this);
    }

    /// <summary>Checks whether the <tt>IntRectangle</tt> contains the given point.</summary>
    virtual public bool ContainsPoint(int x, int y) {
        return base.Contains(x, y);
    }

    /// <summary>Checks whether this rectangle contains the given rectangle dimension.</summary>
    virtual public bool ContainsRect(int x, int y, int width, int height) {
        return base.Contains(x, y, width, height);
    }

    /// <summary>Checks whether this rectangle contains a given rectangle.</summary>
    virtual public bool ContainsRectangle(IntRectangle rect) {
        return base.Contains(rect);
    }

    /// <summary>
    /// Gets a new integer rectangle holding the intersection of this rectangle with the argument.
    /// </summary>
    public override Rectangle2D CreateIntersection(Rectangle2D rectangle) {
        IntRectangle result = new IntRectangle();
        // Intersect writes through SetFrame and SetRect, so fractional bounds from a Rectangle2D
        // argument are truncated.
        Intersect(this, rectangle, result);
        return result;
    }

    /// <summary>
    /// Gets a copy of the intersection of this rectangle with the argument.
    /// </summary>
    /// <returns>
    /// A new rectangle holding the intersection
    /// </returns>
    virtual public IntRectangle IntersectWith(IntRectangle rectangle) {
        return (IntRectangle) CreateIntersection(rectangle);
    }

    /// <summary>
    /// Checks whether a given <c>IntRectangle</c> and this instance intersect.
    /// </summary>
    /// <returns>true if the <tt>IntRectangle</tt> and the parameterized rectangle intersect each other.</returns>
    virtual public bool IntersectsRectangle(IntRectangle r) {
        return base.Intersects(r);
    }

    /// <summary>
    /// Gets a new integer rectangle holding the union of this rectangle with the argument.
    /// </summary>
    public override Rectangle2D CreateUnion(Rectangle2D rectangle) {
        IntRectangle result = new IntRectangle();
        Union(this, rectangle, result);
        return result;
    }

    /// <summary>
    /// Returns a new IntRectangle depicting the union of this IntRectangle
    /// with the specified IntRectangle.
    /// </summary>
    /// <param name="rect">the other IntRectangle to union to this</param>
    /// <returns>
    /// a new IntRectangle depicting the union
    /// of this IntRectangle with the specified IntRectangle
    /// </returns>
    virtual public IntRectangle CreateUnionWith(IntRectangle rect) {
        // The clone is only a target; Union overwrites all of its bounds.
        IntRectangle res = (IntRectangle) Clone();
        Union(this, rect, res);
        return res;
    }

    /// <summary>
    /// Boolean value of equivalence between this rectangle and given one.
    /// Parameter Object's coordinates and dimensions are compared.
    /// </summary>
    /// <param name="other">the Object to test against for equivalence</param>
    /// <returns>
    /// <c>true</c> iff the Object's coordinates
    /// and dimensions are the same as the rectangle <c>this</c>,
    /// <c>false</c> otherwise
    /// </returns>
    override public bool Equals(System.Object other) {
        if (other == this) {
            return true;
        }

        if (!(other is Rectangle2D)) {
            return false;
        }
        Rectangle2D r = (Rectangle2D) other;
        return r.X == X && r.Y == Y && r.Width == Width && r.Height == Height;
    }

    /// <summary>
    /// Gets the X value of the bounding rectangle.
    /// </summary>
    /// <returns>
    /// the x-coordinate of the upper left corner of the rectangle.
    /// </returns>
    /// <seealso cref="Rectangle2D.X"/>
    override public double X {
        get {
            return left2;
        }
    }

    /// <summary>
    /// Gets the Y value of the bounding rectangle.
    /// </summary>
    /// <returns>
    /// the y-coordinate of the upper left corner of the rectangle.
    /// </returns>
    /// <seealso cref="Rectangle2D.Y"/>
    override public double Y {
        get {
            return top2;
        }
    }

    /// <summary>
    /// Gets the Height value of the bounding rectangle.
    /// </summary>
    /// <returns>
    /// the Height value between two horizontal sides of rectangle.
    /// </returns>
    /// <seealso cref="Rectangle2D.Height"/>
    override public double Height {
        get {
            return height2;
        }
    }

    /// <summary>
    /// Gets the Width value of the bounding rectangle.
    /// </summary>
    /// <returns>
    /// the Width value between two vertical sides of rectangle.
    /// </returns>
    /// <seealso cref="Rectangle2D.Width"/>
    override public double Width {
        get {
            return width2;
        }
    }

    /// <summary>
    /// Gets the Empty-boolean value of the bounding rectangle.
    /// </summary>
    /// <returns>
    /// <c>true</c> if Width &lt;= 0 or Height &lt;= 0, <c>false</c> otherwise.
    /// </returns>
    /// <seealso cref="Rectangle2D.Empty"/>
    override public bool Empty {
        get {
            // Same rule as the base class, repeated over the integer fields.
            return (Width <= 0) || (Height <= 0);
        }
    }

    /// <summary>Gets a copy of this rectangle.</summary>
    /// <returns>
    /// a new IntRectangle instance with the bounds of this instance.
    /// </returns>
    virtual public IntRectangle Copy {
        get {
            return new IntRectangle(left2, top2, width2, height2);
        }
    }

    /// <summary>
    /// Gets a <seealso cref="Rectangle2D"/> instance with the bounds of this instance.
    /// </summary>
    /// <returns>
    /// a <seealso cref="Rectangle2D"/> instance with the bounds of this instance
    /// </returns>
    override public Rectangle2D Bounds2D {
        get {
            // Returns a plain Rectangle2D, so later changes use double values and are not
            // truncated.
            return new Rectangle2D(left2, top2, width2, height2);
        }
    }

    /// <summary>
    /// Creates a new IntRectangle instance with the same bounds as this instance.
    /// </summary>
    /// <returns>
    /// a new IntRectangle instance that has the same position and size
    /// as this instance.
    /// </returns>
    override public System.Object Clone() {
        return new IntRectangle(left2, top2, width2, height2);
    }
}
