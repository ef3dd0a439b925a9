/*
 * Holds the UHA constants in groups that each restart at zero: R to W, M to T, O to G, F and D,
 * then Z to H.
 */
namespace A
{
 internal static class UHA
 {
  public const short R = 0;
  public const short L = 1;
  public const short S = 2;
  public const short U = 3;
  public const short W = 4;
  public const short M = 0;
  public const short I = 1;
  public const short V = 2;
  public const short J = 3;
  public const short T = 4;
  public const short O = 0;
  public const short K = 1;
  public const short G = 2;
  public const short F = 0;
  public const short D = 1;
  /// <summary>
  /// Only Z through H are int; every earlier constant here is short.
  /// </summary>
  public const int Z = 0;
  public const int Q = 1;
  public const int P = 2;
  public const int H = 3;
 }
}
