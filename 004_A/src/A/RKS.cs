/*
 * One void method taking a COS.
 */
namespace A
{
  internal interface RKS
  {
    void O(COS W);
  }
}
