/*
 * Declares an object property, two void methods that take zero or one object, and methods over
 * object arguments that return EAE.
 */
namespace A
{
	public interface SAE
	{
		object L
		{
			get;
		}
		void T();
		/// <summary>
		/// R and K each come in three overloads, which take two objects plus zero, one or two ints.
		/// </summary>
		EAE R(object S, object P);
		EAE R(object S, object P, int L);
		EAE R(object S, object P, int L, int T);
		EAE K(object S, object P);
		EAE K(object S, object P, int L);
		EAE K(object S, object P, int L, int T);
		EAE F(object S, object P);
		EAE V(object S);
		EAE I(object S);
		void Z(object S);
	}
}
