/*
 * VI-centred contract: most methods take or return a VI, some with a double, plus bool K and VI U
 * properties.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface SUH
  {
    bool K
    { get; }
    bool F(VI W);
    void O(VI W, double S);
    VI G();
    VI U
    {get;}

    void Z(VI W, double S);
    void M();
    double L(VI W);
    void R();
  }
}
