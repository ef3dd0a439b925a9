/*
 * Contract of five methods plus two read-write properties, Z and M, both of type QR.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface JEN
  {
    int K();
    QR F(int W);
    void O(int W, double S, double H);
    void G(double W, double S);
    void U();

    // properties
    QR Z { get; set; }
    QR M { get; set; }
  }
}
