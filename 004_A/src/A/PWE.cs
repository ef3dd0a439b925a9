/*
 * Declares five read-only properties, two of which are KSE.
 */
namespace A
{
	public interface PWE
	{
		KSE Q
		{
			get;
		}
		int M
		{
			get;
		}
		BWE D
		{
			get;
		}
		object J
		{
			get;
		}
		KSE H
		{
			get;
		}
	}
}
