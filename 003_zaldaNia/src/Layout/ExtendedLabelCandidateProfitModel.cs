using zaldaNia.Graph.LabelModels;
using zaldaNia.Layout.Labeling;

namespace zaldaNia.Layout
{
    /// <summary>
    /// The new default model for evaluating label candidates.
    /// </summary>
    /// <remarks>
    /// The profit of an <see cref="ExtendedNodeLabelCandidate"/> or <see cref="ExtendedEdgeLabelCandidate"/>
    /// is determined by the <see cref="ILabelCandidateDescriptor"/> it is derived from.
    /// </remarks>
    public class ExtendedLabelCandidateProfitModel : IProfitModel
    {
        /// <summary>
        /// The node candidate check runs first; a candidate of any other type, or one without a
        /// descriptor, gets profit 0.
        /// </summary>
        public double GetProfit(LabelCandidate candidate)
        {
            ExtendedNodeLabelCandidate extendedNodeLabelCandidate = candidate as ExtendedNodeLabelCandidate;
            if (extendedNodeLabelCandidate != null)
            {
                ILabelCandidateDescriptor labelCandidateDescriptor = extendedNodeLabelCandidate.Descriptor;
                // Profit is read from the descriptor each time it is asked for, not from the
                // CustomProfit value copied when the candidate was built.
                return labelCandidateDescriptor == null ? 0 : labelCandidateDescriptor.Profit;
            }

            ExtendedEdgeLabelCandidate extendedEdgeLabelCandidate = candidate as ExtendedEdgeLabelCandidate;
            if (extendedEdgeLabelCandidate != null)
            {
                ILabelCandidateDescriptor labelCandidateDescriptor = extendedEdgeLabelCandidate.Descriptor;
                return labelCandidateDescriptor == null ? 0 : labelCandidateDescriptor.Profit;
            }

            return 0;
        }
    }
}
