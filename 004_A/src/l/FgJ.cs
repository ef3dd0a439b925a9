/*
 * Declares s taking FJb, t taking int, u returning FJb, and parameterless ek and eh.
 */
namespace l
{
	internal interface FgJ
	{
		void s(FJb value);

		void t(int value);

		void ek();

		FJb u();

		void eh();
	}
}
