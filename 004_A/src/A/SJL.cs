namespace A
{
    using zaldaNia.jalsaTro.Algorithms;
    using System;
    using System.Collections;
    /// <summary>
    /// Checks whether some edges cause an edge label conflict and assigns
    /// the edge labels to a free position.<br></br>
    /// 
    /// Where a conflict cannot be resolved <code>EdgeLabelingSupport</code> will still
    /// try to make the labels visible by increasing the size of the bounding
    /// box of a node or reserving an extra layer.
    /// </summary>
    internal class SJL
    {
        private const double Epsilon = 0.001;
        internal const double agd = 10;
        internal const double age = 10;
        internal const int agf = 0;
        internal const int agg = 1;
        internal const sbyte S = 0;
        internal const sbyte U = 1;
        internal const sbyte J = 0;
        internal const sbyte Z = 1;
        internal const sbyte Q = 2;

        private bool preferLabelsAwayFromNode = true;
        private OGM labelPlacer;
        private static readonly System.Object InstanceKey = "y.layout.hierarchic.incremental.EdgeLabelingSupport.InstanceDPKey";
        private static readonly System.Object MapKey = "y.layout.hierarchic.incremental.EdgeLabelingSupport.map";

        private VMM labelOffsets;
        /// <summary>
        /// Comparator that orders the label cursors by the side of the node they belong to.
        /// </summary>
        private static readonly System.Collections.IComparer CursorComparer = new TJL(false);

        /// <summary>
        /// The cursors that have been moved to the offset list of another node.
        /// </summary>
        private CYO handledCursors;

        public SJL(OGM placer)
        {
            handledCursors = new CYO();
            labelPlacer = placer;
        }

        /// <summary>
        /// Registers the given instance with the given graph.
        /// </summary>
        /// <param name="support">The instance to register.</param> 
        /// <param name="graph">the graph that contains the layout information.</param> 
        internal static void M(SJL support, zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            graph.TO(InstanceKey, DAO.O(support));
        }

        /// <summary>
        /// Helper method to remove the EdgeLabelingSupport instance from a graph.
        /// </summary>
        /// <param name="graph"> the graph</param>
        internal static void L(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            if (graph != null && graph.JM(InstanceKey) != null)
            {
                graph.SO(InstanceKey);
            }
        }

        /// <summary>
        /// Checks whether label offsets are registered for the given node.
        /// </summary>
        /// <param name="node">The node of interest.</param>
        /// <returns>true if label offsets are registered for the node.</returns>
        internal static bool L(DLM node)
        {
            return !(SJL.M(node) == null);
        }

        /// <summary>
        /// Resets the size and the port offsets of the given node that were calculated for resolving
        /// conflicts of edge labels.
        /// </summary>
        /// <param name="node">the node of interest.</param>
        internal static void L(DLM node, GIM graph)
        {
            SJL support = SJL.M(graph);
            if (support == null)
            {
                return ;
            }

            // The node's center is captured first so that shrinking it to 0 by 0 does not move it.
            // Both port offsets are then reset.
            VMM offsetMap = (VMM) graph.JM(MapKey);
            if (offsetMap == null || offsetMap.K(node) == null)
            {
                return ;
            }

            FC center = graph.RO(node);
            graph.TE(node, 0, 0);
            graph.EE(node, center);
            graph.PE(node.KM, FC.O);
            graph.AE(node.YM, FC.O);
            // The offsets are cleared last, so a second call returns early.
            offsetMap.P(node, null);
        }

        /// <summary>
        /// Helper method that returns the label placer associated with the given graph.
        /// </summary>
        /// <param name="graph">The graph of interest.</param>   
        internal static OGM L(GIM graph)
        {
            SJL support = SJL.M(graph);
            return support != null ? support.labelPlacer : null;
        }

        /// <summary>
        /// Helper method that returns the label offsets which are a <code>BML</code>
        /// for a given node.
        /// </summary>
        /// <param name="node">The node of interest.</param>  
        internal static BML M(DLM node)
        {
            if (node != null && node.P != null)
            {
                zaldaNia.jalsaTro.Algorithms.Graph graph = node.P;
                SJL support = SJL.M(graph);
                if (support == null)
                {
                    return null;
                }

                LMM offsets = graph.JM(MapKey);
                if (offsets != null)
                {
                    return (BML) offsets.K(node);
                }
            }

            return null;
        }

        /// <summary>
        /// Helper method that checks whether the graph contains an instance of EdgeLabelingSupport as
        /// data and returns it in this case.
        /// </summary>
        /// <param name="graph">the graph</param> 
        internal static SJL M(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            LMM provider = graph.JM(InstanceKey);
            return provider != null ? (SJL) provider.K(graph) : null;
        }

        /// <summary>
        /// Returns the cursors whose register matches the given mask.
        /// </summary>
        /// <param name="cursors">the cursors to filter</param>
        /// <param name="mask">the register mask</param>
        private static BML FilterByRegister(BML cursors, sbyte mask)
        {
            BML result = new BML();
            if (cursors != null)
            {
                CAM cursor;
                for (WX it = cursors.VM(); it.Q; )
                {
                    cursor = (CAM) it.F();
                    sbyte register = (sbyte) cursor.K.V;
                    // A register is a bit set, and any overlap with the mask selects the cursor.
                    if ((register & mask) != 0)
                    {
                        result.I(cursor);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Helper method that checks the layout type of the given node.
        /// </summary>
        private static bool IsLabelNode(DLM node, OYM layoutData)
        {
            return layoutData.T(node).LM == OZM.M;
        }

        /// <summary>
        /// This is a method that performs the preparation and calculation phases.
        /// </summary>
        public virtual void M(GIM graph, OYM layoutData)
        {
            handledCursors.Clear();
            // Without the label offset map there is nothing to arrange, and labelOffsets keeps its
            // previous value.
            LMM offsetMap = T(graph);
            if (offsetMap == null)
            {
                return ;
            }
            labelOffsets = KPO.O();
            VMM groups = KPO.O();
            for (IMM nodes = graph.KL(); nodes.R; nodes.H())
            {
                DLM node = nodes.JM;
                // Only nodes that have offsets and both incoming and outgoing edges are checked,
                // namely nodes next to a label node.
                if (SJL.L(node) && graph.NE(node) != 0 && graph.ME(node) != 0)
                {
                    bool atSource = node.QM > 0 && IsLabelNode(node.BM().JM, layoutData);
                    bool atTarget = node.FM > 0 && IsLabelNode(node.CM().JM, layoutData);
                    if (atSource || atTarget)
                    {
                        PNM edge = atSource ? node.KM : node.YM;
                        NYM edgeData = layoutData.O(edge);
                        // Edge data K, when set, is the original edge behind a split edge.
                        // Reversal and port data are taken from it.
                        PNM realEdge = edgeData.K == null ? edge : edgeData.K;
                        BML offsets = SJL.M(node);
                        if (offsets != null && offsets.get_Count() != 0)
                        {
                            int moved = 0;
                            NYM realEdgeData = layoutData.O(realEdge);
                            bool reversed = realEdgeData.MM;
                            HJM portData = realEdgeData.F;
                            double portOffset = portData == null ? -1 : portData.D;
                            if (atSource)
                            {
                                DLM sourceNeighbor = node.BM().JM;
                                EJL.OJL sourceGroup = GetOrCreateGroup(sourceNeighbor, groups, layoutData, graph);
                                EJL.LJL sourceSlot = sourceGroup.M(node.KM);
                                if (sourceSlot != null)
                                {
                                    // The register masks differ between the two ends and swap
                                    // meaning when the real edge is reversed.
                                    BML sourceCandidates = FilterByRegister(offsets, reversed ? Q : Z);
                                    for (WX it = sourceCandidates.VM(); it.Q; )
                                    {
                                        CAM cursor = (CAM) it.F();
                                        EJL entry = new EJL(cursor, reversed, sourceSlot, portOffset, graph);
                                        // A cursor that cannot be placed inside the neighbour's
                                        // group is moved to that neighbour's offset list and
                                        // marked as handled.
                                        if (!sourceGroup.M(entry))
                                        {
                                            this.M(entry, sourceNeighbor);
                                            moved++;
                                        }
                                    }
                                }
                            }

                            if (atTarget)
                            {
                                DLM targetNeighbor = node.CM().JM;
                                EJL.OJL targetGroup = GetOrCreateGroup(targetNeighbor, groups, layoutData, graph);
                                EJL.LJL targetSlot = targetGroup.M(node.YM);
                                if (targetSlot != null)
                                {
                                    BML targetCandidates = FilterByRegister(offsets, reversed ? U : Q);
                                    for (WX it = targetCandidates.VM(); it.Q; )
                                    {
                                        CAM cursor = (CAM) it.F();
                                        EJL entry = new EJL(cursor, reversed, targetSlot, portOffset, graph);
                                        if (!targetGroup.M(entry))
                                        {
                                            this.M(entry, targetNeighbor);
                                            moved++;
                                        }
                                    }
                                }
                            }

                            // When every cursor was moved the node gets its original size and
                            // ports back. When only some were moved, the remaining ones are
                            // restacked.
                            if (moved == offsets.get_Count())
                            {
                                SJL.L(node, graph);
                            }
                            else if (moved > 0)
                            {
                                ArrangeNodeLabels(node, graph, offsets, reversed);
                            }
                        }
                    }
                }
            }
        }

        private static EJL.OJL GetOrCreateGroup(DLM node, VMM groups, OYM layoutData, GIM graph)
        {
            EJL.OJL group = (EJL.OJL) groups.K(node);
            if (group == null)
            {
                group = EJL.M(node, layoutData, graph);
                groups.P(node, group);
            }

            return group;
        }

        /// <summary>
        /// Helper method that adds the given entry to the offset list of the given node and marks
        /// its cursor as handled.
        /// </summary>
        internal virtual void M(EJL entry, DLM node)
        {
            if (labelOffsets != null)
            {
                BML list = (BML) labelOffsets.K(node);
                if (list == null)
                {
                    list = new BML();
                    labelOffsets.P(node, list);
                }

                list.I(entry);
                handledCursors.I(entry.S());
            }
        }

        /// <summary>
        /// Helper method that returns the offset list generated by the calculation phase of the algorithm.
        /// </summary>
        /// <param name="node"> the node the offset list is associated with.</param>
        internal virtual BML O(DLM node)
        {
            return labelOffsets == null ? null : (BML) labelOffsets.K(node);
        }

        /// <summary>
        /// Helper method that returns the offset list generated by the calculation phase of the algorithm.
        /// </summary>
        /// <param name="node"> the node the offset list is associated with.</param>
        internal static BML M(DLM node, GIM graph)
        {
            SJL support = SJL.M(graph);
            // support is dereferenced directly, so an instance must be registered on the graph.
            return support.O(node);
        }

        /// <summary>
        /// Distributes the label cursors of the edges to the nodes of their chains and inserts
        /// additional layers where labels need room. Returns the inserted layers.
        /// </summary>
        public virtual XNM M(GIM graph, EYM layers, OYM layoutData, MYM layerFactory)
        {
            if (!HasOffsetMap(graph))
            {
                return null;
            }

            XNM insertedLayers = new BML(60);
            LMM offsetMap = this.T(graph);
            for (int i = 0; i < layers.Z(); i++)
            {
                TYM layer = layers.S(i);
                // When labels are not preferred away from nodes, every layer counts as labelled.
                // Each one except the last then gets a new layer inserted after it.
                bool hasLabels = !preferLabelsAwayFromNode;
                for (CMM cell = layer.K.SM; cell != null && !hasLabels; cell = cell.T())
                {
                    DLM node = (DLM) cell.U;
                    WFM nodeData = layoutData.T(node);
                    if (nodeData.LM == OZM.L)
                    {
                        continue;
                    }

                    for (PNM edge = node.YM; edge != null; edge = edge.LM)
                    {
                        WFM targetData = layoutData.T(edge.H);
                        // The label map is keyed by the original edge. A dummy target (OZM.L) is
                        // looked up through its real edge F.
                        CAM[] cursors = targetData.LM != OZM.L ? (CAM[]) offsetMap.K(edge) : (CAM[]) offsetMap.K(targetData.F);
                        if (cursors != null && cursors.Length > 0)
                        {
                            hasLabels = true;
                            break;
                        }
                    }
                }

                // The index is incremented so the loop skips the layer just inserted at i.
                if (hasLabels && i < layers.Z() - 1)
                {
                    i++;
                    insertedLayers.I(layerFactory.VM(true, i));
                }
            }

            // The chain can be at most as long as the number of layers, since it holds at most one
            // dummy per layer.
            DLM[] chain = new DLM[layers.Z()];
            VMM nodeOffsets = graph.WL();
            graph.TO(MapKey, nodeOffsets);
            for (MMM edges = graph.IL(); edges.R; edges.H())
            {
                PNM edge = edges.TM;
                WFM sourceData = layoutData.T(edge.R);
                WFM targetData = layoutData.T(edge.H);
                // Only edges leading from a real node into a dummy chain are handled, so each
                // chain is visited exactly once from its start.
                if (sourceData.LM == OZM.L || targetData.LM != OZM.L)
                {
                    continue;
                }

                PNM realEdge = targetData.F;
                NYM realEdgeData = layoutData.O(realEdge);
                CAM[] cursors = this.M(graph, realEdge);
                if (cursors == null || cursors.Length <= 0)
                {
                    continue;
                }

                int count = 0;
                PNM current = edge;
                WFM currentData = layoutData.T(current.H);
                while (currentData.LM == OZM.L)
                {
                    DLM dummy = current.H;
                    sbyte layerType = (sbyte) layers.S(currentData.I).I;
                    // Only dummies in layers of type 0 or 1 can carry labels.
                    if (layerType == 0 || layerType == 1)
                    {
                        chain[count++] = dummy;
                    }

                    current = dummy.YM;
                    currentData = layoutData.T(current.H);
                }

                // A chain without any usable dummy means labels have nowhere to go, so this is
                // treated as an invariant failure.
                if (count < 1)
                {
                    throw new System.InvalidOperationException("Did not find edge label position");
                }

                bool reversed = realEdgeData.MM;
                for (int k = 0; k < cursors.Length; k++)
                {
                    VVM info = cursors[k].K;
                    DLM target;
                    // Source labels (EM) go to the chain end near the source and target labels
                    // (SM) to the far end, with both swapped for reversed edges. Centre labels
                    // (TM) go to the middle dummy. Example: 5 dummies put a centre label on
                    // chain[2].
                    if (info.EM)
                    {
                        target = reversed ? chain[count - 1] : chain[0];
                    }
                    else if (info.TM)
                    {
                        target = chain[count / 2];
                    }
                    else if (info.SM)
                    {
                        target = reversed ? chain[0] : chain[count - 1];
                    }
                    else if (GetRegister(info) != 0)
                    {
                        target = chain[0];
                    }
                    else
                    {
                        target = chain[count / 2];
                    }

                    AddCursor(target, cursors[k], nodeOffsets);
                }
            }

            ArrangeLabels(graph, layoutData, nodeOffsets);
            return insertedLayers;
        }

        /// <summary>
        /// Helper method that returns the LabelOffsetMap of the given input graph.
        /// </summary>
        protected virtual LMM T(GIM graph)
        {
            return graph.JM(WAM.M);
        }

        /// <summary>
        /// Helper method that checks if the port of the given node is dependent on whether an edge label
        /// is placed there or not.
        /// </summary>
        /// <param name="node">the node</param>
        /// <param name="nodeData">the layout data of the node</param>
        private bool IsPortDependent(DLM node, WFM nodeData)
        {
            if (node.ZM > 0)
            {
                if (nodeData.LM != OZM.L)
                {
                    return !(nodeData.LM == OZM.I);
                }
            }

            return false;
        }

        /// <summary>
        /// Helper method that associates a label cursor with the given node.
        /// </summary>
        private void AddCursor(DLM node, CAM cursor, VMM nodeOffsets)
        {
            XNM list = (XNM) nodeOffsets.K(node);
            if (list == null)
            {
                list = new BML(6);
                nodeOffsets.P(node, list);
            }

            list.I(cursor);
        }

        /// <summary>
        /// Helper method that returns the length of the longest label in the given list.
        /// </summary>
        internal virtual double L(XNM cursors)
        {
            double result = 0;
            for (int i = 0; i < cursors.Count; i++)
            {
                result = Math.Max(((CAM) cursors.EL(i)).S, result);
            }

            return result;
        }

        /// <summary>
        /// Helper method that stacks the remaining label cursors of the given node and
        /// resizes the node so that it accommodates them.
        /// 
        /// This method is invoked to resolve conflicts of an edge label with the node the edge is
        /// connected to.
        /// </summary>
        private void ArrangeNodeLabels(DLM node, GIM graph, BML offsets, bool reversed)
        {
            if (offsets != null)
            {
                XNM rightCursors = new BML(10);
                XNM leftCursors = new BML(10);
                XNM centerCursors = new BML(10);
                double rightWidth = 0;
                double leftWidth = 0;
                double centerWidth = 0;
                for (WX it = offsets.VM(); it.Q; )
                {
                    CAM cursor = (CAM) it.F();
                    if (handledCursors.Contains(cursor))
                    {
                        continue;
                    }

                    PDM direction = reversed ? PDM.M : PDM.O;
                    labelPlacer.U(graph, cursor, direction);
                    VVM info = cursor.K;
                    if (info.JM)
                    {
                        centerWidth = Math.Max(centerWidth, cursor.S);
                    }
                    else if (info.UM ^ reversed)
                    {
                        rightWidth = Math.Max(rightWidth, cursor.S + SJL.M(cursor));
                    }
                    else
                    {
                        leftWidth = Math.Max(leftWidth, cursor.S + SJL.M(cursor));
                    }
                }

                // A wide centred label widens both sides to at least half its width, so it fits
                // centred at x = leftWidth.
                if (centerWidth > rightWidth * 2)
                {
                    rightWidth = centerWidth / 2;
                }

                if (centerWidth > leftWidth * 2)
                {
                    leftWidth = centerWidth / 2;
                }

                // Registers are stacked top-down in the order 1, 4, 0, 2. Other register values
                // are never placed here.
                sbyte[] registers = new sbyte[]{1, 4, 0, 2};
                double height = 0;
                for (int r = 0; r < registers.Length; r++)
                {
                    rightCursors.Clear();
                    leftCursors.Clear();
                    centerCursors.Clear();
                    for (WX it = offsets.VM(); it.Q; )
                    {
                        CAM cursor = (CAM) it.F();
                        if (handledCursors.Contains(cursor))
                        {
                            continue;
                        }

                        VVM info = cursor.K;
                        if (GetRegister(info) != registers[r])
                        {
                            continue;
                        }

                        if (info.JM)
                        {
                            centerCursors.I(cursor);
                        }
                        else if (info.UM ^ reversed)
                        {
                            rightCursors.I(cursor);
                        }
                        else
                        {
                            leftCursors.I(cursor);
                        }
                    }

                    double rightY = height;
                    double leftY = height;
                    for (int k = 0; k < rightCursors.Count; k++)
                    {
                        // Labels on one side are 10 apart vertically, with no gap before the
                        // first.
                        if (rightY > 0)
                        {
                            rightY = rightY + 10;
                        }

                        CAM cursor = (CAM) rightCursors.EL(k);
                        // Right labels start at the node's center line x = leftWidth plus the
                        // cursor's offset. Left labels end at the same line minus the offset.
                        cursor.J(leftWidth + SJL.M(cursor), rightY);
                        rightY = rightY + cursor.U;
                    }

                    for (int k = 0; k < leftCursors.Count; k++)
                    {
                        if (leftY > 0)
                        {
                            leftY = leftY + 10;
                        }

                        CAM cursor = (CAM) leftCursors.EL(k);
                        cursor.J(leftWidth - cursor.S - SJL.M(cursor), leftY);
                        leftY = leftY + cursor.U;
                    }

                    // Centred labels start below the lower of the two side stacks.
                    height = Math.Max(rightY, leftY);
                    for (int k = 0; k < centerCursors.Count; k++)
                    {
                        if (height > 0)
                        {
                            height = height + 10;
                        }

                        CAM cursor = (CAM) centerCursors.EL(k);
                        cursor.J(leftWidth - cursor.S * 0.5, height);
                        height = height + cursor.U;
                    }
                }

                graph.TE(node, rightWidth + leftWidth, height);
                // The ports sit at the center line, shifted from the node's middle by leftWidth
                // minus half the width. Example: left 30 and right 10 give an offset of +10.
                FC sourcePoint = new FC(leftWidth - (rightWidth + leftWidth) * 0.5, -height * 0.5);
                graph.PE(node.KM, sourcePoint);
                FC targetPoint = new FC(leftWidth - (rightWidth + leftWidth) * 0.5, height * 0.5);
                graph.AE(node.YM, targetPoint);
                // For reversed edges each label is mirrored vertically inside the node: y becomes
                // height minus label height minus the old y.
                if (reversed)
                {
                    for (WX it = offsets.VM(); it.Q; )
                    {
                        CAM cursor = (CAM) it.F();
                        if (handledCursors.Contains(cursor))
                        {
                            continue;
                        }

                        cursor.J(cursor.Z, height - cursor.U - cursor.Q);
                    }
                }
            }
        }

        /// <summary>
        /// Helper method that stacks the label cursors collected at each node and
        /// resizes the nodes so that they accommodate them.
        /// </summary>
        private void ArrangeLabels(GIM graph, OYM layoutData, VMM nodeOffsets)
        {
            XNM rightCursors = new BML(10);
            XNM leftCursors = new BML(10);
            XNM centerCursors = new BML(10);
            for (IMM nodes = graph.KL(); nodes.R; nodes.H())
            {
                DLM node = nodes.JM;
                XNM offsets = (XNM) nodeOffsets.K(node);
                if (offsets == null)
                {
                    continue;
                }

                // Cursor positions here are relative to the node's corner and are made absolute at
                // the end of the layout.
                CAM[] cursors = (CAM[]) ((HML) offsets).XM(new CAM[offsets.Count]);
                PNM realEdge = layoutData.T(node).F;
                if (realEdge == null)
                {
                    // Every node holding cursors must be a dummy with a real edge.
                    throw new System.InvalidOperationException("realEdge == null: Cannot be!!!");
                }

                NYM realEdgeData = layoutData.O(realEdge);
                bool reversed = realEdgeData.MM;
                double rightWidth = 0;
                double leftWidth = 0;
                double centerWidth = 0;
                for (int i = 0; i < cursors.Length; i++)
                {
                    CAM cursor = cursors[i];
                    PDM direction = reversed ? PDM.M : PDM.O;
                    labelPlacer.U(graph, cursor, direction);
                    VVM info = cursor.K;
                    if (info.JM)
                    {
                        centerWidth = Math.Max(centerWidth, cursor.S);
                    }
                    else if (info.UM ^ reversed)
                    {
                        rightWidth = Math.Max(rightWidth, cursor.S + SJL.M(cursor));
                    }
                    else
                    {
                        leftWidth = Math.Max(leftWidth, cursor.S + SJL.M(cursor));
                    }
                }

                if (centerWidth > rightWidth * 2)
                {
                    rightWidth = centerWidth / 2;
                }

                if (centerWidth > leftWidth * 2)
                {
                    leftWidth = centerWidth / 2;
                }

                sbyte[] registers = new sbyte[]{1, 4, 0, 2};
                double height = 0;
                for (int r = 0; r < registers.Length; r++)
                {
                    rightCursors.Clear();
                    leftCursors.Clear();
                    centerCursors.Clear();
                    for (int i = 0; i < cursors.Length; i++)
                    {
                        CAM cursor = cursors[i];
                        VVM info = cursor.K;
                        if (GetRegister(info) != registers[r])
                        {
                            continue;
                        }

                        if (info.JM)
                        {
                            centerCursors.I(cursor);
                        }
                        else if (info.UM ^ reversed)
                        {
                            rightCursors.I(cursor);
                        }
                        else
                        {
                            leftCursors.I(cursor);
                        }
                    }

                    double rightY = height;
                    double leftY = height;
                    for (int k = 0; k < rightCursors.Count; k++)
                    {
                        if (rightY > 0)
                        {
                            rightY = rightY + 10;
                        }

                        CAM cursor = (CAM) rightCursors.EL(k);
                        cursor.J(leftWidth + SJL.M(cursor), rightY);
                        rightY = rightY + cursor.U;
                    }

                    for (int k = 0; k < leftCursors.Count; k++)
                    {
                        if (leftY > 0)
                        {
                            leftY = leftY + 10;
                        }

                        CAM cursor = (CAM) leftCursors.EL(k);
                        cursor.J(leftWidth - cursor.S - SJL.M(cursor), leftY);
                        leftY = leftY + cursor.U;
                    }

                    height = Math.Max(rightY, leftY);
                    for (int k = 0; k < centerCursors.Count; k++)
                    {
                        if (height > 0)
                        {
                            height = height + 10;
                        }

                        CAM cursor = (CAM) centerCursors.EL(k);
                        cursor.J(leftWidth - cursor.S * 0.5, height);
                        height = height + cursor.U;
                    }
                }

                graph.TE(node, rightWidth + leftWidth, height);
                FC sourcePoint = new FC(leftWidth - (rightWidth + leftWidth) * 0.5, -height * 0.5);
                graph.PE(node.KM, sourcePoint);
                FC targetPoint = new FC(leftWidth - (rightWidth + leftWidth) * 0.5, height * 0.5);
                graph.AE(node.YM, targetPoint);
                if (reversed)
                {
                    for (int i = 0; i < cursors.Length; i++)
                    {
                        CAM cursor = cursors[i];
                        cursor.J(cursor.Z, height - cursor.U - cursor.Q);
                    }
                }
            }
        }

        /// <summary>
        /// Helper method that returns all label offsets for the given edge.
        /// </summary>
        /// <param name="graph">the graph</param>
        /// <param name="edge">the edge</param>
        /// <returns>all offsets for the given edge.</returns>
        public virtual CAM[] M(GIM graph, PNM edge)
        {
            LMM offsetMap = T(graph);
            if (offsetMap == null)
            {
                return null;
            }

            return  (CAM[]) offsetMap.K(edge);
        }

        /// <summary>
        /// Helper method that returns the label cursors collected for the given node.
        /// </summary>
        /// <param name="node">the node</param>
        /// <param name="nodeOffsets">the offset map</param>
        /// <returns>the label cursors of the node.</returns>
        private CAM[] GetCursors(DLM node, VMM nodeOffsets)
        {
            XNM list = (XNM) nodeOffsets.K(node);
            if (list != null) {
                CAM[] cursors = (CAM[]) ((HML) list).XM(new CAM[list.Count]);
                return cursors;
            }
            return null;
            
        }

        /// <summary>
        /// Helper method that checks if the offset map is available for the given graph.
        /// </summary>
        /// <param name="graph">the graph to be layered</param>
        private bool HasOffsetMap(GIM graph)
        {
            LMM offsetMap = T(graph);
            if (offsetMap == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Helper method that applies the label offsets moved to other nodes.
        /// </summary>
        internal virtual void O(GIM graph)
        {
            for (IMM nodes = graph.KL(); nodes.R; nodes.H())
            {
                BML offsets = SJL.M(nodes.JM, graph);
                if (offsets == null || offsets.get_H())
                {
                    continue;
                }

                for (WX it = offsets.VM(); it.Q; )
                {
                    EJL entry = (EJL) it.F();
                    // Entries are applied before their cursor is passed to the placer, since the
                    // placer reads the cursor's final position.
                    entry.M();
                    labelPlacer.J(graph, entry.S());
                }
            }
        }

        /// <summary>
        /// Moves the label cursors collected at the nodes to their final positions, restores
        /// the nodes and completes the inserted layers.
        /// </summary>
        public virtual void M(GIM graph, EYM layers, OYM layoutData, MYM layerFactory, XNM insertedLayers)
        {
            if (!HasOffsetMap(graph))
            {
                return ;
            }

            VMM nodeOffsets = (VMM) graph.JM(MapKey);
            // The map is removed from the graph before the loop, and the map itself is released
            // after the loop.
            graph.SO(MapKey);
            for (IMM nodes = graph.KL(); nodes.R; nodes.H())
            {
                DLM node = nodes.JM;
                CAM[] cursors = GetCursors(node, nodeOffsets);
                if (cursors == null || cursors.Length <= 0)
                {
                    continue;
                }

                PNM realEdge = layoutData.T(node).F;
                if (realEdge == null)
                {
                    throw new System.InvalidOperationException("realEdge == null: Cannot be!!!");
                }

                GDM bounds = graph.AO(node);
                double x = bounds.S;
                double y = bounds.U;
                for (int i = 0; i < cursors.Length; i++)
                {
                    CAM cursor = cursors[i];
                    if (handledCursors.Contains(cursor))
                    {
                        continue;
                    }

                    // Relative positions are shifted by the node's corner to make them absolute.
                    cursor.J(cursor.Z + x, cursor.Q + y);
                    labelPlacer.J(graph, cursor);
                }

                // The node is shrunk to zero size and its ports are reset. Its position is taken
                // from the source port's value and the node's own value.
                double edgeValue = graph.BE(node.KM).M;
                double nodeValue = graph.CO(node);
                bounds.F(0, 0);
                graph.AE(node.YM, FC.O);
                graph.PE(node.KM, FC.O);
                bounds.Q(edgeValue, nodeValue);
            }

            for (int i = 0; i < insertedLayers.Count; i++)
            {
                TYM layer = (TYM) insertedLayers.EL(i);
                // Finishing the inserted layers only after all nodes have been restored.
                layer.J();
            }

            graph.MO(nodeOffsets);
        }

        /// <summary>
        /// Helper method that checks if the labels of the given edge may be placed at its inner segments.
        /// </summary>
        internal virtual bool M(PNM edge, IC path, OYM layoutData)
        {
            SC first = path.G(0);
            int count = path.I;
            bool directed = IsDirectedPort(edge, layoutData);
            // For a labelled edge whose first segment is horizontal, a path of 3 segments (5 for
            // directed ports) is restricted. Every other edge is unrestricted.
            if (edge.NM && first.H)
            {
                if (directed)
                {
                    return !(count == 5);
                }

                return count != 3;
            }

            return true;
        }

        /// <summary>
        /// Helper method that checks if the port of the given edge is of a directed type.
        /// </summary>
        private static bool IsDirectedPort(PNM edge, OYM layoutData)
        {
            HJM portData = layoutData.O(edge).F;
            if (portData != null)
            {
                sbyte type = (sbyte) portData.H.F;
                // Port types 1 and 2 count as directed.
                return type == 1 || type == 2;
            }

            return false;
        }

        /// <summary>
        /// This method places the label cursors of every edge with edge labels
        /// along the inner segments of the edge.
        /// </summary>
        public virtual void M(GIM graph, EYM layers, OYM layoutData)
        {
            for (MMM edges = graph.IL(); edges.R; edges.H())
            {
                PNM edge = edges.TM;
                if (!edge.NM)
                {
                    continue;
                }

                CAM[] cursors = this.M(graph, edge);
                if (cursors == null || cursors.Length <= 0)
                {
                    continue;
                }

                IC path = graph.QE(edge);
                int segmentCount = path.I;
                bool restricted = this.M(edge, path, layoutData);
                // With fewer than 3 segments there is no inner segment, so the cursors are only
                // handed on to the placer.
                if (segmentCount >= 3)
                {
                    // Restricted edges use their first inner horizontal segment and unrestricted
                    // edges their first inner vertical one. Each loop stops after one placement.
                    for (int i = 1; i < segmentCount - 1; i++)
                    {
                        SC segment = path.G(i);
                        if (segment.H && restricted)
                        {
                            PlaceHorizontally(segment, cursors, true, true, graph);
                            break;
                        }

                        if (segment.R && !restricted)
                        {
                            PlaceVertically(segment, cursors, true, graph);
                            break;
                        }
                    }

                    for (int i = segmentCount - 2; i > 0; i--)
                    {
                        SC segment = path.G(i);
                        if (segment.H && restricted)
                        {
                            PlaceHorizontally(segment, cursors, false, false, graph);
                            break;
                        }

                        if (segment.R && !restricted)
                        {
                            PlaceVertically(segment, cursors, false, graph);
                            break;
                        }
                    }
                }

                for (int i = 0; i < cursors.Length; i++)
                {
                    labelPlacer.J(graph, cursors[i]);
                }
            }
        }

        /// <summary>
        /// Checks whether the first segment and the second to last segment of a path with four
        /// (or, if allowed, six) points are both horizontal.
        /// </summary>
        private bool HasSecuringCandidate(IC path, bool allowLonger)
        {
            // Only paths whose last point index is 3, or 5 when allowLonger is true, qualify. The
            // first segment and the one before the last must both be horizontal.
            int last = path.K() - 1;
            if (last == 3 || (allowLonger && last == 5))
            {
                SC first = path.G(0);
                SC beforeLast = path.G(last - 1);
                if (!first.H)
                {
                    return false;
                }

                return beforeLast.H;
            }

            return false;
        }

        /// <summary>
        /// Returns false only if the path has segments of positive length in both orientations.
        /// </summary>
        private bool HasUniformSegments(IC path)
        {
            // A path of 0 or 1 segments counts as uniform. Zero-length segments are ignored.
            if (path.I <= 1)
            {
                return true;
            }

            bool hasVertical = false;
            bool hasHorizontal = false;
            for (int i = 0; i < path.I; i++)
            {
                SC segment = path.G(i);
                if (!(segment.TM() > 0))
                {
                    continue;
                }

                if (!segment.H)
                {
                    hasVertical = true;
                    continue;
                }

                hasHorizontal = true;
            }

            if (!hasVertical)
            {
                return true;
            }

            return !hasHorizontal;
        }

        /// <summary>
        /// Layout the edge label positions by making sure that there is enough place for the labels.
        /// </summary>
        public virtual void L(GIM graph, EYM layers, OYM layoutData)
        {
            for (int i = 0; i < layers.Z(); i++)
            {
                TYM layer = layers.S(i);
                for (CMM cell = layer.G.SM; cell != null; cell = cell.T())
                {
                    PNM edge = (PNM) cell.U;
                    CAM[] cursors = this.M(graph, edge);
                    if (cursors == null || cursors.Length <= 0)
                    {
                        continue;
                    }

                    IC path = graph.QE(edge);
                    HJM portData = layoutData.O(edge).F;
                    // portData is dereferenced without a check, so every labelled edge in a layer
                    // must carry port data.
                    sbyte portType = (sbyte) portData.H.Q;
                    bool allowLonger = !(portType == 0);
                    bool secured = HasSecuringCandidate(path, allowLonger);
                    // A qualifying path puts source labels on its first segment and target labels
                    // on its last segment. Otherwise the first horizontal segment from each end is
                    // used.
                    if (secured)
                    {
                        PlaceHorizontally(path.G(0), cursors, true, false, graph);
                        PlaceHorizontally(path.G(path.I - 1), cursors, false, true, graph);
                    }
                    else
                    {
                        for (int k = 1; k < path.I; k++)
                        {
                            SC segment = path.G(k);
                            if (segment.H)
                            {
                                PlaceHorizontally(segment, cursors, true, true, graph);
                                break;
                            }
                        }

                        for (int k = path.I - 2; k >= 0; k--)
                        {
                            SC segment = path.G(k);
                            if (segment.H)
                            {
                                PlaceHorizontally(segment, cursors, false, false, graph);
                                break;
                            }
                        }
                    }

                    for (int k = 0; k < cursors.Length; k++)
                    {
                        labelPlacer.J(graph, cursors[k]);
                    }
                }
            }
        }

        /// <summary>
        /// Helper method that stacks the given label cursors along a vertical segment.
        /// </summary>
        private void PlaceVertically(SC segment, CAM[] cursors, bool atSource, GIM graph)
        {
            FC start = segment.W;
            FC end = segment.NM;
            CAM[] sorted = new CAM[cursors.Length];
            for (int i = 0; i < cursors.Length; i++)
            {
                sorted[i] = cursors[i];
            }

            SortCursors(sorted);
            PDM direction = segment.FM > 0 ? PDM.O : PDM.M;
            bool ascending = (direction == PDM.O && atSource) || (direction == PDM.M && (!atSource));
            double x = start.T;
            // Stacking starts 10 inside the segment's end and runs in the ascending or descending
            // direction.
            double origin = ascending ? Math.Min(start.S, end.S) + 10 : Math.Max(start.S, end.S) - 10;
            double firstY = origin;
            double secondY = origin;
            double lastRegister = - 1;
            // Cursors are walked forwards at the source end and backwards at the target end, so
            // each end starts with the labels nearest to it in the sorted order.
            for (int i = atSource ? 0 : (sorted.Length - 1); atSource ? i < sorted.Length : i >= 0; i += atSource ? 1 : -1)
            {
                CAM cursor = sorted[i];
                VVM info = cursor.K;
                // At each register change both side cursors jump to the furthest position reached,
                // so a new register never overlaps the previous one.
                if ((sbyte) info.V != lastRegister)
                {
                    double next = ascending ? Math.Max(firstY, secondY) : Math.Min(firstY, secondY);
                    secondY = next;
                    firstY = next;
                    lastRegister = (sbyte) info.V;
                }

                // Cursors with SM set belong to the target end and all others to the source end.
                // Each call places only its own end's share.
                if (atSource && info.SM)
                {
                    continue;
                }

                if (!atSource && !info.SM)
                {
                    continue;
                }

                double width = cursor.S;
                double height = cursor.U;
                if (!(info.UM || info.ZM))
                {
                    // Going downwards, the label's top is its height above the current position,
                    // so the label ends at that position.
                    double centerY = ascending ? Math.Max(firstY, secondY) : Math.Min(firstY, secondY) - height;
                    cursor.J(x - width * 0.5, centerY);
                    centerY = centerY + (ascending ? height + 10 : -10);
                    firstY = secondY = centerY;
                    continue;
                }

                if (IsFirstSide(info, direction))
                {
                    double firstPos = ascending ? firstY : firstY - height;
                    cursor.J(x - width - SJL.M(cursor), firstPos);
                    firstY = firstY + ((height + 10) * (ascending ? 1 : -1));
                    continue;
                }

                double secondPos = ascending ? secondY : secondY - height;
                cursor.J(x + SJL.M(cursor), secondPos);
                secondY = secondY + ((height + 10) * (ascending ? 1 : -1));
            }
        }

        /// <summary>
        /// Helper method that sorts the given label cursors by the side of the node they belong to.
        /// </summary>
        private void SortCursors(CAM[] cursors)
        {
            KSM.F((Array)cursors, CursorComparer);
        }

        /// <summary>
        /// Helper method that sorts the given label cursors by the side of the node they belong to.
        /// </summary>
        private void SortCursors(XNM cursors)
        {
             KSM.F(cursors, CursorComparer); 
        }

        /// <summary>
        /// Helper method that stacks the given label cursors along a horizontal segment.
        /// </summary>
        private void PlaceHorizontally(SC segment, CAM[] cursors, bool atSource, bool forward, GIM graph)
        {
            FC start = segment.W;
            FC end = segment.NM;
            CAM[] sorted = new CAM[cursors.Length];
            for (int i = 0; i < cursors.Length; i++)
            {
                sorted[i] = cursors[i];
            }

            SortCursors(sorted);
            PDM direction = segment.QM > 0 ? PDM.L : PDM.T;
            bool ascending = (direction == PDM.L && forward) || (direction == PDM.T && (!forward));
            double y = start.S;
            double origin = ascending ? Math.Min(start.T, end.T) + 10 : Math.Max(start.T, end.T) - 10;
            double firstX = origin;
            double secondX = origin;
            // fromStart chooses the walk order independently of the stacking direction, because
            // atSource and forward are passed separately.
            bool fromStart = (atSource && forward) || ((!atSource) && (!forward));
            double lastRegister = - 1;
            for (int i = fromStart ? 0 : (sorted.Length - 1); fromStart ? i < sorted.Length : i >= 0; i += fromStart ? 1 : -1)
            {
                CAM cursor = sorted[i];
                VVM info = cursor.K;
                if ((sbyte) info.V != lastRegister)
                {
                    double next = ascending ? Math.Max(firstX, secondX) : Math.Min(firstX, secondX);
                    secondX = next;
                    firstX = next;
                    lastRegister = (sbyte) info.V;
                }

                if (atSource && info.SM)
                {
                    continue;
                }

                if (!atSource && !info.SM)
                {
                    continue;
                }

                double width = cursor.S;
                double height = cursor.U;
                if (!(info.UM || info.ZM))
                {
                    // A centred label moves both side cursors past its width plus a gap of 10.
                    double centerX = ascending ? Math.Max(firstX, secondX) : Math.Min(firstX, secondX) - width;
                    cursor.J(centerX, y - height * 0.5);
                    centerX = centerX + (ascending ? width + 10 : -10);
                    firstX = secondX = centerX;
                    continue;
                }

                if (IsFirstSide(info, direction))
                {
                    double firstPos = ascending ? firstX : firstX - width;
                    cursor.J(firstPos, y - height - SJL.M(cursor));
                    firstX = firstX + ((width + 10) * (ascending ? 1 : -1));
                    continue;
                }

                double secondPos = ascending ? secondX : secondX - width;
                cursor.J(secondPos, y + SJL.M(cursor));
                secondX = secondX + ((width + 10) * (ascending ? 1 : -1));
            }
        }

        /// <summary>
        /// Returns whether a label cursor is placed on the first side of a segment due to the calculated direction.
        /// </summary>
        /// <param name="info">the cursor information to be checked</param>
        /// <param name="direction">the direction to evaluate</param>
        private bool IsFirstSide(VVM info, PDM direction)
        {
            if (info.UM && (direction == PDM.M || direction == PDM.L))
            {
                return true;
            }

            if (!info.ZM)
            {
                return false;
            }

            return direction == PDM.O || direction == PDM.T;
        }

        /// <summary>
        /// Accessor method that allows to switch property on or off. If true, a label is
        /// prefered that is not close to the node it is connected to, so if there is a
        /// conflict of a label with an egde and a node, the label is moved away from the
        /// node. If false, the edge will be lengthened.
        /// </summary>
        public virtual bool M()
        {
            return preferLabelsAwayFromNode;
        }

        /// <summary>
        /// Accessor method that allows to switch property off or on. If true, a label is
        /// prefered that is not close to the node it is connected to, so if there is a
        /// conflict of a label with an egde and a node, the label is moved away from the
        /// node. If false, the edge will be lengthened.
        /// </summary>
        public virtual void M(bool value){preferLabelsAwayFromNode=value;}

        /// <summary>
        /// Returns whether the segment runs in positive direction.
        /// </summary>
        private bool IsBlocked(SC segment)
        {
            return segment.H ? segment.QM > 0 : segment.FM > 0;
        }

        /// <summary>
        /// Helper method that returns an extent that reflects the labels placed on vertical sides
        /// also.
        /// </summary>
        public virtual ZC M(GIM graph, PNM edge, sbyte orientation, double[] sideExtents, SC segment)
        {
            bool horizontal = segment.H;
            bool positive = IsBlocked(segment);
            return this.M(graph, edge, orientation, sideExtents, horizontal, positive);
        }

        /// <summary>
        /// Returns an extent that reflects the labels placed on vertical sides also. And returns
        /// the widths sum to the left and right of the extent.
        /// </summary>
        public virtual ZC M(GIM graph, PNM edge, sbyte orientation, double[] sideExtents, bool horizontal, bool positive)
        {
            return this.M(graph, edge, orientation, sideExtents, horizontal, positive, J);
        }

        /// <summary>
        /// Returns an extent that reflects the labels placed on vertical sides also. And returns
        /// the widths sum to the left and right of the extent.
        /// </summary>
        public virtual ZC M(GIM graph, PNM edge, sbyte orientation, double[] sideExtents, bool horizontal, bool positive, sbyte filter)
        {
            int first = 0;
            int second = 1;
            // Direction follows the segment: horizontal uses L for positive and T otherwise,
            // vertical uses O for positive and M otherwise. IsFirstSide maps a cursor to a side
            // through this value.
            PDM direction = horizontal ? positive ? PDM.L : PDM.T : positive ? PDM.O : PDM.M;
            double[] widths = new double[2];
            double[] heights = new double[2];
            CAM[] cursors = this.M(graph, edge);
            if (cursors != null && cursors.Length > 0)
            {
                BML selected = new BML();
                for (int i = 0; i < cursors.Length; i++)
                {
                    CAM cursor = cursors[i];
                    VVM info = cursor.K;
                    // Filter J keeps every cursor. Q keeps only cursors with EM or TM set. Z keeps
                    // only cursors with neither set.
                    if (filter == J || (filter == Q && (info.EM || info.TM)) || (filter == Z && !info.EM && !info.TM))
                    {
                        selected.I(cursor);
                        labelPlacer.U(graph, cursor, direction);
                    }
                }

                SortCursors(selected);
                int lastRegister = - 1;
                for (WX it = selected.VM(); it.Q; )
                {
                    CAM cursor = (CAM) it.F();
                    VVM info = cursor.K;
                    // At each register change both sides are levelled to the larger value, so one
                    // register's labels start after all labels of the previous register on either
                    // side.
                    if ((sbyte) info.V != lastRegister)
                    {
                        if (horizontal)
                        {
                            widths[first] = widths[second] = Math.Max(widths[first], widths[second]);
                        }
                        else
                        {
                            heights[first] = heights[second] = Math.Max(heights[first], heights[second]);
                        }

                        lastRegister = (sbyte) info.V;
                    }

                    // A cursor with neither UM nor ZM set is centred on the segment and takes room
                    // on both sides.
                    bool centered = !info.UM && !info.ZM;
                    if (!centered)
                    {
                        bool firstSide = IsFirstSide(info, direction);
                        int widthIndex = firstSide ? first : second;
                        int heightIndex = firstSide ? first : second;
                        if (orientation == 0)
                        {
                            // Labels on one side are 10 apart. The first label on a side of a
                            // vertical segment is pushed out by the cursor's offset from
                            // SJL.M(CAM) instead.
                            if (widths[widthIndex] > 0)
                            {
                                widths[widthIndex] = widths[widthIndex] + 10;
                            }
                            else if (!horizontal)
                            {
                                widths[widthIndex] = widths[widthIndex] + SJL.M(cursor);
                            }

                            widths[widthIndex] = widths[widthIndex] + cursor.S;
                            double labelHeight = cursor.U + (horizontal ? SJL.M(cursor) : 0);
                            heights[heightIndex] = Math.Max(heights[heightIndex], labelHeight);
                        }
                        else
                        {
                            if (heights[heightIndex] > 0)
                            {
                                heights[heightIndex] = heights[heightIndex] + 10;
                            }
                            else if (horizontal)
                            {
                                heights[heightIndex] = heights[heightIndex] + SJL.M(cursor);
                            }

                            heights[heightIndex] = heights[heightIndex] + cursor.U;
                            double labelWidth = cursor.S + (horizontal ? 0 : SJL.M(cursor));
                            widths[widthIndex] = Math.Max(widths[widthIndex], labelWidth);
                        }
                    }
                    else if (orientation == 0)
                    {
                        if (horizontal)
                        {
                            if (widths[first] > 0)
                            {
                                widths[first] = widths[first] + 10;
                            }

                            if (widths[second] > 0)
                            {
                                widths[second] = widths[second] + 10;
                            }

                            widths[first] = widths[first] + cursor.S;
                            widths[second] = widths[second] + cursor.S;
                            heights[first] = Math.Max(heights[first], cursor.U * 0.5);
                            heights[second] = Math.Max(heights[second], cursor.U * 0.5);
                        }
                        else
                        {
                            // A centred label on a vertical segment with orientation 0 adds half
                            // its width to each side, plus 5 per side (10 in all) once a side
                            // already holds something. Example: widths 0/0, then a label of width
                            // 40 gives 20/20, then a label of width 20 gives 35/35.
                            double halfWidth = cursor.S * 0.5;
                            if (widths[first] > 0 || widths[second] > 0)
                            {
                                halfWidth = halfWidth + 5;
                            }

                            widths[first] = widths[first] + halfWidth;
                            widths[second] = widths[second] + halfWidth;
                            heights[first] = Math.Max(heights[first], cursor.U);
                            heights[second] = Math.Max(heights[second], cursor.U);
                        }
                    }
                    else if (horizontal)
                    {
                        widths[first] = Math.Max(widths[first], cursor.S);
                        widths[second] = Math.Max(widths[second], cursor.S);
                        // This is the same half-split applied to heights for centred labels on a
                        // horizontal segment.
                        double halfHeight = cursor.U * 0.5;
                        if (heights[first] > 0 || heights[second] > 0)
                        {
                            halfHeight = halfHeight + 5;
                        }

                        heights[first] = heights[first] + halfHeight;
                        heights[second] = heights[second] + halfHeight;
                    }
                    else
                    {
                        widths[first] = Math.Max(widths[first], cursor.S * 0.5);
                        widths[second] = Math.Max(widths[second], cursor.S * 0.5);

                        if (heights[first] > 0)
                        {
                            heights[first] = heights[first] + 10;
                        }

                        if (heights[second] > 0)
                        {
                            heights[second] = heights[second] + 10;
                        }

                        heights[first] = heights[first] + cursor.U;
                        heights[second] = heights[second] + cursor.U;
                    }
                }

                // Each non-empty side gets a closing margin of 10. An empty side stays 0, so an
                // edge without labels gives a zero extent.
                widths[first] = widths[first] + (widths[first] != 0 ? 10 : 0);
                widths[second] = widths[second] + (widths[second] != 0 ? 10 : 0);
                heights[first] = heights[first] + (heights[first] != 0 ? 10 : 0);
                heights[second] = heights[second] + (heights[second] != 0 ? 10 : 0);
            }

            ZC result;
            // For a horizontal segment sideExtents receives the heights above and below. The
            // result is the wider side plus 10 by the sum of both heights. For a vertical segment
            // the roles of width and height swap.
            if (horizontal)
            {
                sideExtents[first] = heights[first];
                sideExtents[second] = heights[second];
                double totalWidth = Math.Max(widths[first], widths[second]);
                // Example: side widths 30 and 50 with heights 12 and 0 give an extent of 60 by 12.
                totalWidth = totalWidth + (totalWidth != 0 ? 10 : 0);
                double totalHeight = heights[first] + heights[second];
                result = new ZC(totalWidth, totalHeight);
            }
            else
            {
                sideExtents[first] = widths[first];
                sideExtents[second] = widths[second];
                double totalWidth = widths[first] + widths[second];
                double totalHeight = Math.Max(heights[first], heights[second]);
                totalHeight = totalHeight + (totalHeight != 0 ? 10 : 0);
                result = new ZC(totalWidth, totalHeight);
            }

            return result;
        }

        /// <summary>
        /// Returns the extent needed to accommodate all edge labels of the given edge
        /// along a horizontal segment.
        /// </summary>
        public virtual ZC M(GIM graph, PNM edge, sbyte orientation)
        {
            // A unit segment from (0,0) to (1,0) is horizontal and runs in the positive direction,
            // so the extent is measured as for a left-to-right segment.
            SC segment = new SC(new FC(0, 0), new FC(1, 0));
            return this.M(graph, edge, orientation, new double[2], segment);
        }

        /// <summary>
        /// Returns the min distance of the corners determined by the two given nodes
        /// due to the edge label sizes.
        /// </summary>
        public virtual double M(GIM graph, OYM layoutData, DLM source, DLM target)
        {
            double result = 0;
            if (source != null && target != null)
            {
                WFM sourceData = layoutData.T(source);
                // For an OZM.T node in a higher layer than its partner K, the partner's edge cells
                // are searched instead.
                if (sourceData.LM == OZM.T && sourceData.G > layoutData.T(sourceData.K).G)
                {
                    sourceData = layoutData.T(sourceData.K);
                }

                for (CMM cell = sourceData.H; cell != null; cell = cell.T())
                {
                    PNM edge = (PNM) cell.U;
                    WFM targetData = layoutData.T(target);
                    bool swapped = targetData.LM == OZM.T && targetData.F == edge && targetData.G < layoutData.T(targetData.K).G;
                    if (edge.H == target || (swapped && edge.H == targetData.K))
                    {
                        double cornerOffset = GetCornerOffset(layoutData, edge);
                        ZC extent = this.M(graph, edge, (sbyte) 0, new double[2], true, true);
                        // The distance is the label extent width plus the corner offset counted
                        // for both ends.
                        double distance = extent.VM + 2 * cornerOffset;
                        result = Math.Max(result, distance);
                    }
                    else if (edge.R == target || (swapped && edge.R == targetData.K))
                    {
                        double cornerOffset = GetCornerOffset(layoutData, edge);
                        ZC extent = this.M(graph, edge, (sbyte) 0, new double[2], true, false);
                        double distance = extent.VM + 2 * cornerOffset;
                        result = Math.Max(result, distance);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the offset for the given port from its node corner.
        /// </summary>
        private double GetCornerOffset(OYM layoutData, PNM edge)
        {
            HJM portData = layoutData.O(edge).F;
            sbyte type = (sbyte) portData.H.Q;
            // Only port type 1 sits off the corner. Its distance W divided by sqrt(2) is the
            // projection of a diagonal offset onto one axis. Example: W 14.14 gives about 10.
            return type != 1 ? 0 : portData.W / Math.Sqrt(2);
        }

        /// <summary>
        /// Helper method that returns the extra size a label cursor adds to an extent of an edge.
        /// </summary>
        internal static double M(CAM cursor)
        {
            VVM info = cursor.K;
            // Only labels beside the edge (UM or ZM) keep the distance OM, and a negative OM
            // counts as 0. Centred labels get no extra distance.
            return info.UM || info.ZM ? Math.Max(0, info.OM) : 0;
        }

        /// <summary>
        /// Helper method that returns the register of a label cursor, mapping the
        /// register 7 to 0.
        /// </summary>
        private static sbyte GetRegister(VVM info)
        {
            // Register 7 is treated like register 0 (J) when stacking by register.
            sbyte register = (sbyte) info.V;
            if (register == 7)
            {
                return J;
            }

            return register;
        }

        internal sealed class TJL : System.Collections.IComparer
        {
            internal bool M;
            
            internal TJL(bool reverse)
            {
                this.M = reverse;
            }

            public int Compare(object o1, object o2)
            {
                VVM first;
                VVM second;
                // When M is true the operands are swapped, which reverses the whole order.
                if (M)
                {
                    first = ((CAM) o2).K;
                    second = ((CAM) o1).K;
                }
                else
                {
                    first = ((CAM) o1).K;
                    second = ((CAM) o2).K;
                }

                int firstNeighbor = (sbyte) first.R;
                int secondNeighbor = (sbyte) second.R;
                int firstRegister = (sbyte) first.V;
                int secondRegister = (sbyte) second.V;
                // Within one register, neighbor value 16 sorts first, then 32, then all others.
                // Otherwise the order goes by register: 1 first, 2 last, everything else equal in
                // between.
                if (firstRegister == secondRegister)
                {
                    if (firstNeighbor == secondNeighbor)
                    {
                        return 0;
                    }

                    if (firstNeighbor == 16)
                    {
                        return - 1;
                    }

                    if (secondNeighbor == 16)
                    {
                        return 1;
                    }

                    if (firstNeighbor == 32)
                    {
                        return - 1;
                    }

                    if (secondNeighbor == 32)
                    {
                        return 1;
                    }

                    return 0;
                }

                if (firstRegister == 1)
                {
                    return - 1;
                }

                if (firstRegister == 2)
                {
                    return 1;
                }

                if (secondRegister == 1)
                {
                    return 1;
                }

                if (secondRegister == 2)
                {
                    return - 1;
                }

                return 0;
            }
        }
    }
}
