using zaldaNia.Algorithms.Geometry;
using zaldaNia.Annotations;
using zaldaNia.Graph.LabelModels;

namespace zaldaNia.Layout
{
    /// <summary>
    /// A <see cref="zaldaNia.Layout.NodeLabelCandidate"/> that provides information from an <see cref="ILabelCandidateDescriptor"/>.
    /// This especially includes information about the overlap penalties and the profit.
    /// </summary>
    public class ExtendedNodeLabelCandidate : NodeLabelCandidate
    {
        private ILabelCandidateDescriptor descriptor;

        /// <summary>
        /// Creates a new instance for the given parameters.        
        /// </summary>
        /// <param name="location">Coordinates of the upper left corner of the candidate box</param>
        /// <param name="size">The width and height of the candidate box</param>
        /// <param name="param">The model parameter of the parent label model</param>
        /// <param name="owner">The <see cref="zaldaNia.Layout.INodeLabelLayout"/> that owns this candidate</param>
        /// <param name="descriptor">The label candidate descriptor this candidate is derived from</param>
        public ExtendedNodeLabelCandidate
            ([NotNull] YPoint location,
             [NotNull] YDimension size,
             [NotNull] object param,
             [NotNull] INodeLabelLayout owner,
             [CanBeNull] ILabelCandidateDescriptor descriptor)
            : base(location, size, param, owner, false)
        {
            // The descriptor is stored even when null, so that Descriptor shows whether the
            // candidate values came from a descriptor.
            Descriptor = descriptor;
            // With a null descriptor, the overlap penalties and custom profit keep the base class
            // defaults.
            if (descriptor != null)
            {
                NodeOverlapPenalty = descriptor.NodeOverlapPenalty;
                EdgeOverlapPenalty = descriptor.EdgeOverlapPenalty;
                CustomProfit = descriptor.Profit;
            }
        }

        /// <summary>
        /// Creates a new instance for the given parameters.        
        /// </summary>
        /// <param name="orientedBox">The oriented box surrounding this candidate</param>
        /// <param name="param">The model parameter of the parent label model</param>
        /// <param name="owner">The <see cref="zaldaNia.Layout.INodeLabelLayout"/> that owns this candidate</param>
        /// <param name="internal">Whether the candidate is to be marked as internal or not</param>
        /// <param name="descriptor">The label candidate descriptor this candidate is derived from</param>
        public ExtendedNodeLabelCandidate
            ([NotNull] YOrientedRectangle orientedBox,
             [NotNull] object param,
             [NotNull] INodeLabelLayout owner,
             bool @internal,
             [CanBeNull] ILabelCandidateDescriptor descriptor)
            : base(orientedBox, param, owner, @internal)
        {
            // Same as the location-based constructor: the descriptor values are copied only when
            // one is given.
            Descriptor = descriptor;
            if (descriptor != null)
            {
                NodeOverlapPenalty = descriptor.NodeOverlapPenalty;
                EdgeOverlapPenalty = descriptor.EdgeOverlapPenalty;
                CustomProfit = descriptor.Profit;
            }
        }

        /// <summary>
        /// Creates a new instance for the given parameters.        
        /// </summary>
        /// <param name="location">Coordinates of the upper left corner of the candidate box</param>
        /// <param name="size">The width and height of the candidate box</param>
        /// <param name="param">The model parameter of the parent label model</param>
        /// <param name="owner">The <see cref="zaldaNia.Layout.INodeLabelLayout"/> that owns this candidate</param>
        /// <param name="internal">Whether the candidate is to be marked as internal or not</param>
        /// <param name="descriptor">The label candidate descriptor this candidate is derived from</param>
        public ExtendedNodeLabelCandidate
            ([NotNull] YPoint location,
             [NotNull] YDimension size,
             [NotNull] object param,
             [NotNull] INodeLabelLayout owner,
             bool @internal,
             [CanBeNull] ILabelCandidateDescriptor descriptor)
            : base(location, size, param, owner, @internal)
        {
            // This matches the other constructors apart from the internal flag; keep all three in
            // step when the copied fields change.
            Descriptor = descriptor;
            if (descriptor != null)
            {
                NodeOverlapPenalty = descriptor.NodeOverlapPenalty;
                EdgeOverlapPenalty = descriptor.EdgeOverlapPenalty;
                CustomProfit = descriptor.Profit;
            }
        }

        /// <summary>
        /// Gets the label candidate descriptor this <see cref="ExtendedNodeLabelCandidate"/> has been derived from.
        /// </summary>
        [CanBeNull]
        public ILabelCandidateDescriptor Descriptor
        {
            get { return descriptor; }
            // The setter is private, so the descriptor cannot change after construction and the
            // copied values stay consistent with it.
            private set { descriptor = value;}
        }
    }
}
