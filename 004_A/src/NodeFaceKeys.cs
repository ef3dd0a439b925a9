/// <summary>
/// Exposes one shared NodeDpKey&lt;bool&gt;, created once when the type initializes.
/// </summary>
internal static class NodeFaceKeys
{
    /// <summary>
    /// The key is constructed from its owner type plus a name string.
    /// </summary>
    public static readonly zaldaNia.Algorithms.NodeDpKey<bool> NodeFacesDpKey = new zaldaNia.Algorithms.NodeDpKey<bool>(typeof(NodeFaceKeys), "NodeFacesDpKey");
}
