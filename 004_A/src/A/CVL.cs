/*
 * Declares an internal contract whose T returns another CVL and whose S returns CB.
 */
namespace A
{
	internal interface CVL
	{
		CVL T();

		CB S();

		bool U();

		bool J();

		int Z();
	}
}
