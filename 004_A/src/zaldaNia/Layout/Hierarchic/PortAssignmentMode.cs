/*
 * Lists three port assignment modes, Default, OnGrid and OnSubgrid, valued 0 to 2.
 */
namespace zaldaNia.Layout.Hierarchic
{
  public enum PortAssignmentMode : sbyte
  {
    Default,
    OnGrid,
    OnSubgrid,
  }
}
