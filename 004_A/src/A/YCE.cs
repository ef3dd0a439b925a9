/*
 * Declares a bool test and a void action, and each takes an FZE.
 */
namespace A
{
	public interface YCE
	{
		bool RF(FZE S);
		void PF(FZE S);
	}
}
