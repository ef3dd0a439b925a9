using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Algorithms;


namespace zaldaNia.Layout
{
    /// <summary>
    /// An implementation of <see cref="LayoutData" /> providing access to port
    /// coordinates for a <see cref="FixPortLocationStage"/>.
    /// </summary>
    public class FixPortLocationStageData : LayoutData
    {
        private ItemMapping<IEdge, PortConstraint> sourcePortConstraints;
        private ItemMapping<IEdge, PortConstraint> targetPortConstraints;

        /// <summary>
        /// Determines the constraints of the source ports of specific edges.
        /// Use this to specify the fixed port locations of the source ports of a
        /// subset of the edges that will be laid out.
        /// </summary>
        /// <value>
        /// The default value is an empty item mapping. Both the 'set' and 'get' methods may allocate and
        /// modify memory.
        /// </value>
        [NotNull]
        public ItemMapping<IEdge, PortConstraint> SourcePortConstraints
        {
            get
            {
                // The lazily created mapping is kept in the field so that entries added through
                // the getter reach Apply.
                return sourcePortConstraints = sourcePortConstraints ?? new ItemMapping<IEdge, PortConstraint>();
            }
            set
            { sourcePortConstraints = value; }
        }

        /// <summary>
        /// Determines the constraints of the target ports of specific edges.
        /// Use this to specify the fixed port locations of the target ports of a
        /// subset of the edges that will be laid out.
        /// </summary>
        /// <value>
        /// The default value is an empty item mapping. Both the 'set' and 'get' methods may allocate and
        /// modify memory.
        /// </value>
        [NotNull]
        public ItemMapping<IEdge, PortConstraint> TargetPortConstraints
        {
            get
            {
                // Same lazy creation as for source ports; the target mapping is independent of the
                // source one.
                return targetPortConstraints = targetPortConstraints ?? new ItemMapping<IEdge, PortConstraint>();
            }
            set
            { targetPortConstraints = value; }
        }

        /// <summary>
        /// Invoked to apply the actual configured behavior.
        /// </summary>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout,
                                               CopiedLayoutGraph layoutGraph)
        {
            // Source and target constraints go to separate data provider keys; this passes the
            // fields, so either may be null when never touched.
            LayoutData.SetupItemMapping(adapter, layout,
                                 PortConstraintKeys.SourcePortConstraintDpKey,
                                 sourcePortConstraints);

            LayoutData.SetupItemMapping(adapter, layout,
                                 PortConstraintKeys.TargetPortConstraintDpKey,
                                 targetPortConstraints);
        }
    }
}
