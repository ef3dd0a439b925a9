/*
 * Rotates and optionally mirrors a whole layout graph into a top-to-bottom frame, runs the core
 * layout there, and maps the result back. ApplyLayout drives the run: PrepareOrientationChange
 * moves node centers (swapping width and height for horizontal orientations), edge points and
 * label boxes through PrepareTransform and installs adapters that reorient port constraints, node
 * halos, group insets and minimum node sizes whenever the core layout reads them.
 * CompleteOrientationChange then applies CompleteTransform, the inverse map, and puts the saved
 * providers back. The descriptor maps and saved port-constraint providers are per-run state that
 * is valid only between those two calls. Bits of the mirror mode decide whether each orientation
 * also mirrors.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout
{
    /// <summary>
    /// The OrientationLayout class modifies drawings with respect to their orientation.
    /// </summary>
    /// <remarks>
    /// This class can be used to change
    /// the expansion of drawings from the default direction from top to bottom to a right-to-left or bottom-to-top expansion.
    /// </remarks>
    /// <example>
    /// This example shows how to change the drawings to grow from right-to-left.
    /// <code>
    /// OrientationLayout orientationLayout = new OrientationLayout(LayoutOrientation.RightToLeft);
    /// 
    /// orientationLayout.ApplyLayout(graph);
    /// </code>
    /// </example>
    public class OrientationLayout : LayoutStageBase
    {
        /// <summary>
        /// Graph-level key under which ApplyLayout publishes this instance for the duration of a
        /// run, so code that reads the graph can learn the active orientation; any provider already
        /// registered under it is restored afterwards.
        /// </summary>
        internal static readonly GraphDpKey<OrientationLayout> partitionOrientationKey = 
            new GraphDpKey<OrientationLayout>(typeof(OrientationLayout), "PartitionOrientationDpKey");
        /// <summary>
        /// Per-run map from an edge label to the placement descriptor it had before mirroring;
        /// CompleteOrientationChange reads it back. It is created at the start of ApplyLayout and
        /// set to null at the end.
        /// </summary>
        private IDataMap originalDescriptors = null;
        /// <summary>
        /// Per-run cache from an original placement descriptor to its mirrored copy, so labels that
        /// share one descriptor object also share one mirrored copy instead of getting a new copy
        /// each.
        /// </summary>
        private IDataMap mirroredDescriptors = null;
        /// <summary>
        /// The port-constraint providers that were registered before the run.
        /// RestorePortConstraints re-registers them and clears these fields; they are null when no
        /// provider existed under the key.
        /// </summary>
        internal IDataProvider savedSourcePortConstraints;
        internal IDataProvider savedTargetPortConstraints;
        /// <summary>
        /// Adapters installed by WrapPortConstraints in place of the saved providers; they stay
        /// null when the matching saved provider is null.
        /// </summary>
        internal IDataProvider sourcePortConstraintAdapter;
        internal IDataProvider targetPortConstraintAdapter;
        /// <summary>
        /// Stored as an sbyte and limited to 0 through 3 by the Orientation setter, which is what
        /// lets the switch statements below cover every value.
        /// </summary>
        private sbyte layoutOrientation;
        /// <summary>
        /// Default of 4 sets only the bit that IsOrientationMirrored tests for BottomToTop, so out
        /// of the box only the bottom-to-top orientation is mirrored.
        /// </summary>
        private int mirrorMode = 4;
        private bool considerEdgeLabels = true;

        /// <summary>
        /// A minimum <see cref="ILayoutAlgorithm"/> stage that just does the orientation modifications.
        /// </summary>
        /// <param name="coreLayouter">The layout algorithm whose layout is to be modified.</param>
        public OrientationLayout(ILayoutAlgorithm coreLayouter)
            : this()
        {
            // Explicitly sets TopToBottom, the orientation that leaves coordinates unchanged when
            // it is not mirrored, so this stage only adds mirroring when the mirror mode asks for
            // it.
            CoreLayout = coreLayouter;
            Orientation = LayoutOrientation.TopToBottom;
        }

        /// <summary>
        /// Initializes OrientationLayout with default values. 
        /// </summary>
        public OrientationLayout()
            : base(null)
        {
            // The descriptor maps stay null until ApplyLayout creates them; the label methods that
            // use them only run inside ApplyLayout.
            originalDescriptors = null;
            mirroredDescriptors = null;
        }

        /// <summary>
        /// Initializes OrientationLayout with a specified layout orientation. 
        /// </summary>
        public OrientationLayout(LayoutOrientation orientation)
            : base(null)
        {
            originalDescriptors = null;
            mirroredDescriptors = null;
            Orientation = orientation;
        }

        /// <summary>
        /// Gets or sets the orientation of the layout.
        /// </summary>
        /// <remarks>
        /// Usually oriented partitions show their children from top to bottom.
        /// </remarks>
        /// <value>The desired orientation of the layout.</value>
        /// <exception cref="System.ArgumentException">If the specified argument is not a valid <see cref="LayoutOrientation"/>.</exception>
        public virtual LayoutOrientation Orientation
        {
            get { return (LayoutOrientation) layoutOrientation; }
            set
            {
                // The enum is narrowed to an sbyte before the range check, so the check and the
                // stored value use the same numeric form as the switch cases.
                sbyte num = (sbyte) value;
                // Only the four values 0 to 3 are accepted; anything else throws and leaves the
                // previous orientation in place.
                if (num < 0 || num > 3)
                    throw new System.ArgumentException("Unknown orientation: " + num);
                layoutOrientation = (sbyte) value;
            }
        }

        /// <summary>Gets or sets the current MirrorMode</summary>
        /// <returns>the current MirrorMode</returns>
        /// <remarks>
        /// The
        /// mirror mode defines which vertical/horizontal mirror transformations to apply
        /// to the orientation transformation. Usually the mirror transformations should map
        /// triangle graph drawings to the same triangle. The mirror transformations are applied to
        /// the scene in the context of a particular oriented layout style.
        /// </remarks>
        public virtual MirrorModes MirrorMode
        {
            get { return (MirrorModes) mirrorMode; }
            set
            {
                // Rejects any value other than None that has none of the four low bits set, for
                // example 16, because IsOrientationMirrored only tests bits 1, 2, 4 and 8 and such
                // a value would never mirror anything. Higher bits alongside a low bit are
                // accepted and stored but ignored.
                if (value != MirrorModes.None && (15 & (int) value) == 0)
                    throw new System.ArgumentException();
                mirrorMode = (int) value;
            }
        }

        /// <summary>
        /// Returns whether or not the current orientation is horizontal.
        /// </summary>
        /// <returns>True iff the orientation is horizontal.</returns>
        public virtual bool HorizontalOrientation
        {
            get
            {
                // Horizontal orientations are the two for which node widths and heights are
                // swapped and CreateOrientedNodeSize exchanges extents.
                return layoutOrientation == (sbyte) LayoutOrientation.LeftToRight || layoutOrientation == (sbyte) LayoutOrientation.RightToLeft;
            }
        }

        /// <summary>
        /// Transforms the graph according to the orientation, invokes the core layout if there is one
        /// and transforms the result back.
        /// </summary>
        /// <param name="graph">The LayoutGraph to be "layout".</param>
        public override void ApplyLayout(LayoutGraph graph)
        {
            // Any provider already registered under the orientation key is kept so it can be put
            // back after the run instead of being lost.
            IDataProvider dataProvider = graph.GetDataProvider(OrientationLayout.partitionOrientationKey);
            // A constant provider returns this instance for every element, so code that reads the
            // key during the run sees the active orientation stage.
            graph.AddDataProvider(OrientationLayout.partitionOrientationKey, DataProviders.CreateConstantDataProvider(this));
            // A partition grid, if one is attached to the graph, is told before any coordinate
            // changes so it can adapt its rows and columns to the orientation, and is finalized
            // only after the coordinates are mapped back.
            PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
            if (partitionGrid != null)
                partitionGrid.PrepareOrientationChange(this);
            // Fresh maps for every run, so descriptors recorded during an earlier run cannot leak
            // into this one.
            this.originalDescriptors = Maps.CreateHashedDataMap();
            this.mirroredDescriptors = Maps.CreateHashedDataMap();
            // The core layout must run on the transformed graph; preparing afterwards would rotate
            // its finished result instead.
            this.PrepareOrientationChange(graph);
            // Without a core layout the graph is still transformed and immediately transformed
            // back, which leaves coordinates unchanged because CompleteTransform inverts
            // PrepareTransform.
            if (this.CoreLayout != null)
                this.ApplyLayoutCore(graph);
            // Must run while the descriptor maps still exist, because restoring edge-label
            // descriptors reads originalDescriptors.
            this.CompleteOrientationChange(graph);
            // The maps are released so the stage holds no references to labels or descriptors
            // after the run.
            this.originalDescriptors = null;
            this.mirroredDescriptors = null;
            if (partitionGrid != null)
                partitionGrid.FinalizeOrientationChange(this);
            // Restores the graph's provider state to what it was before this run, whether or not a
            // provider was present.
            if (dataProvider != null)
                graph.AddDataProvider(OrientationLayout.partitionOrientationKey, dataProvider);
            else
                graph.RemoveDataProvider(OrientationLayout.partitionOrientationKey);
        }

        /// <summary>Determines whether the orientation is mirrored.</summary>
        /// <returns>True iff the orientation is mirrored.</returns>
        /// <remarks>
        ///  The
        /// mirror mode defines which vertical/horizontal mirror transformations to apply
        /// to the orientation transformation. Usually the mirror transformations should map
        /// triangle graph drawings to the same triangle. The mirror transformations are applied to
        /// the scene in the context of a particular oriented layout style.
        /// </remarks>
        public virtual bool IsOrientationMirrored(LayoutOrientation orientation)
        {
            // A mirror-mode bit belongs to each orientation: 1 for TopToBottom, 8 for LeftToRight,
            // 4 for BottomToTop and 2 for RightToLeft. An orientation outside these cases returns
            // false.
            bool mirrored = false;
            switch (orientation)
            {
                case LayoutOrientation.TopToBottom:
                    // Example: with mirror mode 5 (bits 1 and 4) both TopToBottom and BottomToTop
                    // report mirrored, while the two horizontal orientations do not.
                    mirrored = (1 & mirrorMode) != 0;
                    break;
                case LayoutOrientation.LeftToRight:
                    mirrored = (8 & mirrorMode) != 0;
                    break;
                case LayoutOrientation.BottomToTop:
                    mirrored = (4 & mirrorMode) != 0;
                    break;
                case LayoutOrientation.RightToLeft:
                    mirrored = (2 & mirrorMode) != 0;
                    break;
            }
            return mirrored;
        }

        /// <summary>Gets or sets whether or not edge labels are considered for the mirror modes.</summary>
        /// <value>if set to <c>true</c> then labels are considered; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// If edge labels play an important role in the drawing and the drawings
        /// mirror step is performed uneccesarily, setting this value to <c>false</c>
        /// improves the layout quality.
        /// </remarks>
        public virtual bool ConsiderEdgeLabels
        {
            get { return considerEdgeLabels; }
            set { considerEdgeLabels = value; }
        }

        /// <summary>
        /// This method is invoked by the applyLayout(LayoutGraph) method to perform the required graph transformations
        /// before the coreLayout is invoked.
        /// </summary>
        protected internal virtual void PrepareOrientationChange(LayoutGraph graph)
        {
            // Order matters for the reverse pass only in that CompleteOrientationChange undoes
            // each of these steps; nodes and edges are moved here before the core layout reads any
            // geometry.
            PrepareNodes(graph);
            PrepareEdges(graph);
            // The adapters wrap the providers as they are registered at this moment and are
            // removed by the matching unwrap calls in CompleteOrientationChange, so a provider
            // added in between would not be wrapped.
            WrapPortConstraints(graph);
            PrepareLabels(graph);
            // Halos, group insets and minimum node sizes are not copied: the adapters reorient
            // each value lazily when the core layout asks for it.
            WrapNodeHalos(graph);
            WrapGroupNodeInsets(graph);
            WrapMinimumNodeSizes(graph);
        }

        private void WrapMinimumNodeSizes(LayoutGraph graph)
        {
            // When no minimum node sizes are registered nothing is wrapped, and
            // UnwrapMinimumNodeSizes then finds nothing to restore.
            IDataProvider dataProvider_ = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
            if (dataProvider_ == null)
                return;
            // The adapter keeps the original provider in wrappedProvider so UnwrapMinimumNodeSizes
            // can put it back after the run.
            OrientationLayout.MinimumNodeSizeAdapter adapter = new OrientationLayout.MinimumNodeSizeAdapter(this, dataProvider_);
            graph.AddDataProvider(GroupingKeys.MinimumNodeSizeDpKey, adapter);
        }

        private void UnwrapMinimumNodeSizes(LayoutGraph graph)
        {
            // If no provider is registered under the key there is nothing to restore.
            IDataProvider dataProvider_ = graph.GetDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
            if (dataProvider_ == null)
                return;
            // The cast requires that the provider registered under the key is still the adapter
            // installed by WrapMinimumNodeSizes; any other type throws InvalidCastException here.
            IDataProvider wrapped = ((OrientationLayout.MinimumNodeSizeAdapter) dataProvider_).wrappedProvider;
            graph.RemoveDataProvider(GroupingKeys.MinimumNodeSizeDpKey);
            graph.AddDataProvider(GroupingKeys.MinimumNodeSizeDpKey, wrapped);
        }

        private void WrapNodeHalos(LayoutGraph graph)
        {
            // Without registered halos there is nothing to reorient, so the key is left untouched.
            IDataProvider dataProvider_ = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
            if (dataProvider_ == null)
                return;
            OrientationLayout.NodeHaloAdapter adapter = new OrientationLayout.NodeHaloAdapter(this, dataProvider_);
            graph.AddDataProvider(NodeHalo.NodeHaloDpKey, adapter);
        }

        private void UnwrapNodeHalos(LayoutGraph graph)
        {
            IDataProvider dataProvider_ = graph.GetDataProvider(NodeHalo.NodeHaloDpKey);
            // Unlike the minimum-size unwrap, this checks the type first, so a provider that is
            // not this stage's adapter is left in place.
            if (!(dataProvider_ is OrientationLayout.NodeHaloAdapter))
                return;
            IDataProvider wrapped = ((OrientationLayout.NodeHaloAdapter) dataProvider_).wrappedProvider;
            graph.RemoveDataProvider(NodeHalo.NodeHaloDpKey);
            graph.AddDataProvider(NodeHalo.NodeHaloDpKey, wrapped);
        }

        private void WrapGroupNodeInsets(LayoutGraph graph)
        {
            IDataProvider dataProvider_ = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            // Group insets are wrapped only for a grouped graph that has an insets provider;
            // otherwise the key is left unchanged.
            if (!GroupingSupport.IsGrouped(graph) || dataProvider_ == null)
                return;
            OrientationLayout.GroupNodeInsetsAdapter adapter = new OrientationLayout.GroupNodeInsetsAdapter(this, dataProvider_);
            graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, adapter);
        }

        private void UnwrapGroupNodeInsets(LayoutGraph graph)
        {
            IDataProvider dataProvider_ = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            // The same grouping test as in WrapGroupNodeInsets, plus a type check, so only an
            // adapter installed by this stage is removed.
            if (!GroupingSupport.IsGrouped(graph) || !(dataProvider_ is OrientationLayout.GroupNodeInsetsAdapter))
                return;
            IDataProvider wrapped = ((OrientationLayout.GroupNodeInsetsAdapter) dataProvider_).wrappedProvider;
            graph.RemoveDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
            graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, wrapped);
        }

        private void PrepareNodes(LayoutGraph graph)
        {
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                // The center is read before the size swap so that the point sent through
                // PrepareTransform is the node's original center, not one shifted by the resize.
                YPoint center = graph.GetCenter(nodeCursor.Node);
                if (HorizontalOrientation)
                {
                    // For horizontal orientations the node's width and height are exchanged,
                    // because a quarter-turn of the coordinates turns a wide node into a tall one;
                    // CompleteNodes swaps them again.
                    INodeLayout layout = graph.GetLayout(nodeCursor.Node);
                    layout.SetSize(layout.Height, layout.Width);
                }
                // Setting the center after the swap places the resized box around the transformed
                // center, e.g. for unmirrored LeftToRight a center at (3, 5) becomes (-5, 3).
                graph.SetCenter(nodeCursor.Node, PrepareTransform(center));
                nodeCursor.Next();
            }
        }

        /// <summary>
        /// This method is invoked by the applyLayout(LayoutGraph) method to perform the required graph transformations
        /// after the coreLayout has been invoked.
        /// </summary>
        protected internal virtual void CompleteOrientationChange(LayoutGraph graph)
        {
            CompleteNodes(graph);
            CompleteEdges(graph);
            RestorePortConstraints(graph);
            CompleteLabels(graph);
            UnwrapNodeHalos(graph);
            UnwrapGroupNodeInsets(graph);
            UnwrapMinimumNodeSizes(graph);
        }

        private void CompleteNodes(LayoutGraph graph)
        {
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                // As in PrepareNodes, the center is captured before the size swap so the swap does
                // not change the point that is mapped back.
                YPoint point = graph.GetCenter(nodeCursor.Node);
                if (HorizontalOrientation)
                {
                    INodeLayout layout = graph.GetLayout(nodeCursor.Node);
                    layout.SetSize(layout.Height, layout.Width);
                }
                // CompleteTransform is the inverse of PrepareTransform, so a node whose center the
                // core layout did not move returns to its original position and size.
                graph.SetCenter(nodeCursor.Node, CompleteTransform(point));
                nodeCursor.Next();
            }
        }

        private void CompleteEdges(LayoutGraph graph)
        {
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                IEdgeLayout edgeLayout = graph.GetEdgeLayout(edgeCursor.Edge);
                // Source and target points are transformed separately from the bends because they
                // are stored apart from the point list.
                edgeLayout.SourcePoint = CompleteTransform(edgeLayout.SourcePoint);
                edgeLayout.TargetPoint = CompleteTransform(edgeLayout.TargetPoint);
                // Each bend is mapped back in place by index, so the number and order of bends
                // produced by the core layout is kept.
                for (int index = 0; index < edgeLayout.PointCount(); ++index)
                {
                    YPoint point = CompleteTransform(edgeLayout.GetPoint(index));
                    edgeLayout.SetPoint(index, point.X, point.Y);
                }
                edgeCursor.Next();
            }
        }

        private void PrepareEdges(LayoutGraph graph)
        {
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                IEdgeLayout edgeLayout = graph.GetEdgeLayout(edgeCursor.Edge);
                // End points and every bend get the same map as the node centers, which keeps
                // edges attached to the moved nodes.
                edgeLayout.SourcePoint = PrepareTransform(edgeLayout.SourcePoint);
                edgeLayout.TargetPoint = PrepareTransform(edgeLayout.TargetPoint);
                for (int index = 0; index < edgeLayout.PointCount(); ++index)
                {
                    YPoint point = PrepareTransform(edgeLayout.GetPoint(index));
                    edgeLayout.SetPoint(index, point.X, point.Y);
                }
                edgeCursor.Next();
            }
        }

        /// <summary>
        /// This method transforms its argument point according to the layout orientation.
        /// </summary>
        /// <remarks>
        /// The second parameter determines if the point coordinates are prepared (prepare = true) or
        /// transformed back (prepare = false).
        /// </remarks>
        protected virtual YPoint Transform(YPoint point, bool prepare)
        {
            // Dispatches to one of the two maps; the label methods use it so one code path serves
            // both the prepare and the complete pass.
            if (!prepare)
                return CompleteTransform(point);
            return PrepareTransform(point);
        }

        /// <summary>
        /// This method transforms its argument point according to the layout orientation.
        /// </summary>
        protected internal virtual YPoint PrepareTransform(YPoint point)
        {
            // Each mirrored case is its own inverse, so for those orientations PrepareTransform
            // and CompleteTransform apply the same formula.
            if (IsOrientationMirrored((LayoutOrientation)layoutOrientation))
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.TopToBottom:
                        // Mirrored TopToBottom flips the x axis only: (3, 5) becomes (-3, 5).
                        return new YPoint((double)-point.X, (double)point.Y);
                    case (sbyte) LayoutOrientation.LeftToRight:
                        return new YPoint(point.Y, point.X);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return new YPoint(point.X, (double)-point.Y);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return new YPoint((double)-point.Y, (double)-point.X);
                }
            }
            else
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.TopToBottom:
                        // Unmirrored TopToBottom is the identity map; a new point is still
                        // returned, so the caller never receives its own argument.
                        return new YPoint(point.X, point.Y);
                    case (sbyte) LayoutOrientation.LeftToRight:
                        // Unmirrored LeftToRight is a quarter turn: (3, 5) becomes (-5, 3);
                        // CompleteTransform maps (-5, 3) back to (3, 5).
                        return new YPoint((double)-point.Y, point.X);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return new YPoint((double)-point.X, (double)-point.Y);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return new YPoint(point.Y, (double)-point.X);
                }
            }
            // Reached only for an orientation value outside 0 to 3, which the Orientation setter
            // never stores; the point is copied unchanged.
            return new YPoint(point.X, point.Y);
        }

        /// <summary>
        /// This method transforms its argument point according to the layout orientation.
        /// </summary>
        protected internal virtual YPoint CompleteTransform(YPoint point)
        {
            // Mirrored cases repeat the formulas of PrepareTransform because each of them undoes
            // itself, e.g. mirrored RightToLeft sends (3, 5) to (-5, -3) and back to (3, 5).
            if (IsOrientationMirrored((LayoutOrientation)layoutOrientation))
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.TopToBottom:
                        return new YPoint((double)-point.X, (double)point.Y);
                    case (sbyte) LayoutOrientation.LeftToRight:
                        return new YPoint(point.Y, point.X);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return new YPoint(point.X, (double)-point.Y);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return new YPoint((double)-point.Y, (double)-point.X);
                }
            }
            else
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.TopToBottom:
                        return new YPoint(point.X, point.Y);
                    case (sbyte) LayoutOrientation.LeftToRight:
                        // Inverse of the prepare quarter turn for LeftToRight: (-5, 3) becomes (3,
                        // 5). RightToLeft below inverts its prepare map the same way.
                        return new YPoint(point.Y, (double)-point.X);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return new YPoint((double)-point.X, (double)-point.Y);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return new YPoint((double)-point.Y, point.X);
                }
            }
            // Same out-of-range fallback as in PrepareTransform, so an unknown orientation leaves
            // points unchanged in both directions.
            return new YPoint(point.X, point.Y);
        }

        private void RestorePortConstraints(LayoutGraph graph)
        {
            // Re-registering the saved provider replaces the adapter under the same key; the
            // adapter field is cleared with it so no stale wrapper is kept between runs.
            if(savedSourcePortConstraints != null)
            {
                graph.AddDataProvider(Layout.PortConstraintKeys.SourcePortConstraintDpKey, savedSourcePortConstraints);
                savedSourcePortConstraints = null;
                sourcePortConstraintAdapter = null;
            }
            if(savedTargetPortConstraints != null)
            {
                graph.AddDataProvider(Layout.PortConstraintKeys.TargetPortConstraintDpKey, savedTargetPortConstraints);
                savedTargetPortConstraints = null;
                targetPortConstraintAdapter = null;
            }
        }

        private void CompleteLabels(LayoutGraph graph)
        {
            TransformLabels(graph, false);
        }

        private void WrapPortConstraints(LayoutGraph graph)
        {
            // The saved field is overwritten on every run, even with null, so
            // RestorePortConstraints only restores keys that actually had a provider at this
            // moment.
            savedSourcePortConstraints = graph.GetDataProvider(Layout.PortConstraintKeys.SourcePortConstraintDpKey);
            if (savedSourcePortConstraints != null)
            {
                sourcePortConstraintAdapter = new OrientationLayout.PortConstraintAdapter(this, savedSourcePortConstraints);
                graph.AddDataProvider(Layout.PortConstraintKeys.SourcePortConstraintDpKey, sourcePortConstraintAdapter);
            }
            savedTargetPortConstraints = graph.GetDataProvider(Layout.PortConstraintKeys.TargetPortConstraintDpKey);
            if (savedTargetPortConstraints != null)
            {
                targetPortConstraintAdapter = new OrientationLayout.PortConstraintAdapter(this, savedTargetPortConstraints);
                graph.AddDataProvider(Layout.PortConstraintKeys.TargetPortConstraintDpKey, targetPortConstraintAdapter);
            }
        }

        private void PrepareLabels(LayoutGraph graph)
        {
            TransformLabels(graph, true);
        }

        /// <summary>
        /// Node labels are always transformed; edge labels only when ConsiderEdgeLabels is set, and
        /// since the same test runs in both passes an edge label is either prepared and completed
        /// or left completely untouched.
        /// </summary>
        private void TransformLabels(LayoutGraph graph, bool prepare)
        {
            TransformNodeLabels(graph, prepare);
            // With ConsiderEdgeLabels false neither the positions nor the placement descriptors of
            // edge labels are changed, so their boxes stay in the original coordinate frame during
            // the core layout.
            if (ConsiderEdgeLabels)
                TransformEdgeLabels(graph, prepare);
        }

        private void TransformEdgeLabels(LayoutGraph graph, bool prepare)
        {
            IDataProvider dataProvider = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
            if (dataProvider == null)
                return;
            IEdgeCursor edgeCursor = graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                // The provider is expected to return a LabelLayoutData array per edge; null or
                // empty entries are skipped.
                LabelLayoutData[] labelLayoutDataArray = (LabelLayoutData[])dataProvider.Get(edgeCursor.Edge);
                if (labelLayoutDataArray != null && labelLayoutDataArray.Length != 0)
                {
                    for (int index = 0; index < labelLayoutDataArray.Length; ++index)
                    {
                        LabelLayoutData labelLayoutData = labelLayoutDataArray[index];
                        TransformEdgeLabel(labelLayoutData, prepare);
                    }
                }
                edgeCursor.Next();
            }
        }

        private void TransformNodeLabels(LayoutGraph graph, bool prepare)
        {
            IDataProvider dataProvider = graph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
            if (dataProvider == null)
                return;
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                LabelLayoutData[] labelLayoutDataArray = (LabelLayoutData[])dataProvider.Get(nodeCursor.Node);
                if (labelLayoutDataArray != null && labelLayoutDataArray.Length != 0)
                {
                    for (int index = 0; index < labelLayoutDataArray.Length; ++index)
                    {
                        LabelLayoutData labelLayoutData = labelLayoutDataArray[index];
                        TransformNodeLabel(labelLayoutData, prepare);
                    }
                }
                nodeCursor.Next();
            }
        }

        private void TransformNodeLabel(LabelLayoutData label, bool prepare)
        {
            // Only the label center goes through the point map; the box is then rebuilt around it
            // from the unchanged width and height. Example: a 10 by 4 label at (0, 0) has center
            // (5, 2), which unmirrored LeftToRight turns into (-5, 2) after prepare becomes...
            // center (-2, 5) and location (-7, 3).
            YPoint center = Transform(new YPoint((double)label.X + label.Width / 2.0, (double)label.Y + label.Height / 2.0), prepare);
            // The up vector is a direction, and since every map here is linear it goes through the
            // same formula, which rotates or mirrors the label's reading direction together with
            // its position.
            YPoint upVector = Transform(new YPoint(label.Bounds.UpX, label.Bounds.UpY), prepare);
            label.Bounds.SetUpVector(upVector.X, upVector.Y);
            // Width and height are not swapped for labels; the rotated up vector expresses the
            // turn instead.
            double num1 = center.X - label.Width / 2.0;
            double num2 = center.Y - label.Height / 2.0;
            label.SetLocation(num1, num2);
        }

        private void TransformEdgeLabel(LabelLayoutData label, bool prepare)
        {
            YPoint center = Transform(new YPoint((double)label.X + label.Width / 2.0, (double)label.Y + label.Height / 2.0), prepare);
            YPoint upVector = Transform(new YPoint(label.Bounds.UpX, label.Bounds.UpY), prepare);
            label.Bounds.SetUpVector(upVector.X, upVector.Y);
            double num1 = center.X - label.Width / 2.0;
            double num2 = center.Y - label.Height / 2.0;
            label.SetLocation(num1, num2);
            // Placement descriptors are only touched for mirrored orientations; for the others the
            // label's position change is all that happens.
            if (!IsOrientationMirrored((LayoutOrientation) layoutOrientation))
                return;
            if (prepare)
            {
                PreferredPlacementDescriptor placementDescriptor = label.PreferredPlacementDescriptor;
                // A side value is rebuilt from the descriptor's on-edge, left-of-edge and
                // right-of-edge flags using bits 32, 128 (written as -128, its sbyte form) and 64.
                sbyte sideOfEdge1 = 0;
                if (placementDescriptor.IsOnEdge)
                    sideOfEdge1 |= 32;
                if (placementDescriptor.IsLeftOfEdge)
                    sideOfEdge1 |= -128;
                if (placementDescriptor.IsRightOfEdge)
                    sideOfEdge1 |= 64;
                // If the rebuilt value equals the descriptor's own side, nothing is recorded, so
                // the complete pass finds no entry and keeps the descriptor as is.
                if ((sbyte) placementDescriptor.SideOfEdge == sideOfEdge1)
                    return;
                // The original descriptor is recorded per label so the complete pass can restore
                // exactly this object.
                this.originalDescriptors.Set(label, placementDescriptor);
                // Descriptors are often shared between labels; the cache ensures one copy per
                // original descriptor rather than one per label.
                PreferredPlacementDescriptor placementDescriptor1 = (PreferredPlacementDescriptor) this.mirroredDescriptors.Get(placementDescriptor);
                if (placementDescriptor1 == null)
                {
                    placementDescriptor1 = new PreferredPlacementDescriptor(placementDescriptor);
                    placementDescriptor1.SideOfEdge = (LabelPlacements) sideOfEdge1;
                    this.mirroredDescriptors.Set(placementDescriptor, placementDescriptor1);
                }
                // The label points to the copy, so the original descriptor object itself is never
                // modified and other holders of it are unaffected.
                label.PreferredPlacementDescriptor = placementDescriptor1;
            }
            else
            {
                // Labels without a recorded entry keep whatever descriptor they currently have.
                PreferredPlacementDescriptor placementDescriptor = (PreferredPlacementDescriptor) this.originalDescriptors.Get(label);
                if (placementDescriptor == null)
                    return;
                // Restores the very descriptor object the label had before the run.
                label.PreferredPlacementDescriptor = placementDescriptor;
            }
        }

        /// <summary>
        /// Does a orientation switch on the given <see cref="T:zaldaNia.Algorithms.Geometry.Insets" />.
        /// </summary>
        public virtual Insets CreateOrientedInsets(Insets insets)
        {
            // Each case permutes the four inset values into the order the constructor expects for
            // the turned frame; mirrored orientations, including TopToBottom, always build a new
            // Insets.
            if (IsOrientationMirrored((LayoutOrientation)layoutOrientation))
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.TopToBottom:
                        // Mirrored TopToBottom keeps top and bottom and exchanges left and right,
                        // matching the x flip applied to points.
                        return new Insets(insets.Top, insets.right, insets.bottom, insets.left);
                    case (sbyte) LayoutOrientation.LeftToRight:
                        return new Insets(insets.left, insets.Top, insets.right, insets.bottom);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return new Insets(insets.bottom, insets.left, insets.Top, insets.right);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return new Insets(insets.right, insets.bottom, insets.left, insets.Top);
                }
            }
            else
            {
                // Unmirrored TopToBottom has no case here and falls through to returning the
                // argument.
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.LeftToRight:
                        return new Insets(insets.left, insets.bottom, insets.right, insets.Top);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return new Insets(insets.bottom, insets.right, insets.Top, insets.left);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return new Insets(insets.right, insets.Top, insets.left, insets.bottom);
                }
            }
            // For unmirrored TopToBottom, or an out-of-range orientation, the same Insets instance
            // is returned rather than a copy.
            return insets;
        }

        /// <summary>
        /// Does a orientation switch on the given <see cref="NodeHalo" />.
        /// </summary>
        public virtual NodeHalo CreateOrientedNodeHalo(NodeHalo halo)
        {
            // Uses the same side permutations as CreateOrientedInsets so halos and insets turn
            // consistently with the node geometry.
            if (IsOrientationMirrored((LayoutOrientation)layoutOrientation))
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.TopToBottom:
                        return NodeHalo.Create(halo.Top, halo.right, halo.bottom, halo.left);
                    case (sbyte) LayoutOrientation.LeftToRight:
                        return NodeHalo.Create(halo.left, halo.Top, halo.right, halo.bottom);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return NodeHalo.Create(halo.bottom, halo.left, halo.Top, halo.right);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return NodeHalo.Create(halo.right, halo.bottom, halo.left, halo.Top);
                }
            }
            else
            {
                switch (layoutOrientation)
                {
                    case (sbyte) LayoutOrientation.LeftToRight:
                        return NodeHalo.Create(halo.left, halo.bottom, halo.right, halo.Top);
                    case (sbyte) LayoutOrientation.BottomToTop:
                        return NodeHalo.Create(halo.bottom, halo.right, halo.Top, halo.left);
                    case (sbyte) LayoutOrientation.RightToLeft:
                        return NodeHalo.Create(halo.right, halo.Top, halo.left, halo.bottom);
                }
            }
            // Unmirrored TopToBottom returns the argument itself, not a new halo.
            return halo;
        }

        /// <summary>
        /// Does a orientation switch on the given <see cref="T:zaldaNia.Algorithms.Geometry.YDimension" />.
        /// </summary>
        public virtual YDimension CreateOrientedNodeSize(YDimension nodeSize)
        {
            // Mirroring does not change extents, so only the horizontal orientations swap width
            // and height, matching the swap PrepareNodes applies to node sizes.
            switch (layoutOrientation)
            {
                case (sbyte) LayoutOrientation.LeftToRight:
                case (sbyte) LayoutOrientation.RightToLeft:
                    return new YDimension(nodeSize.Height, nodeSize.Width);
            }
            // Non-horizontal orientations still return a new YDimension with the same values.
            return new YDimension(nodeSize.Width, nodeSize.Height);
        }

        /// <summary>
        /// Presents every registered halo in the turned frame while the core layout runs; the
        /// original provider stays in wrappedProvider for restoring.
        /// </summary>
        internal class NodeHaloAdapter : DataProviderAdapter
        {
            internal IDataProvider wrappedProvider;
            private readonly OrientationLayout owner;

            internal NodeHaloAdapter(OrientationLayout owner, IDataProvider provider)
            {
                this.owner = owner;
                this.wrappedProvider = provider;
            }

            public override object Get(object dataHolder)
            {
                // The wrapped provider is queried twice, once for the type test and once for the
                // value; values that are not NodeHalo, including null, come back as null.
                if (this.wrappedProvider.Get(dataHolder) is NodeHalo)
                {
                    NodeHalo nodeHalo = (NodeHalo)this.wrappedProvider.Get(dataHolder);
                    return owner.CreateOrientedNodeHalo(nodeHalo);
                }
                return null;
            }
        }

        /// <summary>
        /// Reorients minimum node sizes on read; values that are not YDimension pass through
        /// untouched, including null.
        /// </summary>
        internal class MinimumNodeSizeAdapter : DataProviderAdapter
        {
            internal IDataProvider wrappedProvider;
            private readonly OrientationLayout owner;

            internal MinimumNodeSizeAdapter(OrientationLayout owner, IDataProvider provider)
            {
                this.owner = owner;
                this.wrappedProvider = provider;
            }

            public override object Get(object dataHolder)
            {
                // Queried once, and the result is converted only when it is a YDimension, so other
                // value types keep reaching the core layout unchanged.
                object obj = this.wrappedProvider.Get(dataHolder);
                if (obj is YDimension)
                    obj = owner.CreateOrientedNodeSize((YDimension)obj);
                return obj;
            }
        }

        /// <summary>
        /// Reorients group insets on read; the wrapped value is first converted by
        /// LangSupport.ToInsets, and a null result is returned as null.
        /// </summary>
        internal class GroupNodeInsetsAdapter : DataProviderAdapter
        {
            internal IDataProvider wrappedProvider;
            private readonly OrientationLayout owner;

            internal GroupNodeInsetsAdapter(OrientationLayout owner, IDataProvider provider)
            {
                this.owner = owner;
                this.wrappedProvider = provider;
            }

            public override object Get(object dataHolder)
            {
                // After conversion, a non-null Insets goes through CreateOrientedInsets, which may
                // return the same instance for unmirrored TopToBottom.
                Insets insets = LangSupport.ToInsets(wrappedProvider.Get(dataHolder));
                if (insets != null)
                {
                    return owner.CreateOrientedInsets(insets);
                }
                return insets;
            }
        }

        /// <summary>
        /// Maps port constraint sides into the turned frame so a constraint such as "leave at the
        /// west side" keeps pointing the same way in the final drawing.
        /// </summary>
        private class PortConstraintAdapter : DataProviderAdapter
        {
            internal IDataProvider wrappedProvider;
            private readonly OrientationLayout owner;

            internal PortConstraintAdapter(OrientationLayout owner, IDataProvider provider)
            {
                this.owner = owner;
                this.wrappedProvider = provider;
            }

            public override object Get(object dataHolder)
            {
                // The wrapped value is cast directly, so it must be a PortConstraint or null; null
                // and constraints at any side are returned unchanged.
                PortConstraint portConstraint = (PortConstraint)this.wrappedProvider.Get(dataHolder);
                // The strong flag is carried over to every remapped constraint; only the side
                // changes.
                if (portConstraint != null && !portConstraint.AtAnySide)
                {
                    bool strong = portConstraint.Strong;
                    sbyte orientation = (sbyte)owner.Orientation;
                    // Mirrored and unmirrored orientations use different side tables, matching the
                    // two point maps.
                    if (owner.IsOrientationMirrored((LayoutOrientation)orientation))
                    {
                        switch (orientation)
                        {
                            // Mirrored LeftToRight exchanges west with north and south with east,
                            // the same axis swap the point map applies.
                            case (sbyte) LayoutOrientation.LeftToRight:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        return PortConstraint.Create(PortSide.North, strong);
                                    case PortSide.North:
                                        return PortConstraint.Create(PortSide.West, strong);
                                    case PortSide.South:
                                        return PortConstraint.Create(PortSide.East, strong);
                                    case PortSide.East:
                                        return PortConstraint.Create(PortSide.South, strong);
                                }
                                break;
                            case (sbyte) LayoutOrientation.RightToLeft:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        return PortConstraint.Create(PortSide.South, strong);
                                    case PortSide.North:
                                        return PortConstraint.Create(PortSide.East, strong);
                                    case PortSide.South:
                                        return PortConstraint.Create(PortSide.West, strong);
                                    case PortSide.East:
                                        return PortConstraint.Create(PortSide.North, strong);
                                }
                                break;
                            case (sbyte) LayoutOrientation.BottomToTop:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        // Mirrored BottomToTop flips only the y axis, so west and
                                        // east keep the original constraint object and only north
                                        // and south exchange.
                                        return portConstraint;
                                    case PortSide.North:
                                        return PortConstraint.Create(PortSide.South, strong);
                                    case PortSide.South:
                                        return PortConstraint.Create(PortSide.North, strong);
                                    case PortSide.East:
                                        return portConstraint;
                                }
                                break;
                            // Mirrored TopToBottom flips only the x axis, so west and east
                            // exchange and north and south keep the original constraint.
                            case (sbyte) LayoutOrientation.TopToBottom:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        return PortConstraint.Create(PortSide.East, strong);
                                    case PortSide.North:
                                    case PortSide.South:
                                        return portConstraint;
                                    case PortSide.East:
                                        return PortConstraint.Create(PortSide.West, strong);
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Unmirrored TopToBottom has no case here, so its constraints fall through
                        // unchanged; the other orientations rotate each side by the same quarter
                        // or half turn as the point map.
                        switch (orientation)
                        {
                            case (sbyte) LayoutOrientation.LeftToRight:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        return PortConstraint.Create(PortSide.North, strong);
                                    case PortSide.North:
                                        return PortConstraint.Create(PortSide.East, strong);
                                    case PortSide.South:
                                        return PortConstraint.Create(PortSide.West, strong);
                                    case PortSide.East:
                                        return PortConstraint.Create(PortSide.South, strong);
                                }
                                break;
                            case (sbyte) LayoutOrientation.RightToLeft:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        return PortConstraint.Create(PortSide.South, strong);
                                    case PortSide.North:
                                        return PortConstraint.Create(PortSide.West, strong);
                                    case PortSide.South:
                                        return PortConstraint.Create(PortSide.East, strong);
                                    case PortSide.East:
                                        return PortConstraint.Create(PortSide.North, strong);
                                }
                                break;
                            case (sbyte) LayoutOrientation.BottomToTop:
                                switch (portConstraint.Side)
                                {
                                    case PortSide.West:
                                        return PortConstraint.Create(PortSide.East, strong);
                                    case PortSide.North:
                                        return PortConstraint.Create(PortSide.South, strong);
                                    case PortSide.South:
                                        return PortConstraint.Create(PortSide.North, strong);
                                    case PortSide.East:
                                        return PortConstraint.Create(PortSide.West, strong);
                                }
                                break;
                        }
                    }
                }
                // Reached for null, any-side constraints, unmirrored TopToBottom and any side
                // value not covered by a table; the original object is returned.
                return portConstraint;
            }
        }
    }
}
