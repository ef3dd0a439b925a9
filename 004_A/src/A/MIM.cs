/*
 * Internal contract extending DCD with an extra MQ that accepts a CIM.
 */
namespace A
{
	internal interface MIM : DCD
	{
		void MQ(CIM I);
	}
}
