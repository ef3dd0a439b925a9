/*
 * Orders edges that meet a given node by the shape of each edge's path, from graph.IN, at the end
 * touching that node. Compare reads the end point, the next point and, for bent paths, one more
 * point. From these it sets the first segment's orientation and the side the path turns to.
 * Straight paths are ordered by a coordinate; bent ones by turn side, then by how far their first
 * bend lies from the node. All three helpers rely on the same comparison of S and P differences.
 */
using System;
using System.Collections;

namespace A
{
    internal class PathDirectionComparer : IComparer
    {
        private const double Epsilon = 1e-07;
        internal FZE graph;
        internal KSE node;

        public PathDirectionComparer(FZE graph, KSE node)
        {
            this.graph = graph;
            this.node = node;
        }

        public virtual int Compare(object o1, object o2)
        {
            int firstCount;
            int secondCount;
            int index;
            double firstDistance;
            double secondDistance;
            ABE firstEdge = (ABE)o1;
            ABE secondEdge = (ABE)o2;
            // An edge whose O is the node is read forward from its first point. Any other edge is
            // read backward from its last point.
            bool firstStartsAtNode = node == firstEdge.O;
            bool secondStartsAtNode = node == secondEdge.O;
            MBE firstPath = graph.IN(firstEdge);
            firstCount = firstPath.Count;
            // A path of exactly two points has no bend, so no third point is read and its turn
            // flag stays false.
            bool firstIsStraight = firstCount == 2;
            index = (firstStartsAtNode ? 0 : (firstCount - 1));
            RY firstEnd = (RY)firstPath.PE(index);
            index += ((!firstStartsAtNode) ? -1 : 1);
            RY firstNext = (RY)firstPath.PE(index);
            bool firstVertical = IsVertical(firstEnd, firstNext);
            bool firstTurnsLow = false;
            RY firstAfter;
            if (!firstIsStraight)
            {
                index += ((!firstStartsAtNode) ? -1 : 1);
                firstAfter = (RY)firstPath.PE(index);
                firstTurnsLow = TurnsToLowerSide(firstEnd, firstNext, firstAfter);
            }
            MBE secondPath = graph.IN(secondEdge);
            secondCount = secondPath.Count;
            bool secondIsStraight = secondCount == 2;
            index = (secondStartsAtNode ? 0 : (secondCount - 1));
            RY secondEnd = (RY)secondPath.PE(index);
            index += ((!secondStartsAtNode) ? -1 : 1);
            RY secondNext = (RY)secondPath.PE(index);
            bool secondVertical = IsVertical(secondEnd, secondNext);
            bool secondTurnsLow = false;
            if (!secondIsStraight)
            {
                index += ((!secondStartsAtNode) ? -1 : 1);
                RY secondAfter = (RY)secondPath.PE(index);
                secondTurnsLow = TurnsToLowerSide(secondEnd, secondNext, secondAfter);
            }
            // Two straight edges of different orientation compare equal. With the same orientation
            // they compare the end point's S when vertical and P otherwise, e.g. vertical ends at
            // S 3 and 5 give -1.
            if (firstIsStraight)
            {
                if (secondIsStraight)
                {
                    if (firstVertical != secondVertical)
                    {
                        return 0;
                    }
                    double firstCoordinate = (firstVertical ? firstEnd.S : firstEnd.P);
                    double secondCoordinate = (secondVertical ? secondEnd.S : secondEnd.P);
                    if (firstCoordinate < secondCoordinate)
                    {
                        return -1;
                    }
                    if (firstCoordinate > secondCoordinate)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            // Reached only when the second path is bent. The straight edge goes before a bent edge
            // that does not turn low, and after one that does.
            if (firstIsStraight)
            {
                if (!secondTurnsLow)
                {
                    return -1;
                }
                return 1;
            }
            if (secondIsStraight)
            {
                if (!firstTurnsLow)
                {
                    return 1;
                }
                return -1;
            }
            // Of two bent paths, the one that turns low goes first.
            if (firstTurnsLow && !secondTurnsLow)
            {
                return -1;
            }
            if (!firstTurnsLow && secondTurnsLow)
            {
                return 1;
            }
            // When both turn the same way, the distance of each first bend from the node decides:
            // ascending for low turns, descending otherwise. E.g. distances 2 and 5 give -1 if
            // both turn low and 1 if neither does.
            firstDistance = GetDistanceToNode(firstNext, firstVertical);
            secondDistance = GetDistanceToNode(secondNext, secondVertical);
            if (firstTurnsLow)
            {
                if (firstDistance < secondDistance)
                {
                    return -1;
                }
                if (firstDistance > secondDistance)
                {
                    return 1;
                }
                return 0;
            }
            if (secondDistance < firstDistance)
            {
                return -1;
            }
            if (secondDistance > firstDistance)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// For a vertical segment, measures the point's P against graph.OC(node); otherwise its S
        /// against graph.YC(node), as an absolute difference.
        /// </summary>
        private double GetDistanceToNode(RY point, bool vertical)
        {
            if (vertical)
            {
                return System.Math.Abs(point.P - graph.OC(node));
            }
            return System.Math.Abs(point.S - graph.YC(node));
        }

        /// <summary>
        /// Runs the IsVertical test on the first segment. It then reports a low turn when the third
        /// point's S (vertical case) or P (otherwise) is at most the second's, so equality counts
        /// as low.
        /// </summary>
        private bool TurnsToLowerSide(RY first, RY second, RY third)
        {
            if (System.Math.Abs(first.S - second.S) < System.Math.Abs(first.P - second.P))
            {
                return third.S <= second.S;
            }
            return third.P <= second.P;
        }

        /// <summary>
        /// Equal differences count as not vertical.
        /// </summary>
        private bool IsVertical(RY first, RY second)
        {
            return System.Math.Abs(first.S - second.S) < System.Math.Abs(first.P - second.P);
        }
    }
}
