/*
 * Restricts routing to a region around the selection when a graph is large, post-processes routed
 * edge paths so their ends sit inside their nodes, and keeps the bookkeeping used to build and
 * link derived graph elements. QER finds a router (FPR) in its core chain, hides elements outside
 * an enlarged box around the affected nodes, walls that box in with four temporary nodes, runs the
 * core, then restores everything. YER runs its core and then clamps each path's first and last
 * point into the end node's box. BER creates nodes, edges and label copies through an MHR context,
 * which maps ids to original elements, keys to created elements, and elements to descriptors and
 * info objects. VHR serves a list of graphs and forwards info queries to another provider.
 */
using System;
namespace A
{
    /// <summary>
    /// Layout stage that runs its core layouter (IT) either on the whole graph or on a region cut
    /// down to the elements near the router's selection.
    /// </summary>
    public class QER : ZE
    {
        /// <summary>
        /// Size limit for the cut-down mode: ALR compares the sum of graph.XA and graph.AA against
        /// this through MSR.
        /// </summary>
        private int threshold = 200;
        public QER(PLR coreLayouter)
        {
            IT = coreLayouter;
        }
        public override bool SJ(JCR graph)
        {
            return IT.SJ(graph);
        }
        /// <summary>
        /// Steps are: find the router, decide whether to restrict, collect affected nodes, build an
        /// enlarged box, hide what lies outside it, add fences, run the core, then undo the fences
        /// and hiding.
        /// </summary>
        public override void AJ(JCR graph)
        {
            // Only the chain below IT is searched; without an FPR there the stage cannot read a
            // scope, so it fails rather than route blindly.
            FPR router = this.XLR();
            if (router == null)
            {
                throw new System.InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");
            }
            // Below the size threshold, or with the default scope, the core runs on the full graph
            // with no hiding or fences.
            if (!this.ALR(graph, router))
            {
                IT.AJ(graph);
                return;
            }
            // Holds the nodes whose surroundings must stay visible; the same node may be added
            // more than once when it is both selected and a neighbour.
            TAR affected = new TAR();
            // With scope S each selected node counts, together with every node YR yields for it,
            // so edges to its neighbours can still be rerouted.
            if (router.OJ == UBR.S)
            {
                BXR selectedNodes = graph.IR(router.KJ);
                if (selectedNodes != null)
                {
                    for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
                    {
                        if (selectedNodes.K(nodes.IR))
                        {
                            affected.K((object)nodes.IR);
                            for (IRR neighbours = nodes.IR.YR(); neighbours.Q; neighbours.P())
                            {
                                affected.K((object)neighbours.IR);
                            }
                        }
                    }
                }
            }
            else if (router.OJ == UBR.L)
            {
                // With scope L the source (Q) and target (P) of each selected edge count. Any
                // other non-default scope leaves the affected set empty.
                BXR selectedEdges = graph.IR(router.VM);
                if (selectedEdges != null)
                {
                    for (PXR edges = graph.GA(); edges.Q; edges.P())
                    {
                        if (selectedEdges.K(edges.UR))
                        {
                            affected.K((object)edges.UR.Q);
                            affected.K((object)edges.UR.P);
                        }
                    }
                }
            }
            // Box enclosing the affected nodes, as computed by RZR.UR; Q and P act as its corner
            // and H and XR as its extent, as the next line's use shows.
            ZP bounds = RZR.UR(graph, affected.EA());
            // Margin is five times router.KAR but at least 50: KAR of 4 gives max(20, 50) = 50,
            // KAR of 20 gives 100.
            double margin = System.Math.Max(5 * router.KAR, 50);
            // Grows the box by the margin on every side: a box at (100, 200) sized 300 by 150 with
            // margin 50 becomes (50, 150) sized 400 by 250.
            bounds.V(bounds.Q - margin, bounds.P - margin, bounds.H + 2d * margin, bounds.XR + 2d * margin);
            // Every element hidden through this object is brought back by hider.O() at the end, so
            // the graph is unchanged apart from new routes.
            VDL hider = new VDL(graph);
            FTL keptNodes = new COL();
            // An edge stays if RZR.NR accepts it against the box; its two end nodes are then
            // marked so the node pass below cannot hide them.
            for (PXR edges = graph.GA(); edges.Q; edges.P())
            {
                OXR edge = edges.UR;
                if (RZR.NR(graph, edge, bounds))
                {
                    keptNodes.K(edge.Q);
                    keptNodes.K(edge.P);
                }
                else
                {
                    hider.F(edge);
                }
            }
            // A node is hidden only if its box fails bounds.D and no kept edge ends at it, so
            // endpoints of kept edges survive even outside the box.
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                JGR nodeBounds = graph.ZL(node);
                if (!bounds.D(nodeBounds.W, nodeBounds.M, nodeBounds.I, nodeBounds.V) && !keptNodes.Contains(node))
                {
                    hider.F(node);
                }
            }
            // Four 10-unit-thick nodes frame the box: left and right run 20 units taller than it,
            // top and bottom 20 units wider, all starting 10 units before its corner, so they meet
            // at the corners and close the region.
            VAR leftFence = graph.KR();
            graph.WS(leftFence, 10d, 20d + bounds.XR);
            graph.MS(leftFence, bounds.Q - 10d, bounds.P - 10d);
            VAR rightFence = graph.KR();
            graph.WS(rightFence, 10d, 20d + bounds.XR);
            graph.MS(rightFence, bounds.Q + bounds.H, bounds.P - 10d);
            VAR topFence = graph.KR();
            graph.WS(topFence, 20d + bounds.H, 10d);
            graph.MS(topFence, bounds.Q - 10d, bounds.P - 10d);
            VAR bottomFence = graph.KR();
            graph.WS(bottomFence, 20d + bounds.H, 10d);
            graph.MS(bottomFence, bounds.Q - 10d, bounds.P + bounds.XR);
            // The fences are removed before hider.O() restores hidden elements, so only the
            // original elements remain after the call.
            IT.AJ(graph);
            graph.FR(leftFence);
            graph.FR(rightFence);
            graph.FR(topFence);
            graph.FR(bottomFence);
            hider.O();
        }
        public virtual int MSR
        {
            get { return threshold; }
            set { threshold = value; }
        }
        /// <summary>
        /// Walks down the IT links while the layouter is an RCR and returns the first one that is
        /// also an FPR; the walk stops at the first layouter that is not an RCR and then returns
        /// null.
        /// </summary>
        internal virtual FPR XLR()
        {
            PLR layouter = IT;
            while (layouter is RCR)
            {
                if (layouter is FPR)
                {
                    return (FPR)layouter;
                }
                layouter = ((RCR)layouter).IT;
            }
            return null;
        }
        /// <summary>
        /// Restriction applies only when the router's scope differs from the UBR default and the
        /// graph reaches MSR.
        /// </summary>
        internal virtual bool ALR(JCR graph, FPR router)
        {
            if (router.OJ == default(UBR))
            {
                return false;
            }
            // Example with MSR at 200: XA of 120 plus AA of 90 gives 210, so the restricted mode
            // is used; 100 plus 90 gives 190, so it is not.
            return graph.XA + graph.AA >= this.MSR;
        }
    }
    /// <summary>
    /// Layout stage that optionally runs a core layouter and then pulls the end points of edge
    /// paths back inside the boxes of their end nodes.
    /// </summary>
    public class YER : ZE
    {
        public YER()
        {
        }
        public override bool SJ(JCR graph)
        {
            PLR core = IT;
            // Without a core there is nothing to refuse, so any graph is accepted.
            return core == null || core.SJ(graph);
        }
        /// <summary>
        /// The path fix runs after the core, so it also covers paths the core produced; with no
        /// core it works on the paths already in the graph.
        /// </summary>
        public override void AJ(JCR graph)
        {
            if (IT != null)
            {
                IT.AJ(graph);
            }
            // Each edge listed by DR for a node is examined at that node; the node is checked as
            // source and as target separately.
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                for (PXR edges = node.DR(); edges.Q; edges.P())
                {
                    OXR edge = edges.UR;
                    FXR path = graph.OS(edge);
                    // When this node is the edge's source, the first path point is tested against
                    // the node's KL box and clamped if outside.
                    if (edge.Q == node)
                    {
                        GRR firstCell = path.ML(0);
                        IP first = (IP)firstCell.M;
                        JGR sourceBounds = graph.KL(node);
                        if (!(first.W >= sourceBounds.M && first.W <= sourceBounds.M + sourceBounds.V
                            && first.U >= sourceBounds.W && first.U <= sourceBounds.W + sourceBounds.I))
                        {
                            this.ClampToBounds(sourceBounds, firstCell);
                        }
                    }
                    // Not an else: for an edge whose source and target are both this node, both
                    // ends of the same path are fixed in one visit.
                    if (edge.P == node)
                    {
                        GRR lastCell = path.ML(path.Count - 1);
                        IP last = (IP)lastCell.M;
                        JGR targetBounds = graph.KL(node);
                        if (!(last.W >= targetBounds.M && last.W <= targetBounds.M + targetBounds.V
                            && last.U >= targetBounds.W && last.U <= targetBounds.W + targetBounds.I))
                        {
                            this.ClampToBounds(targetBounds, lastCell);
                        }
                    }
                    // The path is written back even when no point moved.
                    graph.KS(edge, path);
                }
            }
        }
        /// <summary>
        /// Clamps the cell's point one coordinate bound at a time, replacing the stored point after
        /// each change, so later checks see the updated value. Example: with the box spanning 10 to
        /// 50 on one axis, a value of 60 becomes 50 and a value of 5 becomes 10; an inside value is
        /// left as is.
        /// </summary>
        private void ClampToBounds(JGR bounds, GRR cell)
        {
            IP point = (IP)cell.M;
            if (point.W < bounds.M)
            {
                point = new IP(point.R, bounds.M);
                cell.M = point;
            }
            if (point.U < bounds.W)
            {
                point = new IP(bounds.W, point.L);
                cell.M = point;
            }
            if (point.W > bounds.M + bounds.V)
            {
                point = new IP(point.R, bounds.M + bounds.V);
                cell.M = point;
            }
            if (point.U > bounds.W + bounds.I)
            {
                point = new IP(bounds.W + bounds.I, point.L);
                cell.M = point;
            }
        }
    }
    /// <summary>
    /// Factory that creates nodes and edges in an MHR context and carries labels over from the
    /// original elements named by descriptors.
    /// </summary>
    public class BER : PER
    {
        public BER()
        {
        }
        /// <summary>
        /// Collection, placeholder and proxy nodes all get 40 by 30; O falls back to 30 by 30 for
        /// any other type code.
        /// </summary>
        private static readonly WP CollectionNodeSize = new WP(40d, 30d);
        private static readonly WP PlaceholderNodeSize = new WP(40d, 30d);
        private static readonly WP ProxyNodeSize = new WP(40d, 30d);
        private static readonly FP LabelInsets = new FP(5d, 5d, 5d, 5d);
        /// <summary>
        /// Creates the edge in the given or reversed direction, registers the descriptor with it,
        /// and copies the labels of the original edge stored under that descriptor.
        /// </summary>
        public virtual OXR V(MHR context, VAR source, VAR target, object descriptor, bool forward)
        {
            OXR edge;
            if (forward)
            {
                edge = context.Z(source, target, descriptor);
            }
            else
            {
                edge = context.Z(target, source, descriptor);
            }
            OXR original = context.OR(descriptor);
            UNR.R(original, edge, context);
            return edge;
        }
        /// <summary>
        /// The node gets no descriptor of its own; its size comes from type code 4 and the original
        /// node's labels are copied with resizing.
        /// </summary>
        public virtual VAR W(MHR context, FXR elements, object descriptor)
        {
            VAR node = context.Q(null);
            context.SR.WS(node, O(context, descriptor, 4));
            VAR original = context.TR(descriptor);
            BER.R(original, node, context, true);
            return node;
        }
        /// <summary>
        /// Plain node sized by type code 3, with no descriptor and no labels.
        /// </summary>
        public virtual VAR M(MHR context, object descriptor)
        {
            VAR node = context.Q(null);
            context.SR.WS(node, O(context, descriptor, 3));
            return node;
        }
        /// <summary>
        /// Unlike W, the node is registered with the descriptor, so it is linked through MHR.AR;
        /// labels of the original node are copied with resizing.
        /// </summary>
        public virtual VAR I(MHR context, object descriptor)
        {
            VAR node = context.Q(descriptor);
            context.SR.WS(node, O(context, descriptor, 2));
            VAR original = context.TR(descriptor);
            BER.R(original, node, context, true);
            return node;
        }
        /// <summary>
        /// The reference node is the created node under the descriptor, else the original one; if
        /// its TR is above zero the edge is created from target to source. No descriptor is
        /// attached to the edge.
        /// </summary>
        public virtual OXR J(MHR context, VAR source, VAR target, object descriptor)
        {
            VAR node = context.IR(descriptor);
            if (node == null)
            {
                node = context.TR(descriptor);
            }
            if (node.TR > 0)
            {
                return context.Z(target, source, null);
            }
            return context.Z(source, target, null);
        }
        /// <summary>
        /// Uses the created edge under the descriptor, else the original; the new edge keeps the
        /// original's direction relative to target, so if the original's P is not target the ends
        /// are swapped.
        /// </summary>
        public virtual OXR T(MHR context, VAR source, VAR target, object descriptor, object data)
        {
            OXR original = context.VR(descriptor);
            if (original == null)
            {
                original = context.OR(descriptor);
            }
            OXR edge;
            if (original.P == target)
            {
                edge = context.Z(source, target, descriptor);
            }
            else
            {
                edge = context.Z(target, source, descriptor);
            }
            UNR.R(original, edge, context);
            return edge;
        }
        /// <summary>
        /// Maps the type code to a node size; unknown codes yield a new 30 by 30 size each call.
        /// </summary>
        protected virtual WP O(MHR context, object descriptor, sbyte type)
        {
            if (type == 4)
            {
                return CollectionNodeSize;
            }
            if (type == 3)
            {
                return BER.PlaceholderNodeSize;
            }
            if (type == 2)
            {
                return BER.ProxyNodeSize;
            }
            return new WP(30d, 30d);
        }
        /// <summary>
        /// Copies every label of source onto target and places each copy relative to target's box;
        /// with no labels it does nothing, not even resizing.
        /// </summary>
        internal static void R(VAR source, VAR target, MHR context, bool resize)
        {
            IGR[] labels = ((JCR)source.D).GL(source);
            if (labels == null || labels.Length == 0)
            {
                return;
            }
            // Target grows to fit the widest and tallest label plus 5-unit insets: labels 60 by 12
            // and 30 by 18 need 70 by 28, so a 40 by 30 node becomes 70 by 30. It never shrinks.
            if (resize)
            {
                double maxWidth = 0d;
                double maxHeight = 0d;
                for (int i = 0; i < labels.Length; i++)
                {
                    OP labelSize = labels[i].W;
                    maxHeight = System.Math.Max(maxHeight, labelSize.PR);
                    maxWidth = System.Math.Max(maxWidth, labelSize.YR);
                }
                JCR targetGraph = (JCR)target.D;
                WP targetSize = targetGraph.LS(target);
                targetGraph.WS(target, System.Math.Max(targetSize.R, maxWidth + BER.LabelInsets.L + BER.LabelInsets.U), System.Math.Max(targetSize.L, maxHeight + BER.LabelInsets.S + BER.LabelInsets.R));
            }
            // Target's box is read after the resize so placement uses the new size.
            JGR targetBounds = ((JCR)target.D).KL(target);
            for (int i = 0; i < labels.Length; i++)
            {
                IGR copy = BER.R(labels[i], target, context);
                MP labelBox = labels[i].M;
                // AA receives the centre of the target's box; the model then derives a parameter
                // for the box against that target and the placed box from it.
                labelBox.AA(targetBounds.W + targetBounds.I * 0.5, targetBounds.M + targetBounds.V * 0.5);
                GGR labelModel = copy.V;
                object parameter = labelModel.O(labelBox, targetBounds);
                MP placedBox = labelModel.J(labelBox.ZR, targetBounds, parameter);
                copy.I = parameter;
                copy.M.UA(placedBox);
            }
        }
        internal static IGR R(IGR label, VAR owner, MHR context)
        {
            UZR copy = new UZR();
            copy.M = label.M;
            copy.I = label.I;
            copy.V = label.V;
            WHR info = context.F(label);
            if (info != null)
            {
                context.KR((IGR)copy, new UNR.DHR(copy, info));
            }
            context.P(copy, owner);
            return copy;
        }
    }
    /// <summary>
    /// Context for one conversion: indexes the graph's original nodes and edges by id, records info
    /// objects for elements and labels, maps keys to created elements, and records each created
    /// element's descriptor.
    /// </summary>
    public class MHR : LHR
    {
        private NXR edgeInfos;
        private KRR nodeInfos;
        private OOL nodeLabelInfos;
        private OOL edgeLabelInfos;
        /// <summary>
        /// Original elements keyed by their id from the UNR.KM and UNR.CM providers; read by TR and
        /// OR.
        /// </summary>
        private OOL originalNodes;
        private OOL createdNodes;
        private OOL createdEdges;
        private OOL originalEdges;
        /// <summary>
        /// Set only by WR; the constructor's graph argument is read but never stored here, so SR is
        /// null until WR runs.
        /// </summary>
        private JCR graph;
        private OOL descriptors;
        private UNR owner;
        /// <summary>
        /// Reads the id providers from the graph passed in; only the UNR.OM extras provider may be
        /// absent, in which case the extra stays null.
        /// </summary>
        internal MHR(JCR graph, UNR owner)
        {
            this.owner = owner;
            descriptors = new OOL();
            nodeInfos = UZL.S();
            nodeLabelInfos = new OOL();
            originalNodes = new OOL();
            createdNodes = new OOL();
            createdEdges = new OOL();
            EKL groupings = new EKL(graph);
            BXR nodeIds = graph.IR(UNR.KM);
            BXR nodeLabelIds = graph.IR(UNR.FM);
            BXR nodeExtras = graph.IR(UNR.OM);
            for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                object nodeId = nodeIds.O(node);
                originalNodes.G(nodeId, node);
                object extra = null;
                if (nodeExtras != null)
                {
                    extra = nodeExtras.O(node);
                }
                // Each original node gets a QHR holding its id, its grouping from EKL.G and the
                // extra value.
                KR(node, new UNR.QHR(node, nodeId, groupings.G(node), extra, this));
                IGR[] nodeLabels = graph.GL(node);
                for (int i = 0; i < nodeLabels.Length; i++)
                {
                    KR(nodeLabels[i], new UNR.DHR(nodeLabels[i], nodeLabelIds.O(nodeLabels[i])));
                }
            }
            // H is called on the grouping helper once the node pass no longer needs it.
            groupings.H();
            edgeInfos = UZL.W();
            edgeLabelInfos = new OOL();
            originalEdges = new OOL();
            BXR edgeIds = graph.IR(UNR.CM);
            BXR edgeLabelIds = graph.IR(UNR.GM);
            for (PXR edges = graph.GA(); edges.Q; edges.P())
            {
                OXR edge = edges.UR;
                object edgeId = edgeIds.O(edge);
                originalEdges.G(edgeId, edge);
                // Each original edge gets a ZHR holding its id, and each of its labels an FHR with
                // its label id.
                KR(edge, new UNR.ZHR(edge, edgeId, 0, this));
                YGR[] edgeLabels = graph.FL(edge);
                for (int i = 0; i < edgeLabels.Length; i++)
                {
                    KR(edgeLabels[i], new UNR.FHR(edgeLabels[i], edgeLabelIds.O(edgeLabels[i])));
                }
            }
        }
        /// <summary>
        /// Creates the edge in SR; a null descriptor skips registration, so no descriptor link is
        /// recorded.
        /// </summary>
        public virtual OXR Z(VAR source, VAR target, object descriptor)
        {
            OXR edge = SR.GR(source, target);
            if (descriptor != null)
            {
                AR(edge, descriptor);
            }
            return edge;
        }
        public virtual VAR Q(object descriptor)
        {
            VAR node = SR.KR();
            if (descriptor != null)
            {
                AR(node, descriptor);
            }
            return node;
        }
        /// <summary>
        /// Appends by building a one-longer copy of the label array; if the node's graph is not a
        /// TCR the call does nothing.
        /// </summary>
        public virtual void P(IGR label, VAR node)
        {
            if (node.D is TCR)
            {
                IGR[] labels = ((TCR)node.D).QL(node);
                IGR[] extended = new IGR[labels.Length + 1];
                System.Array.Copy(labels, 0, extended, 0, labels.Length);
                extended[labels.Length] = label;
                ((TCR)node.D).XU(node, extended);
            }
        }
        public virtual void H(YGR label, OXR edge)
        {
            if (edge.D is TCR)
            {
                YGR[] labels = ((TCR)edge.D).QL(edge);
                YGR[] extended = new YGR[labels.Length + 1];
                System.Array.Copy(labels, 0, extended, 0, labels.Length);
                extended[labels.Length] = label;
                ((TCR)edge.D).XU(edge, extended);
            }
        }
        /// <summary>
        /// Removes every label equal to the given one, keeping the order of the others, and reports
        /// whether any matched; the array is rewritten even when none matched. Returns false when
        /// the graph is not a TCR.
        /// </summary>
        public virtual bool XR(IGR label, VAR node)
        {
            bool removed = false;
            if (node.D is TCR)
            {
                IGR[] labels = ((TCR)node.D).QL(node);
                FXR remaining = new FXR();
                for (int i = 0; i < labels.Length; i++)
                {
                    if (labels[i].Equals(label))
                    {
                        removed = true;
                    }
                    else
                    {
                        remaining.K((object)labels[i]);
                    }
                }
                IGR[] result = new IGR[remaining.Count];
                int index = 0;
                for (ZY cursor = remaining.QR(); cursor.Q; cursor.P())
                {
                    result[index] = (IGR)cursor.AR;
                    index++;
                }
                ((TCR)node.D).XU(node, result);
            }
            return removed;
        }
        public virtual bool RR(YGR label, OXR edge)
        {
            bool removed = false;
            if (edge.D is TCR)
            {
                YGR[] labels = ((TCR)edge.D).QL(edge);
                FXR remaining = new FXR();
                for (int i = 0; i < labels.Length; i++)
                {
                    if (labels[i].Equals(label))
                    {
                        removed = true;
                    }
                    else
                    {
                        remaining.K((object)labels[i]);
                    }
                }
                YGR[] result = new YGR[remaining.Count];
                int index = 0;
                for (ZY cursor = remaining.QR(); cursor.Q; cursor.P())
                {
                    result[index] = (YGR)cursor.AR;
                    index++;
                }
                ((TCR)edge.D).XU(edge, result);
            }
            return removed;
        }
        /// <summary>
        /// Resolves a chain of descriptors down to an original id. Example: n2 is given descriptor
        /// n1, a created node whose descriptor is original id a; TR(n1) is null and LR(n1) is a, so
        /// the call recurses and overwrites n2's entry with a, where TR(a) is found and the walk
        /// stops. If a descriptor is neither an original id nor an element with a descriptor, the
        /// node created under that key is passed with this node to UNR.R.
        /// </summary>
        internal virtual void AR(VAR node, object descriptor)
        {
            descriptors.G(node, descriptor);
            if (TR(descriptor) == null)
            {
                if (LR(descriptor) == null)
                {
                    VAR created = IR(descriptor);
                    UNR.R((object)created, (object)node);
                }
                else
                {
                    AR(node, LR(descriptor));
                }
            }
        }
        /// <summary>
        /// Same resolution as the node overload, using original edges and created edges.
        /// </summary>
        internal virtual void AR(OXR edge, object descriptor)
        {
            descriptors.G(edge, descriptor);
            if (OR(descriptor) == null)
            {
                if (LR(descriptor) == null)
                {
                    OXR created = VR(descriptor);
                    UNR.R((object)created, (object)edge);
                }
                else
                {
                    AR(edge, LR(descriptor));
                }
            }
        }
        internal virtual object LR(object element)
        {
            return descriptors.K(element);
        }
        /// <summary>
        /// Graph in which Z and Q create elements; WR must have set it before either is called.
        /// </summary>
        public virtual JCR SR
        {
            get { return graph; }
        }
        public virtual UNR UR
        {
            get { return owner; }
        }
        internal virtual void WR(JCR graph)
        {
            this.graph = graph;
        }
        internal virtual void MR(VAR node, object key)
        {
            createdNodes.G(key, node);
        }
        internal virtual void MR(OXR edge, object key)
        {
            createdEdges.G(key, edge);
        }
        public virtual VAR IR(object key)
        {
            return (VAR)createdNodes.K(key);
        }
        public virtual OXR VR(object key)
        {
            return (OXR)createdEdges.K(key);
        }
        /// <summary>
        /// Returns the F value of the node's info, or null for a null node.
        /// </summary>
        internal virtual object JR(VAR node)
        {
            if (node == null)
            {
                return null;
            }
            UHR info = K(node);
            return info.F;
        }
        /// <summary>
        /// A null descriptor returns null without a lookup.
        /// </summary>
        public virtual VAR TR(object descriptor)
        {
            if (descriptor == null)
            {
                return null;
            }
            return (VAR)originalNodes.K(descriptor);
        }
        public virtual OXR OR(object descriptor)
        {
            if (descriptor == null)
            {
                return null;
            }
            return (OXR)originalEdges.K(descriptor);
        }
        /// <summary>
        /// The four lookups return null when their map is missing or holds no entry for the
        /// element.
        /// </summary>
        public virtual AHR D(YGR label)
        {
            if (edgeLabelInfos != null)
            {
                return (AHR)edgeLabelInfos.K(label);
            }
            return null;
        }
        public virtual WHR F(IGR label)
        {
            if (nodeLabelInfos != null)
            {
                return (WHR)nodeLabelInfos.K(label);
            }
            return null;
        }
        internal virtual void KR(IGR label, WHR info)
        {
            if (nodeLabelInfos != null)
            {
                nodeLabelInfos.G(label, info);
            }
        }
        internal virtual void KR(YGR label, AHR info)
        {
            if (edgeLabelInfos != null)
            {
                edgeLabelInfos.G(label, info);
            }
        }
        /// <summary>
        /// Writes go through D on the info maps, while K and G read them with O.
        /// </summary>
        internal virtual void KR(OXR edge, RHR info)
        {
            if (this.edgeInfos != null)
            {
                this.edgeInfos.D(edge, info);
            }
        }
        internal virtual void KR(VAR node, UHR info)
        {
            if (this.nodeInfos != null)
            {
                this.nodeInfos.D(node, info);
            }
        }
        public virtual UHR K(VAR node)
        {
            if (nodeInfos != null)
            {
                return (UHR)nodeInfos.O(node);
            }
            return null;
        }
        public virtual RHR G(OXR edge)
        {
            if (this.edgeInfos != null)
            {
                return (RHR)this.edgeInfos.O(edge);
            }
            return null;
        }
    }
    /// <summary>
    /// Serves a fixed list of graphs and forwards every info query to the provider given at
    /// construction.
    /// </summary>
    public class VHR : LHR
    {
        private KRA graphs;
        private LHR infoProvider;
        /// <summary>
        /// Default form: no graphs and a provider that answers null to every query.
        /// </summary>
        internal VHR() : this(new KRA(0), new VHR.EmptyInfoProvider())
        {
        }
        internal VHR(KRA graphs, LHR infoProvider)
        {
            this.graphs = graphs;
            this.infoProvider = infoProvider;
        }
        public virtual int GR()
        {
            return graphs.Count;
        }
        /// <summary>
        /// Rewraps an out-of-range error so the message carries both the bad index and the list
        /// size.
        /// </summary>
        public virtual JCR FR(int index)
        {
            try
            {
                return (JCR)this.graphs.UA(index);
            }
            catch (System.IndexOutOfRangeException)
            {
                throw new System.IndexOutOfRangeException("Index: " + index + ", Size: " + this.graphs.Count);
            }
        }
        public virtual RHR G(OXR edge)
        {
            return infoProvider.G(edge);
        }
        public virtual UHR K(VAR node)
        {
            return infoProvider.K(node);
        }
        public virtual WHR F(IGR label)
        {
            return infoProvider.F(label);
        }
        public virtual AHR D(YGR label)
        {
            return infoProvider.D(label);
        }
        /// <summary>
        /// Provider that never holds any info: each of its four queries returns null.
        /// </summary>
        private sealed class EmptyInfoProvider : LHR
        {
            public EmptyInfoProvider()
            {
            }
            public UHR K(VAR node)
            {
                return null;
            }
            public RHR G(OXR edge)
            {
                return null;
            }
            public WHR F(IGR label)
            {
                return null;
            }
            public AHR D(YGR label)
            {
                return null;
            }
        }
    }
}
