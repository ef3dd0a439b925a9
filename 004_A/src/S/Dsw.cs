/*
 * Public int enum with explicit values p = 0, U = 1 and k = 2.
 */
namespace S {
	public enum Dsw : int
	{
		p = 0,
		U = 1,
		k = 2
	} // Dsw
}
