/*
 * Works out the spacing needed between a left and a right item by sorting each item's type code
 * into a category and picking a rule from the pair. J is the entry point. It handles missing items
 * first, then a special pair checked by PRE.S, which uses the geometry in ComputeSpecialDistance.
 * Otherwise it derives per-side extents and an edge-specific spacing in two mirrored switches,
 * then applies the first matching rule. The four configurable distances live in fields exposed
 * through properties, and H and D are empty hooks.
 */
namespace A
{
    public class DIE : XTE
    {
        /// <summary>
        /// J sorts every item type code into one of these categories, and the pair of categories
        /// picks the distance rule. Codes 12 and 13 map to Provided and OwnerBorder in opposite
        /// directions for the left and the right item.
        /// </summary>
        private const sbyte CategoryNode = 0;
        private const sbyte CategoryEdge = 1;
        private const sbyte CategoryNone = 2;
        private const sbyte CategorySpecial = 3;
        private const sbyte CategoryProvided = 4;
        private const sbyte CategoryOwnerBorder = 5;
        private const sbyte CategoryOther = 6;

        /// <summary>
        /// These distances start at 30, 15, 10 and 15. They are only changed through the G, W, BE
        /// and SE properties.
        /// </summary>
        private double nodeToNodeDistance;
        private double nodeToEdgeDistance;
        private double edgeToEdgeDistance;
        private double specialDistance;
        private bool specialSpacingEnabled;

        public DIE()
        {
            nodeToNodeDistance = 30;
            nodeToEdgeDistance = 15;
            edgeToEdgeDistance = 10;
            specialDistance = 15;
        }

        /// <summary>
        /// Returns the largest T value over the items reached through node.DE() (or through JE()
        /// when reversed). Because it starts from 0, the result is never negative, and a node with
        /// no such items gives 0.
        /// </summary>
        private static double MaxOffset(KSE node, FZE graph, bool reversed)
        {
            double result = 0;
            if (!reversed)
            {
                for (YBE cursor = node.DE(); cursor.O; cursor.G())
                    result = System.Math.Max(result, graph.JN(cursor.PE).T);
            }
            else
            {
                for (YBE cursor = node.JE(); cursor.O; cursor.G())
                    result = System.Math.Max(result, graph.DN(cursor.PE).T);
            }
            return result;
        }

        /// <summary>
        /// Counterpart of MaxOffset with the cursor choice swapped. Starting from 0 means the
        /// result is never positive.
        /// </summary>
        private static double MinOffset(KSE node, FZE graph, bool reversed)
        {
            double result = 0;
            if (!reversed)
            {
                for (YBE cursor = node.JE(); cursor.O; cursor.G())
                    result = System.Math.Min(result, graph.DN(cursor.PE).T);
            }
            else
            {
                for (YBE cursor = node.DE(); cursor.O; cursor.G())
                    result = System.Math.Min(result, graph.JN(cursor.PE).T);
            }
            return result;
        }

        /// <summary>
        /// Example with base 10, SN(first)=20, SN(second)=10, firstOffset=4 and secondOffset=-3:
        /// max(-5+3, -10+4) = -2, so the result is 8. The gap can therefore shrink below the base
        /// distance.
        /// </summary>
        private double ComputeSpecialDistance(KSE first, KSE second, FZE graph, GVE itemData)
        {
            // The BN order of the two items decides which cursor and lookup each offset helper
            // uses. The order in which first and second are passed still matters.
            bool ordered = graph.BN(first) < graph.BN(second);
            double firstOffset = MaxOffset(first, graph, ordered);
            double secondOffset = MinOffset(second, graph, ordered);
            double baseDistance;
            // edgeToEdgeDistance is used only when both items have type GRE.P; any other mix uses
            // nodeToEdgeDistance.
            if (itemData.T(first).SE == GRE.P && itemData.T(second).SE == GRE.P)
                baseDistance = edgeToEdgeDistance;
            else
                baseDistance = nodeToEdgeDistance;
            return baseDistance + System.Math.Max(-graph.SN(second) / 2 - secondOffset, -graph.SN(first) / 2 + firstOffset);
        }

