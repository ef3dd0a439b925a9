using zaldaNia.Algorithms;
using zaldaNia.Layout;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Takes the force calculators of the nodes from a data provider registered at the graph.
	/// </summary>
	internal class SoNodeSpecificForceCalculator : SoDataProviderForceCalculator
	{
		public SoNodeSpecificForceCalculator()
		{
		}

		/// <summary>
		/// Key of the graph data provider that supplies each node's own force calculators.
		/// </summary>
		internal static readonly object NodeSpecificForceCalculatorsDpKey = "DP_KEY_NODE_SPECIFIC_FORCE_CALCULATORS";

		protected override IDataProvider GetDataProvider(LayoutGraph graph)
		{
			return graph.GetDataProvider(NodeSpecificForceCalculatorsDpKey);
		}
	}
}
