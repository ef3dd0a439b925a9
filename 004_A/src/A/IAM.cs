/*
 * Internal contract in which most members return a double and several take another IAM, so one
 * instance works against a second.
 */
namespace A
{
	internal interface IAM
	{
		double Z(IAM W);

		double P();

		HAM O(IAM W, HAM L);

		double K(IAM W);

		double T(IAM W);

		/// <summary>
		/// Four SpecialName members take no argument; three of them return doubles and one returns
		/// a bool.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		double Q();

		[System.Runtime.CompilerServices.SpecialName]
		double I();

		[System.Runtime.CompilerServices.SpecialName]
		double H();

		[System.Runtime.CompilerServices.SpecialName]
		bool V();
	}
}
