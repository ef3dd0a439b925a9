using A.B.A.A.A;
using A.B.A.B.A;
using A.B.F;
using A.B.H;
using A.B.I;
using A.B.L;
using Y;
using YG;

namespace A{
/// This handler class takes care of final corrections on the bend positions that
/// might be necessary because of ports and since port connections and orthogonality
/// are enforced.
internal class DEC{
    /// The distance between an occupied slice and the slot to the left or the right
    /// that has a preferred bend in it.
    private const double PreferredBendDistance=30;

    /// Distance that is kept between a slice and the nodes or ports next to it.
    private double spacing;
    
    /// Creates a new instance of this class with the default values.
    public DEC(){
        this.spacing=30;
    }

    /// Sets the distance between a temporary label sequence that is inserted at a slice and labels that
    /// are already assigned to this slice. This essentially adds additional space to the slice sizes.
    public virtual void S(double distance){
       this.spacing=distance;
    }
    /// Returns the distance between a temporary label sequence that is inserted at a slice and labels that
    /// are already assigned to this slice. This essentially adds additional space to the slice sizes.
    /// The default value is 30.
    public virtual double S(){
       return this.spacing;
    }
    /// Creates the slices.
    /// While creating the slices, this method also considers node ports and label positions.
    public virtual QAC S(FZE graph, VSE nodes, VSE sliceNodes, IEE markedNodes, IVC edgeLookup, RY location, bool createSlices, IEE specialNodes, IEE nodeSizes){
        UBE edges=(UBE)edgeLookup.M(nodes);
        
        // The slice is always computed, even when only a single line is returned, because that
        // line takes its y from the slice position.
        DEC.MEC slice=this.CalculateSlice(graph,nodes,markedNodes,edges,location,specialNodes,nodeSizes);
        
        QAC result;
        if (!createSlices){
            result=new XAC(ZEC.KEC.bmv);
            HY bounds=graph.DC();
            double left=bounds.SE;
            double right=bounds.NE;
            // The line extends one full graph width beyond each side of the graph bounds, so it
            // spans three widths in total, e.g. bounds 100..300 give a line from -100 to 500.
            ZEC.KEC line=new ZEC.KEC(new RY(left - (right - left),slice.S().R),new RY(right + (right - left),slice.S().R),0);
            result.M(line);
        } else{
            // With createSlices set, the full slice set is built from the slice nodes and the
            // computed slice, with the current spacing as the gap.
            result=BSC.S(graph,sliceNodes,nodes,slice,location,true,this.spacing);
        }
        return result;
    }

