/// <summary>
/// A read-only three-dimensional vector of a force-directed layout, such as a node's position or
/// a force: <see cref="X"/>, <see cref="Y"/> and <see cref="Z"/> are its x, y
/// and z components.
/// </summary>
/// <remarks>
/// <see cref="Point3F"/> implements it; <see cref="ILayoutTarget"/> is the writable vector.
/// </remarks>
internal interface ISegmentMetrics
{
    /// <summary>
    /// Returns the x component.
    /// </summary>
    double X();

    /// <summary>
    /// Returns the y component.
    /// </summary>
    double Y();

    /// <summary>
    /// Returns the z component.
    /// </summary>
    double Z();

    /// <summary>
    /// Returns <c>true</c> if all three components are exactly 0.
    /// </summary>
    bool IsEmpty();

    /// <summary>
    /// Writes this vector minus the other one into result and returns result; this vector is left
    /// unchanged.
    /// </summary>
    ILayoutTarget Combine(ISegmentMetrics other, ILayoutTarget result);
}
