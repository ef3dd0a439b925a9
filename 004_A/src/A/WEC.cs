/*
 * Groups the graph's nodes into ordered slices, then answers which vertical band between
 * neighbouring slices a single node's bend may use. S(graph, bendLevels) hides some nodes and
 * edges. A TNE sequencer builds the slices and an NRE assigner fills them, both working through
 * the GEC container and per-node UEC realizers. The tops, bottoms, centers and heights of every
 * slice are then read into arrays. S(node) and S(node, graph, filter) read those arrays and the
 * node-to-slice map, so they give meaningful results only after S(graph, bendLevels) has run. GEC
 * renumbers slice indices lazily, and OEC keeps each realizer's container and position in step
 * with its node list.
 */
using A.B.A;
using A.B.A.A.A;
using A.B.A.A.A.A;
using A.B.A.B.A;
using A.B.F;
using A.B.H;
using A.B.I;
using A.B.J;
using A.B.L;
using Y;
using YG;

namespace A{
/// This class is responsible for the creation of slices and the assignment of the generalized bends to these slices.
internal class WEC{
    /// strangely the algorithm needs quite a lot more space than for the standard bends...
    private const double ExtraSpace=100;

    /// Helper map to map nodes to integer 
    private IEE sliceIndices;
    /// Top edges for each bend level 
    private double[] tops;
    /// Bottom edges for each bend level
    private double[] bottoms;
    /// Center y-coordinate for each bend level 
    private double[] centers;
    /// has corresp. bend levels 
    private bool[] hasSlices;
    /// height sum for each bend level
    private double[] heights;
    /// Y distance to keep from nodes.
    private double distance;

    /// Creates new instance with the y distance that should be kept between nodes and bend levels.
    internal WEC(double distance){
        this.distance=distance;
    }

