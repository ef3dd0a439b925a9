using zaldaNia.Algorithms;

/// <summary>
/// The state of one node in a running force-directed layout: its position vector, the force
/// summed up on it, its size, weight and flags, and the link to the next active node.
/// </summary>
/// <remarks>
/// <see cref="OrganicLayoutState.NodeData"/> implements it; <see cref="ILayoutGraphView"/> hands
/// it out per node.
/// </remarks>
internal interface INodeView
{
    /// <summary>Returns the node this view stands for.</summary>
    Node GetNode();

    /// <summary>Returns the next view in the list of active nodes, or <c>null</c> at its end.</summary>
    INodeView GetNextView();

    /// <summary>Returns <c>true</c> while the node is in the list of active nodes.</summary>
    bool IsVisible();

    bool IsSelected();

    /// <summary>Returns <c>true</c> if the layout must not move the node.</summary>
    bool IsFixed();

    void SetFixed(bool isFixed);

    bool IsCollapsed();

    bool IsLocked();

    /// <summary>Returns the position vector of the node's center.</summary>
    ISegmentMetrics GetTarget();

    /// <summary>Moves the node's center to the given position.</summary>
    void SetPosition(double x, double y, double z);

    /// <summary>Returns the x coordinate of the node's center.</summary>
    double GetX();

    /// <summary>Returns the y coordinate of the node's center.</summary>
    double GetY();

    /// <summary>Returns the z coordinate of the node's center.</summary>
    double GetZ();

    void SetX(double x);

    void SetY(double y);

    /// <summary>Returns the node's height.</summary>
    double GetHeight();

    /// <summary>Returns the node's weight.</summary>
    double GetWeight();

    /// <summary>Returns the force summed up on the node in the current step.</summary>
    ISegmentMetrics GetForce();

    /// <summary>Adds the given vector to the node's force.</summary>
    void AddForce(ISegmentMetrics value);

    /// <summary>Sets the node's force to 0.</summary>
    void ResetForce();

    /// <summary>Returns the node's energy.</summary>
    double GetEnergy();

    void SetEnergy(double value);

    /// <summary>Returns the radius of the circle around the node.</summary>
    double GetRadius();

    void SetRadius(double value);

    /// <summary>Returns the node's mass.</summary>
    double GetMass();

    void SetMass(double value);

    /// <summary>Returns the node's width (the first size component).</summary>
    double GetWidth();

    /// <summary>Returns the left border of the node's box.</summary>
    double GetLeft();

    /// <summary>Returns the right border of the node's box.</summary>
    double GetRight();

    /// <summary>Returns the top border of the node's box.</summary>
    double GetTop();

    /// <summary>Returns the bottom border of the node's box.</summary>
    double GetBottom();
}
