/*
 * Child entry of an eOJ owner. It points at a target eOJ and carries its own edge list through
 * eOR. Its number and representative are the owner's. Once U flags it removed, edges whose source
 * it is resolve to the owner in eOs.LM and eOs.q.
 */
using m;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace m
{
internal sealed class eOf:eOR
{
    private eOJ owner;
    private eOJ target;
    private eON entry;
    private bool removed;

    internal eOf(eOJ ownerNode,eOJ targetNode)
    {
        this.owner=ownerNode;
        this.target=targetNode;
    }

    public override string ToString()
    {
        if(this.u!=null)
        {
            object[] parts=new object[5];
            parts[0]=this.FK();
            parts[1]="^";
            parts[2]=this.target.FK();
            parts[3]=": ";
            parts[4]=evH.i<object>(this.u,76,72);
            return Jy.E(parts,'Ͼ','Δ');
        }
        return string.Concat((object)this.FK(),(object)"^",(object)this.target.FK());
    }

    internal override string FW()
    {
        return eLf.RcF.D<object,object,object>((object)this.FK(),"^",(object)this.target.FK(),968,992);
    }

    internal override eOJ Fc()
    {
        return this.owner;
    }

    internal eOJ A()
    {
        return this.target;
    }

    /// <summary>
    /// Reverses the entry's own edge list and flips the direction sign of the target's parent edge;
    /// without a target only the list is reversed.
    /// </summary>
    internal void G()
    {
        this.u.r();
        if(this.target!=null)
        {
            this.target.rX().w();
        }
    }

    /// <summary>
    /// Unlinks the node recorded by Lx from the owner's children list. Calling it again only sets
    /// the flag, because the entry is cleared.
    /// </summary>
    internal void U()
    {
        this.removed=true;
        if(this.entry!=null)
        {
            this.entry.s();
        }
        this.entry=null;
    }

    /// <summary>
    /// Clears the flag only; the children-list entry is not restored.
    /// </summary>
    internal void Z()
    {
        this.removed=false;
    }

    internal void Lx(eON node)
    {
        this.entry=node;
    }

    internal override int FK()
    {
        return this.owner.FK();
    }

    internal bool Lx(int value)
    {
        return this.target.rG()<value;
    }

    internal bool Y(int value)
    {
        return this.target.rG()==value;
    }

    internal override bool Fn()
    {
        return this.removed;
    }
}
}
