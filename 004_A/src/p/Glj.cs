/*
 * Removes from the graph of N every edge whose e flag is set, and adds each removed edge to T
 * through T.y.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
  internal sealed partial class Glj
  {
    private Gdb N;

    public Glj(Gdb graphData)
    {
      T = new Wf();
      N = graphData;
    }

    public void v()
    {
      zaldaNia.jalsaTro.Algorithms.Graph graph = N.k();
      WG edges = graph.Ue();
      while (((GA) edges).e)
      {
        if (edges.e.e)
        {
          T.y((object) edges.e);
          graph.d(edges.e);
        }

        edges.V();
      }
    }
  }
}
