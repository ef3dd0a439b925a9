/*
 * Lists the four sides North, East, South and West, valued 0 to 3.
 */
namespace zaldaNia.Layout.Tree
{
  public enum BorderLineSide
  {
    North,
    East,
    South,
    West,
  }
}
