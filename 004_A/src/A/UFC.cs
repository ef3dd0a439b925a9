/*
 * A VMC that also holds another VMC through the settable LH.
 */
namespace A
{
	public interface UFC : VMC
	{
		VMC LH { get;set; }
	}
}
