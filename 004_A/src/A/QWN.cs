/*
 * One void method taking a WEN and a VI.
 */
namespace A
{
  public interface QWN
  {
    void L(WEN W, VI S);
  }
}
