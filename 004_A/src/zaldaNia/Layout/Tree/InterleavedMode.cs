/*
 * Lists three interleaved modes, Off, AllNodes and MarkedNodes, valued 0 to 2.
 */
namespace zaldaNia.Layout.Tree
{
  public enum InterleavedMode : sbyte
  {
    Off,
    AllNodes,
    MarkedNodes,
  }
}
