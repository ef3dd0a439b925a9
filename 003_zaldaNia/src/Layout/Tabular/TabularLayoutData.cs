using zaldaNia.Annotations;
using zaldaNia.Graph;
namespace zaldaNia.Layout.Tabular
{
	/// <summary>
	/// Instances of this class are used to configure the behavior of the
	/// <see cref="zaldaNia.Layout.Tabular.TabularLayout"/> on a per-graph basis.
	/// </summary>
	public class TabularLayoutData : LayoutData
	{
		ItemMapping<INode, NodeLayoutDescriptor> nodeLayoutDescriptors;
		zaldaNia.Layout.Grid.PartitionGridData partitionGridData;
		ItemMapping<INode, NodeHalo> nodeHalos;

		/// <summary>
		/// Gets a mapping of nodes to their <see cref="NodeLayoutDescriptor"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="TabularLayout.NodeLayoutDescriptorDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeLayoutDescriptor> NodeLayoutDescriptors
		{
			get { return nodeLayoutDescriptors ?? (nodeLayoutDescriptors = new ItemMapping<INode, NodeLayoutDescriptor>()); }
			set { nodeLayoutDescriptors = value; }
		}

		/// <summary>
		/// Gets the partition grid data.
		/// </summary>
		/// <value>default: a new instance of <see cref="zaldaNia.Layout.Grid.PartitionGridData"/></value>
		[NotNull]
		public zaldaNia.Layout.Grid.PartitionGridData PartitionGridData
		{
			get { return partitionGridData ?? (partitionGridData = new zaldaNia.Layout.Grid.PartitionGridData()); }
			set { partitionGridData = value; }
		}

		/// <summary>
		/// Space reserved for representing nodes.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get { return nodeHalos ?? (nodeHalos = new ItemMapping<INode, NodeHalo>()); }
			set { nodeHalos = value; }
		}

		/// <summary>
		/// Registers node descriptors and halos first, then lets the partition grid data add its
		/// own settings if it was created.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, TabularLayout.NodeLayoutDescriptorDpKey, nodeLayoutDescriptors);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, nodeHalos);
			// Skipped when PartitionGridData was never read or assigned, so no grid settings reach
			// the layout in that case.
			if (partitionGridData != null)
			{
				partitionGridData.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
