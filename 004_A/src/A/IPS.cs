/*
 * Five groups of named constants, each counting up from zero: two short groups run 0 to 4, one 0
 * to 2, one 0 to 1, and the int group 0 to 3.
 */
namespace A
{
  internal static class IPS
  {
    public const short W = 0;
    public const short S = 1;
    public const short H = 2;
    public const short K = 3;
    public const short F = 4;

    public const short O = 0;
    public const short G = 1;
    public const short U = 2;
    public const short Z = 3;
    public const short M = 4;

    public const short L = 0;
    public const short R = 1;
    public const short T = 2;

    public const short P = 0;
    public const short J = 1;

    public const int I = 0;
    public const int Q = 1;
    public const int V = 2;
    public const int D = 3;
  }
}
