/*
 * Public contract whose single method M takes a ZOQ, BEQ, TEQ and DEQ.
 */
namespace A
{
	public interface JSQ
	{
		void M(ZOQ I, BEQ Q, TEQ D, DEQ M);
	}
}
