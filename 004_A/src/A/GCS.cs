/*
 * Declares one SpecialName member that takes a bool and is shaped like a property setter.
 */
namespace A
{
	internal interface GCS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void S(bool S);
	}
}
