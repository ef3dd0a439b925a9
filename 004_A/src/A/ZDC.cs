/*
 * Declares a member that takes a DBE and one parameterless void method.
 */
namespace A
{
	public interface ZDC
	{
		void P(DBE S);
		void L();
	}
}
