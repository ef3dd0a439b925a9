/*
 * Sbyte enumeration of four values, K through U, numbered 0 to 3.
 */
namespace A {
	public enum LCK : sbyte {
		K = 0,
		Z = 1,
		I = 2,
		U = 3
	}
}
