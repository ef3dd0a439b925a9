/*
 * Public contract that extends MFK with a read-only XSK property, T.
 */
namespace A
{
	public interface GFK : MFK
	{
		XSK T
		{
			get;
		}

	}
}
