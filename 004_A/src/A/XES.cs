/*
 * One void method taking the nested type PES.TES.
 */
namespace A
{
  internal interface XES
  {
    void S(PES.TES W);
  }
}
