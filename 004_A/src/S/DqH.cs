/*
 * Public sbyte enum with G = 1 and Q = 2, the reverse of Dqa, so a cast between them swaps those
 * names.
 */
namespace S {
	public enum DqH : sbyte
	{
		E = 0,
		G = 1,
		Q = 2
	}
}
