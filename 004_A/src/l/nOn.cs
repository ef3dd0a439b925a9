using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
  sealed internal class nOn
  {
    private niC embedding;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    private niH layers;
    private Dp currentEdge;
    
    /// <summary>
    /// An edge is skipped when Ti holds, when TH is below 1, when it has no F list, or when nOf.x
    /// finds the reroute more costly.
    /// </summary>
    public void I(De a)
    {
      SortByCrossings(a);
      for (Di cursor = a.u(); cursor.r; cursor.e())
      {
        currentEdge = (Dp) cursor.T;
        if (embedding.Ti(currentEdge))
          continue;
        if (embedding.TH(currentEdge) < 1)
          continue;
        De crossings = embedding.F(currentEdge);
        if (crossings == null)
          continue;
        if (!nOf.x(embedding, currentEdge))
          continue;
        o(crossings);
        nOf.S(embedding, currentEdge);
      }
    }
    
    public void o(De a)
    {
      for (Di cursor = a.u(); cursor.r; cursor.e())
      {
        q((Dp) cursor.T);
      }
    }
    
    public void q(Dp a)
    {
      Dp twin = embedding.J(a);
      embedding.OG(a);
      embedding.Ov(a);
      DH source = a.d;
      DH target = a.A;
      niT sourceLayer = layers.a(source);
      niT targetLayer = layers.a(target);
      // Which end uses Os and which uses Op depends on the layer relation: the end whose layer is
      // the other's iv() uses Os. In the unrelated case, both ends use Op and both ends are
      // checked for merging.
      if (sourceLayer == targetLayer.iv())
      {
        embedding.Os(source, a);
        embedding.Op(target, twin);
        graph.G(a);
        graph.G(twin);
        if (!embedding.TD(target))
          return;
        MergeAtDummyNode(target);
        return;
      }
      if (targetLayer == sourceLayer.iv())
      {
        embedding.Os(target, twin);
        embedding.Op(source, a);
        graph.G(a);
        graph.G(twin);
        if (!embedding.TD(source))
          return;
        MergeAtDummyNode(source);
        return;
      }
      embedding.Op(target, twin);
      embedding.Op(source, a);
      graph.G(a);
      graph.G(twin);
      if (embedding.TD(source))
        MergeAtDummyNode(source);
      if (embedding.TD(target))
        MergeAtDummyNode(target);
    }
    
    /// <summary>
    /// Nodes whose H is not 2 are left alone. Otherwise first enters the node, second leaves it,
    /// and third is second's twin. These are found from the node's first adjacency entry, switching
    /// direction when it fails G.
    /// </summary>
    private void MergeAtDummyNode(DH node)
    {
      if (node.H != 2)
        return;
      Dp first;
      Dp third;
      Dp second = (Dp) embedding.Qz(node).P();
      if (!embedding.G(second))
      {
        third = embedding.J(second);
        first = embedding.OG(second);
        embedding.J(first);
      }
      else
      {
        first = embedding.J(second);
        second = embedding.Ov(first);
        third = embedding.J(second);
      }
      Dp original = embedding.Z(first);
      De group = embedding.Ob(first);
      embedding.TC(original);
      Dp merged;
      Dp mergedTwin;
      // If the group holds only these two pieces, the original edge is restored to the graph; its
      // twin is restored as well or, if absent, created with Od. Otherwise a new edge from first.d
      // to second.A replaces both pieces at first's position, and the neighbouring links that
      // pointed at either piece now point at it.
      if (group.i == 2)
      {
        merged = original;
        mergedTwin = embedding.J(merged);
        graph.nf(merged);
        if (mergedTwin != null)
          graph.nf(mergedTwin);
        else
          mergedTwin = embedding.Od(merged);
        embedding.Os(merged, false);
      }
      else
      {
        Dp previous = embedding.OG(first);
        Dp next = embedding.Ov(second);
        merged = graph.U(first.d, second.A);
        mergedTwin = embedding.Od(merged);
        nC cell = group.E(merged, embedding.Tf(first));
        embedding.Os(merged, cell);
        group.Remove(first);
        group.Remove(second);
        if (previous != null)
        {
          if (embedding.Qz(first) == previous)
            embedding.Os(merged, previous);
          if (embedding.Qz(previous) == first)
            embedding.Os(previous, merged);
        }
        if (next != null)
        {
          if (embedding.Qz(second) == next)
            embedding.Os(merged, next);
          if (embedding.Qz(next) == second)
            embedding.Os(next, merged);
        }
        embedding.OD(merged, original);
      }
      DH source = merged.d;
      DH target = merged.A;
      niT sourceLayer = layers.a(source);
      niT targetLayer = layers.a(target);
      // The ends are updated with Dl or P according to the layer relation, mirroring q.
      if (targetLayer == sourceLayer.iv())
      {
        embedding.Dl(source, first, merged);
        embedding.P(target, third, mergedTwin);
      }
      else if (sourceLayer == targetLayer.iv())
      {
        embedding.P(source, first, merged);
        embedding.Dl(target, third, mergedTwin);
      }
      else
      {
        embedding.Dl(source, first, merged);
        embedding.Dl(target, third, mergedTwin);
      }
      embedding.TC(currentEdge);
      niM layer = layers.a(node);
      ((nOM) layers).Te(layer);
      graph.r(node);
    }
    
    private void SortByCrossings(De edges)
    {
      edges.S(new nOn.AhT(this));
    }
    
    public nOn(niC a)
    {
      currentEdge = (Dp) null;
      embedding = a;
      graph = embedding.d();
      layers = embedding.e();
    }
    
    /// <summary>
    /// Compare passes second's TH before first's, so the sort runs opposite to nz.m's order on TH.
    /// </summary>
    internal sealed class AhT : System.Collections.IComparer
    {
      private readonly nOn owner;
      
      public int Compare(object a, object c)
      {
        Dp first = (Dp) a;
        Dp second = (Dp) c;
        return nz.m(owner.embedding.TH(second), owner.embedding.TH(first));
      }
      
      internal AhT(nOn a)
      {
        owner = a;
      }
      
      internal static int b<TValue>(TValue a, char c, int d, char e) where TValue : class
      {
        int result = 0;
        int square = 0;
        int counter = 0;
        int[] ints = nHi.rE;
        byte[] bytes = yO.B;
        char[] chars = wy.rg;
        char[] moreChars = Cs.rX;
        byte[] moreBytes = wT.rc;
        int state = 3;
        while (true)
        {
          switch (state)
          {
            case 0:
            case 1:
              return result;
            case 2:
              int parity = square % 2;
              nMV.L[47] = wT.rc[74];
              state = parity != 0 ? moreChars[329] - 54714 : 0;
              break;
            case 3:
              counter = 0;
              state = ints[144] - 56050;
              break;
            case 4:
              state = moreBytes[551] - moreBytes[447];
              break;
            case 5:
              result = d;
              state = ints[20] - 34311;
              break;
            case 6:
              result = ((string) (object) a).IndexOf(c);
              state = 8;
              break;
            case 7:
            case 9:
              state = (((e ^ d) - 52) ^ counter) == 0 ? 6 : bytes[38] - 100;
              break;
            case 8:
              counter++;
              square = c * c;
              square = c + square;
              state = chars[108] - 34395;
              break;
            default:
              state = 3;
              break;
          }
        }
      }
    }
  }
}
