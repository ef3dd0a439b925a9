/*
 * Holds a single double constant equal to 0.001.
 */
namespace A
{
  internal static class RES
  {
    public const double W = 0.001;
  }
}
