/*
 * One void method taking a WEN, an LKN and two RKN values.
 */
namespace A
{
  public interface YNN
  {
    void S(WEN W, LKN S, RKN H, RKN K);
  }
}
