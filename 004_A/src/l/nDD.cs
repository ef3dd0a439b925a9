/*
 * A two-member enum stored as sbyte, where S is 0 and U is 1.
 */
namespace l
{
	public enum nDD : sbyte
	{
		S,
		U
	}
}
