using A.B.A.A.A;
using A.B.A.B.A;
using A.B.F;
using A.B.H;
using A.B.J;
using A.B.L;
using Y;
using YG;

namespace A{
/// This manager is responsible for the creation of slices for the "basic orthogonal edge router" and again, for the
/// generalized version the whole structure would be hard to generalize.
internal class XEC{
    ///  Gets/sets the Slice above the nodes. 
    public AY bnn;
    ///  The below slice parts. 
    public MBE bno;
    /// Says whether the top/bottom position of the slice is fixed to bend positions.
    public bool bnp;
    /// this list is used to store temp data during the creation of new slices.
    private MBE outstandingSlices;
    /// the temporary slice that results from looking at the slice above the nodes
    private AY pendingSlice;
    /// This flag stores whether we have both top and bottom slices above and below all nodes.
    private bool surrounded=true;
    /// initializes the list structures.
    public XEC(){
        this.bnn=null;
        this.bno=new MBE();
        this.outstandingSlices=new MBE();
        this.pendingSlice=null;
    }

    /// Checks whether all nodes are sorrounded by slices from both the top and bottom.
    public virtual bool P(){
        return this.surrounded;
    }
    /// Set wether all nodes are sorrounded by slices from both the top and bottom.
    public virtual void S(bool surrounded){
        this.surrounded=surrounded;
    }

    /// Stores a potential slice into our data structures.
    internal virtual void S(AY slice,double gridSize){
        double halfWidth=slice.HE / 2;
        double halfHeight=slice.UE / 2;
        if (bnn != null){
            if (slice.HE <= bnn.HE && slice.UE <= bnn.UE){
                // If the slice fits within bnn, the pending area is bnn shrunk by half the slice
                // size on each side, then shrunk to the grid.
                AY area=new AY(bnn.KS + halfWidth,bnn.FS + halfHeight,bnn.HE - slice.HE,bnn.UE - slice.UE);
                this.pendingSlice=XEC.S(area,gridSize,false);
            } else if (slice.HE <= bnn.HE){
                // When only the width fits, the height collapses to zero at bnn's bottom edge, and
                // the same applies to width in the next branch.
                AY area=new AY(bnn.KS + halfWidth,bnn.FS + bnn.UE,bnn.HE - slice.HE,0);
                this.pendingSlice=XEC.S(area,gridSize,false);
            } else if (slice.UE <= bnn.UE){
                AY area=new AY(bnn.KS + bnn.HE / 2,bnn.FS + halfHeight,0,bnn.UE - slice.UE);
                this.pendingSlice=XEC.S(area,gridSize,false);
            } else{
                this.pendingSlice=null;
            }
        }

        if (bno != null){
            JU cursor=bno.JE();
            while (cursor.O){
                AY part=(AY)cursor.SE;
                // Each lower part grows by half the slice size on each side and is enlarged to the
                // grid, so it is rounded outward.
                AY extended=new AY(part.KS - halfWidth,part.FS - halfHeight,part.HE + slice.HE,part.UE + slice.UE);
                this.outstandingSlices.M(XEC.S(extended,gridSize,true));
                cursor.G();
                continue;
            }
        }
    }
    /// Aligns the given slice to the grid, either enlarging or shrinking it.
    internal static AY S(AY area,double gridSize,bool enlarge){
        if (area == null){
            return null;
        }
        if (enlarge){
            // When enlarging, the origin is floored and the size ceiled plus one cell, e.g. size
            // 25 with grid 10 gives 4 cells.
            return new AY((double)MAC.S(System.Math.Floor(area.S / gridSize)),(double)MAC.S(System.Math.Floor(area.P / gridSize)),(double)(MAC.S(System.Math.Ceiling(((LY)area).S / gridSize)) + 1),(double)(MAC.S(System.Math.Ceiling(((LY)area).P / gridSize)) + 1));
        }
        // When shrinking, the origin is ceiled and the size floored minus one, never below 1, e.g.
        // size 25 with grid 10 gives 1 cell.
        return new AY((double)MAC.S(System.Math.Ceiling(area.S / gridSize)),(double)MAC.S(System.Math.Ceiling(area.P / gridSize)),(double)System.Math.Max(1,MAC.S(System.Math.Floor(((LY)area).S / gridSize)) - 1),(double)System.Math.Max(1,MAC.S(System.Math.Floor(((LY)area).P / gridSize)) - 1));
    }

    /// Checks whether this manager has enough slices for a decent creation of the final slice.
    internal virtual bool L(){
        return bnn != null && pendingSlice == null;
    }
    /// Returns the length of the diagonal of the temporary slice.
    internal virtual int S(){
        if (pendingSlice != null){
            return MAC.S(System.Math.Ceiling(System.Math.Sqrt(pendingSlice.HE * pendingSlice.HE + pendingSlice.UE * pendingSlice.UE)));
        }
        // MaxValue means there is no pending slice.
        return System.Int32.MaxValue;
    }
    /// Checks whether the given position lies outside all of the outstanding slices.
    internal virtual bool S(RY position){
        if (outstandingSlices != null){
            JU cursor=outstandingSlices.JE();
            while (cursor.O){
                AY part=(AY)cursor.SE;
                if (XEC.S(part,position)){
                    return false;
                }
                cursor.G();
                continue;
            }
        }
        // The pending slice limits a position only when nodes are surrounded; otherwise anything
        // outside the outstanding parts is accepted.
        if (P()){
            if (pendingSlice != null){
                return XEC.S(pendingSlice,position);
            }
            return true;
        }

        return true;
    }
    /// Checks whether the given position is inside the range of the given slice.
    private static bool S(AY area,RY position){
        // Both bounds are inclusive, so a point on an edge counts as inside.
        if (position.S >= area.S && position.S - area.S <= ((LY)area).S){
            if (position.P >= area.P){
                return position.P - area.P <= ((LY)area).P;
            }
        }

        return false;
    }
}
}
