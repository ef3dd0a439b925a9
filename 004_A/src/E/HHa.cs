/*
 * Runs a multi-step layout over the graph passed to FU. It first sorts group nodes by their mode
 * data and may grow nodes to cover their labels. It then runs an initial stage, a main stage
 * (alone or through a component stage) and a refinement or overlap-removal step, and finally puts
 * back the data and sizes it changed. Several fields carry state between these steps: groupMode is
 * set by PrepareGroupData and reset by CleanupGroupData, savedSizes links EnlargeForLabels to
 * RestoreSizes, and startTime is set by StartTimer and read by TimeExceeded. The hooks m and t
 * bracket a run by saving and restoring the distance o.s. Nested predicates and shape providers
 * decide which nodes count as fixed and what bounds those nodes keep.
 */
namespace E {
    using System;
    public partial class HHa : rq {
        /// <summary>
        /// Value of SC.Q() taken when FU starts; TimeExceeded compares the time elapsed since then
        /// with maximumDuration.
        /// </summary>
        private long startTime;
        /// <summary>
        /// Read as 0 or not 0 throughout: 0 drops the brp data for the run, allows the initial
        /// stage and uses HHu for overlap removal; any other value keeps and reshapes the brp data
        /// and uses WN refinement.
        /// </summary>
        private sbyte scope;
        /// <summary>
        /// Set from preferredLength in the constructor, so a later change to PreferredLength does
        /// not change this value; it is read by CreateStage.
        /// </summary>
        private double nodeDistance;
        private bool tertiaryOption;
        private bool deterministic;
        /// <summary>
        /// Passed to the WN refinement and to HHu as their distance, and combined with o.s in m.
        /// </summary>
        private double minimalDistance;
        /// <summary>
        /// When true, FU skips the whole refinement block and m neither adds bit 64 nor replaces
        /// o.s with A.
        /// </summary>
        private bool skipRefinement;
        private vy shapeProvider;
        private Hol restriction;
        private bool componentLayoutEnabled;
        /// <summary>
        /// Turns on the changes to o.V in m and the removal of the rd.aqf data in t.
        /// </summary>
        private bool adjustStage;
        /// <summary>
        /// Holds o.s as it was on entry to m so that t can write it back; t must run on the same o
        /// after m.
        /// </summary>
        private double savedDistance;
        private bool secondaryOption;
        private bool considerLabels;
        /// <summary>
        /// Map from f.RY() filled in EnlargeForLabels with each resized node's original size, then
        /// read and handed back through f.oc in RestoreSizes.
        /// </summary>
        private Sa savedSizes;
        /// <summary>
        /// Key of the per-node boolean data read with gJ. FixedNodePredicate treats nodes for which
        /// this data yields false as fixed.
        /// </summary>
        public static readonly object brp = HoW.W;
        /// <summary>
        /// Proportion in [0,1], 0.6 by default. FU runs the main stage only when this is above 0.1,
        /// so 0.1 itself skips it.
        /// </summary>
        private double ratio = 0.6;
        public virtual double O {
            get {
                return balance;
            }
            set {
                // Both ends are allowed: 0 and 1 are stored, while 1.5 throws and leaves balance
                // as it was.
                if (value >= 0 && value <= 1)
                {
                    balance = value;
                    return;
                }
                throw new ArgumentException(value + " not in [0,1]");
            }
        }
        /// <summary>
        /// Limit on the SC.Q() difference checked by TimeExceeded.
        /// </summary>
        private long maximumDuration = 30000;
        private double compactness = 0.5;
        private double balance = 0.4;
        private double preferredLength = 40;
        /// <summary>
        /// 1 for normal, 2 when some group has fixed-contents mode, 3 when some group has
        /// fixed-bounds mode. PrepareGroupData sets it for each run and CleanupGroupData sets it
        /// back to 1.
        /// </summary>
        private short groupMode = 1;
        /// <summary>
        /// Key of the per-node group mode data. The three values below are compared by reference,
        /// so the data must return these same objects.
        /// </summary>
        public static readonly object Q = "y.layout.organic.SmartOrganicLayouter.GROUP_NODE_MODE_DATA";
        public static readonly object R = "GROUP_NODE_MODE_NORMAL";
        public static readonly object J = "GROUP_NODE_MODE_FIX_BOUNDS";
        public static readonly object a = "GROUP_NODE_MODE_FIX_CONTENTS";
        /// <summary>
        /// Passed to GC.j when ComponentGrouper computes components.
        /// </summary>
        private double quality = 0.5;
        private bool primaryOption = true;
        public virtual bool i {
            get {
                return primaryOption;
            }
            set {
                primaryOption = value;
            }
        }
        public virtual bool j {
            get {
                return secondaryOption;
            }
            set {
                secondaryOption = value;
            }
        }
        public virtual double l {
            get {
                return quality;
            }
            set {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentException("Quality must be within [0,1]");
                }
                quality = value;
            }
        }
        public virtual bool X {
            get {
                return considerLabels;
            }
            set {
                considerLabels = value;
            }
        }
        public static readonly object brq = HoW.bug;
        /// <summary>
        /// Wraps another shape provider. When r.g is set, it moves the inner shape so that its
        /// center lies on the node's center and keeps its width and height: for a center (100,50)
        /// and a 20 by 10 shape, the shape is placed at (90,45).
        /// </summary>
        internal sealed class CenteredShapeProvider : vy {
            private readonly vy inner;
            public CenteredShapeProvider(vy f) {
                inner = f;
            }
            public Hl c(Sk f, SN o, SS r) {
                if (r.g) {
                    Hl shape = inner.c(f, o, r);
                    double centerX = f.w(o);
                    double centerY = f.D(o);
                    shape.P(centerX - shape.R * 0.5, centerY - shape.S * 0.5, shape.R, shape.S);
                    return shape;
                }
                return inner.c(f, o, r);
            }
        }
        /// <summary>
        /// Also sets base.N to false and sets m of base.R to 1 before any run.
        /// </summary>
        public HHa() {
            this.nodeDistance = this.preferredLength;
            this.shapeProvider = new vj();
            this.restriction = Hol.A;
            base.N = false;
            ((Wv)base.R).m = (Wy)1;
        }
        public virtual vy P {
            get {
                return shapeProvider;
            }
            set {
                // A null provider is refused, so code reading P never has to check for null.
                if (value == null) 
                {
                    throw new System.ArgumentNullException();
                }
                shapeProvider = value;
            }
        }
        public virtual bool H {
            get {
                return adjustStage;
            }
            set {
                adjustStage = value;
            }
        }
        public virtual bool k {
            get {
                return componentLayoutEnabled;
            }
            set {
                componentLayoutEnabled = value;
            }
        }
        /// <summary>
        /// Saves o.s first so that t can restore it. With adjustStage and scope 0, only bit 32 of
        /// o.V is cleared. With any other scope, o.V is replaced by 32, plus 64 unless refinement
        /// is skipped, and a NonFixedMarker is registered under rd.aqf when brp data exists. t
        /// removes that marker afterwards.
        /// </summary>
        protected virtual void m(Sk f, rd o) {
            this.savedDistance = o.s;
            if (this.adjustStage)
            {
                if (this.scope == 0)
                {
                    o.V = (MH)((sbyte)o.V & ~32);
                }
                else
                {
                    // Every other bit of V is dropped here: the result is 96 when refinement runs
                    // and 32 when it is skipped.
                    o.V = (MH)(32 + (this.skipRefinement ? 0 : 64));
                    if (!this.skipRefinement)
                    {
                        // The minimal distance replaces o.s before the combination below, so in
                        // this branch both arguments are the minimal distance.
                        o.s = A;
                    }
                    HF fixedData = f.gJ(brp);
                    if (fixedData != null)
                    {
                        f.Q(rd.aqf, new NonFixedMarker(fixedData));
                    }
                }
            }
            // The distance is widened for the run by combining it with the minimal distance
            // through HHM.d; the original value is saved at the start so t can put it back.
            o.s = HHM.d(o.s, this.minimalDistance, 197, 183);
        }
        
