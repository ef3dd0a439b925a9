/*
 * One method that returns a double computed from a UOS and an NFS.
 */
namespace A
{
  internal interface PFS
  {
    double T(UOS W, NFS S);
  }
}