    /// Performs the task of the Slicing Bend Manager: Create slices and assign the given bend levels appropriately.
    /// Note that we cannot enlarge any nodes here, since we cannot know for sure whether there really is a node
    /// connected to a node port later on. For this, again we could require fixed ports as input.
    public virtual void S(FZE graph,OIC bendLevels){
        // Every node starts with slice index -1, so a node that no slice picks up keeps -1 and
        // later makes S(node, graph, filter) return null.
        this.sliceIndices=TJC.L();
        JY bounds=graph.DC();
        IEE nodeRealizers=TJC.L();
        XBE edgeRealizers=TJC.R();
        // Both maps reach the sequencer and the assigner through this YEC, and the same instance
        // backs the realizer lookups of the slice container built next.
        GVE realizers=new WEC.YEC(nodeRealizers,edgeRealizers);
        REE nodeCursor=graph.IS();
        while (nodeCursor.O) {
            KSE node=nodeCursor.RE;
            this.sliceIndices.G(nodeCursor.RE,- 1);
            // A null orientation makes UEC fall back to DVE.UKE.S.
            HVE realizer=new WEC.UEC(null,null,null);
            nodeRealizers.H(node,realizer);
            nodeCursor.G();
        }

        WVE slices=new WEC.GEC(realizers);
        OBE nodeMarks=graph.RE(TOC.DR);
        KDC hider=new KDC(graph);
        VSE shownNodes=new VSE();
        REE hideCursor=graph.IS();
        // Nodes for which bendLevels.D is true stay hidden for both sequencing and assignment.
        // Nodes marked in nodeMarks are hidden too but remembered in shownNodes, so they can be
        // shown again before assignment.
        while (hideCursor.O) {
            KSE node=hideCursor.RE;
            if (bendLevels.D(node)){
                hider.J(node);
            } else if (nodeMarks.M(node)){
                shownNodes.M(node);
                hider.J(node);
            }
            hideCursor.G();
        }

        // Edges with BE set are hidden before sequencing, so the sequencer sees only the rest.
        YBE edgeCursor=graph.ZS();
        while (edgeCursor.O) {
            ABE edge=edgeCursor.PE;
            if (edge.BE){
                hider.J(edge);
            }
            edgeCursor.G();
        }

        TNE sequencer=new TNE();
        sequencer.TZ=30;
        sequencer.AZ(graph,slices,realizers);
        // Shows the marked nodes again after sequencing, so the assigner below sees them although
        // the sequencer did not.
        hider.M(shownNodes,true);

        // Before assignment, edges with BE set are hidden, and so is every unmarked edge when
        // edgeMarks exists. Without edgeMarks only the BE test applies.
        OBE edgeMarks=graph.RE(TOC.JR);
        YBE remainingEdges=graph.ZS();
        while (remainingEdges.O) {
            ABE edge=remainingEdges.PE;
            if (edge.BE || (edgeMarks != null && !edgeMarks.M(edge))){
                hider.J(edge);
            }
            remainingEdges.G();
        }

        // nodeMarks is registered under DVE.QC just for the assigner call and removed right after,
        // so the key is not left on the graph.
        graph.LC(DVE.QC,nodeMarks);
        NRE assigner=new NRE(new VTE());
        assigner.AZ(graph,slices,realizers);
        graph.TC(DVE.QC);

        // The arrays hold one entry per slice and are sized after assignment, when the slice count
        // is known.
        tops=new double[slices.V()];
        bottoms=new double[slices.V()];
        heights=new double[slices.V()];
        centers=new double[slices.V()];
        hasSlices=new bool[slices.V()];
        for (int i=0; i < slices.V(); i++) {
            XVE slice=slices.R(i);
            // Top starts at bounds.PE and bottom at bounds.CE, the opposite ends of the graph
            // bounds, so the first Min and Max below replace them with the node's own extent.
            tops[i]=bounds.PE;
            bottoms[i]=bounds.CE;
            int count=0;
            REE sliceNodes=slice.Q.OS();
            while (sliceNodes.O) {
                KSE node=sliceNodes.RE;
                // Every node, marked or not, gets its slice index and raises the slice height to
                // at least its own height.
                heights[i]=System.Math.Max(heights[i],graph.CN(node));
                this.sliceIndices.G(node,i);
                // Marked nodes stop here and add nothing to center, top or bottom. For example,
                // unmarked nodes with OC 100 and 140 give center 120 whatever marked nodes share
                // the slice.
                if (nodeMarks.M(node)){
                    sliceNodes.G();
                    continue;
                }
                count++;
                centers[i]+=graph.OC(node);
                tops[i]=System.Math.Min(tops[i],graph.BN(node));
                bottoms[i]=System.Math.Max(bottoms[i],graph.BN(node) + graph.CN(node));
                heights[i]=System.Math.Max(heights[i],bottoms[i] - tops[i]);
                sliceNodes.G();
                continue;
            }

            // A slice holding only marked nodes keeps hasSlices false and is skipped as a
            // neighbour in S(node, graph, filter).
            if (count > 0){
                hasSlices[i]=true;
                centers[i]/=count;
            }
        }

        hider.Q();
    }
    /// Returns the slice with which the NodeRealizer of node v is associated
    public virtual int S(KSE node){
        // Gives -1 for nodes that no slice took in S(graph, bendLevels).
        return this.sliceIndices.J(node);
    }
    /// Returns the area of the slice in which the given node has its bend.
    public virtual AY S(KSE node,FZE graph,IEE filter){
        int index=this.sliceIndices.J(node);
        if (index >= 0){
            // The filter, cast to OBE, limits which nodes form the fallback bounds used when no
            // usable slice lies above or below.
            JY bounds=this.CalculateBounds(graph,node,(OBE)filter);
            double top=bounds.CE;
            double topCenter=bounds.CE;
            int previous=index - 1;
            // Walks back to the nearest slice with unmarked nodes. If there is none, the top stays
            // at bounds.CE.
            while (previous >= 0){
                if (!hasSlices[previous]){
                    previous--;
                    continue;
                }
                // distance keeps the band clear of that slice, e.g. a bottom of 200 and distance
                // 10 give a top of 210.
                top=bottoms[previous] + distance;
                topCenter=centers[previous];
                break;
            }
            double bottom=bounds.PE;
            double bottomCenter=bounds.PE;
            int next=index + 1;
            // Same search downwards. Without a later usable slice the bottom stays at bounds.PE.
            while (next < hasSlices.Length) {
                if (!hasSlices[next]){
                    next++;
                    continue;
                }
                bottom=tops[next] - distance;
                bottomCenter=centers[next];
                break;
            }

            // First choice is the whole gap, e.g. top 210, bottom 290 and node height 50 give an
            // 80 high band starting at 210.
            if (bottom - top > graph.CN(node)){
                return new AY(bounds.O,top,bounds.W,bottom - top);
            }
            // Second choice, when the gap is too small, is the span between the two neighbour
            // centers, which ignores distance and slice extents.
            if (bottomCenter - topCenter > graph.CN(node)){
                return new AY(bounds.O,topCenter,bounds.W,bottomCenter - topCenter);
            }

            // Last choice centers a band of the node's height on the midpoint of the two centers.
            // For example, centers 100 and 120 with height 40 give shift 10, so the band runs from
            // 90 to 130 around 110.
            double shift=(topCenter - bottomCenter + graph.CN(node)) * 0.5;
            return new AY(bounds.O,topCenter - shift,bounds.W,graph.CN(node));
        }
        // Null means the node belongs to no slice.
        return null;
    }

