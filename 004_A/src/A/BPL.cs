/*
 * Extends KR with a settable property whose own type is KR.
 */
namespace A
{
	public interface BPL : KR
	{
		KR AT
		{
			get;
			set;
		}
	}
}
