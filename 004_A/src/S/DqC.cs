/*
 * Public enum stored as sbyte with implicit values A = 0, H = 1, T = 2.
 */
namespace S {
	public enum DqC : sbyte
	{
		A,
		H,
		T
	}
}
