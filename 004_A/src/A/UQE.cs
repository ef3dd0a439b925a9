/*
 * Extends TQE with read-only IQE and AHE properties.
 */
namespace A
{
	public interface UQE : TQE
	{
		IQE V
		{
			get;
		}
		AHE Z
		{
			get;
		}
	}
}
