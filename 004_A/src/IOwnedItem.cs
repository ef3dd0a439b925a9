/// <summary>
/// A step of the orthogonal layout that works on an orthogonal shape graph it is attached to.
/// </summary>
internal interface IOwnedItem
{
    /// <summary>
    /// Attaches the step to the shape graph it works on.
    /// </summary>
    void SetOwner(OrthogonalShapeGraph owner);

    /// <summary>
    /// Detaches the step from its shape graph and releases what it built up.
    /// </summary>
    void Detach();
}
