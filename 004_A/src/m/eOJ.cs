/*
 * A node with an index number, two values, low and lowest, that start equal to that number, a
 * parent edge, incoming and outgoing eOs lists, and an ordered eOi list of eOf children, plus the
 * edge list it inherits from eOR. The int queries compare low, the lowest of the first or last
 * child's target, and the source index of outgoing edges against a given value. gz and U merge
 * children's edge lists into this node's list and flag those children removed, after which edges
 * whose source is such a child resolve to its owner.
 */
using m;
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace m
{
internal sealed class eOJ:eOR
{
    private WC context;
    private eOi children;
    /// <summary>
    /// Created on first use by LW(eOf), so rq returns null until a child has been attached.
    /// </summary>
    private eB attached;
    private eOs parentEdge;
    private eB incoming;
    private eB outgoing;
    private eB edges;
    private int index;
    private int low;
    private int lowest;

    internal eOJ(WC cell,int number,eOs edge)
    {
        // These -1 and int.MaxValue defaults are overwritten below, so a new node starts with
        // index, low and lowest all equal to number.
        this.index=-1;
        this.low=int.MaxValue;
        this.lowest=int.MaxValue;
        this.context=null;
        this.children=new eOi();
        this.incoming=new eB();
        this.outgoing=new eB();
        this.edges=null;
        this.context=cell;
        this.index=number;
        this.lowest=number;
        this.low=number;
        this.parentEdge=edge;
    }

    public override string ToString()
    {
        if(this.u!=null)
        {
            return iB.Wh.I(this.FK(),854,839)+": "+evH.i<object>(this.u,851,855);
        }
        return Convert.ToString(this.FK());
    }

    internal override string FW()
    {
        return iB.Wh.I(this.FK(),747,762);
    }

    internal override eOJ Fc()
    {
        return this;
    }

    /// <summary>
    /// Appends child to the children list and returns its node; Ly prepends instead.
    /// </summary>
    internal eON LV(eOf child)
    {
        return this.children.LK(child);
    }

    internal eON Ly(eOf child)
    {
        return this.children.Ln(child);
    }

    internal eOi G()
    {
        return this.children;
    }

    internal eB Y()
    {
        return this.incoming;
    }

    /// <summary>
    /// Merges child at this node's end side. It takes the child's end edge at childSide and this
    /// node's end edge at side, then finds the far endpoint of each and the end where that edge
    /// sits there. Through eOK.v it creates an edge between the two far endpoints, whose weight is
    /// the sum of the two Fz values.
    /// </summary>
    internal eOs gz(eOf child,int childSide,int side)
    {
        eOs childEdge;
        childEdge=child.A(childSide);
        if(childEdge==null)
        {
            eDJ.u<string,System.IO.TextWriter>(eOe.a(520,'ɶ'),"Error!",'ý',166);
        }
        eOR childOther;
        childOther=childEdge.LM((eOR)child);
        int childOtherSide;
        childOtherSide=childOther.FV(childEdge,childSide^1);
        eOs ownEdge;
        ownEdge=this.A(side);
        eOR ownOther;
        ownOther=ownEdge.LM((eOR)this);
        eOs shortcut;
        // Vu unlinks a far-end edge that has original edges and is unmarked, if one sits at either
        // end. Once the new edge exists, it is re-added at end ownOtherSide: prepended for 0,
        // appended for 1.
        shortcut=ownOther.Vu();
        int ownOtherSide;
        ownOtherSide=ownOther.FV(ownEdge,side^1);
        eOs result;
        result=eOK.v(childOther,ownOther,childOtherSide,ownOtherSide,childEdge.Fz()+ownEdge.Fz());
        if(shortcut!=null)
        {
            if(ownOtherSide==0)
            {
                ownOther.LQ(shortcut);
            }
            else if(ownOtherSide==1)
            {
                ownOther.LJ(shortcut);
            }
        }
        // The child is flagged removed and taken out of its owner's children list before its edges
        // are moved.
        child.U();
        // When both sides match, the child's list is reversed (and its target's parent edge flips
        // sign), so that the child's edge at childSide lands next to this node's edge at side.
        // Example: with side 0 and child list [c1, c2], the list is reversed to [c2, c1] and
        // prepended, giving [c2, c1, o1, ...].
        if(childSide==side)
        {
            child.G();
        }
        if(side==0)
        {
            // Splicing moves all of the child's edges and leaves the child's own list empty.
            this.u.Le(((eOR)child).A());
        }
        else
        {
            this.u.LI(((eOR)child).A());
        }
        return result;
    }

    internal void LW(eOf child)
    {
        if(this.attached==null)
        {
            this.attached=new eB();
        }
        this.attached.Add(child);
    }

    /// <summary>
    /// Appends the edge list of each attached child to this node's list, in attachment order, and
    /// flags each such child removed.
    /// </summary>
    internal void U()
    {
        if(this.attached!=null)
        {
            Wq iterator;
            iterator=this.attached.g();
            while(iterator.s)
            {
                eOf child;
                child=(eOf)iterator.y();
                this.u.LI(((eOR)child).A());
                child.U();
            }
        }
    }

    internal eB rq()
    {
        return this.attached;
    }

    internal override int FK()
    {
        return this.index;
    }

    internal void FV(int number,eOs edge)
    {
        this.index=number;
        this.low=number;
        this.lowest=number;
        this.parentEdge=edge;
    }

    internal WC rr()
    {
        return this.context;
    }

    internal eOs rX()
    {
        return this.parentEdge;
    }

    /// <summary>
    /// Returns the index of the endpoint across the parent edge, or -1 for a node without a parent
    /// edge.
    /// </summary>
    internal int rf()
    {
        if(this.parentEdge==null)
        {
            return -1;
        }
        return this.parentEdge.LM((eOR)this).FK();
    }

    /// <summary>
    /// After updating low through the helper, lowest is kept no greater than low.
    /// </summary>
    internal void La(int value)
    {
        this.low=eDJ.ROR.l(this.low,value,930,'Ζ');
        this.lowest=Math.Min(this.low,this.lowest);
    }

    internal void LQ(int value)
    {
        this.lowest=eDJ.ROR.l(this.lowest,value,93,'i');
    }

    internal int rG()
    {
        return this.lowest;
    }

    internal void LW(eOs edge)
    {
        this.incoming.Y((object)edge);
    }

    internal eB rc()
    {
        return this.outgoing;
    }

    internal eOs rH()
    {
        return (eOs)this.incoming.V;
    }

    internal void LV(eOs edge)
    {
        this.outgoing.Y((object)edge);
    }

    /// <summary>
    /// Returns -1 when there are no outgoing edges. Otherwise it returns the index of the source of
    /// the outgoing list's V item, found through eOs.q, so a removed eOf source counts as its
    /// owner.
    /// </summary>
    internal int rY()
    {
        if(this.outgoing.k)
        {
            return -1;
        }
        return ((eOs)this.outgoing.V).q().FK();
    }

    /// <summary>
    /// Returns int.MaxValue when empty, which compares greater than every other index.
    /// </summary>
    internal int rM()
    {
        if(this.outgoing.k)
        {
            return int.MaxValue;
        }
        return ((eOs)this.outgoing.S).q().FK();
    }

    internal eOs rt()
    {
        if(this.outgoing.k)
        {
            return null;
        }
        eOs edge;
        edge=(eOs)this.outgoing.r();
        return edge;
    }

    internal eOs rn()
    {
        if(this.outgoing.k)
        {
            return null;
        }
        return (eOs)this.outgoing.V;
    }

    /// <summary>
    /// True if low is below value; otherwise the result depends only on the first child's target
    /// having lowest below value. Example: with low 5 and value 3, the first child is checked, and
    /// a target lowest of 2 gives true.
    /// </summary>
    internal bool Ly(int value)
    {
        if(this.low<value)
        {
            return true;
        }
        if(this.children.RH()==null)
        {
            return false;
        }
        return this.children.RH().Lx(value);
    }

    internal bool La(eOf child)
    {
        return this.children.RH()==child;
    }

    /// <summary>
    /// Checks only the last child, whose target must have lowest exactly equal to value.
    /// </summary>
    internal bool LJ(int value)
    {
        return this.children.Rv()!=null && this.children.Rv().Y(value);
    }

    internal bool LV(int value)
    {
        return this.LJ(value) || this.rY()==value;
    }

    /// <summary>
    /// True only when both the last-child or outgoing equality test and the below-value test fail.
    /// </summary>
    internal bool LW(int value)
    {
        return !this.LV(value) && !this.Ly(value);
    }

    /// <summary>
    /// Created on first use, so rV returns null until an edge is added here or a list is set by
    /// LW(eB).
    /// </summary>
    internal void LW(Wv edge)
    {
        if(this.edges==null)
        {
            this.edges=new eB();
        }
        this.edges.Add(edge);
    }

    internal eB rV()
    {
        return this.edges;
    }

    internal void LW(eB list)
    {
        this.edges=list;
    }
}
}
