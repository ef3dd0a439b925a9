/*
 * Builds four side profiles (WT objects for sides 0 to 3) for nodes whose YC is 0, and places the
 * node's attached YUB items above or below it. The filtering overload selects nodes by the D value
 * of their SSC source, or selects source-less nodes when includeOthers is set, and passes each one
 * to the per-node overload. That overload moves the node's layout to the origin and writes any
 * registered ZOC segments into all four sides. It then walks the items sorted by anchor coordinate
 * and stacks each one outside side 0 or side 2 with a gap of at least minimumDistance. Finally it
 * restores the node's position.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;
using System.Collections;

namespace A
{

    internal class GLB
    {
        /// <summary>
        /// Lower bound on the gap between a node side and an item; each item uses the larger of
        /// this value and item.M().
        /// </summary>
        private double minimumDistance = 1.0d;

        public GLB()
        {
        }

        /// <summary>Returns the minimum distance to enforce.</summary>
        public virtual double G()
        {
            return minimumDistance;
        }

        /// <summary>Sets the minimum distance to enforce.</summary>
        public virtual void G(double value)
        {
            minimumDistance = value;
        }

        /// <summary>Lays out the struts of all nodes of the given type.</summary>
        public virtual void G(OFC graph, CSC dataProvider, sbyte type, bool includeOthers)
        {
            for (SCC nodes = graph.AB(); nodes.J; nodes.Q())
            {
                SSC source = dataProvider.P(nodes.LC).S;
                // Nodes with a source are selected by matching its D value against type; nodes
                // without a source are selected only when includeOthers is true.
                if ((source != null && (sbyte)source.D == type) || (source == null && includeOthers))
                {
                    this.G(graph, nodes.LC, dataProvider);
                }
            }
        }

        /// <summary>Lays out all struts of the given node.</summary>
        public virtual void G(OFC graph, DBC node, CSC dataProvider)
        {
            QHC nodeData = dataProvider.P(node);
            // Only nodes whose YC is 0 are laid out; all other nodes are left untouched.
            if ((sbyte)nodeData.YC == 0)
            {
                OAC layout = graph.FM(node);
                double x = layout.U;
                double y = layout.R;
                double height = layout.H;
                double halfHeight = height * 0.5;
                double halfWidth = layout.L * 0.5;
                // Moving the node to the origin makes every side entry written below relative to
                // its top-left corner; the old position is restored at the end.
                layout.S(0.0d, 0.0d);
                ZOC[] segments = this.G(graph, node);
                if (segments != null)
                {
                    for (int index = 0; index < segments.Length; index++)
                    {
                        ZOC segment = segments[index];
                        // Segment H and S are shifted by half the node size, so an offset measured
                        // from the node centre becomes one measured from the top-left corner.
                        this.G(nodeData, layout, segment.H + halfWidth, segment.S + halfHeight, segment.U, segment.R, true);
                    }
                }
                ZCB items = PUB.G(node, graph);
                if (items != null && !items.Q)
                {
                    // Sorting by anchor coordinate keeps items with the same anchor next to each
                    // other, which the anchor-change check below relies on.
                    FSM.G((ZGC)items, new GLB.VRB());
                    YUB previous = null;
                    QQ cursor = items.ZC();
                    while (cursor.S)
                    {
                        YUB item = (YUB)cursor.D();
                        YUB.BUB anchor = item.I();
                        // When the anchor coordinate changes, the previous item's side gets a
                        // zero-width entry at its anchor position, at depth previous.R() +
                        // halfHeight.
                        if (previous != null && previous.I().I() != anchor.I())
                        {
                            WT previousStrut;
                            if (previous.I().G())
                            {
                                previousStrut = nodeData.MC(0, layout);
                            }
                            else
                            {
                                previousStrut = nodeData.MC(2, layout);
                            }
                            double secondary = previous.R() + halfHeight;
                            double primary = previous.I().I() + halfWidth;
                            if (!previous.I().G())
                            {
                                previousStrut.L(primary, primary, secondary);
                            }
                            else
                            {
                                previousStrut.R(primary, primary, secondary);
                            }
                        }
                        WT strut;
                        if (anchor.G())
                        {
                            strut = nodeData.MC(0, layout);
                        }
                        else
                        {
                            strut = nodeData.MC(2, layout);
                        }
                        double itemSize = item.U().U;
                        double start;
                        // With a positive L(), the item starts L() before the anchor point; for
                        // example, anchor 0, halfWidth 15, L() 4 and size 10 give start 11 and end
                        // 21. Otherwise the item ends at the anchor point plus H().
                        if (item.L() > 0.0d)
                        {
                            start = anchor.I() + halfWidth - item.L();
                        }
                        else
                        {
                            start = anchor.I() + halfWidth + item.H() - itemSize;
                        }
                        double end = start + itemSize;
                        // Items of zero or negative size are skipped and do not become previous.
                        if (start >= end)
                        {
                            continue;
                        }
                        WT upper = nodeData.MC(3, layout);
                        WT lower = nodeData.MC(1, layout);
                        LNC insets = LNC.D(graph, node);
                        double spacing = System.Math.Max(minimumDistance, item.M());
                        if (!anchor.G())
                        {
                            // Side-2 items stack below the node: height 20, no inset, DC 20, P()
                            // 10 and spacing 5 give low 20 and high 35. The item then covers 25 to
                            // 35, and its stored centre is 30 - 10 = 20 from the node centre.
                            double low = System.Math.Max(height + insets.U, strut.DC(start, end));
                            double high = low + item.P() + spacing;
                            strut.L(start, end, high);
                            item.G(high - item.P() * 0.5 - halfHeight);
                            // Records the item's band from low to high on sides 3 and 1, at the
                            // item's start and end coordinates.
                            upper.R(low, high, start);
                            lower.L(low, high, end);
                        }
                        else
                        {
                            // Side-0 items stack above the node in the same way, and the gap again
                            // lies between node and item: the item spans low to low + P().
                            double high = System.Math.Min(-insets.I, strut.FC(start, end));
                            double low = high - item.P() - spacing;
                            strut.R(start, end, low);
                            item.G(low + item.P() * 0.5 - halfHeight);
                            upper.R(low, high, start);
                            lower.L(low, high, end);
                        }
                        previous = item;
                    }
                    // The last run is closed after the loop in the same way as each anchor change
                    // inside it.
                    if (previous != null)
                    {
                        YUB.BUB lastAnchor = previous.I();
                        double lastPrimary = lastAnchor.I() + halfWidth;
                        WT lastStrut;
                        if (lastAnchor.G())
                        {
                            lastStrut = nodeData.MC(0, layout);
                        }
                        else
                        {
                            lastStrut = nodeData.MC(2, layout);
                        }
                        double lastSecondary = previous.R() + halfHeight;
                        if (!lastAnchor.G())
                        {
                            lastStrut.L(lastPrimary, lastPrimary, lastSecondary);
                        }
                        else
                        {
                            lastStrut.R(lastPrimary, lastPrimary, lastSecondary);
                        }
                    }
                }
                layout.S(x, y);
            }
        }

        /// <summary>Returns the segments registered for the given node.</summary>
        protected virtual ZOC[] G(OFC graph, DBC node)
        {
            // Returns the ZOC array stored for the node under VOC.M, or null when no such provider
            // is registered.
            GCC provider = graph.LC(VOC.M);
            if (provider != null)
            {
                return (ZOC[])provider.F(node);
            }
            return null;
        }

        /// <summary>Updates the four sides of the given node data for the given bounds.</summary>
        /// <param name="data">The node data to update.</param>
        /// <param name="layout">The layout of the node.</param>
        /// <param name="primary">The start of the bounds in the first direction.</param>
        /// <param name="secondary">The start of the bounds in the second direction.</param>
        /// <param name="primarySize">The size of the bounds in the first direction.</param>
        /// <param name="secondarySize">The size of the bounds in the second direction.</param>
        /// <param name="create"><c>true</c> if missing sides are created, <c>false</c> otherwise.</param>
        public virtual void G(QHC data, OAC layout, double primary, double secondary, double primarySize, double secondarySize, bool create)
        {
            // With create false, only sides that already exist are updated, through BC; with
            // create true, MC creates any missing side. For example, primary 10, secondary 5 and
            // sizes 30 and 20 give side 0 R(10, 40, 5), side 1 L(5, 25, 40), side 2 L(10, 40, 25)
            // and side 3 R(5, 25, 10).
            WT first;
            if (create)
            {
                first = data.MC(0, layout);
            }
            else
            {
                first = data.BC(0);
            }
            if (first != null)
            {
                first.R(primary, primary + primarySize, secondary);
            }
            WT second;
            if (create)
            {
                second = data.MC(1, layout);
            }
            else
            {
                second = data.BC(1);
            }
            if (second != null)
            {
                second.L(secondary, secondary + secondarySize, primary + primarySize);
            }
            WT third;
            if (create)
            {
                third = data.MC(2, layout);
            }
            else
            {
                third = data.BC(2);
            }
            if (third != null)
            {
                third.L(primary, primary + primarySize, secondary + secondarySize);
            }
            WT fourth;
            if (create)
            {
                fourth = data.MC(3, layout);
            }
            else
            {
                fourth = data.BC(3);
            }
            if (fourth != null)
            {
                fourth.R(secondary, secondary + secondarySize, primary);
            }
        }

        /// <summary>
        /// Orders YUB items by their anchor's I() through HPC.S, so items are stacked in anchor
        /// order.
        /// </summary>
        private class VRB : System.Collections.IComparer
        {
            public VRB()
            {
            }

            /// <inheritdoc />
            public virtual int Compare(object o1, object o2)
            {
                YUB first = (YUB)o1;
                YUB second = (YUB)o2;
                return HPC.S(first.I().I(), second.I().I());
            }
        }
    }
}
