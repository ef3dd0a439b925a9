/// <summary>
/// Configures an organic layouter for grouped graphs. Handle registers one GroupingContext whose
/// setup stage runs before the iterations, whose size stage runs during them and whose cleanup
/// stage runs at the end, and adds two weighted force models for parent attraction and
/// group-to-child vectors. The setup stage builds a GroupingSupport and a node order that the size
/// stage and GroupRepulsionForce read through the shared context. It also marks group nodes fixed
/// and links each nested node to its parent's view through SetNextView. ParentSpringForce follows
/// those links, and NodeRepulsionForce and EdgeSpringForce use them to skip pairs where one node
/// contains the other. The spacing step properties cast the cores held by edgeSpacing and
/// nodeSpacing to the force types and read or write their exponents.
/// </summary>
internal class GroupAwareStyle : ScaledLayoutBase {
    public override void Handle(OrganicLayouter layouter) {
        base.Handle(layouter);
        // Set after base.Handle, so this style's value replaces whatever the base handler chose.
        layouter.HideGroupsStageEnabled = false;
        // One context per Handle call: its stages and forces share the Grouping and NodeOrder
        // fields, so they must all come from the same instance.
        GroupAwareStyle.GroupingContext grouping = new GroupAwareStyle.GroupingContext();
        // The setup stage has to run before the size stage and GroupRepulsionForce, which do
        // nothing while Grouping is null.
        layouter.AddPreStage(grouping.SetupStageProvider);
        layouter.AddIterationStage(grouping.SizeStageProvider);
        // Disposes the GroupingSupport built by the setup stage and clears the reference once the
        // run ends.
        layouter.AddFinalStage(grouping.CreateCleanupStage());
        // Computed once and shared by both weighted force models below.
        double scale = ComputeScaledValue();
        layouter.AddForceModel(new WeightedCalculator(grouping.ParentSpringForceProvider, WeightedCalculator.DefaultTimeModel, 0d, 200d, scale));
        layouter.AddForceModel(new WeightedCalculator(grouping.RepulsionForceProvider, WeightedCalculator.DefaultTimeModel, 0d, 200d, scale));
    }
    /// <summary>
    /// NodeSpacingSteps casts nodeSpacing.Core to EdgeSpringForce, the type returned here.
    /// </summary>
    internal override IPathCalculator CreateNodeSettings() {
        return new GroupAwareStyle.EdgeSpringForce();
    }
    internal override IPathCalculator CreateEdgeSettings() {
        return new GroupAwareStyle.NodeRepulsionForce();
    }
    public override int EdgeSpacingSteps {
        get {
            // The cast throws InvalidCastException if edgeSpacing.Core holds any type other than
            // NodeRepulsionForce.
            return ((GroupAwareStyle.NodeRepulsionForce)edgeSpacing.Core).Exponent;
        }
        set {
            ((GroupAwareStyle.NodeRepulsionForce)edgeSpacing.Core).Exponent = value;
        }
    }
    public override int NodeSpacingSteps {
        get {
            return ((GroupAwareStyle.EdgeSpringForce)nodeSpacing.Core).Exponent;
        }
        set {
            ((GroupAwareStyle.EdgeSpringForce)nodeSpacing.Core).Exponent = value;
        }
    }
    public GroupAwareStyle() {
    }
    /// <summary>
    /// Shared state for one layout run. The setup stage fills Grouping and NodeOrder, the size
    /// stage and GroupRepulsionForce read them, and the cleanup stage disposes Grouping; each stage
    /// that needs them holds this instance as its owner.
    /// </summary>
    internal sealed class GroupingContext {
        /// <summary>
        /// Null before setup, for ungrouped graphs and after cleanup; every reader treats null as
        /// no grouping.
        /// </summary>
        internal zaldaNia.Layout.Grouping.GroupingSupport Grouping;
        /// <summary>
        /// All descendants of the grouping root, set only when the graph is grouped; the size and
        /// setup stages walk it backwards.
        /// </summary>
        internal zaldaNia.Algorithms.NodeList NodeOrder;
        internal ILayerAssigner sizeStage;
        internal ILayerAssigner setupStage;
        internal IPathCalculator repulsionForce;
        internal IPathCalculator parentSpringForce;
        public GroupingContext() {
            sizeStage = new GroupAwareStyle.GroupingContext.GroupSizeStage(this);
            setupStage = new GroupAwareStyle.GroupingContext.GroupSetupStage(this);
            repulsionForce = new GroupAwareStyle.GroupingContext.GroupRepulsionForce(this);
            // ParentSpringForce gets no owner because it follows NextView links rather than
            // Grouping.
            parentSpringForce = new GroupAwareStyle.GroupingContext.ParentSpringForce();
        }
        public ILayerAssigner SizeStageProvider {
            get {
                return sizeStage;
            }
        }
        public ILayerAssigner SetupStageProvider {
            get {
                return setupStage;
            }
        }
        public IPathCalculator ParentSpringForceProvider {
            get {
                return parentSpringForce;
            }
        }
        public IPathCalculator RepulsionForceProvider {
            get {
                return repulsionForce;
            }
        }
        /// <summary>
        /// Each call returns a new cleanup stage bound to this context, whereas the other providers
        /// return the instances made in the constructor.
        /// </summary>
        public ILayerAssigner CreateCleanupStage() {
            return new GroupAwareStyle.GroupingContext.GroupCleanupStage(this);
        }
        private sealed class GroupCleanupStage : ILayerAssigner {
            public GroupCleanupStage(GroupAwareStyle.GroupingContext owner) {
                this.owner = owner;
            }
            public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state) {
                // The null check makes cleanup do nothing for an ungrouped graph or when called a
                // second time.
                if (owner.Grouping != null) {
                    owner.Grouping.Dispose();
                    owner.Grouping = null;
                }
            }
            private readonly GroupAwareStyle.GroupingContext owner;
        }
        internal sealed class GroupRepulsionForce : IPathCalculator {
            /// <summary>
            /// Acts only on a group node: for each child it calls target.SetBounds with a vector
            /// pointing from the group toward that child. Other nodes, and every node while
            /// Grouping is null, get target back untouched.
            /// </summary>
            public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target) {
                zaldaNia.Layout.Grouping.GroupingSupport support = owner.Grouping;
                zaldaNia.Algorithms.Node node = view.GetNode();
                if (support != null && support.IsGroupNode(node)) {
                    ISegmentMetrics position = view.GetTarget();
                    ILayoutGraphView graphView = context.GetGraphInterface();
                    double radius = view.GetRadius();
                    for (zaldaNia.Algorithms.ListCell cell = support.GetChildren(node).FirstCell; cell != null; cell = cell.Succ()) {
                        zaldaNia.Algorithms.Node child = (zaldaNia.Algorithms.Node)cell.Info;
                        ISegmentMetrics childPosition = graphView.GetNodeView(child).GetTarget();
                        double dx = childPosition.X() - position.X();
                        double dy = childPosition.Y() - position.Y();
                        double dz = childPosition.Z() - position.Z();
                        double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                        // Children within 0.001 of the group's position are skipped, since they
                        // give no usable direction.
                        if (!(distance < 0.001)) {
                            // The exponent is set to 1, so the factor is 1/radius and the vector's
                            // length is distance/radius: a child 100 away from a group of radius
                            // 50 gives length 2.
                            int exponent = 1;
                            // A zero radius becomes 0.001 to avoid dividing by zero, and the new
                            // value holds for the remaining children.
                            if (radius == 0d) {
                                radius = 0.001;
                            }
                            double factor;
                            switch (exponent) {
                            case 2:
                                factor = distance / (radius * radius);
                                break;
                            case 1:
                                factor = 1d / radius;
                                break;
                            default:
                                factor = MathHelper.Power(distance / radius, exponent) / distance;
                                break;
                            }
                            target.SetBounds(dx * factor, dy * factor, dz * factor);
                        }
                    }
                }
                return target;
            }
            internal GroupRepulsionForce(GroupAwareStyle.GroupingContext owner) {
                this.owner = owner;
            }
            private readonly GroupAwareStyle.GroupingContext owner;
        }
        internal sealed class GroupSizeStage : ILayerAssigner {
            /// <summary>
            /// On each call, refits the radius of every unselected group to the box around its
            /// children, then blends 40% of the old radius with 60% of the fitted one.
            /// </summary>
            public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state) {
                zaldaNia.Layout.Grouping.GroupingSupport support = owner.Grouping;
                if (support != null) {
                    // Walking backwards resizes a nested group that is listed after its parent
                    // first, so the parent sees the nested group's new radius in the same pass.
                    for (zaldaNia.Algorithms.ListCell cell = owner.NodeOrder.LastCell; cell != null; cell = cell.Pred()) {
                        zaldaNia.Algorithms.Node group = (zaldaNia.Algorithms.Node)cell.Info;
                        if (support.IsGroupNode(group) && !state.GetNodeView(group).IsSelected()) {
                            zaldaNia.Algorithms.NodeList children = support.GetChildren(group);
                            // The box starts inverted, and each child widens it by its own radius
                            // on every axis.
                            double minX = double.MaxValue;
                            double minY = double.MaxValue;
                            double minZ = double.MaxValue;
                            double maxX = double.MinValue;
                            double maxY = double.MinValue;
                            double maxZ = double.MinValue;
                            double radius;
                            for (zaldaNia.Algorithms.ListCell childCell = children.FirstCell; childCell != null; childCell = childCell.Succ()) {
                                zaldaNia.Algorithms.Node child = (zaldaNia.Algorithms.Node)childCell.Info;
                                INodeView childView = state.GetNodeView(child);
                                double x = childView.GetX();
                                double y = childView.GetY();
                                double z = childView.GetZ();
                                double childRadius = childView.GetRadius();
                                minX = System.Math.Min(minX, x - childRadius);
                                maxX = System.Math.Max(maxX, x + childRadius);
                                minY = System.Math.Min(minY, y - childRadius);
                                maxY = System.Math.Max(maxY, y + childRadius);
                                minZ = System.Math.Min(minZ, z - childRadius);
                                maxZ = System.Math.Max(maxZ, z + childRadius);
                            }
                            OrganicLayoutState.NodeData data = state.GetNodeData(group);
                            // Half of the largest box side, with a floor of 50. A group with no
                            // children keeps the inverted box, whose extent overflows to negative
                            // infinity, so it gets 50.
                            radius = (maxX - minX) / 2d;
                            radius = System.Math.Max(radius, (maxY - minY) / 2d);
                            radius = System.Math.Max(radius, (maxZ - minZ) / 2d);
                            radius = System.Math.Max(50d, radius);
                            // Example: an old radius of 100 and a fitted radius of 150 give
                            // 0.4·100 + 0.6·150 = 130, so the radius moves toward the fit over
                            // several iterations.
                            data.SetRadius(data.GetRadius() * 0.4 + radius * 0.6);
                        }
                    }
                }
            }
            internal GroupSizeStage(GroupAwareStyle.GroupingContext owner) {
                this.owner = owner;
            }
            private readonly GroupAwareStyle.GroupingContext owner;
        }
        internal sealed class GroupSetupStage : ILayerAssigner {
            /// <summary>
            /// Runs before the iterations. It builds the grouping data, marks groups fixed, links
            /// nested nodes to their parent views, and gives each unselected group a starting mass
            /// and radius from its children.
            /// </summary>
            public void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state) {
                // Clearing both fields first drops any state left by an earlier run. An ungrouped
                // graph then leaves them null, and the grouped stages and forces do nothing.
                owner.Grouping = null;
                owner.NodeOrder = null;
                zaldaNia.Layout.LayoutGraph graph = state.GetLayoutGraph();
                if (!zaldaNia.Layout.Grouping.GroupingSupport.IsGrouped(graph)) {
                    return;
                }
                zaldaNia.Layout.Grouping.GroupingSupport support = new zaldaNia.Layout.Grouping.GroupingSupport(graph);
                owner.Grouping = support;
                zaldaNia.Algorithms.INodeCursor cursor = graph.GetNodeCursor();
                zaldaNia.Algorithms.Node node;
                OrganicLayoutState.NodeData data;
                while (cursor.Ok) {
                    node = cursor.Node;
                    data = state.GetNodeData(node);
                    if (support.IsGroupNode(node)) {
                        // The repulsion and spring forces walk NextView chains only when a fixed
                        // node could be the ancestor, so group nodes must be fixed here.
                        data.SetFixed(true);
                    }
                    // Only nodes inside a group get a NextView here; top-level nodes keep whatever
                    // NextView they had. ParentSpringForce and the ancestor walks in the other
                    // forces follow these links.
                    if (support.GetParent(node) != support.Root) {
                        data.SetNextView(state.GetNodeView(support.GetParent(node)));
                    }
                    cursor.Next();
                }
                owner.NodeOrder = support.GetDescendants(support.Root);
                // The mean of the data width and height, used below as the base spacing for the
                // mass.
                double spacing = context.GetDataHeight() * 0.5 + context.GetDataWidth() * 0.5;
                for (zaldaNia.Algorithms.ListCell cell = owner.NodeOrder.LastCell; cell != null; cell = cell.Pred()) {
                    zaldaNia.Algorithms.Node group = (zaldaNia.Algorithms.Node)cell.Info;
                    if (support.IsGroupNode(group) && !state.GetNodeView(group).IsSelected()) {
                        double squaredSum = 0d;
                        zaldaNia.Algorithms.NodeList children = support.GetChildren(group);
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        zaldaNia.Algorithms.ListCell childCell;
                        zaldaNia.Algorithms.Node child;
                        double childSize, x, y, z, childRadius;
                        for (childCell = children.FirstCell; childCell != null; childCell = childCell.Succ()) {
                            child = (zaldaNia.Algorithms.Node)childCell.Info;
                            INodeView childView = state.GetNodeView(child);
                            childSize = childView.GetRadius();
                            // Each child adds three times its squared radius.
                            squaredSum += childSize * childSize * 3d;
                            x = childView.GetX();
                            y = childView.GetY();
                            z = childView.GetZ();
                            childRadius = childView.GetRadius();
                            minX = System.Math.Min(minX, x - childRadius);
                            maxX = System.Math.Max(maxX, x + childRadius);
                            minY = System.Math.Min(minY, y - childRadius);
                            maxY = System.Math.Max(maxY, y + childRadius);
                            minZ = System.Math.Min(minZ, z - childRadius);
                            maxZ = System.Math.Max(maxZ, z + childRadius);
                        }
                        // Example: three children of radius 10 with spacing 20 give squaredSum 900
                        // and cellSize sqrt(900/4) + 18 = 33. The mass is then sqrt(33·33·3)·0.5 +
                        // 20 ≈ 48.6 and is stored as about 43.7. With no children, the stored mass
                        // is 0.9 times spacing.
                        double cellSize = System.Math.Sqrt(squaredSum / (children.Count + 1)) + spacing * 0.9;
                        double mass = System.Math.Sqrt(cellSize * cellSize * children.Count) * 0.5 + spacing;
                        OrganicLayoutState.NodeData data2 = state.GetNodeData(group);
                        data2.SetMass(mass * 0.9);
                        double radius = (maxX - minX) / 2d;
                        radius = System.Math.Max(radius, (maxY - minY) / 2d);
                        radius = System.Math.Max(radius, (maxZ - minZ) / 2d);
                        radius = System.Math.Max(50d, radius);
                        // The same fit as in GroupSizeStage, but stored directly rather than
                        // blended with the current radius.
                        data2.SetRadius(radius);
                    }
                }
            }
            internal GroupSetupStage(GroupAwareStyle.GroupingContext owner) {
                this.owner = owner;
            }
            private readonly GroupAwareStyle.GroupingContext owner;
        }
        /// <summary>
        /// Pulls a node toward its parent group once it is farther than half the parent's GetMass
        /// value. Inside that distance no force is added.
        /// </summary>
        internal sealed class ParentSpringForce : IPathCalculator {
            /// <summary>
            /// The parent is the view's NextView, set by the setup stage; nothing is applied when
            /// there is none or when the parent is selected.
            /// </summary>
            public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target) {
                INodeView parent = view.GetNextView();
                if (parent != null && !parent.IsSelected()) {
                    ISegmentMetrics position = view.GetTarget();
                    ISegmentMetrics parentPosition = parent.GetTarget();
                    double dx = parentPosition.X() - position.X();
                    double dy = parentPosition.Y() - position.Y();
                    double dz = parentPosition.Z() - position.Z();
                    double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    // Half the parent's mass serves as the rest length: with mass 100 and distance
                    // 80, the stretch is 30.
                    double stretch = distance - parent.GetMass() * 0.5;
                    // When GetMass is not negative, passing this check means distance is at least
                    // 0.001, so dividing by distance below is defined.
                    if (stretch < 0.001) {
                        return target;
                    }
                    double rest = parent.GetMass() * 0.5;
                    // The exponent is set to 1, so the factor is stretch/(rest·distance) and the
                    // pull has length stretch/rest, which is 30/50 = 0.6 in the example above.
                    int exponent = 1;
                    if (rest == 0d) {
                        rest = 0.001;
                    }
                    double factor;
                    switch (exponent) {
                    case 2:
                        factor = stretch * stretch / (rest * rest * distance);
                        break;
                    case 1:
                        factor = stretch / (rest * distance);
                        break;
                    default:
                        factor = MathHelper.Power(stretch / rest, exponent) / distance;
                        break;
                    }
                    // When GetRadius is larger than GetMass the pull is made stronger by the square
                    // root of their ratio. For example, a ratio of 4 doubles it.
                    if (parent.GetRadius() > parent.GetMass()) {
                        factor *= System.Math.Sqrt(parent.GetRadius() / parent.GetMass());
                    }
                    target.SetPosition(dx * factor, dy * factor, dz * factor);
                }
                return target;
            }
            public ParentSpringForce() {
            }
        }
    }
    /// <summary>
    /// Pushes a node away from every other unselected node in the graph, except where one node is a
    /// NextView ancestor of the other; each call visits all nodes.
    /// </summary>
    internal sealed class NodeRepulsionForce : IPathCalculator {
        public int Exponent {
            get {
                return exponent;
            }
            set {
                exponent = value;
            }
        }
        public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target) {
            zaldaNia.Algorithms.Node node = view.GetNode();
            ISegmentMetrics position = view.GetTarget();
            ILayoutGraphView graphView = context.GetGraphInterface();
            double radius = view.GetRadius();
            zaldaNia.Algorithms.INodeCursor cursor = graphView.GetLayoutGraph().GetNodeCursor();
            while (cursor.Ok) {
                zaldaNia.Algorithms.Node other = cursor.Node;
                if (other != node) {
                    INodeView otherView = graphView.GetNodeView(other);
                    if (!otherView.IsSelected()) {
                        ISegmentMetrics otherPosition;
                        double dx, dy, dz, distance, otherRadius, gap, spacing, factor;
                        // A NextView chain is walked only in a direction where the possible
                        // ancestor is fixed, which matches the setup stage fixing groups and
                        // linking children to them. Two unfixed nodes are never treated as nested.
                        bool nested = false;
                        if (view.IsFixed()) {
                            for (INodeView ancestor = otherView.GetNextView(); ancestor != null && !nested; ancestor = ancestor.GetNextView()) {
                                nested = ancestor == view;
                            }
                            if (!nested && otherView.IsFixed()) {
                                for (INodeView ancestor = view.GetNextView(); ancestor != null && !nested; ancestor = ancestor.GetNextView()) {
                                    nested = ancestor == otherView;
                                }
                            }
                        } else if (otherView.IsFixed()) {
                            for (INodeView ancestor = view.GetNextView(); ancestor != null && !nested; ancestor = ancestor.GetNextView()) {
                                nested = ancestor == otherView;
                            }
                        }
                        // Nested pairs get no repulsion, so a group does not push away its own
                        // contents.
                        if (!nested) {
                            otherPosition = otherView.GetTarget();
                            // The vector points from the other node to this one, so the result
                            // pushes them apart.
                            dx = position.X() - otherPosition.X();
                            dy = position.Y() - otherPosition.Y();
                            dz = position.Z() - otherPosition.Z();
                            distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                            // Coincident nodes are skipped because they have no direction.
                            if (distance != 0d) {
                                otherRadius = otherView.GetRadius();
                                // The gap between the two circles is clamped to 0.001, so
                                // overlapping nodes get the strongest push instead of a zero or
                                // negative divisor.
                                gap = System.Math.Max(distance - (radius + otherRadius), 0.001);
                                spacing = context.GetDataWidth();
                                // The vector's length is (spacing/gap)^exponent. With the default
                                // exponent 2, spacing 20, distance 100 and radii of 30 and 30, the
                                // gap is 40 and the length is (20/40)² = 0.25.
                                switch (exponent) {
                                case 2:
                                    factor = spacing * spacing / (gap * gap * distance);
                                    break;
                                case 1:
                                    factor = spacing / (gap * distance);
                                    break;
                                default:
                                    factor = MathHelper.Power(spacing / gap, exponent) / distance;
                                    break;
                                }
                                target.SetBounds(dx * factor, dy * factor, dz * factor);
                            }
                        }
                    }
                }
                cursor.Next();
            }
            return target;
        }
        /// <summary>
        /// Set through Exponent, which EdgeSpacingSteps uses.
        /// </summary>
        private int exponent = 2;
        public NodeRepulsionForce() {
        }
    }
    /// <summary>
    /// Pulls a node toward each neighbour along its edges, scaled by the edge's preferred length.
    /// Self-loops are skipped, and so are cross edges where one end is a NextView ancestor of the
    /// other.
    /// </summary>
    internal sealed class EdgeSpringForce : IPathCalculator {
        public int Exponent {
            get {
                return exponent;
            }
            set {
                exponent = value;
            }
        }
        public int CrossEdgeExponent {
            get {
                return crossEdgeExponent;
            }
            set {
                crossEdgeExponent = value;
            }
        }
        public double TreeEdgeFactor {
            get {
                return treeEdgeFactor;
            }
            set {
                treeEdgeFactor = value;
            }
        }
        public ISegmentMetrics CalculatePath(INodeView view, OrganicLayoutContext context, ILayoutTarget target) {
            zaldaNia.Algorithms.Node node = view.GetNode();
            ISegmentMetrics position = view.GetTarget();
            INodeView parent = view.GetNextView();
            // Reset first, because one vector per edge is then passed to target.
            target.Reset();
            zaldaNia.Algorithms.IEdgeCursor cursor = node.GetEdgeCursor();
            while (cursor.Ok) {
                zaldaNia.Algorithms.Edge edge = cursor.Edge;
                zaldaNia.Algorithms.Node opposite = edge.Opposite(node);
                // A self-loop has the node as its own opposite and is skipped.
                if (opposite != node) {
                    ILayoutGraphView graphView = context.GetGraphInterface();
                    INodeView otherView = graphView.GetNodeView(opposite);
                    double length = graphView.GetEdgeView(edge).GetPreferredLength();
                    int edgeExponent = exponent;
                    INodeView otherParent = otherView.GetNextView();
                    double dx, dy, dz, distance, factor;
                    bool nested = false;
                    // Neighbours with different NextView parents form cross edges. For these, the
                    // preferred length is multiplied by treeEdgeFactor and crossEdgeExponent is
                    // used. The ancestor check applies only to cross edges, and only when one end
                    // is fixed.
                    if (parent != otherParent) {
                        length *= treeEdgeFactor;
                        edgeExponent = crossEdgeExponent;
                        if (view.IsFixed() || otherView.IsFixed()) {
                            for (INodeView ancestor = otherView.GetNextView(); ancestor != null && !nested; ancestor = ancestor.GetNextView()) {
                                nested = ancestor == view;
                            }
                            // Starting at parent walks this node's ancestors, to see whether the
                            // neighbour contains this node.
                            for (INodeView ancestor = parent; ancestor != null && !nested; ancestor = ancestor.GetNextView()) {
                                nested = ancestor == otherView;
                            }
                        }
                    }
                    if (!nested) {
                        ISegmentMetrics otherPosition = otherView.GetTarget();
                        dx = otherPosition.X() - position.X();
                        dy = otherPosition.Y() - position.Y();
                        dz = otherPosition.Z() - position.Z();
                        distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                        if (!(distance < 0.001)) {
                            if (length == 0d) {
                                length = 0.001;
                            }
                            // The vector's length is (distance/length)^exponent: with a preferred
                            // length of 50 and a distance of 100, exponent 1 gives 2 and exponent
                            // 2 gives 4.
                            switch (edgeExponent) {
                            case 2:
                                factor = distance / (length * length);
                                break;
                            case 1:
                                factor = 1d / length;
                                break;
                            default:
                                factor = MathHelper.Power(distance / length, exponent) / distance;
                                break;
                            }
                            target.SetBounds(dx * factor, dy * factor, dz * factor);
                        }
                    }
                }
                cursor.Next();
            }
            return target;
        }
        /// <summary>
        /// By default, both edge kinds use linear springs and cross edges keep their preferred
        /// length unscaled.
        /// </summary>
        private int exponent = 1;
        private int crossEdgeExponent = 1;
        private double treeEdgeFactor = 1d;
        public EdgeSpringForce() {
        }
    }
}
