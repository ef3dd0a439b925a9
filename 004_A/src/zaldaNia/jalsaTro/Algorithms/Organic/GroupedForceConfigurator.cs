/*
 * Sets up a force layout for nested groups, with two extra forces. One pulls each member towards
 * its parent group, and the other pulls each group towards its members. A step handler blends each
 * group's radius towards the extent of its members, and a cleanup handler disposes the shared
 * grouping. The handlers and the member force all read one GroupingData instance, so they act only
 * while its grouping is non-null. Repulsion skips pairs where one node is a group containing the
 * other, and edge attraction skips edges between a group and a member nested in it.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms.Organic
{
    /// <summary>
    /// Configures the forces for graphs with nested group nodes: members are kept
    /// inside their groups, groups are drawn towards their members and group radii
    /// follow the extent of their members.
    /// </summary>
    internal sealed class GroupedForceConfigurator : ForceConfigurator
    {
        public override void Configure(ForceLayoutCore core)
        {
            // The base setup runs first, so the default-force switch and the handlers and forces
            // added below come after whatever it installs.
            base.Configure(core);
            core.UseDefaultForces = false;
            GroupingData data = new GroupingData();
            core.AddStructureHandler(data.Builder);
            core.AddStepHandler(data.RadiusUpdater);
            core.AddCleanupHandler(data.GroupingReset);
            // Both extra forces are wrapped with the same BoundedForce arguments, so they are
            // shaped alike.
            core.AddForce(new BoundedForce(new ParentContainmentForce(), BoundedForce.Default, 0d, 200d));
            core.AddForce(new BoundedForce(data.MemberAttraction, BoundedForce.Default, 0d, 200d));
        }

        internal override IForce CreateAttractionForce()
        {
            return new EdgeAttractionForce();
        }

        internal override IForce CreateRepulsionForce()
        {
            return new RepulsionForce();
        }

        public override int RepulsionExponent
        {
            // The cast throws InvalidCastException if the provider's current force is not a
            // RepulsionForce; the attraction exponent below depends on an EdgeAttractionForce in
            // the same way.
            get { return ((RepulsionForce) RepulsionProvider.Get()).Exponent; }
            set { ((RepulsionForce) RepulsionProvider.Get()).Exponent = value; }
        }

        public override int AttractionExponent
        {
            get { return ((EdgeAttractionForce) AttractionProvider.Get()).Exponent; }
            set { ((EdgeAttractionForce) AttractionProvider.Get()).Exponent = value; }
        }

        public GroupedForceConfigurator()
        {
        }

        // Returns whether ancestor is one of the parents of state, walking up the nesting.
        private static bool IsAncestor(NodeState ancestor, NodeState state)
        {
            // The walk starts at the parent, so a node is never its own ancestor, and it ends at
            // the first null parent.
            for (NodeState parent = state.GetParent(); parent != null; parent = parent.GetParent())
            {
                if (ReferenceEquals(parent, ancestor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One instance is created per Configure call and shared by every handler and force it
        /// hands out, so they all see the same grouping and list of group nodes.
        /// </summary>
        internal sealed class GroupingData
        {
            internal Grouping grouping;
            internal NodeList groupNodes;
            internal IStepHandler radiusUpdater;
            internal IStepHandler builder;
            internal IForce memberAttraction;

            public GroupingData()
            {
                radiusUpdater = new GroupRadiusUpdater(this);
                builder = new GroupingBuilder(this);
                memberAttraction = new MemberAttractionForce(this);
            }

            public IStepHandler RadiusUpdater
            {
                get { return radiusUpdater; }
            }

            public IStepHandler Builder
            {
                get { return builder; }
            }

            public IForce MemberAttraction
            {
                get { return memberAttraction; }
            }

            /// <summary>
            /// Each read builds a new handler, but all of them reset the same shared data.
            /// </summary>
            public IStepHandler GroupingReset
            {
                get { return new GroupingResetHandler(this); }
            }

            private sealed class GroupingResetHandler : IStepHandler
            {
                private readonly GroupingData data;

                public GroupingResetHandler(GroupingData data)
                {
                    this.data = data;
                }

                public void Handle(ForceContext context, StateGraph states)
                {
                    // After disposal the field is set to null so the radius updater and member
                    // force stop acting until a grouping is assigned again.
                    if (data.grouping != null)
                    {
                        data.grouping.Dispose();
                        data.grouping = null;
                    }
                }
            }

            internal sealed class MemberAttractionForce : IForce
            {
                private readonly GroupingData data;

                /// <summary>
                /// Pulls a group node towards each of its children and leaves non-group nodes
                /// unchanged. With exponent fixed at 1 the factor is 1/radius, so each child adds
                /// its offset divided by the group radius. For example, a child 100 units away
                /// along x with a radius of 50 adds (2, 0, 0).
                /// </summary>
                public Vector3D Apply(NodeState state, ForceContext context, MutableVector3D force)
                {
                    Grouping grouping = data.grouping;
                    Node node = state.GetNode();
                    if (grouping != null && grouping.IsGroupNode(node))
                    {
                        Vector3D position = state.GetPosition();
                        NodeStateMap states = context.GetStates();
                        double radius = state.GetRadius();
                        for (ListCell cell = ((YList) grouping.GetChildren(node)).FirstCell; cell != null; cell = cell.Succ())
                        {
                            Node child = (Node) cell.Info;
                            NodeState childState = states.Get(child);
                            Vector3D childPosition = childState.GetPosition();
                            double dx = childPosition.GetX() - position.GetX();
                            double dy = childPosition.GetY() - position.GetY();
                            double dz = childPosition.GetZ() - position.GetZ();
                            double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                            // Children almost on the group's centre are skipped, which avoids
                            // dividing by a zero distance in the general-exponent case.
                            if (distance < 0.001)
                            {
                                continue;
                            }
                            int exponent = 1;
                            if (radius == 0d)
                            {
                                // A zero radius is replaced by 0.001 so the factor stays finite;
                                // this also changes the radius used for the remaining children.
                                radius = 0.001;
                            }
                            double factor;
                            switch (exponent)
                            {
                                case 2:
                                    factor = distance / (radius * radius);
                                    break;
                                case 1:
                                    factor = 1d / radius;
                                    break;
                                default:
                                    factor = FastMath.Pow(distance / radius, exponent) / distance;
                                    break;
                            }
                            force.Add(dx * factor, dy * factor, dz * factor);
                        }
                    }
                    return force;
                }

                internal MemberAttractionForce(GroupingData data)
                {
                    this.data = data;
                }
            }

            internal sealed class GroupRadiusUpdater : IStepHandler
            {
                private readonly GroupingData data;

                /// <summary>
                /// For each non-fixed group, takes the bounding box of its children with each child
                /// grown by its own radius. Half the largest side, but at least 50, becomes the
                /// target. The stored radius then moves 60% of the way to that target on each step.
                /// </summary>
                public void Handle(ForceContext context, StateGraph states)
                {
                    Grouping grouping = data.grouping;
                    if (grouping == null)
                    {
                        return;
                    }
                    for (ListCell cell = data.groupNodes.Head; cell != null; cell = cell.NextCell())
                    {
                        Node node = (Node) cell.Info;
                        if (!grouping.IsGroupNode(node) || states.Get(node).IsFixed())
                        {
                            continue;
                        }
                        NodeList children = grouping.GetChildren(node);
                        // The extremes start at opposite limits so the first child sets them. A
                        // group with no children leaves them there, its half extent becomes
                        // negative infinity, and the floor of 50 replaces it.
                        double minX = double.MaxValue;
                        double minY = double.MaxValue;
                        double minZ = double.MaxValue;
                        double maxX = double.MinValue;
                        double maxY = double.MinValue;
                        double maxZ = double.MinValue;
                        for (ListCell childCell = ((YList) children).FirstCell; childCell != null; childCell = childCell.Succ())
                        {
                            Node child = (Node) childCell.Info;
                            NodeState childState = states.Get(child);
                            double x = childState.GetX();
                            double y = childState.GetY();
                            double z = childState.GetZ();
                            double childRadius = childState.GetRadius();
                            minX = Math.Min(minX, x - childRadius);
                            maxX = Math.Max(maxX, x + childRadius);
                            minY = Math.Min(minY, y - childRadius);
                            maxY = Math.Max(maxY, y + childRadius);
                            minZ = Math.Min(minZ, z - childRadius);
                            maxZ = Math.Max(maxZ, z + childRadius);
                        }
                        StateGraph.GroupState groupState = states.GetGroupState(node);
                        double halfExtent = (maxX - minX) / 2d;
                        halfExtent = Math.Max(halfExtent, (maxY - minY) / 2d);
                        halfExtent = Math.Max(halfExtent, (maxZ - minZ) / 2d);
                        halfExtent = Math.Max(50d, halfExtent);
                        // Example: old radius 100 and a widest side of 300 give a half extent of
                        // 150, so the new radius is 0.4·100 + 0.6·150 = 130. Repeated steps
                        // converge on the target instead of jumping to it.
                        groupState.SetRadius(groupState.GetRadius() * 0.4 + halfExtent * 0.6);
                    }
                }

                internal GroupRadiusUpdater(GroupingData data)
                {
                    this.data = data;
                }
            }

            internal sealed class GroupingBuilder : IStepHandler
            {
                private readonly GroupingData data;

                internal GroupingBuilder(GroupingData data)
                {
                    this.data = data;
                }
            }
        }

        internal sealed class ParentContainmentForce : IForce
        {
            /// <summary>
            /// Pulls a node back towards its parent only when it lies farther out than half the
            /// parent's size. With exponent 1, the pull's magnitude is the overshoot divided by
            /// that half size. For example, size 200 and distance 150 give an excess of 50 and a
            /// pull of 50/100 = 0.5 towards the parent.
            /// </summary>
            public Vector3D Apply(NodeState state, ForceContext context, MutableVector3D force)
            {
                NodeState parent = state.GetParent();
                // Nodes whose parent is fixed get no pull from here.
                if (parent == null || parent.IsFixed())
                {
                    return force;
                }
                Vector3D position = state.GetPosition();
                Vector3D parentPosition = parent.GetPosition();
                double dx = parentPosition.GetX() - position.GetX();
                double dy = parentPosition.GetY() - position.GetY();
                double dz = parentPosition.GetZ() - position.GetZ();
                double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                // A negative or tiny excess means the node is inside the parent's half-size
                // sphere, so no force is added.
                double excess = distance - parent.GetSize() * 0.5;
                if (excess < 0.001)
                {
                    return force;
                }
                double limit = parent.GetSize() * 0.5;
                int exponent = 1;
                // A zero-size parent would give a zero divisor, so 0.001 is used instead.
                if (limit == 0d)
                {
                    limit = 0.001;
                }
                double factor;
                switch (exponent)
                {
                    case 2:
                        factor = excess * excess / (limit * limit * distance);
                        break;
                    case 1:
                        factor = excess / (limit * distance);
                        break;
                    default:
                        factor = FastMath.Pow(excess / limit, exponent) / distance;
                        break;
                }
                // When the parent's radius is larger than its size, the pull is strengthened by
                // the square root of radius over size. For example, radius 400 and size 100 double
                // the factor.
                if (parent.GetRadius() > parent.GetSize())
                {
                    factor *= Math.Sqrt(parent.GetRadius() / (limit * 2.0));
                }
                // Unlike the other forces here, this one goes through AddLimited instead of Add.
                force.AddLimited(dx * factor, dy * factor, dz * factor);
                return force;
            }

            public ParentContainmentForce()
            {
            }
        }

        internal sealed class RepulsionForce : IForce
        {
            public int Exponent
            {
                get { return exponent; }
                set { exponent = value; }
            }

            /// <summary>
            /// Pushes a node away from every other non-fixed node in the graph, so each call costs
            /// time linear in the node count. With the default exponent 2, the push has magnitude
            /// idealDistance²/gap², where the gap is the centre distance minus both radii. For
            /// example, ideal 100 and gap 50 give 4.
            /// </summary>
            public Vector3D Apply(NodeState state, ForceContext context, MutableVector3D force)
            {
                Node node = state.GetNode();
                Vector3D position = state.GetPosition();
                NodeStateMap states = context.GetStates();
                double radius = state.GetRadius();
                for (INodeCursor cursor = states.GetGraph().GetNodeCursor(); cursor.Ok; cursor.Next())
                {
                    Node other = cursor.Node;
                    if (ReferenceEquals(other, node))
                    {
                        continue;
                    }
                    NodeState otherState = states.Get(other);
                    if (otherState.IsFixed())
                    {
                        continue;
                    }
                    // A group is not pushed away from nodes nested inside it, and a nested node is
                    // not pushed away from its enclosing group, so containment is not fought by
                    // repulsion.
                    if (state.IsGroup() && IsAncestor(state, otherState))
                    {
                        continue;
                    }
                    if (otherState.IsGroup() && IsAncestor(otherState, state))
                    {
                        continue;
                    }
                    Vector3D otherPosition = otherState.GetPosition();
                    double dx = position.GetX() - otherPosition.GetX();
                    double dy = position.GetY() - otherPosition.GetY();
                    double dz = position.GetZ() - otherPosition.GetZ();
                    double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    // Coincident nodes add nothing, since there is no direction to push in.
                    if (distance == 0d)
                    {
                        continue;
                    }
                    double otherRadius = otherState.GetRadius();
                    // Overlapping nodes would give a zero or negative gap, so the gap is floored
                    // at 0.001. This yields a very large but finite push.
                    double gap = Math.Max(distance - (radius + otherRadius), 0.001);
                    double idealDistance = context.GetIdealDistance();
                    double factor;
                    switch (exponent)
                    {
                        case 2:
                            factor = idealDistance * idealDistance / (gap * gap * distance);
                            break;
                        case 1:
                            factor = idealDistance / (gap * distance);
                            break;
                        default:
                            factor = FastMath.Pow(idealDistance / gap, exponent) / distance;
                            break;
                    }
                    // The offset points from the other node to this one, so the force moves this
                    // node away.
                    force.Add(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }

            private int exponent = 2;

            public RepulsionForce()
            {
            }
        }

        internal sealed class EdgeAttractionForce : IForce
        {
            public int Exponent
            {
                get { return exponent; }
                set { exponent = value; }
            }

            /// <summary>
            /// Pulls a node along each of its edges towards the other endpoint. With exponent 1 the
            /// pull's magnitude is distance/length, and with exponent 2 it is distance²/length².
            /// For example, distance 200 and edge length 100 give 2 and 4.
            /// </summary>
            public Vector3D Apply(NodeState state, ForceContext context, MutableVector3D force)
            {
                Node node = state.GetNode();
                Vector3D position = state.GetPosition();
                NodeState parent = state.GetParent();
                // The force is cleared before summing, so any value already in the passed vector
                // is dropped.
                force.Clear();
                for (IEdgeCursor cursor = node.GetEdgeCursor(); cursor.Ok; cursor.Next())
                {
                    Edge edge = cursor.Edge;
                    Node other = edge.Opposite(node);
                    // Self-loops are skipped because they have no direction.
                    if (ReferenceEquals(other, node))
                    {
                        continue;
                    }
                    NodeStateMap states = context.GetStates();
                    NodeState otherState = states.Get(other);
                    double length = states.GetEdgeState(edge).GetLength();
                    int currentExponent = exponent;
                    NodeState otherParent = otherState.GetParent();
                    // Edges whose endpoints have different parents use the cross-group length
                    // factor and exponent. Edges between a group and a node nested in it add no
                    // pull at all.
                    if (!ReferenceEquals(parent, otherParent))
                    {
                        length *= crossGroupLengthFactor;
                        currentExponent = crossGroupExponent;
                        if (state.IsGroup() || otherState.IsGroup())
                        {
                            if (IsAncestor(state, otherState) || IsAncestor(otherState, state))
                            {
                                continue;
                            }
                        }
                    }
                    Vector3D otherPosition = otherState.GetPosition();
                    double dx = otherPosition.GetX() - position.GetX();
                    double dy = otherPosition.GetY() - position.GetY();
                    double dz = otherPosition.GetZ() - position.GetZ();
                    double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    if (distance < 0.001)
                    {
                        continue;
                    }
                    // A zero edge length is replaced by 0.001 so the factor stays finite.
                    if (length == 0d)
                    {
                        length = 0.001;
                    }
                    double factor;
                    switch (currentExponent)
                    {
                        case 2:
                            factor = distance / (length * length);
                            break;
                        case 1:
                            factor = 1d / length;
                            break;
                        default:
                            factor = FastMath.Pow(distance / length, currentExponent) / distance;
                            break;
                    }
                    force.Add(dx * factor, dy * factor, dz * factor);
                }
                return force;
            }

            /// <summary>
            /// With all defaults at 1, cross-group edges currently behave like same-group edges.
            /// </summary>
            private int exponent = 1;
            private int crossGroupExponent = 1;
            private double crossGroupLengthFactor = 1d;

            public EdgeAttractionForce()
            {
            }
        }
    }
}
