/*
 * Wraps another Gdt and works on the graph held in cmu. It can record each node's current edge
 * order into a node-keyed map, and later re-sort every node's edges into that recorded order. It
 * can also strip all edges from a graph and return them in a list. g hands out K only once cmv is
 * true, and the constructor sets cmv to false.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
  internal sealed partial class GlP : Gdt
  {
    private Gdt N;
    private Gdb F;
    private zaldaNia.jalsaTro.Algorithms.Graph cmu;
    private bool cmv;

    public GlP(Gdt inner)
    {
      N = (Gdt) null;
      N = inner;
      K = new Wf();
      cmv = false;
    }

    public Wf g()
    {
      if (!cmv)
        throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
      return K;
    }

    protected void x(WQ orders)
    {
      // An existing list is extended, not replaced, so calling this twice with the same map
      // records each edge twice.
      Wu nodes = cmu.Ug();
      while (nodes.e)
      {
        Wc node = nodes.h;
        Wf order = (Wf) orders.g(node);
        if (order == null)
        {
          order = new Wf();
          orders.V(node, order);
        }
        WG edges = node.wk();
        while (((GA) edges).e)
        {
          order.Add(edges.e);
          edges.V();
        }
        nodes.V();
      }
    }

    /// <summary>
    /// Every node needs a list in orders, for example from an earlier call to x, because each list
    /// is handed to the comparer as it is.
    /// </summary>
    private void k(WQ orders)
    {
      Wu nodes = cmu.Ug();
      while (nodes.e)
      {
        Wc node = nodes.h;
        Wf order = (Wf) orders.g(node);
        node.v((IComparer) new GlP.jii(order));
        nodes.V();
      }
    }

    private Wf y(zaldaNia.jalsaTro.Algorithms.Graph graph)
    {
      Wf removed = new Wf();
      WG edges = graph.Ue();
      while (((GA) edges).e)
      {
        GZ edge = edges.e;
        removed.Add(edge);
        graph.d(edge);
        edges.V();
      }
      return removed;
    }

    public void n()
    {
    }

    private sealed partial class jii : IComparer
    {
      public jii(Wf order)
      {
        N = order;
      }

      public int Compare(object first, object second)
      {
        GZ firstEdge = (GZ) first;
        GZ secondEdge = (GZ) second;
        // An edge missing from the list gets position -1 from IndexOf before both positions are
        // passed to GR.F.
        return GR.F(N.IndexOf(firstEdge), N.IndexOf(secondEdge));
      }
    }
  }
}
