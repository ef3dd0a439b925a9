using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
	/// <summary> 
	/// Holds the data provider keys and limits used to describe busses in a graph.
	/// </summary>
	public class BusDescriptor
	{
		/// <summary> The DataProvider key for the root offset of a node.
		/// </summary>
		public static readonly NodeDpKey<int> RootOffsetDpKey = new NodeDpKey<int>(typeof(BusDescriptor), "RootOffsetDpKey");
		
		/// <summary> The DataProvider key that specifies whether a node is placed before its bus.
		/// </summary> 
		public static readonly NodeDpKey<bool> PlaceBeforeBusDpKey = new NodeDpKey<bool>(typeof(BusDescriptor), "PlaceBeforeBusDpKey");
		/// <summary>
		/// Both limits default to 0 and must be non-negative.
		/// </summary>
		private int maxNodesBeforeBus;
		private int maxNodesAfterBus;

		/// <summary>
		/// Gets or sets the maximum number of nodes placed before a bus.
		/// </summary>
		public virtual int MaximumNodesBeforeBus
		{
			get
			{
				return maxNodesBeforeBus;
			}
			set
			{
				if (value < 0)
					throw new System.ArgumentException("Maximum nodes before bus value must not be negative.");
				maxNodesBeforeBus = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of nodes placed after a bus.
		/// </summary>
		public virtual int MaximumNodesAfterBus
		{
			get
			{
				return maxNodesAfterBus;
			}
			set
			{
				if (value < 0)
					throw new System.ArgumentException("Maximum nodes after bus value must not be negative.");
				maxNodesAfterBus = value;
			}
		}
	}
}
