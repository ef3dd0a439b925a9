/*
 * Public int enum with two explicit values, a = 0 and D = 1.
 */
namespace S {
	public enum Dsy : int
	{
		a = 0,
		D = 1
	}
}
