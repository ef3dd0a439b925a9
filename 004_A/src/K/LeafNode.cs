/*
 * Describes a quadtree node in scaled units. FillNode turns Bounds into the area where a node's
 * center may lie, and turns each rectangle in cgi into a blocked area enlarged by the node's size;
 * IsValidPosition then tests a candidate center against both. CreateRectangleForNodeOfQuadTree
 * scales by quadTreeScale, adding a unit to blocked sizes and removing one from free sizes.
 * HasNoFreeArea, GetFreeAreaSize and IsValidPosition depend on FillNode having run.
 */
using System;

namespace K
{
  internal sealed partial class LeafNode {
    public NY Bounds;
    public bool Marked;
    private NY _centerArea;
    private bool _isLeaf = true;

    public bool isLeaf(){
      return _isLeaf;
    }
  
    public void setIsLeaf(bool value){
      _isLeaf = value;
    }

    public LeafNode() {
        Bounds = null;
        cgi = new NL();
        O = new NL();
        _centerArea = null;
    }
    
    /// <summary>
    /// Example: Bounds at x 0 with width 100 and a node 20 wide allow centers from 10 to 90, an
    /// area 80 wide. A node larger than Bounds on both axes leaves _centerArea null.
    /// </summary>
    internal void FillNode(NY nodeRect, double quadTreeScale){

        double halfWidth = ((Nk)nodeRect).H / 2.0;
        double halfHeight = ((Nk)nodeRect).f / 2.0;

        if (Bounds != null) {
            if (((Nk)nodeRect).H <= ((Nk)Bounds).H && ((Nk)nodeRect).f <= ((Nk)Bounds).f) {
                NY nodeSubRect = new NY(Bounds.H + halfWidth, Bounds.f + halfHeight,
                    ((Nk)Bounds).H - ((Nk)nodeRect).H, ((Nk)Bounds).f - ((Nk)nodeRect).f);
                _centerArea = CreateRectangleForNodeOfQuadTree(nodeSubRect, quadTreeScale, false);
            }
            else if (((Nk)nodeRect).H <= ((Nk)Bounds).H) {
                // too high: centers lie on a horizontal line
                NY nodeSubRect = new NY(Bounds.H + halfWidth, Bounds.f + ((Nk)Bounds).f / 2.0,
                    ((Nk)Bounds).H - ((Nk)nodeRect).H, 0.0);
                _centerArea = CreateRectangleForNodeOfQuadTree(nodeSubRect, quadTreeScale, false);
            }
            else if (((Nk)nodeRect).f <= ((Nk)Bounds).f) {
                // too wide: centers lie on a vertical line
                NY nodeSubRect = new NY(Bounds.H + ((Nk)Bounds).H / 2.0, Bounds.f + halfHeight,
                    0.0, ((Nk)Bounds).f - ((Nk)nodeRect).f);
                _centerArea = CreateRectangleForNodeOfQuadTree(nodeSubRect, quadTreeScale, false);
            }
            else {
                _centerArea = null;
            }
        }

        // Each obstacle grows by half the node size on every side, so a center outside the grown
        // rectangle keeps the whole node clear of the obstacle.
        if (cgi != null) {
            NP cursor = cgi.Ho();
            while (cursor.U) {
                NY obstacle = (NY)cursor.q;
                NY enlarged = new NY(obstacle.H - halfWidth, obstacle.f - halfHeight,
                    ((Nk)obstacle).H + ((Nk)nodeRect).H, ((Nk)obstacle).f + ((Nk)nodeRect).f);
                O.Add(CreateRectangleForNodeOfQuadTree(enlarged, quadTreeScale, true));
                cursor.u();
            }
        }
    }


    /// <summary>
    /// Enlarged rectangles get one unit added to both sizes; other rectangles lose one unit but
    /// never drop below 1, so blocked areas err larger and free areas smaller.
    /// </summary>
    internal static NY CreateRectangleForNodeOfQuadTree(NY rect, double quadTreeScale, bool enlarge){
        if (rect == null) {
            return null;
        }
        if (enlarge) {
            return new NY((double) AM.DO(xe.o(rect.N / quadTreeScale, 'ř', 256)),
                (double) AM.DO(xe.o(rect.bz / quadTreeScale, 'Ͻ', 932)),
                (double) (AM.DO(xe.o(rect.q / quadTreeScale, 'ʲ', 744)) + 1),
                (double) (AM.DO(xe.o(((Nk)rect).r / quadTreeScale, 'Ő', 266)) + 1));
        }
        return new NY((double) AM.DO(xe.o(rect.N / quadTreeScale, 'Ü', 134)),
            (double) AM.DO(xe.o(rect.bz / quadTreeScale, 'Æ', 156)),
            (double) Math.Max(1, AM.DO(xe.o(rect.q / quadTreeScale, 'ş', 262)) - 1),
            (double) Math.Max(1, AM.DO(Math.Floor(((Nk)rect).r / quadTreeScale)) - 1));
    }


    /// <summary>
    /// True only after FillNode found Bounds too small for the node on both axes.
    /// </summary>
    internal bool HasNoFreeArea() {
        return Bounds != null && _centerArea == null;
    }


    /// <summary>
    /// Returns int.MaxValue when no center area exists.
    /// </summary>
    internal int GetFreeAreaSize() {
        if (_centerArea != null) {
            return AM.DO(xe.o(xe.o(((Nk)_centerArea).H * ((Nk)_centerArea).H + ((Nk)_centerArea).f * ((Nk)_centerArea).f, 'ˊ', 658), 'Ͷ', 812));
        }
        return int.MaxValue;
    }


    /// <summary>
    /// Falling inside any enlarged obstacle rejects the point first; a non-leaf or a node without a
    /// center area then accepts it.
    /// </summary>
    internal bool IsValidPosition(NH point) {
        if (O != null) {
            NP cursor = O.Ho();
            while (cursor.U) {
                if (Contains((NY)cursor.q, point)) {
                    return false;
                }
                cursor.u();
            }
        }
        if (!isLeaf() || _centerArea == null) {
            return true;
        }
        return Contains(_centerArea, point);
    }


    /// <summary>
    /// All edges are inclusive, so a zero-height center area from the "too high" case still
    /// contains points lying exactly on its line.
    /// </summary>
    private static bool Contains(NY rect, NH point) {
        if (point.be >= rect.N && point.be - rect.N <= rect.q && point.bf >= rect.bz) {
            return point.bf - rect.bz <= ((Nk)rect).r;
        }
        return false;
    }

}
}
