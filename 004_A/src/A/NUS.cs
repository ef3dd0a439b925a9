/*
 * Places edge labels for a layered layout by treating each label as its own node during splitting.
 * When NE runs, it gathers each node's labels from the supplied data, sorts them into source,
 * center and target order, registers the instance with the splitter, and P later undoes that
 * registration. While PE runs, the splitting flag routes each BE callback to P, which spreads a
 * node's labels over the edges of its parts. Callbacks outside PE go to L, which splits the labels
 * by rank over the parts. S(UWS) slides label boxes away from obstacles in four sorted passes and
 * then writes each label's final center.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
internal class NUS : EUS
{
    /// <summary>
    /// Gap kept between a moved label box and the nearest obstacle or limit during the four passes
    /// of S(UWS).
    /// </summary>
    private const double LabelMargin = 5.0;
    /// <summary>
    /// Results of GetPlacement, used as switch cases by PlaceLabel; PlaceNone leaves the edge's own
    /// coordinates unchanged.
    /// </summary>
    private const int PlaceAbove = 0;
    private const int PlaceBelow = 1;
    private const int PlaceRight = 2;
    private const int PlaceLeft = 3;
    private const int PlaceNone = 4;
    /// <summary>
    /// Orders objects by a double read from the given map, ascending or descending; equal keys
    /// compare as 0, so sorting keeps no tie order of its own.
    /// </summary>
    internal class CoordinateComparer : IComparer
    {
        private IEE coordinates;

        private bool descending;

        internal CoordinateComparer(IEE coordinates, bool descending)
        {
            this.coordinates = coordinates;
            this.descending = descending;
        }

        public virtual int Compare(object o1, object o2)
        {
            // Keys come from the map passed in; in S(UWS) that is sortKeys, filled only for edges
            // that carry a label.
            double first = this.coordinates.D(o1);
            double second = this.coordinates.D(o2);
            if (first < second)
            {
                return (this.descending ? 1 : -1);
            }
            else
            {
                if (first > second)
                {
                    return (this.descending ? -1 : 1);
                }
                else
                {
                    return 0;
                }
            }
        }
    }
    /// <summary>
    /// Orders labels so all with SourceRank come first, then CenterRank, then TargetRank; NE sorts
    /// each node's list with it.
    /// </summary>
    internal class LabelOrderComparer : IComparer
    {
        private const int SourceRank = 0;
        private const int CenterRank = 1;
        private const int TargetRank = 2;

        public LabelOrderComparer()
        {
        }

        public virtual int Compare(object o1, object o2)
        {
            ZDE first = (ZDE)o1;
            ZDE second = (ZDE)o2;
            // Ranks are compared directly, e.g. a source label (0) against a target label (2)
            // returns -1.
            int firstRank = this.GetRank(first.Q);
            int secondRank = this.GetRank(second.Q);
            if (firstRank < secondRank)
            {
                return -1;
            }
            else if (firstRank > secondRank)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        private int GetRank(AHE model)
        {
            // PE is checked before NE, so a model with both flags set ranks as center.
            if (model.PE)
            {
                return CenterRank;
            }
            if (model.NE)
            {
                return SourceRank;
            }
            else
            {
                return TargetRank;
            }
        }
    }
    /// <summary>
    /// Set through S(KGS) and not by NE, so it must be assigned before PE or S(UWS) run.
    /// </summary>
    protected KGS layout;
    protected AGS splitter;
    protected FZE graph;
    /// <summary>
    /// Per-node label lists built in NE and rewritten by L, P and EE as nodes are split or merged.
    /// </summary>
    protected XBE nodeLabels;
    /// <summary>
    /// Edge-to-label map, registered on the graph under key F in NE and filled by P(node, parts).
    /// </summary>
    protected IEE edgeLabels;
    protected IQE labelModel;
    protected XBE nodeSizes;
    /// <summary>
    /// Holds a flag per label set in NE; P() clears it to null, after which the first pass of
    /// S(UWS) skips the check.
    /// </summary>
    protected WBE labelSelection;
    /// <summary>
    /// True only while PE runs, so BE can tell splitting callbacks from the others.
    /// </summary>
    protected bool splitting;
    protected int gridSpacing;
    /// <summary>
    /// Created at the end of NE, so L() and P(node, parts) do nothing with it before NE has run.
    /// </summary>
    protected GQE labelTransformer;
    /// <summary>
    /// Every label list added in NE, kept even after nodeLabels is reassigned, so L() can reach all
    /// labels.
    /// </summary>
    protected DBE allLabels;

    public NUS()
    {
        this.allLabels = new IES();
    }

    /// <summary>
    /// Key under which edgeLabels is stored on the graph in NE and removed in P().
    /// </summary>
    public static readonly object F = "EDGE_LABEL_REF";
    /// <summary>
    /// True when the graph data under IXS.bja has an entry for either node.O or node.G; false when
    /// that data is absent.
    /// </summary>
    private static bool HasMarkedEnd(ABE node, FZE graph)
    {
        OBE marks = graph.RE(IXS.bja);
        if (marks != null)
        {
            return marks.Q(node.O) != null || marks.Q(node.G) != null;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Must be called before the other methods; it fills nodeLabels, labelSelection and allLabels,
    /// and picks labelModel. A node with no labels in labelData gets no list at all.
    /// </summary>
    public virtual void NE(AGS splitter, OBE labelData, int gridSpacing)
    {
        this.splitter = splitter;
        this.gridSpacing = gridSpacing;
        this.graph = (FZE)(object)splitter.Q();
        this.nodeLabels = this.graph.BC();
        this.edgeLabels = this.graph.XS();
        this.labelModel = null;
        // The flag stored for each label below is false exactly when its node has a marked end.
        this.labelSelection = TJC.F();
        this.graph.LC(F, this.edgeLabels);
        for (YBE nodes = this.graph.ZS(); nodes.O; nodes.G())
        {
            ABE node = nodes.PE;
            bool marked = NUS.HasMarkedEnd(node, this.graph);
            ZDE[] labels = (ZDE[])labelData.Q(node);
            if (labels == null)
            {
                continue;
            }
            IES list = new IES(labels.Length);
            for (int i = 0; i < labels.Length; i++)
            {
                this.labelSelection.U(labels[i], !marked);
                list.M(labels[i]);
            }
            // The list is added to allLabels before sorting; the sort reorders the same list
            // object, which nodeLabels then holds.
            this.allLabels.D((DES)list);
            TLE.Z((DBE)list, new NUS.LabelOrderComparer());
            this.nodeLabels.H(node, list);
            // Only the first node with a non-empty model array decides labelModel; later nodes
            // never change it.
            if (this.labelModel == null)
            {
                UQE[] models = this.graph.MC(node);
                if (models != null && models.Length > 0)
                {
                    UQE first = models[0];
                    this.labelModel = first.V;
                }
            }
        }
        // Registering here lets the splitter call BE, EE, SE and CE on this instance.
        splitter.P((EUS)this);
        this.labelTransformer = new GQE();
    }

    [SpecialName]
    public virtual void S(XBE sizes)
    {
        this.nodeSizes = sizes;
    }

    [SpecialName]
    public virtual void S(KGS layout)
    {
        this.layout = layout;
    }

    /// <summary>
    /// Reverses NE in the opposite order: drops key F, hands both maps back to the graph, clears
    /// the selection and unregisters from the splitter.
    /// </summary>
    public virtual void P()
    {
        this.graph.TC(F);
        this.graph.SC(this.nodeLabels);
        this.graph.EC(this.edgeLabels);
        this.labelSelection = null;
        this.splitter.S((EUS)this);
    }

    /// <summary>
    /// The flag is set before the loop, so any BE callback raised by layout.L reaches P. It is
    /// cleared afterwards, so later callbacks reach L.
    /// </summary>
    public virtual void PE()
    {
        this.splitting = true;
        ABE[] nodes = this.graph.AS();
        for (int i = 0; i < nodes.Length; i++)
        {
            ABE node = nodes[i];
            IES labels;
            int count;
            // Nodes the splitter reports through W, and nodes with missing or empty lists, are
            // skipped; count is only read when a list exists.
            if (!this.splitter.W(node) && (labels = (IES)this.nodeLabels.Q(node)) != null &&
                (count = labels.get_Count()) != 0)
            {
                this.layout.L(node, count);
            }
        }
        this.splitting = false;
    }

    /// <summary>
    /// Grows the box by 5 on every side, then stretches it to include the point. For box
    /// (10,20,30,40) and point (100,25), grown is (5,15,40,50) and the result is (5,15,95,50).
    /// </summary>
    private static AY Expand(AY box, RY point)
    {
        AY grown = new AY(box.KS - 5.0, box.FS - 5.0, box.HE + 10.0D,
            box.UE + 10.0D);
        double minX = System.Math.Min(grown.KS, point.T);
        double minY = System.Math.Min(grown.FS, point.R);
        double maxX = System.Math.Max(grown.KS + grown.HE, point.T);
        double maxY = System.Math.Max(grown.FS + grown.UE, point.R);
        return new AY(minX, minY, maxX - minX,
            maxY - minY);
    }

    /// <summary>
    /// Edges with a label are sorted on one axis, each label box is shifted toward a limit node
    /// until it meets an obstacle, and then every label is placed. Each moved box is inserted as a
    /// new obstacle, so later edges in the same pass avoid it.
    /// </summary>
    public virtual void S(UWS edgeBoxes)
    {
        VSE ySortedEdges = new VSE();
        VSE xSortedEdges = new VSE();
        MBE obstacles = new MBE();
        IEE boxHandles = TJC.L();
        IEE sortKeys = TJC.L();
        for (REE edges = this.graph.IS(); edges.O; edges.G())
        {
            KSE edge = edges.RE;
            MBE boxes = edgeBoxes.S(this.graph, edge);
            for (JU it = boxes.JE(); it.O; it.G())
            {
                AY box = (AY)it.SE;
                // Every box of every edge becomes an obstacle, including edges without labels;
                // boxHandles links the edge to an inserted handle.
                QEE handle = obstacles.I(box);
                boxHandles.H(edge, handle);
            }
            ZDE label = this.GetLabel(edge);
            if (label == null)
            {
                continue;
            }
            // Which axis an edge's label is shifted along depends on layout.SE of its AE node; the
            // sort key is XC or BN of the edge to match.
            if (this.layout.SE(edge.AE).S())
            {
                xSortedEdges.M((object)edge);
                sortKeys.O(edge, this.graph.XC(edge));
            }
            else
            {
                ySortedEdges.M((object)edge);
                sortKeys.O(edge, this.graph.BN(edge));
            }
        }
        // Node inset areas become extra obstacles; nodes for which layout.Q is true, or that have
        // no insets, add none.
        OBE nodeInsets = this.graph.RE(YYS.P);
        if (nodeInsets != null)
        {
            for (YBE nodes = this.graph.ZS(); nodes.O; nodes.G())
            {
                ABE node = nodes.PE;
                if (this.layout.Q(node))
                {
                    continue;
                }
                RY center = this.graph.YN(node);
                RY corner = this.graph.ON(node);
                SGS side = this.layout.SE(node);
                CJE insets = (CJE)nodeInsets.Q(node);
                if (insets == null)
                {
                    continue;
                }
                AY area = null;
                // Each side constant picks which inset pair moves the third point away from the
                // center. Enclose then spans center, corner and that point.
                if (SGS.bda.P(side))
                {
                    area = NUS.Enclose(center, corner, center.S - insets.T,
                        center.P + insets.R);
                }
                else if (SGS.bdb.P(side))
                {
                    area = NUS.Enclose(center, corner, center.S - insets.T,
                        center.P - insets.L);
                }
                else if (SGS.bdc.P(side))
                {
                    area = NUS.Enclose(center, corner, center.S + insets.K,
                        center.P - insets.L);
                }
                else if (SGS.bdd.P(side))
                {
                    area = NUS.Enclose(center, corner, center.S + insets.K,
                        center.P + insets.R);
                }
                // Degenerate areas with zero width or height are not added.
                if (area != null && area.UE > 0.0 && area.HE > 0.0)
                {
                    obstacles.M((object)area);
                }
            }
        }
        // The same ascending comparer serves both axes because sortKeys already holds the key for
        // the edge's own axis.
        NUS.CoordinateComparer ascending = new NUS.CoordinateComparer(sortKeys, false);
        xSortedEdges.XE((IComparer)ascending);
        for (REE it = xSortedEdges.OS(); it.O; it.G())
        {
            KSE edge = it.RE;
            ZDE label = this.GetLabel(edge);
            // Only this first pass consults labelSelection; labels it does not accept keep their
            // box here.
            if (this.labelSelection != null && !this.labelSelection.M(label))
            {
                continue;
            }
            int direction = (sbyte)label.Q.U;
            // The end for which layout.Q is true counts as near, the other end as far.
            ABE far = this.layout.Q(edge.AE) ? edge.ZE : edge.AE;
            ABE near = this.layout.Q(edge.AE) ? edge.AE : edge.ZE;
            ABE limitNode;
            // Only the two direction and layout.L combinations below move the label; every other
            // edge is left for the other passes.
            if (direction == 1 && this.layout.L(far).Equals(">"))
            {
                limitNode = near;
            }
            else if (direction == 2 && this.layout.L(far).Equals("<"))
            {
                limitNode = far;
            }
            else
            {
                continue;
            }
            QEE handle = (QEE)boxHandles.Q(edge);
            AY box = (AY)obstacles.ME(handle);
            // The limit is the right border of limitNode.G, computed as its XC plus SN. The search
            // region runs from there to the right edge of the expanded box.
            double limit = this.graph.XC(limitNode.G) + this.graph.SN(limitNode.G);
            AY reach = NUS.Expand(box, this.graph.YN(far));
            AY region = new AY(limit, reach.FS, reach.KS + reach.HE - limit,
                reach.UE);
            MBE overlaps = this.FindOverlaps(region, obstacles);
            double extent = limit;
            for (JU hits = overlaps.JE(); hits.O; hits.G())
            {
                AY hit = (AY)hits.SE;
                extent = System.Math.Max(extent, hit.KS + hit.HE);
            }
            // With limit 50, an obstacle ending at 70 and box.KS 120, extent is 70 and x becomes
            // 75. Taking the minimum means the box never moves right of where it started.
            double x = System.Math.Min(extent + LabelMargin, box.KS);
            AY moved = new AY(x, box.FS, box.HE, box.UE);
            handle = obstacles.I(moved);
            boxHandles.H(edge, handle);
            // The moved box is written back to the edge through RN, so the later passes and
            // PlaceLabel read the updated coordinates.
            this.graph.RN(edge, moved.RS);
        }
        // Same approach along y: the region starts at the bottom of limitNode.G (BN plus CN), and
        // the box moves up toward it, never below its start.
        ySortedEdges.XE((IComparer)ascending);
        for (REE it = ySortedEdges.OS(); it.O; it.G())
        {
            KSE edge = it.RE;
            ZDE label = this.GetLabel(edge);
            int direction = (sbyte)label.Q.U;
            ABE far = this.layout.Q(edge.AE) ? edge.ZE : edge.AE;
            ABE near = this.layout.Q(edge.AE) ? edge.AE : edge.ZE;
            ABE limitNode;
            if (direction == 1 && this.layout.L(far).Equals("_"))
            {
                limitNode = near;
            }
            else if (direction == 2 && this.layout.L(far).Equals("^"))
            {
                limitNode = far;
            }
            else
            {
                continue;
            }
            QEE handle = (QEE)boxHandles.Q(edge);
            AY box = (AY)obstacles.ME(handle);
            double limit = this.graph.BN(limitNode.G) + this.graph.CN(limitNode.G);
            AY reach = NUS.Expand(box, this.graph.YN(far));
            AY region = new AY(reach.KS, limit, reach.HE,
                reach.FS + reach.UE - limit);
            MBE overlaps = this.FindOverlaps(region, obstacles);
            double extent = limit;
            for (JU hits = overlaps.JE(); hits.O; hits.G())
            {
                AY hit = (AY)hits.SE;
                extent = System.Math.Max(extent, hit.FS + hit.UE);
            }
            double y = System.Math.Min(extent + LabelMargin, box.FS);
            AY moved = new AY(box.KS, y, box.HE, box.UE);
            handle = obstacles.I(moved);
            boxHandles.H(edge, handle);
            this.graph.RN(edge, moved.RS);
        }
        // The descending passes push boxes the other way, right to left and bottom to top. Their
        // region runs from the expanded box's start to limitNode.G's leading coordinate.
        NUS.CoordinateComparer descending = new NUS.CoordinateComparer(sortKeys, true);
        xSortedEdges.XE((IComparer)descending);
        for (REE it = xSortedEdges.OS(); it.O; it.G())
        {
            KSE edge = it.RE;
            ZDE label = this.GetLabel(edge);
            int direction = (sbyte)label.Q.U;
            ABE far = this.layout.Q(edge.AE) ? edge.ZE : edge.AE;
            ABE near = this.layout.Q(edge.AE) ? edge.AE : edge.ZE;
            ABE limitNode;
            if (direction == 2 && this.layout.L(far).Equals(">"))
            {
                limitNode = far;
            }
            else if (direction == 1 && this.layout.L(far).Equals("<"))
            {
                limitNode = near;
            }
            else
            {
                continue;
            }
            QEE handle = (QEE)boxHandles.Q(edge);
            AY box = (AY)obstacles.ME(handle);
            double limit = this.graph.XC(limitNode.G);
            AY reach = NUS.Expand(box, this.graph.YN(far));
            AY region = new AY(reach.KS, reach.FS, limit - reach.KS, reach.UE);
            MBE overlaps = this.FindOverlaps(region, obstacles);
            double extent = limit;
            for (JU hits = overlaps.JE(); hits.O; hits.G())
            {
                AY hit = (AY)hits.SE;
                extent = System.Math.Min(extent, hit.KS);
            }
            // The box's far edge stops LabelMargin before the nearest obstacle start. Taking the
            // maximum means the box never moves left of its start; for extent 200, margin 5, width
            // 30 and box.KS 100, x is 165.
            double x = System.Math.Max(extent - LabelMargin - box.HE, box.KS);
            AY moved = new AY(x, box.FS, box.HE, box.UE);
            handle = obstacles.I(moved);
            boxHandles.H(edge, handle);
            this.graph.RN(edge, moved.RS);
        }
        ySortedEdges.XE((IComparer)descending);
        for (REE it = ySortedEdges.OS(); it.O; it.G())
        {
            KSE edge = it.RE;
            ZDE label = this.GetLabel(edge);
            int direction = (sbyte)label.Q.U;
            ABE far = this.layout.Q(edge.AE) ? edge.ZE : edge.AE;
            ABE near = this.layout.Q(edge.AE) ? edge.AE : edge.ZE;
            ABE limitNode;
            if (direction == 1 && this.layout.L(far).Equals("^"))
            {
                limitNode = near;
            }
            else if (direction == 2 && this.layout.L(far).Equals("_"))
            {
                limitNode = far;
            }
            else
            {
                continue;
            }
            QEE handle = (QEE)boxHandles.Q(edge);
            AY box = (AY)obstacles.ME(handle);
            double limit = this.graph.BN(limitNode.G);
            AY reach = NUS.Expand(box, this.graph.YN(far));
            AY region = new AY(reach.KS, reach.FS, reach.HE, limit - reach.FS);
            MBE overlaps = this.FindOverlaps(region, obstacles);
            double extent = limit;
            for (JU hits = overlaps.JE(); hits.O; hits.G())
            {
                AY hit = (AY)hits.SE;
                extent = System.Math.Min(extent, hit.FS);
            }
            // Mirror of the x case: for extent 200 and height 30, y is 165 unless box.FS is
            // already larger.
            double y = System.Math.Max(extent - LabelMargin - box.UE, box.FS);
            AY moved = new AY(box.KS, y, box.HE, box.UE);
            handle = obstacles.I(moved);
            boxHandles.H(edge, handle);
            this.graph.RN(edge, moved.RS);
        }
        // Runs after all four passes, so PlaceLabel sees the final edge coordinates. layout.BE is
        // called only for labeled edges.
        for (REE edges = this.graph.IS(); edges.O; edges.G())
        {
            KSE edge = edges.RE;
            ZDE label = this.GetLabel(edge);
            if (label != null)
            {
                this.PlaceLabel(label, edge);
                this.layout.BE(edge);
            }
        }
    }

    /// <summary>
    /// Smallest rectangle holding both points and (x, y); arguments may come in any order because
    /// min and max are taken per axis.
    /// </summary>
    private static AY Enclose(RY first, RY second, double x, double y)
    {
        double minX = System.Math.Min(System.Math.Min(first.S, second.S), x);
        double maxX = System.Math.Max(System.Math.Max(first.S, second.S), x);
        double minY = System.Math.Min(System.Math.Min(first.P, second.P), y);
        double maxY = System.Math.Max(System.Math.Max(first.P, second.P), y);
        return new AY(minX, minY, maxX - minX,
            maxY - minY);
    }

    /// <summary>
    /// Collects the boxes held by the EY entries of obstacles for which AY.LE holds, or TE holds in
    /// either direction with the region.
    /// </summary>
    private MBE FindOverlaps(AY region, MBE obstacles)
    {
        MBE result = new MBE();
        for (JU it = obstacles.JE(); it.O; it.G())
        {
            AY box = ((EY)it.SE).U;
            if (AY.LE(box, region) || box.TE(region) || region.TE(box))
            {
                result.M((object)box);
            }
        }
        return result;
    }

    /// <summary>
    /// Dispatches on the flag set by PE: P while splitting, L otherwise.
    /// </summary>
    public virtual void BE(ABE node, ABE[] parts)
    {
        if (this.splitting)
        {
            this.P(node, parts);
        }
        else
        {
            this.L(node, parts);
        }
    }

    /// <summary>
    /// Splits one node's labels among its parts by rank. With two parts, source labels go to the
    /// first and center plus target labels to the second. With more parts, they go to the first,
    /// middle and last part.
    /// </summary>
    public virtual void L(ABE node, ABE[] parts)
    {
        IES labels = (IES)this.nodeLabels.Q(node);
        // Nothing changes for a node without labels, when get_G is true on its list, or when there
        // are fewer than two parts.
        if (labels == null || labels.get_G())
        {
            return;
        }
        if (parts.Length < 2)
        {
            return;
        }
        IES sourceLabels = new IES();
        IES centerLabels = new IES();
        IES targetLabels = new IES();
        HG it = labels.HE();
        for (; it.I;
        )
        {
            ZDE label = (ZDE)it.Z();
            AHE model = label.Q;
            if (model.PE)
            {
                centerLabels.M(label);
            }
            else if (model.NE)
            {
                sourceLabels.M(label);
            }
            else
            {
                targetLabels.M(label);
            }
        }
        if (parts.Length == 2)
        {
            this.nodeLabels.H(parts[0], sourceLabels);
            // Target labels are appended to the center list, so the second part holds center
            // labels first.
            centerLabels.D(targetLabels);
            this.nodeLabels.H(parts[1], centerLabels);
            return;
        }
        ABE first = parts[0];
        ABE last = parts[parts.Length - 1];
        // Picks the lower middle: 5 parts gives index 2, 4 parts gives index 1, 3 parts gives
        // index 1.
        int middleIndex = (parts.Length + 1) / 2 - 1;
        ABE middle = parts[middleIndex];
        this.nodeLabels.H(first, sourceLabels);
        this.nodeLabels.H(last, targetLabels);
        this.nodeLabels.H(middle, centerLabels);
    }

    /// <summary>
    /// Size with only the K member set to the given extent; T and R are zero.
    /// </summary>
    private static SUE CreateSize(double extent)
    {
        SUE size = new SUE();
        size.T = 0.0;
        size.R = 0.0;
        size.K = extent;
        return size;
    }

    /// <summary>
    /// Needs a label list for the node and at least as many parts as labels, since parts[i] is read
    /// for each label. PE only triggers this for nodes with a non-empty list.
    /// </summary>
    public virtual void P(ABE node, ABE[] parts)
    {
        IES labels = (IES)this.nodeLabels.Q(node);
        AQE side = this.GetSide(node);
        if (this.nodeSizes != null && this.nodeSizes.Q(node) != null)
        {
            SUE size = (SUE)this.nodeSizes.Q(node);
            int used = 0;
            // used sums each label's floored extent along the side's axis, after the transformer
            // has adjusted the label for that side.
            for (int i = 0; i < labels.get_Count(); i++)
            {
                ZDE label = (ZDE)labels.NS(i);
                if (this.labelTransformer != null)
                {
                    this.labelTransformer.K(this.graph, label, side);
                }
                used += MAC.S(System.Math.Floor(side.Z ? label.K : label.R));
            }
            int available = MAC.S(System.Math.Ceiling(System.Math.Max(size.T + size.R,
                size.K)));
            // When the labels already fill the node, the parts get no new size entries.
            if (available > used)
            {
                // Spacing is a whole multiple of gridSpacing. With available 100, used 40, two
                // labels and grid 10, spacing is 10*(60/30)=20 and remainder is 100-60=40, so part
                // 0 gets 60 and every other part gets 20.
                int spacing = this.gridSpacing * ((available - used) /
                    ((labels.get_Count() + 1) * this.gridSpacing));
                int remainder = available - spacing * (labels.get_Count() + 1);
                for (int i = 0; i < parts.Length; i++)
                {
                    int extent = i == 0 ? spacing + remainder : spacing;
                    this.nodeSizes.H(parts[i], NUS.CreateSize((double)extent));
                }
            }
        }
        for (int i = 0; i < labels.get_Count(); i++)
        {
            // Label i is attached to the G edge of part i, and the edge's size is set from
            // MeasureLabel.
            KSE edge = parts[i].G;
            this.splitter.F(edge);
            ZDE label = (ZDE)labels.NS(i);
            this.edgeLabels.H(edge, label);
            LY labelSize = this.MeasureLabel(label, node);
            this.graph.TN(edge, labelSize);
        }
    }

    /// <summary>
    /// Maps the layout side of the node to an AQE constant; nodes matching none of the four SGS
    /// constants give null.
    /// </summary>
    private AQE GetSide(ABE node)
    {
        SGS side = this.layout.SE(node);
        if (SGS.bda.P(side))
        {
            return AQE.S;
        }
        else if (SGS.bdb.P(side))
        {
            return AQE.P;
        }
        else if (SGS.bdc.P(side))
        {
            return AQE.L;
        }
        else if (SGS.bdd.P(side))
        {
            return AQE.T;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The model's CE distance, floored at 0, is added to width for sides L and S and to height for
    /// T and P, unless model.RE is set.
    /// </summary>
    private LY MeasureLabel(ZDE label, ABE node)
    {
        AQE side = this.GetSide(node);
        AHE model = label.Q;
        double width = label.R;
        double height = label.K;
        if (!model.RE)
        {
            if ((object)side == (object)AQE.L ||
                (object)side == (object)AQE.S)
                width += System.Math.Max(0.0, model.CE);
            else if ((object)side == (object)AQE.T ||
                (object)side == (object)AQE.P)
                height += System.Math.Max(0.0, model.CE);
        }
        return new LY(width, height);
    }

    /// <summary>
    /// Starts from the edge's XC and BN coordinates and, depending on GetPlacement, replaces one
    /// axis with an offset from the anchor node. The stored point is then moved by half the label
    /// size.
    /// </summary>
    private void PlaceLabel(ZDE label, KSE edge)
    {
        ABE node = this.GetAnchor(edge);
        double nodeX = this.graph.YN(node).T;
        double nodeY = this.graph.YN(node).R;
        AHE model = label.Q;
        int placement = this.GetPlacement(node, model);
        double width = label.R;
        double height = label.K;
        double x = this.graph.XC(edge);
        double y = this.graph.BN(edge);
        double distance = System.Math.Max(0.0, model.CE);
        switch (placement)
        {
            case PlaceAbove:
                // With nodeY 100, distance 5 and height 20, y is 75, and after the half-height
                // shift the center's y is 85.
                y = nodeY - distance - height;
                break;
            case PlaceBelow:
                y = nodeY + distance;
                break;
            case PlaceRight:
                x = nodeX + distance;
                break;
            case PlaceLeft:
                x = nodeX - distance - width;
                break;
        }
        // For PlaceNone the edge coordinates pass through and only this half-size shift applies.
        x += width * 0.5;
        y += height * 0.5;
        RY center = new RY(x, y);
        label.L.BS = center;
    }

    /// <summary>
    /// Uses the edge's IE node, replaced by layout.D of it when layout.Q reports true for it.
    /// </summary>
    private ABE GetAnchor(KSE edge)
    {
        ABE node = edge.IE;
        if (this.layout.Q(node))
        {
            node = this.layout.D(node);
        }
        return node;
    }

    /// <summary>
    /// Applies the transformer's F step to every label collected in NE, whatever node now holds it.
    /// </summary>
    public virtual void L()
    {
        if (this.labelTransformer != null)
        {
            HG it = this.allLabels.HE();
            for (; it.I;
            )
            {
                ZDE label = (ZDE)it.Z();
                this.labelTransformer.F(this.graph, label);
            }
        }
    }

    /// <summary>
    /// Codes 16 and 32 map the same sides to opposite placements, e.g. side S gives PlaceLeft for
    /// 16 and PlaceRight for 32. Any other code, or a null side, gives PlaceNone.
    /// </summary>
    private int GetPlacement(ABE node, AHE model)
    {
        sbyte position = (sbyte)model.O;
        AQE side = this.GetSide(node);
        switch (position)
        {
            case 16:
                if ((object)side == (object)AQE.S)
                {
                    return PlaceLeft;
                }
                else if ((object)side == (object)AQE.L)
                {
                    return PlaceRight;
                }
                else if ((object)side == (object)AQE.P)
                {
                    return PlaceAbove;
                }
                else if ((object)side == (object)AQE.T)
                {
                    return PlaceBelow;
                }
                else
                {
                    return PlaceNone;
                }
            case 32:
                if ((object)side == (object)AQE.L)
                {
                    return PlaceLeft;
                }
                else if ((object)side == (object)AQE.S)
                {
                    return PlaceRight;
                }
                else if ((object)side == (object)AQE.T)
                {
                    return PlaceAbove;
                }
                else if ((object)side == (object)AQE.P)
                {
                    return PlaceBelow;
                }
                else
                {
                    return PlaceNone;
                }
            default:
                return PlaceNone;
        }
    }

    /// <summary>
    /// The first non-null list is reused and the later lists are appended into it, so that list
    /// object changes. If no input node has labels, merged is given null.
    /// </summary>
    public virtual void EE(ABE[] nodes, ABE merged)
    {
        IES combined = null;
        for (int i = 0; i < nodes.Length; i++)
        {
            IES labels;
            if ((labels = (IES)this.nodeLabels.Q(nodes[i])) != null)
            {
                if (combined != null)
                {
                    combined.D((DES)labels);
                }
                else
                {
                    combined = labels;
                }
            }
        }
        this.nodeLabels.H(merged, combined);
    }

    /// <summary>
    /// No work is needed here or in CE for these splitter callbacks.
    /// </summary>
    public virtual void SE(ABE S, ZSC[] P, ZSC[] L)
    {
    }

    public virtual void CE(ABE S, ZSC[] P, ZSC[] L)
    {
    }

    /// <summary>
    /// Returns null for edges that P has not given a label.
    /// </summary>
    private ZDE GetLabel(KSE edge)
    {
        return (ZDE)this.edgeLabels.Q(edge);
    }
}
}
