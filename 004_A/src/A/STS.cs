/*
 * One void method taking a DTS and two DXS values.
 */
namespace A
{
  internal interface STS
  {
    void F(DTS W, DXS S, DXS H);
  }
}