        /// <summary>
        /// Reports the string "nonfixed" for each node that the wrapped data maps to false, and
        /// null for all other nodes.
        /// </summary>
        private sealed class NonFixedMarker : oS {
            private readonly HF fixedNodes;
            public NonFixedMarker(HF f) {
                fixedNodes = f;
            }
            public override object q(object f) {
                if (!fixedNodes.V(f)) {
                    return "nonfixed";
                }
                return null;
            }
        }
        /// <summary>
        /// Undoes m. It reads adjustStage again, so that flag must hold the same value it had
        /// during m for the rd.aqf entry to be removed.
        /// </summary>
        protected virtual void t(Sk f, rd o) {
            if (this.adjustStage)
            {
                f.oM(rd.aqf);
            }
            o.s = this.savedDistance;
        }
        /// <summary>
        /// Checks only that a graph is given.
        /// </summary>
        public override bool Fy(Sk f) {
            return !(f == null);
        }
        /// <summary>
        /// Returns at once unless labels are considered. For each non-group node, it unions the
        /// node's bounds with each label's Y bounds and records the old size. It then takes the
        /// distances from the node center to the union's opposite edges, combined through HHM.d
        /// with a margin of 0.00001, and sets the node to twice these, keeping the center.
        /// </summary>
        private void EnlargeForLabels(Sk f) {
            if (!this.considerLabels)
            {
                return;
            }
            Wq hierarchy = new Wq(f);
            this.savedSizes = f.RY();
            for (So nodes = f.Rt(); nodes.m; nodes.J())
            {
                SN node = nodes.w;
                if (hierarchy.G(node))
                {
                    continue;
                }
                Hj bounds = f.wH(node);
                NS[] labels = f.gT((object)node);
                for (int index = 0; index < labels.Length; index++)
                {
                    bounds = this.Union(bounds, labels[index].Y);
                }
                // The size is saved before the node is resized, so RestoreSizes gets back the size
                // the node had before labels were added.
                this.savedSizes.q(node, f.wk(node));
                Ha center = f.i(node);
                double halfWidth = Hor.pOp.B(HHM.d(center.m - bounds.M, bounds.M + ((He)bounds).B - center.m, 489, 411) + 0.00001, 'ʧ', 713);
                double halfHeight = Hor.pOp.B(HHM.d(center.t - bounds.b_, bounds.b_ + bounds.H - center.t, 579, 561) + 0.00001, 'ϩ', 903);
                f.n(node, 2 * halfWidth, 2 * halfHeight);
                // Resizing moves the node, so setting the saved center again makes the growth
                // happen around the original center.
                f.Y(node, center);
            }
            // Releases the hierarchy built at the start of the method; nothing between those two
            // points catches exceptions.
            hierarchy.fR();
        }
        /// <summary>
        /// Only nodes that have a saved size are reset, and each is re-centered on its current
        /// center. Nodes added after EnlargeForLabels are skipped. At the end the map is handed
        /// back.
        /// </summary>
        private void RestoreSizes(Sk f) {
            if (!this.considerLabels)
            {
                return;
            }
            for (So nodes = f.Rt(); nodes.m; nodes.J())
            {
                SN node = nodes.w;
                if (this.savedSizes.q(node) != null)
                {
                    Ha center = f.i(node);
                    f.X(node, (He)this.savedSizes.q(node));
                    f.Y(node, center);
                }
            }
            f.oc(this.savedSizes);
        }
        /// <summary>
        /// A null side yields the other side, so two nulls give null. Otherwise the result is a new
        /// Hj built from the edge values combined through HHM.d.
        /// </summary>
        private Hj Union(Hj f, Hj o) {
            if (f == null)
            {
                return o;
            }
            if (o == null)
            {
                return f;
            }
            double minX = HHM.d(f.M, o.M, 631, 518);
            double maxX = HHM.d(f.M + ((He)f).B, o.M + ((He)o).B, 698, 712);
            double minY = HHM.d(f.b_, o.b_, 483, 402);
            double maxY = HHM.d(f.b_ + f.H, o.b_ + o.H, 828, 846);
            return new Hj(minX, minY, maxX - minX, maxY - minY);
        }
        /// <summary>
        /// Copies the brp value of every node into a new map. Then, for each group in
        /// fixed-contents mode, it sets all descendants to false, which FixedNodePredicate reads as
        /// fixed. Descendants are recorded in handled, so a group already covered by an outer group
        /// is not walked again.
        /// </summary>
        private HF ComputeFixedNodes(Sk f, HF o) {
            Wq hierarchy = new Wq(f);
            Sa handled = oq.u();
            Sa result = oq.u();
            for (So nodes = f.Rt(); nodes.m; nodes.J())
            {
                SN node = nodes.w;
                result.V(node, o.V(node));
            }
            HF modeData = f.gJ(Q);
            for (So nodes = f.Rt(); nodes.m; nodes.J())
            {
                SN group = nodes.w;
                if (!hierarchy.G(group) || !this.IsFixedContents(group, modeData) || handled.V(group))
                {
                    continue;
                }
                SS descendants = hierarchy.K(group);
                for (So children = descendants.D(); children.m; children.J())
                {
                    SN child = children.w;
                    result.V(child, false);
                    handled.V(child, true);
                }
            }
            hierarchy.fR();
            return result;
        }
        /// <summary>
        /// In groupMode 2, every node passed in counts as fixed-contents. In other modes, the mode
        /// data must exist and yield the object a.
        /// </summary>
        internal bool IsFixedContents(SN f, HF o) {
            if (this.groupMode != 2) 
            {
                if (o == null)
                {
                    return false;
                }
                return (object)o.q(f) == a;
            }
            return true;
        }
        /// <summary>
        /// In groupMode 3, the map under HoS.i decides, and if that map is missing every node
        /// counts as fixed-bounds. In other modes, the node counts only when its mode data yields
        /// J.
        /// </summary>
        internal bool IsFixedBounds(SN f, HF o, Sk r) {
            if (groupMode == 3)
            {
                HF fixedBounds = r.gJ(HoS.i);
                if (fixedBounds == null) 
                {
                    return true;
                }
                return fixedBounds.V(f);
            }
            if (o == null) 
            {
                return false;
            }
            return (object)o.q(f) == J;
        }
        public override void FU(Sk f) {
            // Group data is prepared before labels enlarge the nodes and before the timer starts,
            // so this setup time is not counted against maximumDuration.
            PrepareGroupData(f);
            EnlargeForLabels(f);
            StartTimer();
            bool flat = Wq.tR(f);
            HF fixedData = f.gJ(brp);
            // The original brp data stays in fixedData and is put back near the end. With scope 0
            // it is removed for the whole run; otherwise, when the graph is not flat, it is
            // replaced by the map in which fixed-contents descendants are set to false.
            if (fixedData != null) 
            {
                if (scope == 0)
                {
                    f.oM(brp);
                }
                else if (!flat)
                {
                    f.Q(brp, this.ComputeFixedNodes(f, fixedData));
                }
            }
            HPC initialStage = this.CreateInitialStage();
            // The initial stage exists only when scope is 0, and it runs only on flat graphs or in
            // groupMode 1.
            if (initialStage != null && (flat || this.groupMode == 1))
            {
                jq(initialStage);
                initialStage.Ho(f);
                if (!flat)
                {
                    // The predicate is built after the brp data has been replaced, so it sees the
                    // reshaped map. The pass with a null core uses the fixed-node shape provider.
                    HF fixedNodes = new FixedNodePredicate(this, f);
                    new ry(null, new CenteredShapeProvider(new FixedNodeShapeProvider(P, fixedNodes))).Ho(f);
                }
            }
            // If earlier steps already took longer than maximumDuration, or ratio is at most 0.1,
            // the main stage is skipped and control goes straight to refinement.
            if (!this.TimeExceeded() && this.ratio > 0.1)
            {
                if (!this.NeedsComponentStage())
                {
                    HoW stage = CreateLayoutStage();
                    if (stage != null)
                    {
                        HF fixedNodes = new FixedNodePredicate(this, f);
                        this.x(stage, fixedNodes);
                        stage.Ho(f);
                    }
                }
                else
                {
                    HBZ componentStage = this.jc(f);
                    if (componentStage != null) 
                    {
                        // restriction.FU and restriction.FX bracket every use of the component
                        // stage below.
                        restriction.FU(componentStage, f);
                        componentStage.c(false);
                        HF marks = f.gJ(rj.Y);
                        if (marks != null)
                        {
                            for (SH edges = f.RC(); edges.m; edges.J())
                            {
                                if (marks.V(edges.s))
                                {
                                    aG.Q(f, edges.s);
                                }
                            }
                        }
                        // With fixed-contents groups on a graph that is not flat, the component
                        // stage is not run directly. ComponentStageProvider gives it to the nodes
                        // returned by hierarchy.u for hierarchy.l, and the grouping stage keeps
                        // the groups' current bounds through CurrentBoundsProvider.
                        if (this.groupMode == 2 && !Wq.tR(f))
                        {
                            Wq hierarchy = new Wq(f);
                            // The roots are copied into an oa before hierarchy.fR releases the
                            // hierarchy, so the provider does not depend on it afterwards.
                            oa roots = new oa(hierarchy.u(hierarchy.l));
                            hierarchy.fR();
                            rv grouping = new rv();
                            f.Q(rv.q, new ComponentStageProvider(roots, componentStage));
                            ry groupingStage = new ry(grouping);
                            groupingStage.b = new CurrentBoundsProvider();
                            groupingStage.Ho(f);
                        }
                        else
                        {
                            componentStage.Ho(f);
                        }
                        if (!flat)
                        {
                            HF fixedNodes = new FixedNodePredicate(this, f);
                            new ry(null, new CenteredShapeProvider(new FixedNodeShapeProvider(P, fixedNodes))).Ho(f);
                        }
                        this.restriction.FX(componentStage, f);
                    }
                }
            }
            if (!this.skipRefinement)
            {
                if (this.scope != 0)
                {
                    // While refinement runs, WN.E holds the negation of the current brp data; it
                    // is removed again once the branch ends.
                    HF currentFixed = f.gJ(brp);
                    if (currentFixed != null)
                    {
                        f.Q(WN.E, new NegatedPredicate(currentFixed));
                    }
                }
                if (flat)
                {
                    if (this.scope != 0) 
                    {
                        WN refinement = new WN();
                        refinement.R = false;
                        refinement.M = Mu.N;
                        refinement.s = this.minimalDistance;
                        refinement.l = false;
                        refinement.Ho(f);
                    }
                    else
                    {
                        // With deterministic set, the fixed seed 42 makes the overlap removal give
                        // the same result on every run.
                        WI random = this.deterministic ? new WI(42) : new WI();
                        HHu overlapRemoval = new HHu(random, this.minimalDistance);
                        overlapRemoval.Ho(f);
                    }
                }
                else
                {
                    WN refinement = new WN();
                    if (this.scope != 0)
                    {
                        refinement.R = false;
                    }
                    refinement.M = Mu.N;
                    refinement.s = this.minimalDistance;
                    refinement.l = false;
                    HF fixedNodes = new FixedNodePredicate(this, f);
                    new ry(refinement, new CenteredShapeProvider(new FixedNodeShapeProvider(P, fixedNodes))).Ho(f);
                }
                if (this.scope != 0)
                {
                    f.oM(WN.E);
                }
            }
            // Puts back the caller's brp data, undoing both the removal done for scope 0 and the
            // replacement by ComputeFixedNodes.
            if (fixedData != null)
            {
                f.Q(brp, fixedData);
            }
            // Cleanup runs in the reverse order of setup: group data first, then node sizes.
            this.CleanupGroupData(f);
            this.RestoreSizes(f);
        }
        /// <summary>
        /// Reads the mode data and the brp data once, when it is constructed, so it reflects
        /// whatever is stored under those keys at that moment. A node counts as fixed when it has
        /// fixed bounds or fixed contents. Otherwise, it counts as fixed when the brp data yields
        /// false for it; without brp data, it does not.
        /// </summary>
        internal sealed class FixedNodePredicate : oS {
            private HF modeData;
            private HF fixedData;
            private Sk graph;
            private readonly HHa owner;
            internal FixedNodePredicate(HHa f, Sk o) {
                owner = f;
                graph = o;
                modeData = o.gJ(Q);
                fixedData = o.gJ(brp);
            }
            public override bool V(object f) {
                SN node = (SN)f;
                if (owner.IsFixedBounds(node, modeData, graph) || owner.IsFixedContents(node, modeData))
                {
                    return true;
                }
                if (fixedData == null)
                {
                    return false;
                }
                return !fixedData.V(node);
            }
        }
        /// <summary>
        /// Removes the map that PrepareGroupData stored for the current mode, then resets the mode
        /// to 1 for the next run.
        /// </summary>
        private void CleanupGroupData(Sk f) {
            switch (this.groupMode) {
                case 2:
                    f.oM(HoW.buf);
                    break;
                case 3:
                    f.oM(HoS.i);
                    break;
                case 1:
                    break;
            }
            groupMode = 1;
        }
        /// <summary>
        /// Leaves the mode at 1 when there is no data at all or Wq.to rejects the graph. Fixed
        /// bounds take precedence: one J group and three fixed a groups give mode 3. Only J groups
        /// are stored under HoS.i in that case. The hierarchy is released in finally, even when an
        /// exception is thrown.
        /// </summary>
        private void PrepareGroupData(Sk f) {
            groupMode = 1;
            HF fixedData = f.gJ(brp);
            HF modeData = f.gJ(Q);
            if ((modeData == null && fixedData == null) || !Wq.to(f))
            {
                return;
            }
            Wq hierarchy = new Wq(f);
            try {
                int fixedContentsCount = 0;
                int fixedBoundsCount = 0;
                for (So nodes = f.Rt(); nodes.m; nodes.J())
                {
                    SN node = nodes.w;
                    if (!hierarchy.G(node))
                    {
                        continue;
                    }
                    // With scope 0 or no brp data, every group counts as fixed; otherwise the
                    // node's brp value decides.
                    bool isFixed = this.scope == 0 || fixedData == null || fixedData.V(node);
                    object mode = modeData != null ? modeData.q(node) : null;
                    if (mode == null)
                    {
                        mode = R;
                    }
                    // Only fixed groups count toward fixed contents, while fixed bounds are
                    // counted whatever the brp value.
                    if (mode == a && isFixed)
                    {
                        fixedContentsCount++;
                    }
                    if (mode == J)
                    {
                        fixedBoundsCount++;
                    }
                }
                if (fixedBoundsCount > 0)
                {
                    Sa fixedBounds = oq.u();
                    groupMode = 3;
                    for (So nodes = f.Rt(); nodes.m; nodes.J())
                    {
                        SN node = nodes.w;
                        // modeData is not null here: mode defaults to R when there is no mode
                        // data, so a J count above zero means the data exists. The same holds at
                        // the a check below.
                        if (hierarchy.G(node) && modeData.q(node) == J)
                        {
                            fixedBounds.V(node, true);
                        }
                    }
                    f.Q(HoS.i, fixedBounds);
                }
                else if (fixedContentsCount > 0)
                {
                    groupMode = 2;
                    Sa fixedContents = oq.u();
                    for (So nodes = f.Rt(); nodes.m; nodes.J())
                    {
                        SN node = nodes.w;
                        if (!hierarchy.G(node))
                        {
                            continue;
                        }
                        bool isFixed = this.scope == 0 || fixedData == null || fixedData.V(node);
                        if (isFixed && modeData.q(node) == a)
                        {
                            fixedContents.V(node, true);
                        }
                    }
                    f.Q(HoW.buf, fixedContents);
                }
            }
            finally {
                hierarchy.fR();
            }
        }
        /// <summary>
        /// Any restriction other than Hol.A forces the component path. Otherwise, mode 3 uses it,
        /// mode 2 does not, and mode 1 follows componentLayoutEnabled.
        /// </summary>
        private bool NeedsComponentStage() {
            bool f = !((object)this.restriction == (object)Hol.A);
            if (f)
            {
                return true;
            }
            if (this.groupMode == 3)
            {
                return true;
            }
            if (this.groupMode == 2)
            {
                return false;
            }
            return componentLayoutEnabled;
        }
        /// <summary>
        /// Builds an HHN around an HHq whose distance is nodeDistance.
        /// </summary>
        private HHN CreateStage() {
            HHq f = new HHq();
            f.a(true);
            f.a(nodeDistance);
            HHN o = new HHN(f, HHN.F, 0, 50);
            o.a(HHN.F);
            o.b(0);
            return o;
        }
        private void StartTimer() {
            this.startTime = SC.Q();
        }
        /// <summary>
        /// The check is strictly greater, so a run that takes exactly maximumDuration still counts
        /// as in time.
        /// </summary>
        private bool TimeExceeded() {
            return (SC.Q() - this.startTime > this.maximumDuration);
        }
        public virtual double G {
            get {
                return this.ratio;
            }
            set {
                if (value < 0 || value > 1)
                {
                    throw new System.ArgumentException("Ratio must lie within [0,1]");
                }
                this.ratio = value;
            }
        }
        public virtual long b {
            get {
                return this.maximumDuration;
            }
            set {
                if (value < 0)
                {
                    // Zero is accepted; the main stage is then skipped once any time at all has
                    // passed.
                    throw new System.ArgumentException("Maximum duration must be non-negative.");
                }
                this.maximumDuration = value;
            }
        }
        public virtual HPq Scope {
            get {
                return (HPq)this.scope;
            }
            set {
                this.scope = (sbyte)value;
            }
        }
        public virtual double p {
            get {
                return compactness;
            }
            set {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentException("Compactness must lie within [0,1]");
                }
                compactness = value;
            }
        }
        public virtual double PreferredLength {
            get {
                return this.preferredLength;
            }
            set {
                this.preferredLength = value;
            }
        }
        public virtual double U {
            get {
                return nodeDistance;
            }
            set {
                nodeDistance = value;
            }
        }
        public virtual bool TertiaryOption {
            get {
                return tertiaryOption;
            }
            set {
                tertiaryOption = value;
            }
        }
        public virtual bool F {
            get {
                return deterministic;
            }
            set {
                deterministic = value;
            }
        }
        public virtual double A {
            get {
                return this.minimalDistance;
            }
            set {
                this.minimalDistance = value;
            }
        }
        public virtual bool v {
            get {
                return this.skipRefinement;
            }
            set {
                skipRefinement = value;
            }
        }
        public virtual Hol Restriction {
            get {
                return restriction;
            }
            set {
                restriction = value;
            }
        }
        /// <summary>
        /// Returns null unless scope is 0, and passes the deterministic flag on to the stage.
        /// </summary>
        private HPC CreateInitialStage() {
            if (this.scope != 0)
            {
                return null;
            }
            HPC f = new HPC();
            f.Q = this.deterministic;
            return f;
        }
        private HoW CreateLayoutStage() {
            return new HoW();
        }
        /// <summary>
        /// Apply prepares the graph for a component run, and Restore undoes that. Apply computes
        /// components while the descendants of top-level groups are hidden, adds one dummy node per
        /// component, and makes each selected node that belongs to a component a child of that
        /// component's dummy. The changed data is registered through an oG.nR, and Restore removes
        /// the dummy nodes and that registration.
        /// </summary>
        internal sealed class ComponentGrouper {
            private Sk graph;
            private oG.nR keys;
            private SN[] dummyNodes;
            private readonly HHa owner;
            public ComponentGrouper(HHa f, Sk o) {
                owner = f;
                keys = null;
                dummyNodes = null;
                graph = o;
            }
            public void Apply(Sa f) {
                SS selected = new SS();
                SS groups = new SS();
                Sa groupFlags = oq.u();
                Sa componentIds = oq.u();
                Sa parents = oq.u();
                Wq hierarchy = new Wq(graph);
                for (So nodes = graph.Rt(); nodes.m; nodes.J())
                {
                    SN node = nodes.w;
                    // Every node starts at -1. Hidden descendants receive no component, so they
                    // keep -1 and keep the parent recorded below.
                    componentIds.y(node, -1);
                    if (f == null || f.V(node))
                    {
                        selected.Add(node);
                    }
                    groupFlags.V(node, hierarchy.G(node));
                    parents.q(node, hierarchy.B(node));
                    // Only groups whose parent is the hierarchy's l node are collected as
                    // top-level groups.
                    if (hierarchy.G(node) && (object)hierarchy.B(node) == (object)hierarchy.l)
                    {
                        groups.Add(node);
                    }
                }
                SW tempEdges = new SW();
                for (So groupCursor = groups.D(); groupCursor.m; groupCursor.J())
                {
                    SN group = groupCursor.w;
                    for (SH edges = hierarchy.tt(group).u(); edges.m; edges.J())
                    {
                        HZ edge = edges.s;
                        // For each edge that hierarchy.tt reports for a group, an edge whose L end
                        // is not the group gets a temporary edge from its j end to the group.
                        if ((object)edge.L != (object)group)
                        {
                            tempEdges.Add(graph.X(edge.j, group));
                        }
                    }
                }
                hierarchy.fR();
                // A new hierarchy is built after the first one is released, so it already includes
                // the temporary edges added above.
                Wq groupHierarchy = new Wq(graph);
                for (So groupCursor = groups.D(); groupCursor.m; groupCursor.J())
                {
                    SN group = groupCursor.w;
                    for (SH edges = groupHierarchy.tn(group).u(); edges.m; edges.J())
                    {
                        HZ edge = edges.s;
                        if ((object)edge.j != (object)group)
                        {
                            tempEdges.Add(graph.X(group, edge.L));
                        }
                    }
                }
                @or hider = new @or(graph);
                for (So groupCursor = groups.D(); groupCursor.m; groupCursor.J())
                {
                    hider.Hq(groupHierarchy.K(groupCursor.w));
                }
                groupHierarchy.fR();
                // Descendants are hidden only while GC.j runs; jX shows them again before the
                // temporary edges are removed.
                hider.ji();
                int componentCount = GC.j(graph, componentIds, owner.quality, 0, int.MaxValue, false);
                hider.jX();
                for (SH edges = tempEdges.u(); edges.m; edges.J())
                {
                    graph.Q(edges.s);
                }
                // One dummy node per component, sized 1 by 1, flagged as a group and marked true
                // in f.
                dummyNodes = new SN[componentCount];
                keys = new oG.nR(graph);
                for (int index = 0; index < dummyNodes.Length; index++)
                {
                    dummyNodes[index] = graph.i();
                    graph.n(dummyNodes[index], 1, 1);
                    groupFlags.V(dummyNodes[index], true);
                    f.V(dummyNodes[index], true);
                }
                keys.O(NH.h, groupFlags);
                for (So cursor = selected.D(); cursor.m; cursor.J())
                {
                    SN node = cursor.w;
                    int component = componentIds.y(node);
                    if (component >= 0)
                    {
                        parents.q(node, dummyNodes[component]);
                    }
                }
                keys.O(NH.R, parents);
                keys.O(NH.l, new IdentityProvider());
                keys.O(HHa.brp, f);
            }
            private sealed class IdentityProvider : oS {
                public IdentityProvider() {
                }
                public override object q(object f) {
                    return f;
                }
            }
            public void Restore() {
                if (this.dummyNodes != null)
                {
                    for (int index = 0; index < this.dummyNodes.Length; index++)
                    {
                        this.graph.f(this.dummyNodes[index]);
                    }
                }
                if (this.keys != null)
                {
                    this.keys.G();
                }
            }
        }
        /// <summary>
        /// Returns true for HZ edges whose j end is not marked in the excluded map, and false for
        /// any object that is not an HZ.
        /// </summary>
        private sealed class EdgeSourceFilter : oS {
            private readonly Sa excluded;
            public EdgeSourceFilter(Sa f) {
                excluded = f;
            }
            public override bool V(object f) {
                if (f is HZ)
                {
                    HZ o = (HZ)f;
                    return !excluded.V(o.j);
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the component stage for nodes in roots and null for all other nodes.
        /// </summary>
        private sealed class ComponentStageProvider : oS {
            private readonly oa roots;
            private readonly HBZ stage;
            public ComponentStageProvider(oa f, HBZ o) {
                roots = f;
                stage = o;
            }
            public override object q(object f) {
                if (roots.Contains(f))
                {
                    return stage;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the node's current bounds from f.gk as the shape, so the grouping stage keeps
        /// each group where it is.
        /// </summary>
        private sealed class CurrentBoundsProvider : vy {
            public CurrentBoundsProvider() {
            }
            public Hl c(Sk f, SN o, SS r) {
                oX bounds = f.gk(o);
                return new Hl.Xl(bounds.G, bounds.j, bounds.P, bounds.V);
            }
        }
        private sealed class NegatedPredicate : oS {
            private readonly HF inner;
            public NegatedPredicate(HF f) {
                inner = f;
            }
            public override bool V(object f) {
                return !inner.V(f);
            }
        }
        /// <summary>
        /// For each node that the brp data maps to false, calls d(1) on o.vg(node); it does nothing
        /// when there is no brp data.
        /// </summary>
        private sealed class NonFixedNodeHandler : HBd {
            public NonFixedNodeHandler() {
            }
            public void oe(HBX f, HBe o) {
                Sk graph = o.@do();
                HF fixedData = graph.gJ(brp);
                if (fixedData != null)
                {
                    for (So nodes = graph.Rt(); nodes.m; nodes.J())
                    {
                        SN node = nodes.w;
                        if (!fixedData.V(node))
                        {
                            o.vg(node).d(1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Nodes that are not fixed get the inner provider's shape. When r.g is set, a fixed node
        /// keeps its current bounds from f.gU; if their width or height is 0, they first take the
        /// inner shape's size. Otherwise, the inner result is combined edge by edge with the
        /// current bounds through HHM.d.
        /// </summary>
        internal sealed class FixedNodeShapeProvider : vy {
            private readonly vy inner;
            private HF fixedNodes;
            private object dataKey;
            public FixedNodeShapeProvider(vy f, HF o) {
                fixedNodes = null;
                dataKey = null;
                fixedNodes = o;
                inner = f;
            }
            public Hl c(Sk f, SN o, SS r) {
                // When dataKey is set, the predicate is read again from the graph on every call
                // instead of using the one given to the constructor.
                if (dataKey != null)
                {
                    fixedNodes = f.gJ(dataKey);
                }
                if (fixedNodes == null || !fixedNodes.V(o))
                {
                    return inner.c(f, o, r);
                }
                if (r.g)
                {
                    oX bounds = f.gU(o);
                    if (bounds.P == 0 || bounds.V == 0)
                    {
                        Hl shape = inner.c(f, o, r);
                        bounds.l(shape.R, shape.S);
                    }
                    return new Hl.Xl(bounds.G, bounds.j, bounds.P, bounds.V);
                }
                Hl result = inner.c(f, o, r);
                oX current = f.gU(o);
                double minX = HHM.d(result.i, current.G, 716, 701);
                double minY = HHM.d(result.Q, current.j, 520, 633);
                double maxX = HHM.d(result.j, current.G + current.P, 611, 529);
                double maxY = HHM.d(result.w, current.j + current.V, 855, 805);
                result.P(minX, minY, maxX - minX, maxY - minY);
                return result;
            }
        }
    }
}
