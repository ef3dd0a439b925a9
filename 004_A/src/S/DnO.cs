/*
 * Gives a fixed answer set for the Dnn contract: a9 and db return true, bg and bh return 1, and
 * all four per-node numbers are 0. Ge and Gd both report representation.CA(node). a8 logs a
 * message and keeps the representation that Ge and Gd need, so it must run before them; dA does
 * nothing.
 */
using zaldaNia.jalsaTro.Algorithms;

#pragma warning disable "618"

namespace S
{
  internal sealed class DnO: Dnn
  {
    private DRL representation;
    [System.Runtime.CompilerServices.SpecialName]
    public bool a9 (  ) {
      return true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a8(DRL representation) {
      eH.Q(this, "Point Node Model !");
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
      return representation.CA(node);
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
      return true;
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
