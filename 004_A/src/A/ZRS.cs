/*
 * Builds a tree of IRS groups over the nodes of a layered graph from three node maps, then keeps
 * each node's group in step with the layering. The constructor registers this root and one IRS per
 * node that passes the groupCheck tests, links every entry to the entry its parent id names, and
 * writes the parent's agu into each node's layer data. The span pass S(WVE, IEE) records each
 * group's first and last layers in agw and F. The placement passes for nodes of particular GRE
 * kinds read those spans, so the span pass must run before them. P then fills the per-layer lists
 * of every group.
 */
namespace A
{
    using System;

    internal class ZRS : IRS
    {
        /// <summary>
        /// Graph whose nodes and edges every pass iterates; the constructor also reads its three
        /// node maps from it.
        /// </summary>
        internal FZE agx;

        /// <summary>
        /// Per-node layer data; the O, SE (kind) and M (layer index) of each T(node) result drive
        /// every placement decision.
        /// </summary>
        internal GVE agy;

        /// <summary>
        /// Filled only in the constructor: each created group under its node, and this root under
        /// the null key.
        /// </summary>
        internal IEE agz;

        /// <summary>
        /// Every group in creation order with this root first; the span reset, the count check and
        /// P all walk it.
        /// </summary>
        internal IES aha;

