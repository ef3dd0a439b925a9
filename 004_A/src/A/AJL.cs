/*
 * Public contract of five methods, each mapping one object to another object.
 */
namespace A
{
	public interface AJL
	{
		System.Object W(System.Object W);

		System.Object L(System.Object W);

		System.Object M(System.Object W);

		System.Object J(System.Object W);

		System.Object Z(System.Object W);
	}
}
