using System;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Annotations;

namespace zaldaNia.Layout.Grid
{
    /// <summary>
    /// Layout data that determines to which parts generic partition grid layouts should be applied.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This layout data implementation supports (node and edge) data providers for all properties, i.e.,
    /// properties of type <see cref="T:zaldaNia.Layout.ItemMapping`2"/> also accept <see cref="T:zaldaNia.Algorithms.IDataProvider"/> instances.
    /// </para>
    /// </remarks>
    public class GenericPartitionGridStageData : LayoutData
    {
        private PartitionGridData partitionGridData;
        private ItemCollection<IEdge> splitEdges;

        /// <summary>
        /// Returns the data that specifies a partition grid.
        /// </summary>
        /// <value>
        /// The data that specifies the structure of a grid.
        /// </value>
        [NotNull]
        public PartitionGridData PartitionGridData
        {
            get
            {
                return partitionGridData ?? (partitionGridData = new PartitionGridData());
            }
            set
            {
                partitionGridData = value;
            }
        }

        /// <summary>
        /// Returns the collection of edges that should be routed with split paths.
        /// </summary>
        /// <value>
        /// (Only) those edges that are included in the collection <see cref="SplitEdges"/> will
        /// be routed with split paths.
        /// </value>
        /// <seealso cref="GenericPartitionGridStage.SplitEdgesDpKey"/>
        [NotNull]
        public ItemCollection<IEdge> SplitEdges
        {
            get
            {
                return splitEdges ?? (splitEdges = new ItemCollection<IEdge>());
            }
            set
            {
                splitEdges = value;
            }
        }

