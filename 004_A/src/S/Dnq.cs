/*
 * Answers the Dnn queries with constants: a9 true, db and Gd false, bg and bh 1, and every
 * per-node number 0. Only Ge depends on representation.CA(node). a8 just keeps the representation,
 * so it must come before Ge; dA does nothing.
 */
using zaldaNia.jalsaTro.Algorithms;

#pragma warning disable "618"

namespace S
{
  internal sealed class Dnq: Dnn
  {
    private DRL representation;
    [System.Runtime.CompilerServices.SpecialName]
    public bool a9 (  ) {
      return true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a8(DRL representation) {
      this.representation=representation;
    }

    public bool Ge (eP node) {
      return representation.CA(node);
    }

    public int Gf (eP node) {
      return 0;
    }

    public int Gi (eP node) {
      return 0;
    }

    public bool Gd (eP node) {
      return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double bg (  ) {
      return 1;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int bh (  ) {
      return 1;
    }

    public bool db (  ) {
      return false;
    }

    public int Gb (eP node) {
      return 0;
    }

    public int GA (eP node) {
      return 0;
    }

    public void dA (  ) {
    }

  }
}
