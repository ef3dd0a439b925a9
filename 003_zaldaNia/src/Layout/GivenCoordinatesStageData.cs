using zaldaNia.Annotations;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Algorithms;

using System.Collections.Generic;

namespace zaldaNia.Layout
{
    /// <summary>
    /// An implementation of <see cref="LayoutData" /> containing data for a <see cref="GivenCoordinatesStage"/>.
    /// </summary>
    public class GivenCoordinatesStageData : LayoutData
    {
        private ItemMapping<INode, IPoint> nodeLocations;
        private ItemMapping<INode, ISize> nodeSizes;
        private ItemMapping<IEdge, IEnumerable<IPoint>> edgePaths;
        
        /// <summary>
        /// Determines which nodes will serve as nodes with given coordinates.        
        /// </summary>
        [NotNull]
        public ItemMapping<INode, IPoint> NodeLocations
        {
            get
            {
                // The getter keeps the created mapping, so changes made through it are kept until
                // Apply runs.
                return nodeLocations = nodeLocations
                                       ?? new ItemMapping<INode, IPoint>();
            }
            set { nodeLocations = value; }
        }

        /// <summary>
        /// Determines which nodes will serve as nodes with given sizes.
        /// </summary>
        [NotNull]
        public ItemMapping<INode, ISize> NodeSizes
        {
            get
            {
                // Same lazy creation as for NodeLocations; nodes can be given a size without being
                // given a location.
                return nodeSizes = nodeSizes
                                   ?? new ItemMapping<INode, ISize>();
            }
            set { nodeSizes = value; }
        }

        /// <summary>
        /// Determines which edges will serve as edges with given paths.
        /// </summary>
        [NotNull]
        public ItemMapping<IEdge, IEnumerable<IPoint>> EdgePaths
        {
            get
            {
                // The lazily created mapping is stored so that paths added through the getter are
                // not lost.
                return edgePaths = edgePaths
                                   ?? new ItemMapping<IEdge, IEnumerable<IPoint>>();
            }
            set { edgePaths = value; }
        }

        /// <summary>
        /// Invoked to apply the actual configured behavior.
        /// </summary>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
        {
            // Each mapping is registered under its own stage key together with its own conversion
            // function from GeometryConversions; this passes the fields, which may be null when the property
            // was never used.
            LayoutData.SetupMappedItemMapping(
                  adapter, 
                  layout, 
                  GivenCoordinatesStage.NodeLocationDpKey, 
                  nodeLocations, 
                  GeometryConversions.ToYPoint);

            LayoutData.SetupMappedItemMapping(
                   adapter,
                   layout,
                   GivenCoordinatesStage.NodeSizeDpKey,
                   nodeSizes,
                   GeometryConversions.ToYDimension);

            LayoutData.SetupMappedItemMapping(
                  adapter,
                  layout,
                  GivenCoordinatesStage.EdgePathDpKey,
                   edgePaths,
                   GeometryConversions.ToYPointPath);
        }
    }

}
