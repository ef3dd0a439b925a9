using System;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
    /// <summary>
    /// Default implementation of the <see cref="ILayeredComponentsMerger"/> interface.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The source layers are either placed above or below the target layers, or they are
    /// aligned with the top, bottom or center of the target layers. When aligned, the nodes
    /// of a source layer are added to the right or to the left of the nodes of the target layer.
    /// </para>
    /// <para>
    /// If the policy is changed to an unsupported option, an ArgumentException will be thrown.
    /// </para>
    /// </remarks>
    public class DefaultLayeredComponentsMerger : ILayeredComponentsMerger
    {
        /// <summary>
        /// Stored as an sbyte and cast back. The setter admits only the eight listed policies, so
        /// the cast always yields one of them.
        /// </summary>
        private sbyte policy;


        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public DefaultLayeredComponentsMerger() : this(MergingPolicy.AlignTopAddRight)
        {
        }

        /// <summary>
        /// Creates a new instance based on the specified policy.
        /// </summary>
        public DefaultLayeredComponentsMerger(MergingPolicy policy)
        {
            Policy = policy;
        }

        /// <summary>
        /// Gets or sets the merging policy.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// If the merging policy is not supported.
        /// </exception>
        public virtual MergingPolicy Policy
        {
            get
            {
                return (MergingPolicy)policy;
            }
            set
            {
                switch (value)
                {
                    case MergingPolicy.AddBelow:
                    case MergingPolicy.AddAbove:
                    case MergingPolicy.AlignTopAddRight:
                    case MergingPolicy.AlignTopAddLeft:
                    case MergingPolicy.AlignBottomAddRight:
                    case MergingPolicy.AlignBottomAddLeft:
                    case MergingPolicy.AlignCenterAddRight:
                    case MergingPolicy.AlignCenterAddLeft:
                        break;
                    default:
                        throw new ArgumentException("Invalid merging policy: " + ((sbyte)value));
                }

                policy = (sbyte)value;
            }
        }


        /// <inheritdoc/>
        public virtual void Merge(LayoutGraph graph, ILayoutDataProvider dpKey, ILayers srcLayers, ILayers targetLayers)
        {
            switch (Policy)
            {
                case MergingPolicy.AddAbove:
                    // A negative start makes MergeLayersPreserveOrder prepend one new layer per
                    // source layer. All source layers then end up above the existing target
                    // layers.
                    MergeLayersPreserveOrder(srcLayers, targetLayers, -srcLayers.Size(), true);
                    break;
                case MergingPolicy.AlignTopAddLeft:
                    MergeLayersPreserveOrder(srcLayers, targetLayers, 0, false);
                    break;
                case MergingPolicy.AlignTopAddRight:
                    MergeLayersPreserveOrder(srcLayers, targetLayers, 0, true);
                    break;
                case MergingPolicy.AlignBottomAddLeft:
                    MergeLayersPreserveOrder(srcLayers, targetLayers, targetLayers.Size() - srcLayers.Size(), false);
                    break;
                case MergingPolicy.AlignBottomAddRight:
                    MergeLayersPreserveOrder(srcLayers, targetLayers, targetLayers.Size() - srcLayers.Size(), true);
                    break;
                case MergingPolicy.AlignCenterAddLeft:
                    // Integer division rounds toward zero. For example, 5 target and 2 source
                    // layers give start 1. If the source is taller, for example 2 target and 5
                    // source, the start is -1, so one layer is prepended.
                    MergeLayersPreserveOrder(srcLayers, targetLayers, (targetLayers.Size() - srcLayers.Size()) / 2, false);
                    break;
                case MergingPolicy.AlignCenterAddRight:
                    MergeLayersPreserveOrder(srcLayers, targetLayers, (targetLayers.Size() - srcLayers.Size()) / 2, true);
                    break;
                default:
                    // Only reachable if the stored policy held a value outside the switch. It
                    // appends below the target, like AddBelow.
                    MergeLayersPreserveOrder(srcLayers, targetLayers, targetLayers.Size(), true);
                    break;
            }
        }


        private void MergeLayersPreserveOrder(ILayers srcLayers, ILayers targetLayers, int startLayer, bool leftToRight)
        {
            var cr0 = 0;
            // Each negative step inserts a new layer above the existing ones, typed like the
            // matching source layer. The indexes then shift until startLayer reaches 0.
            for (; startLayer < 0; startLayer++)
            {
                targetLayers.Insert(srcLayers.GetLayer(cr0).Type, cr0);
                cr0++;
            }

            for (var cr1 = 0; cr1 < srcLayers.Size(); cr1++)
            {
                var srcLayer = srcLayers.GetLayer(cr1);
                var targetLayerIndex = cr1 + startLayer;

                // Appends layers until the target index exists. This lets a source extend past the
                // bottom of the target.
                while (targetLayers.Size() <= targetLayerIndex)
                {
                    targetLayers.Insert(srcLayer.Type, targetLayers.Size());
                }

                var targetLayer = targetLayers.GetLayer(targetLayerIndex);

                if (leftToRight)
                {
                    for (var cell = srcLayer.List.FirstCell; cell != null; cell = cell.Succ())
                    {
                        var node = (Node)cell.Info;
                        targetLayer.Add(node);
                    }
                }
                else
                {
                    var targetNodes = targetLayer.List;
                    // Walks the source backwards and moves each node to the front after adding it.
                    // For example, source a,b,c on target x gives a,b,c,x, which keeps the source
                    // order on the left.
                    for (var cell = srcLayer.List.LastCell; cell != null; cell = cell.Pred())
                    {
                        var node = (Node)cell.Info;
                        targetLayer.Add(node);
                        // move node to front
                        var nodeCell = targetNodes.LastCell;
                        targetNodes.RemoveCell(nodeCell);
                        targetNodes.AddFirstCell(nodeCell);
                    }
                }
            }
        }
    }
}
