/*
 * Extends UHS with one SpecialName setter-shaped member that takes an ABC.
 */
namespace A
{
	internal interface YXS : UHS
	{
		[System.Runtime.CompilerServices.SpecialName]
		void CE(ABC S);
	}
}
