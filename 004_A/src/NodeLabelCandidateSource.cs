/*
 * Supplies the placement candidates for one node label to its base provider. When enabled, it
 * offers only the label's current placement under its model; otherwise it offers every candidate
 * the model lists. ResetParameter restores the model's default parameter.
 */
using zaldaNia.Algorithms;

using LayoutBase = zaldaNia.Layout.INodeLabelLayout;

    class NodeLabelCandidateSource : CandidateProviderBase {
        
        internal LayoutBase LabelLayout;
        
        public NodeLabelCandidateSource(int order, LayoutBase labelLayout) : base(order) {
            mode = 0;
            LabelLayout = labelLayout;
        }
        
        public override void CalculateCandidates(zaldaNia.Layout.LayoutGraph graph) {
            zaldaNia.Layout.INodeLabelLayoutModel inodeLabelLayoutModel;
            object modelParameter;
            inodeLabelLayoutModel = LabelLayout.LabelModel;
            modelParameter = LabelLayout.ModelParameter;
            // The owning node's layout is needed because placements are computed relative to it.
            zaldaNia.Algorithms.Node node = graph.GetOwner(LabelLayout);
            if (IsEnabled()) {
                // With a null model, neither branch assigns, so candidates keeps whatever it held
                // before.
                if (inodeLabelLayoutModel != null) {
                    if (modelParameter == null) {
                        modelParameter = inodeLabelLayoutModel.DefaultParameter;
                    }
                    zaldaNia.Algorithms.Geometry.YDimension size = LabelLayout.OrientedBox.Size;
                    candidates = new YList();
                    candidates.Add(new zaldaNia.Layout.NodeLabelCandidate(inodeLabelLayoutModel.GetLabelPlacement(size, graph.GetLayout(node), modelParameter), modelParameter, LabelLayout, false));
                }
            }
            else if (inodeLabelLayoutModel != null) {
                candidates = inodeLabelLayoutModel.GetLabelCandidates(LabelLayout, graph.GetLayout(node));
            }
        }
        
        public override void ResetParameter() {
            // LabelModel is dereferenced without a check, so this requires a label that has a
            // model.
            LabelLayout.ModelParameter = LabelLayout.LabelModel.DefaultParameter;
        }

        public override string ToString() {
            return LabelLayout.ToString();
        }
    }
