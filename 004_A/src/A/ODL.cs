/*
 * Declares an internal contract of two methods, each taking a GIM.
 */
namespace A
{
	internal interface ODL
	{
		void UM(GIM M);

		void JM(GIM M);
	}
}
