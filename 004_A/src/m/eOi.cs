/*
 * Circular doubly linked list of eOf items around one sentinel node T, which points to itself when
 * the list is empty. T holds a null item, so RH and Rv return null on an empty list. Items or
 * nodes can be added at either end, and whole lists spliced in at either end, optionally reversed
 * first. RU reverses the list in place.
 */
using m;
using System;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace m
{
internal sealed class eOi
{
    internal eON T;

    internal eOi()
    {
        this.T=new eON(null,null,null);
        this.T.Lc(this.T);
        this.T.A(this.T);
    }

    internal bool U()
    {
        return this.T.p()==this.T;
    }

    /// <summary>
    /// Starts at the sentinel. F removes the node last returned and steps back to its predecessor,
    /// so the next y continues with the following node.
    /// </summary>
    private sealed class RAF:Wq
    {
        internal eON current;
        private readonly eOi owner;

        public RAF(eOi list)
        {
            this.owner=list;
            this.current=this.owner.T;
        }

        public bool s
        {
            get
            {
                return this.current.O!=this.owner.T;
            }
        }

        public object y()
        {
            this.current=this.current.O;
            return this.current.o();
        }

        public void F()
        {
            eON previous;
            previous=this.current.P;
            this.current.s();
            this.current=previous;
        }
    }

    public Wq q()
    {
        return new eOi.RAF(this);
    }

    /// <summary>
    /// Appends by inserting after the last node, T.P, and returns the new node; Ln inserts after T
    /// and so prepends.
    /// </summary>
    internal eON LK(eOf item)
    {
        return this.T.P.Lc(item);
    }

    internal void LK(eON node)
    {
        this.T.P.w(node);
    }

    internal eON Ln(eOf item)
    {
        return this.T.Lc(item);
    }

    internal void Ln(eON node)
    {
        this.T.w(node);
    }

    internal void w(eOi list)
    {
        this.G().Lc(list);
    }

    internal void LK(eOi list)
    {
        this.T.Lc(list);
    }

    /// <summary>
    /// Reverses the donor in place, then appends its nodes.
    /// </summary>
    internal void Ln(eOi list)
    {
        list.RU();
        this.w(list);
    }

    internal void Y(eOi list)
    {
        list.RU();
        this.LK(list);
    }

    internal eON w()
    {
        return this.T.O;
    }

    internal eON G()
    {
        return this.T.P;
    }

    /// <summary>
    /// Removes and returns the first item, throwing when the list is empty; s does the same for the
    /// last item.
    /// </summary>
    internal eOf p()
    {
        eON node;
        node=this.T.O;
        if(node!=this.T)
        {
            eOf item;
            item=node.o();
            node.s();
            return item;
        }
        throw new System.Exception("List is empty! Cannot remove any elements!");
    }

    internal eOf s()
    {
        eON node;
        node=this.T.P;
        if(node!=this.T)
        {
            eOf item;
            item=node.o();
            node.s();
            return item;
        }
        throw new System.Exception("List is empty! Cannot remove any elements!");
    }

    internal eOf RH()
    {
        return this.T.O.o();
    }

    internal eOf Rv()
    {
        return this.T.P.o();
    }

    /// <summary>
    /// Swaps next and previous on every node, sentinel included, moving along the old next links.
    /// Example: T, a, b becomes T, b, a, so T.O is b.
    /// </summary>
    internal void RU()
    {
        eON next;
        next=null;
        eON node;
        node=this.T;
        do
        {
            next=node.p();
            node.Lc(node.q());
            node.A(next);
            node=node.q();
        }
        while(node!=this.T);
    }

    public override string ToString()
    {
        string text;
        text="[";
        Wq iterator;
        iterator=this.q();
        while(iterator.s)
        {
            if(fJ.t<string,string>(text,"[",'μ','Ό'))
            {
                text=eHW.RlI.E<string,string>(text,", ",'˚',687);
            }
            text=eDK.S<string,string,string,string>(text,"(",evH.i<object>(iterator.y(),282,286),")",172,178);
        }
        return text+"]";
    }
}
}
