/*
 * Defines VKR, an ordered horizontal region with insets, a minimum width and an assigned position,
 * width and index. It also defines CKR, which lays out the content of top-level group nodes so
 * that each group becomes one region. CKR.AJ builds a GroupRegion per top-level group and passes
 * the group nodes to a VDL hider. It gives every other node the region of its nearest top-level
 * group, or a shared default region, and runs IT.AJ with temporary providers under HKL.L and
 * BUR.WL. After restoring the original providers, it gives every group a common height from the
 * content bounds and places it where its region ended up. Groups whose region has no index are
 * placed beside them.
 */
namespace A
{
    using System;
    using System.Collections;

    /// <summary>
    /// A horizontal region of the layering that is ordered by a comparable value
    /// or by an explicit comparer.
    /// </summary>
    public class VKR : IComparable, MWR.EUR
    {
        /// <summary>
        /// One optional IKR per layer, indexed by layer.K; MR falls back to the region's own index
        /// when an entry is missing.
        /// </summary>
        private VKR.IKR[] ranges;
        private object item;
        private IComparer comparer;
        private double minimumWidth;
        private double leftInset;
        private double rightInset;
        private double width;
        private double position;
        private double ratio;
        /// <summary>
        /// Stays -1 until WR assigns an index; CKR treats a negative value as a region the layering
        /// did not use.
        /// </summary>
        private int index = -1;
        private bool active = true;

        public VKR(IComparable item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }
            this.item = item;
            comparer = null;
        }

