/*
 * Internal contract whose one method takes KLD's nested type SLD.
 */
namespace A
{
	internal interface FLD
	{
		void Q(KLD.SLD I);
	}
}
