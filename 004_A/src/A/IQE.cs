/*
 * Declares an object property and three methods, each of which takes an NQE and two FQE values.
 */
namespace A
{
	public interface IQE
	{
		object H
		{
			get;
		}
		TY U(LY S, NQE P, FQE L, FQE T, object R);
		MBE O(UQE S, NQE P, FQE L, FQE T);
		object G(TY S, NQE P, FQE L, FQE T);
	}
}