        public VKR(object item, IComparer comparer)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }
            // An item that is not IComparable needs a comparer; the missing comparer is reported
            // as ArgumentNullException.
            if (!(item is IComparable) && comparer == null)
            {
                throw new ArgumentNullException();
            }
            this.item = item;
            this.comparer = comparer;
        }

        internal virtual VKR.IKR[] G()
        {
            return ranges;
        }

        internal virtual void F(VKR.IKR[] ranges)
        {
            this.ranges = ranges;
        }

        public virtual bool D
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public virtual object Z
        {
            get
            {
                return item;
            }
            set
            {
                // Without a comparer, CompareTo casts the item to IComparable, so the new item
                // must be comparable then.
                if (P == null && !(value is IComparable))
                {
                    throw new ArgumentException("Object must be Comparable if no comparator is set!");
                }
                item = value;
            }
        }

        public virtual double Q
        {
            get
            {
                return ratio;
            }
            set
            {
                // The ratio must lie in [0, 1]; both ends are accepted.
                if (value < 0d || value > 1d)
                {
                    throw new ArgumentException();
                }
                ratio = value;
            }
        }

        public virtual IComparer P
        {
            get
            {
                return comparer;
            }
            set
            {
                // The comparer cannot be reset to null, so once set it keeps deciding CompareTo.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                comparer = value;
            }
        }

        public virtual double H
        {
            get
            {
                return minimumWidth;
            }
            set
            {
                // Minimum width and both insets accept zero but reject negative values.
                if (value < 0d)
                {
                    throw new ArgumentException();
                }
                minimumWidth = value;
            }
        }

        public virtual double XR
        {
            get
            {
                return leftInset;
            }
            set
            {
                if (value < 0d)
                {
                    throw new ArgumentException();
                }
                leftInset = value;
            }
        }

        public virtual double RR
        {
            get
            {
                return rightInset;
            }
            set
            {
                if (value < 0d)
                {
                    throw new ArgumentException();
                }
                rightInset = value;
            }
        }

        internal virtual void AR(double position)
        {
            this.position = position;
        }

        public virtual double LR
        {
            get
            {
                return position;
            }
        }

        internal virtual void SR(double width)
        {
            this.width = width;
        }

        public virtual double UR
        {
            get
            {
                return width;
            }
        }

        internal virtual void WR(int index)
        {
            this.index = index;
        }

        internal virtual VKR.IKR MR(OLR layer)
        {
            // Returns the stored range for layer.K when the layer, the array and its entry exist
            // and the index is in bounds. Otherwise it returns a one-index range from IR to IR,
            // which is -1 to -1 before WR has run.
            if (layer != null && ranges != null && layer.K < ranges.Length && ranges[layer.K] != null)
            {
                return ranges[layer.K];
            }
            int current = IR;
            return new VKR.IKR(current, current);
        }

        public virtual int IR
        {
            get
            {
                return index;
            }
        }

        public virtual int CompareTo(object o)
        {
            // o must be a VKR, otherwise the cast throws InvalidCastException. With no comparer
            // the item compares itself to other.Z; otherwise the comparer receives both items.
            VKR other = (VKR) o;
            IComparer current = P;
            if (current == null)
            {
                return ((IComparable) Z).CompareTo(other.Z);
            }
            return current.Compare(Z, other.Z);
        }

        /// <summary>
        /// Holds a first and a last index; R returns the first and L the last.
        /// </summary>
        internal class IKR
        {
            private readonly int first;
            private readonly int last;

            internal IKR(int first, int last)
            {
                this.first = first;
                this.last = last;
            }

            public virtual int L()
            {
                return last;
            }

            public virtual int R()
            {
                return first;
            }
        }
    }

    /// <summary>
    /// Wraps a layerer and keeps the top-level group nodes side by side,
    /// sized to the layering of their content.
    /// </summary>
    public class CKR : ZE
    {
        /// <summary>
        /// Copied into each group region's D flag. It also decides whether groups are sorted and
        /// whether groups without a region index are placed in sequence or appended at the right
        /// end.
        /// </summary>
        private bool keepOrder;
        /// <summary>
        /// Gap between groups; it is also added to each group region's right inset and becomes the
        /// default region's right inset.
        /// </summary>
        private double spacing;

        public CKR()
        {
        }

        public virtual double QP
        {
            get
            {
                return spacing;
            }
            set
            {
                spacing = value;
            }
        }

        public virtual bool YP
        {
            get
            {
                return keepOrder;
            }
            set
            {
                keepOrder = value;
            }
        }

        public override bool SJ(JCR graph)
        {
            // Returns false when IT is null, otherwise the result of IT.SJ for the graph.
            return IT != null && IT.SJ(graph);
        }

        public override void AJ(JCR graph)
        {
            if (graph.SA)
            {
                return;
            }
            BXR groupMarks = graph.IR(HKL.S);
            BXR nodeIds = graph.IR(HKL.R);
            BXR parentIds = graph.IR(HKL.L);
            // If any of the three providers is missing, the graph goes to IT.AJ with no group
            // handling.
            if (groupMarks == null || nodeIds == null || parentIds == null)
            {
                IT.AJ(graph);
                return;
            }

            // existingIds tells whether a parent id belongs to a node of this graph; a marked
            // group whose parent id is not among them counts as top-level.
            COL existingIds = new COL();
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                existingIds.K(nodeIds.O(nodes.IR));
            }

            TAR groups = new TAR();
            CTL regions = new OOL();
            CTL idToNode = new OOL();
            int counter = 0;
            BXR insetsProvider = graph.IR(HKL.U);
            BXR sizeProvider = graph.IR(HKL.W);
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                idToNode.G(nodeIds.O(node), node);
                if (groupMarks.K(node) && !existingIds.Contains(parentIds.O(node)) && !groups.Contains(node))
                {
                    groups.K(node);
                    // counter gives each region a creation index that GroupOrder uses to break
                    // ties between equal centers.
                    GroupRegion region = new GroupRegion(new GroupOrder(graph, node, counter++));
                    region.RR = 0d;
                    region.XR = 0d;
                    if (insetsProvider != null)
                    {
                        // Insets L and U become the left and right insets, and a WP size value
                        // gives the minimum width through YR.
                        FP insets = DOL.R(insetsProvider.O(node));
                        if (insets != null)
                        {
                            region.XR = insets.L;
                            region.RR = insets.U;
                        }
                    }
                    if (sizeProvider != null)
                    {
                        object size = sizeProvider.O(node);
                        if (size is WP)
                        {
                            region.H = ((WP) size).YR;
                        }
                    }
                    // The insets before spacing is added are saved so placement can subtract
                    // whatever was added to them later.
                    region.OriginalLeftInset = region.XR;
                    region.OriginalRightInset = region.RR;
                    region.RR = region.RR + spacing;
                    region.D = keepOrder;
                    regions.G(node, region);
                }
            }

            VDL hider = new VDL(graph);
            IComparer regionComparer = new ValueComparer(regions);
            // All top-level group nodes are passed to hider.F, and RZR.P is called for each edge
            // listed by hider.XR().
            hider.F(groups);
            for (PXR edges = hider.XR(); edges.Q; edges.P())
            {
                RZR.P(graph, edges.UR);
            }

            // If graph.SA holds at this point, the groups are placed in a row at y = 0 with the
            // tallest height among them. Example: widths 40 and 60 with spacing 10 give x = 0 and
            // x = 50.
            if (graph.SA)
            {
                // only group nodes: place them in a row
                hider.O();
                if (keepOrder)
                {
                    groups.XA(regionComparer);
                }
                double maxHeight = 0d;
                for (IRR it = groups.EA(); it.Q; it.P())
                {
                    maxHeight = Math.Max(maxHeight, graph.ZL(it.IR).V);
                }
                double x = 0d;
                for (IRR it = groups.EA(); it.Q; it.P())
                {
                    JGR layout = graph.ZL(it.IR);
                    layout.T(layout.I, maxHeight);
                    layout.J(x, 0d);
                    x += layout.I + spacing;
                }
                return;
            }

            // The default region's GroupOrder has a null node, which sorts before every group. It
            // takes nodes outside any top-level group, and its D is false whatever keepOrder says.
            VKR defaultRegion = new VKR(new GroupOrder(graph, null, ++counter));
            defaultRegion.D = false;
            defaultRegion.XR = 0d;
            defaultRegion.RR = spacing;
            // During layering the provider under HKL.L is replaced by one that skips top-level
            // groups; the original parentIds is registered again right after IT.AJ.
            UB parentProvider = new ParentIdProvider(parentIds, idToNode, groups);
            graph.ML(HKL.L);
            graph.WL(HKL.L, parentProvider);
            KRR nodeRegions = graph.XL();
            FTL nonEmptyGroups = new COL();
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                object parentId = parentIds.O(node);
                // Walks up the parent ids until one is not a node id of this graph, giving the
                // default region, or names a top-level group, whose region is used and which is
                // then counted as non-empty.
                while (true)
                {
                    if (!existingIds.Contains(parentId))
                    {
                        nodeRegions.D(node, defaultRegion);
                        break;
                    }
                    VAR parent = (VAR) idToNode.K(parentId);
                    if (groups.Contains(parent))
                    {
                        nodeRegions.D(node, (VKR) regions.K(parent));
                        nonEmptyGroups.K(parent);
                        break;
                    }
                    parentId = parentIds.O(parent);
                }
            }

            if (nonEmptyGroups.Count != groups.Count && keepOrder)
            {
                // empty groups give their width to the insets of their neighbors
                groups.XA(regionComparer);
                double pendingSpace = 0d;
                VKR previous = null;
                // Empty groups pass their width plus spacing to a neighbor. Example: with spacing
                // 10, an empty group of width 30 before any non-empty group adds 40 to the next
                // non-empty region's left inset. After a non-empty group, it adds 40 to that
                // region's right inset instead.
                for (IRR it = groups.EA(); it.Q; it.P())
                {
                    VAR group = it.IR;
                    VKR region = (VKR) regions.K(group);
                    if (nonEmptyGroups.Contains(group))
                    {
                        region.XR = region.XR + pendingSpace;
                        pendingSpace = 0d;
                        previous = region;
                    }
                    else
                    {
                        double groupWidth = graph.ZL(group).I;
                        if (previous != null)
                        {
                            previous.RR = previous.RR + groupWidth + spacing;
                        }
                        else
                        {
                            pendingSpace += groupWidth + spacing;
                        }
                    }
                }
            }

            // The provider under BUR.WL is taken out for IT.AJ and registered again afterwards, so
            // the graph ends with the same provider it started with.
            BXR oldRegionProvider = graph.IR(BUR.WL);
            if (oldRegionProvider != null)
            {
                graph.ML(oldRegionProvider);
            }
            graph.WL(BUR.WL, nodeRegions);
            IT.AJ(graph);
            graph.ML(HKL.L);
            graph.WL(HKL.L, parentIds);
            graph.ML(BUR.WL);
            if (oldRegionProvider != null)
            {
                graph.WL(BUR.WL, oldRegionProvider);
            }
            graph.AL(nodeRegions);

            // The bounds are read before hider.O() is called.
            QP bounds = graph.DL();
            hider.O();
            double top = bounds.L;
            double bottom = bounds.L + bounds.S;
            // Without an insets provider the band gets 10 units above and below. With one, top and
            // bottom widen by the largest top inset (R) and bottom inset (S) among groups, and
            // groups without insets add nothing.
            if (insetsProvider == null)
            {
                top -= 10d;
                bottom += 10d;
            }
            else
            {
                for (IRR it = groups.EA(); it.Q; it.P())
                {
                    FP insets = DOL.R(insetsProvider.O(it.IR));
                    if (insets != null)
                    {
                        top = Math.Min(bounds.L - insets.R, top);
                        bottom = Math.Max(bounds.L + bounds.S + insets.S, bottom);
                    }
                }
            }
            double height = bottom - top;
            // The height is then raised to the largest WP.PR value among the groups.
            if (sizeProvider != null)
            {
                for (IRR it = groups.EA(); it.Q; it.P())
                {
                    object size = sizeProvider.O(it.IR);
                    if (size is WP)
                    {
                        double minimumHeight = ((WP) size).PR;
                        if (height < minimumHeight)
                        {
                            height = minimumHeight;
                        }
                    }
                }
            }

            // placed records whether a group has been positioned yet; when nonEmptyGroups.P holds,
            // the default region's right edge serves as the first right edge.
            bool placed = false;
            double lastRight = double.NaN;
            double maxRight = double.MinValue;
            if (nonEmptyGroups.P)
            {
                placed = true;
                lastRight = maxRight = defaultRegion.LR + defaultRegion.UR;
            }
            for (IRR it = groups.EA(); it.Q; it.P())
            {
                VAR group = it.IR;
                VKR region = (VKR) regions.K(group);
                JGR layout = graph.KL(group);
                // A negative IR means the layering gave this region no index. With keepOrder and a
                // group already placed, the group goes right after lastRight; otherwise it waits
                // for the later steps.
                if (region.IR < 0)
                {
                    if (placed && keepOrder)
                    {
                        layout.T(layout.I, height);
                        layout.J(lastRight + spacing, top);
                        lastRight = layout.W + layout.I;
                    }
                }
                else
                {
                    // Amounts added to the insets after construction are removed from the region's
                    // extent. Example: a region at LR 100 with UR 200 whose insets grew from 0 and
                    // 0 to 40 and 10 gives a group 150 wide at x 140.
                    double leftExtra = 0d;
                    double rightExtra = 0d;
                    if (region is GroupRegion)
                    {
                        GroupRegion groupRegion = (GroupRegion) region;
                        leftExtra = region.XR - groupRegion.OriginalLeftInset;
                        rightExtra = region.RR - groupRegion.OriginalRightInset;
                    }
                    layout.T(region.UR - (leftExtra + rightExtra), height);
                    layout.J(region.LR + leftExtra, top);
                    lastRight = layout.W + layout.I;
                    maxRight = Math.Max(lastRight, maxRight);
                    // The first group placed through its region under keepOrder also places the
                    // groups listed before it. Each goes its width plus spacing further left of
                    // the one after it.
                    if (!placed && keepOrder)
                    {
                        // place the preceding unlayered groups to the left
                        IRR back = groups.EA();
                        while (back.Q && back.AR != group)
                        {
                            back.P();
                        }
                        back.H();
                        double left = layout.W;
                        while (back.Q)
                        {
                            JGR previousLayout = graph.KL(back.IR);
                            previousLayout.T(previousLayout.I, height);
                            previousLayout.J(left - previousLayout.I - spacing, top);
                            left -= previousLayout.I + spacing;
                            back.H();
                        }
                    }
                    placed = true;
                }
            }

            // Without keepOrder, groups whose region has no index are appended right of the
            // rightmost placed group, in list order.
            if (!keepOrder)
            {
                for (IRR it = groups.EA(); it.Q; it.P())
                {
                    VAR group = it.IR;
                    VKR region = (VKR) regions.K(group);
                    if (region.IR < 0)
                    {
                        JGR layout = graph.KL(group);
                        layout.T(layout.I, height);
                        layout.J(maxRight + spacing, top);
                        maxRight = layout.W + layout.I;
                    }
                }
            }
        }

        private sealed class ValueComparer : IComparer
        {
            private readonly CTL values;

            public ValueComparer(CTL values)
            {
                this.values = values;
            }

            /// <summary>
            /// Compares two keys by the IComparable values they map to in values; with regions,
            /// this means the VKR comparison decides.
            /// </summary>
            public int Compare(object o1, object o2)
            {
                IComparable d1 = (IComparable) values.K(o1);
                IComparable d2 = (IComparable) values.K(o2);
                return d1.CompareTo(d2);
            }
        }

        private sealed class ParentIdProvider : UB
        {
            private readonly BXR parentIds;
            private readonly CTL idToNode;
            private readonly TAR groups;

            public ParentIdProvider(BXR parentIds, CTL idToNode, TAR groups)
            {
                this.parentIds = parentIds;
                this.idToNode = idToNode;
                this.groups = groups;
            }

            /// <summary>
            /// For a node whose parent is a top-level group, reports that group's own parent id, so
            /// layering sees the content as if the group level were absent; other nodes keep their
            /// parent id.
            /// </summary>
            public override object O(object node)
            {
                object parentId = parentIds.O(node);
                object parent = idToNode.K(parentId);
                if (groups.Contains(parent))
                {
                    return parentIds.O(parent);
                }
                return parentId;
            }
        }

        /// <summary>
        /// Keeps the insets as they were before spacing and empty-group space were added, for the
        /// subtraction during placement.
        /// </summary>
        private class GroupRegion : VKR
        {
            internal double OriginalLeftInset;
            internal double OriginalRightInset;

            public GroupRegion(IComparable item) : base(item)
            {
            }
        }

        private class GroupOrder : IComparable
        {
            private readonly JCR graph;
            private readonly VAR node;
            private int index;

            public GroupOrder(JCR graph, VAR node, int index)
            {
                this.graph = graph;
                this.node = node;
                this.index = index;
            }

            /// <summary>
            /// A null node sorts before all groups and ties with another null-node order. Otherwise
            /// horizontal centers are compared with MWR.J, and the creation index decides when that
            /// returns 0. Example: x 0 with width 40 has center 20, ahead of x 30 with width 10 and
            /// center 35.
            /// </summary>
            public virtual int CompareTo(object o)
            {
                GroupOrder other = (GroupOrder) o;
                if (node == null)
                {
                    if (o == this || other.node == null)
                    {
                        return 0;
                    }
                    return -1;
                }
                if (other.node == null)
                {
                    return 1;
                }
                JGR layout = graph.ZL(node);
                JGR otherLayout = graph.ZL(other.node);
                double center = layout.W + layout.I * 0.5;
                double otherCenter = otherLayout.W + otherLayout.I * 0.5;
                int result = MWR.J(center, otherCenter);
                if (result != 0)
                {
                    return result;
                }
                return MWR.J(index, other.index);
            }
        }
    }
}
