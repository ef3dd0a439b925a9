/*
 * Public int-backed enum with two members, M = 0 and R = 1.
 */
namespace S {
	public enum DsG : int
	{
		M,
		R
	}
}
