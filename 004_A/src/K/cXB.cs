/*
 * Declares one callback Kl that takes a cHg.Dey entry, a cHe and a cHr result.
 */
namespace k
{
	internal interface cXB
	{
		void Kl(cHg.Dey entry, cHe element, cHr result);
	}
}
