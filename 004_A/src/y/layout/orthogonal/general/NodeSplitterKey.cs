/*
 * Holds the string key under which node face data for node splitting is stored.
 */
namespace y.layout.orthogonal.general
{
    static class NodeSplitterKey
    {
        public static readonly string NODE_FACES = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
    }
}
