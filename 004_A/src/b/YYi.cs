/*
 * Holds a graph and a root edge S, the first edge from d.fu() whose k is 0, and measures the depth
 * below it. The constructor searches once, b() searches again while S is null, and c() returns -1
 * when there is no root.
 */
using zaldaNia.jalsaTro;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;
namespace b
{
  internal sealed class YYi
  {
    internal RW d;
    internal RL S;

    public YYi(RW graph)
    {
      d = graph;
      p();
    }

    public RL p(RL edge)
    {
      Yh mynode = H(edge);
      if (mynode != null)
      {
        return mynode.R;
      }
      return null;
    }

    public Yh H(RL edge)
    {
      return edge.yK().S;
    }

    public bool l(RL edge)
    {
      return (S == edge);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public RL b()
    {
      if (S == null)
      {
        p();
      }
      return S;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int c()
    {
      if (S == null)
      {
        return - 1;
      }
      return Q(S);
    }

    private int Q(RL e)
    {
      int sublevelnumber = 0;
      RR outs = e.yX();
      while (outs.h)
      {
        // An edge with no entries from yX() gives 1, and each level adds 1 to the value combined
        // over its children by YCa.U.
        sublevelnumber = YCa.U(sublevelnumber, Q(outs.d), 'ϓ', 1010);
        outs.G();
      }
      return (sublevelnumber + 1);
    }

    private void p()
    {
      RR cur = d.fu();
      while (cur.h)
      {
        if (cur.d.k == 0)
        {
          S = cur.d;
          return;
        }
        cur.G();
      }
    }
  }
}
