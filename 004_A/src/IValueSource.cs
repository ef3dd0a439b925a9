/// <summary>
/// A source of new values, one per call, such as the initial value of each item of a
/// <see cref="TreeDataMap"/>.
/// </summary>
internal interface IValueSource
{
    /// <summary>
    /// Returns a value.
    /// </summary>
    object GetValue();
}
