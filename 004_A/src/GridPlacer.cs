using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class GridPlacer : SegmentPlacer
    {
        /// <summary>
        /// Sizes a two-column grid of the successors. The height is half the total child height,
        /// rounded up to a multiple of the last child's height. The width is the widest pair.
        /// </summary>
        public override void PlaceNode(zaldaNia.Algorithms.Node node, IntBuffer firstBuffer, IntBuffer secondBuffer, IntBuffer[] slotBuffers, TreeLayoutContext context)
        {
            int totalHeight = 0;
            int maxRowWidth = 0;
            int rowWidth = 0;
            int count = 0;
            int childHeight = 0;
            zaldaNia.Algorithms.Node[] nodeArray = new NodeList(node.GetSuccessorCursor()).ToNodeArray();
            for (int i = 0; i < nodeArray.Length; i++)
            {
                YDimension dimension = context.GetScaledSize(nodeArray[i]);
                totalHeight = (int) (totalHeight + dimension.Height);
                childHeight = LangSupport.TruncateToInt(dimension.Height);
                // Each row has two children, so the width is reset before every even index.
                // Because the maximum is taken before adding, the last row's width is
                // counted after the loop.
                if ((count%2) == 0)
                {
                    maxRowWidth = Math.Max(maxRowWidth, rowWidth);
                    rowWidth = 0;
                }
                rowWidth = (int) (rowWidth + dimension.Width);
                count++;
            }
            maxRowWidth = Math.Max(maxRowWidth, rowWidth);
            YDimension nodeSize = context.GetScaledSize(node);
            totalHeight = LangSupport.TruncateToInt(Math.Ceiling(totalHeight*0.5));
            // When there are no successors, childHeight stays 0 and no rounding is done. A last
            // child whose height truncates to 0 has the same effect.
            while (childHeight != 0 && (totalHeight%childHeight) != 0)
            {
                totalHeight++;
            }
            int height = LangSupport.TruncateToInt(totalHeight + nodeSize.Height);
            // A candidate is only recorded when it fits inside the buffer length.
            if (height < secondBuffer.GetLength())
            {
                ClipRanges(height, maxRowWidth, secondBuffer, firstBuffer, slotBuffers);
            }
        }

        public override void ApplyDimension(zaldaNia.Algorithms.Node node, YDimension size, TreeLayoutContext context)
        {
        }

        public override int ComputeOffset()
        {
            return 2;
        }
    }
