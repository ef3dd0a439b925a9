/*
 * Chooses a port constraint for each edge end from port candidates, taken from the edge's data or
 * else from a port candidate set the provider returns for the end node. ApplyPortConstraints
 * checks both ends, skipping ends at group edge proxies, and AssignPortConstraint hands the end to
 * a PortSelector cached per owning node. The selector filters candidates against the end's
 * existing constraint, may prefer the sorted set entries, and takes the cheapest candidate whose
 * capacity is not used up. CreatePortConstraintForCandidate turns the candidate's
 * orientation-adjusted direction into a side and writes a fixed candidate's offset to the edge's
 * port point. Since selectors and capacities persist across calls, the order in which edges are
 * processed changes the result.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

internal class PortConstraintProvider
{
    /// <summary>
    /// Cast to LayoutOrientation whenever a candidate's direction or offsets are read, so
    /// directions compared here are orientation-adjusted, except in PortCandidateComparer.
    /// </summary>
    private readonly sbyte layoutOrientation;

    /// <summary>
    /// Cast to MirrorModes; affects only the offsets of fixed candidates.
    /// </summary>
    private readonly int mirrorMask;

    private readonly ILayoutDataProvider layoutDataProvider;

    /// <summary>
    /// Yields a PortCandidateSet per node; may be null, in which case only candidates on the edge
    /// data are used.
    /// </summary>
    private readonly IDataProvider portCandidateSetProvider;

    /// <summary>
    /// Entries are only ever added, so remaining capacities last as long as this provider.
    /// </summary>
    private readonly Dictionary<Node, PortSelector> selectorsByOwner = new Dictionary<Node, PortSelector>();

    public PortConstraintProvider(sbyte orientation, int mirror, ILayoutDataProvider dataProvider,
        IDataProvider candidateSetProvider)
    {
        layoutOrientation = orientation;
        mirrorMask = mirror;
        layoutDataProvider = dataProvider;
        portCandidateSetProvider = candidateSetProvider;
    }

    public virtual PortConstraint AssignPortConstraint(Edge edge, LayoutGraph graph, IItemFactory itemFactory,
        bool source)
    {
        Node node = source ? edge.Source : edge.Target;
        // One selector is kept per owning node, so candidate capacities are counted across
        // edges.
        PortSelector selector = CreatePortSelector(node);
        PortConstraint portConstraint = ResolvePortConstraint(edge, graph, selector, source);
        // With a null itemFactory, as from AssignPortConstraintDefault, the constraint is returned
        // but not stored as temporary; a null result is never stored.
        if (portConstraint != null && itemFactory != null)
        {
            itemFactory.SetTemporaryPortConstraint(edge, source, portConstraint);
        }

        return portConstraint;
    }

    public virtual PortConstraint AssignPortConstraintDefault(Edge edge, LayoutGraph graph, bool source)
    {
        return AssignPortConstraint(edge, graph, null, source);
    }

    internal bool HasPortCandidates(Edge edge, bool source)
    {
        // Looks only at the edge's own candidates for that end; a node's candidate set does not
        // count here.
        IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
        ICollection<object> collection =
            source ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
        if (collection != null)
        {
            return !CollectionExtensions.IsEmptyCollection<object>(collection);
        }

        return false;
    }

    private bool HasPortCandidateSet(Node node)
    {
        if (portCandidateSetProvider != null)
        {
            return portCandidateSetProvider.Get(node) != null;
        }

        return false;
    }

    public virtual bool NeedsPortConstraint(Edge edge, bool source)
    {
        // An end needs a constraint when the edge lists candidates for it, or failing that, when
        // its end node has a candidate set.
        if (!HasPortCandidates(edge, source))
        {
            return HasPortCandidateSet(source ? edge.Source : edge.Target);
        }

        return true;
    }

    public virtual void ApplyPortConstraints(Edge edge, LayoutGraph graph, IItemFactory itemFactory)
    {
        // Ends at a group edge proxy are skipped. The source end is handled before the target end;
        // for a self-loop both share one selector, so the source end takes capacity first.
        if (layoutDataProvider.GetNodeData(edge.Source).Type != NodeDataType.ProxyForEdgeAtGroup &&
            NeedsPortConstraint(edge, true))
        {
            AssignPortConstraint(edge, graph, itemFactory, true);
        }

        if (layoutDataProvider.GetNodeData(edge.Target).Type != NodeDataType.ProxyForEdgeAtGroup &&
            NeedsPortConstraint(edge, false))
        {
            AssignPortConstraint(edge, graph, itemFactory, false);
        }
    }

    private PortSelector CreatePortSelector(Node node)
    {
        INodeData nodeData = layoutDataProvider.GetNodeData(node);
        // Proxies for edges at a group share their group node's selector and thus its capacities.
        Node owner = nodeData.Type == NodeDataType.ProxyForEdgeAtGroup ? nodeData.GroupNode : node;
        PortSelector selector;
        if (selectorsByOwner.TryGetValue(owner, out selector))
        {
            return selector;
        }

        if (portCandidateSetProvider != null)
        {
            PortCandidateSet portCandidateSet = (PortCandidateSet)portCandidateSetProvider.Get(owner);
            if (portCandidateSet != null)
            {
                // Capacities come from each set entry's Connections count.
                selector = new PortSelector(this, portCandidateSet.EntriesI);
            }
        }

        // A node without a set still gets a cached, empty selector, which imposes no capacity
        // limits.
        selector = selector ?? new PortSelector(this);
        selectorsByOwner[owner] = selector;
        return selector;
    }

    internal int GetPortDirectionDelta(int referenceDirection, int withFlow, int againstFlow, int rightInFlow,
        int leftInFlow, int anyDirection, PortCandidate portCandidate)
    {
        int direction = (int)portCandidate.GetDirectionForLayoutOrientation((LayoutOrientation)layoutOrientation);
        // Flow-relative directions are replaced by the caller's absolute values; WithTheFlow takes
        // the againstFlow argument and AgainstTheFlow the withFlow one. Other values pass through
        // unchanged.
        switch (direction)
        {
            case (int) PortDirections.LeftInFlow:
                direction = leftInFlow;
                break;
            case (int) PortDirections.WithTheFlow:
                direction = againstFlow;
                break;
            case (int) PortDirections.AgainstTheFlow:
                direction = withFlow;
                break;
            case (int) PortDirections.RightInFlow:
                direction = rightInFlow;
                break;
            case (int) PortDirections.Any:
                direction = anyDirection;
                break;
        }

        int num = 0;
        // Absolute directions become quarter-turn indices in the order North 0, East 1, South 2,
        // West 3; any other value stays 0.
        switch (direction)
        {
            case (int) PortDirections.North:
                num = 0;
                break;
            case (int) PortDirections.South:
                num = 2;
                break;
            case (int) PortDirections.East:
                num = 1;
                break;
            case (int) PortDirections.West:
                num = 3;
                break;
        }

        int reference = referenceDirection;
        // The reference is resolved the same way with literal codes: 64 becomes leftInFlow, 32
        // againstFlow, 16 withFlow, 128 rightInFlow and 255 anyDirection, then 1, 4, 2 and 8
        // become indices 0, 1, 2 and 3.
        switch (reference)
        {
            case 64:
                reference = leftInFlow;
                break;
            case 32:
                reference = againstFlow;
                break;
            case 16:
                reference = withFlow;
                break;
            case 128:
                reference = rightInFlow;
                break;
            case 255:
                reference = anyDirection;
                break;
        }

        int num2 = 0;
        switch (reference)
        {
            case 1:
                num2 = 0;
                break;
            case 2:
                num2 = 2;
                break;
            case 4:
                num2 = 1;
                break;
            case 8:
                num2 = 3;
                break;
        }

        // The result is the number of steps from reference to candidate in that order, 0 to 3; for
        // example candidate index 1 and reference index 3 give 1 + 4 - 3 = 2.
        if (num < num2)
        {
            num += 4;
        }

        return num - num2;
    }

    private PortConstraint ResolvePortConstraint(Edge edge, LayoutGraph graph, PortSelector selector, bool source)
    {
        return selector.SelectPortConstraint(edge, source, graph);
    }

    internal PortConstraint CreatePortConstraintForCandidate(LayoutGraph graph, Edge edge, PortCandidate portCandidate,
        bool source)
    {
        // Both ends pass reference code 1, which becomes index 0, so the delta is simply the
        // candidate's own index. The ends differ in the codes used for the flow directions and for
        // Any: 2 at the source, 1 at the target.
        int num = source
            ? GetPortDirectionDelta(1, 2, 1, 8, 4, 2, portCandidate)
            : GetPortDirectionDelta(1, 1, 2, 8, 4, 1, portCandidate);

        // A fixed candidate also overwrites that end's relative port point with its orientation-
        // and mirror-adjusted offset, before the side is chosen.
        if (portCandidate.Fixed)
        {
            YPoint point = new YPoint(
                portCandidate.GetXOffsetForLayoutOrientation((LayoutOrientation)layoutOrientation, (MirrorModes)mirrorMask),
                portCandidate.GetYOffsetForLayoutOrientation((LayoutOrientation)layoutOrientation, (MirrorModes)mirrorMask));
            if (source)
            {
                graph.SetSourcePointRel(edge, point);
            }
            else
            {
                graph.SetTargetPointRel(edge, point);
            }
        }

        // Delta 1, 2 and 3 give East, South and West; 0 and any other value give North. The
        // candidate's Fixed flag is passed along.
        switch (num)
        {
            case 1:
                return PortConstraint.Create(PortSide.East, portCandidate.Fixed);
            case 2:
                return PortConstraint.Create(PortSide.South, portCandidate.Fixed);
            case 3:
                return PortConstraint.Create(PortSide.West, portCandidate.Fixed);
            default:
                return PortConstraint.Create(PortSide.North, portCandidate.Fixed);
        }
    }

    /// <summary>
    /// Holds one owner node's candidate-set entries with their remaining capacities and chooses
    /// candidates for edge ends at that node.
    /// </summary>
    private class PortSelector
    {
        /// <summary>
        /// Set entries sorted by PortCandidateComparer; TakeCheapestCandidate removes an entry once
        /// its capacity reaches zero.
        /// </summary>
        private readonly YList entries;

        /// <summary>
        /// Entry lookup by candidate, used for capacity checks; used-up entries stay here with
        /// capacity 0. Candidates without an entry have no limit.
        /// </summary>
        private readonly HashMap entriesByCandidate;

        private readonly PortConstraintProvider owner;

        public PortSelector(PortConstraintProvider provider)
            : this(provider, null)
        {
        }

        internal PortSelector(PortConstraintProvider provider, IToggleable setEntries)
        {
            owner = provider;
            entries = new YList();
            entriesByCandidate = new HashMap();
            if (setEntries == null)
            {
                return;
            }

            while (setEntries.IsEnabled())
            {
                PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry)setEntries.GetValue();
                PortEntry portEntry = new PortEntry(entry);
                entries.Add(portEntry);
                // If two entries share one candidate, the later one wins here while both stay in
                // the list.
                entriesByCandidate[entry.PortCandidate] = portEntry;
            }

            entries.Sort(new PortCandidateComparer());
        }

        internal PortConstraint SelectPortConstraint(Edge edge, bool source, LayoutGraph graph)
        {
            PortConstraint portConstraint = GetPortConstraint(edge, source);
            YPoint point =
                source ? graph.GetSourcePointRel(edge) : graph.GetTargetPointRel(edge);
            ICollection<object> collection = GetPortCandidates(edge, source);
            if (collection != null && !CollectionExtensions.IsEmptyCollection<object>(collection))
            {
                ICollection<object> collection2 = FilterCandidates(collection, portConstraint, point);
                // A null constraint lets every candidate through, so an empty result here means
                // the existing constraint matches none of them.
                if (CollectionExtensions.IsEmptyCollection<object>(collection2))
                {
                    if (portConstraint != null)
                    {
                        return portConstraint;
                    }

                    PortConstraint portConstraint2 = SelectFromSetEntries(collection, graph, edge, source);
                    if (portConstraint2 != null)
                    {
                        return portConstraint2;
                    }

                    PortCandidate candidate = TakeCheapestCandidate(collection2);
                    return owner.CreatePortConstraintForCandidate(graph, edge, candidate, source);
                }
                else
                {
                    // Without an existing constraint the set-entry order is tried first; with one,
                    // the cheapest matching candidate is taken directly.
                    PortConstraint portConstraint3 = null;
                    if (portConstraint == null)
                    {
                        portConstraint3 = SelectFromSetEntries(collection, graph, edge, source);
                    }

                    if (portConstraint3 != null)
                    {
                        return portConstraint3;
                    }

                    PortCandidate candidate = TakeCheapestCandidate(collection2);
                    // When every candidate's capacity is used up by earlier edges, the edge keeps
                    // its own constraint, if any.
                    if (candidate == null)
                    {
                        return portConstraint;
                    }

                    return owner.CreatePortConstraintForCandidate(graph, edge, candidate, source);
                }
            }

            // With no candidates at all, the existing constraint, possibly null, is returned
            // unchanged.
            return portConstraint;
        }

        private PortConstraint SelectFromSetEntries(ICollection<object> candidates, LayoutGraph graph, Edge edge,
            bool source)
        {
            // Only edge-level candidates are reordered; when candidates came from a node's set
            // this returns null and the caller falls back to the cheapest filtered candidate.
            if (owner.HasPortCandidates(edge, source))
            {
                ICollection<object> ordered = OrderBySetEntries(candidates);
                // Ordering only breaks cost ties, since TakeCheapestCandidate keeps the first of
                // equal-cost candidates.
                PortCandidate candidate = TakeCheapestCandidate(ordered);
                if (candidate != null)
                {
                    return owner.CreatePortConstraintForCandidate(graph, edge, candidate, source);
                }
            }

            return null;
        }

        private PortConstraint GetPortConstraint(Edge edge, bool source)
        {
            if (!source)
            {
                return owner.layoutDataProvider.GetEdgeData(edge).TargetPortConstraint;
            }

            return owner.layoutDataProvider.GetEdgeData(edge).SourcePortConstraint;
        }

        private ICollection<object> FilterCandidates(ICollection<object> candidates,
            PortConstraint constraint, YPoint point)
        {
            // Keeps input order; with a null constraint every candidate is kept.
            ICollection<object> collection = new ObjectArrayList();
            IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
            while (iterator.IsEnabled())
            {
                PortCandidate portCandidate = (PortCandidate)iterator.GetValue();
                if (constraint == null || MatchesConstraint(portCandidate, constraint, point))
                {
                    collection.Add(portCandidate);
                }
            }

            return collection;
        }

        private ICollection<object> OrderBySetEntries(ICollection<object> candidates)
        {
            ObjectArrayList result = new ObjectArrayList();
            // With no entries left, none given or all used up, the input is returned as is;
            // otherwise only candidates still among the entries survive, in sorted entry order.
            if (entries.IsEmpty())
            {
                return candidates;
            }

            HashSet hashSet = new HashSet(candidates);
            IToggleable iterator = entries.GetForwardIterator();
            while (iterator.IsEnabled())
            {
                PortCandidate candidate = ((PortEntry)iterator.GetValue()).portCandidate;
                if (hashSet.Contains(candidate))
                {
                    result.Add(candidate);
                }
            }

            return result;
        }

        private bool MatchesConstraint(PortCandidate candidate, PortConstraint constraint,
            YPoint point)
        {
            // Direction and, for fixed candidates, offsets are read for the current orientation
            // and mirroring; a non-fixed candidate keeps offsets 0.
            int direction = (int)candidate.GetDirectionForLayoutOrientation((LayoutOrientation)owner.layoutOrientation);
            double num2 = 0.0;
            double num3 = 0.0;
            if (candidate.Fixed)
            {
                num2 = candidate.GetXOffsetForLayoutOrientation(
                    (LayoutOrientation)owner.layoutOrientation, (MirrorModes)owner.mirrorMask);
                num3 = candidate.GetYOffsetForLayoutOrientation(
                    (LayoutOrientation)owner.layoutOrientation, (MirrorModes)owner.mirrorMask);
            }

            // A strong constraint accepts only a fixed candidate whose adjusted offset equals the
            // current port point exactly, by double equality.
            if (constraint.Strong)
            {
                if (!candidate.Fixed || num2 != point.X || num3 != point.Y)
                {
                    return false;
                }
            }

            // Unless any side is allowed, the candidate's adjusted direction must equal the
            // integer value of the constraint's side.
            if (!constraint.AtAnySide)
            {
                return direction == (int)constraint.Side;
            }

            return true;
        }

        private PortCandidate TakeCheapestCandidate(ICollection<object> candidates)
        {
            PortCandidate portCandidate = null;
            // Maximizing the negated cost picks the lowest cost, and the strict comparison keeps
            // the earliest of equal-cost candidates. An entry with no capacity left is skipped; a
            // candidate without an entry is never skipped.
            double num = double.MinValue;
            IToggleable iterator = CollectionExtensions.AsIterator<object>(candidates);
            while (iterator.IsEnabled())
            {
                PortCandidate portCandidate2 = (PortCandidate)iterator.GetValue();
                PortEntry entry = (PortEntry)entriesByCandidate[portCandidate2];
                if (entry != null && entry.remainingCapacity <= 0)
                {
                    continue;
                }

                double num2 = -portCandidate2.Cost;
                if (num2 > num)
                {
                    num = num2;
                    portCandidate = portCandidate2;
                }
            }

            // One unit of the chosen entry's capacity is consumed: with Connections 2, two edge
            // ends can take the candidate and a third skips it. At zero the entry leaves the
            // sorted list but stays in the lookup.
            PortEntry chosen = (PortEntry)entriesByCandidate[portCandidate];
            if (chosen != null)
            {
                chosen.remainingCapacity--;
                if (chosen.remainingCapacity <= 0)
                {
                    entries.Remove(chosen);
                }
            }

            return portCandidate;
        }

        private ICollection<object> GetPortCandidates(Edge edge, bool source)
        {
            IEdgeData edgeData = owner.layoutDataProvider.GetEdgeData(edge);
            ICollection<object> collection =
                source ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
            // Edge-level candidates take precedence; only if absent or empty are the end node's
            // set candidates used, in set order. The end node itself is looked up here, not the
            // group node that owns the selector.
            if (collection == null || CollectionExtensions.IsEmptyCollection<object>(collection))
            {
                Node node = source ? edge.Source : edge.Target;
                PortCandidateSet portCandidateSet =
                    GetPortCandidateSet(node, owner.portCandidateSetProvider);
                if (portCandidateSet != null)
                {
                    collection = new ObjectArrayList();
                    IToggleable iterator = portCandidateSet.EntriesI;
                    while (iterator.IsEnabled())
                    {
                        PortCandidateSet.IEntry entry =
                            (PortCandidateSet.IEntry)iterator.GetValue();
                        collection.Add(entry.PortCandidate);
                    }
                }
            }

            return collection;
        }

        private PortCandidateSet GetPortCandidateSet(Node node, IDataProvider candidateSetProvider)
        {
            if (candidateSetProvider != null)
            {
                return (PortCandidateSet)candidateSetProvider.Get(node);
            }

            return null;
        }
    }

    /// <summary>
    /// Orders by ascending cost, then by raw Direction value without orientation, then along the
    /// side: North by ascending X offset, South by descending X, East by ascending Y and any other
    /// direction by descending Y.
    /// </summary>
    private class PortCandidateComparer : IComparer<object>
    {
        public virtual int Compare(object edge1, object edge2)
        {
            PortEntry first = (PortEntry)edge1;
            PortEntry second = (PortEntry)edge2;
            PortCandidate portCandidate = first.PortCandidate;
            PortCandidate portCandidate2 = second.PortCandidate;
            int num = Comparers.Compare(portCandidate.Cost, portCandidate2.Cost);
            if (num != 0)
            {
                return num;
            }

            int direction = (int)portCandidate.Direction;
            int direction2 = (int)portCandidate2.Direction;
            int num2 = Comparers.CompareInts(direction, direction2);
            if (num2 != 0)
            {
                return num2;
            }

            if (direction == (int) PortDirections.North)
            {
                return Comparers.Compare(portCandidate.XOffset, portCandidate2.XOffset);
            }

            if (direction == (int) PortDirections.South)
            {
                return Comparers.Compare(portCandidate2.XOffset, portCandidate.XOffset);
            }

            if (direction == (int) PortDirections.East)
            {
                return Comparers.Compare(portCandidate.YOffset, portCandidate2.YOffset);
            }

            return Comparers.Compare(portCandidate2.YOffset, portCandidate.YOffset);
        }
    }

    /// <summary>
    /// Copies a set entry; remainingCapacity starts at Connections and is counted down by
    /// TakeCheapestCandidate, while Connections keeps the original count.
    /// </summary>
    private sealed class PortEntry : PortCandidateSet.IEntry
    {
        internal PortEntry(PortCandidateSet.IEntry entry)
        {
            portCandidate = entry.PortCandidate;
            remainingCapacity = entry.Connections;
            connections = entry.Connections;
        }

        public int Connections
        {
            get { return connections; }
        }

        public PortCandidate PortCandidate
        {
            get { return portCandidate; }
        }

        internal readonly PortCandidate portCandidate;

        private readonly int connections;

        internal int remainingCapacity;
    }
}
