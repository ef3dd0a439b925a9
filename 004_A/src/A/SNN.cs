/*
 * Two void methods with identical WEN, RKN, LKN and ZKN parameters.
 */
namespace A
{
  public interface SNN
  {
    void CN(WEN W, RKN S, LKN H, ZKN K);
    void KN(WEN W, RKN S, LKN H, ZKN K);
  }
}