        /// <summary>
        /// With one side missing, J returns only the present item's extent from CJE.Z: T for a lone
        /// right item and K for a lone left item. With both missing it returns 0.
        /// </summary>
        public virtual double J(FZE graph, XVE layers, GVE itemData, KSE left, KSE right)
        {
            if (left == null && right == null)
                return 0;
            if (left == null)
                return CJE.Z(graph, right).T;
            if (right == null)
                return CJE.Z(graph, left).K;
            // The O property flag is passed to PRE.S, so turning it off can change whether this
            // geometric path is taken.
            if (PRE.S(graph, itemData, left, right, specialSpacingEnabled))
                return ComputeSpecialDistance(left, right, graph, itemData);

            HVE leftData = itemData.T(left);
            HVE rightData = itemData.T(right);
            // The type is cast to a number so both switches can test raw codes. Any code not
            // listed falls to the node default.
            sbyte leftType = (sbyte)leftData.SE;
            sbyte rightType = (sbyte)rightData.SE;
            double leftExtent = 0;
            double rightExtent = 0;
            sbyte leftCategory;
            sbyte rightCategory;
            // edgeSpacing is shared by both switches. When both items set it, the right item's
            // value replaces the left one.
            double edgeSpacing = 0;
            ABE leftEdge = null;
            ABE rightEdge = null;

            switch (leftType)
            {
                case 12:
                    leftCategory = CategoryProvided;
                    break;
                case 13:
                    leftExtent = CJE.Z(graph, leftData.O).K;
                    leftCategory = CategoryOwnerBorder;
                    break;
                case 15:
                    leftCategory = CategoryOther;
                    break;
                // Type 2 yields an edge-specific spacing only when this item's Q is the right item
                // itself. The FE==0 test, XORed with the EE flag, chooses between the Z and Q
                // values.
                case 2:
                {
                    leftEdge = leftData.Z;
                    if ((object)leftData.Q == (object)right)
                    {
                        JRE spacing = itemData.L(leftEdge).Z;
                        if (spacing != null)
                        {
                            if (left.FE == 0 ^ itemData.L(leftEdge).EE)
                                edgeSpacing = spacing.Z;
                            else
                                edgeSpacing = spacing.Q;
                        }
                    }
                    leftCategory = CategoryEdge;
                    break;
                }
                // Type 3 has the same condition on Q, but the Z/Q choice depends on whether the
                // edge's O is the right item, XORed with EE.
                case 3:
                {
                    leftEdge = leftData.Z;
                    JRE spacing = itemData.L(leftEdge).Z;
                    if (spacing != null && (object)leftData.Q == (object)right)
                    {
                        if ((object)leftEdge.O == (object)right ^ itemData.L(leftEdge).EE)
                            edgeSpacing = spacing.Z;
                        else
                            edgeSpacing = spacing.Q;
                    }
                    leftCategory = CategoryEdge;
                    break;
                }
                // These codes keep their edge so that its spacing D can raise the minimum later.
                // Codes 6 and 7 below keep no edge, so no D is looked up for them.
                case 1:
                case 8:
                case 9:
                case 10:
                    leftEdge = leftData.Z;
                    leftCategory = CategoryEdge;
                    break;
                case 6:
                case 7:
                    leftCategory = CategoryEdge;
                    break;
                case 4:
                    leftCategory = CategoryNone;
                    break;
                case 11:
                    leftCategory = CategorySpecial;
                    break;
                // Node-like items add their K extent on the left. The right switch uses T for the
                // same purpose.
                default:
                    leftExtent = CJE.Z(graph, left).K;
                    leftCategory = CategoryNode;
                    break;
            }

            // This switch mirrors the left one with codes 12 and 13 swapped and with T extents
            // instead of K.
            switch (rightType)
            {
                case 13:
                    rightCategory = CategoryProvided;
                    break;
                case 12:
                    rightExtent = CJE.Z(graph, rightData.O).T;
                    rightCategory = CategoryOwnerBorder;
                    break;
                case 15:
                    rightCategory = CategoryOther;
                    break;
                case 2:
                {
                    rightEdge = rightData.Z;
                    if ((object)rightData.Q == (object)left)
                    {
                        JRE spacing = itemData.L(rightEdge).Z;
                        if (spacing != null)
                        {
                            if (right.FE == 0 ^ itemData.L(rightEdge).EE)
                                edgeSpacing = spacing.Z;
                            else
                                edgeSpacing = spacing.Q;
                        }
                    }
                    rightCategory = CategoryEdge;
                    break;
                }
                case 3:
                {
                    rightEdge = rightData.Z;
                    JRE spacing = itemData.L(rightEdge).Z;
                    if (spacing != null && (object)rightData.Q == (object)left)
                    {
                        if ((object)rightEdge.O == (object)left ^ itemData.L(rightEdge).EE)
                            edgeSpacing = spacing.Z;
                        else
                            edgeSpacing = spacing.Q;
                    }
                    rightCategory = CategoryEdge;
                    break;
                }
                case 1:
                case 8:
                case 9:
                case 10:
                    rightEdge = rightData.Z;
                    rightCategory = CategoryEdge;
                    break;
                case 6:
                case 7:
                    rightCategory = CategoryEdge;
                    break;
                case 4:
                    rightCategory = CategoryNone;
                    break;
                case 11:
                    rightCategory = CategorySpecial;
                    break;
                default:
                    rightExtent = CJE.Z(graph, right).T;
                    rightCategory = CategoryNode;
                    break;
            }

            // Example: distance S=20 and insets P=5, T=7 give max(20, 12) = 20. Both values are
            // read from the left item's O only. When there are no insets, nodeToNodeDistance
            // stands in for the inset sum.
            if (leftCategory == CategoryProvided && rightCategory == CategoryProvided)
            {
                OBE distanceProvider = graph.RE(GIC.R);
                OBE insetsProvider = graph.RE(GIC.T);
                LY distance = null;
                if (distanceProvider != null)
                    distance = (LY)distanceProvider.Q(leftData.O);
                MY insets = null;
                if (insetsProvider != null)
                    insets = MAC.S(insetsProvider.Q(leftData.O));
                return System.Math.Max(distance != null ? distance.S : 0, insets != null ? insets.P + insets.T : nodeToNodeDistance);
            }

            // With only one side Provided, the result is the other side's extent plus the facing
            // inset. If the graph has no inset provider, control falls through to the later rules.
            if (leftCategory == CategoryProvided || rightCategory == CategoryProvided)
            {
                OBE insetsProvider = graph.RE(GIC.T);
                if (insetsProvider != null)
                {
                    if (leftCategory == CategoryProvided)
                    {
                        MY insets = MAC.S(insetsProvider.Q(leftData.O));
                        return rightExtent + (insets == null ? 0 : insets.P);
                    }
                    if (rightCategory == CategoryProvided)
                    {
                        MY insets = MAC.S(insetsProvider.Q(rightData.O));
                        return leftExtent + (insets == null ? 0 : insets.T);
                    }
                }
            }

            if (leftCategory == CategoryOwnerBorder || rightCategory == CategoryOwnerBorder)
            {
                // The owner's M value, or 0 when it has no RAE info, acts as a floor for the usual
                // node distances.
                RAE ownerInfo = leftCategory == CategoryOwnerBorder ? itemData.T(leftData.O).I : itemData.T(rightData.O).I;
                double ownerDistance = ownerInfo != null ? ownerInfo.M : 0;
                // Example: a left extent of 12, an edge on the right and M=20 give 12+0+max(15,20)
                // = 32.
                if (rightCategory == CategoryEdge || leftCategory == CategoryEdge)
                    return leftExtent + rightExtent + System.Math.Max(nodeToEdgeDistance, ownerDistance);
                if (rightCategory == CategoryNone || rightCategory == CategoryEdge || rightCategory == CategoryNode || leftCategory == CategoryNode)
                    return leftExtent + rightExtent + System.Math.Max(nodeToNodeDistance, ownerDistance);
            }

            // Pairs that involve Other ignore extents and all edge spacing.
            if (leftCategory == CategoryOther || rightCategory == CategoryOther)
            {
                if (leftCategory == CategoryNode || rightCategory == CategoryNode)
                    return nodeToEdgeDistance;
                return edgeToEdgeDistance;
            }

            // Equal categories that reach this point include two nodes, two edges and two
            // OwnerBorder items that the earlier owner rules did not return.
            if (leftCategory == rightCategory)
            {
                switch (leftCategory)
                {
                    case CategoryEdge:
                    {
                        // Example: each edge's D is 14 and edgeSpacing is 18, so max(10,14) = 14
                        // and the result is 18.
                        double distance = edgeToEdgeDistance;
                        if (leftEdge != null)
                        {
                            UVE edgeData = itemData.L(leftEdge);
                            if (edgeData != null)
                            {
                                JRE spacing = edgeData.Z;
                                if (spacing != null)
                                    distance = System.Math.Max(distance, spacing.D);
                            }
                        }
                        if (rightEdge != null)
                        {
                            UVE edgeData = itemData.L(rightEdge);
                            if (edgeData != null)
                            {
                                JRE spacing = edgeData.Z;
                                if (spacing != null)
                                    distance = System.Math.Max(distance, spacing.D);
                            }
                        }
                        return System.Math.Max(edgeSpacing, distance);
                    }
                    // Pairs of None items, or of Special items, need no gap.
                    case CategoryNone:
                    case CategorySpecial:
                        return 0;
                    // Example for two nodes with a K of 12 and a T of 8: 12+8+30 = 50.
                    default:
                        return leftExtent + rightExtent + nodeToNodeDistance;
                }
            }

            if (leftCategory == CategorySpecial && rightCategory == CategorySpecial)
                return specialDistance;
            // A None item next to any different category needs no gap.
            if (leftCategory == CategoryNone || rightCategory == CategoryNone)
                return 0;

            // This handles mixed pairs, such as a node beside an edge. The floor is
            // nodeToEdgeDistance, raised by any edge's D and then by edgeSpacing.
            double minDistance = nodeToEdgeDistance;
            if (leftEdge != null)
            {
                UVE edgeData = itemData.L(leftEdge);
                if (edgeData != null)
                {
                    JRE spacing = edgeData.Z;
                    if (spacing != null)
                        minDistance = System.Math.Max(minDistance, spacing.D);
                }
            }
            if (rightEdge != null)
            {
                UVE edgeData = itemData.L(rightEdge);
                if (edgeData != null)
                {
                    JRE spacing = edgeData.Z;
                    if (spacing != null)
                        minDistance = System.Math.Max(minDistance, spacing.D);
                }
            }
            // Example: a node with K=12, an edge with D=9 and no edgeSpacing give 12+0+max(0,
            // max(15,9)) = 27.
            return leftExtent + rightExtent + System.Math.Max(edgeSpacing, minDistance);
        }

        /// <summary>
        /// When set, PRE.S is allowed to route a pair to ComputeSpecialDistance.
        /// </summary>
        public virtual bool O
        {
            get { return specialSpacingEnabled; }
            set { specialSpacingEnabled = value; }
        }

        public virtual double G
        {
            get { return nodeToNodeDistance; }
            set { nodeToNodeDistance = value; }
        }

        public virtual double W
        {
            get { return nodeToEdgeDistance; }
            set { nodeToEdgeDistance = value; }
        }

        public virtual double BE
        {
            get { return edgeToEdgeDistance; }
            set { edgeToEdgeDistance = value; }
        }

        /// <summary>
        /// Virtual hook that does nothing here. Subclasses may override it, and so can D.
        /// </summary>
        public virtual void H(FZE graph, WVE layers, GVE itemData)
        {
        }

        public virtual void D(FZE graph, WVE layers, GVE itemData)
        {
        }

        /// <summary>
        /// Distance returned when two Special items meet in the mixed-category rules.
        /// </summary>
        public virtual double SE
        {
            get { return specialDistance; }
            set { specialDistance = value; }
        }
    }
}
