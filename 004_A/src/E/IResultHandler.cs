/*
 * Declares a callback that receives an AAF.SAl entry together with an AAh item and an AAM map.
 */
namespace E
{
	internal interface IResultHandler
	{
		void Handle(AAF.SAl entry, AAh item, AAM map);
	}
}
