/*
 * One void method taking an HLS.
 */
namespace A
{
  internal interface WLS
  {
    void K(HLS W);
  }
}
