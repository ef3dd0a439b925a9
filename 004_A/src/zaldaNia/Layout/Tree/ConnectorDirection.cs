/*
 * Lists directions as the single bits 1, 2, 4 and 8; zero is unnamed.
 */
namespace zaldaNia.Layout.Tree
{
  public enum ConnectorDirection : sbyte
  {
    North = 1,
    East = 2,
    South = 4,
    West = 8,
  }
}
