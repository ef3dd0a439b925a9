/*
 * Two void methods, each taking a WEN.
 */
namespace A
{
  internal interface ZES
  {
    void ON(WEN W);
    void EN(WEN W);
  }
}
