/*
 * Handles edges whose two endpoints lie in the same layer of a layered drawing. Q pulls these
 * edges out of the graph into cfw. a(int) gives each one an upper and a lower dummy node so the
 * later layering reserves room, and hT(DX) removes those dummies again and trims empty outer
 * layers. b(DX) sorts every edge end into side groups on a per-node NFW support, a(DX) assigns
 * track numbers in the bands above and below each layer, and Q(DX) writes the bend points, while H
 * puts the edges back and v() drops the maps. Each step reads what an earlier one stored in cfw,
 * cfx, supports, edgeInfos or edgePaths, so the steps must keep this order.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms.Util;
using Tuple = zaldaNia.jalsaTro.Algorithms.Util.Tuple;

namespace S{

    internal sealed partial class DDz
    {
        /// <summary>
        /// Prefix paired with the edge id (edgeIds) as the tag of each lower dummy node made in
        /// a(int), and only when nodeTags was supplied through D.
        /// </summary>
        static internal readonly string L = "LowerSameLayerEdgeSupport";
        /// <summary>
        /// Prefix paired with the edge id as the tag of each upper dummy node made in a(int), under
        /// the same nodeTags condition.
        /// </summary>
        static internal readonly string cgg = "UpperSameLayerEdgeSupport";

        /// <summary>
        /// Bend points per same-layer edge, filled by AddSideBends and AddSameLayerBends. Q(DX)
        /// clears it at the start of every layer and once more at the end, so it only holds the
        /// current layer's paths.
        /// </summary>
        private KP edgePaths;
        private KX graph;
        private eX layerIds;
        private eX nodeData;
        /// <summary>
        /// Marks the helper nodes that b(DX) inserts for edges in a support's v(3) group; hT(eP)
        /// reads it and v() releases it.
        /// </summary>
        private eX helperNodes;
        /// <summary>
        /// Node map from endpoint to its NFW support. b(DX) creates an entry only for nodes that
        /// touch a same-layer edge, so a(eP) returns null for every other node.
        /// </summary>
        private eX supports;
        private eX nodeTypes;
        /// <summary>
        /// Edge map to NFX records. a(DX) replaces it on each call, and the bend steps in Q(DX)
        /// read it back.
        /// </summary>
        private KP edgeInfos;
        private DDz.NFB comparer;
        /// <summary>
        /// Spacing unit used for track distances, helper widths and band heights. For example, with
        /// the default 20, track 2 lies 40 beyond the band's base coordinate.
        /// </summary>
        internal double cgb = 20;
        private eX nodeTags;
        private eL edgeTags;
        private Db nodeIds;
        private Db edgeIds;
        private double distance;
        private eL sourceSides;
        private eL targetSides;
        /// <summary>
        /// Set through a(bool). When it is true and both side maps exist, b(DX) may pick a free
        /// side for an edge and write that choice into sourceSides or targetSides.
        /// </summary>
        private bool optimizeSides;

        /// <summary>
        /// Keeps references to the caller's maps rather than copies. sourceSideMap and
        /// targetSideMap may be null, and then o and H read side constraints from graph data
        /// providers instead.
        /// </summary>
        internal DDz(KX layoutGraph, eX typeMap, eX layerMap, DX layerList, eX dataMap, eL edgeData, eL sourceSideMap, eL targetSideMap)
        {
            edgePaths = new Ks();
            nodeTypes = typeMap;
            graph = layoutGraph;
            A = layerList;
            layerIds = layerMap;
            nodeData = dataMap;
            sourceSides = sourceSideMap;
            targetSides = targetSideMap;
        }

        public void a (bool value){
            optimizeSides = value;
        }

        /// <summary>
        /// Optional tag and id maps. nodeTags is checked for null before use, but edgeIds is read
        /// whenever nodeTags is set, so both are needed together.
        /// </summary>
        public void D (eX tagMap, Db nodeIdMap, eL edgeTagMap, Db edgeIdMap){
            nodeTags = tagMap;
            edgeTags = edgeTagMap;
            nodeIds = nodeIdMap;
            edgeIds = edgeIdMap;
        }

        public void b (double value){
            cgb = value;
        }

        /// <summary>
        /// True only after Q has run and found at least one same-layer edge. Every later step
        /// returns early when it is false.
        /// </summary>
        public bool d (){
            return (cfw != null && ((DX) cfw).c > 0);
        }

        /// <summary>
        /// Walks all edges and moves each edge whose endpoints share a layer id into a fresh cfw
        /// list, removing it from the graph with graph.z. Edges in different layers are left in
        /// place.
        /// </summary>
        public void Q()
        {
            cfw = new eM();
            for (eD cursor = graph.pj(); cursor.L; ((Df) cursor).h())
            {
                Dz edge = cursor.h;
                if (layerIds.m(edge.c) != layerIds.m(edge.J))
                    continue;
                cfw.n(edge);
                graph.z(edge);
            }
        }

        /// <summary>
        /// Reinserts every collected edge with graph.Op and calls SR on its path from graph.OC,
        /// which resets whatever path it carried.
        /// </summary>
        public void H()
        {
            if (d())
            {
                for (Dn cell = cfw.L; cell != null; cell = cell.c())
                {
                    graph.Op((Dz) cell.a);
                    graph.OC((Dz) cell.a).SR();
                }
            }
        }

        public eM b()
        {
            return cfw;
        }

        /// <summary>
        /// For each same-layer edge in layer k, this adds a 1-by-1 lower dummy in layer k+1 that
        /// has edges from both endpoints, and an upper dummy in layer k-1 that has edges to both
        /// endpoints. It then grows the layer list A to cover the new range and returns the new
        /// layer count, or returns layerCount unchanged when there are no such edges.
        /// </summary>
        public int a(int layerCount)
        {
            if (!d())
                return layerCount;
            cfx = new eK();
            int minLayer = 0;
            int maxLayer = layerCount - 1;
            for (Dn cell = cfw.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                uR sourceSide = o(edge);
                uR targetSide = H(edge);
                eP source = edge.c;
                eP target = edge.J;
                HasFixedSide(sourceSide, targetSide);
                // The lower dummy, typed HM.axq and collected in cfx so hT(DX) can remove it
                // later.
                eP lower = graph.W();
                if (nodeTags != null)
                    nodeTags.h(lower, Tuple.F(L, edgeIds.u(edge)));
                nodeTypes.h(lower, HM.axq);
                graph.H(lower, 1, 1);
                int layer = layerIds.m(source);
                layerIds.G(lower, layer + 1);
                // Both endpoints point into the lower dummy. The two edges pull the endpoints
                // toward each other in the ordering of the layers.
                graph.Q(source, lower);
                graph.Q(target, lower);
                cfx.Add(lower);
                eP upper = graph.W();
                nodeTypes.h(upper, HM.axq);
                if (nodeTags != null)
                    nodeTags.h(upper, Tuple.F(cgg, edgeIds.u(edge)));
                graph.H(upper, 1, 1);
                // An edge in layer 0 puts its upper dummy in layer -1. That negative value is what
                // the shift after the loop corrects.
                layerIds.G(upper, layer - 1);
                graph.Q(upper, source);
                graph.Q(upper, target);
                cfx.Add(upper);
                // minLayer starts at 0 and maxLayer at layerCount-1, and each edge feeds layer-1
                // and layer+1 into them through Tv.Nqr.s.
                minLayer = Tv.Nqr.s(minLayer, layer - 1, 'ũ', 271);
                maxLayer = Tv.Nqr.s(maxLayer, layer + 1, '·', 208);
            }
            // With minLayer -2, two entries tagged 2 and 1 go to the front of A through A.e, every
            // node's layer id rises by 2, and maxLayer rises by 2 as well.
            if (minLayer < 0)
            {
                for (int index = -1; index >= minLayer; index--)
                    A.e(Tuple.F("UpperSameLayerEdgeLayer", -index));
                for (eR cursor = graph.pL(); cursor.L; cursor.h())
                {
                    eP node = cursor.A;
                    layerIds.G(node, layerIds.m(node) - minLayer);
                }
                maxLayer -= minLayer;
            }
            layerCount = maxLayer + 1;
            // Appends entries tagged 1, 2 and so on until A holds layerCount entries. If A is
            // already that long, nothing is added.
            for (int index = 1; A.c < layerCount; index++)
                A.K(Tuple.F("LowerSameLayerEdgeLayer", index));
            return layerCount;
        }

        /// <summary>
        /// True when the source side has T set, or when the target side has T set and the source
        /// has R, M or S set. b(DX) uses this as the default choice for whether an edge runs below
        /// its layer.
        /// </summary>
        private bool HasFixedSide(uR source, uR target)
        {
            return source.T || (source.R && target.T) || (source.M && target.T) || (source.S && target.T);
        }

        /// <summary>
        /// Source side constraint of an edge. It prefers sourceSides when present, otherwise uses
        /// the graph provider under uG.S. A missing provider or a missing entry yields uR.n(uu.E,
        /// false), so callers never get null.
        /// </summary>
        internal uR o(Dz edge)
        {
            if (sourceSides != null)
            {
                uR side = (uR) sourceSides.u(edge);
                if (side == null)
                    return uR.n(uu.E, false);
                return side;
            }
            Db provider = graph.Od(uG.S);
            if (provider == null)
                return uR.n(uu.E, false);
            uR constraint = (uR) provider.u(edge);
            if (constraint == null)
                return uR.n(uu.E, false);
            return constraint;
        }

        /// <summary>
        /// Target side constraint, which mirrors o but uses targetSides and the provider under
        /// uG.w.
        /// </summary>
        internal uR H(Dz edge)
        {
            if (targetSides != null)
            {
                uR side = (uR) targetSides.u(edge);
                if (side == null)
                    return uR.n(uu.E, false);
                return side;
            }
            Db provider = graph.Od(uG.w);
            if (provider == null)
                return uR.n(uu.E, false);
            uR constraint = (uR) provider.u(edge);
            if (constraint == null)
                return uR.n(uu.E, false);
            return constraint;
        }

        /// <summary>
        /// Undoes a(int). It removes the cfx dummies from the graph and then unlinks every layer
        /// entry whose node graph.OR rejects. It does nothing when there are no same-layer edges or
        /// no dummies.
        /// </summary>
        public void hT(DX layerList)
        {
            if (!d() || cfx == null || ((DX) cfx).E)
                return;
            for (Dn cell = ((DX) cfx).L; cell != null; cell = cell.c())
                graph.X((eP) cell.a);
            for (Dn layerCell = layerList.L; layerCell != null; layerCell = layerCell.c())
            {
                eK layer = (eK) layerCell.a;
                for (Dn nodeCell = ((DX) layer).L; nodeCell != null; nodeCell = nodeCell.c())
                {
                    if (!graph.OR((eP) nodeCell.a))
                        layer.C(nodeCell);
                }
            }
            // An empty last layer is dropped from both layerList and A, which keeps the two lists
            // the same length.
            if (((DX) layerList.Q).E)
            {
                layerList.C(layerList.D);
                A.C(A.D);
            }
            // An empty first layer shifts all positions down by one. Every remaining node's layer
            // id is rewritten as its new index, starting at 0.
            if (((DX) layerList.a).E)
            {
                layerList.C(layerList.L);
                A.C(A.L);
                int index = 0;
                for (Dn layerCell = layerList.L; layerCell != null; layerCell = layerCell.c())
                {
                    eK layer = (eK) layerCell.a;
                    object layerIndex = index;
                    for (Dn nodeCell = ((DX) layer).L; nodeCell != null; nodeCell = nodeCell.c())
                        layerIds.h(nodeCell.a, layerIndex);
                    index++;
                }
            }
        }

        /// <summary>
        /// Builds the NFW supports. For each same-layer edge it chooses a side index from 0 to 3 at
        /// both ends, files the edge into a group of the source's and the target's support, and
        /// then inserts width helpers into the layers. It needs current layer order and the edges
        /// collected by Q.
        /// </summary>
        internal void b(DX layerList){
            if (!d ())
                return;
            supports = graph.pN();
            // Arrays sized by the graph's node count, keyed by node. positions holds the index
            // within the layer, and predecessors holds the previous node in the layer that has no
            // nodeData entry.
            eX predecessors = Kw.H(new eP[((zaldaNia.jalsaTro.Algorithms.Graph) graph).A]);
            eX positions = Kw.v(new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).A]);
            for (Dn layerCell = layerList.L; layerCell != null; layerCell = layerCell.c())
            {
                eK layer = (eK) layerCell.a;
                int position = 0;
                Dn nodeCell = ((DX) layer).L;
                while (nodeCell != null)
                {
                    positions.G(nodeCell.a, position);
                    nodeCell = nodeCell.c();
                    ++position;
                }
            }
            // Nodes that have a nodeData entry are skipped, so predecessors links only the
            // remaining nodes. For example, in layer [a, x, b, c] where only x has data, b maps to
            // a and c maps to b.
            for (Dn layerCell = layerList.L; layerCell != null; layerCell = layerCell.c())
            {
                eK layer = (eK) layerCell.a;
                eR cursor = layer.H();
                if (cursor.L)
                {
                    eP previous = cursor.A;
                    while (cursor.L)
                    {
                        previous = cursor.A;
                        if (nodeData.u(previous) == null)
                            break;
                        cursor.h();
                    }
                    if (cursor.L)
                    {
                        cursor.h();
                        while (cursor.L)
                        {
                            eP node = cursor.A;
                            if (nodeData.u(node) == null)
                            {
                                predecessors.h(node, previous);
                                previous = node;
                            }
                            cursor.h();
                        }
                    }
                }
            }
            for (Dn edgeCell = cfw.L; edgeCell != null; edgeCell = edgeCell.c())
            {
                Dz edge = (Dz) edgeCell.a;
                uR sourceSide = o(edge);
                uR targetSide = H(edge);
                bool onLowerSide = HasFixedSide(sourceSide, targetSide);
                // Supports are created lazily with the endpoint's box from graph.Oh. A node with
                // several same-layer edges shares one NFW among them.
                NFW sourceSupport = (NFW) supports.u(edge.c);
                if (sourceSupport == null)
                {
                    sourceSupport = new NFW(graph.Oh(edge.c));
                    supports.h(edge.c, sourceSupport);
                }
                NFW targetSupport = (NFW) supports.u(edge.J);
                if (targetSupport == null)
                {
                    targetSupport = new NFW(graph.Oh(edge.J));
                    supports.h(edge.J, targetSupport);
                }
                // Adjacent means the endpoints are neighbours in the predecessor chain, meaning no
                // node without data lies between them.
                bool adjacent = predecessors.u(edge.c) == edge.J || predecessors.u(edge.J) == edge.c;
                bool leftToRight = positions.m(edge.c) < positions.m(edge.J);
                bool direct;
                // A direct route needs adjacent endpoints and sides that face each other or are
                // free (uu.E). Which of uu.r and uu.b counts as facing flips with the direction of
                // the edge.
                if (leftToRight)
                    direct = adjacent && (sourceSide.h == uu.E || sourceSide.h == uu.r) && (targetSide.h == uu.E || targetSide.h == uu.b);
                else
                    direct = adjacent && (sourceSide.h == uu.E || sourceSide.h == uu.b) && (targetSide.h == uu.E || targetSide.h == uu.r);
                int sourceIndex;
                int targetIndex;
                // As written, this branch runs either when side optimisation applies to a
                // non-adjacent edge with a free end and both maps present, or when both ends are
                // constrained to uu.r or uu.b.
                if (optimizeSides && !adjacent && sourceSides != null && targetSides != null && (sourceSide.h == uu.E || targetSide.h == uu.E)
                    || (sourceSide.h == uu.r || sourceSide.h == uu.b) && (targetSide.h == uu.r || targetSide.h == uu.b))
                {
                    int upperCount = 0;
                    int lowerCount = 0;
                    eP current;
                    eP end;
                    if (leftToRight)
                    {
                        if (targetSide.h == uu.r)
                            current = edge.J;
                        else
                            current = (eP) predecessors.u(edge.J);
                        end = sourceSide.h != uu.b ? edge.c : (eP) predecessors.u(edge.c);
                    }
                    else
                    {
                        if (sourceSide.h == uu.r)
                            current = edge.c;
                        else
                            current = (eP) predecessors.u(edge.c);
                        end = targetSide.h != uu.b ? edge.J : (eP) predecessors.u(edge.J);
                    }
                    // Walks the predecessor chain from current back to end, summing the nodes' D
                    // values as upperCount and their e values as lowerCount. The chosen start and
                    // end decide whether the endpoints themselves are counted.
                    while (current != end)
                    {
                        upperCount += current.D;
                        lowerCount += current.e;
                        current = (eP) predecessors.u(current);
                    }
                    // The edge runs below the layer only when strictly fewer e than D were
                    // counted. A tie keeps it above unless the free source case below decides
                    // otherwise.
                    onLowerSide = lowerCount < upperCount;
                    if (sourceSide.h == uu.E)
                    {
                        // For a free source end, a tie follows the target's constraint: uu.N means
                        // lower. The choice is then stored in sourceSides as uu.N or uu.Q, so
                        // later reads of o see the fixed side.
                        if (lowerCount == upperCount)
                            onLowerSide = targetSide.h == uu.N;
                        sourceIndex = onLowerSide ? 2 : 0;
                        sourceSides.h(edge, uR.W(onLowerSide ? uu.N : uu.Q));
                    }
                    else
                        sourceIndex = CD.E((sbyte) sourceSide.h, direct ? (leftToRight ? 1 : 3) : (onLowerSide ? 2 : 0));
                    if (targetSide.h == uu.E)
                    {
                        // For a free target, an explicit uu.Q or uu.N source wins over the counted
                        // result, so both ends land on the same side of the layer.
                        if (sourceSide.h == uu.Q)
                            onLowerSide = false;
                        else if (sourceSide.h == uu.N)
                            onLowerSide = true;
                        targetIndex = onLowerSide ? 2 : 0;
                        targetSides.h(edge, uR.W(onLowerSide ? uu.N : uu.Q));
                    }
                    else
                        targetIndex = CD.E((sbyte) targetSide.h, direct ? (leftToRight ? 3 : 1) : (onLowerSide ? 2 : 0));
                }
                else
                {
                    // Without optimisation, the rotation passed to CD.E is 1 or 3 for direct
                    // edges, depending on direction, and otherwise 2 for lower and 0 for upper.
                    sourceIndex = CD.E((sbyte) sourceSide.h, direct ? (leftToRight ? 1 : 3) : (onLowerSide ? 2 : 0));
                    targetIndex = CD.E((sbyte) targetSide.h, direct ? (leftToRight ? 3 : 1) : (onLowerSide ? 2 : 0));
                }
                // XOR 2 together with OR 2 holds only for the index pairs (0,2) and (2,0), meaning
                // one end leaves the upper side and the other the lower side. For those edges the
                // target support counts the crossing in X and T.
                if ((sourceIndex ^ targetIndex) == 2 && (sourceIndex | targetIndex) == 2)
                {
                    if (leftToRight)
                    {
                        targetSupport.X[1]++;
                        targetSupport.T[targetIndex == 0 ? 0 : 3]++;
                    }
                    else
                    {
                        targetSupport.X[0]++;
                        targetSupport.T[targetIndex == 0 ? 1 : 2]++;
                    }
                }
                // An end is filed as straight only for direct edges whose index is odd (1 or 3).
                // reversed is !leftToRight at the source and leftToRight at the target.
                this.AddEdgeToSide(sourceSupport, edge, sourceIndex, direct && (sourceIndex & 1) == 1, onLowerSide, !leftToRight);
                this.AddEdgeToSide(targetSupport, edge, targetIndex, direct && (targetIndex & 1) == 1, onLowerSide, leftToRight);
            }
            // The comparer reads the positions built above, so P can only be called after this
            // method.
            comparer = new NFB(this, positions);
            helperNodes = graph.pN();
            int layerIndex = 0;
            for (Dn layerCell = layerList.L; layerCell != null; layerCell = layerCell.c())
            {
                eK layer = (eK) layerCell.a;
                // Starts at each layer's second cell, so the first node of a layer never gets a
                // helper.
                for (Dn nodeCell = ((DX) layer).L.c(); nodeCell != null; nodeCell = nodeCell.c())
                {
                    eP node = (eP) nodeCell.a;
                    eP previous = (eP) nodeCell.b().a;
                    NFW support = this.a(node);
                    this.a(previous);
                    if (support != null)
                    {
                        // Edges in the v(3) group get one helper node placed in this layer. The
                        // helper is recorded in support.m[1] and in helperNodes, and it reserves
                        // horizontal room for their tracks.
                        eM crossingEdges = support.v(3).bbg;
                        if (((DX) crossingEdges).c > 0)
                        {
                            eP helper = graph.W();
                            support.m[1] = helper;
                            int count = ((DX) crossingEdges).c;
                            layerIds.G(helper, layerIndex);
                            layer.L(helper, nodeCell);
                            // The width is 2·cgb plus cgb for each extra edge plus the widest
                            // label total. For example, 3 edges with cgb 20 and no labels give 40
                            // + 40 = 80, and the height is 0.5.
                            graph.H(helper, 2 * cgb + cgb * (count - 1) + this.GetMaxLabelWidth(crossingEdges), 0.5);
                            helperNodes.C(helper, true);
                        }
                    }
                }
                ++layerIndex;
            }
        }

        /// <summary>
        /// Sorts the eight J and H side groups of a support with the comparer, using group codes
        /// 3·side for J and 3·side+2 for H, then calls L on the v(3) group. The comparer must
        /// already exist, which b(DX) ensures.
        /// </summary>
        internal void P(eP node, DDz.NFW support)
        {
            comparer.Q(node, 0);
            support.J(0).bbg.y(comparer);
            comparer.Q(node, 2);
            support.H(0).bbg.y(comparer);
            comparer.Q(node, 3);
            support.J(1).bbg.y(comparer);
            comparer.Q(node, 5);
            support.H(1).bbg.y(comparer);
            comparer.Q(node, 6);
            support.J(2).bbg.y(comparer);
            comparer.Q(node, 8);
            support.H(2).bbg.y(comparer);
            comparer.Q(node, 9);
            support.J(3).bbg.y(comparer);
            comparer.Q(node, 11);
            support.H(3).bbg.y(comparer);
            support.v(3).bbg.L();
        }

        /// <summary>
        /// Straight ends go into v(side). Other ends go into J or H: sides 0 and 2 choose by
        /// reversed, and sides 1 and 3 choose by onLowerSide. The pairings are mirrored, so side 0
        /// with reversed gives J while side 2 with reversed gives H.
        /// </summary>
        private void AddEdgeToSide(DDz.NFW support, Dz edge, int side, bool straight, bool onLowerSide, bool reversed){
            if (straight)
            {
                support.v(side).bbg.Add(edge);
            }
            else
            {
                switch (side)
                {
                    case 0:
                        if (reversed)
                        {
                            support.J(0).bbg.Add(edge);
                            break;
                        }
                        support.H(0).bbg.Add(edge);
                        break;
                    case 1:
                        if (onLowerSide)
                        {
                            support.H(1).bbg.Add(edge);
                            break;
                        }
                        support.J(1).bbg.Add(edge);
                        break;
                    case 2:
                        if (reversed)
                        {
                            support.H(2).bbg.Add(edge);
                            break;
                        }
                        support.J(2).bbg.Add(edge);
                        break;
                    case 3:
                        if (onLowerSide)
                        {
                            support.J(3).bbg.Add(edge);
                            break;
                        }
                        support.H(3).bbg.Add(edge);
                        break;
                }
            }
        }

        /// <summary>
        /// Widest label total among the edges, folded through PR.x starting from 0.
        /// </summary>
        private double GetMaxLabelWidth(eM edges)
        {
            double width = 0;
            for (eD cursor = edges.c(); cursor.L; ((Df) cursor).h())
                width = PR.x(width, this.GetLabelWidth(cursor.h), 136, 238);
            return width;
        }

        /// <summary>
        /// Adds the T value of every label plus a gap of 10 between neighbours. For example, labels
        /// 30 and 50 give 90. An edge with no labels or no label provider gives 0.
        /// </summary>
        private double GetLabelWidth(Dz edge)
        {
            jC[] labels = this.GetLabels(edge);
            if (labels == null || labels.Length == 0)
                return 0.0;
            double width = 0.0;
            for (int index = 0; index < labels.Length; ++index)
                width += labels[index].A.T;
            return width + 10 * (labels.Length - 1);
        }

        private jC[] GetLabels(Dz edge)
        {
            Db provider = graph.Od(jG.h);
            if (provider == null)
                return null;
            return (jC[]) provider.u(edge);
        }

        /// <summary>
        /// True only for nodes that b(DX) inserted as helpers. It is false before b(DX) runs and
        /// after v().
        /// </summary>
        internal bool hT(eP node)
        {
            return helperNodes != null && helperNodes.q(node);
        }

        internal bool b(eP node)
        {
            return supports != null && supports.u(node) != null;
        }

        /// <summary>
        /// Null before b(DX), after v(), and for nodes without a same-layer edge.
        /// </summary>
        internal DDz.NFW a(eP node){
            if (supports == null)
                return null;
            return (DDz.NFW) supports.u(node);
        }

        /// <summary>
        /// Creates the NFX record on first request, so every later read of edgeInfos.Ox for the
        /// same edge finds the same object.
        /// </summary>
        private DDz.NFX GetEdgeInfo(Dz edge){
            DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
            if (info == null)
            {
                info = new DDz.NFX();
                edgeInfos.N(edge, info);
            }
            return info;
        }

        /// <summary>
        /// Assigns track numbers per layer. The first pass over nodes fixes port positions in
        /// ports, and the second pass reads them to add segments. Because both endpoints share a
        /// layer, the source port is always stored before the target end needs it. The number of
        /// tracks in use then sets the band heights layer.n and layer.i, and each edge's track goes
        /// into NFX.L.
        /// </summary>
        public void a(DX layerList){
            if (!d ())
                return;
            edgeInfos = new Ks();
            uz upperSegments = new uz(0, 0);
            uz lowerSegments = new uz(0, 0);
            for (Dn cell = layerList.L; cell != null; cell = cell.c())
            {
                CD.Gj layer = (CD.Gj) cell.a;
                eK nodes = layer.E;
                // The segment ranges are placed far outside the layer, 90000 to 100000 above its l
                // coordinate and below its h coordinate. The ports map is rebuilt for every layer.
                upperSegments.E(layer.l - 100000, layer.l - 90000, jL.T);
                lowerSegments.E(layer.h + 90000, layer.h + 100000, jL.T);
                KP ports = new Ks();
                for (Dn nodeCell = ((DX) nodes).L; nodeCell != null; nodeCell = nodeCell.c())
                {
                    eP node = (eP) nodeCell.a;
                    DDz.NFW support = a(node);
                    if (support != null)
                    {
                        support.dh(graph.Oh(node));
                        this.AssignPortPositions(node, support.J(1), ports);
                        this.AssignPortPositions(node, support.H(1), ports);
                        this.AssignPortPositions(node, support.J(3), ports);
                        this.AssignPortPositions(node, support.H(3), ports);
                        this.StoreSourcePorts(node, support.J(0), ports);
                        this.StoreSourcePorts(node, support.v(0), ports);
                        this.StoreSourcePorts(node, support.H(0), ports);
                        this.StoreSourcePorts(node, support.J(2), ports);
                        this.StoreSourcePorts(node, support.v(2), ports);
                        this.StoreSourcePorts(node, support.H(2), ports);
                    }
                }
                for (Dn nodeCell = ((DX) nodes).L; nodeCell != null; nodeCell = nodeCell.c())
                {
                    eP node = (eP) nodeCell.a;
                    DDz.NFW support = a(node);
                    if (support != null)
                    {
                        RR box = graph.Oh(node);
                        this.AddTargetSegments(node, support.J(1), ports, upperSegments);
                        this.AddTargetSegments(node, support.H(1), ports, lowerSegments);
                        this.AddTargetSegments(node, support.J(3), ports, lowerSegments);
                        this.AddTargetSegments(node, support.H(3), ports, upperSegments);
                        this.AddSupportSegments(node, support, support.J(0), ports, upperSegments, lowerSegments, (sbyte) 2, 3, box);
                        this.AddSupportSegments(node, support, support.v(0), ports, upperSegments, lowerSegments, (sbyte) 2, 1, box);
                        this.AddSupportSegments(node, support, support.H(0), ports, upperSegments, lowerSegments, (sbyte) 2, 1, box);
                        this.AddSupportSegments(node, support, support.J(2), ports, lowerSegments, upperSegments, (sbyte) 1, 1, box);
                        this.AddSupportSegments(node, support, support.v(2), ports, lowerSegments, upperSegments, (sbyte) 1, 1, box);
                        this.AddSupportSegments(node, support, support.H(2), ports, lowerSegments, upperSegments, (sbyte) 1, 3, box);
                    }
                }
                upperSegments.r();
                lowerSegments.r();
                // A band gets height cgb times the resolved count Q only when that count is
                // positive. For example, 3 upper tracks with cgb 20 give layer.n = 60.
                if (upperSegments.Q > 0)
                    layer.n = cgb * upperSegments.Q;
                if (lowerSegments.Q > 0)
                    layer.i = cgb * lowerSegments.Q;
                for (ez cursor = upperSegments.Q(); cursor.L; )
                {
                    Dz edge = (Dz) cursor.e();
                    DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
                    // Upper tracks go into L[0] and lower tracks into L[1], and the bend steps in
                    // Q(DX) read them back.
                    info.L[0] = upperSegments.J(edge);
                }
                for (ez cursor = lowerSegments.Q(); cursor.L; )
                {
                    Dz edge = (Dz) cursor.e();
                    DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
                    info.L[1] = lowerSegments.J(edge);
                }
            }
        }

        /// <summary>
        /// Ensures an NFX exists for every edge in the group. For ends where the node is not the
        /// target, it stores the unchanged source port from graph.Ux.
        /// </summary>
        private void StoreSourcePorts(eP node, CD.GK group, KP ports){
            for (Dn cell = group.bbg.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                this.GetEdgeInfo(edge);
                if (node != edge.J)
                    ports.N(edge, graph.Ux(edge));
            }
        }

        /// <summary>
        /// Each end takes the next slot from group.Y. The source end keeps its slot in info.l and
        /// gets a port whose first coordinate moves to group.t(0, slot), while the target end keeps
        /// its slot in info.h.
        /// </summary>
        private void AssignPortPositions(eP node, CD.GK group, KP ports){
            for (Dn cell = group.bbg.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                DDz.NFX info = this.GetEdgeInfo(edge);
                if (node != edge.J)
                {
                    double position = group.t(0, info.l = group.Y());
                    DR port = graph.Ux(edge);
                    ports.N(edge, new DR(position, port.J));
                }
                else
                    info.h = group.Y();
            }
        }

        /// <summary>
        /// Runs only at target ends. It joins the source port stored earlier to a point at the
        /// target's slot position on the L coordinate of the target box.
        /// </summary>
        private void AddTargetSegments(eP node, CD.GK group, KP ports, uz segments){
            for (Dn cell = group.bbg.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                if (node == edge.c)
                    continue;
                DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
                graph.Ug(edge);
                DR start = (DR) ports.Ox(edge);
                this.o(edge);
                RR targetBox = graph.Oh(edge.J);
                DR end = new DR(group.t(0, info.h), targetBox.L);
                segments.G(edge, start, end);
            }
        }

        /// <summary>
        /// Runs only at target ends. When the edge's source constraint equals side, the edge is
        /// routed to a slot of support.v(index) on the box's L coordinate and placed in
        /// routedSegments. Otherwise it runs straight from the stored source port to the target
        /// port in directSegments.
        /// </summary>
        private void AddSupportSegments(eP node, DDz.NFW support, CD.GK group, KP ports, uz directSegments, uz routedSegments, sbyte side, int index, RR box){
            for (Dn cell = group.bbg.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                if (node == edge.c)
                    continue;
                DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
                DR targetPort = graph.Ug(edge);
                DR start = (DR) ports.Ox(edge);
                if ((sbyte) this.o(edge).h == side)
                {
                    DR end = new DR(support.v(index).t(0.0, support.dh(index)), box.L);
                    // Offset of the end point from the box's A coordinate. AddSameLayerBends later
                    // adds this offset to the target box to place an extra bend, while info.n
                    // stays NaN for every edge that takes the other branch.
                    info.n = end.S - box.A;
                    info.h = group.Y();
                    routedSegments.G(edge, start, end);
                }
                else
                    directSegments.G(edge, start, targetPort);
            }
        }

        private DX GetPoints (Dz edge){
            DX points = (DX) edgePaths.Ox(edge);
            if (points == null)
            {
                points = new DX();
                edgePaths.N(edge, points);
            }
            return points;
        }

        /// <summary>
        /// Writes the final bend points for every edge in each layer. It also routes the v(3) edges
        /// across their helper node and then removes each helper from the graph and from its layer,
        /// so it needs supports, edgeInfos and the band heights set by a(DX).
        /// </summary>
        internal void Q(DX layerList){
            if (!d ())
                return;
            uz segments = new uz(0, 0);
            for (Dn cell = layerList.L; cell != null; cell = cell.c())
            {
                CD.Gj layer = (CD.Gj) cell.a;
                eK nodes = layer.E;
                // The upper band starts layer.n before the layer's l coordinate, and the lower
                // band starts one cgb after h. For example, with l = 200 and n = 60, upperY is
                // 140.
                double upperY = layer.l - layer.n;
                double lowerY = layer.h + cgb;
                edgePaths.OT();
                for (Dn nodeCell = ((DX) nodes).L; nodeCell != null; nodeCell = nodeCell.c())
                {
                    eP node = (eP) nodeCell.a;
                    DDz.NFW support = this.a(node);
                    if (support != null)
                    {
                        support.dh(graph.Oh(node));
                        this.AddSideBends(node, support.J(1), upperY, 0);
                        this.AddSideBends(node, support.H(1), lowerY, 1);
                        this.AddSideBends(node, support.J(3), lowerY, 1);
                        this.AddSideBends(node, support.H(3), upperY, 0);
                        this.AddSameLayerBends(node, support.J(0), (sbyte) 2, upperY, 0);
                        this.AddSameLayerBends(node, support.v(0), (sbyte) 2, upperY, 0);
                        this.AddSameLayerBends(node, support.H(0), (sbyte) 2, upperY, 0);
                        this.AddSameLayerBends(node, support.J(2), (sbyte) 1, lowerY, 1);
                        this.AddSameLayerBends(node, support.v(2), (sbyte) 1, lowerY, 1);
                        this.AddSameLayerBends(node, support.H(2), (sbyte) 1, lowerY, 1);
                    }
                }
                // Each collected path replaces the edge's current bends: SR clears it, and the
                // points are then appended in list order.
                for (ez cursor = ((KL) edgePaths.ON()).O(); cursor.L; )
                {
                    aR entry = (aR) cursor.e();
                    Ra path = graph.OC(entry.N);
                    path.SR();
                    for (Dn pointCell = ((DX) entry.T).L; pointCell != null; pointCell = pointCell.c())
                    {
                        DR point = (DR) pointCell.a;
                        path.OO(point.S, point.J);
                    }
                }
                for (Dn nodeCell = ((DX) nodes).L; nodeCell != null; nodeCell = nodeCell.c())
                {
                    eP node = (eP) nodeCell.a;
                    DDz.NFW support = this.a(node);
                    if (support == null || support.m[1] == null)
                        continue;
                    // The usable span is the helper's extent minus cgb on each side. For example,
                    // a helper at 100 with width 80 gives tracks within 120 to 160.
                    double start = graph.g(support.m[1]) + cgb;
                    double width = graph.J(support.m[1]) - 2 * cgb;
                    segments.E(start, start + width, jL.i);
                    for (Dn edgeCell = support.v(3).bbg.L; edgeCell != null; edgeCell = edgeCell.c())
                    {
                        Dz edge = (Dz) edgeCell.a;
                        DR sourcePort = graph.Ux(edge);
                        DR targetPort = graph.Ug(edge);
                        // Only edges whose two ports differ in b_ get a track. The others are left
                        // without bends here.
                        if (sourcePort.b_ != targetPort.b_)
                            segments.G(edge, sourcePort, targetPort);
                    }
                    segments.r();
                    for (Dn edgeCell = support.v(3).bbg.L; edgeCell != null; edgeCell = edgeCell.c())
                    {
                        Dz edge = (Dz) edgeCell.a;
                        DR sourcePort = graph.Ux(edge);
                        DR targetPort = graph.Ug(edge);
                        if (sourcePort.b_ != targetPort.b_)
                        {
                            // The track value from segments.H becomes the first coordinate of two
                            // bends that line up with the source and target ports.
                            double y = segments.H(edge);
                            graph.OC(edge).OO(y, sourcePort.b_);
                            graph.OC(edge).OO(y, targetPort.b_);
                        }
                    }
                    // The helper only reserved space, so it leaves the graph here. The cell before
                    // the node's cell in this layer is unlinked along with it.
                    graph.X(support.m[1]);
                    nodes.C(nodeCell.b());
                }
            }
            edgePaths.OT();
        }

        /// <summary>
        /// level is the band base plus the track times cgb. For example, y = 140, track 2 and cgb
        /// 20 give 180. Target ends add points through Add, and source ends through e.
        /// </summary>
        private void AddSameLayerBends(eP node, CD.GK group, sbyte side, double y, int index){
            for (Dn cell = group.bbg.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
                DX points = GetPoints(edge);
                double level = y + info.L[index] * cgb;
                if (edge.c != node)
                {
                    DR targetPort = graph.Ug(edge);
                    // Unless DuP.F holds for info.n, an extra bend goes at the target box's A
                    // coordinate plus info.n. The level then switches to group.H(0, info.h) for
                    // this point and the next one.
                    if (!DuP.F(info.n, 157, '¨'))
                    {
                        double x = graph.Oh(edge.J).A + info.n;
                        level = group.H(0, info.h);
                        points.Add(new DR(x, level));
                    }
                    points.Add(new DR(targetPort.S, level));
                }
                else
                {
                    DR sourcePort = graph.Ux(edge);
                    if (!DuP.F(info.n, 627, 'Ɇ'))
                    {
                        double x = graph.Oh(edge.J).A + info.n;
                        points.e(new DR(x, level));
                    }
                    points.e(new DR(sourcePort.S, level));
                }
            }
        }

        /// <summary>
        /// Adds two bends at the end's slot position: one at the track level and one at the port's
        /// J coordinate. Target ends use K with slot info.h, and source ends use e with slot
        /// info.l.
        /// </summary>
        private void AddSideBends(eP node, CD.GK group, double y, int index){
            for (Dn cell = group.bbg.L; cell != null; cell = cell.c())
            {
                Dz edge = (Dz) cell.a;
                DDz.NFX info = (DDz.NFX) edgeInfos.Ox(edge);
                DX points = GetPoints(edge);
                double level = y + info.L[index] * cgb;
                if (edge.c != node)
                {
                    double x = group.t(0, info.h);
                    DR targetPort = graph.Ug(edge);
                    points.K(new DR(x, level));
                    points.K(new DR(x, targetPort.J));
                }
                else
                {
                    double x = group.t(0, info.l);
                    DR sourcePort = graph.Ux(edge);
                    points.e(new DR(x, level));
                    points.e(new DR(x, sourcePort.J));
                }
            }
        }

        /// <summary>
        /// Releases the node maps through graph.DX and clears the references. After this, a(eP) and
        /// b(eP) return null and false, and o and H fall back to the graph providers.
        /// </summary>
        internal void v(){
            comparer = null;
            if (supports != null)
            {
                graph.DX(supports);
                supports = null;
            }
            if (helperNodes != null)
            {
                graph.DX(helperNodes);
                helperNodes = null;
            }
            edgeInfos = null;
            edgeIds = null;
            nodeIds = null;
            nodeTags = null;
            edgeTags = null;
            sourceSides = null;
            targetSides = null;
        }

        public void a(double value)
        {
            distance = value;
        }

  /// <summary>
  /// Per-node support built on CD.GS from the node's box. The groups reached through J, v and H
  /// hold the edge ends for each side.
  /// </summary>
  internal sealed class NFW : CD.GS{
            /// <summary>
            /// X and T count edges whose ends lie on opposite sides, incremented at the target in
            /// b(DX). X is split by direction and T by direction and target index.
            /// </summary>
            internal int[] X = new int[2];
            internal int[] T = new int[4];
            /// <summary>
            /// m[1] holds the helper node from b(DX). Q(DX) reads it and then removes that helper.
            /// </summary>
            internal eP[] m = new eP[2];

            public NFW(RR box)
                : base(box)
            {
            }
        }

  /// <summary>
  /// Orders the edges of one side group around a fixed node. Q must be called first to set the
  /// node, side and mode, and positions must hold in-layer indices for every endpoint involved.
  /// </summary>
  internal sealed class NFB : IComparer, Dv.NG{
            private eP node;
            private int side;
            private int rotation;
            private int nodeIndex;
            private bool swapped;
            private bool inverted;
            private Db positions;
            private readonly DDz owner;

            internal NFB(DDz support, Db positionMap){
                owner = support;
                positions = positionMap;
            }

            /// <summary>
            /// side is group/3, so codes 0,2→0, 3,5→1, 6,8→2 and 9,11→3. Codes 5, 6, 8 and 9 are
            /// inverted with rotation 2. Any code outside both case lists leaves swapped as it was.
            /// </summary>
            internal void Q(eP center, int group){
                node = center;
                nodeIndex = positions.m(node);
                side = group / 3;
                inverted = group > 3 && group < 11;
                rotation = inverted ? 2 : 0;
                switch (group)
                {
                    case 2:
                    case 6:
                    case 9:
                    case 11:
                        swapped = true;
                        break;
                    case 0:
                    case 3:
                    case 5:
                    case 8:
                        swapped = false;
                        break;
                }
            }

  /// <summary>
  /// Far ends at different positions are ordered by distance from the node, crossing edges are
  /// placed according to swapped, and ties at the same position fall back to CompareSegments.
  /// </summary>
  public int Compare(object first, object second){
                if (swapped)
                {
                    object temp = second;
                    second = first;
                    first = temp;
                }
                Dz firstEdge = (Dz) first;
                Dz secondEdge = (Dz) second;
                eP firstEnd;
                int firstSide;
                DR firstPort;
                bool firstCrossing;
                // The far end is the edge's other endpoint. Only ends entering the node from the
                // opposite side of the layer, sides 0 and 2, count as crossing.
                if (firstEdge.c != node)
                {
                    firstEnd = firstEdge.c;
                    uR constraint = owner.o(firstEdge);
                    firstSide = CD.E((sbyte) constraint.h, rotation);
                    firstPort = owner.graph.UC(firstEdge);
                    firstCrossing = (side ^ firstSide) == 2 && (side | firstSide) == 2;
                }
                else
                {
                    firstEnd = firstEdge.J;
                    uR constraint = owner.H(firstEdge);
                    firstSide = CD.E((sbyte) constraint.h, rotation);
                    firstPort = owner.graph.UH(firstEdge);
                    firstCrossing = false;
                }
                eP secondEnd;
                int secondSide;
                DR secondPort;
                bool secondCrossing;
                if (secondEdge.c != node)
                {
                    secondEnd = secondEdge.c;
                    uR constraint = owner.o(secondEdge);
                    secondSide = CD.E((sbyte) constraint.h, rotation);
                    secondPort = owner.graph.UC(secondEdge);
                    secondCrossing = (side ^ secondSide) == 2 && (side | secondSide) == 2;
                }
                else
                {
                    secondEnd = secondEdge.J;
                    uR constraint = owner.H(secondEdge);
                    secondPort = owner.graph.UH(secondEdge);
                    secondSide = CD.E((sbyte) constraint.h, rotation);
                    secondCrossing = false;
                }
                int firstIndex = positions.m(firstEnd);
                int secondIndex = positions.m(secondEnd);
                if (Dv.L(secondIndex, firstIndex) != 0)
                {
                    if (secondCrossing == firstCrossing)
                    {
                        // Ends before the node sort by their distance; ends at or after it map to
                        // int.MaxValue minus their index. For example, with nodeIndex 5, ends at
                        // 4, 2, 9 and 7 map to 1, 3, Max-9 and Max-7, ordering them 4, 2, 9, 7.
                        firstIndex = firstIndex >= nodeIndex ? int.MaxValue - firstIndex : nodeIndex - firstIndex;
                        secondIndex = secondIndex >= nodeIndex ? int.MaxValue - secondIndex : nodeIndex - secondIndex;
                        return Dv.L(firstIndex, secondIndex);
                    }
                    return (firstCrossing ^ swapped) ? -1 : 1;
                }
                if (secondCrossing != firstCrossing)
                    return (firstCrossing ^ swapped) ? -1 : 1;
                // The reference side is 3 when the far end lies at or before the node. Otherwise
                // it is 2, or 1 in inverted mode.
                int reference = firstIndex > nodeIndex ? (inverted ? 1 : 2) : 3;
                return CompareSegments(reference, firstSide, secondSide, inverted, firstPort, secondPort);
            }

            /// <summary>
            /// Rotates the side numbers so they wrap around reference, compares them, and breaks
            /// ties on a port coordinate chosen by the side. Inverted mode compares in the other
            /// direction and negates the tie result.
            /// </summary>
            private int CompareSegments(int reference, int firstSide, int secondSide, bool invertedOrder, DR firstPort, DR secondPort)
            {
                if (invertedOrder)
                {
                    // Sides above reference drop by 4. For example, with reference 2, side 3
                    // becomes -1 and so sorts before sides 0 to 2.
                    if (firstSide > reference)
                        firstSide -= 4;
                    if (secondSide > reference)
                        secondSide -= 4;
                    int result = Dv.L(firstSide, secondSide);
                    if (result != 0)
                        return result;
                    int order;
                    switch ((4 + firstSide) & 3)
                    {
                        case 0:
                            order = Dv.W(secondPort.S, firstPort.S);
                            break;
                        case 1:
                            order = Dv.W(secondPort.J, firstPort.J);
                            break;
                        case 2:
                            order = Dv.W(firstPort.S, secondPort.S);
                            break;
                        default:
                            order = Dv.W(firstPort.J, secondPort.J);
                            break;
                    }
                    return -order;
                }
                // Sides below reference rise by 4. For example, with reference 3, sides 1 and 2
                // become 5 and 6 and are then compared with the second side first.
                if (firstSide < reference)
                    firstSide += 4;
                if (secondSide < reference)
                    secondSide += 4;
                int comparison = Dv.L(secondSide, firstSide);
                if (comparison != 0)
                    return comparison;
                // Adding 4 and masking with 3 maps a shifted side back to 0–3. Sides 0 and 1 order
                // ports by S and J with the second port first, while sides 2 and 3 use the first
                // port first.
                switch ((4 + firstSide) & 3)
                {
                    case 0:
                        return Dv.W(secondPort.S, firstPort.S);
                    case 1:
                        return Dv.W(secondPort.J, firstPort.J);
                    case 2:
                        return Dv.W(firstPort.S, secondPort.S);
                    default:
                        return Dv.W(firstPort.J, secondPort.J);
                }
            }
        }

        /// <summary>
        /// Routing data per edge: L holds the upper and lower track, l and h the slots at the
        /// source and target ends, and n the end offset used for an extra bend, which stays NaN
        /// until AddSupportSegments sets it.
        /// </summary>
        internal sealed class NFX
        {
            internal int[] L = new int[2];
            internal double l;
            internal double h;
            internal double n = double.NaN;
        }
    }
}
