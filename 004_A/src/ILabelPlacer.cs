/// <summary>
/// An improvement step of the orthogonal layout that rewrites the shape graph using the constraint
/// graphs of the two label boxes.
/// </summary>
/// <remarks>
/// <see cref="EdgeRotationPass"/> and <see cref="RouteCompactor"/> implement it.
/// </remarks>
internal interface ILabelPlacer
{
    /// <summary>
    /// Runs the step on the shape graph with the constraints of the horizontal and vertical boxes.
    /// </summary>
    void PlaceLabel(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox);
}
