/*
 * Declares one method and five write-only properties: one IEE and four doubles.
 */
namespace A
{
	public interface WCE
	{
		void LI(FZE S, VSE[] P, OBE L);
		IEE TI
		{
			set;
		}
		double RI
		{
			set;
		}
		double KI
		{
			set;
		}
		double FI
		{
			set;
		}
		double GR
		{
			set;
		}
	}
}
