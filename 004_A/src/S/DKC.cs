/*
 * Declares one method, Q, taking a DKa.NFy.
 */
namespace S
{
	internal interface DKC
	{
		void Q(DKa.NFy p0);
	}
}
