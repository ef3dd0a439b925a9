/*
 * Two methods share WEN, LKN and RKN parameters; ON also takes an XNN.
 */
namespace A
{
  public interface JKN
  {
    void FN(WEN W, LKN S, RKN H);
    void ON(WEN W, LKN S, RKN H, XNN K);
  }
}
