/*
 * Public contract that holds a single readable and writable integer property.
 */
namespace A
{
	public interface BJL
	{
		int I
		{
			get;
			set;
		}
	}
}
