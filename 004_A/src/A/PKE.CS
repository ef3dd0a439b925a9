namespace A {
using System;

internal class PKE : QDE
{
    private readonly bool useClusters;
    private readonly GridSupport gridSupport;
    private readonly ClusterSupport clusterSupport;

    public PKE(bool useClusters) {
                                this.useClusters = useClusters;
                                this.clusterSupport = new ClusterSupport();
                                this.gridSupport = new GridSupport();
                            }

    public override void D(IDE config) {
                                base.D(config);
                                config.T(this.gridSupport.GetStage());
                                config.U(this.gridSupport.GetPreparation());
                                config.J(this.gridSupport.GetPostProcessor());
                                config.T(new LSE(this.gridSupport.GetLineAttraction(),
                                        LSE.auy, 0.0, 200.0));
                                config.T(new LSE(this.gridSupport.GetLineRepulsion(),
                                        LSE.auy, 0.0, 200.0));
                                config.T(new LSE(this.gridSupport.GetMemberForce(),
                                        LSE.auy, 0.0, 200.0));
                                if (useClusters) {
                                    config.TK = false;
                                    config.U(clusterSupport.GetInitializer());
                                    config.O(clusterSupport.GetSizeUpdater());
                                    config.S(clusterSupport.CreateCleanup());
                                    config.T(new LSE(clusterSupport.GetParentAttraction(), LSE.auy, 0.0,
                                            200.0));
                                    config.T(new LSE(clusterSupport.GetAttraction(), LSE.auy, 0.0,
                                            200.0));
                                }
                            }

    internal override QLU S() {
                                return new EdgeAttraction(this);
                            }

    internal override QLU V() {
                                return new NodeRepulsion();
                            }

    public override int I() {
                                return ((NodeRepulsion) ana.Q()).GetExponent();
                            }

    public override void M(int value) {
                                ((NodeRepulsion) ana.Q()).SetExponent(value);
                            }

    public override int L() {
                                return ((EdgeAttraction) amz.Q()).GetExponent();
                            }

    public override void Z(int value) {
                                ((EdgeAttraction) amz.Q()).SetExponent(value);
                            }

    internal static bool IsFixed(ECE participant) {
                                return participant.RU() == 1.0;
                            }

    internal static bool IsGridLine(ECE participant) {
                                return participant.OU() || participant.QU();
                            }

    internal static bool IsAncestor(ECE ancestor, ECE node) {
                                if (!ancestor.EU()) {
                                    return false;
                                }
                                ECE parent = node.UU();
                                while (parent != null && parent != ancestor) {
                                    parent = parent.UU();
                                }
                                return parent != null;
                            }

    internal sealed class GridSupport
    {
        private XI gridInfo;
        private double maxInset;
        internal ColumnLine[] columnLines;
        private RowLine[] rowLines;
        private VI[] columns;
        private HI[] rows;
        private HWO nodeInfos;
        private readonly GridPostProcessor postProcessor;
        private readonly GridStage stage;
        private readonly LineAttraction lineAttraction;
        private readonly LineRepulsion lineRepulsion;
        private readonly LineMemberForce memberForce;

        public GridSupport() {
                                    this.postProcessor = new GridPostProcessor(this);
                                    this.lineRepulsion = new LineRepulsion(this);
                                    this.lineAttraction = new LineAttraction(this);
                                    this.stage = new GridStage(this);
                                    this.memberForce = new LineMemberForce(this);
                                }

        public ELU GetPostProcessor() {
                                    return this.postProcessor;
                                }

        public ELU GetPreparation() {
                                    return this.stage;
                                }

        public OJE GetStage() {
                                    return this.stage;
                                }

        public QLU GetLineAttraction() {
                                    return this.lineAttraction;
                                }

        public LineMemberForce GetMemberForce() {
                                    return this.memberForce;
                                }

        public LineRepulsion GetLineRepulsion() {
                                    return this.lineRepulsion;
                                }

        internal VI GetColumn(int index) {
                                    if (index < 0 || index >= this.columns.Length)
                                        return null;
                                    return this.columns[index];
                                }

        internal HI GetRow(int index) {
                                    if (index < 0 || index >= this.rows.Length)
                                        return null;
                                    return this.rows[index];
                                }

        internal double GetCellSize(int index, bool row) {
                                    return row ? GetRowSize(index) : GetColumnSize(index);
                                }

        internal double GetColumnSize(int index) {
                                    VI column = GetColumn(index);
                                    if (column == null) {
                                        return 0.0;
                                    }
                                    double width = column.H;
                                    double neededWidth = column.P + column.I;
                                    return Math.Max(width,
                                            neededWidth + 2 * maxInset);
                                }

        internal double GetRowSize(int index) {
                                    HI row = this.GetRow(index);
                                    if (row == null) {
                                        return 0.0;
                                    }
                                    double height = row.H;
                                    double neededHeight = row.P + row.I;
                                    return Math.Max(height, neededHeight + 2 * maxInset);
                                }

        internal NodeGridInfo GetInfo(ECE node) {
                                    return (NodeGridInfo) nodeInfos.G(node);
                                }

        internal bool AreColumnLinesValid() {
                                    ColumnLine line = columnLines[0];
                                    if (!line.IsWithinBounds()) {
                                        return false;
                                    }
                                    for (int i = 1; i < columnLines.Length; i++) {
                                        ColumnLine next = columnLines[i];
                                        double minDistance = Math.Max(next.GetLeadingInset()
                                                + line.GetTrailingInset(), columns[i - 1].H);
                                        if (!next.IsWithinBounds()) {
                                            return false;
                                        }
                                        if (next.GetPosition() < line.GetPosition()
                                                + minDistance) {
                                            return false;
                                        }
                                        line = next;
                                    }
                                    return true;
                                }

        internal bool AreRowLinesValid() {
                                    RowLine line = rowLines[0];
                                    if (!line.IsWithinBounds()) {
                                        return false;
                                    }
                                    for (int i = 1; i < rowLines.Length; i++) {
                                        RowLine next = rowLines[i];
                                        double minDistance = Math.Max(next.GetLeadingInset()
                                                + line.GetTrailingInset(), rows[i - 1].H);
                                        if (!next.IsWithinBounds()) {
                                            return false;
                                        }
                                        if (next.GetPosition() < line.GetPosition()
                                                + minDistance) {
                                            return false;
                                        }
                                        line = next;
                                    }
                                    return true;
                                }

        internal sealed class GridPostProcessor : ELU
        {
            private readonly GridSupport owner;

            internal GridPostProcessor(GridSupport owner) {
                                this.owner = owner;
                            }

            private void ReverseCycleEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, OB
                    isNode) {
                if (KB.T(graph)) {
                    return;
                }
                BB hiddenEdgesOfNode = YSO.O();
                XP correctedNodes = new XP();
                FKO hider = new FKO(graph);
                UB cycle;
                while (!(cycle = XH.O(graph, true)).L) {
                    EB cycleEdges = cycle.NE();
                    while (cycleEdges.M) {
                        HH edge = cycleEdges.WU;
                        FP target = edge.M;
                        if (isNode.G(target) && !isNode.G(edge.L)) {
                            correctedNodes.G(target);
                            UB hiddenEdges = new UB();
                            hiddenEdgesOfNode.P(target, hiddenEdges);
                            hiddenEdges.G(edge);
                            hider.H(edge);
                            EB edgesOfNode = target.NU();
                            while (edgesOfNode.M) {
                                HH adjacentEdge = edgesOfNode.WU;
                                if (!isNode.G(adjacentEdge.M)) {
                                    hiddenEdges.G(adjacentEdge);
                                    hider.H(adjacentEdge);
                                }
                                edgesOfNode.L();
                            }
                            break;
                        }
                        cycleEdges.L();
                    }
                }
                GB processed = correctedNodes.IE();
                while (processed.M) {
                    FP nodeToCorrect = processed.JU;
                    UB hiddenEdges = (UB) hiddenEdgesOfNode.R(nodeToCorrect);
                    hider.F(hiddenEdges);
                    if (!KB.T(graph)) {
                        EB edgeCursor = hiddenEdges.NE();
                        while (edgeCursor.M) {
                            graph.FU(edgeCursor.WU);
                            edgeCursor.L();
                        }
                    }
                    processed.L();
                }
            }

            private void ArrangeLines(NCU graph, bool rowLines, double start) {
                double position = start;
                GridLine[] lines = rowLines
                        ? (GridLine[]) owner.rowLines
                        : owner.columnLines;
                for (int i = 0; i < lines.Length; i++) {
                    GridLine line = lines[i];
                    line.SetPosition(position);
                    if (!rowLines) {
                        graph.QQ(line.GetNode().VU(),
                                position, 0.0);
                    } else {
                        graph.QQ(line.GetNode().VU(), 0.0, position);
                    }
                    position += owner.GetCellSize(i, rowLines);
                }
            }

            private void CompactLines(NCU graph, MH fixedNodes, bool rowLines) {
                if (fixedNodes.L) {
                    ArrangeLines(graph, rowLines, 0.0);
                    return;
                }
                zaldaNia.jalsaTro.Algorithms.Graph compaction = new
                        zaldaNia.jalsaTro.Algorithms.Graph();
                DB minLengths = YSO.W();
                BB nodeData = YSO.O();
                HWO representatives = new HWO();
                fixedNodes.ZU(new CoordinateComparer(rowLines));
                ECE prevNode = null;
                FP prevNodeElem = null;
                MV nodeCursor = fixedNodes.XU();
                while (nodeCursor.M) {
                    TCE.ZDE node = (TCE.ZDE) nodeCursor.EU;
                    FP nodeElem = compaction.VU();
                    nodeData.P(nodeElem, new CompactionNodeData(this, node, CompactionNodeData.KindNode));
                    representatives.F(node, nodeElem);
                    if (prevNodeElem != null) {
                        HH nodeEdge = compaction.RU(prevNodeElem, nodeElem);
                        int nodeMinLength = rowLines
                                ? LWO.T(Math.Ceiling(node.CU() - prevNode.CU()))
                                : LWO.T(Math.Ceiling(node.DU() - prevNode.DU()));
                        minLengths.L(nodeEdge, nodeMinLength);
                    }
                    prevNode = node;
                    prevNodeElem = nodeElem;
                    nodeCursor.L();
                }

                int totalLength = 0;
                FP prevLineElem = null;
                GridLine[] lines = rowLines
                        ? (GridLine[]) owner.rowLines
                        : owner.columnLines;
                for (int i = 0; i < lines.Length; i++) {
                    GridLine line = lines[i];
                    FP lineElem = compaction.VU();
                    nodeData.P(lineElem, new CompactionNodeData(this, line.GetNode(), CompactionNodeData.KindLine));
                    representatives.F(line.GetNode(), lineElem);
                    if (i > 0) {
                        HH lineEdge = compaction.RU(prevLineElem, lineElem);
                        int lineMinLength = LWO.T(Math.Ceiling(
                                owner.GetCellSize(i - 1, rowLines)));
                        minLengths.L(lineEdge, lineMinLength);
                        totalLength += lineMinLength;
                    }
                    MV preceding = line.GetPrecedingNodes().XU();
                    while (preceding.M) {
                        ECE member = (ECE) preceding.EU;
                        if (PKE.IsFixed(member)) {
                            FP memberElem = (FP) representatives.G(member);
                            HH memberEdge = compaction.RU(memberElem, lineElem);
                            minLengths.L(memberEdge, LWO.T(Math.Ceiling(
                                    line.GetLeadingInset() + member.GU())));
                        }
                        preceding.L();
                    }
                    MV following = line.GetFollowingNodes().XU();
                    while (following.M) {
                        ECE member = (ECE) following.EU;
                        if (PKE.IsFixed(member)) {
                            FP memberElem = (FP) representatives.G(member);
                            HH memberEdge = compaction.RU(lineElem, memberElem);
                            minLengths.L(memberEdge, LWO.T(Math.Ceiling(
                                    line.GetTrailingInset() + member.GU())));
                        }
                        following.L();
                    }
                    prevLineElem = lineElem;
                }

                OB isNode = new FixedNodeFilter(nodeData);
                ReverseCycleEdges(compaction, isNode);
                if (!YB.Q(compaction)) {
                    ECE first = (ECE) fixedNodes.Z;
                    ArrangeLines(graph, rowLines, rowLines ? first.HU() : first.NU());
                    return;
                }

                DB costs = YSO.W();
                int nodeCost = 2 * totalLength;
                HH[] edges = compaction.YE();
                for (int i = 0; i < edges.Length; i++) {
                    HH edge = edges[i];
                    CompactionNodeData targetData = (CompactionNodeData) nodeData.R(edge.M);
                    CompactionNodeData sourceData = (CompactionNodeData) nodeData.R(edge.L);
                    if (targetData.IsNode() && sourceData.IsNode()) {
                        costs.L(edge, nodeCost);
                    } else {
                        SplitEdge(compaction, edge, minLengths, costs);
                        minLengths.L(edge, 0);
                        costs.L(edge, 0);
                    }
                }

                BB ranks = YSO.O();
                OI.T(compaction, ranks, (OB) costs, (OB) minLengths);
                CompactionNodeData reference = (CompactionNodeData) nodeData.R(prevNodeElem);
                double referencePosition = rowLines ? reference.GetNode().CU() : reference.GetNode().DU();
                double offset = referencePosition - ranks.H(prevNodeElem);
                GB elemCursor = compaction.VE();
                while (elemCursor.M) {
                    FP elem = elemCursor.JU;
                    CompactionNodeData data = (CompactionNodeData) nodeData.R(elem);
                    if (data != null && !data.IsNode()) {
                        int rank = ranks.H(elem);
                        if (!rowLines) {
                            data.GetNode().J(rank + offset);
                        } else {
                            data.GetNode().D(rank + offset);
                        }
                    }
                    elemCursor.L();
                }
            }

            private void SplitEdge(zaldaNia.jalsaTro.Algorithms.Graph g, HH edge, DB
                    minLengths, DB costs) {
                FP helper = g.VU();
                HH first = g.RU(edge.M, helper);
                minLengths.L(first, minLengths.H(edge));
                costs.L(first, 0);
                HH second = g.RU(edge.L, helper);
                minLengths.L(second, 0);
                costs.L(second, 1);
            }

            public void OU(HWE settings, TCE selection) {
                if (owner.gridInfo == null) {
                    return;
                }
                NCU graph = settings.F().AU();
                MH fixedNodes = CollectFixedNodes(selection);
                if (!owner.AreColumnLinesValid()) {
                    CompactLines(graph, fixedNodes, false);
                }
                if (!owner.AreRowLinesValid()) {
                    CompactLines(graph, fixedNodes, true);
                }
                ClampNodesToCells(selection);
            }

            private MH CollectFixedNodes(TCE selection) {
                MH mh = new MH();
                GB gb = selection.AU().VE();
                while (gb.M) {
                    TCE.ZDE participant = selection.U(gb.JU);
                    if (PKE.IsFixed(participant)) {
                        mh.G(participant);
                    }
                    gb.L();
                }
                return mh;
            }

            public void ClampNodesToCells(TCE graphSelection) {
                GB gb = graphSelection.AU().VE();
                while (gb.M) {
                    FP elem = gb.JU;
                    TCE.ZDE cm = graphSelection.U(elem);
                    if (!cm.EU() && !PKE.IsGridLine(cm) && !PKE.IsFixed(cm)) {
                        NodeGridInfo info = owner.GetInfo(cm);
                        double left = info.GetFirstColumnLine().GetPosition() + info.GetFirstColumnLine().GetTrailingInset(),
                                right = info.GetLastColumnLine().GetPosition() - info.GetLastColumnLine().GetLeadingInset(),
                                centerX = (right + left) / 2.0d;
                        if (left > (cm.DU() - cm.GU())) {
                            cm.J(Math.Min(centerX, left +
                                    cm.GU()));
                        } else if (right < (cm.DU() + cm.GU())) {
                            cm.J(Math.Max(centerX, right -
                                    cm.GU()));
                        }

                        double top = info.GetFirstRowLine().GetPosition() + info.GetFirstRowLine().GetTrailingInset(),
                                bottom = info.GetLastRowLine().GetPosition() - info.GetLastRowLine().GetLeadingInset(),
                                centerY = (bottom + top) / 2.0d;
                        if (top > (cm.CU() - cm.GU())) {
                            cm.D(Math.Min(centerY, top +
                                    cm.GU()));
                        } else if (bottom < (cm.CU() + cm.GU())) {
                            cm.D(Math.Max(centerY, bottom -
                                    cm.GU()));
                        }
                    }
                    gb.L();
                }
            }

            internal class CompactionNodeData
            {
                public const sbyte KindNode = 0, KindLine =
                        1;
                private readonly TCE.ZDE node;
                private readonly sbyte kind;
                private readonly GridPostProcessor owner;
                internal CompactionNodeData(GridPostProcessor owner, TCE.ZDE node, sbyte kind) {
                                this.owner = owner;
                                this.node = node;
                                this.kind = kind;
                            }

                public virtual TCE.ZDE GetNode() {
                                return this.node;
                            }

                public virtual bool IsNode() {
                                return (this.kind == KindNode);
                            }
            }

            private sealed class CoordinateComparer : System.Collections.IComparer
            {
                private readonly bool compareY;
                public CoordinateComparer(bool compareY) {
                                this.compareY = compareY;
                            }
                public int Compare(object o1, object o2) {
                                ECE nodeRepA = (ECE) o1,
                                        nodeRepB = (ECE) o2;
                                return compareY
                                        ? RZ.S(nodeRepA.CU(),
                                                nodeRepB.CU())
                                        : RZ.S(nodeRepA.DU(),
                                                nodeRepB.DU());
                            }
            }

            private sealed class FixedNodeFilter : SG
            {
                private readonly BB nodeData;
                public FixedNodeFilter(BB nodeData) {
                                this.nodeData = nodeData;
                            }
                public override bool G(object obj) {
                                return ((CompactionNodeData) nodeData.R(obj)).IsNode();
                            }
            }
        }

        internal sealed class GridStage : ELU, OJE
        {
            private FP[] rowLineNodes;
            private FP[] columnLineNodes;
            private bool hasFixedNodes;
            private BB fixedNodeMap;
            private readonly GridSupport owner;

            internal GridStage(GridSupport owner) {
                                this.owner = owner;
                            }

            public void JU(NCU llc) {
                if (owner.gridInfo == null) {
                    return;
                }
                for (int i = 0; i < owner.columns.Length; i++) {
                    VI column = owner.columns[i];
                    column.TU = owner.columnLines[i].GetClampedPosition();
                    double length = owner.columnLines[i + 1].GetClampedPosition() -
                            owner.columnLines[i].GetClampedPosition();
                    column.M = length;
                    if (length < column.H) {
                        double grownEnd = owner.columnLines[i].GetClampedPosition() + column.H;
                        if (grownEnd < owner.columnLines[i + 1].maxPosition) {
                            // the grown column fits in
                            owner.columnLines[i + 1].SetPosition(grownEnd);
                            column.M = column.H;
                        }
                    }
                }
                for (int i = 0; i < owner.rows.Length; i++) {
                    HI row = owner.rows[i];
                    row.TU = owner.rowLines[i].GetClampedPosition();
                    double length = owner.rowLines[i + 1].GetClampedPosition() -
                            owner.rowLines[i].GetClampedPosition();
                    row.M = length;
                    if (length < row.H) {
                        double grownEnd = owner.rowLines[i].GetClampedPosition() + row.H;
                        if (grownEnd < owner.rowLines[i + 1].maxPosition) {
                            // the grown row fits in
                            owner.rowLines[i + 1].SetPosition(grownEnd);
                            row.M = row.H;
                        }
                    }
                }
                for (int i = 0; i < columnLineNodes.Length; i++) {
                    llc.GU(columnLineNodes[i]);
                }
                for (int i = 0; i < rowLineNodes.Length; i++) {
                    llc.GU(rowLineNodes[i]);
                }
                // size adjustments
                LR bounds = JSU.WU(llc,
                        llc.VE(), llc.RE(), true);
                VI firstColumn = owner.columns[0];
                // keep right/lower bound
                double end = firstColumn.TU + firstColumn.M;
                double newX = Math.Min(
                        bounds.EU - firstColumn.P, end
                        - firstColumn.H);
                firstColumn.TU = newX;
                firstColumn.M = end - newX;

                VI lastColumn = owner.columns[owner.columns.Length - 1];
                // set the new width
                double width = Math.Max(lastColumn.H, bounds.QU +
                        lastColumn.I - lastColumn.TU);
                lastColumn.M = width;
                // size adjustments for the rows
                HI firstRow = owner.rows[0];
                end = firstRow.TU + firstRow.M;
                double newY = Math.Min(bounds.OU - firstRow.P,
                        end - firstRow.H);
                firstRow.TU = newY;
                firstRow.M = end - newY;

                HI lastRow = owner.rows[owner.rows.Length - 1];
                double height = Math.Max(lastRow.H, bounds.WU + lastRow.I -
                        lastRow.TU);
                lastRow.M = height;
                IAE.T(llc, hasFixedNodes, (CCO) null, (OB) null);
                this.columnLineNodes = null;
                this.rowLineNodes = null;
                owner.columns = null;
                owner.rows = null;
                owner.columnLines = null;
                owner.rowLines = null;
                owner.gridInfo = null;
                fixedNodeMap = null;
            }

            public void CU(NCU llc) {
                owner.gridInfo = XI.OU(llc);
                if (owner.gridInfo == null) {
                    return;
                }
                int columnCount = owner.gridInfo.M.Count;
                owner.columns = new VI[columnCount];
                MV columnCursor = owner.gridInfo.M.XU();
                while (columnCursor.M) {
                    VI column = (VI) columnCursor.EU;
                    owner.columns[column.G] = column;
                    columnCursor.L();
                }
                int rowCount = owner.gridInfo.I.Count;
                owner.rows = new HI[rowCount];
                MV rowCursor = owner.gridInfo.I.XU();
                while (rowCursor.M) {
                    HI row = (HI) rowCursor.EU;
                    owner.rows[row.G] = row;
                    rowCursor.L();
                }
                columnLineNodes = new FP[columnCount + 1];
                for (int i = 0; i < columnLineNodes.Length; i++) {
                    columnLineNodes[i] = llc.VU();
                }
                rowLineNodes = new FP[rowCount + 1];
                for (int i = 0; i < rowLineNodes.Length; i++) {
                    rowLineNodes[i] = llc.VU();
                }
            }

            public void OU(HWE settings, TCE selection) {
                if (owner.gridInfo == null)
                    return;
                owner.nodeInfos = new HWO();
                owner.columnLines = new ColumnLine[this.columnLineNodes.Length];
                int index;
                for (index = 0; index < this.columnLineNodes.Length; index++) {
                    TCE.ZDE lineNode = selection.U(this.columnLineNodes[index]);
                    lineNode.J();
                    ColumnLine line = new ColumnLine(lineNode, index, owner.GetColumn(index - 1), owner.GetColumn(index));
                    owner.columnLines[index] = line;
                    owner.nodeInfos.F(lineNode, new NodeGridInfo(owner, lineNode, line, line));
                }
                owner.rowLines = new RowLine[this.rowLineNodes.Length];
                for (index = 0; index < this.rowLineNodes.Length; index++) {
                    TCE.ZDE lineNode = selection.U(this.rowLineNodes[index]);
                    lineNode.D();
                    RowLine line = new RowLine(lineNode, index, owner.GetRow(index - 1), owner.GetRow(index));

                    owner.rowLines[index] = line;
                    owner.nodeInfos.F(lineNode, new NodeGridInfo(owner, lineNode, line, line));
                }
                owner.maxInset = 0.0d;
                NCU graph = selection.AU();
                OB cellInfos = graph.JU(XI.U);
                fixedNodeMap = YSO.O();
                GB nodes = graph.VE();
                while (nodes.M) {
                    FP node = nodes.JU;
                    TCE.ZDE participant = selection.U(node);
                    bool isFixed = PKE.IsFixed(participant);
                    fixedNodeMap.I(node, isFixed);
                    hasFixedNodes = hasFixedNodes || isFixed;
                    if (!PKE.IsGridLine(participant)) {
                        GI cellInfo = (GI) cellInfos.R(node);
                        owner.nodeInfos.F(participant, new NodeGridInfo(owner, participant, cellInfo));
                    }
                    nodes.L();
                }
            }
        }

        internal sealed class LineAttraction : QLU
        {
            private const double MinCellSize = 300.0;
            private readonly GridSupport owner;
            private int exponent = 2;

            internal LineAttraction(GridSupport owner) {
                                this.owner = owner;
                            }

            public int GetExponent() {
                                return this.exponent;
                            }
            public void SetExponent(int value) {
                                this.exponent = value;
                            }

            private double ComputeForce(double startVal, double goalVal, double
                    gridCell) {
                double diff = goalVal - startVal,
                        max = Math.Abs(diff);
                if (max < 0.001) {
                    return 0;
                }
                double sp = Math.Max(MinCellSize, gridCell),
                        ds;
                switch (exponent) {
                    case 1:
                        ds = 1 / sp;
                        break;

                    case 2:
                        ds = max / (sp * sp);
                        break;

                    default:
                        ds = (TYE.T(max / sp, exponent)) / max;
                        break;
                }
                return ds * diff;
            }

            private double ComputeColumnForce(ECE line) {
                double force = 0.0d;
                int index = owner.GetInfo(line).GetFirstColumnLine().GetIndex();
                if (index > 0) {
                    force += this.ComputeForce(line.DU(), owner.columnLines[index - 1].GetPosition(),
                            owner.GetColumnSize(index - 1));
                }
                if (index + 1 < owner.columnLines.Length) {
                    force += this.ComputeForce(line.DU(), owner.columnLines[index + 1].GetPosition(),
                            owner.GetColumnSize(index));
                }
                return force;
            }

            private double ComputeRowForce(ECE line) {
                double force = 0.0d;
                int index = owner.GetInfo(line).GetFirstRowLine().GetIndex();
                if (index > 0) {
                    force += this.ComputeForce(line.CU(), owner.rowLines[index - 1].GetPosition(),
                            owner.GetRowSize(index - 1));
                }
                if (index + 1 < owner.rowLines.Length) {
                    force += this.ComputeForce(line.CU(), owner.rowLines[index + 1].GetPosition(),
                            owner.GetRowSize(index));
                }
                return force;
            }

            public QJE QU(ECE object_0, HWE settings, WJE root) {
                if (object_0.OU()) {
                    root.OU(this.ComputeColumnForce(object_0), 0.0d, 0.0d);
                } else if (object_0.QU()) {
                    root.OU(0.0d, this.ComputeRowForce(object_0), 0.0d);
                }
                return root;
            }
        }

        internal sealed class LineRepulsion : QLU
        {
            private const double MinCellSize = 30.0;
            private readonly GridSupport owner;
            private int exponent = 3;

            internal LineRepulsion(GridSupport owner) {
                                this.owner = owner;
                            }
            public int GetExponent() {
                                return this.exponent;
                            }
            public void SetExponent(int value) {
                                this.exponent = value;
                            }

            private double ComputeForce(double position, double otherPosition, double gridCell, bool following) {
                double diff = position - otherPosition;
                bool wrongSide = following ? diff >= 0.0d : diff <= 0.0d;
                double max = Math.Abs(diff);
                if (wrongSide) {
                    double push = TYE.T(max + gridCell, exponent);
                    return following ? -push : push;
                }
                double factor;
                switch (exponent) {
                    case 1:
                        factor = gridCell / (max * max);
                        break;

                    case 2:
                        factor = (gridCell * gridCell) / (max * max *
                                max);
                        break;

                    default:
                        factor = TYE.T(gridCell / max, exponent) / max;
                        break;
                }
                return diff * factor;
            }

            private double ComputeColumnForce(ECE line) {
                double force = 0.0d;
                int index = owner.GetInfo(line).GetFirstColumnLine().GetIndex();
                if (index > 0) {
                    force += this.ComputeForce(line.DU(), owner.columnLines[index - 1].GetPosition(),
                            Math.Max(MinCellSize, owner.GetColumnSize(index - 1)),
                            false);
                }
                if (index + 1 < owner.columnLines.Length) {
                    force += this.ComputeForce(line.DU(), owner.columnLines[index + 1].GetPosition(),
                            Math.Max(MinCellSize, owner.GetColumnSize(index)),
                            true);
                }
                return force;
            }

            private double ComputeRowForce(ECE line) {
                double force = 0.0d;
                int index = owner.GetInfo(line).GetFirstRowLine().GetIndex();
                if (index > 0) {
                    force += this.ComputeForce(line.CU(), owner.rowLines[index - 1].GetPosition(),
                            Math.Max(MinCellSize, owner.GetRowSize(index - 1)), false);
                }
                if (index + 1 < owner.rowLines.Length) {
                    force += this.ComputeForce(line.CU(), owner.rowLines[index + 1].GetPosition(),
                            Math.Max(MinCellSize, owner.GetRowSize(index)), true);
                }
                return force;
            }

            public QJE QU(ECE object_0, HWE settings, WJE root) {
                if (object_0.OU()) {
                    root.OU(this.ComputeColumnForce(object_0), 0.0d, 0.0d);
                } else if (object_0.QU()) {
                    root.OU(0.0d, this.ComputeRowForce(object_0), 0.0d);
                }
                return root;
            }
        }

        internal sealed class LineMemberForce : QLU
        {
            private const double ExtraInset = 0.0;
            private readonly GridSupport owner;
            private int exponent = 3;

            internal LineMemberForce(GridSupport owner) {
                                this.owner = owner;
                            }
            public int GetExponent() {
                                return this.exponent;
                            }
            public void SetExponent(int value) {
                                this.exponent = value;
                            }

            private double ComputeForce(double position, double otherPosition, double otherRadius,
                    double inset, bool following) {
                double diff = position - otherPosition;
                bool wrongSide = following ? diff >= 0.0d : diff <= 0.0d;
                double max = Math.Abs(diff);
                if (wrongSide) {
                    double push = TYE.T(max + otherRadius + inset, exponent);
                    return following ? -push : push;
                }
                double gap = Math.Max(max - otherRadius, 0.001);
                double ds;
                switch (exponent) {
                    case 1:
                        ds = inset / (gap * max);
                        break;

                    case 2:
                        ds = (inset * inset) / (gap * gap * max);
                        break;

                    default:
                        ds = (TYE.T(inset / gap, exponent)) / max;
                        break;
                }
                return diff * ds;
            }

            public QJE QU(ECE elem, HWE settings, WJE root) {
                if (owner.gridInfo == null || elem.EU()) {
                    return root;
                }
                double x = elem.DU();
                double y = elem.CU();
                if (elem.QU()) {
                    RowLine line = owner.GetInfo(elem).GetFirstRowLine();
                    double force = 0.0d;
                    double inset = line.GetLeadingInset() + ExtraInset;
                    MV members = line.GetPrecedingNodes().XU();
                    while (members.M) {
                        ECE member = (ECE) members.EU;
                        force += ComputeForce(y, member.CU(),
                                member.GU(), inset, false);
                        members.L();
                    }
                    inset = line.GetTrailingInset() + ExtraInset;
                    members = line.GetFollowingNodes().XU();
                    while (members.M) {
                        ECE member = (ECE) members.EU;
                        force += ComputeForce(y, member.CU(),
                                member.GU(), inset, true);
                        members.L();
                    }
                    root.OU(0.0d, force, 0.0d);
                } else if (elem.OU()) {
                    ColumnLine line = owner.GetInfo(elem).GetFirstColumnLine();
                    double force = 0.0d;
                    double inset = line.GetLeadingInset() + ExtraInset;
                    MV members = line.GetPrecedingNodes().XU();
                    while (members.M) {
                        ECE member = (ECE) members.EU;
                        force += ComputeForce(x, member.DU(),
                                member.GU(), inset, false);
                        members.L();
                    }
                    inset = line.GetTrailingInset() + ExtraInset;
                    members = line.GetFollowingNodes().XU();
                    while (members.M) {
                        ECE member = (ECE) members.EU;
                        force += ComputeForce(x, member.DU(),
                                member.GU(), inset, true);
                        members.L();
                    }
                    root.OU(force, 0.0d, 0.0d);
                } else {
                    double dist1 = 0.0d;
                    ColumnLine first = owner.GetInfo(elem).GetFirstColumnLine();
                    dist1 += ComputeForce(x, first.GetPosition(), elem.GU(),
                            first.GetTrailingInset() + ExtraInset, false);
                    ColumnLine last = owner.GetInfo(elem).GetLastColumnLine();
                    dist1 += ComputeForce(x, last.GetPosition(), elem.GU(),
                            last.GetLeadingInset() + ExtraInset, true);
                    double dist2 = 0.0d;
                    RowLine top = owner.GetInfo(elem).GetFirstRowLine();
                    dist2 += ComputeForce(y, top.GetPosition(), elem.GU(),
                            top.GetTrailingInset() + ExtraInset, false);
                    RowLine bottom = owner.GetInfo(elem).GetLastRowLine();
                    dist2 += ComputeForce(y, bottom.GetPosition(), elem.GU(),
                            bottom.GetLeadingInset() + ExtraInset, true);
                    root.OU(dist1, dist2, 0.0d);
                }
                return root;
            }
        }

        internal sealed class NodeGridInfo
        {
            public const sbyte KindColumnLine = 0, KindRowLine = 1, KindNode = 2;
            private readonly ECE node;
            private ColumnLine firstColumnLine;
            private ColumnLine lastColumnLine;
            private RowLine firstRowLine;
            private RowLine lastRowLine;
            private readonly sbyte kind;
            private readonly GridSupport owner;

            internal NodeGridInfo(GridSupport owner, ECE node, ColumnLine firstLine, ColumnLine
                    lastLine)  {
                                this.owner = owner;
                                this.firstColumnLine = firstLine;
                                this.lastColumnLine = lastLine;
                                this.node = node;
                                this.lastRowLine = null;
                                this.firstRowLine = null;
                                this.kind = KindColumnLine;
                            }

            internal NodeGridInfo(GridSupport owner, ECE node, RowLine firstLine, RowLine
                    lastLine)  {
                                this.owner = owner;
                                this.lastRowLine = lastLine;
                                this.firstRowLine = firstLine;
                                this.node = node;
                                this.lastColumnLine = null;
                                this.firstColumnLine = null;
                                this.kind = KindRowLine;
                            }

            internal NodeGridInfo(GridSupport owner, ECE node, GI info) {
                                this.owner = owner;
                                this.node = node;
                                this.kind = KindNode;
                                if (info == null) {
                                    this.firstColumnLine = owner.columnLines[0];
                                    this.lastColumnLine = owner.columnLines[owner.columnLines.Length - 1];
                                    this.firstRowLine = owner.rowLines[0];
                                    this.lastRowLine = owner.rowLines[owner.rowLines.Length - 1];
                                } else {
                                    int lowestC = int.MaxValue,
                                            highestC = int.MinValue,
                                            lowestR = int.MaxValue,
                                            highestR =
                                            int.MinValue;
                                    TN infoCrs = info.O.HU();
                                    while (infoCrs.S) {
                                        GI.RI cell = (GI.RI) infoCrs.V();
                                        int index = cell.Q.G;
                                        lowestC = Math.Min(lowestC, index);
                                        highestC = Math.Max(highestC, index);
                                        index = cell.O.G;
                                        lowestR = Math.Min(lowestR, index);
                                        highestR = Math.Max(highestR, index);
                                    }
                                    this.firstColumnLine = owner.columnLines[lowestC];
                                    this.lastColumnLine = owner.columnLines[highestC + 1];
                                    this.firstRowLine = owner.rowLines[lowestR];
                                    this.lastRowLine = owner.rowLines[highestR + 1];
                                    if (!info.Q) {
                                        owner.maxInset = Math.Max(owner.maxInset, node.GU());
                                    }
                                }
                                this.firstColumnLine.AddFollowing(node);
                                this.lastColumnLine.AddPreceding(node);
                                this.firstRowLine.AddFollowing(node);
                                this.lastRowLine.AddPreceding(node);
                            }

            public bool IsColumnLine() {
                                return (this.kind == KindColumnLine);
                            }

            public bool IsRowLine() {
                                return (this.kind == KindRowLine);
                            }

            public ECE GetNode() {
                                return this.node;
                            }

            public RowLine GetLastRowLine() {
                                return this.lastRowLine;
                            }

            public ColumnLine GetFirstColumnLine() {
                                return this.firstColumnLine;
                            }

            public ColumnLine GetLastColumnLine() {
                                return this.lastColumnLine;
                            }

            public RowLine GetFirstRowLine() {
                                return this.firstRowLine;
                            }
        }

        internal abstract class GridLine
        {
            protected readonly TCE.ZDE node;
            protected readonly MH precedingNodes;
            protected readonly MH followingNodes;
            protected int index;
            protected double minPosition;
            protected internal double maxPosition;

            internal GridLine(TCE.ZDE participant, int index) {
                                this.node = participant;
                                this.index = index;
                                this.minPosition = double.MinValue;
                                this.precedingNodes = new MH();
                                this.maxPosition = double.MaxValue;
                                this.followingNodes = new MH();
                            }

            public virtual int GetIndex() {
                                return this.index;
                            }

            public virtual bool IsWithinBounds() {
                                double coord = GetPosition();
                                return coord >= this.minPosition &&
                                        coord <= this.maxPosition;
                            }

            public virtual TCE.ZDE GetNode() {
                                return this.node;
                            }

            public virtual double GetClampedPosition() {
                                double coord = GetPosition();
                                if (coord < this.minPosition) {
                                    return this.minPosition;
                                }
                                if (coord > this.maxPosition) {
                                    return this.maxPosition;
                                }
                                return coord;
                            }

            public virtual MH GetPrecedingNodes() {
                                return this.precedingNodes;
                            }

            public virtual MH GetFollowingNodes() {
                                return this.followingNodes;
                            }

            public abstract double GetPosition();

            public abstract void SetPosition(double value);

            public abstract double GetLeadingInset();

            public abstract double GetTrailingInset();

            public abstract void AddPreceding(ECE member);

            public abstract void AddFollowing(ECE member);
        }

        internal sealed class ColumnLine : GridLine
        {
            private readonly VI leftColumn;
            private readonly VI rightColumn;

            internal ColumnLine(TCE.ZDE participant, int index, VI left, VI right) : base(participant, index) {
                                this.rightColumn = right;
                                this.leftColumn = left;
                            }

            public override double GetPosition() {
                                return this.GetNode().DU();
                            }

            public override void SetPosition(double value) {
                                this.GetNode().J(value);
                            }

            public override double GetLeadingInset() {
                                if (this.leftColumn != null) {
                                    return this.leftColumn.I;
                                }
                                return 0.0;
                            }

            public override double GetTrailingInset() {
                                if (this.rightColumn != null) {
                                    return this.rightColumn.P;
                                }
                                return 0.0;
                            }

            public override void AddPreceding(ECE member) {
                                if (PKE.IsFixed(member)) {
                                    minPosition = Math.Max(minPosition, member.XU() +
                                            GetLeadingInset());
                                }
                                precedingNodes.G(member);
                            }

            public override void AddFollowing(ECE member) {
                                if (PKE.IsFixed(member)) {
                                    maxPosition = Math.Min(maxPosition, member.NU() -
                                            GetTrailingInset());
                                }
                                followingNodes.G(member);
                            }
        }

        internal sealed class RowLine : GridLine
        {
            private readonly HI upperRow;
            private readonly HI lowerRow;

            internal RowLine(TCE.ZDE participant, int index, HI upper, HI lower) : base(participant, index) {
                                this.upperRow = upper;
                                this.lowerRow = lower;
                            }

            public override double GetPosition() {
                                return node.CU();
                            }

            public override void SetPosition(double value) {
                                node.D(value);
                            }

            public override double GetLeadingInset() {
                                if (this.upperRow != null) {
                                    return this.upperRow.I;
                                }
                                return 0.0;
                            }

            public override double GetTrailingInset() {
                                if (this.lowerRow != null) {
                                    return this.lowerRow.P;
                                }
                                return 0.0;
                            }

            public override void AddPreceding(ECE member) {
                                if (PKE.IsFixed(member)) {
                                    minPosition = Math.Max(minPosition, member.BU() +
                                            GetLeadingInset());
                                }
                                precedingNodes.G(member);
                            }

            public override void AddFollowing(ECE member) {
                                if (PKE.IsFixed(member)) {
                                    maxPosition = Math.Min(maxPosition, member.HU() -
                                            GetTrailingInset());
                                }
                                followingNodes.G(member);
                            }
        }
    }

    internal sealed class ClusterSupport
    {
        internal QCO hierarchy;
        private XP rootChildren;
        private ELU sizeUpdater;
        private ELU initializer;
        private QLU attraction;
        private ParentAttraction parentAttraction;

        public ClusterSupport() {
                            sizeUpdater = new ClusterSizeUpdater(this);
                            initializer = new ClusterInitializer(this);
                            attraction = new ClusterAttraction(this);
                            this.parentAttraction = new ParentAttraction();
                        }

        public ELU GetSizeUpdater() {
                            return sizeUpdater;
                        }

        public ELU GetInitializer() {
                            return initializer;
                        }

        public QLU GetAttraction() {
                            return attraction;
                        }

        public ParentAttraction GetParentAttraction() {
                            return parentAttraction;
                        }

        public ELU CreateCleanup() {
                            return new ClusterCleanup(this);
                        }

        private sealed class ClusterCleanup : ELU
        {
            private readonly ClusterSupport owner;
            public ClusterCleanup(ClusterSupport owner) {
                                this.owner = owner;
                            }

            public void OU(HWE settings, TCE selection) {
                if (owner.hierarchy != null) {
                    owner.hierarchy.Z();
                    owner.hierarchy = null;
                }
            }
        }

        internal sealed class ClusterAttraction : QLU
        {
            private readonly ClusterSupport owner;
            private int exponent = 1;
            internal ClusterAttraction(ClusterSupport owner) {
                                this.owner = owner;
                            }
            public int GetExponent() {
                                return this.exponent;
                            }
            public void SetExponent(int value) {
                                this.exponent = value;
                            }

            public QJE QU(ECE object_0, HWE settings, WJE root) {
                FP node = object_0.VU();
                if (this.owner.hierarchy != null &&
                            this.owner.hierarchy.F(node)) {
                    QJE position = object_0.WU();
                    MDE nodeInfos = settings.F();
                    double radius = object_0.GU();
                    IB member = this.owner.hierarchy.R(node).DU;
                    while (member != null) {
                        ECE other = nodeInfos.I((FP) member.D);
                        QJE otherPosition = other.WU();
                        double xpos = otherPosition.V() - position.V(),
                                ypos = otherPosition.R() - position.R(),
                                zpos = otherPosition.G() - position.G();

                        double dist = Math.Sqrt(xpos * xpos + ypos * ypos
                                + zpos * zpos);
                        if (dist < 0.001) {
                            member = member.Q();
                            continue;
                        }
                        if (radius == 0) {
                            radius = 0.001;
                        }
                        double price;
                        switch (exponent) {
                            case 2:
                                price = dist / (radius * radius);
                                break;

                            case 1:
                                price = 1.0 / radius;
                                break;

                            default:
                                price = (TYE.T(dist / radius,
                                        exponent)) / dist;
                                break;
                        }
                        root.I(xpos * price, ypos * price, zpos * price);
                        member = member.Q();
                    }
                }
                return root;
            }
        }

        internal sealed class ClusterSizeUpdater : ELU
        {
            private readonly ClusterSupport owner;
            internal ClusterSizeUpdater(ClusterSupport owner) {
                                this.owner = owner;
                            }

            public void OU(HWE settings, TCE selection) {
                QCO clusters = owner.hierarchy;
                if (clusters == null) {
                    return;
                }
                IB cell = owner.rootChildren.CU;
                while (cell != null) {
                    FP cluster = (FP) cell.D;
                    if (clusters.F(cluster) && !selection.I(cluster).TU()) {
                        XP members = clusters.R(cluster);
                        double xmin = double.MaxValue,
                                ymin = double.MaxValue,
                                zmin = double.MaxValue,
                                xmax = double.MinValue,
                                ymax = double.MinValue,
                                zmax = double.MinValue;
                        IB member = members.DU;
                        while (member != null) {
                            ECE memberInfo = selection.I((FP) member.D);
                            double x = memberInfo.DU();
                            double y = memberInfo.CU();
                            double z = memberInfo.JU();
                            double r = memberInfo.GU();
                            xmin = Math.Min(xmin, x - r);
                            xmax = Math.Max(xmax, x + r);
                            ymin = Math.Min(ymin, y - r);
                            ymax = Math.Max(ymax, y + r);
                            zmin = Math.Min(zmin, z - r);
                            zmax = Math.Max(zmax, z + r);
                            member = member.Q();
                        }
                        TCE.ZDE clusterInfo = selection.U(cluster);
                        double extent = (xmax - xmin) / 2.0;
                        extent = Math.Max(extent, (ymax - ymin) / 2.0);
                        extent = Math.Max(extent, (zmax - zmin) / 2.0);
                        extent = Math.Max(50.0, extent);
                        clusterInfo.T(clusterInfo.GU() * 0.4 + extent * 0.6);
                    }
                    cell = cell.W();
                }
            }
        }

        internal sealed class ClusterInitializer : ELU
        {
            private readonly ClusterSupport owner;
            internal ClusterInitializer(ClusterSupport owner) {
                                this.owner = owner;
                            }

            public void OU(HWE settings, TCE selection) {
                owner.hierarchy = null;
                owner.rootChildren = null;
                NCU graph = selection.AU();
                if (!QCO.UU(graph)) {
                    return;
                }
                owner.hierarchy = new QCO(graph);
                GB nodes = graph.VE();
                while (nodes.M) {
                    FP node = nodes.JU;
                    TCE.ZDE info = selection.U(node);
                    if (owner.hierarchy.F(node)) {
                        info.T(true);
                    }
                    if (owner.hierarchy.S(node) != owner.hierarchy.V) {
                        info.T(selection.I(owner.hierarchy.S(node)));
                    }
                    nodes.L();
                }
                owner.rootChildren = owner.hierarchy.G(owner.hierarchy.V);
                double spacing = settings.UU() * 0.5 + settings.TU() * 0.5;
                IB cell = owner.rootChildren.CU;
                while (cell != null) {
                    FP cluster = (FP) cell.D;
                    if (owner.hierarchy.F(cluster) && !selection.I(cluster).TU()) {
                        double vol = 0.0d;
                        XP members = owner.hierarchy.R(cluster);
                        double xmin = double.MaxValue,
                                ymin = double.MaxValue,
                                zmin = double.MaxValue,
                                xmax = double.MinValue,
                                ymax = double.MinValue,
                                zmax = double.MinValue;
                        IB member = members.DU;
                        while (member != null) {
                            ECE memberInfo = selection.I((FP) member.D);
                            double r = memberInfo.GU();
                            vol += r * r * 3;
                            double x = memberInfo.DU(),
                                    y = memberInfo.CU(),
                                    z = memberInfo.JU();
                            xmin = Math.Min(xmin, x - r);
                            xmax = Math.Max(xmax, x + r);
                            ymin = Math.Min(ymin, y - r);
                            ymax = Math.Max(ymax, y + r);
                            zmin = Math.Min(zmin, z - r);
                            zmax = Math.Max(zmax, z + r);
                            member = member.Q();
                        }
                        double growth = vol / (members.Count + 1);
                        growth = Math.Sqrt(growth) + spacing * 0.9;
                        growth *= growth;
                        double radius = Math.Sqrt(growth * members.Count) * 0.5 +
                                spacing;
                        TCE.ZDE clusterInfo = selection.U(cluster);
                        clusterInfo.O(radius * 0.9);
                        double extent = (xmax - xmin) / 2.0;
                        extent = Math.Max(extent, (ymax - ymin) / 2.0);
                        extent = Math.Max(extent, (zmax - zmin) / 2.0);
                        extent = Math.Max(50.0, extent);
                        clusterInfo.T(extent);
                    }
                    cell = cell.W();
                }
            }
        }

        internal sealed class ParentAttraction : QLU
        {
            private int exponent = 1;
            public ParentAttraction() {
                            }

            public int GetExponent() {
                            return exponent;
                        }

            public void SetExponent(int value) {
                            exponent = value;
                        }

            public QJE QU(ECE object_0, HWE settings, WJE root) {
                ECE parent = object_0.UU();
                if (parent != null && !parent.TU()) {
                    QJE position = object_0.WU();
                    QJE parentPosition = parent.WU();
                    double dx = parentPosition.V() - position.V(),
                            dy = parentPosition.R() - position.R(),
                            dz = parentPosition.G() - position.G(),
                            dist = Math.Sqrt(dx * dx + dy * dy
                                    + dz * dz),
                            overlap = dist - (parent.FU() * 0.5);
                    if (overlap < 0.001) {
                        return root;
                    }
                    double halfSize = parent.FU() * 0.5;
                    if (halfSize == 0) {
                        halfSize = 0.001;
                    }
                    double factor;
                    switch (exponent) {
                        case 2:
                            factor = (overlap * overlap) / (halfSize * halfSize * dist);
                            break;

                        case 1:
                            factor = overlap / (halfSize * dist);
                            break;

                        default:
                            factor = (TYE.T(overlap / halfSize, exponent)) /
                                    dist;
                            break;
                    }
                    if (parent.GU() > parent.FU()) {
                        factor *= Math.Sqrt(parent.GU() / parent.FU());
                    }
                    root.OU(dx * factor, dy * factor, dz * factor);
                }
                return root;
            }
        }
    }

    internal sealed class NodeRepulsion : QLU
    {
        private int exponent = 3;

        public NodeRepulsion() {
                        }
        public int GetExponent() {
                        return this.exponent;
                    }
        public void SetExponent(int value) {
                        this.exponent = value;
                    }

        public QJE QU(ECE object_0, HWE settings, WJE root) {
                    if (PKE.IsGridLine(object_0)) {
                        return root;
                    }
                    FP node = object_0.VU();
                    QJE locNode = object_0.WU();
                    MDE nodeInfos = settings.F();
                    double radius = object_0.GU();
                    GB nodeCursor = nodeInfos.AU().VE();
                    while (nodeCursor.M) {
                        FP other = nodeCursor.JU;
                        if (other == node) {
                            nodeCursor.L();
                            continue;
                        }
                        ECE repulsiveNode = nodeInfos.I(other);
                        if (repulsiveNode.TU()) {
                            nodeCursor.L();
                            continue;
                        }
                        if (PKE.IsGridLine(repulsiveNode)) {
                            nodeCursor.L();
                            continue;
                        }
                        if (PKE.IsAncestor(object_0, repulsiveNode)
                                || PKE.IsAncestor(repulsiveNode, object_0)) {
                            nodeCursor.L();
                            continue;
                        }
                        QJE repulsivePosition = repulsiveNode.WU();
                        double xdiff = locNode.V() - repulsivePosition.V(),
                                ydiff = locNode.R() - repulsivePosition.R(),
                                zdiff = locNode.G() - repulsivePosition.G();
                        double dist = Math.Sqrt(xdiff * xdiff + ydiff * ydiff + zdiff
                                * zdiff);
                        if (dist == 0) {
                            nodeCursor.L();
                            continue;
                        }
                        double radRep = repulsiveNode.GU();
                        double distCap = Math.Max(dist - (radius + radRep),
                                0.001);
                        double strength = settings.TU();
                        double force;
                        switch (exponent) {
                            case 2:
                                force = (strength * strength) / (distCap * distCap *
                                        dist);
                                break;

                            case 1:
                                force = strength / (distCap * dist);
                                break;

                            default:
                                force = (TYE.T(strength /
                                        distCap, exponent)) / dist;
                                break;
                        }
                        root.I(xdiff * force, ydiff * force, zdiff * force);
                        nodeCursor.L();
                    }
                    return root;
                }
    }

    internal sealed class EdgeAttraction : QLU
    {
        private const int CellDistanceFactor = 100;
        private readonly PKE layout;
        private int exponent = 2;
        private int interGroupExponent = 1, interCellExponent = 1;
        private double interGroupLengthFactor = 1;

        internal EdgeAttraction(PKE layout) {
                  this.layout = layout;
              }

        public int GetExponent() {
                  return this.exponent;
              }

        public void SetExponent(int value) {
                  this.exponent = value;
              }

        public int GetInterGroupExponent() {
                  return this.interGroupExponent;
              }

        public void SetInterGroupExponent(int value) {
                  this.interGroupExponent = value;
              }

        public int GetInterCellExponent() {
                  return this.interCellExponent;
              }

        public void SetInterCellExponent(int value) {
                  this.interCellExponent = value;
              }

        public double GetInterGroupLengthFactor() {
                  return this.interGroupLengthFactor;
              }

        public void SetInterGroupLengthFactor(double value) {
                  this.interGroupLengthFactor = value;
              }

        private double GetCellDistance(ECE first, ECE second) {
            if (layout.gridSupport.columnLines == null) {
                return 0.0;
            }
            GridSupport.NodeGridInfo firstInfo = layout.gridSupport.GetInfo(first),
                    secondInfo = layout.gridSupport.GetInfo(second);
            if (firstInfo == null || secondInfo == null) {
                return 0.0;
            }
            int firstLeft = firstInfo.GetFirstColumnLine().GetIndex();
            int firstRight = firstInfo.GetLastColumnLine().GetIndex();
            int secondLeft = secondInfo.GetFirstColumnLine().GetIndex();
            int secondRight = secondInfo.GetLastColumnLine().GetIndex();
            int columnDistance;
            if (firstLeft < secondRight) {
                columnDistance = secondLeft < firstRight ? 0 : secondLeft - firstRight + 1;
            } else {
                columnDistance = firstLeft - secondRight + 1;
            }
            int firstTop = firstInfo.GetFirstRowLine().GetIndex();
            int firstBottom = firstInfo.GetLastRowLine().GetIndex();
            int secondTop = secondInfo.GetFirstRowLine().GetIndex();
            int secondBottom = secondInfo.GetLastRowLine().GetIndex();
            int rowDistance;
            if (firstTop < secondBottom) {
                rowDistance = secondTop < firstBottom ? 0 : secondTop - firstBottom + 1;
            } else {
                rowDistance = firstTop - secondBottom + 1;
            }
            if (rowDistance == 0) {
                return columnDistance;
            }
            if (columnDistance == 0) {
                return rowDistance;
            }
            return Math.Sqrt(columnDistance * columnDistance + rowDistance * rowDistance);
        }

        public QJE QU(ECE object_0, HWE settings, WJE root) {
            FP node = object_0.VU();
            QJE position = object_0.WU();
            root.H();
            EB edges = node.FU();
            while (edges.M) {
                HH edge = edges.WU;
                FP opposite = edge.Z(node);
                if (opposite == node) {
                    edges.L();
                    continue;
                }
                MDE nodeInfos = settings.F();
                ECE other = nodeInfos.I(opposite);
                if (PKE.IsAncestor(object_0, other) || PKE.IsAncestor(other, object_0)) {
                    edges.L();
                    continue;
                }
                double length = nodeInfos.M(edge).K();
                int currentExponent = exponent;
                double cellDistance = this.GetCellDistance(object_0, other);
                if (cellDistance > 0) {
                    length += cellDistance * CellDistanceFactor;
                    currentExponent = interCellExponent;
                } else if (object_0.UU() != other.UU()) {
                    length *= interGroupLengthFactor;
                    currentExponent = interGroupExponent;
                }
                if (currentExponent == 0) {
                    edges.L();
                    continue;
                }
                QJE otherPosition = other.WU();
                double xdiff = otherPosition.V() - position.V();
                double ydiff = otherPosition.R() - position.R();
                double zdiff = otherPosition.G() - position.G();
                double dist = Math.Sqrt(xdiff * xdiff + ydiff * ydiff
                        + zdiff * zdiff);
                if (dist < 0.001) {
                    edges.L();
                    continue;
                }
                if (length == 0) {
                    length = 0.001;
                }
                double factor;
                switch (currentExponent) {
                    case 1:
                        factor = 1.0d / length;
                        break;

                    case 2:
                        factor = dist / (length * length);
                        break;

                    default:
                        factor = TYE.T(dist / length, exponent) / dist;
                        break;
                }
                root.I(xdiff * factor, ydiff * factor, zdiff * factor);
                edges.L();
            }

            return root;
        }
    }
}
}
