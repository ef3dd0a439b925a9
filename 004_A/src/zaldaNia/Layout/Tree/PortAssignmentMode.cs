/*
 * Lists port assignment modes; None is 0, so it is the default.
 */
namespace zaldaNia.Layout.Tree
{
  public enum PortAssignmentMode : sbyte
  {
    PortConstraint = 1,
    DistributedNorth = 2,
    DistributedSouth = 3,
    DistributedEast = 4,
    DistributedWest = 5,
    None = 0,
  }
}
