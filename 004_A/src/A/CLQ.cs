/*
 * Public contract with a read-only W and three methods each taking a GLQ and two ZLQ values.
 */
namespace A
{
	public interface CLQ
	{
		object W
		{
			get;
		}

		PR R(ER I, GLQ Q, ZLQ D, ZLQ M, object T);

		JIQ V(QAQ I, GLQ Q, ZLQ D, ZLQ M);

		object J(PR I, GLQ Q, ZLQ D, ZLQ M);
	}
}
