/// <summary>
/// A step of a layout that can be given a time limit.
/// </summary>
internal interface ITimeLimitedStep
{
    /// <summary>
    /// Sets the time, in milliseconds, that the step may take.
    /// </summary>
    void SetTimeLimit(long value);
}
