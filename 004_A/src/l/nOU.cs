/*
 * Declares one void method, Tj, which takes an niK argument.
 */
namespace l
{
	internal interface nOU
	{
		void Tj(niK p0);
	}
}
