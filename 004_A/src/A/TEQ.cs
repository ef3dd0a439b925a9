/*
 * Public contract: M maps an ADQ to an IEQ, and D maps a WIQ to a QEQ.
 */
namespace A
{
	public interface TEQ
	{
		IEQ M(ADQ I);

		QEQ D(WIQ I);
	}
}
