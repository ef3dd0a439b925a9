/*
 * Extends Db with four void methods, each taking a DRG and an object, bool, double or int.
 */
namespace S
{
	internal interface DRC : Db
	{
		void ek(DRG p0, object p1);
		void eq(DRG p0, bool p1);
		void ez(DRG p0, double p1);
		void dp(DRG p0, int p1);
	}
}
