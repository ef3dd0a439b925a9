/*
 * Declares a function that returns a double for an AAI point paired with an AAh item.
 */
namespace E
{
	internal interface IDistanceFunction
	{
		double Compute(AAI point, AAh item);
	}
}
