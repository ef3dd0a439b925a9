/*
 * Internal contract whose Q takes IOD's nested YPD, a WED and a BLD.
 */
namespace A
{
	internal interface NPD
	{
		void Q(IOD.YPD I, WED Q, BLD D);
	}
}
