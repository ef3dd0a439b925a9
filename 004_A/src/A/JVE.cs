/*
 * Declares five methods, each mapping one object to another object.
 */
namespace A
{
	public interface JVE
	{
		object S(object S);
		object P(object S);
		object L(object S);
		object T(object S);
		object R(object S);
	}
}
