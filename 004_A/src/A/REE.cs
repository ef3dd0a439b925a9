/*
 * Extends JU with a KSE property and two parameterless void methods.
 */
namespace A
{
	public interface REE : JU
	{
		KSE RE
		{
			get;
		}
		void LE();
		void TE();
	}
}
