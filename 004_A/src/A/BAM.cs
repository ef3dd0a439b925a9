/*
 * Declares a public contract whose LM maps an XDM argument to a double.
 */
namespace A
{
	public interface BAM
	{
		double LM(XDM M);
	}
}
