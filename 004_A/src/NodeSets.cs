/// <summary>
/// Tracks groups of graph nodes with a DisjointSetForest, keeping one forest element per node at
/// the node's index, with the node itself as the element's value. Union, Find and AreInSameSet map
/// nodes to elements, and Find answers with the node stored at the set's root as the
/// representative.
/// </summary>
internal class NodeSets
{
    internal DisjointSetForest.ForestElement[] elements;

    internal DisjointSetForest forest;

    public NodeSets(zaldaNia.Algorithms.Graph graph)
    {
        // The array is sized by graph.N, so every node index must be below it.
        elements = new DisjointSetForest.ForestElement[graph.N];
        forest = new DisjointSetForest();
        zaldaNia.Algorithms.INodeCursor cursor = graph.GetNodeCursor();
        while (cursor.Ok)
        {
            elements[cursor.Node.Index] = forest.CreateElement(cursor.Node);
            cursor.Next();
        }
    }

    public virtual void Union(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second)
    {
        forest.Union(GetElement(first), GetElement(second));
    }

    public virtual zaldaNia.Algorithms.Node Find(zaldaNia.Algorithms.Node node)
    {
        return GetNode(forest.FindRoot(GetElement(node)));
    }

    public virtual bool AreInSameSet(zaldaNia.Algorithms.Node first, zaldaNia.Algorithms.Node second)
    {
        return Find(first) == Find(second);
    }

    private DisjointSetForest.ForestElement GetElement(zaldaNia.Algorithms.Node node)
    {
        return elements[node.Index];
    }

    private zaldaNia.Algorithms.Node GetNode(DisjointSetForest.ForestElement element)
    {
        // A null element yields null rather than a node.
        if (element != null)
        {
            return (zaldaNia.Algorithms.Node)forest.GetValue(element);
        }
        return null;
    }
}
