/*
 * x walks the edges around each active node that has a value in the Gll.O map and exactly one edge
 * of one a.Z kind. Through the node's edges of the other kind, it collects pairs of neighbours
 * reached one after another. E must run after x, because it only reads those stored triples. E
 * marks an existing edge between a pair in markedEdges. Otherwise it adds a marked edge when the
 * pair has exactly one edge of the wanted layout value in total at each node, both in the same
 * region.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
  internal sealed class Gln
  {
    private WQ activeNodes;
    private WX triples;
    private Glb layoutData;
    private WV markedEdges;

    public Gln(WQ nodes, Glb data, WV marks)
    {
      activeNodes = nodes;
      layoutData = data;
      markedEdges = marks;
      triples = new WX();
    }

    public void x(Gdb a)
    {
      Gt gt = a.k().lm(Gll.O);
      Wu nodes = a.k().Ug();
      while (nodes.e)
      {
        Wc node = nodes.h;
        if (activeNodes.z(node))
        {
          WG cursor = node.wk();
          if (gt.g(node) != null)
          {
            // counts[0] counts edges for which a.Z holds, and counts[1] counts the rest. If both
            // are 1, the start edge comes from layoutData.a.
            int[] counts = CountEdges(node, a);
            bool singleInner = counts[0] == 1;
            bool singleOuter = counts[1] == 1;
            GZ start = null;
            if (singleOuter)
              start = layoutData.a(node);
            else if (singleInner)
              start = layoutData.E(node);

            if (start != null)
            {
              // Turns the cursor to start. The walk below stops only on coming back to start, so
              // it relies on lb wrapping around the node's edges.
              while (((GA) cursor).e && cursor.e != start)
                cursor.lb();

              Wc current = start.s;
              cursor.lb();
              while (cursor.e != start)
              {
                GZ edge = cursor.e;
                Wc previous = current;
                // Each taken edge pairs the previous taken s node with its own. For example, edges
                // e1 and e2 taken after start give the triples (start.s, e1.s) and (e1.s, e2.s).
                if (a.Z(edge) ? singleOuter : singleInner)
                {
                  current = edge.s;
                  triples.Add(new jiC(node, previous, current));
                }

                cursor.lb();
              }
            }
          }
        }

        nodes.V();
      }
    }

    private int[] CountEdges(Wc node, Gdb graphData)
    {
      int[] numArray = new int[]
      {
        0,
        0
      };
      WG edges = node.wk();
      while (((GA) edges).e)
      {
        if (graphData.Z(edges.e))
          ++numArray[0];
        else
          ++numArray[1];
        edges.V();
      }
      return numArray;
    }

    public void E(Gdb a)
    {
      zaldaNia.jalsaTro.Algorithms.Graph graph = a.k();
      for (int index = triples.get_Count() - 1; index >= 0; --index)
      {
        jiC triple = (jiC) triples.H(index);
        Wc first = triple.c();
        Wc second = triple.b();
        GZ existing = first.w(second);
        if (existing != null)
        {
          markedEdges.Y(existing, true);
          continue;
        }

        GZ firstEdge = null;
        GZ firstPartner = null;
        int count = 0;
        // single is recomputed from the center now. It selects layout value 2 when the center has
        // exactly one a.Z edge, and value 1 otherwise.
        bool single = CountEdges(triple.a(), a)[0] == 1;
        WG firstEdges = first.wk();
        while (((GA) firstEdges).e)
        {
          GZ edge = firstEdges.e;
          if (layoutData.a(edge) == 2 && single || layoutData.a(edge) == 1 && !single)
          {
            firstEdge = edge;
            // lW moves to the neighbouring edge, whose partner is kept for a.R, and lb moves back
            // to the match.
            firstEdges.lW();
            firstPartner = a.x(firstEdges.e);
            firstEdges.lb();
            ++count;
          }

          firstEdges.V();
        }

        GZ secondEdge = null;
        WG secondEdges = second.wk();
        while (((GA) secondEdges).e)
        {
          GZ edge = secondEdges.e;
          if (layoutData.a(edge) == 2 && single || layoutData.a(edge) == 1 && !single)
          {
            secondEdge = edge;
            ++count;
          }

          secondEdges.V();
        }

        if (secondEdge == null || firstEdge == null)
          continue;

        Gki secondRegion = a.y(a.x(secondEdge));
        Gki firstRegion = a.y(firstEdge);
        // Both edges are non-null at this point, so count 2 means exactly one match at each node.
        // Extra matches at either node add nothing.
        if (count != 2 || firstRegion != secondRegion)
          continue;

        GZ created = graph.v(first, second);
        markedEdges.Y(created, true);
        layoutData.me(created, 0);
        a.NO(created);
        a.R(firstRegion, created, firstPartner, a.x(secondEdge));
      }
    }

    internal sealed class jiC
    {
      private Wc center;
      private Wc first;
      private Wc second;

      internal jiC(Wc centerNode, Wc firstNode, Wc secondNode)
      {
        center = centerNode;
        first = firstNode;
        second = secondNode;
      }

      public Wc a()
      {
        return center;
      }

      public Wc c()
      {
        return first;
      }

      public Wc b()
      {
        return second;
      }
    }
  }
}
