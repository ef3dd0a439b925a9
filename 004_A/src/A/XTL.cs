/*
 * Public contract that reduces a POL to a double.
 */
namespace A
{
	public interface XTL
	{
		double ML(POL W);
	}
}
