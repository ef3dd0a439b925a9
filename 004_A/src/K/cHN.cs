/*
 * Declares a single callback So that receives a cHe element together with a cHg group.
 */
namespace k
{
	internal interface cHN
	{
		
		void So(cHe element, cHg group);
	}
}
