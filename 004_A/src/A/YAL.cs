/*
 * Extends RAL with one read-only JOL property.
 */
namespace A
{
	public interface YAL : RAL
	{
		JOL K
		{
			get;
		}
	}
}
