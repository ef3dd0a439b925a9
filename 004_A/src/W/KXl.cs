/*
 * Answers node-model queries for zero-size nodes and forwards the membership tests TY and Tj to
 * the model stored by a8. It also provides a file existence check on a path.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
  internal sealed class KXl : KXw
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
      sY.C(this, "Point Node Model !");
      this.representation = model;
    }

    public bool TY(sH node)
    {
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
      // Unlike KXX, nodes the model accepts report true here.
      return this.representation.ib(node);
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
      return true;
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

    internal static bool I<T0>(T0 path, int keyA, char keyB) where T0 : class
    {
      // A non-string argument throws InvalidCastException, and null makes File.Exists return
      // false.
      return System.IO.File.Exists((string)(object)path);
    }
  }
}
