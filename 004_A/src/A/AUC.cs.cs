/*
 * Enumeration stored as sbyte, with six members valued 0 through 5 in order.
 */
namespace A
{
	public enum AUC : sbyte
	{
		S = 0,P = 1,L = 2,T = 3,R = 4,K = 5
	}
}
