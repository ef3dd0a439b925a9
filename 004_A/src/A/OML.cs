/*
 * Declares an internal contract whose Z, Q and F each take an OML and return an OML.
 */
namespace A
{
	internal interface OML
	{
		OML Z(OML M);

		OML Q(OML M);

		OML F(OML M);

		int K();

		OML I();

		int D(object M);

		double G();
	}
}
