/*
 * Public contract of five methods, each mapping one object argument to an object result.
 */
namespace A
{
	public interface FXK
	{
		object K(object K) ;
		object Z(object K) ;
		object I(object K) ;
		object U(object K) ;
		object O(object K);
	}
}
