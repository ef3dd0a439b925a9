/*
 * Declares one member that produces a DBE from a DBE and a TNC array.
 */
namespace A
{
	internal interface NNC
	{
		DBE R(DBE S, TNC[] P);
	}
}
