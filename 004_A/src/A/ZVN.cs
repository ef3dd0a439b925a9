/*
 * One void method taking an NFS and an EOS.
 */
namespace A
{
  internal interface ZVN
  {
    // methods
    void HN(NFS W, EOS S);
  }
}
