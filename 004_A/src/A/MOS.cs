/*
 * Declares one member that takes a KGS and two KOS arguments.
 */
namespace A
{
	internal interface MOS
	{
		void R(KGS S, KOS P, KOS L);
	}
}
