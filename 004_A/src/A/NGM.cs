/*
 * Extends KDM with read-only properties Z, of type VDM, and F, of type VVM.
 */
namespace A
{
	public interface NGM : KDM
	{
		VDM Z
		{
			get;
		}

		VVM F
		{
			get;
		}
	}
}
