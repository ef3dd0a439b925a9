/*
 * Public contract that maps a YF to an OJL and a WG to a KJL.
 */
namespace A
{
	public interface IJL
	{
		OJL J(YF W);

		KJL M(WG W);
	}
}