        /// <summary>
        /// Passes on the data to the <see cref="LayoutGraphAdapter"/>.
        /// </summary>
        /// <param name="adapter">Calling context.</param>
        /// <param name="layout">The layout algorithm that these data objects apply to.</param>
        /// <param name="layoutGraph">The adapted layout graph.</param>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, 
            CopiedLayoutGraph layoutGraph)
        {
            // Only a PartitionGridData that was assigned or read through its property is applied.
            if (partitionGridData != null) {
                this.partitionGridData.Apply(adapter, layout, layoutGraph);
            }

            SetupItemMapping(adapter, layout, GenericPartitionGridStage.SplitEdgesDpKey, splitEdges);
        }

    }

	/// <summary>
	/// A PartitionGridData object gathers all data required for
	/// layouting graphs with partition grid layouts
	/// e.g. <see cref="PartitionGridLayout"/>.
	/// </summary>
	public class PartitionGridData : LayoutData
    {
        private PartitionGrid partitionGrid;
        private ContextItemMapping<INode, PartitionCellId, PartitionGrid> cellIds;

        // used when the cell ids are not set explicitly, to create the cell ids from row and column indices
        private ItemMapping<INode, int> rowIndices;
        private ItemMapping<INode, int> columnIndices;

        /// <summary>
        /// Both default to true, but without an explicit set that default is never written to the
        /// grid.
        /// </summary>
        private bool optimizeRowOrder = true;
        private bool optimizeColumnOrder = true;

        // records whether the values of the respective properties have been explicitly set
        private bool hasOptimizeRowOrder = false;
        private bool hasOptimizeColumnOrder = false;


        /// <summary>
        /// The partition grid that is used for the layout.
        /// </summary>
        /// <value>
        /// If a grid is explicitly set, it will be used for layout, otherwise a partition grid
        /// is taken from the adapter or created from the row and column indices.
        /// </value>
        /// <seealso cref="PartitionGrid.PartitionGridDpKey"/>
        [NotNull]
        public PartitionGrid Grid
        {
            get
            {
                return partitionGrid ?? (partitionGrid = new PartitionGrid());
            }
            set
            {
                partitionGrid = value;
            }
        }

        /// <summary>
        /// Mapping of the node-cell assignment.
        /// </summary>
        /// <seealso cref="PartitionGrid.PartitionCellIdDpKey"/>
        [NotNull]
        public ContextItemMapping<INode, PartitionCellId, PartitionGrid> CellIds
        {
            get
            {
                return cellIds ?? (cellIds = new ContextItemMapping<INode, PartitionCellId, PartitionGrid>());
            }
            set
            {
                cellIds = value;
            }
        }

        /// <summary>
        /// Mapping of the nodes to row indices of the partition grid.
        /// </summary>
        /// <value>
        /// Used to create the cell ids if no partition grid or no <see cref="CellIds"/> are available.
        /// </value>
        [NotNull]
        public ItemMapping<INode, int> RowIndices
        {
            get
            {
                return rowIndices ?? (rowIndices = new ItemMapping<INode, int>());
            }
            set
            {
                rowIndices = value;
            }
        }

        /// <summary>
        /// Mapping of the nodes to column indices of the partition grid.
        /// </summary>
        /// <value>
        /// Used to create the cell ids if no partition grid or no <see cref="CellIds"/> are available.
        /// </value>
        [NotNull]
        public ItemMapping<INode, int> ColumnIndices
        {
            get
            {
                return columnIndices ?? (columnIndices = new ItemMapping<INode, int>());
            }
            set
            {
                columnIndices = value;
            }
        }
        
        /// <summary>
        /// Whether the order of the rows should be optimized.
        /// </summary>
        /// <value>
        /// The value is passed on to the partition grid only if it has been set explicitly.
        /// The default is <see langword="true"/>.
        /// </value>
        public bool OptimizeRowOrder
        {
            get { return optimizeRowOrder; }
            set
            {
                optimizeRowOrder = value;
                hasOptimizeRowOrder = true;
            }
        }

        /// <summary>
        /// Whether the order of the columns should be optimized.
        /// </summary>
        /// <value>
        /// The value is passed on to the partition grid only if it has been set explicitly.
        /// The default is <see langword="true"/>.
        /// </value>
        public bool OptimizeColumnOrder
        {
            get { return optimizeColumnOrder; }
            set
            {
                optimizeColumnOrder = value;
                hasOptimizeColumnOrder = true;
            }
        }

        /// <summary>
        /// Passes on the data to the <see cref="LayoutGraphAdapter"/>.
        /// </summary>
        /// <param name="adapter">Calling context.</param>
        /// <param name="layout">The layout algorithm that these data objects apply to.</param>
        /// <param name="layoutGraph">The adapted layout graph.</param>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout,
            CopiedLayoutGraph layoutGraph)
        {
         // Reads the whole adapted graph and allows falling back to a grid already registered with
         // the adapter.
         PartitionGrid partitionGrid;
         IMapper<INode, PartitionCellId> partitionCellIdMapper;

         Apply(adapter, layout, adapter.AdaptedGraph.Nodes, true, 
             out partitionGrid, out partitionCellIdMapper);

         // No grid could be found or built, for example when no explicit grid, no registered grid
         // and no row or column indices exist, so nothing is registered.
         if (partitionGrid == null) {
             return;
         }

         SetupProvider(adapter, PartitionGrid.PartitionGridDpKey, Mappers.FromConstant<object, PartitionGrid>(partitionGrid));

         if (partitionCellIdMapper != null) {
             SetupProvider(adapter, PartitionGrid.PartitionCellIdDpKey, partitionCellIdMapper);
         }

         // The optimize flags are copied only when they were set explicitly, so a grid's own
         // settings are left unchanged by default.
         if (hasOptimizeRowOrder) {
             partitionGrid.OptimizeRowOrder = OptimizeRowOrder;
         }

         if (hasOptimizeColumnOrder) {
             partitionGrid.OptimizeColumnOrder = OptimizeColumnOrder;
         }
        }

        internal void Apply(LayoutGraphAdapter layoutGraphAdapter, ILayoutAlgorithm layoutAlgorithm,
            IEnumerable<INode> nodes, bool useItemCollectionForPartitionGrid,
            out PartitionGrid partitionGrid, out IMapper<INode, PartitionCellId> partitionCellIdMapper)
        {
            partitionGrid = GetPartitionGrid(layoutGraphAdapter, useItemCollectionForPartitionGrid);
            // Explicit cell ids need a grid to create them against; if no grid exists they are
            // ignored and row and column indices are tried instead.
            partitionCellIdMapper = partitionGrid == null || cellIds == null ? null
                : cellIds.ProvideMapper(layoutGraphAdapter, layoutAlgorithm, partitionGrid);

            // Explicit grid plus cell ids fully defines the assignment, so the index mappings are
            // never consulted.
            if (partitionGrid != null && partitionCellIdMapper != null)
            {
                return;
            }

            var rowIndexMapper = rowIndices == null ? null : rowIndices.ProvideMapper(layoutGraphAdapter, layoutAlgorithm);
            var columnIndexMapper = columnIndices == null ? null : columnIndices.ProvideMapper(layoutGraphAdapter, layoutAlgorithm);

            // With neither index mapping available, the outputs are left as found: possibly a grid
            // with a null cell mapping, which callers treat as no assignment.
            if (rowIndexMapper == null && columnIndexMapper == null) {
                return;
            }

            // A missing dimension collapses to index 0, for example only row indices yields a
            // single column.
            rowIndexMapper = rowIndexMapper ?? Mappers.FromConstant<INode, int>(0);
            columnIndexMapper = columnIndexMapper ?? Mappers.FromConstant<INode, int>(0);
            
            // An existing grid is kept and only grown, so explicit cell ids that came with it are
            // replaced by index-based ids.
            partitionGrid = GetOrCreatePartitionGrid(nodes, rowIndexMapper, columnIndexMapper, partitionGrid);

            partitionCellIdMapper =
                new Mapper(partitionGrid, rowIndexMapper, columnIndexMapper);
        }

        private PartitionGrid GetPartitionGrid(LayoutGraphAdapter layoutGraphAdapter,
            bool useItemCollectionForPartitionGrid)
        {
            var partitionGrid = this.partitionGrid;
            // The registered grid is only a fallback; an explicitly set Grid always wins.
            if (partitionGrid == null && useItemCollectionForPartitionGrid) {
                IDataProvider itemCollection = layoutGraphAdapter.GetDataProvider(PartitionGrid.PartitionGridDpKey);
                if (itemCollection != null) {
                    partitionGrid = itemCollection.Get(layoutGraphAdapter.AdaptedGraph) as PartitionGrid;
                }
            }

            return partitionGrid;
        }

        private static PartitionGrid GetOrCreatePartitionGrid(IEnumerable<INode> nodes, 
            IMapper<INode, int> rowIndexMapper, IMapper<INode, int> columnIndexMapper, PartitionGrid partitionGrid)
        {
            // Starting at -1 means an empty node set gives a new grid of 0 rows and 0 columns.
            // Indices of 3 and 1 as maxima give 4 rows and 2 columns.
            int max_row_index = -1, max_column_index = -1;
            foreach (var node in nodes) {
                max_row_index = Math.Max(max_row_index, rowIndexMapper[node]);
                max_column_index = Math.Max(max_column_index, columnIndexMapper[node]);
            }

            if (partitionGrid != null)
            {
                // Rows are appended until index max_row_index exists; an already larger grid is
                // never shrunk.
                for (int i = partitionGrid.Rows.Count(); i < max_row_index + 1; ++i)
                {
                    partitionGrid.AddRow();
                }
                for (int i = partitionGrid.Columns.Count(); i < max_column_index + 1; ++i)
                {
                    partitionGrid.AddColumn();
                }

                return partitionGrid;
            }

            //Take Bounds of partitionGrid from the calculated rowIndexMapper and columnIndexMapper
            return new PartitionGrid(max_row_index + 1, max_column_index + 1);
        }

        /// <summary>
        /// Creates cell ids lazily and caches them per (row, column) pair, so nodes sharing a pair
        /// get the same PartitionCellId instance.
        /// </summary>
        private class Mapper : IMapper<INode, PartitionCellId>
        {
            readonly PartitionGrid partitionGrid;
            readonly IMapper<INode, int> rowIndexMapper;
            readonly IMapper<INode, int> columnIndexMapper;

            readonly IDictionary<KeyValuePair<int, int>, PartitionCellId> cellRowFromIndices
                = new Dictionary<KeyValuePair<int, int>, PartitionCellId>();

            public Mapper(PartitionGrid partitionGrid, IMapper<INode, int> rowIndexMapper,
                IMapper<INode, int> columnIndexMapper)
            {
                this.partitionGrid = partitionGrid;
                this.rowIndexMapper = rowIndexMapper;
                this.columnIndexMapper = columnIndexMapper;
            }

            public PartitionCellId this[INode node]
            {
                get
                {
                    int row_index = rowIndexMapper[node];
                    int column_index = columnIndexMapper[node];
                    var key = new KeyValuePair<int, int>(row_index, column_index);
                    PartitionCellId cell;
                    if (!cellRowFromIndices.TryGetValue(key, out cell)) {
                        // Indices beyond the grid's size are not checked here;
                        // GetOrCreatePartitionGrid sized it only for the nodes it was given.
                        cell = partitionGrid.CreateCellId(row_index, column_index);
                        cellRowFromIndices[key] = cell;
                    }
                    return cell;
                }
                set
                {
                    // Read-only; the assignment follows only from the index mappings.
                    throw new NotSupportedException();
                }
            }
        }
    }
}
