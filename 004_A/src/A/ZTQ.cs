/*
 * Public contract whose GO returns a UDQ array from a ZOQ, a CQQ and an int.
 */
namespace A
{
	public interface ZTQ
	{
		UDQ[] GO(ZOQ I, CQQ Q, int D);
	}
}
