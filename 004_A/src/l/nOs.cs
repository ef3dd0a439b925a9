/*
 * Prepares the graph and collects the removed edges in k. TR clears k, removes edges flagged b and
 * every repeated edge between the same pair of nodes, then builds x from the graph and layers and
 * runs Tj with a niK analyzer. Each edge that the analyzer's IH reports is marked in the
 * embedding, cleared in the analyzer and paired with analyzer.G's replacement through Op. Then
 * g()'s entries are appended to k and the analyzer is released with iD.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
  sealed internal class nOs : nOQ, niz
  {
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    
    public nOs()
    {
      k = new De();
    }
    
    public De g2()
    {
      return k;
    }
    
    public void TR(niC b)
    {
      graph = b.d();
      niK analyzer = new niK(graph);
      k.Clear();
      RemoveFlaggedEdges();
      RemoveDuplicateEdges();
      x = new nOg(b.d(), b.e());
      Tj(analyzer);
      for (Di cursor = graph.EC(); cursor.r; cursor.e())
      {
        Dp edge = (Dp) cursor.T;
        if (!analyzer.IH(edge))
          continue;
        b.OD(edge, true);
        ((nfV) analyzer).sl(edge, false);
        Dp replacement = analyzer.G(edge);
        b.Op(edge, replacement);
      }
      k.f((Dy) g());
      analyzer.iD();
    }
    
    private void RemoveFlaggedEdges()
    {
      for (Di cursor = graph.EC(); cursor.r; cursor.e())
      {
        if (((Dp) cursor.T).b)
        {
          k.g(cursor.T);
          graph.z((Dp) cursor.T);
        }
      }
    }
    
    /// <summary>
    /// seen maps each neighbour to the first edge met from the current node, and any later edge to
    /// the same neighbour is removed into k. Meeting the same edge again is skipped, so it is not
    /// counted as its own duplicate. After each node, the entries for its neighbours are reset to
    /// null so the next node starts with an empty map.
    /// </summary>
    private void RemoveDuplicateEdges()
    {
      DC seen = graph.EX();
      for (DM nodes = graph.Eu(); nodes.r; nodes.e())
      {
        DH node = nodes.c;
        for (Di cursor = node.WW(); cursor.r; cursor.e())
        {
          Dp edge = (Dp) cursor.T;
          DH opposite = edge.L(node);
          Dp known = (Dp) seen.l(opposite);
          if (known == edge)
            continue;
          if (known != null)
          {
            k.g(edge);
            graph.z(edge);
          }
          else
          {
            seen.U(opposite, edge);
          }
        }
        for (Di cursor = node.WW(); cursor.r; cursor.e())
        {
          Dp edge = (Dp) cursor.T;
          DH opposite = edge.L(node);
          seen.U(opposite, null);
        }
      }
      graph.nk(seen);
    }
    
    internal static string H(sbyte b, int f, int h)
    {
      string text = null;
      int counter = 0;
      int[] ints = nCK.rn;
      byte[] bytes = nni.AYc.Z;
      char[] chars = Ma.nd;
      char[] moreChars = nes.ra;
      char[] lastChars = iz.X;
      int state = 3;
      while (true)
      {
        switch (state)
        {
          case 0:
          case 8:
            state = moreChars[105] - 13080;
            break;
          case 1:
            text = null;
            state = 7;
            break;
          case 2:
          case 11:
            return text;
          case 3:
            counter = 0;
            state = bytes[85] - 40;
            break;
          case 4:
            state = 10;
            break;
          case 5:
          case 9:
            text = Convert.ToString(b);
            state = 7;
            break;
          case 7:
            counter++;
            int seed = 820;
            state = (seed * seed + seed) % 2 == 0 ? lastChars[207] - 8324 : 8;
            break;
          case 10:
            state = (((h ^ f) - 100) ^ counter) == 0 ? moreChars[113] - 60146 : chars[183] - 61894;
            break;
          default:
            state = ints[66] - 48939;
            break;
        }
      }
    }
  }
}
