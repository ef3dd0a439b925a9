/*
 * Declares a public contract of five methods, each mapping one object to another object.
 */
namespace A
{
	public interface HFM
	{
		object M(object M);

		object L(object M);

		object O(object M);

		object T(object M);

		object S(object M);
	}
}
