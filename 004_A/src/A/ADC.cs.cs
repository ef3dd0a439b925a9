/*
 * Contract exposing a single write-only int property, so implementers can't be read back through
 * it.
 */
namespace A
{
	public interface ADC
	{
		int S { set; }
	}
}
