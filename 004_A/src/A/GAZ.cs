/*
 * Int-backed enumeration of five consecutive values numbered 0 through 4.
 */
namespace A
{
	public enum GAZ
	{
		K = 0,
		Z = 1,
		I = 2,
		U = 3,
		O = 4
	}
}
