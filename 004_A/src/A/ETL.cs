/*
 * Declares an internal contract whose EM returns an EDL given an LIL, a VYL and a TDL.
 */
namespace A
{
	internal interface ETL
	{
		EDL EM(LIL M, VYL L, TDL O);
	}
}
