using System.Collections.Generic;

/// <summary>
/// Runs batches of <see cref="IExecutable"/> tasks, one after another or in parallel, as the
/// <see cref="ExecutionStrategy"/> that created it decides.
/// </summary>
internal interface IBatchProcessor
{
    /// <summary>
    /// Runs every task of the list (each an <see cref="IExecutable"/>) and returns when all are done.
    /// </summary>
    void Process(IList<object> tasks);

    /// <summary>
    /// Releases what the processor holds, such as its worker threads.
    /// </summary>
    void Finish();
}
