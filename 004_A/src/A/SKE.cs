/*
 * Declares an object property and void methods that take zero, one or two objects.
 */
namespace A
{
	public interface SKE
	{
		object R
		{
			get;
		}
		void K();
		void F(object S, object P);
		void V(object S, object P);
		void I(object S);
		void Z(object S);
	}
}
