/*
 * Rebuilds the edges of a graph whose nodes sit in a hierarchy, so that an edge between entries in
 * different places is carried by a chain of segment edges. All per-node and per-edge bookkeeping
 * lives in a shared exp context. eKx splits such edges into segments that climb from the source
 * entry via iv() and descend to the target entry, and stores the segment list on the edge. eKD
 * later drops those lists where eKT's router reports a cost no greater than the segment count, and
 * eKT rebuilds the chain from a router path, carrying state from one step to the next. The other
 * classes hide self-loops and extra or finder-chosen edges, order edges around hierarchy nodes,
 * hold a root hierarchy entry, and compute node insets from label bounds.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
    /// <summary>
    /// Turns one router path per edge into a chain of new edges. The first step creates
    /// currentEdge. Each inward, outward or group step ends currentEdge at a node and starts a
    /// fresh edge from there to the original target. The last step attaches the collected edgeParts
    /// list to the original edge. When incremental is set, the router is kept across edges and told
    /// about every finished segment.
    /// </summary>
    internal sealed class eKT
    {
        private exp context;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private exB hierarchy;
        /// <summary>
        /// Shared by all edges of one w(Ws) call when incremental is true; otherwise disposed and
        /// set to null after each edge, so the next edge gets a new router.
        /// </summary>
        private eKz router;
        /// <summary>
        /// Edge being extended from the last split node toward originalEdge.M; replaced at each
        /// split step.
        /// </summary>
        private Wv currentEdge;
        /// <summary>
        /// Paired edge most recently obtained from context.YW for currentEdge.
        /// </summary>
        private Wv reverseEdge;
        /// <summary>
        /// Input edge whose path is being replayed; its ends supply the endpoints of every new
        /// edge.
        /// </summary>
        private Wv originalEdge;
        /// <summary>
        /// Pieces of originalEdge built so far; started fresh in HandleFirstStep and attached to
        /// originalEdge in HandleLastStep, so every later step relies on the first step having run
        /// for the same edge.
        /// </summary>
        private Ws edgeParts;
        /// <summary>
        /// True by default; H and q clear it so that their router serves a single edge.
        /// </summary>
        private bool incremental = true;

        public eKT(exp context)
        {
            this.context = context;
            this.graph = this.context.d();
            this.hierarchy = this.context.e();
        }

        /// <summary>
        /// Disposes the router through Fe when one is still held, which only happens after an
        /// incremental w(Ws) run or after q has created one.
        /// </summary>
        public void w()
        {
            if (this.router != null)
            {
                this.router.Fe();
            }
        }

        /// <summary>
        /// Re-routes one edge with a throwaway instance. Non-incremental mode makes w(Ws) dispose
        /// the router after the edge, so the trailing w() finds it already null.
        /// </summary>
        public static void H(exp context, Wv edge)
        {
            eKT instance = new eKT(context);
            instance.incremental = false;
            instance.w(new Ws(edge));
            instance.w();
        }

        /// <summary>
        /// Returns true when the router's cost for the edge is not above the number of segments
        /// currently held for it. For example, cost 3.0 against 4 segments gives true, and 5.0
        /// against 4 gives false. The router is created here directly because w(Ws) is not called,
        /// and w() disposes it before returning.
        /// </summary>
        public static bool q(exp context, Wv edge)
        {
            Ws path = new Ws();
            // context.YC must return a list for the edge, since its count u is read below; eKD.p
            // checks this before calling.
            Ws segments = context.YC(edge);
            eKT instance = new eKT(context);
            instance.router = new eKz(context);
            instance.incremental = false;
            double cost = instance.router.FJ(edge, path);
            instance.w();
            return !(cost > segments.u);
        }

        /// <summary>
        /// For each edge, asks the router for a path from its source c to its target M and replays
        /// the path's steps; self-loops skip the router. The router is created lazily, so a
        /// non-incremental run, which nulls it after every edge, gets a fresh router per edge.
        /// </summary>
        public void w(Ws edges)
        {
            Wm cursor = edges.m();
            while (cursor.Q)
            {
                if (this.router == null)
                {
                    this.router = new eKz(this.context);
                }
                this.originalEdge = cursor.M;
                if (this.originalEdge.m)
                {
                    this.HandleSelfLoop(this.originalEdge);
                }
                else
                {
                    Ws path = this.router.C(this.originalEdge.c, this.originalEdge.M);
                    this.ProcessPath(path);
                }
                // In non-incremental mode the router serves only the edge just processed.
                if (!this.incremental)
                {
                    this.router.Fe();
                    this.router = null;
                }
                cursor.L();
            }
        }

        /// <summary>
        /// Getter of the incremental flag; the setter below pairs with it, and a(false) makes each
        /// edge use its own router.
        /// </summary>
        [SpecialName]
        public bool b()
        {
            return this.incremental;
        }

        [SpecialName]
        public void a(bool value)
        {
            this.incremental = value;
        }

        /// <summary>
        /// Appends the loop edge and then its paired edge from context.YW to the node's eQ list. In
        /// incremental mode the router is then updated with the ports that context.A gives for the
        /// list's A() entry, together with the loop edge.
        /// </summary>
        private void HandleSelfLoop(Wv edge)
        {
            WC node = edge.c;
            Wv reverse = this.context.YW(edge);
            Ws nodeEdges = this.context.eQ(node);
            nodeEdges.x(edge);
            nodeEdges.x(reverse);
            if (this.incremental)
            {
                Wv last = nodeEdges.A();
                exT ports = this.context.A(last);
                this.UpdateRouting(ports, edge);
            }
        }

        /// <summary>
        /// Dispatches each step on the type the router reports (0 first, 1 last, 2 group, 3 inward,
        /// 4 outward); any other value throws. The handlers share currentEdge and edgeParts, so the
        /// step order the router gives decides which edge each handler cuts.
        /// </summary>
        private void ProcessPath(Ws path)
        {
            Wv segment = null;
            Wm cursor = path.m();
            while (cursor.Q)
            {
                Wv step = cursor.M;
                int stepType = this.router.w(step);
                switch (stepType)
                {
                    case 0:
                        segment = this.HandleFirstStep(step);
                        break;
                    case 1:
                        segment = this.HandleLastStep(step);
                        break;
                    case 2:
                        segment = this.HandleGroupStep(step);
                        break;
                    case 3:
                        segment = this.HandleInwardStep(step);
                        break;
                    case 4:
                        segment = this.HandleOutwardStep(step);
                        break;
                    default:
                        throw new Exception("Bad routing edge type!");
                }
                // The first-step handler returns null and finishes no segment, so it is excluded.
                // Every other handler returns the edge it just completed, and the router is told
                // about it at the ports of the step's source node.
                if (this.incremental && stepType != 0)
                {
                    exT ports = this.router.ta(step.c);
                    this.UpdateRouting(ports, segment);
                }
                cursor.L();
            }
        }

        /// <summary>
        /// Starts the chain. Creates currentEdge between the original endpoints and places it at
        /// the source beside the router port edge from that source, which is null if none matches.
        /// Then begins a new edgeParts list holding currentEdge; each part stores its own cell in
        /// the list and its owner, originalEdge.
        /// </summary>
        private Wv HandleFirstStep(Wv step)
        {
            this.currentEdge = this.graph.x(this.originalEdge.c, this.originalEdge.M);
            Wv incoming = this.FindIncomingEdge(this.originalEdge.c, step.M);
            this.context.Y(this.originalEdge.c, incoming, this.currentEdge);
            this.edgeParts = new Ws();
            eO part = this.edgeParts.Y(this.currentEdge);
            this.context.Fh(this.currentEdge, part);
            this.context.FP(this.currentEdge, this.originalEdge);
            return null;
        }

        /// <summary>
        /// Closes the chain. Places the paired edge of currentEdge at the original target beside
        /// the matching port edge, then hands the whole edgeParts list to originalEdge. Returns
        /// currentEdge as the last finished segment.
        /// </summary>
        private Wv HandleLastStep(Wv step)
        {
            this.reverseEdge = this.context.YW(this.currentEdge);
            Wv incoming = this.FindIncomingEdge(this.originalEdge.M, step.c);
            this.context.Y(this.originalEdge.M, incoming, this.reverseEdge);
            this.context.Fh(this.originalEdge, this.edgeParts);
            return this.currentEdge;
        }

        /// <summary>
        /// Ends currentEdge at the node the router gives for the step and continues from there. The
        /// new paired edge is inserted at that node, relative to the first edge reached through eI
        /// whose source is the node. The fresh currentEdge is placed beside that edge's eQ link,
        /// flipped with Z if the link does not start at the node. The finished edge is linked
        /// forward to the new one through Fh.
        /// </summary>
        private Wv HandleInwardStep(Wv step)
        {
            WC node = this.router.A(step);
            this.graph.v(this.currentEdge, this.currentEdge.c, node);
            this.reverseEdge = this.context.YW(this.currentEdge);
            Wv previous = this.FindEdgeAt(node, this.reverseEdge);
            this.context.A(node, previous, this.reverseEdge);
            Wv finished = this.currentEdge;
            this.currentEdge = this.graph.x(node, this.originalEdge.M);
            Wv linked = this.context.eQ(previous);
            if (linked.c != node)
            {
                linked = this.context.Z(linked);
            }
            this.context.C(node, linked, this.currentEdge);
            this.context.Fh(finished, this.currentEdge);
            eO part = this.edgeParts.Y(this.currentEdge);
            this.context.Fh(this.currentEdge, part);
            this.context.FP(this.currentEdge, this.originalEdge);
            return finished;
        }

        /// <summary>
        /// Same split as HandleInwardStep, but placement comes from the router port edge at step.M
        /// that starts at the node. The paired edge goes beside that port's eQ link, and the fresh
        /// currentEdge beside the port edge itself. Here the new edge is linked back to the
        /// finished one, the opposite direction of the inward case.
        /// </summary>
        private Wv HandleOutwardStep(Wv step)
        {
            WC node = this.router.A(step);
            this.graph.v(this.currentEdge, this.currentEdge.c, node);
            this.reverseEdge = this.context.YW(this.currentEdge);
            Wv incoming = this.FindIncomingEdge(node, step.M);
            Wv linked = this.context.eQ(incoming);
            if (linked.c != node)
            {
                linked = this.context.Z(linked);
            }
            this.context.C(node, linked, this.reverseEdge);
            Wv finished = this.currentEdge;
            this.currentEdge = this.graph.x(node, this.originalEdge.M);
            this.context.A(node, incoming, this.currentEdge);
            eO part = this.edgeParts.Y(this.currentEdge);
            this.context.Fh(this.currentEdge, part);
            this.context.FP(this.currentEdge, this.originalEdge);
            this.context.Fh(this.currentEdge, finished);
            return finished;
        }

        /// <summary>
        /// Puts a new group node into the router edge for this step, splits that edge's segment
        /// into two pieces through the group node, and ends currentEdge there. The group's
        /// hierarchy entry goes under targetEntry when one endpoint's entry is the other's iv(),
        /// and under targetEntry.iv() otherwise.
        /// </summary>
        private Wv HandleGroupStep(Wv step)
        {
            Wv edge = this.router.Y(step);
            Wv reverse = this.context.Z(edge);
            Wv toTarget = null;
            Wv toSource = null;
            Wv fromTarget = null;
            Wv fromSource = null;
            WC target = edge.M;
            WC source = edge.c;
            WC groupNode = null;
            exm targetEntry = this.hierarchy.a(target);
            exm sourceEntry = this.hierarchy.a(source);
            bool swapped = false;
            // When the source's entry is the target's iv(), the two ends, their entries, and edge
            // and reverse are exchanged. The next test then always holds for this case, so only
            // one layout has to be handled; swapped records the exchange for placing currentEdge
            // later.
            if (sourceEntry == targetEntry.iv())
            {
                swapped = true;
                WC node = target;
                target = source;
                source = node;
                exm entry = targetEntry;
                targetEntry = sourceEntry;
                sourceEntry = entry;
                Wv temp = reverse;
                reverse = edge;
                edge = temp;
            }
            if (targetEntry == sourceEntry.iv())
            {
                groupNode = this.graph.w();
                this.context.eL(groupNode);
                exm groupEntry = this.hierarchy.FR(targetEntry, groupNode);
                targetEntry.a((exa)groupEntry);
                // context.Y picks which edge of the pair is split. If it holds for reverse, edge
                // is split into fromSource and toTarget; otherwise reverse is split into
                // fromTarget and toSource. The new pieces are added to the owner's parts list
                // using the split edge's cell ea, and they inherit its owner; the split edge is
                // then removed from that list.
                if (this.context.Y(reverse))
                {
                    Wv next = this.context.YB(edge);
                    Wv linked = this.context.eQ(edge);
                    Wv owner = this.context.YY(edge);
                    Ws parts = this.context.YC(owner);
                    this.context.YX(owner);
                    toTarget = this.graph.x(groupNode, target);
                    fromTarget = this.context.YW(toTarget);
                    fromSource = this.graph.x(source, groupNode);
                    toSource = this.context.YW(fromSource);
                    this.context.FP(toTarget, owner);
                    this.context.FP(fromSource, owner);
                    eO cell = parts.H(fromSource, this.context.ea(edge));
                    this.context.Fh(fromSource, cell);
                    cell = parts.H(toTarget, this.context.ea(edge));
                    this.context.Fh(toTarget, cell);
                    parts.Remove(edge);
                    this.context.Fh(toTarget, linked);
                    // The chain neighbour after the split edge is relinked to fromSource only when
                    // it still has an eQ link of its own.
                    if (next != null && this.context.eQ(next) != null)
                    {
                        this.context.Fh(next, fromSource);
                    }
                }
                else
                {
                    Wv previous = this.context.YJ(reverse);
                    Wv linked = this.context.eQ(reverse);
                    Wv owner = this.context.YY(reverse);
                    Ws parts = this.context.YC(owner);
                    this.context.YX(owner);
                    fromTarget = this.graph.x(target, groupNode);
                    toTarget = this.context.YW(fromTarget);
                    toSource = this.graph.x(groupNode, source);
                    fromSource = this.context.YW(toSource);
                    this.context.FP(fromTarget, owner);
                    this.context.FP(toSource, owner);
                    eO cell = parts.H(fromTarget, this.context.ea(reverse));
                    this.context.Fh(fromTarget, cell);
                    cell = parts.H(toSource, this.context.ea(reverse));
                    this.context.Fh(toSource, cell);
                    parts.Remove(reverse);
                    this.context.Fh(fromTarget, linked);
                    if (previous != null && this.context.eQ(previous) != null)
                    {
                        this.context.Fh(previous, toSource);
                    }
                }
                // Replaces the old pair at both ends with the new pieces and lists both group-side
                // pieces in the group node's eQ list; only after that is the old pair taken out of
                // the graph.
                this.context.T(target, reverse, fromTarget);
                this.context.eQ(groupNode).Add(toTarget);
                this.context.gn(source, edge, fromSource);
                this.context.eQ(groupNode).Add(toSource);
                this.HideOrRemove(reverse);
                this.HideOrRemove(edge);
            }
            else
            {
                groupNode = this.graph.w();
                this.context.eL(groupNode);
                exm parentEntry = (exm)targetEntry.iv();
                exm groupEntry = this.hierarchy.FR(parentEntry, groupNode);
                parentEntry.a((exa)groupEntry);
                if (this.context.Y(reverse))
                {
                    fromSource = this.graph.x(source, groupNode);
                    toSource = this.context.YW(fromSource);
                    toTarget = this.graph.x(groupNode, target);
                    fromTarget = this.context.YW(toTarget);
                    Wv owner = this.context.YY(edge);
                    // Without an owner, the split edge itself becomes the owner: it gets a new
                    // parts list holding the two pieces, the same layout eKx.Y sets up for a split
                    // edge.
                    if (owner != null)
                    {
                        this.context.YX(owner);
                        Ws parts = this.context.YC(owner);
                        Wv previous = this.context.YJ(edge);
                        Wv next = this.context.YB(edge);
                        eO cell = parts.H(fromSource, this.context.ea(edge));
                        this.context.Fh(fromSource, cell);
                        cell = parts.H(toTarget, this.context.ea(edge));
                        this.context.Fh(toTarget, cell);
                        parts.Remove(edge);
                        this.context.FP(fromSource, owner);
                        this.context.FP(toTarget, owner);
                        // A chain neighbour is relinked only if its eQ link still points at the
                        // split edge, so links that already point elsewhere are kept.
                        if (previous != null && this.context.eQ(previous) == edge)
                        {
                            this.context.Fh(previous, toTarget);
                        }
                        if (next != null && this.context.eQ(next) == edge)
                        {
                            this.context.Fh(next, fromSource);
                        }
                    }
                    else
                    {
                        Ws parts = new Ws();
                        this.context.Fh(edge, parts);
                        eO cell = parts.Y(fromSource);
                        this.context.Fh(fromSource, cell);
                        cell = parts.Y(toTarget);
                        this.context.Fh(toTarget, cell);
                        this.context.FP(fromSource, edge);
                        this.context.FP(toTarget, edge);
                        this.context.YX(edge);
                    }
                }
                else
                {
                    fromTarget = this.graph.x(target, groupNode);
                    toTarget = this.context.YW(fromTarget);
                    toSource = this.graph.x(groupNode, source);
                    fromSource = this.context.YW(toSource);
                    Wv owner = this.context.YY(reverse);
                    if (owner != null)
                    {
                        this.context.YX(owner);
                        Ws parts = this.context.YC(owner);
                        Wv previous = this.context.YJ(reverse);
                        Wv next = this.context.YB(reverse);
                        eO cell = parts.H(fromTarget, this.context.ea(reverse));
                        this.context.Fh(fromTarget, cell);
                        cell = parts.H(toSource, this.context.ea(reverse));
                        this.context.Fh(toSource, cell);
                        parts.Remove(reverse);
                        this.context.FP(fromTarget, owner);
                        this.context.FP(toSource, owner);
                        if (previous != null && this.context.eQ(previous) == reverse)
                        {
                            this.context.Fh(previous, toSource);
                        }
                        if (next != null && this.context.eQ(next) == reverse)
                        {
                            this.context.Fh(next, fromTarget);
                        }
                    }
                    else
                    {
                        Ws parts = new Ws();
                        this.context.Fh(reverse, parts);
                        eO cell = parts.Y(fromTarget);
                        this.context.Fh(fromTarget, cell);
                        cell = parts.Y(toSource);
                        this.context.Fh(toSource, cell);
                        this.context.FP(fromTarget, reverse);
                        this.context.FP(toSource, reverse);
                        this.context.YX(reverse);
                    }
                }
                this.context.gn(target, reverse, fromTarget);
                this.context.eQ(groupNode).Add(toTarget);
                this.context.gn(source, edge, fromSource);
                this.context.eQ(groupNode).Add(toSource);
                this.HideOrRemove(reverse);
                this.HideOrRemove(edge);
            }
            // From here currentEdge is ended at the group node, and a fresh edge is started from
            // the group node toward originalEdge.M.
            this.context.YX(this.originalEdge);
            this.graph.v(this.currentEdge, this.currentEdge.c, groupNode);
            Wv finished = this.currentEdge;
            Wv finishedReverse = this.context.YW(finished);
            // In both branches, the finished part's paired edge goes beside the group link toward
            // the router edge's original source end, and the new currentEdge goes beside the link
            // toward its original target end. After a swap those two links are the ones named
            // toTarget and toSource respectively.
            if (swapped)
            {
                this.context.C(groupNode, toTarget, finishedReverse);
            }
            else
            {
                this.context.C(groupNode, toSource, finishedReverse);
            }
            this.currentEdge = this.graph.x(groupNode, this.originalEdge.M);
            if (swapped)
            {
                this.context.C(groupNode, toSource, this.currentEdge);
            }
            else
            {
                this.context.C(groupNode, toTarget, this.currentEdge);
            }
            this.context.FP(this.currentEdge, this.originalEdge);
            eO part = this.edgeParts.Y(this.currentEdge);
            this.context.Fh(this.currentEdge, part);
            return finished;
        }

        /// <summary>
        /// Follows the eI successor chain from start and returns the first edge whose source is
        /// node; start itself is reached again only after a full round. The walk has no bound, so
        /// the chain must contain such an edge.
        /// </summary>
        private Wv FindEdgeAt(WC node, Wv start)
        {
            Wv current = this.context.eI(start);
            while (current.c != node)
            {
                current = this.context.eI(current);
            }
            return current;
        }

        /// <summary>
        /// Scans the router's port list at node for the first edge whose source is source. Returns
        /// null when none matches, and callers pass that null on to the context unchanged.
        /// </summary>
        private Wv FindIncomingEdge(WC source, WC node)
        {
            Wv result = null;
            exT ports = this.router.ta(node);
            Wm cursor = ports.w();
            while (cursor.Q)
            {
                if (cursor.M.c == source)
                {
                    result = cursor.M;
                    break;
                }
                cursor.L();
            }
            return result;
        }

        /// <summary>
        /// Has the context work out which port groups change when the edge is placed, using Fh or
        /// gn depending on whether context.ee holds for the edge's target node, and passes the
        /// result to router.FJ.
        /// </summary>
        private void UpdateRouting(exT ports, Wv edge)
        {
            WC target = edge.M;
            exT[] changed;
            if (!this.context.ee(target))
            {
                changed = this.context.Fh(ports, edge);
            }
            else
            {
                changed = this.context.gn(ports, edge, target);
            }
            this.router.FJ(ports, changed);
        }

        /// <summary>
        /// Edges for which context.ee holds are passed to graph.rq; all others go to graph.PB.
        /// </summary>
        private void HideOrRemove(Wv edge)
        {
            if (this.context.ee(edge))
            {
                this.graph.rq(edge);
                return;
            }
            this.graph.PB(edge);
        }
    }

    internal sealed partial class eKD
    {
        /// <summary>
        /// Undoes eKx splits wherever the router does no worse. Edges are handled in descending eK
        /// order, and an edge's segments are removed and rerouted only when eKT.q agrees.
        /// </summary>
        private exp context;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private exB hierarchy;
        private Wv currentEdge;

        public eKD(exp context)
        {
            this.currentEdge = null;
            this.context = context;
            this.graph = this.context.d();
            this.hierarchy = this.context.e();
        }

        /// <summary>
        /// Sorts the input list in place first, so edges with higher eK come before lower ones. An
        /// edge qualifies when context.eM is false for it and eK is at least 1; its segment list
        /// from YC must also be non-null, since eKT.q reads its count.
        /// </summary>
        public void p(Ws edges)
        {
            this.r(edges);
            Wm cursor = edges.m();
            while (cursor.Q)
            {
                this.currentEdge = cursor.M;
                if (!this.context.eM(this.currentEdge) && this.context.eK(this.currentEdge) >= 1)
                {
                    Ws segments = this.context.YC(this.currentEdge);
                    // The cost check comes first, so a costlier route leaves the existing segments
                    // untouched. The segments are removed with q before eKT.H builds the new
                    // chain.
                    if (segments != null && eKT.q(this.context, this.currentEdge))
                    {
                        this.q(segments);
                        eKT.H(this.context, this.currentEdge);
                    }
                }
                cursor.L();
            }
        }

        public void q(Ws edges)
        {
            Wm cursor = edges.m();
            while (cursor.Q)
            {
                this.Y(cursor.M);
                cursor.L();
            }
        }

        /// <summary>
        /// Removes one segment edge and its pair from the graph after updating both endpoint nodes.
        /// Which context call each end gets depends on the hierarchy: when one end's entry is the
        /// other's iv(), that end gets Fh and the other Fg; otherwise both ends get Fg. Afterwards
        /// w runs only on Fg ends for which context.ee holds.
        /// </summary>
        public void Y(Wv edge)
        {
            Wv reverse = this.context.Z(edge);
            this.context.YB(edge);
            this.context.YJ(edge);
            WC source = edge.c;
            WC target = edge.M;
            exa sourceEntry = this.hierarchy.a(source);
            exa targetEntry = this.hierarchy.a(target);
            if (sourceEntry == targetEntry.iv())
            {
                this.context.Fh(source, edge);
                this.context.Fg(target, reverse);
                this.graph.rq(edge);
                this.graph.rq(reverse);
                if (this.context.ee(target))
                {
                    this.w(target);
                }
            }
            else if (targetEntry == sourceEntry.iv())
            {
                this.context.Fh(target, reverse);
                this.context.Fg(source, edge);
                this.graph.rq(edge);
                this.graph.rq(reverse);
                if (this.context.ee(source))
                {
                    this.w(source);
                }
            }
            else
            {
                this.context.Fg(target, reverse);
                this.context.Fg(source, edge);
                this.graph.rq(edge);
                this.graph.rq(reverse);
                if (this.context.ee(source))
                {
                    this.w(source);
                }
                if (this.context.ee(target))
                {
                    this.w(target);
                }
            }
        }

        /// <summary>
        /// Sorts the list in place through cG, using the descending comparer below.
        /// </summary>
        private void r(Ws edges)
        {
            edges.cG(new eKD.SegmentCountComparer(this));
        }

        internal sealed class SegmentCountComparer : IComparer
        {
            private readonly eKD owner;

            public int Compare(object first, object second)
            {
                Wv firstEdge = (Wv)first;
                Wv secondEdge = (Wv)second;
                // eK of the second edge is passed before eK of the first, which reverses the order
                // WD.I would give for the arguments in their own order.
                return WD.I(this.owner.context.eK(secondEdge), this.owner.context.eK(firstEdge));
            }

            internal SegmentCountComparer(eKD owner)
            {
                this.owner = owner;
            }
        }
    }

    /// <summary>
    /// Splits every edge whose endpoint entries differ into a chain of segment edges, one per step
    /// between hierarchy entries.
    /// </summary>
    internal sealed class eKx
    {
        private exp context;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private exB hierarchy;

        public eKx(exp context)
        {
            this.context = context;
            this.graph = this.context.d();
            this.hierarchy = this.context.e();
        }

        public static Ws r(exp context)
        {
            eKx splitter = new eKx(context);
            return splitter.G();
        }

        /// <summary>
        /// The VJ() array is read once, so segments created by Y are not visited in this loop. All
        /// calls run between context.Qb and context.QL. Returns only the edges that were split.
        /// </summary>
        public Ws G()
        {
            Ws splitEdges = new Ws();
            this.context.Qb();
            Wv[] edges = this.graph.VJ();
            for (int i = 0; i < edges.Length; i++)
            {
                if (this.Y(edges[i]) != null)
                {
                    splitEdges.Add(edges[i]);
                }
            }
            this.context.QL();
            return splitEdges;
        }

        /// <summary>
        /// Returns null for edges that are not in the graph (Pa false) or whose endpoint entries
        /// satisfy exU.q. Otherwise builds, records and returns the segment list, and hides the
        /// edge and its pair. When context.Y holds for the given edge, its Z pair is split instead,
        /// so only one edge of the pair is processed.
        /// </summary>
        public Ws Y(Wv edge)
        {
            if (!this.graph.Pa(edge))
            {
                return null;
            }
            if (this.context.Y(edge))
            {
                edge = this.context.Z(edge);
            }
            Wv reverse = this.context.Z(edge);
            Ws segments = null;
            exm sourceEntry = this.hierarchy.a(edge.c);
            exm targetEntry = this.hierarchy.a(edge.M);
            if (exU.q(sourceEntry, targetEntry))
            {
                return null;
            }
            eB pending = new eB();
            segments = new Ws();
            this.context.Fh(edge, segments);
            // First lifts the target side until its iu() is no longer above the source's, saving
            // each entry passed in pending.
            while (targetEntry.iu() > sourceEntry.iu())
            {
                pending.K(targetEntry);
                targetEntry = (exm)targetEntry.iv();
            }
            Wv previous = null;
            Wv last = null;
            // Then climbs the source: each round adds an up segment from the source entry's node
            // to its iv() entry's node. While both entries share the same iu(), the target is
            // lifted and saved as well. The loop ends once exU.q holds for the pair.
            while (!exU.q(sourceEntry, targetEntry))
            {
                exm parent = (exm)sourceEntry.iv();
                Wv up = this.graph.x(sourceEntry.a(), parent.a());
                this.context.YW(up);
                eO cell = segments.Y(up);
                this.context.Fh(up, cell);
                this.context.FP(up, edge);
                // Consecutive up segments are chained through Fh(previous, up).
                if (previous != null)
                {
                    this.context.Fh(previous, up);
                }
                if (sourceEntry.iu() == targetEntry.iu())
                {
                    pending.K(targetEntry);
                    targetEntry = (exm)targetEntry.iv();
                }
                previous = up;
                sourceEntry = parent;
            }
            // The entry where the climb ended is saved too. Draining pending then gives one down
            // segment per entry, from the current entry's node to that entry's node.
            pending.K(targetEntry);
            while (!pending.k)
            {
                targetEntry = (exm)pending.x();
                Wv down = this.graph.x(sourceEntry.a(), targetEntry.a());
                this.context.YW(down);
                eO cell = segments.Y(down);
                this.context.Fh(down, cell);
                this.context.FP(down, edge);
                this.context.Fh(down, last);
                // Only the first down segment is linked from the last up segment; later down
                // segments are linked to their predecessor through Fh(down, last).
                if (previous != null && last == null)
                {
                    this.context.Fh(previous, down);
                }
                last = down;
                previous = down;
                sourceEntry = targetEntry;
            }
            // The original edge is replaced at its source by segments.q(), and its pair at the
            // target by the Z pair of segments.A(). Both original edges are then hidden with PB.
            this.context.gn(edge.c, edge, segments.q());
            this.context.gn(edge.M, reverse, this.context.Z(segments.A()));
            this.graph.PB(edge);
            this.graph.PB(reverse);
            return segments;
        }
    }

    /// <summary>
    /// Sets the edge order at each hierarchy node. It visits entries through exR.l, and for each
    /// node that is not skipped and has edges, rebuilds its eM list from the eI cycle and then
    /// reorders its eQ list to match.
    /// </summary>
    internal sealed class eKK
    {
        private exp context;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private exB hierarchy;

        public eKK(exp context)
        {
            this.context = context;
            this.graph = this.context.d();
            this.hierarchy = this.context.e();
        }

        public static void q(exp context)
        {
            eKK sorter = new eKK(context);
            sorter.G();
        }

        public void G()
        {
            this.context.Qb();
            exR.l(new eKK.NodeVisitor(this), this.hierarchy);
        }

        /// <summary>
        /// Starts at the first eM edge (eB.S) and walks the eI cycle until it is back at that edge.
        /// An edge ending at the node is swapped for its Z pair before the walk goes on; edges
        /// starting at the node are collected in walk order. The result replaces the node's list
        /// through Fh. The walk ends only if the cycle returns to the first edge.
        /// </summary>
        public void w(WC node)
        {
            Ws edges = this.context.eM(node);
            Ws ordered = new Ws();
            Wv first = (Wv)((eB)edges).S;
            Wv current = this.context.eI(first);
            ordered.x(first);
            while (first != current)
            {
                if (current.M == node)
                {
                    current = this.context.Z(current);
                }
                else
                {
                    if (current.c == node)
                    {
                        ordered.x(current);
                    }
                    current = this.context.eI(current);
                }
            }
            this.context.Fh(node, ordered);
        }

        /// <summary>
        /// For each edge in eM order, takes its eQ link, flipped with Z if the link ends at the
        /// node, and moves it from the list eQ(node) returns into the new order. Links that no eM
        /// edge refers to keep their old order at the end. The result is stored with Fg.
        /// </summary>
        public void p(WC node)
        {
            Ws edges = this.context.eM(node);
            Ws remaining = this.context.eQ(node);
            Ws ordered = new Ws();
            Wm cursor = edges.m();
            while (cursor.Q)
            {
                Wv edge = cursor.M;
                Wv linked = this.context.eQ(edge);
                if (node == linked.M)
                {
                    linked = this.context.Z(linked);
                }
                ordered.x(linked);
                remaining.Remove(linked);
                cursor.L();
            }
            ordered.g((WG)remaining);
            this.context.Fg(node, ordered);
        }

        private sealed class NodeVisitor : exv
        {
            private readonly eKK owner;

            public void eF(exO item)
            {
                exm entry = (exm)item;
                WC node = entry.a();
                // Entries with ix() set are skipped entirely, including the et call.
                if (entry.ix())
                {
                    return;
                }
                Ws edges = this.owner.context.eM(node);
                // Reordering needs at least one edge, because w reads the first edge of the list.
                // Entries with iw() set skip reordering but still get et.
                if (!entry.iw() && edges.u != 0)
                {
                    this.owner.w(node);
                    this.owner.p(node);
                }
                this.owner.context.et(node);
            }

            internal NodeVisitor(eKK owner)
            {
                this.owner = owner;
            }
        }
    }

    /// <summary>
    /// Hides self-loops and every edge after the first between the same two nodes, then runs the
    /// base eKs work (ty) on the remaining graph using an eKi built from the graph and hierarchy.
    /// All hidden edges are collected in hiddenEdges for g2.
    /// </summary>
    internal sealed class eKH : eKs, eKW
    {
        private Ws hiddenEdges;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        public eKH()
        {
            this.hiddenEdges = new Ws();
        }

        /// <summary>
        /// Loops and extra edges are hidden before bxm and ty run. Afterwards each edge for which
        /// edgeData.MD holds gets context.FP(edge, true), its dK flag cleared, and context.Fg set
        /// to MM(edge). The base class's g() list is appended to hiddenEdges, and edgeData is
        /// released with Re.
        /// </summary>
        public void tB(exp context)
        {
            this.graph = context.d();
            eKe edgeData = new eKe(this.graph);
            this.hiddenEdges.Clear();
            this.HideSelfLoops();
            this.HideParallelEdges();
            this.bxm = new eKi(context.d(), context.e());
            this.ty(edgeData);
            Wm cursor = this.graph.VA();
            while (cursor.Q)
            {
                Wv edge = cursor.M;
                if (edgeData.MD(edge))
                {
                    context.FP(edge, true);
                    ((eLy)edgeData).dK(edge, false);
                    Wv value = edgeData.MM(edge);
                    context.Fg(edge, value);
                }
                cursor.L();
            }
            this.hiddenEdges.g((WG)this.g());
            edgeData.Re();
        }

        [SpecialName]
        public Ws g2()
        {
            return this.hiddenEdges;
        }

        /// <summary>
        /// Every edge whose m is set is added with K and hidden with PB.
        /// </summary>
        private void HideSelfLoops()
        {
            Wm cursor = this.graph.VA();
            while (cursor.Q)
            {
                if (cursor.M.m)
                {
                    this.hiddenEdges.K(cursor.M);
                    this.graph.PB(cursor.M);
                }
                cursor.L();
            }
        }

        /// <summary>
        /// For each node, keeps the first edge seen toward each neighbour and hides every further
        /// edge to that neighbour. For example, edges e1 and e2 to B and e3 to C keep e1 and e3 and
        /// hide e2. The map from VP holds the first edge per neighbour; it is cleared after each
        /// node and handed back with ra at the end.
        /// </summary>
        private void HideParallelEdges()
        {
            WR lastEdge = this.graph.VP();
            WB nodes = this.graph.VD();
            while (nodes.Q)
            {
                WC node = nodes.f;
                Wm cursor = node.YV();
                while (cursor.Q)
                {
                    Wv edge = cursor.M;
                    WC opposite = edge.q(node);
                    Wv known = (Wv)lastEdge.U((object)opposite);
                    // An edge already recorded for this neighbour is neither hidden nor recorded
                    // again.
                    if (known != edge)
                    {
                        if (known != null)
                        {
                            this.hiddenEdges.K(edge);
                            this.graph.PB(edge);
                        }
                        else
                        {
                            lastEdge.U((object)opposite, (object)edge);
                        }
                    }
                    cursor.L();
                }
                // Resetting the neighbours' entries to null gives the next node an empty map
                // without creating a new one.
                cursor = node.YV();
                while (cursor.Q)
                {
                    Wv edge = cursor.M;
                    WC opposite = edge.q(node);
                    lastEdge.U((object)opposite, (object)null);
                    cursor.L();
                }
                nodes.L();
            }
            this.graph.ra(lastEdge);
        }
    }

    /// <summary>
    /// Hides the edges an eKR finder selects and calls context.YW for each edge the finder reports
    /// through e(). The hidden edges stay available through g2.
    /// </summary>
    internal sealed class eKv : eKW
    {
        private Ws hiddenEdges;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        public eKv()
        {
            this.hiddenEdges = new Ws();
        }

        public void tB(exp context)
        {
            this.graph = context.d();
            this.hiddenEdges.Clear();
            eKR finder = new eKR(context.d(), context.e());
            finder.U();
            this.hiddenEdges.g((WG)finder.c());
            Wm cursor = this.hiddenEdges.m();
            while (cursor.Q)
            {
                this.graph.PB(cursor.M);
                cursor.L();
            }
            Wm added = finder.e().m();
            while (added.Q)
            {
                context.YW(added.M);
                added.L();
            }
            // finder.o() runs last, after both of the finder's lists have been read.
            finder.o();
        }

        [SpecialName]
        public Ws g2()
        {
            return this.hiddenEdges;
        }
    }

    /// <summary>
    /// Holds a replaceable root hierarchy entry. Iterators over it are exG instances, optionally
    /// filtered, and are finished by passing them back to a(exG).
    /// </summary>
    internal class eKm : exC
    {
        public eKm()
        {
        }

        public virtual void a(exa entry)
        {
            this.rootEntry = entry;
        }

        public virtual void en(exa entry)
        {
            entry.w();
        }

        public virtual exG m()
        {
            return new exG(this);
        }

        public virtual exG a(eKO filter)
        {
            exG iterator = new exG(this);
            iterator.ec(filter);
            return iterator;
        }

        public virtual void a(exG iterator)
        {
            iterator.q();
        }

        [SpecialName]
        public virtual exO gy()
        {
            return this.rootEntry;
        }

        protected exa rootEntry;
    }

    /// <summary>
    /// Computes per-node insets so that a node's area covers its labels. It then gives each node's
    /// inner rectangle, plus its label rectangles placed around the inner rectangle's center.
    /// </summary>
    internal sealed class eKB
    {
        private eHq insetCalculator;
        private WR nodeInsets;

        public eKB()
        {
            this.insetCalculator = null;
            this.nodeInsets = null;
        }

        /// <summary>
        /// For each node with labels in the Kv.u map, grows the node's bounds by each label
        /// rectangle placed around graph.s of the node. When the vH.l check of the plain bounds
        /// against the grown bounds fails, it asks the calculator for insets and stores them per
        /// node. Without a label map, no insets are stored.
        /// </summary>
        public void FF(TK graph, int mode)
        {
            this.insetCalculator = new eHq(graph, mode);
            WH labelMap = graph.Pt(Kv.u);
            this.nodeInsets = TJ.m();
            if (labelMap != null)
            {
                WB nodes = graph.VD();
                while (nodes.Q)
                {
                    WC node = nodes.f;
                    WL bounds = graph.wj(node);
                    KH[] labels = (KH[])labelMap.U(nodes.f);
                    if (labels != null && labels.Length > 0)
                    {
                        for (int j = 0; j < labels.Length; j++)
                        {
                            KH label = labels[j];
                            WL labelBounds = this.Y(label.y.l, graph.s(node));
                            bounds = this.X(bounds, labelBounds);
                        }
                    }
                    WL nodeBounds = graph.wj(node);
                    if (!vH.l<object, object>(nodeBounds, bounds, 615, 'ȝ'))
                    {
                        // Each argument is how far the grown bounds reach past the node on one
                        // side: near V, far V, near u, far u. For example, a node with V 0 and a
                        // 10, grown to V -5 and a 20, gives 5 for both V sides.
                        eHq.Rlj insets = this.insetCalculator.S(node, nodeBounds.V - bounds.V, bounds.V + bounds.a - nodeBounds.V - nodeBounds.a, nodeBounds.u - bounds.u, bounds.u + bounds.L - nodeBounds.u - nodeBounds.L);
                        this.nodeInsets.U((object)node, (object)insets);
                    }
                    nodes.L();
                }
            }
        }

        /// <summary>
        /// With stored insets and a label map, returns the node's bounds moved in by the insets,
        /// followed by one rectangle per label placed around the inner rectangle's center.
        /// Otherwise returns just the node's bounds.
        /// </summary>
        public eB FF(TK graph, WC node)
        {
            eB result = new eB();
            WH labelMap = graph.Pt(Kv.u);
            WL bounds = graph.wj(node);
            // nodeInsets is null until FF(TK, int) has run, and then every node gets its plain
            // bounds.
            eHq.Rlj insets = this.nodeInsets != null ? (eHq.Rlj)this.nodeInsets.U((object)node) : null;
            if (labelMap != null && insets != null)
            {
                double top = insets.a();
                double bottom = insets.h();
                double left = insets.c();
                double right = insets.b();
                // Example: bounds u 0, V 0, L 20, a 30 with insets a 5, h 5, c 2, b 3 give inner u
                // 2, V 5, L 15, a 20.
                WL inner = new WL(bounds.u + left, bounds.V + top, bounds.L - left - right, bounds.a - top - bottom);
                result.Add(inner);
                KH[] labels = (KH[])labelMap.U(node);
                if (labels != null && labels.Length > 0)
                {
                    for (int j = 0; j < labels.Length; j++)
                    {
                        KH label = labels[j];
                        WL labelBounds = this.Y(label.y.l, this.q(inner));
                        result.Add(labelBounds);
                    }
                }
                return result;
            }
            result.Add(bounds);
            return result;
        }

        /// <summary>
        /// Midpoint on each axis is the position plus half the extent; for example, u 2 with L 15
        /// gives 9.5.
        /// </summary>
        private ex q(WL rect)
        {
            return new ex(rect.u + rect.L * 0.5, rect.V + rect.a * 0.5);
        }

        /// <summary>
        /// Places a label rectangle by adding its offsets g and H to the center point's
        /// coordinates, keeping its extents L and a.
        /// </summary>
        private WL Y(WL rect, ex center)
        {
            return new WL(center.y + rect.g, center.w + rect.H, rect.L, rect.a);
        }

        /// <summary>
        /// Disposes the calculator through Y. Stored insets remain for later FF(TK, WC) calls.
        /// </summary>
        public void q()
        {
            if (this.insetCalculator != null)
            {
                this.insetCalculator.Y();
            }
            this.insetCalculator = null;
        }

        /// <summary>
        /// Builds a rectangle from eTi.m of the two near edges and eWG.L of the two far edges on
        /// each axis, with each extent equal to far minus near.
        /// </summary>
        private WL X(WL first, WL second)
        {
            double minX = eTi.m(first.u, second.u, 'ì', 'Ð');
            double maxX = eWG.L(first.u + first.L, second.u + second.L, 822, 859);
            double minY = eTi.m(first.V, second.V, 'ƣ', 'Ɵ');
            double maxY = eWG.L(first.V + first.a, second.V + second.a, 639, 530);
            return new WL(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Runs a switch-based state loop. State 3 zeroes counter and moves to 11; later states are
        /// chosen from entries of the shared char and byte arrays, and the method returns result
        /// once state 5 is reached.
        /// </summary>
        internal static string S(long value, int radix, char key, short salt)
        {
            string result = null;
            int offset = 0;
            int limit = 0;
            int counter = 0;
            byte[] table = exs.RR;
            char[] codes = TJ.cO.Rt;
            char[] first = JG.yO;
            char[] second = eHz.yh;
            int state = 3;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        // Convert.ToString(long, int) accepts only radix 2, 8, 10 or 16 and throws
                        // ArgumentException for any other value.
                        result = Convert.ToString(value, radix);
                        state = table[128] - 123;
                        break;
                    case 1:
                        offset = 15;
                        limit = 689;
                        state = 2067 > limit - offset * 3 ? second[6] - 47399 : first[431] - 34175;
                        break;
                    case 2:
                    case 4:
                    case 6:
                        state = 11;
                        break;
                    case 3:
                        counter = 0;
                        state = 11;
                        break;
                    case 5:
                        return result;
                    case 7:
                        counter++;
                        offset = 15;
                        limit = 689;
                        state = 2067 > limit - offset * 3 ? second[6] - 47399 : first[431] - 34175;
                        break;
                    case 8:
                        state = 2067 > limit - offset * 3 ? second[6] - 47399 : first[431] - 34175;
                        break;
                    case 10:
                        result = null;
                        state = codes[29] - 59638;
                        break;
                    case 11:
                        state = (((salt ^ key) - 68) ^ counter) == 0 ? 0 : 10;
                        break;
                    default:
                        state = table[46] / 2;
                        break;
                }
            }
        }
    }
}
