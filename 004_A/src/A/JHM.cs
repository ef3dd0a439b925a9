/*
 * Declares a public contract of three read-only properties typed object, EHM and PNM.
 */
namespace A
{
	public interface JHM
	{
		object U
		{
			get;
		}

		EHM J
		{
			get;
		}

		PNM Z
		{
			get;
		}
	}
}
