/*
 * Resolves objects against the graph that the layout C currently holds: a() reads that graph from
 * C.ac(), XR and y look an element up as a node or edge of it, and Wm turns an element into its
 * layout record in a given mmD.
 */
namespace d
{
  internal sealed class mIO : mRN
  {
    public mIO(mmN layout) => C = layout;

    [System.Runtime.CompilerServices.SpecialName]
    public XZ a()
    {
      var layoutGraph = C.ac();
      return layoutGraph != null ? (XZ) (object) layoutGraph.@do() : (XZ) null;
    }

    public RX XR(object element)
    {
      if (element == null)
        throw new System.ArgumentNullException("Node must not be null");
      var graph = a();
      return graph?.YA(element);
    }

    public RN y(object element)
    {
      if (element == null)
        throw new System.ArgumentNullException("Edge must not be null");
      var graph = a();
      return graph?.YO(element);
    }

    public mmV XR(RX node)
    {
      var found = XR((object) node);
      if (found == null)
        return (mmV) null;
      if (found.N == null)
        return (mmV) null;
      var layoutGraph = C.ac();
      try
      {
        return layoutGraph.RW(found);
      }
      catch (System.NullReferenceException)
      {
        return (mmV) null;
      }
    }

    public override mmD.fNE Wm(mmD graph, object element)
    {
      // An RX whose N is already the current graph is used directly; any other element goes
      // through the XR lookup, and a null result gives no record.
      var node = element is RX candidate && ReferenceEquals(candidate.N, a()) ? candidate : XR(element);
      return node != null ? graph.RG(node) : null;
    }
  }
}