    /// <summary>
    /// Returns the bounding box of the nodes the filter accepts, or of all nodes when it is null.
    /// The box grows on each side by distance, ExtraSpace and the given node's size in that
    /// direction.
    /// </summary>
    private JY CalculateBounds(FZE graph,KSE node,OBE filter){
        LY size=graph.NN(node);
        bool found=false;
        double minX=System.Double.MaxValue;
        double minY=System.Double.MaxValue;
        double maxX=System.Double.MinValue;
        double maxY=System.Double.MinValue;
        REE cursor=graph.IS();
        while (cursor.O){
            // With a filter, only nodes it marks are counted.
            if (filter != null){
                if (!filter.M(cursor.RE)){
                    cursor.G();
                    continue;
                }
            }
            FQE box=graph.JC(cursor.RE);
            minX=System.Math.Min(minX,box.R);
            minY=System.Math.Min(minY,box.K);
            maxX=System.Math.Max(maxX,box.R + box.F);
            maxY=System.Math.Max(maxY,box.K + box.V);
            found=true;
            cursor.G();
            continue;
        }

        if (found){
            // For example, nodes spanning x 0 to 100 with distance 10 and node width 20 give left
            // 0-10-20-100=-130 and width 100+2*(10+100+20)=360, so the box ends at 230.
            return new JY.DY(minX - distance - size.HE - ExtraSpace,minY - distance - size.UE - ExtraSpace,maxX - minX + 2d * (distance + ExtraSpace + size.HE),maxY - minY + 2d * (distance + ExtraSpace + size.UE));
        }

        // With no counted node the result is just the node's size at the origin.
        return new JY.DY(0,0,size.HE,size.UE);
    }

    /// General HVE implementation that can be used for the Slicing Bend Manager.
    private abstract class HEC:WEC.JEC{
        ///  The slice container that contains this slice. 
        internal XVE sliceContainer;
        /// integer to locate this slice within the given XVE
        internal int index;
        /// <summary>
        /// Set only in the constructor and returned by I, while protection can still change through
        /// AE.
        /// </summary>
        internal readonly RAE descriptor;
        /// stores the protection status
        internal KIE protection;
        /// Holds the node 
        internal KSE node;
        public abstract GRE SE{
            get;
        }

        /// constructs a new instance
        internal HEC(RAE descriptor,KIE protection){
            this.descriptor=descriptor;
            this.protection=protection;
        }
        /// Returns the orientation.
        public virtual DVE.UKE F{
            get{
                return DVE.UKE.S;
            }
        }
        public KIE V{
            get{
                return protection;
            }
        }
        public RAE I{
            get{
                return descriptor;
            }
        }
        /// <summary>
        /// This realizer supports none of the edge and node accessors that throw
        /// NotSupportedException below.
        /// </summary>
        public virtual ABE Z{
            get{
                throw new System.NotSupportedException();
            }
        }

        public virtual void S(ABE edge){
            throw new System.NotSupportedException();
        }
        public virtual KSE Q{
            get{
                throw new System.NotSupportedException();
            }
        }
        public virtual void S(KSE node){
            throw new System.NotSupportedException();
        }
        /// Returns the index of the slice container.
        public virtual int M{
            get{
                // Reads the container's index, which may trigger GEC renumbering. KE must have
                // been called first, or sliceContainer is null.
                return sliceContainer.Z;
            }
        }
        ///  Returns null. 
        public virtual KSE D{
            get{
                return null;
            }
        }
        /// Returns the index of this bend.
        public virtual int J{
            get{
                return index;
            }
        }
        /// Sets the slice container for this slice.
        public virtual void KE(XVE container){
            this.sliceContainer=container;
        }
        /// Sets the index of this bend.
        public virtual void FE(int index){
            this.index=index;
        }
        public virtual WVE H{
            get{
                return null;
            }
        }
        public virtual object U{
            get{
                return null;
            }
        }
        public virtual KSE O{
            get{
                return node;
            }
        }
        public virtual void VE(KSE node){
            this.node=node;
        }
        ///  Returns null. 
        public virtual QEE G{
            get{
                return null;
            }
        }
        public virtual QEE IE(ABE edge){
            throw new System.NotSupportedException();
        }
        public virtual void ZE(QEE cell){
            throw new System.NotSupportedException();
        }
        ///  Returns 0. 
        public virtual int W(){
            return 0;
        }
        ///  Returns null. 
        public virtual QU BE(int side){
            return null;
        }
        public virtual QU EE(int side,FQE box){
            throw new System.NotSupportedException();
        }
        /// Sets the protection status.
        public virtual void AE(KIE protection){
            this.protection=protection;
        }
    }

