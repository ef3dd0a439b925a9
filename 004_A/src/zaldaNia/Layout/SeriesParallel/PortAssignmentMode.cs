/*
 * Lists two port assignment modes: Center is 0 and Distributed is 1.
 */
namespace zaldaNia.Layout.SeriesParallel
{
  public enum PortAssignmentMode : sbyte
  {
    Center,
    Distributed,
  }
}
