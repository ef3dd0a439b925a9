/*
 * One method that takes a UOS, an NFS and an LES and returns an MES.
 */
namespace A
{
  internal interface LVN
  {
    MES CN(UOS W, NFS S, LES H);
  }
}
