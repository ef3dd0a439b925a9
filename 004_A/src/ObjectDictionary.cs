/// <summary>
/// A hash map from objects to objects whose indexer returns <c>null</c> for a missing key: the
/// <see cref="HashMap"/> under the name its callers use.
/// </summary>
internal class ObjectDictionary : HashMap
{
    public ObjectDictionary()
    {
    }

    public ObjectDictionary(int initialCapacity) : base(initialCapacity)
    {
    }
}
