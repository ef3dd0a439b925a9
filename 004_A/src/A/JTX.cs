/*
 * Public contract with one method that takes a JG and one parameterless method.
 */
namespace A
{
	public interface JTX
	{
		void L(JG W);

		void M();
	}
}
