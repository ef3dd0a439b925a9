/*
 * Holds a straight segment between two fixed points, with accessors for each endpoint and its
 * coordinates, an axis-aligned bounding rectangle and an intersection test against another segment
 * that is passed to Geom.LinesIntersect.
 */
using zaldaNia.Algorithms.Geometry;

internal class DirectedSegment
{
    internal readonly YPoint start;

    internal readonly YPoint end;

    internal DirectedSegment(double startX, double startY, double endX, double endY) : this(new YPoint(startX, startY), new YPoint(endX, endY))
    {
    }

    internal DirectedSegment(YPoint start, YPoint end)
    {
        this.start = start;
        this.end = end;
    }

    internal virtual YPoint Start()
    {
        return this.start;
    }

    internal virtual double StartX()
    {
        return this.start.X;
    }

    internal virtual double StartY()
    {
        return this.start.Y;
    }

    internal virtual YPoint End()
    {
        return this.end;
    }

    internal virtual double EndX()
    {
        return this.end.X;
    }

    internal virtual double EndY()
    {
        return this.end.Y;
    }

    /// <summary>
    /// Orders each axis separately so the corner takes the smaller coordinate and the size is never
    /// negative; for start (5, 1) and end (2, 4) the result is x 2, y 1, width 3, height 3. A
    /// horizontal or vertical segment gives zero height or width.
    /// </summary>
    internal virtual YRectangle Bounds()
    {
        double startX = this.start.X;
        double endX = this.end.X;
        double x;
        double width;
        if (startX < endX)
        {
            x = startX;
            width = endX - startX;
        }
        else
        {
            x = endX;
            width = startX - endX;
        }
        double startY = this.start.Y;
        double endY = this.end.Y;
        double y;
        double height;
        if (startY < endY)
        {
            y = startY;
            height = endY - startY;
        }
        else
        {
            y = endY;
            height = startY - endY;
        }
        return new YRectangle(x, y, width, height);
    }

    internal virtual bool Intersects(DirectedSegment other)
    {
        // The other segment's coordinates go first; both sides are read through the virtual
        // accessors, so a subclass overriding them changes this test.
        return Geom.LinesIntersect(other.StartX(), other.StartY(), other.EndX(), other.EndY(), this.StartX(), this.StartY(), this.EndX(), this.EndY());
    }
}
