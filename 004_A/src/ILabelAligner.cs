/// <summary>
/// A compaction step of the orthogonal layout that positions the segments of the shape graph in
/// one direction after the other, through the constraint graphs of the two label boxes.
/// </summary>
/// <remarks>
/// <see cref="CompactionRanker"/>, <see cref="CrossingMinimizer"/> and
/// <see cref="SimplexRanker"/> implement it.
/// </remarks>
internal interface ILabelAligner
{
    /// <summary>
    /// Runs the step on the shape graph with the constraints of the horizontal and vertical boxes.
    /// </summary>
    void AlignLabel(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox);
}
