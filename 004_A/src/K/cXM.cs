/*
 * Declares calls that take cHe elements, cXB and cXQ handlers and an HQ list, plus a parameterless
 * XA.
 */
namespace k
{
	internal interface cXM
	{
		void DM(cHe element);
		void Dw(cXB handler);
		void DJ(HQ list);
		void Dz(cXQ handler);
		void XA();
	}
}
