using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Data Provider keys for <see cref="IIntersectionCalculator"/> instances.
	/// </summary>
	/// <seealso cref="IIntersectionCalculator"/>
	public static class IntersectionCalculatorKeys
	{
		/// <summary>
		/// DataProvider key for the <see cref="IIntersectionCalculator"/> instance calculating the 
		/// intersection of an edge path
		/// with a source node of that edge.
		/// </summary>
		/// <seealso cref="IIntersectionCalculator"/>
		public static readonly EdgeDpKey<IIntersectionCalculator> SourceIntersectionCalculatorDpKey = new EdgeDpKey<IIntersectionCalculator>(typeof(IntersectionCalculatorKeys), "SourceIntersectionCalculatorDpKey");

		/// <summary>
		/// DataProvider key for the <see cref="IIntersectionCalculator"/> instance calculating the intersection of an edge path
		/// with a target node of that edge.
		/// </summary>
		/// <seealso cref="SourceIntersectionCalculatorDpKey"/>
		public static readonly EdgeDpKey<IIntersectionCalculator> TargetIntersectionCalculatorDpKey = new EdgeDpKey<IIntersectionCalculator>(typeof(IntersectionCalculatorKeys), "TargetIntersectionCalculatorDpKey");
	}
}