    /// Corrects the positions of the slices.
    /// With enabled port assignments we can have cases in which the bend position of a slice is in conflict with the
    /// ports left and right of it. In these cases we must:
    ///  (1) correct the position slightly.
    ///  (2) maintain that there is exactly one position in that area that is not occupied by bends or ports.
    private DEC.MEC CalculateSlice(FZE graph,VSE nodes,IEE markedNodes,UBE edges,RY location,IEE specialNodes,IEE nodeSizes){
        HY bounds=graph.DC();
        double left=bounds.SE;
        double right=bounds.NE;
        double top=bounds.CE;
        double bottom=bounds.PE;
        double height=bottom - top;
        JY nodeBounds=EJE.PE(graph, nodes.OS());
        double nodeTop=nodeBounds.CE;
        OBE edgeMarks=graph.RE(TOC.JR);
        // change vertical slice positions if necessary
        if (specialNodes.M(nodes.GS())){
            OIC helper=new OIC(graph);
            KSE node=nodes.GS();
            UBE upperEdges=helper.U(node) ?? new UBE();
            UBE lowerEdges=helper.O(node) ?? new UBE();
            // When neither side has edges, each list is filled from the node's own cursors so that
            // the limit scans below still have edges to read.
            if (upperEdges.Count == 0 && lowerEdges.Count == 0){
                // no edges above or below
                upperEdges.D((JU)node.DE());
                lowerEdges.D((JU)node.JE());
            }
            double upperLimit=top;
            bool hasUpper=false;
            YBE upperCursor=upperEdges.DS();
            while (upperCursor.O){
                ABE edge=upperCursor.PE;
                if (edgeMarks != null && edgeMarks.M(edge)){
                    // Upper edges are read at their source end; the largest source y among marked
                    // edges is the nearest slice above the node.
                    if (graph.OC(edge.O) > upperLimit){ //  <- check if we found the slice above the node
                        upperLimit=graph.OC(edge.O);
                        hasUpper=true;
                    }
                }
                upperCursor.G();
            }
            double lowerLimit=bottom;
            bool hasLower=false;
            YBE lowerCursor=lowerEdges.DS();
            while (lowerCursor.O){
                ABE edge=lowerCursor.PE;
                if (edgeMarks != null && edgeMarks.M(edge)){
                    // Lower edges are read at their target end; the smallest target y among marked
                    // edges is the nearest slice below the node.
                    if (graph.OC(edge.G) < lowerLimit){ //  <- check if we found the slice below the node
                        lowerLimit=graph.OC(edge.G);
                        hasLower=true;
                    }
                }
                lowerCursor.G();
            }
            double requiredHeight=0;
            LY nodeSize=(LY)nodeSizes.Q(node);
            double nodeHeight=nodeSize.UE;
            // Only when slices lie on both sides does the gap between them set the height;
            // otherwise the stored node height is kept.
            if (hasUpper && hasLower){
                requiredHeight=lowerLimit - upperLimit;
            }else{
                requiredHeight=nodeHeight;
            }
            // The node can grow here but never shrink, since the new height is at least the old
            // one.
            double newHeight=System.Math.Max(nodeHeight,requiredHeight);
            LY newSize=new LY(nodeSize.HE,newHeight);
            // The enlarged size is written to both the size map and the graph so the two stay in
            // step.
            nodeSizes.H(node,newSize);
            graph.TN(node,newSize);
            double position=0;
            OBE insetsProvider=graph.RE(GIC.T);
            MY insets=MAC.S(insetsProvider.Q(node));
            if (hasUpper && hasLower){
                // This is the midpoint between the limits, e.g.
                // limits 100 and 300 give 200.
                position=upperLimit + (lowerLimit - upperLimit) / 2;
            }else if (hasUpper){
                // With only an upper slice, the center sits half the new height plus spacing plus
                // the node's upper inset below that slice.
                position=upperLimit + newSize.UE / 2 + this.spacing + insets.S;
            }else if (hasLower){
                // With only a lower slice, the center sits half the new height plus spacing plus
                // the node's lower inset above that slice.
                position=lowerLimit - newSize.UE / 2 - this.spacing - insets.L;
            }
            // This runs only after both edge lists have been read.
            helper.W();
            // The x range is three graph widths starting one width left of the bounds, which
            // matches the line built in S.
            DEC.MEC slice=new DEC.MEC(left - (right - left),position - newHeight / 2,(right - left) * 3,newHeight,new RY(location.T,position));
            return slice;
        } else{
            IEE offsets=graph.XS();
            REE nodeCursor=nodes.OS();
            while (nodeCursor.O){
                KSE current=nodeCursor.RE;
                // Each node's offset is its y distance from the top of the combined node bounds;
                // constraints below subtract it to work in one shared frame.
                double offset=graph.EN(current).R - nodeTop;
                offsets.O(current,offset);
                nodeCursor.G();
            }

            // The array has one slot per edge and stays null for unmarked edges, so the loops
            // below must skip null entries.
            DEC.QEC[] constraints=new DEC.QEC[edges.Count];
            int index=0;
            YBE edgeCursor=edges.DS();
            while (edgeCursor.O) {
                ABE edge=edgeCursor.PE;
                if (edgeMarks == null || edgeMarks.M(edge)) {
                    if (markedNodes.M(edge.O)) {
                        // Type 0 is a lower bound, set when the source is marked: below the
                        // source's center plus half its height plus spacing.
                        double value=graph.OC(edge.O) + graph.CN(edge.O) / 2 + this.spacing - offsets.D(edge.G);
                        constraints[index]=new DEC.QEC(value,(sbyte)0);
                    }
                    if (markedNodes.M(edge.G)) {
                        double sourceHeight=graph.CN(edge.O);
                        // Type 1 is an upper bound, set when the target is marked. If both ends
                        // are marked, this overwrites the type 0 constraint in the same slot.
                        double value=graph.OC(edge.G) - graph.CN(edge.G) / 2 - this.spacing - sourceHeight - offsets.D(edge.O);
                        constraints[index]=new DEC.QEC(value,(sbyte)1);
                    }
                }
                index++;
                edgeCursor.G();
            }
            // The offset map is disposed of once all constraints have been built.
            graph.EC(offsets);

            int bestCount=0;
            double bestPosition=0;
            // The free space starts at the full graph height, which acts as "unbounded" when
            // nothing limits a side.
            double bestAfter=height;
            double bestBefore=height;
            for (int i=0; i < constraints.Length; i++) {
                if (constraints[i] == null) {
                    continue;
                }
                double candidate=constraints[i].S();
                int count=0;
                double spaceAfter=height;
                double spaceBefore=height;
                for (int j=0; j < constraints.Length; j++) {
                    DEC.QEC other=constraints[j];
                    if (other == null) {
                        continue;
                    }
                    // Each candidate counts the upper bounds at or above it and the lower bounds
                    // at or below it, and tracks the nearest one on each side.
                    if (other.S() >= candidate && other.P() == 1) {
                        double distance=other.S() - candidate;
                        if (distance < spaceAfter) {
                            spaceAfter=distance;
                        }
                        count++;
                    }
                    if (other.S() <= candidate && other.P() == 0) {
                        double distance=candidate - other.S();
                        if (distance < spaceBefore) {
                            spaceBefore=distance;
                        }
                        count++;
                    }
                }

                // Strict comparison means the first candidate with the highest count wins ties.
                // With no constraints the position stays 0.
                if (count > bestCount) {
                    bestCount=count;
                    bestPosition=candidate;
                    bestBefore=spaceBefore;
                    bestAfter=spaceAfter;
                }
            }

            // Half the node bounds' height is added to turn the chosen value into a center
            // position.
            bestPosition+=nodeBounds.BE / 2;
            DEC.MEC slice=new DEC.MEC(left - (right - left),bestPosition - bestBefore,(right - left) * 3,bestBefore + bestAfter,new RY(location.T,bestPosition));
            return slice;
        }
    }
    internal class QEC{
        /// <summary>
        /// Type values: 0 marks a lower bound and 1 marks an upper bound, as used in
        /// CalculateSlice.
        /// </summary>
        public const sbyte bnh=0;
        public const sbyte bni=1;
        private double value;
        private sbyte type;
        internal QEC(double value,sbyte type){
            this.type=type;
            this.value=value;
        }
        public virtual sbyte P(){
            return this.type;
        }
        public virtual void S(sbyte type){
            this.type=type;
        }
        public virtual double S(){
            return this.value;
        }
        public virtual void S(double value){
            this.value=value;
        }
    }

    public class MEC:AY{
        private RY position;
        public MEC(double x,double y,double width,double height,RY position):base(x,y,width,height){
           this.position=position;
        }
        public virtual RY S(){
            return this.position;
        }
        public virtual void S(RY position){
            this.position=position;
        }
    }
}
}
