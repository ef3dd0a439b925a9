/*
 * Declares one member that takes a TEE.
 */
namespace A
{
	public interface VEE
	{
		void L(TEE S);
	}
}
