/*
 * Internal contract with one method MQ accepting a WED and an IOD.
 */
namespace A
{
	internal interface MBD
	{
		void MQ(WED I, IOD Q);
	}
}
