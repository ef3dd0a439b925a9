/// <summary>
/// A unit of work that an <see cref="IBatchProcessor"/> runs, or that is recorded to run later.
/// </summary>
internal interface IExecutable
{
    /// <summary>
    /// Does the work.
    /// </summary>
    void Execute();
}
