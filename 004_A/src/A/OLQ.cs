/*
 * Public contract with read-only UR and PR properties and a read-write object S.
 */
namespace A
{
	public interface OLQ
	{
		UR T
		{
			get;
		}

		PR F
		{
			get;
		}

		object S
		{
			get;
			set;
		}
	}
}