        /// <summary>
        /// If any of the three maps is missing, R ends false and agz stays unset, but aha still
        /// exists (empty).
        /// </summary>
        internal ZRS(VKE graph, FZE layoutGraph, GVE layers) : base(graph, null)
        {
            this.R = true;
            this.agx = layoutGraph;
            this.agy = layers;
            this.aha = new IES();
            OBE groupData = layoutGraph.RE(GIC.L);
            OBE nodeIds = layoutGraph.RE(GIC.S);
            OBE parentIds = layoutGraph.RE(GIC.P);
            if ((groupData == null) || (nodeIds == null) || (parentIds == null))
            {
                this.R = false;
                return;
            }
            this.agz = TJC.L();
            OIC groupCheck = new OIC(layoutGraph);
            VAC entriesById = new VAC();
            // Registering the root first puts it at index 0 of aha, so the later count check can
            // tell whether any other group was made.
            this.aha.M(this);
            this.agz.H(null, this);
            // The first pass only creates entries, so the second pass can resolve any parent id no
            // matter in which order nodes are visited.
            for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                object id = nodeIds.Q(node);
                // Nodes failing the test are stored as themselves, so a plain node's id still
                // resolves when looked up as an entry.
                if (groupCheck.D(node) && !groupCheck.Q(node).G)
                {
                    IRS group = new IRS(graph, node);
                    entriesById.D(id, group);
                    this.aha.M(group);
                    this.agz.H(node, group);
                }
                else
                {
                    entriesById.D(id, node);
                }
            }
            for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                object id = nodeIds.Q(node);
                object parentId = parentIds.Q(node);
                object entry = entriesById.M(id);
                object parentEntry = entriesById.M(parentId);
                // A parent id with no entry falls back to this root, so nodes and groups without a
                // listed parent hang directly under it.
                IRS parent = (IRS) (parentEntry ?? this);
                DVE.OKE data = (DVE.OKE) layers.T(node);
                // Every node, group or not, gets its parent's agu written into its layer data.
                data.L(parent.agu);
                this.S(entry, parent);
            }
            // Only the root in aha means the maps named no group, so S() will report false.
            if (this.aha.get_Count() <= 1)
            {
                this.R = false;
            }
            groupCheck.W();
        }

        /// <summary>
        /// True only when all three maps were found and at least one group besides the root was
        /// created.
        /// </summary>
        internal bool R;

        /// <summary>
        /// Passes each layer's first node cell, the filter and this root on to the inherited
        /// four-argument S overload.
        /// </summary>
        internal virtual void S(WVE layerList, YVE filter)
        {
            for (int i = 0; i < layerList.V(); i++)
            {
                XVE layer = layerList.R(i);
                VSE layerNodes = layer.Q;
                this.S(layer, layerNodes.LE, filter, this);
            }
        }

        internal virtual void S(WVE layerList, IEE excluded)
        {
            // Spans are cleared on every group, root included, so a group with no node in any
            // layer keeps null spans afterwards.
            HG groups = this.aha.HE();
            while (groups.I)
            {
                IRS group = (IRS) groups.Z();
                group.agw = null;
                group.F = null;
                group.RE = null;
                group.KE = null;
            }
            // Layers go by ascending index, so the first write of agw and RE marks a group's
            // lowest layer and each later write of F and KE moves those to its highest.
            for (int i = 0; i < layerList.V(); i++)
            {
                XVE layer = layerList.R(i);
                VSE layerNodes = layer.Q;
                for (QEE cell = layerNodes.LE; cell != null; cell = cell.T())
                {
                    KSE node = (KSE) cell.K;
                    if ((excluded != null) && excluded.M(node))
                    {
                        continue;
                    }
                    // Only the node's direct group is updated here; enclosing groups get a span
                    // only from their own direct members.
                    IRS group = this.S((object) node);
                    if (group == null)
                    {
                        HVE data = this.agy.T(node);
                        group = (IRS) FE.XS(data.O);
                    }
                    if (group.agw == null)
                    {
                        group.agw = layer;
                    }
                    // Layers of kind ORE.L or ORE.T count for agw and F but not for RE and KE;
                    // e.g. nodes in layers 2, 3 and 5, with layer 5 of kind ORE.L, give agw=2,
                    // F=5, RE=2, KE=3.
                    bool regularLayer = (layer.M != ORE.L) && (layer.M != ORE.T);
                    if ((group.RE == null) && regularLayer)
                    {
                        group.RE = layer;
                    }
                    if (regularLayer)
                    {
                        group.KE = layer;
                    }
                    group.F = layer;
                }
            }
            this.P();
        }

        /// <summary>
        /// Reassigns every chain of GRE.P nodes to a group chosen from the ancestor lists of its
        /// stored edge's endpoints and the spans, then adds each such node to its group.
        /// </summary>
        internal virtual void S(GVE layers)
        {
            // Marks chain heads so each chain is walked once.
            IEE visited = TJC.S(new bool[this.agx.XE]);
            for (REE nodes = this.agx.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                DVE.OKE data = (DVE.OKE) layers.T(node);
                if (data.SE != GRE.P)
                {
                    continue;
                }
                ABE edge = data.Z;
                // A chain is entered only at its head, where the node's first in-edge starts at
                // the same node as the stored edge data.Z.
                if (visited.M(node) || (node.IE.O != edge.O))
                {
                    continue;
                }
                visited.U(node, true);
                // The walk follows first out-edges while the kind stays GRE.P, reusing the head's
                // stored edge for every node in the chain.
                while (data.SE == GRE.P)
                {
                    MBE sourcePath = this.S(edge.O);
                    MBE targetPath = this.S(edge.G);
                    IRS common = this;
                    // While both lists are non-empty and their CE items match, one item is taken
                    // from each with NE and the source one becomes common; common stays this root
                    // if the first comparison fails.
                    while (!sourcePath.G && !targetPath.G && (sourcePath.CE == targetPath.CE))
                    {
                        common = (IRS) sourcePath.NE();
                        targetPath.NE();
                    }
                    data.L(common.agu);
                    int layer = data.M;
                    // Among the groups left in the source list, the first whose last layer F is at
                    // or past the node's layer replaces the assignment.
                    for (QEE cell = sourcePath.LE; cell != null; cell = cell.T())
                    {
                        IRS group = (IRS) cell.K;
                        if (group.F.Z >= layer)
                        {
                            data.L(group.agu);
                            break;
                        }
                    }
                    // The target list is checked afterwards, so a target-side group whose first
                    // layer agw is at or before the layer overrides the source-side choice; e.g.
                    // at layer 4, a source group with F=3 is skipped and a target group with agw=4
                    // is taken.
                    for (QEE cell = targetPath.LE; cell != null; cell = cell.T())
                    {
                        IRS group = (IRS) cell.K;
                        if (group.agw.Z <= layer)
                        {
                            data.L(group.agu);
                            break;
                        }
                    }
                    node = node.AE.G;
                    data = (DVE.OKE) layers.T(node);
                }
            }
            // Membership is added in a separate loop, after every chain has its final assignment;
            // FE.O() decides whether the S(node, data) adjustment also runs.
            bool adjust = FE.O();
            for (REE nodes = this.agx.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                HVE data = layers.T(node);
                if (data.SE == GRE.P)
                {
                    this.S((object) node).P((object) node);
                    if (adjust)
                    {
                        this.S(data.O, (DVE.OKE) data);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the RE of data.V between the RE values of the FE.LE and FE.TE results for the
        /// node. E.g. with bounds 3 and 7, a value of 1 is replaced by the before item, 9 by the
        /// after item, and 5 is kept. If both bounds are broken, the after item wins because it is
        /// set last. With no bounds, data.T(null) is called, and a null V is left alone.
        /// </summary>
        internal virtual void S(KSE node, DVE.OKE data)
        {
            KIE current = data.V;
            KIE before = FE.LE(node);
            KIE after = FE.TE(node);
            if (current != null)
            {
                int position = current.RE;
                if ((before != null) && (before.RE > position))
                {
                    data.T(before);
                }
                if ((after != null) && (after.RE < position))
                {
                    data.T(after);
                }
                if ((before == null) && (after == null))
                {
                    data.T(null);
                }
            }
        }

        /// <summary>
        /// Lists the node's groups from its direct group outward, stopping when S(object) returns
        /// null for a group whose agu is null; it throws if a node along the way has no group.
        /// </summary>
        internal virtual MBE S(KSE node)
        {
            MBE path = new MBE();
            for (IRS group = this.S((object) node); group != null; group = this.S((object) group))
            {
                path.M(group);
            }
            return path;
        }

        /// <summary>
        /// Only writes the group's agu into the node's layer data; membership is added separately
        /// through P.
        /// </summary>
        internal virtual void S(KSE node, IRS group)
        {
            ((DVE.OKE) this.agy.T(node)).L(group.agu);
        }

        /// <summary>
        /// For a group, it resolves the group holding the group's agu node; for a node, it casts
        /// FE.XS of the O in the node's agy data. A group with a null agu yields null; any other
        /// miss, or an item of neither type, throws InvalidOperationException.
        /// </summary>
        internal virtual IRS S(object item)
        {
            if (item is IRS)
            {
                item = ((IRS) item).agu;
                if (item == null)
                {
                    return null;
                }
            }
            if (item is KSE)
            {
                KSE owner = this.agy.T((KSE) item).O;
                object parent = FE.XS(owner);
                if (parent != null)
                {
                    return (IRS) parent;
                }
            }
            throw new InvalidOperationException("Item has no parent");
        }

        internal virtual void S(object item, IRS group)
        {
            group.P(item);
        }

        public virtual bool S()
        {
            return this.R;
        }

        /// <summary>
        /// Tries the target side first: a GRE.Z target whose Q is GRE.U, tested with FE.LC against
        /// the far endpoint (or that endpoint's Q when it is GRE.I). The source side is tried only
        /// if that fails. A pass picks the parent of the owner's group; with no pass, nothing
        /// changes and false is returned.
        /// </summary>
        internal virtual bool S(ABE edge, GVE layers)
        {
            KSE source = edge.O;
            KSE target = edge.G;
            HVE sourceData = layers.T(source);
            HVE targetData = layers.T(target);
            IRS group = null;
            if (targetData.SE == GRE.Z)
            {
                KSE targetOwner = targetData.Q;
                HVE targetOwnerData = layers.T(targetOwner);
                if (targetOwnerData.SE == GRE.U)
                {
                    IRS ownerGroup = this.S((object) targetOwner);
                    KSE other = (sourceData.SE == GRE.I) ? sourceData.Q : source;
                    if (FE.LC(other, ownerGroup.agu))
                    {
                        group = this.S((object) ownerGroup);
                    }
                }
            }
            if ((group == null) && (sourceData.SE == GRE.I))
            {
                KSE sourceOwner = sourceData.Q;
                HVE sourceOwnerData = layers.T(sourceOwner);
                if (sourceOwnerData.SE == GRE.U)
                {
                    IRS ownerGroup = this.S((object) sourceOwner);
                    KSE other = (targetData.SE == GRE.Z) ? targetData.Q : target;
                    if (FE.LC(other, ownerGroup.agu))
                    {
                        group = this.S((object) ownerGroup);
                    }
                }
            }
            if (group == null)
            {
                return false;
            }
            // Once a group is found, every endpoint of the matching kind joins it, even if only
            // the other side's test passed.
            if (targetData.SE == GRE.Z)
            {
                this.S(target, group);
                group.P((object) target);
                this.S(group.agu, (DVE.OKE) targetData);
            }
            if (sourceData.SE == GRE.I)
            {
                this.S(source, group);
                group.P((object) source);
                this.S(group.agu, (DVE.OKE) sourceData);
            }
            return true;
        }

        /// <summary>
        /// Places the endpoints of each edge the two-argument S did not handle; an edge with
        /// neither a GRE.Z target nor a GRE.I source is left alone.
        /// </summary>
        public virtual void T(WVE layerList, GVE layers)
        {
            for (YBE edges = this.agx.ZS(); edges.O; edges.G())
            {
                ABE edge = edges.PE;
                if (this.S(edge, layers))
                {
                    continue;
                }
                KSE source = edge.O;
                KSE target = edge.G;
                HVE sourceData = layers.T(source);
                HVE targetData = layers.T(target);
                if (targetData.SE == GRE.Z)
                {
                    KSE targetOwner = targetData.Q;
                    HVE targetOwnerData = layers.T(targetOwner);
                    // Taken as the parent of the target owner's group and read before the GRE.U
                    // test, so S must succeed on that owner for every edge with a GRE.Z target.
                    IRS ownerGroup = this.S((object) this.S((object) targetOwner));
                    if ((targetOwnerData.SE == GRE.U) && (sourceData.SE == GRE.I)
                        && (sourceData.M >= ownerGroup.agw.Z) && (sourceData.M <= ownerGroup.F.Z))
                    {
                        this.S(target, ownerGroup);
                        this.S(source, ownerGroup);
                        ownerGroup.P((object) target);
                        this.S(ownerGroup.agu, (DVE.OKE) sourceData);
                        ownerGroup.P((object) source);
                        this.S(ownerGroup.agu, (DVE.OKE) targetData);
                        continue;
                    }
                    IRS sourceGroup;
                    if (sourceData.SE == GRE.I)
                    {
                        KSE sourceOwner = sourceData.Q;
                        HVE sourceOwnerData = layers.T(sourceOwner);
                        // With a GRE.U owner the source goes to the parent of the owner's group,
                        // otherwise to the owner's group itself.
                        if (sourceOwnerData.SE == GRE.U)
                        {
                            sourceGroup = this.S((object) this.S((object) sourceOwner));
                        }
                        else
                        {
                            sourceGroup = this.S((object) sourceData.Q);
                        }
                        this.S(source, sourceGroup);
                        sourceGroup.P((object) source);
                        this.S(sourceGroup.agu, (DVE.OKE) sourceData);
                    }
                    else
                    {
                        sourceGroup = this.S((object) source);
                    }
                    int targetLayer = targetData.M;
                    IRS targetGroup = sourceGroup;
                    // Climbs until a group's last layer F reaches the target's layer, stopping at
                    // the root; e.g. a group spanning 2..4 inside one spanning 1..8, with the
                    // target at layer 6, ends at the outer group.
                    while ((targetGroup != this) && (targetGroup.F.Z < targetLayer))
                    {
                        targetGroup = this.S((object) targetGroup);
                    }
                    this.S(target, targetGroup);
                    targetGroup.P((object) target);
                    this.S(targetGroup.agu, (DVE.OKE) targetData);
                }
                else if (sourceData.SE == GRE.I)
                {
                    // With a plain target, the source climbs from the target's group until a group
                    // starts at or before the source's layer, or the root is reached.
                    IRS group = this.S((object) target);
                    int sourceLayer = sourceData.M;
                    while ((group != this) && (group.agw.Z > sourceLayer))
                    {
                        group = this.S((object) group);
                    }
                    this.S(source, group);
                    group.P((object) source);
                    this.S(group.agu, (DVE.OKE) sourceData);
                }
            }
        }

        /// <summary>
        /// Places each GRE.Q node in the group of its first in-edge's source, unless an endpoint of
        /// kind GRE.U supplies a group through S applied to that endpoint's O.
        /// </summary>
        public virtual void S(WVE layerList, GVE layers)
        {
            for (REE nodes = this.agx.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                HVE data = layers.T(node);
                if (data.SE != GRE.Q)
                {
                    continue;
                }
                KSE sourceNode = node.IE.O;
                HVE sourceData = layers.T(sourceNode);
                KSE targetNode = node.AE.G;
                HVE targetData = layers.T(targetNode);
                IRS group = this.S((object) sourceNode);
                // With both endpoints GRE.U, the FE.LC tests on their O values decide which side's
                // O is used; equal O values use the source's, and if nothing holds, the source
                // node's group is kept.
                if ((sourceData.SE == GRE.U) && (targetData.SE == GRE.U))
                {
                    if (FE.LC(sourceData.O, targetData.O))
                    {
                        group = this.S((object) targetData.O);
                    }
                    else if (FE.LC(targetData.O, sourceData.O))
                    {
                        group = this.S((object) sourceData.O);
                    }
                    else if (targetData.O == sourceData.O)
                    {
                        group = this.S((object) sourceData.O);
                    }
                }
                else if (sourceData.SE == GRE.U)
                {
                    group = this.S((object) sourceData.O);
                }
                else if (targetData.SE == GRE.U)
                {
                    group = this.S((object) targetData.O);
                }
                this.S(node, group);
                group.P((object) node);
                this.S(group.agu, (DVE.OKE) data);
            }
        }

        /// <summary>
        /// For each layer index, calls S(layerList, i, layers) on every IRS entry in the root's
        /// layer-i list, as P fills it; plain node entries are skipped.
        /// </summary>
        public virtual void L(WVE layerList, GVE layers)
        {
            for (int i = 0; i < layerList.V(); i++)
            {
                for (QEE cell = ((IRS) this).S(i).LE; cell != null; cell = cell.T())
                {
                    if (cell.K is IRS)
                    {
                        ((IRS) cell.K).S(layerList, i, layers);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a group for a node at the given layer from the groups of its S(node, true)
        /// neighbours and then its S(node, false) neighbours; upward only changes the span offsets
        /// and which set the all-neighbours rule tests.
        /// </summary>
        private IRS S(int layer, KSE node, bool upward)
        {
            // Upward admits a group ending one layer below the given one, downward a group
            // starting one layer above; e.g. at layer 5, upward accepts a span 2..4 (4+1>=5) and
            // downward a span 6..9 (6-1<=5).
            int lowerOffset = upward ? 0 : 1;
            int upperOffset = upward ? 1 : 0;
            VAC depths = new VAC();
            IAC seen = new IAC();
            VSE neighbors = this.S(node, true);
            VAC counts = new VAC();
            MBE candidates = new MBE();
            // counts tallies how many neighbours each group holds directly. depths numbers each
            // candidate from the outermost group of its list (outermost 1), so a larger depth
            // means a more nested group.
            for (REE cursor = neighbors.OS(); cursor.O; cursor.G())
            {
                KSE neighbor = cursor.RE;
                IRS parent = this.S((object) neighbor);
                if (parent != null)
                {
                    if (counts.Q(parent))
                    {
                        int count = MAC.P((IConvertible) counts.M(parent));
                        counts.D(parent, (object) (count + 1));
                    }
                    else
                    {
                        counts.D(parent, (object) 1);
                    }
                }
                MBE path = this.S(neighbor);
                int depth = path.Count;
                for (QEE cell = path.LE; cell != null; cell = cell.T())
                {
                    IRS group = (IRS) cell.K;
                    if ((group.F.Z + upperOffset >= layer) && (group.agw.Z - lowerOffset <= layer) && !seen.Contains(group))
                    {
                        candidates.M(group);
                        seen.M(group);
                        depths.D(group, (object) depth);
                    }
                    depth--;
                }
            }
            // Upward, a candidate that directly holds every S(node, true) neighbour wins at once;
            // e.g. three neighbours all directly in G give a count of 3, equal to the neighbour
            // count.
            if (upward)
            {
                for (JU cursor = candidates.JE(); cursor.O; cursor.G())
                {
                    IRS group = (IRS) cursor.SE;
                    if (counts.Q(group) && (MAC.P((IConvertible) counts.M(group)) == neighbors.Count))
                    {
                        return group;
                    }
                }
            }
            // The second set reuses seen and counts after clearing them but keeps candidates and
            // depths, so groups met from both sets go to shared and new ones are appended to
            // candidates.
            VSE otherNeighbors = this.S(node, false);
            MBE otherCandidates = new MBE();
            MBE shared = new VSE();
            seen.Clear();
            counts.U();
            for (REE cursor = otherNeighbors.OS(); cursor.O; cursor.G())
            {
                KSE neighbor = cursor.RE;
                IRS parent = this.S((object) neighbor);
                if (parent != null)
                {
                    if (counts.Q(parent))
                    {
                        int count = MAC.P((IConvertible) counts.M(parent));
                        counts.D(parent, (object) (count + 1));
                    }
                    else
                    {
                        counts.D(parent, (object) 1);
                    }
                }
                MBE path = this.S(neighbor);
                int depth = path.Count;
                for (QEE cell = path.LE; cell != null; cell = cell.T())
                {
                    IRS group = (IRS) cell.K;
                    if ((group.F.Z + upperOffset >= layer) && (group.agw.Z - lowerOffset <= layer))
                    {
                        if (!seen.Contains(group))
                        {
                            otherCandidates.M(group);
                            seen.M(group);
                            if (depths.Q(group))
                            {
                                shared.M(group);
                            }
                            else
                            {
                                candidates.M(group);
                                depths.D(group, (object) depth);
                            }
                        }
                    }
                    depth--;
                }
            }
            // Downward, the all-neighbours rule is applied to the S(node, false) set instead.
            if (!upward)
            {
                for (JU cursor = otherCandidates.JE(); cursor.O; cursor.G())
                {
                    IRS group = (IRS) cursor.SE;
                    if (counts.Q(group) && (MAC.P((IConvertible) counts.M(group)) == otherNeighbors.Count))
                    {
                        return group;
                    }
                }
            }
            // Groups found from both sets are preferred; only when there are none do all
            // candidates compete, and an empty pool yields null.
            MBE pool = shared.G ? candidates : shared;
            if (pool.G)
            {
                return null;
            }
            // Starts from pool.W and keeps the deepest group; the strict comparison keeps the
            // earlier group on ties, e.g. shared depths 1 and 2 give the depth-2 group.
            IRS best = (IRS) pool.W;
            int bestDepth = MAC.P((IConvertible) depths.M(best));
            for (JU cursor = pool.JE(); cursor.O; cursor.G())
            {
                IRS group = (IRS) cursor.SE;
                int groupDepth = MAC.P((IConvertible) depths.M(group));
                if (bestDepth < groupDepth)
                {
                    best = group;
                    bestDepth = groupDepth;
                }
            }
            return best;
        }

        /// <summary>
        /// Starts from the node's UE() or YE() and replaces each GRE.F or GRE.V node met with the
        /// nodes from its YE(), keeping every other node as a result.
        /// </summary>
        private VSE S(KSE node, bool upward)
        {
            VSE result = new VSE();
            VSE pending = new VSE();
            if (upward)
            {
                pending.D((JU) node.UE());
            }
            else
            {
                pending.D((JU) node.YE());
            }
            while (!pending.G)
            {
                KSE current = pending.XS();
                HVE data = this.agy.T(current);
                if ((data.SE == GRE.F) || (data.SE == GRE.V))
                {
                    pending.D((JU) current.YE());
                    continue;
                }
                result.M((object) current);
            }
            return result;
        }

        /// <summary>
        /// Layer by layer, places each GRE.F node by the upward rule and each GRE.V node by the
        /// downward rule, passing the layer index as the layer; agu, membership and the S(node,
        /// data) adjustment follow.
        /// </summary>
        internal virtual void S(WVE layerList)
        {
            for (int i = 0; i < layerList.V(); i++)
            {
                for (QEE cell = layerList.R(i).Q.LE; cell != null; cell = cell.T())
                {
                    KSE node = (KSE) cell.K;
                    HVE data = this.agy.T(node);
                    if (data.SE == GRE.F)
                    {
                        IRS group = this.S(i, node, true);
                        ((DVE.OKE) data).L(group.agu);
                        this.S((object) node, group);
                        this.S(group.agu, (DVE.OKE) data);
                    }
                    else if (data.SE == GRE.V)
                    {
                        IRS group = this.S(i, node, false);
                        ((DVE.OKE) data).L(group.agu);
                        this.S((object) node, group);
                        this.S(group.agu, (DVE.OKE) data);
                    }
                }
            }
        }

        /// <summary>
        /// K runs on every group before any list is filled. Then, for each layer index j, each node
        /// joins its group's S(j) list, and a GRE.D node also adds its group to the parent group's
        /// S(j) list.
        /// </summary>
        public virtual void P(WVE layerList, GVE layers)
        {
            for (int i = 0; i < this.aha.get_Count(); i++)
            {
                IRS group = (IRS) this.aha.NS(i);
                group.K();
            }
            for (int j = 0; j < layerList.V(); j++)
            {
                XVE layer = layerList.R(j);
                for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
                {
                    KSE node = (KSE) cell.K;
                    IRS group = this.S((object) node);
                    GRS layerGroups = group.S(j);
                    layerGroups.M((object) node);
                    HVE data = layers.T(node);
                    if (data.SE == GRE.D)
                    {
                        IRS parent = this.S((object) group);
                        parent.S(j).M((object) group);
                    }
                }
            }
        }
    }
}
