/// <summary>
/// A has-next/next iterator over objects.
/// </summary>
internal interface IObjectEnumerator
{
    /// <summary>
    /// Returns whether another element follows.
    /// </summary>
    bool HasNext();

    /// <summary>
    /// Returns the next element and moves past it.
    /// </summary>
    object Next();
}
