/*
 * Public contract that exposes a single read-only object property, I.
 */
namespace A
{
	public interface EPK
	{
		object I
		{
			get;
		}

	}
}
