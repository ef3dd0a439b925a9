/*
 * Orders the items of one layer, each either a node or a GroupNodeInfo, by position. A node is one
 * position, read from the array indexed by Node.Index. A group is the range between its entries in
 * the min and max arrays, indexed by its Id. Items covering a single position compare plainly,
 * disjoint ranges compare by order, and overlapping ranges return 0 unless one only touches the
 * other's end.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;

internal partial class GroupHierarchy
{
    private sealed class EdgeOrderComparer : IComparer<object>, Comparers.IOrderedComparer, GroupHierarchy.IItemOrderComparer
    {
        /// <summary>
        /// Indexed by Node.Index; minPositions and maxPositions are indexed by GroupNodeInfo.Id, so
        /// every compared group needs an Id within their length.
        /// </summary>
        private readonly int[] positions;

        private readonly int[] minPositions;

        private readonly int[] maxPositions;

        public EdgeOrderComparer(int[] nodePositions, int[] groupMinPositions, int[] groupMaxPositions)
        {
            positions = nodePositions;
            minPositions = groupMinPositions;
            maxPositions = groupMaxPositions;
        }

        public int Compare(object edge1, object edge2)
        {
            int min1;
            int max1;
            bool spans1;
            if (edge1 is Node)
            {
                min1 = (max1 = positions[((Node)edge1).Index]);
                spans1 = false;
            }
            else
            {
                GroupNodeInfo groupInfo = (GroupNodeInfo)edge1;
                min1 = minPositions[groupInfo.Id];
                max1 = maxPositions[groupInfo.Id];
                spans1 = min1 != max1;
            }
            int min2;
            int max2;
            bool spans2;
            if (edge2 is Node)
            {
                min2 = (max2 = positions[((Node)edge2).Index]);
                spans2 = false;
            }
            else
            {
                GroupNodeInfo groupInfo = (GroupNodeInfo)edge2;
                min2 = minPositions[groupInfo.Id];
                max2 = maxPositions[groupInfo.Id];
                spans2 = min2 != max2;
            }
            // Example for a group spanning 2 to 5 against a node: a node at 5 gives -1 (group
            // first), a node at 2 gives 1, and a node at 3 gives 0. Two groups spanning 2 to 5 and
            // 5 to 7 give -1, because ranges that only touch still count as ordered.
            if (!spans1 && !spans2)
            {
                return Comparers.CompareInts(max1, max2);
            }
            if (max1 < min2)
            {
                return -1;
            }
            if (max2 < min1)
            {
                return 1;
            }
            if (spans1 && spans2)
            {
                if (max1 <= min2)
                {
                    return -1;
                }
                if (max2 <= min1)
                {
                    return 1;
                }
                return 0;
            }
            if (spans1)
            {
                if (min2 >= max1)
                {
                    return -1;
                }
                if (max2 <= min1)
                {
                    return 1;
                }
                return 0;
            }
            if (min1 >= max2)
            {
                return 1;
            }
            if (max1 <= min2)
            {
                return -1;
            }
            return 0;
        }
    }
}
