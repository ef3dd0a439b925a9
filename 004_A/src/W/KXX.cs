/*
 * Answers every query with fixed values: zero sizes, no ports and false from Tj. Only TY reaches
 * the model, and that model is the one stored by a8, which must therefore run before TY.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
  internal sealed class KXX : KXw
  {
    private Kwp representation;

    [System.Runtime.CompilerServices.SpecialName]
    public bool a9()
    {
      return true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a8(Kwp model)
    {
      this.representation = model;
    }

    public bool TY(sH node)
    {
      // With no model stored yet, this call throws a NullReferenceException.
      return this.representation.ib(node);
    }

    public int Ts(sH node)
    {
      return 0;
    }

    public int Tl(sH node)
    {
      return 0;
    }

    public bool Tj(sH node)
    {
      // Returns false even for nodes that TY accepts.
      return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double bg()
    {
      return (double)1 * 1;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int bh()
    {
      return 1;
    }

    public bool jp()
    {
      return false;
    }

    public int TE(sH node)
    {
      return 0;
    }

    public int Tb(sH node)
    {
      return 0;
    }

    public void jn()
    {
    }
  }
}
