/*
 * Extends JU with an ABE property and two parameterless void methods, the same shape REE has with
 * a KSE property.
 */
namespace A
{
	public interface YBE : JU
	{
		ABE PE
		{
			get;
		}
		void LE();
		void TE();
	}
}
