/// <summary>
/// A writable three-dimensional vector of a force-directed layout, used to sum up forces and to
/// hand results back without allocating. <see cref="SetX"/>, <see cref="SetY"/> and
/// <see cref="SetZ"/> set the components that <see cref="ISegmentMetrics.X"/>,
/// <see cref="ISegmentMetrics.Y"/> and <see cref="ISegmentMetrics.Z"/> read.
/// </summary>
internal interface ILayoutTarget : ISegmentMetrics
{
    /// <summary>
    /// Sets all components to 0.
    /// </summary>
    void Reset();

    /// <summary>
    /// Returns the Euclidean length of the vector.
    /// </summary>
    double Length();

    /// <summary>
    /// Sets the x component.
    /// </summary>
    void SetX(double value);

    /// <summary>
    /// Sets the y component.
    /// </summary>
    void SetY(double value);

    /// <summary>
    /// Sets the z component.
    /// </summary>
    void SetZ(double value);

    /// <summary>
    /// Sets all three components.
    /// </summary>
    void SetPosition(double x, double y, double z);

    /// <summary>
    /// Adds the given amounts to the three components.
    /// </summary>
    void SetBounds(double dx, double dy, double dz);

    /// <summary>
    /// Adds the other vector to this one.
    /// </summary>
    void SetParent(ISegmentMetrics other);

    /// <summary>
    /// Multiplies all components by the factor.
    /// </summary>
    void SetWeight(double factor);

    /// <summary>
    /// Scales the vector to unit length; a zero vector stays zero.
    /// </summary>
    void Clear();
}
