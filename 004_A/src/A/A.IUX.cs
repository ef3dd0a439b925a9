/*
 * Holds the MNA short constants in groups that each restart at zero, and declares internal NCA,
 * whose method takes a nested RGA.XGA.
 */
namespace A
{
 internal static class MNA
 {
  public const short R = 0;
  public const short L = 1;
  public const short S = 2;
  public const short U = 3;
  public const short W = 4;
  public const short M = 0;
  public const short I = 1;
  public const short V = 0;
  public const short J = 1;
  public const short T = 2;
  public const short O = 0;
  public const short K = 1;
  public const short G = 0;
  public const short F = 1;
  public const short D = 2;
  public const short Z = 3;
 }
 internal interface NCA { void L(RGA.XGA R); }
}
