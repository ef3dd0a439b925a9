/*
 * Holds the mutable geometry of one node during overlap removal: its padded box size, a centre
 * that may move, and the spring links attached to it. Centre changes clear the cached point and
 * rectangle, so both are rebuilt lazily from the current centre. A top bound keeps the centre from
 * being moved above a given Y value. Displacement is accumulated per round between calls to
 * ResetDisplacement.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class NodeBox : IPlaneObject
{
    private readonly Node node;

    private readonly bool isFixed;

    private readonly double width;

    private readonly double height;

    /// <summary>
    /// Lazily built from the centre and size. It is null whenever the centre has changed since the
    /// last read.
    /// </summary>
    private YRectangle boundingBox;

    private double centerX;

    private double centerY;

    /// <summary>
    /// Cached point for GetCenter, cleared together with boundingBox.
    /// </summary>
    private YPoint center;

    private ObjectArrayList links;

    /// <summary>
    /// Starts at double.MaxValue so that, before the first reset, the box reads as not yet settled.
    /// </summary>
    private double displacement;

    private bool moved;

    /// <summary>
    /// Starts at double.MinValue, so at first any centre Y is accepted.
    /// </summary>
    private double topBound;

    private double previousDisplacement;

    internal NodeBox(Node boxNode, bool fixedNode, YPoint centerPoint, double boxWidth, double boxHeight)
    {
        node = boxNode;
        width = boxWidth;
        height = boxHeight;
        centerX = centerPoint.X;
        centerY = centerPoint.Y;
        isFixed = fixedNode;
        links = new ObjectArrayList();
        displacement = double.MaxValue;
        previousDisplacement = double.MaxValue;
        topBound = double.MinValue;
    }

    [SpecialName]
    public virtual Node GetNode()
    {
        return node;
    }

    [SpecialName]
    public virtual double GetPreviousDisplacement()
    {
        return previousDisplacement;
    }

    [SpecialName]
    public virtual double GetDisplacement()
    {
        return displacement;
    }

    public virtual void AddDisplacement(double value)
    {
        displacement += value;
    }

    public virtual void ResetDisplacement()
    {
        // Keeps the finished round's total so callers can compare rounds. The displacement then
        // restarts from zero, and the moved flag is cleared as well.
        previousDisplacement = displacement;
        displacement = 0.0;
        moved = false;
    }

    [SpecialName]
    public virtual bool IsMoved()
    {
        return moved;
    }

    [SpecialName]
    public virtual void SetMoved(bool value)
    {
        moved = value;
    }

    [SpecialName]
    public virtual double GetTopBound()
    {
        return topBound;
    }

    /// <summary>
    /// The bound only rises; a lower bound than the current one is ignored. A centre above the new
    /// bound is pulled down to it, and the cached rectangle and point are cleared.
    /// </summary>
    public virtual void ConstrainTopBound(double bound)
    {
        if (topBound < bound)
        {
            topBound = bound;
            if (centerY < bound)
            {
                boundingBox = null;
                center = null;
                centerY = bound;
            }
        }
    }

    internal virtual void RegisterLink(SpringForce link)
    {
        links.Add(link);
    }

    internal virtual void ClearLinks()
    {
        links.Clear();
    }

    public virtual int GetLinkCount()
    {
        return links.Count;
    }

    public virtual SpringForce GetLinkAt(int index)
    {
        return (SpringForce)links[index];
    }

    [SpecialName]
    public virtual YPoint GetCenter()
    {
        if (center == null)
        {
            center = new YPoint(centerX, centerY);
        }
        return center;
    }

    [SpecialName]
    public virtual double GetCenterY()
    {
        return centerY;
    }

    [SpecialName]
    public virtual void SetCenterY(double value)
    {
        // A value equal to or below the top bound is ignored. For example, with a top bound of 10,
        // SetCenterY(10) does nothing, while ConstrainTopBound(10) can place the centre exactly at
        // 10.
        if (topBound < value)
        {
            boundingBox = null;
            center = null;
            centerY = value;
        }
    }

    [SpecialName]
    public virtual double GetCenterX()
    {
        return centerX;
    }

    [SpecialName]
    public virtual void SetCenterX(double value)
    {
        // Unlike Y, X has no bound, so any value is stored and the caches are cleared.
        boundingBox = null;
        center = null;
        centerX = value;
    }

    [SpecialName]
    public virtual bool IsFixed()
    {
        return isFixed;
    }

    [SpecialName]
    public virtual double GetBoxHeight()
    {
        return height;
    }

    [SpecialName]
    public virtual double GetBoxWidth()
    {
        return width;
    }

    public virtual YRectangle BoundingBox
    {
        get
        {
            if (boundingBox == null)
            {
                // The centre is converted to a top-left corner. A centre of (50, 20) with size
                // 30×10 gives the rectangle (35, 15, 30, 10).
                boundingBox = new YRectangle(centerX - width / 2.0, centerY - height / 2.0, width, height);
            }
            return boundingBox;
        }
    }

    /// <summary>
    /// Tests the two padded boxes for overlap using their current centres rather than the cached
    /// rectangles.
    /// </summary>
    public static bool Overlaps(NodeBox first, NodeBox second)
    {
        double firstLeft = first.GetCenterX() - first.GetBoxWidth() / 2.0;
        double firstTop = first.GetCenterY() - first.GetBoxHeight() / 2.0;
        double secondLeft = second.GetCenterX() - second.GetBoxWidth() / 2.0;
        double secondTop = second.GetCenterY() - second.GetBoxHeight() / 2.0;
        // All four comparisons are strict, so boxes that only touch do not overlap. For example, a
        // box with left edge 0 and width 10 and a box with left edge 10 fail the first test.
        return firstLeft + first.GetBoxWidth() > secondLeft && firstTop + first.GetBoxHeight() > secondTop && firstLeft < secondLeft + second.GetBoxWidth() && firstTop < secondTop + second.GetBoxHeight();
    }
}
