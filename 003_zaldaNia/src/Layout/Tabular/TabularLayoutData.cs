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
		ItemMapping<INode, NodeLayoutDescriptor> itemMapping_0;
		zaldaNia.Layout.Grid.PartitionGridData partitionGridData_0;
		ItemMapping<INode, NodeHalo> itemMapping_1;

		/// <summary>
		/// Gets a mapping of nodes to their <see cref="NodeLayoutDescriptor"/>s.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="TabularLayout.NodeLayoutDescriptorDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeLayoutDescriptor> NodeLayoutDescriptors
		{
			get { return itemMapping_0 ?? (itemMapping_0 = new ItemMapping<INode, NodeLayoutDescriptor>()); }
			set { itemMapping_0 = value; }
		}

		/// <summary>
		/// Gets the partition grid data.
		/// </summary>
		/// <value>default: a new instance of <see cref="zaldaNia.Layout.Grid.PartitionGridData"/></value>
		[NotNull]
		public zaldaNia.Layout.Grid.PartitionGridData PartitionGridData
		{
			get { return partitionGridData_0 ?? (partitionGridData_0 = new zaldaNia.Layout.Grid.PartitionGridData()); }
			set { partitionGridData_0 = value; }
		}

		/// <summary>
		/// Space reserved for representing nodes.
		/// </summary>
		/// <value>default: an empty mapping</value>
		/// <seealso cref="NodeHalo.NodeHaloDpKey"/>
		[NotNull]
		public ItemMapping<INode, NodeHalo> NodeHalos
		{
			get { return itemMapping_1 ?? (itemMapping_1 = new ItemMapping<INode, NodeHalo>()); }
			set { itemMapping_1 = value; }
		}

		/// <summary>
		/// Registers node descriptors and halos first, then lets the partition grid data add its
		/// own settings if it was created.
		/// </summary>
		protected internal override void Apply(zaldaNia.Layout.LayoutGraphAdapter adapter, zaldaNia.Layout.ILayoutAlgorithm layout, zaldaNia.Layout.CopiedLayoutGraph layoutGraph)
		{
			SetupItemMapping(adapter, layout, TabularLayout.NodeLayoutDescriptorDpKey, itemMapping_0);
			SetupItemMapping(adapter, layout, NodeHalo.NodeHaloDpKey, itemMapping_1);
			// Skipped when PartitionGridData was never read or assigned, so no grid settings reach
			// the layout in that case.
			if (partitionGridData_0 != null)
			{
				partitionGridData_0.Apply(adapter, layout, layoutGraph);
			}
		}
	}
}
