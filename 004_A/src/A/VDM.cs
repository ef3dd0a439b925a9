/*
 * Declares a public contract with getter P and three methods that take a QDM and two GDM values.
 */
namespace A
{
	public interface VDM
	{
		object P
		{
			get;
		}

		QC V(ZC M, QDM L, GDM O, GDM T, object S);

		RNM R(NGM M, QDM L, GDM O, GDM T);

		object H(QC M, QDM L, GDM O, GDM T);
	}
}
