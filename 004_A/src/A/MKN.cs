/*
 * Three methods that each take a WEN and an LKN; S also takes an NJ.
 */
namespace A
{
  public interface MKN
  {
    void W(WEN W, LKN S);
    void S(WEN W, LKN S, NJ H);
    void H(WEN W, LKN S);
  }
}
