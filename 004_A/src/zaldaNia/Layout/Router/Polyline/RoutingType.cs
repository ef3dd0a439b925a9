/*
 * Lists five routing types, from Straight through End, valued 0 to 4.
 */
namespace zaldaNia.Layout.Router.Polyline
{
  public enum RoutingType : sbyte
  {
    Straight,
    StraightBending,
    Bending,
    UTurn,
    End,
  }
}
