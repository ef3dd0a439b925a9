/*
 * Declares an object property and three methods that take an FQE; Z takes an RQE and returns an
 * MBE.
 */
namespace A
{
	public interface QQE
	{
		object V
		{
			get;
		}
		TY I(LY S, FQE P, object L);
		MBE Z(RQE S, FQE P);
		object Q(TY S, FQE P);
	}
}