    /// <summary>
    /// Node realizer created for every node in S(graph, bendLevels). It adds to HEC an edge cell
    /// list and four cached side objects, both created lazily.
    /// </summary>
    private class UEC:WEC.HEC,WEC.JEC{
        internal MBE edges;
        internal QU[] sides;
        internal readonly DVE.UKE orientation;
        internal UEC(RAE descriptor,KIE protection,DVE.UKE orientation):base(descriptor,protection){
            if (orientation == null){
                orientation=DVE.UKE.S;
            }
            this.orientation=orientation;
        }
        public override DVE.UKE F{
            get{
                return this.orientation;
            }
        }
        public override GRE SE{
            get{
                return GRE.S;
            }
        }
        public override QEE G{
            get{
                if (edges == null){
                    return null;
                }
                return edges.LE;
            }
        }

        /// <summary>
        /// Creates the list on first use and returns the cell the edge received, which ZE needs
        /// later to remove it.
        /// </summary>
        public override QEE IE(ABE edge){
            if (this.edges == null){
                this.edges=new MBE();
            }
            return this.edges.I(edge);
        }

        /// <summary>
        /// Requires an earlier IE call, since the list exists only after one.
        /// </summary>
        public override void ZE(QEE cell){
            this.edges.ME(cell);
        }
        public override int W(){
            if (this.edges == null){
                return 0;
            }
            return this.edges.Count;
        }

        /// <summary>
        /// side indexes a four-element array, so values outside 0 to 3 throw.
        /// </summary>
        public override QU EE(int side,FQE box){
            if (this.sides == null){
                this.sides=new QU[4];
            }
            // The first call for a side fixes its QU from that box. Later calls return it and
            // ignore their box.
            if (this.sides[side] != null){
                return this.sides[side];
            }

            // Sides 0 and 2 pass box.F as the second argument, sides 1 and 3 pass box.V. Sides 1
            // and 2 pass the other dimension as the third argument, sides 0 and 3 pass 0.
            switch (side){
                case 0:
                    this.sides[side]=new QU(0,box.F,0);
                    break;
                case 1:
                    this.sides[side]=new QU(0,box.V,box.F);
                    break;
                case 2:
                    this.sides[side]=new QU(0,box.F,box.V);
                    break;
                case 3:
                    this.sides[side]=new QU(0,box.V,0);
                    break;
            }

            return this.sides[side];
        }

        /// <summary>
        /// Returns only what EE already created: null before any EE call or for a side not made
        /// yet.
        /// </summary>
        public override QU BE(int side){
            if (this.sides == null){
                return null;
            }
            return this.sides[side];
        }
    }

    /// <summary>
    /// Adapter exposing the two realizer maps through GVE, casting stored values to the realizer
    /// types.
    /// </summary>
    private sealed class YEC:GVE{
        internal IEE nodeRealizers;
        internal XBE edgeRealizers;
        public YEC(IEE nodeRealizers,XBE edgeRealizers){
            this.nodeRealizers=nodeRealizers;
            this.edgeRealizers=edgeRealizers;
        }
        /// Returns the realizer of the given edge.
        public UVE L(ABE edge){
            return (UVE)this.edgeRealizers.Q(edge);
        }

        /// Returns the realizer of the given node.
        public HVE T(KSE node){
            return (HVE)this.nodeRealizers.Q(node);
        }
    }

    /// <summary>
    /// Slice container with lazily fixed indices. Inserts and removals that shift later slices only
    /// set dirty, and OEC.Z renumbers on the next read.
    /// </summary>
    private sealed class GEC:WVE{
        internal readonly DBE slices;
        internal readonly GVE realizers;
        internal bool dirty;
        internal GEC(GVE realizers){
            this.slices=new IES();
            this.realizers=realizers;
        }
        /// Creates a new, empty instance that uses the same realizers.
        public WVE T(){
            return new WEC.GEC(this.realizers);
        }
        /// Returns the slice with the given index.
        public XVE R(int index){
            return (XVE)slices.NS(index);
        }

