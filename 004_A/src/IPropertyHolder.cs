/// <summary>
/// A step of the orthogonal layout that runs a number of passes over the shape graph it is
/// attached to.
/// </summary>
internal interface IPropertyHolder
{
    /// <summary>Attaches the step to the shape graph it works on.</summary>
    void SetOwner(OrthogonalShapeGraph owner);

    /// <summary>Sets the number of passes.</summary>
    void SetCount(int count);

    /// <summary>Runs the step.</summary>
    void Reset();
}
