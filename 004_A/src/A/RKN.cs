/*
 * Five members; F and O return an XKN, and K returns another RKN.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface RKN
  {
    int U();
    XKN F(int W);
    XKN O(MSN W, int S);
    void G(int W);
    RKN K();
  }
}
