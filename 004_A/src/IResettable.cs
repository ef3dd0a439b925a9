/// <summary>
/// A step of the orthogonal layout that works on a planar embedding: it is given its embedding,
/// started, and finished when the result has been taken.
/// </summary>
internal interface IResettable
{
    /// <summary>
    /// Sets the embedding the step works on.
    /// </summary>
    void SetTarget(PlanarizedEmbedding target);

    /// <summary>
    /// Runs the step.
    /// </summary>
    void Start();

    /// <summary>
    /// Releases what the step built up while running.
    /// </summary>
    void Finish();
}
