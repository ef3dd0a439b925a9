/*
 * Extends TQE with a read-only QQE property.
 */
namespace A
{
	public interface RQE : TQE
	{
		QQE V
		{
			get;
		}
	}
}
