/*
 * Public contract with a single void method that takes a DPN.
 */
namespace A
{
  public interface JPN
  {
    void W(DPN W);
  }
}