        /// <summary>
        /// An index below the count inserts and shifts later slices, so the list becomes dirty.
        /// </summary>
        public XVE K(ORE orientation,int index){
            if (slices.Count > index){
                XVE inserted=new WEC.GEC.OEC(this,(sbyte)orientation,index);
                slices.M(index,inserted);
                this.dirty=true;
                return inserted;
            }
            // An index equal to the count appends without setting dirty, since no other slice
            // moves. Any other index throws.
            if (slices.Count != index){
                throw new System.IndexOutOfRangeException();
            }
            XVE added=new WEC.GEC.OEC(this,(sbyte)orientation,index);
            slices.M(added);
            return added;
        }

        public void F(int index){
            // Removing the last slice moves no other, so dirty is set only for earlier indices.
            if (index < slices.Count - 1){
                this.dirty=true;
            }
            WEC.GEC.OEC removed=(WEC.GEC.OEC)slices.CS(index);
            // -1 marks the slice as removed, so its own F refuses a second removal.
            removed.index=- 1;
        }

        public int V(){
            return slices.Count;
        }

        /// <summary>
        /// For example, after slice 1 of 0, 1, 2 is removed, the former slice 2 is relabelled 1
        /// here.
        /// </summary>
        internal void UpdateIndices(){
            if (dirty){
                for (int i=0; i < slices.Count; i++){
                    WEC.GEC.OEC slice=(WEC.GEC.OEC)slices.NS(i);
                    slice.index=i;
                }
                this.dirty=false;
            }
        }

        /// <summary>
        /// One slice: its node list, edge list and orientation, plus the owner used to keep
        /// realizers and indices in step.
        /// </summary>
        internal sealed class OEC:XVE{
            internal int index;
            internal VSE nodes;
            internal sbyte orientation;
            internal UBE edges;
            private readonly WEC.GEC owner;
            public OEC(WEC.GEC owner,sbyte orientation,int index){
                this.owner=owner;
                this.nodes=new VSE();
                this.edges=new UBE();
                this.index=index;
                this.orientation=orientation;
            }
            public void F(){
                if (index < 0){
                    throw new System.InvalidOperationException();
                }
                owner.F(this.Z);
            }
            /// <summary>
            /// The realizer receives this slice and the node count before the add, so the first
            /// node gets position 0.
            /// </summary>
            public void I(KSE node){
                WEC.JEC realizer=(WEC.JEC)owner.realizers.T(node);
                realizer.KE(this);
                realizer.FE(this.nodes.Count);
                nodes.M(node);
            }

            public int Z{
                get{
                    // Reading the index first brings all indices up to date, so a stale value is
                    // never returned.
                    if (owner.dirty){
                        owner.UpdateIndices();
                    }
                    return index;
                }
            }

            public ACE V{
                get{
                    return null;
                }
                set{
                }
            }
            public VSE Q{
                get{
                    return this.nodes;
                }
            }

            public ORE M{
                get{
                    return (ORE)orientation;
                }
            }

            /// <summary>
            /// Overwrites the node cells in place with order's nodes, which must have the same
            /// count, and renumbers each realizer from 0 as it goes.
            /// </summary>
            public void D(MBE order){
                if (order.Count != nodes.Count){
                    throw new System.ArgumentException();
                }
                QEE source=order.LE;
                QEE target=nodes.LE;
                int position=0;
                while (source != null){
                    KSE node=(KSE)source.K;
                    target.K=node;
                    WEC.JEC realizer=(WEC.JEC)owner.realizers.T(node);
                    realizer.FE(position);
                    position++;
                    source=source.T();
                    target=target.T();
                }
            }
            public void F(KSE node){
                // Removes the node's cell and renumbers the remaining nodes' realizers from 0,
                // with position advancing only for kept nodes.
                int position=0;
                QEE cell=this.nodes.LE;
                while (cell != null){
                    KSE current=(KSE)cell.K;
                    if (current == node){
                        nodes.ME(cell);
                    } else{
                        WEC.JEC realizer=(WEC.JEC)owner.realizers.T(current);
                        realizer.FE(position);
                        position++;
                    }
                    cell=cell.T();
                }
            }

            public MBE J{
                get{
                    return edges;
                }
            }
            public void H(ABE edge){
                edges.M(edge);
            }
        }
    }

    /// <summary>
    /// Setters the slice container calls on node realizers, beyond what HVE offers.
    /// </summary>
    private interface JEC:HVE{
        void KE(XVE S);
        void FE(int S);
        void VE(KSE S);
        void AE(KIE S);
        QEE IE(ABE S);
        void ZE(QEE S);
    }
}
}
