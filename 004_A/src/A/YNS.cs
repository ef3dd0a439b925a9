/*
 * Declares one member that takes a VAS and a JIS.
 */
namespace A
{
	internal interface YNS
	{
		void CE(VAS S, JIS P);
	}
}
