/*
 * Holds short and int constants in groups that each restart at zero, so several names share a
 * value; for example, U, Q, Z and M are all 0.
 */
namespace A {
internal static class VNG {
	public const short U = 0;
	public const short G = 1;
	public const short T = 2;
	public const short R = 3;
	public const short S = 4;
	/// <summary>
	/// A second group restarts at 0, with Q through F running to 4 like U through S.
	/// </summary>
	public const short Q = 0;
	public const short H = 1;
	public const short L = 2;
	public const short W = 3;
	public const short F = 4;
	/// <summary>
	/// A third group runs only from 0 to 2, and the group after it has just 0 and 1.
	/// </summary>
	public const short Z = 0;
	public const short P = 1;
	public const short D = 2;
	public const short M = 0;
	public const short O = 1;
	public const int J = 0;
	public const int V = 1;
	public const int K = 2;
	public const int I = 3;
}
}
