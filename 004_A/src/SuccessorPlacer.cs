/*
 * Computes candidate sizes for placing a node's successors, records them through ClipRanges and
 * later reads back the chosen size. PlaceNode stores the context in a field, sorts the node's
 * out-edges and fetches the children's profiles. For each width from one past the node's own width
 * up to the left depth limit, it sums the children's right offsets into a height and takes the
 * widest left-profile value. ApplyDimension maps the final size through the profiles and the first
 * slot buffer to a kind and a layout size.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;

internal class SuccessorPlacer : SegmentPlacer
    {
        /// <summary>
        /// Set at the start of PlaceNode; SortChildren and TargetOrderComparer read it, so neither
        /// works before a PlaceNode call.
        /// </summary>
        private TreeLayoutContext context;

        public override void PlaceNode(zaldaNia.Algorithms.Node node,
                                       IntBuffer firstBuffer,
                                       IntBuffer secondBuffer, IntBuffer[] slotBuffers,
                                       TreeLayoutContext layoutContext)
        {
            this.context = layoutContext;
            this.SortChildren(node);
            YDimension dimension = layoutContext.GetScaledSize(node);
            int width0 = LangSupport.TruncateToInt(dimension.Width);
            int height0 = LangSupport.TruncateToInt(dimension.Height);
            zaldaNia.Algorithms.Node[] nodeArray = new NodeList(node.GetSuccessorCursor()).ToNodeArray();
            var leftProfiles = new IntBuffer[nodeArray.Length];
            var rightProfiles = new IntBuffer[nodeArray.Length];
            layoutContext.GetProfiles(nodeArray, rightProfiles, leftProfiles);
            // With width0 10 and a left depth limit of 13, widths 11 and 12 are tried, and each
            // child is asked for its right offset at 1 and then at 2.
            for (int i = width0 + 1; i < layoutContext.GetLeftDepthLimit(); i++)
            {
                int height = height0;
                int width = width0;
                for (int j = 0; j < nodeArray.Length; j++)
                {
                    int offset = layoutContext.GetRightOffset(nodeArray[j], i - width0, rightProfiles[j]);
                    height += offset;
                    // Once the running height reaches the right depth limit, later children still
                    // add to the height but no longer widen the result.
                    if (height < layoutContext.GetRightDepthLimit())
                    {
                        width = Math.Max(width, leftProfiles[j].GetValue(offset) + width0);
                    }
                }
                // A candidate is recorded only when both depth limits hold and the widest child
                // fits within the tried width i.
                if (((height < layoutContext.GetRightDepthLimit()) && (width < layoutContext.GetLeftDepthLimit())) && (width <= i))
                {
                    ClipRanges(height, width, secondBuffer, firstBuffer, slotBuffers);
                }
            }
        }

        /// <summary>
        /// A comparer registered for this node under TreeLayout.OutEdgeComparerDpKey takes
        /// precedence. Otherwise sorting is skipped while Enabled is true, and then falls back to
        /// the context's comparer or to TargetOrderComparer.
        /// </summary>
        private void SortChildren(zaldaNia.Algorithms.Node node)
        {
            IDataProvider dataProvider = this.context.GetLayoutGraph().GetDataProvider(TreeLayout.OutEdgeComparerDpKey);
            if (dataProvider != null && dataProvider.Get(node) != null)
            {
                node.SortOutEdges((IComparer<object>)dataProvider.Get(node));
            }
            else
            {
                if (Enabled)
                {
                    return;
                }
                if (context.GetOutEdgeComparer() != null)
                {
                    node.SortOutEdges(context.GetOutEdgeComparer());
                }
                else
                {
                    node.SortOutEdges(new SuccessorPlacer.TargetOrderComparer(this));
                }
            }
        }

        public override void ApplyDimension(zaldaNia.Algorithms.Node node,
                                       YDimension size, TreeLayoutContext layoutContext)
        {
            IntBuffer[] slots = layoutContext.GetProfileSlots(node);
            IntBuffer leftProfile = layoutContext.GetLeftProfile(node);
            IntBuffer rightProfile = layoutContext.GetRightProfile(node);
            YDimension dimension =
                layoutContext.GetScaledSize(node.GetPredecessorCursor().Node);
            // This is the width beyond the parent's scaled width: a size of 50 against a parent of
            // 30 looks up index 20 in the left profile.
            int widthDelta =
                LangSupport.TruncateToInt(size.Width - dimension.Width);
            int height = leftProfile.GetValue(widthDelta);
            int width = rightProfile.GetValue(height);
            int kind = slots[FirstSlot].GetValue(width);
            // Kind 3 also copies each child's rank from the context's child map for the chosen
            // width.
            if (kind == 3)
            {
                INodeMap nodeMap =
                    layoutContext.GetChildMap(width, node);
                INodeCursor nodeCursor =
                    node.GetSuccessorCursor();
                while (nodeCursor.Ok)
                {
                    zaldaNia.Algorithms.Node child = nodeCursor.Node;
                    layoutContext.SetRank(child, nodeMap.GetInt(child));
                    nodeCursor.Next();
                }
            }
            layoutContext.SetNodeKind(node, kind);
            layoutContext.SetLayoutSize(node,
                                  new YDimension((double) width, (double) height));
        }

        public override int ComputeOffset()
        {
            return 1;
        }

        private sealed class TargetOrderComparer : IComparer<object>
        {
            private readonly SuccessorPlacer placer;

            public TargetOrderComparer(SuccessorPlacer placer)
            {
                this.placer = placer;
            }

            /// <summary>
            /// Orders edges by the first right value of their targets, as compared by
            /// Comparers.CompareInts.
            /// </summary>
            public int Compare(object edge1, object edge2)
            {
                Edge first = (Edge) edge1;
                Edge second = (Edge) edge2;
                zaldaNia.Algorithms.Node target = first.Target;
                zaldaNia.Algorithms.Node otherTarget = second.Target;
                int firstValue = placer.context.GetFirstRightValue(target);
                int secondValue = placer.context.GetFirstRightValue(otherTarget);
                return Comparers.CompareInts(firstValue, secondValue);
            }
        }
    }
