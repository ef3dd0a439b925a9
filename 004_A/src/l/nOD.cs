/*
 * Splits each graph edge whose end layers fail the niy.J test into a chain of new segments between
 * the nodes of successive layers, and records that chain in the embedding for the edge. E builds
 * an instance and calls P, which wraps the pass between embedding.I() and embedding.Z() and
 * collects every edge that k split. k climbs layers through iv(): first from the target side until
 * its iu() is no greater than the source's, then from both sides until niy.J holds. After that it
 * joins the remaining target-side layers, and finally swaps the original edge and its twin for the
 * chain's ends.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
  sealed internal class nOD
  {
    private niC embedding;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    private niH layers;
    
    public static De E(niC a)
    {
      return new nOD(a).P();
    }
    
    public De P()
    {
      De split = new De();
      embedding.I();
      Dp[] edges = graph.EH();
      for (int index = 0; index < edges.Length; ++index)
      {
        if (k(edges[index]) != null)
          split.Add(edges[index]);
      }
      embedding.Z();
      return split;
    }
    
    /// <summary>
    /// Returns null when the edge is not in the graph or its end layers already pass niy.J.
    /// Otherwise it returns the new chain, and both the edge and its twin are removed from the
    /// graph.
    /// </summary>
    public De k(Dp a)
    {
      if (!graph.np(a))
        return (De) null;
      // Work on the non-G direction, so the chain always starts at that direction's source.
      if (embedding.G(a))
        a = embedding.J(a);
      Dp twin = embedding.J(a);
      niM sourceLayer = layers.a(a.d);
      niM targetLayer = layers.a(a.A);
      if (niy.J(sourceLayer, targetLayer))
        return (De) null;
      nH pending = new nH();
      De chain = new De();
      embedding.Os(a, chain);
      // Layers skipped on the target side are parked in pending so the final loop can reconnect
      // them after the two sides meet.
      while (targetLayer.iu() > sourceLayer.iu())
      {
        pending.g(targetLayer);
        targetLayer = (niM) targetLayer.iv();
      }
      Dp last = (Dp) null;
      Dp previous = (Dp) null;
      while (!niy.J(sourceLayer, targetLayer))
      {
        niM nextLayer = (niM) sourceLayer.iv();
        Dp segment = graph.U(sourceLayer.a(), nextLayer.a());
        embedding.Od(segment);
        nC cell = chain.U(segment);
        embedding.Os(segment, cell);
        embedding.OD(segment, a);
        if (last != null)
          embedding.Os(last, segment);
        // When both sides are at the same iu() level, the target side also steps up, so the two
        // climbs meet at a layer where niy.J holds.
        if (sourceLayer.iu() == targetLayer.iu())
        {
          pending.g(targetLayer);
          targetLayer = (niM) targetLayer.iv();
        }
        last = segment;
        sourceLayer = nextLayer;
      }
      pending.g(targetLayer);
      // Segments descend through the parked layers in the order pending.u() returns them, each
      // linked to the segment before it.
      while (!pending.S)
      {
        targetLayer = (niM) pending.u();
        Dp segment = graph.U(sourceLayer.a(), targetLayer.a());
        embedding.Od(segment);
        nC cell = chain.U(segment);
        embedding.Os(segment, cell);
        embedding.OD(segment, a);
        embedding.Os(segment, previous);
        if (last != null && previous == null)
          embedding.Os(last, segment);
        previous = segment;
        last = segment;
        sourceLayer = targetLayer;
      }
      // The chain's first segment takes the original edge's place at its source, and the twin of
      // its last segment takes the twin's place at the target.
      embedding.Dl(a.d, a, (Dp) chain.P());
      embedding.Dl(a.A, twin, embedding.J((Dp) chain.m()));
      graph.z(a);
      graph.z(twin);
      return chain;
    }
    
    public nOD(niC a)
    {
      embedding = a;
      graph = embedding.d();
      layers = embedding.e();
    }
  }
}
