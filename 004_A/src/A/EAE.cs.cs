/*
 * Contract exposing one read-write int property.
 */
namespace A
{

	public interface EAE
	{
		int Q
		{
			get;
			set;
		}

	}
}
