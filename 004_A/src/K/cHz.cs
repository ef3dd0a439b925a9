/*
 * Declares a single callback DD that receives one cHp element.
 */
namespace k
{
	internal interface cHz
	{
		
		void DD(cHp element);
	}
}
