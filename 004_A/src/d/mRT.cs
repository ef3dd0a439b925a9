/*
 * Aspect-ratio constraint: derives a factor from the wanted ratio and the graph's width over
 * height, and unless that factor is flagged by mOm.W or VU.GG.C or is below 1e-7, calls WG on the
 * node position and passes scaled components to the force's Tl.
 */
namespace d
{
  internal sealed class mRT : mmU
  {
    private double aspectRatio;

    internal mRT(double ratio) => aspectRatio = ratio;

    internal mRT() : this(0.2)
    {
    }

    public mmy TT(mmV node, mmB graph, mmJ force)
    {
      var position = node.h0();
      var factor = a(graph);
      if (mOm.W(factor, 123, 123) || VU.GG.C(factor, 793, 832) || factor < 1E-07)
        return force;

      position.WG(graph.d().dj(), force);
      // For factor 2 the arguments are x and -z/2, where x = ex() and z = ez().
      force.Tl(force.ex() * factor - force.ex(), force.ez() / factor - force.ez(), 0.0);
      return force;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double a() => aspectRatio;

    [System.Runtime.CompilerServices.SpecialName]
    public void a(double ratio) => aspectRatio = ratio;

    internal double a(mmB graph)
    {
      var width = graph.d().dg();
      var height = graph.d().dh();
      var currentRatio = width / height;
      return Vg.GL.R(aspectRatio / currentRatio, 956, 906);
    }
  }
}
