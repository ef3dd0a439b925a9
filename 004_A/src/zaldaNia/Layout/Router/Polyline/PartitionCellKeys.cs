/*
 * Gathers the fixed keys under which data for partition cells is stored and looked up: the nodes
 * in a cell, the nodes near it, label layouts with their crossing cost factors, and positions in a
 * partition grid. Each key is a string typed as object and created once as a static readonly
 * field, so every user of a key gets the same instance. The Description attributes carry the
 * summary text, and Browsable(false) keeps the fields out of property grids.
 */
using System.ComponentModel;

namespace zaldaNia.Layout.Router.Polyline
{

	/// <summary>
	/// Provides some keys that provide access to data that is attached to partition cells.
	/// </summary>
	public static class PartitionCellKeys
	{
		/// <summary>
		/// The text of each key repeats its own field's name in capitals, so every key is distinct
		/// from the others.
		/// </summary>
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the nodes that lie in a partition cell.}"), Browsable(false)]
		public static readonly object NodesKey = "y.layout.router.polyline.PartitionCellKeys.PARTITION_CELL_NODES_KEY";
		/// <summary>
		/// Unlike NodesKey, this key covers the nodes within a distance around the cell, not only
		/// the nodes inside it.
		/// </summary>
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the nodes that lie in a certain distance around a partition cell.}"), Browsable(false)]
		public static readonly object NodesInNodeToEdgeDistanceKey = "y.layout.router.polyline.PartitionCellKeys.NODES_IN_NODE_TO_EDGE_DISTANCE_KEY";

		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the layout of node labels that lie in a partition cell.}"), Browsable(false)]
		public static readonly object NodeLabelLayoutsKey = "y.layout.router.polyline.PartitionCellKeys.NODE_LABEL_LAYOUTS_KEY";
		/// <summary>
		/// Pairs with NodeLabelLayoutsKey; EdgeLabelLayoutsKey and EdgeLabelCrossingCostFactorsKey
		/// form the same pair for edge labels.
		/// </summary>
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the node label crossing cost factors that lie in a partition cell.}"), Browsable(false)]
		public static readonly object NodeLabelCrossingCostFactorsKey = "y.layout.router.polyline.PartitionCellKeys.NODE_LABEL_CROSSING_COST_FACTORS_KEY";
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the layout of edge labels that lie in a partition cell.}"), Browsable(false)]
		public static readonly object EdgeLabelLayoutsKey = "y.layout.router.polyline.PartitionCellKeys.EDGE_LABEL_LAYOUTS_KEY";
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the edge label crossing cost factors that lie in a partition cell.}"), Browsable(false)]
		public static readonly object EdgeLabelCrossingCostFactorsKey = "y.layout.router.polyline.PartitionCellKeys.EDGE_LABEL_CROSSING_COST_FACTORS_KEY";
		/// <summary>
		/// This key and the next two tie a cell to the grid it was created from: a grid cell id, a
		/// row index and a column index.
		/// </summary>
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the node id of a partition cell that was created from a thin partition grid.}"), Browsable(false)]
		public static readonly object PartitionGridCellIdKey = "y.layout.router.polyline.PartitionCellKeys.PARTITION_GRID_CELL_ID_KEY";
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the node id of a partition cell that was created from a column or row of a grid partition.}"), Browsable(false)]
		public static readonly object PartitionGridRowIndexKey = "y.layout.router.polyline.PartitionCellKeys.PARTITION_GRID_ROW_INDEX_KEY";
		[Description("{@class zaldaNia.Layout.Router.Polyline.PartitionCellKeys} {@summary Data provider key for the node id of a partition cell that was created from a column of a row in a grid partition.}"), Browsable(false)]
		public static readonly object PartitionGridColumnIndexKey = "y.layout.router.polyline.PartitionCellKeys.PARTITION_GRID_COLUMN_INDEX_KEY";

	}


}
