/*
 * A subclass of NNC whose R ignores its arguments and returns PAC.cdw.
 */
namespace A
{
	internal class DNC : NNC
	{
		public DNC()
		{
		}
		public virtual DBE R(DBE value, TNC[] layers)
		{
			return PAC.cdw;
		}
	}
}
