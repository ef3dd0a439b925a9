/*
 * One void method taking a VX, an SB and an sbyte.
 */
namespace A
{
  internal interface WNH
  {
    void I(VX W, SB S, sbyte H);
  }
}
