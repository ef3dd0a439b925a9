/*
 * Three methods over WEN, RKN and LKN; P instead takes an XKN and two VI and returns a double.
 */
namespace A
{
  public interface XNN
  {
    void T(WEN W, RKN S, LKN H);
    double P(WEN W, XKN S, LKN H, VI K, VI F);
    void J(WEN W, RKN S, LKN H);
  }
}
