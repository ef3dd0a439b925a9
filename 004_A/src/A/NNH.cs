/*
 * Holds three sbyte constants with the values 0, 1 and 2.
 */
namespace A
{
  internal static class NNH
  {
    public const sbyte W = 0;
    public const sbyte S = 1;
    public const sbyte H = 2;
  }
}
