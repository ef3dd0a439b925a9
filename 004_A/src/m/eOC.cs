/*
 * A doubly linked list of eOs edges, built from eOa elements whose two links have no fixed forward
 * direction, with a head and a tail sentinel whose outer links are null. Each element only knows
 * its two neighbours, so walking the list means asking for the neighbour that is not the one just
 * left. Because of this, swapping the two sentinels in r reverses the whole list in constant time.
 * Whole lists can be spliced in at either end. The splice goes through eOa.FK, which ends by
 * emptying the donor list with q.
 */
using m;
using System;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace m
{
internal sealed class eOC
{
    private eOa head;
    private eOa tail;

    /// <summary>
    /// An empty list has head.Y pointing at tail and tail.E pointing at head, with both outer links
    /// null. head.p(null) then yields the first element, or tail when the list is empty.
    /// </summary>
    internal eOC()
    {
        this.head=new eOa(null,null,null);
        this.tail=new eOa(null,null,this.head);
        this.head.FW(0,this.tail);
    }

    internal bool Y()
    {
        return this.head.p(null)==this.tail;
    }

    /// <summary>
    /// Resets the sentinels to the empty state without touching the former elements. It is used
    /// after those elements have been spliced into another list.
    /// </summary>
    internal void q()
    {
        this.head.FW(0,this.tail);
        this.head.FW(1,null);
        this.tail.FW(1,this.head);
        this.tail.FW(0,null);
    }

    /// <summary>
    /// This works because p always returns the link opposite the one given, so a walk from the new
    /// head meets the old last element first.
    /// </summary>
    internal void r()
    {
        eOa swap;
        swap=this.head;
        this.head=this.tail;
        this.tail=swap;
    }

    /// <summary>
    /// previous is the element just walked from, so each step asks current for whichever link is
    /// not previous.
    /// </summary>
    private sealed class RAc:Wq
    {
        internal eOa previous;
        internal eOa current;
        private readonly eOC owner;

        public RAc(eOC list)
        {
            this.owner=list;
            this.previous=null;
            this.current=this.owner.head;
        }

        public bool s
        {
            get
            {
                return this.current.p(this.previous)!=this.owner.tail;
            }
        }

        public object y()
        {
            eOa last;
            last=this.current;
            this.current=this.current.p(this.previous);
            this.previous=last;
            return this.current.w();
        }

        /// <summary>
        /// Removes the element last returned by y. It steps back one element and then unlinks the
        /// element after it, so the next y continues with the element that followed the removed
        /// one.
        /// </summary>
        public void F()
        {
            eOa last;
            last=this.previous;
            this.previous=this.previous.p(this.current);
            this.current=last;
            this.current.p(this.previous).G();
        }
    }

    public Wq xM()
    {
        return new eOC.RAc(this);
    }

    internal eOa LI(eOs edge)
    {
        eOa element;
        element=new eOa(edge,null,null);
        this.LI(element);
        return element;
    }

    internal void LI(eOa element)
    {
        eOa before;
        // tail.p(null) is the last element, and before is that element's other neighbour; FW
        // inserts on the side away from before, between the last element and tail. On an empty
        // list the last element is head and before is null, which FW treats as head's outer side.
        before=this.tail.p(null).p(this.tail);
        this.tail.p(null).FW(before,element);
    }

    internal eOa Le(eOs edge)
    {
        eOa element;
        element=new eOa(edge,null,null);
        this.Lt(element);
        return element;
    }

    internal void Lt(eOa element)
    {
        // FW with a null from inserts between head and the first element.
        this.head.FW(null,element);
    }

    internal void LI(eOC list)
    {
        eOa before;
        before=this.tail.p(null).p(this.tail);
        this.tail.p(null).FK(before,list);
    }

    internal void Le(eOC list)
    {
        this.head.FK(null,list);
    }

    internal void Lt(eOC list)
    {
        // Reverses the donor list first, so its elements arrive in reversed order; the splice
        // leaves the donor empty.
        list.r();
        this.LI(list);
    }

    internal void LL(eOC list)
    {
        list.r();
        this.Le(list);
    }

    /// <summary>
    /// Removes the first element that holds edge. If edge is absent nothing is removed.
    /// </summary>
    internal void LL(eOs edge)
    {
        Wq iterator;
        iterator=this.xM();
        while(iterator.s)
        {
            if(iterator.y()==edge)
            {
                iterator.F();
                return;
            }
        }
    }

    internal eOa xx()
    {
        return this.head.p(null);
    }

    internal eOa xi()
    {
        return this.tail.p(null);
    }

    internal eOa xW()
    {
        return this.head;
    }

    internal eOa xV()
    {
        return this.tail;
    }

    internal eOs xS()
    {
        return this.head.p(null).w();
    }

    internal eOs xj()
    {
        return this.tail.p(null).w();
    }

    /// <summary>
    /// Returns the edge of the second element. With a single element this is the tail sentinel,
    /// whose edge is null.
    /// </summary>
    internal eOs xY()
    {
        eOa element;
        element=this.head.p(null);
        if(element!=null)
        {
            element=element.p(this.head);
        }
        return element.w();
    }

    internal eOa xe()
    {
        eOa element;
        element=this.head.p(null);
        if(element!=null)
        {
            element=element.p(this.head);
        }
        return element;
    }

    internal eOs xq()
    {
        eOa element;
        element=this.tail.p(null).p(this.tail);
        if(element!=null)
        {
            return element.w();
        }
        return null;
    }

    internal eOa xg()
    {
        eOa element;
        element=this.tail.p(null).p(this.tail);
        if(element!=null)
        {
            return element;
        }
        return null;
    }

    /// <summary>
    /// Relinks only the last element's tail-side link to element and leaves the sentinels as they
    /// are. It is one step of eOa's splice, which calls q afterwards.
    /// </summary>
    internal void Le(eOa element)
    {
        this.tail.p(null).FK(this.tail,element);
    }

    /// <summary>
    /// Relinks only the first element's head-side link, as a counterpart step of the same splice.
    /// </summary>
    internal void LL(eOa element)
    {
        this.head.p(null).FK(this.head,element);
    }

    /// <summary>
    /// Example: for [a, b, c], passing a returns c and passing c returns a. Passing b throws, and
    /// an empty list throws before any comparison.
    /// </summary>
    internal eOs Lt(eOs edge)
    {
        if(this.Y())
        {
            throw new System.Exception("Cannot search for the opposite element if list is empty!");
        }
        if(this.head.p(null).w()==edge)
        {
            return this.tail.p(null).w();
        }
        if(this.tail.p(null).w()==edge)
        {
            return this.head.p(null).w();
        }
        string[] parts=new string[5];
        parts[0]="Element ";
        parts[1]=evH.i<object>(edge,552,556);
        parts[2]=" is not at one of the ends of the list ";
        parts[3]=evH.i<object>(this,52,48);
        parts[4]="!";
        throw new System.Exception(Oa.UT.H(parts,458,462));
    }

    /// <summary>
    /// True when the list is non-empty and its two end edges differ; a single-element list gives
    /// false.
    /// </summary>
    internal bool xN()
    {
        return !this.Y() && !(this.head.p(null).w()==this.tail.p(null).w());
    }

    public override string ToString()
    {
        string text;
        text="[";
        Wq iterator;
        iterator=this.xM();
        while(iterator.s)
        {
            if(fJ.t<string,string>(text,"[",'ȅ','ȵ'))
            {
                text=eHW.RlI.E<string,string>(text,", ",'s',6);
            }
            text=eDK.S<string,string,string,string>(text,"(",evH.i<object>(iterator.y(),70,66),")",737,767);
        }
        return text+"]";
    }
}
}
